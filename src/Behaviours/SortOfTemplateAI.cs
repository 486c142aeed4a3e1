/*
 * Runs one enemy's behaviour as a current action plus a free-form sub-action string, with a tick
 * counter that advances on every active update. Death runs only on the server or in single player:
 * Kill turns the owner into a non-fighting ghost, and instruction 0 makes clients run the same
 * Kill. Action changes travel as network message 1, written by SendAction and read back in
 * OnAdvancedNetworkMessage; message 0 carries the player the enemy is locked onto. Aggro distance
 * starts at 1000 in roguelike mode or after MakeAgressive, and a hit raises it to at least 500.
 */
using System;
using Microsoft.Xna.Framework;
using SoG;

namespace Behaviours
{
    public class SortOfTemplateAI : EnemyBehaviour
    {
        /// <summary>
        /// SendAction writes each member's numeric value as an int and the receiver casts it back,
        /// so reordering members changes what the other side reads.
        /// </summary>
        public enum Action
        {
            Chillin,
            Walkin,
            NormalAttack,
            TakingDamage,
            SpecialAttack,
        }
        /// <summary>
        /// Rises by one per active OnUpdate, even after Kill; set to 0 when a message asks for a
        /// reset or the locked-on player is lost.
        /// </summary>
        public int iCounter;
        /// <summary>
        /// Only Kill sets this; once true, further Kill calls do nothing and OnUpdate stops right
        /// after the counter step.
        /// </summary>
        private bool bGonnaDie;
        private Vector2 v2RandMoveDir = Vector2.Zero;
        private int iCurrentSpeed;
        public Action enCurrentAction;
        /// <summary>
        /// ChangeAction clears this to empty, so any sub-action must be set after the action
        /// changes.
        /// </summary>
        public string sSubAction = "";
        public SortOfTemplateAI(SoG.Enemy xEnemy)
        {
            xOwner = xEnemy;
            // Outside roguelike mode the constructor leaves fAggroDistance at its inherited value.
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                fAggroDistance = 1000;
            }
        }

        public override void MakeAgressive()
        {
            this.fAggroDistance = 1000;
        }

        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            // Clients skip this and die only when the server's instruction reaches
            // InstructionsFromServer.
            if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client) //Only server or singleplayer allowed to execute death
            {
                Vector2 v2Dir = Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                float fMod = xKillingAP.xStats.fDamageModifier;
                if (fMod > 1.5f)
                    fMod = 1.5f;
                v2Dir *= fMod;
                Kill();
                // Instruction id 0 is the one InstructionsFromServer maps to Kill, so clients
                // repeat the same teardown.
                SendClientInstruction(0);
            }
        }

        public void Kill()
        {
            // Returns at once if Kill has already run, so the teardown happens at most once.
            if (bGonnaDie == true) return;
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat); //Turn off
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost); //Ghost
            xOwner.xAttackPhase.CancelPhase();
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;
            bGonnaDie = true;
        }

        private void ChangeAction(Action enChangeTo)
        {
            enCurrentAction = enChangeTo;
            sSubAction = "";
        }

        private void SendAction(bool bResetCounter)
        {
            // Only the server sends; clients and single player return without writing anything.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                var msg = CreateMessage(false);
                // Write order (byte 1, action as int, sub-action string, reset flag) must match
                // the reads in case 1 of OnAdvancedNetworkMessage.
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
                    IEffect xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact,
                        SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                    xEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
                }
            }
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);
            fAggroDistance = Math.Max(fAggroDistance, 500);
        }

        public override void OnAdvancedNetworkMessage(SoG.InMessage msg)
        {
            // The first byte picks the message kind: 0 is the locked-on player, 1 is an action
            // change.
            byte byID = msg.ReadByte();
            switch (byID)
            {
                case 0: //Player Locked Onto
                    xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
                    // A null actor means the lock was dropped, so the enemy goes back to Chillin
                    // with the counter reset.
                    if (xPlayerLockedOnto == null)
                    {
                        ChangeAction(Action.Chillin);
                        iCounter = 0;
                    }
                    break;
                case 1: //Action
                    Action enAction = (Action)msg.ReadInt32();
                    ChangeAction(enAction);
                    // Read after ChangeAction because ChangeAction empties sSubAction; in the
                    // other order the received value would be wiped.
                    sSubAction = msg.ReadString();
                    if (msg.ReadBoolean()) iCounter = 0;
                    break;
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            switch (byInstructionID)
            {
                case 0: //Kill
                    Kill();
                    break;
            }
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            float fID = xIns.xEvent.afAlterableValues[0];
        }

        /// <summary>
        /// When the client lags, one extra update with a forced render update runs per tick. The bInCatchUpUpdate
        /// flag blocks re-entry while that extra update is running.
        /// </summary>
        public override void OnClientUpdate()
        {
            OnUpdate();
            // A lag of 3 is covered over 3 ticks, each running OnUpdate twice and lowering
            // iClientDelayToCover by one.
            if (iClientDelayToCover > 0 && !bInCatchUpUpdate)
            {
                bInCatchUpUpdate = true;
                xOwner.xRenderComponent.Update();
                OnUpdate();
                iClientDelayToCover--;
                bInCatchUpUpdate = false;
            }
        }

        public override void OnUpdate()
        {
            // When inactive the counter stays put; when dying it still advances but no action
            // logic runs.
            if (!bActive) return;
            iCounter++;
            if (bGonnaDie) return;

            // If a caller sets iCounter to -30 with sub-action "Wait", the counter reaches 0 on
            // the 30th update, and that same update clears the sub-action.
            if (sSubAction == "Wait" && iCounter >= 0)
            {
                sSubAction = "";
            }
        }
    }
}
