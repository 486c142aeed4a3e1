/*
 * Draws the active animation frame with additive blending. It ends the caller's sprite batch,
 * draws in its own additive batch, then reopens a deferred, alpha-blended, point-clamped batch.
 * The caller must already have a batch open and must expect that state afterwards.
 */
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class NonAdditiveAnimatedRenderComponent : AnimatedRenderComponent
    {
        public NonAdditiveAnimatedRenderComponent(IEntity xOwnerObject) : base(xOwnerObject)
        {
        }

        public override void Render(SpriteBatch spriteBatch)
        {
            // A null-texture animation draws nothing and leaves the batch untouched.
            if (dixAnimations[iActiveAnimation].txTexture == RenderMaster.txNullTex)
            {
                return;
            }

            txToUse = dixAnimations[iActiveAnimation].txTexture;
            // A texture registered for the current render pass and active animation replaces the
            // animation's own texture.
            if (dditxAlternateTextures.ContainsKey(RenderMaster.enCurrentPass))
            {
                if (dditxAlternateTextures[RenderMaster.enCurrentPass].ContainsKey(iActiveAnimation))
                {
                    txToUse = dditxAlternateTextures[RenderMaster.enCurrentPass][iActiveAnimation];
                }
            }

            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, SamplerState.PointClamp, DepthStencilState.Default, null, null);

            // The world position and the parallax-scaled camera corner are each rounded to ints
            // before subtraction, which keeps the sprite on whole pixels.
            spriteBatch.Draw(txToUse, Utility.Vector2_ToInts(xTransform.v2Pos + v2OffsetRenderPos)
                - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor), dixAnimations[iActiveAnimation].recCurrentFrame, cColor * fAlpha,
                fRotation, dixAnimations[iActiveAnimation].v2PositionOffset, v2Scale, enSpriteEffect, 0);


            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, null);
        }
    }
}
