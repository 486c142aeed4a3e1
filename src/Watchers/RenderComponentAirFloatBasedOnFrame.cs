using System.Collections.Generic;
using SoG;
using Microsoft.Xna.Framework;

namespace Watchers
{
    /// <summary>
    /// The renderpos of the AnimatedRenderComponent is shifted dependent on the frame it is on right now.
    /// This gives the impression of something being in the air, waving around.
    /// </summary>
    public class RenderComponentAirFloatBasedOnFrame : Watcher
    {
        /// <summary>
        /// The animated component whose render offset is lifted.
        /// </summary>
        public AnimatedRenderComponent xArc;

        public List<int> liOffsets;

        public StaticRenderComponent rcShadow;

        public List<ushort> liRelevantAnimations;

        public float fShadowBaseSize;

        private int iCounter;
        public float fAdd;
        public bool bMoveOffset = true;

        public RenderComponentAirFloatBasedOnFrame(AnimatedRenderComponent xArc, List<ushort> liRelevantAnimations, List<int> liOffsets, StaticRenderComponent rcShadow = null, float fShadowBaseSize = 1f)
        {
            // Offsets are positive, but we go into the other direction. 0 means railed to the ground, 3 means 3 pixels high above.

            this.xArc = xArc;
            this.liRelevantAnimations = liRelevantAnimations;
            this.liOffsets = liOffsets;
            this.rcShadow = rcShadow;
            this.fShadowBaseSize = fShadowBaseSize;
        }

        public override void Update()
        {
            int iFrame = 0;

            if (this.liRelevantAnimations != null)
            {
                iFrame = xArc.GetCurrentAnimation().iRenderedFrame;

                // With relevant animations set, the offset follows the rendered frame; frames
                // beyond the list leave the offset unchanged.
                if (this.liOffsets.Count > iFrame && this.bMoveOffset) this.xArc.v2OffsetRenderPos.Y = -this.liOffsets[iFrame];
            }
            else
            {
                this.iCounter += 1;
                // Without them, each offset is held for four frames and the list cycles; an empty
                // list would divide by zero.
                iFrame = (this.iCounter / 4) % this.liOffsets.Count;
                if (this.bMoveOffset) this.xArc.v2OffsetRenderPos.Y = -this.liOffsets[iFrame] + this.fAdd;
            }

            if (this.rcShadow != null)
            {
                // Four pixels of height counts as one unit, e.g. 4 pixels up shrinks the shadow's
                // width to 1 - 0.3 = 0.7 when the base size is 1.
                float fAbsOffset = (this.xArc.v2OffsetRenderPos.Y / -4);
                this.rcShadow.v2Scale = new Vector2(1 - 0.3f * fAbsOffset * this.fShadowBaseSize, 1f);
            }
        }
    }
}
