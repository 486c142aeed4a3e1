/*
 * Holds a client's connection progress: sync flags and batch counters, Steam invite and
 * auto-connect details, messages to retry on the next frame, the level to load and two saved
 * incoming messages.
 */
using System.Collections.Generic;
using Lidgren.Network;
using SoG.PlayerMessagePackage;
using Steamworks;

namespace SoG
{
    public partial class NetworkHelperInterface
    {
        public class ClientHelper{
            #region Connection Timing Shenanigans
            /// <summary>
            /// Starts at -1, before any expected batch count is set.
            /// </summary>
            public short iFlagBatchesExpected = -1;
            public short iFlagBatchesReceived = 0;

            public bool P4Synched = false;
            public bool P26Synched = false;
            public bool WorldSynched = false;

            /// <summary>
            /// Needs only P4Synched and P26Synched; WorldSynched takes no part.
            /// </summary>
            public bool AllSynched()
            {
                return P4Synched && P26Synched;
            }

            public string sAutoConnectAtStartup = "";

            public bool bSteamClientConnectingViaInvite = false;
            public CSteamID xServerSteamID;
            public int iSteamClientConnectingViaInvite_FadeTimer = 0;
            #endregion
            #region InviteFriendsStuff
            /// <summary>
            /// As a HashSet, each Steam ID is kept once however often it is added.
            /// </summary>
            public HashSet<ulong> liInvitedFriendsOfFriends = new HashSet<ulong>();
            #endregion
            #region Overflow Handler
            /// <summary>
            /// Incoming messages held over to be handled again on the following frame.
            /// </summary>
            public List<InMessage> lmsgRetryNextFrame = new List<InMessage>();
            #endregion
            #region ConditionalHandlingTheThing
            public bool bFriendOfServer = false;
            #endregion

            #region GoodIdea
            public byte byFailedConnectionMessage;
            #endregion

            #region Startup
            public bool bGameStartedThroughInvite = false;

            public CSteamID xAutoConnectSteamID;

            #region World/Other Packages
            public LevelBlueprint xLevelToLoad = null;
            #endregion
            #endregion

            #region Saved Messages
            public InMessage msg4;
            public InMessage msg26;
            #endregion
        }
    }
}
