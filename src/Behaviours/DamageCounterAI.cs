/*
 * Turns an enemy into an unkillable damage meter: whatever HP it loses each tick is added to a
 * running total and then refilled. A combo starts when StartTimer is called, grows with each
 * counted hit, and ends once SecondsBetweenCombos pass without a hit, at which point StopAndReport
 * shows time, damage, DPS, EP loss and damage per EP in a chat bubble. A counter with
 * xParentCounter set hands its damage and hits to that parent, so several bodies can feed one
 * report. A non-damaging trigger phase touches nearby players.
 */
using System;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework;
using Watchers;

namespace Behaviours
{
    public class DamageCounterAI : EnemyBehaviour
    {
        /// <summary>
        /// Idle gap that ends a combo, counted in ticks as this times 60 in OnUpdate: 2.5 gives 150
        /// ticks without a hit.
        /// </summary>
        public static float SecondsBetweenCombos = 2.5f;
        public DamageCounterAI xParentCounter;

        /// <summary>
        /// Zero means no combo is running. StartTimer sets it to 1, and each counted hit adds the
        /// ticks since the previous hit, so the idle tail after the last hit is left out. Example:
        /// hits 20 and 30 ticks apart give 51 ticks.
        /// </summary>
        int iCounterSinceComboStart;
        int iCounterSinceAttack = 0;

        public AttackPhase xTriggerAttackphase;
        public AttackPhase xRealAttackPhase;

        int iCounter = 0;
        int iAccumulatedDamage;

        public int iDoRealAttackIn = 0;

        int iLocalPlayerEPStart;
        int iLocalPlayerEPLastHit;

        public DamageCounterAI(Enemy xEnemy)
            : base()
        {
            this.xOwner = xEnemy;
            bRunClientUpdate = true;
        }

        public override void OnCreation()
        {
            xOwner.rcRegularHPRenderComponent.Unregister();

            // Sensor phase: a 30-radius sphere on the player layer that does no damage, no
            // knockback and no shield crush.
            xTriggerAttackphase = new AttackPhase(xOwner);
            xTriggerAttackphase.lenLayers.Add(Collider.ColliderLayers.Players);
            SphereCollider xCol = new SphereCollider(30, Vector2.Zero, xOwner.xTransform, 10000, xOwner);
            xTriggerAttackphase.lxCurrentColliders.Add(xCol);
            xCol.xAttackPhase = xTriggerAttackphase;
            xCol.bIsLarge = false;
            xCol.bIsFlying = false;

            xTriggerAttackphase.xStats.iBreakingPower = -1;
            xTriggerAttackphase.xStats.fKnockBack = 0;
            xTriggerAttackphase.xStats.enShieldCrush = AttackStats.ShieldCrush.None;
            xTriggerAttackphase.xStats.enAttackElement = AttackStats.Element.Neutral;
            xTriggerAttackphase.xStats.enAttackType = AttackStats.Type.Physical;
            xTriggerAttackphase.xStats.bKnockbackShieldRedistribution = false;
            xTriggerAttackphase.xStats.bNonDamaging = true;

            xTriggerAttackphase.RegisterCurrent();
        }

        public override void OnClientUpdate()
        {
        }

        public override void OnUpdate()
        {
            iCounter += 1;

            // The hit list is emptied every 30 ticks so players already hit can register with the
            // trigger phase again.
            if (iCounter % 30 == 0)
                xTriggerAttackphase.lxHitEntities.Clear();


            // HP lost since the last tick is banked as damage, in the parent if there is one, and
            // HP is refilled. The body never dies and each tick counts only new damage.
            if (xOwner.xBaseStats.iHP < xOwner.xBaseStats.iMaxHP)
            {
                if (xParentCounter == null)
                {
                    iAccumulatedDamage += this.xOwner.xBaseStats.iMaxHP - this.xOwner.xBaseStats.iHP;
                }
                else
                {
                    xParentCounter.iAccumulatedDamage += this.xOwner.xBaseStats.iMaxHP - this.xOwner.xBaseStats.iHP;
                }
                xOwner.xBaseStats.iHP = xOwner.xBaseStats.iMaxHP;
            }

            if (iCounterSinceComboStart > 0)
            {
                iCounterSinceAttack += 1;
                // A gap of at least 150 ticks since the last hit closes the combo.
                if (iCounterSinceAttack >= SecondsBetweenCombos * 60)
                {
                    this.StopAndReport();
                }
            }
            // Pins the server position to the local position every tick.
            this.xOwner.xTransform.v2ServerPos = this.xOwner.xTransform.v2Pos;
        }

        public void StartTimer()
        {
            // Only the root counter runs the timer; children only pass on damage and hits.
            if (xParentCounter != null)
                return;
            iCounterSinceComboStart = 1;
            iCounterSinceAttack = 0;
            iAccumulatedDamage = 0;

            // The EP snapshot is used by StopAndReport to work out EP loss.
            iLocalPlayerEPStart = CAS.LocalPlayer.xEntity.xBaseStats.iEP;
        }

        public void StopAndReport()
        {
            if (xParentCounter != null)
                return;
            int iDurationInTicks = iCounterSinceComboStart;
            iCounterSinceAttack = 0;
            iCounterSinceComboStart = 0;

            // A local copy is taken so the field can be cleared before the report is built.
            int iAccumulatedDamage = this.iAccumulatedDamage;
            this.iAccumulatedDamage = 0; //Reset

            int iEPLoss = iLocalPlayerEPStart - iLocalPlayerEPLastHit;

            if (iAccumulatedDamage > 0)
            {
                // One decimal. Max with 1 avoids dividing by zero, and a loss of zero or less
                // shows a dash instead. Example: 600 damage while EP drops from 100 to 70 gives
                // 20.
                string sDPEP = "" + Math.Round((decimal)(iAccumulatedDamage / (float)Math.Max(iEPLoss, 1)), 1);

                if(iEPLoss <= 0)
                {
                    sDPEP = "-";
                }

                // DPS divides by at least 0.35 s so very short combos don't explode. Example: 600
                // damage over 120 ticks reads 2s and 300.
                string sReport = "Time: " + Math.Round((decimal)(iDurationInTicks / 60f), 2) + "s" + 
                                    " \nDamage: " + iAccumulatedDamage +
                                    "\nDPS: "+ (int)(iAccumulatedDamage / Math.Max((iDurationInTicks / 60f), 0.35f)) +
                                    "\nEP Loss: " + iEPLoss + "\nDPEP: " + sDPEP;

                Program.game._EntityMaster_AddWatcher(new ArbitraryChatBubble(xOwner.xTransform.v2Pos + new Vector2(4,-15), sReport, true, 120, 180, true, true), true);
            }
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
        }

        public void AddHitEffect()
        {
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            if (xParentCounter != null)
            {
                xParentCounter.OnHitByAttack(xAtColData, xAtPhase);
                return;
            }

            if (iCounterSinceComboStart != 0)
            {
                // Burn hits only reset the idle gap below; they don't lengthen the duration or
                // refresh the EP snapshot.
                if (xAtPhase.xStats.sAttackHandle != "Burn")
                {
                    iCounterSinceComboStart += iCounterSinceAttack;

                    iLocalPlayerEPLastHit = CAS.LocalPlayer.xEntity.xBaseStats.iEP;
                }
            }

            // Reset on every hit, even when no combo is running.
            iCounterSinceAttack = 0;
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
        }
    }
}
