/*
 * Holds the shared state of the partial game class, such as graphics, menus, timers, text
 * libraries and debug flags, along with small helpers used across it. Errors are appended to files
 * under the application data folder, each headed by a timestamp, the version and the optional
 * addon text. Free disk space can be checked before saving. The player helpers read the dixPlayers
 * dictionary and identify each player by its number on the server, sorting by that number for
 * ordered or random picks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        public GraphicsDeviceManager graphics;
        public ContentManager contInitialLoad;
        /// <summary>
        /// Its iPreLoadState drives InitLoadComplete below, so this object has to exist before that
        /// property is read.
        /// </summary>
        public StateMaster.InitialLoad xInitLoad = new StateMaster.InitialLoad();
        public string sAppData;

        public LocalInputHelper xInput_Menu;
        public Options xOptions;
        public Camera xCamera;
        public DialogueSystem xDialogueSystem;
        public ICanHazInput xStolenInput;
        public GenericMenu xGenericMenu;
        public Watchers.ReplayMenuWatcher xReplayMenu;
        public ThreadManager xThreadManager = new ThreadManager();
        public WeaponAssets.WeaponAssetLibrary xWeaponAssetLibrary;

        public MiscTextGod xMiscTextGod_Default;
        public MiscTextGod xMiscTextGod_Override;
        public DialogueGod xDialogueGod_Override;

        public SpriteFont fontBase;
        public Texture2D txMainMenuPointer;
        public RenderTarget2D rt2dShadowMap;
        public RenderTarget2D rt2dStencilOperations;

        public string sVersion = "";
        public string sVersionNumberOnly = "";
        public int iSaveFileIteration = 109;
        public string sSaveAndLoadErrorMessage = "";
        public string sErrorOutputAddon = "";

        public bool bEffectsOn = true;
        public bool _bLowEffects = false;
        public bool LowEffects { get { return _bLowEffects; } set { _bLowEffects = value; } }
        public float fHUDRenderAlpha = 1f;
        public int iFrameRate = 60;
        public bool bIsDemo = false;
        public bool bExpoMode = false;
        public bool bShowSpawnInMenu = false;

        public GameTime time;
        public Stopwatch globalTimer = new Stopwatch();
        public Stopwatch frameUpdateTimer = new Stopwatch();
        public TimeSpan remainingFrameUpdateTime = TimeSpan.Zero;
        public TimeSpan elapsedTime = TimeSpan.Zero;
        public bool bStopWatchTimed = false;
        public bool bUpdateRan = false;
        public int iNestedUpdates = 0;
        public int frameCounter = 0;
        public int frameRate = 0;
        public int frameCounterX = 0;
        public int frameRateX = 0;
        public int iFPSDifTracker = 0;
        public int iCleanFrames = 0;
        public int iCrashReportCooldown = 0;

        public DialogueGod xDialogueGod_Default;
        public ChallengeDataHolder xChallengeData;
        public float fUniversalScale = 1f;
        public bool bForcePause = false;
        public bool bUseDampLevel = false;
        public byte byRoundRobinTurn = 0;

        public bool bRenderHitboxesInDebug = false;
        public Color cDebugTextColor = Color.White;
        public List<PathFindingSystem.PFNode> lxDebugNodes;
        public TransformComponent xTranformToFollow;
        public Vector2 v2PathFindStart = Vector2.Zero;
        public Vector2 v2PathFindEnd = Vector2.Zero;
        public Vector2 v2DebufV2lolo = Vector2.Zero;

        public System.Random _randomInLogic;
        public List<PlayerDamageRecall> lxCallOnPlayerDamage = new List<PlayerDamageRecall>();
        public bool bDontRenderGUI = false;
        public bool bExitingFromCrash = false;
        public bool bLoadedWorldDebug = false;
        public bool bLoadedCharDebug = false;
        public int iMusicHasBeenRestarted = 0;

        public int iFPS { get { return frameRate; } }
        /// <summary>
        /// Loading counts as complete once the preload state reaches 100 or more, so any value
        /// below 100 is still loading.
        /// </summary>
        public bool InitLoadComplete { get { return xInitLoad.iPreLoadState >= 100; } }

        public bool IsPaused()
        {
            // Paused means only that game logic is not updating, so any state that skips logic
            // counts as paused.
            return !_State_ShouldUpdateLogic();
        }

        /// <summary>Appends an error text to the file sFileName in sAppData.</summary>
        public void OutputError(string sFileName, string sError)
        {
            // Only IOException is caught, so other failures, such as an
            // UnauthorizedAccessException, reach the caller.
            try
            {
                // The folder is created first because AppendAllText creates a missing file but not
                // a missing folder.
                if (!System.IO.Directory.Exists(sAppData))
                    System.IO.Directory.CreateDirectory(sAppData);
                // The path is built by plain concatenation, so sAppData must end with a separator
                // for the file to land inside it. Each entry ends with a blank line that separates
                // it from the next one.
                System.IO.File.AppendAllText(sAppData + sFileName, DateTime.Now + " (" + sVersion + ") " + sErrorOutputAddon + Environment.NewLine + sError + Environment.NewLine + Environment.NewLine);
            }
            catch (System.IO.IOException) { }
        }

        public void OutputError(string sFileName, Exception e)
        {
            // The exception's ToString text includes its type, message and stack trace.
            OutputError(sFileName, e.ToString());
        }

        /// <summary>Whether the drive holding sPath has at least iBytes free.</summary>
        public bool _Saving_HasEnoughSpace(string sPath, long iBytes)
        {
            // GetFullPath resolves a relative path against the current directory so that
            // GetPathRoot yields a drive root. AvailableFreeSpace is the space open to the current
            // user, and an exact match counts as enough.
            System.IO.DriveInfo xDrive = new System.IO.DriveInfo(System.IO.Path.GetPathRoot(System.IO.Path.GetFullPath(sPath)));
            return xDrive.AvailableFreeSpace >= iBytes;
        }

        public List<string> lsDebugMafosoMaster = new List<string>();
        public Dictionary<string, int> dsiDebugInts = new Dictionary<string, int>();

        /// <summary>The player with the given number on the server, or null.</summary>
        public PlayerView _Player_GetPlayerViewByNumber(byte byNumber, bool bNullAllowed = false)
        {
            // Entries with a null entity are skipped. If two players share a number, the first one
            // met in dictionary order is returned.
            foreach (PlayerView xView in dixPlayers.Values)
                if (xView.xEntity != null && xView.xEntity.byPlayerNumberOnServer == byNumber)
                    return xView;
            return null;
        }

        /// <summary>The players in order of their number on the server.</summary>
        public List<PlayerView> _Players_GetPlayersSortedByNumber()
        {
            // OrderBy is stable, so players that share a number keep their dictionary order.
            return dixPlayers.Values.OrderBy(xView => xView.xEntity.byPlayerNumberOnServer).ToList();
        }

        public PlayerView _Players_GetRandomPlayer(Random rand)
        {
            List<PlayerView> lxPlayers = _Players_GetPlayersSortedByNumber();
            // Sorting first makes the pick depend only on the sequence from rand. For example,
            // three players give an index of 0, 1 or 2. With no players, Next(0) returns 0 and
            // indexing the empty list throws ArgumentOutOfRangeException.
            return lxPlayers[rand.Next(lxPlayers.Count)];
        }
    }
}
