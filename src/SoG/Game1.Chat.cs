using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Lidgren.Network;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;
using System.Diagnostics;
using Steamworks;




namespace SoG
{
    /// <summary>
    /// This file stores methods for the chat system
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        #region Update

        /// <summary>
        /// Updates the chat manager
        /// </summary>
        public void _Chat_Update()
        {
            // Enter only opens chat while no in-game or shop menu is up, so those menus keep the
            // key for themselves.
            if (xInput_Game.KeyPressed(Keys.Enter) && !xInGameMenu.bInGameMenu && !xShopMenu.bInMenu)
            {
                if (!xTextInputMaster.lxActiveInputs["ChatWindow"].bIsActive)
                {
                    xTextInputMaster.lxActiveInputs["ChatWindow"].bIsActive = true;
                }
            }
            else if (xInput_Game.enControlMode == LocalInputHelper.ControlMode.Gamepad360 && xInput_Game.MapButton.bReleased 
                && !xGlobalData.xMainMenuData.bSteamOverlayUp)
            {
                if (!xTextInputMaster.lxActiveInputs["ChatWindow"].bIsActive)
                {
                    xTextInputMaster.lxActiveInputs["ChatWindow"].bIsActive = true;
                }

                // Outside Steam only the chat box is opened; text entry is left to other input.
                // The current draft is passed so the overlay keyboard starts from it, with a
                // 100-character limit.
                if (SteamworksMan.bUsingSteam)
                {
                    /// Fetch current input, if any
                    string sCurInput = xTextInputMaster.GetInputIfAny("ChatWindow");

                    /// Get input
                    SteamUtils.ShowGamepadTextInput(EGamepadTextInputMode.k_EGamepadTextInputModeNormal, EGamepadTextInputLineMode.k_EGamepadTextInputLineModeSingleLine, 
                        "Chat! (or command starting with /)", 100, sCurInput);
                }
            }

            /// Have a quick history lookback
            if (xTextInputMaster.lxActiveInputs["ChatWindow"].bIsActive)
            {
                /// Lookback
                if (xInput_Game.KeyPressed(Keys.Up))
                {
                    /// Increment the trackback so long as it's lower than the amount of messages in history
                    if (xNetworkInfo.xChatWindow.iTrackBack < xNetworkInfo.xChatWindow.lsMessageHistory.Count)
                    {
                        // Stops at the history count so repeated Up presses hold on the oldest
                        // message.
                        xNetworkInfo.xChatWindow.iTrackBack++;
                    }
                    /// Assign the new input!
                    if (xNetworkInfo.xChatWindow.iTrackBack > 0)
                    {
                        // Trackback counts back from the newest entry: with 5 messages, trackback
                        // 1 reads index 4 and trackback 5 reads index 0. The cap above keeps the
                        // index from going below 0.
                        xTextInputMaster.lxActiveInputs["ChatWindow"].sInput = xNetworkInfo.xChatWindow.lsMessageHistory[xNetworkInfo.xChatWindow.lsMessageHistory.Count - xNetworkInfo.xChatWindow.iTrackBack];
                    }
                }

                /// History Lookback
                if (xInput_Game.KeyPressed(Keys.Down))
                {
                    /// Decrement the trackback so long as it's above 0
                    if (xNetworkInfo.xChatWindow.iTrackBack > 0)
                    {
                        // Trackback 0 stands for a blank, unsent line, so stepping Down past the
                        // newest message clears the input instead of reading history.
                        xNetworkInfo.xChatWindow.iTrackBack--;
                    }
                    /// Assign the new input!
                    if (xNetworkInfo.xChatWindow.iTrackBack > 0)
                    {
                        xTextInputMaster.lxActiveInputs["ChatWindow"].sInput = xNetworkInfo.xChatWindow.lsMessageHistory[xNetworkInfo.xChatWindow.lsMessageHistory.Count - xNetworkInfo.xChatWindow.iTrackBack];
                    }
                    /// Wipe the input
                    else
                    {
                        xTextInputMaster.lxActiveInputs["ChatWindow"].sInput = "";
                    }
                }

                /// Pasting
                if (Program.game.xInput_Menu.KeyDown(Keys.LeftControl) && Program.game.xInput_Menu.KeyPressed(Keys.V))
                {
                    string sInput = "";

                    /// Fetch from clipboard
                    sInput = Utility.GetFromClipboard();
                    // Only single-line clipboard text is appended; multi-line text is dropped
                    // whole rather than cut at the first break. Environment.NewLine is "\r\n" on
                    // Windows, which the "\n" check already catches.
                    if (sInput != null && !sInput.Contains("\n") && !sInput.Contains(Environment.NewLine))
                    {
                        xTextInputMaster.lxActiveInputs["ChatWindow"].sInput += sInput;
                    }
                }
            }

            /// If AutoPostMessage, send the message whatever it is
            if (xNetworkInfo.xChatWindow.bAutoPostMessage)
            {
                // Cancel trigger
                xNetworkInfo.xChatWindow.bAutoPostMessage = false;

                /// Get the input
                string sNewString = xTextInputMaster.lxActiveInputs["ChatWindow"].FetchInput();

                /// If a message was made, send the message!
                if (sNewString != "")
                {
                    /// Send the message
                    _Chat_SendChatMessage(sNewString);
                }
                // The window closes even when the fetched input was empty, so an empty submission
                // just dismisses chat.
                xTextInputMaster.lxActiveInputs["ChatWindow"].bIsActive = false;
            }


            if (xTextInputMaster.lxActiveInputs["ChatWindow"].bInputWaiting)
            {
                if (xStolenInput is FlagSet)
                {
                    /// Hit! We should stop the thing now...
                    xTextInputMaster.lxActiveInputs["ChatWindow"].bInputWaiting = false;
                    // Leaves the chat window active and skips sending, so the waiting text stays
                    // in the input box.
                    return;
                }

                /// Get the input
                string sNewString = xTextInputMaster.lxActiveInputs["ChatWindow"].FetchInput();

                /// If a message was made, send the message!
                if (sNewString != "")
                {
                    /// Send the message
                    _Chat_SendChatMessage(sNewString);
                }
                xTextInputMaster.lxActiveInputs["ChatWindow"].bIsActive = false;
            }

        }

        #endregion

        #region Emotes

        public void _Chat_DoEmote(ChatWindow.Emotes enEmote, PlayerView xPlayer = null, bool bSend = true)
        {
            /// ERROR CHECK
            if (xPlayer == null)
            {
                // A null player means the local player's emote, which is also the only case where
                // sending makes sense.
                xPlayer = xLocalPlayer;
            }

            /// Replace emote effect if already there
            if (xNetworkInfo.xChatWindow.dxxPlayerEmoteEffects.ContainsKey(xPlayer))
            {
                // Only one emote per player is shown: the old effect is marked for destruction
                // before the dictionary entry is overwritten below.
                xNetworkInfo.xChatWindow.dxxPlayerEmoteEffects[xPlayer].bToBeDestroyed = true;
            }

            /// Create a new visual effect for rendering
            IEffect xNewEffect;
            xNewEffect = _EffectMaster_AddEffect(new SortedAnimated(xPlayer.xEntity.xTransform.v2Pos + new Vector2(6, 0), ChatWindow.GetEmoteEffect(enEmote), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xNewEffect.xRenderComponent.fVirtualHeight = xPlayer.xEntity.xRenderComponent.fVirtualHeight + 1.0f;
            xNewEffect.xRenderComponent.v2OffsetRenderPos.Y = -30;
            // Shares the player's transform, so the emote follows the character after it spawns.
            // The height is one above the player so it draws on top, and the Y offset of -30 lifts
            // it above the head.
            xNewEffect.xRenderComponent.xTransform = xPlayer.xEntity.xTransform;

            /// Assign emote effect!
            xNetworkInfo.xChatWindow.dxxPlayerEmoteEffects[xPlayer] = xNewEffect;

            /// Send the message!
            if (bSend)
            {
                // Clients send only the emote byte, and the host knows the sender from the
                // connection. The host writes its own connection id first so receivers can tell
                // whose emote it is. Remote emotes replayed here should pass bSend false to avoid
                // echoing.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    OutMessage outmsg = _Network_CreateMessage();
                    outmsg.Write(NetworkMessage.MessageTypes.PlayerUsesEmote);
                    outmsg.Write((byte)enEmote);
                    _Network_SendMessage(outmsg, SequenceChannel.RandomAndUncommon_12, NetDeliveryMethod.ReliableOrdered);
                }
                else if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    OutMessage outmsg = _Network_CreateMessage();
                    outmsg.Write(NetworkMessage.MessageTypes.PlayerUsesEmote);
                    outmsg.Write(xLocalPlayer.iConnectionIdentifier);
                    outmsg.Write((byte)enEmote);
                    _Network_SendMessage(outmsg, SequenceChannel.RandomAndUncommon_12, NetDeliveryMethod.ReliableOrdered);
                }
            }
        }

        #endregion

        #region Chat Message Distribution

        /// <summary>
        /// Distribution of a Chat Message
        /// </summary>
        /// <param name="sMessage">Message</param>
        public void _Chat_SendChatMessage(string sMessage)
        {
            /// Process Command
            _Chat_DistributeChatMessage(sMessage, xLocalPlayer.iConnectionIdentifier);
        }

        /// <summary>
        /// Distribution of a Chat Message
        /// </summary>
        /// <param name="sMessage">Message to send</param>
        /// <param name="iConnection">Author</param>
        public void _Chat_DistributeChatMessage(string sMessage, long iConnection)
        {
            /// Nothing to distribute
            if (string.IsNullOrEmpty(sMessage))
            {
                return;
            }
            /// LETS ACCESS THE ACTIVE PLAYER LIST OR THE REPLAY LIST
            Dictionary<long, PlayerView> dixPlayers = this.dixPlayers;
            NetworkHelperInterface.NetworkRole enCurRole = xNetworkInfo.enCurrentRole;

            /// Use trued-up role
            /// Just in case we change something on the client and it goes through
            /// This takes all the guesswork out of it
            if (CAS.PlayingReplay != null && xNetworkInfo.enReplayOverride_TrueRole != NetworkHelperInterface.NetworkRole.LocalOnly)
            {
                // During replay the role and player list saved at recording time replace the live
                // ones, so relaying and name lookup behave as they did when recorded.
                enCurRole = xNetworkInfo.enReplayOverride_TrueRole;
                dixPlayers = xNetworkInfo.dixReplayOverride_SavedPlayers;
            }


            /// If this is the active player
            if (iConnection == xLocalPlayer.iConnectionIdentifier)
            {
                /// Add message to history!
                xNetworkInfo.xChatWindow.lsMessageHistory.Add(sMessage);
                xNetworkInfo.xChatWindow.sLastMessage = sMessage;
                // Resetting to 0 means the next Up press shows this newest message, since index
                // Count - 1 is read at trackback 1.
                xNetworkInfo.xChatWindow.iTrackBack = 0;
                // Keeps at most 20 entries: the 21st message drops the oldest, so history index 0
                // is always the oldest kept line.
                if (xNetworkInfo.xChatWindow.lsMessageHistory.Count > 20)
                {
                    xNetworkInfo.xChatWindow.lsMessageHistory.RemoveAt(0);
                }
            }

            /// If we're running a command
            if (sMessage[0] == '/')
            {
                /// If it's a command
                _Chat_ParseCommand(sMessage.Substring(1), iConnection);
                return;
            }

            /// Get player
            if (!dixPlayers.ContainsKey(iConnection))
            {
                // Messages from unknown connections are dropped after history and command
                // handling, so commands still run for them.
                return;
            }

            /// Add chat message
            xNetworkInfo.xChatWindow.AddMessage(dixPlayers[iConnection].sNetworkNickname + " says: " + sMessage);

            /// Add chat bubble
            if (CAS.PlayingReplay == null)
            {
                // Bubbles are skipped in replay, since the replay player views may not match live
                // characters.
                xNetworkInfo.xChatWindow.AddChatBubble(new ChatWindow.PlayerChatBubble(dixPlayers[iConnection], sMessage));
            }

            /// If we're the server, send to other clients
            if (enCurRole == NetworkHelperInterface.NetworkRole.Server)
            {
                /// Go through all the other players, except the author
                foreach (PlayerView xView in dixPlayers.Values)
                {
                    // The host relays to everyone except itself and the author. The author has
                    // already shown its own message locally.
                    if (xView != xLocalPlayer && xView.iConnectionIdentifier != iConnection)
                    {
                        OutMessage msg = _Network_CreateMessage();
                        msg.Write(NetworkMessage.MessageTypes._TextMessage);
                        msg.Write(sMessage);
                        // Field order is message type, text, then author id; the reader must take
                        // them in the same order.
                        msg.Write(iConnection);
                        _Network_SendMessage(msg, xView, SequenceChannel.RandomAndUncommon_12, NetDeliveryMethod.ReliableOrdered);
                    }
                }
            }
            /// If we're a client and we just sent a message, send to server!
            else if (enCurRole == NetworkHelperInterface.NetworkRole.Client &&
                iConnection == xLocalPlayer.iConnectionIdentifier)
            {
                // A client forwards only its own messages. Messages relayed by the host are shown
                // but not sent back, which stops a loop.
                OutMessage msg = _Network_CreateMessage();
                msg.Write(NetworkMessage.MessageTypes._TextMessage);
                msg.Write(sMessage);
                msg.Write(iConnection);
                _Network_SendMessage(msg, SequenceChannel.RandomAndUncommon_12, NetDeliveryMethod.ReliableOrdered);
            }
        }

        /// <summary>
        /// System Chat Message
        /// </summary>
        /// <param name="sMessage">Message to send</param>
        /// <param name="byCol">0 = norm, 1 = green, 2 = red, 3 = blue</param>
        public void _Chat_DistributeSystemMessage(string sMessage, byte byCol)
        {
            // Any byCol other than 1 to 3 falls back to white.
            Color col = Color.White;

            /// COlor time?
            if (byCol == 1)
            {
                col = Color.Green;
            }
            else if (byCol == 2)
            {
                col = Color.Crimson;
            }
            else if (byCol == 3)
            {
                col = Color.Azure;
            }

            /// Store chat message
            xNetworkInfo.xChatWindow.AddMessage(new ChatMessage(sMessage, col), false);



            /// Send to clients
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                /// Go through all the other players
                foreach (PlayerView xView in dixPlayers.Values)
                {
                    // Clients receive the colour code, not the Color, so both sides must map byCol
                    // to the same colours. Unlike chat, system messages use the live player list
                    // even during replay.
                    if (xView != xLocalPlayer)
                    {
                        OutMessage msg = _Network_CreateMessage();
                        msg.Write(NetworkMessage.MessageTypes.ChatSystemMessage);
                        msg.Write(byCol);
                        msg.Write(sMessage);
                        _Network_SendMessage(msg, xView, SequenceChannel.RandomAndUncommon_12, NetDeliveryMethod.ReliableOrdered);
                    }
                }
            }

        }

        #endregion
    }
}
