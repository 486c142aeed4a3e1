/*
 * Draws one fixed frame of an animation at a set position, with offset, virtual height, rotation
 * and scale taken from an animated render component when it is built.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace SoG
{
    /// <summary>
    /// Special render component designed to be 100% independent of the previous one. Used for snapshots.
    /// </summary>
    public class SnapshotAnimatedRenderComponent:RenderComponent
    {
        public Animation       xAnim;
        public int             iFreezeFrame;
        public SnapshotAnimatedRenderComponent(Vector2 v2Pos, AnimatedRenderComponent xARC, int iFreezeFrame)
        {
            xTransform = new TransformComponent(v2Pos);
            xAnim = xARC.GetCurrentAnimation();
            this.iFreezeFrame = iFreezeFrame;
            this.v2OffsetRenderPos = xARC.v2OffsetRenderPos;
            this.fVirtualHeight = xARC.fVirtualHeight;
            this.fRotation = xARC.fRotation;
            this.fScale = xARC.fScale;
        }
        public override void Render(SpriteBatch spriteBatch)
        {
            // Frame index maps row by row onto the sprite sheet: with 5 frames per row, frame 12
            // gives column 2 and row 2, so the source rectangle starts two cells right and two
            // cells down.
            int iColumn = iFreezeFrame % xAnim.iFramesPerRow;
            int iRow = iFreezeFrame / xAnim.iFramesPerRow;
            Rectangle xRect = new Rectangle(xAnim.iCellWidth * iColumn, xAnim.iCellHeight * iRow, xAnim.iCellWidth, xAnim.iCellHeight);

            // Screen position is world position plus offset minus the camera's top-left, converted
            // to whole numbers by Utility.Vector2_ToInts.
            spriteBatch.Draw(xAnim.txTexture, Utility.Vector2_ToInts(xTransform.v2Pos + v2OffsetRenderPos - xCamera.v2TopLeft), xRect,
                           cColor * fAlpha, fRotation, xAnim.v2PositionOffset, fScale, xAnim.enSpriteEffect, 0);
        }
    }
}
