using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    /// <summary>
    /// Data kept across sessions: the save slot lists, the main menu state and the arcade
    /// (roguelike) progress of the local player and of the server.
    /// </summary>
    public class GlobalData
    {
        public MainMenu xMainMenuData = new MainMenu();
        public RogueLikePersistentData xLocalRoguelikeData = new RogueLikePersistentData();
        public RogueLikePersistentData xServerRoguelikeData = new RogueLikePersistentData();

        /// <summary>The arcade data the current world runs on: the server's for a client, else the local one.</summary>
        public RogueLikePersistentData WorldRelevantData
        {
            get
            {
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    return xServerRoguelikeData;
                return xLocalRoguelikeData;
            }
        }

        public List<SaveFileCharacterInfo> lxCharacterSaves = new List<SaveFileCharacterInfo>();
        public List<SaveFileWorldInfo> lxWorldSaves = new List<SaveFileWorldInfo>();

        public bool bNeverShowTranslationVotePopup;
        public bool bHasSeenTheTranslationWelcome;
        public HashSet<string> hsTranslationsAwareOf = new HashSet<string>();
        public HashSet<string> hsTranslationsVotedFor = new HashSet<string>();
        public Dictionary<string, int> dsiTimeSpentPlayingWithTranslations = new Dictionary<string, int>();

        /// <summary>The main menu: which page shows, the selections on each page and its textures.</summary>
        public class MainMenu
        {
            public enum MenuLevel
            {
                Null,
                PreMenu,
                PushStart,
                TopMenu,
                CharacterSelect,
                CharacterCreation,
                EnterName,
                SelectMultiOrSingle,
                SelectCreateOrRandom,
                SelectDifficulty,
                Highscore,
                Multiplayer,
                FindSteamGameToJoin,
                ClientEnterIP,
                Lobby,
                OptionsTop,
                Options,
                BrowseTranslations,
                PatchNotes,
                UpdateSettings,
            }

            public enum CharCreationLevel
            {
                FigureIt,
                HairStyle,
                HairColor,
                Skin,
                Poncho,
                Sweater,
                Pants,
            }

            public enum MultiplayerLevel
            {
                Root,
                Top,
                HostEnterPass,
            }

            public enum OptionsLevel
            {
                Game,
                Video,
                Audio,
                KeyboardRebind,
            }

            public enum ClientJoinLevel
            {
                EnterIP,
                ClientEnterIP,
                ClientEnterPass,
            }

            public enum CharSelectReason
            {
                SinglePlayer,
                MultiPlayerHost,
                MultiPlayerJoin,
            }

            public enum LeaderboardType
            {
                Global,
                GlobalAroundUser,
                FriendsOnly,
            }

            /// <summary>The patch note list; index 0 is the current version.</summary>
            public class PatchNoteMenu
            {
                public class PatchNotes
                {
                    public string sPatchName;
                }

                public static List<PatchNotes> lxNotes = new List<PatchNotes>();
                public static string sLastRead = "";
                public static int iAggregateNumber = 0;
            }

            public List<RenderTarget2D> lxCharacterBadges = new List<RenderTarget2D>();
            public List<GameButton> lxKeyboardButtonsToRebind = new List<GameButton>();
            public GameButton xButtonToRebind;
            public SpriteFont fontChat;

            public bool bActionButtonDelayGuard;
            public bool bAutoSendLobbyChatMessage;
            public bool bAutoStart;
            public bool bDisplayInvalidVersionError;
            public bool bFetchingSteamHighScores;
            public bool bInCharDelete;
            public bool bInPreGameThread;
            public bool bInviteScreenUp;
            public bool bJustChangedToAroundUser;
            public bool bLockInput;
            public bool bSteamClientConnect_Connecting;
            public bool bSteamOverlayUp;
            public bool bWaitingForLocalUserScore;
            public Dictionary<ulong, Utility.CInt> diiInviteDelayTimer = new Dictionary<ulong, Utility.CInt>();
            public CharCreationLevel enCharCreationLevel;
            public CharSelectReason enCharSelectReason;
            public ClientJoinLevel enClientJoinLevel;
            public Options.FullScreenOption enFullScreenOption;
            public LeaderboardType enLeaderboardType;
            public MenuLevel enMenuLevel = MenuLevel.PreMenu;
            public MultiplayerLevel enMultiplayerLevel;
            public OptionsLevel enOptionsLevel;
            public StateMaster.GameModes enSteamClientConnect_GameMode;
            public MenuLevel enTargetMenuLevel = MenuLevel.Null;
            public float fCurrentMenuAlpha;
            public float fFloatingPageSelect;
            public float fHighScoreViewOffset;
            public float fNewScoresFadeInAwYeah;
            public int iBackupRestoreSlot;
            public int iCharCreatePick;
            public int iCharCreateTop;
            public int iCharSelectFlash;
            public int iClientConnectLevel;
            public int iCreateNewChar;
            public int iCreateOrRandomizeRogueSelection;
            public int iCreationCurrentBodyType;
            public int iCurrentCharSelectPage;
            public int iDifficultySelection;
            public int iDropInSelection;
            public int iHighScoreOffset;
            public int iHighScoreSelection;
            public int iInCharDeleteConfirm;
            public int iInviteScreenAppearOrDisappear;
            public int iInviteScreenScrollOffset;
            public int iInviteScreenSelection;
            public int iItemShareSelection;
            public int iLanguageIndex;
            public int iLeftMostHighScoreOnSearchStart;
            public int iMentorshipSelection;
            public int iMultiOrSingleplayerSelection;
            public int iMultiplayerLobbySelection;
            public int iMultiplayerRootSelection;
            public int iMultiplayerSetPasswordSelection;
            public int iOptionsHPBarSelection;
            public int iPreMenuCounter;
            public int iRebindError;
            public int iSaveRecoveredPopup;
            public int iSelectedChar;
            public int iSelectedSpawnPoint;
            public int iServerRejectPosition;
            public int iTopMenuSelection;
            public int iTotalEntriesInCurrentLeaderboard;
            public int iVoteForTranslationPopup;
            public int iZoomOption;
            public List<string> lsKeyboardButtonsNames = new List<string>();
            public string sAutoSwitchToTranslation = "";
            public string sClientConnectMessage = "";
            public string sIPEntered = "";
            public string sMultiplayerServerPassword = "";
            public string sRogueName = "";
            public string sServerRejectMessage = "";
            public Texture2D txArrowLeft;
            public Texture2D txArrowRight;
            public Texture2D txBetaText;
            public Texture2D txButtonLeft;
            public Texture2D txButtonMid;
            public Texture2D txChar_ColorPick;
            public Texture2D txChar_ColorPickFrame;
            public Texture2D txChar_GenderFemale;
            public Texture2D txChar_GenderMale;
            public Texture2D txChar_HairStyleBG;
            public Texture2D txChar_HairStyleF;
            public Texture2D txChar_HairStyleFrame;
            public Texture2D txChar_HairStyleM;
            public Texture2D txChar_PortraitBkg;
            public Texture2D txChar_SkinColorPick;
            public Texture2D txChar_SkinColorPickFrame;
            public Texture2D txCharname_Left;
            public Texture2D txCharname_Mid;
            public Texture2D txCharname_Right;
            public Texture2D txCharslot;
            public Texture2D txCharslot_Blink;
            public Texture2D txCharslot_Delete;
            public Texture2D txCharslot_Delete_USure;
            public Texture2D txDemoText;
            public Texture2D txDifficulty_hard;
            public Texture2D txDifficulty_hardinfo;
            public Texture2D txDifficulty_normal;
            public Texture2D txDifficulty_normalinfo;
            public Texture2D txDifficulty_note;
            public Texture2D txDifficulty_window;
            public Texture2D txEmptyslot;
            public Texture2D txEmptyslot_Delete;
            public Texture2D txHighScores_BoxGeneric;
            public Texture2D txHighScores_BoxTop2;
            public Texture2D txHighScores_BoxTop3;
            public Texture2D txHighScores_BoxTop3_3P;
            public Texture2D txHighScores_BoxTop3_Friends;
            public Texture2D txHighScores_HashTag;
            public Texture2D txHighScores_Numbers;
            public Texture2D txHighScores_SpecialFrameBot;
            public Texture2D txHighScores_SpecialFrameTop;
            public Texture2D txHighScores_SpecialHeart;
            public Texture2D txHighScores_SpecialStar;
            public Texture2D txHighScores_UnknownPlayer;
            public Texture2D txLanguageBrowser_PopUp_BubbleLeft;
            public Texture2D txLanguageBrowser_PopUp_BubbleMid;
            public Texture2D txLanguageBrowser_PopUp_BubbleRight;
            public Texture2D txLanguageBrowser_PopUp_BubbleTwirp;
            public Texture2D txLanguageBrowser_PopUp_InfoBot;
            public Texture2D txLanguageBrowser_PopUp_InfoMid;
            public Texture2D txLanguageBrowser_PopUp_InfoTop;
            public Texture2D txLanguageBrowser_PopUp_MainBot;
            public Texture2D txLanguageBrowser_PopUp_MainMid;
            public Texture2D txLanguageBrowser_PopUp_MainTop;
            public Texture2D txLanguageBrowser_PopUp_ReadingGirl;
            public Texture2D txLoadingCircle;
            public Texture2D txMP_LobbyChatBox;
            public Texture2D txMP_LobbyChatInput;
            public Texture2D txMP_LobbyInvites_EntryBkg;
            public Texture2D txMP_LobbyInvites_MainBkg;
            public Texture2D txMP_LobbyInvites_NameBkg_Left;
            public Texture2D txMP_LobbyInvites_NameBkg_Mid;
            public Texture2D txMP_LobbyInvites_NameBkg_Right;
            public Texture2D txMP_LobbyInvites_StatusBkg_Left;
            public Texture2D txMP_LobbyInvites_StatusBkg_Mid;
            public Texture2D txMP_LobbyInvites_StatusBkg_Right;
            public Texture2D txMP_LobbyInvites_Status_Away;
            public Texture2D txMP_LobbyInvites_Status_Busy;
            public Texture2D txMP_LobbyInvites_Status_Online;
            public Texture2D txMP_LobbyInvites_Status_Playing;
            public Texture2D txMP_LobbyScrollBkg;
            public Texture2D txMP_LobbyScrollBot;
            public Texture2D txMP_LobbyScrollMid;
            public Texture2D txMP_LobbyScrollTop;
            public Texture2D txMP_NetworkNoticeArrow;
            public Texture2D txMP_Notice;
            public Texture2D txMP_PasswordBox;
            public Texture2D txMainBoxBot;
            public Texture2D txMainBoxBotLeft;
            public Texture2D txMainBoxLeft;
            public Texture2D txMainBoxTop;
            public Texture2D txMainBoxTopLeft;
            public Texture2D txOptions_KeyConfig;
            public Texture2D txOptions_Keyboard;
            public Texture2D txOptions_No;
            public Texture2D txOptions_Volumebar;
            public Texture2D txOptions_VolumebarFill;
            public Texture2D txOptions_Yes;
            public Texture2D txPatchNote_Dot;
            public Texture2D txPressAnyKey;
            public Texture2D txSecretsOfElmevoLogo;
            public Texture2D txTopLevelMidbox;

            /// <summary>Starts the move to another menu page; input waits until it is done.</summary>
            public void Transition(MenuLevel enTarget)
            {
                enTargetMenuLevel = enTarget;
            }
        }

        /// <summary>Arcade mode progress that lasts between runs.</summary>
        public class RogueLikePersistentData
        {
            public HashSet<FlagCodex.FlagID> henActiveFlags = new HashSet<FlagCodex.FlagID>();
            public Quests.QuestCodex.QuestID enActiveQuest = Quests.QuestCodex.QuestID.None;
            public List<Quests.QuestCodex.QuestID> lenCompletedQuests = new List<Quests.QuestCodex.QuestID>();
            public HashSet<NPCCodex.NPCTypes> henNPCSeen = new HashSet<NPCCodex.NPCTypes>();
            public List<ItemCodex.ItemTypes> lenAquiredTransferrableItems = new List<ItemCodex.ItemTypes>();
            public List<ItemCodex.ItemTypes> lenAquiredScoreRewards = new List<ItemCodex.ItemTypes>();
            public HashSet<ItemCodex.ItemTypes> henFishesCaughtWithAquariumBuilt = new HashSet<ItemCodex.ItemTypes>();
            public Dictionary<string, Utility.CInt> dsiLatestTrunkBanterConcepts = new Dictionary<string, Utility.CInt>();
            public RogueLikeMode.Perks enPerkSlot01 = RogueLikeMode.Perks.None;
            public RogueLikeMode.Perks enPerkSlot02 = RogueLikeMode.Perks.None;
            public RogueLikeMode.Perks enPerkSlot03 = RogueLikeMode.Perks.None;
            public int iEssence;
            public int iSavedGold;
            public int iHighestFloor;
            public int iAccumulatedScore;
            public int iPerkSlots;
            public int iRoguelike_NextEssence;
            public int iSaveRotation;
            public int iUniqueID;
            public int iTimesDiedOnHighestFloor;
            public int iFloorOnLatestDeath;
            public int iTimesReachedChestIsland;
            public float fScoreMultiplier = 1f;
            public byte byPetSizeLevel;
            public byte byReplayPrivacySetting;
            public byte byCatalystsEquipped;
            public bool bShowOtherPeoplesFishes;
            public bool bOption_TrunkActivated;
            public bool bOption_SubmitHighscores = true;
            public bool bNightInArcadia;
            public bool bFurnitureInBox;
            public string sSavedName = "";
        }
    }
}
