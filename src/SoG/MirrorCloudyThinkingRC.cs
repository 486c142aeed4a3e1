/*
 * Draws a texture once as a black silhouette, then again through the TwoTextureAlpha effect. The
 * effect gets two copies of the same map texture, an effect grade, and two scroll offsets. Update
 * moves the offsets in opposite directions by 0.004 per axis per call. Render passes them as
 * alphaMapOffsetA and alphaMapOffsetB. Render ends the caller's batch twice and leaves a plain
 * alpha-blend batch running when it returns.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG {
    public class MirrorCloudyThinkingRC : RenderComponent {
        public Vector2 v2Offset;
        public Texture2D txTexture, txCloudTextureA, txCloudTextureB; 
        public Vector2 v2ScrollProgressA = Vector2.Zero, v2ScrollSpeedA = new Vector2(0.004f), v2ScrollProgressB = Vector2.Zero, v2ScrollSpeedB = new Vector2(-0.004f);
        public float fEffectGrade = 1.5f;
        /// <summary>
        /// The parameterless constructor only loads the two maps. txTexture and v2Offset must be
        /// assigned before Render draws with them.
        /// </summary>
        public MirrorCloudyThinkingRC() {
            this.txCloudTextureA = CAS.RegionContent.Load<Texture2D>("distortiontest");
            this.txCloudTextureB = CAS.RegionContent.Load<Texture2D>("distortiontest");
        }
        /// <summary>
        /// Chaining to the parameterless constructor loads the maps first. The draw origin then
        /// comes from the given texture.
        /// </summary>
        public MirrorCloudyThinkingRC(Texture2D txTexture)
            :this() {
            this.txTexture = txTexture;
            v2Offset = Utility.PointToVector2(txTexture);
        }

        public override void Update() {
            this.v2ScrollProgressA += this.v2ScrollSpeedA;
            // The offsets grow without limit. The wrap samplers set in Render make any offset
            // repeat across the map instead of clamping at its edge.
            this.v2ScrollProgressB += this.v2ScrollSpeedB;
        }

        public override void Render(SpriteBatch spriteBatch) {
            // This silhouette goes into the caller's current batch and is flushed by the End
            // below, so it lies beneath the effect pass.
            spriteBatch.Draw(this.txTexture, Utility.Vector2_ToInts(this.xTransform.v2Pos
                + this.v2OffsetRenderPos - xCamera.v2TopLeft), null, Color.Black * fAlpha, this.fRotation, this.v2Offset, this.v2Scale, this.enSpriteEffect, 0); //the base image just for the status effect
            
            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp,
                DepthStencilState.Default, null, Program.game.dsxEffects["TwoTextureAlpha"].xEffect);

            // The textures and sampler states are bound after Begin. With deferred sorting, the
            // batch is only drawn at End, so slots 1 and 2 hold the maps by then.
            Program.game.GraphicsDevice.Textures[1] = this.txCloudTextureA; 
            Program.game.GraphicsDevice.SamplerStates[1] = SamplerState.PointWrap;

            Program.game.GraphicsDevice.Textures[2] = this.txCloudTextureB; 
            Program.game.GraphicsDevice.SamplerStates[2] = SamplerState.PointWrap;

            Program.game.dsxEffects["TwoTextureAlpha"].xEffect.Parameters["effectGrade"].SetValue(this.fEffectGrade);

            Program.game.dsxEffects["TwoTextureAlpha"].xEffect.Parameters["alphaMapOffsetA"].SetValue(this.v2ScrollProgressA);
            Program.game.dsxEffects["TwoTextureAlpha"].xEffect.Parameters["alphaMapOffsetB"].SetValue(this.v2ScrollProgressB);

            spriteBatch.Draw(this.txTexture, Utility.Vector2_ToInts(this.xTransform.v2Pos + this.v2OffsetRenderPos - xCamera.v2TopLeft),
                null, this.cColor * this.fAlpha,
                this.fRotation, v2Offset, this.v2Scale, this.enSpriteEffect, 0);

            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
        }
    }
}
