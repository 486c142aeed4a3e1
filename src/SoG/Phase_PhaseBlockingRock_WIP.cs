/*
 * Two movement patterns for phase-blocking rocks. The wrapping line moves from A to B over
 * iTravelTime ticks, then starts over from A, leaving a movement effect every few units. The
 * circular pattern orbits the position the rock had when SetInfo ran and keeps a second transform
 * half a step behind the rock.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public class PhaseBlockingRock_WrappingLine : PhaseBlockingRock_BackAndForth
    {
        public override void UpdateMovement()
        {
            if (v2PointA == v2PointB) return;
            bool createEffect = false;
            // An effect spawns once the rock has moved more than 5 units since the last one. It is
            // placed 10 units behind the rock, on the A side.
            if (v2PointA != v2PointB && iState < 100 && Vector2.Distance(v2LastEffectAt, xTransform.v2Pos) > 5)
            {
                v2LastEffectAt = xTransform.v2Pos;
                createEffect = true;
            }

            if (iState == 0)
            {
                iCounter++;
                // With iTravelTime 60, a counter of 30 puts the rock at the midpoint and 60 puts
                // it at B. The counter then restarts, so the next tick is back beside A. Clearing
                // v2LastEffectAt makes the next distance check measure from the zero vector.
                float fAmount = iCounter / (float)iTravelTime;
                xTransform.v2Pos = Vector2.Lerp(v2PointA, v2PointB, fAmount);
                if (createEffect) CreateMovementEffect(xTransform.v2Pos + SoG.Utility.Normalize(v2PointA - v2PointB) * 10);

                if (iCounter >= iTravelTime)
                {
                    iState = 0;
                    iCounter = 0;
                    v2LastEffectAt = Vector2.Zero;
                }
            }
        }
    }

    public class PhaseBlockingRock_Circular : PhaseBlockingRock_BackAndForth
    {

        public float fRadius = 100;
        public int iSpinTyme = 120;

        public bool bSpinClockwise = true;
        public Vector2 v2Origin;
        public float fRotation;
        public float fCycleOffset;
        public int iRevolutions;

        float fSpinSpeed;

        public TransformComponent xBonusTransform;

        /// <summary>
        /// Must run before UpdateMovement, because it sets the spin speed, takes the current
        /// position as the centre and creates xBonusTransform. iSpinTyme must be positive, since
        /// UpdateMovement takes iCounter modulo it. A value of 120 gives about 0.052 radians per
        /// tick. The final call places the rock on the circle at once.
        /// </summary>
        public void SetInfo(float fRadius, int iSpinTyme, float fCycleOffset = 0)
        {
            this.fRadius = fRadius;
            this.iSpinTyme = iSpinTyme;

            this.fCycleOffset = fCycleOffset;

            fRotation = SoG.Utility.TWO_P_F * fCycleOffset;
            //now we need to substract 0.25 of phase bcus radian zero is at right instead of up
            fRotation -= SoG.Utility.HALF_P_F;

            fSpinSpeed = SoG.Utility.TWO_P_F / iSpinTyme;
            v2Origin = xTransform.v2Pos;
            xBonusTransform = new TransformComponent(xTransform.v2Pos);

            UpdateMovement();
        }
        public override void UpdateMovement()
        {
            iCounter++;

            float fGap = fRotation;
            //allign fRotation to the start of each new cycle, so there's no difference between multiple rocks (we want true random if not offsethed)
            if (iCounter % iSpinTyme == 0)
            {
                iRevolutions++;
                // Recomputing from the revolution count discards the rounding error that the added
                // steps build up over a turn.
                fRotation = SoG.Utility.TWO_P_F * (fCycleOffset + iRevolutions) - SoG.Utility.HALF_P_F;
            }
            else
            {
                fRotation += fSpinSpeed;
            }

            // fGap holds the angle from before this tick's step plus half a step, so
            // xBonusTransform sits halfway between the previous and current positions.
            // Counterclockwise motion uses the negated angles.
            fGap += fSpinSpeed / 2;
            if (bSpinClockwise)
            {
                xTransform.v2Pos = v2Origin + SoG.Utility.RadiansToVector2(fRotation) * fRadius;
                //bonussy
                xBonusTransform.v2Pos = v2Origin + SoG.Utility.RadiansToVector2(fGap) * fRadius;
            }
            else
            {
                xTransform.v2Pos = v2Origin + SoG.Utility.RadiansToVector2(-fRotation) * fRadius;
                //bonussy
                xBonusTransform.v2Pos = v2Origin + SoG.Utility.RadiansToVector2(-fGap) * fRadius;
            }
        }

    }
}
