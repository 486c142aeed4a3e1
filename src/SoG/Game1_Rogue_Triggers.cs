/*
 * Roguelike-mode helpers on Game1, all reading or writing the shared session in
 * xGameSessionData.xRogueLikeSession. They build Pillar Mountain start-room blockades and random
 * ground decoration, and apply and broadcast the time-shift crystal, which rewinds the run to a
 * stored floor snapshot. They also accumulate run score with a parallel checksum, price owned
 * Arcadia rewards in gold, and compute the game-over gold bonus while advancing hatching eggs. The
 * rest apply starting perks, scale challenge timers, and pick perk icons. Where the server must
 * inform clients, it builds a Custom network message whose first two bytes select the case and
 * sends it reliable-ordered on StateStuff_4.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Steamworks;




namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Sets the position of a blockade relative to a Pillar Mountain start room position
        /// </summary>
        public void _RogueLike_PillarMountainStartRoomRocks(int iVariant)
        {
            // Only values 0 to 3 place anything; any other variant returns without a collider or
            // effects. Each variant registers one static box collider, which blocks movement, and
            // five animated rocks, which are only visual. The rocks are spaced 17 pixels apart
            // horizontally, for example 282, 299, 316, 333 and 350 in variant 0.
            if (iVariant == 0)
            {
                // Rectangle takes x, y, width, height, so this box spans x 273 to 357 and y 260 to
                // 349. That covers the rock row drawn from x 282 to 350 just below.
                Program.game.xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(273, 260, 84, 89)));
                // The blockade animation is looked up from the session's current region, so the
                // same layout takes that region's look. The effects are added unregistered and
                // with a NotLoaded region, not tied to a particular world region.
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(282, 265), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(299, 263), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(316, 267), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(333, 262), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(350, 267), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            }
            else if (iVariant == 1)
            {
                // Variant 1 spans x 267 to 358 and y 284 to 388 around rocks drawn from x 278 to
                // 346.
                Program.game.xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(267, 284, 91, 104)));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(278, 296), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(295, 294), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(312, 298), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(329, 292), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(346, 296), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            }
            else if (iVariant == 2)
            {
                // Variant 2 sits further right and taller, spanning x 322 to 414 and y 233 to 364
                // around rocks from x 335 to 403.
                Program.game.xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(322, 233, 92, 131)));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(335, 238), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(352, 242), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(369, 238), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(386, 243), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(403, 245), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            }
            else if (iVariant == 3)
            {
                // Variant 3 spans x 300 to 390 and y 237 to 360 around rocks from x 311 to 379.
                Program.game.xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(300, 237, 90, 123)));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(311, 247), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(328, 245), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(345, 250), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(362, 247), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                _EffectMaster_AddEffect(new SortedAnimated(new Vector2(379, 243), RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion),
                                                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            }
        }
        /// <summary>
        /// Places one decoration sprite at v2Pos. Each call takes two values from the shared
        /// randLevelLoadStuff generator, one for the sprite and one for the flip, so adding,
        /// removing or reordering calls shifts the values every later user of that generator
        /// receives.
        /// </summary>
        public void _RogueLike_PillarMountainAddGroundDeco(Vector2 v2Pos)
        {
            // Next(15) yields 0 to 14 with equal chance. Values 0 to 7 pick flower01 to flower08,
            // 8 to 13 pick grass01 to grass06, and only 14 reaches the final else.
            int iType = RogueLikeMode.randLevelLoadStuff.Next(15);
            // Every branch below assigns a name, so this empty start value is never used in the
            // path.
            string sName = "";
            if (iType == 0)
            {
                sName = "flower01";
            }
            else if (iType == 1)
            {
                sName = "flower02";
            }
            else if (iType == 2)
            {
                sName = "flower03";
            }
            else if (iType == 3)
            {
                sName = "flower04";
            }
            else if (iType == 4)
            {
                sName = "flower05";
            }
            else if (iType == 5)
            {
                sName = "flower06";
            }
            else if (iType == 6)
            {
                sName = "flower07";
            }
            else if (iType == 7)
            {
                sName = "flower08";
            }
            else if (iType == 8)
            {
                sName = "grass01";
            }
            else if (iType == 9)
            {
                sName = "grass02";
            }
            else if (iType == 10)
            {
                sName = "grass03";
            }
            else if (iType == 11)
            {
                sName = "grass04";
            }
            else if (iType == 12)
            {
                sName = "grass05";
            }
            else if (iType == 13)
            {
                sName = "grass06";
            }
            else
            {
                sName = "grass07";
            }
            // The asset path is the fixed decoration folder plus the chosen name, loaded through
            // the region content manager. The transform places it at the given position.
            StaticRenderComponent xNew = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Pillar Mountains/decoration/" + sName), new TransformComponent(v2Pos));
            // A second draw flips the sprite horizontally about half the time, so fifteen textures
            // give thirty looks.
            xNew.enSpriteEffect = (RogueLikeMode.randLevelLoadStuff.Next(2) == 0) ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
            // The sprite is registered below the sorted layer, so it draws under sorted entities.
            xRenderMaster.RegisterBelowSorted(xNew);
        }

        /// <summary>
        /// Starts the crystal's visual watcher and sets the session flag bJustUsedTimeShiftCrystal.
        /// Only the server then notifies the others, with the bytes 32 then 0.
        /// _RogueLike_ActivateTimeshiftCrystal sends 32 then 1, so the second byte tells the two
        /// steps apart.
        /// </summary>
        public void _RogueLike_CreateTimeCrystalEffect()
        {
            _EntityMaster_AddWatcher(new Watchers.TimeShiftCrystalEffect(), true);
            xGameSessionData.xRogueLikeSession.bJustUsedTimeShiftCrystal = true;
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                var xMsg = _Network_CreateMessage(NetworkMessageType.Custom, true);
                xMsg.Write((byte)32);
                xMsg.Write((byte)0);
                _Network_SendMessage(xMsg, SequenceChannel.StateStuff_4, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
            }
        }
        /// <summary>
        /// Resets everything to a snapshot some floors back. 
        /// Everything that changed during the floors is reverted. 
        /// Only exception is story-relevant events for the world state.
        /// </summary>
        public void _RogueLike_ActivateTimeshiftCrystal()
        {
            // The floor hash from before the rewind is kept in the session field, which the reset
            // below does not overwrite.
            xGameSessionData.xRogueLikeSession.iSavedHashBeforeTimeCrystal = xGameSessionData.xRogueLikeSession.iCurrentFloorHash;
            //Revive players that are dead and reset spell effects
            foreach (PlayerView xView in dixPlayers.Values)
            {
                _Player_GameoverRevivePlayer(xView);
                xView.xEntity.deniSpellsActiveOnDeath.Clear();
                xView.xEntity.xRenderComponent.ClearEffect();
                xView.xEntity.iDeathLoop = 0;
                xView.xViewStats.denfHPOfSummons[SpellCodex.SpellTypes.Necromancer_RaiseSkeleton] = 1.0f;
                xView.xEntity.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
            }
            // These values are captured now because NewSession below resets the session. They are
            // written back after the snapshot restore, so they survive the rewind.
            Quests.QuestCodex.QuestID enQuestWhenStarting = xGlobalData.WorldRelevantData.enActiveQuest;
            GameSessionData.RogueLikeSession.BishopRunChallenges enBishopWhenStarting = xGameSessionData.xRogueLikeSession.enBishopChallengeActive;

            GlobalData.RogueLikePersistentData.HighScoreMetaData metaData = xGameSessionData.xRogueLikeSession.xCurrentRunMetaData;

            bool bHighscoreBeat = xGameSessionData.xRogueLikeSession.bHighScoreBeatMessageSaid;
            bool bMetBossOnFloor = xGameSessionData.xRogueLikeSession.bMetBossOnFloor;
            bool bWasInReplay = xGameSessionData.xRogueLikeSession.bInReplay;
            bool bQuestCompletedBefore = xGameSessionData.xRogueLikeSession.bQuestCompletedDuringRun;
            // This floor number drives both the replay loop and the snapshot lookup below.
            int iSavedFloor = xGameSessionData.xRogueLikeSession.iCurrentFloor;
            //Use the Quest that the players had at the start of the run for the reverted version.
            //If the players do time travel they will choose a different quest on the way out.
            xGlobalData.WorldRelevantData.enActiveQuest = xGameSessionData.xRogueLikeSession.enQuestAtRunStart;

            // NewSession must run before the seeds are copied in. Otherwise the fresh session
            // would generate its own seeds and the replayed floors would not match the snapshot.
            xGameSessionData.xRogueLikeSession.NewSession();
            //At this point, the session was reset (thus regenerating floor layout, item set, etc).
            //Now get that snapshot that we saved.
            xGameSessionData.xRogueLikeSession.liFloorSeeds = xGameSessionData.xRogueLikeSession.xSnapShots.liFloorSeeds.ToList();
            //This simulates the floors leading up to the saved one, recreating those so that we can then reset the progress to a certain floor
            for (int i = 1; i < (iSavedFloor); i++)
            {
                xGameSessionData.xRogueLikeSession.NextFloor();
            }
            //Bosses and challenge rooms were created now, but may not have been defeated or cleared. This clears them
            xGameSessionData.xRogueLikeSession.lenEncounteredBosses.Clear();
            xGameSessionData.xRogueLikeSession.lenEncounteredChallenges.Clear();
            //Restore the floor here
            xGameSessionData.xRogueLikeSession.xSnapShots.dixFloorSnapshots[iSavedFloor].RestoreSnapshot(xGameSessionData.xRogueLikeSession);

            if (xLocalPlayer.xViewStats.iTalentPoints > 0 || xLocalPlayer.xViewStats.iSkillPointsSilver > 0)
            {
                xLocalPlayer.xGUIStuff.iQuickLevelGo = 1;
                xLocalPlayer.xGUIStuff.bCanQuickLevel = true;
            }
            // The crystal is spent: the session flag is cleared and the inventory count is forced
            // to 0, whatever amount the restore brought back.
            xGameSessionData.xRogueLikeSession.bHasTimeShiftCrystal = false;
            // bInReplay and the following fields are written back from the captured copies,
            // overriding whatever NewSession or the snapshot set.
            xGameSessionData.xRogueLikeSession.bInReplay = bWasInReplay;
            xLocalPlayer.xInventory.SetItemAmount(ItemCodex.ItemTypes._KeyItem_TimeshiftCrystal, 0);
            // The active quest set to the run-start quest before NewSession is now switched back
            // to the quest held when the crystal was used.
            xGlobalData.WorldRelevantData.enActiveQuest = enQuestWhenStarting;
            xGameSessionData.xRogueLikeSession.enBishopChallengeActive = enBishopWhenStarting;
            xGameSessionData.xRogueLikeSession.bQuestCompletedDuringRun = bQuestCompletedBefore;
            xGameSessionData.xRogueLikeSession.bMetBossOnFloor = bMetBossOnFloor;
            xGameSessionData.xRogueLikeSession.bHighScoreBeatMessageSaid = bHighscoreBeat;

            // Quick-level state ends cleared and the level-up reminder is set to -1 after every
            // rewind.
            xLocalPlayer.xGUIStuff.bCanQuickLevel = false;
            xLocalPlayer.xGUIStuff.iQuickLevelGo = 0;
            xLocalPlayer.xGUIStuff.iLevelUpReminder = -1;

            // The checksum built up in the rebuilt metadata is read first and then put into the
            // metadata captured before the reset. Everything else in that metadata reverts to the
            // captured values.
            int iHash = xGameSessionData.xRogueLikeSession.xCurrentRunMetaData.chk_scoreChecksum;
            xGameSessionData.xRogueLikeSession.xCurrentRunMetaData = metaData;
            xGameSessionData.xRogueLikeSession.xCurrentRunMetaData.chk_scoreChecksum = iHash;
            // Only the server tells the others that the rewind ran.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                var xMsg = _Network_CreateMessage(NetworkMessageType.Custom, true);
                xMsg.Write((byte)32);
                xMsg.Write((byte)1);
                _Network_SendMessage(xMsg, SequenceChannel.StateStuff_4, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
            }
            // The level switch to RogueLike_NewFloor happens here only when exactly one player is
            // in dixPlayers. With more players this method does not switch levels.
            if (dixPlayers.Count == 1)
            {
                Program.game._Level_PrepareSwitchAuto(LevelBlueprint.GetBlueprint(Level.ZoneEnum.RogueLike_NewFloor), 3, Level.ZoneEnum.RogueLike_NewFloor);
            }
        }
        /// <summary>
        /// Uses an empty reason, which still adds score but never makes a display entry.
        /// </summary>
        public void _RogueLike_AddScore(int iScore)
        { 
            _RogueLike_AddScore(iScore, "");
        }
        public void _RogueLike_AddScore(int iScore, string sReason)
        {
            // Score is ignored outside RogueLike game mode and in the RogueLike_NewArcadia zone;
            // such calls change nothing.
            if (xStateMaster.enGameMode != SoG.StateMaster.GameModes.RogueLike)
            {
                return;
            }
            if (xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_NewArcadia)
            {
                return;
            }

            // These three reasons return before anything is counted. They do not increase
            // ui16ScoreTriggers, the score or the checksum.
            if ((sReason == "Item") || (sReason == "Coin") || (sReason == "Card"))
            {
                return;
            }

            // In debug builds with the ArcadeRun flag, each accepted award is logged with its raw
            // amount, before any scaling.
            if (CAS.DebugAssert(true) && CAS.IsDebugFlagSet_Release("ArcadeRun"))
            {
                Log.AddLine(sReason + ": " + iScore);
            }
            // The trigger counter goes up once per accepted call, before scaling. A call whose
            // amount rounds down to 0 still counts.
            xGameSessionData.xRogueLikeSession.xCurrentRunMetaData.ui16ScoreTriggers++;
            if (xGameSessionData.xRogueLikeSession.bForceSeed == true)
            {
                // Runs with a forced seed keep a tenth, using integer division, so 95 becomes 9
                // and anything under 10 becomes 0.
                iScore = iScore / 10;
            }
            // The multiplier result is truncated toward zero. For example, 250 with a forced seed
            // becomes 25, and with a multiplier of 1.2 it becomes 30.
            iScore = (int)(iScore * xGameSessionData.xRogueLikeSession.fScoreMultiplierInRun);
            xGameSessionData.xRogueLikeSession.iScore += iScore;
            // The checksum grows by three times the final amount. For the 30 above it grows by 90,
            // so it moves in step with iScore.
            xGameSessionData.xRogueLikeSession.xCurrentRunMetaData.chk_scoreChecksum += iScore * 3;


            //Register for displaying
            if (sReason != "" && iScore >= 100 && CAS.PlayingReplay == null)
            {
                // A room clear inside a challenge room is shown under the label "Challenge"
                // instead.
                if (sReason == "Room Clear" && xGameSessionData.xRogueLikeSession.xCurrentRoom.enRoomType == RogueLikeMode.Room.RoomTypes.Challenge)
                {
                    sReason = "Challenge";
                }
                xLocalPlayer.xGUIStuff.lxScoreDisplayPairs.Add(new GUIStuff.ScoreDisplayPair(sReason, iScore));
            }
        }
        /// <summary>
        /// Returns a fixed gold value for each of twelve Arcadia score rewards owned locally.
        /// Contains tests membership, so a duplicate entry counts once. Owning all twelve gives
        /// 30735.
        /// </summary>
        public int _RogueLike_CalculateValueOfProgressInGold()
        {
            int iVal = 0;

            // Every owned reward adds its value to the total. The result is 0 when none is owned.
            if (xGlobalData.xLocalRoguelikeData.lenAquiredScoreRewards.Contains(ItemCodex.ItemTypes._RogueLikeArcadiaReward_TavernTent))
            {
                iVal += 1000;
            }
            if (xGlobalData.xLocalRoguelikeData.lenAquiredScoreRewards.Contains(ItemCodex.ItemTypes._RogueLikeArcadiaReward_Roads))
            {
                iVal += 1235;
            }
            if (xGlobalData.xLocalRoguelikeData.lenAquiredScoreRewards.Contains(ItemCodex.ItemTypes._RogueLikeArcadiaReward_Well))
            {
                iVal += 1500;
            }
            if (xGlobalData.xLocalRoguelikeData.lenAquiredScoreRewards.Contains(ItemCodex.ItemTypes._RogueLikeArcadiaReward_FarmField))
            {
                iVal += 1800;
            }
            if (xGlobalData.xLocalRoguelikeData.lenAquiredScoreRewards.Contains(ItemCodex.ItemTypes._RogueLikeArcadiaReward_StartingtonHouses))
            {
                iVal += 2100;
            }
            if (xGlobalData.xLocalRoguelikeData.lenAquiredScoreRewards.Contains(ItemCodex.ItemTypes._RogueLikeArcadiaReward_ChickenCoop))
            {
                iVal += 2400;
            }
            if (xGlobalData.xLocalRoguelikeData.lenAquiredScoreRewards.Contains(ItemCodex.ItemTypes._RogueLikeArcadiaReward_ElmevoRenewed))
            {
                iVal += 2700;
            }
            if (xGlobalData.xLocalRoguelikeData.lenAquiredScoreRewards.Contains(ItemCodex.ItemTypes._RogueLikeArcadiaReward_PavedRoads))
            {
                iVal += 3000;
            }
            if (xGlobalData.xLocalRoguelikeData.lenAquiredScoreRewards.Contains(ItemCodex.ItemTypes._RogueLikeArcadiaReward_BetterFarmsAndFlowers))
            {
                iVal += 3300;
            }
            if (xGlobalData.xLocalRoguelikeData.lenAquiredScoreRewards.Contains(ItemCodex.ItemTypes._RogueLikeArcadiaReward_StreetLights))
            {
                iVal += 3600;
            }
            if (xGlobalData.xLocalRoguelikeData.lenAquiredScoreRewards.Contains(ItemCodex.ItemTypes._RogueLikeArcadiaReward_Fountain))
            {
                iVal += 3900;
            }
            if (xGlobalData.xLocalRoguelikeData.lenAquiredScoreRewards.Contains(ItemCodex.ItemTypes._RogueLikeArcadiaReward_EvergrindHouses))
            {
                iVal += 4200;
            }
            return iVal;
        }
        /// <summary>
        /// Adds some bonus gold for having staid alive for shorter or longer times. A player that died too soon will get only a
        /// fraction of this gold
        /// </summary>
        public void _RogueLike_AddRoundBonusToGameOverGold()
        {
            // A zero or negative active time returns at once. That skips the sound, egg progress
            // and any gold, and leaves the time untouched.
            if (xGameSessionData.xRogueLikeSession.iActiveTimeForGoldBonus <= 0)
            {
                return;
            }
            xSoundSystem.PlayInterfaceCue("Buy_item");
            // iGoldPerLevel sets every gold figure below: 500 per full 3600 units of active time,
            // and the per-floor base starts at 250.
            int iGoldPerLevel = 500;
            // Integer division counts only whole units of 3600. For example, 9000 gives 2 and 3599
            // gives 0.
            int iBonusForStayingAlive = xGameSessionData.xRogueLikeSession.iActiveTimeForGoldBonus / 3600;
            // Eggs advance only on a non-client (server or local play) with FLAG_EGG active and a
            // pet amount level of at least 2 for the local player's connection.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID.FLAG_EGG))
            {
                if (CAS.RogueLikeSession.dibyPetAmountLevel[CAS.LocalPlayer.iConnectionIdentifier] >= 2)
                {
                    // Progress is the active time in units of 3600 divided by the baseline hatch
                    // time. With 7200 and a baseline of 10 that is 0.2.
                    float fProgress = xGameSessionData.xRogueLikeSession.iActiveTimeForGoldBonus / 3600.0f / SpellVariable.Get(SpellVariable.Handle.Misc_PetEggBaselineHatchTimeInMinutes);
                    // The eggspeed debug flag adds a whole 1.0 to every egg's increment.
                    if (CAS.IsDebugFlagSet("eggspeed"))
                    {
                        fProgress += 1;
                    }
                    foreach (var v in CAS.RogueLikeSession.lxCurrentlyHatchingEggs)
                    {
                        // Fluffy Feathers eggs get a quarter of the increment, for example 0.05
                        // instead of 0.2.
                        if (v.enTypeToHatch == NPCCodex.NPCTypes.Pet_Arcadia_FluffyFeathers)
                        {
                            v.fHatchingProgress += fProgress * 0.25f;
                        }
                        else
                        {
                            v.fHatchingProgress += fProgress;
                        }
                    }
                    // The server sends the egg count as one byte, then each egg's Arcadia id and
                    // new progress in list order, so the others can take over the values.
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        var xMsg = _Network_CreateMessage(NetworkMessageType.Custom, true);
                        xMsg.Write((byte)39);
                        xMsg.Write((byte)0);
                        xMsg.Write((byte)CAS.RogueLikeSession.lxCurrentlyHatchingEggs.Count);
                        for (int i = 0; i < CAS.RogueLikeSession.lxCurrentlyHatchingEggs.Count; i++)
                        {
                            xMsg.Write(CAS.RogueLikeSession.lxCurrentlyHatchingEggs[i].iArcadiaID);
                            xMsg.Write(CAS.RogueLikeSession.lxCurrentlyHatchingEggs[i].fHatchingProgress);
                        }
                        _Network_SendMessage(xMsg, SequenceChannel.StateStuff_4, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                    }
                }
            }
            // Whole units become gold: 2 units give 1000.
            iBonusForStayingAlive = iBonusForStayingAlive * iGoldPerLevel;
            // Under one whole unit, the bonus falls back to 5 gold per full 60 units of time. For
            // example, 1800 gives 30 × 5 = 150.
            if (iBonusForStayingAlive == 0)
            {
                iBonusForStayingAlive = (xGameSessionData.xRogueLikeSession.iActiveTimeForGoldBonus / 60) * 5;
            }
            // Floor gold starts at 250 per floor and rises by 500 while below 1000. The floors add
            // 250, 750, 1250, then 1250 each, so three floors add 2250.
            int iGoldBase = iGoldPerLevel / 2;
            for (int i = 0; i < xGameSessionData.xRogueLikeSession.iCurrentFloor; i++)
            {
                iBonusForStayingAlive += iGoldBase;
                if (iGoldBase < iGoldPerLevel * 2)
                {
                    iGoldBase += iGoldPerLevel;
                }
            }
            // Up to a quarter of the player's money is taken off, capped so that at least a fifth
            // (rounded down) of the bonus remains. With a bonus of 2250 and 10000 money, the cut
            // is min(2500, 1800), leaving 450.
            iBonusForStayingAlive -= Math.Min(xLocalPlayer.xInventory.GetMoney() / 4, iBonusForStayingAlive - iBonusForStayingAlive / 5);
            // A bonus of 0 or less returns here. That adds no purse and leaves
            // iActiveTimeForGoldBonus unchanged.
            if (iBonusForStayingAlive <= 0)
            {
                return;
            }
            // On payout, a coin purse appears on the game-over screen, the gold is added to the
            // run total, and the active time is reset so it cannot be paid again.
            xStateMaster.xGameOverControl.lxRewardsOnGameOver.Add(new GameOverControl.RewardAppear(ItemCodex.ItemTypes._Special_CoinPurseA));
            xGameSessionData.xRogueLikeSession.iTotalGoldRewardFromRun += iBonusForStayingAlive;
            xGameSessionData.xRogueLikeSession.iActiveTimeForGoldBonus = 0;
        }

        /// <summary>
        /// Rebuilds lenActivatedPerks from len, in order. The list is cleared first, so it ends
        /// holding exactly the perks passed in. Perk effects themselves are applied once per call.
        /// </summary>
        public void _RogueLike_ActivatePerks(PlayerView xView, List<RogueLikeMode.Perks> len)
        {
            xView.xViewStats.lenActivatedPerks.Clear();
            if (bUseDebugInRelease)
            {
                CAS.AddChatMessage("Perks for " + xView.sNetworkNickname);
            }
            // The HP perks share fHP to hold HP from before the change, so the HP gained can be
            // measured.
            float fHP;
            foreach (RogueLikeMode.Perks enPerk in len)
            {
                if (bUseDebugInRelease)
                {
                    CAS.AddChatMessage(enPerk.ToString());
                }

                xView.xViewStats.lenActivatedPerks.Add(enPerk);
                // The weapon perks swap in their weapon and equip it. For the local player only,
                // they also drop the other perk weapons from the nice-treasure pool. ApprenticeRod
                // adds the staff without removing a starter item.
                if (enPerk == RogueLikeMode.Perks.IronSword)
                {
                    xView.xInventory.AddItem(ItemCodex.ItemTypes._OneHanded_IronSword, 1);
                    xView.xInventory.RemoveItem(ItemCodex.ItemTypes._OneHanded_WoodenSword, 1);
                    _Item_Equipped(ItemCodex.ItemTypes._OneHanded_IronSword, xView, true);
                    if (xView == CAS.LocalPlayer)
                    {
                       xGameSessionData.xRogueLikeSession.lenRandomNiceTreasure.Remove(ItemCodex.ItemTypes._TwoHanded_Claymore);
                       xGameSessionData.xRogueLikeSession.lenRandomNiceTreasure.Remove(ItemCodex.ItemTypes._TwoHanded_Staff);
                    }
                }
                else if (enPerk == RogueLikeMode.Perks.Claymore)
                {
                    xView.xInventory.AddItem(ItemCodex.ItemTypes._TwoHanded_Claymore, 1);
                    xView.xInventory.RemoveItem(ItemCodex.ItemTypes._TwoHanded_Stick, 1);
                    _Item_Equipped(ItemCodex.ItemTypes._TwoHanded_Claymore, xView, true);
                    if (xView == CAS.LocalPlayer)
                    {
                       xGameSessionData.xRogueLikeSession.lenRandomNiceTreasure.Remove(ItemCodex.ItemTypes._OneHanded_IronSword);
                       xGameSessionData.xRogueLikeSession.lenRandomNiceTreasure.Remove(ItemCodex.ItemTypes._TwoHanded_Staff);
                    }
                }
                else if (enPerk == RogueLikeMode.Perks.ApprenticeRod)
                {
                    xView.xInventory.AddItem(ItemCodex.ItemTypes._TwoHanded_Staff, 1);
                    _Item_Equipped(ItemCodex.ItemTypes._TwoHanded_Staff, xView, true);
                    if (xView == CAS.LocalPlayer)
                    {
                       xGameSessionData.xRogueLikeSession.lenRandomNiceTreasure.Remove(ItemCodex.ItemTypes._OneHanded_IronSword);
                       xGameSessionData.xRogueLikeSession.lenRandomNiceTreasure.Remove(ItemCodex.ItemTypes._TwoHanded_Claymore);
                    }
                }
                else if (enPerk == RogueLikeMode.Perks.IronShield)
                {
                    xView.xInventory.AddItem(ItemCodex.ItemTypes._Shield_Iron, 1);
                    xView.xInventory.RemoveItem(ItemCodex.ItemTypes._Shield_WoodenShield, 1);
                    _Item_Equipped(ItemCodex.ItemTypes._Shield_Iron, xView, true);
                    // The shield is healed by 1000 after equipping the iron shield.
                    xView.xEntity.xBaseStats.HealShieldDamage(1000);
                }
                else if (enPerk == RogueLikeMode.Perks.FiveMoreHP)
                {
                    // Max HP is raised and HP is filled to the new maximum. The HP gained is added
                    // to _ichkHPBalance. For example, 20 HP out of 25 with a flat bonus of 5 fills
                    // to 30 and adds 10.
                    fHP = xView.xEntity.xBaseStats.iHP;
                    xView.xEntity.xBaseStats.iBaseMaxHP += SpellVariable.GetInt(SpellVariable.Handle.Perks_MaxHPFlat_HpAmount);
                    xView.xEntity.xBaseStats.iHP = xView.xEntity.xBaseStats.iMaxHP;
                    xView.xEntity.xBaseStats._ichkHPBalance += (int)(xView.xEntity.xBaseStats.iHP - fHP);
                }
                else if (enPerk == RogueLikeMode.Perks.FivePcntMoreHP)
                {
                    fHP = xView.xEntity.xBaseStats.iHP;
                    // The percentage value is divided by 100 and added to fMaxHPMultiplier. HP is
                    // then refilled to the new maximum and the gain added to the balance, as
                    // above.
                    xView.xEntity.xBaseStats.fMaxHPMultiplier += SpellVariable.Get(SpellVariable.Handle.Perks_MaxHPPCT_PCTAmount) / 100;
                    xView.xEntity.xBaseStats.iHP = xView.xEntity.xBaseStats.iMaxHP;
                    xView.xEntity.xBaseStats._ichkHPBalance += (int)(xView.xEntity.xBaseStats.iHP - fHP);
                }
                else if (enPerk == RogueLikeMode.Perks.StartAtLvlTwo)
                {
                    // A level-up bonus is applied and one extra talent point is granted.
                    _Player_ApplyLvUpBonus(xView);
                    xView.xViewStats.iTalentPoints++;
                }
            }
            //Perks might change the player's already given arrow amount
            xView.xInventory.SetItemAmount(ItemCodex.ItemTypes._Bow_Arrows, Program.game._Player_GetMaxArrows(xView));
        }
        /// <summary>
        /// Counts players with LongerChallengeTimers in any of their three perk slots. Each one
        /// adds the TimeWarp percentage once. On the lowest difficulty (0), a leniency percentage
        /// is applied even when no player has the perk.
        /// </summary>
        public int _RogueLike_CalculateChallengeTimeBasedOnPerks(int iTime, bool bLowerIsBetter)
        {
            int iPlayers = 0;
            foreach (PlayerView xView in dixPlayers.Values)
            {
                if (xView.xViewStats.enPerk01 == RogueLikeMode.Perks.LongerChallengeTimers || xView.xViewStats.enPerk02 == RogueLikeMode.Perks.LongerChallengeTimers || xView.xViewStats.enPerk03 == RogueLikeMode.Perks.LongerChallengeTimers)
                {
                    iPlayers++;
                }
            }
            // With no perk holders above difficulty 0, the time comes back unchanged.
            if (iPlayers == 0 && CAS.DifficultySetting > 0)
            {
                return iTime;
            }

            //The lowest difficulty setting gets more time on challenges, making those easier!
            float fAugmentNormalDifficulty = (CAS.DifficultySetting == 0) ? (SpellVariable.Get(SpellVariable.Handle.Misc_Arcade_NormalModeChallengeTimerLeniencyInPCT) / 100.0f) : 0;
            // When a lower value is better, the factors shrink the value; otherwise they enlarge
            // it. For example, 60 with one holder at 20% and leniency 25% becomes 60 × 1.2 × 1.25
            // = 90, or 60 × 0.8 × 0.75 = 36 when lower is better. The result is truncated to int.
            if (bLowerIsBetter)
            {
                iTime = (int)(iTime * (1.0f - (SpellVariable.Get(SpellVariable.Handle.Perks_TimeWarp_ProlongInPCT) / 100.0f) * iPlayers) * (1.0f - fAugmentNormalDifficulty));
            }
            else
            {
                iTime = (int)(iTime * (1.0f + (SpellVariable.Get(SpellVariable.Handle.Perks_TimeWarp_ProlongInPCT) / 100.0f) * iPlayers) * (1.0f + fAugmentNormalDifficulty));
            }
            return iTime;
        }
        /// <summary>
        /// Returns the icon for a perk. Perks not listed, StartAtLvlTwo among them, keep the honey
        /// item texture loaded first. PerkSlot02 and PerkSlot03 share one icon.
        /// </summary>
        public Texture2D _RogueLike_GetPerkTexture(RogueLikeMode.Perks enPerk)
        {
            Texture2D xNew = Content.Load<Texture2D>("Items/DropAppearance/honey");
            if (enPerk == SoG.RogueLikeMode.Perks.IronSword)
            {
                xNew = base.Content.Load<Texture2D>("GUI/HUD/Roguelike/Perks/Icons/icon_startsharp");
            }
            else if (enPerk == SoG.RogueLikeMode.Perks.ApprenticeRod)
            {
                xNew = base.Content.Load<Texture2D>("GUI/HUD/Roguelike/Perks/Icons/icon_startrod");
            }
            else if (enPerk == SoG.RogueLikeMode.Perks.IronShield)
            {
                xNew = base.Content.Load<Texture2D>("GUI/HUD/Roguelike/Perks/Icons/icon_starttough");
            }
            else if (enPerk == SoG.RogueLikeMode.Perks.Claymore)
            {
                xNew = base.Content.Load<Texture2D>("GUI/HUD/Roguelike/Perks/Icons/icon_start2h");
            }
            else if (enPerk == SoG.RogueLikeMode.Perks.MoreArrowDrops)
            {
                xNew = base.Content.Load<Texture2D>("GUI/HUD/Roguelike/Perks/Icons/icon_arrowluck");
            }
            else if (enPerk == SoG.RogueLikeMode.Perks.MoreMaxArrows)
            {
                xNew = base.Content.Load<Texture2D>("GUI/HUD/Roguelike/Perks/Icons/icon_quiverbig");
            }
            else if (enPerk == SoG.RogueLikeMode.Perks.PerkSlot02)
            {
                xNew = base.Content.Load<Texture2D>("GUI/HUD/Roguelike/Perks/Icons/icon_perkslot");
            }
            else if (enPerk == SoG.RogueLikeMode.Perks.PerkSlot03)
            {
                xNew = base.Content.Load<Texture2D>("GUI/HUD/Roguelike/Perks/Icons/icon_perkslot");
            }
            else if (enPerk == SoG.RogueLikeMode.Perks.LongerChallengeTimers)
            {
                xNew = base.Content.Load<Texture2D>("GUI/HUD/Roguelike/Perks/Icons/icon_timewarp");
            }
            else if (enPerk == SoG.RogueLikeMode.Perks.FiveMoreHP)
            {
                xNew = base.Content.Load<Texture2D>("GUI/HUD/Roguelike/Perks/Icons/icon_hpboost");
            }
            else if (enPerk == SoG.RogueLikeMode.Perks.FivePcntMoreHP)
            {
                xNew = base.Content.Load<Texture2D>("GUI/HUD/Roguelike/Perks/Icons/icon_hpboost2");
            }
            else if (enPerk == SoG.RogueLikeMode.Perks.PetWhisperer)
            {
                xNew = base.Content.Load<Texture2D>("GUI/HUD/Roguelike/Perks/Icons/icon_petlure");
            }
            return xNew;
        }
    }
}
