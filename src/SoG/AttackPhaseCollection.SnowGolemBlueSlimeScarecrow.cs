/*
 * Builds per-enemy attack phase tables, each a dictionary from a ushort key to an
 * AttackPhaseLoader that holds attack stats, hit spheres at chosen list slots and collider layers,
 * and stores each table in xMasterList under a string name. Each of the three init methods follows
 * the same order: make the stats, create a loader, add it to the table, give it stats, call
 * FillEmptyList so its collider lists exist, then set spheres and layers. The golem method builds
 * three level tables that share the same layout and differ in breaking power, knockback and sphere
 * size. The slime and scarecrow tables copy base stats into each loader and add a facing direction
 * override per key.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace SoG
{
    public partial class AttackPhaseCollection
    {
        #region Enemy-Based Init

        /// <summary>
        /// Registers three tables, IceGolemLv1 to IceGolemLv3, each with eight loaders under keys 8
        /// to 15 in two groups of four. By sphere offset, keys 8, 9, 10 and 11 face up, right, down
        /// and left (negative y is up), and keys 12 to 15 repeat that order with their own spheres.
        /// </summary>
        private void InitEnemyAttackPhases_SnowGolem()
        {
            // Keys must be unique within one table, because Dictionary.Add throws on a key that is
            // already present.
            Dictionary<ushort, AttackPhaseLoader> xSG = new Dictionary<ushort, AttackPhaseLoader>();
            AttackPhaseLoader xTemp;

            // These two locals feed every stats object built below; only iBreak changes between
            // levels (1, 2, then 4), while rDamage stays 1 in all three.
            float rDamage = 1f;
            int iBreak = 1;

            // Ice, Magical and Summon are set on every golem stats object; only knockback and
            // breaking power vary across levels.
            AttackStats xBasicStats = new AttackStats();
            xBasicStats.fKnockBack = 15;
            xBasicStats.fDamageModifier = rDamage;
            xBasicStats.iBreakingPower = iBreak;
            xBasicStats.enAttackElement = AttackStats.Element.Ice;
            xBasicStats.enAttackType = AttackStats.Type.Magical;
            xBasicStats.enAttackCategory = AttackStats.Category.Summon;

            // The loader is added to the table before it is filled, which works because the table
            // stores the loader reference and later changes show through it.
            xTemp = new AttackPhaseLoader();
            xSG.Add(8, xTemp);
            xTemp.xAttackStats = xBasicStats;
            // FillEmptyList must run before the indexed writes below; after FillEmptyList(9, 1),
            // outer indices 5 and 6 with inner index 0 are the slots used, and an index outside
            // what it creates would throw.
            xTemp.FillEmptyList(9,1);
            // The same sphere, centred 8 units above the origin with radius 9, goes into both
            // slots 5 and 6, so the hit area stays the same across both.
            xTemp.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(0f, -8f), 9f);
            xTemp.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(0f, -8f), 9f);
            // Golem loaders list Enemies and DynamicEnvironment directly, unlike the slime and
            // scarecrow, which call AddStandardEnemyTargets.
            xTemp.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xTemp.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
      
            // Right-facing entry: the centre moves to x = +8 and is lifted 2 units, mirroring key
            // 11 at x = -8.
            xTemp = new AttackPhaseLoader();
            xSG.Add(9, xTemp);
            xTemp.xAttackStats = xBasicStats;
            xTemp.FillEmptyList(9,1);
            xTemp.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(8f, -2f), 9f);
            xTemp.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(8f, -2f), 9f);
            xTemp.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xTemp.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            // Down-facing entry: the centre sits at y = +8, the opposite of key 8's -8.
            xTemp = new AttackPhaseLoader();
            xSG.Add(10, xTemp);
            xTemp.xAttackStats = xBasicStats;
            xTemp.FillEmptyList(9, 1);
            xTemp.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(0f, 8f), 9f);
            xTemp.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(0f, 8f), 9f);
            xTemp.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xTemp.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            // Left-facing entry, the mirror of key 9 across the vertical axis.
            xTemp = new AttackPhaseLoader();
            xSG.Add(11, xTemp);
            xTemp.xAttackStats = xBasicStats;
            xTemp.FillEmptyList(9, 1);
            xTemp.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(-8f, -2f), 9f);
            xTemp.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(-8f, -2f), 9f);
            xTemp.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xTemp.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            // A new stats object is built for keys 12 to 15 with the same values, so those keys
            // get their own stats rather than the one given to keys 8 to 11.
            xBasicStats = new AttackStats();
            xBasicStats.fKnockBack = 15;
            xBasicStats.fDamageModifier = rDamage;
            xBasicStats.iBreakingPower = iBreak;
            xBasicStats.enAttackElement = AttackStats.Element.Ice;
            xBasicStats.enAttackType = AttackStats.Type.Magical;
            xBasicStats.enAttackCategory = AttackStats.Category.Summon;

            // The second group uses radius 8 and a 6-unit vertical reach instead of 9 and 8, so
            // its up and down spheres are smaller and closer to the origin.
            xTemp = new AttackPhaseLoader();
            xSG.Add(12, xTemp);
            xTemp.xAttackStats = xBasicStats;
            xTemp.FillEmptyList(9,1);
            xTemp.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(0f, -6f), 8f);
            xTemp.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(0f, -6f), 8f);
            xTemp.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xTemp.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
      
            xTemp = new AttackPhaseLoader();
            xSG.Add(13, xTemp);
            xTemp.xAttackStats = xBasicStats;
            xTemp.FillEmptyList(9,1);
            xTemp.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(8f, -2f), 8f);
            xTemp.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(8f, -2f), 8f);
            xTemp.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xTemp.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            xTemp = new AttackPhaseLoader();
            xSG.Add(14, xTemp);
            xTemp.xAttackStats = xBasicStats;
            xTemp.FillEmptyList(9, 1);
            xTemp.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(0f, 6f), 8f);
            xTemp.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(0f, 6f), 8f);
            xTemp.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xTemp.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            xTemp = new AttackPhaseLoader();
            xSG.Add(15, xTemp);
            xTemp.xAttackStats = xBasicStats;
            xTemp.FillEmptyList(9, 1);
            xTemp.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(-8f, -2f), 8f);
            xTemp.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(-8f, -2f), 8f);
            xTemp.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xTemp.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);


            // The finished level 1 table is stored by reference, so xSG must not be changed after
            // this point.
            xMasterList.Add("IceGolemLv1", xSG);


            // Level 2 keeps the level 1 geometry and knockback and only raises breaking power from
            // 1 to 2.
            rDamage = 1f;
            iBreak = 2;
            // A new dictionary is required here: reusing the stored one would change the level 1
            // table and make Add(8, ...) throw on a duplicate key.
            xSG = new Dictionary<ushort, AttackPhaseLoader>();

            xBasicStats = new AttackStats();
            xBasicStats.fKnockBack = 15;
            xBasicStats.fDamageModifier = rDamage;
            xBasicStats.iBreakingPower = iBreak;
            xBasicStats.enAttackElement = AttackStats.Element.Ice;
            xBasicStats.enAttackType = AttackStats.Type.Magical;
            xBasicStats.enAttackCategory = AttackStats.Category.Summon;

            xTemp = new AttackPhaseLoader();
            xSG.Add(8, xTemp);
            xTemp.xAttackStats = xBasicStats;
            xTemp.FillEmptyList(9,1);
            xTemp.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(0f, -8f), 9f);
            xTemp.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(0f, -8f), 9f);
            xTemp.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xTemp.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
      
            xTemp = new AttackPhaseLoader();
            xSG.Add(9, xTemp);
            xTemp.xAttackStats = xBasicStats;
            xTemp.FillEmptyList(9,1);
            xTemp.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(8f, -2f), 9f);
            xTemp.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(8f, -2f), 9f);
            xTemp.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xTemp.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            xTemp = new AttackPhaseLoader();
            xSG.Add(10, xTemp);
            xTemp.xAttackStats = xBasicStats;
            xTemp.FillEmptyList(9,1);
            xTemp.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(0f, 8f), 9f);
            xTemp.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(0f, 8f), 9f);
            xTemp.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xTemp.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            xTemp = new AttackPhaseLoader();
            xSG.Add(11, xTemp);
            xTemp.xAttackStats = xBasicStats;
            xTemp.FillEmptyList(9, 1);
            xTemp.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(-8f, -2f), 9f);
            xTemp.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(-8f, -2f), 9f);
            xTemp.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xTemp.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            // Fresh stats for keys 12 to 15 at level 2, again with breaking power 2.
            xBasicStats = new AttackStats();
            xBasicStats.fKnockBack = 15;
            xBasicStats.fDamageModifier = rDamage;
            xBasicStats.iBreakingPower = iBreak;
            xBasicStats.enAttackElement = AttackStats.Element.Ice;
            xBasicStats.enAttackType = AttackStats.Type.Magical;
            xBasicStats.enAttackCategory = AttackStats.Category.Summon;

            xTemp = new AttackPhaseLoader();
            xSG.Add(12, xTemp);
            xTemp.xAttackStats = xBasicStats;
            xTemp.FillEmptyList(9,1);
            xTemp.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(0f, -6f), 8f);
            xTemp.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(0f, -6f), 8f);
            xTemp.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xTemp.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
      
            xTemp = new AttackPhaseLoader();
            xSG.Add(13, xTemp);
            xTemp.xAttackStats = xBasicStats;
            xTemp.FillEmptyList(9,1);
            xTemp.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(8f, -2f), 8f);
            xTemp.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(8f, -2f), 8f);
            xTemp.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xTemp.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            xTemp = new AttackPhaseLoader();
            xSG.Add(14, xTemp);
            xTemp.xAttackStats = xBasicStats;
            xTemp.FillEmptyList(9, 1);
            xTemp.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(0f, 6f), 8f);
            xTemp.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(0f, 6f), 8f);
            xTemp.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xTemp.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            xTemp = new AttackPhaseLoader();
            xSG.Add(15, xTemp);
            xTemp.xAttackStats = xBasicStats;
            xTemp.FillEmptyList(9, 1);
            xTemp.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(-8f, -2f), 8f);
            xTemp.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(-8f, -2f), 8f);
            xTemp.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xTemp.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);


            // Stores level 2 under its own name, with eight keys like level 1.
            xMasterList.Add("IceGolemLv2", xSG);




            // Level 3 raises breaking power to 4 and also changes the sphere sizes and offsets
            // below.
            rDamage = 1f;
            iBreak = 4;
            xSG = new Dictionary<ushort, AttackPhaseLoader>();

            xBasicStats = new AttackStats();
            // Only keys 8 to 11 at level 3 use knockback 20; the second group below goes back to
            // 15.
            xBasicStats.fKnockBack = 20;
            xBasicStats.fDamageModifier = rDamage;
            xBasicStats.iBreakingPower = iBreak;
            xBasicStats.enAttackElement = AttackStats.Element.Ice;
            xBasicStats.enAttackType = AttackStats.Type.Magical;
            xBasicStats.enAttackCategory = AttackStats.Category.Summon;

            xTemp = new AttackPhaseLoader();
            xSG.Add(8, xTemp);
            xTemp.xAttackStats = xBasicStats;
            xTemp.FillEmptyList(9, 1);
            // Level 3 spheres have radius 15 and reach 12 units out, against 9 and 8 at the lower
            // levels; the up and down centres shift 2 units along x.
            xTemp.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(2f, -12f), 15f);
            xTemp.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(2f, -12f), 15f);
            xTemp.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xTemp.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            xTemp = new AttackPhaseLoader();
            xSG.Add(9, xTemp);
            xTemp.xAttackStats = xBasicStats;
            xTemp.FillEmptyList(9,1);
            xTemp.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(12f, -2f), 15f);
            xTemp.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(12f, -2f), 15f);
            xTemp.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xTemp.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            xTemp = new AttackPhaseLoader();
            xSG.Add(10, xTemp);
            xTemp.xAttackStats = xBasicStats;
            xTemp.FillEmptyList(9,1);
            xTemp.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(2f, 12f), 15f);
            xTemp.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(2f, 12f), 15f);
            xTemp.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xTemp.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            xTemp = new AttackPhaseLoader();
            xSG.Add(11, xTemp);
            xTemp.xAttackStats = xBasicStats;
            xTemp.FillEmptyList(9, 1);
            xTemp.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(-12f, -2f), 15f);
            xTemp.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(-12f, -2f), 15f);
            xTemp.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xTemp.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            // The second level 3 group keeps breaking power 4 but knockback 15.
            xBasicStats = new AttackStats();
            xBasicStats.fKnockBack = 15;
            xBasicStats.fDamageModifier = rDamage;
            xBasicStats.iBreakingPower = iBreak;
            xBasicStats.enAttackElement = AttackStats.Element.Ice;
            xBasicStats.enAttackType = AttackStats.Type.Magical;
            xBasicStats.enAttackCategory = AttackStats.Category.Summon;

            xTemp = new AttackPhaseLoader();
            xSG.Add(12, xTemp);
            xTemp.xAttackStats = xBasicStats;
            xTemp.FillEmptyList(9,1);
            // Keys 12 and 14 shift x to -2 where keys 8 and 10 use +2, so the two groups' up and
            // down spheres mirror each other across the vertical axis.
            xTemp.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(-2f, -12f), 15f);
            xTemp.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(-2f, -12f), 15f);
            xTemp.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xTemp.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
      
            xTemp = new AttackPhaseLoader();
            xSG.Add(13, xTemp);
            xTemp.xAttackStats = xBasicStats;
            xTemp.FillEmptyList(9,1);
            xTemp.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(12f, -2f), 15f);
            xTemp.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(12f, -2f), 15f);
            xTemp.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xTemp.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            xTemp = new AttackPhaseLoader();
            xSG.Add(14, xTemp);
            xTemp.xAttackStats = xBasicStats;
            xTemp.FillEmptyList(9,1);
            xTemp.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(-2f, 12f), 15f);
            xTemp.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(-2f, 12f), 15f);
            xTemp.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xTemp.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            xTemp = new AttackPhaseLoader();
            xSG.Add(15, xTemp);
            xTemp.xAttackStats = xBasicStats;
            xTemp.FillEmptyList(9, 1);
            xTemp.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(-12f, -2f), 15f);
            xTemp.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(-12f, -2f), 15f);
            xTemp.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xTemp.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);


            // Third and last golem table; after this call the method's locals are no longer used.
            xMasterList.Add("IceGolemLv3", xSG);
        }


        /// <summary>
        /// Registers one table, BlueSlime, with keys 4 to 7 facing up, right, down and left, as set
        /// by each direction override.
        /// </summary>
        private void InitEnemyAttackPhases_BlueSlime()
        {
            Dictionary<ushort, AttackPhaseLoader> xBSStats = new Dictionary<ushort, AttackPhaseLoader>();
            AttackPhaseLoader xTemp;

            // Only knockback is set here; every other stat stays as a new AttackStats holds it,
            // and CopyStats carries these values into each loader.
            AttackStats xBasicStats = new AttackStats();
            xBasicStats.fKnockBack = 15;

            // The slime uses keys 4 to 7, not 8 to 15, so its keys are separate from the golem's.
            xTemp = new AttackPhaseLoader();
            xBSStats.Add(4, xTemp);
            // Copying into the loader's own xAttackStats lets the next line give each key its own
            // direction override while sharing the base values.
            xTemp.xAttackStats.CopyStats(xBasicStats);
            // The override is a unit vector, here (0, -1) for up; the other keys use (1, 0), (0,
            // 1) and (-1, 0).
            xTemp.xAttackStats.v2AttackDirectionOverride = new Vector2(0, -1);
            xTemp.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            // Layers are added before FillEmptyList here and after it for the golem; the order of
            // these two calls does not matter, because neither depends on the other.
            xTemp.FillEmptyList(18, 1);
            // Slot 10 is the only one given a sphere: radius 7, centred 17 units up and 2 to the
            // left.
            xTemp.llxAllColliders[10][0] = SphereCollider.CreateShell(new Vector2(-2, -17), 7f);
            // Slot 11 keeps its list but its single entry is set to null.
            xTemp.llxAllColliders[11][0] = null;
            // Slot 12 loses the whole inner list, not just its entry, so the outer list holds a
            // null at index 12 while indices 11 and 13 hold lists.
            xTemp.llxAllColliders[12] = null;
            // Target layers come from this shared helper, and DynamicEnvironment is added on top
            // of them.
            AddStandardEnemyTargets(xTemp);

            xTemp = new AttackPhaseLoader();
            xBSStats.Add(5, xTemp);
            xTemp.xAttackStats.CopyStats(xBasicStats);
            xTemp.xAttackStats.v2AttackDirectionOverride = new Vector2(1, 0);
            xTemp.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xTemp.FillEmptyList(18, 1);
            // Right-facing sphere at (15, -4); the left one at key 7 sits at (-18, -4), so the two
            // are 15 and 18 units from the origin, not an exact mirror.
            xTemp.llxAllColliders[10][0] = SphereCollider.CreateShell(new Vector2(15, -4), 7f);
            xTemp.llxAllColliders[11][0] = null;
            xTemp.llxAllColliders[12] = null;
            AddStandardEnemyTargets(xTemp);

            xTemp = new AttackPhaseLoader();
            xBSStats.Add(6, xTemp);
            xTemp.xAttackStats.CopyStats(xBasicStats);
            xTemp.xAttackStats.v2AttackDirectionOverride = new Vector2(0, 1);
            xTemp.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xTemp.FillEmptyList(18, 1);
            // Down-facing sphere at (-2, 15), keeping the same -2 x shift as the up sphere at (-2,
            // -17).
            xTemp.llxAllColliders[10][0] = SphereCollider.CreateShell(new Vector2(-2, 15), 7f);
            xTemp.llxAllColliders[11][0] = null;
            xTemp.llxAllColliders[12] = null;
            AddStandardEnemyTargets(xTemp);

            xTemp = new AttackPhaseLoader();
            xBSStats.Add(7, xTemp);
            xTemp.xAttackStats.CopyStats(xBasicStats);
            xTemp.xAttackStats.v2AttackDirectionOverride = new Vector2(-1, 0);
            xTemp.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xTemp.FillEmptyList(18, 1);
            // Left-facing sphere; slots 11 and 12 are cleared the same way as for the other three
            // keys.
            xTemp.llxAllColliders[10][0] = SphereCollider.CreateShell(new Vector2(-18, -4), 7f);
            xTemp.llxAllColliders[11][0] = null;
            xTemp.llxAllColliders[12] = null;
            AddStandardEnemyTargets(xTemp);



            // Stores the four-entry slime table.
            xMasterList.Add("BlueSlime", xBSStats);
        }
        /// <summary>
        /// Registers one table, Scarecrow, with keys 8 to 11 (marked up, right, down, left), each
        /// giving two spheres in slot 11 and one in slot 12.
        /// </summary>
        private void InitEnemyAttackPhases_Scarecrow()
        {
            Dictionary<ushort, AttackPhaseLoader> theXdict = new Dictionary<ushort, AttackPhaseLoader>();
            AttackPhaseLoader xTemp;

            AttackStats xBasicStats = new AttackStats();
            // Knockback 17 and breaking power 3 apply to all four keys, and bKnockBackOwner is
            // turned off; element, type and category stay as a new AttackStats holds them.
            xBasicStats.fKnockBack = 17;
            xBasicStats.bKnockBackOwner = false;
            xBasicStats.iBreakingPower = 3;

            //up
            xTemp = new AttackPhaseLoader();
            theXdict.Add(8, xTemp);
            xTemp.xAttackStats.CopyStats(xBasicStats);
            xTemp.xAttackStats.v2AttackDirectionOverride = new Vector2(0, -1);
            // Each sphere centre is a point minus v2Offset, which makes it relative to that
            // anchor: here (16, 34) - (25, 45) = (-9, -11).
            Vector2 v2Offset = new Vector2(25, 45);
            // Two inner entries per slot are needed because slot 11 holds two spheres; slot 12
            // uses only index 0, so index 1 stays as FillEmptyList left it.
            xTemp.FillEmptyList(16, 2);
            // The up pair lands at (-9, -11) and (12, -11), side by side above the origin, with
            // radius 15 (an int passed as the radius).
            xTemp.llxAllColliders[11][0] = SphereCollider.CreateShell(-v2Offset + new Vector2(16, 34), 15);
            xTemp.llxAllColliders[11][1] = SphereCollider.CreateShell(-v2Offset + new Vector2(37, 34), 15);
            // The third up sphere lands at (1, -16), further out than the pair in slot 11.
            xTemp.llxAllColliders[12][0] = SphereCollider.CreateShell(-v2Offset + new Vector2(26, 29), 15);
            AddStandardEnemyTargets(xTemp);
            xTemp.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            //right
            xTemp = new AttackPhaseLoader();
            theXdict.Add(9, xTemp);
            xTemp.xAttackStats.CopyStats(xBasicStats);
            xTemp.xAttackStats.v2AttackDirectionOverride = new Vector2(1, 0);
            // The anchor changes with each direction, so only the differences matter: (38, 42) -
            // (23, 45) gives (15, -3).
            v2Offset = new Vector2(23, 45);
            xTemp.FillEmptyList(16, 2);
            xTemp.llxAllColliders[11][0] = SphereCollider.CreateShell(-v2Offset + new Vector2(38, 42), 15);
            // (38, 35) - (23, 45) = (15, -10), stacking this sphere above the first right sphere
            // at x = 15.
            xTemp.llxAllColliders[11][1] = SphereCollider.CreateShell(-v2Offset + new Vector2(38, 35), 15);
            // (45, 43) - (23, 45) = (22, -2), the furthest right sphere.
            xTemp.llxAllColliders[12][0] = SphereCollider.CreateShell(-v2Offset + new Vector2(45, 43), 15);
            AddStandardEnemyTargets(xTemp);
            xTemp.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            //down
            xTemp = new AttackPhaseLoader();
            theXdict.Add(10, xTemp);
            xTemp.xAttackStats.CopyStats(xBasicStats);
            xTemp.xAttackStats.v2AttackDirectionOverride = new Vector2(0, 1);
            // Down anchor (26, 44) puts the pair at (-10, 12) and (11, 12) and the slot 12 sphere
            // at (0, 17), below the origin.
            v2Offset = new Vector2(26, 44);
            xTemp.FillEmptyList(16,2);
            xTemp.llxAllColliders[11][0] = SphereCollider.CreateShell(-v2Offset + new Vector2(16, 56), 15);
            xTemp.llxAllColliders[11][1] = SphereCollider.CreateShell(-v2Offset + new Vector2(37, 56), 15);
            xTemp.llxAllColliders[12][0] = SphereCollider.CreateShell(-v2Offset + new Vector2(26, 61), 15);
            AddStandardEnemyTargets(xTemp);
            xTemp.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            //left
            xTemp = new AttackPhaseLoader();
            theXdict.Add(11, xTemp);
            xTemp.xAttackStats.CopyStats(xBasicStats);
            xTemp.xAttackStats.v2AttackDirectionOverride = new Vector2(-1, 0);
            // Left anchor (37, 45) gives (-15, -3), (-15, -10) and (-22, -2), the exact mirror of
            // the right entries across x = 0.
            v2Offset = new Vector2(37, 45);
            xTemp.FillEmptyList(16, 2);
            xTemp.llxAllColliders[11][0] = SphereCollider.CreateShell(-v2Offset + new Vector2(22, 42), 15);
            xTemp.llxAllColliders[11][1] = SphereCollider.CreateShell(-v2Offset + new Vector2(22, 35), 15);
            xTemp.llxAllColliders[12][0] = SphereCollider.CreateShell(-v2Offset + new Vector2(15, 43), 15);
            AddStandardEnemyTargets(xTemp);
            // DynamicEnvironment is added after the shared target layers for each key, the reverse
            // of the slime's order.
            xTemp.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            // Stores the four-entry scarecrow table, the last one this file adds.
            xMasterList.Add("Scarecrow", theXdict);
        }

        #endregion

    }
}
