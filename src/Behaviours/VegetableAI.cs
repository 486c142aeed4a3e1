/*
 * Drives a vegetable enemy through three stages: appearing, idling or stepping toward a target,
 * and dying. OnCreation starts the appear animation with colliders off. OnAnimationCallback then
 * acts on the event value: 0 re-enables collisions, 1 picks a direction from catch mode, a taunt,
 * the closest target or chance, and 2 spawns a type-specific death effect and flags the owner for
 * destruction. OnUpdate applies the chosen step each update on non-clients while in Chillin. Kill
 * sends instruction 0 to clients, and action sync messages carry the current action.
 */
using System;

using SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Behaviours
{
    /// <summary>
    /// Covers carrot, onion, tomato and lettuce
    /// </summary>
    public class VegetableAI : EnemyBehaviour
    {
        #region Fields
        /// <summary>
        /// Advances once per active update in OnUpdate. It is reset to 0 by network messages and
        /// set to -60 by a hit, and a "Wait" sub action clears once it reaches 0.
        /// </summary>
        public int iCounter;
        /// <summary>
        /// Set only by Kill. It makes repeat Kill calls return early and stops OnUpdate just after
        /// the counter advances.
        /// </summary>
        bool bGonnaDie = false;
        int iCurrentSpeed;

        /// <summary>
        /// SendAction and OnAdvancedNetworkMessage send these values as ints, so reordering them
        /// changes what the other side decodes.
        /// </summary>
        public enum Action
        {
            Chillin,
            Walkin,
            NormalAttack,
            TakingDamage, //do not use
            SpecialAttack,
        }
        /// <summary>
        /// Only Chillin lets OnUpdate move the owner; the other values leave it in place.
        /// </summary>
        public Action enCurrentAction;
        /// <summary>
        /// Radius given to FindTarget when picking a target. It is 200 by default, 1000 in
        /// roguelike mode or after MakeAgressive, and at least 500 after being hit.
        /// </summary>
        public float fAggroDistance = 200;
        /// <summary>
        /// Position added per update while chilling, not always unit length, since the catch mode
        /// approach scales it down. Zero means stand still.
        /// </summary>
        Vector2 v2RandMoveDir = Vector2.Zero;

        /// <summary>
        /// Cleared by ChangeAction. A "Wait" value is cleared in OnUpdate once iCounter is no
        /// longer negative.
        /// </summary>
        public string sSubAction = "";
        #endregion

        public VegetableAI(Enemy xEnemy)
        {
            xOwner = xEnemy;

            // Roguelike mode starts with the same wide radius that MakeAgressive sets.
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
                fAggroDistance = 1000;
        }

        public override void MakeAgressive()
        {
            fAggroDistance = 1000;
        }

        public override void OnCreation()
        {
            xOwner.xRenderComponent.SwitchAnimation(100); //start coppering

            // SpecialAttack keeps OnUpdate from applying chill movement until the event with value
            // 1 sets Chillin.
            enCurrentAction = Action.SpecialAttack;

            // Colliders stay off until the appear event (value 0) turns the All group back on.
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);

            // The appear event turns animation sync back on, except during cutscenes.
            xOwner.bSyncAnimationWithServer = false;
        }

        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            // Clients skip this and die only when instruction 0 reaches InstructionsFromServer.
            if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Vector2 v2PushDir = Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                // The damage modifier is capped at 1.5, so a 2.0 modifier yields 1.5.
                float fPush = xKillingAP.xStats.fDamageModifier;
                if (fPush > 1.5f) fPush = 1.5f;
                v2PushDir *= fPush;

                Kill();

                // Instruction ID 0 is the one InstructionsFromServer maps to Kill.
                SendClientInstruction(0);
            }
        }

        public void Kill()
        {
            // The guard keeps the later network instruction or a second death from restarting the
            // death animation.
            if (bGonnaDie == true) return;
            xOwner.bAutoSwitchToHitAnimation = false;

            // Combat colliders go off so no further hits land, and movement colliders become Ghost
            // so the body stops blocking others.
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            xOwner.xAttackPhase.CancelPhase();

            // With syncing off, each side plays animation 200 and holds the position it has.
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;
            bGonnaDie = true;

            xOwner.xRenderComponent.SwitchAnimation(200);
        }

        /// <summary>
        /// Every action change resets the sub action, so callers that need one must set it
        /// afterwards.
        /// </summary>
        void ChangeAction(Action enChangeTo)
        {
            enCurrentAction = enChangeTo;
            sSubAction = "";
        }

        void SendAction(bool bResetCounter)
        {
            // Only the server writes this. The field order (type byte 1, action int, sub action
            // string, reset flag) must match the reads in OnAdvancedNetworkMessage.
            if (CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage omsg = CreateMessage();
                omsg.Write((Byte)1); //action sync type
                omsg.Write((int)enCurrentAction); //what action
                omsg.Write(sSubAction); //subaction
                omsg.Write(bResetCounter);
                SendMessage(omsg);
            }
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // No hit spark is shown for shielded hits or when effects are off.
            if (!xAtColData.bShielded && Program.game.bEffectsOn)
            {
                IEffect xSort = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact,
                                 SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1));
                xSort.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                // Attaching the effect to the stats owner's transform makes it follow that actor.
                // It is drawn above by the added virtual height and 10 pixels up.
                xSort.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                xSort.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
            }
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);

            // Clearing the move step stops any chill movement straight away. The aggro range
            // widens to at least 500 after a hit, and MakeAgressive or roguelike mode set it to 1000.
            enCurrentAction = Action.SpecialAttack;
            v2RandMoveDir = Vector2.Zero;
            fAggroDistance = Math.Max(fAggroDistance, 500);

            // At -60, about 60 active updates pass before a "Wait" sub action clears.
            iCounter = -60;
        }
        #region NETWORKING
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            //constantly receiving info
            byte bytePacketType = msg.ReadByte();
            // Type 0 carries a lock-on target; a null target drops back to Chillin with the
            // counter reset.
            if (bytePacketType == 0) //lock on
            {
                xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);

                if (xPlayerLockedOnto == null)
                {
                    ChangeAction(Action.Chillin);
                    iCounter = 0;
                    return;
                }
            }
            else if (bytePacketType == 1) //action change
            {
                // Reads mirror SendAction's write order. ChangeAction blanks sSubAction, and the
                // received string then replaces it.
                Action enReadAction = (Action)msg.ReadInt32();
                ChangeAction(enReadAction);
                sSubAction = msg.ReadString();
                bool bReset = msg.ReadBoolean();

                if (bReset) iCounter = 0;
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                Kill();
            }
        }
        #endregion

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // The first alterable value picks the event: 0 appear, 1 start chilling, 2 disappear.
            if (xIns.xEvent.afAlterableValues[0] == 0) //appear
            {
                if (!Program.game.xCutsceneMaster.bInCutscene)
                    xOwner.bSyncAnimationWithServer = true;

                // A one-shot clamped appear effect is added at the owner's position, starting at
                // frame 8 and drawn 2 units above the owner.
                Animation xCopDrop = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Desert/Vegetables/Carrot/Appear/Down"), new Vector2(26, 36), 4, 16, 55, 43, 0, 0, 16, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] { 8 })));
                SortedAnimated sa = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, xCopDrop));
                sa.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 2;

                xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);

                // Switches the owner to animation 101 once the appear effect is out.
                xOwner.xRenderComponent.SwitchAnimation(101);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1) //start chilling
            {
                // In cutscenes the current animation just restarts, so the enemy idles without
                // choosing a direction.
                if (Program.game.xCutsceneMaster.bInCutscene)
                {
                    xOwner.xRenderComponent.SwitchAnimation(xOwner.xRenderComponent.iActiveAnimation, Animation.CancelOptions.RestartIfPlaying);
                    return;
                }

                // Clients choose no direction; the server's choice reaches them through position
                // sync.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client) return;

                enCurrentAction = Action.Chillin;

                // While catch mode is set, the normal target search below is skipped.
                if (xCatchMode != null)
                {
                    if (xCatchMode.enPhase == CatchMode.Phase.WaitingForBaitedEnemy)
                    {
                        float fDist = 50000;

                        WorldActor xTarget = xCatchMode.xView.xEntity;

                        Vector2 v2Go;
                        // Aims at the side of the bait facing the enemy. With the bait at x 100
                        // and the enemy at x 40, the goal is x 70.
                        if (xTarget.xTransform.v2Pos.X >= xOwner.xTransform.v2Pos.X)
                        {
                            v2Go = xTarget.xTransform.v2Pos - new Vector2(30, 0);
                        }
                        else
                        {
                            v2Go = xTarget.xTransform.v2Pos + new Vector2(30, 0);
                        }
                        fDist = Vector2.Distance(v2Go, xOwner.xTransform.v2Pos);

                        // Beyond 10 units the enemy walks toward the goal; within 10 it starts the
                        // mini game.
                        if (fDist > 10)
                        {
                            v2RandMoveDir = Utility.Normalize(v2Go - xOwner.xTransform.v2Pos);
                            xOwner.xRenderComponent.SwitchAnimation(Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir), Animation.CancelOptions.RestartIfPlaying);
                            // Near the goal the step shrinks. With speed 2 the cap is 40; at
                            // distance 20 the unit step is scaled by 20 / 2 / 20 = 0.5.
                            float fCap = xOwner.xBaseStats.fMovementSpeed * 4 * 5;
                            if (fDist < fCap)
                            {
                                v2RandMoveDir *= fDist / (xOwner.xBaseStats.fMovementSpeed) / 20;
                            }
                            return;
                        }
                        else
                        {
                            xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection, Animation.CancelOptions.RestartIfPlaying);
                            // The step is zeroed after entering the mini game so OnUpdate stops
                            // moving it.
                            xCatchMode.EnterMiniGame();
                            v2RandMoveDir = Vector2.Zero;
                            return;
                        }
                    }
                    else
                    {
                        // Outside the waiting phase the enemy just replays its facing animation.
                        xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection, Animation.CancelOptions.RestartIfPlaying);
                    }

                    return;
                }

                // A random facing 0 to 3, used as the animation index when no target is locked.
                byte byRand = (byte)CAS.RandomInLogic.Next(4); //for direction

                float fInfDist = 0;
                WorldActor xPlayerCloset = FindTarget(TargetSearchParameters.Closest, fAggroDistance, out fInfDist);

                // A target is locked only if its collider layer bits overlap the owner's.
                if (xPlayerCloset != null && ((xPlayerCloset.xCollisionComponent.ibitCurrentColliderLayer & xOwner.xCollisionComponent.ibitCurrentColliderLayer) != 0))
                {
                    xPlayerLockedOnto = xPlayerCloset;
                }
                // A taunt source takes priority over the closest target.
                if (xTauntSource != null)
                {
                    xPlayerLockedOnto = xTauntSource;
                }

                if (xPlayerLockedOnto != null)
                {
                    // A locked target sets a unit step toward it and the facing closest to that
                    // direction.
                    v2RandMoveDir = Utility.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos);
                    byRand = Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir);
                }

                xOwner.xRenderComponent.SwitchAnimation(byRand, Animation.CancelOptions.RestartIfPlaying);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2) //disappear
            {
                // The owner is flagged for removal; the dying visuals come from a separate effect.
                xOwner.bToBeDestroyed = true;

                Animation xAnim;
                // The death sprite is chosen by enemy type, with onion as the fallback. The carrot
                // and onion versions freeze at a frame and lose 0.05 alpha per trigger.
                if (xOwner.enType == EnemyCodex.EnemyTypes.Desert_VegetableCarrot)
                {
                    xAnim = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Desert/Vegetables/Carrot/Dead/Down"), new Vector2(18, 34), 4, 20, 42, 46, 0, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false,
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] { 6 })),
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[] { 20 }), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, new float[] { 20 })),
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[] { 20 }), new AnimInsEvent(AnimInsEvent.EventType.AdjustAlpha, new float[] { -0.05f })),
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[] { 20 }), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, new float[] { 20 })));
                }
                else if (xOwner.enType == EnemyCodex.EnemyTypes.Desert_VegetableLettuce)
                {
                    xAnim = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Desert/Vegetables/Cabbage/Dead/Down"), new Vector2(27, 34), 4, 27, 55, 52, 0, 0, 27, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false,
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] { 6 })));
                }
                else if (xOwner.enType == EnemyCodex.EnemyTypes.Desert_VegetableTomato)
                {
                    xAnim = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Desert/Vegetables/Tomato/Dead/Down"), new Vector2(30, 38), 4, 20, 61, 45, 0, 0, 27, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false,
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] { 6 })));
                }
                else
                {
                    xAnim = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Desert/Vegetables/Onion/Dead/Down"), new Vector2(33, 31), 4, 15, 67, 37, 0, 0, 27, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false,
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] { 9 })),                                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[] { 15 }), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, new float[] { 20 })),
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[] { 15 }), new AnimInsEvent(AnimInsEvent.EventType.AdjustAlpha, new float[] { -0.05f })),
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[] { 15 }), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, new float[] { 20 })));
                }

                SortedAnimated sa = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, xAnim));
                sa.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 2;

                // All colliders go off so nothing touches the fading body.
                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
            }
        }

        public override void ToBeCaught()
        {
            // Adds an exclamation emote that follows the owner, drawn 20 pixels above it.
            IEffect xEffect = Program.GetTheGame()._EffectMaster_AddEffect(
                new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation, RenderMaster.SubRenderLayer.Unregistered));
            xEffect.xRenderComponent.xTransform = xOwner.xTransform;
            xEffect.xRenderComponent.v2OffsetRenderPos.Y = -20;
        }

        public override void EndCatch()
        {
        }

        public override void OnTaunted(WorldActor xTauntSource)
        {
            base.OnTaunted(xTauntSource);
            // Locking the taunt source directly means the next chill event heads toward it.
            xPlayerLockedOnto = xTauntSource;
        }

        public override void OnClientUpdate()
        {
            OnUpdate();

            // The bInCatchUpUpdate flag keeps the nested OnUpdate from running this block again. Each pass runs
            // one extra render and logic update to work off iClientDelayToCover, so a lagging
            // client catches up.
            if (iClientDelayToCover > 0 && bInCatchUpUpdate == false) //2nd update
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
            // While inactive nothing runs, including the counter.
            if (bActive == false) return;

            // The counter still advances while dying, since the bGonnaDie check comes after it.
            iCounter++;

            if (bGonnaDie) return;

            // Clients do not move the owner here; their position comes from the server.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            if (enCurrentAction == Action.Chillin)
            {
                if (v2RandMoveDir != Vector2.Zero)
                {
                    // Steps are taken only in animations 0 to 3, from rendered frame 3 on, so the
                    // walk begins a few frames into each cycle.
                    if (xOwner.xRenderComponent.iActiveAnimation <= 3)
                    {
                        if (xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame >= 3)
                        {
                            xOwner.xTransform.v2Pos += v2RandMoveDir;
                        }
                    }
                }
            }

            // Once a hit's -60 counter climbs back to 0, a pending "Wait" sub action is cleared.
            if (sSubAction == "Wait" && iCounter >= 0)
            {
                sSubAction = "";
            }
        }
    }
}
