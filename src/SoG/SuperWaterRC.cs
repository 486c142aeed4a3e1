/*
 * Draws a water sprite through the SuperSelfDistortion effect, with a distortion map in texture
 * slot 1 and txGradeTexture in slot 2. A stencil mask limits the draw to the footprint of a
 * separate mask texture. Render ends the caller's batch and runs three batches in order: a
 * full-screen stencil increment, a mask increment at the sprite's position, and the distorted draw
 * where both increments landed. It then reopens an alpha-blended batch with the stencil state
 * saved at the start. Nothing is drawn during the winter season pass.
 */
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
    public class SuperWaterRC : StaticRenderComponent, IPreRenderable
    {
        /// <summary>
        /// Sent to the effect's distortGrade parameter on every Render.
        /// </summary>
        public float fDistortGrade = 0.1f;

        public Vector2 v2DistortOffset;

        public float fRamAlpha = 1f;

        private GraphicsDevice graphics;

        /// <summary>
        /// Bound as is to texture slot 2, with point sampling, before each distorted draw.
        /// </summary>
        public Texture2D txGradeTexture;

        public RenderTarget2D rt2dDistortionMos;

        /// <summary>
        /// Mask drawn with the sprite's own transform, so only its footprint reaches the stencil
        /// value of 2 that endStencil needs.
        /// </summary>
        public Texture2D txStencil = RenderMaster.txNullTex;

        public SuperWaterRC(Texture2D p_txTextre, Vector2 p_v2Pos) : base(p_txTextre, new TransformComponent(p_v2Pos))
        {
            enType = RenderComponent.ComponentType.StaticRenderComponent;
            graphics = Program.game.GraphicsDevice;
            rt2dDistortionMos = new RenderTarget2D(graphics, 640, 360);
        }

        public void PreRender(SpriteBatch spriteBatch, GraphicsDevice graphics)
        {
        }

        /// <summary>
        /// Static and shared by all instances of this class; built on the first Render.
        /// </summary>
        private static DepthStencilState readStencil, writeStencil, endStencil;

        public override void Render(SpriteBatch spriteBatch)
        {
            // Returns before End, leaving the caller's batch open and untouched.
            if (RenderMaster.enCurrentPass == RenderMaster.PlayfieldRenderPass.Season_Winter)
                return;

            // stencil test pass
            spriteBatch.End();

            // The three states are made once and shared by every render.
            if (readStencil == null)
            {
            readStencil = new DepthStencilState();

            writeStencil = new DepthStencilState();

            endStencil = new DepthStencilState();


            readStencil.StencilFunction = CompareFunction.Always;
            readStencil.StencilEnable = true;
            readStencil.ReferenceStencil = 0;
            readStencil.StencilPass = StencilOperation.IncrementSaturation;

            writeStencil.StencilFunction = CompareFunction.Always;
            writeStencil.StencilEnable = true;
            writeStencil.ReferenceStencil = 1;
            writeStencil.StencilPass = StencilOperation.IncrementSaturation;
        
            // Draws pass where stencil > 1 (reference 1, Less), using the values the two
            // increment passes wrote.
            endStencil.StencilFunction = CompareFunction.Less;
            endStencil.StencilEnable = true;
            endStencil.ReferenceStencil = 1;
            endStencil.StencilPass = StencilOperation.Keep;
            }


            // The saved blend state drives the third batch, and the saved stencil state is
            // restored by the batch reopened at the end.
            RenderMaster.oldBlendState = graphics.BlendState;
            RenderMaster.oldStencilState = graphics.DepthStencilState;

            graphics.BlendState = RenderMaster.maskStencilBlendState;
            graphics.DepthStencilState = writeStencil;

            // SpriteBatch applies the states given to Begin when it draws at End, so readStencil,
            // not the device's writeStencil, governs this batch.
            spriteBatch.Begin
                (
                    SpriteSortMode.Deferred,
                    RenderMaster.maskStencilBlendState,
                    SamplerState.PointClamp,
                    readStencil,
                    null,
                    Program.game.dsxEffects["OpaqueOnly"].xEffect
                );

            // A pixel at 0 that this draw writes goes to 1; saturation stops the count at the
            // maximum instead of wrapping to 0.
            spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(0, 0, 640, 360), Color.White);

            spriteBatch.End();


            spriteBatch.Begin
                (
                    SpriteSortMode.Deferred,
                    RenderMaster.maskStencilBlendState,
                    SamplerState.PointClamp,
                    writeStencil,
                    null,
                    Program.game.dsxEffects["OpaqueOnly"].xEffect
                );


            // Pixels under the mask go from 1 to 2 and pass endStencil (1 < 2); pixels written by
            // only one batch stay at 1 and are skipped.
            spriteBatch.Draw(txStencil, Utility.Vector2_ToInts ( xTransform.v2Pos + v2OffsetRenderPos ) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor), null, cColor * fAlpha, fRotation, v2Offset, v2Scale, enSpriteEffect, 0f);

            spriteBatch.End();
            // end

            graphics.BlendState = RenderMaster.oldBlendState;
            graphics.DepthStencilState = endStencil;

            // The water texture itself is sampled with AnisotropicClamp, while slots 1 and 2 below
            // use point sampling.
            spriteBatch.Begin(
                SpriteSortMode.Deferred,
                RenderMaster.oldBlendState,
                SamplerState.AnisotropicClamp,
                endStencil,
                null,
                Program.game.dsxEffects["SuperSelfDistortion"].xEffect);

            // ContentManager caches assets by name, so this per-frame load returns the same
            // texture after the first time.
            Program.game.GraphicsDevice.Textures[1] = Program.game.Content.Load<Texture2D>("distortiontest");
            Program.game.GraphicsDevice.SamplerStates[1] = SamplerState.PointClamp;

            Program.game.GraphicsDevice.Textures[2] = txGradeTexture;
            Program.game.GraphicsDevice.SamplerStates[2] = SamplerState.PointClamp;

            Program.game.dsxEffects["SuperSelfDistortion"].xEffect.Parameters["distortGrade"].SetValue(fDistortGrade);
            Program.game.dsxEffects["SuperSelfDistortion"].xEffect.Parameters["distortMapOffset"].SetValue(v2DistortOffset);   

            spriteBatch.Draw(txTexture, Utility.Vector2_ToInts ( xTransform.v2Pos + v2OffsetRenderPos ) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor), null, cColor * fAlpha, fRotation, v2Offset, v2Scale, enSpriteEffect, 0f);
            
            // end
            spriteBatch.End();

            // Leaves a batch open, as on entry, so the caller's following Draw and End calls still
            // have a batch to work with.
            spriteBatch.Begin(
                SpriteSortMode.Deferred,
                BlendState.AlphaBlend,
                SamplerState.PointClamp,
                RenderMaster.oldStencilState,
                null);
        }

        public override void ReflectionRender(SpriteBatch spriteBatch)
        {
        }

    }
}
