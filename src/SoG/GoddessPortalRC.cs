/*
 * Draws a portal whose shape comes from another render component drawn into the stencil. It fills
 * that shape with a space texture placed in world space, optionally rotated and optionally warped
 * by the "SelfDistortion" effect. When warping is on, the strength rises and falls over a
 * 120-frame-update cycle. A distortion map is bound to texture slot 1 before the fill is drawn.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class GoddessPortalRC : RenderComponent
    {
        public RenderComponent rcStencilRC;
        public Texture2D txSpaceTexture;
        /// <summary>
        /// World position of the space texture. Render subtracts the camera top-left, so the fill
        /// scrolls with the world.
        /// </summary>
        public Vector2 v2SpaceTexturePosition;
        public Vector2 v2SpaceTextureOffset;
        /// <summary>
        /// Sent to the shader as distortMapOffset. Nothing here changes it.
        /// </summary>
        public Vector2 v2DistortOffset;
        /// <summary>
        /// Frame updates per full turn. Zero or a negative value turns rotation off.
        /// </summary>
        public float fTextureRotation = 1200f;
        /// <summary>
        /// Recomputed on every distorted render before it is used, so a value set from outside is
        /// replaced.
        /// </summary>
        public float fDistortGrade = 0.1f;
        public bool bDistort = true;

        public GoddessPortalRC(Vector2 v2Position, RenderComponent rcStencilRC, Texture2D txSpaceTexture, Vector2 v2SpaceTexturePosition)
        {
            xTransform = new TransformComponent(v2Position);
            this.rcStencilRC = rcStencilRC;
            this.txSpaceTexture = txSpaceTexture;
            // Used as the draw origin of the space texture, so rotation pivots on this point.
            v2SpaceTextureOffset = Utility.PointToVector2(txSpaceTexture);
            this.v2SpaceTexturePosition = v2SpaceTexturePosition;
        }

        public override void Render(SpriteBatch spriteBatch)
        {
            // Render the stencil texture.
            Program.game._RenderMaster_BeginStencil_CustomPartA();
            rcStencilRC.Render(spriteBatch);

            if (!bDistort)
            {
                // Without distortion shader.
                Program.game._RenderMaster_BeginStencil_CustomPartB(null);
            }
            else
            {
                // Calculate the upwards movement.
                int iInGameFrameUpdates = (int)Program.game.xStateMaster.iInGameFrameUpdates;
                // Triangle wave with a 120-update period. Frame 0 gives grade 0.05, frame 30 gives
                // 0.1, and frame 60 gives 0.15 (counter 0, second half, step 1). Frame 90 falls
                // back to 0.1.
                int iCounter = iInGameFrameUpdates % 60;
                float fStep = iCounter / 60f;
                if ((iInGameFrameUpdates % 120) >= 60)
                {
                    // We're going up.
                    fStep = 1f - (iCounter / 60f);
                }
                fDistortGrade = (fStep * 0.1f) + 0.05f;
            
                // With distortion shader.
                Program.game._RenderMaster_BeginStencil_CustomPartB(Program.game.dsxEffects["SelfDistortion"].xEffect);

                // Pass in the distortion map as the second texture.
                Texture2D txTemp = Program.game.Content.Load<Texture2D>("distortiontest");
                // Slot 1 lets the shader sample the distortion map as a second texture beside the
                // sprite texture in slot 0.
                Program.game.GraphicsDevice.Textures[1] = txTemp;
                Program.game.GraphicsDevice.SamplerStates[1] = SamplerState.PointClamp;

                // Pass in the distortion grade.
                Program.game.dsxEffects["SelfDistortion"].xEffect.Parameters["distortGrade"].SetValue(fDistortGrade);
                Program.game.dsxEffects["SelfDistortion"].xEffect.Parameters["distortMapOffset"].SetValue(v2DistortOffset);
            }

            // Now draw the space texture.            
            float fRotation = 0f;
            if (fTextureRotation > 0)
            {
                float fTextureRotationTemp = fTextureRotation;
                fRotation = MathHelper.TwoPi * (Program.game.xStateMaster.iInGameFrameUpdates % fTextureRotationTemp) / fTextureRotationTemp;
            }
            // Drawn while the stencil from part A is active, so only pixels inside the portal
            // shape appear.
            spriteBatch.Draw(txSpaceTexture, Utility.Vector2_ToInts(v2SpaceTexturePosition - CAS.Camera.v2TopLeft), null, Color.White, fRotation, v2SpaceTextureOffset, 1f, SpriteEffects.None, 0);

            // End the stencil.
            Program.game._RenderMaster_EndStencil();
        }
    }
}
