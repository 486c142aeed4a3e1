using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace SoG
{
    //------------------------------------------------
    // _Spells_OverheadInstance.cs
    // ---
    // Helper class handling the spin animation for the OverheadInstinct.
    // ---
    // Now also handling StampingGround
    //
    // Stamping Ground
    //  -for inspection, check bToBeDestroyed
    //-------------------------------------------------------
    public class _Spells_OverheadInstance : ISpellInstance
    {
        //-------------------------------------------------------
        // xPlayer
        // o The player on which the overhead instinct was casted.
        // iExistTimer
        // o The time the spell exists.
        public PlayerView xPlayer = null;
        public int iExistTimer = 0;

        //------------------------------------------------
        // 1, 2, 3, 4
        public int iChargeLevel = 1;

        //-------------------------------------------------------
        // iSpinsCompleted
        // o 0, 1, 2, 3 - as many as the animation does
        int iSpinsCompleted = 0;

        //-------------------------------------------------------
        // xAtPhase
        // used for Eruption after the slam
        public AttackPhase xAtPhase = null;


        //------------------------------------------------
        // List of entities which should have died last spin. but didnt
        public List<WorldActor> lxShouldHaveDied = new List<WorldActor>();
        // entities hit last spin
        public List<WorldActor> lxHitLastSpin = new List<WorldActor>();

        //------------------------------------------------
        // Attackspeed factor... clientsided thing.
        public float fASPDFactor = 1f;


        //-------------------------------------------------------
        // Init()
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            // The instance is marked for destruction as soon as Init runs, and Update returns
            // early while this flag is set.
            this.bToBeDestroyed = true;

            float fInput = p_afInitFloats[0];

            // No further actions needed.
        }

        //-------------------------------------------------------
        // ClientUpdate()
        // o Runs the regular update.
        public override void ClientUpdate()
        {
            Update();
        }

        //------------------------------------------------
        // ApplyingDamage
        public int iInitialDamage = 0;

        // when the overhead instinct hits an entity which dies from it
        // and has to be finished with a finisher, it registers this here
        // and applies damage again to it in the next frame
        public int iRecheckDeaths = 0;
        /// <summary>
        /// Deals one extra hit to enemies that survived a non-fatal hit and were not hit on the
        /// last spin. Enemies whose HP is already at 0 or below are simply dropped from the list.
        /// Every entry that was handled is removed, and i-- keeps the loop index valid after the
        /// removal.
        /// </summary>
        public void ReCheckDeaths()
        {
            // rechecking deaths
            // hit 'em again! :D
            for (int i = 0; i < lxShouldHaveDied.Count; i++)
            {
                // but only the final hit
                if (!lxHitLastSpin.Contains(lxShouldHaveDied[i]))
                {
                    // and just when it should have died
                    if (lxShouldHaveDied[i].xBaseStats.iHP <= 0)
                    {
                        lxShouldHaveDied.RemoveAt(i--); continue;
                    }
                    // and applying the hit
                    AttackPhase at = xAtPhase.CloneCurrent();
                    // A clone of the current phase is used, so raising its knockback does not
                    // change the live attack phase.
                    at.xStats.fKnockBack = 20;
                    if (lxShouldHaveDied[i] is Enemy)
                        Program.game._Enemy_TakeDamage(lxShouldHaveDied[i] as Enemy, 1, (byte)BaseStats.DamageType.Normal, at);
                    lxShouldHaveDied.RemoveAt(i--);
                }
            }
        }

        public override void Update()
        {
            // directly return, if to be destroyed
            if (this.bToBeDestroyed == true) return;


            // ---------------------------------------
            // applying damage..
            // rechecking deaths?
            if (iRecheckDeaths > 0)
            {
                // This is a countdown in frames. The recheck runs once, on the frame the counter
                // reaches 0.
                iRecheckDeaths--;
                if (iRecheckDeaths == 0) ReCheckDeaths();
            }


            // -- SPRINGSTAMP
            iExistTimer++;

            // Charge 3 is a single slam, configured once after frame 4 of animations 216 to 219.
            // Leaving that animation range, or the player dying, ends the spell.
            if (iChargeLevel == 3)
            {
                // do eruption only if active and animation is of type
                // and if it is within lifetime
                if (xPlayer != null && !xPlayer.xViewStats.bIsDead &&
                    (Utility.IsWithinRange(xPlayer.xEntity.xRenderComponent.iActiveAnimation, 216, 219)))
                {
                    // First spin is different from all others.
                    if (iSpinsCompleted == 0)
                    {
                        if (xPlayer.xEntity.xRenderComponent.GetCurrentAnimation().iRenderedFrame > 4)
                        {
                            iSpinsCompleted = 1;

                            // initialize the AttackPhase bit
                            // it has been set to go for too long and to break ice
                            xPlayer.xEntity.xAttackPhase.lxHitEntities.Clear();
                            xPlayer.xEntity.xAttackPhase.xStats.iBaseDamage = iInitialDamage;
                            xPlayer.xEntity.xAttackPhase.xStats.bDoesNotBreakIce = false;
                            xPlayer.xEntity.xAttackPhase.xStats.iBreakingPower = 6;
                            xPlayer.xEntity.xAttackPhase.xStats.iVisualBreakingPowerOverride = 3;
                            xPlayer.xEntity.xAttackPhase.xStats.fKnockBack = 40;
                            xPlayer.xEntity.xAttackPhase.xStats.fSelfKnockback = 20f;
                            // The modifier is added to, not assigned, so it builds on whatever
                            // bonus the phase already has.
                            xPlayer.xEntity.xAttackPhase.xStats.fDamageModifier += 2f;

                            // Bonus friend: Set Breaking power higher if cast from stance!
                            if (bCastFromPerfectStance && xPlayer.xEntity.xAttackPhase.xStats.iBreakingPower < SpellVariable.GetInt(SpellVariable.Handle.Spells_MinimumBreakingPowerAfterPerfectGuard))
                            {
                                xPlayer.xEntity.xAttackPhase.xStats.iBreakingPower = SpellVariable.GetInt(SpellVariable.Handle.Spells_MinimumBreakingPowerAfterPerfectGuard);
                            }
                        }
                    }
                }
                else { this.bToBeDestroyed = true; }
            }
            else if (iChargeLevel == 4)
            {
                // do eruption only if active and animation is of type
                // and if it is within lifetime
                if (xPlayer != null && !xPlayer.xViewStats.bIsDead &&
                    (Utility.IsWithinRange(xPlayer.xEntity.xRenderComponent.iActiveAnimation, 224, 239)))
                {
                    // Charge 4 has a spin section (232 to 235) followed by an end section (236 to
                    // 239). Spins are keyed to rendered frames.
                    int iRF = xPlayer.xEntity.xRenderComponent.GetCurrentAnimation().iRenderedFrame;

                    if ((Utility.IsWithinRange(xPlayer.xEntity.xRenderComponent.iActiveAnimation, 232, 235)))
                    {
                        // Do a spin only every 2 frames
                        if (iRF < 5 && iSpinsCompleted == (iRF + 1) / 2)
                        {
                            // clear HitLastSpin-Entities
                            lxHitLastSpin.Clear();


                            // Count spins
                            iSpinsCompleted++;

                            #region MHG-ified
                            xAtPhase.lxHitEntities.Clear();
                            xAtPhase.xStats.iBaseDamage = iInitialDamage;
                            #endregion MHG-ified

                            // Change some stats. This won't take effect on the actual attackspeed though lol
                            xAtPhase.xStats.fSelfKnockback = 5;
                            xAtPhase.xStats.iBreakingPower = 4;
                            xAtPhase.xStats.iVisualBreakingPowerOverride = 1;
                            xAtPhase.bSelfKnockbackOccured = false; // reset counter for another spin

                            //New Power Bonus
                            xAtPhase.xStats.fDamageModifier += .65f;

                            // Bonus friend: Set Breaking power higher if cast from stance!
                            if (bCastFromPerfectStance && xAtPhase.xStats.iBreakingPower < SpellVariable.GetInt(SpellVariable.Handle.Spells_MinimumBreakingPowerAfterPerfectGuard))
                            {
                                xAtPhase.xStats.iBreakingPower = SpellVariable.GetInt(SpellVariable.Handle.Spells_MinimumBreakingPowerAfterPerfectGuard);
                            }
                        }

                        // stamp - unregister all attack phases.
                        if (iRF == 5)
                        {
                            iSpinsCompleted = 0;
                            xAtPhase.UnregisterCurrent();

                            // Counts down for 9 frames in Update, then ReCheckDeaths hits the
                            // survivors once more.
                            iRecheckDeaths = 9;
                        }
                    }
                    else if ((Utility.IsWithinRange(xPlayer.xEntity.xRenderComponent.iActiveAnimation, 236, 239)))
                    {
                        // Do a spin only every 2 frames
                        if (iSpinsCompleted == (iRF + 1) / 2)
                        {
                            // start collision check
                            if (!xAtPhase.bRegistered)
                                xAtPhase.RegisterCurrent();


                            // Count spins
                            iSpinsCompleted++;

                            // Only frames 0 to 2 reset hits and apply stat changes here. Frame 3
                            // is the finisher below.
                            if (iRF < 3)
                            {
                                // clear HitLastSpin-Entities
                                lxHitLastSpin.Clear();

                                // Do hits per spin?
                                xAtPhase.lxHitEntities.Clear();
                                xAtPhase.xStats.iBaseDamage = iInitialDamage;

                                // Change some stats. This won't take effect on the actual attackspeed though lol
                                xAtPhase.xStats.fSelfKnockback = 4;
                                xAtPhase.xStats.iBreakingPower = 4;
                                xAtPhase.xStats.iVisualBreakingPowerOverride = 1;
                                xAtPhase.bSelfKnockbackOccured = false; // reset counter for another spin

                                //New Power Bonus
                                xAtPhase.xStats.fDamageModifier += .3f;

                                // Bonus friend: Set Breaking power higher if cast from stance!
                                if (bCastFromPerfectStance && xAtPhase.xStats.iBreakingPower < SpellVariable.GetInt(SpellVariable.Handle.Spells_MinimumBreakingPowerAfterPerfectGuard))
                                {
                                    xAtPhase.xStats.iBreakingPower = SpellVariable.GetInt(SpellVariable.Handle.Spells_MinimumBreakingPowerAfterPerfectGuard);
                                }
                                //---
                                ((xSpellOwner as PlayerEntity).xAttackPhase).enEffectEvent = HitEffectMap.HitEffectEvent.MillionStabRight;
                            }
                        }

                        // end and stamp
                        // ... finisher
                        if (iRF == 3)
                        {
                            // clear HitLastSpin-Entities
                            lxHitLastSpin.Clear();

                            xAtPhase.lxHitEntities.Clear();
                            xAtPhase.xStats.iBaseDamage = iInitialDamage;

                            (xSpellOwner as PlayerEntity).xAttackPhase.enEffectEvent = HitEffectMap.HitEffectEvent.OverHead;

                            // ok this is actually cool!
                            (xAtPhase.lxCurrentColliders[0] as SphereCollider).fRadius += 5;

                            xAtPhase.xStats.iBreakingPower = 6;
                            xAtPhase.xStats.iVisualBreakingPowerOverride = 5;
                            xAtPhase.xStats.fKnockBack = 40;
                            xAtPhase.xStats.fSelfKnockback = 15f;
                            //New Power Bonus
                            xAtPhase.xStats.fDamageModifier += 1f;


                            xAtPhase.xStats.bDoesNotBreakIce = false;
                            xAtPhase.bSelfKnockbackOccured = false;
                            // With bNonFatal now false, the finisher can kill. OnAttackHit records
                            // survivors only while bNonFatal is true.
                            xAtPhase.xStats.bNonFatal = false;

                            // Bonus friend: Set Breaking power higher if cast from stance!
                            if (bCastFromPerfectStance && xAtPhase.xStats.iBreakingPower < SpellVariable.GetInt(SpellVariable.Handle.Spells_MinimumBreakingPowerAfterPerfectGuard))
                            {
                                xAtPhase.xStats.iBreakingPower = SpellVariable.GetInt(SpellVariable.Handle.Spells_MinimumBreakingPowerAfterPerfectGuard);
                            }

                            // END
                            this.bToBeDestroyed = true;
                        }
                    }
                }
                else { this.bToBeDestroyed = true; }
            }

            // -- END--
            if (xPlayer != null && xPlayer.xEntity.xRenderComponent.GetCurrentAnimation().iRenderedFrame > 9)
            {
                this.bToBeDestroyed = true;
            }
        }


        //-------------------------------------------------------
        // UpdatePosition()
        // o Nothing... not yet in effect.
        public override void UpdatePosition()
        {
        }

        //-------------------------------------------------------
        // OnOwnerAttackHit()
        public void OnOwnerAttackHit(AttackCollisionData xAtColData, BaseStats xTargetBaseStats, EventArgs e)
        {
            this.OnAttackHit(xAtColData, xTargetBaseStats);
        }
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xBaseStats != null && xBaseStats.xOwner != null && xBaseStats.xOwner is WorldActor)
            {
                WorldActor wa = xBaseStats.xOwner as WorldActor;
                // Survivors are tracked only for non-fatal hits, because those targets need a
                // follow-up hit later to finish them.
                if (xPlayer.xEntity.xAttackPhase != null && xAtPhase.xStats.bNonFatal)
                {
                    if (xBaseStats.bSurvivedNonFatal)
                    {
                        // has this enemy the survive-non-fatal stuff? then save it.
                        if (!lxShouldHaveDied.Contains(wa)) lxShouldHaveDied.Add(wa);
                    }
                    if (!lxHitLastSpin.Contains(wa)) lxHitLastSpin.Add(wa);
                }
            }
        }

        //-------------------------------------------------------
        // OnDestroy()
        // o Sets up things as if the spell has never been there.
        public override void OnDestroy()
        {
            #region Recheck deaths
            // just in case
            ReCheckDeaths();
            #endregion Recheck deaths

            #region Dejoin from events
            if (xPlayer != null)
            {
                // dejoin Projectile events
                xPlayer.xEntity.AttackHit -= new
                    PlayerEntity.OnAttackHitEvent(OnOwnerAttackHit);
            }
            #endregion Dejoin from events

            #region unregister AttackPhases
            if (xAtPhase != null)
            {
                xAtPhase.UnregisterCurrent();
            }
            #endregion unregister AttackPhases

            //---
            base.OnDestroy();
        }
    }
}
