/*
 * Drives a hopping enemy that rests between jumps, locks onto a target (from
 * _Enemy_GetClosestTarget within fFurthestAllowedDistance, a taunt source, or catch-mode bait) and
 * leaps toward it in fixed-length straight hops. Control runs through iCounter and
 * enCurrentAction: OnUpdate waits while the counter is negative, and in Chillin it picks a target
 * and calls CalculateJump, which sizes the hop from movement speed and hands it to JumpTo. In
 * Walkin it lerps the position over the hop frames, and an animation event with value 0 decides
 * the next hop. Every role except Client decides, and it mirrors each decision to clients through
 * numbered SendClientInstruction calls decoded in InstructionsFromServer, plus action messages
 * read in OnAdvancedNetworkMessage. Clients predict each hop toward their own guess, blend toward
 * the server target once it arrives, and replay extra update frames to cover network delay.
 */
using System;
using Microsoft.Xna.Framework;
using SoG;

namespace Behaviours
{
    public class PumpkinAI : EnemyBehaviour
    {
        public enum Action
        {
            Chillin,
            Walkin,
            NormalAttack,
            TakingDamage
        }
        /// <summary>
        /// Search radius for targets and taunt sources. It is 140 by default, 1000 in roguelike
        /// mode or after MakeAgressive, and at least 500 once the enemy has been hit.
        /// </summary>
        public float fFurthestAllowedDistance = 140.0f;

        /// <summary>
        /// Negative values are a wait: Chillin does nothing until the counter climbs back to 0, so
        /// -60 means 60 updates of rest. In Walkin the hop moves only while the counter is between
        /// 4 and the hop duration plus 4.
        /// </summary>
        public int iCounter; //executed frames since action start
        /// <summary>
        /// Set by Kill; afterwards Kill, OnHitByAttack and the decision part of OnUpdate all return
        /// early.
        /// </summary>
        bool bGonnaDie;
        int iCurrentSpeed;

        /// <summary>
        /// Start point of the current hop, used as the lerp origin in OnUpdate.
        /// </summary>
        public Vector2 v2JumpOrigin;
        /// <summary>
        /// Hop destination decided on the server. On a client JumpTo zeroes it, and Vector2.Zero
        /// then means the server target has not arrived yet, so the hop follows
        /// v2TargetJumpSpot_ClientPredict alone until instruction 4, 5 or 9 fills it.
        /// </summary>
        public Vector2 v2TargetJumpSpot;
        /// <summary>
        /// The client's own guess at the destination. JumpTo sets it on a client; instructions 5
        /// and 9 always overwrite it, and instruction 4 overwrites it only when no hop is running.
        /// </summary>
        public Vector2 v2TargetJumpSpot_ClientPredict;
        /// <summary>
        /// Position last written during a hop; Vector2.Zero means none. On the next Walkin update,
        /// any gap between this and the real position is applied to the targets as well, so the hop
        /// keeps its shape. Each new hop resets it.
        /// </summary>
        public Vector2 v2SupposedToBe;

        public Action enCurrentAction;
        Vector2 v2RandMoveDir = Vector2.Zero;

        /// <summary>
        /// Counts hops, and rested updates, since the last target search. At 4 the animation
        /// callback searches again.
        /// </summary>
        public int iJumpsSinceTargetChange;
        /// <summary>
        /// "Wait" holds OnUpdate until iCounter reaches 0, then clears itself. It arrives through
        /// the action network message, and ChangeAction resets it to empty.
        /// </summary>
        public string sSubAction = "";

        #region Startup
        public PumpkinAI(Enemy xEnemy)
        {
            xOwner = xEnemy;
            // Roguelike mode starts with the wide 1000 radius that MakeAgressive otherwise grants.
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
                fFurthestAllowedDistance = 1000.0f;
        }
        public override void MakeAgressive()
        {
            fFurthestAllowedDistance = 1000.0f;
        }
        public override void OnCreation()
        {
            // Rest 60 updates before the first action.
            iCounter = -60;

            // Animations 0 to 3 are replaced by a random one from the same range (Next(4) yields 0
            // to 3), drawn from the visual random source rather than RandomInLogic.
            if (xOwner.xRenderComponent.iActiveAnimation <= 3)
                xOwner.xRenderComponent.SwitchAnimation((UInt16)CAS.RandomInVisual.Next(4));
        }
        public override void SpecialConditionsOnSpawn(float[] afValues)
        {
            // A first spawn value of exactly 1 selects animation 12, during which OnUpdate returns
            // before doing anything. An empty array leaves the spawn unchanged.
            if (afValues.Length >= 1 && afValues[0] == 1.0f)
                xOwner.xRenderComponent.SwitchAnimation(12);
        }
        #endregion

        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            //send death
            if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Vector2 v2Dir = Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                float fPower = xKillingAP.xStats.fDamageModifier;
                if (fPower > 1.5f)
                    fPower = 1.5f;

                v2Dir *= fPower;

                Kill();
                SendClientInstruction(0);
            }
        }


        public void Kill()
        {
            // A second call returns here, so the teardown runs once.
            if (bGonnaDie)
                return;

            // The body stops taking hits, moves through others as a ghost, drops any running
            // attack, and stops following the server's animation and position, so network updates
            // cannot move or reanimate the dying body.
            xOwner.bAutoSwitchToHitAnimation = false;
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            xOwner.xAttackPhase.CancelPhase();
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;
            bGonnaDie = true;

            // The salad falls apart (200); a pumpkin goes at once, leaving its death effect
            // (PhotoTakenWatcher finds those right after the pumpkins' defeat).
            if (xOwner.enType == EnemyCodex.EnemyTypes.Special_SuperSalad)
                xOwner.xRenderComponent.SwitchAnimation(200);
            else
                xOwner.bToBeDestroyed = true;
        }
        public override void ToBeCaught()
        {
            // The exclamation emote shares the owner's transform, so it follows the enemy 20 units
            // above it. The enemy then speeds up and locks onto the catching player's entity.
            IEffect xPara = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero,
                SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xPara.xRenderComponent.xTransform = xOwner.xTransform;
            xPara.xRenderComponent.v2OffsetRenderPos.Y = -20;

            BeQuick();
            xPlayerLockedOnto = xCatchMode.xView.xEntity;
        }
        public override void EndCatch()
        {
            // Clears the catch lock and rests 10 updates before OnUpdate looks for a normal
            // target.
            xPlayerLockedOnto = null;
            iCounter = -10;
        }

        //////////////
        //ACTIONS
        //////////////
        void ChangeAction(Action enChangeTo)
        {
            enCurrentAction = enChangeTo;
            // Any sub action belongs to the old action, so it is cleared here. Callers that need
            // one must set it after this call, as OnAdvancedNetworkMessage does.
            sSubAction = "";
        }
        void SendAction(bool bResetCounter)
        {
            // Server only. The field order here (byte 1, action, sub action, reset flag) must
            // match the reads in OnAdvancedNetworkMessage.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage xMsg = CreateMessage(false);
                xMsg.Write((byte)1);
                xMsg.Write((int)enCurrentAction);
                xMsg.Write(sSubAction);
                xMsg.Write(bResetCounter);
                SendMessage(xMsg);
            }
        }

        /// <summary>
        /// Handles this enemy's own attack landing. An unshielded hit spawns a hit spark attached
        /// to the struck actor's transform, raised by this enemy's virtual height and drawn 10
        /// units up.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (!xAtColData.bShielded)
            {
                if (Program.game.bEffectsOn)
                {
                    IEffect xPara = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact,
                     SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xPara.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                    xPara.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    xPara.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
                }
            }
            else
            {
                // A perfect guard stuns the pumpkin for 90 updates with the direction-plus-8
                // animation, the same one used for the block and the stagger. Instruction 2
                // repeats this on clients.
                if (xBaseStats.PerfectGuardDeflectionActive)
                {
                    enCurrentAction = Action.Chillin;
                    iCounter = -30 * 3;
                    xOwner.xRenderComponent.SwitchAnimation((UInt16)(8 + xOwner.byAnimationDirection));
                    SendClientInstruction(2, xOwner.byAnimationDirection);
                    return;
                }

                // An ordinary block stuns non-elite pumpkins for 30 updates, or 20 on any
                // difficulty above 0. Elites carry on with no change.
                if (!bIsElite)
                {
                    enCurrentAction = Action.Chillin;
                    iCounter = -30;
                    if (CAS.DifficultySetting > 0)
                        iCounter = -20;
                    xOwner.xRenderComponent.SwitchAnimation((UInt16)(8 + xOwner.byAnimationDirection));
                    SendClientInstruction(3, xOwner.byAnimationDirection);
                }
            }
        }
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            // Hits on a dying enemy are ignored entirely, including the base handling.
            if (bGonnaDie)
                return;

            base.OnHitByAttack(xAtColData, xAtPhase);
            // Being hit widens the search radius to at least 500, keeping 1000 if it is already
            // set.
            fFurthestAllowedDistance = Math.Max(fFurthestAllowedDistance, 500.0f);

            // Only resting or hopping pumpkins stagger, and only from attacks with breaking power
            // 0 or more. The stagger is 65 updates of rest with the lock cleared, and instruction
            // 6 sends the position and counter so clients snap to the same state.
            if (enCurrentAction == Action.Chillin || enCurrentAction == Action.Walkin)
            {
                if (xAtPhase.xStats.iBreakingPower >= 0)
                {
                    enCurrentAction = Action.Chillin;
                    iCounter = -65;
                    xOwner.xRenderComponent.SwitchAnimation((UInt16)(8 + xOwner.byAnimationDirection));
                    xPlayerLockedOnto = null;
                    SendClientInstruction(6, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, iCounter);
                }
            }
        }
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            // The first byte selects the payload: 0 carries a locked actor, 1 an action change
            // written by SendAction.
            byte byControllerInstruction = msg.ReadByte();
            if (byControllerInstruction == 0)
            {
                xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
                if (xPlayerLockedOnto == null) //if lock started, but could not be read, something is wrong
                {
                    ChangeAction(Action.Chillin);
                    iCounter = 0;
                    return;
                }
            }
            else if (byControllerInstruction == 1)//Action
            {
                // ChangeAction clears sSubAction, so the sub action must be read after it, in the
                // same order SendAction writes.
                Action enNewAction = (Action)msg.ReadInt32();
                ChangeAction(enNewAction);
                sSubAction = msg.ReadString();
                bool bCounterReset = msg.ReadBoolean();

                if (bCounterReset)
                {
                    iCounter = 0;
                }
            }
        }
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            //force kill instruction
            if (byInstructionID == 0)
            {
                Kill();
            }
                //soft spawn instruction
            else if (byInstructionID == 1)
            {
                // Places the enemy at the server's position with its facing animation and rests
                // 120 updates. The server sends this when the catch bait spot is reached.
                xOwner.xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
                xOwner.xRenderComponent.SwitchAnimation((UInt16)afParams[2]);
                enCurrentAction = Action.Chillin;
                iCounter = -120;
            }
                //perfect guard instruction
            else if (byInstructionID == 2)
            {
                // Mirrors the server's perfect-guard stun from OnAttackHit.
                enCurrentAction = Action.Chillin;
                iCounter = -30 * 3;
                xOwner.xRenderComponent.SwitchAnimation((UInt16)(8 + xOwner.byAnimationDirection));
            }
                //normal block
            else if (byInstructionID == 3)
            {
                // Mirrors the server's normal-block stun, with the same difficulty rule.
                enCurrentAction = Action.Chillin;
                iCounter = -30;
                if (CAS.DifficultySetting > 0)
                    iCounter = -20;
                xOwner.xRenderComponent.SwitchAnimation((UInt16)(8 + xOwner.byAnimationDirection));
            }
                //walk instruction
            else if (byInstructionID == 4)
            {
                // A locked hop: fast speed, with origin and target taken from the server.
                BeQuick();
                v2JumpOrigin = new Vector2(afParams[0], afParams[1]);
                v2TargetJumpSpot = new Vector2(afParams[2], afParams[3]);
                UInt16 uiAni = (UInt16)afParams[4];

                // When a hop is already running, only the animation is swapped, keeping its
                // elapsed ticks so the new facing continues mid-hop. The counter and the client
                // prediction stay as they are.
                if (enCurrentAction == Action.Walkin)
                {
                    if (uiAni != xOwner.xRenderComponent.iActiveAnimation)
                    {
                        float fMemTime = xOwner.xRenderComponent.fPassedTicks;
                        xOwner.xRenderComponent.SwitchAnimation(uiAni);
                        xOwner.xRenderComponent.fPassedTicks = fMemTime;
                    }
                }
                else
                {
                    // Otherwise the client starts the hop here, takes the server target as its
                    // prediction, and schedules at most 8 catch-up updates to cover its network
                    // delay.
                    v2TargetJumpSpot_ClientPredict = v2TargetJumpSpot;
                    iCounter = 0;
                    Program.game._Enemy_EnterAttackAnimation(xOwner, uiAni);
                    iClientDelayToCover = Math.Min(8, CAS.ClientDelayInFrames);
                }

                enCurrentAction = Action.Walkin;
                // Clears the deviation reference so the next update does not shift the new
                // targets.
                v2SupposedToBe = Vector2.Zero;
            }
                //slow jump instruction
            else if (byInstructionID == 5)
            {
                // An unlocked hop: the lock is cleared and speed drops to 0.5 (fast during catch
                // mode). The client prediction always takes the server target, even mid-hop.
                xPlayerLockedOnto = null;
                BeSlow();
                v2JumpOrigin = new Vector2(afParams[0], afParams[1]);
                v2TargetJumpSpot = new Vector2(afParams[2], afParams[3]);
                v2TargetJumpSpot_ClientPredict = v2TargetJumpSpot;
                UInt16 uiAni = (UInt16)afParams[4];

                if (enCurrentAction == Action.Walkin)
                {
                    if (uiAni != xOwner.xRenderComponent.iActiveAnimation)
                    {
                        float fMemTime = xOwner.xRenderComponent.fPassedTicks;
                        xOwner.xRenderComponent.SwitchAnimation(uiAni);
                        xOwner.xRenderComponent.fPassedTicks = fMemTime;
                    }
                }
                else
                {
                    iCounter = 0;
                    Program.game._Enemy_EnterAttackAnimation(xOwner, uiAni);
                    iClientDelayToCover = Math.Min(8, CAS.ClientDelayInFrames);
                }

                enCurrentAction = Action.Walkin;
                v2SupposedToBe = Vector2.Zero;
            }
                //walk updater
            else if (byInstructionID == 6)
            {
                xPlayerLockedOnto = null;
                enCurrentAction = Action.Chillin;
                // Stagger sync: the position is set directly and the counter is taken from the
                // server (for instance -65), so the client's rest ends with the server's.
                xOwner.xTransform.v2Pos = new Vector2(afParams[0], afParams[1]);
                xOwner.xRenderComponent.SwitchAnimation((UInt16)(xOwner.byAnimationDirection + 8),
                    Animation.CancelOptions.RestartIfPlaying);
                // Drops pending catch-up updates, because each one would run OnUpdate and advance
                // the stagger counter early.
                iClientDelayToCover = 0;
                iCounter = (int)(afParams[2]);
            }
                //lock start
            else if (byInstructionID == 7)
            {
                // Resolves the server's player number to a local entity. An unknown number leaves
                // the previous lock in place.
                PlayerView xView = Program.game._Player_GetPlayerViewByNumber((byte)afParams[0], true);
                if (xView != null)
                    xPlayerLockedOnto = xView.xEntity;
            }
                //lock start (NPC)
            else if (byInstructionID == 8)
            {
                UInt16 uiID = (UInt16)afParams[0];
                // An unknown NPC id leaves the previous lock in place.
                if (Program.game.dixNPCList.ContainsKey(uiID))
                {
                    NPC xNPC = Program.game.dixNPCList[uiID];
                    xPlayerLockedOnto = xNPC;
                }
            }
                //reset
            else if (byInstructionID == 9)
            {
                // Sent when the server finds no target and rests. A client already resting ignores
                // it. Otherwise the client finishes with a slow hop from its current spot to the
                // server's position, so both end in the same place.
                if (enCurrentAction == Action.Chillin)
                    return;

                xPlayerLockedOnto = null;
                BeSlow();
                v2JumpOrigin = xOwner.xTransform.v2Pos;
                v2TargetJumpSpot = new Vector2(afParams[0], afParams[1]);
                v2TargetJumpSpot_ClientPredict = v2TargetJumpSpot;
                // The animation is chosen from the direction of this corrective hop.
                UInt16 uiAni = Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(v2TargetJumpSpot_ClientPredict - v2JumpOrigin));

                iCounter = 0;
                Program.game._Enemy_EnterAttackAnimation(xOwner, uiAni);
                iClientDelayToCover = Math.Min(8, CAS.ClientDelayInFrames);

                enCurrentAction = Action.Walkin;
                v2SupposedToBe = Vector2.Zero;
            }
        }
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // Value 0 is the hop's decision point. The event values 1 to 6 are accepted and do
            // nothing.
            if (xIns.xEvent.afAlterableValues[0] == 0) //pick new target
            {
                //special action for catching
                if (xCatchMode != null)
                {
                    //stop action if entity is happily eaten
                    if (xCatchMode.enPhase != CatchMode.Phase.WaitingForBaitedEnemy)
                    {
                        enCurrentAction = Action.Chillin;
                        iCounter = -60;
                        return;
                    }

                    //randomize destination and calc distance
                    xPlayerLockedOnto = xCatchMode.xView.xEntity;
                    // The bait spot is 30 units beside the catching player, on the side facing the
                    // pumpkin. For example, with the player at X 100 and the pumpkin at X 40, the
                    // destination is X 70.
                    Vector2 v2Destination;
                    if (xPlayerLockedOnto.GetBelievedPosition(0.4f).X >= xOwner.xTransform.v2Pos.X)
                        v2Destination = xPlayerLockedOnto.GetBelievedPosition(0.4f) - new Vector2(30.0f, 0);
                    else
                        v2Destination = xPlayerLockedOnto.GetBelievedPosition(0.4f) + new Vector2(30.0f, 0);
                    // Within 5 units the pumpkin stops and faces the player with animation 1 or 3.
                    // Except on clients, it also starts the catch mini game and sends instruction
                    // 1 so clients take the same position and facing. Further away, it takes
                    // another capped hop.
                    float fDist = Vector2.Distance(v2Destination, xOwner.xTransform.v2Pos);

                    //nah destination reached?
                    if (fDist < 5.0f)
                    {
                        //switch to view direction
                        if (xPlayerLockedOnto.GetBelievedPosition(0.4f).X >= xOwner.xTransform.v2Pos.X)
                            xOwner.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.UseAnimationDefault);
                        else
                            xOwner.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.UseAnimationDefault);

                        //get ready for catch start
                        enCurrentAction = Action.Chillin;

                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            xCatchMode.EnterMiniGame();
                            SendClientInstruction(1, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y,
                                xOwner.xRenderComponent.iActiveAnimation);
                        }
                    }
                    else
                        CalculateJump();

                    return; //exit function because only called by hopper
                }

                //on default - stop if chilling
                if (enCurrentAction == Action.Chillin)
                    return;

                // A target is kept for 4 hops: the counter restarts at 0 after a search, so the
                // fourth callback after it triggers the next search.
                iJumpsSinceTargetChange++;
                if (xPlayerLockedOnto == null || iJumpsSinceTargetChange >= 4)
                {
                    // A taunt source within the radius overrides the found target. When Raycast
                    // toward the target's believed position returns true, both the target and the
                    // taunt are dropped.
                    xPlayerLockedOnto = Program.game._Enemy_GetClosestTarget(this, true, fFurthestAllowedDistance, false);
                    if (xTauntSource != null && Vector2.Distance(xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < fFurthestAllowedDistance)
                        xPlayerLockedOnto = xTauntSource;
                    if (xPlayerLockedOnto != null && Raycast(xPlayerLockedOnto.GetBelievedPosition(0.4f)))
                    {
                        xPlayerLockedOnto = null;
                        xTauntSource = null;
                    }

                    // Clients learn the new lock by player number (7) or NPC id (8). A null target
                    // sends nothing.
                    if (xPlayerLockedOnto is PlayerEntity)
                        SendClientInstruction(7, (xPlayerLockedOnto as PlayerEntity).byPlayerNumberOnServer);
                    else if (xPlayerLockedOnto is NPC)
                        SendClientInstruction(8, (xPlayerLockedOnto as NPC).iID);

                    iJumpsSinceTargetChange = 0;
                }

                if (xPlayerLockedOnto != null)
                {
                    // The Special_SuperSalad type hops only once its active animation is 4 or
                    // higher. With a target, every other enemy hops again right away.
                    if (xOwner.enType != EnemyCodex.EnemyTypes.Special_SuperSalad
                        || xOwner.xRenderComponent.iActiveAnimation >= 4)
                    {
                        CalculateJump();
                        return;
                    }
                }
                // No hop: rest 20 to 34 updates (Next(15) gives 0 to 14) and send instruction 9
                // with the resting spot.
                enCurrentAction = Action.Chillin;
                iCounter = -20 - CAS.RandomInLogic.Next(15);
                SendClientInstruction(9, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1) //swap direction chillin
            {

            }
            else if (xIns.xEvent.afAlterableValues[0] == 2) //swap direction alert
            {

            }
            else if (xIns.xEvent.afAlterableValues[0] == 3) //swap direction walk
            {

            }
            else if (xIns.xEvent.afAlterableValues[0] == 4) //swap direction block
            {

            }
            else if (xIns.xEvent.afAlterableValues[0] == 5) //swap from idle to run
            {

            }
            else if (xIns.xEvent.afAlterableValues[0] == 6) //swap from run to idle
            {

            }
            else if (xIns.xEvent.afAlterableValues[0] == 7) //chameleon
            {
                // Removes the enemy and leaves a chameleon effect, built from the salad's dead
                // sprite, at the same spot. The effect is drawn 2 above the owner's virtual
                // height, and all of the owner's collider groups are re-enabled.
                xOwner.bToBeDestroyed = true;
                Animation xIdleChameleon = new Animation(0, 1, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(
                    "Sprites/Monster/Desert/Vegetables/Super Salad/Dead/Down"),
                    new Vector2(27.0f, 34.0f), 4, 27, 55, 52, 0, 0, 27, Animation.LoopSettings.Clamp, 
                    Animation.CancelOptions.UseAnimationDefault, true, false,
                    new AnimationInstruction[] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                        new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 6.0f)) });
                SortedAnimated xChameleon = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, xIdleChameleon));
                xChameleon.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 2.0f;
                xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
            }
        }

        void BeSlow()
        {
            // Slow hops use speed 0.5, which gives a hop distance of 10 in CalculateJump. Catch
            // mode always overrides this with the quick speed.
            xOwner.xBaseStats.fMovementSpeed = 0.5f;
            if (xCatchMode != null)
                BeQuick();
        }
        void BeQuick()
        {
            // Quick speed grows with difficulty and eliteness. Difficulty 2 elite gives 1.5 + 0.5
            // + 1.0 = 3.0, so CalculateJump's hop distance is 3.0 * 20 = 60 units; difficulty 0
            // normal gives 1.5 and 30 units.
            xOwner.xBaseStats.fMovementSpeed = 1.5f + 0.25f * CAS.DifficultySetting + (bIsElite ? 1.0f : 0.0f);
        }

        public override void OnTaunted(WorldActor xTauntSource)
        {
            base.OnTaunted(xTauntSource);
            // Locks straight onto the taunter without waiting for the next search.
            xPlayerLockedOnto = xTauntSource;
        }

        public void CalculateJump()
        {
            // The maximum hop length is 20 times the current speed. It is taken before BeQuick or
            // BeSlow below, so it uses whatever speed the previous hop left.
            float fDist = xOwner.xBaseStats.fMovementSpeed * 5.0f * 4;

            if (xPlayerLockedOnto != null)
            {
                //special treatment for catch mode:
                //evaluate target further than fDist and move towards it until it is in range
                if (xCatchMode != null)
                {
                    // Aims at the bait spot beside the player and shortens the hop to fDist when
                    // the spot is farther away.
                    if (xPlayerLockedOnto.GetBelievedPosition(0.4f).X >= xOwner.xTransform.v2Pos.X)
                        v2TargetJumpSpot = xPlayerLockedOnto.GetBelievedPosition(0.4f) - new Vector2(30.0f, 0);
                    else
                        v2TargetJumpSpot = xPlayerLockedOnto.GetBelievedPosition(0.4f) + new Vector2(30.0f, 0);
                    float fRealDist = Vector2.Distance(v2TargetJumpSpot, xOwner.xTransform.v2Pos);

                    if (fRealDist > fDist)
                        v2TargetJumpSpot = xOwner.xTransform.v2Pos + Utility.Normalize(v2TargetJumpSpot - xOwner.xTransform.v2Pos) * fDist;
                }
                //if not catch: predict player position for perfect hit
                else
                {
                    // Within range, the hop lands 10 units short of the believed position along
                    // the line from the pumpkin; beyond range, it goes fDist toward the target.
                    // For example, with fDist 30 and the target 20 units east, the landing is 10
                    // units east.
                    float fRealDist = Vector2.Distance(xPlayerLockedOnto.GetBelievedPosition(0.4f), xOwner.xTransform.v2Pos);

                    if (fRealDist <= fDist)
                        v2TargetJumpSpot = xPlayerLockedOnto.GetBelievedPosition(0.4f) + Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos) * -10.0f; //always a little bit off to aim at body
                    else
                        v2TargetJumpSpot = xOwner.xTransform.v2Pos + fDist * Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos);
                }

                BeQuick();
                JumpTo(v2TargetJumpSpot);
            }
            else
            {
                // Without a target, a client stays at rest for 60 updates. Elsewhere, JumpTo at
                // once replaces that rest with a wandering hop in a random direction, of length
                // between 0 and 1.25 fDist.
                BeSlow();
                enCurrentAction = Action.Chillin;
                iCounter = -60;
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                   JumpTo(xOwner.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInLogic) * fDist * 1.25f * (float)CAS.RandomInLogic.NextDouble());
            }
        }

        public void JumpTo(Vector2 v2Position)
        {
            //set action
            iCounter = 0;
            enCurrentAction = Action.Walkin;

            // On a client the destination becomes only the prediction, and v2TargetJumpSpot is
            // zeroed until a server instruction supplies it.
            v2JumpOrigin = xOwner.xTransform.v2Pos;
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                v2TargetJumpSpot = v2Position;
            else
            {
                v2TargetJumpSpot_ClientPredict = v2Position;
                v2TargetJumpSpot = Vector2.Zero;
            }

            //set target position
            UInt16 uiAnimation;
            // Locked hops outside catch mode use the animations offset by 4 and face the target;
            // other hops face the landing spot. OnUpdate gives animations below 4 the longer
            // 25-update hop.
            if (xPlayerLockedOnto != null && xCatchMode == null)
                uiAnimation = (UInt16)(4 + Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos)));
            else
                uiAnimation = Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(v2Position - xOwner.xTransform.v2Pos));

            Program.game._Enemy_EnterAttackAnimation(xOwner, uiAnimation);

            // Instruction 4 makes clients hop fast and 5 makes them hop slow and unlocked,
            // matching the speed chosen here.
            if (xPlayerLockedOnto != null)
                SendClientInstruction(4, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, v2Position.X, v2Position.Y, uiAnimation);
            else
                SendClientInstruction(5, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, v2Position.X, v2Position.Y, uiAnimation);

            v2SupposedToBe = Vector2.Zero;
        }
        public override void OnClientUpdate()
        {
            // Every client frame runs the normal update first.
            OnUpdate();

            //preview environmental influences. check at least one possible ani change in front
            if (iClientDelayToCover > 0 && !bInCatchUpUpdate)
            {
                // While catch-up updates remain, each client frame runs one extra render update,
                // static collision check and OnUpdate, so up to 8 frames of delay are worked off
                // over the following frames. The flag marks the extra pass so it does not nest.
                bInCatchUpUpdate = true;
                xOwner.xRenderComponent.Update();
                Program.game._CollisionMaster_HandleStaticCollisions_SingleCollider(xOwner.xCollisionComponent.xMovementCollider); //check if events block us and act before continuing
                OnUpdate();
                iClientDelayToCover--;
                bInCatchUpUpdate = false;
            }
        }
        public override void OnUpdate()
        {
            // Inactive behaviours skip everything, including the counter.
            if (!bActive)
                return;

            //nothing to do if animation is not loaded
            if (xOwner.xRenderComponent.iActiveAnimation == 12)
                return;

            // The counter advances even for a dying enemy, before the death check.
            iCounter++;

            //nothing to do if death is confirmed
            if (bGonnaDie)
                return;

            //sub action
            if (sSubAction == "Wait")
            {
                // "Wait" blocks every action until the counter reaches 0, then clears itself.
                if (iCounter >= 0)
                    sSubAction = "";
                else
                    return;
            }

            bool bLocked = false;
            // In catch mode nothing happens outside the WaitingForBaitedEnemy phase; within it,
            // the catching player's entity is the only target.
            if (xCatchMode != null)
            {
                bLocked = true;
                if (xCatchMode.enPhase != CatchMode.Phase.WaitingForBaitedEnemy)
                    return;
            }

            //stand around
            if (enCurrentAction == Action.Chillin)
            {
                if (iCounter >= 0)
                {
                    iJumpsSinceTargetChange++;

                    //lock onto catch target
                    if (bLocked)
                    {
                        xPlayerLockedOnto = xCatchMode.xView.xEntity;

                        CalculateJump();
                        return;
                    }

                    //search a target in normal mode
                    if (xPlayerLockedOnto == null)
                    {
                        // The same target search as in the animation callback.
                        xPlayerLockedOnto = Program.game._Enemy_GetClosestTarget(this, true, fFurthestAllowedDistance, false);
                        if (xTauntSource != null && Vector2.Distance(xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < fFurthestAllowedDistance)
                            xPlayerLockedOnto = xTauntSource;
                        if (xPlayerLockedOnto != null && Raycast(xPlayerLockedOnto.GetBelievedPosition(0.4f)))
                        {
                            xPlayerLockedOnto = null;
                            xTauntSource = null;
                        }

                        if (xPlayerLockedOnto is PlayerEntity)
                            SendClientInstruction(7, (xPlayerLockedOnto as PlayerEntity).byPlayerNumberOnServer);
                        else if (xPlayerLockedOnto is NPC)
                            SendClientInstruction(8, (xPlayerLockedOnto as NPC).iID);

                        iJumpsSinceTargetChange = 0;
                    }

                    // With a target the pumpkin hops at once. CalculateJump's JumpTo already sets
                    // Walkin, and the client gets up to 8 catch-up updates.
                    if (xPlayerLockedOnto != null)
                    {
                        enCurrentAction = Action.Walkin;
                        CalculateJump();
                        iClientDelayToCover = Math.Min(8, CAS.ClientDelayInFrames);
                    }
                    else
                    {
                        // Without a target, only non-client roles wander; a client waits 120
                        // updates for server instructions instead.
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                            CalculateJump();
                        else
                            iCounter = -120;
                    }

                    return;
                }
            }

            //calculate jump
            else if (enCurrentAction == Action.Walkin)
            {
                //perform client deviation check
                if (v2SupposedToBe != Vector2.Zero)
                {
                    // If something moved the enemy from where the last update put it, both targets
                    // shift by the same offset. For example, written at (50,0) but found at (53,0)
                    // moves a target of (80,0) to (83,0).
                    v2TargetJumpSpot_ClientPredict -= (v2SupposedToBe - xOwner.xTransform.v2Pos); //jump also has to be relocated
                    if (v2TargetJumpSpot != Vector2.Zero)
                        v2TargetJumpSpot -= (v2SupposedToBe - xOwner.xTransform.v2Pos); //if available, also needs to be relocated
                    v2SupposedToBe = Vector2.Zero;
                }

                // A hop lasts 20 updates, or 25 with animations 0 to 3.
                int iDuration = 20;

                //longer duration if one drill is necessary
                if (xOwner.xRenderComponent.iActiveAnimation < 4)
                    iDuration += 5;

                // Movement runs from counter 4 to duration + 4: counter 14 with duration 20 gives
                // fCurrent 0.5, halfway. Before 4 the enemy stays still, and at the end it rests
                // exactly on the target.
                if (iCounter >= 4 && iCounter <= iDuration + 4)
                {
                    float fCurrent = (iCounter - 4) / (float)iDuration;
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        xOwner.xTransform.v2Pos = Vector2.Lerp(v2JumpOrigin, v2TargetJumpSpot, fCurrent);
                        v2SupposedToBe = xOwner.xTransform.v2Pos; //client will also perform movement, so if I move, they move
                    }
                    else
                    {
                        // Once the server target is known, the client blends from its prediction
                        // toward it, weighting the server target by fCurrent. At fCurrent 1 the
                        // position is exactly on the server target.
                        if (v2TargetJumpSpot != Vector2.Zero)
                            xOwner.xTransform.v2Pos = Vector2.Lerp(Vector2.Lerp(v2JumpOrigin, v2TargetJumpSpot_ClientPredict, fCurrent), Vector2.Lerp(v2JumpOrigin, v2TargetJumpSpot, fCurrent), fCurrent);
                        else
                            xOwner.xTransform.v2Pos = Vector2.Lerp(v2JumpOrigin, v2TargetJumpSpot_ClientPredict, fCurrent);
                        v2SupposedToBe = xOwner.xTransform.v2Pos;
                    }
                }
            }
        }
    }
}
