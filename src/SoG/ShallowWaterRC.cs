/*
 * Draws a water sprite through a distortion effect, with a stencil mask limiting it to the
 * footprint of a separate mask texture. Render ends the caller's open SpriteBatch and runs three
 * batches in order: a full-screen stencil increment, a mask increment at the sprite's position,
 * then the distorted draw where both increments landed. It finishes by reopening an alpha-blended
 * batch that uses the stencil state saved at the start. The three static DepthStencilState objects
 * are built on the first Render and shared by all instances.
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
    public class ShallowWaterRC : StaticRenderComponent, IPreRenderable
    {
        /// <summary>
        /// Sent to the effect's distortGrade parameter on every Render, just before the distorted
        /// draw.
        /// </summary>
        public float fDistortGrade = 0.1f;

        /// <summary>
        /// Sent to the effect's distortMapOffset parameter on every Render.
        /// </summary>
        public Vector2 v2DistortOffset;

        public float fRamAlpha = 1f;

        private GraphicsDevice graphics;

        /// <summary>
        /// Static, so all instances share them; they are separate from SuperWaterRC's fields of the
        /// same names and stay null until this class first renders.
        /// </summary>
        private static DepthStencilState readStencil, writeStencil, endStencil;

        public RenderTarget2D rt2dDistortionMos;

        /// <summary>
        /// Mask drawn in the second stencil batch with the sprite's own transform, colour and
        /// scale, so only its footprint gets the second increment that endStencil needs.
        /// </summary>
        public Texture2D txStencil = RenderMaster.txNullTex;

        public ShallowWaterRC(Texture2D p_txTextre, Vector2 p_v2Pos) : base(p_txTextre, new TransformComponent(p_v2Pos))
        {
            enType = RenderComponent.ComponentType.StaticRenderComponent;
            graphics = Program.game.GraphicsDevice;
            rt2dDistortionMos = new RenderTarget2D(graphics, 640, 360);
        }

        public void PreRender(SpriteBatch spriteBatch, GraphicsDevice graphics)
        {
        }

        public override void Render(SpriteBatch spriteBatch)
        {
            // Returns before End is called, so during the winter pass the caller's batch stays
            // open and untouched.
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
        
            // With reference 1, Less passes wherever 1 < stencil value. The water therefore
            // draws only where both passes above incremented the buffer.
            endStencil.StencilFunction = CompareFunction.Less;
            endStencil.StencilEnable = true;
            endStencil.ReferenceStencil = 1;
            endStencil.StencilPass = StencilOperation.Keep;
            }


            // Kept in RenderMaster's static fields: the third batch reuses the blend state, and
            // the batch reopened at the end restores the stencil state.
            RenderMaster.oldBlendState = graphics.BlendState;
            RenderMaster.oldStencilState = graphics.DepthStencilState;

            graphics.BlendState = RenderMaster.maskStencilBlendState;
            graphics.DepthStencilState = writeStencil;

            // SpriteBatch applies the states passed to Begin when it draws at End, so this batch
            // uses readStencil, not the writeStencil just put on the device.
            spriteBatch.Begin
                (
                    SpriteSortMode.Deferred,
                    RenderMaster.maskStencilBlendState,
                    SamplerState.PointClamp,
                    readStencil,
                    null,
                    Program.game.dsxEffects["OpaqueOnly"].xEffect
                );

            // A pixel at 0 that this full-screen draw writes goes to 1; IncrementSaturation stops
            // at the buffer's maximum instead of wrapping.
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


            // A pixel the mask also writes rises from 1 to 2, which passes endStencil's test (1 <
            // 2); a pixel written by only one draw stays at 1 and fails.
            spriteBatch.Draw(txStencil, Utility.Vector2_ToInts ( xTransform.v2Pos + v2OffsetRenderPos ) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor), null, cColor * fAlpha, fRotation, v2Offset, v2Scale, enSpriteEffect, 0f);

            spriteBatch.End();
            // end

            graphics.BlendState = RenderMaster.oldBlendState;
            graphics.DepthStencilState = endStencil;

            spriteBatch.Begin(
                SpriteSortMode.Deferred,
                RenderMaster.oldBlendState,
                SamplerState.PointClamp,
                endStencil,
                null,
                Program.game.dsxEffects["SelfDistortion"].xEffect);

            // Slot 1 carries the distortion map; ContentManager caches loaded assets, so loading
            // it each frame returns the same texture after the first time.
            Program.game.GraphicsDevice.Textures[1] = Program.game.Content.Load<Texture2D>("distortiontest");
            Program.game.GraphicsDevice.SamplerStates[1] = SamplerState.PointClamp;

            Program.game.dsxEffects["SelfDistortion"].xEffect.Parameters["distortGrade"].SetValue(fDistortGrade);
            Program.game.dsxEffects["SelfDistortion"].xEffect.Parameters["distortMapOffset"].SetValue(v2DistortOffset);

            // Uses the same position maths as the mask draw, so water and mask line up when both
            // textures share size and origin.
            spriteBatch.Draw(txTexture, Utility.Vector2_ToInts(xTransform.v2Pos + v2OffsetRenderPos) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor), null, cColor * fAlpha, fRotation, v2Offset, v2Scale, enSpriteEffect, 0f);
            
            // end
            spriteBatch.End();

            // Leaves a batch open, as on entry, so the caller's later Draw and End calls still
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
