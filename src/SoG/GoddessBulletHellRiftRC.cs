/*
 * Draws a rift texture three times each frame: once with the current batch settings, once through
 * the "Glow" shader, and once into the stencil. The stenciled shape is then filled with a space
 * texture drawn at four times scale and spinning once every 600 frame updates. Each rift draw uses
 * the same position: transform position plus render offset, minus the camera top-left scaled by
 * the parallax factor. Each of those two parts is rounded to ints separately.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class GoddessBulletHellRiftRC : RenderComponent
    {
        public Texture2D txRiftTexture, txSpaceTexture;
        /// <summary>
        /// Used as the draw origin of the rift texture, so rotation and scale pivot on this point.
        /// </summary>
        public Vector2 v2Offset;

        public GoddessBulletHellRiftRC(Vector2 v2Position, Texture2D txRiftTexture, Texture2D txSpaceTexture, Vector2 v2Offset)
        {
            xTransform = new TransformComponent(v2Position);
            this.txRiftTexture = txRiftTexture;
            this.txSpaceTexture = txSpaceTexture;
            this.v2Offset = v2Offset;
        }

        public override void Render(SpriteBatch spriteBatch)
        {
            // Render the rift first to the prestencil texture.
            spriteBatch.Draw(txRiftTexture, Utility.Vector2_ToInts(xTransform.v2Pos + v2OffsetRenderPos) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor), null, cColor * fAlpha, fRotation, v2Offset, v2Scale, enSpriteEffect, 0);

            // Render the rift background with glow.
            GlowParameters xGlow = new GlowParameters(new Color(220, 254, 250), txRiftTexture, 1f, 1, new float[] { 1f, 0.5f, 0.25f });
            // The shared Glow shader is set up before the batch restarts with it. It gets a
            // cyan-white tint, the rift texture and falloff weights 1, 0.5 and 0.25.
            xGlow.SetEffectParameters(CAS.GetShader("Glow"));
            // Ending flushes the first rift draw under the old batch settings. Immediate mode then
            // applies the shader to each draw as it is issued.
            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp, null, null, CAS.GetShader("Glow"));
            spriteBatch.Draw(txRiftTexture, Utility.Vector2_ToInts(xTransform.v2Pos + v2OffsetRenderPos) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor), null, cColor * fAlpha, fRotation, v2Offset, v2Scale, enSpriteEffect, 0);

            // Begin a stencil using the texture we rendered.
            Program.game._RenderMaster_BeginStencil_CustomPartA();
                // The same rift draw again, this time defining the area the space texture may
                // fill.
                spriteBatch.Draw(txRiftTexture, Utility.Vector2_ToInts(xTransform.v2Pos + v2OffsetRenderPos) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor), null, cColor * fAlpha, fRotation, v2Offset, v2Scale, enSpriteEffect, 0);
            Program.game._RenderMaster_BeginStencil_CustomPartB(null);
                // Draw the spinning space texture within.
                spriteBatch.Draw(txSpaceTexture, new Vector2(320, 180), null, Color.White, MathHelper.TwoPi * (Program.game.xStateMaster.iInGameFrameUpdates % 600f) / 600f, new Vector2(320f, 180f), 4f, SpriteEffects.None, 0);
            Program.game._RenderMaster_EndStencil();
        }
    }
}
