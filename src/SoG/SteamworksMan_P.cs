/*
 * CSteamData holds the per-session Steam state and the handlers that Steam calls back into.
 * SetupCallbacks creates Callback objects for events and CallResult objects for asynchronous
 * requests. Other code calls Set on a CallResult with a request handle, and the handler fires
 * later during SteamAPI.RunCallbacks. Most handlers either change flags, counters or state numbers
 * that SteamworksMan.Update reads, or write results into game menus: leaderboard pages, cinema
 * replay lists, translation search results and installed languages. Banned entries' raw ranks are
 * cached per board so displayed ranks can close the gaps those entries leave.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using Lidgren.Network;
using Steamworks;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Audio;

namespace SoG
{
    public partial class SteamworksMan
    {
        /// <summary>
        /// This is false until Init succeeds, and it gates achievements and shutdown.
        /// </summary>
        public static bool bUsingSteam = false;
        /// <summary>
        /// This is set when the local user's ID appears in the "bannedusers" download.
        /// </summary>
        public static bool bIsConfirmedCheater = false;
        public const int SOG_APPID = 269770;
        /// <summary>
        /// This is checked at the end of every Update; once true, the game exits.
        /// </summary>
        public static bool bTooBigError = false;
        /// <summary>
        /// Init clears this flag.
        /// </summary>
        public static bool bLookForStartupError = true;
        public class CSteamData
        {
            /// <summary>
            /// This suffix is appended to every versioned board name, giving for example
            /// "1p_frontline_06" and "replays_friends06"; it must match the literal names in
            /// lsLeaderboardsToLoad.
            /// </summary>
            public const string sLeaderboardVersion = "06";
            public bool bLoaded;
            public CSteamID xSteamID;
            public List<PublishedFileId_t> lxSubscribedList = new List<PublishedFileId_t>();
            public Dictionary<string, UGCHandle_t> dsxDownloadedLanguages = new Dictionary<string, UGCHandle_t>();
            /// <summary>
            /// This is the index in lxSubscribedList of the next item whose details Update will
            /// request.
            /// </summary>
            public int iSubscribedItemCounter;
            public bool bWaitingForSubscriptionInfo;
            public bool bHasCheckedSubscriptions;
            /// <summary>
            /// This keeps the one-time "alldempeeps" upload in Update from repeating.
            /// </summary>
            public bool bHasAddedUniversalScoreLol;
            public Dictionary<string, SteamLeaderboard_t> dsxLeaderboards = new Dictionary<string, SteamLeaderboard_t>();
            /// <summary>
            /// This holds the rank offset reached at the end of the last non-replay board download,
            /// after all skipped entries were counted.
            /// </summary>
            public int iUsedRankOffsetForCurrentGroup;
            /// <summary>
            /// Ranks and scores are keyed by leaderboard name. A value of 0 means a download found
            /// no entry for the user; a missing key makes the getters return -1.
            /// </summary>
            private Dictionary<string, int> dsiCurrentUserRankings = new Dictionary<string, int>();
            private Dictionary<string, int> dsiCurrentUserScore = new Dictionary<string, int>();
            /// <summary>
            /// This holds the IDs from the global "bannedusers" download. The set is cleared and
            /// rebuilt each time that board is downloaded.
            /// </summary>
            public HashSet<ulong> hiBannedSteamIDs = new HashSet<ulong>();
            /// <summary>
            /// For each board name, this maps the Steam ID of every hidden entry to its raw global
            /// rank. GetKnownBannedEntriesBeforeRank counts from it to shift displayed ranks.
            /// </summary>
            public Dictionary<string, Dictionary<ulong, int>> dsdiiEntriesByBannedUsersPerLeaderboard = new Dictionary<string, Dictionary<ulong, int>>();
            public List<SoG.SteamworksMan.CSteamData.ExtendedSteamLeaderboardEntry> lxCurrentDownloadedEntries = new List<SoG.SteamworksMan.CSteamData.ExtendedSteamLeaderboardEntry>();
            /// <summary>
            /// Names are resolved in this order by FindLeaderboards and Update, with
            /// iLeaderboardsFound as the index of the next one.
            /// </summary>
            public List<string> lsLeaderboardsToLoad = new List<string>() { "bannedusers", "suspectedusers", "multiplayercheating", "alldempeeps", "1p_frontline_06", "2p_frontline_06", "3p_frontline_06", "4p_frontline_06", "replays_friends06", "replays_public06" };
            public bool bSearchForBannedUsers;
            /// <summary>
            /// The startup cheat check is 0 until the banned list arrives. An odd value N means the
            /// board for (N+1)/2 players can be requested, and an even value means a request is in
            /// flight.
            /// </summary>
            public int iStartupCheatCheckState;
            public bool bWaitingForScreenshot;
            /// <summary>
            /// The replay upload values used here are: 0 idle; 2 score changed, attach to the 1p
            /// board pending; 3 attach sent; 4 replay board upload sent; 9 or 11 friends or public
            /// score posted but handle not ready; 10 or 12 attach to the friends or public board
            /// sent.
            /// </summary>
            public byte byReplayUploadState;
            public int iReplayUploadFails;
            public bool bReplayHandleReady;
            /// <summary>
            /// This is the UGC handle of the shared replay file, which OnRemoteFileShareResult
            /// stores. While it is 0, OnReplayOnlyScoreUploaded leaves the attach to Update.
            /// </summary>
            public ulong iReplayUGCHandle;
            public SoG.GlobalData.RogueLikePersistentData.HighScoreEntry xLastUploadedHighscoreEntry;

            public bool bLeaderBoardsDownloaded;
            LeaderboardScoresDownloaded_t xCurrentDownloadedLeaderboardEntries;
            public int iLeaderboardsFound;
            public bool bSearchForNextLeaderboard;
            /// <summary>
            /// When true, the next OnLeaderboardScoreDownloaded downloads the first entry's replay
            /// instead of building pages, and then clears the flag.
            /// </summary>
            public bool bAutoDownloadReplay;
            public string sLastControllerInput = "";
            public string sSteamUILanguage = "";
            public string sUserDisplayName = "";
            public List<SteamFriend> lxFriends = new List<SteamFriend>();
            public Dictionary<string, CSteamID> dsxSavedSteamIDs = new Dictionary<string, CSteamID>();
            /// <summary>
            /// Avatar textures are cached by 64-bit Steam ID. A cached ID is never loaded again.
            /// </summary>
            public Dictionary<ulong, Texture2D> litxSteamDisplayPictures = new Dictionary<ulong, Texture2D>();
            /// <summary>
            /// This holds IDs whose avatar is still pending. GetDisplayPicture makes no new request
            /// for them, and they are removed once a texture is stored.
            /// </summary>
            public HashSet<ulong> liSteamDisplayPicturesLoading = new HashSet<ulong>();

            /// <summary>
            /// This records the last P2P request that was not auto-accepted. Type 3 handling in
            /// ParseSteamNetMessage accepts it if a forwarded ID matches, and each new request
            /// overwrites it.
            /// </summary>
            public bool bP2PRequested;
            public CSteamID xP2PRequested;

            public Callback<ScreenshotReady_t> callScreenshotReady;
            public Callback<P2PSessionRequest_t> callP2PSessionRequest;
            public Callback<P2PSessionConnectFail_t> callP2PSessionConnectFail;
            public Callback<GameOverlayActivated_t> callGameOverlayActivated;
            public Callback<GameRichPresenceJoinRequested_t> callRichPresenceJoinRequested;
            public Callback<GamepadTextInputDismissed_t> callGamepadInputDismissed;
            public Callback<AvatarImageLoaded_t> callAvatarImageLoaded;
            public Callback<ItemInstalled_t> callUGCItemInstalled;
            public Callback<DownloadItemResult_t> callUGCItemDownloaded;

            public CallResult<CreateItemResult_t> callCreateItemResult;
            public CallResult<SubmitItemUpdateResult_t> callSubmitItemResult;
            public CallResult<SteamUGCRequestUGCDetailsResult_t> callRequestUGCDetails;
            public CallResult<RemoteStorageSubscribePublishedFileResult_t> callSubscribeUGCResult;
            public CallResult<RemoteStorageUnsubscribePublishedFileResult_t> callUnsubscribeUGCResult;
            public CallResult<RemoteStorageFileShareResult_t> callFileShareResult;

            public CallResult<LeaderboardFindResult_t> callLeaderboardFindResult;
            public CallResult<LeaderboardScoreUploaded_t> callLeaderboardScoreUploaded;
            public CallResult<LeaderboardScoreUploaded_t> callReplayOnlyScoreUploaded;
            public CallResult<LeaderboardScoresDownloaded_t> callLeaderboardScoresDownloaded;
            public CallResult<RemoteStorageDownloadUGCResult_t> callRemoteFileDownloaded;
            public CallResult<LeaderboardScoresDownloaded_t> callCurrentUserLeaderboardScoreDownloaded;
            public CallResult<LeaderboardScoresDownloaded_t> callBannedUsersDownloaded;
            public CallResult<LeaderboardScoresDownloaded_t> callLeaderboardBanCheckDownloaded;
            public CallResult<SteamUGCQueryCompleted_t> callTranslationUGCQueryCompleted;
            public CallResult<LeaderboardUGCSet_t> callLeaderboardUGCSet;
            public CallResult<RemoteStorageFileWriteAsyncComplete_t> callRemoteStorageFileWriteAsyncComplete;

            /// <summary>
            /// This is a linear search by published file ID and returns false on an empty list.
            /// </summary>
            public bool IsSubscribed(ulong iFileID)
            {
                for (int i = 0; i < this.lxSubscribedList.Count; i++)
                {
                    if (lxSubscribedList[i].m_PublishedFileId == iFileID)
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// The score is keyed by the board name for the given player count and overwrites any
            /// earlier value.
            /// </summary>
            public void SetUserScoreOnLeaderboard(int iScore, int iPlayers)
            {
                string sName = GetLeaderboardName(iPlayers);
                dsiCurrentUserScore[sName] = iScore;
            }

            /// <summary>
            /// This returns -1 when no score is known for that board. A download that found no
            /// entry stores 0 instead.
            /// </summary>
            public int GetUserScoreOnLeaderboard(int iPlayers)
            {
                string sName = GetLeaderboardName(iPlayers);
                if (dsiCurrentUserScore.ContainsKey(sName))
                {
                    return dsiCurrentUserScore[sName];
                }
                return -1;
            }

            /// <summary>
            /// This takes a full board name rather than a player count and returns -1 when no
            /// ranking has been downloaded.
            /// </summary>
            public int GetUserRankingOnLeaderboard(string sName)
            {
                if (dsiCurrentUserRankings.ContainsKey(sName))
                {
                    return dsiCurrentUserRankings[sName];
                }
                return -1;
            }

            /// <summary>
            /// The player count is not checked. For example, 3 gives "3p_frontline_06" and 0 gives
            /// "0p_frontline_06", which is not in lsLeaderboardsToLoad, so callers' ContainsKey
            /// checks fail.
            /// </summary>
            public string GetLeaderboardName(int iPlayers)
            {
                string sName = iPlayers + "p";
                string sVersion = "frontline";
                sName += "_" + sVersion + "_" + sLeaderboardVersion;
                return sName;
            }

            /// <summary>
            /// The inner map is created on first use. Seeing the same ID again overwrites its
            /// stored rank, so each user counts once per board.
            /// </summary>
            private void UpdateBannedUserEntryForLeaderboard(string sLeaderboard, ulong iSteamID, int iRank)
            {
                if (!dsdiiEntriesByBannedUsersPerLeaderboard.ContainsKey(sLeaderboard))
                {
                    dsdiiEntriesByBannedUsersPerLeaderboard[sLeaderboard] = new Dictionary<ulong, int>();
                }
                dsdiiEntriesByBannedUsersPerLeaderboard[sLeaderboard][iSteamID] = iRank;
            }

            /// <summary>
            /// This counts the cached hidden entries whose raw rank is strictly below iRank. For
            /// example, with cached ranks 2, 5 and 9 and iRank 6, the result is 2; an unknown board
            /// gives 0.
            /// </summary>
            public int GetKnownBannedEntriesBeforeRank(string sLeaderboard, int iRank)
            {
                if (!dsdiiEntriesByBannedUsersPerLeaderboard.ContainsKey(sLeaderboard))
                {
                    return 0;
                }

                int iReturn = 0;
                foreach (int iCurrent in dsdiiEntriesByBannedUsersPerLeaderboard[sLeaderboard].Values)
                {
                    if (iCurrent < iRank)
                    {
                        iReturn++;
                    }
                }

                return iReturn;
            }

            /// <summary>
            /// This must run before any Set call on these CallResults, because the fields are null
            /// until now. Update calls it once during setup, just before FindLeaderboards.
            /// </summary>
            public void SetupCallbacks()
            {
                this.callScreenshotReady = Callback<ScreenshotReady_t>.Create(OnScreenShotReady);
                this.callP2PSessionRequest = Callback<P2PSessionRequest_t>.Create(OnP2PSessionRequest);
                this.callP2PSessionConnectFail = Callback<P2PSessionConnectFail_t>.Create(OnP2PSessionConnectFail);
                this.callGameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
                this.callRichPresenceJoinRequested = Callback<GameRichPresenceJoinRequested_t>.Create(OnRichPresenceJoinRequested);
                this.callGamepadInputDismissed = Callback<GamepadTextInputDismissed_t>.Create(OnGamepadInputDismissed);
                this.callAvatarImageLoaded = Callback<AvatarImageLoaded_t>.Create(OnAvatarImageLoaded);
                this.callUGCItemInstalled = Callback<ItemInstalled_t>.Create(OnItemInstalled);
                this.callUGCItemDownloaded = Callback<DownloadItemResult_t>.Create(OnUGCFileDownloaded);


                this.callCreateItemResult = CallResult<CreateItemResult_t>.Create(OnCreateItemResult);
                this.callSubmitItemResult = CallResult<SubmitItemUpdateResult_t>.Create(OnSubmitItemResult);
                this.callRequestUGCDetails = CallResult<SteamUGCRequestUGCDetailsResult_t>.Create(OnRequestUGCDetailsResult);
                this.callSubscribeUGCResult = CallResult<RemoteStorageSubscribePublishedFileResult_t>.Create(OnSubscribeUGCResult);
                this.callUnsubscribeUGCResult = CallResult<RemoteStorageUnsubscribePublishedFileResult_t>.Create(OnUnsubscribeUGCResult);
                this.callFileShareResult = CallResult<RemoteStorageFileShareResult_t>.Create(OnRemoteFileShareResult);

                this.callLeaderboardFindResult = CallResult<LeaderboardFindResult_t>.Create(OnLeaderboardFoundResult);
                this.callLeaderboardScoreUploaded = CallResult<LeaderboardScoreUploaded_t>.Create(OnLeaderboardScoreUploaded);
                this.callReplayOnlyScoreUploaded = CallResult<LeaderboardScoreUploaded_t>.Create(OnReplayOnlyScoreUploaded);
                this.callLeaderboardScoresDownloaded = CallResult<LeaderboardScoresDownloaded_t>.Create(OnLeaderboardScoreDownloaded);
                this.callCurrentUserLeaderboardScoreDownloaded = CallResult<LeaderboardScoresDownloaded_t>.Create(OnCurrentUserScoreDownloaded);
                this.callBannedUsersDownloaded = CallResult<LeaderboardScoresDownloaded_t>.Create(OnBannedUsersRetreived);
                this.callLeaderboardBanCheckDownloaded = CallResult<LeaderboardScoresDownloaded_t>.Create(OnLeaderboardBansRetreived);
                this.callRemoteFileDownloaded = CallResult<RemoteStorageDownloadUGCResult_t>.Create(OnRemoteFileDownloaded);
                this.callTranslationUGCQueryCompleted = CallResult<SteamUGCQueryCompleted_t>.Create(OnTranslationUGCQueryCompleted);
                this.callLeaderboardUGCSet = CallResult<LeaderboardUGCSet_t>.Create(OnLeaderboardUGCSet);
                this.callRemoteStorageFileWriteAsyncComplete = CallResult<RemoteStorageFileWriteAsyncComplete_t>.Create(OnRemoteStorageFileWriteAsyncComplete);
            }

            /// <summary>
            /// Only the waiting flag is cleared; the screenshot data is not read here.
            /// </summary>
            public void OnScreenShotReady(ScreenshotReady_t pCallback)
            {
                this.bWaitingForScreenshot = false;
            }

            /// <summary>
            /// This continues the replay chain after a handle is attached. From state 3 (1p board),
            /// a privacy setting of at least 1 posts to the friends replay board. From state 10, a
            /// setting of exactly 2 posts to the public board. State 12 ends at 0. Results other
            /// than OK or AdministratorOK leave the state unchanged.
            /// </summary>
            public void OnLeaderboardUGCSet(LeaderboardUGCSet_t pCallback, bool bIOFail)
            {
                if (CAS.DebugAssert(true))
                {
                    CAS.AddChatMessage("Steam leaderboard UGC set! " + pCallback.m_eResult);
                }

                if (pCallback.m_eResult == EResult.k_EResultAdministratorOK || pCallback.m_eResult == EResult.k_EResultOK)
                {
                    if (this.byReplayUploadState == 3)
                    {
                        if (CAS.LocalRogueLikeData.byReplayPrivacySetting >= 1)
                        {
                            Game1 game = Program.game;
                            string sName = "replays_friends" + sLeaderboardVersion;
                            game._Leaderboards_UploadEntryToSteamLeaderboards(this.xLastUploadedHighscoreEntry, null, sName);
                            // State 4 holds until the replay board's score upload returns;
                            // OnReplayOnlyScoreUploaded handles these board names and then sets 9,
                            // 10, 11 or 12.
                            this.byReplayUploadState = 4;
                            if (CAS.DebugAssert(true))
                            {
                                CAS.AddChatMessage("Attempting friend replay upload...");
                            }
                        }
                        else
                        {
                            byReplayUploadState = 0;
                        }
                    }
                    else if (byReplayUploadState == 10)
                    {
                        if (CAS.LocalRogueLikeData.byReplayPrivacySetting == 2)
                        {
                            Game1 game = Program.game;
                            string sName = "replays_public" + sLeaderboardVersion;
                            game._Leaderboards_UploadEntryToSteamLeaderboards(this.xLastUploadedHighscoreEntry, null, sName);
                            this.byReplayUploadState = 4;
                            if (CAS.DebugAssert(true))
                            {
                                CAS.AddChatMessage("Attempting public replay upload...");
                            }
                        }
                        else
                        {
                            byReplayUploadState = 0;
                        }
                    }
                    else if (byReplayUploadState == 12)
                    {
                        byReplayUploadState = 0;
                    }
                }
            }

            /// <summary>
            /// Each returned item is either reused from dixDownloadedTranslations when its file ID
            /// was seen before, or built from its details when the item's result is OK; failed
            /// items are skipped. New items are cached, so repeated searches reuse the same
            /// objects, including their preview state.
            /// </summary>
            public void OnTranslationUGCQueryCompleted(SteamUGCQueryCompleted_t pCallback, bool bIOFail)
            {
                uint iNumResults = pCallback.m_unNumResultsReturned;
                if (iNumResults == 0)
                {
                    Program.game.xGlobalData.xMainMenuData.xTranslationMenu.bReturnedEmptyResult = true;
                }
                for (uint i = 0; i < iNumResults; i++)
                {
                    SteamUGCDetails_t pDetails;
                    SteamUGC.GetQueryUGCResult(pCallback.m_handle, i, out pDetails);

                    if (Program.game.xGlobalData.xMainMenuData.xTranslationMenu.dixDownloadedTranslations.ContainsKey(pDetails.m_nPublishedFileId.m_PublishedFileId))
                    {
                        TranslationQueryData xData = Program.game.xGlobalData.xMainMenuData.xTranslationMenu.dixDownloadedTranslations[pDetails.m_nPublishedFileId.m_PublishedFileId];
                        Program.game.xGlobalData.xMainMenuData.xTranslationMenu.lxDisplayTranslations.Add(xData);
                    }
                    else if (pDetails.m_eResult == EResult.k_EResultOK)
                    {
                        string sTitle = pDetails.m_rgchTitle;
                        string sDescription = pDetails.m_rgchDescription;
                        ulong iPreviewFileID = pDetails.m_hPreviewFile.m_UGCHandle;
                        ulong iSteamIDOwner = pDetails.m_ulSteamIDOwner;
                        uint iUpvotes = pDetails.m_unVotesUp;
                        uint iDownvotes = pDetails.m_unVotesDown;

                        string sMetaData = "";
                        // 3000 and, below, 200 are the largest lengths Steam may write for the
                        // metadata and the preview URL.
                        SteamUGC.GetQueryUGCMetadata(pCallback.m_handle, i, out sMetaData, 3000u);

                        TranslationQueryData xData = new TranslationQueryData();
                        xData.sWorkshopName = sTitle;
                        xData.sWorkhsopDescription = sDescription;
                        xData.iPreviewFileID = iPreviewFileID;
                        xData.iFileID = pDetails.m_nPublishedFileId.m_PublishedFileId;
                        SteamUGC.GetQueryUGCPreviewURL(pCallback.m_handle, i, out xData.sHTTPPreviewURL, 200u);
                        xData.iSteamIDOwner = iSteamIDOwner;
                        xData.iUpvotes = (int)iUpvotes;
                        xData.iDownvotes = (int)iDownvotes;
                        xData.ConstructFromMetadata(sMetaData);
                        xData.GenerateDisplayNames();
                        Program.game.xGlobalData.xMainMenuData.xTranslationMenu.lxDisplayTranslations.Add(xData);
                        Program.game.xGlobalData.xMainMenuData.xTranslationMenu.dixDownloadedTranslations[pDetails.m_nPublishedFileId.m_PublishedFileId] = xData;
                    }
                }

                // The query handle is released after all results are read; nothing may read it
                // after this call.
                SteamUGC.ReleaseQueryUGCRequest(pCallback.m_handle);

                // With results, focus moves into the list and the search bar is switched off. With
                // no results, focus goes back to the search bar.
                if (Program.game.xGlobalData.xMainMenuData.xTranslationMenu.lxDisplayTranslations.Count > 0)
                {
                    Program.game.xGlobalData.xMainMenuData.xTranslationMenu.enCurrentGroup = GlobalData.MainMenu.TranslationsMenu.CurrentGroup.InTranslations;
                    Program.game.xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation = 0;
                    Program.game.xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].bIsActive = false;
                }
                else
                {
                    Program.game.xGlobalData.xMainMenuData.xTranslationMenu.enCurrentGroup = GlobalData.MainMenu.TranslationsMenu.CurrentGroup.OnSearchBar;
                }
            }

            /// <summary>
            /// This handles a finished Workshop download. When the reported install path ends in
            /// .png, .jpg or .jpeg, in any letter case, the image is loaded as the preview texture
            /// of the translation with the same file ID. If the install info cannot be read,
            /// nothing else happens.
            /// </summary>
            public void OnUGCFileDownloaded(DownloadItemResult_t pCallback)
            {
                ulong o1;
                string s1;
                uint o2 = 200;
                // 260 is the largest folder path length that Steam may write into s1.
                bool bReturn = SteamUGC.GetItemInstallInfo(pCallback.m_nPublishedFileId, out o1, out s1, 260, out o2);
                if (!bReturn)
                {
                    uint iState = SteamUGC.GetItemState(pCallback.m_nPublishedFileId);
                    return;
                }

                string sLowerPath = s1.ToLowerInvariant();
                if (sLowerPath.EndsWith(".png") || sLowerPath.EndsWith(".jpg") || sLowerPath.EndsWith(".jpeg"))
                {
                    foreach (KeyValuePair<ulong, TranslationQueryData> kvp in Program.game.xGlobalData.xMainMenuData.xTranslationMenu.dixDownloadedTranslations)
                    {
                        if (kvp.Key == pCallback.m_nPublishedFileId.m_PublishedFileId)
                        {
                            // The preview state is set to 3 before the texture is created.
                            kvp.Value.iPreviewDownloadState = 3;
                            using (FileStream xStream = new FileStream(s1, FileMode.Open, FileAccess.Read))
                            {
                                kvp.Value.txPreviewDisplayPicture = Texture2D.FromStream(Program.game.GraphicsDevice, xStream);
                            }
                        }
                    }
                }

                if (CAS.DebugAssert(true))
                {
                    CAS.AddChatMessage("File Downloaded: " + pCallback.m_eResult);
                }
            }

            /// <summary>
            /// A downloaded shared file is read whole in one UGCRead with the Close action. Names
            /// containing ".are" are parsed as a replay. The replay goes to favourites from the
            /// main menu when debug is on. Otherwise, if the cinema is waiting, it goes to
            /// favourites or plays, depending on bDownloadingEntryForFavorite. Results other than
            /// OK are ignored.
            /// </summary>
            public void OnRemoteFileDownloaded(RemoteStorageDownloadUGCResult_t pCallback, bool bIOFailure)
            {
                if (CAS.DebugAssert(true))
                {
                    CAS.AddChatMessage("File Downloaded: " + pCallback.m_eResult);
                }

                if (pCallback.m_eResult == EResult.k_EResultOK)
                {
                    try
                    {
                        byte[] abyData = new byte[pCallback.m_nSizeInBytes];
                        SteamRemoteStorage.UGCRead(pCallback.m_hFile, abyData, pCallback.m_nSizeInBytes, 0u, EUGCReadAction.k_EUGCRead_Close);
                        MemoryStream xStream = new MemoryStream(abyData);
                        BinaryReader xReader = new BinaryReader(xStream);
                        if (pCallback.m_pchFileName.Contains(".are"))
                        {
                            Replay xReplay = new Replay(xReader, false);
                            xReplay.iSteamUGCHandle = pCallback.m_hFile.m_UGCHandle;
                            if (CAS.DebugAssert(true) && Program.game.xStateMaster.enGameState == StateMaster.GameStates.MainMenu)
                            {
                                Program.game._RogueLike_Replays_AddToFavorites(xReplay);
                            }
                            else if (Program.game.xShopMenu.xCinemaMenu.bWaitingForEntryDownload)
                            {
                                Program.game.xShopMenu.xCinemaMenu.bWaitingForEntryDownload = false;
                                if (Program.game.xShopMenu.xCinemaMenu.bDownloadingEntryForFavorite)
                                {
                                    Program.game._RogueLike_Replays_AddToFavorites(xReplay);
                                }
                                else
                                {
                                    Program.game._RogueLike_Replays_TryPlayInCinema(xReplay);
                                }
                            }
                        }
                        xReader.Close();
                    }
                    catch
                    {
                        CAS.AddChatMessage("File Download Error! Could not load. " + pCallback.m_eResult);
                        Program.game.xShopMenu.xCinemaMenu.bWaitingForEntryDownload = false;
                    }
                }
            }

            /// <summary>
            /// Only the first downloaded entry is read. An empty result records rank 0 and score 0
            /// for the board, which the getters distinguish from the -1 returned for unknown
            /// boards.
            /// </summary>
            public void OnCurrentUserScoreDownloaded(LeaderboardScoresDownloaded_t pCallback, bool bIOFailure)
            {
                string sName = SteamUserStats.GetLeaderboardName(pCallback.m_hSteamLeaderboard);
                if (pCallback.m_cEntryCount == 0)
                {
                    dsiCurrentUserRankings[sName] = 0;
                    dsiCurrentUserScore[sName] = 0;
                    return;
                }

                LeaderboardEntry_t xEntry;
                int[] aiDetails = new int[1];
                SteamUserStats.GetDownloadedLeaderboardEntry(pCallback.m_hSteamLeaderboardEntries, 0, out xEntry, aiDetails, 0);
                dsiCurrentUserRankings[sName] = xEntry.m_nGlobalRank;
                dsiCurrentUserScore[sName] = xEntry.m_nScore;
            }

            /// <summary>
            /// Every returned entry except the user's own is cached with its raw rank. The state is
            /// then incremented unconditionally, which lets Update issue the next board's request.
            /// </summary>
            public void OnLeaderboardBansRetreived(LeaderboardScoresDownloaded_t pCallback, bool bIOFailure)
            {
                string sName = SteamUserStats.GetLeaderboardName(pCallback.m_hSteamLeaderboard);
                for (int i = 0; i < pCallback.m_cEntryCount; i++)
                {
                    LeaderboardEntry_t xEntry;
                    int[] aiDetails = new int[1];
                    SteamUserStats.GetDownloadedLeaderboardEntry(pCallback.m_hSteamLeaderboardEntries, i, out xEntry, aiDetails, 0);
                    if (xEntry.m_steamIDUser.m_SteamID != xSteamID.m_SteamID)
                    {
                        UpdateBannedUserEntryForLeaderboard(sName, xEntry.m_steamIDUser.m_SteamID, xEntry.m_nGlobalRank);
                    }
                }
                iStartupCheatCheckState++;
            }

            /// <summary>
            /// This handles every download that uses callBannedUsersDownloaded, but only
            /// "bannedusers" rebuilds the banned set. Finding the local ID marks the user as a
            /// cheater. The startup check begins only from state 0, so a later download of this
            /// board does not restart it.
            /// </summary>
            public void OnBannedUsersRetreived(LeaderboardScoresDownloaded_t pCallback, bool bIOFailure)
            {
                string sName = SteamUserStats.GetLeaderboardName(pCallback.m_hSteamLeaderboard);
                xCurrentDownloadedLeaderboardEntries = pCallback;
                bLeaderBoardsDownloaded = true;
                if (sName == "bannedusers")
                {
                    hiBannedSteamIDs.Clear();
                    for (int i = 0; i < pCallback.m_cEntryCount; i++)
                    {
                        LeaderboardEntry_t xEntry;
                        int[] aiDetails = new int[1];
                        SteamUserStats.GetDownloadedLeaderboardEntry(pCallback.m_hSteamLeaderboardEntries, i, out xEntry, aiDetails, 0);
                        hiBannedSteamIDs.Add(xEntry.m_steamIDUser.m_SteamID);
                        if (xEntry.m_steamIDUser.m_SteamID == SteamUser.GetSteamID().m_SteamID)
                        {
                            SteamworksMan.bIsConfirmedCheater = true;
                        }
                    }
                    if (iStartupCheatCheckState == 0)
                    {
                        iStartupCheatCheckState = 1;
                    }
                }
            }

            /// <summary>
            /// This turns a downloaded board into entries with shifted ranks and then either queues
            /// a replay download, fills the cinema replay lists, or splits the entries into
            /// high-score menu pages.
            /// </summary>
            public void OnLeaderboardScoreDownloaded(LeaderboardScoresDownloaded_t pCallback, bool bIOFailure)
            {
                string sName = SteamUserStats.GetLeaderboardName(pCallback.m_hSteamLeaderboard);
                xCurrentDownloadedLeaderboardEntries = pCallback;
                bLeaderBoardsDownloaded = true;
                // The board's total entry count lets the page builder recognise the board's last
                // page.
                int iTotalEntries = SteamUserStats.GetLeaderboardEntryCount(pCallback.m_hSteamLeaderboard);
                int iLastRank = 0;
                SteamworksMan.xSteamData.lxCurrentDownloadedEntries.Clear();
                Program.game.xGlobalData.xMainMenuData.iTotalEntriesInCurrentLeaderboard = SteamUserStats.GetLeaderboardEntryCount(pCallback.m_hSteamLeaderboard);
                bool bIsReplayBoard = sName.Contains("replay");
                // Hidden entries are filtered only on score boards, and not when debug is on in a
                // release build.
                bool bFilterCheaters = !bIsReplayBoard && !Program.game.bUseDebugInRelease;
                int iRankOffset = 0;

                for (int i = 0; i < pCallback.m_cEntryCount; i++)
                {
                    LeaderboardEntry_t xEntry;
                    int[] aiDetails = new int[31];
                    SteamUserStats.GetDownloadedLeaderboardEntry(pCallback.m_hSteamLeaderboardEntries, i, out xEntry, aiDetails, 31);
                    iLastRank = xEntry.m_nGlobalRank;
                    // The first entry's offset is the number of cached hidden entries ranked above
                    // it, so a download that starts deep in the board stays consistent. For
                    // example, with the first raw rank 51 and cached ranks 10 and 30, the offset
                    // is 2 and rank 51 shows as 49.
                    if (i == 0 && bFilterCheaters)
                    {
                        iRankOffset = GetKnownBannedEntriesBeforeRank(sName, xEntry.m_nGlobalRank);
                    }
                    // The shown rank is the raw rank minus the current offset, and each skipped
                    // entry raises the offset. For example, with raw ranks 1 to 5 and rank 2
                    // hidden, ranks 3, 4 and 5 show as 2, 3 and 4.
                    ExtendedSteamLeaderboardEntry xExtended = new ExtendedSteamLeaderboardEntry(SteamFriends.GetFriendPersonaName(xEntry.m_steamIDUser), xEntry.m_nScore, xEntry.m_nGlobalRank - iRankOffset, xEntry.m_steamIDUser, aiDetails);
                    xExtended.xUGCHandle = xEntry.m_hUGC;
                    GlobalData.RogueLikePersistentData.HighScoreEntry xHighScore = GlobalData.RogueLikePersistentData.HighScoreEntry.ReadFromSteamLeaderboard(xExtended);
                    // Entries from banned users, or entries whose metadata flags a suspected
                    // memory edit, are hidden and cached. The user's own entry is never hidden,
                    // and the "showcheaters" debug flag shows all of them.
                    if (bFilterCheaters && (hiBannedSteamIDs.Contains(xEntry.m_steamIDUser.m_SteamID) || xHighScore.xMetaData.byMemoryEditSuspected != 0))
                    {
                        if (xEntry.m_steamIDUser.m_SteamID != xSteamID.m_SteamID && !CAS.IsDebugFlagSet("showcheaters"))
                        {
                            UpdateBannedUserEntryForLeaderboard(sName, xEntry.m_steamIDUser.m_SteamID, xEntry.m_nGlobalRank);
                            iRankOffset++;
                            continue;
                        }
                    }
                    lxCurrentDownloadedEntries.Add(xExtended);
                }

                // Auto-download takes the first remaining entry, requests its replay file at
                // priority 100 and returns before any pages are built. With no entries, the method
                // falls through to the normal handling.
                if (bAutoDownloadReplay)
                {
                    bAutoDownloadReplay = false;
                    if (lxCurrentDownloadedEntries.Count > 0)
                    {
                        GlobalData.RogueLikePersistentData.HighScoreEntry xFirst = GlobalData.RogueLikePersistentData.HighScoreEntry.ReadFromSteamLeaderboard(lxCurrentDownloadedEntries[0]);
                        xFirst.CreateDisplay();
                        ShopMenu.CinemaMenu.CinemaMenuEntry xCinemaEntry = new ShopMenu.CinemaMenu.CinemaMenuEntry(xFirst);
                        SteamworksMan.xSteamData.callRemoteFileDownloaded.Set(SteamRemoteStorage.UGCDownload(new UGCHandle_t(xCinemaEntry.iSteamReplayUGCHandle), 100u));
                        Program.game.xShopMenu.xCinemaMenu.bWaitingForEntryDownload = true;
                        Program.game.xShopMenu.xCinemaMenu.bDownloadingEntryForFavorite = false;
                        return;
                    }
                }

                if (bIsReplayBoard)
                {
                    if (!Program.game.xShopMenu.xCinemaMenu.bFetchingOnlineReplays)
                    {
                        return;
                    }
                    // Fewer than 18 entries in a download marks the end of the board, so the
                    // cinema requests no more.
                    if (lxCurrentDownloadedEntries.Count < 18)
                    {
                        Program.game.xShopMenu.xCinemaMenu.bEndOfLeaderboardReached = true;
                    }

                    // Entries go to the public or friends list depending on the open cinema tab.
                    // For any other menu the download is dropped, and bFetchingOnlineReplays stays
                    // true.
                    List<ShopMenu.CinemaMenu.CinemaMenuEntry> lxTarget = null;
                    if (Program.game.xShopMenu.enCurrentMenu == ShopMenu.ShopType.Cinema_Public)
                    {
                        lxTarget = Program.game.xShopMenu.xCinemaMenu.lxPublic;
                    }
                    else if (Program.game.xShopMenu.enCurrentMenu == ShopMenu.ShopType.Cinema_Friends)
                    {
                        lxTarget = Program.game.xShopMenu.xCinemaMenu.lxFriends;
                    }
                    else
                    {
                        return;
                    }

                    for (int i = 0; i < lxCurrentDownloadedEntries.Count; i++)
                    {
                        // Entries with a score of 0 are not listed, and they also mark the end of
                        // the board.
                        if (lxCurrentDownloadedEntries[i].iScore == 0)
                        {
                            Program.game.xShopMenu.xCinemaMenu.bEndOfLeaderboardReached = true;
                        }
                        else
                        {
                            GlobalData.RogueLikePersistentData.HighScoreEntry xReplayEntry = GlobalData.RogueLikePersistentData.HighScoreEntry.ReadFromSteamLeaderboard(lxCurrentDownloadedEntries[i]);
                            xReplayEntry.CreateDisplay();
                            lxTarget.Add(new ShopMenu.CinemaMenu.CinemaMenuEntry(xReplayEntry));
                        }
                    }
                    Program.game.xShopMenu.xCinemaMenu.bFetchingOnlineReplays = false;
                    Program.game.xRenderMaster.AddToPrerenderQueue(Program.game.xShopMenu.xCinemaMenu.delPreRender);
                    return;
                }

                // Old prerender targets are disposed before the lists are cleared; clearing first
                // would drop their render targets without freeing them.
                iUsedRankOffsetForCurrentGroup = iRankOffset;
                for (int i = 0; i < Program.game.xGlobalData.xMainMenuData.lxHighScoreEntriesToPrerender.Count; i++)
                {
                    Program.game.xGlobalData.xMainMenuData.lxHighScoreEntriesToPrerender[i].xDisplay.rt2dPreRender.Dispose();
                }
                Program.game.xGlobalData.xMainMenuData.lxHighScoreEntriesToPrerender.Clear();
                Program.game.xGlobalData.xMainMenuData.lxCurrentHighScorePages.Clear();

                // The player count comes from the board name. Any name without "1p", "2p" or "3p"
                // counts as 4 players.
                int iPlayers;
                if (sName.Contains("1p"))
                {
                    iPlayers = 1;
                }
                else if (sName.Contains("2p"))
                {
                    iPlayers = 2;
                }
                else if (sName.Contains("3p"))
                {
                    iPlayers = 3;
                }
                else
                {
                    iPlayers = 4;
                }

                // Each pass of this loop builds one page. For a friends-only board, the first page
                // takes 3 entries. A page whose first entry has rank 1 takes 3 podium slots for 1
                // or 3 players, or 2 for 2 or 4 players. For 4 players, the page after the podium
                // takes 2 more slots. Other pages take up to 7 entries.
                GlobalData.RogueLikePersistentData.HighScoreEntry xTopEntry = null;
                int iIndex = 0;
                while (iIndex < lxCurrentDownloadedEntries.Count)
                {
                    bool bIsRegularPage = false;
                    List<GlobalData.RogueLikePersistentData.HighScoreEntry> lxPageEntries = new List<GlobalData.RogueLikePersistentData.HighScoreEntry>();
                    if (Program.game.xGlobalData.xMainMenuData.enLeaderboardType == GlobalData.MainMenu.LeaderboardType.FriendsOnly && iIndex == 0)
                    {
                        int iSlots = 3;
                        for (int j = 0; j < iSlots; j++)
                        {
                            if (iIndex < lxCurrentDownloadedEntries.Count)
                            {
                                GlobalData.RogueLikePersistentData.HighScoreEntry xNew;
                                try
                                {
                                    // A read failure skips that entry, but the index has already
                                    // advanced, so one bad entry costs a slot rather than stopping
                                    // the page.
                                    xNew = GlobalData.RogueLikePersistentData.HighScoreEntry.ReadFromSteamLeaderboard(lxCurrentDownloadedEntries[iIndex++]);
                                }
                                catch
                                {
                                    continue;
                                }
                                lxPageEntries.Add(xNew);
                                // Later entries that share the first entry's shortened seed take
                                // the first entry's score.
                                if (lxPageEntries.Count > 1 && xNew.xMetaData.ui16ShortenedSeed == lxPageEntries[0].xMetaData.ui16ShortenedSeed)
                                {
                                    xNew.iScore = lxPageEntries[0].iScore;
                                }
                                lxPageEntries[lxPageEntries.Count - 1].CreateDisplay();
                                if (j == 0)
                                {
                                    // The first friends entry gets text style 0 and the others
                                    // style 1.
                                    lxPageEntries[lxPageEntries.Count - 1].StylizeTexts(0);
                                }
                                else
                                {
                                    lxPageEntries[lxPageEntries.Count - 1].StylizeTexts(1);
                                }
                                Program.game.xGlobalData.xMainMenuData.lxHighScoreEntriesToPrerender.Add(lxPageEntries[lxPageEntries.Count - 1]);
                            }
                        }
                        Program.game.xGlobalData.xMainMenuData.lxCurrentHighScorePages.Add(new GlobalData.MainMenu.HighScorePage(lxPageEntries));
                    }
                    else
                    {
                        if (lxCurrentDownloadedEntries[iIndex].iRank == 1)
                        {
                            int iTopSlots = 3;
                            if (iPlayers == 2 || iPlayers == 4)
                            {
                                iTopSlots = 2;
                            }
                            for (int j = 0; j < iTopSlots; j++)
                            {
                                if (iIndex < lxCurrentDownloadedEntries.Count)
                                {
                                    GlobalData.RogueLikePersistentData.HighScoreEntry xNew;
                                    try
                                    {
                                        xNew = GlobalData.RogueLikePersistentData.HighScoreEntry.ReadFromSteamLeaderboard(lxCurrentDownloadedEntries[iIndex++]);
                                    }
                                    catch
                                    {
                                        continue;
                                    }
                                    lxPageEntries.Add(xNew);
                                    // Any entry that shares the top entry's shortened seed takes
                                    // the top entry's score.
                                    if (xTopEntry != null && xNew.xMetaData.ui16ShortenedSeed == xTopEntry.xMetaData.ui16ShortenedSeed)
                                    {
                                        xNew.iScore = xTopEntry.iScore;
                                    }
                                    if (j == 0)
                                    {
                                        xTopEntry = xNew;
                                    }
                                    // In multiplayer, a podium slot whose seed differs from the
                                    // top entry's is shown as an "Anonymous" copy of the top
                                    // entry's floor and score. iIndex is stepped back so that
                                    // entry is read again for a later slot. For example, on 2
                                    // players with seeds A then B, slot 2 becomes the placeholder,
                                    // and entry B starts the next page.
                                    if (iPlayers == 1 || xTopEntry == null || xNew.xMetaData.ui16ShortenedSeed == xTopEntry.xMetaData.ui16ShortenedSeed)
                                    {
                                        lxPageEntries[lxPageEntries.Count - 1].CreateDisplay();
                                        if (iPlayers == 1)
                                        {
                                            // In 1-player podiums the style index follows
                                            // placement, so placements 1, 2 and 3 use styles 0, 1
                                            // and 2.
                                            lxPageEntries[lxPageEntries.Count - 1].StylizeTexts(lxPageEntries[lxPageEntries.Count - 1].iPlacement - 1);
                                        }
                                        else
                                        {
                                            lxPageEntries[lxPageEntries.Count - 1].StylizeTexts(0);
                                        }
                                        Program.game.xGlobalData.xMainMenuData.lxHighScoreEntriesToPrerender.Add(lxPageEntries[lxPageEntries.Count - 1]);
                                    }
                                    else
                                    {
                                        xNew.sCharacterName = "Anonymous";
                                        xNew.iFloorProgress = xTopEntry.iFloorProgress;
                                        xNew.iScore = xTopEntry.iScore;
                                        xNew.byFriendOrLocal = 100;
                                        xNew.StylizeTexts(xNew.iPlacement - 1);
                                        iIndex--;
                                    }
                                }
                            }
                        }
                        else if (iPlayers == 4 && Program.game.xGlobalData.xMainMenuData.lxCurrentHighScorePages.Count == 1)
                        {
                            for (int j = 0; j < 2; j++)
                            {
                                if (iIndex < lxCurrentDownloadedEntries.Count)
                                {
                                    GlobalData.RogueLikePersistentData.HighScoreEntry xNew;
                                    try
                                    {
                                        xNew = GlobalData.RogueLikePersistentData.HighScoreEntry.ReadFromSteamLeaderboard(lxCurrentDownloadedEntries[iIndex++]);
                                    }
                                    catch
                                    {
                                        continue;
                                    }
                                    lxPageEntries.Add(xNew);
                                    if (xTopEntry != null && xNew.xMetaData.ui16ShortenedSeed == xTopEntry.xMetaData.ui16ShortenedSeed)
                                    {
                                        xNew.iScore = xTopEntry.iScore;
                                    }
                                    if (xTopEntry == null || xNew.xMetaData.ui16ShortenedSeed == xTopEntry.xMetaData.ui16ShortenedSeed)
                                    {
                                        lxPageEntries[lxPageEntries.Count - 1].CreateDisplay();
                                        lxPageEntries[lxPageEntries.Count - 1].StylizeTexts(0);
                                        Program.game.xGlobalData.xMainMenuData.lxHighScoreEntriesToPrerender.Add(lxPageEntries[lxPageEntries.Count - 1]);
                                    }
                                    else
                                    {
                                        xNew.sCharacterName = "Anonymous";
                                        xNew.iFloorProgress = xTopEntry.iFloorProgress;
                                        xNew.iScore = xTopEntry.iScore;
                                        xNew.iPlacement = 3 + j;
                                        xNew.byFriendOrLocal = 100;
                                        xNew.StylizeTexts(xNew.iPlacement - 1);
                                        iIndex--;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Regular pages get no CreateDisplay or StylizeTexts here and are not
                            // queued for prerendering.
                            bIsRegularPage = true;
                            for (int j = 0; j < 7; j++)
                            {
                                if (iIndex < lxCurrentDownloadedEntries.Count)
                                {
                                    GlobalData.RogueLikePersistentData.HighScoreEntry xNew;
                                    try
                                    {
                                        xNew = GlobalData.RogueLikePersistentData.HighScoreEntry.ReadFromSteamLeaderboard(lxCurrentDownloadedEntries[iIndex++]);
                                    }
                                    catch
                                    {
                                        continue;
                                    }
                                    lxPageEntries.Add(xNew);
                                }
                            }
                        }

                        GlobalData.MainMenu.HighScorePage xPage = new GlobalData.MainMenu.HighScorePage(lxPageEntries);
                        bool bAddPage = true;
                        // A regular page with fewer than 7 entries is dropped unless the last
                        // downloaded raw rank equals the board's total, so only the board's final
                        // page may be short. For example, with 100 entries in total and a last
                        // rank of 95, a 5-entry page is dropped.
                        if (bIsRegularPage && iLastRank != iTotalEntries && xPage.lxEntries.Count < 7)
                        {
                            bAddPage = false;
                        }
                        if (bAddPage)
                        {
                            Program.game.xGlobalData.xMainMenuData.lxCurrentHighScorePages.Add(xPage);
                        }
                    }
                }
                Program.game._Menu_Highscore_NewScoresDownloaded();
            }

            /// <summary>
            /// Uploads to "multiplayercheating" and "bannedusers" return before any arcade or
            /// replay state changes. Any other result ends the arcade upload wait. Only a
            /// successful upload that changed the score sets state 2, which lets Update attach the
            /// replay.
            /// </summary>
            public void OnLeaderboardScoreUploaded(LeaderboardScoreUploaded_t pCallback, bool bIOFailure)
            {
                string sName = SteamUserStats.GetLeaderboardName(pCallback.m_hSteamLeaderboard);
                if (sName == "multiplayercheating" || sName == "bannedusers")
                {
                    return;
                }
                Program.game.xStateMaster.xGameOverControl.bUploadingSteamScoreInArcade = false;
                Program.game.xStateMaster.xGameOverControl.bArcadeScoreUploaded = true;
                if (pCallback.m_bSuccess == 1 && pCallback.m_bScoreChanged == 1)
                {
                    dsiCurrentUserScore[sName] = pCallback.m_nScore;
                    byReplayUploadState = 2;
                }
            }

            /// <summary>
            /// This handles only the friends and public replay boards and ignores failed uploads.
            /// With a handle ready, it attaches at once and sets 10 (friends) or 12 (public).
            /// Otherwise it sets 9 or 11 and waits.
            /// </summary>
            public void OnReplayOnlyScoreUploaded(LeaderboardScoreUploaded_t pCallback, bool bIOFailure)
            {
                string sName = SteamUserStats.GetLeaderboardName(pCallback.m_hSteamLeaderboard);
                string sFriendsBoard = "replays_friends" + sLeaderboardVersion;
                string sPublicBoard = "replays_public" + sLeaderboardVersion;
                if (sName != sFriendsBoard && sName != sPublicBoard)
                {
                    return;
                }
                if (pCallback.m_bSuccess == 1)
                {
                    dsiCurrentUserScore[sName] = pCallback.m_nScore;
                    if (iReplayUGCHandle != 0)
                    {
                        SteamworksMan.xSteamData.callLeaderboardUGCSet.Set(SteamUserStats.AttachLeaderboardUGC(pCallback.m_hSteamLeaderboard, new UGCHandle_t(iReplayUGCHandle)));
                        if (sName == sFriendsBoard)
                        {
                            byReplayUploadState = 10;
                        }
                        else if (sName == sPublicBoard)
                        {
                            byReplayUploadState = 12;
                        }
                        if (CAS.DebugAssert(true))
                        {
                            CAS.AddChatMessage("UGC was attached to " + sName + "! Attempting to upload...");
                        }
                    }
                    else
                    {
                        if (sName == sFriendsBoard)
                        {
                            byReplayUploadState = 9;
                        }
                        else if (sName == sPublicBoard)
                        {
                            byReplayUploadState = 11;
                        }
                        if (CAS.DebugAssert(true))
                        {
                            CAS.AddChatMessage("Score uploaded to " + sName + ", but UGC not yet ready! Waiting...");
                        }
                    }
                }
            }

            /// <summary>
            /// A lookup whose name comes back null or empty is not stored, but the counter still
            /// advances, so one missing board does not stall the rest. The last name does not set
            /// the search flag again.
            /// </summary>
            public void OnLeaderboardFoundResult(LeaderboardFindResult_t pCallback, bool bIOFailure)
            {
                string sName = SteamUserStats.GetLeaderboardName(pCallback.m_hSteamLeaderboard);
                if (sName != null && sName != "")
                {
                    dsxLeaderboards[sName] = pCallback.m_hSteamLeaderboard;
                }
                iLeaderboardsFound++;
                if (iLeaderboardsFound < lsLeaderboardsToLoad.Count)
                {
                    bSearchForNextLeaderboard = true;
                }
            }

            /// <summary>
            /// After a successful write, the fixed replay file name is shared. The share result in
            /// OnRemoteFileShareResult produces the UGC handle that the attach steps need.
            /// </summary>
            public void OnRemoteStorageFileWriteAsyncComplete(RemoteStorageFileWriteAsyncComplete_t pCallback, bool bIOFailure)
            {
                if (CAS.DebugAssert(true))
                {
                    CAS.AddChatMessage("File write complete: " + pCallback.m_eResult);
                }
                if (pCallback.m_eResult == EResult.k_EResultOK || pCallback.m_eResult == EResult.k_EResultAdministratorOK)
                {
                    if (CAS.DebugAssert(true))
                    {
                        CAS.AddChatMessage("Attempting share...");
                    }
                    SteamworksMan.xSteamData.callFileShareResult.Set(SteamRemoteStorage.FileShare("SoGTmpRepUpload.are"));
                }
            }

            public void OnRemoteFileShareResult(RemoteStorageFileShareResult_t pCallback, bool bIOFailure)
            {
                if (CAS.DebugAssert(true))
                {
                    CAS.AddChatMessage("File shared: " + pCallback.m_eResult);
                }
                if (pCallback.m_eResult == EResult.k_EResultOK || pCallback.m_eResult == EResult.k_EResultAdministratorOK)
                {
                    // Only files containing ".are" make the replay handle ready; other shared
                    // files change nothing.
                    if (pCallback.m_rgchFilename.Contains(".are"))
                    {
                        bReplayHandleReady = true;
                        iReplayUGCHandle = pCallback.m_hFile.m_UGCHandle;
                        if (CAS.DebugAssert(true))
                        {
                            CAS.AddChatMessage("Highscore attachment ready for upload!");
                        }
                    }
                }
            }

            /// <summary>
            /// The download state changes only for the file the translation menu is subscribing to:
            /// 2 on success, -1 on failure.
            /// </summary>
            public void OnSubscribeUGCResult(RemoteStorageSubscribePublishedFileResult_t pCallback, bool bIOFailure)
            {
                if (Program.game.xGlobalData.xMainMenuData.xTranslationMenu.xQueryToSubscribeTo != null && Program.game.xGlobalData.xMainMenuData.xTranslationMenu.xQueryToSubscribeTo.iFileID == pCallback.m_nPublishedFileId.m_PublishedFileId)
                {
                    if (pCallback.m_eResult == EResult.k_EResultOK)
                    {
                        Program.game.xGlobalData.xMainMenuData.xTranslationMenu.iTranslationDownloadState = 2;
                    }
                    else
                    {
                        Program.game.xGlobalData.xMainMenuData.xTranslationMenu.iTranslationDownloadState = -1;
                    }
                }
                if (CAS.DebugAssert(true))
                {
                    CAS.AddChatMessage("Subscribed: " + pCallback.m_eResult);
                }
            }

            /// <summary>
            /// The menu resets only when the unsubscribed file is the one it tracks and the result
            /// is OK. The file is then removed from lxSubscribedList whatever the result. Any
            /// dialogue overrides loaded from it are dropped too, and the game reverts to English
            /// if one of them was the active language.
            /// </summary>
            public void OnUnsubscribeUGCResult(RemoteStorageUnsubscribePublishedFileResult_t pCallback, bool bIOFailure)
            {
                if (Program.game.xGlobalData.xMainMenuData.xTranslationMenu.xQueryToSubscribeTo != null && Program.game.xGlobalData.xMainMenuData.xTranslationMenu.xQueryToSubscribeTo.iFileID == pCallback.m_nPublishedFileId.m_PublishedFileId && pCallback.m_eResult == EResult.k_EResultOK)
                {
                    Program.game.xGlobalData.xMainMenuData.xTranslationMenu.iTranslationDownloadState = 0;
                    Program.game.xGlobalData.xMainMenuData.iVoteForTranslationPopup = 61;
                }
                for (int i = 0; i < lxSubscribedList.Count; i++)
                {
                    if (lxSubscribedList[i].m_PublishedFileId == pCallback.m_nPublishedFileId.m_PublishedFileId)
                    {
                        for (int j = 0; j < Program.game.lxOverridableDialogues_List.Count; j++)
                        {
                            if (Program.game.lxOverridableDialogues_List[j].iUGCHandle == pCallback.m_nPublishedFileId.m_PublishedFileId)
                            {
                                if (Program.game.lxOverridableDialogues_List[j].sFolderPath == Program.game.xOptions.sLanguagePath)
                                {
                                    Program.game._Menu_Options_Localization_RevertToEnglish();
                                }
                                // The j-- and, below, i-- keep the loops from skipping the element
                                // that moves into the removed slot.
                                Program.game.lxOverridableDialogues_List.RemoveAt(j--);
                                // The language index is lowered once per removed override but
                                // never below 0.
                                if (Program.game.xGlobalData.xMainMenuData.iLanguageIndex != 0)
                                {
                                    Program.game.xGlobalData.xMainMenuData.iLanguageIndex--;
                                }
                            }
                        }
                        // The counter is lowered with the list so that indices Update has not yet
                        // requested stay aligned.
                        iSubscribedItemCounter--;
                        lxSubscribedList.RemoveAt(i--);
                    }
                }
            }

            public void OnRequestUGCDetailsResult(SteamUGCRequestUGCDetailsResult_t pCallback, bool bIOFailure)
            {
                // The waiting flag is cleared before any early return, so Update moves on to the
                // next item even when this one has no install folder.
                bWaitingForSubscriptionInfo = false;
                ulong iSizeOnDisk;
                string sFolder;
                uint iFolderSize = 260;
                uint iTimeStamp;
                SteamUGC.GetItemInstallInfo(pCallback.m_details.m_nPublishedFileId, out iSizeOnDisk, out sFolder, iFolderSize, out iTimeStamp);
                if (sFolder == null)
                {
                    return;
                }
                Program.game._Menu_Options_Localization_AddEntry(sFolder);
                // The folder is queued for an automatic language switch only when no auto-load
                // language is set, no switch is pending, and the folder has not been seen before.
                if (Program.game.xOptions.sAutoLoadLanguage == "" && !Program.game.xGlobalData.hsTranslationsAwareOf.Contains(sFolder) && Program.game.xGlobalData.xMainMenuData.sAutoSwitchToTranslation == "")
                {
                    Program.game.xGlobalData.xMainMenuData.sAutoSwitchToTranslation = sFolder;
                }
                Program.game.xGlobalData.hsTranslationsAwareOf.Add(sFolder);
                // When this is the translation the menu is subscribing to, the language switches
                // now and the three systems below are initialised again. The menu then returns to
                // Options with its download state reset.
                if (Program.game.xGlobalData.xMainMenuData.xTranslationMenu.xQueryToSubscribeTo != null && Program.game.xGlobalData.xMainMenuData.xTranslationMenu.xQueryToSubscribeTo.iFileID == pCallback.m_details.m_nPublishedFileId.m_PublishedFileId)
                {
                    Program.game._Menu_Options_Localization_ChangeLanguage(sFolder);
                    Crafting.CraftSystem.InitCraftSystem();
                    EnemyCodex.Init();
                    Trophies.Init(Program.game.Content);
                    Program.game.xGlobalData.xMainMenuData.xTranslationMenu.iTranslationDownloadState = 0;
                    Program.game.xGlobalData.xMainMenuData.xTranslationMenu.iTranslationDownloadProgress = 0;
                    Program.game.xGlobalData.xMainMenuData.xTranslationMenu.enCurrentGroup = GlobalData.MainMenu.TranslationsMenu.CurrentGroup.InTranslations;
                    Program.game.xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.Options);
                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Confirmed");
                    Program.game.xGlobalData.xMainMenuData.xTranslationMenu.bCurrentlySubscribing = false;
                }
            }

            public void OnSubmitItemResult(SubmitItemUpdateResult_t pCallback, bool bIOFailure)
            {
                if (CAS.DebugAssert(true))
                {
                    CAS.AddChatMessage("Updated file: " + pCallback.m_eResult);
                }
            }

            public void OnCreateItemResult(CreateItemResult_t pCallback, bool bIOFailure)
            {
                if (pCallback.m_eResult == EResult.k_EResultOK)
                {
                    // The new file ID is stored only on success; the debug line reports the result
                    // and whether the Workshop agreement is already accepted.
                    Program.game.xDebugSteamFileID = pCallback.m_nPublishedFileId;
                }
                if (CAS.DebugAssert(true))
                {
                    CAS.AddChatMessage("Created file: " + pCallback.m_eResult + " Workshop EULA: " + !pCallback.m_bUserNeedsToAcceptWorkshopLegalAgreement);
                }
            }

            public void OnItemInstalled(ItemInstalled_t pCallback)
            {
                // For the tracked translation, the download state becomes 4 and the file joins
                // lxSubscribedList. The longer list makes Update request its details, which leads
                // to OnRequestUGCDetailsResult.
                if (Program.game.xGlobalData.xMainMenuData.xTranslationMenu.xQueryToSubscribeTo != null && pCallback.m_nPublishedFileId.m_PublishedFileId == Program.game.xGlobalData.xMainMenuData.xTranslationMenu.xQueryToSubscribeTo.iFileID)
                {
                    Program.game.xGlobalData.xMainMenuData.xTranslationMenu.iTranslationDownloadState = 4;
                    lxSubscribedList.Add(pCallback.m_nPublishedFileId);
                }
                if (CAS.DebugAssert(true))
                {
                    CAS.AddChatMessage("Installed file: " + pCallback.m_nPublishedFileId);
                }
            }

            /// <summary>
            /// Accepting a rich-presence invite sends a single type-0 byte to the friend. The host
            /// answers it in ParseSteamNetMessage, and this client waits in ClientTryingToConnect
            /// with its timer reset.
            /// </summary>
            public void OnRichPresenceJoinRequested(GameRichPresenceJoinRequested_t pCallback)
            {
                if (CAS.NetworkType != NetworkType.Steam)
                {
                    return;
                }
                Program.game.dsiDebugInts["steamnet"] = 101;
                OutMessage outMsg = Program.game._Network_CreateMessage();
                outMsg.Write((byte)0);
                Program.game._Network_SteamDirectSend(outMsg, pCallback.m_steamIDFriend);
                Program.game.xNetworkInfo.enNetworkState = NetworkHelperInterface.NetworkState.ClientTryingToConnect;
                Program.game.xNetworkInfo.xClientHelper.bSteamClientConnectingViaInvite = true;
                Program.game.xNetworkInfo.xClientHelper.iSteamClientConnectingViaInvite_FadeTimer = 1;
                Program.game.xGlobalData.xMainMenuData.bSteamClientConnect_Connecting = true;
                Program.game.xNetworkInfo.fConnectionTimer = 0f;
            }

            /// <summary>
            /// IDs on the auto-accept list are accepted at once. Any other request is recorded as
            /// pending. A server accepts friends when the option allows it, and a client accepts
            /// friends only when bFriendOfServer is set. Requests that are not accepted wait for a
            /// matching type-3 message.
            /// </summary>
            public void OnP2PSessionRequest(P2PSessionRequest_t pCallback)
            {
                if (!Program.game.xNetworkInfo.liAutoAcceptSteamID.Contains(pCallback.m_steamIDRemote.m_SteamID))
                {
                    bP2PRequested = true;
                    xP2PRequested = pCallback.m_steamIDRemote;
                    if (CAS.DebugAssert(true))
                    {
                        CAS.AddChatMessage("Someone wants to connect. SteamID: " + pCallback.m_steamIDRemote);
                    }
                    EFriendRelationship xRelationship = SteamFriends.GetFriendRelationship(pCallback.m_steamIDRemote);
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        if (Program.game.xOptions.bAllowFriendsToJoinSteamGame && xRelationship == EFriendRelationship.k_EFriendRelationshipFriend)
                        {
                            if (CAS.DebugAssert(true))
                            {
                                CAS.AddChatMessage("It was a friend!");
                            }
                            SteamNetworking.AcceptP2PSessionWithUser(pCallback.m_steamIDRemote);
                        }
                    }
                    else if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client && Program.game.xNetworkInfo.xClientHelper.bFriendOfServer && xRelationship == EFriendRelationship.k_EFriendRelationshipFriend)
                    {
                        if (CAS.DebugAssert(true))
                        {
                            CAS.AddChatMessage("It was a friend!");
                        }
                        SteamNetworking.AcceptP2PSessionWithUser(pCallback.m_steamIDRemote);
                    }
                }
                else
                {
                    SteamNetworking.AcceptP2PSessionWithUser(pCallback.m_steamIDRemote);
                    if (CAS.DebugAssert(true))
                    {
                        CAS.AddChatMessage("Auto-accepted session with SteamID: " + pCallback.m_steamIDRemote);
                    }
                }
            }

            public void OnP2PSessionConnectFail(P2PSessionConnectFail_t pCallback)
            {
                if (CAS.DebugAssert(true))
                {
                    CAS.AddChatMessage("Connection failed! Reason: " + pCallback.m_eP2PSessionError);
                }
            }

            public void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
            {
                // bSteamOverlayUp follows Steam's active flag: 1 sets it, and any other value
                // clears it.
                if (pCallback.m_bActive == 1)
                {
                    Program.game.xGlobalData.xMainMenuData.bSteamOverlayUp = true;
                    return;
                }
                Program.game.xGlobalData.xMainMenuData.bSteamOverlayUp = false;
            }

            public void OnGamepadInputDismissed(GamepadTextInputDismissed_t pCallback)
            {
                // Cancelled input is ignored. The length + 1 leaves room for the string
                // terminator, and a failed read leaves all inputs unchanged.
                if (!pCallback.m_bSubmitted)
                {
                    return;
                }
                uint iLength = SteamUtils.GetEnteredGamepadTextLength();
                if (!SteamUtils.GetEnteredGamepadTextInput(out sLastControllerInput, iLength + 1u))
                {
                    return;
                }
                // The text goes to every active input. LobbyChat and ChatWindow also send it at
                // once.
                foreach (KeyValuePair<string, TextInput> kvp in Program.game.xTextInputMaster.lxActiveInputs)
                {
                    if (kvp.Value.bIsActive)
                    {
                        kvp.Value.sInput = sLastControllerInput;
                        if (kvp.Key == "LobbyChat")
                        {
                            Program.game.xGlobalData.xMainMenuData.bAutoSendLobbyChatMessage = true;
                        }
                        else if (kvp.Key == "ChatWindow")
                        {
                            Program.game.xNetworkInfo.xChatWindow.bAutoPostMessage = true;
                        }
                    }
                }
            }

            /// <summary>
            /// The IDs are ordered by status: looking to play, online, looking to trade, away,
            /// snooze, busy. With bOnlineOnly false, friends in any other state, including offline,
            /// follow in list order; with it true, they are left out. For example, with Busy A,
            /// Online B and Offline C and the flag false, the order is B, A, C.
            /// </summary>
            public List<CSteamID> GetFriendsAsCSteamIDList(bool bOnlineOnly = true)
            {
                List<SteamFriend> lxOnline = new List<SteamFriend>();
                for (int i = 0; i < lxFriends.Count; i++)
                {
                    if (!bOnlineOnly || lxFriends[i].enFriendState != EPersonaState.k_EPersonaStateOffline)
                    {
                        lxOnline.Add(lxFriends[i]);
                    }
                }

                List<CSteamID> lxReturn = new List<CSteamID>();
                for (int i = 0; i < 6; i++)
                {
                    EPersonaState enState = EPersonaState.k_EPersonaStateLookingToPlay;
                    if (i == 1)
                    {
                        enState = EPersonaState.k_EPersonaStateOnline;
                    }
                    else if (i == 2)
                    {
                        enState = EPersonaState.k_EPersonaStateLookingToTrade;
                    }
                    else if (i == 3)
                    {
                        enState = EPersonaState.k_EPersonaStateAway;
                    }
                    else if (i == 4)
                    {
                        enState = EPersonaState.k_EPersonaStateSnooze;
                    }
                    else if (i == 5)
                    {
                        enState = EPersonaState.k_EPersonaStateBusy;
                    }
                    for (int j = 0; j < lxOnline.Count; j++)
                    {
                        if (lxOnline[j].enFriendState == enState)
                        {
                            lxReturn.Add(lxOnline[j].xSteamID);
                            // The j-- keeps the next friend from being skipped after the removal.
                            lxOnline.RemoveAt(j--);
                        }
                    }
                }
                if (!bOnlineOnly)
                {
                    for (int j = 0; j < lxOnline.Count; j++)
                    {
                        lxReturn.Add(lxOnline[j].xSteamID);
                    }
                }
                return lxReturn;
            }

            /// <summary>
            /// The list is rebuilt from immediate friends only, so entries already in lxFriends
            /// keep their state until this runs again.
            /// </summary>
            public void UpdateFriends()
            {
                lxFriends.Clear();
                int iCount = SteamFriends.GetFriendCount(EFriendFlags.k_EFriendFlagImmediate);
                for (int i = 0; i < iCount; i++)
                {
                    CSteamID xFriendID = SteamFriends.GetFriendByIndex(i, EFriendFlags.k_EFriendFlagImmediate);
                    string sName = SteamFriends.GetFriendPersonaName(xFriendID);
                    EPersonaState enState = SteamFriends.GetFriendPersonaState(xFriendID);
                    lxFriends.Add(new SteamFriend(xFriendID, sName, enState));
                }
            }

            /// <summary>
            /// This resets the counter and requests the first name. Each result then triggers the
            /// next name through bSearchForNextLeaderboard, so SetupCallbacks must already have
            /// run.
            /// </summary>
            public void FindLeaderboards()
            {
                iLeaderboardsFound = 0;
                callLeaderboardFindResult.Set(SteamUserStats.FindLeaderboard(lsLeaderboardsToLoad[0]));
            }

            public List<SteamFriend> GetOnlineFriends()
            {
                List<SteamFriend> lxReturn = new List<SteamFriend>();
                foreach (SteamFriend xFriend in lxFriends)
                {
                    if (xFriend.enFriendState != EPersonaState.k_EPersonaStateOffline)
                    {
                        lxReturn.Add(xFriend);
                    }
                }
                return lxReturn;
            }

            /// <summary>
            /// 4096 bytes is 32 × 32 pixels × 4 RGBA bytes. If the image data cannot be read,
            /// nothing is cached, so a later GetDisplayPicture call tries again.
            /// </summary>
            public void LoadSmallAvatar(CSteamID xSteamID, int iID)
            {
                if (litxSteamDisplayPictures.ContainsKey(xSteamID.m_SteamID))
                {
                    return;
                }
                byte[] abyImage = new byte[4096];
                if (SteamUtils.GetImageRGBA(iID, abyImage, abyImage.Length))
                {
                    Texture2D txAvatar = new Texture2D(Program.game.GraphicsDevice, 32, 32);
                    txAvatar.SetData<byte>(abyImage);
                    litxSteamDisplayPictures[xSteamID.m_SteamID] = txAvatar;
                    liSteamDisplayPicturesLoading.Remove(xSteamID.m_SteamID);
                }
            }

            public void OnAvatarImageLoaded(AvatarImageLoaded_t pCallback)
            {
                if (litxSteamDisplayPictures.ContainsKey(pCallback.m_steamID.m_SteamID))
                {
                    return;
                }
                // The buffer is sized as width × height × 4 bytes; a 32 × 32 avatar gives 4096.
                byte[] abyImage = new byte[pCallback.m_iWide * pCallback.m_iTall * 4];
                SteamUtils.GetImageRGBA(pCallback.m_iImage, abyImage, abyImage.Length);
                Texture2D txAvatar = new Texture2D(Program.game.GraphicsDevice, 32, 32);
                txAvatar.SetData<byte>(abyImage);
                litxSteamDisplayPictures[pCallback.m_steamID.m_SteamID] = txAvatar;
                liSteamDisplayPicturesLoading.Remove(pCallback.m_steamID.m_SteamID);
            }

            /// <summary>
            /// This returns the cached texture, or null while none exists. A first call starts the
            /// load when Steam returns an image index other than -1.
            /// </summary>
            public Texture2D GetDisplayPicture(CSteamID xSteamID)
            {
                ulong iID = xSteamID.m_SteamID;
                if (litxSteamDisplayPictures.ContainsKey(iID))
                {
                    return litxSteamDisplayPictures[iID];
                }
                if (!liSteamDisplayPicturesLoading.Contains(iID))
                {
                    int iAvatar = SteamFriends.GetSmallFriendAvatar(xSteamID);
                    if (iAvatar != -1)
                    {
                        LoadSmallAvatar(xSteamID, iAvatar);
                    }
                }
                return null;
            }

            /// <summary>
            /// byFriendOrLocal is 1 for the local user, 2 for a Steam friend, and 0 for anyone
            /// else.
            /// </summary>
            public class ExtendedSteamLeaderboardEntry
            {
                public int[] aiDetails;
                public string sPersonaName;
                public int iScore;
                public int iRank;
                public ulong iSteamID;
                public UGCHandle_t xUGCHandle;
                public byte byFriendOrLocal;

                public ExtendedSteamLeaderboardEntry(string sPersonaName, int iScore, int iRank, CSteamID xSteamID, int[] p_aiDetails)
                {
                    this.sPersonaName = sPersonaName;
                    this.iScore = iScore;
                    this.iRank = iRank;
                    this.aiDetails = p_aiDetails;
                    this.iSteamID = xSteamID.m_SteamID;
                    if (xSteamID.m_SteamID == SteamworksMan.xSteamData.xSteamID.m_SteamID)
                    {
                        this.byFriendOrLocal = 1;
                        return;
                    }
                    EFriendRelationship xRelationship = SteamFriends.GetFriendRelationship(xSteamID);
                    if (xRelationship == EFriendRelationship.k_EFriendRelationshipFriend)
                    {
                        this.byFriendOrLocal = 2;
                    }
                }
            }

            /// <summary>
            /// This is a snapshot taken by UpdateFriends; persona state and name are not refreshed
            /// until the next rebuild.
            /// </summary>
            public class SteamFriend
            {
                public CSteamID xSteamID;
                public string sName;
                public EPersonaState enFriendState;
                public Texture2D txIcon;

                public SteamFriend(CSteamID xSteamID, string sName, EPersonaState enFriendState)
                {
                    this.xSteamID = xSteamID;
                    this.sName = sName;
                    this.enFriendState = enFriendState;
                }
            }
        }
    }
}
