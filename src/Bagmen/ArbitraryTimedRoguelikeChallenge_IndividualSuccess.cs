/*
 * Runs a timed roguelike room challenge in which each player finishes on their own, by winning or
 * losing, and the room opens only when every player is finished. Results come in through
 * LocalVictory, LocalDefeat, VictoryForAll and, once MakeNoDamageChallenge has registered it, the
 * player-damage callback. A client forwards its own result to the server as instruction 3, and the
 * server gathers finished players in lxPlayersDone. Each Update counts frames toward EndTime, and
 * on the server it checks that list, then opens the blockades, kills the remaining enemies and
 * sends instruction 2 to clients. The score reserved on victory is only paid out in OnZoneOut.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;

namespace Bagmen
{
    public class ArbitraryTimedRoguelikeChallenge_IndividualSuccess : OpenGatesAtRoomClear
    {
        /// <summary>
        /// Players that have won or lost. The server compares it against every entry in dixPlayers
        /// to decide when to open the room, so only membership matters and a repeated entry changes
        /// nothing.
        /// </summary>
        public List<PlayerView> lxPlayersDone = new List<PlayerView>();
        public int iScoreToReward;
        /// <summary>
        /// Upper limit for iCounter in Update ticks; once iCounter exceeds it, the local player is
        /// defeated.
        /// </summary>
        public int EndTime;
        public Vector2 v2SpawnItemAt = new Vector2(324, 157);
        /// <summary>
        /// Set by the first Victory or Defeat that gets through, so only one result takes effect on
        /// this peer.
        /// </summary>
        private bool bHasSeenVictoryOrDefeat;
        private bool bFailOnPlayerHit;

        /// <summary>
        /// Makes any damage to a player who is not yet finished count as a loss. The callback added
        /// here is removed again in OnZoneOut.
        /// </summary>
        public void MakeNoDamageChallenge()
        {
            this.bFailOnPlayerHit = true;
            Program.game.lxCallOnPlayerDamage.Add(PlayerDamageRecall);
        }

        public void KillEnemies()
        {
            foreach (Enemy xEnemy in lxEnemies)
            {
                // Cleared before the hit, so the damage below is dealt with this flag off.
                xEnemy.xBaseStats.bUltimateGuard = false;
                // Deals 999, or the enemy's full HP when that is higher, so one hit always covers
                // the HP: 500 HP takes 999 and 1500 HP takes 1500.
                int iDamage = 999;
                if (xEnemy.xBaseStats.iHP > iDamage)
                    iDamage = xEnemy.xBaseStats.iHP;
                Program.game._Enemy_TakeDamage(xEnemy, iDamage, 0, new AttackPhase(this));
            }
        }

        private void Victory(GameSessionData.ArcadeGrade enGrade)
        {
            // Grants the room reward at most once. It returns if the blockades are already open or
            // a result has already been seen.
            if (this.bOpened)
                return;
            if (this.bHasSeenVictoryOrDefeat)
                return;
            this.bHasSeenVictoryOrDefeat = true;
            // The grade passed in is replaced by S, so every victory is graded and scored as S.
            enGrade = GameSessionData.ArcadeGrade.S;
            {
                ushort roomIndex = (ushort)Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iLocalID;

                Program.game.xGlobalData.xLocalRoguelikeData.xStats.iChallengesCleared += 1;

                // A treasure is spawned unless the RogueLikeTimeChallenge_000_Index flag is active
                // and either the local player has the Sand perk or floor plus run seed is even.
                bool bAlreadyHasTime = CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID.RogueLikeTimeChallenge_000_Index)
                    && (CAS.LocalPlayer.xViewStats.lenActivatedPerks.Contains(RogueLikeMode.Perks.Sand) || (CAS.RogueLikeSession.iCurrentFloor + CAS.RogueLikeSession.iRunSeed) % 2 == 0);

                if (!bAlreadyHasTime)
                {
                    ItemCodex.ItemTypes enTreasure;
                    // One chance in ten for a roguelike essence; otherwise a random treasure from
                    // the session.
                    if (RogueLikeMode.randNonSynched.Next(10) == 0)
                    {
                        enTreasure = ItemCodex.ItemTypes._KeyItem_RoguelikeEssence;
                    }
                    else
                    {
                        enTreasure = Program.game.xGameSessionData.xRogueLikeSession.GetRandomNiceTreasure();
                    }
                    Program.game._EntityMaster_AddItem(enTreasure, v2SpawnItemAt, 0, 1, new Vector2(.2f, .8f) * 3);
                }
                this.iTimeSinceClear = 1;


                Game1 g = Program.game;
                g._RogueLike_OnChallengeClear();

                int iScore = 1 + (byte)enGrade;
                g.xLocalPlayer.xGUIStuff.iRoomClearCounter = 1;

                // Reduces to floor × 125 × iScore, where iScore is one more than the grade's byte
                // value, so on floor 3 it is 375 × iScore. The score is only reserved here and is
                // added in OnZoneOut.
                Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iReservedScore
                    = (1 + (g.xGameSessionData.xRogueLikeSession.iCurrentFloor - 1)) * 125 * iScore;

                g.xGameSessionData.xRogueLikeSession.xCurrentRoom.enRoomGrade = enGrade;
                g.xLocalPlayer.xGUIStuff.xRoomCleared = g.xGameSessionData.xRogueLikeSession.xCurrentRoom;
            }
        }

        /// <summary>
        /// Records the local player's win. A client sends its server player number as instruction 3
        /// so the server can add it to lxPlayersDone, while the server adds itself directly.
        /// </summary>
        public void LocalVictory()
        {
            this.Victory(GameSessionData.ArcadeGrade.S);

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                this.SendNetworkInstruction(3, CAS.LocalPlayer.xEntity.byPlayerNumberOnServer);
            }
            else
            {
                this.lxPlayersDone.Add(CAS.LocalPlayer);
            }
        }

        /// <summary>
        /// Same reporting path as LocalVictory, but for a loss.
        /// </summary>
        public void LocalDefeat()
        {
            this.Defeat();

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                this.SendNetworkInstruction(3, CAS.LocalPlayer.xEntity.byPlayerNumberOnServer);
            }
            else
            {
                this.lxPlayersDone.Add(CAS.LocalPlayer);
            }
        }


        public void Defeat()
        {
            if (this.bHasSeenVictoryOrDefeat)
                return;
            this.bHasSeenVictoryOrDefeat = true;
            Program.game._EntityMaster_AddWatcher(new Watchers.RogueLikeChallengeFailWatcher());
            this.bFailed = true;
        }

        /// <summary>
        /// Instructions 0 and 1 carry a player number and act only on the peer whose local player
        /// has that number. Instruction 2 opens the blockades here, and instruction 3 is a client's
        /// report from LocalVictory or LocalDefeat, which the server adds to lxPlayersDone.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                if (CAS.LocalPlayer.xEntity.byPlayerNumberOnServer == (byte)afParams[0])
                    this.Victory(GameSessionData.ArcadeGrade.S);
            }

            if (byInstructionID == 1)
            {
                if (CAS.LocalPlayer.xEntity.byPlayerNumberOnServer == (byte)afParams[0])
                    this.Defeat();


            }
            else if (byInstructionID == 2)
            {
                this.OpenBlockades();
            }
            else if (byInstructionID == 3)
            {
                //One more player done, count 'er towards victory condition
                this.lxPlayersDone.Add(Program.game._Player_GetPlayerViewByNumber((byte)afParams[0]));
            }
        }

        public override void Update()
        {
            // Nothing advances during a cutscene, including the base update and the timer.
            if (Program.game.xCutsceneMaster.bInCutscene)
                return;

            base.Update();

            // The timer stops on the game-over screen, so time spent there does not count toward
            // EndTime.
            if (Program.game.xStateMaster.enPlayingState != StateMaster.GameplayStates.GameOverScreen)
                this.iCounter += 1;

            // Once the blockades are open, the counter above still runs but the challenge logic
            // stops.
            if (this.bOpened)
                return;

            Game1 g = Program.game;
            g.xGameSessionData.xRogueLikeSession.xCurrentRoom.iActiveTimeInRoom += 1;

            if (this.iCounter > this.EndTime)
            {
                this.LocalDefeat();
            }

            // Only the server decides when all players are done.
            if (Program.game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            bool bAllPlayersAchievedVictoryOrDefeat = true;
            foreach (PlayerView xView in Program.game.dixPlayers.Values)
            {
                if (!lxPlayersDone.Contains(xView))
                    bAllPlayersAchievedVictoryOrDefeat = false;
            }

            if (bAllPlayersAchievedVictoryOrDefeat)
            {
                this.OpenBlockades();
                this.KillEnemies();
                this.SendNetworkInstruction(2);
                return;
            }
            else
            {
                for (int i = 0; i < lxEnemies.Count; i++)
                {
                    if (lxEnemies[i].xBaseStats.iHP <= 0 || lxEnemies[i].bDefeated)
                    {
                        // The i-- keeps the index on the element that slid into the removed slot,
                        // so no enemy is skipped.
                        lxEnemies.RemoveAt(i--);
                    }
                }
            }
        }

        /// <summary>
        /// Marks every player as done, wins locally, and sends instruction 0 to player numbers 1, 2
        /// and 3 so each of those peers runs Victory.
        /// </summary>
        public void VictoryForAll()
        {
            foreach (PlayerView xView in Program.game.dixPlayers.Values)
            {
                if (!lxPlayersDone.Contains(xView))
                    lxPlayersDone.Add(xView);
            }
            this.Victory(GameSessionData.ArcadeGrade.S);
            for (int i = 1; i < 4; i++)
                this.SendNetworkInstruction(0, i);
        }

        public override void OnZoneOut()
        {
            // Pays the reserved score once and then zeroes it, so a second zone-out adds nothing.
            if (Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iReservedScore != 0)
            {
                Program.game._RogueLike_AddScore(Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iReservedScore, "Room Clear");
                Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iReservedScore = 0;
            }
            if (this.bFailOnPlayerHit)
                Program.game.lxCallOnPlayerDamage.Remove(PlayerDamageRecall);
        }

        /// <summary>
        /// Damage to an already finished player is ignored. The local player loses at once; for any
        /// other player, instruction 1 with that player's number makes the owning peer run Defeat.
        /// The player is added in both cases, so the loss counts toward the server's all-done
        /// check.
        /// </summary>
        public void PlayerDamageRecall(PlayerView xView, int iInDamage, byte byType)
        {
            if (lxPlayersDone.Contains(xView))
                return;
            if (xView == CAS.LocalPlayer)
                this.Defeat(); //Instant defeat
            else
                this.SendNetworkInstruction(1, xView.xEntity.byPlayerNumberOnServer);

            lxPlayersDone.Add(xView);
        }
    }
}
