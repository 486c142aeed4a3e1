/*
 * Makes an animated artifact trail an enemy at an offset, bobbing vertically and optionally
 * squashing a shadow and spawning ghost-image trails. While iFreezeFor is positive, Update only
 * counts it down. Otherwise it picks a height target from liTargetYs, eases the render offset
 * toward it, and eases the world position toward the enemy's position plus v2CurrentOffsetFromDad
 * by fSpeedFactor. Shake is added after easing and subtracted again on the next tick, so it never
 * builds up in the eased position.
 */
using System.Collections.Generic;
using SoG;
using Microsoft.Xna.Framework;

namespace Watchers
{
    public class DadArtifactWatcher : Watcher
    {
        public AnimatedRenderComponent xArc;

        // The Dad is at Y position 0. Every artifact has a slightly different alignment around y position 0, saying in which range they're supposed to wobble.
        public List<int> liTargetYs;

        public StaticRenderComponent rcShadow;
        public float fShadowBaseSize;

        public Enemy xDad;

        public int iCounter;

        public Vector2 v2CurrentOffsetFromDad;

        /// <summary>
        /// Replaces the computed height target whenever nonzero, so 0 means no override.
        /// </summary>
        public float fOverrideYTarget;

        public float fBaseYTarget;

        public Vector2 v2DefaultOffset;

        public float fSpeedFactor = 0.05f;

        public bool bBobbing = true;

        public bool bAutoCreateTrails = true;

        public bool bMatchDadMovementsPerfectly;

        public Vector2 v2ShakeAdd;

        public int iFreezeFor;

        public Vector2 MovementDirection;

        private Vector2 v2LastShake;

        private Vector2 v2LastDadPos;

        public Vector2 RenderedPosition
        {
            get { return this.xArc.xTransform.v2Pos + this.xArc.v2OffsetRenderPos; }
        }

        public DadArtifactWatcher(Enemy xDad, AnimatedRenderComponent xArtifactRC, float fBaseYTarget, List<int> liTargetYs, StaticRenderComponent rcShadow = null, float fShadowBaseSize = 1f)
        {
            this.xDad = xDad;
            this.xArc = xArtifactRC;
            this.liTargetYs = liTargetYs;
            this.rcShadow = rcShadow;
            this.fShadowBaseSize = fShadowBaseSize;
            this.fBaseYTarget = fBaseYTarget;
            this.v2LastDadPos = xDad.xTransform.v2Pos;
        }

        public override void Update()
        {
            if (this.iFreezeFor > 0)
            {
                this.iFreezeFor--;
                return;
            }
            this.iCounter += 1;
            // Advances one entry every four ticks and wraps; an empty liTargetYs makes the modulo
            // throw.
            int iFrame = (this.iCounter / 4) % this.liTargetYs.Count;

            float fYTarget = -this.liTargetYs[iFrame] - this.fBaseYTarget + this.xDad.xRenderComponent.v2OffsetRenderPos.Y;

            if (this.fOverrideYTarget != 0) fYTarget = this.fOverrideYTarget;

            if (this.bBobbing) this.xArc.v2OffsetRenderPos.Y = MathHelper.Lerp(this.xArc.v2OffsetRenderPos.Y, fYTarget, 0.05f);

            if (this.rcShadow != null)
            {
                // Example: fBaseYTarget 10 and offset -13 give (-13 + 10) / -3 = 1, so the
                // shadow's x scale becomes 0.7 times fShadowBaseSize.
                float fAbsOffset = (this.xArc.v2OffsetRenderPos.Y - -this.fBaseYTarget) / -3f;
                this.rcShadow.v2Scale = new Vector2((1 - 0.3f * fAbsOffset), 1f) * this.fShadowBaseSize;
            }

            if (Vector2.Distance(this.xArc.xTransform.v2Pos, this.xDad.xTransform.v2Pos + v2CurrentOffsetFromDad) > 30 && this.iCounter % 3 == 0 && this.bAutoCreateTrails)
                Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(this.xArc.xTransform.v2Pos, this.xArc));

            Vector2 v2Pos = this.xArc.xTransform.v2Pos - this.v2LastShake;
            // Adding the enemy's displacement since the last tick first leaves the lerp to close
            // only the remaining gap.
            if (this.bMatchDadMovementsPerfectly) v2Pos += xDad.xTransform.v2Pos - this.v2LastDadPos;
            Vector2 v2NewPos = Vector2.Lerp(v2Pos, xDad.xTransform.v2Pos + this.v2CurrentOffsetFromDad, this.fSpeedFactor);
            // Only updated when the artifact moved, since normalizing a zero vector yields NaN.
            if (v2NewPos != v2Pos) this.MovementDirection = Vector2.Normalize(v2NewPos - v2Pos);
            this.xArc.xTransform.v2Pos = v2NewPos + this.v2ShakeAdd;
            this.v2LastShake = this.v2ShakeAdd;
            this.v2LastDadPos = xDad.xTransform.v2Pos;
        }
    }
}
