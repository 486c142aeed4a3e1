/*
 * Holds the state of the endgame tower base, including the elevator, mirror, puzzle floors, fought
 * bosses and cutscene counters, as fields of one partial class. OnAdd sets up the pieces needed
 * before anything else runs. It resets the recorded mirror toucher and preloads four background
 * textures. It creates a full-screen black darkness rectangle and hooks the class's Render method
 * into the above-all render pass. It then builds a box collider over the elevator area in world
 * coordinates.
 */
namespace Bagmen
{
    public partial class EndGame_TowerBaseBagman : Bagman
    {
        /// <summary>
        /// Assigned in OnAdd from a room-relative rectangle shifted by StartRoomOffset.
        /// </summary>
        public SoG.Collider colBlockElevator;

        public SoG.SortedAnimated xElevator;
        public SoG.NPC xMirror;
        /// <summary>
        /// Full-screen black rectangle created in OnAdd with alpha 0, so it is invisible until its
        /// alpha is raised.
        /// </summary>
        public SoG.RectangleRenderComponent rcDarkness;
        /// <summary>
        /// Wraps this class's Render method so it is called by the render master's above-all pass.
        /// </summary>
        public SoG.DelegateRenderComponent delRC;

        #region puzzleAesthetics
        private SoG.RectangleRenderComponent rcPuzzleIntroFade;

        private SoG.StaticRenderComponent rcPuzzleHubBkg;
        private SoG.StaticRenderComponent rcPuzzleHubBkg_Overlay;
        private SoG.StaticRenderComponent rcPuzzleHubBkg_Edge;

        private SoG.StaticRenderComponent rcExitFloorBkg;
        private SoG.StaticRenderComponent rcExitFloorBkg_Overlay;
        private SoG.StaticRenderComponent rcExitFloorBkg_Edge;

        /// <summary>
        /// Starts at the default value of 0, like the other counters here that have no initializer.
        /// </summary>
        private int iMirrorShake;
        private int iPlatformRevealCounter;
        #endregion

        public CenterTextDisplay xCenterTextDisplay;
        public bool bCenterDisplayHasOtherFont = false;

        private int iCenterMessageTextState;
        private int iCenterMessageTextCounter = 0;
        private int iCenterMessageTextAtEnd;

        private float fCenterMessageAlpha = 0f;
        private float fDarknessAlpha = 0f;
        public SoG.StaticRenderComponent rcGradientDown;

        /// <summary>
        /// Starts at 1 rather than the default 0, unlike iCutsceneState and iForceFieldPushState.
        /// </summary>
        private int iElevatorTravelState = 1;
        private int iCutsceneState;
        private int iCutsceneCounter = 0;

        private float fElevatorFakeVelocity;

        private SoG.RectangleOutlineRenderComponent rcForceField;
        private int iForceFieldPushState;
        private int iForceFieldPushCounter = 0;
        /// <summary>
        /// Starts as an empty list, as do the other list fields here, so items can be added without
        /// creating the list first.
        /// </summary>
        private System.Collections.Generic.List<SoG.BoxCollider> lcolPushInColliders = new System.Collections.Generic.List<SoG.BoxCollider>();

        /// <summary>
        /// Public, so other classes can read or change the set of mirror summon watchers.
        /// </summary>
        public System.Collections.Generic.List<Watchers.MirrorSummonEffectControlWatcher> lxCurrentMirrorSummonWatchers = new System.Collections.Generic.List<Watchers.MirrorSummonEffectControlWatcher>();

        public SoG.Boss xShadowSlime;
        public SoG.Enemy xTerrorWeed;
        public SoG.Boss xPowerFlower;
        public SoG.Boss xTessen;

        public SoG.Enemy xVilya;
        public SoG.Enemy xFreddy;
        public SoG.Enemy xTeddy;
        public MirrorBattleBlackFerretsBagman xFerretBag;
        public MirrorMimicJumpBagman xMimicFakeBag;

        public SoG.Boss xPhaseManA;
        public SoG.Boss xPhaseManB;

        public SoG.Boss xGundam;
        public Behaviours.GundamHeadAI xGundamAI;

        private System.Collections.Generic.List<SoG.SortedAnimated> lxPuzzleFloorCandles = new System.Collections.Generic.List<SoG.SortedAnimated>();

        public SoG.Boss xSpringHydra;
        public SoG.Boss xSummerHydra;
        public SoG.Boss xAutumnHydra;
        public SoG.Boss xWinterHydra;

        public int iHydraBoundariesState;
        public int iHydraBoundariesCounter = 0;

        private SoG.SortedAnimated xMirrorGrid;

        public System.Collections.Generic.List<SoG.SortedAnimated> lxLaserSpearsForSeasons = new System.Collections.Generic.List<SoG.SortedAnimated>();
        public System.Collections.Generic.List<SoG.SortedAnimated> lxLaserBarriersForSeasons = new System.Collections.Generic.List<SoG.SortedAnimated>();

        public System.Collections.Generic.List<ElevatorExtention> lxElevatorExtentions = new System.Collections.Generic.List<ElevatorExtention>();
        public System.Collections.Generic.List<ElevatorExtention> lxElevatorExtentions_GundamWaiting = new System.Collections.Generic.List<ElevatorExtention>();

        public System.Collections.Generic.List<SoG.StaticRenderComponent> lrcBackgroundParts = new System.Collections.Generic.List<SoG.StaticRenderComponent>();

        public System.Collections.Generic.List<SoG.SortedAnimated> lxSortedsToDestroyOnPuzzleFloorLeave = new System.Collections.Generic.List<SoG.SortedAnimated>();

        public SoG.NPC xDalbedex;
        public SoG.SortedAnimated xDalbedexThrow;

        /// <summary>
        /// Starts at 0; paired with byPlayerWhoTriggeredBagSaysNo, which stores the player index as
        /// a byte.
        /// </summary>
        public int iBagSaysNoTouchCounter = 0;
        public byte byPlayerWhoTriggeredBagSaysNo;

        public System.Collections.Generic.List<SoG.SortedAnimated> lxCandlesForPuzzleExits = new System.Collections.Generic.List<SoG.SortedAnimated>();

        /// <summary>
        /// Kept separate from lrcAlsoScrollWithBackground; only this list is private.
        /// </summary>
        private System.Collections.Generic.List<SoG.RenderComponent> lrcToUnregisterAfterPuzzleLeave = new System.Collections.Generic.List<SoG.RenderComponent>();
        public System.Collections.Generic.List<SoG.RenderComponent> lrcAlsoScrollWithBackground = new System.Collections.Generic.List<SoG.RenderComponent>();

        private System.Collections.Generic.List<SoG.ColliderLayerSwitchTrigger> lxGundamColSwitchTriggers = new System.Collections.Generic.List<SoG.ColliderLayerSwitchTrigger>();

        private System.Collections.Generic.List<SoG.JumpDown> lxGundamJumpDowns = new System.Collections.Generic.List<SoG.JumpDown>();

        private SoG.Collider colGundamHeadCollider;

        private System.Collections.Generic.List<SoG.MirrorCloudyThinkingRC> lxActiveMemories = new System.Collections.Generic.List<SoG.MirrorCloudyThinkingRC>();

        private Watchers.MirrorEnemyDeathShatterEffect xDoorShatterWatcher;

        private int iMirrorWakeAfterCrash;

        private SoG.MirrorCloudyThinkingRC xMemoryRC_Hydras;

        public SoG.SoundSystem.CueWrapper cueMirrorRippleLoop;
        public MirrorGundamBossBagman xGundamBag;
        public SeasonHydraBagman xHydraBag;

        public SoG.AnimatedRenderComponent rcPuzzleExit_Top;
        public SoG.AnimatedRenderComponent rcPuzzleExit_Right;
        public SoG.AnimatedRenderComponent rcPuzzleExit_Left;
        /// <summary>
        /// Public flag, left false by default because it has no initializer.
        /// </summary>
        public bool bPuzzleDoorSpawnIsInstant;
        private SoG.RectangleRenderComponent rcExitFloorCoverRec;

        private System.Collections.Generic.List<SoG.Collider> lcolLeftPuzzleExit = new System.Collections.Generic.List<SoG.Collider>();
        private System.Collections.Generic.List<SoG.Collider> lcolTopPuzzleExit = new System.Collections.Generic.List<SoG.Collider>();
        private System.Collections.Generic.List<SoG.Collider> lcolRightPuzzleExit = new System.Collections.Generic.List<SoG.Collider>();

        public System.Collections.Generic.List<SoG.RenderComponent> lrcToMoveWithElevator = new System.Collections.Generic.List<SoG.RenderComponent>();

        /// <summary>
        /// Starts as EnemyTypes.Null, which stands for "no fight set" until another value is
        /// assigned.
        /// </summary>
        public SoG.EnemyCodex.EnemyTypes enCurrentFight = SoG.EnemyCodex.EnemyTypes.Null;

        public override void OnAdd()
        {
            // Clears the NPC recorded as having touched the mirror, so a fresh bag does not
            // inherit an earlier value.
            enWhoTouchedMirror = SoG.NPCCodex.NPCTypes.NULL;

            #region Preload shadow slime bkg textures (since they're only loaded in the fight room itself)
            // The returned textures are discarded. These four calls matter only for what
            // RegionContent keeps after loading, so the assets are requested here instead of when
            // the fight room is entered.
            SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone019_Endgame/Tower/ShadowSlimeBkg_Bot");
            SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone019_Endgame/Tower/ShadowSlimeBkg_Left");
            SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone019_Endgame/Tower/ShadowSlimeBkg_Right");
            SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Bkg/Zone019_Endgame/Tower/ShadowSlimeBkg_Top");
            #endregion

            // Covers 640x360 starting at (0,0), in black.
            rcDarkness = new SoG.RectangleRenderComponent(new Microsoft.Xna.Framework.Rectangle(0, 0, 640, 360), Microsoft.Xna.Framework.Color.Black);
            // Alpha starts at 0, so adding the bag does not darken the screen.
            rcDarkness.fAlpha = 0f;
            // The rectangle gets its own transform at the origin and a new Camera instead of
            // sharing existing ones.
            rcDarkness.xTransform = new SoG.TransformComponent(Microsoft.Xna.Framework.Vector2.Zero);
            rcDarkness.xCamera = new SoG.Camera();
            // Registered below the sorted layer, so it is drawn under sorted objects.
            SoG.Program.game.xRenderMaster.RegisterBelowSorted(rcDarkness);

            delRC = new SoG.DelegateRenderComponent(Render);
            // Registered above all render components, so whatever Render draws appears over the
            // rest of the scene.
            SoG.Program.game.xRenderMaster.RegisterAboveAllRenderComponent(delRC);

            // Elevator area in room-local pixels: starts at (296,461) and is 199 wide and 118
            // tall.
            Microsoft.Xna.Framework.Rectangle recElevator = new Microsoft.Xna.Framework.Rectangle(296, 461, 199, 118);
            // Adds StartRoomOffset to turn the local rectangle into world coordinates, casting to
            // int and dropping any fraction. For example, an offset of (1000, 2000) places the
            // collider at (1296, 2461) with size 199x118.
            colBlockElevator = new SoG.BoxCollider(new Microsoft.Xna.Framework.Rectangle((int)(StartRoomOffset.X + recElevator.X), (int)(StartRoomOffset.Y + recElevator.Y),
                recElevator.Width, recElevator.Height));
        }
    }
}
