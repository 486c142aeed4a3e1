/*
 * Draws another animated component's current frame from a different texture. It follows the
 * parent's frame rectangle, frame offset, position, rotation, scale and sprite effect, but uses
 * its own color, alpha and parallax. Without an effect wrapper, it draws straight into the
 * caller's batch. With one, it ends that batch, pushes its float parameters into the effect, draws
 * in a batch of its own, and then starts a plain batch again.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

using System.Collections.Generic;

namespace SoG {

    public class ReplacedTextureAnimatedRC : RenderComponent {

        public ReplacedTextureAnimatedRC(AnimatedRenderComponent rcParent, Texture2D txToUse)
        {
            this.rcParent = rcParent;
            this.txToUse = txToUse;
            this.xTransform = rcParent.xTransform;
        }
        public AnimatedRenderComponent rcParent;
        public Texture2D txToUse;

        public override void Render( SpriteBatch spriteBatch )
        {
            // txToUse must use the same frame layout as the parent's texture, because the parent's
            // source rectangle is applied to it unchanged.
            Rectangle recAnimation = this.rcParent.GetCurrentAnimation().recCurrentFrame;
            Vector2 v2Offset = this.rcParent.GetCurrentAnimation().v2PositionOffset;
            if (this.xEffectWrapper == null) {
                // The camera offset is scaled by this component's parallax factor. With a factor
                // of 0, the sprite ignores camera movement; with 1, it moves with the world.
                spriteBatch.Draw( this.txToUse, Utility.Vector2_ToInts( this.rcParent.xTransform.v2Pos + this.rcParent.v2OffsetRenderPos ) - Utility.Vector2_ToInts( xCamera.v2TopLeft * this.v2ParallaxFactor ), recAnimation, this.cColor * fAlpha, this.rcParent.fRotation, v2Offset, this.rcParent.v2Scale, this.rcParent.enSpriteEffect, 0 );
                return;
            }
            spriteBatch.End();
            foreach (KeyValuePair<string, float> kvpFiort in dsfFloatShaderParameters) {
                this.xEffectWrapper.xEffect.Parameters[kvpFiort.Key].SetValue(kvpFiort.Value);
            }
            // The Cooldown effect also samples a reference texture in slot 1, which is bound here
            // before the effect's batch begins.
            if (xEffectWrapper == Program.game.dsxEffects["Cooldown"]) {
                Program.game.GraphicsDevice.Textures[1] = HudRenderComponent.txCooldownReference_180split;
                Program.game.GraphicsDevice.SamplerStates[1] = SamplerState.PointClamp;
            }
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, this.xEffectWrapper.xEffect);
            spriteBatch.Draw( this.txToUse, Utility.Vector2_ToInts( this.rcParent.xTransform.v2Pos + this.rcParent.v2OffsetRenderPos ) - Utility.Vector2_ToInts( xCamera.v2TopLeft * this.v2ParallaxFactor ), recAnimation, this.cColor * fAlpha, this.rcParent.fRotation, v2Offset, this.rcParent.v2Scale, this.rcParent.enSpriteEffect, 0 );
            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp,DepthStencilState.Default,null);
        }
    }
}
