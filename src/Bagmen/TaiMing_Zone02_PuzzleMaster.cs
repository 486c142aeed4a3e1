/*
 * Runs a puzzle room where five statue positions decide which fallen or standing objects appear,
 * where bridge colliders exist, whether a cage is broken, and how a door reacts to three pressure
 * plates. OnAdd builds every object once and restores the finished state from two cutscene flags.
 * SyncWithStatues reads the five statue positions and moves the matching objects, rebuilds the
 * bridge colliders and breaks or restores the cage. It runs from OnTimeSwapInFallingStatueRoom and
 * from Update when the client sync countdown ends. Update also rattles the intact cage, steps the
 * door animation by the number of pressed plates, ties the door collider and flags to that
 * animation, and revives a dead statue unless running as a client.
 */
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
 
namespace Bagmen
{
	/// <summary>
	/// Every field is public and shared between OnAdd, SyncWithStatues and Update, so the objects
	/// built in OnAdd must exist before the other two run.
	/// </summary>
	public class TaiMing_Zone02_PuzzleMaster : Bagman
	{
		#region Objects and Components
		/// <summary>
		/// Behaviour of the enemy statue that OnAdd spawns. It stays hidden until the cage breaks,
		/// and the host revives it whenever it dies.
		/// </summary>
		public Behaviours.BasicStatueAI xStatueAI;
		/// <summary>
		/// Plates A, B and C count toward the door. PlatesDown counts how many report bPressed, and
		/// Update steps the door animation by that count.
		/// </summary>
		public SoG.TaiMingPressurePlate xPlateA;
		public SoG.TaiMingPressurePlate xPlateB;
		public SoG.TaiMingPressurePlate xPlateC;

		/// <summary>
		/// The five movable statues whose positions drive SyncWithStatues and IsAnyStatueHere. They
		/// are never assigned here, so they must be non-null before SyncWithStatues or the sync in
		/// Update runs.
		/// </summary>
		public SoG.DynamicEnvironment xStatueSingleButton;
		public SoG.DynamicEnvironment xStatueDoubleButton;
		public SoG.DynamicEnvironment xStatueHammer;
		public SoG.DynamicEnvironment xStatueBridge;
		public SoG.DynamicEnvironment xStatueChest;
		/// <summary>
		/// Fallen variants. SyncWithStatues places each one at its statue's position shifted up by
		/// 10000, or parks it at (-100, -100) when the statue counts as standing.
		/// </summary>
		public SoG.StaticEnvironment xFallenSingleButton;
		public SoG.StaticEnvironment xFallenSingleButtonBlock;
		public SoG.StaticEnvironment xFallenDoubleButton;
		public SoG.StaticEnvironment xFallenDoubleButtonBlock;
		public SoG.StaticEnvironment xFallenHammerBlock;
		public SoG.StaticEnvironment xFallenHammer;
		public SoG.StaticEnvironment xFallenBridgeBlock;
		public SoG.StaticEnvironment xFallenBridgePartA;
		public SoG.StaticEnvironment xFallenBridgePartB;
		public SoG.StaticEnvironment xFallenBridgePartC;
		public SoG.StaticEnvironment xFallenChest;
		/// <summary>
		/// Standing variants. Each one is the counterpart of a fallen group, and SyncWithStatues
		/// shows exactly one of the two at any time.
		/// </summary>
		public SoG.StaticEnvironment xStandingPresentSingleButton;
		public SoG.StaticEnvironment xStandingPresentDoubleButton;
		public SoG.StaticEnvironment xStandingPresentHammer;
		public SoG.StaticEnvironment xStandingPresentBridge;

		/// <summary>
		/// The cage is drawn with two sprites. A broken cage moves the whole sprite to (-100,
		/// -10000) and raises the destroyed sprite's alpha to 1, and a restored cage does the
		/// reverse.
		/// </summary>
		public SoG.StaticEnvironment xStatueCagePresent_Whole;
		public SoG.StaticEnvironment xStatueCagePresent_Destroyed;

		/// <summary>
		/// The door's active animation index serves as the puzzle state. colDoor blocks passage
		/// while it is registered.
		/// </summary>
		public SoG.SortedAnimated xDoor;
		public SoG.Collider colDoor;
		#endregion Objects and Components

		#region Private Vars
		/// <summary>
		/// A countdown in ticks. When Update decrements it from 1 to 0, the statues snap to their
		/// server positions and SyncWithStatues runs once. Zero or negative values do nothing.
		/// </summary>
		public int iClientSyncIn;
		/// <summary>
		/// Only Update advances this counter, and only while the cage is intact. Its value modulo
		/// 120 drives the rattle timing.
		/// </summary>
		public int iCageRattleCounter;
		/// <summary>
		/// True while the cage is broken. OnAdd sets it from the flags, and SyncWithStatues toggles
		/// it. When it is true, the rattle stops and SyncWithStatues will not break the cage again.
		/// </summary>
		public bool bCageDestroyed;
		/// <summary>
		/// A flat blocker over the bridge gap. It stays active unless SyncWithStatues builds an
		/// aligned bridge.
		/// </summary>
		public SoG.Collider colBridgeAbsent;
		/// <summary>
		/// The static colliders of whichever bridge SyncWithStatues last built. Each sync
		/// unregisters and clears them first, so colliders never pile up across calls.
		/// </summary>
		public List<SoG.Collider> lcolCurrentBridgeColliders = new List<SoG.Collider>();
		#endregion Private Vars

		public override void OnAdd()
		{
			// The door is registered as an effect at (116, 39). Its collider is a separate static
			// box on layer 2 that blocks passage until Update removes it.
			xDoor = SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(new Vector2(116f, 39f), SoG.SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_PuzzleCaveDoorPresent));
			colDoor = new SoG.BoxCollider(122, 85, 39, 9);
			colDoor.ibitLayers = 2;
			SoG.Program.game.xCollisionMaster.RegisterStaticCollider(colDoor);

			// The statue enemy spawns at the (-100, -100) parking spot, sleeping and inactive. It
			// is not created over the network, so each machine keeps its own copy.
			SoG.Enemy xStatue = SoG.Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.TimeTemple_Statue, new Vector2(-100f, -100f));
			xStatueAI = xStatue.xBehaviour as Behaviours.BasicStatueAI;
			xStatueAI.enCurrentAction = Behaviours.BasicStatueAI.Action.Sleeping;
			xStatueAI.iCrackCooldown = 30;
			xStatueAI.xOwner.bInstantiateInNetwork = false;
			(xStatue.xBehaviour as Behaviours.BasicStatueAI).SpawnAsInactive();
			// Both cage sprites are loaded. The destroyed one moves to the below-sorted render
			// list at alpha 0, so only the whole cage shows until it is broken.
			xStatueCagePresent_Whole = SoG.Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_PuzzleCave/FallStatues_Cage_Present", new Vector2(114f, 274f), new Vector2(10f, 37f), 0.0f);
			xStatueCagePresent_Destroyed = SoG.Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_PuzzleCave/FallStatues_Cage_Broken", new Vector2(109f, 277f), new Vector2(33f, 22f), 0.0f);
			xStatueCagePresent_Destroyed.xRenderComponent.Unregister();
			SoG.Program.game.xRenderMaster.RegisterBelowSorted(xStatueCagePresent_Destroyed.xRenderComponent);
			xStatueCagePresent_Destroyed.xRenderComponent.fAlpha = 0.0f;

			// Either cutscene flag means the cage was already broken. Each flag puts the statue at
			// its own spot: 218 for the cliff flag and 193 for the rope flag. The rope check comes
			// second, so it wins when both flags are set. Update picks the rope flag only when the
			// statue's Y is below 204, which matches 193.
			bool bCageAlreadyDestroyed = false;
			if (SoG.Program.game.xGameSessionData.henActiveFlags.Contains(SoG.FlagCodex.FlagID._Cutscene_00416_TimeTemple_FallingPuzzleCliff))
			{
				bCageAlreadyDestroyed = true;
				xStatue.xTransform.SetBoth(new Vector2(432f, 218f));
			}
			if (SoG.Program.game.xGameSessionData.henActiveFlags.Contains(SoG.FlagCodex.FlagID._Cutscene_00415_TimeTemple_FallingPuzzleRope))
			{
				bCageAlreadyDestroyed = true;
				xStatue.xTransform.SetBoth(new Vector2(432f, 193f));
			}
			// This restores the solved state without animation. The door jumps straight to index
			// 8, its collider comes off, and the cage sprites swap.
			if (bCageAlreadyDestroyed)
			{
				SoG.Program.game.xCollisionMaster.UnregisterCollider(colDoor);
				xDoor.xRenderComponent.AsAnimated().SwitchAnimation(8);
				bCageDestroyed = true;
				xStatueCagePresent_Whole.xTransform.v2Pos = new Vector2(-100f, -10000f);
				xStatueCagePresent_Destroyed.xRenderComponent.fAlpha = 1.0f;
			}
			// All three plates share one object type. Each plate's box sits at its position plus
			// (7, 9) and measures 29 by 15. For example, plate A at (374, 267) gets the box (381,
			// 276, 29, 15). Only plate A gets the layer mask built from 1 and 3. Each plate can be
			// pressed by its special collider list, by statues and by players.
			xPlateA = SoG.Program.game._EntityMaster_AddDynamicEnvironment(SoG.DynamicEnvironmentCodex.ObjectTypes._Marker_NotDoneCode_TimeTemple_Zone02PuzzleRoom_FallingStatueButtonPlate_HeadStatue, new Vector2(374f, 267f)) as SoG.TaiMingPressurePlate;
			xPlateA.SetInfo(new SoG.BoxCollider((int)xPlateA.xTransform.v2Pos.X + 7, (int)xPlateA.xTransform.v2Pos.Y + 9, 29, 15));
			xPlateA.colCollider.ibitLayers = SoG.Utility.CreateIntMask(new[] { 1, 3 });
			xPlateA.lenTriggerables.Add(SoG.TaiMingPressurePlate.TriggerAbles.SpecialList);
			xPlateA.lenTriggerables.Add(SoG.TaiMingPressurePlate.TriggerAbles.Statues);
			xPlateA.lenTriggerables.Add(SoG.TaiMingPressurePlate.TriggerAbles.Players);
			xPlateB = SoG.Program.game._EntityMaster_AddDynamicEnvironment(SoG.DynamicEnvironmentCodex.ObjectTypes._Marker_NotDoneCode_TimeTemple_Zone02PuzzleRoom_FallingStatueButtonPlate_HeadStatue, new Vector2(410f, 177f)) as SoG.TaiMingPressurePlate;
			xPlateB.SetInfo(new SoG.BoxCollider((int)xPlateB.xTransform.v2Pos.X + 7, (int)xPlateB.xTransform.v2Pos.Y + 9, 29, 15));
			xPlateB.lenTriggerables.Add(SoG.TaiMingPressurePlate.TriggerAbles.SpecialList);
			xPlateB.lenTriggerables.Add(SoG.TaiMingPressurePlate.TriggerAbles.Statues);
			xPlateB.lenTriggerables.Add(SoG.TaiMingPressurePlate.TriggerAbles.Players);
			xPlateC = SoG.Program.game._EntityMaster_AddDynamicEnvironment(SoG.DynamicEnvironmentCodex.ObjectTypes._Marker_NotDoneCode_TimeTemple_Zone02PuzzleRoom_FallingStatueButtonPlate_HeadStatue, new Vector2(410f, 202f)) as SoG.TaiMingPressurePlate;
			xPlateC.SetInfo(new SoG.BoxCollider((int)xPlateC.xTransform.v2Pos.X + 7, (int)xPlateC.xTransform.v2Pos.Y + 9, 29, 15));
			xPlateC.lenTriggerables.Add(SoG.TaiMingPressurePlate.TriggerAbles.SpecialList);
			xPlateC.lenTriggerables.Add(SoG.TaiMingPressurePlate.TriggerAbles.Statues);
			xPlateC.lenTriggerables.Add(SoG.TaiMingPressurePlate.TriggerAbles.Players);
			// Registered active by default. SyncWithStatues switches it off only while a bridge
			// lines up.
			colBridgeAbsent = new SoG.BoxCollider(267, 79, 34, 65);
			colBridgeAbsent.ibitLayers = 2;
			colBridgeAbsent.bIsFlatCollider = true;
			SoG.Program.game.xCollisionMaster.RegisterStaticCollider(colBridgeAbsent);
			// Every fallen and standing object loads at Vector2.Zero and is positioned later by
			// SyncWithStatues. Each collider is built against the object's own transform and then
			// registered as static.
			xFallenSingleButtonBlock = SoG.Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_PuzzleCave/FallStatues_SingleButton_Present_Block", Vector2.Zero, new Vector2(18f, 51f), 0.0f);
			xFallenSingleButtonBlock.xCollisionComponent.AddMovementCollider(new SoG.BoxCollider(36, 23, 0f, new Vector2(0f, 11f), xFallenSingleButtonBlock.xTransform, 0f, xFallenSingleButtonBlock));
			xFallenSingleButtonBlock.xCollisionComponent.RegisterMovementCollidersAsStatic();
			xFallenSingleButton = SoG.Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_PuzzleCave/FallStatues_SingleButton_Present_Head", Vector2.Zero, new Vector2(50f, 40f), 0.0f);
			// The fallen single-button head's collider joins all three plates' special lists, so
			// the fallen head can press them.
			SoG.BoxCollider aabbBtnCol = new SoG.BoxCollider(24, 10, 0f, new Vector2(0f, 0f), xFallenSingleButton.xTransform, 0f, xFallenSingleButton);
			xFallenSingleButton.xCollisionComponent.AddMovementCollider(aabbBtnCol);
			AddColliderToPlates(aabbBtnCol);
			xFallenSingleButton.xCollisionComponent.RegisterMovementCollidersAsStatic();
			xFallenDoubleButtonBlock = SoG.Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_PuzzleCave/FallStatues_DoubleButton_Present_Block", Vector2.Zero, new Vector2(18f, 16f), 0.0f);
			xFallenDoubleButtonBlock.xCollisionComponent.AddMovementCollider(new SoG.BoxCollider(36, 23, 0f, new Vector2(0f, 11f), xFallenDoubleButtonBlock.xTransform, 0f, xFallenDoubleButtonBlock));
			xFallenDoubleButtonBlock.xCollisionComponent.RegisterMovementCollidersAsStatic();
			xFallenDoubleButton = SoG.Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_PuzzleCave/FallStatues_DoubleButton_Present_Piece", Vector2.Zero, new Vector2(22f, 31f), -100f);
			// The double-button piece's larger collider also joins the plates' special lists, with
			// its layer mask built from 3 alone.
			aabbBtnCol = new SoG.BoxCollider(36, 41, 0f, new Vector2(0f, 0f), xFallenDoubleButton.xTransform, 0f, xFallenDoubleButton);
			aabbBtnCol.ibitLayers = SoG.Utility.CreateIntMask(new[] { 3 });
			xFallenDoubleButton.xCollisionComponent.AddMovementCollider(aabbBtnCol);
			AddColliderToPlates(aabbBtnCol);
			xFallenDoubleButton.xCollisionComponent.RegisterMovementCollidersAsStatic();
			xFallenHammerBlock = SoG.Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_PuzzleCave/FallStatues_CageDestroyer_Present_Block", Vector2.Zero, new Vector2(20f, 9f), -100f);
			xFallenHammer = SoG.Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_PuzzleCave/FallStatues_CageDestroyer_Present_Hammer", Vector2.Zero, new Vector2(14f, 73f), 0.0f);
			xFallenHammer.xCollisionComponent.AddMovementCollider(new SoG.BoxCollider(28, 10, 0f, Vector2.Zero, xFallenHammer.xTransform, 0f, xFallenHammer));
			xFallenHammer.xCollisionComponent.RegisterMovementCollidersAsStatic();
			xFallenBridgeBlock = SoG.Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_PuzzleCave/FallStatues_Bridgemaker_Present_Block", Vector2.Zero, new Vector2(18f, 16f), 0.0f);
			xFallenBridgeBlock.xCollisionComponent.AddMovementCollider(new SoG.BoxCollider(36, 23, 0f, new Vector2(0f, 11f), xFallenBridgeBlock.xTransform, 0f, xFallenBridgeBlock));
			xFallenBridgeBlock.xCollisionComponent.RegisterMovementCollidersAsStatic();
			xFallenChest = SoG.Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_PuzzleCave/FallStatues_Chest_Present", Vector2.Zero, new Vector2(18f, 21f), 0.0f);
			xFallenChest.xCollisionComponent.AddMovementCollider(new SoG.BoxCollider(36, 23, 0f, new Vector2(0f, 11f), xFallenChest.xTransform, 0f, xFallenChest));
			xFallenChest.xCollisionComponent.RegisterMovementCollidersAsStatic();

			// The chest's transform and render transform are both assigned xFallenChest's
			// transform. Its interact box is moved to Y -10 and widened to 54, and it is attached
			// to the same transform on layer 2.
			SoG.BasicChest spawnedChest = SoG.Program.game._EntityMaster_AddDynamicEnvironment(SoG.DynamicEnvironmentCodex.ObjectTypes._Chest_NotDoneCode_TimeTemple_FallingPuzzleRoom, Vector2.Zero) as SoG.BasicChest;
			spawnedChest.xTransform = spawnedChest.xRenderComponent.xTransform = xFallenChest.xTransform;
			spawnedChest.xRenderComponent.fVirtualHeight = 1f;
			spawnedChest.xRenderComponent.v2OffsetRenderPos = new Vector2(1f, -13f);
			(spawnedChest.colInteractCollider as SoG.BoxCollider).xLocalTransform.v2Pos.Y = -10f;
			(spawnedChest.colInteractCollider as SoG.BoxCollider).iWidth = 54;
			spawnedChest.colInteractCollider.xMountTransform = spawnedChest.xTransform;
			spawnedChest.colInteractCollider.ibitLayers = 2;
			spawnedChest.enMainDrop = SoG.ItemCodex.ItemTypes._TwoHanded_LumberAxe;
			spawnedChest.enFlagID = SoG.FlagCodex.FlagID._Chest_00110_TaiMing_Zone02FallingPuzzle;
			// If the chest's flag is already set, the chest opens in the opened state. It is
			// marked opened, its category becomes General, and it switches to animation 2.
			if (SoG.Program.game.xGameSessionData.henActiveFlags.Contains(spawnedChest.enFlagID))
			{
				spawnedChest.bHasBeenOpened = true;
				spawnedChest.enCategory = SoG.DynamicEnvironmentCodex.ObjectCategories.General;
				spawnedChest.xRenderComponent.SwitchAnimation(2, SoG.Animation.CancelOptions.IgnoreIfPlaying);
			}
			// The three bridge parts start at Vector2.Zero like everything else. SyncWithStatues
			// positions them relative to the fallen bridge block.
			xFallenBridgePartA = SoG.Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_PuzzleCave/FallStatues_Bridgemaker_Present_Blue", Vector2.Zero, new Vector2(13f, 39f), 0.0f);
			xFallenBridgePartA.xCollisionComponent.AddMovementCollider(new SoG.BoxCollider(30, 21, 0f, Vector2.Zero, xFallenBridgePartA.xTransform, 0f, xFallenBridgePartA));
			xFallenBridgePartA.xCollisionComponent.RegisterMovementCollidersAsStatic();
			xFallenBridgePartB = SoG.Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_PuzzleCave/FallStatues_Bridgemaker_Present_Green", Vector2.Zero, new Vector2(13f, 39f), 0.0f);
			xFallenBridgePartB.xCollisionComponent.AddMovementCollider(new SoG.BoxCollider(30, 21, 0f, Vector2.Zero, xFallenBridgePartB.xTransform, 0f, xFallenBridgePartB));
			xFallenBridgePartB.xCollisionComponent.RegisterMovementCollidersAsStatic();
			xFallenBridgePartC = SoG.Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_PuzzleCave/FallStatues_Bridgemaker_Present_Red", Vector2.Zero, new Vector2(13f, 39f), -6f);
			xFallenBridgePartC.xCollisionComponent.AddMovementCollider(new SoG.BoxCollider(30, 21, 0f, Vector2.Zero, xFallenBridgePartC.xTransform, 0f, xFallenBridgePartC));
			xFallenBridgePartC.xCollisionComponent.RegisterMovementCollidersAsStatic();
			xStandingPresentBridge = SoG.Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_PuzzleCave/FallStatues_Bridgemaker_Present", Vector2.Zero, new Vector2(18f, 100f), 0.0f);
			xStandingPresentBridge.xCollisionComponent.AddMovementCollider(new SoG.BoxCollider(36, 23, 0f, new Vector2(0f, 11f), xStandingPresentBridge.xTransform, 0f, xStandingPresentBridge));
			xStandingPresentBridge.xCollisionComponent.RegisterMovementCollidersAsStatic();
			xStandingPresentDoubleButton = SoG.Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_PuzzleCave/FallStatues_DoubleButton_Present", Vector2.Zero, new Vector2(31f, 55f), 0.0f);
			xStandingPresentDoubleButton.xCollisionComponent.AddMovementCollider(new SoG.BoxCollider(36, 23, 0f, new Vector2(0f, 11f), xStandingPresentDoubleButton.xTransform, 0f, xStandingPresentDoubleButton));
			xStandingPresentDoubleButton.xCollisionComponent.RegisterMovementCollidersAsStatic();
			xStandingPresentSingleButton = SoG.Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_PuzzleCave/FallStatues_SingleButton_Present", Vector2.Zero, new Vector2(18f, 100f), 0.0f);
			xStandingPresentSingleButton.xCollisionComponent.AddMovementCollider(new SoG.BoxCollider(36, 23, 0f, new Vector2(0f, 11f), xStandingPresentSingleButton.xTransform, 0f, xStandingPresentSingleButton));
			xStandingPresentSingleButton.xCollisionComponent.RegisterMovementCollidersAsStatic();
			xStandingPresentHammer = SoG.Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_PuzzleCave/FallStatues_CageDestroyer_Present", Vector2.Zero, new Vector2(38f, 77f), 0.0f);
			xStandingPresentHammer.xCollisionComponent.AddMovementCollider(new SoG.BoxCollider(36, 23, 0f, new Vector2(0f, 11f), xStandingPresentHammer.xTransform, 0f, xStandingPresentHammer));
			xStandingPresentHammer.xCollisionComponent.RegisterMovementCollidersAsStatic();
		}

		/// <summary>
		/// This adds the collider to the special list of each of the three plates. Each call adds
		/// one entry per plate and does not check for duplicates.
		/// </summary>
		public void AddColliderToPlates(SoG.Collider col)
		{
			xPlateA.lcolSpecialList.Add(col);
			xPlateB.lcolSpecialList.Add(col);
			xPlateC.lcolSpecialList.Add(col);
		}

		/// <summary>
		/// The test compares only each statue's origin, converted to a Point, against the
		/// rectangle. Because Rectangle.Contains excludes the right and bottom edges, a statue
		/// exactly on those edges counts as outside.
		/// </summary>
		public bool IsAnyStatueHere(Rectangle rec)
		{
			if (rec.Contains(SoG.Utility.Vector2ToPoint(xStatueBridge.xTransform.v2Pos)) ||
				rec.Contains(SoG.Utility.Vector2ToPoint(xStatueChest.xTransform.v2Pos)) ||
				rec.Contains(SoG.Utility.Vector2ToPoint(xStatueDoubleButton.xTransform.v2Pos)) ||
				rec.Contains(SoG.Utility.Vector2ToPoint(xStatueHammer.xTransform.v2Pos)) ||
				rec.Contains(SoG.Utility.Vector2ToPoint(xStatueSingleButton.xTransform.v2Pos)))
				return true;
			return false;
		}

		public void SyncWithStatues()
		{
			// Each rectangle is offset from its own statue so that it never contains that statue's
			// origin, so only another statue can make the check true. For example, a double-button
			// statue at (200, 100) checks x from 215 to 278 and y from 95 to 122. A flag named
			// IsStatueOnFallen is true when that area is empty.
			Rectangle doubleButtonRec = new Rectangle((int)xStatueDoubleButton.xTransform.v2Pos.X + 15, (int)xStatueDoubleButton.xTransform.v2Pos.Y - 5, 64, 28);
			bool bDoubleButton_IsStatueOnFallen = !IsAnyStatueHere(doubleButtonRec);
			bool bSingleButton_IsStatueOnFallen = !IsAnyStatueHere(new Rectangle((int)xStatueSingleButton.xTransform.v2Pos.X + 15, (int)xStatueSingleButton.xTransform.v2Pos.Y - 5, 64, 25));
			bool bBridge_IsStatueOnFallen = !IsAnyStatueHere(new Rectangle((int)xStatueBridge.xTransform.v2Pos.X - 5, (int)xStatueBridge.xTransform.v2Pos.Y - 80, 32, 75));
			bool bHammer_IsStatueOnFallen = !IsAnyStatueHere(new Rectangle((int)xStatueHammer.xTransform.v2Pos.X - 100, (int)xStatueHammer.xTransform.v2Pos.Y - 5, 90, 25));

			// Get the BUTTONS correct
			if (bDoubleButton_IsStatueOnFallen)
			{
				// When the statue counts as fallen, the block sits at the statue position minus
				// 10000 in Y, the piece sits 46 right and 10 down from that point, and the
				// standing sprite is parked. Otherwise the standing sprite takes the spot and both
				// fallen objects are parked.
				xFallenDoubleButtonBlock.xTransform.v2Pos = xStatueDoubleButton.xTransform.v2Pos - new Vector2(0f, 10000f);
				xFallenDoubleButton.xTransform.v2Pos = xStatueDoubleButton.xTransform.v2Pos + new Vector2(46f, 10f) - new Vector2(0f, 10000f);
				xStandingPresentDoubleButton.xTransform.v2Pos = new Vector2(-100f, -100f);
			}
			else
			{
				xStandingPresentDoubleButton.xTransform.v2Pos = xStatueDoubleButton.xTransform.v2Pos - new Vector2(0f, 10000f);
				xFallenDoubleButton.xTransform.v2Pos = new Vector2(-100f, -100f);
				xFallenDoubleButtonBlock.xTransform.v2Pos = new Vector2(-100f, -100f);
			}
			if (bSingleButton_IsStatueOnFallen)
			{
				// This follows the same pattern as the double button, with the fallen head 79 to
				// the right of the block.
				xFallenSingleButtonBlock.xTransform.v2Pos = xStatueSingleButton.xTransform.v2Pos - new Vector2(0f, 10000f);
				xFallenSingleButton.xTransform.v2Pos = xStatueSingleButton.xTransform.v2Pos + new Vector2(79f, 10f) - new Vector2(0f, 10000f);
				xStandingPresentSingleButton.xTransform.v2Pos = new Vector2(-100f, -100f);
			}
			else
			{
				xStandingPresentSingleButton.xTransform.v2Pos = xStatueSingleButton.xTransform.v2Pos - new Vector2(0f, 10000f);
				xFallenSingleButton.xTransform.v2Pos = new Vector2(-100f, -100f);
				xFallenSingleButtonBlock.xTransform.v2Pos = new Vector2(-100f, -100f);
			}
			// Get the HAMMERS correct
			if (bHammer_IsStatueOnFallen)
			{
				// The hammer falls to the left, 70 before the block. The cage check below reads
				// this block's position, so parking it here also restores the cage.
				xFallenHammerBlock.xTransform.v2Pos = xStatueHammer.xTransform.v2Pos - new Vector2(0f, 10000f);
				xFallenHammer.xTransform.v2Pos = xStatueHammer.xTransform.v2Pos + new Vector2(-70f, 10f) - new Vector2(0f, 10000f);
				xStandingPresentHammer.xTransform.v2Pos = new Vector2(-100f, -100f);
			}
			else
			{
				xStandingPresentHammer.xTransform.v2Pos = xStatueHammer.xTransform.v2Pos - new Vector2(0f, 10000f);
				xFallenHammerBlock.xTransform.v2Pos = new Vector2(-100f, -100f);
				xFallenHammer.xTransform.v2Pos = new Vector2(-100f, -100f);
			}

			// Get the CHEST correct
			xFallenChest.xTransform.v2Pos = xStatueChest.xTransform.v2Pos - new Vector2(0f, 10000f);

			// Get the BRIDGE correct
			bool bRemoveColliders = true;
			for (int i = 0; i < lcolCurrentBridgeColliders.Count; i++)
			{
				SoG.Program.game.xCollisionMaster.UnregisterCollider(lcolCurrentBridgeColliders[i]);
			}
			lcolCurrentBridgeColliders.Clear();
			if (bBridge_IsStatueOnFallen)
			{
				// The band is chosen by the block's Y, which is the statue Y minus 10000. For
				// example, a statue at Y 10170 gives a block Y of 170, which falls in the first
				// band. Within a band, an X between 280 and 290 is the aligned case.
				xFallenBridgeBlock.xTransform.v2Pos = xStatueBridge.xTransform.v2Pos - new Vector2(0f, 10000f);
				xStandingPresentBridge.xTransform.v2Pos = new Vector2(-100f, -100f);
				bool extraHeight = false;
				if (xFallenBridgeBlock.xTransform.v2Pos.Y < 180f)
				{
					if (SoG.Utility.IsWithinRange(xFallenBridgeBlock.xTransform.v2Pos.X, 280f, 290f))
					{
						// In the aligned upper band, parts A and B move to fixed spots on layer 1
						// at virtual height -6. Three static boxes are queued around them.
						xFallenBridgePartA.xTransform.v2Pos = new Vector2(284f, 148f);
						xFallenBridgePartB.xTransform.v2Pos = new Vector2(284f, 126f);
						xFallenBridgePartA.xCollisionComponent.ChangeColliderLayer(1);
						xFallenBridgePartB.xCollisionComponent.ChangeColliderLayer(1);
						xFallenBridgePartA.xRenderComponent.fVirtualHeight = -6f;
						xFallenBridgePartB.xRenderComponent.fVirtualHeight = -6f;

						SoG.BoxCollider ABTop = new SoG.BoxCollider(255, 131, 16, 33);
						ABTop.ibitLayers = 2;
						lcolCurrentBridgeColliders.Add(ABTop);
						ABTop = new SoG.BoxCollider(291, 131, 16, 33);
						ABTop.ibitLayers = 2;
						lcolCurrentBridgeColliders.Add(ABTop);
						ABTop = new SoG.BoxCollider(259, 156, 52, 20);
						ABTop.ibitLayers = 2;
						lcolCurrentBridgeColliders.Add(ABTop);
						bRemoveColliders = false;
					}
					else
					{
						// In the unaligned upper band, parts A and B sit above the block at
						// virtual height 24 on layer 2.
						xFallenBridgePartA.xTransform.v2Pos = xFallenBridgeBlock.xTransform.v2Pos + new Vector2(10f, -61f);
						xFallenBridgePartA.xRenderComponent.fVirtualHeight = 24f;
						xFallenBridgePartA.xCollisionComponent.ChangeColliderLayer(2);
						xFallenBridgePartB.xTransform.v2Pos = xFallenBridgeBlock.xTransform.v2Pos + new Vector2(9f, -79f);
						xFallenBridgePartB.xRenderComponent.fVirtualHeight = 24f;
						xFallenBridgePartB.xCollisionComponent.ChangeColliderLayer(2);
					}
				}
				else if (xFallenBridgeBlock.xTransform.v2Pos.Y < 205f)
				{
					if (SoG.Utility.IsWithinRange(xFallenBridgeBlock.xTransform.v2Pos.X, 280f, 290f))
					{
						// In the aligned middle band, part A follows the block and part B takes
						// its fixed spot. Six boxes are queued, and extraHeight lifts part C by 4
						// more.
						xFallenBridgePartA.xTransform.v2Pos = xFallenBridgeBlock.xTransform.v2Pos + new Vector2(3f, -34f);
						xFallenBridgePartB.xTransform.v2Pos = new Vector2(284f, 148f);
						xFallenBridgePartA.xCollisionComponent.ChangeColliderLayer(1);
						xFallenBridgePartB.xCollisionComponent.ChangeColliderLayer(1);
						xFallenBridgePartA.xRenderComponent.fVirtualHeight = -6f;
						xFallenBridgePartB.xRenderComponent.fVirtualHeight = -6f;

						SoG.BoxCollider ABTop = new SoG.BoxCollider(268, 85, 32, 24);
						ABTop.ibitLayers = 2;
						lcolCurrentBridgeColliders.Add(ABTop);
						ABTop = new SoG.BoxCollider(247, 131, 30, 22);
						ABTop.ibitLayers = 2;
						lcolCurrentBridgeColliders.Add(ABTop);
						ABTop = new SoG.BoxCollider(297, 131, 30, 22);
						ABTop.ibitLayers = 2;
						lcolCurrentBridgeColliders.Add(ABTop);
						ABTop = new SoG.BoxCollider(240, 153, 30, 22);
						ABTop.ibitLayers = 2;
						lcolCurrentBridgeColliders.Add(ABTop);
						ABTop = new SoG.BoxCollider(292, 153, 30, 22);
						ABTop.ibitLayers = 2;
						lcolCurrentBridgeColliders.Add(ABTop);
						ABTop = new SoG.BoxCollider(266, 176, 30, 22);
						ABTop.ibitLayers = 2;
						lcolCurrentBridgeColliders.Add(ABTop);

						extraHeight = true;
						bRemoveColliders = false;
					}
					else
					{
						// When unaligned here, part A stays low on layer 1 and part B sits high on
						// layer 2.
						xFallenBridgePartA.xTransform.v2Pos = xFallenBridgeBlock.xTransform.v2Pos + new Vector2(2f, -30f);
						xFallenBridgePartA.xRenderComponent.fVirtualHeight = 0f;
						xFallenBridgePartA.xCollisionComponent.ChangeColliderLayer(1);
						xFallenBridgePartB.xTransform.v2Pos = xFallenBridgeBlock.xTransform.v2Pos + new Vector2(5f, -91f);
						xFallenBridgePartB.xRenderComponent.fVirtualHeight = 24f;
						xFallenBridgePartB.xCollisionComponent.ChangeColliderLayer(2);
					}
				}
				else
				{
					// At a block Y of 205 or more, both parts lie near the block on layer 1 at
					// virtual height 0, and no colliders are queued.
					xFallenBridgePartA.xTransform.v2Pos = xFallenBridgeBlock.xTransform.v2Pos + new Vector2(2f, -30f);
					xFallenBridgePartA.xRenderComponent.fVirtualHeight = 0f;
					xFallenBridgePartA.xCollisionComponent.ChangeColliderLayer(1);
					xFallenBridgePartB.xTransform.v2Pos = xFallenBridgeBlock.xTransform.v2Pos + new Vector2(5f, -52f);
					xFallenBridgePartB.xRenderComponent.fVirtualHeight = 0f;
					xFallenBridgePartB.xCollisionComponent.ChangeColliderLayer(1);
				}
				// Only the aligned branches fill the list, so the other cases register nothing
				// here.
				for (int i = 0; i < lcolCurrentBridgeColliders.Count; i++)
				{
					SoG.Program.game.xCollisionMaster.RegisterStaticCollider(lcolCurrentBridgeColliders[i]);
				}
				// Part C always follows the block. Its Y offset is -8, or -12 when extraHeight was
				// set.
				xFallenBridgePartC.xTransform.v2Pos = xFallenBridgeBlock.xTransform.v2Pos + new Vector2(-3f, -8 - (extraHeight ? 4 : 0) );
			}
			else
			{
				// A standing bridge statue parks the whole fallen set. The list was already
				// cleared above, so no bridge colliders remain.
				xStandingPresentBridge.xTransform.v2Pos = xStatueBridge.xTransform.v2Pos - new Vector2(0f, 10000f);
				xFallenBridgeBlock.xTransform.v2Pos = new Vector2(-100f, -100f);
				xFallenBridgePartA.xTransform.v2Pos = new Vector2(-100f, -100f);
				xFallenBridgePartB.xTransform.v2Pos = new Vector2(-100f, -100f);
				xFallenBridgePartC.xTransform.v2Pos = new Vector2(-100f, -100f);
			}
			// The gap stays blocked exactly when no aligned bridge exists.
			colBridgeAbsent.bIsActive = bRemoveColliders;

			// CAGE BREAKER
			if (xFallenHammerBlock.xTransform.v2Pos.X < 240f && xFallenHammerBlock.xTransform.v2Pos.Y > 270f)
			{
				if (bCageDestroyed == false)
				{
					xStatueCagePresent_Whole.xTransform.v2Pos = new Vector2(-100f, -10000f);
					xStatueCagePresent_Destroyed.xRenderComponent.fAlpha = 1.0f;
					bCageDestroyed = true;
					// The statue wakes at (124, 290), or at (148, 290) when the block's X is below
					// 200. It is set to wait for proximity, grounded, given full HP and made
					// targetable.
					Vector2 CageStatuePos = new Vector2(124f, 290f);
					if (xFallenHammerBlock.xTransform.v2Pos.X < 200f)
					{
						CageStatuePos = new Vector2(148f, 290f);
					}
					xStatueAI.xOwner.xTransform.v2Pos = CageStatuePos;
					xStatueAI.enCurrentAction = Behaviours.BasicStatueAI.Action.Sleeping_WaitingForProximity;
					xStatueAI.xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0f;
					xStatueAI.xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.All, SoG.CollisionComponent.ColliderProperty.NonFlying);
					xStatueAI.xOwner.xRenderComponent.SwitchAnimation(14);
					xStatueAI.xOwner.xBaseStats.iHP = xStatueAI.xOwner.xBaseStats.iMaxHP;
					xStatueAI.xOwner.xBaseStats.bDamageImmune_ForwardOnHit = false;
					xStatueAI.xOwner.xBaseStats.bUntargetable = false;
					return;
				}
			}
			else if (bCageDestroyed)
			{
				// This undoes a broken cage. The whole sprite returns to the spot where OnAdd
				// placed it, the statue is parked at (-100, -100) and put back to sleep, and its
				// defeated, guard and untargetable flags are cleared.
				xStatueCagePresent_Whole.xTransform.v2Pos = new Vector2(114f, 274f);
				xStatueCagePresent_Destroyed.xRenderComponent.fAlpha = 0.0f;
				bCageDestroyed = false;
				xStatueAI.xOwner.xTransform.v2Pos = new Vector2(-100f, -100f);
				xStatueAI.xOwner.bDefeated = false;
				xStatueAI.xOwner.xBaseStats.bUltimateGuard = false;
				xStatueAI.xOwner.xBaseStats.bUntargetable = false;
				xStatueAI.enCurrentAction = Behaviours.BasicStatueAI.Action.Sleeping;
				xStatueAI.xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0f;
				xStatueAI.xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.All, SoG.CollisionComponent.ColliderProperty.NonFlying);
			}
		}

		/// <summary>
		/// Returns the number of pressed plates, from 0 to 3.
		/// </summary>
		private int PlatesDown()
		{
			int plates = 0;
			if (xPlateA.bPressed)
				plates++;
			if (xPlateB.bPressed)
				plates++;
			if (xPlateC.bPressed)
				plates++;
			return plates;
		}

		public override void Update()
		{
			// Once the countdown reaches 0, all five statues take their server positions before
			// SyncWithStatues, so the objects mirror the server layout.
			if (iClientSyncIn > 0)
			{
				iClientSyncIn--;
				if (iClientSyncIn == 0)
				{
					xStatueBridge.xTransform.v2Pos = xStatueBridge.xTransform.v2ServerPos;
					xStatueChest.xTransform.v2Pos = xStatueChest.xTransform.v2ServerPos;
					xStatueDoubleButton.xTransform.v2Pos = xStatueDoubleButton.xTransform.v2ServerPos;
					xStatueHammer.xTransform.v2Pos = xStatueHammer.xTransform.v2ServerPos;
					xStatueSingleButton.xTransform.v2Pos = xStatueSingleButton.xTransform.v2ServerPos;
					SyncWithStatues();
				}
			}
			// The cage rattles during the first 30 ticks of every 120. The cue plays when the
			// remainder is 0, first at counter 120, since the counter is incremented before the
			// check.
			if (!bCageDestroyed)
			{
				iCageRattleCounter += 1;
				if ((iCageRattleCounter % 120) < 30)
				{
					if ((iCageRattleCounter % 120) == 0)
					{
						SoG.Program.game.xSoundSystem.PlayCue("GlassCageShaking", xStatueCagePresent_Whole.xTransform);
					}
					// The amplitude shrinks as the rattle goes on: a remainder of 0 gives 3
					// pixels, 15 gives 1, and 29 gives 0. The sign flips every two ticks, for
					// remainders 0 to 1 versus 2 to 3. Because the last step writes 0, the cage
					// settles back at rest.
					int timeSince = (iCageRattleCounter % 120);
					int rattleFactorPixels = (int)(3f - (timeSince / 30f * 3f));
					xStatueCagePresent_Whole.xRenderComponent.v2OffsetRenderPos.X = rattleFactorPixels * ((timeSince % 4) <= 1 ? 1 : -1);
				}
			}
			// The door collider follows animation 8. Entering 8 removes the collider and records a
			// flag chosen by the statue's Y. Leaving 8 re-registers the collider and removes both
			// flags, so OnAdd only restores a door that was left at 8.
			int doorstate = xDoor.xRenderComponent.AsAnimated().iActiveAnimation;
			if (colDoor.bIsRegistered)
			{
				if (doorstate == 8)
				{
					SoG.Program.game.xCollisionMaster.UnregisterCollider(colDoor);
					if (xStatueAI.xOwner.xTransform.v2Pos.Y < 204f)
						SoG.Program.game.xGameSessionData.henActiveFlags.Add(SoG.FlagCodex.FlagID._Cutscene_00415_TimeTemple_FallingPuzzleRope);
					else
						SoG.Program.game.xGameSessionData.henActiveFlags.Add(SoG.FlagCodex.FlagID._Cutscene_00416_TimeTemple_FallingPuzzleCliff);
				}
			}
			else if (doorstate != 8)
			{
				SoG.Program.game.xCollisionMaster.RegisterStaticCollider(colDoor);
				SoG.Program.game.xGameSessionData.henActiveFlags.Remove(SoG.FlagCodex.FlagID._Cutscene_00416_TimeTemple_FallingPuzzleCliff);
				SoG.Program.game.xGameSessionData.henActiveFlags.Remove(SoG.FlagCodex.FlagID._Cutscene_00415_TimeTemple_FallingPuzzleRope);
			}
			int PlatesDownCount = PlatesDown();
			// Only even indices are checked. From 0, one plate advances to 1. From 2, two plates
			// advance to 3, and none goes to 12. From 4, three plates advance to 5, and one or
			// fewer goes to 11. From 6, any count switches: three plates go to 7, otherwise 10. At
			// 8, dropping below three plates goes to 9. Any other index is left alone here.
			if (doorstate == 0)
			{
				if (PlatesDownCount >= 1)
					xDoor.xRenderComponent.AsAnimated().SwitchAnimation(1);
			}
			else if (doorstate == 2)
			{
				if (PlatesDownCount >= 2)
					xDoor.xRenderComponent.AsAnimated().SwitchAnimation(3);
				else if (PlatesDownCount <= 0)
					xDoor.xRenderComponent.AsAnimated().SwitchAnimation(12);
			}
			else if (doorstate == 4)
			{
				if (PlatesDownCount >= 3)
					xDoor.xRenderComponent.AsAnimated().SwitchAnimation(5);
				else if (PlatesDownCount <= 1)
					xDoor.xRenderComponent.AsAnimated().SwitchAnimation(11);
			}
			else if (doorstate == 6)
			{
				if (PlatesDownCount >= 3)
					xDoor.xRenderComponent.AsAnimated().SwitchAnimation(7);
				else if (PlatesDownCount <= 2)
					xDoor.xRenderComponent.AsAnimated().SwitchAnimation(10);
			}
			else if (doorstate == 8 && PlatesDownCount <= 2)
			{
				xDoor.xRenderComponent.AsAnimated().SwitchAnimation(9);
			}
			// Host HAS TO revive the Statue/Cage fight
			if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
			{
				// This runs on any role except client. A dead statue is revived with its loot
				// disabled, so the cage fight can be repeated without dropping items again.
				if (xStatueAI.enCurrentAction == Behaviours.BasicStatueAI.Action.Dead)
				{
					xStatueAI.xOwner.bDropsAnyLoot = false;
					xStatueAI.Revive();
                }
			}
		}

		/// <summary>
		/// Re-syncs all dependent objects from the current statue positions, with the same effect
		/// as the client sync in Update but without snapping the statues to their server positions.
		/// </summary>
		public void OnTimeSwapInFallingStatueRoom()
		{
			SyncWithStatues();
		}
	}
}
