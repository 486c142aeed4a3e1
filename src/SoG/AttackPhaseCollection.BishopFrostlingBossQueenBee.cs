/*
 * Builds per-enemy attack tables: each Init method fills a Dictionary keyed by a ushort phase
 * number with AttackPhaseLoader entries and then registers that dictionary in xMasterList under
 * the enemy's name. Each entry gets its AttackStats from a template, either through CopyStats or
 * by plain assignment, plus an attack direction override, a two-level collider list sized by
 * FillEmptyList, and the collider layers it may hit. Phases mostly come in sets of four
 * directions, (0,-1), (1,0), (0,1), (-1,0), or two, (1,0) and (-1,0), and the sideways sets use
 * mirrored X offsets. The methods share no state other than xMasterList. Each one can run only
 * once per collection, because Dictionary.Add throws when a name is already present.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SoG
{
    public partial class AttackPhaseCollection
    {
        #region Initialization

        /// <summary>
        /// Registers four Bishop phases, keys 8 to 11, one for each direction. All four hit only at
        /// outer indices 3 and 4 and use the same xStats1 template.
        /// </summary>
        private void InitEnemyAttackPhases_Bishop()
        {
            // Phase numbers must be unique within one enemy, because Dictionary.Add throws on a
            // duplicate key.
            Dictionary<ushort, AttackPhaseLoader> xPhases = new Dictionary<ushort, AttackPhaseLoader>();
            AttackPhaseLoader xAttack;

            // Template copied into every Bishop phase. After CopyStats each phase then sets its
            // own direction override on its copy, so the template itself never carries a
            // direction.
            AttackStats xStats1 = new AttackStats();
            xStats1.fKnockBack = 15.0f;
            xStats1.fKnockBackOnPerfectGuard = 4.0f;
            xStats1.iBreakingPower = 1;
            xStats1.fStrengthVersusShields = 2.0f;
            xStats1.fStrengthVersusPerfectGuard = 0.5f;
            xStats1.fArmorPenetration = 0.7f;
            xStats1.bBreakBarrier = true;
            xStats1.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.NeverRedistribute;
            xStats1.bKnockBackOwner = false;


            //------------------------------

            xAttack = new AttackPhaseLoader();
            // Key 8 uses override (0,-1), and its two spheres sit at negative Y, on the same side
            // as the override.
            xPhases.Add(8, xAttack);
            xAttack.xAttackStats.CopyStats(xStats1);
            xAttack.xAttackStats.v2AttackDirectionOverride = new Vector2(0, -1);
            // The arguments must make the outer list reach index 4 and the inner list reach index
            // 0, because the two writes below index those positions directly.
            xAttack.FillEmptyList(15, 1);
            xAttack.llxAllColliders[3][0] = SphereCollider.CreateShell(new Vector2(-9, -21), 26);
            xAttack.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(10, -22), 26);
            // Targets come from AddStandardEnemyTargets. DynamicEnvironment is then added on top
            // of them, so these swings also register against that layer.
            AddStandardEnemyTargets(xAttack);
            xAttack.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            xAttack = new AttackPhaseLoader();
            xPhases.Add(9, xAttack);
            xAttack.xAttackStats.CopyStats(xStats1);
            xAttack.xAttackStats.v2AttackDirectionOverride = new Vector2(1, 0);
            // Four inner slots are requested here because indices 3 and 4 each carry four spheres
            // of size 17, which trace an arc from the (1,0) side around to behind the origin.
            xAttack.FillEmptyList(15, 4);
            //for colliders that are on different frames (such as attacks that last 3 frames) just duplicate the code and change the frame that the attack was on.
            xAttack.llxAllColliders[3][0] = SphereCollider.CreateShell(new Vector2(33, -3), 17);
            xAttack.llxAllColliders[3][1] = SphereCollider.CreateShell(new Vector2(23, 13), 17);
            // Read down the [3] row, the X offset falls from 33 to -3, so the hit area sweeps
            // across frame by frame along the slot order.
            xAttack.llxAllColliders[3][2] = SphereCollider.CreateShell(new Vector2(9, 9), 17);
            xAttack.llxAllColliders[3][3] = SphereCollider.CreateShell(new Vector2(-3, 6), 17);
            xAttack.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(34, -16), 17);
            xAttack.llxAllColliders[4][1] = SphereCollider.CreateShell(new Vector2(22, -29), 17);
            xAttack.llxAllColliders[4][2] = SphereCollider.CreateShell(new Vector2(3, -29), 17);
            xAttack.llxAllColliders[4][3] = SphereCollider.CreateShell(new Vector2(-11, -20), 17);
            AddStandardEnemyTargets(xAttack);
            xAttack.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            xAttack = new AttackPhaseLoader();
            xPhases.Add(10, xAttack);
            xAttack.xAttackStats.CopyStats(xStats1);
            xAttack.xAttackStats.v2AttackDirectionOverride = new Vector2(0, 1);
            // Two inner slots are requested, but index 4 fills only slot 0. Slot 1 there is set to
            // null explicitly below, so index 3 carries two spheres and index 4 carries one.
            xAttack.FillEmptyList(15, 2);
            xAttack.llxAllColliders[3][0] = SphereCollider.CreateShell(new Vector2(11, 18), 23);
            xAttack.llxAllColliders[3][1] = SphereCollider.CreateShell(new Vector2(26, 9), 16);
            xAttack.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(-16, 10), 26);
            xAttack.llxAllColliders[4][1] = null;
            AddStandardEnemyTargets(xAttack);
            xAttack.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            xAttack = new AttackPhaseLoader();
            xPhases.Add(11, xAttack);
            xAttack.xAttackStats.CopyStats(xStats1);
            xAttack.xAttackStats.v2AttackDirectionOverride = new Vector2(-1, 0);
            xAttack.FillEmptyList(15, 4);
            // Mirror of key 9: every X offset has its sign flipped, for example (33,-3) becomes
            // (-33,-3), and Y stays the same.
            xAttack.llxAllColliders[3][0] = SphereCollider.CreateShell(new Vector2(-33, -3), 17);
            xAttack.llxAllColliders[3][1] = SphereCollider.CreateShell(new Vector2(-23, 13), 17);
            xAttack.llxAllColliders[3][2] = SphereCollider.CreateShell(new Vector2(-9, 9), 17);
            xAttack.llxAllColliders[3][3] = SphereCollider.CreateShell(new Vector2(3, 6), 17);
            xAttack.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(-34, -16), 17);
            xAttack.llxAllColliders[4][1] = SphereCollider.CreateShell(new Vector2(-22, -29), 17);
            xAttack.llxAllColliders[4][2] = SphereCollider.CreateShell(new Vector2(-3, -29), 17);
            xAttack.llxAllColliders[4][3] = SphereCollider.CreateShell(new Vector2(11, -20), 17);
            AddStandardEnemyTargets(xAttack);
            xAttack.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);


            //----------------------------------------------------------

            xMasterList.Add("Bishop", xPhases);
        }

        /// <summary>
        /// Registers two sets of four-direction FrostlingBoss phases that use identical sphere
        /// shapes. Keys 8 to 11 hit at outer indices 6 to 8. Keys 20 to 23 hit at indices 0 to 2
        /// with a damage modifier of 1.5.
        /// </summary>
        private void InitEnemyAttackPhases_FrostlingBoss()
        {
            Dictionary<ushort, AttackPhaseLoader> xPhases = new Dictionary<ushort, AttackPhaseLoader>();
            AttackPhaseLoader xAttack;

            // Only knockback is set, so every other stat keeps the AttackStats default when
            // CopyStats runs.
            AttackStats xStats1 = new AttackStats();
            xStats1.fKnockBack = 25.0f;

            //------------------------------

            xAttack = new AttackPhaseLoader();
            xPhases.Add(8, xAttack);
            xAttack.xAttackStats.CopyStats(xStats1);
            xAttack.xAttackStats.v2AttackDirectionOverride = new Vector2(0, -1);
            // In this method the layer is added before the colliders are filled, which is the
            // reverse of the Bishop order. Nothing between these calls reads the layers.
            xAttack.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAttack.FillEmptyList(13, 1);
            // Three spheres of size 12 step from (-6,-7) to (-4,-14) to (6,-7), which traces a
            // small arc on the negative-Y side.
            xAttack.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(-6, -7), 12);
            xAttack.llxAllColliders[7][0] = SphereCollider.CreateShell(new Vector2(-4, -14), 12);
            xAttack.llxAllColliders[8][0] = SphereCollider.CreateShell(new Vector2(6, -7), 12);
            AddStandardEnemyTargets(xAttack);

            xAttack = new AttackPhaseLoader();
            xPhases.Add(9, xAttack);
            xAttack.xAttackStats.CopyStats(xStats1);
            xAttack.xAttackStats.v2AttackDirectionOverride = new Vector2(1, 0);
            xAttack.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAttack.FillEmptyList(13, 1);
            // The (1,0) version uses the same arc with X and Y swapped around the origin, for
            // example (-4,-14) becomes (14,-4).
            xAttack.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(7, 6), 12);
            xAttack.llxAllColliders[7][0] = SphereCollider.CreateShell(new Vector2(14, -4), 12);
            xAttack.llxAllColliders[8][0] = SphereCollider.CreateShell(new Vector2(7, -6), 12);
            AddStandardEnemyTargets(xAttack);

            xAttack = new AttackPhaseLoader();
            xPhases.Add(10, xAttack);
            xAttack.xAttackStats.CopyStats(xStats1);
            xAttack.xAttackStats.v2AttackDirectionOverride = new Vector2(0, 1);
            xAttack.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAttack.FillEmptyList(13, 1);
            xAttack.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(6, 7), 12);
            xAttack.llxAllColliders[7][0] = SphereCollider.CreateShell(new Vector2(4, 14), 12);
            xAttack.llxAllColliders[8][0] = SphereCollider.CreateShell(new Vector2(-6, 7), 12);
            AddStandardEnemyTargets(xAttack);

            xAttack = new AttackPhaseLoader();
            xPhases.Add(11, xAttack);
            xAttack.xAttackStats.CopyStats(xStats1);
            xAttack.xAttackStats.v2AttackDirectionOverride = new Vector2(-1, 0);
            xAttack.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAttack.FillEmptyList(13, 1);
            xAttack.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(-7, 6), 12);
            xAttack.llxAllColliders[7][0] = SphereCollider.CreateShell(new Vector2(-14, -4), 12);
            xAttack.llxAllColliders[8][0] = SphereCollider.CreateShell(new Vector2(-7, -6), 12);
            AddStandardEnemyTargets(xAttack);

            // Second template for keys 20 to 23. Its knockback is the same 25 as xStats1, but it
            // adds fDamageModifier 1.5.
            AttackStats xStats2 = new AttackStats();
            xStats2.fKnockBack = 25.0f;
            xStats2.fDamageModifier = 1.5f;

            xAttack = new AttackPhaseLoader();
            xPhases.Add(20, xAttack);
            xAttack.xAttackStats.CopyStats(xStats2);
            xAttack.xAttackStats.v2AttackDirectionOverride = new Vector2(0, -1);
            xAttack.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAttack.FillEmptyList(13, 1);
            // These are the same three spheres as key 8, moved from indices 6 to 8 down to 0 to 2,
            // so this variant connects at the start of its list.
            xAttack.llxAllColliders[0][0] = SphereCollider.CreateShell(new Vector2(-6, -7), 12);
            xAttack.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(-4, -14), 12);
            xAttack.llxAllColliders[2][0] = SphereCollider.CreateShell(new Vector2(6, -7), 12);
            AddStandardEnemyTargets(xAttack);

            xAttack = new AttackPhaseLoader();
            xPhases.Add(21, xAttack);
            xAttack.xAttackStats.CopyStats(xStats2);
            xAttack.xAttackStats.v2AttackDirectionOverride = new Vector2(1, 0);
            xAttack.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAttack.FillEmptyList(13, 1);
            xAttack.llxAllColliders[0][0] = SphereCollider.CreateShell(new Vector2(7, 6), 12);
            xAttack.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(14, -4), 12);
            xAttack.llxAllColliders[2][0] = SphereCollider.CreateShell(new Vector2(7, -6), 12);
            AddStandardEnemyTargets(xAttack);

            xAttack = new AttackPhaseLoader();
            xPhases.Add(22, xAttack);
            xAttack.xAttackStats.CopyStats(xStats2);
            xAttack.xAttackStats.v2AttackDirectionOverride = new Vector2(0, 1);
            xAttack.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAttack.FillEmptyList(13, 1);
            xAttack.llxAllColliders[0][0] = SphereCollider.CreateShell(new Vector2(6, 7), 12);
            xAttack.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(4, 14), 12);
            xAttack.llxAllColliders[2][0] = SphereCollider.CreateShell(new Vector2(-6, 7), 12);
            AddStandardEnemyTargets(xAttack);

            xAttack = new AttackPhaseLoader();
            xPhases.Add(23, xAttack);
            xAttack.xAttackStats.CopyStats(xStats2);
            xAttack.xAttackStats.v2AttackDirectionOverride = new Vector2(-1, 0);
            xAttack.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAttack.FillEmptyList(13, 1);
            xAttack.llxAllColliders[0][0] = SphereCollider.CreateShell(new Vector2(-7, 6), 12);
            xAttack.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(-14, -4), 12);
            xAttack.llxAllColliders[2][0] = SphereCollider.CreateShell(new Vector2(-7, -6), 12);
            AddStandardEnemyTargets(xAttack);
            // Adding "FrostlingBoss" a second time would throw, so this method must run only once
            // per AttackPhaseLoader collection.
            xMasterList.Add("FrostlingBoss", xPhases);
        }

        /// <summary>
        /// Same phase keys, geometry and knockback as GreenSlime. The difference is that it never
        /// calls AddStandardEnemyTargets and lists Enemies and DynamicEnvironment as its layers
        /// instead.
        /// </summary>
        private void InitEnemyAttackPhases_GreenSlimeAlly()
        {
            Dictionary<ushort, AttackPhaseLoader> xPhases = new Dictionary<ushort, AttackPhaseLoader>();
            AttackPhaseLoader xAttack;

            AttackStats xStats1 = new AttackStats();
            xStats1.fKnockBack = 15.0f;

            //------------------------------

            xAttack = new AttackPhaseLoader();
            xPhases.Add(4, xAttack);
            xAttack.xAttackStats.CopyStats(xStats1);
            xAttack.xAttackStats.v2AttackDirectionOverride = new Vector2(0, -1);
            // Eighteen outer entries with one slot each. Only indices 9 and 10 carry a sphere, and
            // both use the same spot (-2,-10) with size 5, so the hit lasts two consecutive
            // positions.
            xAttack.FillEmptyList(18, 1);
            xAttack.llxAllColliders[9][0] = SphereCollider.CreateShell(new Vector2(-2, -10), 5);
            xAttack.llxAllColliders[10][0] = SphereCollider.CreateShell(new Vector2(-2, -10), 5);
            // Slot 0 of index 11 is cleared, while the next line replaces the whole inner list at
            // index 12 with null rather than only its slot. Any code that reads llxAllColliders
            // has to accept a null inner list.
            xAttack.llxAllColliders[11][0] = null;
            xAttack.llxAllColliders[12] = null;
            // These two layers are the only ones this phase gets, because no
            // AddStandardEnemyTargets call is made for the ally version.
            xAttack.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xAttack.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            xAttack = new AttackPhaseLoader();
            xPhases.Add(5, xAttack);
            xAttack.xAttackStats.CopyStats(xStats1);
            xAttack.xAttackStats.v2AttackDirectionOverride = new Vector2(1, 0);
            xAttack.FillEmptyList(18, 1);
            xAttack.llxAllColliders[9][0] = SphereCollider.CreateShell(new Vector2(7, -4), 5);
            xAttack.llxAllColliders[10][0] = SphereCollider.CreateShell(new Vector2(7, -4), 5);
            xAttack.llxAllColliders[11][0] = null;
            xAttack.llxAllColliders[12] = null;
            xAttack.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xAttack.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            xAttack = new AttackPhaseLoader();
            xPhases.Add(6, xAttack);
            xAttack.xAttackStats.CopyStats(xStats1);
            xAttack.xAttackStats.v2AttackDirectionOverride = new Vector2(0, 1);
            xAttack.FillEmptyList(18, 1);
            xAttack.llxAllColliders[9][0] = SphereCollider.CreateShell(new Vector2(-2, 3), 5);
            xAttack.llxAllColliders[10][0] = SphereCollider.CreateShell(new Vector2(-2, 3), 5);
            xAttack.llxAllColliders[11][0] = null;
            xAttack.llxAllColliders[12] = null;
            xAttack.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xAttack.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            xAttack = new AttackPhaseLoader();
            xPhases.Add(7, xAttack);
            xAttack.xAttackStats.CopyStats(xStats1);
            xAttack.xAttackStats.v2AttackDirectionOverride = new Vector2(-1, 0);
            xAttack.FillEmptyList(18, 1);
            xAttack.llxAllColliders[9][0] = SphereCollider.CreateShell(new Vector2(-11, -4), 5);
            xAttack.llxAllColliders[10][0] = SphereCollider.CreateShell(new Vector2(-11, -4), 5);
            xAttack.llxAllColliders[11][0] = null;
            xAttack.llxAllColliders[12] = null;
            xAttack.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xAttack.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xMasterList.Add("GreenSlimeAlly", xPhases);
        }

        /// <summary>
        /// Registers Terrorweed phases in the two sideways directions only. Keys 10 and 11 are a
        /// single burst centred on the origin, and keys 14 and 15 are a sweep with a higher base
        /// damage.
        /// </summary>
        private void InitEnemyAttackPhases_Terrorweed()
        {
            Dictionary<ushort, AttackPhaseLoader> xPhases = new Dictionary<ushort, AttackPhaseLoader>();
            AttackPhaseLoader xAttack;

            AttackStats xStats1 = new AttackStats();
            // Knockback 60 is the largest in this file. The owner is not pushed back, and shield
            // redistribution applies only on a perfect guard.
            xStats1.fKnockBack = 60.0f;
            xStats1.bKnockBackOwner = false;
            xStats1.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.OnlyOnPerfectGuard;

            //------------------------------

            xAttack = new AttackPhaseLoader();
            xPhases.Add(10, xAttack);
            xAttack.xAttackStats.CopyStats(xStats1);
            xAttack.xAttackStats.v2AttackDirectionOverride = new Vector2(1, 0);
            xAttack.FillEmptyList(20, 1);
            // The sphere sits at Vector2.Zero with size 22, so keys 10 and 11 have the same hit
            // area and differ only in their direction override.
            xAttack.llxAllColliders[2][0] = SphereCollider.CreateShell(Vector2.Zero, 22);
            AddStandardEnemyTargets(xAttack);
            xAttack.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            xAttack = new AttackPhaseLoader();
            xPhases.Add(11, xAttack);
            xAttack.xAttackStats.CopyStats(xStats1);
            xAttack.xAttackStats.v2AttackDirectionOverride = new Vector2(-1, 0);
            xAttack.FillEmptyList(20, 1);
            xAttack.llxAllColliders[2][0] = SphereCollider.CreateShell(Vector2.Zero, 22);
            AddStandardEnemyTargets(xAttack);
            xAttack.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            // Same knockback, owner and shield settings as xStats1, with iBaseDamage 35 added for
            // the sweep phases.
            AttackStats xStats2 = new AttackStats();
            xStats2.fKnockBack = 60.0f;
            xStats2.iBaseDamage = 35;
            xStats2.bKnockBackOwner = false;
            xStats2.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.OnlyOnPerfectGuard;

            //------------------------------

            xAttack = new AttackPhaseLoader();
            xPhases.Add(14, xAttack);
            xAttack.xAttackStats.CopyStats(xStats2);
            xAttack.xAttackStats.v2AttackDirectionOverride = new Vector2(1, 0);
            // Fourteen outer entries this time. Indices 6 to 10 each hold one sphere, and index 12
            // is nulled below, which is still within range.
            xAttack.FillEmptyList(14, 1);
            // The sweep runs from behind the attack direction to in front of it. X goes -23, -14,
            // 15, 26, 19 while the size grows from 13 to 22 at index 9 and then shrinks to 17.
            xAttack.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(-23, -12), 13);
            xAttack.llxAllColliders[7][0] = SphereCollider.CreateShell(new Vector2(-14, -16), 13);
            xAttack.llxAllColliders[8][0] = SphereCollider.CreateShell(new Vector2(15, -13), 18);
            xAttack.llxAllColliders[9][0] = SphereCollider.CreateShell(new Vector2(26, -1), 22);
            xAttack.llxAllColliders[10][0] = SphereCollider.CreateShell(new Vector2(19, 17), 17);
            // Clears slot 0 of index 11 and replaces the whole inner list at index 12 with null,
            // which is the same pattern as the slimes.
            xAttack.llxAllColliders[11][0] = null;
            xAttack.llxAllColliders[12] = null;
            AddStandardEnemyTargets(xAttack);
            xAttack.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            xAttack = new AttackPhaseLoader();
            xPhases.Add(15, xAttack);
            xAttack.xAttackStats.CopyStats(xStats2);
            xAttack.xAttackStats.v2AttackDirectionOverride = new Vector2(-1, 0);
            xAttack.FillEmptyList(14, 1);
            // Mirror of key 14 with the X signs flipped, which matches override (-1,0).
            xAttack.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(23, -12), 13);
            xAttack.llxAllColliders[7][0] = SphereCollider.CreateShell(new Vector2(14, -16), 13);
            xAttack.llxAllColliders[8][0] = SphereCollider.CreateShell(new Vector2(-15, -13), 18);
            xAttack.llxAllColliders[9][0] = SphereCollider.CreateShell(new Vector2(-26, -1), 22);
            xAttack.llxAllColliders[10][0] = SphereCollider.CreateShell(new Vector2(-19, 17), 17);
            xAttack.llxAllColliders[11][0] = null;
            xAttack.llxAllColliders[12] = null;
            AddStandardEnemyTargets(xAttack);
            xAttack.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            //----------------------------------------------------------

            xMasterList.Add("Terrorweed", xPhases);
        }

        /// <summary>
        /// Hostile slime: the same four phases, sphere spots and 18-entry lists as GreenSlimeAlly,
        /// but with standard enemy targets and no extra layers.
        /// </summary>
        private void InitEnemyAttackPhases_GreenSlime()
        {
            Dictionary<ushort, AttackPhaseLoader> xPhases = new Dictionary<ushort, AttackPhaseLoader>();
            AttackPhaseLoader xAttack;

            AttackStats xStats1 = new AttackStats();
            xStats1.fKnockBack = 15.0f;

            //------------------------------

            xAttack = new AttackPhaseLoader();
            xPhases.Add(4, xAttack);
            xAttack.xAttackStats.CopyStats(xStats1);
            xAttack.xAttackStats.v2AttackDirectionOverride = new Vector2(0, -1);
            xAttack.FillEmptyList(18, 1);
            xAttack.llxAllColliders[9][0] = SphereCollider.CreateShell(new Vector2(-2, -10), 5);
            xAttack.llxAllColliders[10][0] = SphereCollider.CreateShell(new Vector2(-2, -10), 5);
            xAttack.llxAllColliders[11][0] = null;
            xAttack.llxAllColliders[12] = null;
            // Unlike the Bishop, FrostlingBoss and Terrorweed phases, the slime phases add no
            // DynamicEnvironment layer after the standard targets.
            AddStandardEnemyTargets(xAttack);

            xAttack = new AttackPhaseLoader();
            xPhases.Add(5, xAttack);
            xAttack.xAttackStats.CopyStats(xStats1);
            xAttack.xAttackStats.v2AttackDirectionOverride = new Vector2(1, 0);
            xAttack.FillEmptyList(18, 1);
            xAttack.llxAllColliders[9][0] = SphereCollider.CreateShell(new Vector2(7, -4), 5);
            xAttack.llxAllColliders[10][0] = SphereCollider.CreateShell(new Vector2(7, -4), 5);
            xAttack.llxAllColliders[11][0] = null;
            xAttack.llxAllColliders[12] = null;
            AddStandardEnemyTargets(xAttack);

            xAttack = new AttackPhaseLoader();
            xPhases.Add(6, xAttack);
            xAttack.xAttackStats.CopyStats(xStats1);
            xAttack.xAttackStats.v2AttackDirectionOverride = new Vector2(0, 1);
            xAttack.FillEmptyList(18, 1);
            xAttack.llxAllColliders[9][0] = SphereCollider.CreateShell(new Vector2(-2, 3), 5);
            xAttack.llxAllColliders[10][0] = SphereCollider.CreateShell(new Vector2(-2, 3), 5);
            xAttack.llxAllColliders[11][0] = null;
            xAttack.llxAllColliders[12] = null;
            AddStandardEnemyTargets(xAttack);

            xAttack = new AttackPhaseLoader();
            xPhases.Add(7, xAttack);
            xAttack.xAttackStats.CopyStats(xStats1);
            xAttack.xAttackStats.v2AttackDirectionOverride = new Vector2(-1, 0);
            xAttack.FillEmptyList(18, 1);
            xAttack.llxAllColliders[9][0] = SphereCollider.CreateShell(new Vector2(-11, -4), 5);
            xAttack.llxAllColliders[10][0] = SphereCollider.CreateShell(new Vector2(-11, -4), 5);
            xAttack.llxAllColliders[11][0] = null;
            xAttack.llxAllColliders[12] = null;
            AddStandardEnemyTargets(xAttack);

            xMasterList.Add("GreenSlime", xPhases);
        }

        /// <summary>
        /// Registers two QueenBee phases, key 4 facing (1,0) and key 5 facing (-1,0). Each holds a
        /// fixed sphere of size 6 at indices 14 to 17.
        /// </summary>
        private void InitEnemyAttackPhases_QueenBee()
        {
            Dictionary<ushort, AttackPhaseLoader> xPhases = new Dictionary<ushort, AttackPhaseLoader>();
            AttackPhaseLoader xAttack;

            AttackStats xStats1 = new AttackStats();
            xStats1.fKnockBack = 25f;
            // Here the direction is set on the template itself, because the template is assigned
            // to the phase directly instead of being copied with CopyStats.
            xStats1.v2AttackDirectionOverride = new Vector2(1f, 0f);
            xStats1.fStrengthVersusShields = 0.4f;

            //------------------------------

            xAttack = new AttackPhaseLoader();
            xPhases.Add(4, xAttack);
            // The phase receives xStats1 by assignment. This is why a separate AttackStats is
            // built for key 5 instead of editing this one.
            xAttack.xAttackStats = xStats1;
            // Twenty-seven outer entries. Indices 14 to 17 hold the same sphere at (4,-5), so the
            // hit area stays in place for four positions.
            xAttack.FillEmptyList(27, 1);
            xAttack.llxAllColliders[14][0] = SphereCollider.CreateShell(new Vector2(4, -5), 6);
            xAttack.llxAllColliders[15][0] = SphereCollider.CreateShell(new Vector2(4, -5), 6);
            xAttack.llxAllColliders[16][0] = SphereCollider.CreateShell(new Vector2(4, -5), 6);
            xAttack.llxAllColliders[17][0] = SphereCollider.CreateShell(new Vector2(4, -5), 6);
            xAttack.llxAllColliders[18][0] = null;
            // Index 19, which is inside the 27 entries, gets a null inner list rather than an
            // emptied slot.
            xAttack.llxAllColliders[19] = null;
            AddStandardEnemyTargets(xAttack);

            // This builds a new object instead of changing xStats1's fields, so key 4 keeps
            // direction (1,0) and key 5 gets (-1,0).
            xStats1 = new AttackStats();
            xStats1.fKnockBack = 25;
            xStats1.v2AttackDirectionOverride = new Vector2(-1f, 0f);
            xStats1.fStrengthVersusShields = 0.4f;
            xAttack = new AttackPhaseLoader();
            xPhases.Add(5, xAttack);
            xAttack.xAttackStats = xStats1;
            xAttack.FillEmptyList(27, 1);
            // Mirror of key 4: the X offset goes from 4 to -4 and Y stays at -5.
            xAttack.llxAllColliders[14][0] = SphereCollider.CreateShell(new Vector2(-4, -5), 6);
            xAttack.llxAllColliders[15][0] = SphereCollider.CreateShell(new Vector2(-4, -5), 6);
            xAttack.llxAllColliders[16][0] = SphereCollider.CreateShell(new Vector2(-4, -5), 6);
            xAttack.llxAllColliders[17][0] = SphereCollider.CreateShell(new Vector2(-4, -5), 6);
            xAttack.llxAllColliders[18][0] = null;
            xAttack.llxAllColliders[19] = null;
            AddStandardEnemyTargets(xAttack);

            //----------------------------------------------------------

            xMasterList.Add("QueenBee", xPhases);
        }
        
        /// <summary>
        /// Registers two RegularStatue phases, keys 8 and 9, with identical colliders and layers.
        /// Both use one xStats1 object through direct assignment.
        /// </summary>
        private void InitEnemyAttackPhases_RegularStatue()
        {
            Dictionary<ushort, AttackPhaseLoader> xPhases = new Dictionary<ushort, AttackPhaseLoader>();
            AttackPhaseLoader xAttack;

            AttackStats xStats1 = new AttackStats();
            // No direction override is set on this template, so the statue phases have none,
            // unlike every other enemy here.
            xStats1.fKnockBack = 17;
            xStats1.fDamageModifier = 1f;

            //---------

            xAttack = new AttackPhaseLoader();
            xPhases.Add(8, xAttack);
            // Keys 8 and 9 both receive this same xStats1 by assignment. A later change to one
            // phase's xAttackStats fields would therefore also show up on the other.
            xAttack.xAttackStats = xStats1;

            // Only the Y component of this vector is used below. X is never read.
            Vector2 xFireBallOrigin = new Vector2(13, 28);
            xAttack.FillEmptyList(20, 1);
            // Worked example: Y is 28 - 31 = -3, so the sphere is at (0,-3) with size 12 and
            // appears only at index 13 of the 20 entries.
            xAttack.llxAllColliders[13][0] = SphereCollider.CreateShell(new Vector2(0, xFireBallOrigin.Y - 31), 12);
            AddStandardEnemyTargets(xAttack);
            xAttack.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            //---------

            xAttack = new AttackPhaseLoader();
            xPhases.Add(9, xAttack);
            // Same object as key 8, so the two phases cannot have different stats unless one of
            // them is given its own AttackStats.
            xAttack.xAttackStats = xStats1;

            // This resets the vector to the same (13,28), so key 9's sphere also lands at (0,-3).
            xFireBallOrigin = new Vector2(13, 28);
            xAttack.FillEmptyList(20, 1);
            xAttack.llxAllColliders[13][0] = SphereCollider.CreateShell(new Vector2(0, xFireBallOrigin.Y - 31), 12);
            AddStandardEnemyTargets(xAttack);
            xAttack.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            //----------------------------------------------------------

            xMasterList.Add("RegularStatue", xPhases);

        }
        #endregion
    }
}
