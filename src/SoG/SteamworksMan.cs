/*
 * Connects the game to the Steam client and drives its work through repeated calls to Update. Init
 * starts the Steam API and creates an empty CSteamData, and Update then does the one-time setup
 * once Steam reports it is running. After that, each call pumps Steam callbacks, drains
 * peer-to-peer packets into ParseSteamNetMessage, and issues the next request in several chains:
 * resolving leaderboards, downloading the banned list, a startup cheat check over the 1p–4p
 * boards, fetching Workshop subscription details, and attaching replays. Update only issues a
 * request; the matching CSteamData handler runs inside SteamAPI.RunCallbacks and changes the flags
 * and state numbers that a later Update reads.
 */
using System;
using System.Linq;
using System.Text;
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
        /// Only three Steam UI language codes are renamed; any other value, including null, comes
        /// back unchanged. For example, "koreana" becomes "Korean" while "english" stays "english".
        /// </summary>
        public static string SteamLanguageToRealLanguage(string s)
        {
            if (s == "schinese")
            {
                s = "Simplified Chinese";
            }
            else if (s == "brazilian")
            {
                s = "Portuguese-Brazil";
            }
            else if (s == "koreana")
            {
                s = "Korean";
            }
            return s;
        }

        public static void Init()
        {
            // The app id goes into the process environment before SteamAPI.Init runs, so the API
            // can tell which app it is attaching to.
            Environment.SetEnvironmentVariable("SteamAppId", SOG_APPID.ToString());
            // bUsingSteam records whether Init succeeded; Achieve and Exit make no Steam calls
            // when it is false.
            bUsingSteam = SteamAPI.Init();
            // A fresh data object starts with bLoaded false, so the next Update performs the
            // one-time setup below.
            SteamworksMan.xSteamData = new CSteamData();
            bLookForStartupError = false;
        }
        public static SteamworksMan.CSteamData xSteamData;
        public static SteamAPIWarningMessageHook_t warningDel;

        public static void SteamError(int iError, StringBuilder pchDebugText)
        {
        }

        public static void Update()
        {
            // The one-time setup waits until Steam reports it is running. Until then each Update
            // repeats this check, but it still pumps callbacks and runs the rest of the method.
            if (!xSteamData.bLoaded)
            {
                if (SteamAPI.IsSteamRunning())
                {
                    xSteamData.xSteamID = SteamUser.GetSteamID();
                    xSteamData.sUserDisplayName = SteamFriends.GetPersonaName();
                    SteamUserStats.RequestCurrentStats();
                    // Callbacks must be registered before FindLeaderboards, because that lookup's
                    // result is delivered through callLeaderboardFindResult, which is created in
                    // SetupCallbacks.
                    xSteamData.SetupCallbacks();
                    xSteamData.FindLeaderboards();

                    xSteamData.sSteamUILanguage = SteamUtils.GetSteamUILanguage();
                    // The stored UI language turns "koreana" into lowercase "korean", unlike
                    // SteamLanguageToRealLanguage, which would give "Korean".
                    if (xSteamData.sSteamUILanguage == "koreana")
                    {
                        xSteamData.sSteamUILanguage = "korean";
                    }

                    xSteamData.bLoaded = true;

                    // The |= keeps any earlier true value. If the user is not subscribed to
                    // SOG_APPID, the check at the end of this method closes the game.
                    bTooBigError |= !SteamApps.BIsSubscribedApp(new AppId_t(SOG_APPID));
                    GlobalData.bOwnsPreOrderHatDLC = SteamApps.BIsSubscribedApp(new AppId_t(292050));//292050

                    ulong xID = SteamUser.GetSteamID().m_SteamID;
                    // These fixed Steam IDs turn on debug features in release builds. That flag
                    // also switches off cheater filtering in OnLeaderboardScoreDownloaded.
                    if (xID == 76561197960306161 || xID == 76561197990069472 || xID == 76561199029586451)
                    {
                        Program.game.bUseDebugInRelease = true;
                    }
                }
            }

            // All pending callbacks and call results are dispatched here, so every CSteamData
            // handler runs inside this call and before the state checks below.
            SteamAPI.RunCallbacks();

            if (CAS.NetworkType == NetworkType.Steam)
            {
                uint iSize;
                // Every queued packet on channel 31 is drained in one Update. The size reported by
                // the poll sets the buffer size, and the packet is read from the same channel.
                while (SteamNetworking.IsP2PPacketAvailable(out iSize, 31))
                {
                    CSteamID xRemoteID;
                    byte[] bData = new byte[iSize];
                    uint iBytesRead;
                    if (SteamNetworking.ReadP2PPacket(bData, iSize, out iBytesRead, out xRemoteID, 31))
                    {

                        // ParseSteamNetMessage always reads a type byte first, so empty packets
                        // are never passed to it.
                        if (iSize != 0)
                        {
                            //Convert it to a Lidgren message
                            MemoryStream xStream = new MemoryStream();
                            // Only the bytes actually read are copied. The position is then reset
                            // to 0 so InMessage reads from the start of the packet.
                            xStream.Write(bData, 0, (int)iBytesRead);
                            xStream.Position = 0;
                            InMessage xLidgrenMessage = new InMessage(xStream);
                            // The sender's ID travels with the message so the parser can reply to
                            // the sender or look up that player.
                            xLidgrenMessage.SteamID = xRemoteID;

                            ParseSteamNetMessage(xLidgrenMessage);

                            xLidgrenMessage.Close();
                        }
                    }
                }
            }

            //Handle leaderboards
            if (xSteamData.bSearchForNextLeaderboard)
            {
                // The name at index iLeaderboardsFound is looked up. OnLeaderboardFoundResult
                // increments that index and sets the flag again, so lsLeaderboardsToLoad is
                // resolved one name per round trip, in list order.
                xSteamData.callLeaderboardFindResult.Set(SteamUserStats.FindLeaderboard(xSteamData.lsLeaderboardsToLoad[xSteamData.iLeaderboardsFound]));
                xSteamData.bSearchForNextLeaderboard = false;
            }
            // The flag stays set until "bannedusers" has been resolved, so this request is retried
            // on every Update until the board handle exists.
            if (xSteamData.bSearchForBannedUsers)
            {
                if (xSteamData.dsxLeaderboards.ContainsKey("bannedusers"))
                {
                    // Global ranks 1 to 1000 of "bannedusers" are requested.
                    // OnBannedUsersRetreived fills hiBannedSteamIDs and moves the startup check
                    // from state 0 to 1. Current stats are then requested again.
                    xSteamData.callBannedUsersDownloaded.Set(SteamUserStats.DownloadLeaderboardEntries(xSteamData.dsxLeaderboards["bannedusers"], ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal, 1, 1000));
                    xSteamData.bSearchForBannedUsers = false;

                    SteamUserStats.RequestCurrentStats();
                }
            }

            // Startup cheat check: states 1, 3, 5 and 7 request the banned users' entries on the
            // 1p, 2p, 3p and 4p boards. Each step first moves to the next even state to mark its
            // request as in flight. OnLeaderboardBansRetreived then adds one, which reaches the
            // next odd state. For example, state 3 asks "2p_frontline_06", waits in state 4, and
            // becomes 5 when the result arrives.
            if(xSteamData.iStartupCheatCheckState == 1)
            {
                string sBoard = xSteamData.GetLeaderboardName(1);
                if (xSteamData.dsxLeaderboards.ContainsKey(sBoard))
                {
                    xSteamData.iStartupCheatCheckState = 2;
                    // The banned set is copied into an array for the per-user download. The ranks
                    // that come back are cached so later leaderboard views can skip those entries.
                    CSteamID[] axIDs = new CSteamID[xSteamData.hiBannedSteamIDs.Count];
                    int i = 0;
                    foreach (ulong iSome in xSteamData.hiBannedSteamIDs)
                    {
                        axIDs[i++] = new CSteamID(iSome);
                    }
                    xSteamData.callLeaderboardBanCheckDownloaded.Set(SteamUserStats.DownloadLeaderboardEntriesForUsers(xSteamData.dsxLeaderboards[sBoard], axIDs, axIDs.Length));
                }
            }

            if (xSteamData.iStartupCheatCheckState == 3)
            {
                // This is the same step for the 2-player board. If the board has not been resolved
                // yet, the state stays at 3 and the step is retried on the next Update.
                string sBoard = xSteamData.GetLeaderboardName(2);
                if (xSteamData.dsxLeaderboards.ContainsKey(sBoard))
                {
                    xSteamData.iStartupCheatCheckState = 4;
                    CSteamID[] axIDs = new CSteamID[xSteamData.hiBannedSteamIDs.Count];
                    int i = 0;
                    foreach (ulong iSome in xSteamData.hiBannedSteamIDs)
                    {
                        axIDs[i++] = new CSteamID(iSome);
                    }
                    xSteamData.callLeaderboardBanCheckDownloaded.Set(SteamUserStats.DownloadLeaderboardEntriesForUsers(xSteamData.dsxLeaderboards[sBoard], axIDs, axIDs.Length));
                }
            }

            if (xSteamData.iStartupCheatCheckState == 5)
            {
                // This is the same step for the 3-player board; the state moves 5 to 6 while the
                // request is in flight.
                string sBoard = xSteamData.GetLeaderboardName(3);
                if (xSteamData.dsxLeaderboards.ContainsKey(sBoard))
                {
                    xSteamData.iStartupCheatCheckState = 6;
                    CSteamID[] axIDs = new CSteamID[xSteamData.hiBannedSteamIDs.Count];
                    int i = 0;
                    foreach (ulong iSome in xSteamData.hiBannedSteamIDs)
                    {
                        axIDs[i++] = new CSteamID(iSome);
                    }
                    xSteamData.callLeaderboardBanCheckDownloaded.Set(SteamUserStats.DownloadLeaderboardEntriesForUsers(xSteamData.dsxLeaderboards[sBoard], axIDs, axIDs.Length));
                }
            }

            if (xSteamData.iStartupCheatCheckState == 7)
            {
                // This is the last step, for the 4-player board. When its result arrives the state
                // reaches 9, and no check here handles state 9.
                string sBoard = xSteamData.GetLeaderboardName(4);
                if (xSteamData.dsxLeaderboards.ContainsKey(sBoard))
                {
                    xSteamData.iStartupCheatCheckState = 8;
                    CSteamID[] axIDs = new CSteamID[xSteamData.hiBannedSteamIDs.Count];
                    int i = 0;
                    foreach (ulong iSome in xSteamData.hiBannedSteamIDs)
                    {
                        axIDs[i++] = new CSteamID(iSome);
                    }
                    xSteamData.callLeaderboardBanCheckDownloaded.Set(SteamUserStats.DownloadLeaderboardEntriesForUsers(xSteamData.dsxLeaderboards[sBoard], axIDs, axIDs.Length));
                }
            }

            // The subscription list is read only once. A count above 1000 returns early, which
            // leaves lxSubscribedList empty and skips the rest of this Update; because the flag is
            // already set, the read is not repeated.
            if (!xSteamData.bHasCheckedSubscriptions)
            {
                xSteamData.bHasCheckedSubscriptions = true;
                uint num = SteamUGC.GetNumSubscribedItems();
                if (num > 1000)
                {
                    return;
                }
                PublishedFileId_t[] array = new PublishedFileId_t[num];
                SteamUGC.GetSubscribedItems(array, num);
                xSteamData.lxSubscribedList = array.ToList<PublishedFileId_t>();
            }
            // Details are requested for one subscribed item at a time. OnRequestUGCDetailsResult
            // clears the waiting flag, so a later Update moves on to the next index. The counter
            // also drops in OnUnsubscribeUGCResult when an item leaves the list.
            if (!xSteamData.bWaitingForSubscriptionInfo && xSteamData.lxSubscribedList.Count > xSteamData.iSubscribedItemCounter)
            {
                // This value is passed as the maximum age, in seconds, of cached details that
                // Steam may return instead of fetching new ones.
                uint iOutput = 1000000;
                xSteamData.callRequestUGCDetails.Set(SteamUGC.RequestUGCDetails(xSteamData.lxSubscribedList[xSteamData.iSubscribedItemCounter], iOutput));
                xSteamData.bWaitingForSubscriptionInfo = true;
                xSteamData.iSubscribedItemCounter++;
            }

            // Attaching the replay waits for upload state 2, which OnLeaderboardScoreUploaded sets
            // after a score changes, and for a ready UGC handle from OnRemoteFileShareResult. The
            // attachment always goes to the 1-player board name. The state then becomes 3, and
            // OnLeaderboardUGCSet continues from there.
            if (xSteamData.byReplayUploadState == 2 && xSteamData.bReplayHandleReady)
            {
                string sName = xSteamData.GetLeaderboardName(1);
                if (xSteamData.dsxLeaderboards.ContainsKey(sName))
                {
                    xSteamData.callLeaderboardUGCSet.Set(SteamUserStats.AttachLeaderboardUGC(xSteamData.dsxLeaderboards[sName], new UGCHandle_t(xSteamData.iReplayUGCHandle)));
                    if (CAS.DebugAssert(true))
                    {
                        CAS.AddChatMessage("UGC was attached to " + sName + "! Attempting to upload...");
                    }

                    xSteamData.byReplayUploadState = 3;
                }
            }
            else if (xSteamData.byReplayUploadState == 9 && xSteamData.bReplayHandleReady)
            {
                string sName = "replays_friends" + CSteamData.sLeaderboardVersion;
                if (xSteamData.dsxLeaderboards.ContainsKey(sName))
                {
                    xSteamData.callLeaderboardUGCSet.Set(SteamUserStats.AttachLeaderboardUGC(xSteamData.dsxLeaderboards[sName], new UGCHandle_t(xSteamData.iReplayUGCHandle)));
                    if (CAS.DebugAssert(true))
                    {
                        CAS.AddChatMessage("UGC was attached to " + sName + "! Attempting to upload...");
                    }

                    xSteamData.byReplayUploadState = 10;
                }
            }

            //Add it to the leaderboard if it's not there
            SteamLeaderboard_t hBoard;
            // Once "alldempeeps" has been resolved, a score of 1 is uploaded a single time per
            // session with the keep-best method, so this upload never lowers an existing score.
            if (!xSteamData.bHasAddedUniversalScoreLol && xSteamData.dsxLeaderboards.ContainsKey("alldempeeps"))
            {
                hBoard = xSteamData.dsxLeaderboards["alldempeeps"];
                xSteamData.bHasAddedUniversalScoreLol = true;
                SteamUserStats.UploadLeaderboardScore(hBoard, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, 1, new int[] { }, 0);
            }


            // bTooBigError comes from the ownership check above. Exiting with bExitingFromCrash
            // set marks this as a crash exit.
            if (bTooBigError)
            {
                Program.game.bExitingFromCrash = true;
                Program.game.Exit();
            }
        }
    }
}
