// Stand-in for Steam's Steamworks.NET API: no Steam client here, so Steam never starts, no callback fires and calls that need Steam fail or return nothing.
using System.Text;

namespace Steamworks
{
    public static class SteamAPI
    {
        /// <summary>
        /// Steamworks.NET returns true when a running Steam client accepts the game; this stub
        /// always returns false, so the game goes on without Steam.
        /// </summary>
        public static bool Init() { return false; }
        public static bool IsSteamRunning() { return false; }
        /// <summary>
        /// In Steamworks.NET this is where registered callbacks and call results are run; here it
        /// does nothing.
        /// </summary>
        public static void RunCallbacks() { }
        public static void Shutdown() { }
    }

    public static class SteamApps
    {
        public static bool BIsSubscribedApp(AppId_t appID) { return false; }

        public static bool GetCurrentBetaName(out string pchName, int cchNameBufferSize)
        {
            pchName = "";
            return false;
        }
    }

    public static class SteamUser
    {
        /// <summary>
        /// Always gives an id of 0, where Steamworks.NET gives the logged-in user's id.
        /// </summary>
        public static CSteamID GetSteamID() { return new CSteamID(); }
    }

    public static class SteamFriends
    {
        /// <summary>
        /// Gives an empty name, where Steamworks.NET gives the user's Steam name.
        /// </summary>
        public static string GetPersonaName() { return ""; }
        public static int GetFriendCount(EFriendFlags iFriendFlags) { return 0; }
        public static CSteamID GetFriendByIndex(int iFriend, EFriendFlags iFriendFlags) { return new CSteamID(); }
        public static string GetFriendPersonaName(CSteamID steamIDFriend) { return ""; }
        public static EPersonaState GetFriendPersonaState(CSteamID steamIDFriend) { return EPersonaState.k_EPersonaStateOffline; }
        public static EFriendRelationship GetFriendRelationship(CSteamID steamIDFriend) { return EFriendRelationship.k_EFriendRelationshipNone; }
        public static string GetFriendRichPresence(CSteamID steamIDFriend, string pchKey) { return ""; }
        public static int GetSmallFriendAvatar(CSteamID steamIDFriend) { return 0; }
        public static bool SetRichPresence(string pchKey, string pchValue) { return false; }
        public static void ClearRichPresence() { }
        public static bool InviteUserToGame(CSteamID steamIDFriend, string pchConnectString) { return false; }
        public static void ActivateGameOverlayToWebPage(string pchURL) { }

        public static bool GetFriendGamePlayed(CSteamID steamIDFriend, out FriendGameInfo_t pFriendGameInfo)
        {
            pFriendGameInfo = new FriendGameInfo_t();
            return false;
        }
    }

    public static class SteamUtils
    {
        public static string GetSteamUILanguage() { return ""; }
        /// <summary>
        /// Returns false and leaves pubDest as it was, so no avatar pixels are ever copied.
        /// </summary>
        public static bool GetImageRGBA(int iImage, byte[] pubDest, int nDestBufferSize) { return false; }
        public static bool ShowGamepadTextInput(EGamepadTextInputMode eInputMode, EGamepadTextInputLineMode eLineInputMode, string pchDescription, uint unCharMax, string pchExistingText) { return false; }
        public static uint GetEnteredGamepadTextLength() { return 0; }

        public static bool GetEnteredGamepadTextInput(out string pchText, uint cchText)
        {
            pchText = "";
            return false;
        }
    }

    public static class SteamUserStats
    {
        public static bool RequestCurrentStats() { return false; }
        public static bool StoreStats() { return false; }
        public static bool SetAchievement(string pchName) { return false; }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = false;
            return false;
        }

        public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName) { return new SteamAPICall_t(); }
        public static string GetLeaderboardName(SteamLeaderboard_t hSteamLeaderboard) { return ""; }
        public static int GetLeaderboardEntryCount(SteamLeaderboard_t hSteamLeaderboard) { return 0; }
        public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardDataRequest eLeaderboardDataRequest, int nRangeStart, int nRangeEnd) { return new SteamAPICall_t(); }
        public static SteamAPICall_t DownloadLeaderboardEntriesForUsers(SteamLeaderboard_t hSteamLeaderboard, CSteamID[] prgUsers, int cUsers) { return new SteamAPICall_t(); }
        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount) { return new SteamAPICall_t(); }
        public static SteamAPICall_t AttachLeaderboardUGC(SteamLeaderboard_t hSteamLeaderboard, UGCHandle_t hUGC) { return new SteamAPICall_t(); }

        public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index, out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax)
        {
            pLeaderboardEntry = new LeaderboardEntry_t();
            return false;
        }
    }

    public static class SteamUGC
    {
        /// <summary>
        /// With no Steam, no workshop items are ever reported as subscribed or installed.
        /// </summary>
        public static uint GetNumSubscribedItems() { return 0; }
        public static uint GetSubscribedItems(PublishedFileId_t[] pvecPublishedFileID, uint cMaxEntries) { return 0; }
        public static uint GetItemState(PublishedFileId_t nPublishedFileID) { return 0; }
        public static SteamAPICall_t RequestUGCDetails(PublishedFileId_t nPublishedFileID, uint unMaxAgeSeconds) { return new SteamAPICall_t(); }
        public static SteamAPICall_t SubscribeItem(PublishedFileId_t nPublishedFileID) { return new SteamAPICall_t(); }
        public static SteamAPICall_t UnsubscribeItem(PublishedFileId_t nPublishedFileID) { return new SteamAPICall_t(); }
        public static UGCQueryHandle_t CreateQueryAllUGCRequest(EUGCQuery eQueryType, EUGCMatchingUGCType eMatchingeMatchingUGCTypeFileType, AppId_t nCreatorAppID, AppId_t nConsumerAppID, uint unPage) { return new UGCQueryHandle_t(); }
        public static bool AddRequiredTag(UGCQueryHandle_t handle, string pTagName) { return false; }
        public static bool ReleaseQueryUGCRequest(UGCQueryHandle_t handle) { return false; }
        public static bool SetSearchText(UGCQueryHandle_t handle, string pSearchText) { return false; }
        public static bool SetReturnMetadata(UGCQueryHandle_t handle, bool bReturnMetadata) { return false; }
        public static SteamAPICall_t SendQueryUGCRequest(UGCQueryHandle_t handle) { return new SteamAPICall_t(); }

        public static bool GetQueryUGCResult(UGCQueryHandle_t handle, uint index, out SteamUGCDetails_t pDetails)
        {
            pDetails = new SteamUGCDetails_t();
            return false;
        }

        public static bool GetQueryUGCMetadata(UGCQueryHandle_t handle, uint index, out string pchMetadata, uint cchMetadatasize)
        {
            pchMetadata = "";
            return false;
        }

        public static bool GetQueryUGCPreviewURL(UGCQueryHandle_t handle, uint index, out string pchURL, uint cchURLSize)
        {
            pchURL = "";
            return false;
        }

        public static bool GetItemInstallInfo(PublishedFileId_t nPublishedFileID, out ulong punSizeOnDisk, out string pchFolder, uint cchFolderSize, out uint punTimeStamp)
        {
            punSizeOnDisk = 0;
            pchFolder = null;
            punTimeStamp = 0;
            return false;
        }

        public static bool GetItemDownloadInfo(PublishedFileId_t nPublishedFileID, out ulong punBytesDownloaded, out ulong punBytesTotal)
        {
            punBytesDownloaded = 0;
            punBytesTotal = 0;
            return false;
        }
    }

    public static class SteamRemoteStorage
    {
        public static SteamAPICall_t UGCDownload(UGCHandle_t hContent, uint unPriority) { return new SteamAPICall_t(); }
        public static SteamAPICall_t FileShare(string pchFile) { return new SteamAPICall_t(); }
        public static int UGCRead(UGCHandle_t hContent, byte[] pvData, int cubDataToRead, uint cOffset, EUGCReadAction eAction) { return 0; }
    }

    public static class SteamNetworking
    {
        public static bool AcceptP2PSessionWithUser(CSteamID steamIDRemote) { return false; }
        /// <summary>
        /// Returns false and sends nothing, where Steamworks.NET queues the packet to the other
        /// user, so no peer-to-peer session ever carries data.
        /// </summary>
        public static bool SendP2PPacket(CSteamID steamIDRemote, byte[] pubData, uint cubData, EP2PSend eP2PSendType, int nChannel) { return false; }

        public static bool IsP2PPacketAvailable(out uint pcubMsgSize, int nChannel)
        {
            pcubMsgSize = 0;
            return false;
        }

        public static bool ReadP2PPacket(byte[] pubDest, uint cubDest, out uint pcubMsgSize, out CSteamID psteamIDRemote, int nChannel)
        {
            pcubMsgSize = 0;
            psteamIDRemote = new CSteamID();
            return false;
        }
    }

    public static class SteamScreenshots
    {
        public static void TriggerScreenshot() { }
    }

    /// <summary>Call results are registered but never completed: there is no Steam to answer them.</summary>
    public sealed class CallResult<T>
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        /// <summary>
        /// The func argument is dropped and the new object keeps nothing; in Steamworks.NET the
        /// delegate is stored and run once the call completes.
        /// </summary>
        public static CallResult<T> Create(APIDispatchDelegate func = null)
        {
            return new CallResult<T>();
        }

        /// <summary>
        /// Both the handle and func are ignored, so nothing is ever run for this call.
        /// </summary>
        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
        }
    }

    /// <summary>Callbacks are registered but never fire: there is no Steam to send them.</summary>
    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        /// <summary>
        /// func is dropped here; in Steamworks.NET it is kept and invoked for each matching
        /// message.
        /// </summary>
        public static Callback<T> Create(DispatchDelegate func)
        {
            return new Callback<T>();
        }
    }

    public delegate void SteamAPIWarningMessageHook_t(int nSeverity, StringBuilder pchDebugText);
}
