/*
 * Effect that travels in a straight line from its spawn point to v2Target at a fixed speed. It can
 * arc its render offset upward as a lob on the way. Survive time is the distance divided by the
 * speed. On the last frame it spawns enSpawnEffectOnEnd through Recall, snaps to the target and
 * marks itself for destruction.
 */
using System;
using Microsoft.Xna.Framework;
namespace SoG
{
    public class _Effect_TargetedAnimated : SortedAnimated
    {
        public Vector2 v2Target;
        protected Vector2 v2TravelDirSpeed;

        protected int iSurviveTime;
        protected int iCounter;
        public float fRotationMod;
        public float fScaleMod = 1f;//Once per frame
        private int iFadeIn;

        public float fLobPeakHeight;
        public float fLobStartHeight;
        public float fLobEndHeight;

        public SortedAnimated.SortedAnimatedEffects enSpawnEffectOnEnd = SortedAnimated.SortedAnimatedEffects.None;

        public _Effect_TargetedAnimated(Vector2 v2Position, Vector2 v2Target, SortedAnimated.SortedAnimatedEffects enEffect, SortedAnimated.SortedAnimatedEffects enEffectAtEnd, float p_fTravelDirSpeed)
            : base(v2Position, enEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)
        {
            this.v2TravelDirSpeed = Utility.Normalize(v2Target - v2Position) * p_fTravelDirSpeed;
            this.enSpawnEffectOnEnd = enEffectAtEnd;

            // Truncated to whole frames. Distance 100 at speed 3 gives 33 frames covering 99
            // units; the snap to v2Target on the last frame covers the rest.
            iSurviveTime = (int)(Vector2.Distance(v2Position, v2Target) / p_fTravelDirSpeed);
        }

        public void SetFadeIn(int iFadeIn)
        {
            this.iFadeIn = iFadeIn;
            xRenderComponent.fAlpha = 0f;
        }

        /// <summary>
        /// Spawns a plain SortedAnimated of the end effect at the current position, with the same
        /// virtual height. Update calls this before snapping to v2Target, so the end effect appears
        /// at the last stepped position.
        /// </summary>
        public override void Recall()
        {
            IEffect xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xTransform.v2Pos, this.enSpawnEffectOnEnd, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xEffect.xRenderComponent.fVirtualHeight = this.xRenderComponent.fVirtualHeight;
        }

        public override void Update()
        {
            if (((AnimatedRenderComponent)xRenderComponent).GetCurrentAnimation().bIsMoveCancellable)
                xTransform.v2Pos += v2TravelDirSpeed;

            if (iFadeIn > 0 && iCounter <= iFadeIn)
            {
                xRenderComponent.fAlpha = iCounter / (float)iFadeIn;
            }

            iCounter++;

            xRenderComponent.fRotation += fRotationMod;
            xRenderComponent.fScale *= fScaleMod;

            if (fLobPeakHeight > 0f)
            {
                // First half: height = start + (peak − start) × (1 − (t − 1)²), which eases out to
                // the peak at the midpoint. Survive 40, start 0, peak 20: counter 10 gives t = 0.5
                // and 20 × 0.75 = 15 units up. Y is negated because up is negative screen Y.
                if (iCounter < iSurviveTime / 2)
                {
                    int fMaxSurviveTime = iSurviveTime / 2;
                    float t = iCounter / (float)fMaxSurviveTime;
                    float fTModTime = (1f - (float)Math.Pow(t - 1, 2f));
                    float fDiff = fLobPeakHeight - fLobStartHeight;
                    float n = fLobStartHeight + fDiff * fTModTime;
                    xRenderComponent.v2OffsetRenderPos.Y = -n;
                }
                else
                {
                    int timeMod = iSurviveTime / 2;
                    // Second half: height = end + (peak − end) × (1 − t²), falling from the peak
                    // to fLobEndHeight as t goes from 0 to 1.
                    float t = (iCounter - timeMod) / (float)timeMod;
                    float fTModTime = (1f - (float)Math.Pow(t, 2f));
                    float fTot = fLobPeakHeight - fLobEndHeight;
                    float x = (fTot * fTModTime) + fLobEndHeight;
                    xRenderComponent.v2OffsetRenderPos.Y = -x;
                }
            }

            if (iCounter >= iSurviveTime)
            {
                if (enSpawnEffectOnEnd != SortedAnimated.SortedAnimatedEffects.None)
                {
                    Recall();
                }
                // The snap puts the effect exactly on target even though the truncated frame count
                // falls short of the full distance.
                xTransform.v2Pos = v2Target;

                bToBeDestroyed = true;
            }

            base.Update();
        }

        public override IEffect Clone()
        {
            // The speed comes back from the velocity's length, and the survive time is worked out
            // again from the current position, so a copy made mid-flight only covers the remaining
            // distance. Lob, rotation, scale and fade-in settings are not copied.
            return new _Effect_TargetedAnimated(xTransform.v2Pos, v2Target, enEffectType, enSpawnEffectOnEnd, v2TravelDirSpeed.Length());
        }
    }
}
