/*
 * Drives the multiplayer lobby screen one call at a time and builds the character-select display
 * list. _Menu_Lobby_Interface reads menu input and keeps nearly all of its state in
 * xGlobalData.xMainMenuData, so selection indices, the invite-panel animation counter and invite
 * cooldowns persist between calls. A host also does several things on each call: it broadcasts
 * client pings, queues an external IP lookup under Lidgren, flips shared options and mirrors them
 * to every client, and can open a Steam friend invite panel that takes over input while it is up.
 * The chat, start and leave handling runs for every role, and leaving shuts networking down and
 * unloads the session. _Menu_CharacterSelect_Init separately rebuilds one character display per
 * saved character, in save order.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Steamworks;
using Lidgren.Network;
#endregion

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Handles one update of lobby input. As the branches below use them, the slots of
        /// iMultiplayerLobbySelection are 0 item share, 1 mentorship, 2 start, 3 exit, 4 chat, 5
        /// drop-in and 6 invite.
        /// </summary>
        public void _Menu_Lobby_Interface()
        {
            // Nothing runs while a menu transition is pending or input is locked. Starting the
            // game sets bLockInput, so after that call even the host's ping broadcast stops.
            if (xGlobalData.xMainMenuData.enTargetMenuLevel != GlobalData.MainMenu.MenuLevel.Null ||
                xGlobalData.xMainMenuData.bLockInput) return;
            
            #region Server Code

            // Host-only work done on each call: a ping broadcast, a one-time external IP lookup
            // under Lidgren, and the F5 and F8 hotkeys.
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                ushort usPing = 0;
                // Every call sends one ping message for each player other than the host itself.
                foreach (PlayerView p in dixPlayers.Values)
                {
                    if (p != xLocalPlayer)
                    { // All players except host, update ping and broadcast it to the players.
                        if (enNetworkType == NetworkType.Lidgren)
                        {
                            // Lidgren reports AverageRoundtripTime in seconds, so it is scaled to
                            // milliseconds before the ushort cast; 0.045 s becomes 45.
                            usPing = (ushort)(p.netConnection.AverageRoundtripTime * 1000);
                        }
                        else if (enNetworkType == NetworkType.Steam)
                        {
                            // Under Steam, the ping reported for that player is sent on unchanged.
                            usPing = p.iReportedPing;
                        }

                        // Layout is byte 88, then the player's iConnectionIdentifier, then the
                        // ping as a ushort. The message is passed with 7 and ReliableOrdered but
                        // no target player, unlike the per-player sends further down.
                        OutMessage mGenericMessage = _Network_CreateMessage();
                        mGenericMessage.Write((byte)88);
                        mGenericMessage.Write(p.iConnectionIdentifier);
                        mGenericMessage.Write(usPing);
                        
                        _Network_SendMessage(mGenericMessage, 7,
                            NetDeliveryMethod.ReliableOrdered);
                    }
                }

                if (enNetworkType == NetworkType.Lidgren)
                {
                    // The lookup is queued on the thread pool at most once while bInNetSearch
                    // stays set; that same flag also freezes the invite panel further down.
                    if (xNetworkInfo.xServerHelper.sIpRetrieved == "" && !bInNetSearch)
                    {
                        ThreadPool.QueueUserWorkItem(_Network_GetExternalIP);
                        bInNetSearch = true;
                    }
                }

                if (xInput_Menu.KeyPressed(Keys.F5))
                {
                    // F5 flips whether the host's IP is shown and writes the options out at once
                    // through SaveText.
                    xOptions.bShowIpAsHost = !xOptions.bShowIpAsHost;
                    xOptions.SaveText();
                }

                // F8 acts only when CAS.DebugAssert(true) passes, and it overwrites the lobby chat
                // input with a fixed test string.
                if (xInput_Menu.KeyPressed(Keys.F8) && CAS.DebugAssert(true))
                {
                    xTextInputMaster.lxActiveInputs["LobbyChat"].sInput = "Лиса прыгает высоко";
                }
            }

            #endregion

            #region Input Detection

            // The chat input is updated on every call, whatever the role or selection, before any
            // selection logic reads its text.
            xTextInputMaster.lxActiveInputs["LobbyChat"].Update();

            // Up/down navigation is only for roles other than client, and not while the invite
            // panel is up or chat (slot 4) has focus. Slot 4 is therefore reached only through
            // left/right.
            if (!xGlobalData.xMainMenuData.bInviteScreenUp &&
                xGlobalData.xMainMenuData.iMultiplayerLobbySelection != 4 &&
                xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                if (xInput_Menu.Down.bPressed)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Move");
                    // Down walks the cycle 0, 1, 5, 6, 2, 3 and back to 0. With Lidgren, the step
                    // from 1 to 5 is redirected to 2, so the cycle shrinks to 0, 1, 2, 3 and slots
                    // 5 and 6 are never landed on.
                    if (xGlobalData.xMainMenuData.iMultiplayerLobbySelection == 1)
                        xGlobalData.xMainMenuData.iMultiplayerLobbySelection = 5;
                    else if (xGlobalData.xMainMenuData.iMultiplayerLobbySelection == 6)
                        xGlobalData.xMainMenuData.iMultiplayerLobbySelection = 2;
                    else if (xGlobalData.xMainMenuData.iMultiplayerLobbySelection == 3)
                        xGlobalData.xMainMenuData.iMultiplayerLobbySelection = 0;
                    else
                        xGlobalData.xMainMenuData.iMultiplayerLobbySelection++;

                    // Ignore the Drop-in selection if using Lidgren
                    if (enNetworkType == NetworkType.Lidgren && xGlobalData.xMainMenuData.iMultiplayerLobbySelection == 5)
                        xGlobalData.xMainMenuData.iMultiplayerLobbySelection = 2;
                }
                else if (xInput_Menu.Up.bPressed)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Move");
                    // Up walks the reverse cycle 3, 2, 6, 5, 1, 0. Under Lidgren, 2 lands on 6 and
                    // is redirected to 1, giving 3, 2, 1, 0.
                    if (xGlobalData.xMainMenuData.iMultiplayerLobbySelection == 5)
                        xGlobalData.xMainMenuData.iMultiplayerLobbySelection = 1;
                    else if (xGlobalData.xMainMenuData.iMultiplayerLobbySelection == 2)
                        xGlobalData.xMainMenuData.iMultiplayerLobbySelection = 6;
                    else if (xGlobalData.xMainMenuData.iMultiplayerLobbySelection == 0)
                        xGlobalData.xMainMenuData.iMultiplayerLobbySelection = 3;
                    else
                        xGlobalData.xMainMenuData.iMultiplayerLobbySelection--;

                    // Ignore the Drop-in selection if using Lidgren
                    if (enNetworkType == NetworkType.Lidgren && xGlobalData.xMainMenuData.iMultiplayerLobbySelection == 6)
                        xGlobalData.xMainMenuData.iMultiplayerLobbySelection = 1;
                }


            }

            #endregion

            #region Invite Screen Input Detection

            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                // A non-zero iInviteScreenAppearOrDisappear means the panel is animating: positive
                // values count up to open it and negative values count down to close it. Every
                // such call returns early, so no other lobby input is read.
                if (xGlobalData.xMainMenuData.iInviteScreenAppearOrDisappear != 0)
                {
                    if (xGlobalData.xMainMenuData.iInviteScreenAppearOrDisappear > 0)
                    {
                        xGlobalData.xMainMenuData.iInviteScreenAppearOrDisappear++;
                        // Opening starts at 1, which is set when slot 6 is activated. It ends when
                        // the count reaches 15 and is reset to 0, leaving bInviteScreenUp true.
                        if (xGlobalData.xMainMenuData.iInviteScreenAppearOrDisappear >= 15)
                        {
                            xGlobalData.xMainMenuData.iInviteScreenAppearOrDisappear = 0;
                            return;
                        }
                    }
                    else if (xGlobalData.xMainMenuData.iInviteScreenAppearOrDisappear < 0)
                    {
                        xGlobalData.xMainMenuData.iInviteScreenAppearOrDisappear--;
                        // Closing starts at -1, set by back/Escape in the panel. At -15 the panel
                        // is marked down and every invite cooldown is dropped, so anyone can be
                        // invited again next time.
                        if (xGlobalData.xMainMenuData.iInviteScreenAppearOrDisappear <= -15)
                        {
                            xGlobalData.xMainMenuData.iInviteScreenAppearOrDisappear = 0;
                            xGlobalData.xMainMenuData.bInviteScreenUp = false;
                            xGlobalData.xMainMenuData.diiInviteDelayTimer.Clear();
                        }
                    }
                    return;
                }
                
                // With the panel fully open, this block always returns, so lobby left/right,
                // Action and chat are skipped for that call.
                if (xGlobalData.xMainMenuData.bInviteScreenUp &&
                    xGlobalData.xMainMenuData.iInviteScreenAppearOrDisappear >= 0)
                {
                    // While bInNetSearch is set, the panel ignores input and the invite cooldowns
                    // don't advance.
                    if (bInNetSearch) return;

                    // Update timer on all players invited.
                    List<ulong> liPlayersToRemove = new List<ulong>();
                    // Each invited SteamID has its own counter, raised once per call. It lives in
                    // a mutable CInt, so it can be incremented through kvp.Value without writing
                    // back into the dictionary.
                    foreach (KeyValuePair<ulong, Utility.CInt> kvp in xGlobalData.xMainMenuData.diiInviteDelayTimer)
                    {
                        kvp.Value.value++;
                        // After 450 frames, the player can be invited again
                        if (kvp.Value.value >= 450)
                            liPlayersToRemove.Add(kvp.Key);
                    }

                    // Expired ids are removed only after the loop, because removing from a
                    // Dictionary while enumerating it throws InvalidOperationException. An id
                    // invited with count 0 stays blocked for 450 calls.
                    for (int i = 0; i < liPlayersToRemove.Count; i++)
                    {
                        xGlobalData.xMainMenuData.diiInviteDelayTimer.Remove(liPlayersToRemove[i]);
                    }

                    bool bInvitePermitted = false;

                    // Exit
                    if (xInput_Menu.MenuBack.bPressed || xInput_Menu.KeyPressed(Keys.Escape))
                    {
                        // Back or Escape only starts the closing animation; bInviteScreenUp stays
                        // true until the count reaches -15.
                        xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                        xGlobalData.xMainMenuData.iInviteScreenAppearOrDisappear = -1;
                        return;
                    }

                    // Pick who to invite
                    List<CSteamID> licsToChooseFrom = xNetworkInfo.lxSteamIDWebSearchResults;
                    // Culled web search results are offered when culling succeeded; otherwise the
                    // full list of ids used for the search is offered.
                    if (!xNetworkInfo.bWebResultsSuccessfullyCulled)
                        licsToChooseFrom = xNetworkInfo.lxSteamIDsUsedForWebSearch;

                    // With an empty candidate list, nothing can be moved or invited, and only
                    // back/Escape responds.
                    if (!bInvitePermitted && licsToChooseFrom.Count > 0)
                    {
                        // The stored selection is clamped first, because the list may be shorter
                        // than when it was last used; selection 7 with 5 candidates becomes 4.
                        if (xGlobalData.xMainMenuData.iInviteScreenSelection >= licsToChooseFrom.Count)
                            xGlobalData.xMainMenuData.iInviteScreenSelection = licsToChooseFrom.Count - 1;

                        // Down wraps from the last candidate back to 0.
                        if (xInput_Menu.Down.bPressed)
                        {
                            xGlobalData.xMainMenuData.iInviteScreenSelection++;
                            if (xGlobalData.xMainMenuData.iInviteScreenSelection >= licsToChooseFrom.Count)
                                xGlobalData.xMainMenuData.iInviteScreenSelection = 0;

                            xSoundSystem.PlayInterfaceCue("Menu_Move");
                        }

                        if (xInput_Menu.Up.bPressed)
                        {
                            // Up wraps from 0 to Count - 1, for example to 9 with ten candidates.
                            xGlobalData.xMainMenuData.iInviteScreenSelection--;
                            if (xGlobalData.xMainMenuData.iInviteScreenSelection == -1)
                                xGlobalData.xMainMenuData.iInviteScreenSelection = licsToChooseFrom.Count - 1;

                            xSoundSystem.PlayInterfaceCue("Menu_Move");
                        }

                        // The scroll offset keeps the selection inside a four-row window, offset
                        // to offset+3. With offset 0, moving to 4 sets offset 1, and wrapping up
                        // to 9 sets offset 6. Moving above the window pulls the offset down to the
                        // selection.
                        if (xGlobalData.xMainMenuData.iInviteScreenScrollOffset + 3 < xGlobalData.xMainMenuData.iInviteScreenSelection)
                            xGlobalData.xMainMenuData.iInviteScreenScrollOffset = xGlobalData.xMainMenuData.iInviteScreenSelection - 3;
                        else if(xGlobalData.xMainMenuData.iInviteScreenScrollOffset > xGlobalData.xMainMenuData.iInviteScreenSelection)
                            xGlobalData.xMainMenuData.iInviteScreenScrollOffset = xGlobalData.xMainMenuData.iInviteScreenSelection;


                        // iInviteScreenSelection is kept within the current list above, so it
                        // stays in range even if the list shrinks while the panel is open.
                        CSteamID cs = licsToChooseFrom[xGlobalData.xMainMenuData.iInviteScreenSelection];
                        // Action invites only an id with no running cooldown, and its cooldown
                        // entry starts at 0. The invite carries "-steamconnect" with the host's
                        // own SteamID, and the id is appended to liAutoAcceptSteamID on every
                        // invite sent.
                        if (xInput_Menu.Action.bPressed && 
                            !xGlobalData.xMainMenuData.diiInviteDelayTimer.ContainsKey(cs.m_SteamID))
                        {
                            xGlobalData.xMainMenuData.diiInviteDelayTimer.Add(cs.m_SteamID, new Utility.CInt(0));
                            xSoundSystem.PlayInterfaceCue("Menu_Changed");

                            String sConnectString = "-steamconnect " + SteamworksMan.xSteamData.xSteamID.m_SteamID;

                            SteamFriends.InviteUserToGame(cs, sConnectString);
                            xNetworkInfo.liAutoAcceptSteamID.Add(cs.m_SteamID);
                        }
                    }

                    return;
                }

                #endregion

                // For the host, left/right flips a 0/1 option on slots 0, 1 and 5. On slots 2, 3,
                // 4 and 6 it moves focus between the options column and chat.
                if (xInput_Menu.Left.bPressed || xInput_Menu.Right.bPressed)
                {
                    if (xGlobalData.xMainMenuData.iMultiplayerLobbySelection == 1) // Mentorship
                    {
                        xSoundSystem.PlayInterfaceCue("Menu_Changed");
                        // Mentorship toggles between 0 and 1, is copied into
                        // xOptions.iMentorshipSetting and is then sent to each client in turn.
                        if (xGlobalData.xMainMenuData.iMentorshipSelection == 0) xGlobalData.xMainMenuData.iMentorshipSelection = 1;
                        else xGlobalData.xMainMenuData.iMentorshipSelection = 0;
                        xOptions.iMentorshipSetting = xGlobalData.xMainMenuData.iMentorshipSelection;

                        foreach (PlayerView p in dixPlayers.Values)
                        {
                            if (p != xLocalPlayer)
                            {
                                // Option messages are byte 58, then a sub-code byte (1 item share,
                                // 2 mentorship, 3 start, 4 drop-in, as used in this method), then
                                // the value as a byte. Each is sent to one player with 4 and
                                // ReliableOrdered.
                                byte bGenericMessage = 58;
                                OutMessage mGenericMessage = _Network_CreateMessage();
                                mGenericMessage.Write(bGenericMessage);
                                mGenericMessage.Write((byte)2);
                                mGenericMessage.Write((byte)xGlobalData.xMainMenuData.iMentorshipSelection);
                                _Network_SendMessage(mGenericMessage, p, 4,
                                    NetDeliveryMethod.ReliableOrdered);
                            }
                        }
                    }
                    else if (xGlobalData.xMainMenuData.iMultiplayerLobbySelection == 0) // Item Share
                    {
                        xSoundSystem.PlayInterfaceCue("Menu_Changed");
                        // Item share flips and is mirrored the same way, using sub-code 1.
                        if (xGlobalData.xMainMenuData.iItemShareSelection == 0) xGlobalData.xMainMenuData.iItemShareSelection = 1;
                        else xGlobalData.xMainMenuData.iItemShareSelection = 0;
                        xOptions.iItemShareSetting = xGlobalData.xMainMenuData.iItemShareSelection;

                        foreach (PlayerView p in dixPlayers.Values)
                        {
                            if (p != xLocalPlayer)
                            {
                                byte bGenericMessage = 58;
                                OutMessage mGenericMessage = _Network_CreateMessage();
                                mGenericMessage.Write(bGenericMessage);
                                mGenericMessage.Write((byte)1);
                                mGenericMessage.Write((byte)xGlobalData.xMainMenuData.iItemShareSelection);
                                _Network_SendMessage(mGenericMessage, p, 4,
                                    NetDeliveryMethod.ReliableOrdered);
                            }
                        }
                    }
                    else if (xGlobalData.xMainMenuData.iMultiplayerLobbySelection == 5) // Drop-in
                    {
                        xSoundSystem.PlayInterfaceCue("Menu_Changed");
                        // Drop-in also toggles Steam rich presence: turning it off clears the
                        // "status" and "connect" keys, and turning it on fills them.
                        if (xGlobalData.xMainMenuData.iDropInSelection == 0) xGlobalData.xMainMenuData.iDropInSelection = 1;
                        else xGlobalData.xMainMenuData.iDropInSelection = 0;
                        xOptions.iAllowDropInSetting = xGlobalData.xMainMenuData.iDropInSelection;

                        if (xGlobalData.xMainMenuData.iDropInSelection == 0)
                        {   // Shut off
                            SteamFriends.SetRichPresence("status", "");
                            SteamFriends.SetRichPresence("connect", "");
                        }
                        else if (xGlobalData.xMainMenuData.iDropInSelection == 1)
                        {   // Turn on
                            // The status text names the mode, Arcade for RogueLike and Story
                            // otherwise, plus sVersionNumberOnly. "connect" holds the same
                            // "-steamconnect" argument with the host's SteamID that invites use.
                            String sGameMode = "Story Mode";
                            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                                sGameMode = "Arcade Mode";

                            String sGameVersion = sVersionNumberOnly;
                                
                            SteamFriends.SetRichPresence("status", "Playing multiplayer in " + sGameMode + " (" + sGameVersion + ")");
                            SteamFriends.SetRichPresence("connect", "-steamconnect " + SteamworksMan.xSteamData.xSteamID.m_SteamID);
                        }
                        
                        // Clients get the new drop-in value with sub-code 4 after rich presence
                        // has been updated.
                        foreach (PlayerView p in dixPlayers.Values)
                            if (p != xLocalPlayer)
                            {
                                byte bGenericMessage = 58;
                                OutMessage mGenericMessage = _Network_CreateMessage();
                                mGenericMessage.Write(bGenericMessage);
                                mGenericMessage.Write((byte)4);
                                mGenericMessage.Write((byte)xGlobalData.xMainMenuData.iDropInSelection);
                                _Network_SendMessage(mGenericMessage, p, 4,
                                    NetDeliveryMethod.ReliableOrdered);
                            }
                    }
                    else if (xGlobalData.xMainMenuData.iMultiplayerLobbySelection >= 2)
                    {
                        // Slots 2, 3 and 6 reach here, since 0, 1 and 5 are handled above. Slot 4
                        // returns focus to 2, and the others enter chat at 4.
                        xSoundSystem.PlayInterfaceCue("Menu_Move");
                        if (xGlobalData.xMainMenuData.iMultiplayerLobbySelection == 4) // If we're in the chat
                        {
                            // If the player is using a keyboard and is currently producing text, don't have left and right lock him to the input
                            if (xInput_Menu.IgnoreMovementDuringTextInput && xTextInputMaster.lxActiveInputs["LobbyChat"].sInput.Length == 1) // Only a letter is left
                                xTextInputMaster.lxActiveInputs["LobbyChat"].sInput = "";

                            // When typing on a keyboard, focus leaves chat only if the input is
                            // empty after the one-character clear. For example, "h" is cleared and
                            // focus moves to slot 2, while "hi" keeps focus in chat.
                            if (!xInput_Menu.IgnoreMovementDuringTextInput || xTextInputMaster.lxActiveInputs["LobbyChat"].sInput.Length == 0)
                            {
                                xGlobalData.xMainMenuData.iMultiplayerLobbySelection = 2;
                                // The host turns the chat input off when leaving slot 4 and on
                                // when entering it.
                                xTextInputMaster.lxActiveInputs["LobbyChat"].bIsActive = false;
                            }
                        }
                        else // We were playing the options
                        {
                            xGlobalData.xMainMenuData.iMultiplayerLobbySelection = 4;
                            xTextInputMaster.lxActiveInputs["LobbyChat"].bIsActive = true;
                        }
                    }
                }
            }
            else if(xInput_Menu.Left.bPressed || xInput_Menu.Right.bPressed)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Move");
                if (xGlobalData.xMainMenuData.iMultiplayerLobbySelection == 4) // If we're in the chat
                {
                    // If the player is using a keyboard and is currently producing text, don't have left and right lock him to the input
                    if (xInput_Menu.IgnoreMovementDuringTextInput && xTextInputMaster.lxActiveInputs["LobbyChat"].sInput.Length == 1) // Only a letter is left
                        xTextInputMaster.lxActiveInputs["LobbyChat"].sInput = "";

                    // The same keyboard rule applies: a lone character is cleared and focus goes
                    // to exit, while longer text keeps focus in chat.
                    if (!xInput_Menu.IgnoreMovementDuringTextInput || xTextInputMaster.lxActiveInputs["LobbyChat"].sInput.Length == 0)
                        xGlobalData.xMainMenuData.iMultiplayerLobbySelection = 3;
                }
                else // We were playing the options
                {
                    xGlobalData.xMainMenuData.iMultiplayerLobbySelection = 4;
                }
            }

            // Outside chat, Action triggers the selected slot. Slots 2, 3 and 6 are checked as
            // separate ifs, in that order.
            if (xGlobalData.xMainMenuData.iMultiplayerLobbySelection != 4)
            {
                if (xInput_Menu.Action.bPressed)
                {
                    if (xGlobalData.xMainMenuData.iMultiplayerLobbySelection == 2)
                    {
                        // Ready to start the game!
                        xSoundSystem.PlayInterfaceCue("Menu_PressAnyKey");
                        // Input is locked at once, so later calls return at the top. The level and
                        // entry point are then chosen before the zoning fade is set up.
                        xGlobalData.xMainMenuData.bLockInput = true;

                        xSoundSystem.StopSong(true);

                        // The entry point defaults to 0; only the story save-point path replaces
                        // it.
                        xLevelMaster.xZoningHelper.iEntryPoint = 0;
                        // When the spawn menu is shown, the zone picked from lenZonesToSpawnIn by
                        // iSelectedSpawnPoint wins over the game mode. Otherwise Story loads the
                        // zone and spawn point of the current save slot's save point, and
                        // RogueLike always loads RogueLike_NewArcadia.
                        if (bShowSpawnInMenu)
                            xLevelMaster.xLevelToLoad
                                = LevelBlueprint.GetBlueprint(
                                    xGlobalData.xMainMenuData.lenZonesToSpawnIn[xGlobalData.xMainMenuData.iSelectedSpawnPoint]);
                        else if (CAS.GameMode == StateMaster.GameModes.Story)
                        {
                            Level.ZoningField lcfSpawnPointInfo
                                = SavePoint.GetSpawnPointAsZoningField(xGlobalData.lxWorldSaves[xGameSessionData.iSaveSlot].enSavePointID);
                            xLevelMaster.xLevelToLoad = LevelBlueprint.GetBlueprint(lcfSpawnPointInfo.enZoneToLoad);
                            xLevelMaster.xZoningHelper.iEntryPoint = lcfSpawnPointInfo.iTargetSpawnPoint;
                        }
                        else if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                        {
                            xLevelMaster.xLevelToLoad = LevelBlueprint.GetBlueprint(Level.ZoneEnum.RogueLike_NewArcadia);
                            xLevelMaster.xZoningHelper.iEntryPoint = 0;
                        }

                        // One ScreenFade created with 60 is stored in both the render master and
                        // the zoning helper, so both refer to the same fade. iZoningStateProgress
                        // is then set to 1.
                        xRenderMaster.xCurrentScreenFade = xLevelMaster.xZoningHelper.xScreenFadeHandle =
                            new ScreenFade(60, true, true);

                        xLevelMaster.xZoningHelper.iZoningStateProgress = 1;
                        xCamera.Update();

                        // The local player's assets are loaded, and in Story its progress is
                        // synced with the world, before it becomes the session's main character
                        // and _State_OnNewSession runs.
                        _Player_LoadAllRequiredAssets(xLocalPlayer);
                        if (CAS.GameMode == StateMaster.GameModes.Story)
                            _Progress_SynchProgressWithWorld(xLocalPlayer);

                        xGameSessionData.xMainCharacter = xLocalPlayer;
                        __PreLoadGlobalAssets();
                        _State_OnNewSession();

                        // Only a host sends the start message: byte 58, sub-code 3, the zone as an
                        // int and the entry point as a byte, once per client.
                        if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
                        {
                            foreach(PlayerView p in dixPlayers.Values)
                            {
                                if (p != xLocalPlayer)
                                {
                                    OutMessage mGenericMessage = _Network_CreateMessage();
                                    mGenericMessage.Write((byte)58);
                                    mGenericMessage.Write((byte)3);
                                    mGenericMessage.Write((int)xLevelMaster.xLevelToLoad.enZone);
                                    mGenericMessage.Write((byte)xLevelMaster.xZoningHelper.iEntryPoint);

                                    _Network_SendMessage(mGenericMessage, p, 4,
                                        NetDeliveryMethod.ReliableOrdered);
                                }
                            }
                        }
                    }
                    // Exit through Action leaves like back/Escape below but doesn't return early.
                    // The game mode picks the target menu, and a client gets a further Transition
                    // to Multiplayer before networking shuts down and the session unloads.
                    if (xGlobalData.xMainMenuData.iMultiplayerLobbySelection == 3)
                    {
                        // Exit
                        xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                        if (CAS.GameMode == StateMaster.GameModes.Story)
                        {
                            xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.CharacterSelect);
                            xGlobalData.xMainMenuData.iCharSelectFlash = 0;
                        }
                        else if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                            xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.SelectCreateOrRandom);

                        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                            xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.Multiplayer);

                        _Network_ShutDown();
                        _UnloadSession();
                    }
                    // Opening the invite panel sets the appear count to 1 and resets the panel
                    // selection. The friend list is refreshed and filtered before it is passed to
                    // _Network_UpdateFriendGameOwnership.
                    if (xGlobalData.xMainMenuData.iMultiplayerLobbySelection == 6) // Invite
                    {
                        xSoundSystem.PlayInterfaceCue("Menu_Changed");
                        xGlobalData.xMainMenuData.iInviteScreenAppearOrDisappear = 1;
                        xGlobalData.xMainMenuData.bInviteScreenUp = true;
                        xGlobalData.xMainMenuData.iInviteScreenSelection = 0;

                        SteamworksMan.xSteamData.UpdateFriends();

                        List<CSteamID> lcsSteamIDs = SteamworksMan.xSteamData.GetFriendsAsCSteamIDList(true);
                        // RemoveAt(i--) steps the index back so the element shifted into slot i is
                        // checked next. Removing c from [a, b, c, d] at index 2 makes d the next
                        // one tested, again at index 2.
                        for(int i = 0; i < lcsSteamIDs.Count; i++)
                            if (_Player_GetPlayerViewBySteamID(lcsSteamIDs[i].m_SteamID, true) != null
                                || xNetworkInfo.xServerHelper.IsSteamIDConnecting(lcsSteamIDs[i].m_SteamID))
                                { // If they're in the lobby or waiting to join the lobby, don't make them appear as a choice
                                    lcsSteamIDs.RemoveAt(i--);
                                }

                        _Network_UpdateFriendGameOwnership(lcsSteamIDs);
                    }
                }
                else if (xInput_Menu.MenuBack.bPressed || xInput_Menu.KeyPressed(Keys.Escape))
                {
                    // Back or Escape leaves the lobby from any slot except chat, the same way Exit
                    // does, and then returns.
                    xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                    if (CAS.GameMode == StateMaster.GameModes.Story)
                    {
                        xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.CharacterSelect);
                        xGlobalData.xMainMenuData.iCharSelectFlash = 0;
                    }
                    else if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                        xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.SelectCreateOrRandom);

                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                        xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.Multiplayer);

                    _Network_ShutDown();
                    _UnloadSession();

                    return;
                }
            }
            else
            {
                // While chat has focus, only Escape leaves; MenuBack is not checked here.
                if (xInput_Menu.KeyPressed(Keys.Escape))
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                    if (CAS.GameMode == StateMaster.GameModes.Story)
                    {
                        xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.CharacterSelect);
                        xGlobalData.xMainMenuData.iCharSelectFlash = 0;
                    }
                    else if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                        xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.SelectCreateOrRandom);

                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                        xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.Multiplayer);

                    _Network_ShutDown();
                    _UnloadSession();
                    
                    return;
                }

                // If Enter is pressed and there is text that would have been produced
                if (xInput_Menu.KeyPressed(Keys.Enter))
                {
                    // The typed text is fetched and the input is re-activated so typing can
                    // continue; an empty string is never sent.
                    String sMessage = xTextInputMaster.lxActiveInputs["LobbyChat"].FetchInput();
                    xTextInputMaster.lxActiveInputs["LobbyChat"].bIsActive = true;
                    if (sMessage != "")
                    {
                        _Menu_Lobby_SendChatMessage(sMessage, xLocalPlayer);
                    }
                }

                // On a Gamepad360 control mode, releasing Action opens Steam's gamepad text input:
                // single line, up to 100 characters and prefilled with any existing lobby chat
                // text. It is skipped while bActionButtonDelayGuard or bSteamOverlayUp is set.
                if (!xGlobalData.xMainMenuData.bActionButtonDelayGuard
                    && xInput_Menu.enControlMode == LocalInputHelper.ControlMode.Gamepad360 && xInput_Menu.Action.bReleased)
                {   // Open up Steam interface if he's playing on a controller
                    if (!xGlobalData.xMainMenuData.bSteamOverlayUp)
                    {
                        String sExisting = xTextInputMaster.GetInputIfAny("LobbyChat");
                        SteamUtils.ShowGamepadTextInput(EGamepadTextInputMode.k_EGamepadTextInputModeNormal,
                            EGamepadTextInputLineMode.k_EGamepadTextInputLineModeSingleLine, "Chat!", 100, sExisting);
                    }
                }

                if (xGlobalData.xMainMenuData.bAutoSendLobbyChatMessage)
                {
                    // The flag is cleared before fetching, so the pending text is sent at most
                    // once; the send rule is the same as for Enter.
                    xGlobalData.xMainMenuData.bAutoSendLobbyChatMessage = false;
                    String sMessage = xTextInputMaster.lxActiveInputs["LobbyChat"].FetchInput();
                    xTextInputMaster.lxActiveInputs["LobbyChat"].bIsActive = true;
                    if (sMessage != "")
                    {
                        _Menu_Lobby_SendChatMessage(sMessage, xLocalPlayer);
                    }
                }

                // Chat scrolling applies only once iTotalLength exceeds 8 * 26 = 208, and the
                // highest scroll value is iTotalLength - 208.
                if (xGlobalData.xMainMenuData.xLobbyChat.iTotalLength > 8 * 26)
                { // Scroll lobby chat element
                    if (xInput_Menu.Down.bDown)
                    {
                        // Holding Down adds 3 per call, and reaching the bottom clamps and
                        // re-enables auto-scroll. With a total of 250 and scroll 40, the step
                        // gives 43, which is clamped to 42.
                        xGlobalData.xMainMenuData.xLobbyChat.iCurrentScroll += 3;
                        if (xGlobalData.xMainMenuData.xLobbyChat.iCurrentScroll
                            > xGlobalData.xMainMenuData.xLobbyChat.iTotalLength - 8 * 26)
                        {
                            xGlobalData.xMainMenuData.xLobbyChat.iCurrentScroll =
                                xGlobalData.xMainMenuData.xLobbyChat.iTotalLength - 8 * 26;
                            xGlobalData.xMainMenuData.xLobbyChat.bAutoScroll = true;
                        }
                    }
                    else if (xInput_Menu.Up.bDown)
                    {
                        // Holding Up subtracts 3, turns auto-scroll off and clamps at 0, so new
                        // messages stop pulling the view down.
                        xGlobalData.xMainMenuData.xLobbyChat.iCurrentScroll -= 3;
                        xGlobalData.xMainMenuData.xLobbyChat.bAutoScroll = false;
                        if (xGlobalData.xMainMenuData.xLobbyChat.iCurrentScroll < 0)
                            xGlobalData.xMainMenuData.xLobbyChat.iCurrentScroll = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the character-select displays from lxCharacterSaves, one per save in the same
        /// order, so display i always matches save i. It also clears xNetworkInfo.sMessage.
        /// </summary>
        public void _Menu_CharacterSelect_Init()
        {
            // Both display lists are cleared, but only lxCharacterDisplay is refilled here.
            xGlobalData.xMainMenuData.lxCharacterDisplay.Clear();
            xGlobalData.xMainMenuData.lxCharacterDisplayViews.Clear();
            for (int i = 0; i < xGlobalData.lxCharacterSaves.Count; i++)
            {
                xGlobalData.xMainMenuData.lxCharacterDisplay.Add(new GlobalData.MainMenu.CharacterDisplay
                    (xGlobalData.lxCharacterSaves[i].chBodyType, xGlobalData.lxCharacterSaves[i].enHat, 
                    xGlobalData.lxCharacterSaves[i].enFacegear, xGlobalData.lxCharacterSaves[i].enHair));
                // Index i is valid because exactly one display has been added for each save so far
                // since the clear.
                GlobalData.MainMenu.CharacterDisplay xChar = xGlobalData.xMainMenuData.lxCharacterDisplay[i];
                xChar.xClothingSet = xGlobalData.lxCharacterSaves[i].xClothingSet;
                xChar.bIsMale = xGlobalData.lxCharacterSaves[i].bIsMale;
                // The recolor array is built from the save's clothing set. The hair shader gets
                // the palette looked up in PlayerPalette.denHairPalettes by that set's hair color.
                xChar.av4ShaderFeed = RenderMaster.CreateRecolorArray(xChar.xClothingSet);
                xChar.av4ShaderHairColorFeed = PlayerPalette.denHairPalettes[xChar.xClothingSet.enHairColor].av4Palette;
            }
            xNetworkInfo.sMessage = "";
        }
    }
}
