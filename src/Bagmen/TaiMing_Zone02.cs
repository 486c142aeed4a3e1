/*
 * Keeps the scripted state of one zone as fields of a partial class deriving from Bagman, and
 * gives it a one-time hat drop. DropLoot runs three guards in order: the drop has not happened
 * yet, the current zone is not the arena boss refight base level, and the inherited v2LootPosition
 * is not zero. Only after all three pass does it set bDroppedLoot, spawn the item at that position
 * and play a drop sound there. Because the flag is set before spawning, any later call returns at
 * the first guard, so the hat appears at most once per instance.
 */
using Microsoft.Xna.Framework;
using SoG;
using static SoG.SoundSystem;
using Microsoft.Xna.Framework.Graphics;

namespace Bagmen
{
	public partial class TaiMing_Zone02 : Bagman
	{
		public bool bInWormBattle;

		public Boss xWORM1;

		public Boss xWORM2;

		public int iWorm2SpawnCountDown;

		public SortedAnimated xMegaUltraWorm;

		public _Effect_MovingAnimated xMegaUltraWormTopSlice;

		public _Effect_MovingAnimated xMegaUltraWormMidSlice;

		public CueWrapper xMegaUltraWormIdleSound;

		public int iMegaWormSlice;

		public int iWormDefeatCounter;

		public bool bWaitingForWormSliceFun;

		private int iWormShake;

		private bool bHQRuined;

		public SuperDuperWaterRC rcPastDamWaterShadows;

		public SuperDuperWaterRC rcPastDamWaterShadowsMid;

		public SuperDuperWaterRC rcPastDamWaterShadowsBot;

		public NPC xGhostBranDi;

		public int iGhostBranDiState;

		public int iGhostBranDiCounter;

		public SortedAnimated xFloatingRumBottle;

		public GroundFlagTrigger xPickupRumBottleTrigger;

		private int iWormSecondBossNameCounter;

		private StaticEnvironment xTemporaryGrassOverlay;

		private StaticEnvironment xMonkeySkeletonA;

		private StaticEnvironment xMonkeySkeletonB;

		private SortedAnimated xVinesPast;

		public ClimbUp xVinesPresentLeft;

		public ClimbUp xVinesPresentRight;

		public ClimbUp xVinesPresentMid;

		private SortedAnimated xSprinklerLeft;

		private SortedAnimated xSprinklerRight;

		public PuzzleBox xEmbassyPuzzleBlock;

		public ToggleSwitch xLabSwitchPast;

		private SortedAnimated xLabSwitchPresent;

		public Gate xLabGatePresent;

		public Gate xLabGatePast;

		public Gate xDamGate;

		public ToggleSwitch xDamSwitchPast;

		public CueWrapper cueWaterFallNoise;

		public CueWrapper cueSprinklerLeft;

		public CueWrapper cueSprinklerRight;

		private SortedAnimated xWaterfallEndFoam;

		private SortedAnimated xWaterfallRings;

		private SortedAnimated xWaterfallEndFoam_Present;

		private SortedAnimated xWaterfallRings_Present;

		private RectangleRenderComponent rcWaterfallBlock;

		private Collider colMiddleWaterStairs;

		private Collider colLeftWaterStairs;

		private Collider colMiddleWaterStairs_Present;

		private Collider colLeftWaterStairs_Present;

		private SortedAnimated xInnerShrineGate;

		private SortedAnimated xInnerShrineGate_EmblemRed;

		private SortedAnimated xInnerShrineGate_EmblemGreen;

		private SortedAnimated xInnerShrineGate_EmblemBlue;

		private Collider colInnerShrineGate;

		public NPC xBallGirl;

		public SortedAnimated xBall;

		private float fBallBounceYVelocity;

		private int iBallGirlSadnessState;

		private int iBallGirlSadnessCounter;

		public BambooPlant xBallGirlBambooPlant;

		private bool bMikiRewarded;

		public ShowExamineIconTrigger xDamSwitchExamineIcon;

		private Collider colTrollDamTransferBlock;

		private Collider colDamGatePresent;

		private StaticEnvironment xDamGatePresent;

		public StaticEnvironment xFlaskInTavern;

		public SortedAnimated xFlaskQuestUpdate;

		public SortedAnimated xBeerKegQuestUpdate;

		public SortedAnimated xGraveQuestUpdate;

		public SortedAnimated xDiaryPastQuestUpdate;

		public SortedAnimated xDiaryPresentQuestUpdate;

		private StaticEnvironment xChestOnBottom;

		private StaticEnvironment xChestOnBottom_Open;

		private BasicChest xFloatingChest;

		private SortedAnimated xDoorQuestUpdate;

		public FlagInteractionTrigger xDoorInteractionTrigger;

		public TimeRift xExitRift;

		public StaticEnvironment xExitOverlay;

		private bool bBuildGrannyBridgeOnCreate;

		private bool bWaterRaised;

		private StaticRenderComponent xBkgWithWater_Past;

		private StaticRenderComponent xBkgWithWater_Present;

		private int iInWaterChange;

		private int iPrepareWaterChange;

		private int iPostSpawnFoam;

		public Watchers.GatherFriendsPopupWatcher xMonkeySwitchFriendsWatcher;

		public Watchers.GatherFriendsPopupWatcher xEmblemOfLoyaltyChestFriendsWatcher;

		public StaticEnvironment xPresentKeg;

		public StaticEnvironment xWineStain;

		public int iCloseRiftCounter;

		public NPC Miki;

		private bool bBranDiAwake;

		/// <summary>
		/// Becomes true only when a drop actually goes ahead; calls that return at the zone or
		/// position guard leave it false, so they can be retried later.
		/// </summary>
		private bool bDroppedLoot;

		/// <summary>
		/// Spawns the thorn mane hat once, using the inherited v2LootPosition for both the item and
		/// the sound, and does nothing if any guard fails.
		/// </summary>
		private void DropLoot()
		{
			// Guards against a second drop, for example when this method is reached again after
			// the hat has already appeared.
			if (this.bDroppedLoot)
			{
				return;
			}
			// In the arena boss refight zone no hat is dropped, and the flag stays false.
			if (CAS.CurrentZone == Level.ZoneEnum.ArenaBossRefightBaseLevel)
			{
				return;
			}
			// A position of exactly (0, 0) is treated as unset and cancels the drop without
			// setting the flag. A call made after the position changes to a non-zero value can
			// therefore still drop the hat.
			if (this.v2LootPosition == Vector2.Zero)
			{
				return;
			}
			// The flag is set before spawning, so a reentrant call during the spawn cannot produce
			// a second hat.
			this.bDroppedLoot = true;
			// The direction points along positive Y with length 0.5 and is passed to the spawn
			// call as its drop direction.
			Vector2 v2DropDirection = new Vector2(0f, 0.5f);
			Program.game._EntityMaster_AddItem(20000, ItemCodex.ItemTypes._Hat_ThornMane, this.v2LootPosition, 0f, 2, v2DropDirection, false);
			// The sound is played at the same position as the item, not at the player's position.
			CAS.SoundSystem.PlayCue("Itemdrop", this.v2LootPosition);
		}
	}
}
