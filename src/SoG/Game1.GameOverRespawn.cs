/*
 * Runs the game-over sequence, from the frame-by-frame screen to the moment every player is
 * revived. _GameOver_Update advances a shared counter in xStateMaster.xGameOverControl. It fades
 * the screen to desaturated, then either lets roguelike score drain into essence and item rewards,
 * or takes the story-mode respawn or quit choice. Once the local choice is made and, in
 * multiplayer, every player has accepted, one of the _GameOver_RespawnDecided methods sets
 * bGoingToRespawn, prepares the level switch and, on the server, sends the destination to each
 * remote player. _GameOver_OnRespawn then revives everyone and resets the control, so the next
 * game over starts from a clean counter and empty accept list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using System.Media;
using Steamworks;
using System.Xml.Serialization;
using Lidgren.Network;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        #region Player
        /// <summary>
        /// Brings every player back after the respawn level switch: revives local and remote views,
        /// clears twilight, and on the server also restores characters kept for disconnected
        /// players so a reconnect does not bring back a dead character.
        /// </summary>
        public void _GameOver_OnRespawn()
        {
            // Leaving the game-over state here makes _GameOver_Update stop being the active flow
            // before the per-player revive runs.
            xStateMaster.enPlayingState = StateMaster.GameplayStates.Playing;
            foreach (PlayerView Player in dixPlayers.Values)
            {
                _Player_GameoverRevivePlayer(Player);
                ExitTwilightMode(Player);
            }
            // Twilight is cleared per player above; the shared render transition is zeroed once
            // after the loop so no partial blend is left on screen.
            RenderMaster.TwilightTransition = 0;
            // Only the server holds dsdsxDisconnectedCharacters, so clients and local sessions
            // skip this step.
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                foreach (Dictionary<string, PlayerView> xCharSet in xNetworkInfo.xServerHelper.dsdsxDisconnectedCharacters.Values)
                {
                    foreach (PlayerView xData in xCharSet.Values)
                    {
                        // Disconnected characters are not in dixPlayers and miss the revive call
                        // above, so they are set alive with full HP and EP directly.
                        xData.xViewStats.bIsDead = false;
                        xData.xEntity.xBaseStats.iHP = xData.xEntity.xBaseStats.iMaxHP;
                        xData.xEntity.xBaseStats.iEP = xData.xEntity.xBaseStats.iMaxEP;
                    }
                }
            }
            // Reset runs after the revive so the accept list, counter and selections are cleared
            // only once the players are back.
            xStateMaster.xGameOverControl.Reset();

            // The recast delay depends on network role: 20 locally, 60 on a server, and on a
            // client 80 plus ClientDelayInFrames, so with a delay of 10 frames a client waits 90.
            if (CAS.GameMode != StateMaster.GameModes.RogueLike)
            {
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.LocalOnly)
                {
                    xGameSessionData.iTrySpellRecastIn = 20; // Short recast timer, for recasting Song of the forest if we're going back to the Heartwoods Entrance.
                }
                else if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    xGameSessionData.iTrySpellRecastIn = 20 + 40;// Server have less variance because of clientside prediction. Recast after one second.
                }
                else
                {
                    xGameSessionData.iTrySpellRecastIn = 20 + 60 + CAS.ClientDelayInFrames; //Clients have variance. Recast after one second or after delay elapsed.
                }
            }
            else
            {
                // Kill extra lives in roguelike mode. Instead of gameover if they can't be immediately resurrected, you just die properly.
                foreach (PlayerView xView in dixPlayers.Values)
                    xView.xEntity.deniSpellsActiveOnDeath.Clear();
            }
        }
        #endregion
        /// <summary>
        /// Returns true only when every player in dixPlayers has their iConnectionIdentifier in
        /// liPlayersHasPressed, and true at once when dixPlayers is empty.
        /// </summary>
        public Boolean _GameOver_CheckIfAllAccept()
        {
            // A shorter list cannot cover every player, so this returns early. The per-player
            // check below still has to run, because an equal count can hold ids that are not among
            // the current players.
            if (xStateMaster.xGameOverControl.liPlayersHasPressed.Count < dixPlayers.Count)
                return false;
            foreach (PlayerView Player in dixPlayers.Values)
                if (!xStateMaster.xGameOverControl.liPlayersHasPressed.Contains(Player.iConnectionIdentifier))
                    return false;
            return true;
        }
        /// <summary>
        /// Chooses the destination for a decided respawn: roguelike always returns to its hub,
        /// other modes use a session override if one is set, otherwise the current level with the
        /// entry point and special used to enter it.
        /// </summary>
        public void _GameOver_RespawnDecided()
        {
            // If Arcade mode, go back to the start and respawn.
            if (xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                _GameOver_RespawnDecidedInRoguelike();
            }
            else
            {
                // Read up front but only used in the no-override branch below.
                Level.ZoneEnum enZoneToGoTo = xLevelMaster.xCurrentLevel.enZone;
                if (xGameSessionData.enOverrideRespawn != Level.ZoneEnum.None)
                {
                    // An override zone always uses special 0, unlike the current-level path, which
                    // passes on byUsedSpecial.
                    _GameOver_RespawnDecided(xGameSessionData.enOverrideRespawn, xGameSessionData.byOverrideRespawnPoint, 0);

                }
                else
                {
                    _GameOver_RespawnDecided(enZoneToGoTo, xLevelMaster.xCurrentLevel.byUsedEntryPoint, xLevelMaster.xCurrentLevel.byUsedSpecial);
                }
            }

        }
        /// <summary>
        /// Roguelike respawn: always sends everyone to RogueLike_NewArcadia at spawn point 0 with
        /// special 1, and on the server sends that same destination to each remote player.
        /// </summary>
        public void _GameOver_RespawnDecidedInRoguelike()
        {
            // Setting this first makes _GameOver_Update return at its top from the next frame on,
            // so no further input or counting happens while the level switch runs.
            xStateMaster.xGameOverControl.bGoingToRespawn = true;

            _Level_PrepareSwitch(LevelBlueprint.GetBlueprint(Level.ZoneEnum.RogueLike_NewArcadia), 0, 1, -1, Level.ZoneEnum.None, false);

            // Only the server sends the destination; clients wait for this message instead of
            // deciding for themselves.
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                foreach (PlayerView Player in dixPlayers.Values)
                {
                    if (Player != xLocalPlayer)
                    {
                        // Message layout: GameOverControl type, subcommand 1, zone as int, spawn
                        // point byte, special byte. This is the same layout the general overload
                        // sends, so receivers can use one reader for both.
                        OutMessage outmsg = _Network_CreateMessage();
                        outmsg.Write(NetworkMessage.MessageTypes.GameOverControl);
                        outmsg.Write((byte)1); // RESPAWN
                        outmsg.Write((int)Level.ZoneEnum.RogueLike_NewArcadia);
                        outmsg.Write((byte)0);
                        outmsg.Write((byte)1); // enSpecial - LocationSPecial_Address dictates The Respawning player will to Exit to Desterra, just like in vanilla. 2 is currently worldmap.
                        _Network_SendMessage(outmsg, Player, 4, NetDeliveryMethod.ReliableOrdered);
                    }
                }
            }
        }

        /// <summary>
        /// Respawns into the given zone. It clears teleport disables, asks the local inventory to
        /// refill potions, marks the control as respawning, prepares the switch and, on the server,
        /// sends the same zone, spawn point and special to every remote player.
        /// </summary>
        public void _GameOver_RespawnDecided(Level.ZoneEnum enZone, byte bySpawnPoint, byte bySpecial)
        {
            xLevelMaster.ResetTeleportDisables();
            // Only the local player's inventory is flagged here; remote players run this on their
            // own machine.
            xLocalPlayer.xInventory.bRefillPots = true;

            // This must be set before _Level_PrepareSwitch so that the update loop is already
            // frozen when the switch begins.
            xStateMaster.xGameOverControl.bGoingToRespawn = true;

            _Level_PrepareSwitch(LevelBlueprint.GetBlueprint(enZone), bySpawnPoint, bySpecial, -1, Level.ZoneEnum.None, false);


            // The local player is skipped because it has already switched through the call above.
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                foreach (PlayerView Player in dixPlayers.Values)
                {
                    if (Player != xLocalPlayer)
                    {
                        OutMessage outmsg = _Network_CreateMessage();
                        outmsg.Write(NetworkMessage.MessageTypes.GameOverControl);
                        outmsg.Write((byte)1); // RESPAWN
                        outmsg.Write((int)enZone);
                        outmsg.Write(bySpawnPoint);
                        outmsg.Write(bySpecial);
                        _Network_SendMessage(outmsg, Player, 4, NetDeliveryMethod.ReliableOrdered);
                    }
                }
            }
        }
        /// <summary>
        /// Stores the local menu cursor in dixPlayerSelections under the local connection id, then
        /// sends it on. A client sends subcommand 1 with only the selection, since the host knows
        /// the sender. A server sends subcommand 4 with its own id so receivers know whose cursor
        /// moved. A local-only session sends nothing.
        /// </summary>
        private void _GameOver_SendNewPosition()
        {
            // Indexes by the local id, so dixPlayerSelections must already hold an entry for the
            // local player.
            xStateMaster.xGameOverControl.dixPlayerSelections[xLocalPlayer.iConnectionIdentifier].bySelection = (byte)xStateMaster.xGameOverControl.iSelection;
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                OutMessage outmsg = _Network_CreateMessage();
                outmsg.Write(NetworkMessage.MessageTypes.GameOverControl);
                outmsg.Write((byte)1); // NEW SELECTION
                outmsg.Write((byte)xStateMaster.xGameOverControl.iSelection);
                _Network_SendMessage(outmsg, 4, NetDeliveryMethod.ReliableOrdered);
            }
            else if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage outmsg = _Network_CreateMessage();
                outmsg.Write(NetworkMessage.MessageTypes.GameOverControl);
                outmsg.Write((byte)4); // SEND NEW SELECTIONS
                outmsg.Write(xLocalPlayer.iConnectionIdentifier);
                outmsg.Write((byte)xStateMaster.xGameOverControl.iSelection);
                _Network_SendMessage(outmsg, 4, NetDeliveryMethod.ReliableOrdered);
            }
        }
        /// <summary>
        /// Per-frame game-over logic. The counter rises by one each call; phases are chosen by its
        /// value. From 61 to 119 the screen desaturates, from 60 on music stops and zone or respawn
        /// handling runs, and the roguelike score phase holds the counter still while it drains.
        /// Story mode waits until 180 before taking input; roguelike waits until the counter
        /// reaches 1000.
        /// </summary>
        public void _GameOver_Update()
        {
            // Once a respawn is decided, the whole update is skipped until _GameOver_OnRespawn
            // resets the control.
            if (xStateMaster.xGameOverControl.bGoingToRespawn)
            {
                return;
            }
            xStateMaster.xGameOverControl.iGameOverCounter++;

            // iTimeSinceSelect works as a timer that starts only when something sets it above
            // zero; views at 0 stay idle.
            foreach (GameOverControl.RemoteView xView in xStateMaster.xGameOverControl.dixPlayerSelections.Values)
            {
                if (xView.iTimeSinceSelect > 0)
                    xView.iTimeSinceSelect++;
            }

            // Begin switching to desaturated screen.
            if (xStateMaster.xGameOverControl.iGameOverCounter > 60 && xStateMaster.xGameOverControl.iGameOverCounter < 120)
            {
                // Linear fade over 60 frames: at counter 90 the value is 1 - 30/60 = 0.5, and it
                // reaches 0 at 120, where the branch below holds it.
                xRenderMaster.fDesaturatePostProcess = 1f - (((float)xStateMaster.xGameOverControl.iGameOverCounter - 60) / 60f);
            }
            else if (xStateMaster.xGameOverControl.iGameOverCounter >= 120)
            {
                xRenderMaster.fDesaturatePostProcess = 0f;
            }

            // Other behavior after it's faded to desat.
            if (xStateMaster.xGameOverControl.iGameOverCounter < 60)
            {
                // Everything below waits for the counter to reach 60, when desaturation begins.
                return;
            }

            // Called on every frame from 60 onward.
            xSoundSystem.StopAfterCurrentPlaythrough();

            #region ZONESWITCH
            // Are we being Zoned?
            if (xStateMaster.xGameOverControl.enZoneInstead != Level.ZoneEnum.None)
            {
                // Only a non-client starts a forced zone switch, after the fade completes at 120.
                // Clients, and a host before 120, return and wait. After the call, bGoingToRespawn
                // stops later frames, but the rest of this frame still runs.
                if (xStateMaster.xGameOverControl.iGameOverCounter >= 120 && xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    _GameOver_RespawnDecided(xStateMaster.xGameOverControl.enZoneInstead, xStateMaster.xGameOverControl.byEntryPoint, xStateMaster.xGameOverControl.byZoningSpecial);
                }
                else
                {
                    // if not waiting to zone in return.
                    return;
                }
            }

            if (xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {

                // Hurry Up
                if (xInput_Menu.Action.bPressed)
                {
                    // Pressing Action before 190 jumps straight to 191, skipping the wait before
                    // the upload prompt and score transfer.
                    if (xStateMaster.xGameOverControl.iGameOverCounter < 190)
                    {
                        xStateMaster.xGameOverControl.iGameOverCounter = 191;
                    }
                }
                // Counts the displayed gold up toward the run's total by 5% of the remaining gap
                // each frame, with at least 1. With a total of 1000 and display 0 it adds 50; with
                // a gap of 10, 0.5 truncates to 0 and becomes 1. A step is never larger than the
                // gap, so the display never passes the total.
                if (xLocalPlayer.xGUIStuff.iDisplayGameOverGold < xGameSessionData.xRogueLikeSession.iTotalGoldRewardFromRun)
                {
                    float fPercent = 0.05f;
                    float fPossible = fPercent * (xGameSessionData.xRogueLikeSession.iTotalGoldRewardFromRun - xLocalPlayer.xGUIStuff.iDisplayGameOverGold);
                    int iPossible = (int)fPossible;
                    if (iPossible <= 0)
                        iPossible = 1;
                    xLocalPlayer.xGUIStuff.iDisplayGameOverGold += iPossible;
                }
                #region Roguelike join
                // Leaderboard upload prompt, shown while an entry is waiting after 190. This block
                // always returns, so score transfer cannot start until the entry is cleared.
                if (xStateMaster.xGameOverControl.iGameOverCounter > 190 && xStateMaster.xGameOverControl.xCurrentUploadingEntry != null)
                {
                    // Undoes this frame's increment so the counter stays at 191 while the prompt
                    // is open.
                    if (xStateMaster.xGameOverControl.iGameOverCounter > 191)
                        xStateMaster.xGameOverControl.iGameOverCounter -= 1;

                    // SET selection on scoreboard join
                    if (xInput_Menu.Left.bPressed)
                    {
                        xSoundSystem.PlayInterfaceCue("Menu_Move");
                        // Left and Right both switch between -1 and 1. From any other value, such
                        // as 0, Left picks -1 and Right picks 1.
                        if (xStateMaster.xGameOverControl.iScoreUploadSelection != -1)
                            xStateMaster.xGameOverControl.iScoreUploadSelection = -1;
                        else
                            xStateMaster.xGameOverControl.iScoreUploadSelection = 1;
                    }
                    else if (xInput_Menu.Right.bPressed)
                    {
                        xSoundSystem.PlayInterfaceCue("Menu_Move");
                        if (xStateMaster.xGameOverControl.iScoreUploadSelection != 1)
                            xStateMaster.xGameOverControl.iScoreUploadSelection = 1;
                        else
                            xStateMaster.xGameOverControl.iScoreUploadSelection = -1;
                    }

                    // Processing result on scoreboard join
                    if (xInput_Menu.Action.bPressed)
                    {
                        // -1 uploads the entry with the last run's replay; 1 declines. With any
                        // other selection, Action does nothing and the prompt stays.
                        if (xStateMaster.xGameOverControl.iScoreUploadSelection == -1)
                        {
                            xStateMaster.xGameOverControl.bUploadingSteamScoreInArcade = true;
                            xStateMaster.xGameOverControl.bArcadeScoreUploaded = true;
                            // The entry is cleared after the call so the prompt closes on the next
                            // frame and the transfer phase can begin.
                            _Leaderboards_UploadEntryToSteamLeaderboards(xStateMaster.xGameOverControl.xCurrentUploadingEntry, xGameSessionData.xRogueLikeSession.xLastRunReplay, "");
                            xSoundSystem.PlayInterfaceCue("Menu_Changed");
                            xStateMaster.xGameOverControl.xCurrentUploadingEntry = null;
                            return;
                        }
                        else if (xStateMaster.xGameOverControl.iScoreUploadSelection == 1)
                        {
                            // Declining clears both upload flags, so no upload is recorded for
                            // this run.
                            xStateMaster.xGameOverControl.bUploadingSteamScoreInArcade = false;
                            xStateMaster.xGameOverControl.bArcadeScoreUploaded = false;
                            xStateMaster.xGameOverControl.xCurrentUploadingEntry = null;
                            xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                            return;
                        }
                    }
                    else if (xInput_Menu.MenuBack.bPressed)
                    {
                        xStateMaster.xGameOverControl.bUploadingSteamScoreInArcade = false;
                        xStateMaster.xGameOverControl.bArcadeScoreUploaded = false;
                        xStateMaster.xGameOverControl.xCurrentUploadingEntry = null;
                        xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                    }
                    return; // Don't act on soul transfer while this is up.
                }
                #endregion


                // SCORE TRANSFER PHASE
                if (xStateMaster.xGameOverControl.iGameOverCounter >= 191 && xStateMaster.xGameOverControl.iGameOverCounter < 1000)
                {

                    // Holding Action, not just pressing it, speeds up the transfer below.
                    Boolean bHeldAction = false;
                    if (xInput_Menu.Action.bDown)
                    {
                        bHeldAction = true;
                    }

                    // iFinalScore is the score still left to transfer, because iScore is reduced
                    // each tick below.
                    int iFinalScore = Program.game.xGameSessionData.xRogueLikeSession.iScore; // Always final, this is after run is completely over.
                    int iScoreTransferredThisTick = 0;
                    // With no score left, the counter jumps to 1000, which ends this phase and
                    // lets the accept input below run from the next frame.
                    if (iFinalScore > 0)
                    {
                        if (xStateMaster.xGameOverControl.cueScoreLoop == null)
                            xStateMaster.xGameOverControl.cueScoreLoop = xSoundSystem.PlayTrackableInterfaceCue("ScoreTickLoop");
                        // The tick amount grows in steps with the remaining score S: 1 if S is 8
                        // or less, 3 up to 33, 6 up to 106, 46 up to 1046, then 256. Above that,
                        // once S is larger than 10256, S/30 is added too. For S = 500 the tick
                        // moves 46; for S = 20000 it moves 256 + 666 = 922.
                        iScoreTransferredThisTick += 1;

                        if (iScoreTransferredThisTick < iFinalScore - 7)
                            iScoreTransferredThisTick += 2;

                        if (iScoreTransferredThisTick < iFinalScore - 30)
                            iScoreTransferredThisTick += 3;

                        if (iScoreTransferredThisTick < iFinalScore - 100)
                            iScoreTransferredThisTick += 40;

                        if (iScoreTransferredThisTick < iFinalScore - 1000)
                            iScoreTransferredThisTick += 1000 - 790;

                        if (iScoreTransferredThisTick < iFinalScore - 10000)
                            iScoreTransferredThisTick += (iFinalScore / 30);
                    }
                    else
                    {
                        xStateMaster.xGameOverControl.iGameOverCounter = 1000;
                        return;
                    }

                    if (bHeldAction)
                    {
                        // Holding Action repeats the same step up to three more times in one
                        // frame. It stops as soon as the total covers the remaining score, so S =
                        // 3 moves 1, 2, then 3 and ends.
                        for (int i = 0; i < 3; i++)
                        {
                            if (iFinalScore - iScoreTransferredThisTick <= 0)
                                break;
                            iScoreTransferredThisTick += 1;

                            if (iScoreTransferredThisTick < iFinalScore - 7)
                                iScoreTransferredThisTick += 2;

                            if (iScoreTransferredThisTick < iFinalScore - 30)
                                iScoreTransferredThisTick += 3;

                            if (iScoreTransferredThisTick < iFinalScore - 100)
                                iScoreTransferredThisTick += 40;

                            if (iScoreTransferredThisTick < iFinalScore - 1000)
                                iScoreTransferredThisTick += 1000 - 790;

                            if (iScoreTransferredThisTick < iFinalScore - 10000)
                                iScoreTransferredThisTick += (iFinalScore / 30);

                        }
                    }

                    // Fires on the tick that empties the score, adding the round bonus to the
                    // run's gold once as the transfer finishes.
                    if (iFinalScore > 0 && iFinalScore - iScoreTransferredThisTick <= 0)
                    {
                        _RogueLike_AddRoundBonusToGameOverGold();
                    }
                    // Giving remaining score to essence / Try to get setdrops

                    xGlobalData.xLocalRoguelikeData.iAccumulatedScore += (uint)iScoreTransferredThisTick; // useless stat.

                    // Give essences

                    xGlobalData.xLocalRoguelikeData.iRoguelike_NextEssence -= iScoreTransferredThisTick;
                    // Score, essence progress and the accumulated total all move by the same
                    // amount, so what leaves the run's score goes into the persistent roguelike
                    // data.
                    Program.game.xGameSessionData.xRogueLikeSession.iScore -= iScoreTransferredThisTick;

                    // At most one item reward is granted per tick; the next reward's threshold
                    // comes from GetNextTotalScoreReward after each grant.
                    if (xGlobalData.xLocalRoguelikeData.GetScoreToNextReward() <= 0)
                    {
                        _GameOver_GiveRoguelikeItem();
                        xSoundSystem.PlayInterfaceCue("Itemdrop");
                    }

                    // Each essence earned from score in a run costs 25000 more than the one
                    // before. With n essences already earned, the next one fires when NextEssence
                    // has dropped 25000*n below zero; the refill then adds 100000 + 25000*n, which
                    // puts NextEssence back at about 100000 and makes the following gap 25000
                    // larger.
                    if (xGlobalData.xLocalRoguelikeData.iRoguelike_NextEssence + 25000 * CAS.RogueLikeSession.iEssenceEarnedFromScoreThisRun <= 0)
                    {
                        // Essence is capped at 999, but progress is still reset and the reward is
                        // still shown when the cap is reached.
                        if (xGlobalData.xLocalRoguelikeData.iEssence < 999)
                            xGlobalData.xLocalRoguelikeData.iEssence += 1;
                        xGlobalData.xLocalRoguelikeData.iRoguelike_NextEssence += (100000 + 25000 * CAS.RogueLikeSession.iEssenceEarnedFromScoreThisRun);
                        CAS.RogueLikeSession.iEssenceEarnedFromScoreThisRun++;
                        xStateMaster.xGameOverControl.lxRewardsOnGameOver.Add(new GameOverControl.RewardAppear(ItemCodex.ItemTypes._KeyItem_RoguelikeEssence));
                        xSoundSystem.PlayInterfaceCue("Itemdrop");
                    }
                    // MenuButton finishes the whole transfer in one frame. The essence loop here
                    // uses a flat 100000 step and does not advance iEssenceEarnedFromScoreThisRun.
                    // Item rewards are granted until GetScoreToNextReward turns positive, and the
                    // gold display jumps to its total.
                    if (xInput_Menu.MenuButton.bPressed)
                    {
                        uint totalScoreToTransfer = (uint)xGameSessionData.xRogueLikeSession.iScore;
                        xGameSessionData.xRogueLikeSession.iScore = 0;
                        xGlobalData.xLocalRoguelikeData.iAccumulatedScore += totalScoreToTransfer; // useless stat.

                        // Give essences
                        xGlobalData.xLocalRoguelikeData.iRoguelike_NextEssence -= (int)totalScoreToTransfer;
                        while (xGlobalData.xLocalRoguelikeData.iRoguelike_NextEssence <= 0)
                        {
                            if (xGlobalData.xLocalRoguelikeData.iEssence < 999)
                                xGlobalData.xLocalRoguelikeData.iEssence += 1;
                            xGlobalData.xLocalRoguelikeData.iRoguelike_NextEssence += 100000;
                            xStateMaster.xGameOverControl.lxRewardsOnGameOver.Add(new GameOverControl.RewardAppear(ItemCodex.ItemTypes._KeyItem_RoguelikeEssence));
                        }
                        while (xGlobalData.xLocalRoguelikeData.GetScoreToNextReward() <= 0)
                        {
                            _GameOver_GiveRoguelikeItem();
                        }
                        _RogueLike_AddRoundBonusToGameOverGold();
                        xLocalPlayer.xGUIStuff.iDisplayGameOverGold = xGameSessionData.xRogueLikeSession.iTotalGoldRewardFromRun;
                        xStateMaster.xGameOverControl.iGameOverCounter = 1000;
                        return;
                    }
                    // Undoes this frame's increment so the counter stays still for as long as
                    // score is draining.
                    xStateMaster.xGameOverControl.iGameOverCounter -= 1;
                }

                // Roguelike input below runs only once the counter has reached 1000, set either by
                // an empty score or by the skip above.
                if (xStateMaster.xGameOverControl.iGameOverCounter < 1000)
                    return;
            }
            else
            {
                // Story mode waits until frame 180. Pressing Action earlier jumps the counter to
                // 600 and raises the special tip counter to at least 50.
                if (xStateMaster.xGameOverControl.iGameOverCounter < 180)
                {
                    if (xInput_Menu.Action.bPressed)
                    {
                        xStateMaster.xGameOverControl.iGameOverCounter = 600;
                        if (xStateMaster.xGameOverControl.iSpecialTipCounter < 50)
                            xStateMaster.xGameOverControl.iSpecialTipCounter = 50;
                    }
                    return;
                }
            }
            #endregion

            // Stops the score tick loop if one was started; runs on each frame that gets this far.
            if (xStateMaster.xGameOverControl.cueScoreLoop != null)
            {
                xStateMaster.xGameOverControl.cueScoreLoop.Stop();
            }
            // A fade left paused on black is resumed by a non-client, which also returns gameplay
            // to Playing and zeroes the counter; clients leave it alone.
            if (xStateMaster.xGameOverControl.xGoGoBanana != null && xStateMaster.xGameOverControl.xGoGoBanana.enState == ScreenFade.FadeState.BlackPause)
            {
                if (xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    xStateMaster.xGameOverControl.xGoGoBanana.Resume();
                    xStateMaster.xGameOverControl.iGameOverCounter = 0;
                    xStateMaster.enPlayingState = StateMaster.GameplayStates.Playing;
                    xStateMaster.xGameOverControl.xGoGoBanana = null;
                }
            }

            #region REGULAR ARCADE
            // Story choice menu: iSelection 0 respawns and 1 quits. iPostPressDelay is 0 while the
            // player is choosing. Action sets it to 2, it counts up to 31, the choice takes effect
            // when it equals 30, and at 31 Back can withdraw it.
            if (xStateMaster.enGameMode == StateMaster.GameModes.Story)
            {
                // Post press delay??
                if (xStateMaster.xGameOverControl.iPostPressDelay > 0 && xStateMaster.xGameOverControl.iPostPressDelay < 31)
                    xStateMaster.xGameOverControl.iPostPressDelay++;

                // Post press controls delay

                if (xStateMaster.xGameOverControl.bHasPressed)
                    return;

                // Cursor moves and Action are only accepted before a choice has been made.
                if (xStateMaster.xGameOverControl.iPostPressDelay == 0)
                {
                    if (xInput_Menu.Down.bPressed)
                    {
                        xStateMaster.xGameOverControl.iSelection += 1;
                        xSoundSystem.PlayInterfaceCue("Menu_Move");
                        // The two options wrap around: Down from 1 goes to 0 and Up from 0 goes to
                        // 1.
                        if (xStateMaster.xGameOverControl.iSelection > 1)
                            xStateMaster.xGameOverControl.iSelection = 0;
                        _GameOver_SendNewPosition();
                    }
                    else if (xInput_Menu.Up.bPressed)
                    {
                        xStateMaster.xGameOverControl.iSelection -= 1;
                        xSoundSystem.PlayInterfaceCue("Menu_Move");
                        if (xStateMaster.xGameOverControl.iSelection < 0)
                            xStateMaster.xGameOverControl.iSelection = 1;
                        _GameOver_SendNewPosition();
                    }

                    if (xInput_Menu.Action.bPressed)
                    {
                        // If preferred tips exist, confirming is blocked until the current tip has
                        // been seen or iSpecialTipCounter passes 110; the tip handle is then
                        // marked as seen.
                        if (xStateMaster.xGameOverControl.lsPreferredTips.Count == 0 || xStateMaster.xGameOverControl.lsPreferredTipsSeen.Contains(xStateMaster.xGameOverControl.sCurrentlyDisplayedTipHandle) || xStateMaster.xGameOverControl.iSpecialTipCounter > 110)
                        {
                            xStateMaster.xGameOverControl.lsPreferredTipsSeen.Add(xStateMaster.xGameOverControl.sCurrentlyDisplayedTipHandle);
                            xStateMaster.xGameOverControl.iPostPressDelay = 2;
                            xSoundSystem.PlayInterfaceCue("Menu_Changed");
                        }
                    }
                }
                // After the choice has taken effect, Back or Escape resets the delay so the player
                // can choose again.
                if (xStateMaster.xGameOverControl.iPostPressDelay == 31)
                {
                    if (xInput_Menu.MenuBack.bPressed || xInput_Menu.KeyPressed(Keys.Escape))
                    {
                        xStateMaster.xGameOverControl.iPostPressDelay = 0;
                        // A client cannot decide the outcome, so it removes its own id and tells
                        // the host with subcommand 2.
                        if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                        {
                            if (!xStateMaster.xGameOverControl.bHasPressed)
                            {
                                // The client removes its id locally, then sends subcommand 2 so
                                // the host can withdraw its acceptance.
                                xStateMaster.xGameOverControl.liPlayersHasPressed.Remove(xLocalPlayer.iConnectionIdentifier);
                                Byte packetHeader = NetworkMessage.MessageTypes.GameOverControl;
                                OutMessage newOutMSg = _Network_CreateMessage();
                                newOutMSg.Write(packetHeader);
                                newOutMSg.Write((byte)2); // HAS NOT ACCEPTED - CANCEL

                                _Network_SendMessage(newOutMSg, 4, NetDeliveryMethod.ReliableOrdered);
                            }
                        }
                        else if (!xStateMaster.xGameOverControl.bHasPressed)
                        {
                            // The host and local sessions withdraw locally, then tell every remote
                            // player with subcommand 5 and the local id, unless the remaining
                            // acceptances already cover everyone.
                            xStateMaster.xGameOverControl.liPlayersHasPressed.Remove(xLocalPlayer.iConnectionIdentifier);
                            Boolean bAllAccept = _GameOver_CheckIfAllAccept();
                            foreach (PlayerView Player in dixPlayers.Values)
                            {
                                if (Player != xLocalPlayer && !bAllAccept)
                                {
                                    OutMessage outmsg = _Network_CreateMessage();
                                    outmsg.Write(NetworkMessage.MessageTypes.GameOverControl);
                                    outmsg.Write((byte)5); // HAS _NOT ACCEPTED THE DECISION
                                    outmsg.Write(xLocalPlayer.iConnectionIdentifier);
                                    _Network_SendMessage(outmsg, Player, 4, NetDeliveryMethod.ReliableOrdered);
                                }
                            }
                            if (bAllAccept)
                            {
                                _GameOver_RespawnDecided();
                            }
                        }
                    }
                }

                // Delay 30 is reached once, 28 frames after Action set it to 2. This is where the
                // chosen option takes effect.
                if (xStateMaster.xGameOverControl.iPostPressDelay == 30)
                {
                    if (xStateMaster.xGameOverControl.iSelection == 0)
                    {
                        if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.LocalOnly)
                        {
                            // A local session respawns straight away if no screen fade is running;
                            // with a fade running on this frame, nothing happens here.
                            if (xRenderMaster.xCurrentScreenFade == null)
                            {
                                _GameOver_RespawnDecided();
                                return;
                            }
                        }
                        else if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                        {
                            // Clients record their own acceptance and send subcommand 0; the
                            // respawn decision itself arrives from the host.
                            if (!xStateMaster.xGameOverControl.bHasPressed)
                            {
                                xStateMaster.xGameOverControl.liPlayersHasPressed.Add(xLocalPlayer.iConnectionIdentifier);
                                Byte packetHeader = NetworkMessage.MessageTypes.GameOverControl;
                                OutMessage newOutMSg = _Network_CreateMessage();
                                newOutMSg.Write(packetHeader);
                                newOutMSg.Write((byte)0); // HAS ACCEPTED - RESPAWN
                                _Network_SendMessage(newOutMSg, 4, NetDeliveryMethod.ReliableOrdered);
                            }
                        }
                        else if (!xStateMaster.xGameOverControl.bHasPressed)
                        {
                            // The host adds its own id, then either respawns everyone when all
                            // have accepted, or sends subcommand 2 with its id so the others see
                            // its acceptance.
                            xStateMaster.xGameOverControl.liPlayersHasPressed.Add(xLocalPlayer.iConnectionIdentifier);
                            Boolean bAllAccept = _GameOver_CheckIfAllAccept();
                            foreach (PlayerView Player in dixPlayers.Values)
                            {
                                if (Player != xLocalPlayer && !bAllAccept)
                                {
                                    OutMessage outmsg = _Network_CreateMessage();
                                    outmsg.Write(NetworkMessage.MessageTypes.GameOverControl);
                                    outmsg.Write((byte)2); // ACCEPTS THE DECISION
                                    outmsg.Write(xLocalPlayer.iConnectionIdentifier);
                                    _Network_SendMessage(outmsg, Player, 4, NetDeliveryMethod.ReliableOrdered);
                                }
                            }
                            if (bAllAccept)
                            {
                                _GameOver_RespawnDecided();
                                return;
                            }
                        }
                    }
                    else
                    {
                        // Go to start screen
                        if (xRenderMaster.xCurrentScreenFade == null)
                        {
                            // Quitting waits for any running screen fade to finish, like the local
                            // respawn path.
                            _State_QuitSession(20);
                            return;
                        }
                    }
                }
            }
            #endregion
            else if (xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                // Roguelike accept: Action or MenuButton after the transfer, with the same local,
                // client and host paths as the story menu but with no tip or delay gate.
                if (xInput_Menu.Action.bPressed || xInput_Menu.MenuButton.bPressed)
                {
                    if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.LocalOnly)
                    {
                        if (xRenderMaster.xCurrentScreenFade == null)
                        {
                            _GameOver_RespawnDecided();
                            return;
                        }
                    }
                    else if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                    {
                        // bHasPressed is not set in this method, so a client sends its acceptance
                        // again on each press.
                        if (!xStateMaster.xGameOverControl.bHasPressed)
                        {
                            xStateMaster.xGameOverControl.liPlayersHasPressed.Add(xLocalPlayer.iConnectionIdentifier);
                            Byte packetHeader = NetworkMessage.MessageTypes.GameOverControl;
                            OutMessage newOutMSg = _Network_CreateMessage();
                            newOutMSg.Write(packetHeader);
                            newOutMSg.Write((byte)0); // HAS ACCEPTED - RESPAWN
                            _Network_SendMessage(newOutMSg, 4, NetDeliveryMethod.ReliableOrdered);
                        }
                    }
                    else if (!xStateMaster.xGameOverControl.bHasPressed)
                    {
                        // When all have accepted, the host respawns everyone through the roguelike
                        // branch of _GameOver_RespawnDecided.
                        xStateMaster.xGameOverControl.liPlayersHasPressed.Add(xLocalPlayer.iConnectionIdentifier);
                        Boolean bAllAccept = _GameOver_CheckIfAllAccept();
                        foreach (PlayerView Player in dixPlayers.Values)
                        {
                            if (Player != xLocalPlayer && !bAllAccept)
                            {
                                OutMessage outmsg = _Network_CreateMessage();
                                outmsg.Write(NetworkMessage.MessageTypes.GameOverControl);
                                outmsg.Write((byte)2); // ACCEPTS THE DECISION
                                outmsg.Write(xLocalPlayer.iConnectionIdentifier);
                                _Network_SendMessage(outmsg, Player, 4, NetDeliveryMethod.ReliableOrdered);
                            }
                        }
                        if (bAllAccept)
                        {
                            _GameOver_RespawnDecided();
                        }
                    }
                }
            }
        }

        #region Roguelike stuff
        /// <summary>
        /// Grants the pending score reward: records its type and adds it to the rewards shown on
        /// the game-over screen. NoDropNoTrade items go into the transferrable list; for other
        /// items the server sends PartyRoguelike subcommand 0 with the item type. The following
        /// reward is then loaded from GetNextTotalScoreReward.
        /// </summary>
        public void _GameOver_GiveRoguelikeItem()
        {
            // The type is kept before xRoguelike_NextReward is replaced at the end, so the network
            // message carries the item that was actually granted.
            ItemCodex.ItemTypes enReward = xStateMaster.xGameOverControl.xRoguelike_NextReward.enType;
            xGlobalData.xLocalRoguelikeData.lenAquiredScoreRewards.Add(xStateMaster.xGameOverControl.xRoguelike_NextReward.enType);

            if (xStateMaster.xGameOverControl.xRoguelike_NextReward.lenCategory.Contains(ItemCodex.ItemCategories.NoDropNoTrade))
            {
                xGlobalData.xLocalRoguelikeData.lenAquiredTransferrableItems.Add(xStateMaster.xGameOverControl.xRoguelike_NextReward.enType);
            }
            else
            {
                // Only the server sends this message; a client or local session sends nothing for
                // tradeable items.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    OutMessage newMessage = _Network_CreateMessage();
                    newMessage.Write((byte)PacketType.PartyRoguelike);
                    newMessage.Write((byte)0); // Give item
                    newMessage.Write((int)enReward);
                    _Network_SendMessage(newMessage, 4, NetDeliveryMethod.ReliableOrdered);
                }
            }
            xStateMaster.xGameOverControl.lxRewardsOnGameOver.Add(new GameOverControl.RewardAppear(xStateMaster.xGameOverControl.xRoguelike_NextReward.enType));
            // The reward description is replaced last, after everything above has read the current
            // reward.
            xStateMaster.xGameOverControl.xRoguelike_NextReward = ItemCodex.GetItemDescription(xGlobalData.xLocalRoguelikeData.GetNextTotalScoreReward().enReward);
        }
        #endregion
    }
}
