/*
 * Draws a sprite through the SineWaves effect, animated by a phase that Update advances once per
 * call and wraps every fLoopLength calls. Render ends the caller's batch, sets the shader
 * parameters, draws the texture chosen for the current pass, and reopens an alpha-blended batch.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SoG.Lighting;

namespace SoG
{
    public class SuperDuperWaterRC : StaticRenderComponent
    {
        public float fProgress;

        public float fVersion;

        public float fWaveWidth;

        public float fWaveHeight = 3f;

        public float fLoopLength;


        public int iCounter;

        public SuperDuperWaterRC(Texture2D p_txTextre, Vector2 p_v2Pos) : base(p_txTextre, new TransformComponent(p_v2Pos))
        {
            enType = RenderComponent.ComponentType.StaticRenderComponent;
        }

        public override void Update()
        {
            iCounter++;

            // don't let float get too big ;)
            int iInt = (int) fLoopLength;
            // fLoopLength is truncated to int and must be at least 1, or the modulo throws
            // DivideByZeroException. Example: fLoopLength 120 and iCounter 150 give 30 / 120 =
            // 0.25, so fProgress = 0.25 × 2π ≈ 1.57.
            int iTemp = iCounter % iInt;
            fProgress = ((float)iTemp) / iInt;
            fProgress *= (float)Math.PI * 2f;
        }

        public override void Render(SpriteBatch spriteBatch)
        {
            spriteBatch.End();



            Effect effect = Program.game.dsxEffects["SineWaves"].xEffect;
            effect.Parameters["progress"].SetValue(fProgress);
            // Always the base texture's size, even when an alternate texture is drawn below.
            effect.Parameters["width"].SetValue(txTexture.Width);
            effect.Parameters["height"].SetValue(txTexture.Height);
            effect.Parameters["version"].SetValue(fVersion);
            effect.Parameters["wavewidth"].SetValue(fWaveWidth);
            effect.Parameters["waveheight"].SetValue(fWaveHeight);

            // Null blend and stencil states make SpriteBatch fall back to alpha blending and no
            // depth-stencil testing.
            spriteBatch.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp, null, null, effect);

            Texture2D txFinalTexture = txTexture;

            if (dentxAlternateTextures.ContainsKey(RenderMaster.enCurrentPass))
                txFinalTexture = dentxAlternateTextures[RenderMaster.enCurrentPass];

            // A pass mapped to txNullTex draws nothing.
            if (txFinalTexture != RenderMaster.txNullTex)
                spriteBatch.Draw(txFinalTexture, Utility.Vector2_ToInts(xTransform.v2Pos + v2OffsetRenderPos) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor), null, cColor * fAlpha, fRotation, v2Offset, v2Scale, enSpriteEffect, 0f);

            spriteBatch.End();


            // RenderMaster.oldStencilState is never set here, so it holds whatever another
            // component saved last.
            spriteBatch.Begin(
                SpriteSortMode.Deferred,
                BlendState.AlphaBlend,
                SamplerState.PointClamp,
                RenderMaster.oldStencilState,
                null);

        }
    }
}
