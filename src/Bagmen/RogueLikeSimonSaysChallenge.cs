/*
 * Runs a per-player memory challenge. A Simon glockenspiel and three NPCs play a note sequence,
 * and the owner repeats it on a second glockenspiel. PlaceGlockenSpiels must run first to create
 * the instruments and NPCs, and GenerateSequence then fills liFullSequence. Update drives a state
 * machine in which even states play a growing prefix of the sequence and odd states wait for the
 * player, and the GlockenSpielSays methods advance or end it. Results act locally for the owner or
 * travel as network instructions, and the host opens the blockades once every player view is in
 * lxPlayersDone.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;

namespace Bagmen
{
    public class RogueLikeSimonSaysChallenge : OpenGatesAtRoomClear
    {
        /// <summary>
        /// These three NPCs act as the bell players for notes 0, 1 and 2. SimonHitBell animates the
        /// matching one.
        /// </summary>
        public SoG.NPC xNanana_Low;
        public SoG.NPC xDadida_Mid;
        public SoG.NPC xLalala_High;

        public SoG.Puzzle_ArcadeModeGlockenSpiel xGlockenSpiel_Simon;
        public SoG.Puzzle_ArcadeModeGlockenSpiel xGlockenSpiel_Player;
        public List<SoG.PlayerView> lxPlayersDone = new List<SoG.PlayerView>();

        /// <summary>
        /// Ticks since the current state began; every state change resets it.
        /// </summary>
        public int iCounter;

        /// <summary>
        /// State -1 is a 30-tick intro. Even states 0, 2 and 4 play notes, and odd states 1, 3 and
        /// 5 wait for the player; success in state 5 wins the challenge.
        /// </summary>
        public int iState = -1;

        /// <summary>
        /// Per-note delay counters. At 0 a counter is idle; SimonHitBell sets it to 1, and Update
        /// strikes the Simon glockenspiel when it reaches 16.
        /// </summary>
        public int iLowSequence;
        public int iMidSequence;
        public int iHighSequence;

        public List<int> liFullSequence = new List<int>();

        public Vector2 v2SpawnItemAt = new Vector2(324, 157);
        private bool bHasSeenVictoryOrDefeat;
        public SoG.PlayerView xOwnerView;
        public bool bIsForLocalPlayer { get { return xOwnerView == SoG.CAS.LocalPlayer; } }
        /// <summary>
        /// Draws values from 0 to 2 and rerolls any draw that would make three equal notes in a
        /// row. For example, after 1, 1 another 1 is discarded and i is decremented to retry the
        /// slot. The full sequence is handed to the player glockenspiel, and Update later narrows
        /// it for each round.
        /// </summary>
        public void GenerateSequence(Random rand, int iLength = 7)
        {
            this.liFullSequence.Clear();
            for (int i = 0; i < iLength; i++)
            {
                int W = rand.Next(3);

                // The Count check guards the i - 1 and i - 2 indexes. Count equals i here because
                // every accepted draw adds exactly one entry.
                if (this.liFullSequence.Count >= 2 && this.liFullSequence[i - 1] == W && this.liFullSequence[i - 2] == W)
                {
                    i--;
                    continue;
                }
                this.liFullSequence.Add(W);
            }

            this.xGlockenSpiel_Player.SetTargetSequence(this.liFullSequence);
        }

        public void Victory(SoG.GameSessionData.ArcadeGrade enGrade)
        {
            if (!this.bIsForLocalPlayer || this.bOpened || this.bHasSeenVictoryOrDefeat)
                return;
            this.bHasSeenVictoryOrDefeat = true;
            // The incoming grade is replaced, so every clear is recorded and scored as grade S.
            enGrade = SoG.GameSessionData.ArcadeGrade.S;

            SoG.RogueLikeMode.Room rogueLikeRoomBlueprint = SoG.Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom;

            SoG.Program.game.xGlobalData.xLocalRoguelikeData.xStats.iChallengesCleared++;

            SoG.ItemCodex.ItemTypes enType;
            // One draw in ten gives a roguelike essence key item instead of a random treasure.
            if (SoG.RogueLikeMode.randNonSynched.Next(10) == 0)
            {
                enType = SoG.ItemCodex.ItemTypes._KeyItem_RoguelikeEssence;
            }
            else
            {
                enType = SoG.Program.game.xGameSessionData.xRogueLikeSession.GetRandomNiceTreasure();
            }

            SoG.Program.game._EntityMaster_AddItem(enType, this.v2SpawnItemAt, 0f, 1, new Vector2(0.2f, 0.8f) * 3);

            this.iTimeSinceClear = 1;

            SoG.Game1 game = SoG.Program.game;
            game._RogueLike_OnChallengeClear();

            int iRank = 1 + (int)enGrade;

            game.xLocalPlayer.xGUIStuff.iRoomClearCounter = 1;
            // This works out to floor * 125 * iRank; on floor 2 it is 250 * iRank.
            SoG.Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iReservedScore = ((1 + (game.xGameSessionData.xRogueLikeSession.iCurrentFloor - 1)) * 125 * iRank);
            game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enRoomGrade = enGrade;

            game.xLocalPlayer.xGUIStuff.xRoomCleared = game.xGameSessionData.xRogueLikeSession.xCurrentRoom;
        }

        public void Defeat()
        {
            if (!this.bIsForLocalPlayer || this.bHasSeenVictoryOrDefeat)
                return;
            this.bHasSeenVictoryOrDefeat = true;

            SoG.Program.game._EntityMaster_AddWatcher(new Watchers.RogueLikeChallengeFailWatcher(), true);
            this.bFailed = true;
        }

        /// <summary>
        /// Same instruction codes as the other challenge rooms, except that instruction 2 only
        /// opens the blockades. Instruction 3 reads afParams[0], so it needs at least one
        /// parameter.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
                this.Victory(SoG.GameSessionData.ArcadeGrade.S);
            if (byInstructionID == 1)
            {
                this.Defeat();
                return;
            }
            if (byInstructionID == 2)
            {
                OpenBlockades();
                return;
            }
            if (byInstructionID == 3)
            {
                this.iState = (int)afParams[0];
                this.iCounter = 0;
            }
        }

        public void HideGlockenSpiels()
        {
        }

        /// <summary>
        /// Both glockenspiels are spawned inactive, and the player one stays unplayable until
        /// Update enables it for an answer round. Only the player glockenspiel gets this object as
        /// xOwnerBag, and xOwnerView decides which machine resolves the results.
        /// </summary>
        public void PlaceGlockenSpiels(Vector2 v2Simon, Vector2 v2Player, SoG.PlayerView xOwnerView, int ibitColliderLayers)
        {
            this.xGlockenSpiel_Simon = (SoG.Puzzle_ArcadeModeGlockenSpiel)SoG.Program.game._EntityMaster_AddDynamicEnvironment(SoG.DynamicEnvironmentCodex.ObjectTypes.DE_Lostwood_PlaygroundGeanFasVid, v2Simon, 0, ibitColliderLayers);
            this.xGlockenSpiel_Simon.bActive = false;

            this.xNanana_Low = SoG.Program.game._EntityMaster_AddNPC(SoG.NPCCodex.NPCTypes.Fae_Nanana, new Vector2(229, 154));
            this.xDadida_Mid = SoG.Program.game._EntityMaster_AddNPC(SoG.NPCCodex.NPCTypes.Fae_Nanana, new Vector2(249, 154));
            this.xLalala_High = SoG.Program.game._EntityMaster_AddNPC(SoG.NPCCodex.NPCTypes.Fae_Nanana, new Vector2(272, 154));

            this.xGlockenSpiel_Player = (SoG.Puzzle_ArcadeModeGlockenSpiel)SoG.Program.game._EntityMaster_AddDynamicEnvironment(SoG.DynamicEnvironmentCodex.ObjectTypes.DE_Lostwood_PlaygroundGeanFasVid, v2Player, 0, ibitColliderLayers);
            this.xGlockenSpiel_Player.bActive = false;
            this.xGlockenSpiel_Player.xOwnerBag = this;
            this.xOwnerView = xOwnerView;
        }

        public override void OnAdd()
        {
        }

        /// <summary>
        /// Value 0 is the low bell, 1 the mid bell and any other value the high bell. The NPC
        /// animation restarts now, and the bell sounds 15 updates later from Update.
        /// </summary>
        public void SimonHitBell(int iWhich)
        {
            if (iWhich == 0)
            {
                this.iLowSequence = 1;
                this.xNanana_Low.xRenderComponent.SwitchAnimation(5, SoG.Animation.CancelOptions.RestartIfPlaying);
            }
            else if (iWhich == 1)
            {
                this.iMidSequence = 1;
                this.xDadida_Mid.xRenderComponent.SwitchAnimation(5, SoG.Animation.CancelOptions.RestartIfPlaying);
            }
            else
            {
                this.iHighSequence = 1;
                this.xLalala_High.xRenderComponent.SwitchAnimation(5, SoG.Animation.CancelOptions.RestartIfPlaying);
            }
        }

        /// <summary>
        /// Unlike success, this does not depend on iState. The owner is marked done whether the
        /// failure was applied locally or sent as instruction 1.
        /// </summary>
        public void GlockenSpielSaysFail()
        {
            if (this.bIsForLocalPlayer)
                this.Defeat();
            else
                this.SendNetworkInstruction(1);

            this.lxPlayersDone.Add(this.xOwnerView);
        }

        public void GlockenSpielSaysSuccess()
        {
            // State 5 is the last answer round, which holds six notes. Earlier successes move on
            // to the next playback state and broadcast it with instruction 3.
            if (this.iState == 5)
            {
                if (this.bIsForLocalPlayer)
                {
                    this.Victory(SoG.GameSessionData.ArcadeGrade.S);
                }
                else
                {
                    this.SendNetworkInstruction(0);
                }
                this.lxPlayersDone.Add(this.xOwnerView);
                return;
            }
            this.iState++;
            this.iCounter = 0;

            this.SendNetworkInstruction(3, iState);
        }

        public override void Update()
        {
            if (SoG.Program.game.xCutsceneMaster.bInCutscene)
                return;

            // Each active counter climbs from 1 to 16 over 15 updates and then strikes the Simon
            // glockenspiel.
            int iSequenceRate = 16;
            if (this.iLowSequence > 0)
            {
                this.iLowSequence++;
                if (this.iLowSequence == iSequenceRate)
                {
                    this.xGlockenSpiel_Simon.ClockHit(0);
                    this.iLowSequence = 0;
                }
            }
            if (this.iMidSequence > 0)
            {
                this.iMidSequence++;
                if (this.iMidSequence == iSequenceRate)
                {
                    this.xGlockenSpiel_Simon.ClockHit(1);
                    this.iMidSequence = 0;
                }
            }
            if (this.iHighSequence > 0)
            {
                this.iHighSequence++;
                if (this.iHighSequence == iSequenceRate)
                {
                    this.xGlockenSpiel_Simon.ClockHit(2);
                    this.iHighSequence = 0;
                }
            }

            this.iCounter++;

            int iHitRate = 38;
            // The intro waits 30 ticks before the first playback round starts.
            if (this.iState == -1)
            {
                if (this.iCounter >= 30)
                {
                    this.iState = 0;
                    this.iCounter = 0;
                }
            }
            else if (this.iState % 2 == 0 && this.iCounter % iHitRate == 0)
            {
                // Notes play every 38 ticks, so a counter of 38 gives index 0, 76 gives index 1,
                // and so on.
                int iWhich = this.iCounter / iHitRate - 1;
                this.SimonHitBell(this.liFullSequence[iWhich]);
                SoG.CAS.AddChatMessage("Slam: " + iWhich + " is " + this.liFullSequence[iWhich]);
                // A round ends after its last note, since 1 + iState / 2 * 2 equals iState + 1 for
                // even states. State 0 stops at index 1 after two notes, state 2 at index 3 after
                // four, and state 4 at index 5 after six.
                if (iWhich == 1 + this.iState / 2 * 2)
                {
                    this.iState++;
                    this.iCounter = 0;
                    this.xGlockenSpiel_Player.bActive = true;
                    // The player must repeat only the notes played so far, which are iWhich + 1 of
                    // them.
                    List<int> liTargetSequence = new List<int>();
                    for (int i = 0; i <= iWhich; i++)
                        liTargetSequence.Add(this.liFullSequence[i]);
                    this.xGlockenSpiel_Player.SetTargetSequence(liTargetSequence);
                }
            }

            // The playback state machine above runs on every machine. The room timer and the
            // opening logic below it stop once the blockades are open.
            base.Update();
            if (this.bOpened)
                return;

            SoG.Game1 game = SoG.Program.game;
            game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iActiveTimeInRoom++;


            // Clients stop here, so only the host checks whether every player is done and sends
            // instruction 2.
            if (SoG.Program.game.xNetworkInfo.enCurrentRole == SoG.NetworkHelperInterface.NetworkRole.Client)
                return;

            bool bForceOpen = true;
            foreach (SoG.PlayerView xView in SoG.Program.game.dixPlayers.Values)
                if (!this.lxPlayersDone.Contains(xView))
                    bForceOpen = false;

            if (bForceOpen)
            {
                this.OpenBlockades();
                this.SendNetworkInstruction(2);
            }
        }
    }
}
