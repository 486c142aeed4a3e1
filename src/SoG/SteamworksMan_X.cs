/*
 * Covers achievements, the Steam peer-to-peer message protocol, and shutdown. Update wraps each
 * P2P packet in an InMessage that carries the sender's ID and passes it to ParseSteamNetMessage,
 * whose first byte selects the message type. Types 0, 1 and 3 form the join handshake. In it, a
 * request gets an accept, a reject or a redirect to the real server, and a client that is a friend
 * of the server forwards the requester's ID so the server can auto-accept it. The auto-accept list
 * in xNetworkInfo also decides what OnP2PSessionRequest accepts. The remaining types carry
 * heartbeats, a ping exchange and disconnect requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Lidgren.Network;
using Steamworks;

using Microsoft.Xna.Framework;

namespace SoG
{
    public partial class SteamworksMan
    {
        /// <summary>
        /// The trophy enum's name is used as the Steam achievement name. The achievement is set and
        /// stored only when Steam reports it as not yet earned, and nothing happens when Init
        /// failed.
        /// </summary>
        public static void Achieve(Trophies.TrophyTypes enTrophyType)
        {
            string sAchievement = enTrophyType.ToString();
            if (sAchievement != "" && bUsingSteam)
            {
                bool bTestValue;
                SteamUserStats.GetAchievement(sAchievement, out bTestValue);
                if (!bTestValue)
                {

                    SteamUserStats.SetAchievement(sAchievement);
                    SteamUserStats.StoreStats();
                }
            }
        }

        public static void ParseSteamNetMessage(InMessage msg)
        {
            byte byType = msg.ReadByte();

            // Frequent heartbeat and ping types (2, 5, 6 and 7) are left out of the debug chat.
            if (CAS.DebugAssert(true))
            {
                if (byType != 2 && byType != 6 && byType != 5 && byType != 7)
                {
                    CAS.AddChatMessage("Message type: " + byType);
                }
            }

            if (byType == 0)
            {
                //Message received from someone. If appropriate, instantly accept the connection
                if (CAS.DebugAssert(true))
                {
                    CAS.AddChatMessage("Client responded to invite! ID: " + msg.SteamID.m_SteamID);
                }
                Game1 game = Program.game;
                OutMessage outMsg = Program.game._Network_CreateMessage();
                outMsg.Write(((byte)1));	//Invite response
                // A server accepts when friends may join or the sender is on the auto-accept list.
                // The reply is type 1, result 0, then a mode byte (0 story, 1 roguelike), then the
                // friends-of-friends flag.
                if (Program.game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server && (Program.game.xOptions.bAllowFriendsToJoinSteamGame || Program.game.xNetworkInfo.liAutoAcceptSteamID.Contains(msg.SteamID.m_SteamID)))
                {
                    outMsg.Write((byte)0);		//Accept response
                    if (CAS.GameMode == StateMaster.GameModes.Story)
                    {
                        outMsg.Write((byte)0);		//Story
                    }
                    else
                    {
                        outMsg.Write((byte)1);		//RogueLike
                    }
                    outMsg.Write(Program.game.xOptions.bAllowFriendsOfFriendsToJoinSteamGame);
                    // While the invite screen is open, the joining user is removed from the invite
                    // list and the selection stays on the same user. For example, in [A, B, C]
                    // with C selected, if B joins the list becomes [A, C] and the selection moves
                    // to index 1. If B was the selected user, index 1 now points at C.
                    if (game.xGlobalData.xMainMenuData.bInviteScreenUp)
                    {
                        List<CSteamID> lxList = game.xNetworkInfo.lxSteamIDWebSearchResults;
                        // The culled web-search results are used only when culling succeeded;
                        // otherwise the raw ID list is used.
                        if (!game.xNetworkInfo.bWebResultsSuccessfullyCulled)
                        {
                            lxList = game.xNetworkInfo.lxSteamIDsUsedForWebSearch;
                        }

                        int iPrevIndex = game.xGlobalData.xMainMenuData.iInviteScreenSelection;
                        ulong iPrevAddress = 0;

                        if (lxList.Count > iPrevIndex)
                        {
                            iPrevAddress = lxList[iPrevIndex].m_SteamID;
                            bool bFoundMatch = false;
                            for (int i = 0; i < lxList.Count; i++)
                            {
                                if (lxList[i].m_SteamID == msg.SteamID.m_SteamID)
                                {
                                    lxList.RemoveAt(i);
                                    bFoundMatch = true;
                                    i--;
                                }
                            }
                            if (bFoundMatch)
                            {
                                if (iPrevAddress != msg.SteamID.m_SteamID)
                                {
                                    for (int i = 0; i < lxList.Count; i++)
                                    {
                                        if (lxList[i].m_SteamID == iPrevAddress)
                                        {
                                            game.xGlobalData.xMainMenuData.iInviteScreenSelection = i;
                                            // Setting i past the end ends the search after the
                                            // first match.
                                            i = lxList.Count + 1;
                                        }
                                    }
                                }
                                else
                                {
                                    if (game.xGlobalData.xMainMenuData.iInviteScreenSelection >= lxList.Count)
                                    {
                                        game.xGlobalData.xMainMenuData.iInviteScreenSelection = lxList.Count - 1;
                                    }
                                    if (game.xGlobalData.xMainMenuData.iInviteScreenSelection < 0)
                                    {
                                        game.xGlobalData.xMainMenuData.iInviteScreenSelection = 0;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (Program.game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    // A client answers only when it is a friend of the server and the sender is
                    // its friend. Otherwise it sends nothing and frees the message.
                    if (!Program.game.xNetworkInfo.xClientHelper.bFriendOfServer || SteamFriends.GetFriendRelationship(msg.SteamID) != EFriendRelationship.k_EFriendRelationshipFriend)
                    {
                        outMsg.Close();
                        return;
                    }
                    //This is a client that's not NOT having its message forwarded by the server
                    outMsg.Write(((byte)2));	//Reject response, please forward. We can connect directly!
                    outMsg.Write(Program.game.xNetworkInfo.xClientHelper.xServerSteamID.m_SteamID);
                    Program.game._Network_SteamDirectSend(outMsg, msg.SteamID);

                    outMsg = Program.game._Network_CreateMessage();
                    outMsg.Write(((byte)3));	//Forwarded
                    outMsg.Write(msg.SteamID.m_SteamID);
                    Program.game._Network_SteamDirectSend(outMsg, Program.game.xNetworkInfo.xClientHelper.xServerSteamID);
                    return;
                }
                else
                {
                    //Server is full? Or someone that's not friends with us tried to send us a message
                    outMsg.Write(((byte)1));	//Reject response, they sent us something that shouldn't have happened
                }
                Program.game._Network_SteamDirectSend(outMsg, msg.SteamID);
            }
            else if (byType == 1)
            {
                //Invite response
                byte byResult = msg.ReadByte();
                // On acceptance, any running session is shut down first. The invite fade timer is
                // saved and restored around that call so its value survives the shutdown.
                if (byResult == 0)
                {
                    //Accept response
                    int iOldFadeTimer = Program.game.xNetworkInfo.xClientHelper.iSteamClientConnectingViaInvite_FadeTimer;
                    if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.LocalOnly)
                    {
                        Program.game._Network_ShutDown();
                    }
                    Program.game.xNetworkInfo.xClientHelper.iSteamClientConnectingViaInvite_FadeTimer = iOldFadeTimer;
                    byte byGameMode = msg.ReadByte();
                    if (byGameMode == 0)
                    {
                        Program.game.xGlobalData.xMainMenuData.enSteamClientConnect_GameMode = StateMaster.GameModes.Story;
                    }
                    else
                    {
                        Program.game.xGlobalData.xMainMenuData.enSteamClientConnect_GameMode = StateMaster.GameModes.RogueLike;
                    }
                    Program.game.xGlobalData.xMainMenuData.bSteamClientConnect_Connecting = true;
                    Program.game.xNetworkInfo.xClientHelper.bSteamClientConnectingViaInvite = false;

                    Program.game.xNetworkInfo.enCurrentRole = NetworkHelperInterface.NetworkRole.Client;
                    Program.game.xNetworkInfo.enNetworkState = NetworkHelperInterface.NetworkState.Connected;

                    Program.game.xNetworkInfo.xClientHelper.xServerSteamID = msg.SteamID;
                    // bFriendOfServer is true only when the host allows friends of friends and is
                    // a Steam friend. It controls whether this client forwards join requests and
                    // accepts friends' P2P sessions.
                    bool bAllowsFriendFriends = msg.ReadBoolean();
                    EFriendRelationship xRelationship = SteamFriends.GetFriendRelationship(msg.SteamID);
                    Program.game.xNetworkInfo.xClientHelper.bFriendOfServer = ((bAllowsFriendFriends && xRelationship == EFriendRelationship.k_EFriendRelationshipFriend));

                    if (CAS.DebugAssert(true))
                    {
                        CAS.AddChatMessage("Connected, server friend: " + xRelationship.ToString() + " set " + Program.game.xNetworkInfo.xClientHelper.bFriendOfServer);
                    }

                    // The host's ID is auto-accepted, so later session requests from it need no
                    // friend check.
                    Program.game.xNetworkInfo.liAutoAcceptSteamID.Add(msg.SteamID.m_SteamID);

                    OutMessage outMsg = Program.game._Network_CreateMessage();
                    outMsg.Write(((byte)19));	//Normal data type of 'character select status'
                    outMsg.Write(((byte)1));	//Normal character select status
                    outMsg.Write(((byte)0));	//First character (for sanity control)
                    Program.game._Network_SendMessage(outMsg, 0, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                }
                else if (byResult == 1)
                {
                    //Reject response
                    Program.game._Network_ClientFailedToConnect();
                }
                else if (byResult == 2)
                {
                    //Reject response, we can forward them to the server
                    ulong iServerRedirect = msg.ReadUInt64();

                    // On a redirect, the server's ID is auto-accepted and the same one-byte type-0
                    // request is sent to it, with the connection timer restarted.
                    Program.game.xNetworkInfo.liAutoAcceptSteamID.Add(iServerRedirect);

                    CSteamID xServerRedirect = new CSteamID(iServerRedirect);
                    OutMessage outMsg = Program.game._Network_CreateMessage();
                    outMsg.Write((byte)0);
                    Program.game._Network_SteamDirectSend(outMsg, xServerRedirect);
                    Program.game.xNetworkInfo.fConnectionTimer = 0f;
                }
            }
            else if (byType == 2)
            {
                // Heartbeats refresh the sender's last-seen time and clear its warning, whether
                // this side is server or client. The replay override's true role counts as the
                // role.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server || Program.game.xNetworkInfo.enReplayOverride_TrueRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    //This is a heart beat sent to a server, find the proper remote player object.
                    PlayerView pvHeartBeat = Program.game._Player_GetPlayerViewBySteamID(msg.SteamID.m_SteamID, true);
                    if (pvHeartBeat != null)
                    {
                        pvHeartBeat.fLastHeartbeat = (float)NetTime.Now;
                        pvHeartBeat.bHeartbeatWarningIssued = false;
                    }
                }
                else if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client || Program.game.xNetworkInfo.enReplayOverride_TrueRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    //This is a heart beat sent to a client, find the proper remote player object.
                    PlayerView pvHeartBeat = Program.game._Player_GetPlayerViewBySteamID(msg.SteamID.m_SteamID, true);
                    if (pvHeartBeat != null)
                    {
                        pvHeartBeat.fLastHeartbeat = (float)NetTime.Now;
                        pvHeartBeat.bHeartbeatWarningIssued = false;
                    }
                }
            }
            else if (byType == 3)
            {
                //Client responds with their ID
                ulong iSteamID = msg.ReadUInt64();
                // A forwarded ID is honoured only by a server that allows friends of friends, and
                // only when the sender is already a known player. If the forwarded ID matches the
                // pending P2P request, that session is accepted now.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Server || !Program.game.xOptions.bAllowFriendsOfFriendsToJoinSteamGame || Program.game._Player_GetPlayerViewBySteamID(msg.SteamID.m_SteamID, true) == null)
                {
                    return;
                }
                Program.game.xNetworkInfo.liAutoAcceptSteamID.Add(iSteamID);

                if (SteamworksMan.xSteamData.bP2PRequested)
                {
                    if (iSteamID == SteamworksMan.xSteamData.xP2PRequested.m_SteamID)
                    {
                        SteamNetworking.AcceptP2PSessionWithUser(SteamworksMan.xSteamData.xP2PRequested);
                        SteamworksMan.xSteamData.bP2PRequested = false;
                    }
                }
            }
            else if (byType == 4)
            {
                Program.game._Network_ClientServerDisconnect();
            }
            else if (byType == 5)
            {
                // A type-5 ping is answered with a type-6 pong carrying the same 16-bit ID.
                ushort iID = msg.ReadUInt16();

                OutMessage message = Program.game._Network_CreateMessage();
                message.Write(((byte)6));	//Pong, response with ID
                message.Write(iID);
                Program.game._Network_SteamDirectSend(message, msg.SteamID);
            }
            else if (byType == 6)
            {
                //Pong response, received an ID
                ushort iID = msg.ReadUInt16();

                ulong iSteamID = msg.SteamID.m_SteamID;
                PlayerView pvPing = Program.game._Player_GetPlayerViewBySteamID(iSteamID, true);
                if (pvPing != null)
                {
                    if (pvPing.difOutstandingPingReports.ContainsKey(iID))
                    {
                        float fNow = (float)NetTime.Now;
                        // The ID maps to the time the ping was sent, and unknown IDs are ignored.
                        // Round-trip milliseconds are (now − then) × 1000, so 0.085 s becomes 85,
                        // and only the last 10 samples are kept.
                        float fThen = pvPing.difOutstandingPingReports[iID];

                        pvPing.difOutstandingPingReports.Remove(iID);

                        float fActual = fNow - fThen;
                        ushort iConvert = (ushort)(fActual * 1000f);
                        pvPing.liTenLastPings.Add(iConvert);
                        if (pvPing.liTenLastPings.Count > 10)
                        {
                            pvPing.liTenLastPings.RemoveAt(0);
                        }

                        int iTotalConvert = 0;
                        for (int i = 0; i < pvPing.liTenLastPings.Count; i++)
                        {
                            iTotalConvert += pvPing.liTenLastPings[i];
                        }

                        float fMedianPingTemp = -1;
                        // With 10 samples, an insertion sort places larger values first, so index
                        // 4 is the fifth-largest. For example, the samples 50, 90, 60, 55, 70, 65,
                        // 80, 52, 58, 75 give a median of 65.
                        if (pvPing.liTenLastPings.Count == 10)
                        {
                            List<int> liPings = new List<int>();
                            for (int i = 0; i < pvPing.liTenLastPings.Count; i++)
                            {
                                int iInsert = 0;
                                for (int j = 0; j < liPings.Count; j++)
                                {
                                    if (liPings[j] < pvPing.liTenLastPings[i])
                                    {
                                        break;
                                    }
                                    iInsert++;
                                }
                                liPings.Insert(iInsert, pvPing.liTenLastPings[i]);
                            }
                            fMedianPingTemp = liPings[4];
                        }

                        iTotalConvert = iTotalConvert / pvPing.liTenLastPings.Count;
                        // With 9 samples the average is set directly, and with 10 it is smoothed.
                        // Below 9 samples fAveragePing keeps its old value.
                        if (pvPing.liTenLastPings.Count == 9)
                        {
                            pvPing.fAveragePing = iTotalConvert;
                        }
                        else if (pvPing.liTenLastPings.Count == 10)
                        {
                            // A sample more than 40 ms above the median counts as a spike. For
                            // example, with a median of 65, a sample of 110 is a spike. Under
                            // "netauto", each spike adds 10 plus the running violation count, and
                            // passing 35 reports throttling.
                            if (iConvert > fMedianPingTemp + 40f)
                            {
                                if (CAS.IsDebugFlagSet_Release("netauto"))
                                {
                                    int iOldNetScore = pvPing.iAccumulatedNetScore;
                                    pvPing.iAccumulatedNetScore += 10 + pvPing.iTotalPingViolations++;
                                    if (pvPing.iAccumulatedNetScore > 35 && iOldNetScore <= 35)
                                    {
                                        CAS.AddChatMessage("Network throttled!");
                                    }
                                }
                                if (CAS.DebugAssert(true))
                                {
                                    CAS.AddChatMessage("Ping Spike!");
                                }
                                // During a spike the average moves only 5% toward the mean and is
                                // capped at twice the median, so one spike barely shifts it.
                                pvPing.fAveragePing = MathHelper.Lerp(pvPing.fAveragePing, iTotalConvert, 0.05f);
                                if (pvPing.fAveragePing > fMedianPingTemp * 2f)
                                {
                                    pvPing.fAveragePing = fMedianPingTemp * 2f;
                                }
                            }
                            else
                            {
                                // Normal samples pull the average 25% toward the mean. If the
                                // average is still more than twice the new sample, it moves
                                // halfway to it. Older samples above twice the new one are then
                                // removed, provided the last two samples are under 1.5 times it.
                                pvPing.fAveragePing = MathHelper.Lerp(pvPing.fAveragePing, iTotalConvert, 0.25f);
                                if (pvPing.fAveragePing > iConvert * 2)
                                {
                                    pvPing.fAveragePing = MathHelper.Lerp(pvPing.fAveragePing, iConvert, 0.5f);
                                    if (pvPing.liTenLastPings[8] < iConvert * 1.5f && pvPing.liTenLastPings[9] < iConvert * 1.5f)
                                    {
                                        for (int i = 0; i < pvPing.liTenLastPings.Count; i++)
                                        {
                                            if (pvPing.liTenLastPings[i] > iConvert * 2)
                                            {
                                                pvPing.liTenLastPings.RemoveAt(i--);
                                            }
                                        }
                                    }
                                }
                                // Each normal sample lowers the net score by 1 while there are
                                // fewer than 60 violations. Landing exactly on 35 reports
                                // de-throttling.
                                if (pvPing.iAccumulatedNetScore > 0 && pvPing.iTotalPingViolations < 60)
                                {
                                    pvPing.iAccumulatedNetScore--;
                                    if (pvPing.iAccumulatedNetScore == 35)
                                    {
                                        CAS.AddChatMessage("Network de-throttled!");
                                    }
                                }
                            }
                        }

                        // The smoothed average is truncated to a ushort and sent back as type 7,
                        // so the pinging side can show it.
                        pvPing.iReportedPing = (ushort)pvPing.fAveragePing;

                        OutMessage message = Program.game._Network_CreateMessage();
                        message.Write(((byte)7));	//Ping response
                        message.Write(pvPing.iReportedPing);
                        Program.game._Network_SteamDirectSend(message, msg.SteamID);
                    }
                }
            }
            else if (byType == 7)
            {
                //Ping response from server
                ushort iID = msg.ReadUInt16();
                // A type-7 message stores the host's reported ping on the local player.
                PlayerView pvHost = CAS.LocalPlayer;
                if (pvHost != null)
                {
                    pvHost.iReportedPing = iID;
                }
            }
            else if (byType == 10)
            {
                //This client is supposed to initiate a disconnect
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client && Program.game.xNetworkInfo.xClientHelper.xServerSteamID.m_SteamID == msg.SteamID.m_SteamID)
                {
                    Program.game._Network_ClientServerDisconnect();
                }
            }
            else if (byType == 11)
            {
                //This server is being told to remove someone from its connecting list if they're still there
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    // The sender is removed from the connecting list. If it has a connection ID,
                    // its player is disconnected, looked up in the saved player set while a replay
                    // is playing.
                    Program.game.xNetworkInfo.xServerHelper.RemoveConnectingPlayerBySteamID(msg.SteamID);

                    if (Program.game.xNetworkInfo.diiSteamIDToConnectionID.ContainsKey(msg.SteamID.m_SteamID))
                    {
                        long iConnectionID = Program.game.xNetworkInfo.diiSteamIDToConnectionID[msg.SteamID.m_SteamID];
                        Dictionary<long, PlayerView> ilxPlayers = Program.game.dixPlayers;
                        if (CAS.PlayingReplay != null)
                        {
                            ilxPlayers = Program.game.xNetworkInfo.dixReplayOverride_SavedPlayers;
                        }
                        if (ilxPlayers.ContainsKey(iConnectionID))
                        {
                            Program.game._Network_ClientHasDisconnected(ilxPlayers[iConnectionID]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Steam is shut down only when Init succeeded; otherwise nothing happens.
        /// </summary>
        public static void Exit()
        {
            if (!bUsingSteam)
            {
                return;
            }

            SteamAPI.Shutdown();
        }
    }
}
