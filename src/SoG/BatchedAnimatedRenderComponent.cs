/*
 * Draws one animation at many positions in a single pass, with each copy a little further along in
 * time so the copies do not move in step. The constructor takes the source component's animations,
 * alternate textures, transform and virtual height. Render moves the transform and shifts the tick
 * count for each position, then restores both afterwards.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG {
    public class BatchedAnimatedRenderComponent : AnimatedRenderComponent {
        public List<Vector2> lv2Positions = new List<Vector2>();

        public float fTickOffsetPerPosition;

        public BatchedAnimatedRenderComponent(AnimatedRenderComponent source, float fTickOffsetPerPosition = 4)
            : base(source.xOwnerObject) {
            this.dixAnimations = source.dixAnimations;
            this.dditxAlternateTextures = source.dditxAlternateTextures;
            this.xTransform = source.xTransform;
            this.fVirtualHeight = source.fVirtualHeight;
            this.fTickOffsetPerPosition = fTickOffsetPerPosition;
        }
        public override void Render(SpriteBatch spriteBatch) {
            var v2RealPos = this.xTransform.v2Pos;
            var fTickReference = this.fPassedTicks;

            for (var i = 0; i < this.lv2Positions.Count; i++) {
                // Ticks add up across the loop. With the default offset of 4, the first copy is 4
                // ticks ahead, the second 8, and so on. The frame rectangle is recomputed from the
                // new tick count before each draw.
                this.fPassedTicks += this.fTickOffsetPerPosition;
                GetCurrentAnimation().UpdateRecCurrentFrame();

                var v2Pos = this.lv2Positions[i];
                this.xTransform.v2Pos = v2Pos;
                base.Render(spriteBatch);
            }
            // Restoring the tick count and the position keeps the batch from advancing the real
            // animation or leaving the owner at the last batched spot.
            this.fPassedTicks = fTickReference;
            this.xTransform.v2Pos = v2RealPos;
        }
    }
}
