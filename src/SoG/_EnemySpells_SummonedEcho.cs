/*
 * Animates a summoned echo that glides in a direction, fades in, swings, and leaves behind an
 * explosion attack. Init takes the direction and speed from the init floats. Update plays a sound
 * once, slides with decaying speed while fading in, and switches to a swing animation at frame 40.
 * An animation event with code 0 starts a 30-frame fade-out and, outside the client role, queues
 * Recall, which creates a circular explosion aimed horizontally toward the echo's facing side.
 * Clients run extra Updates to catch up with their delay.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class _EnemySpells_SummonedEcho : ISpellInstance
    {
        bool bSoundPlayed = false;

        int iCounter = 0;
        int iFadeoutCounter = 0;

        public Vector2 v2MoveDir;
        public float fSpeed;

        public int iAtk = 100;

        /// <summary>
        /// Number of extra Updates a client still owes. Init sets it to 80% of
        /// CAS.ClientDelayInFrames, truncated, so a delay of 10 frames gives 8.
        /// </summary>
        int iClientCompensation;
        /// <summary>
        /// Set while the extra Update runs, so a nested ClientUpdate path cannot start another
        /// catch-up step.
        /// </summary>
        bool bInCompensationUpdate = false;

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            v2MoveDir = new Vector2(p_afInitFloats[0], p_afInitFloats[1]);
            fSpeed = p_afInitFloats[2];
            iClientCompensation = (int)(CAS.ClientDelayInFrames*0.8f);

            // A leftward direction uses animation 1.
            if (v2MoveDir.X < 0)
            {
                xRenderComponent.SwitchAnimation(1);
            }
        }

        public override void Recall()
        {
            // Animation direction 3 gives -1 and anything else gives +1. This sign mirrors the
            // collider offset and both the attack and knockback directions.
            int iXMult = xRenderComponent.GetCurrentAnimation().byAnimationDirection == 3 ? -1 : 1;

            // No explosion is created during a cutscene.
            if (!Program.game.xCutsceneMaster.bInCutscene)
            {
                _EnemySpells_ArbitraryCircularExplosion xExplosion = Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpells_ArbitraryCircularExplosion, xSpellOwner, xTransform.v2Pos, false) as _EnemySpells_ArbitraryCircularExplosion;

                (xExplosion.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 30;
                (xExplosion.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).xLocalTransform.v2Pos.X = 15 * iXMult;
                // int.MaxValue sets every layer bit on the collider.
                xExplosion.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = int.MaxValue;
                xExplosion.xAttackPhasePlayer.xStats.iBaseDamage = iAtk;
                xExplosion.xAttackPhasePlayer.xStats.fKnockBack = 25;
                xExplosion.xAttackPhasePlayer.xStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.OnlyOnPerfectGuard;
                xExplosion.xAttackPhasePlayer.xStats.fStrengthVersusShields = 1;
                xExplosion.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = new Vector2(iXMult, 0);
                xExplosion.xAttackPhasePlayer.xStats.v2KnockbackDirectionOverride = new Vector2(iXMult, 0);
                xExplosion.xAttackPhasePlayer.xStats.fArmorPenetration = 0.5f;
                xExplosion.xAttackPhasePlayer.xOwner = xSpellOwner;
            }
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                // Setting the counter to 1 sends Update into the fade branch from the next frame
                // on, and zero speed stops any further drift.
                iFadeoutCounter = 1;
                fSpeed = 0;

                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    Program.game.xEntityMaster.lxToRecall.Add(this);
                }
            }
        }

        public override void ClientUpdate()
        {
            Update();

            if (!bInCompensationUpdate)
            {
                // The post-decrement means a compensation of 8 gives eight frames that each run
                // Update twice. After that the counter only goes further below zero, and each
                // frame runs a single Update.
                if (iClientCompensation-- > 0)
                {
                    bInCompensationUpdate = true;
                    Update();
                    bInCompensationUpdate = false;
                }
            }
        }

        public override void Update()
        {
            if (bToBeDestroyed)
                return;

            if (!bSoundPlayed)
            {
                bSoundPlayed = true;
                Program.game.xSoundSystem.PlayCue("EchoOfMadness_ReadySword2", xTransform);
            }

            // Fade-out alpha is (1 - n/30) * 0.8; for example, n = 15 gives 0.4. The echo is
            // destroyed when n reaches 30, where alpha is 0, and movement is skipped throughout
            // the fade.
            if (iFadeoutCounter > 0)
            {
                iFadeoutCounter++;
                xRenderComponent.fAlpha = 1 - iFadeoutCounter / 30f;
                xRenderComponent.fAlpha *= 0.8f;

                if (iFadeoutCounter == 30)
                {
                    bToBeDestroyed = true;
                }
                return;
            }

            iCounter++;

            xTransform.v2Pos += v2MoveDir * fSpeed;
            // Speed decays by 2% per frame, so 5 becomes 4.9 and then 4.802.
            fSpeed *= 0.98f;

            // Fade-in reaches its full alpha of 0.8 at frame 30.
            if (iCounter <= 30)
            {
                xRenderComponent.fAlpha = iCounter / 30f;
                xRenderComponent.fAlpha *= 0.8f;
            }

            // At frame 40 the swing starts: animation 2 when the current direction is 1, and
            // animation 3 otherwise.
            if (iCounter == 40)
            {
                if (xRenderComponent.GetCurrentAnimation().byAnimationDirection == 1)
                {
                    xRenderComponent.SwitchAnimation(2);
                }
                else
                {
                    xRenderComponent.SwitchAnimation(3);
                }
            }
        }

        public override void UpdatePosition()
        {
            // Only clients apply the push; other roles return at once.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                return;

            xTransform.DoPush(1f);
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xBaseStats != null)
            {
                bDidHitMonster = true;
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
