/*
 * Keeps the server's bookkeeping about peers: Steam IDs of connected clients, players still
 * connecting over Lidgren or Steam, password and connection guards, characters of players who
 * disconnected, cutscene completion and last-hitter tracking. Steam connections are kept unique by
 * their numeric ID, while the connecting list is searched and pruned by connection object or by
 * Steam ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lidgren.Network;
using SoG.PlayerMessagePackage;
using Steamworks;

namespace SoG
{
    public class ServerHelper
    {

        public static bool SendEnemyInstantiation = true;
        public static bool SendEnemyInstantiationThroughCutscene = false;
        #region ConnectedSteamIDs
        List<CSteamID> lxConnectedSteamIDs = new List<CSteamID>();

        /// <summary>
        /// Returns the live list itself, so callers see later additions and can change it.
        /// </summary>
        public List<CSteamID> GetConnectedSteamIDs() { return lxConnectedSteamIDs; }
        /// <summary>
        /// Compares the numeric m_SteamID, so a second entry for the same account is dropped even
        /// when it arrives as a separate CSteamID value.
        /// </summary>
        public void AddSteamConnection(CSteamID xNewID)
        {
            // Already has it, we need none of this shenanigans!
            for (int i = 0; i < lxConnectedSteamIDs.Count; i++)
            {
                if (xNewID.m_SteamID == lxConnectedSteamIDs[i].m_SteamID)
                {
                    return;
                }
            }

            // Doesn't...
            lxConnectedSteamIDs.Add(xNewID);
        }
        public void RemoveSteamConnection(CSteamID xIdToRemove)
        {
        }
        #endregion
        #region ConnectingPlayers
        public class ConnectingPlayer
        {
            public NetConnection xConnection;

            public CSteamID xSteamID;

            public float fTimeExisted;

            /// <summary>
            /// Each constructor fills only one of xConnection and xSteamID; fTimeExisted starts at
            /// 0 in both.
            /// </summary>
            public ConnectingPlayer(NetConnection p_xConnection)
            {
                xConnection = p_xConnection;
                fTimeExisted = 0;
            }
            public ConnectingPlayer(CSteamID p_xSteamID)
            {
                xSteamID = p_xSteamID;
                fTimeExisted = 0;
            }
        }

        public List<ConnectingPlayer> lxConnectingPlayers = new List<ConnectingPlayer>();
        #endregion

        public bool IsSteamIDConnecting(ulong iID)
        {
            for(int i = 0; i < lxConnectingPlayers.Count(); i++)
                if(lxConnectingPlayers[i].xSteamID.m_SteamID == iID)
                    return true;

            return false;
        }
        /// <summary>
        /// Removes only the first entry holding this exact connection object.
        /// </summary>
        public void RemoveConnectingPlayerByNetconnection(NetConnection banan)
        {
            for (int i = 0; i < lxConnectingPlayers.Count;i++)
                if (lxConnectingPlayers[i].xConnection == banan)
                {
                    lxConnectingPlayers.RemoveAt(i);
                    break;
                }
        }
        /// <summary>
        /// Removes every entry with the matching Steam ID. Lowering i after RemoveAt makes the loop
        /// look again at the element that shifted into the freed slot, so in [A, A, B] both A
        /// entries go.
        /// </summary>
        public void RemoveConnectingPlayerBySteamID(CSteamID banan)
        {
            for (int i = 0; i < lxConnectingPlayers.Count; i++)
                if (lxConnectingPlayers[i].xSteamID.m_SteamID == banan.m_SteamID)
                {
                    lxConnectingPlayers.RemoveAt(i--);
                }
        }
        #region BanCode
        public string sServerPassword = "";
        #endregion

        public string sIpRetrieved = "";

        public byte byNoConnect = 0; // 0 Means connect, 1 means do not...

        #region ReconnectingPlayers
        public Dictionary<string, Dictionary<string, PlayerView>> dsdsxDisconnectedCharacters = new Dictionary<string, Dictionary<string, PlayerView>>(); // Passy-based list of disconected players.
        #endregion

        /// <summary>
        /// As a HashSet, each long ID is held once however often it is added.
        /// </summary>
        public HashSet<long> lxPlayersDoneWithCutscene = new HashSet<long>();



        #region StabilityCode
        public Dictionary<long, ushort> diiPlayerLastHitThisCreature = new Dictionary<long, ushort>();

        public HashSet<string> lsTemporaryConnectGuards = new HashSet<string>(); // When players are trying to join, I cache their guid so they cant join twice on the same password.

        #endregion

        public bool bShowPing = false;

        public float fLastPingRequestSentAt = 0;
    }
}
