/*
 * Drives the arena menu, which offers a list of gauntlet challenges and a three-column grid of
 * boss refights. Init loads the textures and builds static tables shared by every instance, and it
 * must run before EnterMenu, which unlocks bosses and challenges from the save's flags and quests,
 * registers a render component and picks the next reward from the arena score. Interface then runs
 * each tick as a state machine over bInList, iSelectedCategory and bInScalingSelect, gated by open
 * and close counters. A confirmed challenge goes through StartChallange. A confirmed boss and
 * scaling choice are stored on the player entity, sent to clients when hosting, and lead to a
 * level switch.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    /// <summary>
    /// Instance fields track the cursor and animation state of one open menu, while the static
    /// fields hold content and tables shared by every instance and filled by Init.
    /// </summary>
    public class ChallengeMenu : GenericMenu
    {
        /// <summary>
        /// Point values per grade, from S down to C; APointValue is also the first reward threshold
        /// set in Init.
        /// </summary>
        public const int SPointValue = 400;
        public const int APointValue = 300;
        public const int BPointValue = 200;
        public const int CPointValue = 100;

        /// <summary>
        /// Bosses the current save has unlocked, appended in EnterMenu in the same order as the
        /// full list; Interface only lets the player confirm a grid entry that this list contains.
        /// </summary>
        public List<EnemyCodex.EnemyTypes> lenBossEncountersAvailable = new List<EnemyCodex.EnemyTypes>();
        /// <summary>
        /// The highlighted boss; set when the grid opens and on every cursor move, and written out
        /// as the encounter when the scaling step is confirmed.
        /// </summary>
        public EnemyCodex.EnemyTypes enSelectedEncounter = EnemyCodex.EnemyTypes.Vilya;
        /// <summary>
        /// Unlock state per challenge, rebuilt by CheckChallengeList; it holds a key for each of
        /// the four types in lenChallangesAsList, so the lookup on Action always finds its key.
        /// </summary>
        public Dictionary<ChallengeDataHolder.ChallangeType, bool> denbChallengeAvailable = new Dictionary<ChallengeDataHolder.ChallangeType, bool>();

        #region Resources
        /// <summary>
        /// Reward tiers in rising order of iRequiredPoints; GetNextRewards and NextReward scan it
        /// from the front and rely on that order.
        /// </summary>
        public static List<RewardListEntry> lxRewards = new List<RewardListEntry>();
        /// <summary>
        /// Keyed by challenge type; Init fills it for the four gauntlet types only.
        /// </summary>
        public static Dictionary<ChallengeDataHolder.ChallangeType, ChallengeListEntry> denxChallengeDescriptions = new Dictionary<ChallengeDataHolder.ChallangeType, ChallengeListEntry>();
        /// <summary>
        /// Row order of the challenge list; iListSelection indexes it directly while the challenge
        /// category is open.
        /// </summary>
        public static List<ChallengeDataHolder.ChallangeType> lenChallangesAsList = new List<ChallengeDataHolder.ChallangeType>();
        /// <summary>
        /// The two boss practice types, set in Init.
        /// </summary>
        public static List<ChallengeDataHolder.ChallangeType> lenVersusAsList = new List<ChallengeDataHolder.ChallangeType>();
        /// <summary>
        /// Every boss the grid shows, three per row in insertion order, so index i sits at row i /
        /// 3 and column i % 3. With the 29 entries Init adds, the last row (row 9) holds only
        /// columns 0 and 1.
        /// </summary>
        public static List<EnemyCodex.EnemyTypes> lenBossEncountersFullList = new List<EnemyCodex.EnemyTypes>();
        public static int LastPositionInList = -1;

        #region Class Types
        /// <summary>
        /// Display data for one challenge: name and description as string handles passed as given,
        /// the icon texture, and the type it stands for.
        /// </summary>
        public class ChallengeListEntry
        {
            public string sDisplayName;
            public ChallengeDataHolder.ChallangeType enType;
            public Texture2D txIcon;
            public String sDescriptionHandle;

            public ChallengeListEntry(String sDisplayName,ChallengeDataHolder.ChallangeType enType, Texture2D txIcon, String sDescriptionHandle)
            {
                this.sDisplayName = sDisplayName;
                this.enType = enType;
                this.txIcon = txIcon;
                this.sDescriptionHandle = sDescriptionHandle;
            }
        }

        /// <summary>
        /// One reward tier: the item and the dialogue name tied to it. A score equal to
        /// iRequiredPoints counts as reached, because both lookups compare with a strict less-than.
        /// </summary>
        public class RewardListEntry
        {
            public int iRequiredPoints;
            public ItemCodex.ItemTypes enItemType;
            public String sDialogueName;

            public RewardListEntry(int iRequiredPoints,ItemCodex.ItemTypes enItemType, String sDialogueName)
            {
                this.iRequiredPoints = iRequiredPoints;
                this.enItemType = enItemType;
                this.sDialogueName = sDialogueName;
            }
        }
        #endregion
        #endregion

        #region Textures
        public static Texture2D txContent;
        public static Texture2D txListEntryBox;
        public static Texture2D txCategoryChallenges;
        public static Texture2D txCategoryBosses;
        public static Texture2D txCategorySelectFrame;
        public static Texture2D txScrollBg;
        public static Texture2D txScrollTop;
        public static Texture2D txScrollMid;
        public static Texture2D txScrollBot;
        public static Texture2D txIconUknown;
        public static Texture2D txIconDodge;
        public static Texture2D txIconKingChicken;
        public static Texture2D txIconRedSlime;
        public static Texture2D txIconSlime;
        public static Texture2D txIconGauntlet1;
        public static Texture2D txIconGauntlet2;
        public static Texture2D txIconGauntlet3;
        public static Texture2D txIconGauntlet4;
        public static Texture2D txIconChickens;
        public static Texture2D txNoScore;
        public static Texture2D txSmallGradeA;
        public static Texture2D txSmallGradeB;
        public static Texture2D txSmallGradeC;
        public static Texture2D txSmallGradeS;
        public static Texture2D txCurrentPoints;
        public static Texture2D txNextReward;
        public static Texture2D txPointTable;
        public static Texture2D txCheckMark;
        public static Texture2D txCategoryBossPractice;
        public static Texture2D txSelectionBKG_NotSelected;
        public static Texture2D txSelectionBKG_Selected;
        public static Texture2D txCharacterSelect;
        public static Texture2D txScalingBKG;

        #endregion

        // RENDER HELPERS
        public int iLockInCounter = 0;
        /// <summary>
        /// Scaling choice from 0 to 2 in the scaling step; reset to 1 on every grid move.
        /// </summary>
        public int iSelectedScaling = 0;
        /// <summary>
        /// 0 is the challenge list and 1 is the boss grid; Left or Right toggles it while bInList
        /// is false.
        /// </summary>
        public int iSelectedCategory = 0;
        /// <summary>
        /// True while the cursor is inside the opened category rather than on the category tabs.
        /// </summary>
        public bool bInList = false;
        /// <summary>
        /// Only set from the boss grid; while true, Interface routes input to the scaling choice.
        /// </summary>
        public bool bInScalingSelect = false;
        /// <summary>
        /// Index into lenChallangesAsList or lenBossEncountersFullList, depending on
        /// iSelectedCategory.
        /// </summary>
        public int iListSelection = 0;
        /// <summary>
        /// Top grid row of the scroll window; the move code keeps the selected row equal to it or
        /// one below it.
        /// </summary>
        public int iScrollOffset = 0;
        /// <summary>
        /// Open and close counter: positive values count up from 1 and clear at 10, and negative
        /// values count down from -1 and call OnTrueExit at -10.
        /// </summary>
        public int iAppearCounter = 0;
        /// <summary>
        /// Score panel counter: set to 1 when the challenge list opens and held at 10 while it
        /// stays open, then set to -1 on leaving and counted back to 0.
        /// </summary>
        public int iScoreMosAppear = 0;
        /// <summary>
        /// The next reward tier for the local player's arena score, computed in EnterMenu.
        /// </summary>
        public RewardListEntry xReward;

        /// <summary>
        /// Loads the textures and fills the static tables that EnterMenu and Interface index, so it
        /// must run first. The boss and reward lists are appended to, the challenge lists are
        /// reassigned, and the description entries are overwritten by key.
        /// </summary>
        public static void Init(Microsoft.Xna.Framework.Content.ContentManager Content)
        {
            #region Textures
            ChallengeMenu.txCurrentPoints   = Content.Load<Texture2D>("GUI/InGameMenu/Arena/challenge_currentpoints");
            ChallengeMenu.txNextReward      = Content.Load<Texture2D>("GUI/InGameMenu/Arena/challenge_nextreward");
            ChallengeMenu.txPointTable      = Content.Load<Texture2D>("GUI/InGameMenu/Arena/challenge_pointtable");
            ChallengeMenu.txCheckMark       = Content.Load<Texture2D>("GUI/HUD/Roguelike/photoframe_yes");
            ChallengeMenu.txContent = Content.Load<Texture2D>("GUI/InGameMenu/Arena/arenacontent");
            ChallengeMenu.txListEntryBox = Content.Load<Texture2D>("GUI/InGameMenu/Arena/box");
            ChallengeMenu.txCategoryChallenges = Content.Load<Texture2D>("GUI/InGameMenu/Arena/challenges");
            ChallengeMenu.txCategoryBosses = Content.Load<Texture2D>("GUI/InGameMenu/Arena/bossbattle2");
            ChallengeMenu.txCategorySelectFrame = Content.Load<Texture2D>("GUI/InGameMenu/Arena/frame");
            ChallengeMenu.txScrollBg = Content.Load<Texture2D>("GUI/InGameMenu/Arena/scroll_bg");
            ChallengeMenu.txScrollTop = Content.Load<Texture2D>("GUI/InGameMenu/Arena/scroll_top");
            ChallengeMenu.txScrollMid = Content.Load<Texture2D>("GUI/InGameMenu/Arena/scroll_mid");
            ChallengeMenu.txScrollBot = Content.Load<Texture2D>("GUI/InGameMenu/Arena/scroll_bot");
            ChallengeMenu.txIconUknown = Content.Load<Texture2D>("GUI/InGameMenu/Arena/icon_unknown");
            ChallengeMenu.txIconDodge = Content.Load<Texture2D>("GUI/InGameMenu/Arena/icon_dodge");
            ChallengeMenu.txIconKingChicken = Content.Load<Texture2D>("GUI/InGameMenu/Arena/icon_kingchicken");
            ChallengeMenu.txIconRedSlime = Content.Load<Texture2D>("GUI/InGameMenu/Arena/icon_redslime");
            ChallengeMenu.txIconSlime = Content.Load<Texture2D>("GUI/InGameMenu/Arena/icon_slime");
            ChallengeMenu.txIconChickens = Content.Load<Texture2D>("GUI/InGameMenu/Arena/icon_chickens");
            ChallengeMenu.txIconGauntlet1 = Content.Load<Texture2D>("GUI/InGameMenu/Arena/icon_gauntlet1");
            ChallengeMenu.txIconGauntlet2 = Content.Load<Texture2D>("GUI/InGameMenu/Arena/icon_gauntlet2");
            ChallengeMenu.txIconGauntlet3 = Content.Load<Texture2D>("GUI/InGameMenu/Arena/icon_gauntlet3");
            ChallengeMenu.txIconGauntlet4 = Content.Load<Texture2D>("GUI/InGameMenu/Arena/icon_gauntlet4");
            ChallengeMenu.txNoScore = Content.Load<Texture2D>("GUI/InGameMenu/Arena/noscore");
            ChallengeMenu.txSmallGradeA = Content.Load<Texture2D>("GUI/HUD/ChallengeResults/a");
            ChallengeMenu.txSmallGradeB = Content.Load<Texture2D>("GUI/HUD/ChallengeResults/b");
            ChallengeMenu.txSmallGradeC = Content.Load<Texture2D>("GUI/HUD/ChallengeResults/c");
            ChallengeMenu.txSmallGradeS = Content.Load<Texture2D>("GUI/HUD/ChallengeResults/s");
            ChallengeMenu.txCategoryBossPractice = Content.Load<Texture2D>("GUI/HUD/Roguelike/Arena/bosspractice");
            ChallengeMenu.txSelectionBKG_NotSelected = Content.Load<Texture2D>("GUI/HUD/Roguelike/Arena/boss_select01");
            ChallengeMenu.txSelectionBKG_Selected = Content.Load<Texture2D>("GUI/HUD/Roguelike/Arena/boss_select02");
            ChallengeMenu.txCharacterSelect = Content.Load<Texture2D>("GUI/HUD/Roguelike/Arena/character_select");
            ChallengeMenu.txScalingBKG = Content.Load<Texture2D>("GUI/InGameMenu/Arena/bossrefightbase");
            #endregion

            // Each entry takes its icon from a texture loaded above, so these lines must follow
            // the loads.
            denxChallengeDescriptions[ChallengeDataHolder.ChallangeType.Challenge01_SuperTrials] = new ChallengeListEntry("Arena_Gauntlet1_Name", ChallengeDataHolder.ChallangeType.Challenge01_SuperTrials, ChallengeMenu.txIconGauntlet1, "Arena_Gauntlet1_Description");
            denxChallengeDescriptions[ChallengeDataHolder.ChallangeType.Challenge04_Gauntlet02] = new ChallengeListEntry("Arena_Gauntlet2_Name", ChallengeDataHolder.ChallangeType.Challenge04_Gauntlet02, ChallengeMenu.txIconGauntlet2, "Arena_Gauntlet2_Description");
            denxChallengeDescriptions[ChallengeDataHolder.ChallangeType.Challenge05_Gauntlet03] = new ChallengeListEntry("Arena_Gauntlet3_Name", ChallengeDataHolder.ChallangeType.Challenge05_Gauntlet03, ChallengeMenu.txIconGauntlet3, "Arena_Gauntlet3_Description");
            denxChallengeDescriptions[ChallengeDataHolder.ChallangeType.Challenge06_Gauntlet04] = new ChallengeListEntry("Arena_Gauntlet4_Name", ChallengeDataHolder.ChallangeType.Challenge06_Gauntlet04, ChallengeMenu.txIconGauntlet4, "Arena_Gauntlet4_Description");

            // Only these four types are reachable from the challenge list, and CheckChallengeList
            // must set an availability entry for each of them.
            lenChallangesAsList = new List<ChallengeDataHolder.ChallangeType>() { 
                ChallengeDataHolder.ChallangeType.Challenge01_SuperTrials,
                ChallengeDataHolder.ChallangeType.Challenge04_Gauntlet02,
                ChallengeDataHolder.ChallangeType.Challenge05_Gauntlet03,
                ChallengeDataHolder.ChallangeType.Challenge06_Gauntlet04
            };

            lenVersusAsList = new List<ChallengeDataHolder.ChallangeType>() { 
                ChallengeDataHolder.ChallangeType.BossPracticeAssist,
                ChallengeDataHolder.ChallangeType.BossPracticeSolo
            };

            // Insertion order fixes each boss's row and column in the grid; EnterMenu adds
            // unlocked bosses to lenBossEncountersAvailable in this same order.
            lenBossEncountersFullList.Add(EnemyCodex.EnemyTypes.Vilya);
            lenBossEncountersFullList.Add(EnemyCodex.EnemyTypes.PapaSlime);
            lenBossEncountersFullList.Add(EnemyCodex.EnemyTypes.PhaseMan);
            lenBossEncountersFullList.Add(EnemyCodex.EnemyTypes.FlyingTempleChallengeCrystal);
            lenBossEncountersFullList.Add(EnemyCodex.EnemyTypes.GundamMain);
            lenBossEncountersFullList.Add(EnemyCodex.EnemyTypes.Marino);
            lenBossEncountersFullList.Add(EnemyCodex.EnemyTypes.RedPapaSlime);
            lenBossEncountersFullList.Add(EnemyCodex.EnemyTypes.EnragedToyMachine);
            lenBossEncountersFullList.Add(EnemyCodex.EnemyTypes.LivingPuzzleBlock);
            lenBossEncountersFullList.Add(EnemyCodex.EnemyTypes.FrostlingBoss);
            lenBossEncountersFullList.Add(EnemyCodex.EnemyTypes.AutumnFae);
            lenBossEncountersFullList.Add(EnemyCodex.EnemyTypes.SeasonHydra_CodexEntry);
            lenBossEncountersFullList.Add(EnemyCodex.EnemyTypes.WinterFae);
            lenBossEncountersFullList.Add(EnemyCodex.EnemyTypes.QueenBee);
            lenBossEncountersFullList.Add(EnemyCodex.EnemyTypes.BlackFerrets01_DisplayOnly);
            lenBossEncountersFullList.Add(EnemyCodex.EnemyTypes.Boss_MotherPlant);
            lenBossEncountersFullList.Add(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower_Huge);
            lenBossEncountersFullList.Add(EnemyCodex.EnemyTypes.TimeTemple_TempleGuardianBoss);
            lenBossEncountersFullList.Add(EnemyCodex.EnemyTypes.TimeTemple_GiantWorm);
            lenBossEncountersFullList.Add(EnemyCodex.EnemyTypes.TimeTemple_MimicStage1);
            lenBossEncountersFullList.Add(EnemyCodex.EnemyTypes.Special_ElderBoar);
            lenBossEncountersFullList.Add(EnemyCodex.EnemyTypes.MarinoV2);
            lenBossEncountersFullList.Add(EnemyCodex.EnemyTypes.Desert_SolemBossSolgem);
            lenBossEncountersFullList.Add(EnemyCodex.EnemyTypes.BossTroll);
            lenBossEncountersFullList.Add(EnemyCodex.EnemyTypes.GhostShip_CaptainBones);
            lenBossEncountersFullList.Add(EnemyCodex.EnemyTypes.GhostShip_Fridge);
            lenBossEncountersFullList.Add(EnemyCodex.EnemyTypes.GhostShip_EvilEye);
            lenBossEncountersFullList.Add(EnemyCodex.EnemyTypes.GhostShip_Dalbedex);
            lenBossEncountersFullList.Add(EnemyCodex.EnemyTypes.Boss_Bishop);

            // Thresholds rise 300, 600, 1000, 1300. Keep them ascending, since both reward lookups
            // stop at the first threshold above the score.
            lxRewards.Add(new RewardListEntry(APointValue, ItemCodex.ItemTypes._Hat_Eggshell, "ChallengeReward_Eggshell"));
            lxRewards.Add(new RewardListEntry(600, ItemCodex.ItemTypes._Hat_PopeHat, "ChallengeReward_Popehat"));
            lxRewards.Add(new RewardListEntry(1000, ItemCodex.ItemTypes._Hat_Crown, "ChallengeReward_Crown"));
            lxRewards.Add(new RewardListEntry(1300, ItemCodex.ItemTypes._Hat_ArenaHat, "ChallengeReward_ArenaHat"));

        }

        /// <summary>
        /// Returns iAmount consecutive tiers, starting at the first tier the score has not reached.
        /// The start index is capped so that the window still shows the final three tiers once the
        /// score passes the earlier ones.
        /// </summary>
        public static List<RewardListEntry> GetNextRewards(int iAmount, int iPoints)
        {
            List<RewardListEntry> lenReturnList = new List<RewardListEntry>();

            int iIndex = 0;
            // The scan stops at Count - 3, so the start never exceeds Count - 3; with four rewards
            // only index 0 is tested, and the start is 0 or 1.
            for (iIndex = 0; iIndex < lxRewards.Count - 3; iIndex++)
            {
                if (iPoints < lxRewards[iIndex].iRequiredPoints)
                {
                    break;
                }
            }

            // Reads up to index iIndex + iAmount - 1 with no bounds check, so iIndex + iAmount
            // above Count throws ArgumentOutOfRangeException. For example, score 450 fails 450 <
            // 300, iIndex becomes 1, and iAmount 3 returns the 600, 1000 and 1300 tiers; score 100
            // breaks at 0 and returns 300, 600 and 1000. iAmount 0 returns an empty list.
            for (int i = 0; i < iAmount; i++)
            {
                lenReturnList.Add(lxRewards[iIndex + i]);
            }

            return lenReturnList;
        }

        /// <summary>
        /// Returns the first tier whose threshold is strictly above the score, so a score of
        /// exactly 300 yields the 600 tier. Once every tier is reached it returns the last one, so
        /// any score of 1300 or more gives the 1300 tier, never null; an empty lxRewards throws on
        /// the final index.
        /// </summary>
        public static RewardListEntry NextReward(int iPoints)
        {
            for (int i = 0; i < lxRewards.Count; i++)
            {
                if (iPoints < lxRewards[i].iRequiredPoints)
                {
                    return lxRewards[i];
                }
            }

            return lxRewards[lxRewards.Count - 1];
        }

        /// <summary>
        /// Rebuilds challenge availability from the save's flags. Clear runs first so that no value
        /// from an earlier call survives. EnterMenu calls this before the list can be opened.
        /// </summary>
        public void CheckChallengeList()
        {
            denbChallengeAvailable.Clear();

            // Always available
            denbChallengeAvailable[ChallengeDataHolder.ChallangeType.Challenge01_SuperTrials] = true;

            // After Catherines House
            denbChallengeAvailable[ChallengeDataHolder.ChallangeType.Challenge04_Gauntlet02] = CAS.Flags.Contains(FlagCodex.FlagID.Recruited_Catherine);
            // After Imposter Elder
            denbChallengeAvailable[ChallengeDataHolder.ChallangeType.Challenge05_Gauntlet03] = CAS.Flags.Contains(FlagCodex.FlagID.TheLostVillage_DefeatImposterElder);
            // After JumboShroom
            denbChallengeAvailable[ChallengeDataHolder.ChallangeType.Challenge06_Gauntlet04] = CAS.Flags.Contains(FlagCodex.FlagID.Farm_JumboShroom_Defeated);
        }

        /// <summary>
        /// Builds boss availability for the current save, starts the open count and registers a
        /// render component, then refreshes challenge availability and xReward.
        /// </summary>
        public override void EnterMenu()
        {
            base.EnterMenu();

            #region Boss Avail check
            // The first two bosses are always added. Each later boss is appended only when its
            // flag or quest check passes, keeping the order of lenBossEncountersFullList.
            lenBossEncountersAvailable.Add(EnemyCodex.EnemyTypes.Vilya);
            lenBossEncountersAvailable.Add(EnemyCodex.EnemyTypes.PapaSlime);
            // Tidal elder - needs to get the sunken map first
            if (CAS.Flags.Contains(FlagCodex.FlagID.TidalElder_Remedy_Mos))
                lenBossEncountersAvailable.Add(EnemyCodex.EnemyTypes.PhaseMan);
            // Stolemere
            if (CAS.Flags.Contains(FlagCodex.FlagID.StonemereVillage_OldManNPC_GetTempleKey))
                lenBossEncountersAvailable.Add(EnemyCodex.EnemyTypes.FlyingTempleChallengeCrystal);
            // Anvilorium
            if (CAS.Flags.Contains(FlagCodex.FlagID.Boss_Gundam_Defeated))
                lenBossEncountersAvailable.Add(EnemyCodex.EnemyTypes.GundamMain);
            // Bishop HQ
            if (CAS.Flags.Contains(FlagCodex.FlagID.Bishop_Headquarter_Marino_StartedHisResearch))
                lenBossEncountersAvailable.Add(EnemyCodex.EnemyTypes.Marino);
            // Measlybs Side-q
            if (CAS.IsQuestCompleted(Quests.QuestCodex.QuestID._SideQuest_OneMeaslySlime))
                lenBossEncountersAvailable.Add(EnemyCodex.EnemyTypes.RedPapaSlime);
            // Theive Grotto
            if (CAS.Flags.Contains(FlagCodex.FlagID.TourGuidesOpportunity_VilyaSpoke))
                lenBossEncountersAvailable.Add(EnemyCodex.EnemyTypes.EnragedToyMachine);
            // Temple of Cold Darkness
            if (CAS.Flags.Contains(FlagCodex.FlagID.TempleOfColdDarkness_FrostlingIsDefeated))
                lenBossEncountersAvailable.Add(EnemyCodex.EnemyTypes.LivingPuzzleBlock);
            // Fall
            if (CAS.Flags.Contains(FlagCodex.FlagID.FaeForts_BossRoom_AutumnFaeIsDialoguing))
                lenBossEncountersAvailable.Add(EnemyCodex.EnemyTypes.FrostlingBoss);
            // autumn
            if (CAS.Flags.Contains(FlagCodex.FlagID.Autumn_Boss_HydraIsDialoguing))
                lenBossEncountersAvailable.Add(EnemyCodex.EnemyTypes.AutumnFae);
            // autumn
            if (CAS.Flags.Contains(FlagCodex.FlagID.Autumn_Boss_AutumnFaeIsDead))
                lenBossEncountersAvailable.Add(EnemyCodex.EnemyTypes.SeasonHydra_CodexEntry);
            // Winter
            if (CAS.Flags.Contains(FlagCodex.FlagID.Winter_Boss_WinterFaeFound))
                lenBossEncountersAvailable.Add(EnemyCodex.EnemyTypes.WinterFae);
            // Summer
            if (CAS.Flags.Contains(FlagCodex.FlagID.Summer_Boss_PhaseBombDisabled))
                lenBossEncountersAvailable.Add(EnemyCodex.EnemyTypes.QueenBee);
            // Summer
            if (CAS.Flags.Contains(FlagCodex.FlagID.Summer_Boss_ElderFerretIsNotGuarding))
                lenBossEncountersAvailable.Add(EnemyCodex.EnemyTypes.BlackFerrets01_DisplayOnly);
            // Mt Bloom
            if (CAS.IsQuestCompleted(Quests.QuestCodex.QuestID._SideQuest_BloomyBarnBrawl))
                lenBossEncountersAvailable.Add(EnemyCodex.EnemyTypes.Boss_MotherPlant);
            // Mt Bloom
            if (CAS.Flags.Contains(FlagCodex.FlagID.BloomPoisonCrystal_MotherPlantSpawnedHugeMonster))
                lenBossEncountersAvailable.Add(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower_Huge);
            // Time Temple
            if (CAS.Flags.Contains(FlagCodex.FlagID.TimeTemple_RuinsMayorDialogue_1))
                lenBossEncountersAvailable.Add(EnemyCodex.EnemyTypes.TimeTemple_TempleGuardianBoss);
            // Time Temple
            if (CAS.Flags.Contains(FlagCodex.FlagID.TimeTemple_GiantWormHasBeenDisturbed))
                lenBossEncountersAvailable.Add(EnemyCodex.EnemyTypes.TimeTemple_GiantWorm);
            // Time Temple
            if (CAS.Flags.Contains(FlagCodex.FlagID.TimeTemple_MimicStage1HasBeenDisturbed))
                lenBossEncountersAvailable.Add(EnemyCodex.EnemyTypes.TimeTemple_MimicStage1);
            // Elder Boar
            if (CAS.IsQuestCompleted(Quests.QuestCodex.QuestID._SideQuest_AWordFromOurSponsors))
                lenBossEncountersAvailable.Add(EnemyCodex.EnemyTypes.Special_ElderBoar);
            // Time Temple
            if (CAS.Flags.Contains(FlagCodex.FlagID.Marino_V2_StartedDialoguing))
                lenBossEncountersAvailable.Add(EnemyCodex.EnemyTypes.MarinoV2);
            // Desert
            if (CAS.IsQuestCompleted(Quests.QuestCodex.QuestID._MainQuest_Desert_AFarePrice))
                lenBossEncountersAvailable.Add(EnemyCodex.EnemyTypes.Desert_SolemBossSolgem);
            if (CAS.IsQuestCompleted(Quests.QuestCodex.QuestID._SideQuest_TheRemedy))
                lenBossEncountersAvailable.Add(EnemyCodex.EnemyTypes.BossTroll);
            // Ghost Ship
            if (CAS.Flags.Contains(FlagCodex.FlagID.GhostShip_Room3_Captain_StartDialogue))
                lenBossEncountersAvailable.Add(EnemyCodex.EnemyTypes.GhostShip_CaptainBones);
            // Ghost Ship
            if (CAS.Flags.Contains(FlagCodex.FlagID.GhostShip_Room4_EvilReflection_Dialogue2))
                lenBossEncountersAvailable.Add(EnemyCodex.EnemyTypes.GhostShip_Fridge);
            // Ghost Ship
            if (CAS.Flags.Contains(FlagCodex.FlagID.GhostShip_Room6_EvilEyes_StartedDialogue))
                lenBossEncountersAvailable.Add(EnemyCodex.EnemyTypes.GhostShip_EvilEye);
            // Ghost Ship
            if (CAS.Flags.Contains(FlagCodex.FlagID.GhostShip_Room7_Dalbedex_IsDead))
                lenBossEncountersAvailable.Add(EnemyCodex.EnemyTypes.GhostShip_Dalbedex);
            // Bishop Grumpy
            if (CAS.Flags.Contains(FlagCodex.FlagID.Catacombs_LeftEntrance_BishopRuins_BishopDefeated))
                lenBossEncountersAvailable.Add(EnemyCodex.EnemyTypes.Boss_Bishop);
            #endregion

            // Starts the count from 1 that Interface runs up to 10.
            iAppearCounter = 1;

            // A new render component is created and registered on every entry to the menu.
            xRenderComponent = new ChallengeMenuRenderComponent(this);

            master.xRenderMaster.RegisterGUIRenderComponent(xRenderComponent);
            CheckChallengeList();
            // The score comes from the local player's journal. For a score at or past the last
            // threshold this still returns the last tier, so xReward is set whenever lxRewards has
            // entries.
            xReward = NextReward(Program.GetTheGame().xLocalPlayer.xJournalInfo.iArenaScore);
        }

        /// <summary>
        /// Only starts the closing count; the menu stays up until Interface reaches -10 and calls
        /// OnTrueExit.
        /// </summary>
        public override void ExitMenu()
        {
            iAppearCounter = -1;
        }

        public override void OnTrueExit()
        {
            base.OnTrueExit();
        }

        /// <summary>
        /// Per-tick input handler. After the counters it branches on state: category tabs while
        /// bInList is false, the challenge list for category 0, the boss grid for category 1, and
        /// the scaling step once bInScalingSelect is set. In the grid, Up/Down and Left/Right are
        /// separate chains, so pressing both in one tick applies both moves.
        /// </summary>
        public override void Interface(LocalInputHelper xInputMenu)
        {
            // During opening, input is still handled; starting from 1 it takes nine ticks to reach
            // 10 and reset to 0.
            if (iAppearCounter > 0)
            {
                iAppearCounter++;
                if (iAppearCounter == 10)
                {
                    iAppearCounter = 0;
                }
                
            }
            else if(iAppearCounter < 0)
            {
                // During closing, the return skips all input, so nothing can be chosen during the
                // nine ticks from -1 to -10.
                iAppearCounter--;
                if (iAppearCounter == -10)
                {
                    iAppearCounter = 0;
                    OnTrueExit();
                }
                return;
            }

            // The positive branch stops at 10 and holds there; the negative branch runs from -1
            // down to -10 and then rests at 0.
            if (iScoreMosAppear > 0 && iScoreMosAppear < 10)
            {
                iScoreMosAppear++;
            }
            else if (iScoreMosAppear < 0 && iScoreMosAppear > -10)
            {
                iScoreMosAppear--;
                if (iScoreMosAppear == -10)
                {
                    iScoreMosAppear = 0;
                }
            }

            // MenuButton closes the whole menu from any state, even from inside a list or the
            // scaling step.
            if (xInputMenu.MenuButton.bPressed)
            {
                ExitMenu();
                master.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                return;
            }

            if (!bInList)
            {
                if (xInputMenu.Left.bPressed || xInputMenu.Right.bPressed)
                {
                    // With two categories, either direction flips between 0 and 1.
                    iSelectedCategory = (iSelectedCategory + 1) % 2;
                    master.xSoundSystem.PlayInterfaceCue("Menu_Move");
                }

                if (xInputMenu.MenuBack.bPressed)
                {
                    ExitMenu();
                    master.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                }

                // Category 0 opens the challenge list and starts the score panel. Category 1 opens
                // the grid at index 0 with the scroll reset and that boss highlighted.
                if (xInputMenu.Action.bPressed)
                {
                    if (iSelectedCategory == 0)
                    {
                        iScoreMosAppear = 1;
                        bInList = true;
                        master.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                        iListSelection = 0;
                    }
                    else if (iSelectedCategory == 1)
                    {
                        bInList = true;
                        master.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                        iListSelection = 0;
                        iScrollOffset = 0;
                        enSelectedEncounter = lenBossEncountersFullList[iListSelection];
                    }
                }
            }
            else if (iSelectedCategory == 0)
            {
                // Challenge list: Up from 0 wraps to the last entry and Down past the last entry
                // wraps to 0, so with four challenges the index stays within 0 to 3.
                bool bMoved = false;

                if (xInputMenu.Up.bPressed)
                {
                    iListSelection--;
                    if (iListSelection < 0)
                    {
                        if (iSelectedCategory == 0)
                        {
                            iListSelection = lenChallangesAsList.Count - 1;
                        }
                        else
                        {
                            iListSelection = lenVersusAsList.Count - 1;
                        }
                    }
                    bMoved = true;
                }
                else if (xInputMenu.Down.bPressed)
                {
                    iListSelection++;
                    if (iSelectedCategory == 0)
                    {
                        if (iListSelection >= lenChallangesAsList.Count)
                        {
                            iListSelection = 0;
                        }
                    }
                    else
                    {
                        if (iListSelection >= lenVersusAsList.Count)
                        {
                            iListSelection = 0;
                        }
                    }
                    bMoved = true;
                }

                if (bMoved)
                {
                    master.xSoundSystem.PlayInterfaceCue("Menu_Move");
                }

                // Back returns to the tabs and starts the score panel's closing count.
                if (xInputMenu.MenuBack.bPressed)
                {
                    bInList = false;
                    master.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                    iScoreMosAppear = -1;
                }

                if (xInputMenu.Action.bPressed)
                {
                    // A locked challenge ignores Action and plays no sound.
                    if (iSelectedCategory == 0 && denbChallengeAvailable[lenChallangesAsList[iListSelection]])
                    {
                        StartChallange(lenChallangesAsList[iListSelection]);
                    }
                }
            }
            else if (!bInScalingSelect)
            {
                // Boss grid: three columns, with index = row * 3 + column and a possibly short
                // last row.
                bool bMoved = false;

                if (xInputMenu.Up.bPressed)
                {
                    iListSelection-=3;
                    if (iListSelection < 0)
                    {
                        // Column of the last entry, so the last row holds columns 0 through
                        // iOublies.
                        int iOublies = (lenBossEncountersFullList.Count - 1) % 3;
                        int temp = iListSelection + 3;
                        if (temp > iOublies)
                            temp = iOublies;
                        // Wraps to the same column in the last row, clamped to its last entry.
                        // With 29 bosses iOublies is 1: Up from 2 gives -1, temp 2 is clamped to
                        // 1, and the result is 9 * 3 + 1 = 28; Up from 0 gives 27.
                        iListSelection = ((lenBossEncountersFullList.Count - 1) / 3) * 3 + temp;
                    }

                    bMoved = true;
                }
                else if (xInputMenu.Down.bPressed)
                {
                    iListSelection+=3;
                    if (iListSelection >= lenBossEncountersFullList.Count)
                    {
                        // If the last row has this column, wrap to the top of it; otherwise land
                        // on the last entry. With 29 bosses, Down from 27 gives 30, column 0, so
                        // it goes to 0; Down from 26 gives 29, column 2, which is past the last
                        // column 1, so it goes to 28.
                        if (((lenBossEncountersFullList.Count - 1) % 3) >= iListSelection % 3)
                            iListSelection = iListSelection % 3;
                        else
                            iListSelection = lenBossEncountersFullList.Count - 1;
                    }

                    bMoved = true;
                }
                
                if (xInputMenu.Right.bPressed)
                {
                    iListSelection++;
                    if (iListSelection >= lenBossEncountersFullList.Count)
                    {
                        // Right from the last entry returns to the start of the last row, for
                        // example 28 to 27.
                        iListSelection = ((lenBossEncountersFullList.Count - 1) / 3) * 3;
                    }
                    else if (iListSelection % 3 == 0)
                    {
                        // Right from the end of a full row wraps to that row's start, for example
                        // 5 to 6 and back to 3.
                        iListSelection -= 3;
                    }
                    bMoved = true;
                }
                else if (xInputMenu.Left.bPressed)
                {
                    iListSelection--;
                    // C# % keeps the sign, so -1 % 3 is -1 and the < 0 test is needed for index 0.
                    // Left from a row start jumps to the row's end: 3 gives 5, 0 gives -1 and then
                    // 2, and 27 gives 26, then 29, clamped to 28.
                    if (iListSelection % 3 == 2 || iListSelection < 0)
                    {
                        iListSelection += 3;
                        if (iListSelection >= lenBossEncountersFullList.Count)
                        {
                            iListSelection = lenBossEncountersFullList.Count - 1;
                        }
                    }
                    bMoved = true;
                }

                // Only a move updates the highlight, scroll and scaling, so the scaling step opens
                // on option 1 after any move and keeps its last choice otherwise.
                if (bMoved)
                {
                    master.xSoundSystem.PlayInterfaceCue("Menu_Move");

                    // Trigger the entry description
                    enSelectedEncounter = lenBossEncountersFullList[iListSelection];

                    // Do scroll offset manipulation
                    if (iListSelection / 3 > iScrollOffset + 1)
                    {
                        // Keeps the selected row at iScrollOffset or one below it; for example,
                        // moving to index 28 (row 9) sets the offset to 8.
                        iScrollOffset = (iListSelection / 3) - 1;
                    }
                    if (iListSelection / 3 < iScrollOffset)
                    {
                        // Moving above the window makes the selected row the top one; for example,
                        // wrapping from 28 up to 1 sets the offset to 0.
                        iScrollOffset = (iListSelection / 3);
                    }

                    // Reset enemy scaling selection
                    iSelectedScaling = 1;
                }

                if (xInputMenu.MenuBack.bPressed)
                {
                    master.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                    bInList = false;
                }

                // Only an unlocked boss opens the scaling step; locked entries can be browsed but
                // not confirmed.
                if (xInputMenu.Action.bPressed &&
                    lenBossEncountersAvailable.Contains(lenBossEncountersFullList[iListSelection]))
                {
                    // Initialize challege request
                    bInScalingSelect = true;
                    master.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                }
            }
            else
            {
                // Three options, 0 to 2, wrapping in both directions; Back returns to the grid
                // with the choice kept.
                if (xInputMenu.Down.bPressed)
                {
                    iSelectedScaling++;
                    if (iSelectedScaling >= 3)
                    {
                        iSelectedScaling = 0;
                    }
                    master.xSoundSystem.PlayInterfaceCue("Menu_Move");
                }
                else if (xInputMenu.Up.bPressed)
                {
                    iSelectedScaling--;
                    if (iSelectedScaling < 0)
                    {
                        iSelectedScaling = 2;
                    }
                    master.xSoundSystem.PlayInterfaceCue("Menu_Move");
                }

                if (xInputMenu.MenuBack.bPressed)
                {
                    master.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                    bInScalingSelect = false;
                }

                if (xInputMenu.Action.bPressed)
                {
                    // Both values are stored on the local player's entity under fixed keys before
                    // the level switch, with the encounter stored as its enum's integer value.
                    CAS.LocalPlayer.xEntity.dsfArbitraryTemporaryValues["ArenaEncounter"] = (int)enSelectedEncounter;
                    CAS.LocalPlayer.xEntity.dsfArbitraryTemporaryValues["ArenaScaling"] = iSelectedScaling;

                    // Tell the clients which encounter to set up
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        // Only the server sends this. The message is two header bytes, the
                        // encounter as an int, and the scaling cast to a byte, which fits 0 to 2;
                        // receivers must read the fields in this order. ReliableOrdered delivery
                        // in Lidgren makes it arrive once and in order with other messages on that
                        // channel.
                        OutMessage xMessage = Program.game._Network_CreateMessage();
                        xMessage.Write((byte)253);
                        xMessage.Write((byte)131);
                        xMessage.Write((int)enSelectedEncounter);
                        xMessage.Write((byte)iSelectedScaling);
                        Program.game._Network_SendMessage(xMessage, SequenceChannel.StateStuff_4, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                    }

                    // The same switch, string flag, dialogue end and OnTrueExit sequence that
                    // StartChallange uses, aimed here at the boss refight base level.
                    master._Level_PrepareSwitch(LevelBlueprint.GetBlueprint(Level.ZoneEnum.ArenaBossRefightBaseLevel), 0, 0, -1, Level.ZoneEnum.None, false);
                    master.xGameSessionData.hsActiveStringFlags.Add("EnterArena_Mos");
                    master.xDialogueSystem.EndDialogueFinal();
                    OnTrueExit();
                }
            }
        }

        /// <summary>
        /// The cue, the new holder and the game-over zoning run before any branch, so they happen
        /// even for a type with no branch below, and such a type leaves the menu open. Each matched
        /// type runs the same four steps in the same order.
        /// </summary>
        public void StartChallange(ChallengeDataHolder.ChallangeType enType)
        {
            master.xSoundSystem.PlayInterfaceCue("Menu_Confirmed");
            // The challenge's bagman counts its time and hits here.
            master.xChallengeData = new ChallengeDataHolder(enType);
            // A lost challenge leads back to the reception, as a lost boss refight does (leaving the arena cancels it).
            master.xStateMaster.xGameOverControl.SetGameOverZoning(Level.ZoneEnum.EvergrindArenaReception, 2, 0);

            // Challenge01_SuperTrials
            if (enType == ChallengeDataHolder.ChallangeType.Challenge01_SuperTrials)
            {
                // Only the third argument differs between branches: 1 here, 2 and 3 for the next
                // two, and 6, 7 and 8 for the gauntlets.
                master._Level_PrepareSwitch(LevelBlueprint.GetBlueprint(Level.ZoneEnum.EvergrindArena01), 0, 1, -1, Level.ZoneEnum.None, false);
                master.xGameSessionData.hsActiveStringFlags.Add("EnterArena_Mos");
                master.xDialogueSystem.EndDialogueFinal();
                OnTrueExit();
                    
            }
            //Challenge02_DodgeBall
            else if (enType == ChallengeDataHolder.ChallangeType.Challenge02_DodgeBall)
            {
                master._Level_PrepareSwitch(LevelBlueprint.GetBlueprint(Level.ZoneEnum.EvergrindArena01), 0, 2, -1, Level.ZoneEnum.None, false);
                master.xGameSessionData.hsActiveStringFlags.Add("EnterArena_Mos");
                master.xDialogueSystem.EndDialogueFinal();
                OnTrueExit();
            }
            // Challenge03_KingSlime
            else if (enType == ChallengeDataHolder.ChallangeType.Challenge03_KingSlime)
            {
                master._Level_PrepareSwitch(LevelBlueprint.GetBlueprint(Level.ZoneEnum.EvergrindArena01), 0, 3, -1, Level.ZoneEnum.None, false);
                master.xGameSessionData.hsActiveStringFlags.Add("EnterArena_Mos");
                master.xDialogueSystem.EndDialogueFinal();
                OnTrueExit();
            }                
            // Challenge04_Gauntlet02
            else if (enType == ChallengeDataHolder.ChallangeType.Challenge04_Gauntlet02)
            {
                master._Level_PrepareSwitch(LevelBlueprint.GetBlueprint(Level.ZoneEnum.EvergrindArena01), 0, 6, -1, Level.ZoneEnum.None, false);
                master.xGameSessionData.hsActiveStringFlags.Add("EnterArena_Mos");
                master.xDialogueSystem.EndDialogueFinal();
                OnTrueExit();
            }
            // Challenge05_Gauntlet03
            else if (enType == ChallengeDataHolder.ChallangeType.Challenge05_Gauntlet03)
            {
                master._Level_PrepareSwitch(LevelBlueprint.GetBlueprint(Level.ZoneEnum.EvergrindArena01), 0, 7, -1, Level.ZoneEnum.None, false);
                master.xGameSessionData.hsActiveStringFlags.Add("EnterArena_Mos");
                master.xDialogueSystem.EndDialogueFinal();
                OnTrueExit();
            }                
            // Challenge06_Gauntlet04
            else if (enType == ChallengeDataHolder.ChallangeType.Challenge06_Gauntlet04)
            {
                master._Level_PrepareSwitch(LevelBlueprint.GetBlueprint(Level.ZoneEnum.EvergrindArena01), 0, 8, -1, Level.ZoneEnum.None, false);
                master.xGameSessionData.hsActiveStringFlags.Add("EnterArena_Mos");
                master.xDialogueSystem.EndDialogueFinal();
                OnTrueExit();
            }  
        }
    }
}
