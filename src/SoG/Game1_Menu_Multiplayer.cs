/*
 * Runs the main-menu screens a client uses to join a multiplayer game, reading menu input and
 * changing shared state in xGlobalData.xMainMenuData. On the direct-connect screen,
 * iMultiplayerSetPasswordSelection encodes the cursor: 0 is the text field, 1 and 2 are the button
 * row, and 3 onward index lxSavedIPs. Connecting sets sNetworkAdressOverride and perhaps
 * xOptions.iOverridePort before _Network_InitClient, then locks input so later frames only watch
 * for a cancel. The password sublevel sends packet 19 and backs out by shutting the network down.
 * The Steam join list is rebuilt every 60 frame updates, and the lobby chat helpers store messages
 * locally and pass them on as packet 58.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Lidgren.Network;
using Steamworks;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Per-frame handler for the client join screen, branching on enClientJoinLevel between
        /// address entry and password entry. Every connect or cancel path writes its menu state
        /// before returning, and later frames read that state.
        /// </summary>
        public void _Menu_Multiplayer_ClientEnterIP()
        {
            // While a menu transition is pending or input is locked, normal handling is skipped.
            // The only thing honoured then is a cancel during an active connection attempt, where
            // iClientConnectLevel is not 0.
            if (xGlobalData.xMainMenuData.enTargetMenuLevel != GlobalData.MainMenu.MenuLevel.Null || xGlobalData.xMainMenuData.bLockInput)
            {
                if (xGlobalData.xMainMenuData.bLockInput &&
                    xGlobalData.xMainMenuData.iClientConnectLevel != 0)
                {
                    // Backing out mid-connect marks the attempt as failed, disconnects, unlocks
                    // input and returns to the address-entry sublevel so the user can try again.
                    if (xInput_Menu.MenuBack.bPressed || xInput_Menu.KeyPressed(Keys.Escape))
                    {
                        xNetworkInfo.bLastConnectionFailed = true;
                        _Network_ClientServerDisconnect();
                        xGlobalData.xMainMenuData.bLockInput = false;
                        xGlobalData.xMainMenuData.enClientJoinLevel = GlobalData.MainMenu.ClientJoinLevel.ClientEnterIP;
                    }
                }
                return;
            }

            // The field is updated before the checks below, so this frame's keystrokes are already
            // in sInput when it is filtered and read.
            xTextInputMaster.lxActiveInputs["ClientInput"].Update();

            if (xGlobalData.xMainMenuData.enClientJoinLevel == GlobalData.MainMenu.ClientJoinLevel.ClientEnterIP)
            {
                // Ctrl+V replaces the whole field with the clipboard text and trims it. A null
                // clipboard result leaves the field unchanged.
                if (xInput_Menu.KeyDown(Keys.LeftControl) && xInput_Menu.KeyPressed(Keys.V))
                {
                    string sClipboard = "";
                    sClipboard = Utility.GetFromClipboard();
                    if (sClipboard != null)
                    {
                        xTextInputMaster.lxActiveInputs["ClientInput"].sInput = sClipboard;
                        xTextInputMaster.lxActiveInputs["ClientInput"].Trim();
                    }
                }

                if (xTextInputMaster.lxActiveInputs["ClientInput"].sInput.Length > 0)
                {
                    char chLastChar = xTextInputMaster.lxActiveInputs["ClientInput"].sInput[xTextInputMaster.lxActiveInputs["ClientInput"].sInput.Length - 1];
                    if (!char.IsDigit(chLastChar) && chLastChar != '.' && chLastChar != ':')
                    {
                        xTextInputMaster.lxActiveInputs["ClientInput"].sInput = xTextInputMaster.lxActiveInputs["ClientInput"].sInput.Substring(0, xTextInputMaster.lxActiveInputs["ClientInput"].sInput.Length - 1);
                    }
                }
                

                // A nonempty sAutoConnectAtStartup acts like Enter. It is cleared first so it
                // triggers a single connect attempt.
                if (xInput_Menu.KeyPressed(Keys.Enter) || xNetworkInfo.xClientHelper.sAutoConnectAtStartup != "")
                {
                    xNetworkInfo.xClientHelper.sAutoConnectAtStartup = "";


                    // Enter only connects from the text field (0) or from a saved entry (3 or
                    // higher). On the button row it does nothing.
                    if (xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection == 0)
                    {
                        // An empty field means "localhost". The substituted text also goes back
                        // into the field.
                        if (xTextInputMaster.lxActiveInputs["ClientInput"].sInput == "")
                            xTextInputMaster.lxActiveInputs["ClientInput"].sInput = "localhost";

                        // With bUseDebugInRelease set, connecting to localhost toggles the
                        // "nosave" debug flag, so each such connect flips it again.
                        if (bUseDebugInRelease && xTextInputMaster.lxActiveInputs["ClientInput"].sInput == "localhost")
                        {
                            CAS.ToggleDebugFlag("nosave");
                        }

                        xGlobalData.xMainMenuData.sIPEntered = xTextInputMaster.lxActiveInputs["ClientInput"].sInput;

                        // Despite its name, sNewOverridePort ends up holding the host part with
                        // the port removed. It stays "" when no usable port was found.
                        string sNewOverridePort = "";
                        if (xGlobalData.xMainMenuData.sIPEntered.Contains(":"))
                        {
                            int iColonIndex = xGlobalData.xMainMenuData.sIPEntered.IndexOf(":");
                            // The port is only parsed when something follows the colon. "host:"
                            // keeps its colon and is used whole as the address.
                            if (iColonIndex + 1 < xGlobalData.xMainMenuData.sIPEntered.Length)
                            {
                                string sPortName = xGlobalData.xMainMenuData.sIPEntered.Substring(iColonIndex + 1);
                                int i = -1;
                                if (Int32.TryParse(sPortName, out i))
                                {
                                    xOptions.iOverridePort = i;
                                    sNewOverridePort = xGlobalData.xMainMenuData.sIPEntered.Remove(iColonIndex);
                                }
                            }
                        }
                        

                        // The host-only string is used when a port was split off; otherwise the
                        // raw field text becomes the address.
                        if (sNewOverridePort == "")
                        {
                            this.sNetworkAdressOverride = xTextInputMaster.lxActiveInputs["ClientInput"].sInput;
                        }
                        else
                        {
                            this.sNetworkAdressOverride = sNewOverridePort;
                        }

                        xTextInputMaster.lxActiveInputs["ClientInput"].bIsActive = false;

                        // The cursor leaves the field and input is locked with iClientConnectLevel
                        // 1. The early-return block at the top then handles later frames until the
                        // attempt is cancelled or input is unlocked.
                        xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 10;
                        // _Network_InitClient is called after sNetworkAdressOverride and the port
                        // override are set, because those values must be in place before the
                        // client starts.
                        this._Network_InitClient();
                        xGlobalData.xMainMenuData.bLockInput = true;
                        xGlobalData.xMainMenuData.iClientConnectLevel = 1;
                        xGlobalData.xMainMenuData.sClientConnectMessage = "Connecting";
                        return;
                    }
                    else if (xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection > 2 &&
                        xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection - 3 < xGlobalData.lxSavedIPs.Count)
                    {
                        // Enter on a saved entry indexes lxSavedIPs with the same range check used
                        // by the Action path further down.
                        this.sNetworkAdressOverride = xGlobalData.lxSavedIPs[xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection - 3].sAdress;
                        // The saved address is copied into the field text as stored, with no colon
                        // or port parsing, so xOptions.iOverridePort keeps whatever value it had.
                        this.xTextInputMaster.lxActiveInputs["ClientInput"].sInput = this.sNetworkAdressOverride;
                        this.xTextInputMaster.lxActiveInputs["ClientInput"].bIsActive = false;

                        this.xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 50;
                        this._Network_InitClient();
                        this.xGlobalData.xMainMenuData.bLockInput = true;
                        this.xGlobalData.xMainMenuData.iClientConnectLevel = 1;
                        this.xGlobalData.xMainMenuData.sClientConnectMessage = "Connecting";
                        return;
                    }
                }
                else if (xInput_Menu.Up.bPressed)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Move");

                    // The field is deactivated when leaving it, so typed keys stop going into it
                    // while the cursor is elsewhere.
                    if (xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection == 0)
                    {
                        xTextInputMaster.lxActiveInputs["ClientInput"].bIsActive = false;

                        if (xGlobalData.lxSavedIPs.Count == 0)
                            xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 1;
                        else
                            xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 3;
                    }
                    else if (xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection < 3)
                    {
                        xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 0;
                        xTextInputMaster.lxActiveInputs["ClientInput"].Activate();
                    }
                    else
                    {
                        xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection ++;
                        // The last saved entry sits at index 2 + lxSavedIPs.Count. With 2 entries
                        // that is 4, so going up from 4 lands on 5 and wraps to 1.
                        if (xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection > 2 + xGlobalData.lxSavedIPs.Count)
                            xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 1;
                    }
                }
                else if (xInput_Menu.Down.bPressed)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Move");

                    if (xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection == 0)
                    {
                        xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 1;
                        xTextInputMaster.lxActiveInputs["ClientInput"].bIsActive = false;
                    }
                    else if (xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection < 3)
                    {
                        if (xGlobalData.lxSavedIPs.Count == 0)
                        {
                            xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 0;
                            xTextInputMaster.lxActiveInputs["ClientInput"].Activate();
                        }
                        else
                            xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 2 + xGlobalData.lxSavedIPs.Count;
                    }
                    else
                    {
                        xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection --;
                        if (xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection < 3)
                        {
                            xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 0;
                            xTextInputMaster.lxActiveInputs["ClientInput"].Activate();
                        }
                    }
                }
                else if (xInput_Menu.Left.bPressed || xInput_Menu.Right.bPressed)
                {
                    // Left and Right only toggle between the two buttons (1 and 2). On the field
                    // or a saved entry they do nothing and play no sound.
                    if (xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection == 1)
                    {
                        xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 2;
                        xSoundSystem.PlayInterfaceCue("Menu_Move");
                    }
                    else if (xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection == 2)
                    {
                        xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 1;
                        xSoundSystem.PlayInterfaceCue("Menu_Move");
                    }
                }


                // On a gamepad, releasing Action on the field opens Steam's single-line text
                // input, limited to 20 characters and prefilled with the current text.
                // bActionButtonDelayGuard and bSteamOverlayUp keep it from opening when those
                // flags are set.
                if (xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection == 0 && !xGlobalData.xMainMenuData.bActionButtonDelayGuard && xInput_Menu.enControlMode == LocalInputHelper.ControlMode.Gamepad360 && xInput_Menu.Action.bReleased && !xGlobalData.xMainMenuData.bSteamOverlayUp)
                {
                    string sOldInput = xTextInputMaster.GetInputIfAny("ClientInput");
                    SteamUtils.ShowGamepadTextInput(EGamepadTextInputMode.k_EGamepadTextInputModeNormal, EGamepadTextInputLineMode.k_EGamepadTextInputLineModeSingleLine, "Enter IP", 20, sOldInput);
                }


                // Action, MenuBack and Escape are only read here when the cursor is off the field.
                // While the field is selected, only Escape is handled.
                if (xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection != 0)
                {
                    if (xInput_Menu.Action.bPressed)
                    {
                        if (xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection == 1)
                        {
                            // Connecting from the button reads the field as the Enter path does:
                            // empty is "localhost", and a port after ':' sets the override port.
                            if (xTextInputMaster.lxActiveInputs["ClientInput"].sInput == "")
                                xTextInputMaster.lxActiveInputs["ClientInput"].sInput = "localhost";
                            this.sNetworkAdressOverride = xTextInputMaster.lxActiveInputs["ClientInput"].sInput;
                            xGlobalData.xMainMenuData.sIPEntered = xTextInputMaster.lxActiveInputs["ClientInput"].sInput;
                            int iColonIndex = this.sNetworkAdressOverride.IndexOf(":");
                            int iPort;
                            if (iColonIndex >= 0 && Int32.TryParse(this.sNetworkAdressOverride.Substring(iColonIndex + 1), out iPort))
                            {
                                xOptions.iOverridePort = iPort;
                                this.sNetworkAdressOverride = this.sNetworkAdressOverride.Remove(iColonIndex);
                            }

                            xTextInputMaster.lxActiveInputs["ClientInput"].bIsActive = false;

                            // The same connect sequence as the Enter path follows: the cursor is
                            // moved off the field, the client starts, input is locked and the
                            // status reads "Connecting".
                            xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 50;
                            this._Network_InitClient();
                            xGlobalData.xMainMenuData.bLockInput = true;
                            xGlobalData.xMainMenuData.iClientConnectLevel = 1;
                            xGlobalData.xMainMenuData.sClientConnectMessage = "Connecting";
                        }
                        else if (xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection == 2)
                        {
                            // The second button cancels, returning to the Multiplayer menu's top
                            // level with the root cursor on entry 2.
                            xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                            xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.Multiplayer);
                            xGlobalData.xMainMenuData.enMultiplayerLevel = GlobalData.MainMenu.MultiplayerLevel.Top;
                            xGlobalData.xMainMenuData.iMultiplayerRootSelection = 2;// JoinGame
                        }
                        else
                        {
                            // Both bounds are checked here, so an index outside 3 .. 2 +
                            // lxSavedIPs.Count does nothing.
                            if (xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection - 3 < xGlobalData.lxSavedIPs.Count &&
                                xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection - 3 >= 0)
                            {
                                this.sNetworkAdressOverride = xGlobalData.lxSavedIPs[xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection - 3].sAdress;
                                this.xTextInputMaster.lxActiveInputs["ClientInput"].sInput = this.sNetworkAdressOverride;
                                this.xTextInputMaster.lxActiveInputs["ClientInput"].bIsActive = false;

                                this.xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 50;
                                this._Network_InitClient();
                                this.xGlobalData.xMainMenuData.bLockInput = true;
                                this.xGlobalData.xMainMenuData.iClientConnectLevel = 1;
                                this.xGlobalData.xMainMenuData.sClientConnectMessage = "Connecting";
                            }
                        }
                    }
                    else if (xInput_Menu.MenuBack.bPressed || xInput_Menu.KeyPressed(Keys.Escape))
                    {
                        xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                        xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.Multiplayer);
                        xGlobalData.xMainMenuData.enMultiplayerLevel = GlobalData.MainMenu.MultiplayerLevel.Top;
                        xGlobalData.xMainMenuData.iMultiplayerRootSelection = 2;// JoinGame
                    }
                }
                else
                {
                    // With the field selected, only Escape leaves. MenuBack is not checked on this
                    // path.
                    if (xInput_Menu.KeyPressed( Keys.Escape))
                    {
                        xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                        xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.Multiplayer);
                        xGlobalData.xMainMenuData.enMultiplayerLevel = GlobalData.MainMenu.MultiplayerLevel.Top;
                        xGlobalData.xMainMenuData.iMultiplayerRootSelection = 2;// JoinGame
                    }
                }
            }
            else if (xGlobalData.xMainMenuData.enClientJoinLevel == GlobalData.MainMenu.ClientJoinLevel.ClientEnterPass)
            {
                // Enter with a nonempty field sends packet 19: the ID, a zero byte, then the
                // password text, reliable and ordered on channel 4. This does not depend on the
                // cursor position, and unlike the address path it does not set bLockInput.
                if (xInput_Menu.KeyPressed( Keys.Enter) && xTextInputMaster.lxActiveInputs["ClientInput"].sInput != "")
                { // Enter password for the first time
                    byte iPacketID = 19;
                    OutMessage outmsg = _Network_CreateMessage();
                    outmsg.Write(iPacketID);
                    outmsg.Write((byte)0);
                    outmsg.Write(xTextInputMaster.lxActiveInputs["ClientInput"].sInput);
                    _Network_SendMessage(outmsg, 4, NetDeliveryMethod.ReliableOrdered);
                    
                    xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 50;// Just a number here to block input slightly.

                    xGlobalData.xMainMenuData.iClientConnectLevel = 1;
                    xGlobalData.xMainMenuData.sClientConnectMessage = "Connecting";
                }
                else if (xInput_Menu.Down.bPressed || xInput_Menu.Up.bPressed)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Move");
                    // Up and Down both toggle between the field (0) and the button row (1).
                    // Leaving the field is skipped while IgnoreMovementDuringTextInput is true,
                    // but the move sound still plays.
                    if (xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection == 0)
                    {
                        if (xInput_Menu.IgnoreMovementDuringTextInput == false)
                        {
                            xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 1;
                            xTextInputMaster.lxActiveInputs["ClientInput"].bIsActive = false;
                        }
                    }
                    else
                    {
                        xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 0;
                        xTextInputMaster.lxActiveInputs["ClientInput"].Activate();
                    }

                }
                else if (xInput_Menu.Left.bPressed || xInput_Menu.Right.bPressed)
                {
                    if (xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection == 1)
                    {
                        xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 2;
                        xSoundSystem.PlayInterfaceCue("Menu_Move");
                    }
                    else if (xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection == 2)
                    {
                        xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 1;
                        xSoundSystem.PlayInterfaceCue("Menu_Move");
                    }
                }


                // Gamepad password entry uses the same Steam text-input conditions as the address
                // screen, with a 20-character limit.
                if (xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection == 0 && !xGlobalData.xMainMenuData.bActionButtonDelayGuard && xInput_Menu.enControlMode == LocalInputHelper.ControlMode.Gamepad360 && xInput_Menu.Action.bReleased && !xGlobalData.xMainMenuData.bSteamOverlayUp)
                {
                    string sOldInput = xTextInputMaster.GetInputIfAny("ClientInput");
                    SteamUtils.ShowGamepadTextInput(EGamepadTextInputMode.k_EGamepadTextInputModeNormal, EGamepadTextInputLineMode.k_EGamepadTextInputLineModeSingleLine, "Enter Password", 20, sOldInput);
                }

                if (xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection != 0)
                {
                    if (xInput_Menu.Action.bPressed)
                    {
                        // The first button sends the same packet 19 as Enter, and likewise refuses
                        // an empty password.
                        if (xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection == 1 && xTextInputMaster.lxActiveInputs["ClientInput"].sInput != "")
                        {
                            byte iPacketID = 19;
                            OutMessage outmsg = _Network_CreateMessage();
                            outmsg.Write(iPacketID);
                            outmsg.Write((byte)0);
                            outmsg.Write(xTextInputMaster.lxActiveInputs["ClientInput"].sInput);
                            _Network_SendMessage(outmsg, 4, NetDeliveryMethod.ReliableOrdered);

                            xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 50;// Just a number here to block input slightly.

                            xGlobalData.xMainMenuData.iClientConnectLevel = 1;
                            xGlobalData.xMainMenuData.sClientConnectMessage = "Connecting";
                        }
                        else if (xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection == 2)
                        {
                            // Cancelling depends on the transport. Lidgren returns to address
                            // entry with the cursor on the cancel button (2); Steam returns to
                            // SelectMultiOrSingle with entry 1 selected. Both reset
                            // iClientConnectLevel and shut the network down.
                            xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                            if (enNetworkType == NetworkType.Lidgren)
                            {
                                xGlobalData.xMainMenuData.enClientJoinLevel = GlobalData.MainMenu.ClientJoinLevel.ClientEnterIP;
                                xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 2;
                                xTextInputMaster.lxActiveInputs["ClientInput"].bIsActive = false;
                            }
                            else if (enNetworkType == NetworkType.Steam)
                            {
                                xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.SelectMultiOrSingle);
                                xGlobalData.xMainMenuData.iMultiOrSingleplayerSelection = 1;
                                xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 0;
                                xTextInputMaster.lxActiveInputs["ClientInput"].bIsActive = false;
                            }
                            xGlobalData.xMainMenuData.iClientConnectLevel = 0;
                            this._Network_ShutDown();
                        }
                    }
                    else if (xInput_Menu.MenuBack.bPressed || xInput_Menu.KeyPressed( Keys.Escape))
                    {
                        // MenuBack or Escape from the buttons matches the cancel button, and also
                        // clears the status message.
                        xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                        if (enNetworkType == NetworkType.Lidgren)
                        {
                            xGlobalData.xMainMenuData.enClientJoinLevel = GlobalData.MainMenu.ClientJoinLevel.ClientEnterIP;
                            xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 2;
                            xTextInputMaster.lxActiveInputs["ClientInput"].bIsActive = false;
                        }
                        else if (enNetworkType == NetworkType.Steam)
                        {
                            xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.SelectMultiOrSingle);
                            xGlobalData.xMainMenuData.iMultiOrSingleplayerSelection = 1;
                            xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 0;
                            xTextInputMaster.lxActiveInputs["ClientInput"].bIsActive = false;
                        }
                        xGlobalData.xMainMenuData.sClientConnectMessage = "";
                        xGlobalData.xMainMenuData.iClientConnectLevel = 0;
                        this._Network_ShutDown();
                    }
                }
                else
                {
                    // Escape from the field backs out as well. On Lidgren the cursor is not reset,
                    // so it stays on the field at index 0 when address entry reappears.
                    if (xInput_Menu.KeyPressed(Keys.Escape))
                    {
                        xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                        if (enNetworkType == NetworkType.Lidgren)
                        {
                            xGlobalData.xMainMenuData.enClientJoinLevel = GlobalData.MainMenu.ClientJoinLevel.ClientEnterIP;
                            xTextInputMaster.lxActiveInputs["ClientInput"].bIsActive = false;
                        }
                        else if (enNetworkType == NetworkType.Steam)
                        {
                            xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.SelectMultiOrSingle);
                            xGlobalData.xMainMenuData.iMultiOrSingleplayerSelection = 1;
                            xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 0;
                            xTextInputMaster.lxActiveInputs["ClientInput"].bIsActive = false;
                        }
                        xGlobalData.xMainMenuData.iClientConnectLevel = 0;
                        xGlobalData.xMainMenuData.sClientConnectMessage = "";
                        this._Network_ShutDown();
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds lxFoundSteamGamesToJoin from scratch, so any friend who no longer qualifies
        /// drops out. The first pass keeps online friends whose played game reports app ID 269770.
        /// The second keeps only those whose "connect" rich-presence value is not "".
        /// </summary>
        public void __Menu_Multiplayer_RefreshSteamGameList()
        {
            xGlobalData.xMainMenuData.lxFoundSteamGamesToJoin.Clear();

            SteamworksMan.xSteamData.UpdateFriends();
            List<SteamworksMan.CSteamData.SteamFriend> lxFriends = SteamworksMan.xSteamData.GetOnlineFriends();

            List<CSteamID> lxFriendsInApp = new List<CSteamID>();

            for (int i = 0; i < lxFriends.Count; i++)
            {
                FriendGameInfo_t info;
                if (SteamFriends.GetFriendGamePlayed(lxFriends[i].xSteamID, out info) && info.m_gameID.AppID().m_AppId == 269770u)
                    lxFriendsInApp.Add(lxFriends[i].xSteamID);
            }

            for (int i = 0; i < lxFriendsInApp.Count; i++)
            {
                if (SteamFriends.GetFriendRichPresence(lxFriendsInApp[i], "connect") != "")
                    xGlobalData.xMainMenuData.lxFoundSteamGamesToJoin.Add(lxFriendsInApp[i]);
            }
        }
        /// <summary>
        /// Per-frame handler for the list of joinable Steam friends. It periodically refreshes the
        /// list, moves the cursor and scroll window, and on Action sends a direct join message to
        /// the chosen friend.
        /// </summary>
        public void _Menu_Multiplayer_JoinSteamGameInterface()
        {
            // Back is checked before the refresh and the list access, so leaving works even when
            // the list is empty.
            if (xInput_Menu.MenuBack.bPressed || xInput_Menu.KeyPressed(Keys.Escape))
            {
                xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.Multiplayer);
                return;
            }

            // The list is refreshed once every 60 frame updates. The selected friend's SteamID is
            // saved beforehand so the cursor can follow that friend to their new index.
            if (iTrueFrameUpdates % 60 == 0)
            {
                int iTry = xGlobalData.xMainMenuData.iInviteScreenSelection;
                bool bSelection = xGlobalData.xMainMenuData.lxFoundSteamGamesToJoin.Count > 0;

                // 0 is only a placeholder. It is compared only when a selection existed before the
                // refresh.
                ulong uiSelectionSteamID = 0;
                if (bSelection)
                    uiSelectionSteamID = xGlobalData.xMainMenuData.lxFoundSteamGamesToJoin[iTry].m_SteamID;

                __Menu_Multiplayer_RefreshSteamGameList();

                if (bSelection)
                {
                    bool bChanged = false;
                    for (int i = 0; i < xGlobalData.xMainMenuData.lxFoundSteamGamesToJoin.Count; i++)
                    {
                        if (xGlobalData.xMainMenuData.lxFoundSteamGamesToJoin[i].m_SteamID == uiSelectionSteamID)
                        {
                            bChanged = true;
                            xGlobalData.xMainMenuData.iInviteScreenSelection = i;
                            break;
                        }
                    }

                    // If the friend is gone, the cursor is clamped. For example, with index 3 and
                    // the list shrinking to 2 entries, it becomes 1; an emptied list sets it to 0.
                    if (!bChanged)
                    {
                        if (xGlobalData.xMainMenuData.lxFoundSteamGamesToJoin.Count == 0)
                            xGlobalData.xMainMenuData.iInviteScreenSelection = 0;
                        else
                        {
                            if (xGlobalData.xMainMenuData.iInviteScreenSelection >= xGlobalData.xMainMenuData.lxFoundSteamGamesToJoin.Count)
                                xGlobalData.xMainMenuData.iInviteScreenSelection = xGlobalData.xMainMenuData.lxFoundSteamGamesToJoin.Count - 1;
                        }
                    }
                }
            }
            

            List<CSteamID> lxInvites = xGlobalData.xMainMenuData.lxFoundSteamGamesToJoin;
            // Navigation, the join action and the scroll window all require at least one entry,
            // because they index lxInvites.
            if (lxInvites.Count > 0)
            {
                // Down past the last entry wraps to 0, and Up from 0 wraps to Count - 1.
                if (xInput_Menu.Down.bPressed)
                {
                    xGlobalData.xMainMenuData.iInviteScreenSelection++;
                    if (xGlobalData.xMainMenuData.iInviteScreenSelection >= lxInvites.Count)
                        xGlobalData.xMainMenuData.iInviteScreenSelection = 0;

                    xSoundSystem.PlayInterfaceCue("Menu_Move");
                }
                if (xInput_Menu.Up.bPressed)
                {
                    xGlobalData.xMainMenuData.iInviteScreenSelection--;
                    if (xGlobalData.xMainMenuData.iInviteScreenSelection == -1)
                        xGlobalData.xMainMenuData.iInviteScreenSelection = lxInvites.Count - 1;

                    xSoundSystem.PlayInterfaceCue("Menu_Move");
                }

                // The scroll offset keeps the cursor within four visible rows, offset through
                // offset + 3. For example, cursor 5 with offset 1 gives offset 2, and moving back
                // up to 1 sets offset to 1.
                if (xGlobalData.xMainMenuData.iInviteScreenScrollOffset + 3 < xGlobalData.xMainMenuData.iInviteScreenSelection)
                {
                    xGlobalData.xMainMenuData.iInviteScreenScrollOffset = xGlobalData.xMainMenuData.iInviteScreenSelection - 3;
                }
                else if(xGlobalData.xMainMenuData.iInviteScreenScrollOffset > xGlobalData.xMainMenuData.iInviteScreenSelection)
                {
                    xGlobalData.xMainMenuData.iInviteScreenScrollOffset = xGlobalData.xMainMenuData.iInviteScreenSelection;
                }

                CSteamID xPickedSteamID = lxInvites[xGlobalData.xMainMenuData.iInviteScreenSelection];

                string sPickedSteamIDStatus = SteamFriends.GetFriendRichPresence(xPickedSteamID, "status");
                // A friend is joinable only if their "status" rich presence contains "Story" or
                // "Arcade" and also contains sVersionNumberOnly.
                bool bJoinable = (sPickedSteamIDStatus.Contains("Story") || sPickedSteamIDStatus.Contains("Arcade"));

                if(!sPickedSteamIDStatus.Contains(sVersionNumberOnly))
                {
                    bJoinable = false;
                }
                

                if (xInput_Menu.Action.bPressed)
                {
                    // Pressing Action on a friend who is not joinable plays the "NoMana" cue and
                    // returns without sending anything.
                    if (!bJoinable)
                    {
                        xSoundSystem.PlayInterfaceCue("NoMana");
                        return;
                    }

                    // Nothing is sent while diiInviteDelayTimer already holds this friend's
                    // SteamID. This method only reads that dictionary.
                    if (!xGlobalData.xMainMenuData.diiInviteDelayTimer.ContainsKey(xPickedSteamID.m_SteamID))
                    {
                        xSoundSystem.PlayInterfaceCue("Menu_Changed");
                        // The join request is a single zero byte sent directly to the friend over
                        // Steam. The client state is then set to ClientTryingToConnect with the
                        // invite flags raised, the fade timer at 1 and fConnectionTimer at -5.
                        OutMessage outmsg = Program.game._Network_CreateMessage();
                        outmsg.Write((byte)0);
                        Program.game._Network_SteamDirectSend(outmsg, xPickedSteamID);

                        Program.game.xNetworkInfo.enNetworkState = NetworkHelperInterface.NetworkState.ClientTryingToConnect;
                        Program.game.xNetworkInfo.xClientHelper.bSteamClientConnectingViaInvite = true;
                        Program.game.xNetworkInfo.xClientHelper.iSteamClientConnectingViaInvite_FadeTimer = 1;
                        Program.game.xGlobalData.xMainMenuData.bSteamClientConnect_Connecting = true;
                        Program.game.xNetworkInfo.fConnectionTimer = -5;
                    }
                }
                

            }
        }

        // LOBBY CHAT
        public void _Menu_Lobby_AddChatMessage(string sMessage, PlayerView xAuthor)
        {
            // The nickname prefix is applied only to this method's copy of the string. A caller's
            // own variable keeps the raw text, because the string parameter is reassigned locally.
            sMessage = xAuthor.sNetworkNickname + " says: " + sMessage;
            
            xGlobalData.xMainMenuData.xLobbyChat.lsMessages.Add(sMessage);
            xSoundSystem.PlayInterfaceCue("Menu_OK");

            // The message is cut to width 230 with FontManager.Reg7, and its measured height in
            // fontChat is added to iTotalLength. The scroll logic below relies on that running
            // total.
            int iMsgLength = (int)(xGlobalData.xMainMenuData.fontChat.MeasureString(Utility.String_CutToSize(sMessage, 230, FontManager.Reg7, false)).Y);

            xGlobalData.xMainMenuData.xLobbyChat.iTotalLength += iMsgLength;

            // Auto-scroll keeps the newest 208 units in view. For example, a total of 250 sets the
            // scroll to 42; totals of 208 or less leave the scroll unchanged.
            if (xGlobalData.xMainMenuData.xLobbyChat.bAutoScroll)
            {
                if (xGlobalData.xMainMenuData.xLobbyChat.iTotalLength > 208)
                {
                    xGlobalData.xMainMenuData.xLobbyChat.iCurrentScroll = xGlobalData.xMainMenuData.xLobbyChat.iTotalLength - 208;
                }
            }
        }
        public void _Menu_Lobby_SendChatMessage(string sMessage, PlayerView xAuthor)
        {
            // The message is added locally first, so the sender sees it without waiting for the
            // network.
            _Menu_Lobby_AddChatMessage(sMessage, xAuthor);

            // A server relays to every player except itself and the author, so the author does not
            // receive an echo. Packet 58 carries the ID, a zero byte, the raw message text and the
            // author's connection identifier.
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                foreach (KeyValuePair<long, PlayerView> keyval in dixPlayers)
                {
                    if (keyval.Value != xLocalPlayer && keyval.Value != xAuthor)
                    {
                        byte iPacketID = 58;
                        OutMessage outmsg = _Network_CreateMessage();
                        outmsg.Write(iPacketID);
                        outmsg.Write((byte)0);
                        outmsg.Write(sMessage);
                        outmsg.Write(xAuthor.iConnectionIdentifier);
                        _Network_SendMessage(outmsg, keyval.Value, 4, NetDeliveryMethod.ReliableOrdered);
                    }
                }
            }
            else
            {
                // A client sends packet 58 to the server with only the ID and the text, with no
                // zero byte or author identifier.
                byte iPacketID = 58;
                OutMessage outmsg = _Network_CreateMessage();
                outmsg.Write(iPacketID);
                outmsg.Write(sMessage);
                _Network_SendMessage(outmsg, 4, NetDeliveryMethod.ReliableOrdered);
            }
        }

        // High level code
        public void _Menu_Lobby_ClientSuccessfulConnect()
        {
            // Packet 5 contains only its ID and is sent reliable and ordered on channel 4, after
            // which pWaitForPlayerLoad is cleared.
            byte iPacketID = 5;
            OutMessage outmsg = _Network_CreateMessage();
            outmsg.Write(iPacketID);
            _Network_SendMessage(outmsg, 4, NetDeliveryMethod.ReliableOrdered);

            xGlobalData.xMainMenuData.pWaitForPlayerLoad = null;
        }
    }
}
