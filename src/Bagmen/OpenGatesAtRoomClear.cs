/*
 * Keeps the blockade effects and colliders that seal a roguelike room, and releases them when the
 * room is cleared. Update runs each frame: it counts frames spent while the room is closed,
 * revives dead players on the server once the room is open, and pulls items toward the local
 * player after a clear. It also closes blockade effects one at a time before zoning is allowed
 * again. OpenBlockades, called directly or through OnInstruction, does the one-time clear work,
 * guarded by bOpened. Its first increment of iOpenCounter starts the staggered closing in Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework;
using Quests;

namespace Bagmen
{
    public class OpenGatesAtRoomClear : Bagman
    {
        public bool bOpened = false;

        public bool bThingsAwarded = false;


        public bool bFailed = false;

        public Vector2 v2PinSpawnOverride = Vector2.Zero;

        public bool bLoodHatchedInRoom = false;
        public ItemCodex.ItemTypes enSpawnedLood = ItemCodex.ItemTypes.None;

        public List<EnemyCodex.EnemyTypes> lenCardQueue = new List<EnemyCodex.EnemyTypes>();

        // enemies
        public List<Enemy> lxEnemies = new List<Enemy>();
        public List<DynamicEnvironment> lxDynamic = new List<DynamicEnvironment>();

        public List<SortedAnimated> lxBlockadeEffects = new List<SortedAnimated>();
        public List<Collider> lcolColliders = new List<Collider>();

        public int iTimeInRoom = 0;

        public int iParTime = 0;

        public int iCounter = 0;
        protected int iTimeSinceClear = 0;

        public int iOpenCounter = 0;

        public OpenGatesAtRoomClear()
        {
            // A room already marked completed starts opened, so OpenBlockades returns at once and
            // the clear work is not repeated on a revisit.
            bOpened = Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted;
        }

        public void AttachEnemy(Enemy xEn)
        {
            lxEnemies.Add(xEn);
        }

        public void AttachDynamic(DynamicEnvironment xEn)
        {
            lxDynamic.Add(xEn);
        }

        public void AddBlockadeEffect(SortedAnimated add)
        {
            this.lxBlockadeEffects.Add(add);
        }

        public void AddCollider(Collider add)
        {
            this.lcolColliders.Add(add);

            // The collider is tagged with the RoomOpenBlock layer before it is registered, and
            // OpenBlockades unregisters every collider kept in lcolColliders.
            add.ibitLayers = Utility.AddIntFlag(add.ibitLayers, (int)ColliderLayer.RoomOpenBlock);
            Program.game.xCollisionMaster.RegisterStaticCollider(add);
        }

        public override void Update()
        {


           
            // While this quest is active, the first value of its first objective goes up by one on
            // every Update call, so it counts frames spent in rooms that use this gate.
            if(Program.game.xGlobalData.WorldRelevantData.enActiveQuest == QuestCodex.QuestID._RogueLikeQuest_ButterflyCatcher)
            {
                var q = Program.game.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._RogueLikeQuest_ButterflyCatcher);

                if(q != null)
                {
                    q.lxObjectives[0].liAlterableValues[0]++;
                }
            }


            // Only the server revives players, and only once the room is open and the game is in
            // the InGame state. Each dead player is passed as both target and reviver, then loses
            // its combat collider group, as all players do in OpenBlockades.
            if (this.bOpened && Program.game.xStateMaster.enGameState == StateMaster.GameStates.InGame && CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                foreach (PlayerView xView in Program.game.dixPlayers.Values)
                {
                    if (xView.xViewStats.bIsDead)
                    {
                        Program.game.__Player_CombatRevivePlayerServerLogic(xView, xView);
                        xView.xEntity.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                    }
                }
            }

            // Zero means the counting is off. Once it is positive it grows by one each frame.
            if(iTimeSinceClear > 0)
            {
                iTimeSinceClear++;

                // Without a lood hatched in the room, items are first forced at frame 60. With
                // one, frame 60 fails the check that the count is above 60, so the first forcing
                // comes at frame 120. After that it repeats every 60 frames.
                if(bLoodHatchedInRoom == false || iTimeSinceClear > 60) // lood must force the item to be takeable
                {
                    if(iTimeSinceClear % 60 == 0)
                    {
                        foreach (Item xItem in Program.game.dixLocalItemList.Values)
                        {
                            xItem.xForcedGravityToPlayer = Program.game.xLocalPlayer;
                            xItem.bTakeAble = true;
                            // Items with iDenyGravity of 100 or more keep that value, and lower
                            // values are cleared.
                            if (xItem.iDenyGravity < 100)
                            {
                                xItem.iDenyGravity = 0;
                            }
                        }
                    }
                }
            }

            // Frames are counted only while closed. OpenBlockades adds this total to the gold
            // bonus time, and its debug message divides by 60 to show seconds.
            if (this.bOpened == false)
            {
                iTimeInRoom++;
            }

            // The counter runs from 1 after opening. On each even value the first remaining
            // blockade effect plays its close animation and is dropped from the list. With three
            // effects this happens at counts 2, 4 and 6. Once the list is empty, the first even
            // count at 60 or above turns zoning back on and resets the counter to 0.
            if (this.iOpenCounter > 0)
            {
                iOpenCounter++;

                if(iOpenCounter % 2 ==0)
                {
                    if (this.lxBlockadeEffects.Count > 0)
                    {
                        this.lxBlockadeEffects[0].xRenderComponent.AsAnimated().SwitchAnimation((ushort)SortedAnimated.RegularAnimations.LeftRight_Close, Animation.CancelOptions.IgnoreIfPlaying);
                        this.lxBlockadeEffects.RemoveAt(0);
                    }
                    else
                    {
                        if (iOpenCounter >= 60)
                        {
                            Program.game.xLevelMaster.xZoningHelper.bDisallowZoning = false;
                            iOpenCounter = 0;
                        }
                    }
                }
            }
        }

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            // Only the OpenBlockades command is handled; other instruction IDs and parameters are
            // ignored.
            if (byInstructionID == BagmanCodex.EventTriggerCommands.OpenBlockades)
            {
                OpenBlockades();
            }
        }

        public void OpenBlockades()
        {
            if (this.bOpened)
            {
                return;
            }

            // bHighScoreBeatMessageSaid makes the high-score chat appear at most once per run.
            if (CAS.RogueLikeSession.bHighScoreBeatMessageSaid == false && CAS.RogueLikeSession.iScore > CAS.RogueLikeSession.iHighScoreOnRunStart && CAS.RogueLikeSession.iHighScoreOnRunStart > 10000 )
                // without prefilling (options disabled) - the highscore would be beat on the first room completion
            {
                CAS.RogueLikeSession.bHighScoreBeatMessageSaid = true;

                Program.game._RogueLike_TryShowTrunkChat(new List<string>() { "TrunkBubbleHighScoreBeat01", "TrunkBubbleHighScoreBeat02", "TrunkBubbleHighScoreBeat03", "TrunkBubbleHighScoreBeat04", "TrunkBubbleHighScoreBeat05", "TrunkBubbleHighScoreBeat06", "TrunkBubbleHighScoreBeat07" }, 0, true, "HiScB", true, 30);
            }


            // post boss fights
            if (!(this is OpenGatesAtEnemyClear))
            {

                // Frames from this room are added to the session total that feeds the gold bonus.
                Program.game.xGameSessionData.xRogueLikeSession.iActiveTimeForGoldBonus += this.iTimeInRoom;

                if (CAS.DebugAssert(true))
                {
                    CAS.AddChatMessage("Seconds added to gold: " + (iTimeInRoom / 60));
                }

                // The SucPhoto flag is removed before its event fires, so a single flag triggers
                // the event once.
                if (Program.game.xGameSessionData.hsActiveStringFlags.Contains("SucPhoto"))
                {
                    Program.game.xGameSessionData.hsActiveStringFlags.Remove("SucPhoto");
                    Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID._Event_SuccessfulPhoto);
                }
            }

            // Queued enemy types go to a ShowCardQueue watcher, and then the list is emptied.
            if (lenCardQueue.Count > 0)
            {
                Program.game._EntityMaster_AddWatcher(new Watchers.ShowCardQueue(lenCardQueue), true);
                lenCardQueue.Clear();
            }
           
            Program.game.xGlobalData.xLocalRoguelikeData.xStats.iRoomsCleared++;

            // The flag is set after the score and stats work above, so a second call stops at the
            // guard at the top.
            bOpened = true;

            // This moves the counter from 0 to 1, which starts the staggered closing in Update.
            this.iOpenCounter++;

            foreach (PlayerView xView in Program.game.dixPlayers.Values)
            {
                xView.xEntity.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                _Spells_AcidInstance.RemoveAcidInstanceFromActor(xView.xEntity);
                _Spells_BurnInstance.RemoveBurnInstanceFromActor(xView.xEntity);
            }

            // Other challenge bagmen found in the room are told that it opened, with instruction
            // code 1 or 101 according to their type.
            Bagman bag = null;

            bag = Program.game._EntityMaster_GetBagmanOfType<SpawnWindsinRoguelikBagman>();
            if (bag != null)
            {
                bag.OnInstruction(1);
            }

            bag = Program.game._EntityMaster_GetBagmanOfType<RogueToyTrainChallenge>();
            if (bag != null)
            {
                bag.OnInstruction(101);
            }

            bag = Program.game._EntityMaster_GetBagmanOfType<ToyFactoryFallingBombsBagman>();
            if (bag != null)
            {
                bag.OnInstruction(101);
            }

            bag = Program.game._EntityMaster_GetBagmanOfType<IceMazeChallengeBagman>();
            if (bag != null)
            {
                bag.OnInstruction(1);
            }

            foreach(Collider col in this.lcolColliders)
            {
                Program.game.xCollisionMaster.UnregisterCollider(col);
            }


            // If the player somehow manaages to not get the bloom window
            foreach (Enemy e in Program.game.dixEnemyList.Values)
            {
                if (e.enType == EnemyCodex.EnemyTypes.MtBloom_CrystalBeetleRed)
                {
                    Program.game._Enemy_TakeArbitraryDamage(e, 1, 4, new AttackPhase(this));
                }
            }

            foreach (DynamicEnvironment ko in Program.game.xEntityMaster.dixDynamicEnvironment.Values)
            {
                // The thorn check compares enum values, so every object type whose value lies
                // between the two named thorn types, both ends included, is destroyed. The ice
                // mice thorns are checked separately below.
                if (
                    ( (ushort)(ko.enType) >=(ushort)DynamicEnvironmentCodex.ObjectTypes.DamagingThorn_Electric_Auto && (ushort)(ko.enType) <= (ushort)DynamicEnvironmentCodex.ObjectTypes.DamagingThorn_Ice_Delayed)
                    )
                {
                    (ko as DamagingCrateArchetype).Destroy();
                }

                if (ko.enType == DynamicEnvironmentCodex.ObjectTypes.DamagingThorn_IceMice_AutoDelayed ||
                    ko.enType == DynamicEnvironmentCodex.ObjectTypes.DamagingThorn_IceMice_Delayed)
                {
                    (ko as DamagingCrateArchetype).Destroy();
                }

                if (ko.enType == DynamicEnvironmentCodex.ObjectTypes.Puzzlish_TaiMing_MonkeyThrowThing_BouncingBarrel)
                {
                    (ko as MonkeyThrowThing_BouncingBarrel).Destroy();
                }

                if (ko.enType == DynamicEnvironmentCodex.ObjectTypes.Puzzlish_TaiMing_MonkeyThrowThing_BouncingBarrel_Metal)
                {
                    (ko as MonkeyThrowThing_BouncingBarrel).MetalBreak();
                }

                // Ice clouds get a counter 30 below their iDeath value and slow slimes get one 60
                // below.
                if (ko.enType == DynamicEnvironmentCodex.ObjectTypes.CloudEffect_Ice)
                {
                    (ko as SlipperySurface).iCounter = (ko as SlipperySurface).iDeath - 30;
                }

                if (ko is SlowSlime)
                {
                    (ko as SlowSlime).iCounter = (ko as SlowSlime).iDeath - 60;
                }

                if(ko is RocketLauncher)
                {
                    (ko as RocketLauncher).ShutDown();
                }
            }

            foreach(ISpellInstance inst in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
            {
                if (inst is _EnemySpells_GasCloud)
                {
                    inst.bToBeDestroyed = true;
                }

                // Gas clouds are flagged for destruction on every role, but bird swarms are told
                // to die only when this side is not a client.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    if (inst is _EnemySpells_BirdSwarm)
                    {
                        (inst as _EnemySpells_BirdSwarm).SetToDie(true);
                    }
                }
            }
        }

      
    }
}
