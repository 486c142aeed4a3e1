/*
 * Runs the input logic for two main-menu screens: the roguelike highscore browser and the first
 * steps of multiplayer hosting and joining. The highscore browser keeps its state in
 * xGlobalData.xMainMenuData: a list of downloaded score pages, an integer page offset that moves
 * two pages at a time, and a float view offset that eases toward it. _Menu_Highscore_Interface
 * scrolls within the loaded pages. Past their ends it works out a rank window and calls
 * _Menu_Highscore_FetchScores, which asks Steam for leaderboard entries.
 * _Menu_Highscore_NewScoresDownloaded then places the offsets on the new pages, and
 * _Menu_Highscore_ConstructAroundUserCall builds the window around the local user's rank, retried
 * every 30 frames until that rank arrives. The multiplayer part moves between the root choices and
 * the host password entry, then passes control to other menu levels.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input;
using System.Threading;
using Steamworks;
#endregion



namespace SoG
{
    public partial class Game1
    {
        /// <summary>
        /// Handles highscore input for one frame. It only reacts while no menu transition is
        /// pending and only in roguelike mode. Online scrolling and leaderboard changes need Steam
        /// and finished leaderboard downloads. Because FetchScores clears bLeaderBoardsDownloaded,
        /// input is locked while a request is in flight.
        /// </summary>
        public void _Menu_Highscore_Interface()
        {
            // A non-Null target level means a Transition is already under way, so input is ignored
            // until it ends.
            if (xGlobalData.xMainMenuData.enTargetMenuLevel != GlobalData.MainMenu.MenuLevel.Null)
            {
                return;
            }

            if (xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                if (!bIsDemo)
                {
                    if (SteamworksMan.bUsingSteam && SteamworksMan.xSteamData.bLeaderBoardsDownloaded)
                    {
                        //Download replay?
                        if (bUseDebugInRelease && xInput_Menu.KeyDown(Keys.F11))
                        {
                            // Debug path: while F11 is held, keys 1–3 pick entries 0–2 of the
                            // first loaded page. That index must exist on page 0, or the lookup
                            // below fails.
                            int iSelection = -1;

                            if (xInput_Menu.KeyPressed(Keys.D1))
                            {
                                iSelection = 0;
                            }
                            else if (xInput_Menu.KeyPressed(Keys.D2))
                            {
                                iSelection = 1;
                            }
                            else if (xInput_Menu.KeyPressed(Keys.D3))
                            {
                                iSelection = 2;
                            }

                            if (iSelection >= 0)
                            {
                                // Asks Steam remote storage to download the UGC file stored with
                                // that entry. The result arrives through the
                                // callRemoteFileDownloaded call result, not here.
                                SteamworksMan.xSteamData.callRemoteFileDownloaded.Set(SteamRemoteStorage.UGCDownload(new UGCHandle_t(xGlobalData.xMainMenuData.lxCurrentHighScorePages[0].lxEntries[iSelection].iSteamUGC), 100), null);
                                this.xSoundSystem.PlayInterfaceCue("1HSwing02");
                            }
                        }

                        // These three locals gather this frame's decisions. The fetch and the
                        // refresh happen after all input has been read.
                        bool bFetchHighscoreAroundOffset = false;
                        bool bDirectionalInput = false;
                        int iOffsetedTarget = 0;

                        //Scrolling
                        if (xGlobalData.xMainMenuData.iHighScoreSelection != 0) //while viewing online scores
                        {
                            // Selection 0 is the local board, so page scrolling and board-type
                            // switching only apply to the online boards 1–4.
                            if (xGlobalData.xMainMenuData.lxCurrentHighScorePages.Count > 0)
                            {
                                bool bScrolledRight = false;
                                if (xInput_Menu.Right.bPressed)
                                {
                                    // Scrolling right is allowed while at least two more loaded
                                    // pages lie to the right. For Global and AroundUser boards it
                                    // is also allowed when the last downloaded rank is still below
                                    // the board's total entry count, minus the known banned
                                    // entries before that count. On FriendsOnly only the loaded
                                    // pages count.
                                    if (xGlobalData.xMainMenuData.iHighScoreOffset < xGlobalData.xMainMenuData.lxCurrentHighScorePages.Count - 2 ||
                                        (xGlobalData.xMainMenuData.enLeaderboardType != GlobalData.MainMenu.LeaderboardType.FriendsOnly &&
                                        SteamworksMan.xSteamData.lxCurrentDownloadedEntries[SteamworksMan.xSteamData.lxCurrentDownloadedEntries.Count - 1].iRank <
                                        xGlobalData.xMainMenuData.iTotalEntriesInCurrentLeaderboard - SteamworksMan.xSteamData.GetKnownBannedEntriesBeforeRank(
                                        SteamworksMan.xSteamData.GetLeaderboardName(xGlobalData.xMainMenuData.iHighScoreSelection), xGlobalData.xMainMenuData.iTotalEntriesInCurrentLeaderboard)))
                                    {
                                        bScrolledRight = true;
                                        // The offset always moves by two, because the view shows
                                        // pages in pairs.
                                        xGlobalData.xMainMenuData.iHighScoreOffset += 2;

                                        // Landing on the last page alone is pulled back one step
                                        // so a full pair stays on screen. Example: with 6 pages,
                                        // offset 3 becomes 5 and is pulled back to 4.
                                        if (xGlobalData.xMainMenuData.iHighScoreOffset == xGlobalData.xMainMenuData.lxCurrentHighScorePages.Count - 1)
                                        {
                                            xGlobalData.xMainMenuData.iHighScoreOffset--;
                                        }

                                        this.xSoundSystem.PlayInterfaceCue("1HSwing02");

                                        // The offset only reaches this point when it went past
                                        // every loaded page (example: 4 with 6 pages becomes 6).
                                        // Then more scores must be fetched.
                                        if (xGlobalData.xMainMenuData.iHighScoreOffset >= xGlobalData.xMainMenuData.lxCurrentHighScorePages.Count - 1)
                                        {
                                            // The new window is centred 7 placements past the
                                            // first entry of the last loaded page.
                                            iOffsetedTarget = xGlobalData.xMainMenuData.lxCurrentHighScorePages[xGlobalData.xMainMenuData.lxCurrentHighScorePages.Count - 1].lxEntries[0].iPlacement + 7;
                                            bFetchHighscoreAroundOffset = true;
                                        }
                                    }
                                }
                                // Left is ignored in a frame where right already scrolled, so the
                                // offset moves only once per frame.
                                if (!bScrolledRight && xInput_Menu.Left.bPressed)
                                {
                                    // Global and AroundUser boards can go left while the current
                                    // page does not start at placement 1. FriendsOnly is limited
                                    // to the pages already loaded. The index iHighScoreOffset must
                                    // be valid here.
                                    if ((xGlobalData.xMainMenuData.lxCurrentHighScorePages[xGlobalData.xMainMenuData.iHighScoreOffset].lxEntries[0].iPlacement > 1 &&
                                        xGlobalData.xMainMenuData.enLeaderboardType != GlobalData.MainMenu.LeaderboardType.FriendsOnly) ||
                                        (xGlobalData.xMainMenuData.enLeaderboardType == GlobalData.MainMenu.LeaderboardType.FriendsOnly &&
                                        xGlobalData.xMainMenuData.iHighScoreOffset > 0)
                                        )
                                    {
                                        xGlobalData.xMainMenuData.iHighScoreOffset -= 2;

                                        if (xGlobalData.xMainMenuData.iHighScoreOffset < 0)
                                        {
                                            // If the downloaded block already starts at rank 1, or
                                            // this is the friends list, nothing exists before page
                                            // 0. The offset is clamped there and no fetch is made.
                                            if (SteamworksMan.xSteamData.lxCurrentDownloadedEntries[0].iRank == 1 || xGlobalData.xMainMenuData.enLeaderboardType == GlobalData.MainMenu.LeaderboardType.FriendsOnly)
                                            {
                                                xGlobalData.xMainMenuData.iHighScoreOffset = 0;
                                            }
                                        }

                                        this.xSoundSystem.PlayInterfaceCue("1HSwing02");

                                        if (xGlobalData.xMainMenuData.iHighScoreOffset < 0)
                                        {
                                            // A still-negative offset means the view moved before
                                            // the loaded pages. An offset of -1 steps back 7
                                            // placements; -2 or lower steps back 14.
                                            int iFudge = 7;
                                            if (xGlobalData.xMainMenuData.iHighScoreOffset < -1)
                                            {
                                                iFudge = 14;
                                            }

                                            iOffsetedTarget = xGlobalData.xMainMenuData.lxCurrentHighScorePages[0].lxEntries[0].iPlacement - iFudge; //Awful math.
                                            
                                            // Targets close to the top snap to fixed start ranks
                                            // that depend on the board. Example: board 2 with
                                            // first placement 10 and offset -2 gives 10-14 = -4,
                                            // which snaps to 1. On board 4, a target of 3 or 4
                                            // becomes 3.
                                            if (xGlobalData.xMainMenuData.iHighScoreSelection == 4)
                                            {
                                                if (iOffsetedTarget < 3)
                                                {
                                                    iOffsetedTarget = 1;
                                                }
                                                else if (iOffsetedTarget < 5)
                                                {
                                                    iOffsetedTarget = 3;
                                                }
                                            }
                                            else if (xGlobalData.xMainMenuData.iHighScoreSelection == 1 || xGlobalData.xMainMenuData.iHighScoreSelection == 3)
                                            {
                                                if (iOffsetedTarget < 4)
                                                {
                                                    iOffsetedTarget = 1;
                                                }
                                            }
                                            else
                                            {
                                                if (iOffsetedTarget < 3)
                                                {
                                                    iOffsetedTarget = 1;
                                                }
                                            }
                                            
                                            bFetchHighscoreAroundOffset = true;
                                        }
                                    }
                                }
                            }

                            // R1 cycles the board type Global → GlobalAroundUser → FriendsOnly →
                            // Global, and L1 below cycles the other way. bDirectionalInput makes
                            // the refresh further down reload the board.
                            if (xInput_Menu.R1.bPressed)
                            {
                                bDirectionalInput = true;
                                if (xGlobalData.xMainMenuData.enLeaderboardType == GlobalData.MainMenu.LeaderboardType.Global)
                                {
                                    xGlobalData.xMainMenuData.enLeaderboardType = GlobalData.MainMenu.LeaderboardType.GlobalAroundUser;
                                }
                                else if (xGlobalData.xMainMenuData.enLeaderboardType == GlobalData.MainMenu.LeaderboardType.GlobalAroundUser)
                                {
                                    xGlobalData.xMainMenuData.enLeaderboardType = GlobalData.MainMenu.LeaderboardType.FriendsOnly;
                                }
                                else
                                {
                                    xGlobalData.xMainMenuData.enLeaderboardType = GlobalData.MainMenu.LeaderboardType.Global;
                                }
                            }
                            else if (xInput_Menu.L1.bPressed)
                            {
                                bDirectionalInput = true;
                                if (xGlobalData.xMainMenuData.enLeaderboardType == GlobalData.MainMenu.LeaderboardType.Global)
                                {
                                    xGlobalData.xMainMenuData.enLeaderboardType = GlobalData.MainMenu.LeaderboardType.FriendsOnly;
                                }
                                else if (xGlobalData.xMainMenuData.enLeaderboardType == GlobalData.MainMenu.LeaderboardType.GlobalAroundUser)
                                {
                                    xGlobalData.xMainMenuData.enLeaderboardType = GlobalData.MainMenu.LeaderboardType.Global;
                                }
                                else
                                {
                                    xGlobalData.xMainMenuData.enLeaderboardType = GlobalData.MainMenu.LeaderboardType.GlobalAroundUser;
                                }
                            }
                        }

                        // Up/Down cycle the board selection through 0–4 with wrap-around. This
                        // also works from the local board 0, which lies outside the online-only
                        // block above.
                        if (xInput_Menu.Up.bPressed)
                        {
                            bDirectionalInput = true;
                            xGlobalData.xMainMenuData.iHighScoreSelection--;
                            if (xGlobalData.xMainMenuData.iHighScoreSelection < 0)
                            {
                                xGlobalData.xMainMenuData.iHighScoreSelection = 4;
                            }
                        }
                        else if (xInput_Menu.Down.bPressed)
                        {
                            bDirectionalInput = true;
                            xGlobalData.xMainMenuData.iHighScoreSelection++;
                            if (xGlobalData.xMainMenuData.iHighScoreSelection > 4)
                            {
                                xGlobalData.xMainMenuData.iHighScoreSelection = 0;
                            }
                        }

                        // Builds a window of about 49 ranks on each side of iOffsetedTarget.
                        // Example: target 200 gives a start of 151 and a length of 98.
                        if (bFetchHighscoreAroundOffset)
                        {
                            // iReach is the first rank to request, and iLength is how many entries
                            // follow it.
                            int iReach = iOffsetedTarget - 49; // down
                            int iLength = 98; // up

                            // NewScoresDownloaded uses this rank to find the page that should sit
                            // at the left once the new pages arrive.
                            xGlobalData.xMainMenuData.iLeftMostHighScoreOnSearchStart = iOffsetedTarget;

                            bool bSpecialCase = false;
                            // A window starting below rank 10 is moved to start at rank 1. Its
                            // length then depends on the board: 101 for boards 1 and 3, 100 for
                            // board 2, 102 otherwise.
                            if (iReach < 10)
                            {
                                iReach = 1;
                                bSpecialCase = true;
                            }

                            if (bSpecialCase)
                            {
                                if (xGlobalData.xMainMenuData.iHighScoreSelection == 1 || xGlobalData.xMainMenuData.iHighScoreSelection == 3)
                                {
                                    iLength = 101;
                                }
                                else if (xGlobalData.xMainMenuData.iHighScoreSelection == 2)
                                {
                                    iLength = 100;
                                }
                                else
                                {
                                    iLength = 102;
                                }
                            }

                            //adjust for subtractions
                            iReach += SteamworksMan.xSteamData.GetKnownBannedEntriesBeforeRank(SteamworksMan.xSteamData.GetLeaderboardName(xGlobalData.xMainMenuData.iHighScoreSelection), iReach);
                            // Known banned entries before the start move the window later. Banned
                            // entries before the target make it longer, so the visible count of
                            // ranks stays about the same.
                            iLength += SteamworksMan.xSteamData.GetKnownBannedEntriesBeforeRank(SteamworksMan.xSteamData.GetLeaderboardName(xGlobalData.xMainMenuData.iHighScoreSelection), iOffsetedTarget);
                            // Near the end of the board the length is cut to the entries left.
                            // Example: start 151, length 98 and a total of 240 gives 249 > 226, so
                            // the length becomes 89.
                            if (iReach + iLength > xGlobalData.xMainMenuData.iTotalEntriesInCurrentLeaderboard - 14)
                            {
                                iLength = xGlobalData.xMainMenuData.iTotalEntriesInCurrentLeaderboard - iReach;
                            }

                            _Menu_Highscore_FetchScores(xGlobalData.xMainMenuData.iHighScoreSelection, xGlobalData.xMainMenuData.enLeaderboardType, iReach, iLength, false);
                        }
                        // Switching board or board type throws away the loaded pages and reloads
                        // from the top. The local board 0 is skipped, because it has no pages.
                        if (bDirectionalInput && xGlobalData.xMainMenuData.iHighScoreSelection != 0)
                        {
                            xGlobalData.xMainMenuData.lxCurrentHighScorePages.Clear();

                            int iOffset = 1;
                            // Start-of-board request sizes depend on the board and match the
                            // special-case lengths above.
                            int iNumberOfEntries = 101;

                            if (xGlobalData.xMainMenuData.enLeaderboardType == GlobalData.MainMenu.LeaderboardType.Global)
                            {
                                if (xGlobalData.xMainMenuData.iHighScoreSelection == 1 || xGlobalData.xMainMenuData.iHighScoreSelection == 3)
                                {
                                    iNumberOfEntries = 101;
                                }
                                else if (xGlobalData.xMainMenuData.iHighScoreSelection == 2)
                                {
                                    iNumberOfEntries = 100;
                                }
                                else
                                {
                                    iNumberOfEntries = 102;
                                }

                                // Global starts at rank 1, so the page and view offsets are reset,
                                // and the search anchor is set to rank 1 for NewScoresDownloaded.
                                xGlobalData.xMainMenuData.iHighScoreOffset = 0;
                                xGlobalData.xMainMenuData.fHighScoreViewOffset = 0;
                                xGlobalData.xMainMenuData.iLeftMostHighScoreOnSearchStart = 1;

                                xGlobalData.xMainMenuData.bWaitingForLocalUserScore = false;
                                xGlobalData.xMainMenuData.bJustChangedToAroundUser = false;
                            }
                            else if (xGlobalData.xMainMenuData.enLeaderboardType == GlobalData.MainMenu.LeaderboardType.GlobalAroundUser)
                            {
                                // AroundUser builds its own window from the user's rank and
                                // returns at once. This skips the polling, fade, view easing and
                                // back handling for this frame.
                                _Menu_Highscore_ConstructAroundUserCall();
                                return;
                            }
                            else if (xGlobalData.xMainMenuData.enLeaderboardType == GlobalData.MainMenu.LeaderboardType.FriendsOnly)
                            {
                                xGlobalData.xMainMenuData.iHighScoreOffset = 0;
                                xGlobalData.xMainMenuData.fHighScoreViewOffset = 0;

                                // The friends board is asked for up to 1000 entries from rank 1.
                                iNumberOfEntries = 1000;

                                xGlobalData.xMainMenuData.bWaitingForLocalUserScore = false;
                                xGlobalData.xMainMenuData.bJustChangedToAroundUser = false;
                            }

                            _Menu_Highscore_FetchScores(xGlobalData.xMainMenuData.iHighScoreSelection, xGlobalData.xMainMenuData.enLeaderboardType, iOffset, iNumberOfEntries, false);
                        }
                    }
                }

                // Runs every 30th frame while an AroundUser request waits for the user's rank. If
                // the rank is still unknown (the call returns false), it asks Steam again for this
                // user's single entry.
                if (iTrueFrameUpdates % 30 == 0 && xGlobalData.xMainMenuData.bWaitingForLocalUserScore)
                {
                    if (!_Menu_Highscore_ConstructAroundUserCall())
                    {
                        //We still don't have our score on the board, convey our request again.
                        string sLeaderKey = SteamworksMan.xSteamData.GetLeaderboardName(xGlobalData.xMainMenuData.iHighScoreSelection);
                        if (SteamworksMan.xSteamData.dsxLeaderboards.ContainsKey(sLeaderKey))
                        {
                            SteamLeaderboard_t xLeader = SteamworksMan.xSteamData.dsxLeaderboards[sLeaderKey];
                            CSteamID[] xSteam = new CSteamID[1] { SteamworksMan.xSteamData.xSteamID };
                            SteamworksMan.xSteamData.callCurrentUserLeaderboardScoreDownloaded.Set(
                            SteamUserStats.DownloadLeaderboardEntriesForUsers(xLeader, xSteam, 1), null);
                        }
                    }
                }

                // Once the scores are in, the fade value rises by 0.1 per frame. It reaches 1
                // after ten frames and is clamped there. NewScoresDownloaded sets it back to 0.
                if (SteamworksMan.xSteamData.bLeaderBoardsDownloaded && xGlobalData.xMainMenuData.fNewScoresFadeInAwYeah < 1)
                {
                    xGlobalData.xMainMenuData.fNewScoresFadeInAwYeah += 0.1f;
                    if (xGlobalData.xMainMenuData.fNewScoresFadeInAwYeah >= 1)
                    {
                        xGlobalData.xMainMenuData.fNewScoresFadeInAwYeah = 1;
                    }
                }

                // Eases the view offset toward the page offset. A fixed step of 0.04 is applied
                // first, then a 20% lerp. The value snaps once it is within 0.03. Example: from 0
                // toward 2, one frame gives 0.04, then 0.04 + 1.96 × 0.2 = 0.432.
                if (xGlobalData.xMainMenuData.fHighScoreViewOffset != xGlobalData.xMainMenuData.iHighScoreOffset)
                {
                    if (xGlobalData.xMainMenuData.fHighScoreViewOffset < xGlobalData.xMainMenuData.iHighScoreOffset)
                    {
                        xGlobalData.xMainMenuData.fHighScoreViewOffset += 0.04f;
                    }
                    else if (xGlobalData.xMainMenuData.fHighScoreViewOffset > xGlobalData.xMainMenuData.iHighScoreOffset)
                    {
                        xGlobalData.xMainMenuData.fHighScoreViewOffset -= 0.04f;
                    }

                    xGlobalData.xMainMenuData.fHighScoreViewOffset = MathHelper.Lerp(xGlobalData.xMainMenuData.fHighScoreViewOffset, xGlobalData.xMainMenuData.iHighScoreOffset, 0.2f);
                    if (MathHelper.Distance(xGlobalData.xMainMenuData.fHighScoreViewOffset, xGlobalData.xMainMenuData.iHighScoreOffset) < 0.03f)
                    {
                        xGlobalData.xMainMenuData.fHighScoreViewOffset = xGlobalData.xMainMenuData.iHighScoreOffset;
                    }
                }
                //Back.
                if (xInput_Menu.MenuBack.bPressed || xInput_Menu.KeyPressed(Keys.Escape))
                {
                    // The back action goes to SelectMultiOrSingle through Transition. This sets a
                    // target level, so later calls return early at the top.
                    this.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                    xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.SelectMultiOrSingle);
                }
            }
        }

        /// <summary>
        /// Asks for a window of scores around the local user's rank on the selected board. It
        /// returns false only while that rank is still downloading (rank -1). It then sets
        /// bWaitingForLocalUserScore so the interface retries every 30 frames. Rank 0 means no
        /// entry: waiting is cleared and nothing is fetched. Any positive rank starts a fetch, and
        /// true is returned.
        /// </summary>
        public bool _Menu_Highscore_ConstructAroundUserCall()
        {
            int iOffset = 1;
            int iNumberOfEntries = 1;

            int iRank = SteamworksMan.xSteamData.GetUserRankingOnLeaderboard(SteamworksMan.xSteamData.GetLeaderboardName(xGlobalData.xMainMenuData.iHighScoreSelection));

            if (iRank == -1)
            {
                //Downloading. Lock menu in waiting for a user entry then to a highscore add
                xGlobalData.xMainMenuData.bWaitingForLocalUserScore = true;
                return false;
            }
            else if (iRank == 0)
            {
                xGlobalData.xMainMenuData.bWaitingForLocalUserScore = false;
                //The player has no score on the leaderboard. This is normal if this is the first time the player plays. Without a leaderboard
                //position, it makes no sense to list an "around user" board, so we cancel it.
                return true;
            }
            else
            {
                xGlobalData.xMainMenuData.bWaitingForLocalUserScore = false;

                //Now kick it off.
                xGlobalData.xMainMenuData.bJustChangedToAroundUser = true;
                // This base rank fixes the 7-rank grid for each board: 5 by default, 4 for boards
                // 1 and 3, 3 for board 2. Window starts are aligned to that grid.
                int iNonDeviatingOffset = 5; //We know this is the lowest reach of every leaderboard.

                if (xGlobalData.xMainMenuData.iHighScoreSelection == 1 || xGlobalData.xMainMenuData.iHighScoreSelection == 3)
                {
                    iNonDeviatingOffset = 4;
                }
                else if (xGlobalData.xMainMenuData.iHighScoreSelection == 2)
                {
                    iNonDeviatingOffset = 3;
                }

                // Ranks below 70 load from rank 1, with a length that depends on the board, so the
                // user's rank is already inside the block.
                if (iRank < 70)
                {
                    iOffset = 1;
                    if (xGlobalData.xMainMenuData.iHighScoreSelection == 1 || xGlobalData.xMainMenuData.iHighScoreSelection == 3)
                    {
                        iNumberOfEntries = 136;
                    }
                    else if (xGlobalData.xMainMenuData.iHighScoreSelection == 2)
                    {
                        iNumberOfEntries = 135;
                    }
                    else
                    {
                        iNumberOfEntries = 130;
                    }
                }
                else
                {
                    // Walks the grid in steps of 7 until i + 7 reaches the rank. It then starts 56
                    // ranks earlier and loads 119 entries. Example: board 2 (base 3) and rank 100
                    // stop at i = 94, giving ranks 38 to 156. The loop always ends, because the
                    // rank is at least 70 here.
                    for (int i = iNonDeviatingOffset; true; i += 7)
                    {
                        if (i + 7 >= iRank)
                        {
                            iOffset = i - 56;
                            iNumberOfEntries = 119;
                            break;
                        }
                    }
                }

                //Goodie, do the query.
                _Menu_Highscore_FetchScores(xGlobalData.xMainMenuData.iHighScoreSelection, xGlobalData.xMainMenuData.enLeaderboardType, iOffset, iNumberOfEntries, false);
            }

            return true;
        }

        /// <summary>
        /// Re-places the page and view offsets after the pages have been replaced by new downloads.
        /// With no pages it changes nothing. If no page matches the rank it looks for, the offsets
        /// stay as they were.
        /// </summary>
        public void _Menu_Highscore_NewScoresDownloaded()
        {
            if (xGlobalData.xMainMenuData.lxCurrentHighScorePages.Count == 0)
            {
                return;
            }

            // Restarts the fade-in handled in _Menu_Highscore_Interface.
            xGlobalData.xMainMenuData.fNewScoresFadeInAwYeah = 0; //Redraw the title!

            //If we're actually scrolling/changing the iHighScoreSelection, we just return to where we were before. UNLESS
            //the offset is nowhere near the currently selected leaderboard offset.
            int iLowestOnPage = xGlobalData.xMainMenuData.iLeftMostHighScoreOnSearchStart;

            // How far the view easing still had to go before the pages changed. Carrying this over
            // keeps a scroll that is in progress from jumping.
            float fCurrentlyModifiedIndexOffset = xGlobalData.xMainMenuData.iHighScoreOffset - xGlobalData.xMainMenuData.fHighScoreViewOffset;

            // After a switch to AroundUser, the first page whose range ends after the user's rank
            // is picked. If the rank is among that page's first four entries and the page is not
            // the first, the page before it is chosen instead. Both offsets are set together, so
            // the view jumps without easing.
            if (xGlobalData.xMainMenuData.bJustChangedToAroundUser)
            {
                int iRank = SteamworksMan.xSteamData.GetUserRankingOnLeaderboard(SteamworksMan.xSteamData.GetLeaderboardName(xGlobalData.xMainMenuData.iHighScoreSelection));
                xGlobalData.xMainMenuData.bJustChangedToAroundUser = false;

                if (iRank > 0)
                {
                    for (int i = 0; i < xGlobalData.xMainMenuData.lxCurrentHighScorePages.Count; i++)
                    {
                        if (iRank < xGlobalData.xMainMenuData.lxCurrentHighScorePages[i].iFirstRank + xGlobalData.xMainMenuData.lxCurrentHighScorePages[i].iEntries)
                        {
                            if (i > 0 && iRank - xGlobalData.xMainMenuData.lxCurrentHighScorePages[i].iFirstRank < 4)
                            {
                                i--;
                            }

                            xGlobalData.xMainMenuData.iHighScoreOffset = i;
                            xGlobalData.xMainMenuData.fHighScoreViewOffset = i;
                            break;
                        }
                    }
                }
            }
            else
            {
                // Otherwise the page containing the search anchor rank becomes the offset. The
                // view is placed the same distance away as before. Example: an old offset of 4
                // with the view at 3.5 leaves 0.5, so a match at page 1 puts the view at 0.5.
                for (int i = 0; i < xGlobalData.xMainMenuData.lxCurrentHighScorePages.Count; i++)
                {
                    if (xGlobalData.xMainMenuData.lxCurrentHighScorePages[i].iFirstRank <= iLowestOnPage &&
                        xGlobalData.xMainMenuData.lxCurrentHighScorePages[i].iFirstRank + xGlobalData.xMainMenuData.lxCurrentHighScorePages[i].iEntries > iLowestOnPage)
                    {
                        xGlobalData.xMainMenuData.iHighScoreOffset = i;
                        xGlobalData.xMainMenuData.fHighScoreViewOffset = i - fCurrentlyModifiedIndexOffset;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Starts loading one board. Board 0 is local, and boards 1–4 are Steam leaderboards.
        /// Without Steam it always falls back to the local board. For online boards it clears
        /// bLeaderBoardsDownloaded, which locks highscore input, and requests two things: the
        /// inclusive rank range [iOffset, iOffset + iNumberOfEntries - 1] and the local user's own
        /// entry. Both results arrive later through the Steam call-result objects.
        /// </summary>
        public void _Menu_Highscore_FetchScores(int iPlayers, GlobalData.MainMenu.LeaderboardType enRequestType = GlobalData.MainMenu.LeaderboardType.Global, int iOffset = 1, int iNumberOfEntries = 136, bool bCenterOffset = false)
        {
            if (!SteamworksMan.bUsingSteam)
            {
                iPlayers = 0;
            }

            // The selection is written even when Steam forced it to 0, so the menu shows the board
            // actually loaded.
            xGlobalData.xMainMenuData.iHighScoreSelection = iPlayers;
            if (iPlayers == 0) //Local
            {
                // The local board rebuilds the display text of its three stored entries, indices
                // 0–2. No download is involved.
                for (int i = 0; i < 3; i++)
                {
                    xGlobalData.xLocalRoguelikeData.lxHighScoreEntries[i].StylizeTexts(i);
                }
            }
            else
            {
                string sLeaderKey = SteamworksMan.xSteamData.GetLeaderboardName(iPlayers);
                if (SteamworksMan.xSteamData.dsxLeaderboards.ContainsKey(sLeaderKey))
                {
                    SteamworksMan.xSteamData.bLeaderBoardsDownloaded = false;

                    // Global and AroundUser both map to a global Steam range, because the caller
                    // already placed the window around the user. FriendsOnly maps to the friends
                    // request.
                    ELeaderboardDataRequest enSteamRequestType;
                    if (enRequestType == GlobalData.MainMenu.LeaderboardType.Global)
                    {
                        enSteamRequestType = ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal;
                    }
                    else if (enRequestType == GlobalData.MainMenu.LeaderboardType.GlobalAroundUser)
                    {
                        enSteamRequestType = ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal;
                    }
                    else
                    {
                        enSteamRequestType = ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends;
                    }

                    SteamLeaderboard_t xLeader = SteamworksMan.xSteamData.dsxLeaderboards[sLeaderKey];

                    // The total entry count from Steam is stored here. The interface uses it to
                    // limit scrolling and window length.
                    xGlobalData.xMainMenuData.iTotalEntriesInCurrentLeaderboard = SteamUserStats.GetLeaderboardEntryCount(xLeader);

                    // If the range ends within 7 entries of the board's end, it is extended by 7
                    // so the last entries are included. Example: total 100 with a request of 1 for
                    // 98 ends at 98 ≥ 93, so ranks 1–105 are requested.
                    if ((iOffset + iNumberOfEntries - 1) >= xGlobalData.xMainMenuData.iTotalEntriesInCurrentLeaderboard - 7)
                    {
                        iNumberOfEntries += 7;
                    }

                    SteamworksMan.xSteamData.callLeaderboardScoresDownloaded.Set(
                    SteamUserStats.DownloadLeaderboardEntries(xLeader, enSteamRequestType, iOffset, iOffset + iNumberOfEntries - 1), null);

                    CSteamID[] xSteam = new CSteamID[1] { SteamworksMan.xSteamData.xSteamID };
                    SteamworksMan.xSteamData.callCurrentUserLeaderboardScoreDownloaded.Set(
                    SteamUserStats.DownloadLeaderboardEntriesForUsers(xLeader, xSteam, 1), null);
                    xGlobalData.xMainMenuData.bFetchingSteamHighScores = true;
                }
                else
                {
                    // If the board's handle is not known yet, leaderboards are searched for
                    // instead. No scores are requested in this call.
                    SteamworksMan.xSteamData.FindLeaderboards();
                }
            }
        }

        /// <summary>
        /// Handles input on the multiplayer menu, which has two sublevels. Top chooses Host (0),
        /// Join (1) or Back (2). HostEnterPass edits the server password, with focus either on the
        /// text field (0) or on the Confirm (1) and Back (2) buttons. Like the highscore screen, it
        /// does nothing while a Transition is pending.
        /// </summary>
        public void _Menu_Multiplayer_Interface()
        {
            if (xGlobalData.xMainMenuData.enTargetMenuLevel != GlobalData.MainMenu.MenuLevel.Null)
            {
                return;
            }

            if (xGlobalData.xMainMenuData.enMultiplayerLevel == GlobalData.MainMenu.MultiplayerLevel.Top)
            {
                // The server reject message is cleared every frame while on the root level, so an
                // old message never carries over into a new attempt.
                xGlobalData.xMainMenuData.sServerRejectMessage = "";
                if (xInput_Menu.Down.bPressed)
                {
                    this.xSoundSystem.PlayInterfaceCue("Menu_Move");
                    xGlobalData.xMainMenuData.iMultiplayerRootSelection++;
                    if (xGlobalData.xMainMenuData.iMultiplayerRootSelection > 2)
                    {
                        xGlobalData.xMainMenuData.iMultiplayerRootSelection = 0;
                    }
                }
                else if (xInput_Menu.Up.bPressed)
                {
                    this.xSoundSystem.PlayInterfaceCue("Menu_Move");
                    xGlobalData.xMainMenuData.iMultiplayerRootSelection--;
                    if (xGlobalData.xMainMenuData.iMultiplayerRootSelection < 0)
                    {
                        xGlobalData.xMainMenuData.iMultiplayerRootSelection = 2;
                    }
                }

                // Action starts the selected choice. Menu back and Escape only apply in a frame
                // without Action.
                if (xInput_Menu.Action.bPressed)
                {
                    if (xGlobalData.xMainMenuData.iMultiplayerRootSelection == 0)
                    {
                        this.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                        //Now, get the pass.
                        xGlobalData.xMainMenuData.enMultiplayerLevel = GlobalData.MainMenu.MultiplayerLevel.HostEnterPass;

                        xGlobalData.xMainMenuData.sMultiplayerServerPassword = "";
                        xTextInputMaster.lxActiveInputs["HostPassword"] = new TextInput(10);
                        xTextInputMaster.lxActiveInputs["HostPassword"].bIsActive = true;

                        xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 0;

                        // While this guard is set, the password step does not open the Steam
                        // gamepad text box. This stops the Action press that opened the step from
                        // also opening that box.
                        xGlobalData.xMainMenuData.bActionButtonDelayGuard = true; //ick.
                    }
                    else if (xGlobalData.xMainMenuData.iMultiplayerRootSelection == 1)
                    {
                        this.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                        // Joining depends on the network type. Lidgren asks for an IP with a
                        // 20-character input. Steam shuts down any running network session, clears
                        // rich presence and refreshes the list of Steam games to join.
                        if (CAS.NetworkType == NetworkType.Lidgren)
                        {
                            xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.ClientEnterIP);
                            xGlobalData.xMainMenuData.enClientJoinLevel = GlobalData.MainMenu.ClientJoinLevel.ClientEnterIP;
                            xTextInputMaster.lxActiveInputs["ClientInput"] = new TextInput(20);
                            xTextInputMaster.lxActiveInputs["ClientInput"].bIsActive = true;
                            xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 0;
                        }
                        else if (CAS.NetworkType == NetworkType.Steam)
                        {
                            xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.FindSteamGameToJoin);
                            xGlobalData.xMainMenuData.iInviteScreenSelection = 0;

                            _Network_ShutDown();
                            SteamFriends.ClearRichPresence();
                            __Menu_Multiplayer_RefreshSteamGameList();
                        }

                        xGlobalData.xMainMenuData.sClientConnectMessage = "";
					}
					else if (xGlobalData.xMainMenuData.iMultiplayerRootSelection == 2)
					{
						this.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
						// Back sets the menu level directly instead of calling Transition, so the
						// switch happens at once.
						xGlobalData.xMainMenuData.enMenuLevel = GlobalData.MainMenu.MenuLevel.SelectMultiOrSingle;
					}
				}
                else if (xInput_Menu.MenuBack.bPressed || xInput_Menu.KeyPressed(Keys.Escape))
                {
                    this.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                    xGlobalData.xMainMenuData.enMenuLevel = GlobalData.MainMenu.MenuLevel.SelectMultiOrSingle;
                }
            }
            else if (xGlobalData.xMainMenuData.enMultiplayerLevel == GlobalData.MainMenu.MultiplayerLevel.HostEnterPass)
            {
                // The password input is updated every frame, whichever item has focus.
                xTextInputMaster.lxActiveInputs["HostPassword"].Update();

                if (xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection == 0)
                {
                    if (!xGlobalData.xMainMenuData.bActionButtonDelayGuard)
                    {
                        // On a 360-style gamepad, releasing Action on the field opens Steam's
                        // gamepad text box, prefilled with the current text and limited to 10
                        // characters like the TextInput. It does not open while the Steam overlay
                        // is up.
                        if (xInput_Menu.enControlMode == LocalInputHelper.ControlMode.Gamepad360)
                        {
                            if (xInput_Menu.Action.bReleased && !xGlobalData.xMainMenuData.bSteamOverlayUp)
                            {
                                //Try for the Steam text input.
                                string sDefaultText = xTextInputMaster.GetInputIfAny("HostPassword");
                                SteamUtils.ShowGamepadTextInput(EGamepadTextInputMode.k_EGamepadTextInputModeNormal, EGamepadTextInputLineMode.k_EGamepadTextInputLineModeSingleLine, "Set Server Password", 10, sDefaultText);
                            }
                        }
                    }
                }

                // Enter confirms from any focus. Story mode moves to character select through
                // Transition, while other modes set the level to create-or-random directly.
                if (xInput_Menu.KeyPressed(Keys.Enter))
                {
                    if (CAS.GameMode == StateMaster.GameModes.Story)
                    {
                        xGlobalData.xMainMenuData.Transition( GlobalData.MainMenu.MenuLevel.CharacterSelect); //<-- Note not _CreateNew.
                    }
                    else
                    {
                        xGlobalData.xMainMenuData.enMenuLevel = GlobalData.MainMenu.MenuLevel.SelectCreateOrRandom;
                    }

                    //Start looking for the ip.
                    if (enNetworkType == NetworkType.Lidgren && CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server && xNetworkInfo.xServerHelper.sIpRetrieved == "")
                    {
                        // A Lidgren server with no external IP yet starts one background lookup on
                        // the thread pool. bInNetSearch stops later confirms from queuing a second
                        // one.
                        if (!bInNetSearch) //HACK!
                        {
                            ThreadPool.QueueUserWorkItem(new WaitCallback(_Network_GetExternalIP));
                            bInNetSearch = true;
                        }
                    }


                    // Marks character selection as hosting, turns off the text input and copies
                    // its text into the server password.
                    xGlobalData.xMainMenuData.enCharSelectReason = GlobalData.MainMenu.CharSelectReason.MultiPlayerHost;
                    xTextInputMaster.lxActiveInputs["HostPassword"].bIsActive = false;
                    xTextInputMaster.lxActiveInputs["HostPassword"].bInputWaiting = false;

                    //And ready the server.
                    xGlobalData.xMainMenuData.sMultiplayerServerPassword = xTextInputMaster.lxActiveInputs["HostPassword"].sInput;
                }
                else
                {
                    // Up or Down moves focus between the field and the buttons. Focus leaves the
                    // field only when the input helper is not ignoring movement for text entry.
                    // Returning to the field turns text input back on.
                    if (xInput_Menu.Down.bPressed || xInput_Menu.Up.bPressed)
                    {
                        if (xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection == 0)
                        {
                            if (!xInput_Menu.IgnoreMovementDuringTextInput)
                            {
                                xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 1;
                                xTextInputMaster.lxActiveInputs["HostPassword"].bIsActive = false;
                            }
                        }
                        else
                        {
                            xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 0;
                            xTextInputMaster.lxActiveInputs["HostPassword"].bIsActive = true;
                        }
                    }
                    else if (xInput_Menu.Left.bPressed || xInput_Menu.Right.bPressed)
                    {
                        // Left/Right only switch between Confirm (1) and Back (2). While the field
                        // has focus they do nothing.
                        if (xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection == 1)
                        {
                            xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 2;
                        }
                        else if (xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection == 2)
                        {
                            xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 1;
                        }
                    }
                }

                if (xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection != 0)
                {
                    if (xInput_Menu.Action.bPressed)
                    {
                        // Confirm does the same as Enter: it changes the menu level, may start the
                        // IP lookup, and stores the password.
                        if (xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection == 1)
                        {
                            if (CAS.GameMode == StateMaster.GameModes.Story)
                            {
                                xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.CharacterSelect);
                            }
                            else
                            {
                                xGlobalData.xMainMenuData.enMenuLevel = GlobalData.MainMenu.MenuLevel.SelectCreateOrRandom;
                            }

                            if (enNetworkType == NetworkType.Lidgren && CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server && xNetworkInfo.xServerHelper.sIpRetrieved == "")
                            {
                                if (!bInNetSearch) //HACK!
                                {
                                    ThreadPool.QueueUserWorkItem(new WaitCallback(_Network_GetExternalIP));
                                    bInNetSearch = true;
                                }
                            }


                            xGlobalData.xMainMenuData.enCharSelectReason = GlobalData.MainMenu.CharSelectReason.MultiPlayerHost;
                            xGlobalData.xMainMenuData.sMultiplayerServerPassword = xTextInputMaster.lxActiveInputs["HostPassword"].sInput;
                        }
                        else if (xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection == 2)
                        {
                            // Back returns to the root with Back (2) selected. It returns at once,
                            // so nothing else runs this frame.
                            xGlobalData.xMainMenuData.enMultiplayerLevel = GlobalData.MainMenu.MultiplayerLevel.Top;
                            xGlobalData.xMainMenuData.iMultiplayerRootSelection = 2;
                            return;
                        }
                    }
                    else if (xInput_Menu.MenuBack.bPressed || xInput_Menu.KeyPressed(Keys.Escape))
                    {
                        xGlobalData.xMainMenuData.enMultiplayerLevel = GlobalData.MainMenu.MultiplayerLevel.Top;
                        xGlobalData.xMainMenuData.iMultiplayerRootSelection = 2;
                        return;
                    }
                }
                else if (xInput_Menu.KeyPressed(Keys.Escape))
                {
                    // While the field has focus only Escape leaves. The menu back action is not
                    // checked in this branch.
                    xGlobalData.xMainMenuData.enMultiplayerLevel = GlobalData.MainMenu.MultiplayerLevel.Top;
                    xGlobalData.xMainMenuData.iMultiplayerRootSelection = 2;
                    return;
                }
            }
        }
    }
}
