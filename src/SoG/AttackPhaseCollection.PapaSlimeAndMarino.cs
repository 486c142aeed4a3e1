/*
 * Builds attack hitbox tables for two enemies and registers each table under a string key in
 * xMasterList. Each method fills a local dictionary keyed by a ushort phase ID, with one
 * AttackPhaseLoader per phase. For each loader it sets attack stats, sizes the collider grid with
 * FillEmptyList, then places box or sphere colliders into chosen frame and slot cells. Collider
 * positions are sprite coordinates minus a per-animation reference point, so the stored shapes are
 * relative to that point. Stats templates are built once per group of phases and reused across the
 * group, either by assignment or through CopyStats, until a new one is created for the next group.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
namespace SoG
{
    public partial class AttackPhaseCollection
    {

		/// <summary>
		/// Registers phases 3, 14, 4 to 7, 27 and 42. MasterList is a Dictionary, so Add throws if
		/// a phase ID repeats, and any new phase here needs an unused key.
		/// </summary>
		void InitEnemyAttackPhases_PapaSlime()
		{
			Dictionary<ushort, AttackPhaseLoader> MasterList = new Dictionary<ushort, AttackPhaseLoader>();
			AttackPhaseLoader xzCollider;
			// Template for the jump-down and egg-spawn phases: 35 base damage, knockback 40,
			// breaking power 3, shields ignored, and knockback redistribution turned off through
			// the boolean flag rather than the enum used by every later template.
			AttackStats xzAttackStats = new AttackStats();
			xzAttackStats.fKnockBack = 40f;
			xzAttackStats.iBaseDamage = 35;
			xzAttackStats.bKnockbackShieldRedistribution = false;
			xzAttackStats.bIgnoreShield = true;
			xzAttackStats.iBreakingPower = 3;

			//Slime Jump Down
			xzCollider = new AttackPhaseLoader();
			MasterList.Add(3, xzCollider);
			// Assigned directly rather than filled through CopyStats; the egg phase below is
			// handled the same way with this same xzAttackStats.
			xzCollider.xAttackStats = xzAttackStats;
			Vector2 v2SlimeFeetPositionRelativeToCenter = new Vector2(30f, 33f);

			// The grid is sized before any cell is written. Here it is 10 by 1, and the writes
			// below touch only frames 2 to 4 in slot 0, so the other frames keep whatever
			// FillEmptyList placed there.
			xzCollider.FillEmptyList(10, 1);
			// The rectangle is given directly as offsets. With x -45, width 86, y -13 and height
			// 22 it spans -45 to 41 horizontally and -13 to 9 vertically, and the same box is
			// repeated over three consecutive frames.
			xzCollider.llxAllColliders[2][0] = new BoxCollider(new Rectangle(-45, -13, 86, 22)); // jump down
            xzCollider.llxAllColliders[3][0] = new BoxCollider(new Rectangle(-45, -13, 86, 22));
            xzCollider.llxAllColliders[4][0] = new BoxCollider(new Rectangle(-45, -13, 86, 22));
			// This layer is added to every PapaSlime phase except the bubble (27), and no Marino
			// phase adds it.
			xzCollider.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
			// Every phase in both methods ends with this call once its colliders are in place.
			this.AddStandardEnemyTargets(xzCollider);

			//Slime Spawn Eggs
			xzCollider = new AttackPhaseLoader();
			MasterList.Add(14, xzCollider);
			xzCollider.xAttackStats = xzAttackStats;
			v2SlimeFeetPositionRelativeToCenter = new Vector2(30f, 33f);

			// An 11-frame grid with the box live in frames 0 to 2. The box starts at the same
			// corner (-45, -13) as the jump-down box but is 90 wide and 26 tall instead of 86 by
			// 22.
			xzCollider.FillEmptyList(11, 1);
			xzCollider.llxAllColliders[0][0] = new BoxCollider(new Rectangle(-45, -13, 90, 26)); // spawn eggs
			xzCollider.llxAllColliders[1][0] = new BoxCollider(new Rectangle(-45, -13, 90, 26));
			xzCollider.llxAllColliders[2][0] = new BoxCollider(new Rectangle(-45, -13, 90, 26));
			xzCollider.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
			this.AddStandardEnemyTargets(xzCollider);

			//Slime Slam
			xzAttackStats = new AttackStats();
			xzAttackStats.fKnockBack = 40f;
			xzAttackStats.iBaseDamage = 65;
			xzAttackStats.iBreakingPower = 10;
			xzAttackStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.NeverRedistribute;
			xzAttackStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
			xzAttackStats.fKnockBackOnPerfectGuard = 25f;

			xzCollider = new AttackPhaseLoader();
			MasterList.Add(4, xzCollider);
			// CopyStats fills this loader's own stats from the template, and the direction
			// override is then written on the loader's stats, not on the template. This lets
			// phases 4 to 7 each carry a different direction from the same template.
			xzCollider.xAttackStats.CopyStats(xzAttackStats);
			xzCollider.xAttackStats.v2AttackDirectionOverride = new Vector2(0f, -1f);
			// The sprite coordinates below are reduced by this reference point to make the
			// collider relative to it.
			v2SlimeFeetPositionRelativeToCenter = new Vector2(48f, 87f);

			// 18 frames with one slot, and only frame 10 gets a hitbox, so each directional slam
			// is live on a single frame.
			xzCollider.FillEmptyList(18, 1);
			// Worked: x = 22 - 48 = -26 and y = 51 - 87 = -36, giving a 49 by 34 box from (-26,
			// -36). The (int) casts truncate, but every reference value in this file is a whole
			// number, so nothing is lost.
			xzCollider.llxAllColliders[10][0] = new BoxCollider(new Rectangle(22 - (int)v2SlimeFeetPositionRelativeToCenter.X, 51 - (int)v2SlimeFeetPositionRelativeToCenter.Y, 49, 34));
			xzCollider.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
			this.AddStandardEnemyTargets(xzCollider);

			xzCollider = new AttackPhaseLoader();
			MasterList.Add(5, xzCollider);
			xzCollider.xAttackStats.CopyStats(xzAttackStats);
			xzCollider.xAttackStats.v2AttackDirectionOverride = new Vector2(1f, 0f);
			v2SlimeFeetPositionRelativeToCenter = new Vector2(77f, 112f);

			xzCollider.FillEmptyList(18, 1);
			// The centre works out to (141 - 77, 109 - 112) = (64, -3) with radius 22. Phase 7
			// comes to (15 - 79, 109 - 112) = (-64, -3), so the two side slams sit symmetrically
			// about their reference points.
			xzCollider.llxAllColliders[10][0] = SphereCollider.CreateShell(new Vector2(141f, 109f) - v2SlimeFeetPositionRelativeToCenter, 22f);
			xzCollider.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
			this.AddStandardEnemyTargets(xzCollider);

			xzCollider = new AttackPhaseLoader();
			MasterList.Add(6, xzCollider);
			xzCollider.xAttackStats.CopyStats(xzAttackStats);
			xzCollider.xAttackStats.v2AttackDirectionOverride = new Vector2(0f, 1f);
			v2SlimeFeetPositionRelativeToCenter = new Vector2(49f, 102f);

			xzCollider.FillEmptyList(18, 1);
			// Gives (24 - 49, 98 - 102) = (-25, -4) for the 49 by 34 box. This is near the
			// reference point, whereas phase 4 places the same size box at (-26, -36).
			xzCollider.llxAllColliders[10][0] = new BoxCollider(new Rectangle(24 - (int)v2SlimeFeetPositionRelativeToCenter.X, 98 - (int)v2SlimeFeetPositionRelativeToCenter.Y, 49, 34));
			xzCollider.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
			this.AddStandardEnemyTargets(xzCollider);

			xzCollider = new AttackPhaseLoader();
			MasterList.Add(7, xzCollider);
			xzCollider.xAttackStats.CopyStats(xzAttackStats);
			xzCollider.xAttackStats.v2AttackDirectionOverride = new Vector2(-1f, 0f);
			v2SlimeFeetPositionRelativeToCenter = new Vector2(79f, 112f);

			xzCollider.FillEmptyList(18, 1);
			// The override (-1, 0) is the opposite of phase 5's (1, 0), matching the mirrored
			// centre worked out for phase 5.
			xzCollider.llxAllColliders[10][0] = SphereCollider.CreateShell(new Vector2(15f, 109f) - v2SlimeFeetPositionRelativeToCenter, 22f);
			xzCollider.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
			this.AddStandardEnemyTargets(xzCollider);

			//slime bubble
			xzCollider = new AttackPhaseLoader();
			MasterList.Add(27, xzCollider);
			// The bubble takes the slam template (65 base damage, breaking power 10), not the
			// first one, because xzAttackStats was replaced at the start of the slam section. It
			// gets no direction override and no DynamicEnvironment layer.
			xzCollider.xAttackStats = xzAttackStats;
			v2SlimeFeetPositionRelativeToCenter = new Vector2(29f, 36f);

			// A 10 by 2 grid. Frame 0 has one radius-15 sphere at (24 - 29, 36 - 36) = (-5, 0).
			// Frame 1 uses both slots, with spheres at (12 - 29, 33 - 36) = (-17, -3) and (14 -
			// 29, 28 - 36) = (-15, -8).
			xzCollider.FillEmptyList(10, 2);
			xzCollider.llxAllColliders[0][0] = SphereCollider.CreateShell(new Vector2(24f, 36f) - v2SlimeFeetPositionRelativeToCenter, 15f);
			xzCollider.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(12f, 33f) - v2SlimeFeetPositionRelativeToCenter, 15f);
			xzCollider.llxAllColliders[1][1] = SphereCollider.CreateShell(new Vector2(14f, 28f) - v2SlimeFeetPositionRelativeToCenter, 15f);
			// Frame 4's whole slot list is replaced with null instead of being left as
			// FillEmptyList made it, so indexing llxAllColliders[4] for this phase yields null
			// rather than a list.
			xzCollider.llxAllColliders[4] = null; // bubble
			this.AddStandardEnemyTargets(xzCollider);

			//Slime Slam - all orientations
			xzCollider = new AttackPhaseLoader();
			// Also takes the slam template by direct assignment. Its 30-frame grid holds one
			// radius-24 sphere in each of frames 10 to 17, all placed around the reference point
			// (33, 41).
			MasterList.Add(42, xzCollider);
			xzCollider.xAttackStats = xzAttackStats;
			v2SlimeFeetPositionRelativeToCenter = new Vector2(33f, 41f);

			xzCollider.FillEmptyList(30, 1);
			// Frame 10 works out to (20 - 33, 44 - 41) = (-13, 3), frame 12 to (49 - 33, 32 - 41)
			// = (16, -9), and frame 14 to (23 - 33, 25 - 41) = (-10, -16). The eight centres go
			// around the reference point and end at (40 - 33, 49 - 41) = (7, 8) in frame 17.
			xzCollider.llxAllColliders[10][0] = SphereCollider.CreateShell(new Vector2(20f, 44f) - v2SlimeFeetPositionRelativeToCenter, 24f); // center
			xzCollider.llxAllColliders[11][0] = SphereCollider.CreateShell(new Vector2(39f, 44f) - v2SlimeFeetPositionRelativeToCenter, 24f);
			xzCollider.llxAllColliders[12][0] = SphereCollider.CreateShell(new Vector2(49f, 32f) - v2SlimeFeetPositionRelativeToCenter, 24f);
			xzCollider.llxAllColliders[13][0] = SphereCollider.CreateShell(new Vector2(41f, 27f) - v2SlimeFeetPositionRelativeToCenter, 24f);
			xzCollider.llxAllColliders[14][0] = SphereCollider.CreateShell(new Vector2(23f, 25f) - v2SlimeFeetPositionRelativeToCenter, 24f);
			xzCollider.llxAllColliders[15][0] = SphereCollider.CreateShell(new Vector2(15f, 35f) - v2SlimeFeetPositionRelativeToCenter, 24f);
			xzCollider.llxAllColliders[16][0] = SphereCollider.CreateShell(new Vector2(17f, 48f) - v2SlimeFeetPositionRelativeToCenter, 24f);
			xzCollider.llxAllColliders[17][0] = SphereCollider.CreateShell(new Vector2(40f, 49f) - v2SlimeFeetPositionRelativeToCenter, 24f);
			xzCollider.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
			this.AddStandardEnemyTargets(xzCollider);
	

			// Registered only after all seven phases are in the local dictionary.
			xMasterList.Add("PapaSlime", MasterList);
		}

		/// <summary>
		/// Builds seven groups of four phases, one phase per direction: swipes 16 to 19, 28 to 31,
		/// 36 to 39 and 40 to 43, then sphere hits 44 to 47, 48 to 51 and 52 to 55. Within every
		/// group the overrides come in the same order: (0, -1), (1, 0), (0, 1), (-1, 0). The inline
		/// comments label these down, right, up and left.
		/// </summary>
		void InitEnemyAttackPhases_Marino()
		{
			Dictionary<ushort, AttackPhaseLoader> MasterList = new Dictionary<ushort, AttackPhaseLoader>();
			AttackPhaseLoader xzCollider;
			// First swipe template: knockback 2, damage modifier 1, half armor penetration, no
			// redistribution into shields, and the hit does not start player invincibility.
			AttackStats xzAttackStats = new AttackStats();
			xzAttackStats.fKnockBack = 2f;
			xzAttackStats.fDamageModifier = 1f;
			xzAttackStats.bDontTriggerPlayerInvincibility = true;
			xzAttackStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.NeverRedistribute;
			xzAttackStats.fArmorPenetration = .5f;

			//swipe down
			xzCollider = new AttackPhaseLoader();
			MasterList.Add(16, xzCollider);
			// Every Marino phase copies its template through CopyStats and then sets its own
			// direction override, so no template is altered per phase.
			xzCollider.xAttackStats.CopyStats(xzAttackStats);
			xzCollider.xAttackStats.v2AttackDirectionOverride = new Vector2(0f, -1f);
			// The four swipe groups all reuse the same four reference points and sprite corners
			// per direction.
			Vector2 v2FloaterCenter = new Vector2(15f, 44f);

			// 12 frames with one slot, and this group is live in frames 6 and 7 only.
			xzCollider.FillEmptyList(12, 1);
			// Down box: (9 - 15, 3 - 44) = (-6, -41), 12 wide and 34 tall, so it spans y -41 to
			// -7.
			xzCollider.llxAllColliders[6][0] = new BoxCollider(new Rectangle(9 - (int)v2FloaterCenter.X, 3 - (int)v2FloaterCenter.Y, 12, 34));
			xzCollider.llxAllColliders[7][0] = new BoxCollider(new Rectangle(9 - (int)v2FloaterCenter.X, 3 - (int)v2FloaterCenter.Y, 12, 34));
			this.AddStandardEnemyTargets(xzCollider);

			//swipe right
			xzCollider = new AttackPhaseLoader();
			MasterList.Add(17, xzCollider);
			xzCollider.xAttackStats.CopyStats(xzAttackStats);
			xzCollider.xAttackStats.v2AttackDirectionOverride = new Vector2(1f, 0f);
			v2FloaterCenter = new Vector2(22f, 32f);

			xzCollider.FillEmptyList(12, 1);
			// Right box: (33 - 22, 28 - 32) = (11, -4), 34 wide by 12 tall. The left swipe (phase
			// 19) lands at (1 - 46, 28 - 32) = (-45, -4), so its x range of -45 to -11 mirrors
			// this one's 11 to 45.
			xzCollider.llxAllColliders[6][0] = new BoxCollider(new Rectangle(33 - (int)v2FloaterCenter.X, 28 - (int)v2FloaterCenter.Y, 34, 12));
			xzCollider.llxAllColliders[7][0] = new BoxCollider(new Rectangle(33 - (int)v2FloaterCenter.X, 28 - (int)v2FloaterCenter.Y, 34, 12));
			this.AddStandardEnemyTargets(xzCollider);

			//swipe up
			xzCollider = new AttackPhaseLoader();
			MasterList.Add(18, xzCollider);
			xzCollider.xAttackStats.CopyStats(xzAttackStats);
			xzCollider.xAttackStats.v2AttackDirectionOverride = new Vector2(0f, 1f);
			v2FloaterCenter = new Vector2(14f, 38f);

			xzCollider.FillEmptyList(12, 1);
			// Up box: (10 - 14, 34 - 38) = (-4, -4), 12 by 34, spanning y -4 to 30, on the far
			// side from the down box's -41 to -7.
			xzCollider.llxAllColliders[6][0] = new BoxCollider(new Rectangle(10 - (int)v2FloaterCenter.X, 34 - (int)v2FloaterCenter.Y, 12, 34));
			xzCollider.llxAllColliders[7][0] = new BoxCollider(new Rectangle(10 - (int)v2FloaterCenter.X, 34 - (int)v2FloaterCenter.Y, 12, 34));
			this.AddStandardEnemyTargets(xzCollider);

			//swipe left
			xzCollider = new AttackPhaseLoader();
			MasterList.Add(19, xzCollider);
			xzCollider.xAttackStats.CopyStats(xzAttackStats);
			xzCollider.xAttackStats.v2AttackDirectionOverride = new Vector2(-1f, 0f);
			v2FloaterCenter = new Vector2(46f, 32f);

			xzCollider.FillEmptyList(12, 1);
			xzCollider.llxAllColliders[6][0] = new BoxCollider(new Rectangle(1 - (int)v2FloaterCenter.X, 28 - (int)v2FloaterCenter.Y, 34, 12));
			xzCollider.llxAllColliders[7][0] = new BoxCollider(new Rectangle(1 - (int)v2FloaterCenter.X, 28 - (int)v2FloaterCenter.Y, 34, 12));
			this.AddStandardEnemyTargets(xzCollider);

			// Second swipe template: damage modifier 1.5, knockback 5, and three times strength
			// against shields. It keeps the first template's half armor penetration, no
			// redistribution and no invincibility trigger.
			xzAttackStats = new AttackStats();
			xzAttackStats.fDamageModifier = 1.5f;
			xzAttackStats.fKnockBack = 5f;
			xzAttackStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.NeverRedistribute;
			xzAttackStats.fArmorPenetration = .5f;
			xzAttackStats.fStrengthVersusShields = 3f;
			xzAttackStats.bDontTriggerPlayerInvincibility = true;

			//swipe down
			xzCollider = new AttackPhaseLoader();
			MasterList.Add(28, xzCollider);
			xzCollider.xAttackStats.CopyStats(xzAttackStats);
			xzCollider.xAttackStats.v2AttackDirectionOverride = new Vector2(0f, -1f);
			v2FloaterCenter = new Vector2(15f, 44f);

			// Same boxes as phases 16 to 19, but live in frames 0 to 2 instead of 6 and 7.
			xzCollider.FillEmptyList(12, 1);
			xzCollider.llxAllColliders[0][0] = new BoxCollider(new Rectangle(9 - (int)v2FloaterCenter.X, 3 - (int)v2FloaterCenter.Y, 12, 34));
			xzCollider.llxAllColliders[1][0] = new BoxCollider(new Rectangle(9 - (int)v2FloaterCenter.X, 3 - (int)v2FloaterCenter.Y, 12, 34));
			xzCollider.llxAllColliders[2][0] = new BoxCollider(new Rectangle(9 - (int)v2FloaterCenter.X, 3 - (int)v2FloaterCenter.Y, 12, 34));
			this.AddStandardEnemyTargets(xzCollider);

			//swipe right
			xzCollider = new AttackPhaseLoader();
			MasterList.Add(29, xzCollider);
			xzCollider.xAttackStats.CopyStats(xzAttackStats);
			xzCollider.xAttackStats.v2AttackDirectionOverride = new Vector2(1f, 0f);
			v2FloaterCenter = new Vector2(22f, 32f);

			xzCollider.FillEmptyList(12, 1);
			xzCollider.llxAllColliders[0][0] = new BoxCollider(new Rectangle(33 - (int)v2FloaterCenter.X, 28 - (int)v2FloaterCenter.Y, 34, 12));
			xzCollider.llxAllColliders[1][0] = new BoxCollider(new Rectangle(33 - (int)v2FloaterCenter.X, 28 - (int)v2FloaterCenter.Y, 34, 12));
			xzCollider.llxAllColliders[2][0] = new BoxCollider(new Rectangle(33 - (int)v2FloaterCenter.X, 28 - (int)v2FloaterCenter.Y, 34, 12));
			this.AddStandardEnemyTargets(xzCollider);

			//swipe up
			xzCollider = new AttackPhaseLoader();
			MasterList.Add(30, xzCollider);
			xzCollider.xAttackStats.CopyStats(xzAttackStats);
			xzCollider.xAttackStats.v2AttackDirectionOverride = new Vector2(0f, 1f);
			v2FloaterCenter = new Vector2(14f, 38f);

			xzCollider.FillEmptyList(12, 1);
			xzCollider.llxAllColliders[0][0] = new BoxCollider(new Rectangle(10 - (int)v2FloaterCenter.X, 34 - (int)v2FloaterCenter.Y, 12, 34));
			xzCollider.llxAllColliders[1][0] = new BoxCollider(new Rectangle(10 - (int)v2FloaterCenter.X, 34 - (int)v2FloaterCenter.Y, 12, 34));
			xzCollider.llxAllColliders[2][0] = new BoxCollider(new Rectangle(10 - (int)v2FloaterCenter.X, 34 - (int)v2FloaterCenter.Y, 12, 34));
			this.AddStandardEnemyTargets(xzCollider);

			//swipe left
			xzCollider = new AttackPhaseLoader();
			MasterList.Add(31, xzCollider);
			xzCollider.xAttackStats.CopyStats(xzAttackStats);
			xzCollider.xAttackStats.v2AttackDirectionOverride = new Vector2(-1f, 0f);
			v2FloaterCenter = new Vector2(46f, 32f);

			xzCollider.FillEmptyList(12, 1);
			xzCollider.llxAllColliders[0][0] = new BoxCollider(new Rectangle(1 - (int)v2FloaterCenter.X, 28 - (int)v2FloaterCenter.Y, 34, 12));
			xzCollider.llxAllColliders[1][0] = new BoxCollider(new Rectangle(1 - (int)v2FloaterCenter.X, 28 - (int)v2FloaterCenter.Y, 34, 12));
			xzCollider.llxAllColliders[2][0] = new BoxCollider(new Rectangle(1 - (int)v2FloaterCenter.X, 28 - (int)v2FloaterCenter.Y, 34, 12));
			this.AddStandardEnemyTargets(xzCollider);

			// Third swipe template: the first template's values without armor penetration, which
			// therefore keeps its AttackStats default. Phases 36 to 39 reuse the frame 6 and 7
			// boxes of phases 16 to 19.
			xzAttackStats = new AttackStats();
			xzAttackStats.fKnockBack = 2f;
			xzAttackStats.bDontTriggerPlayerInvincibility = true;
			xzAttackStats.fDamageModifier = 1f;
			xzAttackStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.NeverRedistribute;
			xzCollider = new AttackPhaseLoader();
			MasterList.Add(36, xzCollider);
			xzCollider.xAttackStats.CopyStats(xzAttackStats);
			xzCollider.xAttackStats.v2AttackDirectionOverride = new Vector2(0f, -1f);
			v2FloaterCenter = new Vector2(15f, 44f);

			xzCollider.FillEmptyList(12, 1);
			xzCollider.llxAllColliders[6][0] = new BoxCollider(new Rectangle(9 - (int)v2FloaterCenter.X, 3 - (int)v2FloaterCenter.Y, 12, 34));
			xzCollider.llxAllColliders[7][0] = new BoxCollider(new Rectangle(9 - (int)v2FloaterCenter.X, 3 - (int)v2FloaterCenter.Y, 12, 34));
			this.AddStandardEnemyTargets(xzCollider);

			xzCollider = new AttackPhaseLoader();
			MasterList.Add(37, xzCollider);
			xzCollider.xAttackStats.CopyStats(xzAttackStats);
			xzCollider.xAttackStats.v2AttackDirectionOverride = new Vector2(1f, 0f);
			v2FloaterCenter = new Vector2(22f, 32f);

			xzCollider.FillEmptyList(12, 1);
			xzCollider.llxAllColliders[6][0] = new BoxCollider(new Rectangle(33 - (int)v2FloaterCenter.X, 28 - (int)v2FloaterCenter.Y, 34, 12));
			xzCollider.llxAllColliders[7][0] = new BoxCollider(new Rectangle(33 - (int)v2FloaterCenter.X, 28 - (int)v2FloaterCenter.Y, 34, 12));
			this.AddStandardEnemyTargets(xzCollider);

			xzCollider = new AttackPhaseLoader();
			MasterList.Add(38, xzCollider);
			xzCollider.xAttackStats.CopyStats(xzAttackStats);
			xzCollider.xAttackStats.v2AttackDirectionOverride = new Vector2(0f, 1f);
			v2FloaterCenter = new Vector2(14f, 38f);

			xzCollider.FillEmptyList(12, 1);
			xzCollider.llxAllColliders[6][0] = new BoxCollider(new Rectangle(10 - (int)v2FloaterCenter.X, 34 - (int)v2FloaterCenter.Y, 12, 34));
			xzCollider.llxAllColliders[7][0] = new BoxCollider(new Rectangle(10 - (int)v2FloaterCenter.X, 34 - (int)v2FloaterCenter.Y, 12, 34));
			this.AddStandardEnemyTargets(xzCollider);

			xzCollider = new AttackPhaseLoader();
			MasterList.Add(39, xzCollider);
			xzCollider.xAttackStats.CopyStats(xzAttackStats);
			xzCollider.xAttackStats.v2AttackDirectionOverride = new Vector2(-1f, 0f);
			v2FloaterCenter = new Vector2(46f, 32f);

			xzCollider.FillEmptyList(12, 1);
			xzCollider.llxAllColliders[6][0] = new BoxCollider(new Rectangle(1 - (int)v2FloaterCenter.X, 28 - (int)v2FloaterCenter.Y, 34, 12));
			xzCollider.llxAllColliders[7][0] = new BoxCollider(new Rectangle(1 - (int)v2FloaterCenter.X, 28 - (int)v2FloaterCenter.Y, 34, 12));
			this.AddStandardEnemyTargets(xzCollider);

			// Fourth swipe template: knockback 30 and damage modifier 3 with no redistribution.
			// Unlike the three lighter templates it leaves bDontTriggerPlayerInvincibility at its
			// default.
			xzAttackStats = new AttackStats();
			xzAttackStats.fKnockBack = 30f;
			xzAttackStats.fDamageModifier = 3f;
			xzAttackStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.NeverRedistribute;
			xzCollider = new AttackPhaseLoader();
			MasterList.Add(40, xzCollider);
			xzCollider.xAttackStats.CopyStats(xzAttackStats);
			xzCollider.xAttackStats.v2AttackDirectionOverride = new Vector2(0f, -1f);
			v2FloaterCenter = new Vector2(15f, 44f);

			xzCollider.FillEmptyList(12, 1);
			xzCollider.llxAllColliders[6][0] = new BoxCollider(new Rectangle(9 - (int)v2FloaterCenter.X, 3 - (int)v2FloaterCenter.Y, 12, 34));
			xzCollider.llxAllColliders[7][0] = new BoxCollider(new Rectangle(9 - (int)v2FloaterCenter.X, 3 - (int)v2FloaterCenter.Y, 12, 34));
			this.AddStandardEnemyTargets(xzCollider);

			xzCollider = new AttackPhaseLoader();
			MasterList.Add(41, xzCollider);
			xzCollider.xAttackStats.CopyStats(xzAttackStats);
			xzCollider.xAttackStats.v2AttackDirectionOverride = new Vector2(1f, 0f);
			v2FloaterCenter = new Vector2(22f, 32f);

			xzCollider.FillEmptyList(12, 1);
			xzCollider.llxAllColliders[6][0] = new BoxCollider(new Rectangle(33 - (int)v2FloaterCenter.X, 28 - (int)v2FloaterCenter.Y, 34, 12));
			xzCollider.llxAllColliders[7][0] = new BoxCollider(new Rectangle(33 - (int)v2FloaterCenter.X, 28 - (int)v2FloaterCenter.Y, 34, 12));
			this.AddStandardEnemyTargets(xzCollider);

			xzCollider = new AttackPhaseLoader();
			// This key 42 is unrelated to PapaSlime's phase 42, since each method fills its own
			// MasterList.
			MasterList.Add(42, xzCollider);
			xzCollider.xAttackStats.CopyStats(xzAttackStats);
			xzCollider.xAttackStats.v2AttackDirectionOverride = new Vector2(0f, 1f);
			v2FloaterCenter = new Vector2(14f, 38f);

			xzCollider.FillEmptyList(12, 1);
			xzCollider.llxAllColliders[6][0] = new BoxCollider(new Rectangle(10 - (int)v2FloaterCenter.X, 34 - (int)v2FloaterCenter.Y, 12, 34));
			xzCollider.llxAllColliders[7][0] = new BoxCollider(new Rectangle(10 - (int)v2FloaterCenter.X, 34 - (int)v2FloaterCenter.Y, 12, 34));
			this.AddStandardEnemyTargets(xzCollider);

			xzCollider = new AttackPhaseLoader();
			MasterList.Add(43, xzCollider);
			xzCollider.xAttackStats.CopyStats(xzAttackStats);
			xzCollider.xAttackStats.v2AttackDirectionOverride = new Vector2(-1f, 0f);
			v2FloaterCenter = new Vector2(46f, 32f);

			xzCollider.FillEmptyList(12, 1);
			xzCollider.llxAllColliders[6][0] = new BoxCollider(new Rectangle(1 - (int)v2FloaterCenter.X, 28 - (int)v2FloaterCenter.Y, 34, 12));
			xzCollider.llxAllColliders[7][0] = new BoxCollider(new Rectangle(1 - (int)v2FloaterCenter.X, 28 - (int)v2FloaterCenter.Y, 34, 12));
			this.AddStandardEnemyTargets(xzCollider);

			//laser beam, omni directionals
			xzAttackStats = new AttackStats();
			xzAttackStats.fKnockBack = 2f;
			xzAttackStats.fDamageModifier = 1f;
			xzAttackStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.NeverRedistribute;
			xzAttackStats.bDontTriggerPlayerInvincibility = true;

			//going down
			xzCollider = new AttackPhaseLoader();
			MasterList.Add(44, xzCollider);
			xzCollider.xAttackStats.CopyStats(xzAttackStats);
			xzCollider.xAttackStats.v2AttackDirectionOverride = new Vector2(0f, -1f);
			// The sphere groups use their own reference points: (28, 48) down, (22, 43) right,
			// (28, 38) up and (52, 43) left.
			v2FloaterCenter = new Vector2(28f, 48f);

			xzCollider.FillEmptyList(12, 1);
			// The centre works out to (30 - 28, 36 - 48) = (2, -12).
			xzCollider.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(30f, 36f) - v2FloaterCenter, 20f);
			this.AddStandardEnemyTargets(xzCollider);

			xzCollider = new AttackPhaseLoader();
			MasterList.Add(45, xzCollider);
			xzCollider.xAttackStats.CopyStats(xzAttackStats);
			xzCollider.xAttackStats.v2AttackDirectionOverride = new Vector2(1f, 0f);
			v2FloaterCenter = new Vector2(22f, 43f);

			xzCollider.FillEmptyList(12, 1);
			// The centre is (38 - 22, 41 - 43) = (16, -2). The left phase 47 gives (23 - 52, 41 -
			// 43) = (-29, -2).
			xzCollider.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(38f, 41f) - v2FloaterCenter, 20f);
			this.AddStandardEnemyTargets(xzCollider);

			xzCollider = new AttackPhaseLoader();
			MasterList.Add(46, xzCollider);
			xzCollider.xAttackStats.CopyStats(xzAttackStats);
			xzCollider.xAttackStats.v2AttackDirectionOverride = new Vector2(0f, 1f);
			v2FloaterCenter = new Vector2(28f, 38f);

			xzCollider.FillEmptyList(12, 1);
			// The centre is (27 - 28, 53 - 38) = (-1, 15).
			xzCollider.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(27f, 53f) - v2FloaterCenter, 20f);
			this.AddStandardEnemyTargets(xzCollider);

			xzCollider = new AttackPhaseLoader();
			MasterList.Add(47, xzCollider);
			xzCollider.xAttackStats.CopyStats(xzAttackStats);
			xzCollider.xAttackStats.v2AttackDirectionOverride = new Vector2(-1f, 0f);
			v2FloaterCenter = new Vector2(52f, 43f);

			xzCollider.FillEmptyList(12, 1);
			xzCollider.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(23f, 41f) - v2FloaterCenter, 20f);
			this.AddStandardEnemyTargets(xzCollider);

			// Template for phases 48 to 51: the laser template plus half armor penetration. These
			// spheres sit in frame 0 instead of frame 6.
			xzAttackStats = new AttackStats();
			xzAttackStats.fKnockBack = 2f;
			xzAttackStats.fDamageModifier = 1f;
			xzAttackStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.NeverRedistribute;
			xzAttackStats.bDontTriggerPlayerInvincibility = true;
			xzAttackStats.fArmorPenetration = .5f;
			
			//going down
			xzCollider = new AttackPhaseLoader();
			MasterList.Add(48, xzCollider);
			xzCollider.xAttackStats.CopyStats(xzAttackStats);
			xzCollider.xAttackStats.v2AttackDirectionOverride = new Vector2(0f, -1f);
			v2FloaterCenter = new Vector2(28f, 48f);

			xzCollider.FillEmptyList(12, 1);
			// (26 - 28, 36 - 48) = (-2, -12), four pixels left of phase 44's centre. The right and
			// left phases keep the centres of phases 45 and 47.
			xzCollider.llxAllColliders[0][0] = SphereCollider.CreateShell(new Vector2(26f, 36f) - v2FloaterCenter, 20f);
			this.AddStandardEnemyTargets(xzCollider);

			xzCollider = new AttackPhaseLoader();
			MasterList.Add(49, xzCollider);
			xzCollider.xAttackStats.CopyStats(xzAttackStats);
			xzCollider.xAttackStats.v2AttackDirectionOverride = new Vector2(1f, 0f);
			v2FloaterCenter = new Vector2(22f, 43f);

			xzCollider.FillEmptyList(12, 1);
			xzCollider.llxAllColliders[0][0] = SphereCollider.CreateShell(new Vector2(38f, 41f) - v2FloaterCenter, 20f);
			this.AddStandardEnemyTargets(xzCollider);

			xzCollider = new AttackPhaseLoader();
			MasterList.Add(50, xzCollider);
			xzCollider.xAttackStats.CopyStats(xzAttackStats);
			xzCollider.xAttackStats.v2AttackDirectionOverride = new Vector2(0f, 1f);
			v2FloaterCenter = new Vector2(28f, 38f);

			xzCollider.FillEmptyList(12, 1);
			// (32 - 28, 53 - 38) = (4, 15), five pixels right of phase 46's centre.
			xzCollider.llxAllColliders[0][0] = SphereCollider.CreateShell(new Vector2(32f, 53f) - v2FloaterCenter, 20f);
			this.AddStandardEnemyTargets(xzCollider);

			xzCollider = new AttackPhaseLoader();
			MasterList.Add(51, xzCollider);
			xzCollider.xAttackStats.CopyStats(xzAttackStats);
			xzCollider.xAttackStats.v2AttackDirectionOverride = new Vector2(-1f, 0f);
			v2FloaterCenter = new Vector2(52f, 43f);

			xzCollider.FillEmptyList(12, 1);
			xzCollider.llxAllColliders[0][0] = SphereCollider.CreateShell(new Vector2(23f, 41f) - v2FloaterCenter, 20f);
			this.AddStandardEnemyTargets(xzCollider);

			// Heavy template for phases 52 to 55: knockback 30, damage modifier 3, no knockback on
			// a perfect guard, and three-quarter armor penetration. Redistribution and the
			// invincibility flag are not set, so both keep AttackStats defaults.
			xzAttackStats = new AttackStats();
			xzAttackStats.fKnockBack = 30f;
			xzAttackStats.fDamageModifier = 3f;
			xzAttackStats.fKnockBackOnPerfectGuard = 0f;
			xzAttackStats.fArmorPenetration = .75f;

			//going down
			xzCollider = new AttackPhaseLoader();
			MasterList.Add(52, xzCollider);
			xzCollider.xAttackStats.CopyStats(xzAttackStats);
			xzCollider.xAttackStats.v2AttackDirectionOverride = new Vector2(0f, -1f);
			v2FloaterCenter = new Vector2(28f, 48f);

			xzCollider.FillEmptyList(12, 1);
			// (27 - 28, 28 - 48) = (-1, -20), eight pixels further out than phase 48's y of -12.
			xzCollider.llxAllColliders[0][0] = SphereCollider.CreateShell(new Vector2(27f, 28f) - v2FloaterCenter, 20f);
			this.AddStandardEnemyTargets(xzCollider);

			xzCollider = new AttackPhaseLoader();
			MasterList.Add(53, xzCollider);
			xzCollider.xAttackStats.CopyStats(xzAttackStats);
			xzCollider.xAttackStats.v2AttackDirectionOverride = new Vector2(1f, 0f);
			v2FloaterCenter = new Vector2(22f, 43f);

			xzCollider.FillEmptyList(12, 1);
			// (46 - 22, 41 - 43) = (24, -2). The left phase 55 gives (15 - 52, 41 - 43) = (-37,
			// -2), both eight pixels further out than the lighter group's 16 and -29.
			xzCollider.llxAllColliders[0][0] = SphereCollider.CreateShell(new Vector2(46f, 41f) - v2FloaterCenter, 20f);
			this.AddStandardEnemyTargets(xzCollider);

			xzCollider = new AttackPhaseLoader();
			MasterList.Add(54, xzCollider);
			xzCollider.xAttackStats.CopyStats(xzAttackStats);
			xzCollider.xAttackStats.v2AttackDirectionOverride = new Vector2(0f, 1f);
			v2FloaterCenter = new Vector2(28f, 38f);

			xzCollider.FillEmptyList(12, 1);
			// (28 - 28, 53 - 38) = (0, 15), directly below the reference point on the x axis.
			xzCollider.llxAllColliders[0][0] = SphereCollider.CreateShell(new Vector2(28f, 53f) - v2FloaterCenter, 20f);
			this.AddStandardEnemyTargets(xzCollider);

			xzCollider = new AttackPhaseLoader();
			MasterList.Add(55, xzCollider);
			xzCollider.xAttackStats.CopyStats(xzAttackStats);
			xzCollider.xAttackStats.v2AttackDirectionOverride = new Vector2(-1f, 0f);
			v2FloaterCenter = new Vector2(52f, 43f);

			xzCollider.FillEmptyList(12, 1);
			xzCollider.llxAllColliders[0][0] = SphereCollider.CreateShell(new Vector2(15f, 41f) - v2FloaterCenter, 20f);
			this.AddStandardEnemyTargets(xzCollider);
			

			// Registered once all 28 phases are in the local dictionary.
			xMasterList.Add("Marino", MasterList);
		}
    }
}
