/*
 * Draws a sprite plus a trail of fainter copies offset along v2BlurDirection. Render draws the
 * sprite once, then on the outermost call moves the shared transform step by step and calls itself
 * for each copy. The bInBlurRender flag makes those nested calls draw a single copy and return.
 * The transform position and fAlpha are restored after the loop.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public class StaticRenderComponent_Blurrable : StaticRenderComponent
    {
        public Vector2 v2BlurDirection;
        public int iBlurSteps;
        /// <summary>
        /// Set during the blur loop so that nested Render calls draw one copy and stop instead of
        /// recursing further.
        /// </summary>
        bool bInBlurRender;

        public bool bBiDirectional = true;

        public StaticRenderComponent_Blurrable(Texture2D p_txTextre, TransformComponent p_xMountTransform)
            : base(p_txTextre, p_xMountTransform)
        {

        }

        public override void Render(SpriteBatch spriteBatch)
        {
            if (txTexture == RenderMaster.txNullTex)
            {
                return; //The nullTex is basically completly invisible, no point in rendering it
            }

            if (delRenderBefore != null)
            {
                delRenderBefore(spriteBatch);
            }

            // The base texture is replaced by the twilight texture during twilight rendering when
            // one is set, and a per-pass alternate for the current pass overrides both.
            txToUse = txTexture;
            if (RenderMaster.NowRenderingTwilight && txTwilightRender != null)
            {
                txToUse = txTwilightRender;
            }

            if (dentxAlternateTextures.ContainsKey(RenderMaster.enCurrentPass))
            {
                txToUse = dentxAlternateTextures[RenderMaster.enCurrentPass];
            }

            if (xEffectWrapper == null)
            {
                spriteBatch.Draw(txToUse, Utility.Vector2_ToInts(xTransform.v2Pos + v2OffsetRenderPos) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor), null,
                                 cColor * fAlpha, fRotation, v2Offset, v2Scale, enSpriteEffect, 0f);
            }
            else
            {
                // A shader needs its own batch, so the caller's open batch is ended and a plain
                // one is begun again afterwards, leaving the caller able to keep drawing.
                spriteBatch.End();
                foreach (KeyValuePair<string, float> x in dsfFloatShaderParameters)
                {
                    xEffectWrapper.xEffect.Parameters[x.Key].SetValue(x.Value);
                }
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, xEffectWrapper.xEffect);
                spriteBatch.Draw(txToUse, Utility.Vector2_ToInts(xTransform.v2Pos + v2OffsetRenderPos) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor), null,
                                 cColor * fAlpha, fRotation, v2Offset, v2Scale, enSpriteEffect, 0f);
                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
            }

            if (bInBlurRender)
            {
                return;
            }

            bInBlurRender = true;
            Vector2 v2Before = xTransform.v2Pos;
            float fAlphaBefore = fAlpha;
            // Example: fAlpha 1, iBlurSteps 4 and bidirectional give eight copies at alpha 0.25,
            // at offsets 0, ±1, ±2 and ±3 times the direction.
            fAlpha /= iBlurSteps;

            for (int i = 0; i < iBlurSteps; i++)
            {
                xTransform.v2Pos = v2Before + v2BlurDirection * i;
                Render(spriteBatch);

                if (bBiDirectional)
                {
                    xTransform.v2Pos = v2Before - v2BlurDirection * i;
                    Render(spriteBatch);
                }
            }
            xTransform.v2Pos = v2Before;

            fAlpha = fAlphaBefore;
            bInBlurRender = false;
        }
    }
}
