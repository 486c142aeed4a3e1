/*
 * Drives a thrown sword that flies back toward a bishop enemy until that enemy catches it, while
 * it is not marked for destruction. Each Update steers it toward the bishop's current position,
 * leaves ghost images, shrinks it near the end, keeps its player attack phase registered and
 * mirrors its position to the server position. On arrival it snaps onto the bishop, hands the
 * catch to the bishop AI, stops the spin sound and queues itself for recall. Init marks the
 * instance for destruction, and Update returns at once while that flag is set.
 */
using System;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class BishopWeaponThrow_Straight : ISpellInstance
    {
        public AttackPhase xAttackPhasePlayer;
        public Vector2 v2Source;
        public Behaviours.BishopAI xTargetBishop;
        public int iCounter;
        public int iState; //0: projectile, 1: much bigger, insta death impact
        public float fVelocity = 3.0f;
        /// <summary>
        /// Aim point sits 12 units above the bishop's position, so the sword lands at about hand
        /// height instead of at the feet.
        /// </summary>
        public Vector2 v2TargetPos { get { return xTargetBishop.xOwner.xTransform.v2Pos + new Vector2(0, -12); } }

        public SoundSystem.CueWrapper cueSpinSound;

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            this.bToBeDestroyed = true;
        }

        public override void Recall()
        {
        }

        public override void ClientUpdate()
        {
            this.Update();
        }

        public override void Update()
        {
            if (bToBeDestroyed)
            {
                return;
            }

            iCounter++;

            // Spawns a ghost image on every even tick, so a trail appears every second frame.
            if (iCounter % 2 == 0)
            {
                Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xTransform.v2Pos, xRenderComponent, 0.06f, 0.6f, 0f));
            }

            if (xAttackPhasePlayer != null && !xAttackPhasePlayer.bRegistered)
                xAttackPhasePlayer.RegisterCurrent();

            // The direction is taken from the current position, so the sword homes in on the
            // boss when he moves.
            Vector2 v2Direction = Utility.Normalize(v2TargetPos - xTransform.v2Pos);
            if (iState != 1)
            {
                // Moves by a fixed fVelocity each tick until the target is within one step, so the
                // final step snaps onto the target instead of overshooting it.
                if (Vector2.Distance(xTransform.v2Pos, v2TargetPos) > fVelocity)
                {
                    xTransform.v2Pos += v2Direction * fVelocity;

                    float fScale = 1.0f;
                    float fDistFromStart = Vector2.Distance(xTransform.v2Pos, v2Source);
                    float fDistFromDest = Vector2.Distance(xTransform.v2Pos, v2TargetPos);
                    float fShrinkDistance = 30.0f;
                    // Within 30 units of the source the scale stays 1. Otherwise, within 30 units
                    // of the target it falls linearly to 0.5. For example, at 15 units away the
                    // scale is 1 - 0.5 * (1 - 15 / 30) = 0.75.
                    if (fDistFromStart < fShrinkDistance) //prioritize smaller distance: assumes immediate recall
                        ;
                    else if(fDistFromDest < fShrinkDistance)
                        fScale = 1 - 0.5f * (1 - (fDistFromDest / fShrinkDistance));

                    xRenderComponent.fScale = fScale;
                }
                else
                {
                    xTransform.v2Pos = v2TargetPos;
                    xTargetBishop.CatchThrownSword();
                    xRenderComponent.fVirtualHeight = 0;
                    xRenderComponent.SwitchAnimation(1);
                    this.bToBeDestroyed = true;
                    Program.game.xSoundSystem.PlayCue("Sfx_ThrowAxe_MastImpact", xTransform.v2Pos);
                    if (cueSpinSound != null)
                        cueSpinSound.Stop();
                    // Recall is deferred through the entity master's list rather than done here.
                    Program.game.xEntityMaster.lxToRecall.Add(this);
                }
            }

            // In state 1 the first collider grows to radius 13 on the third tick, and the attack
            // phase is then unregistered.
            if (iState == 1 && iCounter == 3 && xAttackPhasePlayer != null)
            {
                (xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 13;
                xAttackPhasePlayer.UnregisterCurrent();
            }

            this.xTransform.v2ServerPos = this.xTransform.v2Pos;
        }

        public override void UpdatePosition()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                this.xTransform.DoPush(1.0f);
            }
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xBaseStats != null)
            {
                this.bDidHitMonster = true;
            }
        }

        public override void OnDestroy()
        {
            if (cueSpinSound != null)
                cueSpinSound.Stop();

            base.OnDestroy();

            // Unregistering after base.OnDestroy makes sure the hitbox does not outlive the sword.
            if (xAttackPhasePlayer != null)
                xAttackPhasePlayer.UnregisterCurrent();
        }
    }
}
