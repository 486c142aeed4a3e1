/*
 * Runs the enemy-clear logic for a roguelike room. Each Update tick counts room time, applies the
 * active floor bet, feeds gauntlet enemies into the room one at a time or in whole waves, and
 * calls RoomClear once no enemies, pending waves or live dynamic objects remain. RoomClear()
 * grades the clear against par time, applies it through RoomClear(grade) and sends the grade as
 * instruction 0; other peers apply it through OnInstruction. RoomClear(grade) updates stats,
 * badges, heals, reserved score, Bishop or nurse spawns, music and boss drops, then opens the
 * blockades and starts iTimeSinceClear, which Update uses to schedule post-clear chat and lood
 * chests. OnZoneOut pays the reserved score when the room is left.
 */
namespace Bagmen
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Media;
    using System.Collections.Generic;
    using System;
    using System.Linq;
    using SoG;
    using Lidgren.Network;
    using Behaviours;
    using System.ComponentModel.Design;

    /// <summary>
    /// Extends the room-clear gate with enemy counting, gauntlet spawning and grading. Once bOpened
    /// is set, Update skips timing, bets, gauntlets and the clear check, but still runs the
    /// post-clear steps keyed on iTimeSinceClear.
    /// </summary>
    public class OpenGatesAtEnemyClear : OpenGatesAtRoomClear
    {
        public int iScoreToReward = 0;
        public int iHyperElitesCanSpawn = 0;
        public SortedAnimated xBishopExecuteEffect = null;
        public FlagCodex.FlagID enRunTriggerOnCompletion = FlagCodex.FlagID.Null;
        public GameSessionData.ArcadeGrade enClearGrade = GameSessionData.ArcadeGrade.None;
        public GauntletType enGauntletType = GauntletType.None;
        public List<List<GauntletSpawn>> llenGauntletWaves = new List<List<GauntletSpawn>>();
        public List<EnemyCodex.EnemyTypes> lenGauntletUnblockEnemies = new List<EnemyCodex.EnemyTypes>();
        /// <summary>
        /// Value that iGauntletCounter is pushed up to, minus one, when a continuous gauntlet room
        /// empties before the counter reaches it. 20 * 12 gives 240 ticks.
        /// </summary>
        public int iContinuousGauntletSpawnStartAt = 20 * 12;
        public int iContinuousGauntletSpawnInterval = 20 * 4;
        /// <summary>
        /// Countdown in ticks for each gauntlet spawn that has been started but is still pending.
        /// Index i here always pairs with index i in lxGauntletEnemiesSpawning, so both lists must
        /// be added to and removed from together.
        /// </summary>
        public List<int> liGauntletEnemiesSpawning = new List<int>();
        /// <summary>
        /// Spawn entries that are still pending, in the same order as their countdowns. The threat
        /// and per-type counts include them, so an enemy that is still appearing is not booked
        /// twice.
        /// </summary>
        public List<GauntletSpawn> lxGauntletEnemiesSpawning = new List<GauntletSpawn>();
        /// <summary>
        /// Ticks spent in continuous gauntlet mode. A spawn is only released on ticks where this
        /// value is a multiple of 10.
        /// </summary>
        public int iGauntletCounter = 0;
        public bool bQuickenContinuous = false;
        /// <summary>
        /// Upper bound on live plus pending enemies that continuous spawning refills to. It grows
        /// by one at a time as adds accumulate, reaching at most 6 through the steps in Update.
        /// </summary>
        public int iRoomStartingEnemyAmount = 0;
        /// <summary>
        /// Number of continuous gauntlet enemies released so far. It is what drives the growth of
        /// iRoomStartingEnemyAmount.
        /// </summary>
        public int iGauntletAddsSpawned = 0;
        /// <summary>
        /// Tick countdown that postpones the room-clear check so spawns still appearing are not
        /// mistaken for an empty room. Set to 70 after each continuous spawn and to count * 10 + 80
        /// after a wave.
        /// </summary>
        public int iDontCheckClearIn = 0;
        /// <summary>
        /// Counts enemies in lxEnemies that are neither defeated nor skippable. As a side effect,
        /// it permanently marks enemies as skippable when their position is NaN or outside the
        /// current level bounds, so one stuck off-screen cannot keep the room closed.
        /// </summary>
        public int ActiveEnemies 
        { 
            get
            {
                int num = 0;
                foreach(Enemy en in lxEnemies)
                {
                    // A NaN X is checked first because such a position cannot be converted to a
                    // point meaningfully for the bounds test.
                    if (float.IsNaN(en.xTransform.v2Pos.X) || !Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds.Contains(Utility.Vector2ToPoint( en.xTransform.v2Pos)))
                    {
                        // The four TimeTemple echo and mimic types are exempt, so they still count
                        // while outside the bounds.
                        if(en.enType != EnemyCodex.EnemyTypes.TimeTemple_Echo && en.enType != EnemyCodex.EnemyTypes.TimeTemple_MimicStage1 && en.enType != EnemyCodex.EnemyTypes.TimeTemple_MimicStage2 && en.enType != EnemyCodex.EnemyTypes.TimeTemple_MimicStage3)
                            en.bAllowSkipInRoguelike = true;
                    }
                    // An enemy marked skippable earlier stays uncounted even if it returns into
                    // bounds.
                    if(!en.bDefeated && !en.bAllowSkipInRoguelike)
                        num++;
                }

                return num;
            }
        }

        /// <summary>
        /// Entering a room already marked completed starts with the gates open, so Update skips
        /// timing, bets, spawning and the clear check, and RoomClear is not reached again from
        /// Update.
        /// </summary>
        public OpenGatesAtEnemyClear()
        {
            if (Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted)
            {
                bOpened = true;
            }
        }

        /// <summary>
        /// Grades the clear from active time against par time and shares it. Example with iParTime
        /// 600: a time of 599 gives S; 600–899 gives A, since 600 * 1.5 = 900; 900–1199 gives B;
        /// 1200 or more gives C.
        /// </summary>
        public void RoomClear()
        {
            Game1 game = Program.game;
            GameSessionData.ArcadeGrade enGrade = GameSessionData.ArcadeGrade.C;

            int time = game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iActiveTimeInRoom;
            if (time < iParTime)
                enGrade = GameSessionData.ArcadeGrade.S;
            else if (time < (int)(iParTime * 1.5f))
                enGrade = GameSessionData.ArcadeGrade.A;
            else if (time < iParTime * 2)
                enGrade = GameSessionData.ArcadeGrade.B;
            else
                enGrade = GameSessionData.ArcadeGrade.C;


            // Applies the grade locally first, then sends instruction 0 with the grade byte so
            // peers run RoomClear(grade) with the same grade instead of timing it themselves.
            RoomClear(enGrade);
            SendNetworkInstruction(true, 0, (byte)enGrade);
        }

        /// <summary>
        /// Applies a known grade. Reached from RoomClear() on the peer that detected the clear, and
        /// from OnInstruction on peers receiving instruction 0. It stores the grade in enClearGrade
        /// for the S-rank chat in Update.
        /// </summary>
        public void RoomClear(GameSessionData.ArcadeGrade enGrade)
        {
            enClearGrade = enGrade;

            Game1 game = Program.game;
            GameSessionData.RogueLikeSession session = CAS.RogueLikeSession;

            // Fires the completion flag only when one was configured; Null means none.
            if (enRunTriggerOnCompletion != FlagCodex.FlagID.Null)
            {
                Program.game._Trigger_HandleTriggerEvent(enRunTriggerOnCompletion);
            }


            // Every active enemy driven by LoodAI is notified of the clear through MyPeopleNeedMe.
            foreach (Enemy en in Program.game.xEntityMaster.lxActiveEnemies)
            {
                if (en.xBehaviour is LoodAI)
                    (en.xBehaviour as LoodAI).MyPeopleNeedMe();
            }



            // Shows the queued trunk chat once and then empties the string, so the same line is
            // not offered on the next clear.
            if (session.sTryTrunkTalkOnRoomClear != "")
            {
                Program.game._RogueLike_TryShowTrunkChat(new List<string> { session.sTryTrunkTalkOnRoomClear }, session.iTryTrunkTalkOnRoomClear_CategoryCooldown, false, session.sTryTrunkTalkOnRoomClear_Category, true, 60);
                session.sTryTrunkTalkOnRoomClear = "";
            }
            // Arena practice has its own scoring: it closes miniboss HP bars, computes a damage
            // grade, keeps the best grades per boss, and places a teleport back to New Arcadia.
            if(session.bInArenaPractice)
            {
                foreach (RenderComponent r in Program.game.xRenderMaster.lxGUIRenderComponents)
                {
                    if(r is MiniBossHPRenderComponent)
                    {
                        (r as MiniBossHPRenderComponent).bForceClose = true;
                    }
                }


                // Pools the base max HP for the local player's level over all players in the run,
                // so damage taken on the floor is judged against the group's total.
                int baseMax = Program.game._Player_CalculateBaseMaxHPOfLevel(CAS.LocalPlayer.xViewStats.iLevel);
                baseMax *= Program.game.xGameSessionData.xRogueLikeSession.iPlayersInRun;
                // Fraction of pooled HP not lost, scaled to 0–4 and clamped at 0 when damage
                // exceeds the pool. Example: pool 200, damage 50 gives (1 - 0.25) * 4 = 3; damage
                // 300 gives -2, clamped to 0.
                float damageGradeP = (1 - ((float)session.iDamageTakenOnFloor / baseMax));
                damageGradeP *= 4f;
                if (damageGradeP < 0)
                    damageGradeP = 0;

                // Rounded to the nearest whole number and cast straight to a grade, so the grade's
                // numeric value is the damage score.
                GameSessionData.ArcadeGrade damageGrade = (GameSessionData.ArcadeGrade)(byte)(int)Math.Round(damageGradeP);
                // Combined score is the sum of the time grade's and the damage grade's numeric
                // values.
                byte score = (byte)((byte)enGrade + (byte)damageGrade);
                // The stored total stays 0 unless both best grades for this boss exist, so a first
                // completion is always saved when its score is above 0.
                byte totalOld = 0;
                if(CAS.LocalRogueLikeData.GetBestTimeGradeOnArenaBoss(CAS.RogueLikeSession.xCurrentRoom.enBossEncounter) !=GameSessionData.ArcadeGrade.None && CAS.LocalRogueLikeData.GetBestDamageGradeOnArenaBoss(CAS.RogueLikeSession.xCurrentRoom.enBossEncounter) != GameSessionData.ArcadeGrade.None)
                {
                    totalOld = (byte)((byte)CAS.LocalRogueLikeData.GetBestTimeGradeOnArenaBoss(CAS.RogueLikeSession.xCurrentRoom.enBossEncounter) + (byte)CAS.LocalRogueLikeData.GetBestDamageGradeOnArenaBoss(CAS.RogueLikeSession.xCurrentRoom.enBossEncounter));
                }
                // Strictly greater: a tie keeps the old pair of grades. Both grades are replaced
                // together, never just one.
                if(score> totalOld)
                {
                    CAS.LocalRogueLikeData.denenArenaDamageGrades[session.xCurrentRoom.enBossEncounter] = damageGrade;
                    CAS.LocalRogueLikeData.denenArenaTimeGrades[session.xCurrentRoom.enBossEncounter] = enGrade;
                }
                game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enRoomGrade = enGrade;
                game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enArenaDamageGrade = damageGrade;
                // Total grade is the integer average of the two, e.g. 4 + 3 = 7 gives 7 / 2 = 3.
                game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enArenaTotalGrade = (GameSessionData.ArcadeGrade)(byte)(score/2);


                // Defaults to the centre of a 640×360 room, (320, 180). The last zoning field
                // leading to New Arcadia replaces it with the centre of its leader bounds, and the
                // position is then moved up 3 pixels.
                Vector2 telePos = new Vector2(640, 360) / 2;

                foreach (Level.ZoningField zone in Program.game.xLevelMaster.xCurrentLevel.lxZoningFields)
                {
                    if (zone.enZoneToLoad == Level.ZoneEnum.RogueLike_NewArcadia)
                    {
                        telePos = Utility.PointToVector2(zone.recAreaLeaderBounds.Center);
                    }
                }
                telePos.Y -= 3;
                // Adds the teleport object at the chosen spot, points it at New Arcadia, marks it
                // bFake and sets its distorted render height to 0.
                TeleportField teleport = (TeleportField)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Interactable_Calendar_Teleport_ToArcadia, telePos);
                teleport.SetInfo(Level.ZoneEnum.RogueLike_NewArcadia, 1, new PlayerView());
                teleport.bFake = true;
                teleport.xDistortedRC.fVirtualHeight = 0;

            }
            {
                // Results of both checks are OR-ed into the run metadata, so any bit set in an
                // earlier room stays set for the rest of the run.
                if (SteamworksMan.bUsingSteam)
                {
                    Program.game.xGameSessionData.xRogueLikeSession.xCurrentRunMetaData.byMemoryEditSuspected |= Program.game._RogueLike_CheckForMemEd();
                    Program.game.xGameSessionData.xRogueLikeSession.xCurrentRunMetaData.byMemoryEditSuspectedPart2 |= Program.game._RogueLike_CheckForMemEd2();
                    // When the first flag is non-zero and the session is networked, a two-byte
                    // message is sent reliably and in order on the RandomAndUncommon_12 channel.
                    // The client and non-client branches send the same bytes.
                    if (CAS.RogueLikeSession.xCurrentRunMetaData.byMemoryEditSuspected != 0 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.LocalOnly)
                    {
                        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                        {
                            OutMessage outMessage = Program.game._Network_CreateMessage();
                            outMessage.Write((byte)252);
                            outMessage.Write((byte)8);
                            Program.game._Network_SendMessage(outMessage, SequenceChannel.RandomAndUncommon_12, NetDeliveryMethod.ReliableOrdered);
                        }
                        else
                        {
                            OutMessage outMessage = Program.game._Network_CreateMessage();
                            outMessage.Write((byte)252);
                            outMessage.Write((byte)8);
                            Program.game._Network_SendMessage(outMessage, SequenceChannel.RandomAndUncommon_12, NetDeliveryMethod.ReliableOrdered);
                        }
                    }
                }
                //IF we are in the arena, we don't count the room scores
                #region RoomClearRewards
                if (!session.bInArenaPractice)
                {
                    // Counts the clear in the persistent per-grade stats; an S also counts toward
                    // this run's S-rank tally.
                    if (enGrade == GameSessionData.ArcadeGrade.S)
                    {
                        game.xGlobalData.xLocalRoguelikeData.xStats.iSRoomClears++;
                        Program.game.xGameSessionData.xRogueLikeSession.xCurrentRunMetaData.byRoomSRanks++;
                    }
                    else if (enGrade == GameSessionData.ArcadeGrade.A)
                        game.xGlobalData.xLocalRoguelikeData.xStats.iARoomClears++;
                    else if (enGrade == GameSessionData.ArcadeGrade.B)
                        game.xGlobalData.xLocalRoguelikeData.xStats.iBRoomClears++;
                    else
                        game.xGlobalData.xLocalRoguelikeData.xStats.iCRoomClears++;

                }
                // Replays and practice runs leave the NPC and flag countdowns untouched.
                if (!session.InReplayOrPractice)
                {
                    // Counts down rooms until an organic NPC spawn, stopping at 0.
                    if (session.iRoomsToBeatBeforeOrganicNewNPCSpawn > 0)
                        session.iRoomsToBeatBeforeOrganicNewNPCSpawn--;

                    // Iterates over a copy of the keys because entries are removed inside the
                    // loop, which would break enumeration of the dictionary itself. Example: a
                    // flag at 1 becomes 0 and is removed; a flag already at 0 is left alone.
                    List<FlagCodex.FlagID> lCopy = CAS.WorldRogueLikeData.denbyFlagRoomCountdown.Keys.ToList();
                    foreach (FlagCodex.FlagID flag in lCopy)
                    {
                        if (CAS.WorldRogueLikeData.denbyFlagRoomCountdown[flag] > 0)
                        {
                            CAS.WorldRogueLikeData.denbyFlagRoomCountdown[flag]--;
                            if (CAS.WorldRogueLikeData.denbyFlagRoomCountdown[flag] == 0)
                            {
                                CAS.WorldRogueLikeData.denbyFlagRoomCountdown.Remove(flag);
                            }
                        }
                    }
                }
                #endregion
                // Under the AlwaysBlind challenge, each PlayerBlinded watcher gets its duration
                // set to its current counter plus 30.
                if (game.xGameSessionData.xRogueLikeSession.enBishopChallengeActive == GameSessionData.RogueLikeSession.BishopRunChallenges.AlwaysBlind)
                {
                    foreach (Watchers.Watcher watcher in game.xEntityMaster.lxWatchers)
                    {
                        if (watcher is Watchers.PlayerBlinded)
                        {
                            (watcher as Watchers.PlayerBlinded).iDuration = (watcher as Watchers.PlayerBlinded).iCounter + 30;
                        }
                    }
                }
                // Growth badges raise a player's stats a little on every clear. Each increase is
                // also added to the badge's pin variable. effectMultipler is always 1 here.
                foreach (PlayerView pvData in game.dixPlayers.Values)
                {
                    int effectMultipler = 1;
                    if (pvData.xEquipment.HasBadge(PinCodex.PinType.GrowthBadge_ATK))
                    {
                        // Attack multiplier grows by 0.01 per clear, e.g. 1.00 to 1.01. The arrow
                        // effect is only shown for the local player.
                        pvData.xEntity.AddToPinVariable(PinCodex.PinType.GrowthBadge_ATK, 0.01f);
                        pvData.xEntity.xBaseStats.fBaseATKMultiplier += 0.01f;
                        if (pvData == CAS.LocalPlayer)
                            Program.game._EntityMaster_AddWatcher(new Watchers.BuffArrowsAppearFromGroundEffectWatcher(pvData, "RubyRed", 5));
                    }
                    if (pvData.xEquipment.HasBadge(PinCodex.PinType.GrowthBadge_MATK))
                    {
                        pvData.xEntity.AddToPinVariable(PinCodex.PinType.GrowthBadge_MATK, 0.01f);
                        pvData.xEntity.xBaseStats.fBaseMATKMultiplier += 0.01f;
                        if (pvData == CAS.LocalPlayer)
                            Program.game._EntityMaster_AddWatcher(new Watchers.BuffArrowsAppearFromGroundEffectWatcher(pvData, "Magenta", 5));
                    }
                    if (pvData.xEquipment.HasBadge(PinCodex.PinType.GrowthBadge_MaxEP))
                    {
                        // Max EP grows by 1, and _ichkBaseMaxEP is raised by 2 in the same step.
                        pvData.xEntity.AddToPinVariable(PinCodex.PinType.GrowthBadge_MaxEP, 1);
                        pvData.xEntity.xBaseStats.iMaxEP += 1;
                        pvData.xEntity.xBaseStats._ichkBaseMaxEP += (2 * effectMultipler);
                        if (pvData == CAS.LocalPlayer)
                            Program.game._EntityMaster_AddWatcher(new Watchers.BuffArrowsAppearFromGroundEffectWatcher(pvData, "BluePurple", 5));
                    }
                    if (pvData.xEquipment.HasBadge(PinCodex.PinType.GrowthBadge_MaxHP))
                    {
                        // Whether HP was full is recorded before max HP rises, so a player at full
                        // health stays full afterwards. Otherwise HP only rises by 2.
                        bool bMax = pvData.xEntity.xBaseStats.HPAsPercentage == 1f;
                        pvData.xEntity.AddToPinVariable(PinCodex.PinType.GrowthBadge_MaxHP, 2);
                        pvData.xEntity.xBaseStats.iBaseMaxHP += 2;
                        int oldHP = pvData.xEntity.xBaseStats.iHP;
                        pvData.xEntity.xBaseStats.iHP += 2;
                        if (bMax)
                            pvData.xEntity.xBaseStats.iHP = pvData.xEntity.xBaseStats.iMaxHP;
                        // _ichkHPBalance receives the actual HP change, which can exceed 2 when a
                        // full-health player is topped up to iMaxHP.
                        pvData.xEntity.xBaseStats._ichkHPBalance += (pvData.xEntity.xBaseStats.iHP - oldHP) * effectMultipler;
                        if (pvData == CAS.LocalPlayer)
                            Program.game._EntityMaster_AddWatcher(new Watchers.BuffArrowsAppearFromGroundEffectWatcher(pvData, "MintGreen", 5));
                    }
                }

                // S-rank heals are applied only by the host or a local game. Clients receive the
                // resulting HP another way.
                if (enGrade == GameSessionData.ArcadeGrade.S && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // The shrine buff is checked on the local player only, but when present it
                    // heals every player by the configured fraction of their own max HP.
                    if (CAS.LocalPlayer.xEntity.xBaseStats.IsBuffActive(BaseStats.StatusEffectSource.ShrineBuffSRankHeal))
                    {
                        foreach (PlayerView p in Program.game.dixPlayers.Values)
                        {
                            Program.game._Player_Heal(p, (ushort)(p.xEntity.xBaseStats.iMaxHP *SpellVariable.Get(SpellVariable.Handle.Misc_ArcadeMode_BuffShrines_SRankHealOfMaxHP)));
                        }
                    }

                    // Each player wearing the SRankHeal badge gets twice the shrine fraction. The
                    // product is truncated when cast to ushort.
                    foreach (PlayerView p in Program.game.dixPlayers.Values)
                    {
                        if (p.xEquipment.HasBadge(PinCodex.PinType.SRankHeal))
                        {
                            Program.game._Player_Heal(p, (ushort)(p.xEntity.xBaseStats.iMaxHP * SpellVariable.Get(SpellVariable.Handle.Misc_ArcadeMode_BuffShrines_SRankHealOfMaxHP) * 2));
                        }
                    }
                }

                // Marking the room completed is what makes the constructor open the gates if this
                // room is entered again.
                Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted = true;

                game.xGameSessionData.xRogueLikeSession.iActiveTimeForGoldBonus += 300; //5 seconds of ahead time

                //Add trunk talk categories
                foreach (Utility.CInt iCat in CAS.LocalRogueLikeData.dsiLatestTrunkBanterConcepts.Values)
                    iCat.value += 1;

                // Blockades open before iTimeSinceClear starts at 1; Update acts when it reaches
                // 44, 60 and 130.
                OpenBlockades();
                iTimeSinceClear = 1;
                
                {

                    // Average HP fraction across all players, e.g. 1.0 and 0.6 give 0.8, which is
                    // below the 0.9 needed for a nurse.
                    float keepEmFlying = 0;
                    foreach (PlayerView pv in Program.game.dixPlayers.Values)
                        keepEmFlying += (float)pv.xEntity.xBaseStats.iHP / pv.xEntity.xBaseStats.iMaxHP;
                    keepEmFlying /= Program.game.dixPlayers.Count;

                    // When a bet has been proposed for the floor, the Bishop NPC appears unless a
                    // lood spawned in this room. In that case the proposal is withdrawn so it can
                    // be offered later.
                    if (game.xGameSessionData.xRogueLikeSession.xCurrentFloor.enProposedBet != RogueLikeMode.RoomBaseBets.Null)
                    {
                        if (!CAS.CurrentRoom.bLoodSpawned)
                        {
                            Vector2 spawnpos = new Vector2(640, 360) / 2;
                            // In the Flying Fortress, rooms whose seed is a multiple of 8 and lack
                            // RoomVarianceA use the fixed spot (451, 138) instead of the centre;
                            // SpawnNurse uses the same rule.
                            if (game.xGameSessionData.xRogueLikeSession.enCurrentRegion == Level.WorldRegion.FlyingFortress && ((game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 8) == 0) && !game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA))
                            {
                                spawnpos = new Vector2(451, 138);
                            }

                            game._EntityMaster_AddNPC(50000, NPCCodex.NPCTypes.Halloween_Bishop, spawnpos);
                            game.xSoundSystem.PlayCue("betman_appears", spawnpos);
                            game._EffectMaster_AddEffect(new SortedAnimated(spawnpos, SortedAnimated.SortedAnimatedEffects.PoofEffectC, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                            // One chance in three of a Bishop-spawn chat line.
                            if (CAS.RandomInVisual.Next(3) == 0)
                            {
                                Program.game._RogueLike_TryShowTrunkChat(new List<string> { "TrunkBubbleBetmanSpawn01", "TrunkBubbleBetmanSpawn02", "TrunkBubbleBetmanSpawn03" }, 20, true, "BetM", true, 30);
                            }
                        }
                        else
                            session.xCurrentFloor.bBetHasBeenProposed = false;

                    }
                    else if (game.xGlobalData.WorldRelevantData.enActiveQuest != Quests.QuestCodex.QuestID._RogueLikeQuest_ElmevoChallenge02 && game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enRoomType != RogueLikeMode.Room.RoomTypes.Boss && game.xGameSessionData.xRogueLikeSession.iLastFloorWithNurse < game.xGameSessionData.xRogueLikeSession.iCurrentFloor - 1 && game.xGameSessionData.xRogueLikeSession.iRoomsWithoutNurse > 5 && keepEmFlying < 0.9f && !CAS.CurrentRoom.bLoodSpawned && game.xGameSessionData.xRogueLikeSession.xCurrentFloor.enActiveBet == RogueLikeMode.RoomBaseBets.Null && (RogueLikeMode.randLevelLoadStuff.Next(game.xGameSessionData.xRogueLikeSession.iRoomsWithoutNurse) >= 3 + game.xGameSessionData.xRogueLikeSession.iCurrentFloor))
                    {
                        // Only the host or a local game decides on the nurse. A server then sends
                        // instruction 101 so clients run SpawnNurse too.
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            SpawnNurse();

                            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                            {
                                byte instruction = 101;
                                float[] param = new float[] { 0 };
                                SendNetworkInstruction(instruction, param);
                            }

                        }

                    }
                    else
                        game.xGameSessionData.xRogueLikeSession.iRoomsWithoutNurse++;

                    // Once a bet is active, clearing the room triggers its post-resolution event,
                    // again only off clients.
                    if (game.xGameSessionData.xRogueLikeSession.xCurrentFloor.enActiveBet != RogueLikeMode.RoomBaseBets.Null)
                    {
                        if(CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                            Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID._RogueLikeOption_RoomsPostBetResolution);
                    }



                    // Boss clears advance the Robin hunting quest when it was the run's starting
                    // quest, open the Evil Eye door, and queue the region's arcade song.
                    if (game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enRoomType == RogueLikeMode.Room.RoomTypes.Boss)
                    {
                        if(CAS.RogueLikeSession.enQuestAtRunStart == Quests.QuestCodex.QuestID._RogueLikeQuest_RobinHuntingQuest && !CAS.RogueLikeSession.bQuestCompletedDuringRun)
                        {
                            CAS.LocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_GenericCounting(Quests.QuestCodex.QuestID._RogueLikeQuest_RobinHuntingQuest, 3);
                        }

                        if (game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.EvilEye)
                        {
                            // Loads the Evil Eye door sprite and its twilight texture, then fades
                            // it in through a watcher.
                            StaticRenderComponent door = Program.game._LoadObject_LoadArbitraryBelowSorted("Bkg/ZoneX_RogueLike/GhostShip/Stuff/Door", new Vector2(388, 117));
                            door.txTwilightRender= CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/GhostShip/Stuff/DoorT");
                            game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(door, 30, 1, 0, 0));

                        }

                        if (game.xGameSessionData.xRogueLikeSession.enCurrentRegion == Level.WorldRegion.PillarMountains)
                        {
                            game.xSoundSystem.QueueSong("PillarMountains_Arcade");
                        }
                        else if (game.xGameSessionData.xRogueLikeSession.enCurrentRegion == Level.WorldRegion.EverelmeVost)
                        {
                            game.xSoundSystem.QueueSong("EvergrindFields_Arcade");
                        }
                        else if (game.xGameSessionData.xRogueLikeSession.enCurrentRegion == Level.WorldRegion.HalloweenForest)
                        {
                            game.xSoundSystem.QueueSong("HalloweenForest_Arcade");
                        }
                        else if (game.xGameSessionData.xRogueLikeSession.enCurrentRegion == Level.WorldRegion.FlyingFortress)
                        {
                            game.xSoundSystem.QueueSong("FlyingFortress_Arcade");
                        }
                        else if (game.xGameSessionData.xRogueLikeSession.enCurrentRegion == Level.WorldRegion.Winterland)
                        {
                            game.xSoundSystem.QueueSong("WinterTheme_Arcade");
                        }
                        else if (game.xGameSessionData.xRogueLikeSession.enCurrentRegion == Level.WorldRegion.SeasonTemple)
                        {
                            game.xSoundSystem.QueueSong("TempleofSeasons_ArcadeMode");
                        }
                        else if (game.xGameSessionData.xRogueLikeSession.enCurrentRegion == Level.WorldRegion.MtBloom)
                        {
                            game.xSoundSystem.QueueSong("MountBloom_ArcadeMode");
                        }
                        else if (game.xGameSessionData.xRogueLikeSession.enCurrentRegion == Level.WorldRegion.TimeTemple)
                        {
                            game.xSoundSystem.QueueSong("TaiMing_ArcadeMode");
                        }
                    }

                    // Doubles the grade's numeric value to get the score multiplier.
                    int iRewardMultiplier = (byte)enGrade * 2;

                    // Starts the local room-clear GUI counter and points it at the room that was
                    // cleared.
                    game.xLocalPlayer.xGUIStuff.iRoomClearCounter = 1;
                    game.xLocalPlayer.xGUIStuff.xRoomCleared = game.xGameSessionData.xRogueLikeSession.xCurrentRoom;

                    #region enemyRewards

                    if (!session.bInArenaPractice)
                    {
                        game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enRoomGrade = enGrade;

                        // Score is reserved, not awarded: 1 + (floor - 1) is just the floor, so
                        // floor 3 with a multiplier of 6 reserves 3 * 125 * 6 = 2250, paid out by
                        // OnZoneOut.
                        SoG.Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iReservedScore = (1 + (game.xGameSessionData.xRogueLikeSession.iCurrentFloor - 1)) * 125 * iRewardMultiplier;

                        if (game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enRoomType == RogueLikeMode.Room.RoomTypes.Boss)
                        {
                            // With the more-treasure option active, a boss clear also drops a
                            // random pin at (330, 324), spawned relative to the local player's
                            // position.
                            if (CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID._RogueLikeOption_MoreTreasureGlitterRooms))
                            {
                                Program.game._EntityMaster_AddWatcher(new Watchers.PinSpawned(game._RogueLike_GetRandomPin(), new Vector2(330, 324), CAS.LocalPlayer.xEntity.xTransform.v2Pos));
                            }

                            // Boss score is awarded immediately at 4000 per floor, e.g. 12000 on
                            // floor 3.
                            SoG.Program.game._RogueLike_AddScore(game.xGameSessionData.xRogueLikeSession.iCurrentFloor * 4000, "Boss Defeated");
                            // An S clear of Halloweed during the gardener quest drops a seed where
                            // the first listed enemy is, or at the room centre if the list is
                            // empty.
                            if (enGrade == GameSessionData.ArcadeGrade.S && game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.Halloweed && game.xGlobalData.WorldRelevantData.enActiveQuest == Quests.QuestCodex.QuestID._RogueLikeQuest_HalloweedPollenForGardener)
                            {
                                Vector2 v2Pos = new Vector2(640, 360) / 2;
                                if (lxEnemies.Count > 0)
                                    v2Pos = lxEnemies[0].xTransform.v2Pos;
                                game._EntityMaster_AddItem(ItemCodex.ItemTypes._Special_BloomoSeed, v2Pos, 0f, 1, Utility.RandomizeVector2Direction(CAS.RandomInLogic));
                            }
                            else if (game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.RedGigaSlime && game.xGlobalData.WorldRelevantData.enActiveQuest == Quests.QuestCodex.QuestID._RogueLikeQuest_OldmanRedGigaSlime)
                            {
                                CAS.LocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(Quests.Objective_SpecialObjective.UniqueID._Arcade_RedGigaSlimeDefeated, true);
                                SoG.Program.game._Trophies_CheckTrophy(Trophies.TrophyTypes.RedTerror);
                            }

                            // Boss encounters in this set get a random nice treasure dropped after
                            // the clear.
                            bool customTreasureBossEncounters = game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.Gund4m || game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.ToyMachine || game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.SummerAndAutumn || game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.SeasonHydras || game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.WinterElder || game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.WhiteRabbyAndFriends || game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.Marino || game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.CrystalChallenge || game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.CursedPriestess || game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.GiantThornWorm || game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.PowerFlower || game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.QueenBee || game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.BlackFerrets;

                            if(customTreasureBossEncounters)
                            {
                                ItemCodex.ItemTypes enItem = SoG.Program.game.xGameSessionData.xRogueLikeSession.GetRandomNiceTreasure();
                                Vector2 v2Pos = new Vector2(640, 360) / 2;
                                // Three encounters use fixed drop spots; the rest drop at the room
                                // centre.
                                if (game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.SummerAndAutumn)
                                {
                                    v2Pos = new Vector2(320, 355);
                                }
                                else if (game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.SeasonHydras)
                                {
                                    v2Pos = new Vector2(320, 278);
                                }
                                else if (game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.CursedPriestess)
                                {
                                    v2Pos = new Vector2(320, 170);
                                }
                                // Launch vector is (0.2, 0.8) * 3 = (0.6, 2.4).
                                game._EntityMaster_AddItem(enItem, v2Pos, 0f, 1, new Vector2(0.2f, 0.8f) * 3);
                                return;
                            }
                        }
                        else
                        {
                            Vector2 v2Pos = new Vector2(640, 360) / 2;
                            // Outside boss rooms, the local player's arrow badge drops five single
                            // arrows from the centre, each thrown in a random direction at speed
                            // factor 3.
                            if (CAS.LocalPlayer.xEquipment.HasBadge(PinCodex.PinType.GetXArrowsEveryRoom))
                            {
                                game._EntityMaster_AddItem(ItemCodex.ItemTypes._Special_OneArrow, v2Pos, 0f, 1, Utility.RandomizeVector2Direction(CAS.RandomInLogic) * 3);
                                game._EntityMaster_AddItem(ItemCodex.ItemTypes._Special_OneArrow, v2Pos, 0f, 1, Utility.RandomizeVector2Direction(CAS.RandomInLogic) * 3);
                                game._EntityMaster_AddItem(ItemCodex.ItemTypes._Special_OneArrow, v2Pos, 0f, 1, Utility.RandomizeVector2Direction(CAS.RandomInLogic) * 3);
                                game._EntityMaster_AddItem(ItemCodex.ItemTypes._Special_OneArrow, v2Pos, 0f, 1, Utility.RandomizeVector2Direction(CAS.RandomInLogic) * 3);
                                game._EntityMaster_AddItem(ItemCodex.ItemTypes._Special_OneArrow, v2Pos, 0f, 1, Utility.RandomizeVector2Direction(CAS.RandomInLogic) * 3);
                            }
                        }
                    }
                    #endregion


                }
            }
        }

        /// <summary>
        /// Turns the current room into a nurse room and spawns the nurse with a poof and sound. It
        /// then picks a chat pool from the local player's HP: 0.35 or below is low, 0.8 or below is
        /// medium, anything higher is high. Finally it resets the nurse counters that gate the next
        /// spawn in RoomClear.
        /// </summary>
        public void SpawnNurse()
        {
            Vector2 spawnpos = new Vector2(640, 360) / 2;
            Game1 game = Program.game;

            if (game.xGameSessionData.xRogueLikeSession.enCurrentRegion == Level.WorldRegion.FlyingFortress && ((game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 8) == 0) && !game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA))
            {
                spawnpos = new Vector2(451, 138);
            }
            // The room type changes before the nurse is added, so later checks treat this room as
            // a nurse room.
            game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enRoomType = RogueLikeMode.Room.RoomTypes.Nurse;
            game._EntityMaster_AddNPC(50001, NPCCodex.NPCTypes.RogueLike_Nurse, spawnpos);
            game._EffectMaster_AddEffect(new SortedAnimated(spawnpos, SortedAnimated.SortedAnimatedEffects.PoofEffectC, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            game.xSoundSystem.PlayCue("nurse_appears", spawnpos);
            int iShowTime = 30;

            if (CAS.LocalPlayer.xEntity.xBaseStats.HPAsPercentage <= 0.35f)
                Program.game._RogueLike_TryShowTrunkChat(new List<string> { "TrunkBubbleNurseSpawnLowHP01", "TrunkBubbleNurseSpawnLowHP02" }, 20, true, "Nurs", true, iShowTime);
            else if (CAS.LocalPlayer.xEntity.xBaseStats.HPAsPercentage <= 0.8f)
                Program.game._RogueLike_TryShowTrunkChat(new List<string> { "TrunkBubbleNurseSpawnMediumHP01", "TrunkBubbleNurseSpawnMediumHP02", "TrunkBubbleNurseSpawnMediumHP03", "TrunkBubbleNurseSpawnMediumHP04" }, 20, true, "Nurs", true, iShowTime);
            else
                Program.game._RogueLike_TryShowTrunkChat(new List<string> { "TrunkBubbleNurseSpawnHighHP01", "TrunkBubbleNurseSpawnHighHP02" }, 20, false, "Nurs", true, iShowTime);
            // Resetting both counters means the next nurse needs more than 5 further rooms and a
            // floor beyond the next one.
            game.xGameSessionData.xRogueLikeSession.iRoomsWithoutNurse = 0;
            game.xGameSessionData.xRogueLikeSession.iLastFloorWithNurse = game.xGameSessionData.xRogueLikeSession.iCurrentFloor;
        }


        /// <summary>
        /// Dispatches network instructions. 0 carries a grade byte from RoomClear() and is applied
        /// as-is. 1 makes a non-client compute the grade itself. 101 spawns the nurse as sent by a
        /// server in RoomClear(grade). Other IDs are ignored.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                RoomClear((GameSessionData.ArcadeGrade)(byte)afParams[0]);
            }
            else if (byInstructionID == 1)
            {
                if (SoG.CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    RoomClear();
            }
            else if (byInstructionID == 101)
            {
                SpawnNurse();
            }
        }

        /// <summary>
        /// Per-tick driver. Post-clear steps run first and keep running after the gates open;
        /// timing, challenges, gauntlets, bets and the clear check run only while the room is still
        /// closed.
        /// </summary>
        public override void Update()
        {
            base.Update();
            iCounter++;

            // At tick 44 after the clear, several things happen once: a pending photo reward is
            // consumed, money is synced, incapacitated statues are broken and lood balls become
            // chests.
            if(iTimeSinceClear == 44)
            {
                if (Program.game.xGameSessionData.hsActiveStringFlags.Contains("SucPhoto"))
                {
                    Program.game.xGameSessionData.hsActiveStringFlags.Remove("SucPhoto");
                    Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID._RogueLike_RoomProperty_PhotoReward);
                }

                Program.game._Network_SendMoney();

                


                for (int i = 0; i < Program.game.xEntityMaster.lxActiveEnemies.Count; i++)
                {
                    // The behaviour of a TimeTemple_Statue enemy is read as BasicStatueAI.
                    if (Program.game.xEntityMaster.lxActiveEnemies[i].enType == EnemyCodex.EnemyTypes.TimeTemple_Statue && (Program.game.xEntityMaster.lxActiveEnemies[i].xBehaviour as BasicStatueAI).enCurrentAction == BasicStatueAI.Action.Incapacitated)
                    {
                        (Program.game.xEntityMaster.lxActiveEnemies[i].xBehaviour as BasicStatueAI).Break(true);
                    }
                }


                // Each LoodBall turns into a chest. The last one converted decides enSpawnedLood
                // for the chat at tick 130, and each one counts toward the lood quest and stats.
                foreach (DynamicEnvironment env in Program.game.xEntityMaster.dixDynamicEnvironment.Values)
                {
                    if (env is LoodBall)
                    {
                        enSpawnedLood = (env as LoodBall).TurnToChest();
                        bLoodHatchedInRoom = true;
                        Program.game.xLocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_GenericCounting(Quests.QuestCodex.QuestID._RogueLikeQuest_LoodHunt, 4);
                        CAS.LocalRogueLikeData.xStats.iLoodsDefeated++;
                    }
                }
            }

            if (bLoodHatchedInRoom)
            {
                if (iTimeSinceClear == 130)
                {
                    // Egg results always use the egg lines. Otherwise a coin flip chooses the
                    // generic lines; failing that, lines matching the item are used, with Null
                    // selecting the pin lines.
                    if (enSpawnedLood == ItemCodex.ItemTypes._Egg_GoldenLood || enSpawnedLood == ItemCodex.ItemTypes._Egg_TalentLood || enSpawnedLood == ItemCodex.ItemTypes._Egg_TreasureLood || enSpawnedLood == ItemCodex.ItemTypes._Egg_HealthLood || enSpawnedLood == ItemCodex.ItemTypes._Egg_PinLood)
                        Program.game._RogueLike_TryShowTrunkChat(new List<string> { "TrunkBubbleLood_Egg01", "TrunkBubbleLood_Egg02", "TrunkBubbleLood_Egg03" }, 4, true, "LoDe", false, 0);
                    else if (CAS.RandomInVisual.Next(2) == 0)
                        Program.game._RogueLike_TryShowTrunkChat(new List<string> { "TrunkBubbleLood_Generic01", "TrunkBubbleLood_Generic02", "TrunkBubbleLood_Generic03", "TrunkBubbleLood_Generic04" }, 4, true, "LoDG", false, 0);
                    else if (enSpawnedLood == ItemCodex.ItemTypes._Special_TalentOrbPickup)
                        Program.game._RogueLike_TryShowTrunkChat(new List<string> { "TrunkBubbleLood_Talent01", "TrunkBubbleLood_Talent02" }, 4, true, "LoDT", false, 0);
                    else if (enSpawnedLood == ItemCodex.ItemTypes._Consumable_HealthPotion)
                        Program.game._RogueLike_TryShowTrunkChat(new List<string> { "TrunkBubbleLood_Health01", "TrunkBubbleLood_Health02" }, 4, true, "LoDh", false, 0);
                    else if (enSpawnedLood == ItemCodex.ItemTypes._ArcadiaBlessings_LoodGold)
                        Program.game._RogueLike_TryShowTrunkChat(new List<string> { "TrunkBubbleLood_Gold01", "TrunkBubbleLood_Gold02" }, 4, true, "LoDg", false, 0);
                    else if (enSpawnedLood == ItemCodex.ItemTypes.Null)
                        Program.game._RogueLike_TryShowTrunkChat(new List<string> { "TrunkBubbleLood_Pin01", "TrunkBubbleLood_Pin02" }, 4, true, "LoDp", false, 0);
                    else
                        Program.game._RogueLike_TryShowTrunkChat(new List<string> { "TrunkBubbleLood_Treasure01", "TrunkBubbleLood_Treasure02" }, 4, true, "LoDt", false, 0);
                }
            }
            else if (iTimeSinceClear == 60)
            {
                // The orb reminder needs a boss room after floor 1, the TakenHealthOrb string flag
                // absent, and the local player below max HP.
                if (Program.game.xGameSessionData.xRogueLikeSession.iCurrentFloor != 1 && !Program.game.xGameSessionData.hsActiveStringFlags.Contains("TakenHealthOrb") && CAS.LocalPlayer.xEntity.xBaseStats.iHP < CAS.LocalPlayer.xEntity.xBaseStats.iMaxHP && CAS.CurrentRoom.enRoomType == RogueLikeMode.Room.RoomTypes.Boss)
                {
                    Program.game._RogueLike_TryShowTrunkChat(new List<string> { "TrunkBubbleHealthOrbLeft01" }, 4, true, "lhpO", false, 0);
                }
                else if (CAS.LocalPlayer.xEntity.xBaseStats.HPAsPercentage < 0.25f)
                {
                    if (CAS.CurrentRoom.enRoomType != RogueLikeMode.Room.RoomTypes.Boss)
                        Program.game._RogueLike_TryShowTrunkChat(new List<string> { "TrunkBubbleHurtRoomClear01", "TrunkBubbleHurtRoomClear02", "TrunkBubbleHurtRoomClear03", "TrunkBubbleHurtRoomClear04" }, 20, false, "HtRC", true, 0);
                    else
                        Program.game._RogueLike_TryShowTrunkChat(new List<string> { "TrunkBubbleHurtFloorClear01", "TrunkBubbleHurtFloorClear02", "TrunkBubbleHurtFloorClear03", "TrunkBubbleHurtFloorClear04" }, 20, false, "HtRC", true, 0);
                }
                else if (enClearGrade == GameSessionData.ArcadeGrade.S && CAS.RandomInVisual.Next(4) == 0)
                {
                    Program.game._RogueLike_TryShowTrunkChat(new List<string> { "TrunkBubbleQuickRoomClear01", "TrunkBubbleQuickRoomClear02", "TrunkBubbleQuickRoomClear03" }, 10, true, "QRClr", false, 0);
                }
            }


            // After the room is open, nothing below runs, so time stops accruing and no more
            // spawns or clears happen.
            if (bOpened)
                return;
            Game1 game = Program.game;
            game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iActiveTimeInRoom++;
            // Gold-bonus time accrues only while iTimeInRoom is below twice the par time.
            if (iTimeInRoom < iParTime * 2)
            {
                game.xGameSessionData.xRogueLikeSession.iActiveTimeForGoldBonus++;
            }


            #region S or die bishop speedrun challenge

            // Under the S-rank-or-die challenge, on the exact tick active time equals par,
            // lightning strikes every player. Non-clients first remove any barrier HP and then
            // deal 9999 damage.
            if (game.xGameSessionData.xRogueLikeSession.enBishopChallengeActive == GameSessionData.RogueLikeSession.BishopRunChallenges.SRankOrDie)
            {
                int iTime = game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iActiveTimeInRoom;
                if (iTime == iParTime)
                {
                    SoG.Program.game.xSoundSystem.PlayCue("Cloud_attack", new Vector2(283, 189));
                    foreach (PlayerView pv in game.dixPlayers.Values)
                    {
                        Program.game._EffectMaster_AddEffect(new SortedAnimated(pv.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_SeasonChange_GauntletLightningStrike, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            if (pv.xEntity.xBaseStats.iBarrierHP > 0)
                                Program.game._Player_TakeDamage(pv, pv.xEntity.xBaseStats.iBarrierHP, 0);
                            Program.game._Player_TakeDamage(pv, 9999, 0);
                        }
                    }
                }
            }
            #endregion

            // Clients stop here. Gauntlet spawning, bet effects and the clear check run on the
            // host or in local play, and clients learn of the clear through instruction 0.
            if (game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                return;



            #region roomGauntlet
            // Continuous gauntlet: enemies trickle in from the front wave while a live-count cap
            // and a threat budget hold.
            if (enGauntletType == GauntletType.Continuous)
            {
                iGauntletCounter++;
                // Each pending spawn counts down one tick. At 0 it is dropped from both parallel
                // lists at the same index.
                for (int i = 0; i < liGauntletEnemiesSpawning.Count; i++)
                {
                    liGauntletEnemiesSpawning[i]--;
                    if (liGauntletEnemiesSpawning[i] <= 0)
                    {
                        lxGauntletEnemiesSpawning.RemoveAt(i);
                        liGauntletEnemiesSpawning.RemoveAt(i);
                    }
                }


                bool bElite = false;
                // Threat budgets scale with the player count: 2 players give maxN 60 and maxWideN
                // 60 + 5 + 10 = 75.
                int maxN = 40 + game.xGameSessionData.xRogueLikeSession.iPlayersInRun * 10;
                int maxWideN =  maxN + 5 + game.xGameSessionData.xRogueLikeSession.iPlayersInRun * 5;
                int totalThreat = 0;
                Dictionary<EnemyCodex.EnemyTypes, int> dicEnemyCounter = new Dictionary<EnemyCodex.EnemyTypes, int>();
                // Tallies live enemies by type and sums their threat. Each elite adds 1 more
                // threat and sets bElite.
                foreach (Enemy en in lxEnemies)
                {
                    if (!en.bDefeated && en.xBaseStats.iHP > 0)
                    {
                        if (!dicEnemyCounter.ContainsKey(en.enType))
                            dicEnemyCounter[en.enType] = 1;
                        else
                            dicEnemyCounter[en.enType]++;
                        totalThreat += Program.game._RogueLike_GetEnemyThreatValueAndMaxOf(en.enType).iThreat;
                        if (en.xBehaviour.bIsElite)
                        {
                            totalThreat += 1;
                            bElite = true;
                        }
                    }
                }
                // Pending spawns are tallied the same way as live ones, so they count against the
                // caps before they appear.
                foreach (GauntletSpawn gs in lxGauntletEnemiesSpawning)
                {
                    if (!dicEnemyCounter.ContainsKey(gs.enType))
                        dicEnemyCounter[gs.enType] = 1;
                    else
                        dicEnemyCounter[gs.enType]++;
                    totalThreat += Program.game._RogueLike_GetEnemyThreatValueAndMaxOf(gs.enType).iThreat;
                    if (gs.bSpawnAsElite)
                    {
                        totalThreat += 1;
                        bElite = true;
                    }
                }

                // A new spawn is considered only when live plus pending enemies are below the
                // current cap, threat is within maxN, and the front wave still has entries.
                if (ActiveEnemies + liGauntletEnemiesSpawning.Count < iRoomStartingEnemyAmount && totalThreat <= maxN && llenGauntletWaves.Count > 0 && llenGauntletWaves[0].Count > 0)
                {
                    RogueLikeMode.EnemyThreatAndMax thisEnemy = Program.game._RogueLike_GetEnemyThreatValueAndMaxOf(llenGauntletWaves[0][0].enType);

                    // The head of the front wave is acceptable if its threat fits within maxWideN
                    // and its type is below its per-type maximum.
                    bool bAcceptable = (totalThreat + thisEnemy.iThreat <= maxWideN) && (dicEnemyCounter.ContainsKey(llenGauntletWaves[0][0].enType) == false || dicEnemyCounter[llenGauntletWaves[0][0].enType] < thisEnemy.iMax);
                    GauntletSpawn final = null;
                    // If the head is rejected and has a replacement type, the replacement is tried
                    // against a fixed budget of 50. Its per-type maximum is waived when it is the
                    // very last spawn of the gauntlet. On success, the head entry's type is
                    // rewritten.
                    if (bAcceptable == false && thisEnemy.enAcceptableReplacement != EnemyCodex.EnemyTypes.Null) //Is this doable by the replacement
                    {

                        EnemyCodex.EnemyTypes secondChoiceType = thisEnemy.enAcceptableReplacement;

                        thisEnemy = Program.game._RogueLike_GetEnemyThreatValueAndMaxOf(secondChoiceType);
                        if (totalThreat + thisEnemy.iThreat <= 50 && (((llenGauntletWaves.Count == 1 && llenGauntletWaves[0].Count == 1) || dicEnemyCounter.ContainsKey(secondChoiceType) == false || dicEnemyCounter[secondChoiceType] < thisEnemy.iMax)))
                        {
                            bAcceptable = true;
                            llenGauntletWaves[0][0].enType = secondChoiceType;
                        }
                    }
                    else if (llenGauntletWaves[0].Count == 1 && ActiveEnemies == 1)
                    {
                        bAcceptable = true;
                        if (bElite)
                            llenGauntletWaves[0][0].bSpawnAsElite = false;
                    }
                    if (bAcceptable)
                    {
                        final = llenGauntletWaves[0][0];
                    }
                    else
                    {
                        // Otherwise the second entry in line is tried under the same wide budget
                        // and per-type rule.
                        GauntletSpawn nextInLine = null;
                        if (llenGauntletWaves[0].Count > 1)
                            nextInLine = llenGauntletWaves[0][1];
                        if (nextInLine != null)
                            thisEnemy = Program.game._RogueLike_GetEnemyThreatValueAndMaxOf(nextInLine.enType);
                        if (nextInLine != null && totalThreat + thisEnemy.iThreat <= maxWideN && (dicEnemyCounter.ContainsKey(nextInLine.enType) == false || dicEnemyCounter[nextInLine.enType] < thisEnemy.iMax))
                        {
                            final = nextInLine;
                        }
                        else if (nextInLine != null && ActiveEnemies == 1 && nextInLine.enType == llenGauntletWaves[0][0].enType && lenGauntletUnblockEnemies.Count > 0)
                        {
                            EnemyCodex.EnemyTypes type = nextInLine.enType;
                            lenGauntletUnblockEnemies.Remove(type);
                            int counter = 0;
                            while (counter < llenGauntletWaves[0].Count && lenGauntletUnblockEnemies.Count > 0)
                            {
                                if (llenGauntletWaves[0][counter].enType != type)
                                    break;
                                llenGauntletWaves[0][counter].enType = lenGauntletUnblockEnemies[CAS.RandomInLogic.Next(lenGauntletUnblockEnemies.Count)];
                                if (CAS.DebugAssert())
                                    CAS.AddChatMessage("Changed next from " + type.ToString() + " to " + llenGauntletWaves[0][counter].enType.ToString());
                                counter++;
                            }
                        }
                    }
                    if (final != null)
                    {
                        // The Elmevo challenge quest (until completed this run) and the all-elite
                        // Bishop challenges force the chosen spawn to be elite.
                        if ((game.xGlobalData.WorldRelevantData.enActiveQuest == Quests.QuestCodex.QuestID._RogueLikeQuest_ElmevoChallenge01 && game.xGameSessionData.xRogueLikeSession.bQuestCompletedDuringRun == false) || game.xGameSessionData.xRogueLikeSession.enBishopChallengeActive == GameSessionData.RogueLikeSession.BishopRunChallenges.AllElites || game.xGameSessionData.xRogueLikeSession.enBishopChallengeActive == GameSessionData.RogueLikeSession.BishopRunChallenges.NoLevelsAllElites)
                        {
                            final.bSpawnAsElite = true;
                        }

                        int scatterMult = 10;

                        // Release happens only on every 10th gauntlet tick. On other ticks the
                        // chosen entry stays in its wave and is chosen afresh next time.
                        if(iGauntletCounter % scatterMult == 0)
                        {
                            // The spawn watcher is added only when a position was found. The entry
                            // then leaves the wave and is tracked as pending for 70 ticks.
                            if (TryFindSpawnPos(new List<Vector2>(), out Vector2 v2Chosen))
                            {
                                Program.game._EntityMaster_AddWatcher(new Watchers.ArcadeModeGauntletSpawnWatcher(final, v2Chosen, Enemy.iIDPool++));
                            }
                            llenGauntletWaves[0].Remove(final);
                            iGauntletAddsSpawned++;
                            // The cap grows by at most one per spawn. Starting at 3, it becomes 4
                            // after the 3rd add, 5 after the 5th and 6 after the 7th.
                            if (iRoomStartingEnemyAmount < 4 && iGauntletAddsSpawned > 2)
                            {
                                iRoomStartingEnemyAmount++;
                            }
                            else if (iRoomStartingEnemyAmount < 5 && iGauntletAddsSpawned > 4)
                            {
                                iRoomStartingEnemyAmount++;
                            }
                            else if (iRoomStartingEnemyAmount < 6 && iGauntletAddsSpawned > 6)
                            {
                                iRoomStartingEnemyAmount++;
                            }
                            iDontCheckClearIn = 70;
                            liGauntletEnemiesSpawning.Add(70);
                            lxGauntletEnemiesSpawning.Add(final);
                            // An emptied front wave is removed so the next wave becomes index 0.
                            if (llenGauntletWaves[0].Count == 0)
                                llenGauntletWaves.RemoveAt(0);
                        }
                    }
                }

            }
            #endregion


            // Under the regenerate bet, every 120 ticks each living enemy heals (floor * 4 + local
            // level * 2) * 5, e.g. floor 2 at level 10 gives (8 + 20) * 5 = 140.
            if (game.xGameSessionData.xRogueLikeSession.xCurrentFloor.enActiveBet == RogueLikeMode.RoomBaseBets.MonstersRegenerate)
            {
                if (iCounter % 120 == 0)
                {
                    int iHeal = (game.xGameSessionData.xRogueLikeSession.iCurrentFloor * 4 + game.xLocalPlayer.xViewStats.iLevel * 2) * 5;

                    foreach (Enemy en in lxEnemies)
                    {
                        if (en.xBaseStats.iHP > 0)
                        {
                            game._Enemy_Heal(en, (ushort)iHeal);
                        }
                    }
                }
            }
            // Under the slow bet, every player gets BuffFloat(4, 0.35f) added as a move-speed
            // debuff on each tick.
            if (game.xGameSessionData.xRogueLikeSession.xCurrentFloor.enActiveBet == RogueLikeMode.RoomBaseBets.SlowPlayers)
                foreach (PlayerView p in game.dixPlayers.Values)
                {
                    p.xEntity.xBaseStats.AddPercentageMoveSpeedDeBuff(new BaseStats.BuffFloat(4, 0.35f));
                }
            // Under the timed-clear bet, the failure trigger fires on every tick once active time
            // has reached par.
            if (game.xGameSessionData.xRogueLikeSession.xCurrentFloor.enActiveBet == RogueLikeMode.RoomBaseBets.ThirtySecClear)
            {
                int iTime = game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iActiveTimeInRoom;
                if (iTime >= iParTime)
                {
                    Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID._RogueLikeOption_RoomsBetFailed);
                }
            }


            // While the hold is running the clear check is skipped entirely, so spawns still
            // appearing cannot trigger a clear.
            if (iDontCheckClearIn > 0)
            {
                iDontCheckClearIn--;
                return;
            }

            // Clearing is checked in order: living enemies block it, then remaining waves, then
            // live dynamic objects.
            if (ActiveEnemies > 0)
                return;
            else if (llenGauntletWaves.Count > 0)
            {
                // In continuous mode an empty room does not release a whole wave. The counter
                // jumps to just below the start value, bQuickenContinuous is set, and spawning
                // continues tick by tick.
                if (enGauntletType == GauntletType.Continuous)
                {
                    if(iGauntletCounter< iContinuousGauntletSpawnStartAt)
                    {
                        iGauntletCounter = iContinuousGauntletSpawnStartAt - 1;
                    }
                    bQuickenContinuous = true;
                    return;
                }

                // Wave mode releases the whole front wave at once, staggered 10 ticks apart, and
                // holds the check for count * 10 + 80 ticks. Five enemies spawn at delays 0–40,
                // with a 130-tick hold.
                int gap = 10;
                iDontCheckClearIn = llenGauntletWaves[0].Count * gap + 80;
                List<Vector2> lv2AlreadyUsed = new List<Vector2>();
                for (int i = 0; i < llenGauntletWaves[0].Count; i++)
                {
                    GauntletSpawn e = llenGauntletWaves[0][i];
                    // Positions already used in this wave keep new ones at least 40 apart during
                    // the early tries. An enemy with no valid spot is left out.
                    if (TryFindSpawnPos(lv2AlreadyUsed, out Vector2 v2Chosen))
                    {
                        Program.game._EntityMaster_AddWatcher(new Watchers.ArcadeModeGauntletSpawnWatcher(e, v2Chosen, Enemy.iIDPool++, i * gap));
                        lv2AlreadyUsed.Add(v2Chosen);
                    }
                }
                llenGauntletWaves.RemoveAt(0);
                return;
            }
            // Any dynamic object not yet marked for destruction keeps the room closed.
            foreach (DynamicEnvironment env in lxDynamic)
            {
                if (!env.bToBeDestroyed)
                    return;
            }
            RoomClear();
        }


        /// <summary>
        /// One gauntlet entry: an enemy type and whether it spawns as elite. Entries are mutable,
        /// since Update rewrites the type and elite flag of queued entries.
        /// </summary>
        public class GauntletSpawn
        {
            public EnemyCodex.EnemyTypes enType;
            public bool bSpawnAsElite;

            public GauntletSpawn(EnemyCodex.EnemyTypes enType, bool bSpawnAsElite = false)
            {
                this.enType = enType;
                this.bSpawnAsElite = bSpawnAsElite;
            }

            /// <summary>
            /// Serialised as an Int32 type followed by a bool; the InMessage constructor must read
            /// them in the same order.
            /// </summary>
            public void Write(OutMessage om)
            {
                om.Write((int)enType);
                om.Write(bSpawnAsElite);
            }
            public GauntletSpawn(InMessage msg)
            {
                enType = (EnemyCodex.EnemyTypes)msg.ReadInt32();
                bSpawnAsElite = msg.ReadBoolean();
            }
        }

        /// <summary>
        /// None disables the gauntlet. Waves releases each whole wave when the room empties.
        /// Continuous trickles enemies in one at a time.
        /// </summary>
        public enum GauntletType : int
        {
            None,
            Waves,
            Continuous
        }

        /// <summary>
        /// Picks a random point in the room's spawn rectangle that does not hit static collision.
        /// For the first 19 tries it must also lie at least 40 units from every point in
        /// lv2AlreadyUsed; from then on only collision matters. Gives up at 100 tries. v2Chosen
        /// always holds the last trial, and the method returns true only when the loop ended before
        /// 100 tries.
        /// </summary>
        public bool TryFindSpawnPos(List<Vector2> lv2AlreadyUsed, out Vector2 v2Chosen)
        {
            Vector2 v2Trial;
            int iTries = 0;
            bool br = false;
            do
            {
                iTries++;
                v2Trial = Utility.RandomizePositionInsideRectangle(CAS.CurrentRoom.recSpawnRectangle, CAS.RandomInLogic);
                br = false;
                if (iTries < 20)
                {
                    foreach (Vector2 otherV2 in lv2AlreadyUsed)
                    {
                        if (Vector2.Distance(otherV2, v2Trial) < 40)
                        {
                            br = true;
                        }
                    }
                }

            } while ((br || Program.game._CollisionMaster_CheckVsStatic(v2Trial, 10, 1)) && iTries < 100);
            v2Chosen = v2Trial;
            if (iTries < 100)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Pays out the score reserved by RoomClear when leaving the room. The reservation is
        /// zeroed afterwards, so it is paid once; rooms with none reserved are skipped.
        /// </summary>
        public override void OnZoneOut()
        {
            if (Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom != null && Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iReservedScore != 0)
            {
                SoG.Program.game._RogueLike_AddScore(Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iReservedScore, "Room Clear");
                Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iReservedScore = 0;
            }
        }
    }

}
