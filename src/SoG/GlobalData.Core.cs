/*
 * Holds the state that outlives a single play session: the character and world save slot lists,
 * saved connection addresses, translation preferences, the main menu's page, selections and
 * textures, and the arcade progress kept between runs. Arcade progress exists twice, once for this
 * machine and once as received from the host, and WorldRelevantData picks one by network role, so
 * world code that reads it through that property follows the right copy. The menu needs
 * LoadTextures for its art and Init for its clouds and creation display before it draws;
 * Transition only records a target page. The arcade Stats and high score entries have their own
 * binary write and read methods, and each read must mirror its write field for field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    /// <summary>
    /// Data kept across sessions: the save slot lists, the main menu state and the arcade
    /// (roguelike) progress of the local player and of the server.
    /// </summary>
    public partial class GlobalData
    {
        /// <summary>
        /// Created together with GlobalData, so the menu state exists before LoadTextures or Init
        /// run; its textures and clouds stay null until those calls.
        /// </summary>
        public MainMenu xMainMenuData = new MainMenu();
        /// <summary>
        /// Arcade progress of the player on this machine.
        /// </summary>
        public RogueLikePersistentData xLocalRoguelikeData = new RogueLikePersistentData();
        /// <summary>
        /// The host's copy of the arcade data; WorldRelevantData hands it out in place of the local
        /// copy only while this machine is a client.
        /// </summary>
        public RogueLikePersistentData xServerRoguelikeData = new RogueLikePersistentData();

        /// <summary>The arcade data the current world runs on: the server's for a client, else the local one.</summary>
        public RogueLikePersistentData WorldRelevantData
        {
            get
            {
                // Only the Client role switches to the server copy; every other role value falls
                // through to the local data.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    return xServerRoguelikeData;
                return xLocalRoguelikeData;
            }
        }

        /// <summary>
        /// Character save slots, one SaveFileCharacterInfo per slot.
        /// </summary>
        public List<SaveFileCharacterInfo> lxCharacterSaves = new List<SaveFileCharacterInfo>();
        public List<SaveFileWorldInfo> lxWorldSaves = new List<SaveFileWorldInfo>();

        /// <summary>Set only by the Steam ownership check for the pre-order DLC.</summary>
        public static bool bOwnsPreOrderHatDLC = false;

        /// <summary>An address the player has connected to before.</summary>
        public class SavedIP
        {
            /// <summary>
            /// The spelling sAdress is the field's own name; both fields are stored exactly as
            /// passed to the constructor, with no check or trimming.
            /// </summary>
            public string sAdress;
            public string sIdentifier;

            public SavedIP(string sAdress, string sIdentifier)
            {
                this.sAdress = sAdress;
                this.sIdentifier = sIdentifier;
            }
        }

        /// <summary>
        /// Connections remembered for reuse; the list allows the same address to appear more than
        /// once, since nothing here tests for it.
        /// </summary>
        public List<SavedIP> lxSavedIPs = new List<SavedIP>();

        public bool bNeverShowTranslationVotePopup;
        public bool bHasSeenTheTranslationWelcome;
        /// <summary>
        /// A HashSet, so marking the same translation string twice keeps a single entry.
        /// </summary>
        public HashSet<string> hsTranslationsAwareOf = new HashSet<string>();
        public HashSet<string> hsTranslationsVotedFor = new HashSet<string>();
        /// <summary>
        /// Time values are uint, so a total cannot go below zero; a translation string with no
        /// entry has no time recorded.
        /// </summary>
        public Dictionary<string, uint> dsiTimeSpentPlayingWithTranslations = new Dictionary<string, uint>();

        /// <summary>The main menu: which page shows, the selections on each page and its textures.</summary>
        public partial class MainMenu
        {
            /// <summary>
            /// Null marks "no page": enTargetMenuLevel starts at it and Init resets it to it,
            /// meaning no transition is pending. PreMenu is the first page shown, both as the field
            /// default and after Init.
            /// </summary>
            public enum MenuLevel
            {
                Null,
                PreMenu,
                PushStart,
                TopMenu,
                OptionsTop,
                SelectMultiOrSingle,
                SelectCreateOrRandom,
                Multiplayer,
                SelectDifficulty,
                CharacterSelect,
                CharacterCreation,
                EnterName,
                Highscore,
                FindSteamGameToJoin,
                ClientEnterIP,
                Lobby,
                Options,
                BrowseTranslations,
                PatchNotes,
                UpdateSettings,
            }

            /// <summary>
            /// Steps of character creation. The values count up from 0 in declaration order, so
            /// FigureIt (0) is what enCharCreationLevel holds before anything is assigned.
            /// </summary>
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

            /// <summary>
            /// Both Root and Top carry 0, so enMultiplayerLevel starts at that level and a
            /// comparison with either name matches the same state.
            /// </summary>
            public enum MultiplayerLevel
            {
                Root,
                // The page's input calls its first level Top, its drawing calls it Root.
                Top = Root,
                /// <summary>
                /// Has value 1: a member without an initializer is one more than the member before
                /// it, and that member is the alias Top with value 0.
                /// </summary>
                HostEnterPass,
            }

            public enum OptionsLevel
            {
                Game,
                Video,
                Audio,
                KeyboardRebind,
            }

            /// <summary>
            /// EnterIP is 0 and the alias ClientEnterIP shares it, so enClientJoinLevel starts on
            /// the address step under either name.
            /// </summary>
            public enum ClientJoinLevel
            {
                EnterIP,
                // The join page's input calls the address step ClientEnterIP, its drawing EnterIP.
                ClientEnterIP = EnterIP,
                /// <summary>
                /// Has value 1, one past the alias at 0, so it still comes right after the address
                /// step.
                /// </summary>
                ClientEnterPass,
            }

            /// <summary>
            /// Why character select was opened: to play alone, to host, or to join another game.
            /// </summary>
            public enum CharSelectReason
            {
                SinglePlayer,
                MultiPlayerHost,
                MultiPlayerJoin,
            }

            /// <summary>
            /// Which leaderboard view is fetched; Global (0) is the default of enLeaderboardType.
            /// </summary>
            public enum LeaderboardType
            {
                Global,
                GlobalAroundUser,
                FriendsOnly,
            }

            /// <summary>The patch note list; index 0 is the current version.</summary>
            public class PatchNoteMenu
            {
                /// <summary>
                /// One version's notes. Strings start empty and lists start allocated, so code
                /// reading a note that was never filled gets empty values rather than null.
                /// </summary>
                public class PatchNotes
                {
                    public string sPatchName = "";
                    public string sShortDescription = "";
                    public List<string> lsAdditions = new List<string>();
                    public List<string> lsChanges = new List<string>();
                    public List<string> lsBugFixes = new List<string>();
                }

                /// <summary>
                /// Static, so every PatchNoteMenu instance reads the same note list, as do
                /// sLastRead and iAggregateNumber below.
                /// </summary>
                public static List<PatchNotes> lxNotes = new List<PatchNotes>();
                public static string sLastRead = "";
                public static int iAggregateNumber = 0;

                /// <summary>
                /// Per-menu position: an index into the static lxNotes, plus the scroll offset
                /// inside the shown note.
                /// </summary>
                public int iCurrentPatchNoteIndex;
                public int iScrollOffset;
                public bool bShowAggregate;
                public bool bReachedEnd;
            }

            /// <summary>
            /// A parameterless callback type with no return value; pWaitForPlayerLoad is declared
            /// with it.
            /// </summary>
            public delegate void Bananen();

            /// <summary>
            /// Opaque colour with red 16, green 86, blue 117; this three-int Color constructor sets
            /// alpha to 255.
            /// </summary>
            public static readonly Color MainMenuOutlineBlue = new Color(16, 86, 117);

            /// <summary>A character shown in the menus: body, hair, hat and facegear, drawn into rt2dPreRender.</summary>
            public partial class CharacterDisplay
            {
                /// <summary>
                /// The index order here fixes the layout of the texture arrays: index 0 Up, 1
                /// Right, 2 Down, 3 Left, so txBaseMaleTextures[2] holds the idle sprite facing
                /// down.
                /// </summary>
                static readonly string[] asDirections = { "Up", "Right", "Down", "Left" };

                public bool bIsMale = true;
                /// <summary>
                /// The body type is a single char; 'B' is also what CreateEmpty passes.
                /// </summary>
                public char chBodyType = 'B';
                /// <summary>
                /// Starts at 2, the index of "Down" in asDirections.
                /// </summary>
                public byte byCharCreationFacing = 2;
                public HairdoInfo xHairdo;
                public HatInfo xHat;
                public FacegearInfo xFacegear;
                /// <summary>
                /// Starts from the TypeA clothing set; the shader arrays below are not built from
                /// it until RefreshShaderValues runs.
                /// </summary>
                public PlayerPalette.ClothingSet xClothingSet = PlayerPalette.GetSet(PlayerPalette.ClothingSet.SetNames.TypeA);
                /// <summary>
                /// Null after the four-argument constructor, which never fills it; only the
                /// PlayerView constructor and explicit RefreshShaderValues calls build this and the
                /// hair colour feed.
                /// </summary>
                public Vector4[] av4ShaderFeed;
                public Vector4[] av4ShaderHairColorFeed;
                /// <summary>
                /// Four entries each, one per entry of asDirections, filled by the constructor.
                /// </summary>
                public Texture2D[] txBaseMaleTextures = new Texture2D[4];
                public Texture2D[] txBaseFemaleTextures = new Texture2D[4];
                /// <summary>
                /// A 150 by 150 target made per display by the constructor, into which the
                /// character is drawn for the menus.
                /// </summary>
                public RenderTarget2D rt2dPreRender;

                /// <summary>
                /// Resolves the hat, facegear and hairdo infos from their codices, loads eight idle
                /// textures and makes a render target, so it needs RenderMaster.contPlayerStuff and
                /// Program.game.GraphicsDevice ready when called; it does not touch the shader
                /// arrays.
                /// </summary>
                public CharacterDisplay(char chBodyType, ItemCodex.ItemTypes enHat, ItemCodex.ItemTypes enFacegear, ItemCodex.ItemTypes enHair)
                {
                    this.chBodyType = chBodyType;
                    xHat = HatCodex.GetHatInfo(enHat);
                    xFacegear = FacegearCodex.GetHatInfo(enFacegear);
                    xHairdo = HairdoCodex.GetHairdoInfo(enHair);
                    for (int i = 0; i < 4; i++)
                    {
                        // Loads both genders' idle textures whatever bIsMale is, so ChangeGender
                        // can flip the flag without loading anything; for i = 2 the paths are
                        // "Sprites/Heroes/Idle/Down" and "Sprites/Heroes/Female/Idle/Down".
                        txBaseMaleTextures[i] = RenderMaster.contPlayerStuff.Load<Texture2D>("Sprites/Heroes/Idle/" + asDirections[i]);
                        txBaseFemaleTextures[i] = RenderMaster.contPlayerStuff.Load<Texture2D>("Sprites/Heroes/Female/Idle/" + asDirections[i]);
                    }
                    // Each constructed display gets its own render target, including each one
                    // built from a PlayerView and each CreateEmpty call.
                    rt2dPreRender = new RenderTarget2D(Program.game.GraphicsDevice, 150, 150);
                }

                /// <summary>A display showing how the player looked in a saved snapshot.</summary>
                public CharacterDisplay(PlayerView xView)
                    : this(xView.xEquipment.chBodyType,
                          xView.xEquipment.xHat == null ? ItemCodex.ItemTypes.Null : xView.xEquipment.xHat.enItemType,
                          xView.xEquipment.xFacegear == null ? ItemCodex.ItemTypes.Null : xView.xEquipment.xFacegear.enItemType,
                          xView.xEquipment.xHairdo.enItemType)
                {
                    // Runs after the chained constructor, which maps a missing hat or facegear to
                    // ItemTypes.Null but reads xHairdo.enItemType directly, so the view's
                    // equipment must carry a hairdo. Gender and clothing are copied here because
                    // that constructor takes neither.
                    bIsMale = xView.xViewStats.bIsMale;
                    xClothingSet = xView.xEquipment.xClothingSet;
                    // Must follow the clothing copy on the line above; called earlier, the shader
                    // arrays would come from the default TypeA set.
                    RefreshShaderValues();
                }

                /// <summary>
                /// Body type 'B', no hat, no facegear and the _Hairdo_Gay hairdo; Init uses this
                /// for the creation display. Its shader arrays stay null until RefreshShaderValues
                /// is called.
                /// </summary>
                public static CharacterDisplay CreateEmpty()
                {
                    return new CharacterDisplay('B', ItemCodex.ItemTypes.Null, ItemCodex.ItemTypes.Null, ItemCodex.ItemTypes._Hairdo_Gay);
                }

                /// <summary>
                /// Rebuilds both shader arrays from xClothingSet, body recolour and hair palette,
                /// so call it after any change to the clothing set. ChangeHair and ChangeGender do
                /// not call it.
                /// </summary>
                public void RefreshShaderValues()
                {
                    // The hair palette is chosen by the set's enHairColor, so a hair colour change
                    // lives in the clothing set, not in the hairdo.
                    av4ShaderFeed = RenderMaster.CreateRecolorArray(xClothingSet);
                    av4ShaderHairColorFeed = PlayerPalette.denHairPalettes[xClothingSet.enHairColor].av4Palette;
                }

                /// <summary>
                /// Replaces only the hairdo info; hair colour and the shader arrays are left as
                /// they are.
                /// </summary>
                public void ChangeHair(ItemCodex.ItemTypes enHair)
                {
                    xHairdo = HairdoCodex.GetHairdoInfo(enHair);
                }

                /// <summary>
                /// Just flips the flag; textures for both genders were loaded in the constructor.
                /// </summary>
                public void ChangeGender()
                {
                    bIsMale = !bIsMale;
                }
            }

            /// <summary>One page of leaderboard entries.</summary>
            public class HighScorePage
            {
                /// <summary>
                /// The list given to the constructor is kept as the same reference, not copied, so
                /// changes made to it later show up in this page and in iEntries.
                /// </summary>
                public List<RogueLikePersistentData.HighScoreEntry> lxEntries;
                /// <summary>
                /// Not set by the constructor; it stays 0 until assigned.
                /// </summary>
                public int iFirstRank;
                /// <summary>
                /// Counted live from the list on every read, so it can never disagree with
                /// lxEntries.
                /// </summary>
                public int iEntries { get { return lxEntries.Count; } }

                public HighScorePage(List<RogueLikePersistentData.HighScoreEntry> lxEntries)
                {
                    this.lxEntries = lxEntries;
                }
            }

            /// <summary>The chat box of the multiplayer lobby.</summary>
            public class LobbyChat
            {
                /// <summary>
                /// Chat lines; auto scroll starts on, and the total length and scroll position
                /// start at 0.
                /// </summary>
                public List<string> lsMessages = new List<string>();
                public int iTotalLength;
                public int iCurrentScroll;
                public bool bAutoScroll = true;
            }

            /// <summary>The browser for community translations.</summary>
            public class TranslationsMenu
            {
                /// <summary>
                /// The group of the translation browser that has input focus; a new menu starts on
                /// the search bar.
                /// </summary>
                public enum CurrentGroup
                {
                    OnSearchBar,
                    InSearchSuggestions,
                    InTranslations,
                    Subscribe,
                    Waiting,
                }

                public CurrentGroup enCurrentGroup = CurrentGroup.OnSearchBar;
                public int iSelectedTranslation;
                public int iSelectedSuggestion;
                public int iSubscribeSelection;
                public int iTranslationDownloadState;
                public int iTranslationDownloadProgress;
                public int iTimeInDownload;
                public bool bCurrentlySubscribing;
                public bool bReturnedEmptyResult;
                public float fScrollOffset_Current;
                /// <summary>
                /// Starts empty, so the first frame's search text is compared against an empty
                /// string.
                /// </summary>
                public string sSearchInputLastFrame = "";
                public List<string> lsCurrentSearchSuggestions = new List<string>();
                public List<string> lsSearchSuggestionsNative = new List<string>();
                public List<string> lsSearchSuggestionsEnglish = new List<string>();
                /// <summary>
                /// Maps a native-language suggestion to its English form, alongside the two
                /// parallel suggestion lists above.
                /// </summary>
                public Dictionary<string, string> dssNativeToEnglish = new Dictionary<string, string>();
                public List<TranslationQueryData> lxDisplayTranslations = new List<TranslationQueryData>();
                /// <summary>
                /// Downloaded translations keyed by a ulong id; a key can hold only one entry, so
                /// storing the same id again replaces the earlier data.
                /// </summary>
                public Dictionary<ulong, TranslationQueryData> dixDownloadedTranslations = new Dictionary<ulong, TranslationQueryData>();
                public TranslationQueryData xQueryToSubscribeTo;
            }

            /// <summary>The pages shown when the update channel setting is explained.</summary>
            public class UpdateSettingMenu
            {
                /// <summary>
                /// Starts at page 0.
                /// </summary>
                public int iCurrentPage;
            }

            /// <summary>A cloud of the main menu background.</summary>
            public class MenuCloud
            {
                /// <summary>
                /// Texture and position are both stored as passed; Init creates all seven clouds.
                /// </summary>
                public Texture2D txCloud;
                public Vector2 v2Position;

                public MenuCloud(Texture2D txCloud, Vector2 v2Position)
                {
                    this.txCloud = txCloud;
                    this.v2Position = v2Position;
                }
            }

            /// <summary>
            /// Null until something assigns it; invoking a null delegate throws, so it must be
            /// checked before it is called.
            /// </summary>
            public Bananen pWaitForPlayerLoad;
            public PatchNoteMenu xPatchNoteMenu = new PatchNoteMenu();
            public TranslationsMenu xTranslationMenu = new TranslationsMenu();
            public UpdateSettingMenu xUpdateSettingMenu = new UpdateSettingMenu();
            public LobbyChat xLobbyChat = new LobbyChat();
            /// <summary>
            /// Null until Init, which fills it with CharacterDisplay.CreateEmpty().
            /// </summary>
            public CharacterDisplay xCreationDisplay;
            public List<CharacterDisplay> lxCharacterDisplay = new List<CharacterDisplay>();
            public List<PlayerView> lxCharacterDisplayViews = new List<PlayerView>();
            public List<HighScorePage> lxCurrentHighScorePages = new List<HighScorePage>();
            public List<RogueLikePersistentData.HighScoreEntry> lxHighScoreEntriesToPrerender = new List<RogueLikePersistentData.HighScoreEntry>();
            public List<Steamworks.CSteamID> lxFoundSteamGamesToJoin = new List<Steamworks.CSteamID>();
            public List<Level.ZoneEnum> lenZonesToSpawnIn = new List<Level.ZoneEnum>();
            /// <summary>
            /// Null until Init builds the seven background clouds.
            /// </summary>
            public MenuCloud[] axClouds;
            public InMessage msg4;

            /// <summary>
            /// Render targets for character badges, held in a list that starts empty.
            /// </summary>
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
            /// <summary>
            /// The page now shown; it changes only by assignment, since Transition writes only
            /// enTargetMenuLevel.
            /// </summary>
            public MenuLevel enMenuLevel = MenuLevel.PreMenu;
            public MultiplayerLevel enMultiplayerLevel;
            public OptionsLevel enOptionsLevel;
            public StateMaster.GameModes enSteamClientConnect_GameMode;
            /// <summary>
            /// MenuLevel.Null means no transition is pending; Transition sets a real page here.
            /// </summary>
            public MenuLevel enTargetMenuLevel = MenuLevel.Null;
            /// <summary>
            /// Init sets this to 1f, full opacity.
            /// </summary>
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
            /// <summary>
            /// Seventeen names: four directions, Attack, Shield, L1, then Spell01 to Spell10.
            /// </summary>
            public List<string> lsKeyboardButtonsNames = new List<string> { "Up", "Right", "Down", "Left", "Attack", "Shield", "L1", "Spell01", "Spell02", "Spell03", "Spell04", "Spell05", "Spell06", "Spell07", "Spell08", "Spell09", "Spell10" };
            public string sAutoSwitchToTranslation = "";
            public string sClientConnectMessage = "";
            public string sIPEntered = "";
            public string sMultiplayerServerPassword = "";
            public string sRogueName = "";
            public string sServerRejectMessage = "";
            /// <summary>
            /// Every Texture2D field from here on is filled by LoadTextures through reflection,
            /// from "GUI/MainMenu/" plus the field name without its first two characters;
            /// txArrowLeft loads "GUI/MainMenu/ArrowLeft". Renaming a field changes the asset it
            /// loads, and a new Texture2D field needs a matching asset.
            /// </summary>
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
            /// <summary>
            /// A Texture2D array, not a Texture2D, so the reflection loop skips it; LoadTextures
            /// fills its ten slots from "HighScores_Numbers/0" to "HighScores_Numbers/9".
            /// </summary>
            public Texture2D[] txHighScores_Numbers = new Texture2D[10];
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

            /// <summary>Loads every texture field of the menu from GUI/MainMenu, named after the field without its "tx".</summary>
            public void LoadTextures(Microsoft.Xna.Framework.Content.ContentManager Content)
            {
                // GetFields() with no flags returns public fields only, and the parts of a partial
                // class form one type, so a public Texture2D field declared in any part of
                // MainMenu is loaded here. The type test is exact, so arrays, lists and fields of
                // other types are skipped.
                foreach (System.Reflection.FieldInfo xField in typeof(MainMenu).GetFields())
                    if (xField.FieldType == typeof(Texture2D))
                        xField.SetValue(this, Content.Load<Texture2D>("GUI/MainMenu/" + xField.Name.Substring(2)));
                // The digit textures are loaded by index, because their names are numbers rather
                // than field names.
                for (int i = 0; i < txHighScores_Numbers.Length; i++)
                    txHighScores_Numbers[i] = Content.Load<Texture2D>("GUI/MainMenu/HighScores_Numbers/" + i);
                // Takes whatever FontManager.Reg7 holds when this runs.
                fontChat = FontManager.Reg7;
            }

            /// <summary>Places the background clouds (the splash screen's cloud art) and the creation display.</summary>
            public void Init()
            {
                // The clouds take their textures from RenderMaster.LoadingScreenAssets as they are
                // at this call; positions are fixed, and two start at negative x, partly left of
                // the origin.
                axClouds = new MenuCloud[]
                {
                    new MenuCloud(RenderMaster.LoadingScreenAssets.txCloudA, new Vector2(-40, 20)),
                    new MenuCloud(RenderMaster.LoadingScreenAssets.txCloudB, new Vector2(420, 10)),
                    new MenuCloud(RenderMaster.LoadingScreenAssets.txCloudC, new Vector2(180, 230)),
                    new MenuCloud(RenderMaster.LoadingScreenAssets.txCloudD, new Vector2(500, 200)),
                    new MenuCloud(RenderMaster.LoadingScreenAssets.txCloudE, new Vector2(-60, 250)),
                    new MenuCloud(RenderMaster.LoadingScreenAssets.txCloudF, new Vector2(300, 60)),
                    new MenuCloud(RenderMaster.LoadingScreenAssets.txCloudG, new Vector2(80, 290)),
                };
                // Every Init call builds a new creation display, and with it a new 150 by 150
                // render target.
                xCreationDisplay = CharacterDisplay.CreateEmpty();
                // These three lines reset navigation: back on the first page, no pending target
                // and full opacity, so calling Init again restarts the menu.
                enMenuLevel = MenuLevel.PreMenu;
                enTargetMenuLevel = MenuLevel.Null;
                fCurrentMenuAlpha = 1f;
            }

            /// <summary>Starts the move to another menu page; input waits until it is done.</summary>
            public void Transition(MenuLevel enTarget)
            {
                // Only records the target; enMenuLevel keeps the old page here, so code that reads
                // it right after this call still sees the page being left.
                enTargetMenuLevel = enTarget;
            }
        }

        /// <summary>Arcade mode progress that lasts between runs.</summary>
        public partial class RogueLikePersistentData
        {
            /// <summary>Totals over all arcade runs.</summary>
            public class Stats
            {
                /// <summary>
                /// Twenty Int32 counters, then the two enum lists below; this declaration order is
                /// not the file order, which GetCounters and Read fix.
                /// </summary>
                public int iRoundsPlayed;
                public int iFloorsCleared;
                public int iRoomsCleared;
                public int iChallengesCleared;
                public int iMonstersSlain;
                public int iLoodsDefeated;
                public int iNurseHealed;
                public int iMoneyFound;
                public int iTotalGoldEarned;
                public int iCardsFound;
                public int iItemsFound;
                public int iTimePlayed;
                public int iSRoomClears;
                public int iARoomClears;
                public int iBRoomClears;
                public int iCRoomClears;
                public int iSFloorClears;
                public int iAFloorClears;
                public int iBFloorClears;
                public int iCFloorClears;
                /// <summary>
                /// Challenge rooms cleared, saved as UInt16 values, so each enum value must fit in
                /// 16 bits.
                /// </summary>
                public List<RogueLikeMode.Room.ChallengeRooms> lenChallengesCleared = new List<RogueLikeMode.Room.ChallengeRooms>();
                public List<Trophies.TrophyTypes> lenTrophies = new List<Trophies.TrophyTypes>();

                /// <summary>
                /// Copies the twenty counters into a new array in file order; writing into the
                /// array does not change the fields. Read uses only its length, 20, so its index
                /// mapping must follow this order by hand.
                /// </summary>
                int[] GetCounters()
                {
                    return new int[] { iRoundsPlayed, iFloorsCleared, iRoomsCleared, iChallengesCleared, iMonstersSlain, iLoodsDefeated, iNurseHealed, iMoneyFound, iTotalGoldEarned, iCardsFound, iItemsFound, iTimePlayed,
                        iSRoomClears, iARoomClears, iBRoomClears, iCRoomClears, iSFloorClears, iAFloorClears, iBFloorClears, iCFloorClears };
                }

                /// <summary>
                /// Layout: twenty Int32 values (80 bytes), a UInt16 count, that many UInt16
                /// challenge values, a UInt16 count, that many UInt16 trophy values. With two
                /// challenges and no trophies that is 80 + 2 + 4 + 2 = 88 bytes.
                /// </summary>
                public void Write(BinaryWriter bw)
                {
                    foreach (int i in GetCounters())
                        bw.Write(i);
                    // The count is cast to UInt16, so it covers 0 to 65535 entries.
                    bw.Write((UInt16)lenChallengesCleared.Count);
                    foreach (RogueLikeMode.Room.ChallengeRooms en in lenChallengesCleared)
                        bw.Write((UInt16)en);
                    bw.Write((UInt16)lenTrophies.Count);
                    foreach (Trophies.TrophyTypes en in lenTrophies)
                        bw.Write((UInt16)en);
                }

                /// <summary>
                /// Reads in Write's exact order. The index mapping below must match GetCounters
                /// position by position, or counters land in the wrong fields; a stream that ends
                /// early makes BinaryReader throw EndOfStreamException.
                /// </summary>
                public void Read(BinaryReader br, int iSaveFileNumber)
                {
                    // GetCounters().Length fixes how many Int32 values are read, 20, so the record
                    // size follows that method.
                    int[] ai = new int[GetCounters().Length];
                    for (int i = 0; i < ai.Length; i++)
                        ai[i] = br.ReadInt32();
                    iRoundsPlayed = ai[0]; iFloorsCleared = ai[1]; iRoomsCleared = ai[2]; iChallengesCleared = ai[3]; iMonstersSlain = ai[4];
                    iLoodsDefeated = ai[5]; iNurseHealed = ai[6]; iMoneyFound = ai[7]; iTotalGoldEarned = ai[8]; iCardsFound = ai[9]; iItemsFound = ai[10]; iTimePlayed = ai[11];
                    iSRoomClears = ai[12]; iARoomClears = ai[13]; iBRoomClears = ai[14]; iCRoomClears = ai[15];
                    iSFloorClears = ai[16]; iAFloorClears = ai[17]; iBFloorClears = ai[18]; iCFloorClears = ai[19];
                    // Both lists are cleared before filling, so reading into an existing Stats
                    // replaces its lists rather than adding to them.
                    lenChallengesCleared.Clear();
                    int iCount = br.ReadUInt16();
                    for (int i = 0; i < iCount; i++)
                        lenChallengesCleared.Add((RogueLikeMode.Room.ChallengeRooms)br.ReadUInt16());
                    lenTrophies.Clear();
                    iCount = br.ReadUInt16();
                    for (int i = 0; i < iCount; i++)
                        lenTrophies.Add((Trophies.TrophyTypes)br.ReadUInt16());
                }
            }

            /// <summary>Facts about a run kept next to its score, used to judge whether the score is believable.</summary>
            public class HighScoreMetaData
            {
                /// <summary>
                /// Byte fields cover 0 to 255 and ushort fields 0 to 65535; ui16EnemiesKilled, for
                /// one, cannot hold more than 65535.
                /// </summary>
                public int chk_scoreChecksum;
                public byte byMemoryEditSuspected;
                public byte byMemoryEditSuspectedPart2;
                public byte byAllocatedSkillpoints;
                public byte byFloorSRanks;
                public byte byRoomSRanks;
                public ushort ui16EnemiesKilled;
                public ushort ui16ScoreTriggers;
                public ushort ui16ShortenedSeed;
                public uint ui32TimePlayed;
                public int iArrowsFiredTemp;
                public int iArrowsPickedUp;
                public bool bMultiplayerCheatMessageReceived;
            }

            /// <summary>One line of a high score list.</summary>
            public partial class HighScoreEntry
            {
                /// <summary>
                /// The constructor sets only name, score and floor; the rest keep their defaults,
                /// and the three StaticTextAsTexture fields and xDisplay stay null until assigned.
                /// </summary>
                public string sCharacterName;
                public int iScore;
                public int iFloorProgress;
                public int iPlacement;
                /// <summary>0 for an entry of the global list; other values mark friends' and the local player's entries.</summary>
                public byte byFriendOrLocal;
                public ulong iSteamUGC;
                public SpellCodex.SpellTypes enMainSpell;
                public SpellCodex.SpellTypes enSecondarySpell;
                /// <summary>
                /// Allocated with the entry, so metadata fields can be written without a null
                /// check.
                /// </summary>
                public HighScoreMetaData xMetaData = new HighScoreMetaData();
                public MainMenu.CharacterDisplay xDisplay;
                public StaticTextAsTexture txName;
                public StaticTextAsTexture txScore;
                public StaticTextAsTexture txFloor;

                public HighScoreEntry(string sCharacterName, int iScore, int iFloorProgress)
                {
                    this.sCharacterName = sCharacterName;
                    this.iScore = iScore;
                    this.iFloorProgress = iFloorProgress;
                }

                /// <summary>
                /// Only the name, score and floor are written; placement, spells, metadata and
                /// display are not. BinaryWriter writes the string length-prefixed and throws on a
                /// null name.
                /// </summary>
                public void Save(BinaryWriter bw)
                {
                    bw.Write(sCharacterName);
                    bw.Write(iScore);
                    bw.Write(iFloorProgress);
                }

                public static HighScoreEntry Read(BinaryReader br)
                {
                    // C# evaluates arguments left to right, so the string is read first, then
                    // score, then floor, the order Save writes them.
                    return new HighScoreEntry(br.ReadString(), br.ReadInt32(), br.ReadInt32());
                }
            }

            /// <summary>
            /// Lifetime arcade totals; they are saved through Stats.Write and read back through
            /// Stats.Read.
            /// </summary>
            public Stats xStats = new Stats();
            public List<HighScoreEntry> lxHighScoreEntries = new List<HighScoreEntry>();
            public MainMenu.CharacterDisplay xSavedDisplay;
            public Quests.Quest xSavedQuestInstance;
            public Quests.Quest xQuestInStasis;

            /// <summary>
            /// A public field wrapped by the enActiveQuest property; both read and write the same
            /// value, and QuestID.None means no active quest.
            /// </summary>
            public Quests.QuestCodex.QuestID _enActiveQuest = Quests.QuestCodex.QuestID.None;
            public Quests.QuestCodex.QuestID enActiveQuest { get { return _enActiveQuest; } set { _enActiveQuest = value; } }
            public List<Quests.QuestCodex.QuestID> lenCompletedQuests = new List<Quests.QuestCodex.QuestID>();
            public List<Quests.QuestCodex.QuestID> lenRemoteCompletedQuests = new List<Quests.QuestCodex.QuestID>();

            public HashSet<FlagCodex.FlagID> henActiveFlags = new HashSet<FlagCodex.FlagID>();
            /// <summary>
            /// Flag countdowns are ushort, 0 to 65535.
            /// </summary>
            public Dictionary<FlagCodex.FlagID, ushort> denbyFlagRoomCountdown = new Dictionary<FlagCodex.FlagID, ushort>();
            public HashSet<NPCCodex.NPCTypes> henNPCSeen = new HashSet<NPCCodex.NPCTypes>();
            public List<ItemCodex.ItemTypes> lenAquiredTransferrableItems = new List<ItemCodex.ItemTypes>();
            public List<ItemCodex.ItemTypes> lenAquiredScoreRewards = new List<ItemCodex.ItemTypes>();
            public HashSet<ItemCodex.ItemTypes> henItemsFromStoryMode = new HashSet<ItemCodex.ItemTypes>();
            public HashSet<ItemCodex.ItemTypes> henFishesCaughtWithAquariumBuilt = new HashSet<ItemCodex.ItemTypes>();
            public Dictionary<ItemCodex.ItemTypes, int> deniOwnedFurniture = new Dictionary<ItemCodex.ItemTypes, int>();
            public HashSet<PinCodex.PinType> henSeenPins = new HashSet<PinCodex.PinType>();
            /// <summary>
            /// Completed dojo challenges kept in a HashSet, so completing one again adds no
            /// duplicate.
            /// </summary>
            public HashSet<Bagmen.ArcadiaDojoBagman.DojoChallenge> henDojoChallengesCompleted = new HashSet<Bagmen.ArcadiaDojoBagman.DojoChallenge>();

            public List<RogueLikeMode.Perks> lenPerksOwned = new List<RogueLikeMode.Perks>();
            public RogueLikeMode.Perks enPerkSlot01 = RogueLikeMode.Perks.None;
            public RogueLikeMode.Perks enPerkSlot02 = RogueLikeMode.Perks.None;
            public RogueLikeMode.Perks enPerkSlot03 = RogueLikeMode.Perks.None;
            public RogueLikeMode.TreatsCurses enCurseTreatSlot01 = RogueLikeMode.TreatsCurses.None;
            public RogueLikeMode.TreatsCurses enCurseTreatSlot02 = RogueLikeMode.TreatsCurses.None;
            public RogueLikeMode.TreatsCurses enCurseTreatSlot03 = RogueLikeMode.TreatsCurses.None;

            public List<SpellCodex.SpellTypes> lenRecentSkills = new List<SpellCodex.SpellTypes>();
            public List<SpellCodex.SpellTypes> lenRecentTalents = new List<SpellCodex.SpellTypes>();
            public List<SpellCodex.SpellTypes> lenRecentMaxedSkills = new List<SpellCodex.SpellTypes>();
            public List<SpellCodex.SpellTypes> lenRecentMaxedTalents = new List<SpellCodex.SpellTypes>();
            /// <summary>
            /// Starts with ten default QuickSlot entries, so indices 0 to 9 exist and can be set by
            /// index at once.
            /// </summary>
            public List<Equipment.QuickSlot> lxQuickSlotLocations = new List<Equipment.QuickSlot>(new Equipment.QuickSlot[10]);
            public Dictionary<ItemCodex.ItemTypes, byte> deniItemSlotLocations = new Dictionary<ItemCodex.ItemTypes, byte>();
            public Dictionary<SpellCodex.SpellTypes, byte> deniSpellSlotLocations = new Dictionary<SpellCodex.SpellTypes, byte>();
            /// <summary>
            /// Not initialized, so it is null until assigned.
            /// </summary>
            public List<Inventory.EquippedPotion> lxTruePotions;

            /// <summary>
            /// Player snapshots per boss; AddSnapshotToBoss creates a boss's list the first time it
            /// is used.
            /// </summary>
            public Dictionary<RogueLikeMode.Room.BossEncounters, List<PlayerView>> denlxBossPlayerSnapshots = new Dictionary<RogueLikeMode.Room.BossEncounters, List<PlayerView>>();
            public Dictionary<RogueLikeMode.Room.BossEncounters, GameSessionData.ArcadeGrade> denenArenaDamageGrades = new Dictionary<RogueLikeMode.Room.BossEncounters, GameSessionData.ArcadeGrade>();
            public Dictionary<RogueLikeMode.Room.BossEncounters, GameSessionData.ArcadeGrade> denenArenaTimeGrades = new Dictionary<RogueLikeMode.Room.BossEncounters, GameSessionData.ArcadeGrade>();
            public Dictionary<GameSessionData.RogueLikeSession.BishopRunChallenges, byte> denbyBishopHighscores = new Dictionary<GameSessionData.RogueLikeSession.BishopRunChallenges, byte>();

            public List<PetEgg> lxPersonallyHatchingEggs = new List<PetEgg>();
            public Dictionary<NPCCodex.NPCTypes, ushort> deniPetsInTown = new Dictionary<NPCCodex.NPCTypes, ushort>();
            public Dictionary<NPCCodex.NPCTypes, ushort> deniPetsOwned = new Dictionary<NPCCodex.NPCTypes, ushort>();

            public Dictionary<string, Utility.CInt> dsiLatestTrunkBanterConcepts = new Dictionary<string, Utility.CInt>();
            public List<uint> liLatestTrunkBanterTimePoints = new List<uint>();
            public HashSet<string> hsUsedTrunkBanter = new HashSet<string>();
            public string sLastShownTrunkTips = "";
            public List<int> liLatestSeeds = new List<int>();

            public int iEssence;
            public int iSavedGold;
            /// <summary>
            /// Starts at 1 perk slot, while three slot fields exist below.
            /// </summary>
            public int iPerkSlots = 1;
            public int iHighestFloor;
            /// <summary>
            /// Unsigned 64-bit, so the accumulated score cannot be negative.
            /// </summary>
            public ulong iAccumulatedScore;
            public int iRoguelike_NextEssence;
            public short iSaveRotation;
            public int iUniqueID;
            public int iTimesDiedOnHighestFloor;
            public int iFloorOnLatestDeath;
            public int iTimesReachedChestIsland;
            /// <summary>
            /// Starts at 1f; the multiplier begins at one.
            /// </summary>
            public float fScoreMultiplier = 1f;
            public byte byPetSizeLevel = 1;
            public byte byReplayPrivacySetting;
            public byte byCatalystsEquipped;
            public bool bShowOtherPeoplesFishes;
            public bool bOption_TrunkActivated;
            /// <summary>
            /// High score submission starts switched on.
            /// </summary>
            public bool bOption_SubmitHighscores = true;
            public bool bNightInArcadia;
            public bool bFurnitureInBox = true;
            public string sSavedName = "";

            /// <summary>How many of the bank's life insurance upgrades are bought.</summary>
            public int LifeInsuranceLevel
            {
                // Each flag adds one on its own, so the result runs 0 to 3; with only the level 3
                // flag set the result is 1, not 3.
                get
                {
                    int iLevel = 0;
                    if (henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_BankImprovement_LifeInsuranceLevel1_LoodEgg)) iLevel++;
                    if (henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_BankImprovement_LifeInsuranceLevel2_BuyIt)) iLevel++;
                    if (henActiveFlags.Contains(FlagCodex.FlagID._Roguelike_BankImprovement_LifeInsuranceLevel3)) iLevel++;
                    return iLevel;
                }
            }

            public bool IsPerkEquipped(RogueLikeMode.Perks enPerk)
            {
                // Passing Perks.None returns true whenever any slot is empty, since empty slots
                // hold None.
                return enPerkSlot01 == enPerk || enPerkSlot02 == enPerk || enPerkSlot03 == enPerk;
            }

            /// <summary>
            /// Clears every slot that holds the perk, not just the first; passing None leaves empty
            /// slots at None.
            /// </summary>
            public void UnequipPerk(RogueLikeMode.Perks enPerk)
            {
                if (enPerkSlot01 == enPerk) enPerkSlot01 = RogueLikeMode.Perks.None;
                if (enPerkSlot02 == enPerk) enPerkSlot02 = RogueLikeMode.Perks.None;
                if (enPerkSlot03 == enPerk) enPerkSlot03 = RogueLikeMode.Perks.None;
            }

            public bool IsTreatCurseEquipped(RogueLikeMode.TreatsCurses enTreatCurse)
            {
                // As with perks, TreatsCurses.None matches any empty slot.
                return enCurseTreatSlot01 == enTreatCurse || enCurseTreatSlot02 == enTreatCurse || enCurseTreatSlot03 == enTreatCurse;
            }

            /// <summary>
            /// Slot order 1, 2, 3 with empty slots skipped: slots (X, None, Y) give [X, Y]; a value
            /// present in two slots appears twice.
            /// </summary>
            public List<RogueLikeMode.TreatsCurses> GetTreatsAndCursesAsList()
            {
                List<RogueLikeMode.TreatsCurses> len = new List<RogueLikeMode.TreatsCurses>();
                foreach (RogueLikeMode.TreatsCurses en in new RogueLikeMode.TreatsCurses[] { enCurseTreatSlot01, enCurseTreatSlot02, enCurseTreatSlot03 })
                    if (en != RogueLikeMode.TreatsCurses.None)
                        len.Add(en);
                return len;
            }

            /// <summary>Keeps the list sorted by score, highest first, and at most ten long.</summary>
            public void AddHighScore(HighScoreEntry xEntry)
            {
                // The scan stops at the first entry with a lower score, so a new score goes below
                // every existing equal score: with [500, 300, 300, 100] a new 300 lands at index
                // 3, just before 100. This assumes the list is already sorted, which holds when
                // entries are added only here.
                int i = 0;
                while (i < lxHighScoreEntries.Count && lxHighScoreEntries[i].iScore >= xEntry.iScore)
                    i++;
                lxHighScoreEntries.Insert(i, xEntry);
                // At eleven entries the last is dropped; a new score lower than all ten goes in at
                // index 10 and is removed right away.
                if (lxHighScoreEntries.Count > 10)
                    lxHighScoreEntries.RemoveAt(10);
            }

            public int GetHighScore()
            {
                // The first entry is the highest while the list stays sorted; an empty list gives
                // 0.
                return lxHighScoreEntries.Count > 0 ? lxHighScoreEntries[0].iScore : 0;
            }

            /// <summary>
            /// Keeps the ten newest seeds in order of arrival; the eleventh add drops the oldest at
            /// index 0.
            /// </summary>
            public void AddLatestSeed(int iSeed)
            {
                liLatestSeeds.Add(iSeed);
                if (liLatestSeeds.Count > 10)
                    liLatestSeeds.RemoveAt(0);
            }

            public void SkillLeveled(SpellCodex.SpellTypes enType)
            {
                // Remove takes out the first occurrence, if any, before the front insert, so the
                // list stays most recent first with each skill once, as long as it changes only
                // here; it has no length cap.
                lenRecentSkills.Remove(enType);
                lenRecentSkills.Insert(0, enType);
            }

            public void TalentLeveled(SpellCodex.SpellTypes enType)
            {
                // Same move-to-front rule as SkillLeveled, for talents.
                lenRecentTalents.Remove(enType);
                lenRecentTalents.Insert(0, enType);
            }

            /// <summary>
            /// Searches whatever list is passed, not necessarily lxPersonallyHatchingEggs, and
            /// returns the first egg with that id, or null when none matches or the list is empty.
            /// </summary>
            public PetEgg GetEgg(List<PetEgg> lxEggs, long iArcadiaID)
            {
                foreach (PetEgg xEgg in lxEggs)
                    if (xEgg.iArcadiaID == iArcadiaID)
                        return xEgg;
                return null;
            }

            public List<PlayerView> GetSnapshotsOfBoss(RogueLikeMode.Room.BossEncounters enBoss)
            {
                List<PlayerView> lxViews;
                // TryGetValue leaves the out value null on a miss, so a boss with no snapshots
                // gives null, not an empty list; callers must check.
                denlxBossPlayerSnapshots.TryGetValue(enBoss, out lxViews);
                return lxViews;
            }

            /// <summary>Remembers the player as one who met the boss; bAddEvenIfKnown keeps duplicates (used when loading).</summary>
            public void AddSnapshotToBoss(PlayerView xView, RogueLikeMode.Room.BossEncounters enBoss, bool bAddEvenIfKnown)
            {
                // The boss's list is created before the add check, so even a skipped duplicate
                // leaves an empty list behind. "Known" means List.Contains, which uses
                // PlayerView's equality.
                if (!denlxBossPlayerSnapshots.ContainsKey(enBoss))
                    denlxBossPlayerSnapshots[enBoss] = new List<PlayerView>();
                if (bAddEvenIfKnown || !denlxBossPlayerSnapshots[enBoss].Contains(xView))
                    denlxBossPlayerSnapshots[enBoss].Add(xView);
            }

            /// <summary>
            /// Returns ArcadeGrade.None when no time grade is stored for the boss.
            /// </summary>
            public GameSessionData.ArcadeGrade GetBestTimeGradeOnArenaBoss(RogueLikeMode.Room.BossEncounters enBoss)
            {
                GameSessionData.ArcadeGrade enGrade;
                return denenArenaTimeGrades.TryGetValue(enBoss, out enGrade) ? enGrade : GameSessionData.ArcadeGrade.None;
            }

            /// <summary>
            /// Returns ArcadeGrade.None when no damage grade is stored for the boss.
            /// </summary>
            public GameSessionData.ArcadeGrade GetBestDamageGradeOnArenaBoss(RogueLikeMode.Room.BossEncounters enBoss)
            {
                GameSessionData.ArcadeGrade enGrade;
                return denenArenaDamageGrades.TryGetValue(enBoss, out enGrade) ? enGrade : GameSessionData.ArcadeGrade.None;
            }

            /// <summary>
            /// The stored byte widens to int, so results run 0 to 255, and 0 also stands for a
            /// challenge with no score.
            /// </summary>
            public int GetBishopHighscore(GameSessionData.RogueLikeSession.BishopRunChallenges enChallenge)
            {
                byte byScore;
                return denbyBishopHighscores.TryGetValue(enChallenge, out byScore) ? byScore : 0;
            }
        }
    }
}
