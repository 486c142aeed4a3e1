/*
 * Runs four roguelike room challenges, each a subclass of OpenGatesAtRoomClear that the game
 * drives through OnAdd, a per-frame Update and OnZoneOut. The host decides each outcome: on the
 * host, Update and the player-damage callback detect success or failure and call
 * SendNetworkInstruction. Clients return early from the decision part of Update and act on the ids
 * that OnInstruction receives. Victory spawns a reward item, counts a cleared challenge and
 * reserves a room score. Defeat adds a RogueLikeChallengeFailWatcher and sets bFailed. OnZoneOut
 * pays any reserved score once and zeroes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework;
using Watchers;
using Bagmen;

namespace Bagmen
{
    /// <summary>
    /// Each player passes or fails on their own, judged by the damage type reported to
    /// PlayerDamageRecall. The gates open only in Update, once every player is in lxPlayersDone.
    /// </summary>
    public class RogueLikePerfectGuardChallange_AgainstEnemies : OpenGatesAtRoomClear
    {
        public int iScoreToReward;
        public Vector2 v2SpawnItemAt = new Vector2(324, 157);
        /// <summary>
        /// Players whose result is already settled; both PlayerDamageRecall and the room-pass check
        /// in Update read it.
        /// </summary>
        public List<PlayerView> lxPlayersDone = new List<PlayerView>();
        /// <summary>
        /// Chat bubbles are drawn at this NPC's position; while it is null, ShowHelpfulBubble does
        /// nothing.
        /// </summary>
        public NPC xMasterJi;

        /// <summary>
        /// Enemies tied to each player, which are killed after a delay once that player's result is
        /// settled; OnAdd creates one list for each player present at that moment.
        /// </summary>
        public Dictionary<PlayerView, List<Enemy>> dxlxConnectedEnemies = new Dictionary<PlayerView, List<Enemy>>();

        /// <summary>
        /// The player must already have an entry from OnAdd, because the dictionary indexer throws
        /// for a missing key.
        /// </summary>
        public void RegisterEnemyToPlayer(PlayerView xView, Enemy xEnemy)
        {
            dxlxConnectedEnemies[xView].Add(xEnemy);
        }

        #region Vic/Def

        /// <summary>
        /// Only bOpened guards this method, so a second call before the gates open would award a
        /// second item and add to the cleared count again.
        /// </summary>
        public void Victory(GameSessionData.ArcadeGrade enGrade)
        {
            if (bOpened)
                return;

            ShowHelpfulBubble_Praise();

            // The argument is always overwritten, so every clear is graded S whatever the caller
            // passes.
            enGrade = GameSessionData.ArcadeGrade.S;

            ///spawning stuff
            RogueLikeMode.Room xRoom = Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom;


            Program.game.xGlobalData.xLocalRoguelikeData.xStats.iChallengesCleared++;

            ItemCodex.ItemTypes enTypeToSpawn;
            // Next(10) returns 0 to 9, so the essence key item drops one time in ten and a random
            // treasure drops otherwise.
            if (RogueLikeMode.randNonSynched.Next(10) == 0)
                enTypeToSpawn = ItemCodex.ItemTypes._KeyItem_RoguelikeEssence;
            else
                enTypeToSpawn = Program.game.xGameSessionData.xRogueLikeSession.GetRandomNiceTreasure();

            // The last argument works out to (0.6, 2.4).
            Program.game._EntityMaster_AddItem(enTypeToSpawn, v2SpawnItemAt, 0f, 1, new Vector2(0.2f, 0.8f) * 3f);
            iTimeSinceClear = 1;




            /// end
            Game1 xGame = Program.game;
            xGame._RogueLike_OnChallengeClear();
            int i = 1 + (int)enGrade;
            xGame.xLocalPlayer.xGUIStuff.iRoomClearCounter = 1;
            // 1 + (floor - 1) is simply the current floor; for example, on floor 3 with i equal to
            // 2 the reserved score is 3 * 125 * 2 = 750. OnZoneOut pays it out.
            Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iReservedScore = (1 + (xGame.xGameSessionData.xRogueLikeSession.iCurrentFloor - 1)) * 125 * i;
            xGame.xGameSessionData.xRogueLikeSession.xCurrentRoom.enRoomGrade = enGrade;
            xGame.xLocalPlayer.xGUIStuff.xRoomCleared = xGame.xGameSessionData.xRogueLikeSession.xCurrentRoom;
        }
        /// <summary>
        /// This does not open the gates; Update opens them once every player's result is settled.
        /// </summary>
        public void Defeat()
        {
            Program.game._EntityMaster_AddWatcher(new RogueLikeChallengeFailWatcher(), true);
            bFailed = true;
        }

        #endregion
        #region Visuals & Helpful Stuff

        public void ShowHelpfulBubble(string sTextID, int iShowFor)
        {
            if (xMasterJi == null)
            {
                return;
            }
            bool bTopHalf;
            // The bubble's placement is chosen by whether the NPC's Y position lies below 9200.
            bTopHalf = xMasterJi.xTransform.v2Pos.Y < 9200.0;
            Program.game._EntityMaster_AddWatcher(new ArbitraryChatBubble(xMasterJi.xTransform.v2Pos, sTextID, bTopHalf, 120, iShowFor, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"), true);
        }
        public void ShowHelpfulBubble_TooEarly()
        {
            // Next(3) + 1 gives 1 to 3, which selects one of three text ids, for example
            // MasterJiTooEarly02.
            int iRand = CAS.RandomInVisual.Next(3) + 1;
            ShowHelpfulBubble("MasterJiTooEarly0" + iRand, 150);
            CAS.Camera.SetShake(30);
        }
        public void ShowHelpfulBubble_TooLate()
        {
            int iRand = CAS.RandomInVisual.Next(3) + 1;
            ShowHelpfulBubble("MasterJiTooLate0" + iRand, 150);
            CAS.Camera.SetShake(30);
        }
        public void ShowHelpfulBubble_Praise()
        {
            // Next(5) + 1 gives 1 to 5, and 2 is folded into 1, so only ids 1, 3, 4 and 5 are
            // shown, with 1 chosen two times in five.
            int iRand = CAS.RandomInVisual.Next(5) + 1;
            if (iRand == 2)
                iRand = 1;

            ShowHelpfulBubble("MasterJiGenericApproval0" + iRand, 120);
        }
        #endregion

        /// <summary>
        /// Ids 0, 1 and 3 carry the target player's number in afParams[0], and only that player's
        /// machine reacts: 0 is victory, 1 is defeat from a late hit, 3 is defeat from an early
        /// hit. Id 2 opens the gates for everyone.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                Byte bRecallID = (Byte)afParams[0];
                if (bRecallID == CAS.LocalPlayer.xEntity.byPlayerNumberOnServer)
                {
                    Victory(GameSessionData.ArcadeGrade.S);
                }
            }
            if (byInstructionID == 1)
            {
                Byte bRecallID = (Byte)afParams[0];
                if (bRecallID == CAS.LocalPlayer.xEntity.byPlayerNumberOnServer)
                {
                    Defeat();
                    ShowHelpfulBubble_TooLate();
                }
            }
            else
                if (byInstructionID == 2)
            {
                OpenBlockades();
            }
            else
                    if (byInstructionID == 3)
            {
                Byte bRecallID = (Byte)afParams[0];
                if (bRecallID == CAS.LocalPlayer.xEntity.byPlayerNumberOnServer)
                {
                    Defeat();
                    ShowHelpfulBubble_TooEarly();
                }
            }

        }
        /// <summary>
        /// A cutscene pauses everything, including base.Update. iCounter runs on every machine
        /// except during the game-over screen.
        /// </summary>
        public override void Update()
        {
            if (Program.game.xCutsceneMaster.bInCutscene)
                return;

            base.Update();

            if (Program.game.xStateMaster.enPlayingState != StateMaster.GameplayStates.GameOverScreen)
                iCounter++;
            // Room time and the pass check run only on a host or single player, and only until the
            // gates open.
            if (bOpened || Program.game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            Game1 xGame = Program.game;
            xGame.xGameSessionData.xRogueLikeSession.xCurrentRoom.iActiveTimeInRoom++;

            //Determine whether players have finished the challenge
            bool bRoomPassed = true;
            // With no players at all, bRoomPassed stays true and the room opens at once.
            foreach (PlayerView xView in Program.game.dixPlayers.Values)
            {
                if (!lxPlayersDone.Contains(xView))
                    bRoomPassed = false;
            }
            if (bRoomPassed)
            {
                OpenBlockades();
                SendNetworkInstruction(2);
            }
        }
        /// <summary>
        /// Called for every player hit while the challenge is registered. Each player is settled at
        /// most once, because players already in lxPlayersDone are ignored.
        /// </summary>
        public void PlayerDamageRecall(PlayerView xView, int iInDamage, Byte byType)
        {
            if (lxPlayersDone.Contains(xView))
                return;

            bool bFail = false;
            bool bEnemies = false;
            // Types 0, 1, 7 and 10 count as failure, type 2 as success, and any other type leaves
            // the player unsettled.
            switch (byType)
            {
                case 0:
                    {
                        bFail = true;
                        break;
                    }
                case 7:
                    {
                        bFail = true;
                        break;
                    }
                case 10:
                    {
                        bFail = true;
                        break;
                    }
                case 1:
                    {
                        bFail = true;
                        break;
                    }
            }

            if (bFail)
            {
                if (xView == CAS.LocalPlayer)
                {
                    Defeat();
                    // Type 1 counts as too early; the other failing types count as too late.
                    if (byType != 1)
                        ShowHelpfulBubble_TooLate();
                    else
                        ShowHelpfulBubble_TooEarly();
                }
                else
                {
                    // A remote player is told through the network with their player number, using
                    // id 3 for too early and id 1 for too late, which matches OnInstruction.
                    if (byType != 1)
                        SendNetworkInstruction(1, xView.xEntity.byPlayerNumberOnServer);
                    else
                        SendNetworkInstruction(3, xView.xEntity.byPlayerNumberOnServer);
                }
                lxPlayersDone.Add(xView);


            }
            else if (byType == 2)
            {
                // bFail is set here as well so that the enemy cleanup below runs on success as
                // well as failure; bEnemies records that it was a success.
                bFail = true;
                bEnemies = true;
                if (xView == CAS.LocalPlayer)
                {
                    Victory(GameSessionData.ArcadeGrade.S);
                }
                else
                {
                    SendNetworkInstruction(0, xView.xEntity.byPlayerNumberOnServer);
                }
                lxPlayersDone.Add(xView);
            }

            if (bFail)
            {
                // Each connected enemy gets its own KillEnemyAfterShortDelayWatcher. The delay is
                // 12 frames, or 80 for a PyroPumpkin when the player succeeded.
                for (int i = 0; i < dxlxConnectedEnemies[xView].Count; i++)
                {
                    EnemyCodex.EnemyTypes enType = dxlxConnectedEnemies[xView][i].enType;
                    int fuseDelay = 12;

                    if (enType == EnemyCodex.EnemyTypes.PyroPumpkin)
                    {
                        if (bEnemies)
                            fuseDelay = 80;
                    }
                    Program.game._EntityMaster_AddWatcher(new KillEnemyAfterShortDelayWatcher(dxlxConnectedEnemies[xView][i], fuseDelay), true);
                }
            }
        }


        /// <summary>
        /// The damage callback must be removed again, which OnZoneOut does.
        /// </summary>
        public override void OnAdd()
        {
            Program.game.lxCallOnPlayerDamage.Add(PlayerDamageRecall);
            //setup the list of enemies per player
            foreach (PlayerView xView in Program.game.dixPlayers.Values)
            {
                dxlxConnectedEnemies[xView] = new List<Enemy>();
            }
        }
        public override void OnZoneOut()
        {
            // The reserved score is zeroed after payment, so a second zone-out adds nothing.
            if (Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iReservedScore != 0)
            {
                Program.game._RogueLike_AddScore(Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iReservedScore, "Room Clear");
                Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iReservedScore = 0;
            }
            Program.game.lxCallOnPlayerDamage.Remove(PlayerDamageRecall);
        }
    }
    /// <summary>
    /// Taking damage of any counted type fails that player. Players still standing when time runs
    /// out, or when every enemy is gone, win.
    /// </summary>
    public class RogueLikeNoDamageChallengeMK2 : OpenGatesAtRoomClear
    {
        public int iScoreToReward;
        public Vector2 v2SpawnItemAt = new Vector2(324, 157);
        public List<PlayerView> lxPlayersDone = new List<PlayerView>();
        /// <summary>
        /// Ensures only the first Victory or Defeat takes effect on this machine.
        /// </summary>
        bool bHasSeenVictoryOrDefeat;
        public void KillEnemies()
        {
            foreach (Enemy xEnem in lxEnemies)
            {
                xEnem.xBaseStats.bUltimateGuard = false;
                int iActualDamage = 999;
                // The damage is at least 999, or the full HP when that is larger; for example, HP
                // 300 takes 999 and HP 1500 takes 1500. Ultimate guard is cleared first.
                if (xEnem.xBaseStats.iHP > 999)
                    iActualDamage = xEnem.xBaseStats.iHP;
                Program.game._Enemy_TakeDamage(xEnem, iActualDamage, 0, new AttackPhase(this));
            }
        }

        #region Vic/Def

        public void Victory(GameSessionData.ArcadeGrade enGrade)
        {
            // Both this flag and bOpened must be clear, so later victory broadcasts from the host
            // are ignored.
            if (bOpened || bHasSeenVictoryOrDefeat)
                return;

            bHasSeenVictoryOrDefeat = true;

            enGrade = GameSessionData.ArcadeGrade.S;

            ///spawning stuff
            RogueLikeMode.Room xRoom = Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom;


            Program.game.xGlobalData.xLocalRoguelikeData.xStats.iChallengesCleared++;

            ItemCodex.ItemTypes enTypeToSpawn;
            if (RogueLikeMode.randNonSynched.Next(10) == 0)
                enTypeToSpawn = ItemCodex.ItemTypes._KeyItem_RoguelikeEssence;
            else
                enTypeToSpawn = Program.game.xGameSessionData.xRogueLikeSession.GetRandomNiceTreasure();

            Program.game._EntityMaster_AddItem(enTypeToSpawn, v2SpawnItemAt, 0f, 1, new Vector2(0.2f, 0.8f) * 3f);
            iTimeSinceClear = 1;




            /// end
            Game1 xGame = Program.game;
            xGame._RogueLike_OnChallengeClear();
            int i = 1 + (int)enGrade;
            xGame.xLocalPlayer.xGUIStuff.iRoomClearCounter = 1;
            Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iReservedScore = (1 + (xGame.xGameSessionData.xRogueLikeSession.iCurrentFloor - 1)) * 125 * i;
            xGame.xGameSessionData.xRogueLikeSession.xCurrentRoom.enRoomGrade = enGrade;
            xGame.xLocalPlayer.xGUIStuff.xRoomCleared = xGame.xGameSessionData.xRogueLikeSession.xCurrentRoom;
        }
        public void Defeat()
        {
            if (bHasSeenVictoryOrDefeat)
                return;

            bHasSeenVictoryOrDefeat = true;

            Program.game._EntityMaster_AddWatcher(new RogueLikeChallengeFailWatcher(), true);
            bFailed = true;
        }

        #endregion

        /// <summary>
        /// Id 0 triggers victory on every machine without checking a player number. Id 1 defeats
        /// only the matching player, and id 2 opens the gates.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                Victory(GameSessionData.ArcadeGrade.S);
                return;
            }
            if (byInstructionID == 1)
            {
                Byte bRecallID = (Byte)afParams[0];
                if (bRecallID == CAS.LocalPlayer.xEntity.byPlayerNumberOnServer)
                    Defeat();
                return;
            }
            if (byInstructionID == 2)
            {
                OpenBlockades();
                return;
            }
        }
        public override void Update()
        {
            if (Program.game.xCutsceneMaster.bInCutscene)
                return;

            base.Update();

            if (Program.game.xStateMaster.enPlayingState != StateMaster.GameplayStates.GameOverScreen)
                iCounter++;

            if (bOpened)
                return;

            Game1 xGame = Program.game;
            // Unlike the guard challenge, room time is also counted on clients until the gates
            // open.
            xGame.xGameSessionData.xRogueLikeSession.xCurrentRoom.iActiveTimeInRoom++;

            if (Program.game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            //Determine whether players have finished the challenge
            bool bRoomPassed = true;
            // The room passes once every player is settled, whether by winning or by failing.
            foreach (PlayerView xView in Program.game.dixPlayers.Values)
            {
                if (!lxPlayersDone.Contains(xView))
                    bRoomPassed = false;
            }
            if (bRoomPassed)
            {
                OpenBlockades();
                KillEnemies();
                SendNetworkInstruction(2);
            }
            else
            {
                //Destroy enemies that are done being lame
                for (int i = 0; i < lxEnemies.Count; i++)
                {
                    // RemoveAt(i--) steps the index back so that the enemy shifted into slot i is
                    // also checked.
                    if (lxEnemies[i].xBaseStats.iHP <= 0 || lxEnemies[i].bDefeated)
                        lxEnemies.RemoveAt(i--);
                }

                //Determine if the challenge has timed out, or all enemies are doing blood cowardly victory dance
                if (iCounter > iParTime * 2 || lxEnemies.Count == 0)
                {
                    // The timeout comes when iCounter exceeds twice iParTime, for example after
                    // 1200 frames with iParTime 600, or when every enemy has been pruned. Every
                    // unsettled player then counts as done, so the next frame passes the room.
                    foreach (PlayerView xView in Program.game.dixPlayers.Values)
                    {
                        if (!lxPlayersDone.Contains(xView))
                        {
                            lxPlayersDone.Add(xView);
                        }
                    }
                    Victory(GameSessionData.ArcadeGrade.S);
                    // Sends id 0 three times, with player numbers 1 to 3 as the parameter.
                    for (int i = 1; i < 4; i++)
                    {
                        SendNetworkInstruction(0, i);
                    }
                }
            }
        }
        public void PlayerDamageRecall(PlayerView xView, int iInDamage, Byte byType)
        {
            if (lxPlayersDone.Contains(xView))
                return;

            // Any type other than 1 or 2 fails the player.
            if (byType != 1 && byType != 2)
            {
                if (xView == CAS.LocalPlayer)
                {
                    Defeat();
                }
                else
                {
                    SendNetworkInstruction(1, xView.xEntity.byPlayerNumberOnServer);
                }
                lxPlayersDone.Add(xView);
            }
        }


        public override void OnAdd()
        {
            Program.game.lxCallOnPlayerDamage.Add(PlayerDamageRecall);
        }
        public override void OnZoneOut()
        {
            if (Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iReservedScore != 0)
            {
                Program.game._RogueLike_AddScore(Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iReservedScore, "Room Clear");
                Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iReservedScore = 0;
            }
            Program.game.lxCallOnPlayerDamage.Remove(PlayerDamageRecall);
        }
    }
    /// <summary>
    /// Enemies must be defeated in the order set by RandomizeOrder. Every enemy except the current
    /// head carries ultimate guard and a crystal shield effect. Running out of time is a defeat.
    /// </summary>
    public class RogueLikeKillInOrderChallenge : OpenGatesAtRoomClear
    {
        public int iScoreToReward;
        public Vector2 v2SpawnItemAt = new Vector2(324, 170);

        /// <summary>
        /// The head of this list is the enemy that can be defeated now; the entry at index 1 is the
        /// next one to lose its shield.
        /// </summary>
        List<Enemy> lxDefeatOrder = new List<Enemy>();
        /// <summary>
        /// Shield effect watchers for the enemies that are still guarded.
        /// </summary>
        Dictionary<Enemy, EnemyAttachedEffectWatcher> dxxEffectWatchers = new Dictionary<Enemy, EnemyAttachedEffectWatcher>();
        public bool bShieldSetupDone = false;
        public void AddMonsterToDefeatOrder(Enemy x)
        {
            AttachEnemy(x);
            lxDefeatOrder.Add(x);

            // The first enemy added stays open to attack; every later one is guarded and shielded.
            if (lxDefeatOrder.Count > 1)
            {
                x.xBaseStats.bUltimateGuard = true;
                SortedAnimated xObj = Program.game._EffectMaster_AddEffect(new SortedAnimated(x.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Crystal_ShieldEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xObj.xRenderComponent.fVirtualHeight += x.xRenderComponent.fVirtualHeight;
                // The effect shares the enemy's transform, so it follows the enemy without being
                // updated separately. Its render offset is the enemy's approximate middle, moved
                // 16 units down in Y.
                xObj.xRenderComponent.xTransform = x.xTransform;
                xObj.xTransform = x.xTransform;
                xObj.xRenderComponent.v2OffsetRenderPos = x.xEnemyDescription.v2ApproximateOffsetToMid;
                xObj.xRenderComponent.v2OffsetRenderPos.Y += 16;
                dxxEffectWatchers[x] = Program.game._EntityMaster_AddWatcher(new EnemyAttachedEffectWatcher(x, xObj),true) as EnemyAttachedEffectWatcher;
            }
        }
        public void RandomizeOrder()
        {
            lxDefeatOrder.Clear();
            foreach (EnemyAttachedEffectWatcher xWatcher in dxxEffectWatchers.Values)
            {
                // Old shields are flagged for destruction before the dictionary is cleared, so
                // that no effect is left behind.
                xWatcher.bToBeDestroyed = true;
            }
            dxxEffectWatchers.Clear();

            // The indices are drawn from randLevelLoadStuff, from 0 to Count - 1 and Count of
            // them, and they set the defeat order.
            List<int> lxRandIndeces = Utility.GetListOfRandomNumbers(RogueLikeMode.randLevelLoadStuff, 0, lxEnemies.Count - 1, lxEnemies.Count, false);
            for (int i = 0; i < lxRandIndeces.Count; i++)
            {
                AddMonsterToDefeatOrder(lxEnemies[lxRandIndeces[i]]);
            }
        }
        public void KillEnemies()
        {
            foreach (Enemy xEnem in lxEnemies)
            {
                xEnem.xBaseStats.bUltimateGuard = false;
                if (xEnem.xBaseStats.iHP < 1000)
                    Program.game._Enemy_TakeDamage(xEnem, 999, 0, new AttackPhase(this));
                else
                    Program.game._Enemy_TakeDamage(xEnem, xEnem.xBaseStats.iHP, 0, new AttackPhase(this));
            }
        }

        #region Vic/Def

        /// <summary>
        /// On the server this also broadcasts id 0. A client reaches this method through
        /// OnInstruction, and since it is not the server, it does not send the id again.
        /// </summary>
        public void Victory(GameSessionData.ArcadeGrade enGrade)
        {
            if (bOpened)
                return;

            enGrade = GameSessionData.ArcadeGrade.S;
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                SendNetworkInstruction(0);

            Program.game.xGlobalData.xLocalRoguelikeData.xStats.iChallengesCleared++;

            ///spawning stuff
            RogueLikeMode.Room xRoom = Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom;



            ItemCodex.ItemTypes enTypeToSpawn;
            if (RogueLikeMode.randNonSynched.Next(10) == 0)
                enTypeToSpawn = ItemCodex.ItemTypes._KeyItem_RoguelikeEssence;
            else
                enTypeToSpawn = Program.game.xGameSessionData.xRogueLikeSession.GetRandomNiceTreasure();

            Program.game._EntityMaster_AddItem(enTypeToSpawn, v2SpawnItemAt, 0f, 1, new Vector2(0.2f, 0.8f) * 3f);

            // This challenge opens its gates on victory itself, rather than waiting for a later
            // Update.
            OpenBlockades();
            iTimeSinceClear = 1;




            /// end
            Game1 xGame = Program.game;
            xGame._RogueLike_OnChallengeClear();
            int i = 1 + (int)enGrade;
            xGame.xLocalPlayer.xGUIStuff.iRoomClearCounter = 1;
            Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iReservedScore = (1 + (xGame.xGameSessionData.xRogueLikeSession.iCurrentFloor - 1)) * 125 * i;
            xGame.xGameSessionData.xRogueLikeSession.xCurrentRoom.enRoomGrade = enGrade;
            xGame.xLocalPlayer.xGUIStuff.xRoomCleared = xGame.xGameSessionData.xRogueLikeSession.xCurrentRoom;
        }
        /// <summary>
        /// Defeat also opens the gates and kills every enemy; on the server it broadcasts id 1.
        /// </summary>
        public void Defeat()
        {
            Program.game._EntityMaster_AddWatcher(new RogueLikeChallengeFailWatcher(), true);
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                SendNetworkInstruction(1);

            bFailed = true;
            OpenBlockades();
            KillEnemies();
        }

        #endregion

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                Victory(GameSessionData.ArcadeGrade.S);
                return;
            }
            if (byInstructionID == 1)
            {
                Defeat();
                return;
            }
            if (byInstructionID == 2)
            {
                // Clients repeat the host's advance step: the next enemy loses its guard and
                // shield, then the head is dropped.
                if (lxDefeatOrder.Count > 1)
                {
                    lxDefeatOrder[1].xBaseStats.bUltimateGuard = false;
                    dxxEffectWatchers[lxDefeatOrder[1]].bOverrideDestroy = true;
                    dxxEffectWatchers.Remove(lxDefeatOrder[1]);
                }
                    
                if (lxDefeatOrder.Count > 0)
                    lxDefeatOrder.RemoveAt(0);
            }
        }
        /// <summary>
        /// The host checks the timeout, advances the order when the head falls, and declares
        /// victory once every enemy is down.
        /// </summary>
        public override void Update()
        {
            if (Program.game.xCutsceneMaster.bInCutscene)
                return;

            base.Update();

            if (Program.game.xStateMaster.enPlayingState != StateMaster.GameplayStates.GameOverScreen)
                iCounter++;

            if (bOpened)
                return;

            Game1 xGame = Program.game;
            xGame.xGameSessionData.xRogueLikeSession.xCurrentRoom.iActiveTimeInRoom++;

            if (Program.game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            // For example, with iParTime 600, defeat comes once iCounter passes 1200.
            if (iCounter > iParTime * 2)
            {
                Defeat();
            }

            // At most one enemy in the order advances per frame.
            if (lxDefeatOrder.Count > 0 && lxDefeatOrder[0].bDefeated)
            {
                // The entry at index 1 must be unguarded before RemoveAt(0), because afterwards it
                // sits at index 0. bOverrideDestroy is set on its shield watcher before the
                // watcher is dropped from the dictionary.
                if (lxDefeatOrder.Count > 1)
                {
                    lxDefeatOrder[1].xBaseStats.bUltimateGuard = false;
                    dxxEffectWatchers[lxDefeatOrder[1]].bOverrideDestroy = true;
                    dxxEffectWatchers.Remove(lxDefeatOrder[1]);
                }
                lxDefeatOrder.RemoveAt(0);
                SendNetworkInstruction(2);
            }

            // Enemies flagged bAllowSkipInRoguelike do not block victory. An empty enemy list wins
            // at once.
            foreach (Enemy xEnem in lxEnemies)
            {
                if (!xEnem.bDefeated && !xEnem.bAllowSkipInRoguelike)
                    return;
            }

            Victory(GameSessionData.ArcadeGrade.S);
        }

        public override void OnAdd()
        {
        }
        /// <summary>
        /// Pays the reserved score once and zeroes it; no damage callback is registered in this
        /// challenge.
        /// </summary>
        public override void OnZoneOut()
        {
            if (Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iReservedScore != 0)
            {
                Program.game._RogueLike_AddScore(Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iReservedScore, "Room Clear");
                Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iReservedScore = 0;
            }
        }
    }
    /// <summary>
    /// Statues revive a fixed time after they fall, so all of them have to be down at the same
    /// moment for the room to be won.
    /// </summary>
    public class RogueLikeKillStatuesAtSameTimeChallenge : OpenGatesAtRoomClear
    {
        public int iScoreToReward;
        public Vector2 v2SpawnItemAt = new Vector2(324, 170);
        /// <summary>
        /// Measured in host Update frames.
        /// </summary>
        public int iTimeBeforeEnemyRevive = 120;
        /// <summary>
        /// For each fallen statue, the number of frames counted since it was seen defeated.
        /// </summary>
        public Dictionary<Enemy,int> dxiDefeatedTime = new Dictionary<Enemy,int>();

        public void KillEnemies()
        {
            foreach (Enemy xEnem in lxEnemies)
            {
                xEnem.xBaseStats.bUltimateGuard = false;
                if (xEnem.xBaseStats.iHP < 1000)
                    Program.game._Enemy_TakeDamage(xEnem, 999, 0, new AttackPhase(this));
                else
                    Program.game._Enemy_TakeDamage(xEnem, xEnem.xBaseStats.iHP, 0, new AttackPhase(this));
            }
        }

        #region Vic/Def

        public void Victory(GameSessionData.ArcadeGrade enGrade)
        {
            if (bOpened)
                return;

            enGrade = GameSessionData.ArcadeGrade.S;
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                SendNetworkInstruction(0);

            Program.game.xGlobalData.xLocalRoguelikeData.xStats.iChallengesCleared++;

            ///spawning stuff
            RogueLikeMode.Room xRoom = Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom;



            ItemCodex.ItemTypes enTypeToSpawn;
            if (RogueLikeMode.randNonSynched.Next(10) == 0)
                enTypeToSpawn = ItemCodex.ItemTypes._KeyItem_RoguelikeEssence;
            else
                enTypeToSpawn = Program.game.xGameSessionData.xRogueLikeSession.GetRandomNiceTreasure();

            Program.game._EntityMaster_AddItem(enTypeToSpawn, v2SpawnItemAt, 0f, 1, new Vector2(0.2f, 0.8f) * 3f);

            OpenBlockades();
            iTimeSinceClear = 1;




            /// end
            Game1 xGame = Program.game;
            xGame._RogueLike_OnChallengeClear();
            int i = 1 + (int)enGrade;
            xGame.xLocalPlayer.xGUIStuff.iRoomClearCounter = 1;
            Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iReservedScore = (1 + (xGame.xGameSessionData.xRogueLikeSession.iCurrentFloor - 1)) * 125 * i;
            xGame.xGameSessionData.xRogueLikeSession.xCurrentRoom.enRoomGrade = enGrade;
            xGame.xLocalPlayer.xGUIStuff.xRoomCleared = xGame.xGameSessionData.xRogueLikeSession.xCurrentRoom;
        }
        public void Defeat()
        {
            Program.game._EntityMaster_AddWatcher(new RogueLikeChallengeFailWatcher(), true);
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                SendNetworkInstruction(1);

            bFailed = true;
            OpenBlockades();
            KillEnemies();
        }

        #endregion

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                Victory(GameSessionData.ArcadeGrade.S);
                return;
            }
            if (byInstructionID == 1)
            {
                Defeat();
                return;
            }

        }
        public override void Update()
        {
            if (Program.game.xCutsceneMaster.bInCutscene)
                return;

            base.Update();

            if (Program.game.xStateMaster.enPlayingState != StateMaster.GameplayStates.GameOverScreen)
                iCounter++;

            if (bOpened)
                return;

            Game1 xGame = Program.game;
            xGame.xGameSessionData.xRogueLikeSession.xCurrentRoom.iActiveTimeInRoom++;

            if (Program.game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            // Running out of time is a defeat, which opens the gates and kills every enemy.
            if (iCounter > iParTime * 2)
            {
                Defeat();
            }

            // A statue is added with a count of 0 on the frame it is first seen defeated and
            // counts up from the next frame. With 120, it revives 120 frames after it was added.
            foreach (Enemy xEnem in lxEnemies)
            {
                if (dxiDefeatedTime.ContainsKey(xEnem))
                {
                    dxiDefeatedTime[xEnem]++;
                    if (dxiDefeatedTime[xEnem] >= iTimeBeforeEnemyRevive)
                    {
                        // Every enemy in the room must use BasicStatueAI behaviour, because the
                        // result of the as cast is called without a null check.
                        dxiDefeatedTime.Remove(xEnem);
                        (xEnem.xBehaviour as Behaviours.BasicStatueAI).Revive();
                    }
                }
                else if (xEnem.bDefeated)
                {
                    dxiDefeatedTime.Add(xEnem, 0);
                }
            }
            // The challenge is won once no enemy is standing, apart from those allowed to be
            // skipped.
            foreach (Enemy xEnem in lxEnemies)
            {
                if (!xEnem.bDefeated && !xEnem.bAllowSkipInRoguelike)
                    return;
            }

            Victory(GameSessionData.ArcadeGrade.S);
        }

        public override void OnAdd()
        {
        }
        /// <summary>
        /// Pays the reserved score once and zeroes it.
        /// </summary>
        public override void OnZoneOut()
        {
            if (Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iReservedScore != 0)
            {
                Program.game._RogueLike_AddScore(Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iReservedScore, "Room Clear");
                Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iReservedScore = 0;
            }
        }
    }
}
