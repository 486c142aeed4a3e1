/*
 * Drives an armor enemy that sleeps until some player is in twilight mode, then wakes and walks
 * straight at the closest such player. On the host, OnUpdate picks the state and moves the body.
 * Waking only becomes Awake through an animation callback, which also registers a contact attack,
 * and a second callback value puts it back to sleep and removes that attack. Death runs on the
 * host, and the host tells clients to run the same Kill through instruction 0. Action changes and
 * lock-on targets arrive on clients as advanced network messages.
 */
using System;
using SoG;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace Behaviours
{
    public class LivingArmorAI : EnemyBehaviour
    {
        /// <summary>
        /// Starts at 200. It becomes 1000 in RogueLike mode or through MakeAgressive, and getting
        /// hit raises it to at least 500.
        /// </summary>
        public float fAggroDistance = 200;
        public int iCounter;
        private Vector2 v2RandMoveDir = Vector2.Zero;
        /// <summary>
        /// Set by Kill. It makes Kill run only once and stops OnUpdate after the tick counter.
        /// </summary>
        private bool bGonnaDie = false;
        private int iCurrentSpeed = 0;
        /// <summary>
        /// Sleeping goes to Waking through WakeUp. Waking goes to Awake only through animation
        /// callback value 0. Sleep or callback value 1 returns it to Sleeping.
        /// </summary>
        public Action enCurrentAction = Action.Sleeping;
        public AttackPhase xAP;
        public string sSubAction = "";
        public enum Action
        {
            Sleeping, Waking, Awake, Dying
        }

        public LivingArmorAI(Enemy xEnemy)
        {
            this.xOwner = xEnemy;
            if(Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                fAggroDistance = 1000;
            }
        }

        public override void MakeAgressive()
        {
            fAggroDistance = 1000;
        }

        /// <summary>
        /// Only the host kills the body here. Client instruction 0 makes each client call the same
        /// Kill.
        /// </summary>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Vector2 direction = Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos) * Math.Min(xKillingAP.xStats.fDamageModifier, 1.5f);
                this.Kill();
                SendClientInstruction(0);
            }
        }

        /// <summary>
        /// Turns off combat colliders, makes movement colliders ghosts, cancels the current attack
        /// and stops syncing animation and position, so the dying body stays local. The flag makes
        /// repeated calls do nothing.
        /// </summary>
        public void Kill()
        {
            if (bGonnaDie == false)
            {
                this.xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                this.xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);

                xOwner.xAttackPhase.CancelPhase();
                this.xOwner.bSyncAnimationWithServer = false;
                this.xOwner.bSyncNetworkPosition = false;
                bGonnaDie = true;
            }
        }

        private void ChangeAction(Action enChangeTo)
        {
            enCurrentAction = enChangeTo;
            sSubAction = "";
        }

        /// <summary>
        /// Host only. It writes the message ID 1, the action as Int32, the sub-action string and
        /// the reset flag, which OnAdvancedNetworkMessage reads back in that same order.
        /// </summary>
        private void SendAction(bool bResetCounter)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage msg = CreateMessage();
                msg.Write((byte)1);
                msg.Write((Int32)this.enCurrentAction);
                msg.Write(sSubAction);
                msg.Write(bResetCounter);
                this.SendMessage(msg);
            }
        }

        /// <summary>
        /// On unshielded hits with effects turned on, it spawns a hit flash at the impact point,
        /// raised by this body's virtual height and attached to the transform of the owner of the
        /// passed stats.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xAtColData.bShielded == false)
            {
                if (Program.game.bEffectsOn)
                {
                    IEffect xTempParticle = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact,
                        SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                    xTempParticle.xRenderComponent.fVirtualHeight += this.xOwner.xRenderComponent.fVirtualHeight;
                    xTempParticle.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    xTempParticle.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
                }
            }
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);
            // Never lowers it, so a range of 1000 stays 1000.
            fAggroDistance = Math.Max(fAggroDistance, 500);
        }

        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            // ID 0 carries the actor to lock onto; a null actor also resets the tick counter. ID 1
            // carries the fields written by SendAction.
            byte byInstructionID = msg.ReadByte();
            if (byInstructionID == 0)
            {
                xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
                if (xPlayerLockedOnto == null)
                {
                    iCounter = 0;
                }
                return;
            }
            if (byInstructionID == 1)
            {
                Action newAction = (Action)msg.ReadInt32();
                // ChangeAction clears the sub-action, which the received string then replaces.
                this.ChangeAction(newAction);
                this.sSubAction = msg.ReadString();
                if (msg.ReadBoolean() == true)
                    iCounter = 0;
            }
        }

        /// <summary>
        /// Instruction 0 is the one OnDeathOverride sends.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                this.Kill();
            }
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // The first event value picks the branch: 0 wakes the body and arms the contact
            // attack, 1 puts it to sleep and disarms it.
            float fInterpret = xIns.xEvent.afAlterableValues[0];
            if (fInterpret == 0)
            {
                enCurrentAction = Action.Awake;


                // The contact phase is built once and reused on every later wake.
                if (xAP == null)
                {
                    xAP = new AttackPhase(xOwner);
                    xAP.lenLayers.Add(Collider.ColliderLayers.Players);
                    xAP.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                    // A 10-radius sphere that hits players and neutrals for 20 plus base ATK, with
                    // shield crush that includes perfect guard.
                    SphereCollider xTempCol = new SphereCollider(10, Vector2.Zero, this.xOwner.xTransform, 10000, xOwner);
                    xAP.lxCurrentColliders.Add(xTempCol);
                    xTempCol.xAttackPhase = xAP;
                    xTempCol.bIsLarge = false;
                    xTempCol.bIsFlying = false;
                    xTempCol.ibitLayers = 1;
                    xAP.xStats.iBreakingPower = 9;
                    xAP.xStats.fKnockBack = 20;
                    xAP.xStats.enShieldCrush = AttackStats.ShieldCrush.AllIncludingPerfectGuard;
                    xAP.xStats.v2SideKnockbackOverride = v2RandMoveDir * 0.7f;
                    xAP.xStats.iBaseDamage = 20 + xOwner.xBaseStats.iBaseATK;
                    xAP.xStats.enAttackElement = AttackStats.Element.Neutral;
                    xAP.xStats.enAttackType = AttackStats.Type.Physical;
                    xAP.xStats.bKnockbackShieldRedistribution = false;
                    xAP.xStats.fStrengthVersusShields = 0.5f;
                    xAP.xStats.bNonDamaging = xOwner.bNonDamaging;
                }
                xAP.RegisterCurrent();
            }
            else if (fInterpret == 1)
            {
                enCurrentAction = Action.Sleeping;
                xAP.UnregisterCurrent();
            }
        }

        /// <summary>
        /// Only starts the waking animation; the body turns Awake when that animation sends
        /// callback value 0.
        /// </summary>
        public void WakeUp()
        {
            enCurrentAction = Action.Waking;
            xOwner.xRenderComponent.SwitchAnimation(104);
        }
        public void Sleep()
        {
            enCurrentAction = Action.Sleeping;
            xOwner.xRenderComponent.SwitchAnimation(100);
        }

        public override void OnClientUpdate()
        {
            OnUpdate();

            // Runs extra update passes to catch up on client delay, one per tick at most. The bInCatchUpUpdate
            // flag stops the inner OnUpdate from recursing into this block.
            if (iClientDelayToCover > 0 && bInCatchUpUpdate == false)
            {
                bInCatchUpUpdate = true;
                xOwner.xRenderComponent.Update();
                OnUpdate();
                iClientDelayToCover -= 1;
                bInCatchUpUpdate = false;
            }
        }

        public override void OnUpdate()
        {
            if (this.bActive == false)
                return;

            // Counts up before the death and wait checks, so a wait still runs out.
            iCounter++;

            if (bGonnaDie == true)
                return;
            // A Wait sub-action holds the body while the counter is negative. Example: a counter
            // of -30 blocks 30 ticks, then the sub-action is cleared and the update goes on that
            // same tick.
            if (this.sSubAction == "Wait")
            {
                if (iCounter >= 0)
                {
                    sSubAction = "";
                }
                else
                    return;
            }

            // Only the host decides targets and moves the body.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                    #region Target
                List<PlayerView> lxPlayersVisibleForUs = new List<PlayerView>();
                foreach (PlayerView xPlayerView in Program.game.dixPlayers.Values)
                {
                    // Only players in twilight mode can wake or draw the armor.
                    if (xPlayerView.xEntity.bInTwilightMode)
                        lxPlayersVisibleForUs.Add(xPlayerView);
                }

                if (lxPlayersVisibleForUs.Count == 0)
                {
                    // Only an Awake body goes back to sleep; a Waking one finishes its animation
                    // first.
                    if (this.enCurrentAction == Action.Awake)
                    {
                        Sleep();
                    }
                }
                else
                {
                    if (this.enCurrentAction == Action.Sleeping)
                    {
                        WakeUp();
                    }

                    if (enCurrentAction == Action.Awake)
                    {
                        #region Seek
                        // Players 9999 or more away are never picked.
                        float fClosestDistance = 9999;
                        PlayerView xTarget = null;

                        foreach (PlayerView xPlayerView in lxPlayersVisibleForUs)
                        {
                            float fDist = Vector2.Distance(xPlayerView.xEntity.xTransform.v2Pos, this.xOwner.xTransform.v2Pos);
                            if (fDist < fClosestDistance)
                            {
                                xTarget = xPlayerView;
                                fClosestDistance = fDist;
                            }
                        }

                        if (xTarget != null)
                        {
                            // Moves by fMovementSpeed each tick along the unit vector to the
                            // target.
                            this.xOwner.xTransform.v2Pos += Utility.Normalize(xTarget.xEntity.xTransform.v2Pos - this.xOwner.xTransform.v2Pos)
                                * this.xOwner.xBaseStats.fMovementSpeed;
                        }
                        #endregion
                    }
                }
                #endregion
            }
        }
    }
}
