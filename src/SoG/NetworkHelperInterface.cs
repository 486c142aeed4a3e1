/*
 * Collects the game's networking state in one place: connection state and role, the Lidgren
 * configuration and peers, Steam ID lookups, incoming message buffers, message-rate counters and
 * debug settings. The server, client and filter helpers are created together with the instance.
 * ClientDelayInFrames turns measured latency into a count of 60 Hz frames.
 */
using System.Collections.Generic;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Steamworks;
using Microsoft.Xna.Framework.Graphics;
using SoG.PlayerMessagePackage;

namespace SoG
{ 
    public partial class NetworkHelperInterface
    {
        public const byte CUTSCENEIMMUNE = 253;
        #region NetworkState
        public enum NetworkState
        {
            Connected,
            Disconnected,
            ClientTryingToConnect,
            CouldNotConnectToServer,
        }
        public enum NetworkRole
        {
            LocalOnly,
            Client,
            Server,
        }
        /// <summary>
        /// Starts Disconnected, with the role LocalOnly and with no client or server peer.
        /// </summary>
        public NetworkState enNetworkState = NetworkState.Disconnected;
        public static float fConnectionTimeout = 5.0f; // 5 seconds.
        public int iConnectionTimeout = 0;

        #endregion

        #region Vars
        public NetworkRole enCurrentRole = NetworkRole.LocalOnly;
        public NetworkRole enReplayOverride_TrueRole = NetworkRole.LocalOnly;
        public bool bOnline = false;

        public NetPeerConfiguration config = null;
        
        public NetClient client = null;
        public NetServer server = null;

        public double nextSendUpdates;

        public ChatWindow xChatWindow;

        #region ReplayData
        public Dictionary<long, PlayerView> dixReplayOverride_SavedPlayers = new Dictionary<long, PlayerView>();
        #endregion

        #region Steam
        public Dictionary<ulong, long> diiSteamIDToConnectionID = new Dictionary<ulong, long>(); // Translates a Steam ID to a connection ID.
        public List<CSteamID> lxSteamIDsUsedForWebSearch = new List<CSteamID>(); // Web search requires an array, so an array it shall be. Isn't saved.
        public List<CSteamID> lxSteamIDWebSearchResults = new List<CSteamID>(); // The server to connect to, is saved here.
        #endregion
        #region Award Synch
        public bool bWebResultsSuccessfullyCulled;
        #endregion

        /// <summary>
        /// Created eagerly, so these helpers exist from construction without further setup.
        /// </summary>
        public ServerHelper xServerHelper = new ServerHelper();
        public ClientHelper xClientHelper = new ClientHelper();
        public MessageFilter xMessageFilter = new MessageFilter();

        public Dictionary<uint, byte> libyReceivedMessages = new Dictionary<uint, byte>();

        public List<InMessage> lxMessageBuffer = new List<InMessage>();

        public List<int> liChannelsUsedThisFrame = new List<int>();

        #region DebugNetworkSettings
        public int iForcedNetworkQualitySetting;
        #endregion

        #region MessageCounter
        public double fMessageFrequencyLastMeasuredAt;
        public int iReceivedMessagesLastSecond;
        public int iSentMessagesLastSecond;
        public int iReceivedMessagesSoFarThisSecond;
        public int iSentMessagesSoFarThisSecond;

        #endregion
        public string sMessage = "Initialized Class";

        /// <summary>
        /// Returns 0 unless CAS reports the Client role. With CAS.NetworkType 0 it divides the
        /// Lidgren connection's average round trip, in seconds, by one 60th of a second, so 0.1 s
        /// gives 6 frames. Otherwise it converts the local player's reported ping from
        /// milliseconds, so 50 ms gives 3 frames. The cast truncates toward zero.
        /// </summary>
        public int ClientDelayInFrames
        {
            get
            {
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    return 0;

                if (CAS.NetworkType == 0)
                    return (int)(client.ServerConnection.AverageRoundtripTime / (1 / 60f));
                else                
                    return (int)(Program.game.xLocalPlayer.iReportedPing / 1000.0f / (1 / 60.0f));
            }
        }

        public bool bExitingFromServerDisconnect = false; // When the client is disconnected, is initiated by the server, we want an immediate exit.
        #endregion

        public HashSet<ulong> liAutoAcceptSteamID = new HashSet<ulong>();

        #region Fucken Timerr
        public float fConnectionTimer = 0;
        public bool bLastConnectionFailed = false;

        public uint iStandardUpdatesSent = 0;


        #endregion
    }
}
