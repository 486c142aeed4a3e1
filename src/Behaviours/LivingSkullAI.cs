/*
 * Drives a hopping enemy through a small state machine kept in enCurrentAction and iCounter.
 * OnUpdate counts frames, waits out a Chillin pause, then picks a target and starts a hop through
 * CalculateJump and JumpTo, and moves the body along a lerp while Walkin. Animation callbacks
 * carrying value 0 end each hop and choose the next one, and value 6 ends the spawn. Any role
 * other than client decides targets and hops and mirrors them through numbered
 * SendClientInstruction calls that InstructionsFromServer replays. Clients predict each hop
 * locally and blend toward the server's landing spot once it arrives, running extra catch-up
 * updates in OnClientUpdate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;
using Watchers;

namespace Behaviours
{
    /// <summary>
    /// Behaviour bound to one Enemy, passed in at construction and kept in xOwner; every method
    /// acts on that owner's transform, render, collision and stats components.
    /// </summary>
    public class LivingSkullAI : EnemyBehaviour
    {
        #region Members

        //........................................
        public Action enCurrentAction;
        /// <summary>
        /// Frame counter that OnUpdate raises by one each update. Negative values act as waits:
        /// Chillin only acts once it reaches 0, so -60 means roughly 60 frames of idling. During
        /// Walkin, frames 4 through 24 (or 29) drive the hop lerp.
        /// </summary>
        public int iCounter;

        /// <summary>
        /// Raised once per finished hop and per Chillin decision. Reaching 4 forces a new target
        /// search in OnAnimationCallback, and it is reset to 0 after every search.
        /// </summary>
        public int iJumpsSinceTargetChange;

        /// <summary>
        /// Radius passed to _Enemy_GetClosestTarget and used to accept a taunt source. Raised to
        /// 1000 in RogueLike mode or by MakeAgressive, and to at least 500 after being hit.
        /// </summary>
        public float fFurthestAllowedDistance = 140.0f;

        /// <summary>
        /// Set once by Kill. It makes Kill run only once and stops OnUpdate right after the counter
        /// step.
        /// </summary>
        private bool bGonnaDie = false;

        private int iCurrentSpeed;

        /// <summary>
        /// Start point of the current hop, which the Walkin lerp begins from.
        /// </summary>
        public Vector2 v2JumpOrigin;

        /// <summary>
        /// Landing spot decided by the server side. On a client, Vector2.Zero here means the
        /// server's spot has not arrived yet, and the Walkin code checks for that.
        /// </summary>
        public Vector2 v2TargetJumpSpot;

        /// <summary>
        /// Landing spot the client guessed on its own. It is later blended with v2TargetJumpSpot.
        /// </summary>
        public Vector2 v2TargetJumpSpot_ClientPredict;

        /// <summary>
        /// Position the lerp wrote on the previous Walkin frame. Comparing it with the actual
        /// position reveals how far terrain collision pushed the body. Vector2.Zero means nothing
        /// is pending.
        /// </summary>
        public Vector2 v2SupposedToBe;

        private Vector2 v2RandMoveDir = Vector2.Zero;

        /// <summary>
        /// A value of "Wait" makes OnUpdate do nothing until iCounter reaches 0. ChangeAction
        /// clears it, and SendAction transmits it.
        /// </summary>
        public string sSubAction = "";

        /// <summary>
        /// Spawn portal effect. It is set to null as soon as it is handed to a
        /// ScaleOutRenderComponent watcher, so the three places that fade it out do so only once.
        /// </summary>
        public SortedAnimated xSpawnCircle;
        #endregion       

        #region Constructors

        public LivingSkullAI( Enemy xEnemy )     
        {
            xOwner = xEnemy;

            // RogueLike mode starts with the wide search radius that MakeAgressive otherwise
            // grants later.
            if( Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike )
            {
                this.fFurthestAllowedDistance = 1000;
            }
        }

        #endregion

        #region Methods

        //........................................

        public override void MakeAgressive()
        {
            // Widens target search so the skull picks up players far outside its normal 140-unit
            // radius.
            fFurthestAllowedDistance = 1000;
        }

        /// <summary>
        /// afValues[0] chooses the spawn style: 0 rises from a portal, 1 switches to animation 12,
        /// which OnUpdate treats as frozen because it returns before raising the counter. An empty
        /// array leaves the enemy as created.
        /// </summary>
        public override void SpecialConditionsOnSpawn(float[] afValues)
        {
            if (afValues.Length == 0)
            {
                return;
            }
            if (afValues[0] == 0)
            {
                enCurrentAction = Action.Spawning;
                iCounter = 0;
                // Collisions stay off and the enemy stays untargetable until callback value 6 or
                // instruction 10 turns them back on.
                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
                xOwner.xBaseStats.bUntargetable = true;
                
                // Two-entry animation table for the portal. Entry 0 plays once, fires an
                // instruction at frame 11 and then starts entry 1. Entry 1 jumps to frame 25 at
                // its start and restarts itself at its end, so only its tail repeats.
                Dictionary<ushort, Animation> dixFakeDict = new Dictionary<ushort, Animation>()
                {
                    {
                        0,
                        new Animation(
                            0, 0, 
                            CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Spawn/SpawnCircle"),
                            new Vector2(13, 6),
                            4,
                            24,
                            26,
                            13,
                            0,
                            0,
                            21,
                            Animation.LoopSettings.Normal,
                            Animation.CancelOptions.IgnoreIfPlaying,
                            true,
                            true,
                            new AnimationInstruction[]
                            {
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 11f), new AnimInsEvent(AnimInsEvent.EventType.ExecuteInstruction, "Skeleton_HeadSpawnFromPortal")),
                            new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1))
                            }
                        )
                    },
                    {
                        1,
                        new Animation(
                            1, 1, 
                            CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Spawn/SpawnCircle"),
                            new Vector2(13, 6),
                            4,
                            42,
                            26,
                            13,
                            0,
                            0,
                            21,
                            Animation.LoopSettings.Clamp,
                            Animation.CancelOptions.IgnoreIfPlaying,
                            true,
                            true,
                            new AnimationInstruction[] {
                            new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 25)),
                            new AnimationInstruction( new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1))}
                        )
                    }
                };
                xSpawnCircle = Program.game._EffectMaster_AddEffect(
                    SortedAnimated.CreateChameleon(
                        xOwner.xTransform.v2Pos,
                        2, //REASON : Creating a chameleon effect in which the in-between animations are clamped graphically BUT have the purposes of frame instructions and animcallback so I can hide graphically this unexpected detail
                        dixFakeDict //REASON : passing the dictionary in which the in-between animation is clamped graphically BUT has purposes of frame instruction and animcallback
                        ));
                // Because bDestroyAtEnd is false, the circle stays until a ScaleOutRenderComponent
                // watcher fades it out.
                xSpawnCircle.bDestroyAtEnd = false;          //REASON : No need to destroy this chameleon at end
                // Aligns the circle with the skull's feet: the owner's animation offset, minus its
                // render offset, plus 9.
                xSpawnCircle.xRenderComponent.v2OffsetRenderPos.Y = xOwner.xRenderComponent.GetCurrentAnimation().v2PositionOffset.Y - xOwner.xRenderComponent.v2OffsetRenderPos.Y + 9;
                xSpawnCircle.xRenderComponent.fVirtualHeight = -20;

                xOwner.xRenderComponent.SwitchAnimation(202);
            }
            else if (afValues[0] == 1)
            {
                xOwner.xRenderComponent.SwitchAnimation(12);
            }
        }

        /// <summary>
        /// Starts a 60-frame idle before the first decision, unless a spawn is under way. In that
        /// case the counter restarts at 0 so that OnUpdate's Spawning branch can reach 100.
        /// </summary>
        public override void OnCreation()
        {
            iCounter = -60;

            if (enCurrentAction == Action.Spawning)
            {
                iCounter = 0;
            }

            // Animations 0 to 3 are replaced with a random one of the same four, since Next(4)
            // yields 0 to 3, so spawned skulls do not all face the same way.
            if (xOwner.xRenderComponent.iActiveAnimation <= 3)
            {
                xOwner.xRenderComponent.SwitchAnimation((ushort)CAS.RandomInVisual.Next(4));
            }
        }

        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            // Only non-clients resolve the death. Instruction 0 then makes each client run Kill as
            // well.
            if (Program.game.xNetworkInfo.enCurrentRole != global::SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                Vector2 v2Dir = Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                float fMod = xKillingAP.xStats.fDamageModifier;
                if (fMod > 1.5f)
                {
                    fMod = 1.5f;
                }
                v2Dir *= fMod;
                Kill();

                SendClientInstruction(00, new float[] { });
            }
        }

        /// <summary>
        /// Disables combat colliders, turns movement collision into ghost, cancels the current
        /// attack, stops position and animation sync, and flags the owner for destruction. The
        /// bGonnaDie check makes a second call a no-op, which matters because both OnDeathOverride
        /// and instruction 0 call it.
        /// </summary>
        public void Kill()
        {
            if (bGonnaDie)
            {
                return;
            }

            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);

            xOwner.xAttackPhase.CancelPhase();

            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;

            this.bGonnaDie = true;
            // It goes at once, leaving its death effect (as the pumpkin does).
            xOwner.bToBeDestroyed = true;
        }

        /// <summary>
        /// Shows an exclamation emote that shares the owner's transform, so it follows the skull.
        /// Switches to quick speed and locks onto the catching player's entity.
        /// </summary>
        public override void ToBeCaught()
        {
            IEffect xEffect = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xEffect.xRenderComponent.xTransform = xOwner.xTransform;
            xEffect.xRenderComponent.v2OffsetRenderPos.Y = -20f;
            
            BeQuick();

            xPlayerLockedOnto = xCatchMode.xView.xEntity;
        }

        public override void EndCatch()
        {
            xPlayerLockedOnto = null;
            // A short 10-frame pause before Chillin looks for a target again.
            iCounter = -10;
        }

        /// <summary>
        /// Clearing sSubAction keeps a previous "Wait" from carrying over into the new action.
        /// </summary>
        private void ChangeAction(Action enChangeTo)
        {
            enCurrentAction = enChangeTo;
            sSubAction = "";
        }

        /// <summary>
        /// Server-only message tagged 01, written as action int, sub-action string and reset flag.
        /// OnAdvancedNetworkMessage reads them back in the same order, so both sides must change
        /// together.
        /// </summary>
        private void SendAction(bool bResetCounter)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage msgOut = CreateMessage(false);
                msgOut.Write((byte)01);
                msgOut.Write((int)enCurrentAction);
                msgOut.Write(sSubAction);
                msgOut.Write(bResetCounter);
                this.SendMessage(msgOut);
            }
        }

        /// <summary>
        /// An unshielded hit spawns a pang effect at the impact point that rides on the victim's
        /// transform. A shielded hit stuns the skull: 90 frames on a perfect guard, otherwise 30
        /// frames (20 on difficulty above 0) for non-elites only. Clients get instruction 2 or 3
        /// respectively.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (!xAtColData.bShielded)
            {
                if (Program.game.bEffectsOn)
                {
                    IEffect xPang = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xPang.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                    xPang.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    xPang.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10f);
                  
                }
            }
            else
            {
                if (xBaseStats.PerfectGuardDeflectionActive)
                {
                    enCurrentAction = Action.Chillin;
                    iCounter = -90;
                    // Animation 8 plus the facing direction is the stagger pose that all stun
                    // paths use.
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(8 + xOwner.byAnimationDirection));

                    SendClientInstruction(02, new float[] { xOwner.byAnimationDirection });
                }
                else if (!bIsElite)
                {
                    enCurrentAction = Action.Chillin;
                    iCounter = -30;
                    if (CAS.DifficultySetting > 0)
                    {
                        iCounter = -20;
                    }
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(8 + xOwner.byAnimationDirection));

                    SendClientInstruction(03, new float[] { xOwner.byAnimationDirection });

                }
            }
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);
            // Any hit widens the search radius to at least 500, so the skull can track whoever
            // struck it from afar.
            this.fFurthestAllowedDistance = Math.Max(this.fFurthestAllowedDistance, 500);
            if (this.enCurrentAction == Action.Chillin || this.enCurrentAction == Action.Walkin)
            {
                // Applies to every non-negative breaking power. It staggers for 65 frames, drops
                // the target, and sends position and counter so clients snap to the same state.
                if (xAtPhase.xStats.iBreakingPower >= 0)
                {
                    enCurrentAction = Action.Chillin;
                    iCounter = -65;
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(8 + xOwner.byAnimationDirection));

                    xPlayerLockedOnto = null;
                    SendClientInstruction(06, new float[] { xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, iCounter });
                }
            }
        }

        /// <summary>
        /// Reads the channel written by SendAction and a target channel. Under tag 00, a null actor
        /// sends the skull to Chillin with counter 0, so the next update searches again.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            byte byInstruction = msg.ReadByte();
            if (byInstruction == 00)
            {
                xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
                if (xPlayerLockedOnto == null)
                {
                    ChangeAction(Action.Chillin);
                    iCounter = 0;
                }
               
            }
            else if (byInstruction == 01)
            {
                Action enReadValue = (Action)msg.ReadInt32();
                // ChangeAction clears sSubAction, so the received string must be assigned after
                // it.
                ChangeAction(enReadValue);
                sSubAction = msg.ReadString();
                if (msg.ReadBoolean())
                {
                    iCounter = 0;
                }
            }
        }

        /// <summary>
        /// Replays server decisions on a client by ID: 0 kill, 1 catch arrival, 2 and 3 stuns, 4
        /// and 5 hops, 6 hit stagger, 7 and 8 target sync, 9 corrective hop, 10 end of spawn.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                Kill();
            }
            else if (byInstructionID == 1)
            {

                // SetBoth snaps the transform to the server's catch position. The 120-frame pause
                // then holds the skull while the mini-game runs.
                xOwner.xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
                xOwner.xRenderComponent.SwitchAnimation((ushort)afParams[2]);

                enCurrentAction = Action.Chillin;
                iCounter = -120;

            }
            else if (byInstructionID == 2)
            {

                enCurrentAction = Action.Chillin;
                iCounter = -90;
                xOwner.xRenderComponent.SwitchAnimation((ushort)(8 + xOwner.byAnimationDirection));


            }
            else if (byInstructionID == 3)
            {

                enCurrentAction = Action.Chillin;
                iCounter = -30;
                if (CAS.DifficultySetting > 0)
                {
                    iCounter = -20;
                }
                xOwner.xRenderComponent.SwitchAnimation((ushort)(8 + xOwner.byAnimationDirection));


            }

            else if (byInstructionID == 4)
            {
                BeQuick();

                this.v2JumpOrigin = new Vector2(afParams[0], afParams[1]);
                v2TargetJumpSpot = new Vector2(afParams[2], afParams[3]);
                ushort usAnimationID = (ushort)afParams[4];
                // During an ongoing hop, only the animation is corrected, and fPassedTicks is
                // restored so the hop does not restart visually. The client's own prediction is
                // kept, so OnUpdate can blend it toward the server's spot.
                if (enCurrentAction == Action.Walkin)
                {
                    if (usAnimationID != xOwner.xRenderComponent.iActiveAnimation)
                    {
                        float fCounter = xOwner.xRenderComponent.fPassedTicks;
                        xOwner.xRenderComponent.SwitchAnimation(usAnimationID);
                        xOwner.xRenderComponent.fPassedTicks = fCounter;
                    }
                }
                else
                {

                    // When no hop is running, the client starts it fresh and predicts exactly the
                    // server's spot.
                    v2TargetJumpSpot_ClientPredict = v2TargetJumpSpot;
                    iCounter = 0;
                    Program.game._Enemy_EnterAttackAnimation(xOwner, usAnimationID);

                    // Number of extra catch-up updates OnClientUpdate will run, capped at 8. A
                    // delay of 12 frames gives 8, and a delay of 3 gives 3.
                    this.iClientDelayToCover = Math.Min(8, CAS.ClientDelayInFrames);

                }
                enCurrentAction = Action.Walkin;
                v2SupposedToBe = Vector2.Zero;


            }
            else if (byInstructionID == 5)
            {
                // Instruction 5 is a hop without a target, so the lock is dropped and the slow
                // wander speed is used.
                xPlayerLockedOnto = null;
                BeSlow();
                v2JumpOrigin = new Vector2(afParams[0], afParams[1]);
                v2TargetJumpSpot = new Vector2(afParams[2], afParams[3]);
                v2TargetJumpSpot_ClientPredict = v2TargetJumpSpot;

                ushort usAnimationID = (ushort)afParams[4];

                if (enCurrentAction == Action.Walkin)
                {
                    if (usAnimationID != xOwner.xRenderComponent.iActiveAnimation)
                    {
                        float fCounter = xOwner.xRenderComponent.fPassedTicks;
                        xOwner.xRenderComponent.SwitchAnimation(usAnimationID);
                        xOwner.xRenderComponent.fPassedTicks = fCounter;
                    }
                }
                else
                {
                    iCounter = 0;
                    Program.game._Enemy_EnterAttackAnimation(xOwner, usAnimationID);

                    this.iClientDelayToCover = Math.Min(8, CAS.ClientDelayInFrames);

                }
                enCurrentAction = Action.Walkin;
                v2SupposedToBe = Vector2.Zero;

            }
            else if (byInstructionID == 6)
            {
                xPlayerLockedOnto = null;
                enCurrentAction = Action.Chillin;
                xOwner.xTransform.v2Pos = new Vector2(afParams[0], afParams[1]);
                xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection + 8), Animation.CancelOptions.RestartIfPlaying);
                this.iClientDelayToCover = 0;
                iCounter = (int)afParams[2];
            }
            else if (byInstructionID == 7)
            {
                PlayerView xRead = Program.game._Player_GetPlayerViewByNumber((byte)afParams[0], true);
                if (xRead != null)
                {
                    xPlayerLockedOnto = xRead.xEntity;
                }
            }
            else if (byInstructionID == 8)
            {
                ushort usNPCID = (ushort)afParams[0];
                if (Program.game.dixNPCList.ContainsKey(usNPCID))
                {
                    NPC xNPC = Program.game.dixNPCList[usNPCID];
                    xPlayerLockedOnto = xNPC;
                }
            }
            else if (byInstructionID == 9)
            {
                // Instruction 9 carries the server's position after it went idle. A client still
                // hopping makes a corrective hop from its own position toward that point. A client
                // already in Chillin ignores it.
                if (enCurrentAction != Action.Chillin)
                {
                    xPlayerLockedOnto = null;
                    BeSlow();
                    v2JumpOrigin = xOwner.xTransform.v2Pos;
                    v2TargetJumpSpot = new Vector2(afParams[0], afParams[1]);
                    v2TargetJumpSpot_ClientPredict = v2TargetJumpSpot;

                    // Without a target, the plain movement animation (no +4) is chosen from the
                    // hop direction.
                    ushort usAnimationID = Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(v2TargetJumpSpot_ClientPredict - v2JumpOrigin));

                    iCounter = 0;
                    Program.game._Enemy_EnterAttackAnimation(xOwner, usAnimationID);

                    this.iClientDelayToCover = Math.Min(8, CAS.ClientDelayInFrames);

                    enCurrentAction = Action.Walkin;
                    v2SupposedToBe = Vector2.Zero;
                }

            }
            else if (byInstructionID == 10)
            {
                // Collisions are re-enabled only if this client still thinks it is spawning.
                // Targetability is restored either way.
                if (enCurrentAction == Action.Spawning)
                {
                    xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
                }
                xOwner.xBaseStats.bUntargetable = false;

                if (xSpawnCircle != null)
                {
                    Program.game._EntityMaster_AddWatcher(new ScaleOutRenderComponent(xSpawnCircle.xRenderComponent, 12, 1f, false, 16, xSpawnCircle), false);
                    xSpawnCircle = null;
                }
                
            }
        }

        /// <summary>
        /// Value 0 marks the end of a hop. It either completes a catch approach, replays the idle
        /// animation, or picks the next target and hop. Value 6 ends the spawn.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 00)
            {
                if (enCurrentAction == Action.Spawning)
                {
                    this.enCurrentAction = Action.Chillin;
                }
      
                if (xSpawnCircle != null)
                {

                    Program.game._EntityMaster_AddWatcher(new ScaleOutRenderComponent(xSpawnCircle.xRenderComponent, 12, 1f, false, 16, xSpawnCircle), false);
                    xSpawnCircle = null;
                }


                if (xCatchMode != null)
                {
                    // Outside the waiting phase of a catch, the skull idles for 60 frames instead
                    // of hopping.
                    if (xCatchMode.enPhase != CatchMode.Phase.WaitingForBaitedEnemy)
                    {
                        enCurrentAction = Action.Chillin;
                        iCounter = -60;
                        return;
                    }


                    this.xPlayerLockedOnto = xCatchMode.xView.xEntity;

                    Vector2 v2Dest;
                    // The approach point sits 30 units from the player on the skull's side. A
                    // player at x=200 and a skull at x=150 give x=170.
                    if (this.xPlayerLockedOnto.GetBelievedPosition(0.4f).X >= xOwner.xTransform.v2Pos.X)
                    {
                        v2Dest = this.xPlayerLockedOnto.GetBelievedPosition(0.4f) - new Vector2(30, 0);
                    }
                    else
                    {
                        v2Dest = this.xPlayerLockedOnto.GetBelievedPosition(0.4f) + new Vector2(30, 0);
                    }

                    float fDistance = Vector2.Distance(v2Dest, xOwner.xTransform.v2Pos);

                    // Within 5 units counts as arrived. The skull faces the player with animation
                    // 1 (player to the right) or 3 (player to the left), and the non-client side
                    // starts the mini-game and sends the final pose in instruction 1.
                    if (fDistance < 5)
                    {
                        if (this.xPlayerLockedOnto.GetBelievedPosition(0.4f).X >= xOwner.xTransform.v2Pos.X)
                        {
                            xOwner.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.UseAnimationDefault);

                        }
                        else
                        {
                            xOwner.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.UseAnimationDefault);
                        }
                        enCurrentAction = Action.Chillin;

                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            xCatchMode.EnterMiniGame();

                            SendClientInstruction(01, new float[]{xOwner.xTransform.v2Pos.X,
                                                              xOwner.xTransform.v2Pos.Y,
                                                              xOwner.xRenderComponent.iActiveAnimation});

                        }
                    }
                    else
                    {
                        CalculateJump();
                    }
                    return;
                }

                if (enCurrentAction == Action.Chillin)
                {

                    // An idle skull just restarts its current animation, so the callback fires
                    // again and nothing is re-targeted.
                    xOwner.xRenderComponent.SwitchAnimation(xOwner.xRenderComponent.iActiveAnimation, Animation.CancelOptions.RestartIfPlaying);
                    return;
                }

                iJumpsSinceTargetChange++;

                // Re-targets when nothing is locked or after 4 hops. A taunt source within range
                // overrides the closest target. If Raycast toward the chosen position returns
                // true, both the target and the taunt are dropped.
                if (xPlayerLockedOnto == null || iJumpsSinceTargetChange >= 4)
                {
                    xPlayerLockedOnto = Program.game._Enemy_GetClosestTarget(this, true, fFurthestAllowedDistance, false);

                    if (this.xTauntSource != null && Vector2.Distance(this.xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < this.fFurthestAllowedDistance)
                    {
                        this.xPlayerLockedOnto = this.xTauntSource;
                    }
                    if ( xPlayerLockedOnto != null && Raycast(xPlayerLockedOnto.GetBelievedPosition(0.4f)))
                    {
                        xPlayerLockedOnto = null;
                        this.xTauntSource = null;
                    }

                    // Clients receive the new target by player number (7) or NPC id (8). A null
                    // target sends nothing.
                    if (xPlayerLockedOnto is PlayerEntity)
                    {
                        SendClientInstruction(07, new float[] { (xPlayerLockedOnto as PlayerEntity).byPlayerNumberOnServer });
                    }
                    else if (xPlayerLockedOnto is NPC)
                    {
                        SendClientInstruction(08, new float[] { (xPlayerLockedOnto as NPC).iID });
                    }

                    iJumpsSinceTargetChange = 0;
                }

                if (xPlayerLockedOnto != null)
                {
                    CalculateJump();
                    return;
                }
                else
                {
                    enCurrentAction = Action.Chillin;
                    // Next(15) yields 0 to 14, so the skull idles for 20 to 34 frames.
                    iCounter = -20 - CAS.RandomInLogic.Next(15);

                    SendClientInstruction(09, new float[] { xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y });

                    return;
                }

            }
            else if (xIns.xEvent.afAlterableValues[0] == 01)
            {
            }
            else if (xIns.xEvent.afAlterableValues[0] == 02)
            {

            }
            else if (xIns.xEvent.afAlterableValues[0] == 03)
            {

            }
            else if (xIns.xEvent.afAlterableValues[0] == 04)
            {
            }
            else if (xIns.xEvent.afAlterableValues[0] == 05)
            {
            }
            else if (xIns.xEvent.afAlterableValues[0] == 06)
            {
                // Spawn finished: restores collisions and targetability, tells clients with
                // instruction 10, and fades the portal out.
                xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
                xOwner.xBaseStats.bUntargetable = false;
                SendClientInstruction(10);

                if (xSpawnCircle != null)
                {
                    Program.game._EntityMaster_AddWatcher(new ScaleOutRenderComponent(xSpawnCircle.xRenderComponent, 12, 1f, false, 16, xSpawnCircle), false);
                    xSpawnCircle = null;
                }
            }
        }

        /// <summary>
        /// The slow wander speed is skipped during a catch, because the approach must stay quick.
        /// </summary>
        private void BeSlow()
        {
            this.xOwner.xBaseStats.fMovementSpeed = 0.5f;
            if (xCatchMode != null)
            {
                BeQuick();
            }
        }
        private void BeQuick()
        {
            // Difficulty 2 on an elite gives 1.25 + 0.5 + 1 = 2.75. Difficulty 0 on a normal skull
            // gives 1.25.
            this.xOwner.xBaseStats.fMovementSpeed = 1.25f + 0.25f * CAS.DifficultySetting + (this.bIsElite ? 1f : 0f);
        }

        public override void OnTaunted(WorldActor xTauntSource)
        {
            base.OnTaunted(xTauntSource);
            this.xPlayerLockedOnto = xTauntSource;
        }

        /// <summary>
        /// Reach is movement speed times 20 and uses the speed in effect before this call's
        /// BeQuick: 1.25 gives 25 units, and 0.5 gives 10. With a target, the landing spot is set
        /// and then JumpTo is called. Without one, the skull idles, and a non-client wanders
        /// instead.
        /// </summary>
        public void CalculateJump()
        {
            float fReach = xOwner.xBaseStats.fMovementSpeed * 5f * 4f;
            if (xPlayerLockedOnto != null)
            {
                

                if (xCatchMode != null)
                {
                    if (this.xPlayerLockedOnto.GetBelievedPosition(0.4f).X >= xOwner.xTransform.v2Pos.X)
                    {
                        v2TargetJumpSpot = this.xPlayerLockedOnto.GetBelievedPosition(0.4f) - new Vector2(30, 0);
                    }
                    else
                    {
                        v2TargetJumpSpot = this.xPlayerLockedOnto.GetBelievedPosition(0.4f) + new Vector2(30, 0);
                    }
                    
                    float fDistance = Vector2.Distance(v2TargetJumpSpot, xOwner.xTransform.v2Pos);

                    // Clamps the catch approach to one hop. A point 60 units away with a reach of
                    // 25 becomes a point 25 units along the same line.
                    if (fDistance > fReach)
                    {
                        v2TargetJumpSpot = xOwner.xTransform.v2Pos + Utility.Normalize(v2TargetJumpSpot - xOwner.xTransform.v2Pos) * fReach;

                    }
                }
                else
                {

                    float fDistance = Vector2.Distance(xPlayerLockedOnto.GetBelievedPosition(0.4f), xOwner.xTransform.v2Pos);

                    // A target within reach gets a landing spot 10 units short of it on the line
                    // toward the skull. With a reach of 25 and a player 15 away, the skull lands 5
                    // units out. A farther target gets a full 25-unit hop toward it.
                    if (fDistance <= fReach)
                    {
                        v2TargetJumpSpot = xPlayerLockedOnto.GetBelievedPosition(0.4f) + (Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos) * -10);
                    }
                    else
                    {
                        v2TargetJumpSpot = xOwner.xTransform.v2Pos + Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos) * fReach;
                    }
                }
                BeQuick();
                JumpTo(v2TargetJumpSpot);
            }
            else
            {
                BeSlow();
                enCurrentAction = Action.Chillin;
                iCounter = -60;

                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {

                    // Random direction at up to 1.25 times the reach. Because JumpTo sets Walkin
                    // and counter 0, the Chillin just set above only remains on clients.
                    JumpTo(xOwner.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInLogic) * fReach * 1.25f * (float)CAS.RandomInLogic.NextDouble());

                    return;
                }
            }
        }

        /// <summary>
        /// Starts a hop at counter 0 from the current position. The server stores the landing spot
        /// directly. A client stores it as a prediction and zeroes the authoritative spot until
        /// instruction 4 or 5 supplies it.
        /// </summary>
        public void JumpTo(Vector2 v2Position)
        {
            iCounter = 0;

            enCurrentAction = Action.Walkin;
            v2JumpOrigin = xOwner.xTransform.v2Pos;
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                v2TargetJumpSpot = v2Position;
            }
            else
            {
                v2TargetJumpSpot_ClientPredict = v2Position;

                v2TargetJumpSpot = Vector2.Zero;
            }

            ushort usAnimationID ;

            // Chasing a target outside a catch uses the attack animations (4 plus the direction
            // toward the target). Otherwise the movement animation follows the hop direction.
            if (xPlayerLockedOnto != null && xCatchMode == null)
            {
                usAnimationID = (ushort)(4 + Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos)));
            }
            else
            {
                usAnimationID = Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(v2Position - xOwner.xTransform.v2Pos));
            }

            Program.game._Enemy_EnterAttackAnimation(xOwner, usAnimationID);

            // Instruction 4 makes clients speed up and keep their lock. Instruction 5 makes them
            // slow down and drop it. Both carry origin, landing spot and animation.
            if (xPlayerLockedOnto != null)
            {
                SendClientInstruction(04, new float[]{xOwner.xTransform.v2Pos.X,
                xOwner.xTransform.v2Pos.Y,
                v2Position.X,
                v2Position.Y,
                usAnimationID});
            }
            else
            {
                SendClientInstruction(05, new float[]{xOwner.xTransform.v2Pos.X,
                xOwner.xTransform.v2Pos.Y,
                v2Position.X,
                v2Position.Y,
                usAnimationID});
            }

            // Clearing this stops the collision correction in OnUpdate from applying an offset
            // left over from the previous hop.
            v2SupposedToBe = Vector2.Zero;
        
        }

        public override void OnClientUpdate()
        {
            OnUpdate();
            
            //REASON : If the client has been given the okay to predict the AI's movement locally, then once the enemy's position has been updated locally, there may be HUGE collision offsets between the supposed position we predicted and HOW WE ARE MEANT TO BE offset by terrain collisions. Said offsets are TOO big. We should test the smaller offsets instead and shift the enemy's position by the offset between the supposed position and how the terrain offsetted it.
            if (this.iClientDelayToCover > 0 && !this.bInCatchUpUpdate)
            {
                // One extra pass per frame while catch-up frames remain. It updates the render,
                // resolves static collisions on the movement collider, and then steps the logic,
                // so the extra step starts from a collision-corrected position. The flag marks
                // that this nested pass is running.
                this.bInCatchUpUpdate = true;
                xOwner.xRenderComponent.Update();
                Program.game._CollisionMaster_HandleStaticCollisions_SingleCollider(xOwner.xCollisionComponent.xMovementCollider);
                    OnUpdate();
                this.iClientDelayToCover--;
                this.bInCatchUpUpdate = false;
            }
        }
        /// <summary>
        /// Each call is one logic frame. It skips inactive behaviours and the frozen animation 12,
        /// raises the counter, and stops there for a dying skull. It then handles Wait, a catch
        /// outside the waiting phase, and the current action.
        /// </summary>
        public override void OnUpdate()
        {
            if (!bActive)
            {
                return;
            }
            if (this.xOwner.xRenderComponent.iActiveAnimation == 12)
            {
                return;
            }
            iCounter++;

            if (bGonnaDie)
            {
                return;
            }

            if (sSubAction == "Wait")
            {
                // The wait ends on the frame the counter reaches 0, and that same frame goes on to
                // the action logic.
                if (iCounter >= 0)
                {
                    sSubAction = "";

                }
                else
                {
                    return;
                }
            }

            bool bIsCatching = false;
            if (xCatchMode != null)
            {
                bIsCatching = true;
                if (xCatchMode.enPhase != CatchMode.Phase.WaitingForBaitedEnemy)
                {
                    return;
                }
            }
            //Chillin
            if (enCurrentAction == Action.Chillin)
            {
                // Acts only once the pause has run out. A catching skull always heads for the
                // catching player; otherwise it searches if nothing is locked.
                if (iCounter >= 0)
                {
                    iJumpsSinceTargetChange++;

                    if (bIsCatching)
                    {
                        this.xPlayerLockedOnto = this.xCatchMode.xView.xEntity;

                        CalculateJump();
                        return;
                    }
                    //Find a new target
                    if (xPlayerLockedOnto == null)
                    {
                        xPlayerLockedOnto = Program.game._Enemy_GetClosestTarget(this, true, fFurthestAllowedDistance, false);

                        if (this.xTauntSource != null && Vector2.Distance(this.xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < this.fFurthestAllowedDistance)
                        {
                            this.xPlayerLockedOnto = this.xTauntSource;
                        }
                        if (xPlayerLockedOnto != null && Raycast(xPlayerLockedOnto.GetBelievedPosition(0.4f)))
                        {
                            xPlayerLockedOnto = null;
                            this.xTauntSource = null;
                        }

                        if (xPlayerLockedOnto is PlayerEntity)
                        {
                            SendClientInstruction(07, new float[] { (xPlayerLockedOnto as PlayerEntity).byPlayerNumberOnServer });
                        }
                        else if (xPlayerLockedOnto is NPC)
                        {
                            SendClientInstruction(08, new float[] { (xPlayerLockedOnto as NPC).iID });
                        }

                        iJumpsSinceTargetChange = 0;
                    }

                    //There's nobody to bother....
                    if (xPlayerLockedOnto == null)
                    {
                        // With nobody in range, non-clients wander through CalculateJump. Clients
                        // wait 120 frames for the server's orders instead.
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            CalculateJump();
                            return;
                        }

                        iCounter = -120;
                        return;
                    }

                    //There's somebody to bother
                    enCurrentAction = Action.Walkin;
                    CalculateJump();

                    // Lets a client cover its network delay with up to 8 catch-up updates after
                    // starting the hop.
                    this.iClientDelayToCover = Math.Min(8, CAS.ClientDelayInFrames);
                    return;


                }
            }

            //Walkin
            else if (enCurrentAction == Action.Walkin)
            {

                // If collision moved the body away from where the lerp put it, the landing spots
                // are shifted by the same amount. A body placed at (100,50) but pushed to (98,50)
                // moves the targets 2 units left, so the hop does not snap back through the wall.
                if (v2SupposedToBe != Vector2.Zero)
                {
                    this.v2TargetJumpSpot_ClientPredict -= v2SupposedToBe - xOwner.xTransform.v2Pos;
                    
                    if (v2TargetJumpSpot != Vector2.Zero)
                    {
                        this.v2TargetJumpSpot -= v2SupposedToBe - xOwner.xTransform.v2Pos;
                    }
                    this.v2SupposedToBe = Vector2.Zero;

                }
                // The hop lasts 20 frames, or 25 for movement animations below 4, and starts at
                // frame 4.
                int iExtraCounter = 20;

                if (xOwner.xRenderComponent.iActiveAnimation < 4)
                {
                    iExtraCounter += 5;
                }

                if (iCounter >= 4 && iCounter <= iExtraCounter + 4)
                {
                    // Progress from 0 to 1 over the window. At iCounter 14 with a 20-frame hop it
                    // is 0.5.
                    float fCounterMod = (iCounter - 4) / (float)iExtraCounter;


                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        this.xOwner.xTransform.v2Pos = Vector2.Lerp(v2JumpOrigin, v2TargetJumpSpot, fCounterMod);

                        v2SupposedToBe = this.xOwner.xTransform.v2Pos;
                        
                    }
                    else
                    {


                        if (v2TargetJumpSpot != Vector2.Zero)
                        {
                            // Blends the predicted path into the server's path with growing
                            // weight, so at the end of the hop the skull lands on the server's
                            // spot. At progress 0.5 it sits halfway between the two paths'
                            // midpoints.
                            this.xOwner.xTransform.v2Pos = Vector2.Lerp(Vector2.Lerp(v2JumpOrigin, v2TargetJumpSpot_ClientPredict, fCounterMod), Vector2.Lerp(v2JumpOrigin, v2TargetJumpSpot, fCounterMod), fCounterMod);

                            v2SupposedToBe = this.xOwner.xTransform.v2Pos;

                        }
                        else
                        {
                            this.xOwner.xTransform.v2Pos = Vector2.Lerp(v2JumpOrigin, v2TargetJumpSpot_ClientPredict, fCounterMod);
                            v2SupposedToBe = this.xOwner.xTransform.v2Pos;
                        }

                    }
                }
            }
            else if (enCurrentAction == Action.Spawning)
            {
                // A spawning skull switches to animation 200 once, 100 frames after the spawn
                // restarted the counter at 0.
                if (iCounter == 100)
                {
                    xOwner.xRenderComponent.SwitchAnimation(200);
                }
 
            }
        }

        #endregion

        #region Nested classes

        /// <summary>
        /// SendAction sends these values as ints, so reordering the members changes what the
        /// receiving side decodes.
        /// </summary>
        public enum Action
        {
            Chillin,
            Walkin,
            NormalAttack,
            TakingDamage,
            Spawning
        }

        #endregion
    }
}
