/*
 * Runs the timed challenge rooms of the roguelike mode, each as a gate controller derived from
 * OpenGatesAtRoomClear. Every frame, Update counts frames and advances the room's active time
 * while the gates stay shut. Only a non-client checks for success or failure. Victory hands out
 * one reward item, opens the blockades and parks a room-clear score on the current room; OnZoneOut
 * later moves that score into the run's total. A server mirrors each outcome to clients through
 * SendNetworkInstruction with ID 0 for victory and 1 for defeat, and OnInstruction replays the
 * same method on the receiving side.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SoG;
using Watchers;
using Vector2 = Microsoft.Xna.Framework.Vector2;

namespace Bagmen
{
    /// <summary>
    /// Chicken-coop challenge: a non-client fails it once the frame counter passes twice the par
    /// time. Its own Update never calls Victory, so success arrives through OnInstruction or
    /// another caller.
    /// </summary>
    public class RogueLikeChickenChallange : OpenGatesAtRoomClear
    {
        public SuperChickenCoop xChickenCoop;
        public int iScoreToReward;
        /// <summary>
        /// Spawn point for the reward item; every challenge here uses the same coordinates.
        /// </summary>
        public Vector2 v2SpawnItemAt = new Vector2(324, 157);

        /// <summary>
        /// Finishes off every live non-chicken enemy in the whole entity list, not just this room's
        /// list, so the chickens survive the clean-up.
        /// </summary>
        public void KillEnemies()
        {
            foreach (Enemy v in Program.game.xEntityMaster.lxActiveEnemies)
            {
                // Enemies with zero or less HP are skipped, so already-dead enemies are not hit
                // again.
                if (v.enType != EnemyCodex.EnemyTypes.Chicken && v.xBaseStats.iHP > 0)
                {
                    // Clears the guard flag first so the damage below is not blocked.
                    v.xBaseStats.bUltimateGuard = false;
                    int iTemp = 999;

                    // Damage is at least 999 and never less than the enemy's HP: an enemy with 300
                    // HP takes 999, and one with 1500 HP takes 1500.
                    if (v.xBaseStats.iHP > 999)
                        iTemp = v.xBaseStats.iHP;

                    Program.game._Enemy_TakeDamage(v, iTemp, 0, new AttackPhase(this));
                }
            }
        }

        /// <summary>
        /// Grants the win: clears the stats counter, kills the leftover enemies, drops loot, opens
        /// the gates, then fills in the grade, the reserved score and the GUI room-clear data.
        /// </summary>
        public void Victory()
        {
            // Re-entry guard: once bOpened is set, later calls from a network instruction add no
            // second item, stat or score.
            if (bOpened)
                return;

            KillEnemies();

            RogueLikeMode.Room rZoneData = Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom;
            // Counts toward the player's global roguelike stats, so this must run once per clear.
            Program.game.xGlobalData.xLocalRoguelikeData.xStats.iChallengesCleared++;

            Vector2 v2 = v2SpawnItemAt;

            DestroyCoop();

            ItemCodex.ItemTypes loot = ItemCodex.ItemTypes._KeyItem_RoguelikeEssence;
            // Next(10) returns 0 to 9, so there is a 1 in 10 chance of roguelike essence; the
            // other 9 in 10 draw a random treasure from the session.
            if (RogueLikeMode.randNonSynched.Next(10) == 0)
                loot = ItemCodex.ItemTypes._KeyItem_RoguelikeEssence;
            else
                loot = Program.game.xGameSessionData.xRogueLikeSession.GetRandomNiceTreasure();

            // Drops the item at the fixed spawn point with an initial velocity of (0.6, 2.4).
            Program.game._EntityMaster_AddItem(loot, v2, 0, 1, new Vector2(0.2f, 0.8f) * 3);
            OpenBlockades();
            iTimeSinceClear = 1;

            GameSessionData.ArcadeGrade enGrade = GameSessionData.ArcadeGrade.C;
            Game1 g = Program.game;
            g._RogueLike_OnChallengeClear();
            
            int iTimeTaken = g.xGameSessionData.xRogueLikeSession.xCurrentRoom.iActiveTimeInRoom;
            if (iTimeTaken < iParTime)
                enGrade = GameSessionData.ArcadeGrade.S;
            else if (iTimeTaken < iParTime * 1.3f)
                enGrade = GameSessionData.ArcadeGrade.A;
            else if (iTimeTaken < iParTime * 1.7)
                enGrade = GameSessionData.ArcadeGrade.B;
            else
                enGrade = GameSessionData.ArcadeGrade.C;

            enGrade = GameSessionData.ArcadeGrade.S;

            int iMult = 1 + (byte)enGrade;
            // Only the server broadcasts, so a client replaying instruction 0 does not echo it
            // back.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(0);
            }

            // Hands the cleared room to the local GUI so the room-clear display can show it.
            g.xLocalPlayer.xGUIStuff.iRoomClearCounter = 1;
            // The expression reduces to floor × 125 × (1 + grade value). For example, on floor 3
            // with a grade whose underlying byte is 0, the reserved score is 3 × 125 × 1 = 375. It
            // is only banked in OnZoneOut.
            Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iReservedScore = (1 + (g.xGameSessionData.xRogueLikeSession.iCurrentFloor - 1)) * 125 * iMult;
            g.xGameSessionData.xRogueLikeSession.xCurrentRoom.enRoomGrade = enGrade;
            g.xLocalPlayer.xGUIStuff.xRoomCleared = g.xGameSessionData.xRogueLikeSession.xCurrentRoom;
        }
        public void DestroyCoop()
        {
        }
       /// <summary>
       /// Receives the IDs sent by Victory (0) and Defeat (1); any other ID is ignored.
       /// </summary>
       public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                Victory();
                return;
            }
            if (byInstructionID == 1)
            {
                Defeat();
                return;
            }
        }
        /// <summary>
        /// Fails the challenge: it broadcasts first when it runs on a server, then marks bFailed,
        /// opens the gates, switches off the coop, clears the remaining enemies and queues the
        /// failure watcher.
        /// </summary>
        public void Defeat()
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(1);
            }

            bFailed = true;
            OpenBlockades();
            // Stops the coop so it no longer acts after the failure.
            xChickenCoop.bActivated = false;
            KillEnemies();

            Program.game._EntityMaster_AddWatcher(new Watchers.RogueLikeChallengeFailWatcher(), true); return;
        }
        /// <summary>
        /// Per-frame driver. The frame counter runs even after the gates open, but the time limit
        /// and room time only apply while they are shut.
        /// </summary>
        public override void Update()
        {
            // Nothing advances during a cutscene, so neither the time limit nor the room timer
            // ticks.
            if (Program.game.xCutsceneMaster.bInCutscene)
                return;
            base.Update();
            // iCounter is the time-limit clock; it pauses on the game-over screen.
            if (Program.game.xStateMaster.enPlayingState != StateMaster.GameplayStates.GameOverScreen)
                iCounter++;

            // After a clear or a failure the rest is skipped, so room time stops growing.
            if (bOpened)
                return;

            // Room time is tracked on clients as well; only the fail decision below is left to the
            // host.
            Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iActiveTimeInRoom++;

            // Clients never decide the outcome and wait for the server's instruction.
            if (Program.game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            // Time limit is twice the par time: with iParTime 600, Defeat fires on the frame
            // iCounter reaches 1201.
            if (iCounter > iParTime * 2f)
            {
                Defeat();
            }
        }
        /// <summary>
        /// Banks the reserved score when the player leaves the room, then zeroes it so it is added
        /// only once; a zero value adds nothing.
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
    /// Pure time-limit challenge with no enemies or devices of its own: Update only enforces the 2×
    /// par limit, and success must come from OnInstruction or an outside call to Victory.
    /// </summary>
    public class ArbitraryTimedRoguelikeChallenge : OpenGatesAtRoomClear
    {
        public int iScoreToReward;
        public Vector2 v2SpawnItemAt = new Vector2(324, 157);

        /// <summary>
        /// Same reward flow as the other challenges, but it kills no enemies and does not set
        /// iTimeSinceClear.
        /// </summary>
        public void Victory()
        {
            if (bOpened)
                return;

            RogueLikeMode.Room rZoneData = Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom;
            Program.game.xGlobalData.xLocalRoguelikeData.xStats.iChallengesCleared++;

            Vector2 v2 = v2SpawnItemAt;

            ItemCodex.ItemTypes loot = ItemCodex.ItemTypes._KeyItem_RoguelikeEssence;
            if (RogueLikeMode.randNonSynched.Next(10) == 0)
                loot = ItemCodex.ItemTypes._KeyItem_RoguelikeEssence;
            else 
                loot = Program.game.xGameSessionData.xRogueLikeSession.GetRandomNiceTreasure();
            
            Program.game._EntityMaster_AddItem(loot, v2, 0, 1, new Vector2(0.2f, 0.8f) * 3);
            OpenBlockades();

            GameSessionData.ArcadeGrade enGrade = GameSessionData.ArcadeGrade.C;
            Game1 g = Program.game;
            g._RogueLike_OnChallengeClear();

            int iTimeTaken = g.xGameSessionData.xRogueLikeSession.xCurrentRoom.iActiveTimeInRoom;
            if (iTimeTaken < iParTime)
                enGrade = GameSessionData.ArcadeGrade.S;
            else if (iTimeTaken < iParTime * 1.3f)
                enGrade = GameSessionData.ArcadeGrade.A;
            else if (iTimeTaken < iParTime * 1.7)
                enGrade = GameSessionData.ArcadeGrade.B;
            else
                enGrade = GameSessionData.ArcadeGrade.C;

            enGrade = GameSessionData.ArcadeGrade.S;

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(0);
            }

            int iMult = 1 + (byte)enGrade;

            g.xLocalPlayer.xGUIStuff.iRoomClearCounter = 1;
            Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iReservedScore = (1 + (g.xGameSessionData.xRogueLikeSession.iCurrentFloor - 1)) * 125 * iMult;
            g.xGameSessionData.xRogueLikeSession.xCurrentRoom.enRoomGrade = enGrade;
            g.xLocalPlayer.xGUIStuff.xRoomCleared = g.xGameSessionData.xRogueLikeSession.xCurrentRoom;
        }
        public void Defeat()
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(1);
            }

            bFailed = true;
            OpenBlockades();

            Program.game._EntityMaster_AddWatcher(new Watchers.RogueLikeChallengeFailWatcher(), true); return;
        }
        /// <summary>
        /// Instruction 0 is also checked against bOpened here, on top of the same guard inside
        /// Victory.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0 && !bOpened)
            {
                Victory();
                return;
            }
            if (byInstructionID == 1)
            {
                Defeat();
                return;
            }
        }
        /// <summary>
        /// Same per-frame timing as the chicken challenge: the clock pauses in cutscenes and on the
        /// game-over screen.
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

            Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iActiveTimeInRoom++;

            if (Program.game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            // With iParTime 300, failure comes when iCounter reaches 601.
            if (iCounter > iParTime * 2f)
            {
                Defeat();
            }
        }
        /// <summary>
        /// Moves the reserved room-clear score into the run score exactly once when leaving the
        /// room.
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
    /// Kill-everything challenge: a non-client wins once every tracked enemy is beaten or skippable
    /// and every tracked dynamic entity is marked for destruction, and fails at twice the par time.
    /// </summary>
    public class RogueLikeDefeatEnemiesChallenge : OpenGatesAtRoomClear
    {
        public int iScoreToReward;
        public Vector2 v2SpawnItemAt = new Vector2(324, 157);
        /// <summary>
        /// When the room is already completed, the gates start open, so Update and Victory do
        /// nothing on a revisit.
        /// </summary>
        public RogueLikeDefeatEnemiesChallenge()
        {
            if (Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted == true)
                bOpened = true;
        }
        /// <summary>
        /// Unlike the chicken version, this only walks this room's enemy list and does not skip
        /// enemies by type or HP.
        /// </summary>
        public void KillEnemies()
        {
            foreach (Enemy v in lxEnemies)
            {
                v.xBaseStats.bUltimateGuard = false;
                int iTemp = 999;

                if (v.xBaseStats.iHP > 999)
                    iTemp = v.xBaseStats.iHP;

                Program.game._Enemy_TakeDamage(v, iTemp, 0, new AttackPhase(this));
            }  
                
        }

        /// <summary>
        /// The grade argument is replaced by S, so every caller gets the same score multiplier.
        /// </summary>
        public void Victory(GameSessionData.ArcadeGrade enGrade)
        {
            if (bOpened)
                return;
            enGrade = GameSessionData.ArcadeGrade.S;
            RogueLikeMode.Room rZoneData = Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom;
            Program.game.xGlobalData.xLocalRoguelikeData.xStats.iChallengesCleared++; 
            
            // Here the broadcast happens before the loot roll, so clients replay the victory
            // before the server's drop is made.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(0);
            }

            Vector2 v2 = v2SpawnItemAt;

            ItemCodex.ItemTypes loot = ItemCodex.ItemTypes._KeyItem_RoguelikeEssence;
            if (RogueLikeMode.randNonSynched.Next(10) == 0)
                loot = ItemCodex.ItemTypes._KeyItem_RoguelikeEssence;
            else
                loot = Program.game.xGameSessionData.xRogueLikeSession.GetRandomNiceTreasure();

            Program.game._EntityMaster_AddItem(loot, v2, 0, 1, new Vector2(0.2f, 0.8f) * 3);
            OpenBlockades();
            iTimeSinceClear = 1;

            Game1 g = Program.game;
            g._RogueLike_OnChallengeClear();

            int iMult = 1 + (byte)enGrade;
           
            g.xLocalPlayer.xGUIStuff.iRoomClearCounter = 1;
            Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iReservedScore = (1 + (g.xGameSessionData.xRogueLikeSession.iCurrentFloor - 1)) * 125 * iMult;
            g.xGameSessionData.xRogueLikeSession.xCurrentRoom.enRoomGrade = enGrade;
            g.xLocalPlayer.xGUIStuff.xRoomCleared = g.xGameSessionData.xRogueLikeSession.xCurrentRoom;
        }
        /// <summary>
        /// Failure path: flags bFailed, queues the failure watcher, opens the gates and forces the
        /// remaining tracked enemies down.
        /// </summary>
        public void Defeat()
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(1);
            }

            bFailed = true;
            Program.game._EntityMaster_AddWatcher(new Watchers.RogueLikeChallengeFailWatcher(), true);
            OpenBlockades();
            KillEnemies();
        }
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
        /// <summary>
        /// Unlike the other challenges, this Update has no cutscene check, so the time limit keeps
        /// running during cutscenes.
        /// </summary>
        public override void Update()
        {
            // base.Update runs first, every frame, even once the gates are open.
            base.Update();
            if (Program.game.xStateMaster.enPlayingState != StateMaster.GameplayStates.GameOverScreen)
                iCounter++;

            if (bOpened)
                return;

            Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iActiveTimeInRoom++;

            if (Program.game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            if (iCounter > iParTime * 2f)
            {
                Defeat();
            }

            // Returns on the first enemy still blocking the clear, so Victory is reached only if
            // no enemy blocks it; an empty enemy list blocks nothing.
            foreach (Enemy e in lxEnemies)
            {
                // Enemies with a NaN X position, or whose position is outside the current level
                // bounds, are marked skippable so they cannot hold the gates shut forever. NaN is
                // tested first because a NaN position has no meaningful point to test.
                if (float.IsNaN(e.xTransform.v2Pos.X) || !Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds.Contains(Utility.Vector2ToPoint(e.xTransform.v2Pos)))
                    e.bAllowSkipInRoguelike = true;
                // An enemy blocks the clear only while it is neither defeated nor skippable.
                if (!e.bDefeated && !e.bAllowSkipInRoguelike)
                    return;
            }

            // Every dynamic entity must also be flagged for destruction before the room counts as
            // cleared.
            foreach (var d in lxDynamic)
            {
                if (!d.bToBeDestroyed)
                    return;
            }

            // Reached only when neither loop returned, meaning all enemies and dynamic entities
            // are dealt with.
            Victory(GameSessionData.ArcadeGrade.S);
        }
        public override void OnZoneOut()
        {
            // This version also tolerates a null current room before reading the reserved score.
            if (Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom != null && Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iReservedScore != 0)
            {
                Program.game._RogueLike_AddScore(Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iReservedScore, "Room Clear");
                Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iReservedScore = 0;
            }
        }
    }

    /// <summary>
    /// No-damage challenge: surviving until the counter passes twice the par time wins, and taking
    /// one of four damage types while the gates are shut fails it.
    /// </summary>
    public class RogueLikeNoDamageChallange_OBSOLETE : OpenGatesAtRoomClear
    {
        public int iScoreToReward;
        public Vector2 v2SpawnItemAt = new Vector2(324, 157);

        public void KillEnemies()
        {
            foreach (Enemy v in lxEnemies)
            {
                v.xBaseStats.bUltimateGuard = false;
                int iTemp = 999;

                if (v.xBaseStats.iHP > 999)
                    iTemp = v.xBaseStats.iHP;

                Program.game._Enemy_TakeDamage(v, iTemp, 0, new AttackPhase(this));
            }
        }

        /// <summary>
        /// The reward flow matches the others, but the leftover enemies are killed at the end,
        /// after the score and GUI data are set.
        /// </summary>
        public void Victory(GameSessionData.ArcadeGrade enGrade)
        {
            if (bOpened)
                return;

            enGrade = GameSessionData.ArcadeGrade.S;

            RogueLikeMode.Room rZoneData = Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom;
            Program.game.xGlobalData.xLocalRoguelikeData.xStats.iChallengesCleared++;

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(0);
            }

            Vector2 v2 = v2SpawnItemAt;

            ItemCodex.ItemTypes loot = ItemCodex.ItemTypes._KeyItem_RoguelikeEssence;
            if (RogueLikeMode.randNonSynched.Next(10) == 0)
                loot = ItemCodex.ItemTypes._KeyItem_RoguelikeEssence;
            else
                loot = Program.game.xGameSessionData.xRogueLikeSession.GetRandomNiceTreasure();

            Program.game._EntityMaster_AddItem(loot, v2, 0, 1, new Vector2(0.2f, 0.8f) * 3);
            OpenBlockades();
            iTimeSinceClear = 1;

            Game1 g = Program.game;
            g._RogueLike_OnChallengeClear();

            int iMult = 1 + (byte)enGrade;

            g.xLocalPlayer.xGUIStuff.iRoomClearCounter = 1;
            Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iReservedScore = (1 + (g.xGameSessionData.xRogueLikeSession.iCurrentFloor - 1)) * 125 * iMult;
            g.xGameSessionData.xRogueLikeSession.xCurrentRoom.enRoomGrade = enGrade;
            g.xLocalPlayer.xGUIStuff.xRoomCleared = g.xGameSessionData.xRogueLikeSession.xCurrentRoom;
            KillEnemies();
        }
        public void Defeat()
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(1);
            }

            bFailed = true;
            Program.game._EntityMaster_AddWatcher(new Watchers.RogueLikeChallengeFailWatcher(), true);
            OpenBlockades();
            KillEnemies();
        }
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

            Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iActiveTimeInRoom++;

            if (Program.game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            // Reaching the time limit here is a win, not a loss, since the player went that long
            // without taking counted damage.
            if (iCounter > iParTime * 2f)
            {
                Victory(GameSessionData.ArcadeGrade.S);
            }
        }

        /// <summary>
        /// Player-damage callback. Only the Regular, Frost, Spirit and Knockout hurt types end the
        /// challenge; every other type is ignored.
        /// </summary>
        public void PlayerDamageRecall(PlayerView xView, int iInDamage, byte byType)
        {
            switch (byType)
            {
                case (byte)PlayerView.HurtType.Regular:
                case (byte)PlayerView.HurtType.Frost:
                case (byte)PlayerView.HurtType.Spirit:
                case (byte)PlayerView.HurtType.Knockout:
                    // The bOpened check stops damage taken after a clear or failure from
                    // triggering Defeat again.
                    if (!bOpened)
                        Defeat();
                    break;
            }
        }

        /// <summary>
        /// Hooks the damage callback when the challenge is added; OnZoneOut removes the same
        /// delegate, so the two must stay paired.
        /// </summary>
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
            // Unhooks the callback on leaving the room so it does not keep firing on later rooms.
            Program.game.lxCallOnPlayerDamage.Remove(PlayerDamageRecall);
        }
    }

    /// <summary>
    /// Perfect-guard challenge driven by xMachine: a non-client wins when every shot has been
    /// guarded and fails when the machine reports failure. Taking Regular damage also fails it.
    /// </summary>
    public class RogueLikePerfectGuardChallange : OpenGatesAtRoomClear
    {
        public int iScoreToReward;
        public Vector2 v2SpawnItemAt = new Vector2(324, 157);
        /// <summary>
        /// Device whose shot counters and bFailed flag Update reads to decide the outcome; it must
        /// be set before Update runs.
        /// </summary>
        public Unique_PerfectGuardRoguelikeChallenge xMachine;

        public void Victory(GameSessionData.ArcadeGrade enGrade)
        {
            if (bOpened)
                return;

            enGrade = GameSessionData.ArcadeGrade.S;

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(0);
            }

            RogueLikeMode.Room rZoneData = Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom;
            Program.game.xGlobalData.xLocalRoguelikeData.xStats.iChallengesCleared++;

            Vector2 v2 = v2SpawnItemAt;

            ItemCodex.ItemTypes loot = ItemCodex.ItemTypes._KeyItem_RoguelikeEssence;
            if (RogueLikeMode.randNonSynched.Next(10) == 0)
                loot = ItemCodex.ItemTypes._KeyItem_RoguelikeEssence;
            else
                loot = Program.game.xGameSessionData.xRogueLikeSession.GetRandomNiceTreasure();

            Program.game._EntityMaster_AddItem(loot, v2, 0, 1, new Vector2(0.2f, 0.8f) * 3);
            OpenBlockades();
            iTimeSinceClear = 1;

            Game1 g = Program.game;
            g._RogueLike_OnChallengeClear();

            int iMult = 1 + (byte)enGrade;
            
            g.xLocalPlayer.xGUIStuff.iRoomClearCounter = 1;
            Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iReservedScore = (1 + (g.xGameSessionData.xRogueLikeSession.iCurrentFloor - 1)) * 125 * iMult;
            g.xGameSessionData.xRogueLikeSession.xCurrentRoom.enRoomGrade = enGrade;
            g.xLocalPlayer.xGUIStuff.xRoomCleared = g.xGameSessionData.xRogueLikeSession.xCurrentRoom;
        }
        public void Defeat()
        {
            // The failure watcher is queued before the broadcast and the gate opening, unlike the
            // other Defeat methods.
            Program.game._EntityMaster_AddWatcher(new Watchers.RogueLikeChallengeFailWatcher(), true);
            
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(1);
            }

            bFailed = true;
            OpenBlockades();
        }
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

            Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iActiveTimeInRoom++;

            if (Program.game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            // Success needs the guarded count to equal the total shot count exactly; with 5 shots
            // the win comes on the frame iShotsGuarded reaches 5. The return keeps a same-frame
            // failure from also firing.
            if (xMachine.iShotsGuarded == xMachine.iNumberOfShots)
            {
                Victory(GameSessionData.ArcadeGrade.S);
                return;
            }
            else if (xMachine.bFailed)
            {
                Defeat();
            }
        }

        /// <summary>
        /// Only Regular damage fails this challenge; other hurt types are ignored.
        /// </summary>
        public void PlayerDamageRecall(PlayerView xView, int iInDamage, byte byType)
        {
            switch (byType)
            {
                case (byte)PlayerView.HurtType.Regular:
                    if (!bOpened)
                        Defeat();
                    break;
            }
        }

        /// <summary>
        /// Registers the damage callback; the OnZoneOut override removes it again.
        /// </summary>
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
            // Removes the damage hook after banking the score, so it does not outlive the room.
            Program.game.lxCallOnPlayerDamage.Remove(PlayerDamageRecall);
        }
    }

}
