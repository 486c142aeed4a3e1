/*
 * Draws one texture several times per frame through the "GlowTrail" shader so that several glints
 * sweep across it at evenly spaced points of one looping cycle. Update advances the shared
 * counter. Render calls RenderLine once per trail, and each call gives the shader a progress value
 * offset by its own trail number. Each RenderLine call ends the caller's sprite batch and begins
 * it again twice: once with the effect bound for the draw, then without it. The caller must
 * therefore have a batch begun before Render and may keep drawing into it afterwards.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace SoG
{
    public class GlowTrailRenderComponent : RenderComponent
    {
        public Texture2D
            txTexture;
        public string
            sTextureAsset;
        public int
            iCounter,
            iLoopLength = 340,
            iTrails = 4;
        public float
            fLength = 0.2f;
        public Color
            cGlowColor = new Color(191, 255, 241);
        public Vector2
            v2Offset;

        /// <summary>
        /// The default trail length of 0.05 replaces the field's 0.2 initialiser, and it becomes
        /// the shader's gleamWidth.
        /// </summary>
        public GlowTrailRenderComponent(Texture2D p_txTextre, TransformComponent p_xMountTransform, float p_fTrailLength = 0.05f)
        {
            txTexture = p_txTextre;
            enType = RenderComponent.ComponentType.StaticRenderComponent;
            xTransform = p_xMountTransform;
            fLength = p_fTrailLength;
        }

        public override void Update()
        {
            iCounter++;
        }

        void RenderLine(SpriteBatch spriteBatch, int iLineNumber)
        {
            int iMyCounter = iCounter;
            // Spaces the trails evenly over the loop: 340 / 4 = 85, so the four trails run at
            // counter offsets 0, 85, 170 and 255.
            int iDivisor = iLoopLength / iTrails;
            iMyCounter += iDivisor * iLineNumber;

            if (iMyCounter < 0)
                return;

            float fSetter = iMyCounter % iLoopLength / (float)iLoopLength;

            // Effects can only be bound when a batch begins, so the open batch has to end before
            // the shader parameters are set and it is restarted.
            spriteBatch.End();

            Effect xEffect = Program.GetTheGame().dsxEffects["GlowTrail"].xEffect;
            xEffect.Parameters["progress"].SetValue(fSetter);
            xEffect.Parameters["gleamWidth"].SetValue(fLength);
            xEffect.Parameters["glowColor"].SetValue(cGlowColor.ToVector4());

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, xEffect);
            spriteBatch.Draw(txTexture,
                  Utility.Vector2_ToInts(xTransform.v2Pos + v2OffsetRenderPos) - xCamera.v2TopLeft,
                  null,
                  cColor * fAlpha,
                  fRotation,
                  v2Offset,
                  fScale,
                  enSpriteEffect,
                  0f);
            spriteBatch.End();

            // Reopens a plain batch with fixed states so the caller can keep drawing after Render
            // returns.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
        }

        public override void Render(SpriteBatch spriteBatch)
        {
            for (int i = 0; i < iTrails; i++)
            {
                RenderLine(spriteBatch, i);
            }
        }
    }
}
