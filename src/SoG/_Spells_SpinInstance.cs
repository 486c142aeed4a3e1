/*
 * Manages a spin attack driven by the owner's animation. While the animation stays in 208 to 211
 * or 280 to 287, the owner's attack phase is reset and strengthened when the first spin reaches
 * rendered frame 5; at power level 4, each later frame 8 sets the animation's passed ticks back to
 * four frames' worth, for iBonusSpins extra spins, and the last spin doubles the damage modifier.
 * While the attack is non-fatal, OnAttackHit records targets that survived and targets hit since
 * the last spin. Survivors missed by the latest spin take a 1 damage finishing hit nine ticks
 * after each bonus spin, and any still listed take one in OnDestroy. The instance ends when the
 * animation leaves those ranges or the owner dies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class _Spells_SpinInstance : ISpellInstance
    {
        public int iChargeLevel = 1;
        public float fASPDFactor = 1;
        /// <summary>
        /// Extra spins at power level 4; the spin count stops advancing at iBonusSpins + 1.
        /// </summary>
        public int iBonusSpins = 1;
        public PlayerView xPlayer;

        /// <summary>
        /// Movement speed buff that OnDestroy removes from the owner when it is set.
        /// </summary>
        public BaseStats.BuffFloat xSpeedBuff;
        public int iExistTimer = 0;
        /// <summary>
        /// Base damage restored to the attack phase at the start of each spin.
        /// </summary>
        public int iInitialDamage = 0;

        /// <summary>
        /// 0 before the first spin's frame 5, then 1, then one more per bonus spin.
        /// </summary>
        private int iSpinsCompleted = 0;

        /// <summary>
        /// Ticks left before the survivor check; set to 9 after each bonus spin, 0 when idle.
        /// </summary>
        public int iRecheckDeaths = 0;
        /// <summary>
        /// Actors that survived a non-fatal hit and are waiting for a finishing hit.
        /// </summary>
        public List<WorldActor> lxShouldHaveDied = new List<WorldActor>();
        /// <summary>
        /// Actors hit since the last bonus spin began; a survivor listed here is spared at the next
        /// check.
        /// </summary>
        public List<WorldActor> lxHitLastSpin = new List<WorldActor>();

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            bToBeDestroyed = true;
        }

        public override void ClientUpdate()
        {
            Update();
        }

        public override void Update()
        {
            if (bToBeDestroyed)
            {
                return;
            }

            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // When the countdown reaches 0, survivors already at 0 HP are dropped, those
                // missed by the latest spin take 1 damage with knockback 20 and are dropped, and
                // those it hit stay listed for a later check or for OnDestroy.
                if (iRecheckDeaths > 0)
                {
                    iRecheckDeaths--;
                    if (iRecheckDeaths == 0)
                    {
                        for (int i = 0; i < lxShouldHaveDied.Count; i++)
                        {
                            if (lxShouldHaveDied[i].xBaseStats.iHP <= 0)
                            {
                                lxShouldHaveDied.RemoveAt(i--);
                                continue;
                            }

                            if (!lxHitLastSpin.Contains(lxShouldHaveDied[i]))
                            {
                                //apply finishing effect
                                AttackPhase xKillCopy = new AttackPhase(xPlayer.xEntity);
                                xKillCopy.xStats.fKnockBack = 20;

                                if (lxShouldHaveDied[i] is Enemy)
                                {
                                    // Only Enemy targets take the hit; other actors are still
                                    // dropped from the list.
                                    Program.game._Enemy_TakeDamage(lxShouldHaveDied[i] as Enemy, 1, 4, xKillCopy);
                                }

                                lxShouldHaveDied.RemoveAt(i--);
                            }
                        }
                    }
                }
            }

            iExistTimer++;
            if (xPlayer != null && !xPlayer.xViewStats.bIsDead)
            {
                if (Utility.IsWithinRange(xPlayer.xEntity.xRenderComponent.iActiveAnimation, 208, 211)
                    || Utility.IsWithinRange(xPlayer.xEntity.xRenderComponent.iActiveAnimation, 280, 287))
                {
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        xPlayer.xEntity.xAttackPhase.lxCurrentColliders[0].ibitLayers = xPlayer.xEntity.xCollisionComponent.ibitCurrentColliderLayer;
                    }

                    // First spin: at rendered frame 5 the hit list is cleared, so earlier targets
                    // are no longer listed, and damage returns to iInitialDamage.
                    if (iSpinsCompleted == 0)
                    {
                        if (xPlayer.xEntity.xRenderComponent.GetCurrentAnimation().iRenderedFrame == 5)
                        {
                            iSpinsCompleted = 1;
                            xPlayer.xEntity.xAttackPhase.lxHitEntities.Clear();

                            xPlayer.xEntity.xAttackPhase.xStats.iBaseDamage = iInitialDamage;
                            // At power level 3 this spin is the finisher: the modifier is
                            // multiplied by 1.5, breaking power becomes 4, knockback 40 and hits
                            // become fatal; other levels add 0.05 to the modifier.
                            if (iPowerLevel == 3)
                            {
                                xPlayer.xEntity.xAttackPhase.xStats.fDamageModifier *= 1.5f;
                                xPlayer.xEntity.xAttackPhase.xStats.iBreakingPower = 4;
                                xPlayer.xEntity.xAttackPhase.xStats.fKnockBack = 40;
                                xPlayer.xEntity.xAttackPhase.xStats.bNonFatal = false;

                                // After a perfect guard, breaking power is raised to the
                                // configured minimum if it is below it.
                                if (bCastFromPerfectStance && xPlayer.xEntity.xAttackPhase.xStats.iBreakingPower < SpellVariable.GetInt(SpellVariable.Handle.Spells_MinimumBreakingPowerAfterPerfectGuard))
                                {
                                    xPlayer.xEntity.xAttackPhase.xStats.iBreakingPower = SpellVariable.GetInt(SpellVariable.Handle.Spells_MinimumBreakingPowerAfterPerfectGuard);
                                }
                            }
                            else
                            {
                                xPlayer.xEntity.xAttackPhase.xStats.fDamageModifier += 0.05f;
                            }
                        }
                    }
                    else if (iSpinsCompleted >= 1 && iPowerLevel == 4 && iSpinsCompleted < iBonusSpins + 1)
                    {
                        if (xPlayer.xEntity.xRenderComponent.GetCurrentAnimation().iRenderedFrame == 8)
                        {
                            lxHitLastSpin.Clear();
                            // Sets the animation's passed ticks to four frames' worth, then clears
                            // the hit list for the new spin.
                            xPlayer.xEntity.xRenderComponent.fPassedTicks = xPlayer.xEntity.xRenderComponent.GetCurrentAnimation().iTicksPerFrame * 4;
                            iSpinsCompleted++;
                            xPlayer.xEntity.xAttackPhase.lxHitEntities.Clear();

                            xPlayer.xEntity.xAttackPhase.xStats.iBaseDamage = iInitialDamage;
                            // Example: a modifier of 1.0 becomes 1.05 after the first spin, 1.10
                            // here, then 2.20 once doubled.
                            xPlayer.xEntity.xAttackPhase.xStats.fDamageModifier += 0.05f;

                            if (iSpinsCompleted >= iBonusSpins + 1)
                            {
                                xPlayer.xEntity.xAttackPhase.xStats.fDamageModifier *= 2;
                                xPlayer.xEntity.xAttackPhase.xStats.iBreakingPower = 4;
                                xPlayer.xEntity.xAttackPhase.xStats.fKnockBack = 40;
                                xPlayer.xEntity.xAttackPhase.xStats.bNonFatal = false;

                                if (bCastFromPerfectStance && xPlayer.xEntity.xAttackPhase.xStats.iBreakingPower < SpellVariable.GetInt(SpellVariable.Handle.Spells_MinimumBreakingPowerAfterPerfectGuard))
                                {
                                    xPlayer.xEntity.xAttackPhase.xStats.iBreakingPower = SpellVariable.GetInt(SpellVariable.Handle.Spells_MinimumBreakingPowerAfterPerfectGuard);
                                }
                            }

                            // Schedules the survivor check for 9 ticks after this spin starts.
                            iRecheckDeaths = 9;
                        }
                    }
                }
                else
                {
                    // Leaving the spin animations ends the instance.
                    bToBeDestroyed = true;
                    return;
                }
            }
            else //active != null checks
            {
                bToBeDestroyed = true;
                return;
            }
        }

        public override void UpdatePosition()
        {
        }

        /// <summary>
        /// Handler for the owner's AttackHit event, unsubscribed in OnDestroy; forwards to
        /// OnAttackHit.
        /// </summary>
        public void OnOwnerAttackHit(AttackCollisionData xAtColData, BaseStats xTargetBaseStats, EventArgs e)
        {
            OnAttackHit(xAtColData, xTargetBaseStats);
        }
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xBaseStats != null && xBaseStats.xOwner != null && xBaseStats.xOwner is WorldActor)
            {
                WorldActor xActor = xBaseStats.xOwner as WorldActor;

                // Tracking happens only while hits are non-fatal, so the finisher's own hits are
                // not recorded; each actor is added at most once per list.
                if (xPlayer.xEntity.xAttackPhase != null && xPlayer.xEntity.xAttackPhase.xStats.bNonFatal)
                {
                    if (xBaseStats.bSurvivedNonFatal && !lxShouldHaveDied.Contains(xActor))
                    {
                        lxShouldHaveDied.Add(xActor);
                    }

                    if (!lxHitLastSpin.Contains(xActor))
                    {
                        lxHitLastSpin.Add(xActor);
                    }
                }
            }
        }

        public override void OnDestroy()
        {
            //FinishingProc
            //apply finishing effect
            for (int i = 0; i < lxShouldHaveDied.Count; i++)
            {
                if (lxShouldHaveDied[i].xBaseStats.iHP <= 0)
                {
                    lxShouldHaveDied.RemoveAt(i--);
                    continue;
                }

                AttackPhase xKillCopy = new AttackPhase(xSpellOwner);
                xKillCopy.xStats.fKnockBack = 20;

                if (lxShouldHaveDied[i] is Enemy)
                {
                    Program.game._Enemy_TakeDamage(lxShouldHaveDied[i] as Enemy, 1, 4, xKillCopy);
                }

                lxShouldHaveDied.RemoveAt(i--);
            }

            // Removes the tracked speed buff and the AttackHit subscription before the base
            // cleanup.
            if (xSpeedBuff != null)
            {
                xPlayer.xEntity.xBaseStats.RemoveTrackedMovespeedBuff(xSpeedBuff, true);
            }

            if (xPlayer != null)
            {
                xPlayer.xEntity.AttackHit -= OnOwnerAttackHit;
            }

            base.OnDestroy();
        }
    }
}
