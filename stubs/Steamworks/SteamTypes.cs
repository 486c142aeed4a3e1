// Stand-in for Steam's Steamworks.NET API: the handle, id, result and callback data types the game names, with only the fields it reads.
using System;

namespace Steamworks
{
    public struct CSteamID
    {
        public ulong m_SteamID;

        public CSteamID(ulong ulSteamID)
        {
            m_SteamID = ulSteamID;
        }

        public override string ToString()
        {
            return m_SteamID.ToString();
        }
    }

    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }
    }

    public struct CGameID
    {
        public ulong m_GameID;

        public AppId_t AppID()
        {
            return new AppId_t((uint)(m_GameID & 0xFFFFFF));
        }
    }

    public struct PublishedFileId_t
    {
        public ulong m_PublishedFileId;

        public PublishedFileId_t(ulong value)
        {
            m_PublishedFileId = value;
        }

        public override string ToString()
        {
            return m_PublishedFileId.ToString();
        }
    }

    public struct UGCHandle_t
    {
        public ulong m_UGCHandle;

        public UGCHandle_t(ulong value)
        {
            m_UGCHandle = value;
        }
    }

    public struct UGCQueryHandle_t { }
    /// <summary>
    /// In Steamworks.NET each of these handle types wraps a 64-bit value; here they carry none, so
    /// every handle equals every other.
    /// </summary>
    public struct SteamAPICall_t { }
    public struct SteamLeaderboard_t { }
    public struct SteamLeaderboardEntries_t { }

    /// <summary>
    /// Only the members the game names are declared, with the numbers Steamworks.NET gives them;
    /// the real enum has many more.
    /// </summary>
    public enum EResult
    {
        k_EResultOK = 1,
        k_EResultAdministratorOK = 46,
    }

    public enum EPersonaState
    {
        k_EPersonaStateOffline = 0,
        k_EPersonaStateOnline = 1,
        k_EPersonaStateBusy = 2,
        k_EPersonaStateAway = 3,
        k_EPersonaStateSnooze = 4,
        k_EPersonaStateLookingToTrade = 5,
        k_EPersonaStateLookingToPlay = 6,
    }

    public enum EFriendRelationship
    {
        k_EFriendRelationshipNone = 0,
        k_EFriendRelationshipFriend = 3,
    }

    [Flags]
    public enum EFriendFlags
    {
        k_EFriendFlagImmediate = 0x04,
    }

    [Flags]
    public enum EItemState
    {
        k_EItemStateNone = 0,
        k_EItemStateInstalled = 4,
    }

    public enum ELeaderboardDataRequest
    {
        k_ELeaderboardDataRequestGlobal = 0,
        k_ELeaderboardDataRequestFriends = 2,
    }

    public enum ELeaderboardUploadScoreMethod
    {
        k_ELeaderboardUploadScoreMethodKeepBest = 1,
    }

    public enum EUGCQuery
    {
        k_EUGCQuery_RankedByVotesUp = 0,
    }

    public enum EUGCMatchingUGCType
    {
        k_EUGCMatchingUGCType_Items = 0,
    }

    public enum EUGCReadAction
    {
        k_EUGCRead_Close = 2,
    }

    public enum EP2PSend
    {
        k_EP2PSendReliable = 2,
    }

    public enum EGamepadTextInputMode
    {
        k_EGamepadTextInputModeNormal = 0,
    }

    public enum EGamepadTextInputLineMode
    {
        k_EGamepadTextInputLineModeSingleLine = 0,
    }

    /// <summary>
    /// Steamworks.NET's struct also carries the server's address and ports; only the game id is
    /// kept here.
    /// </summary>
    public struct FriendGameInfo_t { public CGameID m_gameID; }

    public struct LeaderboardEntry_t
    {
        public CSteamID m_steamIDUser;
        public int m_nGlobalRank;
        public int m_nScore;
        public UGCHandle_t m_hUGC;
    }

    public struct SteamUGCDetails_t
    {
        public PublishedFileId_t m_nPublishedFileId;
        public EResult m_eResult;
        public string m_rgchTitle;
        public string m_rgchDescription;
        public UGCHandle_t m_hPreviewFile;
        public ulong m_ulSteamIDOwner;
        public uint m_unVotesUp;
        public uint m_unVotesDown;
    }

    public struct ScreenshotReady_t { }
    public struct P2PSessionRequest_t { public CSteamID m_steamIDRemote; }
    public struct P2PSessionConnectFail_t { public byte m_eP2PSessionError; }
    public struct GameOverlayActivated_t { public byte m_bActive; }
    public struct GameRichPresenceJoinRequested_t { public CSteamID m_steamIDFriend; }
    public struct GamepadTextInputDismissed_t { public bool m_bSubmitted; }
    public struct ItemInstalled_t { public PublishedFileId_t m_nPublishedFileId; }

    public struct AvatarImageLoaded_t
    {
        public CSteamID m_steamID;
        public int m_iImage;
        public int m_iWide;
        public int m_iTall;
    }

    public struct DownloadItemResult_t
    {
        public PublishedFileId_t m_nPublishedFileId;
        public EResult m_eResult;
    }

    public struct CreateItemResult_t
    {
        public EResult m_eResult;
        public PublishedFileId_t m_nPublishedFileId;
        public bool m_bUserNeedsToAcceptWorkshopLegalAgreement;
    }

    public struct SubmitItemUpdateResult_t { public EResult m_eResult; }
    public struct SteamUGCRequestUGCDetailsResult_t { public SteamUGCDetails_t m_details; }

    public struct SteamUGCQueryCompleted_t
    {
        public UGCQueryHandle_t m_handle;
        public uint m_unNumResultsReturned;
    }

    public struct RemoteStorageSubscribePublishedFileResult_t
    {
        public EResult m_eResult;
        public PublishedFileId_t m_nPublishedFileId;
    }

    public struct RemoteStorageUnsubscribePublishedFileResult_t
    {
        public EResult m_eResult;
        public PublishedFileId_t m_nPublishedFileId;
    }

    public struct RemoteStorageFileShareResult_t
    {
        public EResult m_eResult;
        public UGCHandle_t m_hFile;
        public string m_rgchFilename;
    }

    public struct RemoteStorageDownloadUGCResult_t
    {
        public EResult m_eResult;
        public UGCHandle_t m_hFile;
        public int m_nSizeInBytes;
        public string m_pchFileName;
    }

    public struct RemoteStorageFileWriteAsyncComplete_t { public EResult m_eResult; }
    public struct LeaderboardFindResult_t { public SteamLeaderboard_t m_hSteamLeaderboard; }
    public struct LeaderboardUGCSet_t { public EResult m_eResult; }

    public struct LeaderboardScoresDownloaded_t
    {
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public SteamLeaderboardEntries_t m_hSteamLeaderboardEntries;
        public int m_cEntryCount;
    }

    public struct LeaderboardScoreUploaded_t
    {
        public byte m_bSuccess;
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public int m_nScore;
        public byte m_bScoreChanged;
    }
}
