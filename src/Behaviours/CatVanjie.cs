using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using SoG;
using Microsoft.Xna.Framework;
using Lidgren.Network;
using Microsoft.Xna.Framework.Content;
namespace Behaviours
{
    /// <summary>
    /// Per-frame state machine for this enemy. The server, or a game with no client role, chooses
    /// what to do and tells clients through SendClientInstruction. Clients mirror those choices in
    /// InstructionsFromServer and only animate and walk locally. The shared state is
    /// enCurrentAction, iCounter, v2TargetPos and xFishToEat. Most transitions set enCurrentAction
    /// and iCounter directly instead of through ChangeAction, so sSubAction is only cleared on the
    /// network-message path.
    /// </summary>
    public class CatVanjie : EnemyBehaviour
    {
        public static class CommonMoves
        {
            /// <summary>
            /// Collider layer masks of the kinds of actors.
            /// </summary>
            public enum ActorType
            {
                /// <summary>
                /// Passed as the layer-mask argument to every static collision check and ray cast
                /// in this class, so standing spots are tested the way a player's collider would
                /// be.
                /// </summary>
                Player = 1
            }
        }

        Vector2 v2RandMoveDir = Vector2.Zero;
        /// <summary>
        /// Destination for the walking states. ChoseSidePosition sets it to Vector2.Zero when no
        /// side is reachable, and callers read Zero as "no position found". A real target exactly
        /// at the origin would therefore look like a failure.
        /// </summary>
        Vector2 v2TargetPos = Vector2.Zero;

        /// <summary>
        /// Counts OnUpdate calls since the current state began. It rises on every active update,
        /// even after Kill. Negative values act as a cooldown in Chillin: -60 after an idle
        /// decision makes the next search wait 60 updates.
        /// </summary>
        public int iCounter = 0;
        /// <summary>
        /// Set once by Kill. It makes a second Kill call do nothing and stops OnUpdate right after
        /// the counter increment.
        /// </summary>
        bool bGonnaDie = false;
        public  Vector2 v2FishHatPosition = Vector2.Zero;
        /// <summary>
        /// Cleared by ChangeAction, then written into and read back from the action network
        /// message.
        /// </summary>
        public string sSubAction = "";
        

        int iCurrentSpeed = 0;

        /// <summary>
        /// States of the machine. OnUpdate has no branch for Done, so once GoToSandie finishes, the
        /// cat only keeps counting and no longer moves or decides.
        /// </summary>
        public enum Action
        {
            Chillin,
            Done,
            GoForFish,
            EatingFish,
            GoToSandie,
            GoForHatWielder
        }

        /// <summary>
        /// Sent over the network as its int value and cast back on receipt. Both peers must
        /// therefore share the same member order in Action.
        /// </summary>
        public Action enCurrentAction = Action.Chillin;

        /// <summary>
        /// Fish the cat has claimed. It is removed from the game's item list when claimed, but its
        /// position is still updated every frame until the eating step unregisters it and sets this
        /// back to null.
        /// </summary>
        Item xFishToEat = null;

        /// <summary>
        /// Starts at 200. It becomes 1000 in RogueLike mode or through MakeAgressive, and at least
        /// 500 after being hit.
        /// </summary>
        public float fAggroDistance = 200;

        /// <summary>
        /// Makes sure the cute emote appears only once per behaviour instance, whichever path
        /// (fish, hat wielder, server or client) triggers it first.
        /// </summary>
        public bool bHasShownHappyFace = false;

        public CatVanjie(Enemy xEnemy)
        {
            xOwner = xEnemy;

            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                fAggroDistance = 1000;
            }
        }

        public override void MakeAgressive()
        {
            fAggroDistance = 1000;
        }

        /// <summary>
        /// Only a peer that is not a client kills the cat. It then sends instruction 0 with no
        /// parameters, which InstructionsFromServer reads as "die" rather than "go for fish".
        /// </summary>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Kill();
                SendClientInstruction(0);
            }
        }

        public void Kill()
        {
            // Guard so that the collider, attack and sync changes run a single time. Combat
            // colliders go off, movement colliders become ghosts, the current attack is cancelled
            // and the cat stops following server animation and position.
            if (!bGonnaDie)
            {
                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);

                xOwner.xAttackPhase.CancelPhase();
                xOwner.bSyncAnimationWithServer = false;
                xOwner.bSyncNetworkPosition = false;

                bGonnaDie = true;
            }
        }

        /// <summary>
        /// Clears sSubAction with the state change. Any caller that needs a sub-action must set it
        /// after this call, as the type-1 message handler does.
        /// </summary>
        private void ChangeAction(Action enChangeTo)
        {
                enCurrentAction = enChangeTo;
                sSubAction = "";
        }

        /// <summary>
        /// Only the server sends. The field order (byte 1, int action, string sub-action, bool
        /// reset) must match the reads in OnAdvancedNetworkMessage exactly, or the message is
        /// misread.
        /// </summary>
        private void SendAction(bool bResetCounter)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage msg = CreateMessage(false);
                msg.Write((byte)1);
                msg.Write((int)(enCurrentAction));
                msg.Write(sSubAction);
                msg.Write(bResetCounter);
                SendMessage(msg);
            }
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // A shielded hit gets no spark. Otherwise the effect is attached to the attacker
            // owner's transform, raised by the cat's virtual height and offset 10 upward, so it
            // follows the attacker.
            if (!xAtColData.bShielded)
            {
                if (Program.game.bEffectsOn)
                {
                    IEffect boom = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    boom.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                    boom.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    boom.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10.0f);
                }
            }
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);

            // Being hit widens aggro to at least 500, which falls between the default 200 and the
            // aggressive 1000.
            fAggroDistance = Math.Max(fAggroDistance, 500);

        }

        /// <summary>
        /// The first byte picks the payload. Type 0 carries the actor this cat is locked onto, and
        /// losing it drops the cat back to Chillin with a fresh counter. Type 1 mirrors SendAction.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            byte byInstructionType = msg.ReadByte();
            if (byInstructionType == 0)
            {
                xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
                if (xPlayerLockedOnto == null)
                {
                    ChangeAction(Action.Chillin);
                    iCounter = 0;

                }
            }
            else if (byInstructionType == 1)
            {
                {
                    Action enNewAction  = (Action)msg.ReadInt32();

                    ChangeAction(enNewAction)    ;
                    // Read after ChangeAction because ChangeAction blanks sSubAction. In the other
                    // order the received value would be lost.
                    sSubAction = msg.ReadString();

                    // This boolean has to be consumed even when false, so that all fields of the
                    // message are read in order.
                    if (msg.ReadBoolean() == true)
                    {
                        iCounter = 0;
                    }
                }

            }
        }

        /// <summary>
        /// Client side of the decisions made in OnUpdate and MakeDecision. Instruction 0 has two
        /// meanings told apart by parameter count: no parameters means die, while three mean fish
        /// id, target X and target Y. The empty check must come first, or the fish branch would
        /// index an empty array.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0 && afParams.Length == 0) // Die
            {
                Kill();
            }
            else if (byInstructionID == 0) // Go for fish
            {
                // The item id arrives as a float, because SendClientInstruction carries floats,
                // and is cast back to ushort for the lookup.
                ushort usFish = (ushort)afParams[0];

                if (Program.game.dixItemList.ContainsKey(usFish))
                {
                    xFishToEat = Program.game.dixItemList[usFish];
                }

                // Mirrors the server removing the claimed fish from the item list, so the item
                // counts as taken on this peer too.
                Program.game.dixItemList.Remove(usFish);

                v2TargetPos = new Vector2(afParams[1], afParams[2]);
                // The opening animation depends on whether the cat was idle: 2/3 from Chillin,
                // 16/17 otherwise. Within each pair, the first is used when the target's X is
                // greater than or equal to the cat's X.
                if (enCurrentAction == Action.Chillin)
                {
                    if (v2TargetPos.X >= xOwner.xTransform.v2Pos.X)
                    {
                        xOwner.xRenderComponent.SwitchAnimation(2);
                    }
                    else
                    {
                        xOwner.xRenderComponent.SwitchAnimation(3);
                    }
                }
                else
                {
                    if (v2TargetPos.X >= xOwner.xTransform.v2Pos.X)
                    {
                        xOwner.xRenderComponent.SwitchAnimation(16);
                    }
                    else
                    {
                        xOwner.xRenderComponent.SwitchAnimation(17);
                    }
                }
                // Set directly rather than through ChangeAction, so sSubAction keeps its current
                // value.
                enCurrentAction = Action.GoForFish;
                iCounter = 0;

                if (!bHasShownHappyFace)
                {
                    bHasShownHappyFace = true;
                    // Attached to the cat's transform with a fixed offset, so the emote moves with
                    // the cat.
                    SortedAnimated foundsomething = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Cute, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    foundsomething.xRenderComponent.v2OffsetRenderPos = new Vector2(10, -21);
                    foundsomething.xRenderComponent.xTransform = xOwner.xTransform;
                }
            }
            else if (byInstructionID == 1) // End
            {
                // Picks 18 or 19 from byAnimationDirection, the same pair the server used when it
                // chose to chill.
                if (xOwner.byAnimationDirection == 1)
                {
                    xOwner.xRenderComponent.SwitchAnimation(18);
                }
                else
                {
                    xOwner.xRenderComponent.SwitchAnimation(19);
                }
                enCurrentAction = Action.Chillin;
            }
            else if (byInstructionID == 2) // Notify NPC vs Sandie
            {
                SeesSandie();
            }
            else if (byInstructionID == 3) // Switch to HatWielder
            {
                // Parameters are the side position the server chose next to the hat wearer. The
                // animation pairs here are 2/3 from Chillin and 10/11 otherwise, which differs
                // from the fish branch.
                v2TargetPos = new Vector2(afParams[0], afParams[1]);
                if (enCurrentAction == Action.Chillin)
                {
                    if (v2TargetPos.X >= xOwner.xTransform.v2Pos.X)
                    {
                        xOwner.xRenderComponent.SwitchAnimation(2);
                    }
                    else
                    {
                        xOwner.xRenderComponent.SwitchAnimation(3);
                    }
                }
                else
                {
                    if (v2TargetPos.X >= xOwner.xTransform.v2Pos.X)
                    {
                        xOwner.xRenderComponent.SwitchAnimation(10);
                    }
                    else
                    {
                        xOwner.xRenderComponent.SwitchAnimation(11);
                    }
                }

                enCurrentAction = Action.GoForHatWielder;
                iCounter = 0;

                if (!bHasShownHappyFace)
                {
                    bHasShownHappyFace = true;
                    SortedAnimated foundsomething = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Cute, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    foundsomething.xRenderComponent.v2OffsetRenderPos = new Vector2(10, -21);
                    foundsomething.xRenderComponent.xTransform = xOwner.xTransform;
                }
            }
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // The first alterable value of the animation event picks the reaction: 0 does nothing,
            // and 1 returns the cat to Chillin with the counter at 0, so it searches again on the
            // next server update.
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                //Default for attacks
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                enCurrentAction = Action.Chillin;
                iCounter = 0;
            }
        }

        public override void OnClientUpdate()
        {
            OnUpdate();

            // While iClientDelayToCover is positive, one extra update runs per frame so a lagging
            // client catches up, taking one frame off the delay each time. The bInCatchUpUpdate flag stops this
            // nested OnUpdate from starting another catch-up pass.
            if (iClientDelayToCover > 0 && !bInCatchUpUpdate)
            {
                bInCatchUpUpdate = true;
                xOwner.xRenderComponent.Update();

                OnUpdate();
                iClientDelayToCover--;
                bInCatchUpUpdate = false;
            }
        }


        /// <summary>
        /// Sends the cat to the fixed point (981, 831). It also stops the PortTown_WomanPink NPC
        /// from being interacted with, closes any open dialogue and shows the "PortMonnaie_Vanjie"
        /// chat bubble just right of her. It runs on both peers: the server calls it directly, and
        /// clients call it through instruction 2.
        /// </summary>
        public void SeesSandie()
        {

            v2TargetPos = new Vector2(981.0f, 831);

            enCurrentAction = Action.GoToSandie;

            iCounter = 0;

            if (v2TargetPos.X >= xOwner.xTransform.v2Pos.X)
            {
                xOwner.xRenderComponent.SwitchAnimation(16);
            }
            else
            {
                xOwner.xRenderComponent.SwitchAnimation(17);
            }

            NPC xNanta = (NPC)Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.PortTown_WomanPink];
            xNanta.bIsInteractable = false;

            Program.game.xDialogueSystem.EndDialogue();

            Program.game._EntityMaster_AddWatcher(new Watchers.ArbitraryChatBubble(xNanta.xTransform.v2Pos + new Vector2(4,0), "PortMonnaie_Vanjie", true, 120, -1, false, true, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"), true);

            // The vector points from the NPC to the cat. After normalising, it is turned into the
            // nearest animation direction, so the NPC faces the cat.
            byte byNewDir = Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(xOwner.xTransform.v2Pos - xNanta.xTransform.v2Pos));
            xNanta.xRenderComponent.SwitchAnimation(byNewDir);
            SendClientInstruction(2);

        }

        /// <summary>
        /// Picks the first takeable sardine item, in the item list's enumeration order, that lies
        /// within 110 units and has a reachable, visible standing spot. The loop breaks at the
        /// first match, so a fish further along in the list is not checked even if it is nearer. It
        /// leaves null when nothing qualifies, which clears any earlier fish.
        /// </summary>
        public void FindFish()
        {
            Item xClosestFish = null;

            float fClosestFish = 110;

            foreach (Item xItem in Program.game.dixItemList.Values)
            {
                if (!xItem.bTakeAble) continue;
                // Type match is an inclusive range over ItemCodex.ItemTypes order, from
                // _Wood_Sardine through _Sardine_3.
                if (xItem.enType >= ItemCodex.ItemTypes._Wood_Sardine && xItem.enType <= ItemCodex.ItemTypes._Sardine_3)
                {
                    if (Vector2.Distance(xOwner.xTransform.v2Pos, xItem.xTransform.v2Pos) > fClosestFish) continue;

                    // The cat eats from beside the fish, not on top of it, so two candidate spots
                    // 17 units left and right are tested.
                    Vector2[] av2StandingPositions = { xItem.xTransform.v2Pos + new Vector2(-17, 0), xItem.xTransform.v2Pos + new Vector2(17, 0) };

                    // The item is skipped only when both spots collide with static geometry at
                    // radius 4. With one spot free, the later choice looks only at distance and
                    // line of sight.
                    if (Program.game._CollisionMaster_CheckVsStatic(av2StandingPositions[0], 4, (int)CommonMoves.ActorType.Player) &&
                        Program.game._CollisionMaster_CheckVsStatic(av2StandingPositions[1], 4, (int)CommonMoves.ActorType.Player))
                        continue;

                    // A ray-cast hit means static geometry lies between the cat and the spot, so
                    // the result is negated to mean "can see".
                    bool bFirstLineOfSight  =  !Program.game._CollisionMaster_RayCastVsStatic(xOwner.xTransform.v2Pos, av2StandingPositions[0], 3, 3, (int)CommonMoves.ActorType.Player);
                    bool bSecondLineOfSight =  !Program.game._CollisionMaster_RayCastVsStatic(xOwner.xTransform.v2Pos, av2StandingPositions[1], 3, 3, (int)CommonMoves.ActorType.Player);

                    if (!bFirstLineOfSight && !bSecondLineOfSight) continue;

                    // Takes the nearer spot, unless the cat's X is within 10 of it, in which case
                    // it takes the far one. Example: cat at (100,50), fish at (110,0), spots
                    // (93,0) and (127,0). Distances are about 50.5 and 56.8, so the left spot is
                    // nearer, but |100−93| = 7 < 10, so the target becomes (127,0).
                    if (Vector2.Distance(xOwner.xTransform.v2Pos, av2StandingPositions[0]) < Vector2.Distance(xOwner.xTransform.v2Pos, av2StandingPositions[1]))
                    {
                        if (MathHelper.Distance(xOwner.xTransform.v2Pos.X, av2StandingPositions[0].X) < 10.0f)
                        {
                            v2TargetPos = av2StandingPositions[1];
                        }
                        else
                        {
                            v2TargetPos = av2StandingPositions[0];
                        }
                    }
                    else
                    {
                        if (MathHelper.Distance(xOwner.xTransform.v2Pos.X, av2StandingPositions[1].X) < 10.0f)
                        {
                            v2TargetPos = av2StandingPositions[0];
                        }
                        else
                        {
                            v2TargetPos = av2StandingPositions[1];
                        }
                    }

                    // Line of sight overrides the distance rule: if only one spot is visible, it
                    // wins regardless of the choice above.
                    if (bFirstLineOfSight && !bSecondLineOfSight)
                    {
                        v2TargetPos = av2StandingPositions[0];
                    }
                    else if (bSecondLineOfSight && !bFirstLineOfSight)
                    {
                        v2TargetPos = av2StandingPositions[1];
                            
                    }

                    xClosestFish = xItem;
                    break;
                }
            }

            xFishToEat = xClosestFish;
        }

        /// <summary>
        /// Same side-choosing rule as FindFish, with spots 20 units out. It leaves v2TargetPos at
        /// Vector2.Zero when both spots are blocked or neither is visible, and callers test that
        /// value to detect failure.
        /// </summary>
        public void ChoseSidePosition(Vector2 v2Center)
        {
            v2TargetPos = Vector2.Zero;

            Vector2[] av2StandingPositions = { v2Center + new Vector2(-20, 0), v2Center + new Vector2(20, 0) };

            if (Program.game._CollisionMaster_CheckVsStatic(av2StandingPositions[0], 4, (int)CommonMoves.ActorType.Player) &&
                Program.game._CollisionMaster_CheckVsStatic(av2StandingPositions[1], 4, (int)CommonMoves.ActorType.Player))
                return;

            bool bFirstLineOfSight = !Program.game._CollisionMaster_RayCastVsStatic(xOwner.xTransform.v2Pos, av2StandingPositions[0], 3, 3, (int)CommonMoves.ActorType.Player);
            bool bSecondLineOfSight = !Program.game._CollisionMaster_RayCastVsStatic(xOwner.xTransform.v2Pos, av2StandingPositions[1], 3, 3, (int)CommonMoves.ActorType.Player);

            if (!bFirstLineOfSight && !bSecondLineOfSight) return;

                if (Vector2.Distance(xOwner.xTransform.v2Pos, av2StandingPositions[0]) < Vector2.Distance(xOwner.xTransform.v2Pos, av2StandingPositions[1]))
                {
                    if (MathHelper.Distance(xOwner.xTransform.v2Pos.X, av2StandingPositions[0].X) < 10.0f)
                    {
                        v2TargetPos = av2StandingPositions[1];
                    }
                    else
                    {
                        v2TargetPos = av2StandingPositions[0];
                    }
                }
                else
                {
                    if (MathHelper.Distance(xOwner.xTransform.v2Pos.X, av2StandingPositions[1].X) < 10.0f)
                    {
                        v2TargetPos = av2StandingPositions[0];
                    }
                    else
                    {
                        v2TargetPos = av2StandingPositions[1];
                    }
                }

                if (bFirstLineOfSight && !bSecondLineOfSight)
                {
                    v2TargetPos = av2StandingPositions[0];
                    return;
                }
                else if (bSecondLineOfSight && !bFirstLineOfSight)
                {
                    v2TargetPos = av2StandingPositions[1];

                }
        }

        /// <summary>
        /// Server-side choice of the next step, made while walking to a hat wearer. Its order of
        /// checks is: inside the marked area, then go to Sandie; else a visible fish nearby; else a
        /// fish-hat wearer between 30 and 80 units away; else chill with a 60-update cooldown.
        /// </summary>
        public void MakeDecision()
        {
            List<Rectangle> xRectList = new List<Rectangle>();

            // Rectangles are (x, y, width, height) in world coordinates. The cat's position,
            // converted to a Point, is tested against each one, and a single match is enough.
            xRectList.Add( new Rectangle(843, 780, 126, 36));
            xRectList.Add(new Rectangle(917, 737, 45, 48));
            xRectList.Add(new Rectangle(985, 742, 41, 85));
            xRectList.Add(new Rectangle(884, 799, 162, 63));
            bool bContinue = false;

            foreach (Rectangle xRect in xRectList)
            {
                if (xRect.Contains(Utility.Vector2ToPoint(xOwner.xTransform.v2Pos)))
                {
                    bContinue = true;
                }
            }

            if (bContinue)
            {
                SeesSandie();
                return;
            }

            FindFish();

            if (xFishToEat != null)
            {
                // The fish is claimed before clients are told, so a later FindFish on the server
                // cannot pick the same item again.
                Program.game.dixItemList.Remove(xFishToEat.iID);

                SendClientInstruction(0, xFishToEat.iID, v2TargetPos.X, v2TargetPos.Y);

                enCurrentAction = Action.GoForFish;
                iCounter = 0;

                if (v2TargetPos.X >= xOwner.xTransform.v2Pos.X)
                {
                    xOwner.xRenderComponent.SwitchAnimation(16);
                }
                else
                {
                    xOwner.xRenderComponent.SwitchAnimation(17);
                }
            }
            else
            {
                IEntity xBestPlayer = null;
                // Starting at 80 makes 80 the search radius. Only players wearing an
                // _Hat_AnglerFish or _Hat_Fish, as either the worn hat or the hat style, are
                // considered.
                float fClosestHat = 80.0f;

                foreach (PlayerView xView in Program.game.dixPlayers.Values)
                {
                    if ((xView.xEquipment.xHat != null && (xView.xEquipment.xHat.enItemType == ItemCodex.ItemTypes._Hat_AnglerFish || xView.xEquipment.xHat.enItemType == ItemCodex.ItemTypes._Hat_Fish)) || ((xView.xEquipment.xHatStyle != null && (xView.xEquipment.xHatStyle.enItemType == ItemCodex.ItemTypes._Hat_AnglerFish || xView.xEquipment.xHatStyle.enItemType == ItemCodex.ItemTypes._Hat_Fish))))
                    {
                        float fDistanceFromMe = Vector2.Distance(xView.xEntity.xTransform.v2Pos, xOwner.xTransform.v2Pos);

                        // Players within 30 units are ignored, so the cat does not retarget
                        // someone it is already beside. The idle search in OnUpdate uses 25
                        // instead.
                        if (fDistanceFromMe > 30)
                        {
                            if (fDistanceFromMe < fClosestHat)
                            {
                                xBestPlayer = xView.xEntity;
                                fClosestHat = fDistanceFromMe;
                                
                            }
                        }
                    }
                }

                if (xBestPlayer != null)
                {
                    // If no side position is found, the old target is restored and the state is
                    // left as it was, so the cat keeps walking to where it was already heading.
                    Vector2 v2PreviousTarget = v2TargetPos;
                    ChoseSidePosition(xBestPlayer.xTransform.v2Pos);

                    if (v2TargetPos == Vector2.Zero)
                    {
                        v2TargetPos = v2PreviousTarget;
                    }
                    else
                    {
                        SendClientInstruction(3, v2TargetPos.X, v2TargetPos.Y);


                        enCurrentAction = Action.GoForHatWielder;


                        iCounter = 0;

                        if (!bHasShownHappyFace)
                        {
                            bHasShownHappyFace = true;
                            SortedAnimated foundsomething = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Cute, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                            foundsomething.xRenderComponent.v2OffsetRenderPos = new Vector2(10, -21);
                            foundsomething.xRenderComponent.xTransform = xOwner.xTransform;
                        }

                        // Animations 0 and 1 lead to the 2/3 pair. Any other active animation
                        // leads to the 10/11 pair.
                        if (xOwner.xRenderComponent.iActiveAnimation < 2)
                        {
                            if (v2TargetPos.X >= xOwner.xTransform.v2Pos.X)
                            {
                                xOwner.xRenderComponent.SwitchAnimation(2);
                            }
                            else
                            {
                                xOwner.xRenderComponent.SwitchAnimation(3);
                            }
                        }
                        else
                        {
                            if (v2TargetPos.X >= xOwner.xTransform.v2Pos.X)
                            {
                                xOwner.xRenderComponent.SwitchAnimation(10);
                            }
                            else
                            {
                                xOwner.xRenderComponent.SwitchAnimation(11);
                            }
                        }
                    }
                }
                else
                {
                    if (xOwner.byAnimationDirection == 1)
                    {
                        xOwner.xRenderComponent.SwitchAnimation(18);
                    }
                    else
                    {
                        xOwner.xRenderComponent.SwitchAnimation(19);
                    }
                    SendClientInstruction(1); // The cat is "chillin"
                    enCurrentAction = Action.Chillin;
                    // Chillin returns early while the counter is negative, so the server waits 60
                    // updates before its next search.
                    iCounter = -60;
                }

            }

            // Every non-idle outcome starts its new state from count 0. The Sandie path has
            // already returned, and SeesSandie resets the counter itself.
            if (enCurrentAction != Action.Chillin) iCounter = 0;
        }

        public override void OnUpdate()
        {
            // An inactive behaviour does nothing, not even counting.
            if (!bActive) return;

            // Incremented before the death check, so the counter keeps rising while the cat is
            // dying.
            iCounter += 1;

            if (bGonnaDie) return;

            if (xFishToEat != null)
            {
                xFishToEat.UpdatePosition();
            }

            if (enCurrentAction == Action.Chillin)
            {
                // Clients never search while idle. They wait for instructions 0 or 3 from the
                // server.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    return;
                }

                if (iCounter < 0)
                {
                    return;
                }

                // Unlike MakeDecision, the idle search uses the 2/3 animation pair when a fish is
                // found.
                FindFish();

                if (xFishToEat != null)
                {
                    Program.game.dixItemList.Remove(xFishToEat.iID);
                    SendClientInstruction(0 , xFishToEat.iID, v2TargetPos.X, v2TargetPos.Y);

                    enCurrentAction = Action.GoForFish;
                    iCounter = 0;

                    if (!bHasShownHappyFace)
                    {
                        bHasShownHappyFace = true;
                        SortedAnimated foundsomething = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Cute, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        foundsomething.xRenderComponent.v2OffsetRenderPos = new Vector2(10, -21);
                        foundsomething.xRenderComponent.xTransform = xOwner.xTransform;
                    }

                    if (v2TargetPos.X >= xOwner.xTransform.v2Pos.X)
                    {
                        xOwner.xRenderComponent.SwitchAnimation(2);
                    }
                    else
                    {
                        xOwner.xRenderComponent.SwitchAnimation(3);
                    }
                }
                else
                {
                    IEntity xBestPlayer = null;
                    float fClosestHat = 80.0f;

                    foreach (PlayerView xView in Program.game.dixPlayers.Values)
                    {
                        if ((xView.xEquipment.xHat != null && (xView.xEquipment.xHat.enItemType == ItemCodex.ItemTypes._Hat_AnglerFish || xView.xEquipment.xHat.enItemType == ItemCodex.ItemTypes._Hat_Fish)) || ((xView.xEquipment.xHatStyle != null && (xView.xEquipment.xHatStyle.enItemType == ItemCodex.ItemTypes._Hat_AnglerFish || xView.xEquipment.xHatStyle.enItemType == ItemCodex.ItemTypes._Hat_Fish))))
                        {
                            float fDistanceFromMe = Vector2.Distance(xView.xEntity.xTransform.v2Pos, xOwner.xTransform.v2Pos);

                            // Minimum distance 25 here, against 30 in MakeDecision.
                            if (fDistanceFromMe > 25)
                            {
                                if (fDistanceFromMe < fClosestHat)
                                {
                                    xBestPlayer = xView.xEntity;
                                    fClosestHat = fDistanceFromMe;
                                    
                                }
                            }
                        }
                    }

                    if (xBestPlayer != null)
                    {
                        ChoseSidePosition(xBestPlayer.xTransform.v2Pos);

                        // On failure the state stays Chillin and the counter is not pushed
                        // negative, so the search runs again on the next update.
                        if (v2TargetPos != Vector2.Zero)
                        {
                            SendClientInstruction(3, v2TargetPos.X, v2TargetPos.Y);

                            enCurrentAction = Action.GoForHatWielder;

                            iCounter = 0;

                            if (!bHasShownHappyFace)
                            {
                                bHasShownHappyFace = true;
                                SortedAnimated foundsomething = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Cute, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                                foundsomething.xRenderComponent.v2OffsetRenderPos = new Vector2(10, -21);
                                foundsomething.xRenderComponent.xTransform = xOwner.xTransform;
                            }
                            
                            if (v2TargetPos.X >= xOwner.xTransform.v2Pos.X)
                            {
                                xOwner.xRenderComponent.SwitchAnimation(2);
                            }
                            else
                            {
                                xOwner.xRenderComponent.SwitchAnimation(3);
                            }
                        }
                    }
                    else //Chillin'
                    {
                        // A 20-update cooldown before searching again.
                        iCounter = -20;
                    }
                }
            }
            else if (enCurrentAction == Action.GoForFish)
            {
                // Walking is held until the active animation lies in 10–11, as
                // Utility.IsWithinRange judges it. Until then the cat stands still in this state.
                if (!Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 10, 11)) return;


                Vector2 v2DirectionVector = Utility.Normalize(v2TargetPos - xOwner.xTransform.v2Pos);

                // Moves fMovementSpeed units per update and snaps onto the target once it is
                // within one step, so the cat never overshoots. Example: speed 2, remaining
                // distance 1.5, so the cat lands exactly on the target and starts eating.
                if (Vector2.Distance(xOwner.xTransform.v2Pos, v2TargetPos) > xOwner.xBaseStats.fMovementSpeed)
                {
                    xOwner.xTransform.v2Pos += v2DirectionVector * xOwner.xBaseStats.fMovementSpeed;
                }
                else
                {
                    xOwner.xTransform.v2Pos = v2TargetPos;
                    enCurrentAction = Action.EatingFish;
                    iCounter = 0;

                    // Faces the fish: animation 12 when the fish lies at a greater X than the cat,
                    // otherwise 13.
                    if (xOwner.xTransform.v2Pos.X < xFishToEat.xRenderComponent.xTransform.v2Pos.X)
                    {
                        xOwner.xRenderComponent.SwitchAnimation(12);
                    }
                    else
                    {
                        xOwner.xRenderComponent.SwitchAnimation(13);
                    }
                }
            }
            else if (enCurrentAction == Action.GoForHatWielder)
            {
                if (!Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 10, 11)) return;

                Vector2 v2DirectionVector = Utility.Normalize(v2TargetPos - xOwner.xTransform.v2Pos);

                // Every 20 counts the server decides again, so the target tracks a moving player.
                // The direction vector above was computed before this call, so a new target bends
                // the path only from the next update.
                if (iCounter % 20 == 0 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) MakeDecision(); 

                if (Vector2.Distance(xOwner.xTransform.v2Pos, v2TargetPos) > xOwner.xBaseStats.fMovementSpeed)
                {
                    xOwner.xTransform.v2Pos += v2DirectionVector * xOwner.xBaseStats.fMovementSpeed;
                }
                else
                {
                    xOwner.xTransform.v2Pos = v2TargetPos;

                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) MakeDecision();
                }
            }
            else if (enCurrentAction == Action.EatingFish)
            {
                // At count 84 both peers play the sound and pickup effect, stop drawing the fish
                // and drop the reference.
                if (iCounter == 84)
                {
                    Program.game.xSoundSystem.PlayCue("Plate_StepOff", xFishToEat.xRenderComponent.xTransform.v2Pos);

                    Program.game._EffectMaster_AddEffect(new SortedAnimated(xFishToEat.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._GUIEffects_ItemPickup, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xFishToEat.xRenderComponent.Unregister();
                    xFishToEat = null;
                }

                // At count 96 only the server chooses what to do next. It follows MakeDecision's
                // order but has no hat-wearer search, so finding no fish means chilling.
                if (iCounter == 96)
                {
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        List<Rectangle> xRectList = new List<Rectangle>();

                        xRectList.Add(new Rectangle(843, 780, 126, 36));
                        xRectList.Add(new Rectangle(917, 737, 45, 48));
                        xRectList.Add(new Rectangle(985, 742, 41, 85));
                        xRectList.Add(new Rectangle(884, 799, 162, 63));
                        bool bContinue = false;

                        foreach (Rectangle xRect in xRectList)
                        {
                            if (xRect.Contains(Utility.Vector2ToPoint(xOwner.xTransform.v2Pos)))
                            {
                                bContinue = true;
                            }
                        }

                        if (bContinue)
                        {
                            SeesSandie();
                            return;
                        }

                        FindFish();

                        if (xFishToEat != null)
                        {
                            Program.game.dixItemList.Remove(xFishToEat.iID);

                            SendClientInstruction(0, xFishToEat.iID, v2TargetPos.X, v2TargetPos.Y);

                            enCurrentAction = Action.GoForFish;
                            iCounter = 0;

                            if (v2TargetPos.X >= xOwner.xTransform.v2Pos.X)
                            {
                                xOwner.xRenderComponent.SwitchAnimation(16);
                            }
                            else
                            {
                                xOwner.xRenderComponent.SwitchAnimation(17);
                            }
                        }
                        else
                        {
                            if (xOwner.byAnimationDirection == 1)
                            {
                                xOwner.xRenderComponent.SwitchAnimation(18);
                            }
                            else
                            {
                                xOwner.xRenderComponent.SwitchAnimation(19);
                            }
                            SendClientInstruction(1); // The cat is "chillin"
                            enCurrentAction = Action.Chillin;
                            iCounter = -60;
                        }

                        if (enCurrentAction != Action.Chillin) iCounter = 0;
                    }
                }
            }
            else if (enCurrentAction == Action.GoToSandie)
            {
                // Same step-and-snap walk as the other moving states. On arrival the cat enters
                // Done, which has no update branch, so it stays there.
                if (!Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 10, 11)) return;

                Vector2 v2DirectionVector = Utility.Normalize(v2TargetPos - xOwner.xTransform.v2Pos);

                if (Vector2.Distance(xOwner.xTransform.v2Pos, v2TargetPos) > xOwner.xBaseStats.fMovementSpeed)
                {
                    xOwner.xTransform.v2Pos += v2DirectionVector * xOwner.xBaseStats.fMovementSpeed;
                }
                else
                {
                    xOwner.xTransform.v2Pos = v2TargetPos;

                    enCurrentAction = Action.Done;
                    iCounter = 0;

                    xOwner.xRenderComponent.SwitchAnimation(4);

                    // Only a non-client fires the trigger event, so it is raised once rather than
                    // on every peer.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID._SideQuest_Desert_Vanjie_CatFoundSandie);
                }
            }

            // Reached only when no branch returned early. It copies the local position into
            // v2ServerPos on every such update.
            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }
    }
}
