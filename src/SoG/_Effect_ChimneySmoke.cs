/*
 * Smoke puff that first moves along a blend of two directions and then hands over to the plain
 * moving-effect behaviour, fading out at the end. For the first iTimeUntilTakeover frames its step
 * is blended from v2ThisDir toward v2TravelDirSpeed. After takeover, base.Update does the moving,
 * while this class fades alpha from iTimeUntilFadeout to 1 over iTimeAfterFadeoutToDie frames. The
 * base class's own counter and survive time only start running at takeover.
 */
using Microsoft.Xna.Framework;

namespace SoG
{
    public class _Effect_ChimneySmoke : _Effect_MovingAnimated
    {
        /// <summary>
        /// Default blend start points straight up in screen space (negative Y).
        /// </summary>
        public Vector2 v2ThisDir = new Vector2(0f, -1f);
        public bool bTakeOverActive;

        private int iThisCounter;
        public int iTimeUntilTakeover = 90;
        public int iTimeUntilFadeout = 140;
        public int iTimeAfterFadeoutToDie = 60;

        public _Effect_ChimneySmoke(Vector2 v2Position, SortedAnimated.SortedAnimatedEffects enEffect, Vector2 p_v2TravelDirSpeed, int p_iSurviveTime, Vector2 v2ThisDir)
            : base(v2Position, enEffect, p_v2TravelDirSpeed, p_iSurviveTime)
        {
            this.v2ThisDir = v2ThisDir;
        }

        public _Effect_ChimneySmoke(SortedAnimated.SortedAnimatedEffects enEffect, Vector2 p_v2TravelDirSpeed, int p_iSurviveTime, Vector2 v2ThisDir)
               : base(enEffect, p_v2TravelDirSpeed, p_iSurviveTime)
        {
            this.v2ThisDir = v2ThisDir;
        }

        public override void Update()
        {
            iThisCounter++;

            if (!bTakeOverActive)
            {
                // Lerp puts weight fThisFactor on v2ThisDir, so the puff starts along v2ThisDir
                // and turns toward v2TravelDirSpeed. With the default 90, frame 1 gives 89/90,
                // frame 45 gives 0.5 (half of each) and frame 90 gives 0.
                float fThisFactor = (iTimeUntilTakeover - iThisCounter) / (float)iTimeUntilTakeover;

                Vector2 delta = Vector2.Lerp(v2TravelDirSpeed, v2ThisDir, fThisFactor) * v2TravelDirSpeedFactor;

                if (((AnimatedRenderComponent)xRenderComponent).GetCurrentAnimation().bIsMoveCancellable)
                    xTransform.v2Pos += delta;

                if (iThisCounter >= iTimeUntilTakeover)
                {
                    bTakeOverActive = true;
                }
                xRenderComponent.Update();
                // Lowers fVirtualHeight by twice the frame's Y step, so upward movement (negative
                // Y) raises it.
                xRenderComponent.fVirtualHeight -= delta.Y * 2f; // Abysmal hack.

            }
            else
            {
                if (iThisCounter >= iTimeUntilFadeout)
                {
                    // With the defaults, frame 170 gives fTot = 30/60 = 0.5 and alpha 0.5. Frame
                    // 200 reaches 140 + 60, clamps fTot to 1 and marks the puff for destruction.
                    float fTot = (iThisCounter - iTimeUntilFadeout) / (float)iTimeAfterFadeoutToDie;
                    if (iThisCounter >= iTimeUntilFadeout + iTimeAfterFadeoutToDie)
                    {
                        bToBeDestroyed = true;
                        fTot = 1f;
                    }

                    xRenderComponent.fAlpha = 1f - fTot;
                }
                // base.Update is only called from here, so the base counter, survive time and
                // fade-before-end are measured from takeover, not from spawn.
                base.Update();
                xRenderComponent.fVirtualHeight -= v2TravelDirSpeed.Y * v2TravelDirSpeedFactor.Y; // Abysmal hack.
            }
        }

        /// <summary>
        /// The copy keeps position, type, speeds, survive time and v2ThisDir, but gets the default
        /// timing fields and starts again before takeover.
        /// </summary>
        public override IEffect Clone()
        {
            return new _Effect_ChimneySmoke(xTransform.v2Pos, enEffectType, v2TravelDirSpeed, iSurviveTime, v2ThisDir);
        }
    }
}
