/*
 * Draws a rift whose shape comes from another render component drawn into the stencil, then fills
 * that shape with a space texture spinning around a fixed screen point. The stencil calls must run
 * in order: part A, the stencil shape, part B, the fill, then end.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class GoddessAdvancedRiftRC : RenderComponent
    {
        public RenderComponent rcStencilRC;
        public Texture2D txSpaceTexture;
        public Vector2 v2CenterOnScreen = new Vector2(320, 180);

        public GoddessAdvancedRiftRC(Vector2 v2Position, RenderComponent rcStencilRC, Texture2D txSpaceTexture)
        {
            xTransform = new TransformComponent(v2Position);
            this.rcStencilRC = rcStencilRC;
            this.txSpaceTexture = txSpaceTexture;
        }

        public override void Render(SpriteBatch spriteBatch)
        {
            // Use the preset and draw it to the stencil texture.
            Program.game._RenderMaster_BeginStencil_CustomPartA();
                rcStencilRC.Render(spriteBatch);
            Program.game._RenderMaster_BeginStencil_CustomPartB(null);
                // In this partial stencil we'll draw a spinning space texture.
                float fTextureRotation = 1200f;
                // One full turn every 1200 frame updates. For example, frame 300 gives 300/1200 of
                // 2π, a quarter turn. Because the origin matches the draw position, the texture
                // spins around screen point (320, 180).
                spriteBatch.Draw(txSpaceTexture, v2CenterOnScreen, null, cColor * fAlpha, MathHelper.TwoPi * (Program.game.xStateMaster.iInGameFrameUpdates % fTextureRotation) / fTextureRotation, new Vector2(320, 180), 1f, SpriteEffects.None, 0);
            Program.game._RenderMaster_EndStencil();
        }
    }
}
