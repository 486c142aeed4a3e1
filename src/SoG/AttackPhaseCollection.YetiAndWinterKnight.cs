/*
 * Builds hit-box data for several enemies' attacks and registers each enemy's set in xMasterList
 * under a string key. Each method fills one dictionary that maps attack phase ids to
 * AttackPhaseLoader objects. For each loader it sets attack stats, lays out a per-frame collider
 * table with FillEmptyList, places sphere or box colliders on chosen frames, and adds collider
 * layers, usually through AddStandardEnemyTargets. The dictionary is handed to xMasterList only
 * after all its phases are configured. The methods share no state except xMasterList, so their
 * relative call order does not matter, but each key passed to xMasterList is different.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
	public partial class AttackPhaseCollection
	{
		//	Desert bird
		private void InitEnemyAttackPhases_DesertBird()
		{
			// Desert bird: two mirrored phases, 2 and 3, that differ only in push direction and in
			// which side of the body the hit sphere sits on.
			Dictionary<ushort, AttackPhaseLoader> AttackPhaseContainer;

			//	Attack phase IDs and attack stats
			AttackPhaseLoader xTempLoader;
			AttackStats xTempStats;
			// Each phase gets its own new AttackStats here and assigns it directly to the loader,
			// instead of using the CopyStats template pattern of the later methods.
			xTempStats = new AttackStats();
			xTempStats.fKnockBack = 17.0f;
			// Knock-back is pushed along +X whatever way the hit lands; phase 3 uses -X.
			xTempStats.v2AttackDirectionOverride = new Vector2( 1, 0 );
			// A value below 1 here reduces the attack's effect on shields; the Boar uses 0.75 and
			// this bird 0.25.
			xTempStats.fStrengthVersusShields = 0.25f;
			AttackPhaseContainer = new Dictionary<ushort, AttackPhaseLoader>();
			xTempLoader = new AttackPhaseLoader();
			// Dictionary.Add throws ArgumentException on a repeated key, so every phase id within
			// one method must be distinct.
			AttackPhaseContainer.Add( 2, xTempLoader );
			xTempLoader.xAttackStats = xTempStats;
			// FillEmptyList must run before any llxAllColliders index below, and every frame index
			// written afterwards stays below its first argument (28 here).
			xTempLoader.FillEmptyList( 28, 1 );
			// Frames 12 to 16 carry the same radius-6 sphere centred 15 units right and 5 up of
			// the origin, on the same side as the +X push.
			xTempLoader.llxAllColliders[12][0] = SphereCollider.CreateShell( new Vector2( 15, -5 ), 6 );
			xTempLoader.llxAllColliders[13][0] = SphereCollider.CreateShell( new Vector2( 15, -5 ), 6 );
			xTempLoader.llxAllColliders[14][0] = SphereCollider.CreateShell( new Vector2( 15, -5 ), 6 );
			xTempLoader.llxAllColliders[15][0] = SphereCollider.CreateShell( new Vector2( 15, -5 ), 6 );
			xTempLoader.llxAllColliders[16][0] = SphereCollider.CreateShell( new Vector2( 15, -5 ), 6 );
			// Frame 17 keeps its entry but its only collider slot is emptied.
			xTempLoader.llxAllColliders[17][0] = null;
			// From frame 18 the whole frame entry is null, not just its collider, so code walking
			// the frames must cope with a null list here.
			xTempLoader.llxAllColliders[18] = null;
			// Called only after the colliders are placed, as in every phase built through it.
			AddStandardEnemyTargets( xTempLoader );
			// The second phase takes a fresh stats object, so changing phase 3's values cannot
			// touch phase 2's.
			xTempStats = new AttackStats();
			xTempStats.fKnockBack = 17.0f;
			xTempStats.v2AttackDirectionOverride = new Vector2( -1, 0 );
			xTempStats.fStrengthVersusShields = 0.25f;
			xTempLoader = new AttackPhaseLoader();
			AttackPhaseContainer.Add( 3, xTempLoader );
			xTempLoader.xAttackStats = xTempStats;
			xTempLoader.FillEmptyList( 28, 1 );
			// Same frames and radius as phase 2, with X mirrored to -15 to match the -X push.
			xTempLoader.llxAllColliders[12][0] = SphereCollider.CreateShell( new Vector2( -15, -5 ), 6 );
			xTempLoader.llxAllColliders[13][0] = SphereCollider.CreateShell( new Vector2( -15, -5 ), 6 );
			xTempLoader.llxAllColliders[14][0] = SphereCollider.CreateShell( new Vector2( -15, -5 ), 6 );
			xTempLoader.llxAllColliders[15][0] = SphereCollider.CreateShell( new Vector2( -15, -5 ), 6 );
			xTempLoader.llxAllColliders[16][0] = SphereCollider.CreateShell( new Vector2( -15, -5 ), 6 );
			xTempLoader.llxAllColliders[17][0] = null;
			xTempLoader.llxAllColliders[18] = null;
			AddStandardEnemyTargets( xTempLoader );

			// Registered as "Birdy"; any lookup must use this exact string.
			xMasterList.Add( "Birdy", AttackPhaseContainer );
		}

		//	Yeti
		private void InitEnemyAttackPhases_Yeti()
		{
			// Yeti: four directional swipes, ids 8 to 11, built from one shared stats template and
			// box colliders placed relative to a sprite anchor.
			Dictionary<ushort, AttackPhaseLoader> AttackPhaseContainer;
			AttackPhaseLoader xTempLoader;
			// The template sets heavy knock-back (45), reduced knock-back on a perfect guard (10),
			// no shield redistribution, no push back on the attacker and breaking power 6.
			AttackStats xTempStats = new AttackStats();
			xTempStats.fKnockBack = 45;
			xTempStats.fKnockBackOnPerfectGuard = 10;
			xTempStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.NeverRedistribute;
			xTempStats.bKnockBackOwner = false;
			xTempStats.iBreakingPower = 6;

			//	Attack phase id 8 - slam down
			AttackPhaseContainer = new Dictionary<ushort, AttackPhaseLoader>();
			xTempLoader = new AttackPhaseLoader();
			AttackPhaseContainer.Add( 8, xTempLoader );
			// Each loader takes the template's values through CopyStats instead of receiving the
			// template object itself.
			xTempLoader.xAttackStats.CopyStats( xTempStats );
			// The direction is set after CopyStats, so a value written by the copy cannot
			// overwrite it.
			xTempLoader.xAttackStats.v2AttackDirectionOverride = new Vector2( 0, -1 );
			// The extra layer lets this phase also collide with the dynamic environment, next to
			// the standard targets added at the end.
			xTempLoader.lenLayers.Add( Collider.ColliderLayers.DynamicEnvironment );
			// Anchor point within the frame; subtracting it below turns frame coordinates into
			// offsets from the enemy's origin.
			Vector2 v2Center = new Vector2( 20, 38 );
			xTempLoader.FillEmptyList( 16, 1 );
			// Worked example: (2-20, 16-38) gives Rectangle(-18, -22, 37, 18), a box spanning X
			// -18 to 19 and Y -22 to -4, active on frames 9 and 10 only.
			xTempLoader.llxAllColliders[9][0] = new BoxCollider( new Rectangle( 2 - (int)v2Center.X, 16 - (int)v2Center.Y, 37, 18 ) );
			xTempLoader.llxAllColliders[10][0] = new BoxCollider( new Rectangle( 2 - (int)v2Center.X, 16 - (int)v2Center.Y, 37, 18 ) );
			AddStandardEnemyTargets( xTempLoader );

			//	Attack phase id 9 - Swipe To Right
			xTempLoader = new AttackPhaseLoader();
			AttackPhaseContainer.Add( 9, xTempLoader );
			xTempLoader.xAttackStats.CopyStats( xTempStats );
			xTempLoader.xAttackStats.v2AttackDirectionOverride = new Vector2( 1, 0 );
			xTempLoader.lenLayers.Add( Collider.ColliderLayers.DynamicEnvironment );
			// Each swipe uses its own anchor, so the same rectangle numbers would land in
			// different places for different phases.
			v2Center = new Vector2( 24, 40 );
			xTempLoader.FillEmptyList( 16, 1 );
			// Worked example: (34-24, 25-40) gives Rectangle(10, -15, 26, 25), covering X 10 to 36
			// to the right of the origin.
			xTempLoader.llxAllColliders[9][0] = new BoxCollider( new Rectangle( 34 - (int)v2Center.X, 25 - (int)v2Center.Y, 26, 25 ) );
			xTempLoader.llxAllColliders[10][0] = new BoxCollider( new Rectangle( 34 - (int)v2Center.X, 25 - (int)v2Center.Y, 26, 25 ) );
			AddStandardEnemyTargets( xTempLoader );

			//	Attack phase id 10 - Swipe To Up
			xTempLoader = new AttackPhaseLoader();
			AttackPhaseContainer.Add( 10, xTempLoader );
			xTempLoader.xAttackStats.CopyStats( xTempStats );
			xTempLoader.xAttackStats.v2AttackDirectionOverride = new Vector2( 0, 1 );
			xTempLoader.lenLayers.Add( Collider.ColliderLayers.DynamicEnvironment );
			v2Center = new Vector2( 21, 40 );
			xTempLoader.FillEmptyList( 16, 1 );
			// Worked example: (3-21, 40-40) gives Rectangle(-18, 0, 37, 22), covering Y 0 to 22 on
			// the +Y side that matches the (0, 1) push.
			xTempLoader.llxAllColliders[9][0] = new BoxCollider( new Rectangle( 3 - (int)v2Center.X, 40 - (int)v2Center.Y, 37, 22 ) );
			xTempLoader.llxAllColliders[10][0] = new BoxCollider( new Rectangle( 3 - (int)v2Center.X, 40 - (int)v2Center.Y, 37, 22 ) );
			AddStandardEnemyTargets( xTempLoader );

			//	Attack phase id 11 - Swipe To Left
			xTempLoader = new AttackPhaseLoader();
			AttackPhaseContainer.Add( 11, xTempLoader );
			xTempLoader.xAttackStats.CopyStats( xTempStats );
			xTempLoader.xAttackStats.v2AttackDirectionOverride = new Vector2( -1, 0 );
			xTempLoader.lenLayers.Add( Collider.ColliderLayers.DynamicEnvironment );
			v2Center = new Vector2( 36, 40 );
			xTempLoader.FillEmptyList( 16, 1 );
			// Worked example: (0-36, 25-40) gives Rectangle(-36, -15, 26, 25), covering X -36 to
			// -10, the mirror of the right swipe's 10 to 36.
			xTempLoader.llxAllColliders[9][0] = new BoxCollider( new Rectangle( 0 - (int)v2Center.X, 25 - (int)v2Center.Y, 26, 25 ) );
			xTempLoader.llxAllColliders[10][0] = new BoxCollider( new Rectangle( 0 - (int)v2Center.X, 25 - (int)v2Center.Y, 26, 25 ) );
			AddStandardEnemyTargets( xTempLoader );

			// Registered under "Yeti" only after all four phases are in the dictionary.
			xMasterList.Add( "Yeti", AttackPhaseContainer );
		}

		//	Blue Slime
		private void InitEnemyAttackPhases_BlueSlimeAlly()
		{
			// Blue slime ally: four slam directions, ids 4 to 7, each with one radius-7 sphere on
			// a single frame.
			Dictionary<ushort, AttackPhaseLoader> AttackPhaseContainer;

			//	Attack phase IDs and attack stats
			AttackPhaseLoader xTempLoader;
			AttackStats xTempStats = new AttackStats();
			// Only knock-back is set; the other stats keep the defaults of a new AttackStats.
			xTempStats.fKnockBack = 15;

			//	Attack phase id 4 - Slam Down
			AttackPhaseContainer = new Dictionary<ushort, AttackPhaseLoader>();
			xTempLoader = new AttackPhaseLoader();
			AttackPhaseContainer.Add( 4, xTempLoader );
			xTempLoader.xAttackStats.CopyStats( xTempStats );
			xTempLoader.xAttackStats.v2AttackDirectionOverride = new Vector2( 0, -1 );
			xTempLoader.lenLayers.Add( Collider.ColliderLayers.DynamicEnvironment );
			// Eighteen frames are laid out, but only frame 10 gets a collider.
			xTempLoader.FillEmptyList( 18, 1 );
			xTempLoader.llxAllColliders[10][0] = SphereCollider.CreateShell( new Vector2( -2, -17 ), 7 );
			xTempLoader.llxAllColliders[11][0] = null;
			// Frame 11's slot is emptied, and from frame 12 the frame entry itself is null.
			xTempLoader.llxAllColliders[12] = null;
			// No AddStandardEnemyTargets call is made for these phases; the layers are listed by
			// hand instead, including Enemies.
			xTempLoader.lenLayers.Add( Collider.ColliderLayers.Enemies );
			xTempLoader.lenLayers.Add( Collider.ColliderLayers.DynamicEnvironment );

			//	Attack phase id 5 - Slam To The Right
			xTempLoader = new AttackPhaseLoader();
			AttackPhaseContainer.Add( 5, xTempLoader );
			xTempLoader.xAttackStats.CopyStats( xTempStats );
			xTempLoader.xAttackStats.v2AttackDirectionOverride = new Vector2( 1, 0 );
			xTempLoader.lenLayers.Add( Collider.ColliderLayers.DynamicEnvironment );
			xTempLoader.FillEmptyList( 18, 1 );
			// The sphere sits 15 units along +X, on the side of the (1, 0) push.
			xTempLoader.llxAllColliders[10][0] = SphereCollider.CreateShell( new Vector2( 15, -4 ), 7 );
			xTempLoader.llxAllColliders[11][0] = null;
			xTempLoader.llxAllColliders[12] = null;
			xTempLoader.lenLayers.Add( Collider.ColliderLayers.Enemies );
			xTempLoader.lenLayers.Add( Collider.ColliderLayers.DynamicEnvironment );

			//	Attack phase id 6 - Slam To The Top
			xTempLoader = new AttackPhaseLoader();
			AttackPhaseContainer.Add( 6, xTempLoader );
			xTempLoader.xAttackStats.CopyStats( xTempStats );
			xTempLoader.xAttackStats.v2AttackDirectionOverride = new Vector2( 0, 1 );
			xTempLoader.lenLayers.Add( Collider.ColliderLayers.DynamicEnvironment );
			xTempLoader.FillEmptyList( 18, 1 );
			// The sphere sits 15 units along +Y here, opposite the Y offset of -17 used by the
			// down slam.
			xTempLoader.llxAllColliders[10][0] = SphereCollider.CreateShell( new Vector2( -2, 15 ), 7 );
			xTempLoader.llxAllColliders[11][0] = null;
			xTempLoader.llxAllColliders[12] = null;
			xTempLoader.lenLayers.Add( Collider.ColliderLayers.Enemies );
			xTempLoader.lenLayers.Add( Collider.ColliderLayers.DynamicEnvironment );

			//	Attack phase id 7 - Slam To The Left
			xTempLoader = new AttackPhaseLoader();
			AttackPhaseContainer.Add( 7, xTempLoader );
			xTempLoader.xAttackStats.CopyStats( xTempStats );
			xTempLoader.xAttackStats.v2AttackDirectionOverride = new Vector2( -1, 0 );
			xTempLoader.lenLayers.Add( Collider.ColliderLayers.DynamicEnvironment );
			xTempLoader.FillEmptyList( 18, 1 );
			// Offset -18 on X; the left slam's distance from the origin does not mirror the right
			// slam's 15 exactly.
			xTempLoader.llxAllColliders[10][0] = SphereCollider.CreateShell( new Vector2( -18, -4 ), 7 );
			xTempLoader.llxAllColliders[11][0] = null;
			xTempLoader.llxAllColliders[12] = null;
			xTempLoader.lenLayers.Add( Collider.ColliderLayers.Enemies );
			xTempLoader.lenLayers.Add( Collider.ColliderLayers.DynamicEnvironment );

			// Registered under "BlueSlimeAlly".
			xMasterList.Add( "BlueSlimeAlly", AttackPhaseContainer );
		}

		//	Boar.
		private void InitEnemyAttackPhases_Boar()
		{
			// Boar: four charge directions, ids 24 to 27, each with a large radius-13 sphere held
			// over five frames.
			Dictionary<ushort, AttackPhaseLoader> AttackPhaseContainer;
			AttackPhaseLoader xTempLoader;
			AttackStats xTempStats = new AttackStats();
			xTempStats.fKnockBack = 40;
			// Redistribution is switched off through a boolean field here, while other methods set
			// the enum field enKnockbackShieldRedistribution.
			xTempStats.bKnockbackShieldRedistribution = false;
			xTempStats.fStrengthVersusShields = 0.75f;

			//	Attack phase id 24 - Slam Down
			AttackPhaseContainer = new Dictionary<ushort, AttackPhaseLoader>();
			xTempLoader = new AttackPhaseLoader();
			AttackPhaseContainer.Add( 24, xTempLoader );
			xTempLoader.xAttackStats.CopyStats( xTempStats );
			xTempLoader.xAttackStats.v2AttackDirectionOverride = new Vector2( 0, -1 );
			// Fifteen frames; frames 7 to 11 are active, frame 12's slot is emptied and frame 13's
			// entry is null.
			xTempLoader.FillEmptyList( 15, 1 );
			// The sphere is offset 15 units along -Y, on the side of the (0, -1) push.
			xTempLoader.llxAllColliders[7][0] = SphereCollider.CreateShell( new Vector2( 0, -15 ), 13 );
			xTempLoader.llxAllColliders[8][0] = SphereCollider.CreateShell( new Vector2( 0, -15 ), 13 );
			xTempLoader.llxAllColliders[9][0] = SphereCollider.CreateShell( new Vector2( 0, -15 ), 13 );
			xTempLoader.llxAllColliders[10][0] = SphereCollider.CreateShell( new Vector2( 0, -15 ), 13 );
			xTempLoader.llxAllColliders[11][0] = SphereCollider.CreateShell( new Vector2( 0, -15 ), 13 );
			xTempLoader.llxAllColliders[12][0] = null;
			xTempLoader.llxAllColliders[13] = null;
			AddStandardEnemyTargets( xTempLoader );

			//	Attack phase id 25 - Slam To The Right
			xTempLoader = new AttackPhaseLoader();
			AttackPhaseContainer.Add( 25, xTempLoader );
			xTempLoader.xAttackStats.CopyStats( xTempStats );
			xTempLoader.xAttackStats.v2AttackDirectionOverride = new Vector2( 1, 0 );
			xTempLoader.FillEmptyList( 15, 1 );
			// The left phase uses (-18, -4), the exact mirror of this right-side offset.
			xTempLoader.llxAllColliders[7][0] = SphereCollider.CreateShell( new Vector2( 18, -4 ), 13 );
			xTempLoader.llxAllColliders[8][0] = SphereCollider.CreateShell( new Vector2( 18, -4 ), 13 );
			xTempLoader.llxAllColliders[9][0] = SphereCollider.CreateShell( new Vector2( 18, -4 ), 13 );
			xTempLoader.llxAllColliders[10][0] = SphereCollider.CreateShell( new Vector2( 18, -4 ), 13 );
			xTempLoader.llxAllColliders[11][0] = SphereCollider.CreateShell( new Vector2( 18, -4 ), 13 );
			xTempLoader.llxAllColliders[12][0] = null;
			xTempLoader.llxAllColliders[13] = null;
			AddStandardEnemyTargets( xTempLoader );

			//	Attack phase id 26 - Slam To The Top
			xTempLoader = new AttackPhaseLoader();
			AttackPhaseContainer.Add( 26, xTempLoader );
			xTempLoader.xAttackStats.CopyStats( xTempStats );
			xTempLoader.xAttackStats.v2AttackDirectionOverride = new Vector2( 0, 1 );
			xTempLoader.FillEmptyList( 15, 1 );
			// Offset (0, 15) mirrors the down slam's (0, -15).
			xTempLoader.llxAllColliders[7][0] = SphereCollider.CreateShell( new Vector2( 0, 15 ), 13 );
			xTempLoader.llxAllColliders[8][0] = SphereCollider.CreateShell( new Vector2( 0, 15 ), 13 );
			xTempLoader.llxAllColliders[9][0] = SphereCollider.CreateShell( new Vector2( 0, 15 ), 13 );
			xTempLoader.llxAllColliders[10][0] = SphereCollider.CreateShell( new Vector2( 0, 15 ), 13 );
			xTempLoader.llxAllColliders[11][0] = SphereCollider.CreateShell( new Vector2( 0, 15 ), 13 );
			xTempLoader.llxAllColliders[12][0] = null;
			xTempLoader.llxAllColliders[13] = null;
			AddStandardEnemyTargets( xTempLoader );

			//	Attack phase id 27 - Slam To The Left
			xTempLoader = new AttackPhaseLoader();
			AttackPhaseContainer.Add( 27, xTempLoader );
			xTempLoader.xAttackStats.CopyStats( xTempStats );
			xTempLoader.xAttackStats.v2AttackDirectionOverride = new Vector2( -1, 0 );
			xTempLoader.FillEmptyList( 15, 1 );
			xTempLoader.llxAllColliders[7][0] = SphereCollider.CreateShell( new Vector2( -18, -4 ), 13 );
			xTempLoader.llxAllColliders[8][0] = SphereCollider.CreateShell( new Vector2( -18, -4 ), 13 );
			xTempLoader.llxAllColliders[9][0] = SphereCollider.CreateShell( new Vector2( -18, -4 ), 13 );
			xTempLoader.llxAllColliders[10][0] = SphereCollider.CreateShell( new Vector2( -18, -4 ), 13 );
			xTempLoader.llxAllColliders[11][0] = SphereCollider.CreateShell( new Vector2( -18, -4 ), 13 );
			xTempLoader.llxAllColliders[12][0] = null;
			xTempLoader.llxAllColliders[13] = null;
			AddStandardEnemyTargets( xTempLoader );

			// Registered under "Boar".
			xMasterList.Add( "Boar", AttackPhaseContainer );
		}

		//	Living Puzzle Block
		private void InitEnemyAttackPhases_LivingPuzzleBlock()
		{
			// Living puzzle block: two downward-free slams with the same sphere but different
			// strength, size of frame table and active frame.
			Dictionary<ushort, AttackPhaseLoader> AttackPhaseContainer;
			AttackPhaseLoader xTempLoader;
			AttackStats xTempStats = new AttackStats();
			xTempStats.fKnockBack = 17;
			// Damage modifier 1 for this phase, against 2 for phase 8.
			xTempStats.fDamageModifier = 1;

			//	Attack phase id 5 - slam down
			AttackPhaseContainer = new Dictionary<ushort, AttackPhaseLoader>();
			xTempLoader = new AttackPhaseLoader();
			AttackPhaseContainer.Add( 5, xTempLoader );
			// Stats are assigned directly and no direction override is set, unlike the CopyStats
			// phases.
			xTempLoader.xAttackStats = xTempStats;
			Vector2 v2Center = new Vector2( 13, 28 );
			xTempLoader.FillEmptyList( 8, 1 );
			// Only frame 3 of the 8 frames is active, with a radius-12 sphere centred 3 units
			// along -Y.
			xTempLoader.llxAllColliders[3][0] = SphereCollider.CreateShell( new Vector2( 0, -3 ), 12 );
			AddStandardEnemyTargets( xTempLoader );
			// The dynamic environment layer is added after the standard targets; the other methods
			// add it first, and layer order has no effect in the code shown.
			xTempLoader.lenLayers.Add( Collider.ColliderLayers.DynamicEnvironment );

			//	Attack phase id 8 - slam down
			xTempStats = new AttackStats();
			xTempStats.fKnockBack = 30;
			xTempStats.fDamageModifier = 2;
			xTempLoader = new AttackPhaseLoader();
			AttackPhaseContainer.Add( 8, xTempLoader );
			xTempLoader.xAttackStats = xTempStats;
			v2Center = new Vector2( 13, 30 );
			// Thirty frames with a single active frame at 20, so this hit lands much later than
			// phase 5's frame 3.
			xTempLoader.FillEmptyList( 30, 1 );
			xTempLoader.llxAllColliders[20][0] = SphereCollider.CreateShell( new Vector2( 0, -3 ), 12 );
			AddStandardEnemyTargets( xTempLoader );
			xTempLoader.lenLayers.Add( Collider.ColliderLayers.DynamicEnvironment );

			// Registered under "LivingPuzzleBlock".
			xMasterList.Add( "LivingPuzzleBlock", AttackPhaseContainer );
		}

		//	Winter Knight
		private void InitEnemyAttackPhases_WinterKnight()
		{
			// Winter knight: three sets of four directional attacks (8 to 11, 28 to 31, 36 to 39)
			// sharing box shapes but differing in timing and strength.
			Dictionary<ushort, AttackPhaseLoader> AttackPhaseContainer;

			//	Attack phase IDs and attack stats
			AttackPhaseLoader xTempLoader;
			// Same template as the Yeti apart from knock-back 35 instead of 45.
			AttackStats xTempStats = new AttackStats();
			xTempStats.fKnockBack = 35;
			xTempStats.fKnockBackOnPerfectGuard = 10;
			xTempStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.NeverRedistribute;
			xTempStats.bKnockBackOwner = false;
			xTempStats.iBreakingPower = 6;

			//	Attack phase id 8 - slam down
			AttackPhaseContainer = new Dictionary<ushort, AttackPhaseLoader>();
			xTempLoader = new AttackPhaseLoader();
			AttackPhaseContainer.Add( 8, xTempLoader );
			xTempLoader.xAttackStats.CopyStats( xTempStats );
			xTempLoader.xAttackStats.v2AttackDirectionOverride = new Vector2( 0, -1 );
			xTempLoader.lenLayers.Add( Collider.ColliderLayers.DynamicEnvironment );
			// Sixteen frames; this set's boxes are active on frames 6 and 7.
			xTempLoader.FillEmptyList( 16, 1 );
			// Rectangle(-7, -44, 13, 42) spans X -7 to 6 and Y -44 to -2, a tall box on the -Y
			// side that matches the (0, -1) push.
			xTempLoader.llxAllColliders[6][0] = new BoxCollider( new Rectangle( -7, -44, 13, 42 ) );
			xTempLoader.llxAllColliders[7][0] = new BoxCollider( new Rectangle( -7, -44, 13, 42 ) );
			AddStandardEnemyTargets( xTempLoader );

			//	Attack phase id 9 - Swipe To Right
			xTempLoader = new AttackPhaseLoader();
			AttackPhaseContainer.Add( 9, xTempLoader );
			xTempLoader.xAttackStats.CopyStats( xTempStats );
			xTempLoader.xAttackStats.v2AttackDirectionOverride = new Vector2( 1, 0 );
			xTempLoader.lenLayers.Add( Collider.ColliderLayers.DynamicEnvironment );
			xTempLoader.FillEmptyList( 16, 1 );
			// Rectangle(4, -6, 41, 10) reaches X 4 to 45, a long flat box to the right.
			xTempLoader.llxAllColliders[6][0] = new BoxCollider( new Rectangle( 4, -6, 41, 10 ) );
			xTempLoader.llxAllColliders[7][0] = new BoxCollider( new Rectangle( 4, -6, 41, 10 ) );
			AddStandardEnemyTargets( xTempLoader );

			//	Attack phase id 10 - Swipe To Up
			xTempLoader = new AttackPhaseLoader();
			AttackPhaseContainer.Add( 10, xTempLoader );
			xTempLoader.xAttackStats.CopyStats( xTempStats );
			xTempLoader.xAttackStats.v2AttackDirectionOverride = new Vector2( 0, 1 );
			xTempLoader.lenLayers.Add( Collider.ColliderLayers.DynamicEnvironment );
			xTempLoader.FillEmptyList( 16, 1 );
			// Rectangle(-11, -4, 15, 42) spans Y -4 to 38, the +Y counterpart of the down box.
			xTempLoader.llxAllColliders[6][0] = new BoxCollider( new Rectangle( -11, -4, 15, 42 ) );
			xTempLoader.llxAllColliders[7][0] = new BoxCollider( new Rectangle( -11, -4, 15, 42 ) );
			AddStandardEnemyTargets( xTempLoader );

			//	Attack phase id 11 - Swipe To Left
			xTempLoader = new AttackPhaseLoader();
			AttackPhaseContainer.Add( 11, xTempLoader );
			xTempLoader.xAttackStats.CopyStats( xTempStats );
			xTempLoader.xAttackStats.v2AttackDirectionOverride = new Vector2( -1, 0 );
			xTempLoader.lenLayers.Add( Collider.ColliderLayers.DynamicEnvironment );
			xTempLoader.FillEmptyList( 16, 1 );
			// Rectangle(-45, -6, 41, 10) covers X -45 to -4, the exact mirror of the right swipe's
			// 4 to 45.
			xTempLoader.llxAllColliders[6][0] = new BoxCollider( new Rectangle( -45, -6, 41, 10 ) );
			xTempLoader.llxAllColliders[7][0] = new BoxCollider( new Rectangle( -45, -6, 41, 10 ) );
			AddStandardEnemyTargets( xTempLoader );

			//	Attack phase id 28 - slam down
			xTempStats = new AttackStats();
			xTempStats.fKnockBack = 35;
			xTempStats.fKnockBackOnPerfectGuard = 10;
			xTempStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.NeverRedistribute;
			xTempStats.bKnockBackOwner = false;
			xTempStats.iBreakingPower = 6;
			xTempLoader = new AttackPhaseLoader();
			AttackPhaseContainer.Add( 28, xTempLoader );
			xTempLoader.xAttackStats.CopyStats( xTempStats );
			xTempLoader.xAttackStats.v2AttackDirectionOverride = new Vector2( 0, -1 );
			xTempLoader.lenLayers.Add( Collider.ColliderLayers.DynamicEnvironment );
			// Unlike the Yeti, the rectangles below are written as fixed offsets, so this anchor
			// value does not change them.
			Vector2 v2Center = new Vector2( 20, 38 );
			// The same boxes as phases 8 to 11, but active one frame earlier, on frames 5 and 6.
			xTempLoader.FillEmptyList( 16, 1 );
			xTempLoader.llxAllColliders[5][0] = new BoxCollider( new Rectangle( -7, -44, 13, 42 ) );
			xTempLoader.llxAllColliders[6][0] = new BoxCollider( new Rectangle( -7, -44, 13, 42 ) );
			AddStandardEnemyTargets( xTempLoader );

			//	Attack phase id 29 - Swipe To Right
			xTempLoader = new AttackPhaseLoader();
			AttackPhaseContainer.Add( 29, xTempLoader );
			xTempLoader.xAttackStats.CopyStats( xTempStats );
			xTempLoader.xAttackStats.v2AttackDirectionOverride = new Vector2( 1, 0 );
			xTempLoader.lenLayers.Add( Collider.ColliderLayers.DynamicEnvironment );
			v2Center = new Vector2( 24, 40 );
			xTempLoader.FillEmptyList( 16, 1 );
			xTempLoader.llxAllColliders[5][0] = new BoxCollider( new Rectangle( 4, -6, 41, 10 ) );
			xTempLoader.llxAllColliders[6][0] = new BoxCollider( new Rectangle( 4, -6, 41, 10 ) );
			AddStandardEnemyTargets( xTempLoader );

			//	Attack phase id 30 - Swipe To Up
			xTempLoader = new AttackPhaseLoader();
			AttackPhaseContainer.Add( 30, xTempLoader );
			xTempLoader.xAttackStats.CopyStats( xTempStats );
			xTempLoader.xAttackStats.v2AttackDirectionOverride = new Vector2( 0, 1 );
			xTempLoader.lenLayers.Add( Collider.ColliderLayers.DynamicEnvironment );
			v2Center = new Vector2( 21, 40 );
			xTempLoader.FillEmptyList( 16, 1 );
			xTempLoader.llxAllColliders[5][0] = new BoxCollider( new Rectangle( -11, -4, 15, 42 ) );
			xTempLoader.llxAllColliders[6][0] = new BoxCollider( new Rectangle( -11, -4, 15, 42 ) );
			AddStandardEnemyTargets( xTempLoader );

			//	Attack phase id 31 - Swipe To Left
			xTempLoader = new AttackPhaseLoader();
			AttackPhaseContainer.Add( 31, xTempLoader );
			xTempLoader.xAttackStats.CopyStats( xTempStats );
			xTempLoader.xAttackStats.v2AttackDirectionOverride = new Vector2( -1, 0 );
			xTempLoader.lenLayers.Add( Collider.ColliderLayers.DynamicEnvironment );
			v2Center = new Vector2( 36, 40 );
			xTempLoader.FillEmptyList( 16, 1 );
			xTempLoader.llxAllColliders[5][0] = new BoxCollider( new Rectangle( -45, -6, 41, 10 ) );
			xTempLoader.llxAllColliders[6][0] = new BoxCollider( new Rectangle( -45, -6, 41, 10 ) );
			AddStandardEnemyTargets( xTempLoader );

			//	Attack phase id 36 - slam down
			xTempStats = new AttackStats();
			xTempStats.fKnockBack = 50;
			xTempStats.fKnockBackOnPerfectGuard = 15;
			// Shields are crushed by this attack unless the guard is perfect.
			xTempStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
			xTempStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.NeverRedistribute;
			xTempStats.bKnockBackOwner = false;
			xTempStats.iBreakingPower = 8;
			xTempStats.fDamageModifier = 3;
			xTempLoader = new AttackPhaseLoader();
			AttackPhaseContainer.Add( 36, xTempLoader );
			xTempLoader.xAttackStats.CopyStats( xTempStats );
			xTempLoader.xAttackStats.v2AttackDirectionOverride = new Vector2( 0, -1 );
			xTempLoader.lenLayers.Add( Collider.ColliderLayers.DynamicEnvironment );
			v2Center = new Vector2( 20, 38 );
			// Frames 8 to 15, the last eight of the sixteen, all carry the box.
			xTempLoader.FillEmptyList( 16, 1 );
			// The loop bound 16 equals the count passed to FillEmptyList; keep any new bound no
			// higher than that count.
			for( int i = 8; i < 16; i++ )
				xTempLoader.llxAllColliders[i][0] = new BoxCollider( new Rectangle( -7, -44, 13, 42 ) );
			AddStandardEnemyTargets( xTempLoader );

			//	Attack phase id 37 - Swipe To Right
			xTempLoader = new AttackPhaseLoader();
			AttackPhaseContainer.Add( 37, xTempLoader );
			xTempLoader.xAttackStats.CopyStats( xTempStats );
			xTempLoader.xAttackStats.v2AttackDirectionOverride = new Vector2( 1, 0 );
			xTempLoader.lenLayers.Add( Collider.ColliderLayers.DynamicEnvironment );
			v2Center = new Vector2( 24, 40 );
			xTempLoader.FillEmptyList( 16, 1 );
			// Same eight active frames as phase 36, with the right-swipe box.
			for( int i = 8; i < 16; i++ )
				xTempLoader.llxAllColliders[i][0] = new BoxCollider( new Rectangle( 4, -6, 41, 10 ) );
			AddStandardEnemyTargets( xTempLoader );

			//	Attack phase id 38 - Swipe To Up
			xTempLoader = new AttackPhaseLoader();
			AttackPhaseContainer.Add( 38, xTempLoader );
			xTempLoader.xAttackStats.CopyStats( xTempStats );
			xTempLoader.xAttackStats.v2AttackDirectionOverride = new Vector2( 0, 1 );
			xTempLoader.lenLayers.Add( Collider.ColliderLayers.DynamicEnvironment );
			v2Center = new Vector2( 21, 40 );
			xTempLoader.FillEmptyList( 16, 1 );
			// Same eight active frames, with the +Y box.
			for( int i = 8; i < 16; i++ )
				xTempLoader.llxAllColliders[i][0] = new BoxCollider( new Rectangle( -11, -4, 15, 42 ) );
			AddStandardEnemyTargets( xTempLoader );

			//	Attack phase id 39 - Swipe To Left
			xTempLoader = new AttackPhaseLoader();
			AttackPhaseContainer.Add( 39, xTempLoader );
			xTempLoader.xAttackStats.CopyStats( xTempStats );
			xTempLoader.xAttackStats.v2AttackDirectionOverride = new Vector2( -1, 0 );
			xTempLoader.lenLayers.Add( Collider.ColliderLayers.DynamicEnvironment );
			v2Center = new Vector2( 36, 40 );
			xTempLoader.FillEmptyList( 16, 1 );
			// Same eight active frames, with the mirrored left box.
			for( int i = 8; i < 16; i++ )
				xTempLoader.llxAllColliders[i][0] = new BoxCollider( new Rectangle( -45, -6, 41, 10 ) );
			AddStandardEnemyTargets( xTempLoader );

			// Registered under "WinterKnight" after all twelve phases are added.
			xMasterList.Add( "WinterKnight", AttackPhaseContainer );
		}

		//	RedCrystalBeetle
		private void InitEnemyAttackPhases_RedCrystalBeetle()
		{
			// Red crystal beetle: four phases, ids 16 to 19, set up identically, with one
			// body-centred sphere over the first three frames.
			Dictionary<ushort, AttackPhaseLoader> AttackPhaseContainer;
			AttackPhaseLoader xTempLoader;
			AttackStats xTempStats = new AttackStats();
			xTempStats = new AttackStats();
			xTempStats.fKnockBack = 40;
			// Unlike the other enemies here, shield redistribution of knock-back is set to always
			// happen.
			xTempStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.Always;
			// Breaking power 4, below the 6 and 8 used by the Yeti and winter knight.
			xTempStats.iBreakingPower = 4;
			xTempStats.fDamageModifier = 1;

			//	Attack phase id 16 - Left
			AttackPhaseContainer = new Dictionary<ushort, AttackPhaseLoader>();
			xTempLoader = new AttackPhaseLoader();
			AttackPhaseContainer.Add( 16, xTempLoader );
			// Stats are assigned directly and no direction override is set, so the comment labels
			// on these ids are not reflected in any value.
			xTempLoader.xAttackStats = xTempStats;
			xTempLoader.FillEmptyList( 16, 1 );
			// A radius-15 sphere at the origin on frames 0 to 2 makes the hit active from the very
			// first frame.
			xTempLoader.llxAllColliders[0][0] = SphereCollider.CreateShell( new Vector2( 0, 0 ), 15 );
			xTempLoader.llxAllColliders[1][0] = SphereCollider.CreateShell( new Vector2( 0, 0 ), 15 );
			xTempLoader.llxAllColliders[2][0] = SphereCollider.CreateShell( new Vector2( 0, 0 ), 15 );
			xTempLoader.lenLayers.Add( Collider.ColliderLayers.DynamicEnvironment );
			AddStandardEnemyTargets( xTempLoader );
			
			//	Attack phase id 17 - Right
			xTempLoader = new AttackPhaseLoader();
			AttackPhaseContainer.Add( 17, xTempLoader );
			xTempLoader.xAttackStats = xTempStats;
			xTempLoader.FillEmptyList( 16, 1 );
			xTempLoader.llxAllColliders[0][0] = SphereCollider.CreateShell( new Vector2( 0, 0 ), 15 );
			xTempLoader.llxAllColliders[1][0] = SphereCollider.CreateShell( new Vector2( 0, 0 ), 15 );
			xTempLoader.llxAllColliders[2][0] = SphereCollider.CreateShell( new Vector2( 0, 0 ), 15 );
			xTempLoader.lenLayers.Add( Collider.ColliderLayers.DynamicEnvironment );
			AddStandardEnemyTargets( xTempLoader );

			//	Attack phase id 18 - Top
			xTempLoader = new AttackPhaseLoader();
			AttackPhaseContainer.Add( 18, xTempLoader );
			xTempLoader.xAttackStats = xTempStats;
			xTempLoader.FillEmptyList( 16, 1 );
			xTempLoader.llxAllColliders[0][0] = SphereCollider.CreateShell( new Vector2( 0, 0 ), 15 );
			xTempLoader.llxAllColliders[1][0] = SphereCollider.CreateShell( new Vector2( 0, 0 ), 15 );
			xTempLoader.llxAllColliders[2][0] = SphereCollider.CreateShell( new Vector2( 0, 0 ), 15 );
			xTempLoader.lenLayers.Add( Collider.ColliderLayers.DynamicEnvironment );
			AddStandardEnemyTargets( xTempLoader );

			//	Attack phase id 19 - Bottom
			xTempLoader = new AttackPhaseLoader();
			AttackPhaseContainer.Add( 19, xTempLoader );
			xTempLoader.xAttackStats = xTempStats;
			xTempLoader.FillEmptyList( 16, 1 );
			xTempLoader.llxAllColliders[0][0] = SphereCollider.CreateShell( new Vector2( 0, 0 ), 15 );
			xTempLoader.llxAllColliders[1][0] = SphereCollider.CreateShell( new Vector2( 0, 0 ), 15 );
			xTempLoader.llxAllColliders[2][0] = SphereCollider.CreateShell( new Vector2( 0, 0 ), 15 );
			xTempLoader.lenLayers.Add( Collider.ColliderLayers.DynamicEnvironment );
			AddStandardEnemyTargets( xTempLoader );

			// Registered under "RedCrystalBeetle".
			xMasterList.Add( "RedCrystalBeetle", AttackPhaseContainer );
		}
	}
}
