/*
 * Flies a thrown weapon from its position at the first update towards v2TargetPos at a fixed
 * speed. In flight it can weave sideways, shrinks near both ends, leaves ghost images and keeps an
 * attack phase registered. On arrival it marks itself for destruction, releases the attack phase
 * and has the receiving enemy's TediBrawler_MK2 behaviour retrieve the weapon. Clients also push
 * the transform in UpdatePosition.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class TeddyFreddyWeaponThrow : ISpellInstance
    {
        public Vector2 v2SourcePos = Vector2.Zero;// this is set to transform position when the weapon enters flight state
        /// <summary>
        /// Peak sideways offset of the weave, in pixels.
        /// </summary>
        public float fZigZagHeightRadius = 54;
        public float fVelocity = 3f;
        public AttackPhase xAttackPhasePlayer = null;
        /// <summary>
        /// Straight-line position; the drawn position adds the weave on top of it.
        /// </summary>
        public Vector2 v2ActualPos = Vector2.Zero;
        public Enemy xPersonWhoTakesIt = null;
        /// <summary>
        /// Number of half-waves the weave makes over the whole flight; zero flies straight.
        /// </summary>
        public float fZigZagInterval = 0;
        public Vector2 v2Direction = Vector2.Zero;
        public Vector2 v2TargetPos = Vector2.Zero;
        public int iCounter = 0;

        public SoundSystem.CueWrapper cueSpinSound = null;

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            // Instances initialised through Init are marked for destruction at once, so Update
            // returns immediately for them.
            bToBeDestroyed = true;
        }

        public override void ClientUpdate()
        {
            Update();
        }
        public override void Update()
        {
            if (bToBeDestroyed == true)
                return;

            if (cueSpinSound == null)
                cueSpinSound = Program.game.xSoundSystem.PlayCue("SwordInAir", xTransform);

            iCounter++;

            if (iCounter % 2 == 0)
            {
                Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xTransform.v2Pos, xRenderComponent,
                    0.06f, 0.6f, 0));
            }

            // A zero source position means the flight has not started, so the source and the fixed
            // direction are captured from the transform once.
            if (v2SourcePos == Vector2.Zero)
            {
                v2SourcePos = xTransform.v2Pos;
                v2ActualPos = xTransform.v2Pos;
                v2Direction = Utility.Normalize(v2TargetPos - v2SourcePos);
            }

            if (xAttackPhasePlayer != null && xAttackPhasePlayer.bRegistered == false)
                xAttackPhasePlayer.RegisterCurrent();

            Vector2 v2NextDirection = v2Direction;
            v2ActualPos += v2NextDirection * fVelocity;

            float fObjectScale = 1f;
            float fDistFromSrc = Vector2.Distance(v2ActualPos, v2SourcePos);
            float fDistFromDest = Vector2.Distance(v2ActualPos, v2TargetPos);
            float fMaxScaleChangeRange = 30f;
            // Scale ramps from 0.5 to 1 over the first 30 pixels and back down over the last 30,
            // so 15 pixels from either end gives 0.75. The start ramp wins when both apply.
            if (fDistFromSrc < fMaxScaleChangeRange)
                fObjectScale = 0.5f + 0.5f * (fDistFromSrc / fMaxScaleChangeRange);
            else if (fDistFromDest < fMaxScaleChangeRange)
                fObjectScale = 1f - 0.5f * ((1f - (fDistFromDest / fMaxScaleChangeRange)));
            xRenderComponent.fScale = fObjectScale;

            if (fZigZagInterval > 0)
            {
                // The two lines reduce to distance travelled × fZigZagInterval / total distance,
                // which runs from 0 to fZigZagInterval, and cos(x·π + π/2) equals −sin(πx). With
                // 200 pixels, an interval of 1 and 100 pixels travelled, x is 0.5 and the weapon
                // sits the full 54 pixels off the line, perpendicular to its direction.
                float fTotalTravelTime = Vector2.Distance(v2SourcePos, v2TargetPos) / fZigZagInterval;
                float fCurrentTravelTime = (float)Vector2.Distance(v2SourcePos, v2ActualPos) / fTotalTravelTime;

                float fSine = (float)Math.Cos(fCurrentTravelTime * 3.1415927f + 1.5707964f);
                Vector2 v2SineDir = Utility.RotateDirectionVector(v2NextDirection, -1.5707964f);

                xTransform.v2Pos = v2ActualPos + v2SineDir * fSine * fZigZagHeightRadius;
            }
            else
                xTransform.v2Pos = v2ActualPos;

            

            // Arrives once the target is within one step.
            if (Vector2.Distance(v2ActualPos, v2TargetPos) <= fVelocity)
            {
                bToBeDestroyed = true;

                if (xAttackPhasePlayer != null)
                    xAttackPhasePlayer.UnregisterCurrent();

                if (xPersonWhoTakesIt != null)
                    (xPersonWhoTakesIt.xBehaviour as Behaviours.TediBrawler_MK2).RetrieveTheWeapon();
            }

            xTransform.v2ServerPos = xTransform.v2Pos;
        }

        public override void UpdatePosition()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                return;

            xTransform.DoPush(1f);
        }
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xBaseStats != null)
                bDidHitMonster = true;
        }

        public override void OnDestroy()
        {
            if (cueSpinSound != null)
                cueSpinSound.Stop();
            base.OnDestroy();

            if (xAttackPhasePlayer != null)
                xAttackPhasePlayer.UnregisterCurrent();
        }
    }
}
