/*
 * Core networking for the game: it builds outgoing messages and routes them over Lidgren or Steam
 * P2P, starts and stops sessions, reads the client's Lidgren queue, and holds a few message
 * helpers and thread-pool jobs. A send starts with _Network_CreateMessage, the caller writes bytes
 * into it, and a _Network_SendMessage overload picks the path from xNetworkInfo.enCurrentRole and
 * enNetworkType. A client goes straight to the host, while the host fans out over dixPlayers
 * through the per-player overload. Every session entry point calls _Network_ShutDown before
 * setting its own role and state, because that call resets them to LocalOnly and Disconnected. All
 * of these methods share the xNetworkInfo object for peers, role, state and send counters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Lidgren.Network;
using Steamworks;

namespace SoG
{
    public partial class Game1
    {
        /// <summary>
        /// Chooses the transport: Steam sends go through SteamNetworking P2P packets, while Lidgren
        /// uses NetClient and NetServer. _Network_StartServer creates a Lidgren server only in
        /// Lidgren mode, and _Network_Update reads the client queue only in Lidgren mode.
        /// </summary>
        public NetworkType enNetworkType = NetworkType.Lidgren;
        /// <summary>
        /// Passed to Lidgren Connect as the host by _Network_InitClient, with the options port, and
        /// shown in its "Connecting to" text.
        /// </summary>
        public string sNetworkAdressOverride = "";
        /// <summary>
        /// True while _Network_GetExternalIP runs on the thread pool.
        /// </summary>
        public bool bInNetSearch;

        /// <summary>
        /// Type bytes of dynamic environment messages from the host.
        /// </summary>
        public enum GameMessageIdentifier : byte
        {
            DynamicEnvironmentGeneration = 27,
            DynamicEnvironmentAdvancedCommunication = 86,
        }

        #region Messages
        /// <summary>
        /// Nothing is written yet, so the caller writes the type byte itself, as
        /// _Network_ClientHasDisconnected and the money senders do.
        /// </summary>
        public OutMessage _Network_CreateMessage()
        {
            return new OutMessage(new MemoryStream());
        }

        /// <summary>
        /// A message whose first byte is already the given type.
        /// </summary>
        public OutMessage _Network_CreateMessage(byte byMessageType, bool hasForcedArrivalOrder = false)
        {
            OutMessage om = _Network_CreateMessage();
            // The type goes first so the receiver can dispatch on the first byte.
            om.Write(byMessageType);
            return om;
        }

        public OutMessage _Network_CreateMessage(NetworkMessageType enMessageType, bool hasForcedArrivalOrder = false)
        {
            // Forwards through the byte overload with the enum cast to a byte.
            return _Network_CreateMessage((byte)enMessageType, hasForcedArrivalOrder);
        }

        /// <summary>
        /// A client sends to the host; the host sends to every connected player but itself.
        /// </summary>
        public void _Network_SendMessage(OutMessage om, int _channel = 0, NetDeliveryMethod _enmethod = NetDeliveryMethod.ReliableOrdered)
        {
            // Only Client and Server roles send anything, so in LocalOnly the message is dropped.
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                if (enNetworkType == NetworkType.Steam)
                {
                    _Network_SteamDirectSend(om, xNetworkInfo.xClientHelper.xServerSteamID, _channel);
                    // Returning here keeps a Steam client from also sending through the Lidgren
                    // client.
                    return;
                }
                // A new NetOutgoingMessage is filled from om on each send, so the same om can be
                // passed to several sends, as the host loop below does.
                NetOutgoingMessage nom = xNetworkInfo.client.CreateMessage();
                om.WriteIntoLidgren(nom);
                xNetworkInfo.client.SendMessage(nom, _enmethod, __Network_LidgrenChannel(_channel, _enmethod));
                // Every send path in this file bumps this counter once per recipient.
                xNetworkInfo.iSentMessagesSoFarThisSecond++;
            }
            else if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                // The same om goes to every view. The per-player overload skips the local player
                // and, in Lidgren mode, any view without a connection, so with the local view plus
                // three remote ones the counter rises by three.
                foreach (PlayerView xView in dixPlayers.Values)
                {
                    _Network_SendMessage(om, xView, _channel, _enmethod);
                }
            }
        }

        /// <summary>
        /// The SequenceChannel overloads only cast the enum to its int channel number.
        /// </summary>
        public void _Network_SendMessage(OutMessage om, SequenceChannel _channel, NetDeliveryMethod _enmethod = NetDeliveryMethod.ReliableOrdered)
        {
            _Network_SendMessage(om, (int)_channel, _enmethod);
        }

        /// <summary>
        /// The host sends to one player; the local player is skipped.
        /// </summary>
        public void _Network_SendMessage(OutMessage om, PlayerView xView, int _channel = 0, NetDeliveryMethod _enmethod = NetDeliveryMethod.ReliableOrdered)
        {
            // Clients cannot use this overload, and the host never sends to its own view.
            if (xView == xLocalPlayer || xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Server)
            {
                return;
            }
            if (enNetworkType == NetworkType.Steam)
            {
                _Network_SteamDirectSend(om, xView.SteamID, _channel);
            }
            else if (xView.netConnection != null)
            {
                __Network_ServerSend(om, xView.netConnection, _channel, _enmethod);
            }
        }

        public void _Network_SendMessage(OutMessage om, PlayerView xView, SequenceChannel _channel, NetDeliveryMethod _enmethod = NetDeliveryMethod.ReliableOrdered)
        {
            _Network_SendMessage(om, xView, (int)_channel, _enmethod);
        }

        /// <summary>
        /// The host answers the sender of a message, which may not have a player view yet.
        /// </summary>
        public void _Network_SendMessage(OutMessage om, InMessage msgSender, int _channel = 0, NetDeliveryMethod _enmethod = NetDeliveryMethod.ReliableOrdered)
        {
            // Unlike the PlayerView overload there is no role or local-player check here. In
            // Lidgren mode the reply goes through xNetworkInfo.server, so the host's server must
            // exist.
            if (enNetworkType == NetworkType.Steam)
            {
                _Network_SteamDirectSend(om, msgSender.SteamID, _channel);
            }
            else if (msgSender.xNetConnection != null)
            {
                __Network_ServerSend(om, msgSender.xNetConnection, _channel, _enmethod);
            }
        }

        private void __Network_ServerSend(OutMessage om, NetConnection xConnection, int iChannel, NetDeliveryMethod enMethod)
        {
            // The message is built from the server peer, since a NetOutgoingMessage is created by
            // the peer that sends it.
            NetOutgoingMessage nom = xNetworkInfo.server.CreateMessage();
            om.WriteIntoLidgren(nom);
            xNetworkInfo.server.SendMessage(nom, xConnection, enMethod, __Network_LidgrenChannel(iChannel, enMethod));
            xNetworkInfo.iSentMessagesSoFarThisSecond++;
        }

        /// <summary>
        /// Lidgren only sequences ordered and sequenced deliveries; the others go on channel 0.
        /// </summary>
        private static int __Network_LidgrenChannel(int iChannel, NetDeliveryMethod enMethod)
        {
            // Example: channel 7 with ReliableOrdered stays 7, while channel 7 with Unreliable
            // becomes 0, so callers may pass any channel with any delivery method.
            if (enMethod == NetDeliveryMethod.Unreliable || enMethod == NetDeliveryMethod.ReliableUnordered)
            {
                return 0;
            }
            return iChannel;
        }

        public void _Network_SteamDirectSend(OutMessage om, CSteamID xReceiver, int iChannel = 0)
        {
            byte[] abyData = om.GetData();
            // Steam sends are always reliable and ignore the NetDeliveryMethod callers give; the
            // channel number becomes the Steam P2P channel.
            SteamNetworking.SendP2PPacket(xReceiver, abyData, (uint)abyData.Length, EP2PSend.k_EP2PSendReliable, iChannel);
            // The list holds each channel once until _Network_SteamFlushUsedChannels clears it.
            if (!xNetworkInfo.liChannelsUsedThisFrame.Contains(iChannel))
            {
                xNetworkInfo.liChannelsUsedThisFrame.Add(iChannel);
            }
            xNetworkInfo.iSentMessagesSoFarThisSecond++;
        }

        /// <summary>
        /// The host keeps the P2P session of every connected Steam player open.
        /// </summary>
        public void _Network_SteamServerHeartbeat()
        {
            foreach (CSteamID xID in xNetworkInfo.xServerHelper.GetConnectedSteamIDs())
            {
                SteamNetworking.AcceptP2PSessionWithUser(xID);
            }
        }

        /// <summary>
        /// Friends to choose from on the invite screen; until a search culls them to owners of the
        /// game, the whole list is offered.
        /// </summary>
        public void _Network_UpdateFriendGameOwnership(List<CSteamID> lcsSteamIDs)
        {
            // The caller's list is kept as it is, not copied. Results are emptied and the culled
            // flag reset, so a new search starts with nothing culled.
            xNetworkInfo.lxSteamIDsUsedForWebSearch = lcsSteamIDs;
            xNetworkInfo.lxSteamIDWebSearchResults = new List<CSteamID>();
            xNetworkInfo.bWebResultsSuccessfullyCulled = false;
        }

        public void _Network_SteamFlushUsedChannels()
        {
            // After this, the next Steam send on any channel is recorded again.
            xNetworkInfo.liChannelsUsedThisFrame.Clear();
        }

        /// <summary>
        /// Written as the slot kind, then an Int32 item type or a UInt16 spell type.
        /// </summary>
        public void __Network_WriteQuickslot(OutMessage om, Equipment.QuickSlot xSlot)
        {
            // Example: an item slot takes 5 bytes (kind plus Int32), a spell slot 3 bytes (kind
            // plus UInt16), and any other kind just the 1 kind byte. __Network_ReadQuickslot must
            // read in the same order.
            om.Write((byte)xSlot.enType);
            if (xSlot.enType == Equipment.QuickSlot.Type.Item)
            {
                om.Write((int)((Equipment.ItemSlot)xSlot).enItemType);
            }
            else if (xSlot.enType == Equipment.QuickSlot.Type.Spell)
            {
                om.Write((ushort)((Equipment.SpellSlot)xSlot).enSpellType);
            }
        }

        public Equipment.QuickSlot __Network_ReadQuickslot(InMessage msg)
        {
            // The kind byte decides how many more bytes are read, which mirrors
            // __Network_WriteQuickslot.
            Equipment.QuickSlot.Type enType = (Equipment.QuickSlot.Type)msg.ReadByte();
            if (enType == Equipment.QuickSlot.Type.Item)
            {
                return new Equipment.ItemSlot((ItemCodex.ItemTypes)msg.ReadInt32());
            }
            if (enType == Equipment.QuickSlot.Type.Spell)
            {
                return new Equipment.SpellSlot((SpellCodex.SpellTypes)msg.ReadUInt16());
            }
            // Any other kind reads nothing more and yields a plain QuickSlot, matching the writer,
            // which sends only the kind byte then.
            return new Equipment.QuickSlot();
        }
        #endregion

        #region Sessions
        private NetPeerConfiguration __Network_CreateConfiguration()
        {
            // Lidgren peers only connect when their application identifiers match, so client and
            // host both build their configuration here.
            NetPeerConfiguration config = new NetPeerConfiguration("SoG");
            config.ConnectionTimeout = NetworkHelperInterface.fConnectionTimeout;
            return config;
        }

        public void _Network_InitOffline()
        {
            // _Network_ShutDown already sets LocalOnly; the role is set again here explicitly
            // after the peers are closed.
            _Network_ShutDown();
            xNetworkInfo.enCurrentRole = NetworkHelperInterface.NetworkRole.LocalOnly;
        }

        public void _Network_StartServer()
        {
            // The shutdown must come first, because it resets role, state and bOnline, which would
            // undo the assignments below.
            _Network_ShutDown();
            xNetworkInfo.enCurrentRole = NetworkHelperInterface.NetworkRole.Server;
            xNetworkInfo.bOnline = true;
            if (enNetworkType == NetworkType.Lidgren)
            {
                xNetworkInfo.config = __Network_CreateConfiguration();
                xNetworkInfo.config.Port = xOptions.Port;
                // Lets discovery requests from clients reach the server's message queue.
                xNetworkInfo.config.EnableMessageType(NetIncomingMessageType.DiscoveryRequest);
                xNetworkInfo.server = new NetServer(xNetworkInfo.config);
                xNetworkInfo.server.Start();
                xNetworkInfo.sMessage = "Server started on port " + xOptions.Port;
            }
            // The host counts as connected at once in both transports, and Steam mode creates no
            // Lidgren peer here.
            xNetworkInfo.enNetworkState = NetworkHelperInterface.NetworkState.Connected;
        }

        /// <summary>
        /// Connects to sNetworkAdressOverride on the options port; the host's reply arrives as type 19.
        /// </summary>
        public void _Network_InitClient()
        {
            _Network_ShutDown();
            xNetworkInfo.enCurrentRole = NetworkHelperInterface.NetworkRole.Client;
            xNetworkInfo.bOnline = true;
            xNetworkInfo.config = __Network_CreateConfiguration();
            xNetworkInfo.client = new NetClient(xNetworkInfo.config);
            xNetworkInfo.client.Start();
            xNetworkInfo.client.Connect(sNetworkAdressOverride, xOptions.Port);
            // This state lets the update loop tell a failed first connect from a later drop when a
            // Disconnected status arrives.
            xNetworkInfo.enNetworkState = NetworkHelperInterface.NetworkState.ClientTryingToConnect;
            xNetworkInfo.fConnectionTimer = 0f;
            xNetworkInfo.sMessage = "Connecting to " + sNetworkAdressOverride + ":" + xOptions.Port;
        }

        public void _Network_ShutDown()
        {
            if (xNetworkInfo.client != null)
            {
                xNetworkInfo.client.Shutdown("Bye");
                // Clearing the reference makes the client read loop's null check end the loop once
                // a disconnect shuts the client down.
                xNetworkInfo.client = null;
            }
            if (xNetworkInfo.server != null)
            {
                xNetworkInfo.server.Shutdown("Bye");
                xNetworkInfo.server = null;
            }
            xNetworkInfo.enCurrentRole = NetworkHelperInterface.NetworkRole.LocalOnly;
            xNetworkInfo.enNetworkState = NetworkHelperInterface.NetworkState.Disconnected;
            xNetworkInfo.bOnline = false;
        }

        /// <summary>
        /// The client leaves the host, by its own choice or because the host dropped it.
        /// </summary>
        public void _Network_ClientServerDisconnect()
        {
            _Network_ShutDown();
            // A failed connect sets bLastConnectionFailed before calling this, so it never raises
            // the exit flag; being at the main menu doesn't either.
            if (!xNetworkInfo.bLastConnectionFailed && xStateMaster.enGameState != StateMaster.GameStates.MainMenu)
            {
                xNetworkInfo.bExitingFromServerDisconnect = true;
            }
        }

        public void _Network_ClientFailedToConnect()
        {
            xNetworkInfo.bLastConnectionFailed = true;
            _Network_ClientServerDisconnect();
            // Set after the disconnect call, since _Network_ShutDown inside it would overwrite the
            // state with Disconnected.
            xNetworkInfo.enNetworkState = NetworkHelperInterface.NetworkState.CouldNotConnectToServer;
            xGlobalData.xMainMenuData.sClientConnectMessage = "Could not connect to server!";
            xGlobalData.xMainMenuData.iClientConnectLevel = 0;
            xGlobalData.xMainMenuData.bLockInput = false;
        }

        /// <summary>
        /// The host drops a player and tells the others with type 7.
        /// </summary>
        public void _Network_ClientHasDisconnected(PlayerView xView)
        {
            // The ID is read before the view is removed, because it is still needed for the
            // message below.
            long iID = xView.iConnectionIdentifier;
            if (enNetworkType == NetworkType.Steam)
            {
                xNetworkInfo.xServerHelper.RemoveSteamConnection(xView.SteamID);
            }
            _EntityMaster_RemovePlayerView(iID);
            OutMessage om = _Network_CreateMessage();
            // Layout: type byte 7, then the player's Int64 connection identifier.
            om.Write((byte)7);
            om.Write(iID);
            // Sent through the broadcast overload, which only sends when this machine is the host.
            _Network_SendMessage(om, SequenceChannel.PlayerStuff_7);
            _Chat_DistributeSystemMessage(xView.sNetworkNickname + " has left!", 3);
            // Runs after the view is removed, so the recount sees the smaller group.
            _Enemy_AdjustForDifficultyForAll();
        }
        #endregion

        #region Update
        public void _Network_Update()
        {
            // The auto-connect check runs on every update whatever the role. The host is updated
            // in both transports, but a Steam client's queue is not read here.
            __Network_AutoConnectAtStartup();
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                _Network_UpdateServerNetworkView();
            }
            else if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client && enNetworkType == NetworkType.Lidgren)
            {
                __Network_UpdateClientNetworkView();
            }
        }

        /// <summary>
        /// With -connect, the top menu opens the join-by-address page with that address filled in;
        /// the page connects to it as if Enter were pressed.
        /// </summary>
        private void __Network_AutoConnectAtStartup()
        {
            GlobalData.MainMenu xMenu = xGlobalData.xMainMenuData;
            // Acts only when an address is set, the game is at the main menu on its top level, and
            // no menu transition is pending.
            if (xNetworkInfo.xClientHelper.sAutoConnectAtStartup == "" || xStateMaster.enGameState != StateMaster.GameStates.MainMenu
                || xMenu.enMenuLevel != GlobalData.MainMenu.MenuLevel.TopMenu || xMenu.enTargetMenuLevel != GlobalData.MainMenu.MenuLevel.Null)
            {
                return;
            }
            xMenu.Transition(GlobalData.MainMenu.MenuLevel.ClientEnterIP);
            xMenu.enClientJoinLevel = GlobalData.MainMenu.ClientJoinLevel.ClientEnterIP;
            // A new input replaces any existing ClientInput entry and is prefilled with the
            // startup address.
            xTextInputMaster.lxActiveInputs["ClientInput"] = new TextInput(20);
            xTextInputMaster.lxActiveInputs["ClientInput"].sInput = xNetworkInfo.xClientHelper.sAutoConnectAtStartup;
            xMenu.iMultiplayerSetPasswordSelection = 0;
        }

        /// <summary>
        /// Drains the client's Lidgren queue: retries parked messages first, then parses new data.
        /// </summary>
        private void __Network_UpdateClientNetworkView()
        {
            // The list is copied and cleared before parsing, so messages parked again during this
            // pass wait for the next update rather than being retried forever in this loop.
            List<InMessage> lxRetry = new List<InMessage>(xNetworkInfo.xClientHelper.lmsgRetryNextFrame);
            xNetworkInfo.xClientHelper.lmsgRetryNextFrame.Clear();
            foreach (InMessage xRetry in lxRetry)
            {
                _Network_ParseServerMessage(xRetry);
            }
            NetIncomingMessage nim;
            // The null check is re-tested on every pass because a Disconnected status shuts the
            // client down and nulls it. The loop then ends, and any unread messages are not read.
            while (xNetworkInfo.client != null && (nim = xNetworkInfo.client.ReadMessage()) != null)
            {
                if (nim.MessageType == NetIncomingMessageType.StatusChanged)
                {
                    // For StatusChanged, the first byte is the new connection status.
                    NetConnectionStatus enStatus = (NetConnectionStatus)nim.ReadByte();
                    if (enStatus == NetConnectionStatus.Connected)
                    {
                        xNetworkInfo.enNetworkState = NetworkHelperInterface.NetworkState.Connected;
                    }
                    else if (enStatus == NetConnectionStatus.Disconnected)
                    {
                        // A disconnect while still trying to connect counts as a failed connect;
                        // any other disconnect counts as the host dropping the client.
                        if (xNetworkInfo.enNetworkState == NetworkHelperInterface.NetworkState.ClientTryingToConnect)
                        {
                            _Network_ClientFailedToConnect();
                        }
                        else
                        {
                            _Network_ClientServerDisconnect();
                        }
                    }
                }
                else if (nim.MessageType == NetIncomingMessageType.Data)
                {
                    xNetworkInfo.iReceivedMessagesSoFarThisSecond++;
                    InMessage xMessage = InMessage.ConvertFromLidgren(nim, true);
                    if (_Network_ParseServerMessage(xMessage))
                    {
                        // The message is closed only when the parser returns true; a false result
                        // leaves it open.
                        xMessage.Close();
                    }
                }
            }
        }
        #endregion

        #region Money and generic requests
        /// <summary>
        /// A client reports its money to the host as coop action 13, sub-action 0.
        /// </summary>
        public void _Network_SendMoney()
        {
            // Only a client reports; the host does not send its own money through this method.
            if (xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }
            OutMessage om = _Network_CreateMessage();
            // Layout: CoopCode, action 13, sub-action 0, then the money. The client form carries
            // no connection identifier, because the host knows the sender.
            om.Write(NetworkMessage.MessageTypes.CoopCode);
            om.Write((byte)13);
            om.Write((byte)0);
            om.Write(xLocalPlayer.xInventory.GetMoney());
            _Network_SendMessage(om, SequenceChannel.PlayerStuff_7);
        }

        /// <summary>
        /// A client asks the host for everyone's money (sub-action 1); the host answers it by
        /// sending each player's money as sub-action 0.
        /// </summary>
        public void _Network_RequestPlayerMoney()
        {
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                OutMessage om = _Network_CreateMessage();
                om.Write(NetworkMessage.MessageTypes.CoopCode);
                om.Write((byte)13);
                om.Write((byte)1);
                _Network_SendMessage(om, SequenceChannel.PlayerStuff_7);
            }
            else if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                // With N views in dixPlayers, N messages go out, each broadcast to every remote
                // view. The local view's money is included, and its identifier is written before
                // the money.
                foreach (PlayerView xView in dixPlayers.Values)
                {
                    OutMessage om = _Network_CreateMessage();
                    om.Write(NetworkMessage.MessageTypes.CoopCode);
                    om.Write((byte)13);
                    om.Write((byte)0);
                    om.Write(xView.iConnectionIdentifier);
                    om.Write(xView.xInventory.GetMoney());
                    _Network_SendMessage(om, SequenceChannel.PlayerStuff_7);
                }
            }
        }

        /// <summary>
        /// Client misc action (type 252): the action, a parameter count and the parameters.
        /// </summary>
        public void _Network_Client_SendGeneric(byte byActionType, params float[] afParams)
        {
            if (xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }
            OutMessage om = _Network_CreateMessage();
            om.Write((byte)252);
            om.Write(byActionType);
            // The count is cast to a byte, so it only describes up to 255 parameters.
            om.Write((byte)afParams.Length);
            foreach (float f in afParams)
            {
                // Example: an action with two parameters takes 1 + 1 + 1 + 8 = 11 bytes.
                om.Write(f);
            }
            _Network_SendMessage(om, SequenceChannel.StateStuff_4);
        }

        /// <summary>
        /// Thread-pool job: downloads a translation's preview picture (state 3 when shown, 2 when
        /// the download failed).
        /// </summary>
        public void __Network_FetchTranslationPreviewImageThread(object xState)
        {
            TranslationQueryData xTranslation = (TranslationQueryData)xState;
            try
            {
                using (HttpClient xClient = new HttpClient())
                {
                    // The download is awaited by blocking on Result, which suits a thread-pool
                    // job. Any failure, including a bad URL, network error or unreadable image,
                    // ends in the catch below.
                    MemoryStream xStream = new MemoryStream(xClient.GetByteArrayAsync(xTranslation.sHTTPPreviewURL).Result);
                    xTranslation.txPreviewDisplayPicture = Microsoft.Xna.Framework.Graphics.Texture2D.FromStream(GraphicsDevice, xStream);
                }
                // Set only after the texture is assigned, so state 3 always comes with a picture.
                xTranslation.iPreviewDownloadState = 3;
            }
            catch (Exception)
            {
                xTranslation.iPreviewDownloadState = 2;
            }
        }

        /// <summary>
        /// Thread-pool job: stores this machine's first IPv4 address for the host screen.
        /// </summary>
        public void _Network_GetExternalIP(object xState)
        {
            // Takes the first non-loopback IPv4 address that DNS returns for this machine's own
            // host name, which is one of its local interface addresses.
            foreach (IPAddress xAddress in Dns.GetHostAddresses(Dns.GetHostName()))
            {
                if (xAddress.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(xAddress))
                {
                    xNetworkInfo.xServerHelper.sIpRetrieved = xAddress.ToString();
                    bInNetSearch = false;
                    return;
                }
            }
            // With no such address, the loopback address is stored; the search flag is cleared on
            // this path as well as on the success path.
            xNetworkInfo.xServerHelper.sIpRetrieved = IPAddress.Loopback.ToString();
            bInNetSearch = false;
        }
        #endregion
    }
}
