/*
 * Holds the state of the game-over screen and what follows it: tips to prefer, a zone to load
 * instead of the usual one, arcade score-upload progress, which players have pressed, per-player
 * remote selections, and rewards shown on game over. SetPreferredTips, SetGameOverZoning and
 * CancelGameOverZoning set parts of this state ahead of a game over. Reset clears only the
 * per-screen progress and the zoning redirect, so tips, upload flags, rewards and high-score flags
 * last across calls to it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class GameOverControl
    {
        public List<string> lsPreferredTips = new List<string>();
        public HashSet<string> lsPreferredTipsSeen = new HashSet<string>();
        public string sCurrentlyDisplayedTipHandle = "";
        public const int MaxGenericTips = 10;

        public bool bDoNotTintNextGameOver;
        public string sOverrideGameOverThemeNextGameOver;

        public int iSpecialTipCounter = 0;

        public bool bUploadingSteamScoreInArcade = false;
        public bool bArcadeScoreUploaded = false;
        public int iSteamLeaderboardReturnedPlacement;
        public int iScoreUploadSelection;
        public GlobalData.RogueLikePersistentData.HighScoreEntry xCurrentUploadingEntry;

        public ScreenFade xGoGoBanana = null;
        public int iGameOverCounter = 0;
        public bool bHasPressed = false;
        public HashSet<Int64> liPlayersHasPressed = new HashSet<Int64>();
        public Level.ZoneEnum enZoneInstead = Level.ZoneEnum.None;
        public byte byEntryPoint;
        public byte byZoningSpecial;

        public SoundSystem.CueWrapper cueScoreLoop;
        public Dictionary<long, RemoteView> dixPlayerSelections = new Dictionary<long, RemoteView>();
        public int iSelection;

        public bool bGoingToRespawn = false;

        /// <summary>
        /// Replaces the whole list rather than appending, in the given order and keeping
        /// duplicates; a call with no arguments leaves it empty.
        /// </summary>
        public void SetPreferredTips(params string[] lsTips)
        {
            this.lsPreferredTips.Clear();
            for (int i = 0; i < lsTips.Length; ++i)
                this.lsPreferredTips.Add(lsTips[i]);
        }
        /// <summary>
        /// Sets all three values together, but CancelGameOverZoning clears only enZoneInstead, so
        /// byEntryPoint and byZoningSpecial keep their old values until Reset or the next call
        /// here.
        /// </summary>
        public void SetGameOverZoning(Level.ZoneEnum enZoneInstead, byte byEntryPoint, byte byZoningSpecial)
        {
            this.enZoneInstead = enZoneInstead;
            this.byEntryPoint = byEntryPoint;
            this.byZoningSpecial = byZoningSpecial;
        }
        public void CancelGameOverZoning()
        {
            this.enZoneInstead = Level.ZoneEnum.None;
        }
        /// <summary>
        /// Fields not named here, such as lsPreferredTips, lsPreferredTipsSeen, the arcade upload
        /// flags, dixPlayerSelections and lxRewardsOnGameOver, are left as they are.
        /// </summary>
        public void Reset()
        {
            this.xGoGoBanana = null;
            this.iGameOverCounter = 0;
            this.bHasPressed = false;
            this.liPlayersHasPressed.Clear();
            this.bGoingToRespawn = false;
            this.byEntryPoint = 0;
            this.enZoneInstead = Level.ZoneEnum.None;
            this.byZoningSpecial = 0;

        }
        /// <summary>
        /// Per-player selection state, kept in dixPlayerSelections under a long key.
        /// </summary>
        public class RemoteView
        {
            public byte bySelection;
            public int iTimeSinceSelect;
        }
        public List<RewardAppear> lxRewardsOnGameOver = new List<RewardAppear>();
            public ItemDescription xRoguelike_NextReward;
        /// <summary>
        /// Looks up the item description once, in the constructor, and keeps it in xReward;
        /// iCounter starts at 0.
        /// </summary>
        public class RewardAppear
        {
            public ItemDescription xReward;
            private ItemCodex.ItemTypes enRewardsOnGameOver;
            public int iCounter;

            public RewardAppear(ItemCodex.ItemTypes enRewardsOnGameOver)
            {
                this.enRewardsOnGameOver = enRewardsOnGameOver;
                this.xReward = ItemCodex.GetItemDescription(enRewardsOnGameOver);
            }
        }
        public RC_TextAsTexture xFloorTextTexture;
        public bool bDoRoguelikeResetOnLevelSpawn = false;

        public bool bBeatHighScoreThisRun = false;
        public int iPostPressDelay = 0;

        public TextBatch xBagTalkTextBatch = null;
    }
}
