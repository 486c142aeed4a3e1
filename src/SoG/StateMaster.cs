/*
 * Holds the game's top-level state: which screen the program is on, what is happening during play,
 * and which game mode is active, plus the tutorial, inventory and game-over helpers each instance
 * owns. The static timing values are shared by every instance. InitialLoad is a plain data holder
 * for the counters, sounds and render lists of the startup splash and credits sequence.
 * CreditsEntry describes one weighted text or image credit, and CreditCodex builds the static list
 * of entries, sums their weights, loads image textures, and returns either a tier-ordered shuffle
 * or a weighted random pick. CreditCodex.Init has to run before the other CreditCodex methods,
 * because until then they see an empty list and a zero weight total.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

using Microsoft.Xna.Framework.Audio;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace SoG
{
    public class StateMaster
    {

        /// <summary>
        /// Finer condition during play, held in enPlayingState.
        /// </summary>
        public enum GameplayStates
        {
            Playing,
            InChat,
            InZoning,
            GameOverScreen,
            Quitting,
            RestartingRogueLike,
        }

        /// <summary>
        /// Backed by a byte, so each of the four reasons takes one byte wherever it is stored.
        /// </summary>
        public enum StateInterruptReason : byte
        {
            Cutscene,
            ChangeState,
            SaveAndQuit,
            Evicted
        }

        /// <summary>
        /// Top-level screen, held in enGameState.
        /// </summary>
        public enum GameStates
        {
            Intro,
            MainMenu,
            InGame,
            AnimationTestScreen,
            EnterName,
            DebugZone,
            CharacterSelect,
            WorldSelect,
            Limbo,
        }

        public enum GameModes : byte //Seeing that we can't have too many types of game-modes at the moment...
        {
            Story,
            RogueLike,
        }

        /// <summary>
        /// A new StateMaster starts at MainMenu with play state Playing, not at Intro.
        /// </summary>
        public StateMaster.GameplayStates enPlayingState = StateMaster.GameplayStates.Playing;
        public StateMaster.GameStates enGameState = StateMaster.GameStates.MainMenu;
        /// <summary>
        /// Has no initializer, so it starts at Story, the enum's zero value.
        /// </summary>
        public StateMaster.GameModes enGameMode;

        /// <summary>
        /// Created together with the StateMaster, so each instance has its own tutorial, inventory
        /// and game-over helpers and none of them is ever null at construction.
        /// </summary>
        public TutorialBoss xTutorialMaster = new TutorialBoss();
        public InventoryState xInventoryState = new InventoryState();
        public GameOverControl xGameOverControl = new GameOverControl();

        /// <summary>
        /// Stays null until a fade is assigned, so code reading it has to check for null first.
        /// </summary>
        public ScreenFade xEndSessionFade = null;


        public bool bHasSpawnedInWorldThisSession = false;

        public uint iInGameFrameUpdates;

        /// <summary>Frames left of a hit-stop pause, during which game logic is held.</summary>
        public int iPauseFor;

        /// <summary>
        /// Static, so there is one value for the whole process, readable without an instance and
        /// shared by all StateMaster objects.
        /// </summary>
        public static float fDeltaTime;
        public static uint iGlobalUpdateTicks;

        /// <summary>
        /// Mutable state for the startup sequence, with public fields and no methods. The lists
        /// start empty and the counters start at zero unless a field sets them otherwise.
        /// </summary>
        public class InitialLoad
        {
            public int iPreLoadState = 0; //Set to 2 when load is done. Set to 1 when controller has been probed and startup commenced, set to -1 when main menu is entered
            public int iPreLoadCounter; //Counts updates, used to offset load by a single update to make logo more pretty.

            //splash screen
            public int iSplashCounter = 0; //counts upwards during splash screen
            public int iSplashState = 0; //tells if it is fading in and out, and when to skip

            //the wind after the wind&clouds layer slam
            public SoundSystem.CueWrapper cueWind = null;
            public int iCreditIndex = 0; //-1 if no credits

            public List<StaticRenderComponent> lrcClouds = new List<StaticRenderComponent>();
            public List<CreditsEntry> lxCreditsEntries = new List<CreditsEntry>();

            public List<AnimatedRenderComponent> lrcBirds = new List<AnimatedRenderComponent>();

            public int iBeforePartingClouds = 0;
            public int iCloudPreFade = 0; //for when small delay is needed
            public int iPrevNumOfkeys = 0;
            public int iPrevGamepadButtons = 0;
            public int iFadeOutCredits;

            public bool bLoadCompleteBeforeOpen = false; //Did all the assets finish loading before the studio logo slammed open, or did the assets have to load while the logo was open?
            public bool bLoadCompleteDuringOpen = false; //Did all the assets finish loading AFTER the opening of the curtains and before the show?
        }

        public bool bInitPlayerLoadComplete = false;


        /// <summary>
        /// A single credit, either a line of text or an image loaded from an asset path. Its weight
        /// sets its place in RandomizeWithinTiers and its chance of being drawn in
        /// PopulateAtRandom.
        /// </summary>
        public class CreditsEntry
        {
            public enum Type
            {
                Text,
                Image
            }

            /// <summary>
            /// Selection weight. Both factories default it to 50, and heavier entries sort earlier
            /// and are drawn more often.
            /// </summary>
            public int iWeight;
            public Type enType;
            public string sText;
            /// <summary>
            /// Private and set only through CreateImage, so it stays null for text entries.
            /// </summary>
            private string sAssetPath = null;
            private bool bAssetLoaded = false;
            private Texture2D txImage;

            /// <summary>
            /// sAssetPath stays null and the entry never holds a texture.
            /// </summary>
            public static CreditsEntry CreateText(string sText, int iWeight = 50)
            {
                return new CreditsEntry() { sText = sText, enType = Type.Text, iWeight = iWeight };
            }

            /// <summary>
            /// sText stays null. The texture is not loaded here; LoadAsset or CreditCodex.LoadAll
            /// has to run before GetTexture returns anything.
            /// </summary>
            public static CreditsEntry CreateImage(string sAssetPath, int iWeight = 50)
            {
                return new CreditsEntry() { sAssetPath = sAssetPath, enType = Type.Image, iWeight = iWeight };
            }

            /// <summary>
            /// Text entries return at once and stay unloaded. Image entries pass their path to
            /// Content.Load, which throws if the asset cannot be found, and in that case
            /// bAssetLoaded stays false.
            /// </summary>
            public void LoadAsset(ContentManager Content)
            {
                if (enType == StateMaster.CreditsEntry.Type.Text)
                {
                    return;
                }
                txImage = Content.Load<Texture2D>(sAssetPath);
                bAssetLoaded = true;
            }

            /// <summary>
            /// Returns null for text entries and for image entries whose LoadAsset has not
            /// finished, so callers must check for null before drawing.
            /// </summary>
            public Texture2D GetTexture()
            {
                if (!bAssetLoaded)
                    return null;
                return txImage;
            }
        }

        /// <summary>
        /// Static registry of every credit entry and their summed weight, shared process-wide
        /// rather than per StateMaster.
        /// </summary>
        public class CreditCodex
        {
            public static List<CreditsEntry> lxAllEntries = new List<CreditsEntry>();
            /// <summary>
            /// Sum of iWeight over lxAllEntries. PopulateAtRandom draws its random number below
            /// this value, so it has to match the list, and Init keeps the two in step.
            /// </summary>
            public static int CombinedWeights = 0;
            /// <summary>
            /// Appends every entry and then recomputes the weight total. As written the list holds
            /// 257 entries, 252 text and 5 image, with a total of 18250. Entries 001 to 205 give
            /// 204 × 50 + 100 = 10300, and the rest add 1400 + 600 + 800 + 2000 + 2900 + 250. A
            /// second call appends a second copy of every entry and the total doubles to match.
            /// </summary>
            public static void Init()
            {
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 001"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 002"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 003"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 004"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 005"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 006"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 007"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 008"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 009"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 010"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 011"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 012"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 013"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 014"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 015"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 016"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 017"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 018"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 019"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 020"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 021"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 022"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 023"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 024"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 025"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 026"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 027"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 028"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 029"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 030"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 031"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 032"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 033"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 034"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 035"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 036"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 037"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 038"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 039"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 040"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 041"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 042"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 043"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 044"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 045"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 046"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 047"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 048"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 049"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 050"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 051"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 052"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 053"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 054"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 055"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 056"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 057"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 058"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 059"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 060"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 061"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 062"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 063"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 064"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 065"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 066"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 067"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 068"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 069"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 070"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 071"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 072"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 073"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 074"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 075"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 076"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 077"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 078"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 079"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 080"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 081"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 082"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 083"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 084"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 085"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 086"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 087"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 088"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 089"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 090"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 091"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 092"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 093"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 094"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 095"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 096"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 097"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 098"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 099"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 100"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 101"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 102"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 103"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 104"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 105"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 106"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 107"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 108"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 109"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 110"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 111"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 112"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 113"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 114"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 115"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 116"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 117"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 118"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 119"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 120"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 121"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 122"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 123"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 124"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 125"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 126"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 127"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 128"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 129"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 130"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 131"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 132"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 133"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 134"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 135"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 136"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 137"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 138"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 139"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 140"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 141"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 142"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 143"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 144"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 145"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 146"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 147"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 148"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 149"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 150"));
                lxAllEntries.Add(CreditsEntry.CreateText("YOUR MOM"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 152"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 153"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 154"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 155"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 156"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 157"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 158"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 159"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 160"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 161"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 162"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 163"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 164"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 165"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 166"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 167"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 168", 100));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 169"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 170"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 171"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 172"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 173"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 174"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 175"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 176"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 177"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 178"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 179"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 180"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 181"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 182"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 183"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 184"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 185"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 186"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 187"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 188"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 189"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 190"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 191"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 192"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 193"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 194"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 195"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 196"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 197"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 198"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 199"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 200"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 201"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 202"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 203"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 204"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 205"));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 206", 100));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 207", 100));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 208", 100));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 209", 100));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 210", 100));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 211", 100));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 212", 100));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 213", 100));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 214", 100));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 215", 100));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 216", 100));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 217", 100));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 218", 100));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 219", 100));

                // These higher weights of 300, 800 and 2000 each form their own tier at the front
                // of RandomizeWithinTiers and make these entries far likelier draws. Backer 223
                // alone, at 2000 of 18250, is about 11% of every single draw.
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 220", 300));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 221", 300));
                
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 222", 800));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 223", 2000));

                lxAllEntries.Add(CreditsEntry.CreateText("Backer 224", 100));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 225", 100));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 226", 100));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 227", 100));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 228", 100));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 229", 100));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 230", 100));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 231", 100));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 232", 100));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 233", 100));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 234", 100));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 235", 100));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 236", 100));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 237", 100));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 238", 100));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 239", 100));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 240", 100));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 241", 100));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 242", 100));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 243", 100));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 244", 100));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 245", 100));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 246", 100));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 247", 100));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 248", 100));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 249", 100));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 250", 100));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 251", 100));
                lxAllEntries.Add(CreditsEntry.CreateText("Backer 252", 100));

                // Image entries take the default weight of 50 and get their textures only once
                // LoadAll or LoadAsset runs.
                lxAllEntries.Add(CreditsEntry.CreateImage("GUI/MainMenu/PreLoading/CreditsTextures/448"));
                lxAllEntries.Add(CreditsEntry.CreateImage("GUI/MainMenu/PreLoading/CreditsTextures/fua"));
                lxAllEntries.Add(CreditsEntry.CreateImage("GUI/MainMenu/PreLoading/CreditsTextures/ko8"));
                lxAllEntries.Add(CreditsEntry.CreateImage("GUI/MainMenu/PreLoading/CreditsTextures/sfx"));
                lxAllEntries.Add(CreditsEntry.CreateImage("GUI/MainMenu/PreLoading/CreditsTextures/ayk"));

                // Reset before summing so the total reflects only what the list holds now.
                CombinedWeights = 0;
                foreach (CreditsEntry x in lxAllEntries)
                {
                    CombinedWeights += x.iWeight;
                }
            }

            /// <summary>Loads the textures of all image entries.</summary>
            public static void LoadAll(ContentManager Content)
            {
                // Text entries are skipped inside LoadAsset. If an image asset is missing, the
                // exception stops the loop and the entries after it stay unloaded.
                foreach (CreditsEntry xEntry in lxAllEntries)
                    xEntry.LoadAsset(Content);
            }

            /// <summary>All entries, heaviest weight first, in random order among entries of equal weight.</summary>
            public static List<CreditsEntry> RandomizeWithinTiers(Random rand)
            {
                // ThenBy breaks weight ties with a random key that LINQ computes once per element,
                // so entries of equal weight are shuffled. With the current list the result runs
                // 2000, 800, the two 300s, the 100s, then the 50s.
                return lxAllEntries.OrderByDescending(x => x.iWeight).ThenBy(x => rand.Next()).ToList();
            }

            /// <summary>
            /// Draws up to iAmount distinct entries with probability proportional to weight. It
            /// samples with replacement and discards repeats, so heavy entries tend to land early.
            /// It returns an empty list when lxAllEntries is empty or iAmount is zero or less.
            /// </summary>
            public static List<CreditsEntry> PopulateAtRandom(int iAmount, Random rand)
            {
                var lxListToUse = new List<CreditsEntry>();
                while (lxAllEntries.Count > 0 && lxListToUse.Count < iAmount)
                {
                    CreditsEntry xTarget = null;
                    // A value from 0 up to CombinedWeights - 1, so the total must already be set
                    // by Init.
                    int iNeedle = rand.Next(CombinedWeights);
                    int iHaystack = 0;
                    for (int i = 0; i < lxAllEntries.Count; i++)
                    {
                        // Walks the cumulative weights, where entry i owns the needles from
                        // iHaystack to iHaystack + weight - 1. With weights 50, 50, 100 and needle
                        // 120: 120 < 50 fails (haystack becomes 50), 120 < 100 fails (haystack
                        // 100), and 120 < 200 succeeds, picking the third entry. With the current
                        // list, needle 18249 lands on the last image entry.
                        if (iNeedle < iHaystack + lxAllEntries[i].iWeight)
                        {
                            xTarget = lxAllEntries[i];
                            break;
                        }
                        else
                            iHaystack += lxAllEntries[i].iWeight;
                    }

                    // xTarget stays null only if the needle falls beyond the list's real weight
                    // sum. CreditsEntry does not override Equals, so Contains compares references,
                    // and a repeat draw of the same object is dropped so the loop draws again.
                    if (xTarget != null && !lxListToUse.Contains(xTarget))
                    {
                        lxListToUse.Add(xTarget);

                        // Drawing the text entry "Backer 136" also appends a newly created "Backer
                        // 253" entry right after it. That entry is not in lxAllEntries, is not
                        // counted in CombinedWeights and cannot be drawn on its own. It still
                        // counts toward iAmount, so if 136 is drawn with one slot left, the result
                        // holds iAmount + 1 entries.
                        if (xTarget.enType == SoG.StateMaster.CreditsEntry.Type.Text && xTarget.sText == "Backer 136")
                        {
                            lxListToUse.Add(CreditsEntry.CreateText("Backer 253"));
                        }
                    }
                }

                return lxListToUse;
            }
        }
    }
}
