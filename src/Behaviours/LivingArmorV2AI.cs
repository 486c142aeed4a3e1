/*
 * Drives a patrolling enemy that depends on twilight mode. On a non-client, OnUpdate wakes it when
 * any player is in twilight mode and puts it to sleep when none is. Each tick it is placed on a
 * back-and-forth line or a circle, and that progress advances only while it is Awake. Animation
 * callbacks finish waking or sleeping: they register a contact AttackPhase, built once, on wake
 * and unregister it on sleep. Hits briefly switch it to Interrupted. Death is decided off the
 * client, and instruction 0 makes clients call Kill too.
 */
using System;
using System.Collections.Generic;
using SoG;
using Microsoft.Xna.Framework;

namespace Behaviours
{
    // ========================================================= AI - NPC - LIVING ARMORS 2.0 ========================================================= /

    public class LivingArmorV2AI : EnemyBehaviour
    {
        public enum Action : int { Sleeping, Waking, Awake, Dying, Interrupted }

        public Action enCurrentAction;

        /// <summary>
        /// General tick counter, incremented on every active update; it is reset to 0 on
        /// interruption and by network messages, and a "Wait" sub-action holds until it reaches 0.
        /// </summary>
        public int iCounter;
        /// <summary>
        /// Set once by Kill; after that OnUpdate stops before any behaviour and Kill returns at
        /// once.
        /// </summary>
        private bool bGonnaDie;
        private int iCurrentSpeed;

        private Vector2 v2RandMoveDir = Vector2.Zero;

        public Vector2 v2PointA;
        public Vector2 v2PointB;
        public int iTravelTripTime = 200; // How many update ticks do take the travel back and forth.
        /// <summary>
        /// Advances only while Awake, so a sleeping armor freezes mid-patrol and later resumes from
        /// the same point.
        /// </summary>
        public int iTravelCounter;

        public bool bCircleVersion; // Determines if we are doing circle marching or lerp marching.
        public float fCircleDistance; // Only works if circle version is turned on.
        public Vector2 v2CircleMidPoint;

        public AttackPhase xAP;

        /// <summary>
        /// Starts at 200; raised to 1000 in RogueLike mode or by MakeAgressive, and to at least 500
        /// when hit.
        /// </summary>
        public float fAggroDistance = 200;

        /// <summary>
        /// Empty means none; ChangeAction clears it, and "Wait" makes OnUpdate return early while
        /// iCounter is negative.
        /// </summary>
        public string sSubAction = "";

        public LivingArmorV2AI(Enemy xEnemy) 
        { 
            xOwner = xEnemy;

            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
                fAggroDistance = 1000;
        }

        public override void MakeAgressive()
        {
            fAggroDistance = 1000;
        }

        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            // Only the server or a local game decides death; clients act on instruction 0 instead.
            if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Vector2 v2DeathVel = Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                float fLength = xKillingAP.xStats.fDamageModifier;

                if (fLength > 1.5f)
                    fLength = 1.5f;

                v2DeathVel *= fLength;

                Kill();

                // Instruction 0 is handled by InstructionsFromServer, which calls Kill, so clients
                // disable the armor the same way.
                SendClientInstruction(0);
            }
        }

        public void Kill()
        {
            if (bGonnaDie)
                return;

            // Stops it hitting or being hit, lets movement pass through it and cancels any running
            // attack; sync is then turned off so the server no longer drives its animation and
            // position.
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            xOwner.xAttackPhase.CancelPhase();

            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;
            
            bGonnaDie = true;
        }

        private void ChangeAction(Action enChangeTo)
        {
            enCurrentAction = enChangeTo;
            // Clearing the sub-action keeps a pending "Wait" from carrying over into the new
            // action.
            sSubAction = "";
        }

        private void SendAction(bool bResetCounter)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage msg = CreateMessage(false);

                // Message type 1; OnAdvancedNetworkMessage reads the action, sub-action and reset
                // flag in this same order.
                msg.Write((byte)1);

                msg.Write((int)enCurrentAction);
                msg.Write(sSubAction);
                msg.Write(bResetCounter);

                SendMessage(msg);
            }
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (!xAtColData.bShielded)
            {
                if (Program.game.bEffectsOn)
                {
                    IEffect ie = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    // The effect is drawn on top of the armor's height and follows the transform
                    // of xBaseStats' owner, 10 units above it.
                    ie.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                    ie.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    ie.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
                }
            }
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);

            // Math.Max keeps a larger value such as 1000 from being lowered.
            fAggroDistance = Math.Max(fAggroDistance, 500);

            if (enCurrentAction == Action.Awake)
            {
                // Only an Awake armor is interrupted; iCounter restarts so OnUpdate counts the
                // pause from zero.
                enCurrentAction = Action.Interrupted;
                iCounter = 0;
            }
        }

        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            byte sender = msg.ReadByte();

            // Type 0 carries the locked-on actor; a null read also restarts iCounter.
            if (sender == 0)
            {
                xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);

                if (xPlayerLockedOnto == null)
                    iCounter = 0;
            }
            else if (sender == 1)
            {
                Action enRead = (Action)msg.ReadInt32();
                // ChangeAction clears sSubAction first, and then the received value replaces it.
                ChangeAction(enRead);
                sSubAction = msg.ReadString();

                if (msg.ReadBoolean())
                {
                    iCounter = 0;
                }
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
                Kill();
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // Value 0 ends waking: the armor becomes Awake and its contact attack is enabled.
            // Value 1 ends sleeping and disables the attack again.
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                enCurrentAction = Action.Awake;

                // Built on the first wake; later wakes reuse the same phase.
                if (xAP == null)
                {
                    xAP = new AttackPhase(xOwner);
                    xAP.lenLayers.Add(Collider.ColliderLayers.Players);
                    xAP.lenLayers.Add(Collider.ColliderLayers.Neutrals);

                    SphereCollider xCollider = new SphereCollider(10, Vector2.Zero, xOwner.xTransform, 10000f, xOwner);
                    xAP.lxCurrentColliders.Add(xCollider);

                    xCollider.xAttackPhase = xAP;
                    xCollider.bIsLarge = false;
                    xCollider.bIsFlying = false;
                    xCollider.ibitLayers = 1;

                    xAP.xStats.iBreakingPower = 9;
                    xAP.xStats.fKnockBack = 20;
                    xAP.xStats.enShieldCrush = AttackStats.ShieldCrush.AllIncludingPerfectGuard;
                    xAP.xStats.v2SideKnockbackOverride = v2RandMoveDir * 0.7f;
                    // Damage scales with the owner's attack; for example, base ATK 15 gives 35.
                    xAP.xStats.iBaseDamage = 20 + xOwner.xBaseStats.iBaseATK;
                    xAP.xStats.enAttackElement = AttackStats.Element.Neutral;
                    xAP.xStats.enAttackType = AttackStats.Type.Physical;
                    xAP.xStats.bKnockbackShieldRedistribution = false;
                    xAP.xStats.fStrengthVersusShields = 0.5f;
                    xAP.xStats.bNonDamaging = xOwner.bNonDamaging;
                }


                xAP.RegisterCurrent();
            }

            else if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                enCurrentAction = Action.Sleeping;

                xAP.UnregisterCurrent();
            }
        }

        public void WakeUp()
        {
            enCurrentAction = Action.Waking;
            // The armor stays Waking until OnAnimationCallback receives value 0.
            xOwner.xRenderComponent.SwitchAnimation(104);
        }

        public void Sleep()
        {
            enCurrentAction = Action.Sleeping;
            // Sleeping takes effect at once, so the patrol freezes immediately; the attack phase
            // is unregistered only by the value-1 callback.
            xOwner.xRenderComponent.SwitchAnimation(100);
        }

        public override void OnClientUpdate() 
        {
            OnUpdate();

            // Each extra update on a client spends one unit of iClientDelayToCover; bInCatchUpUpdate stops the
            // nested OnUpdate from recursing.
            if (iClientDelayToCover > 0 && !bInCatchUpUpdate)
            {
                bInCatchUpUpdate = true;
                // The render component is advanced too, so the animation keeps pace with the extra
                // logic step.
                xOwner.xRenderComponent.Update();
                OnUpdate();
                iClientDelayToCover--;
                bInCatchUpUpdate = false;
            }
        }

        private bool bInCatchUpUpdate = false;

        public override void OnUpdate()
        {
            if (!bActive)
                return;

            // The counter still runs while dying, because this comes before the death check.
            iCounter++;

            if (bGonnaDie)
                return;


            if (sSubAction == "Wait")
            {
                // A negative iCounter delays all behaviour until it counts up to 0.
                if (iCounter >= 0)
                    sSubAction = "";
                else
                    return;
            }

            // Clients skip the state machine and movement below.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                List<PlayerView> lxPVs = new List<PlayerView>();
                foreach (PlayerView xPV in Program.game.dixPlayers.Values)
                    if (xPV.xEntity.bInTwilightMode)
                        lxPVs.Add(xPV);

                // Only Awake goes back to sleep and only Sleeping wakes, so Waking and Interrupted
                // are left to finish first.
                if (lxPVs.Count == 0)
                {
                    if (enCurrentAction == Action.Awake)
                        Sleep();
                }
                else
                {
                    if (enCurrentAction == Action.Sleeping)
                        WakeUp();
                }

                if (enCurrentAction == Action.Awake)
                    iTravelCounter++;

                // Fraction of the trip, from 0 up to just under 1; for example, trip 200 and
                // counter 250 give 0.25. iTravelTripTime must be nonzero for the modulo.
                float fAlpha = iTravelCounter % iTravelTripTime / (float)iTravelTripTime;

                if (bCircleVersion == true)
                    xOwner.xTransform.v2Pos = v2CircleMidPoint + Utility.RadiansToVector2(fAlpha * MathHelper.TwoPi) * fCircleDistance;
                else
                {
                    // The first half goes from A to B and the second half back: alpha 0.25 gives
                    // the midpoint heading to B, and 0.75 the midpoint heading back to A.
                    if (fAlpha < 0.5f)
                        xOwner.xTransform.v2Pos = Vector2.Lerp(v2PointA, v2PointB, fAlpha / 0.5f);
                    else
                        xOwner.xTransform.v2Pos = Vector2.Lerp(v2PointB, v2PointA, (fAlpha - 0.5f) / 0.5f);
                }

                if (enCurrentAction == Action.Interrupted)
                {
                    // This is the second increment per update, so 40 is reached 20 updates after
                    // the reset in OnHitByAttack.
                    iCounter++;

                    if (iCounter >= 40)
                        enCurrentAction = Action.Awake;
                }
            }
        }
    }

    // ======================================================== EOF - AI - NPC - LIVING ARMOR V2 ======================================================= /
}
