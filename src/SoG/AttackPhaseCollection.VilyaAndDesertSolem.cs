/*
 * Builds the attack-phase tables for seven enemy types and registers each table in xMasterList
 * under a string key. Each Init method fills a fresh Dictionary that maps a ushort key to an
 * AttackPhaseLoader. Every loader follows the same steps: it takes attack stats from a template,
 * sometimes sets a fixed direction, sizes its collider grid with FillEmptyList, puts sphere shells
 * into chosen frame and slot cells, clears some entries to null, and then adds target layers. The
 * methods share no state except xMasterList, so each table is complete before it is registered.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SoG
{
    public partial class AttackPhaseCollection
    {
        /// <summary>
        /// Builds the "VilyaFirst" table. Keys 24–27 are one attack in four directions, each with
        /// up to two 15-radius spheres in frames 0 and 1. Key 42 is a 30-frame attack whose single
        /// 24-radius sphere changes position in each of frames 10 to 17.
        /// </summary>
        private void InitEnemyAttackPhases_Vilya()
        {
            // Dictionary.Add throws ArgumentException on a duplicate key, so each ushort key may
            // appear only once in this method.
            Dictionary<ushort, AttackPhaseLoader> ret = new Dictionary<ushort, AttackPhaseLoader>();
            AttackPhaseLoader temp;
            // This template holds the stats shared by all five loaders. Keys 24–27 copy it with
            // CopyStats, and key 42 is assigned it directly.
            AttackStats tempAttackStats = new AttackStats();

            // Knockback 20 with 15% armor penetration. Shield redistribution of knockback is
            // switched off through the bool field, while the Desert Solem table below uses the
            // enum field for this.
            tempAttackStats.fKnockBack = 20;
            tempAttackStats.bKnockbackShieldRedistribution = false;
            tempAttackStats.fArmorPenetration = 0.15f;

            temp = new AttackPhaseLoader();
            ret.Add(24, temp);
            // Stats are copied first and the direction is set afterwards, so the direction set for
            // each loader is the last value written.
            temp.xAttackStats.CopyStats(tempAttackStats);

            // Collider centres are written as points in sprite space, and this reference point is
            // subtracted from them. For key 24, frame 0: (40+11, 0+25) − (30, 33) = (21, −8).
            Vector2 vPosReference = new Vector2(30, 33);

            // The four directional keys use the axis vectors in this order: 24 (0,−1), 25 (1,0),
            // 26 (0,1), 27 (−1,0).
            temp.xAttackStats.v2AttackDirectionOverride = new Vector2(0, -1);
            
            // Every index used below stays inside this shape: frames 0–9 and slots 0–1. Frames
            // that are never assigned keep whatever FillEmptyList put there.
            temp.FillEmptyList(10, 2);
            temp.llxAllColliders[0][0] = (SphereCollider.CreateShell(new Vector2(40 + 11, 0 + 25) - vPosReference, 15f));
            temp.llxAllColliders[1][0] = (SphereCollider.CreateShell(new Vector2(24 + 11, 0 + 18) - vPosReference, 15f));
            // Frame 1 has two spheres at once, one in each slot, so the hit area covers two points
            // of the swing.
            temp.llxAllColliders[1][1] = (SphereCollider.CreateShell(new Vector2(13 + 4, 0 + 19) - vPosReference, 15f));
            temp.llxAllColliders[4] = null;  // vilya is just starting his spin attack, deactivate for right now
            AddStandardEnemyTargets(temp);
            
            temp = new AttackPhaseLoader();
            ret.Add(25, temp);
            temp.xAttackStats.CopyStats(tempAttackStats);

            temp.xAttackStats.v2AttackDirectionOverride = new Vector2(1, 0);

            // Each direction has its own reference point. For key 25, frame 0: (23+11, 36) − (27,
            // 36) = (7, 0).
            vPosReference = new Vector2(27, 36);
            temp.FillEmptyList(10, 2);
            temp.llxAllColliders[0][0] = (SphereCollider.CreateShell(new Vector2(23 + 11, 0 + 36) - vPosReference, 15f));
            temp.llxAllColliders[1][0] = (SphereCollider.CreateShell(new Vector2(36 + 10, 0 + 33) - vPosReference, 15f));
            temp.llxAllColliders[1][1] = (SphereCollider.CreateShell(new Vector2(32 + 11, 0 + 28) - vPosReference, 15f));
            temp.llxAllColliders[4] = null;  // vilya is just starting his spin attack, deactivate for right now
            AddStandardEnemyTargets(temp);

            temp = new AttackPhaseLoader();
            ret.Add(26, temp);
            temp.xAttackStats.CopyStats(tempAttackStats);

            temp.xAttackStats.v2AttackDirectionOverride = new Vector2(0, 1);

            // For key 26, frame 0: (13+4, 26) − (30, 30) = (−13, −4).
            vPosReference = new Vector2(30, 30);
            temp.FillEmptyList(10, 2);
            temp.llxAllColliders[0][0] = (SphereCollider.CreateShell(new Vector2(13 + 4, 0 + 26) - vPosReference, 15f));
            temp.llxAllColliders[1][0] = (SphereCollider.CreateShell(new Vector2(24 + 4, 0 + 35) - vPosReference, 15f));
            temp.llxAllColliders[1][1] = (SphereCollider.CreateShell(new Vector2(38 + 4, 0 + 30) - vPosReference, 15f));
            // This direction nulls entry 3, while keys 24, 25 and 27 null entry 4.
            temp.llxAllColliders[3] = null;  // vilya is just starting his spin attack, deactivate for right now
            AddStandardEnemyTargets(temp);

            temp = new AttackPhaseLoader();
            ret.Add(27, temp);
            temp.xAttackStats.CopyStats(tempAttackStats);

            // Here the reference point is set before the direction override. The two assignments
            // don't depend on each other, so their order does not matter. For key 27, frame 0:
            // (13+11, 36) − (29, 36) = (−5, 0).
            vPosReference = new Vector2(29, 36);
            temp.xAttackStats.v2AttackDirectionOverride = new Vector2(-1, 0);
            temp.FillEmptyList(10, 2);
            temp.llxAllColliders[0][0] = (SphereCollider.CreateShell(new Vector2(13 + 11, 0 + 36) - vPosReference, 15f));
            temp.llxAllColliders[1][0] = (SphereCollider.CreateShell(new Vector2(1 + 11, 0 + 33) - vPosReference, 15f));
            temp.llxAllColliders[1][1] = (SphereCollider.CreateShell(new Vector2(4 + 10, 0 + 28) - vPosReference, 15f));
            temp.llxAllColliders[4] = null;  // vilya is just starting his spin attack, deactivate for right now
            AddStandardEnemyTargets(temp);

            temp = new AttackPhaseLoader();
            ret.Add(42, temp);
            // Key 42 takes the template by plain assignment, not CopyStats, and sets no direction
            // override, unlike keys 24–27.
            temp.xAttackStats = tempAttackStats;

            vPosReference = new Vector2(33, 41);
            // Thirty frames with one slot each. Only frames 10–17 get a sphere, each at a new
            // position. For example, frame 10: (20, 44) − (33, 41) = (−13, 3).
            temp.FillEmptyList(30, 1);
            temp.llxAllColliders[10][0] = (SphereCollider.CreateShell(new Vector2(20, 44) - vPosReference, 24));
            temp.llxAllColliders[11][0] = (SphereCollider.CreateShell(new Vector2(39, 44) - vPosReference, 24));
            temp.llxAllColliders[12][0] = (SphereCollider.CreateShell(new Vector2(49, 32) - vPosReference, 24));
            temp.llxAllColliders[13][0] = (SphereCollider.CreateShell(new Vector2(41, 27) - vPosReference, 24));
            temp.llxAllColliders[14][0] = (SphereCollider.CreateShell(new Vector2(23, 25) - vPosReference, 24));
            temp.llxAllColliders[15][0] = (SphereCollider.CreateShell(new Vector2(15, 35) - vPosReference, 24));
            temp.llxAllColliders[16][0] = (SphereCollider.CreateShell(new Vector2(17, 48) - vPosReference, 24));
            temp.llxAllColliders[17][0] = (SphereCollider.CreateShell(new Vector2(40, 49) - vPosReference, 24));
            AddStandardEnemyTargets(temp);

            // The table is reachable only through this string key.
            xMasterList.Add("VilyaFirst", ret);
        }

        /// <summary>
        /// Builds the "MimicA" table: four directional keys 4–7, each with one 15-radius sphere in
        /// frame 5 of an 8-frame list. DynamicEnvironment is added to the target layers.
        /// </summary>
        private void InitEnemyAttackPhases_MimicA()
        {
            Dictionary<ushort, AttackPhaseLoader> ret = new Dictionary<ushort, AttackPhaseLoader>();
            AttackPhaseLoader temp;
            AttackStats tempAttackStats = new AttackStats();
            // Knockback 30 is the only stat changed from a default AttackStats.
            tempAttackStats.fKnockBack = 30;

            temp = new AttackPhaseLoader();
            ret.Add(4, temp);
            temp.xAttackStats.CopyStats(tempAttackStats);

            temp.xAttackStats.v2AttackDirectionOverride = new Vector2(0, -1);
            // The pivot is negated and then added to the sprite point, which gives the same result
            // as subtracting it. For key 4: (13, 19) − (13, 28) = (0, −9).
            Vector2 vPivot = new Vector2(13, 28);
            temp.FillEmptyList(8, 1);
            temp.llxAllColliders[5][0] = (SphereCollider.CreateShell(-vPivot + new Vector2(13, 19), 15f));
            AddStandardEnemyTargets(temp);
            // This layer is added after AddStandardEnemyTargets, so it is added to whatever layers
            // that call set up.
            temp.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            temp = new AttackPhaseLoader();
            ret.Add(5, temp);
            temp.xAttackStats.CopyStats(tempAttackStats);

            temp.xAttackStats.v2AttackDirectionOverride = new Vector2(1, 0);
            // For key 5: (30, 25) − (13, 30) = (17, −5).
            vPivot = new Vector2(13, 30);
            temp.FillEmptyList(8, 1);
            temp.llxAllColliders[5][0] = (SphereCollider.CreateShell(-vPivot + new Vector2(30, 25), 15f));
            AddStandardEnemyTargets(temp);
            temp.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            temp = new AttackPhaseLoader();
            ret.Add(6, temp);
            temp.xAttackStats.CopyStats(tempAttackStats);

            temp.xAttackStats.v2AttackDirectionOverride = new Vector2(0, 1);
            vPivot = new Vector2(13, 28);
            temp.FillEmptyList(8, 1);
            // For key 6: (13, 32) − (13, 28) = (0, 4).
            temp.llxAllColliders[5][0] = (SphereCollider.CreateShell(-vPivot + new Vector2(13, 32), 15f));
            AddStandardEnemyTargets(temp);
            temp.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            temp = new AttackPhaseLoader();
            ret.Add(7, temp);
            temp.xAttackStats.CopyStats(tempAttackStats);

            temp.xAttackStats.v2AttackDirectionOverride = new Vector2(-1, 0);
            // The pivot x is 14 here, not 13. For key 7: (0, 25) − (14, 30) = (−14, −5).
            vPivot = new Vector2(14, 30);
            temp.FillEmptyList(8, 1);
            temp.llxAllColliders[5][0] = (SphereCollider.CreateShell(-vPivot + new Vector2(0, 25), 15f));
            AddStandardEnemyTargets(temp);
            temp.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            // Registered as "MimicA".
            xMasterList.Add("MimicA", ret);
        }

        /// <summary>
        /// Builds the "Rabbi" table: keys 8–11, one per direction. Each has an 8-radius sphere held
        /// at a fixed offset through frames 9–11 of a 15-frame list.
        /// </summary>
        private void InitEnemyAttackPhases_Rabbi()
        {
            Dictionary<ushort, AttackPhaseLoader> ret = new Dictionary<ushort, AttackPhaseLoader>();
            AttackPhaseLoader temp;
            AttackStats tempAttackStats = new AttackStats();

            // All four loaders get knockback 17 through CopyStats.
            tempAttackStats.fKnockBack = 17f;

            temp = new AttackPhaseLoader();
            ret.Add(8, temp);
            temp.xAttackStats.CopyStats(tempAttackStats);
            temp.xAttackStats.v2AttackDirectionOverride = new Vector2(0, -1);
            temp.FillEmptyList(15, 1);
            // The offsets here are written directly relative to the entity, with no reference
            // point. The same sphere is repeated in three frames so the hit stays active across
            // them.
            temp.llxAllColliders[9][0] = (SphereCollider.CreateShell(new Vector2(0, -9), 8f));
            temp.llxAllColliders[10][0] = (SphereCollider.CreateShell(new Vector2(0, -9), 8f));
            temp.llxAllColliders[11][0] = (SphereCollider.CreateShell(new Vector2(0, -9), 8f));
            // Two different clears: [12][0] = null empties only slot 0 of frame 12, while [13] =
            // null replaces frame 13's whole entry.
            temp.llxAllColliders[12][0] = null;
            temp.llxAllColliders[13] = null;
            AddStandardEnemyTargets(temp);

            temp = new AttackPhaseLoader();
            ret.Add(9, temp);
            temp.xAttackStats.CopyStats(tempAttackStats);
            temp.xAttackStats.v2AttackDirectionOverride = new Vector2(1, 0f);
            temp.FillEmptyList(15, 1);
            // The right-facing offset is (4, −4), and key 11 mirrors it as (−4, −4).
            temp.llxAllColliders[9][0] = (SphereCollider.CreateShell(new Vector2(4, -4), 8f));
            temp.llxAllColliders[10][0] = (SphereCollider.CreateShell(new Vector2(4, -4), 8f));
            temp.llxAllColliders[11][0] = (SphereCollider.CreateShell(new Vector2(4, -4), 8f));
            temp.llxAllColliders[12][0] = null;
            temp.llxAllColliders[13] = null;
            AddStandardEnemyTargets(temp);

            temp = new AttackPhaseLoader();
            ret.Add(10, temp);
            temp.xAttackStats.CopyStats(tempAttackStats);
            temp.xAttackStats.v2AttackDirectionOverride = new Vector2(0, 1);
            temp.FillEmptyList(15, 1);
            // The down-facing sphere sits at (0, −2), closer to the centre than the up-facing (0,
            // −9).
            temp.llxAllColliders[9][0] = (SphereCollider.CreateShell(new Vector2(0, -2), 8f));
            temp.llxAllColliders[10][0] = (SphereCollider.CreateShell(new Vector2(0, -2), 8f));
            temp.llxAllColliders[11][0] = (SphereCollider.CreateShell(new Vector2(0, -2), 8f));
            temp.llxAllColliders[12][0] = null;
            temp.llxAllColliders[13] = null;
            AddStandardEnemyTargets(temp);

            temp = new AttackPhaseLoader();
            ret.Add(11, temp);
            temp.xAttackStats.CopyStats(tempAttackStats);
            temp.xAttackStats.v2AttackDirectionOverride = new Vector2(-1, 0);
            temp.FillEmptyList(15, 1);
            temp.llxAllColliders[9][0] = (SphereCollider.CreateShell(new Vector2(-4, -4), 8f));
            temp.llxAllColliders[10][0] = (SphereCollider.CreateShell(new Vector2(-4, -4), 8f));
            temp.llxAllColliders[11][0] = (SphereCollider.CreateShell(new Vector2(-4, -4), 8f));
            temp.llxAllColliders[12][0] = null;
            temp.llxAllColliders[13] = null;
            AddStandardEnemyTargets(temp);

            // Registered as "Rabbi".
            xMasterList.Add("Rabbi", ret);
        }

        /// <summary>
        /// Builds the "Bee" table with only two keys: 4 faces (1, 0) and 5 faces (−1, 0). Each has
        /// a 6-radius sphere in frames 14–17 of a 27-frame list.
        /// </summary>
        private void InitEnemyAttackPhases_Bee()
        {
            Dictionary<ushort, AttackPhaseLoader> temp = new Dictionary<ushort, AttackPhaseLoader>();
            AttackPhaseLoader temp0;
            AttackStats attackStats = new AttackStats();
            attackStats.fKnockBack = 17f;
            // Here the direction is set on the template itself, before it is handed over by
            // assignment, not on the loader after a copy.
            attackStats.v2AttackDirectionOverride = new Vector2(1, 0f);
            // Strength against shields is 0.25, a field the other tables in this method group
            // leave at its default.
            attackStats.fStrengthVersusShields = 0.25f;

            temp0 = new AttackPhaseLoader();
            temp.Add(4, temp0);
            temp0.xAttackStats = attackStats;
            temp0.FillEmptyList(27, 1);
            temp0.llxAllColliders[14][0] = (SphereCollider.CreateShell(new Vector2(4, -5), 6f));
            temp0.llxAllColliders[15][0] = (SphereCollider.CreateShell(new Vector2(4, -5), 6f));
            temp0.llxAllColliders[16][0] = (SphereCollider.CreateShell(new Vector2(4, -5), 6f));
            temp0.llxAllColliders[17][0] = (SphereCollider.CreateShell(new Vector2(4, -5), 6f));
            // Frame 18 has slot 0 cleared and frame 19 has its whole entry cleared, the same
            // pattern as the Rabbi table.
            temp0.llxAllColliders[18][0] = null;
            temp0.llxAllColliders[19] = null;
            AddStandardEnemyTargets(temp0);

            // A fresh template is built for key 5 rather than editing the one used for key 4, so
            // key 4 keeps its (1, 0) direction.
            attackStats = new AttackStats();
            attackStats.fKnockBack = 17f;
            attackStats.v2AttackDirectionOverride = new Vector2(-1, 0f);
            attackStats.fStrengthVersusShields = 0.25f;

            temp0 = new AttackPhaseLoader();
            temp.Add(5, temp0);
            temp0.xAttackStats = attackStats;
            temp0.FillEmptyList(27, 1);
            // This mirrors key 4's offset on the x axis: (−4, −5) against (4, −5).
            temp0.llxAllColliders[14][0] = (SphereCollider.CreateShell(new Vector2(-4, -5), 6f));
            temp0.llxAllColliders[15][0] = (SphereCollider.CreateShell(new Vector2(-4, -5), 6f));
            temp0.llxAllColliders[16][0] = (SphereCollider.CreateShell(new Vector2(-4, -5), 6f));
            temp0.llxAllColliders[17][0] = (SphereCollider.CreateShell(new Vector2(-4, -5), 6f));
            temp0.llxAllColliders[18][0] = null;
            temp0.llxAllColliders[19] = null;
            AddStandardEnemyTargets(temp0);

            // Registered as "Bee".
            xMasterList.Add("Bee", temp);
        }

        /// <summary>
        /// Builds the "LivingSkull" table. It uses the same layout, pivots and frame as MimicA, but
        /// with knockback 17, 8-radius spheres and different sprite points.
        /// </summary>
        private void InitEnemyAttackPhases_LivingSkull()
        {
            Dictionary<ushort, AttackPhaseLoader> temp = new Dictionary<ushort, AttackPhaseLoader>();
            AttackPhaseLoader temp0;
            AttackStats attackStats = new AttackStats();
            attackStats.fKnockBack = 17f;

            temp0 = new AttackPhaseLoader();
            temp.Add(4, temp0);
            temp0.xAttackStats.CopyStats(attackStats);
            temp0.xAttackStats.v2AttackDirectionOverride = new Vector2(0, -1);
            Vector2 vPivot = new Vector2(13, 28);
            temp0.FillEmptyList(8, 1);
            // (13, 19) − (13, 28) = (0, −9).
            temp0.llxAllColliders[5][0] = (SphereCollider.CreateShell(-vPivot + new Vector2(13, 19), 8f));
            AddStandardEnemyTargets(temp0);
            temp0.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            temp0 = new AttackPhaseLoader();
            temp.Add(5, temp0);
            temp0.xAttackStats.CopyStats(attackStats);
            temp0.xAttackStats.v2AttackDirectionOverride = new Vector2(1, 0);
            vPivot = new Vector2(13, 30);
            temp0.FillEmptyList(8, 1);
            // (22, 25) − (13, 30) = (9, −5).
            temp0.llxAllColliders[5][0] = (SphereCollider.CreateShell(-vPivot + new Vector2(22, 25), 8f));
            AddStandardEnemyTargets(temp0);
            temp0.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            temp0 = new AttackPhaseLoader();
            temp.Add(6, temp0);
            temp0.xAttackStats.CopyStats(attackStats);
            temp0.xAttackStats.v2AttackDirectionOverride = new Vector2(0, 1);
            vPivot = new Vector2(13, 28);
            temp0.FillEmptyList(8, 1);
            // (13, 26) − (13, 28) = (0, −2).
            temp0.llxAllColliders[5][0] = (SphereCollider.CreateShell(-vPivot + new Vector2(13, 26), 8f));
            AddStandardEnemyTargets(temp0);
            temp0.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            temp0 = new AttackPhaseLoader();
            temp.Add(7, temp0);
            temp0.xAttackStats.CopyStats(attackStats);
            temp0.xAttackStats.v2AttackDirectionOverride = new Vector2(-1, 0);
            vPivot = new Vector2(14, 30);
            temp0.FillEmptyList(8, 1);
            // (8, 25) − (14, 30) = (−6, −5).
            temp0.llxAllColliders[5][0] = (SphereCollider.CreateShell(-vPivot + new Vector2(8, 25), 8f));
            AddStandardEnemyTargets(temp0);
            temp0.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            // Registered as "LivingSkull".
            xMasterList.Add("LivingSkull", temp);
        }

        /// <summary>
        /// Builds the table registered as "Solem". It has six keys that come in three identical
        /// right/left pairs: 4/5, 8/9 and 110/111. Each gives frames 7–9 two spheres side by side,
        /// with radius 23 and radius 20.
        /// </summary>
        private void InitEnemyAttackPhases_DesertSolem()
        {
            Dictionary<ushort, AttackPhaseLoader> temp = new Dictionary<ushort, AttackPhaseLoader>();
            AttackPhaseLoader temp0;
            AttackStats attackStats = new AttackStats();
            // The knockback is heavy: 50 normally, or 20 on a perfect guard. Breaking power is 5.
            attackStats.fKnockBack = 50;
            attackStats.fKnockBackOnPerfectGuard = 20;
            attackStats.iBreakingPower = 5;
            // NeverRedistribute is set through the enum field. bKnockBackOwner is false, set in
            // the same template.
            attackStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.NeverRedistribute;
            attackStats.bKnockBackOwner = false;

            temp0 = new AttackPhaseLoader();
            temp.Add(4, temp0);
            temp0.xAttackStats.CopyStats(attackStats);
            temp0.xAttackStats.v2AttackDirectionOverride = new Vector2(1, 0);
            // Seventeen frames with two slots each, and only frames 7–9 are filled.
            temp0.FillEmptyList(17, 2);
            // For the right-facing keys: slot 0 is at (16+6, −24+23) = (22, −1) with radius 23,
            // and slot 1 is at (41, −1) with radius 20, further out along the facing direction.
            temp0.llxAllColliders[7][0] = (SphereCollider.CreateShell(new Vector2(16 + 6, -24 + 23), 23f));  // right handed slam
            temp0.llxAllColliders[7][1] = (SphereCollider.CreateShell(new Vector2(35 + 6, -24 + 23), 20f));
            temp0.llxAllColliders[8][0] = (SphereCollider.CreateShell(new Vector2(16 + 6, -24 + 23), 23f));
            temp0.llxAllColliders[8][1] = (SphereCollider.CreateShell(new Vector2(35 + 6, -24 + 23), 20f));
            temp0.llxAllColliders[9][0] = (SphereCollider.CreateShell(new Vector2(16 + 6, -24 + 23), 23f));
            temp0.llxAllColliders[9][1] = (SphereCollider.CreateShell(new Vector2(35 + 6, -24 + 23), 20f));
            AddStandardEnemyTargets(temp0);
            temp0.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            temp0 = new AttackPhaseLoader();
            temp.Add(5, temp0);
            temp0.xAttackStats.CopyStats(attackStats);
            temp0.xAttackStats.v2AttackDirectionOverride = new Vector2(-1, 0);
            temp0.FillEmptyList(17, 2);
            // The left-facing keys negate x only: (−22, −1) and (−41, −1), with the same radii and
            // y.
            temp0.llxAllColliders[7][0] = (SphereCollider.CreateShell(new Vector2(-16 - 6, -24 + 23), 23f));  // right handed slam
            temp0.llxAllColliders[7][1] = (SphereCollider.CreateShell(new Vector2(-35 - 6, -24 + 23), 20f));
            temp0.llxAllColliders[8][0] = (SphereCollider.CreateShell(new Vector2(-16 - 6, -24 + 23), 23f));
            temp0.llxAllColliders[8][1] = (SphereCollider.CreateShell(new Vector2(-35 - 6, -24 + 23), 20f));
            temp0.llxAllColliders[9][0] = (SphereCollider.CreateShell(new Vector2(-16 - 6, -24 + 23), 23f));
            temp0.llxAllColliders[9][1] = (SphereCollider.CreateShell(new Vector2(-35 - 6, -24 + 23), 20f));
            AddStandardEnemyTargets(temp0);
            temp0.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            temp0 = new AttackPhaseLoader();
            // Key 8 repeats key 4 exactly, so both keys give the same hit shapes and stats.
            temp.Add(8, temp0);
            temp0.xAttackStats.CopyStats(attackStats);
            temp0.xAttackStats.v2AttackDirectionOverride = new Vector2(1, 0);
            temp0.FillEmptyList(17, 2);
            temp0.llxAllColliders[7][0] = (SphereCollider.CreateShell(new Vector2(16 + 6, -24 + 23), 23f));  // right handed slam
            temp0.llxAllColliders[7][1] = (SphereCollider.CreateShell(new Vector2(35 + 6, -24 + 23), 20f));
            temp0.llxAllColliders[8][0] = (SphereCollider.CreateShell(new Vector2(16 + 6, -24 + 23), 23f));
            temp0.llxAllColliders[8][1] = (SphereCollider.CreateShell(new Vector2(35 + 6, -24 + 23), 20f));
            temp0.llxAllColliders[9][0] = (SphereCollider.CreateShell(new Vector2(16 + 6, -24 + 23), 23f));
            temp0.llxAllColliders[9][1] = (SphereCollider.CreateShell(new Vector2(35 + 6, -24 + 23), 20f));
            AddStandardEnemyTargets(temp0);
            temp0.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            temp0 = new AttackPhaseLoader();
            temp.Add(9, temp0);
            temp0.xAttackStats.CopyStats(attackStats);
            temp0.xAttackStats.v2AttackDirectionOverride = new Vector2(-1, 0);
            temp0.FillEmptyList(17, 2);
            temp0.llxAllColliders[7][0] = (SphereCollider.CreateShell(new Vector2(-16 - 6, -24 + 23), 23f));  // right handed slam
            temp0.llxAllColliders[7][1] = (SphereCollider.CreateShell(new Vector2(-35 - 6, -24 + 23), 20f));
            temp0.llxAllColliders[8][0] = (SphereCollider.CreateShell(new Vector2(-16 - 6, -24 + 23), 23f));
            temp0.llxAllColliders[8][1] = (SphereCollider.CreateShell(new Vector2(-35 - 6, -24 + 23), 20f));
            temp0.llxAllColliders[9][0] = (SphereCollider.CreateShell(new Vector2(-16 - 6, -24 + 23), 23f));
            temp0.llxAllColliders[9][1] = (SphereCollider.CreateShell(new Vector2(-35 - 6, -24 + 23), 20f));
            AddStandardEnemyTargets(temp0);
            temp0.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            temp0 = new AttackPhaseLoader();
            // Keys 110 and 111 repeat the same right/left pair a third time.
            temp.Add(110, temp0);
            temp0.xAttackStats.CopyStats(attackStats);
            temp0.xAttackStats.v2AttackDirectionOverride = new Vector2(1, 0);
            temp0.FillEmptyList(17, 2);
            temp0.llxAllColliders[7][0] = (SphereCollider.CreateShell(new Vector2(16 + 6, -24 + 23), 23f));  // right handed slam
            temp0.llxAllColliders[7][1] = (SphereCollider.CreateShell(new Vector2(35 + 6, -24 + 23), 20f));
            temp0.llxAllColliders[8][0] = (SphereCollider.CreateShell(new Vector2(16 + 6, -24 + 23), 23f));
            temp0.llxAllColliders[8][1] = (SphereCollider.CreateShell(new Vector2(35 + 6, -24 + 23), 20f));
            temp0.llxAllColliders[9][0] = (SphereCollider.CreateShell(new Vector2(16 + 6, -24 + 23), 23f));
            temp0.llxAllColliders[9][1] = (SphereCollider.CreateShell(new Vector2(35 + 6, -24 + 23), 20f));
            AddStandardEnemyTargets(temp0);
            temp0.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            temp0 = new AttackPhaseLoader();
            temp.Add(111, temp0);
            temp0.xAttackStats.CopyStats(attackStats);
            temp0.xAttackStats.v2AttackDirectionOverride = new Vector2(-1, 0);
            temp0.FillEmptyList(17, 2);
            temp0.llxAllColliders[7][0] = (SphereCollider.CreateShell(new Vector2(-16 - 6, -24 + 23), 23f));  // right handed slam
            temp0.llxAllColliders[7][1] = (SphereCollider.CreateShell(new Vector2(-35 - 6, -24 + 23), 20f));
            temp0.llxAllColliders[8][0] = (SphereCollider.CreateShell(new Vector2(-16 - 6, -24 + 23), 23f));
            temp0.llxAllColliders[8][1] = (SphereCollider.CreateShell(new Vector2(-35 - 6, -24 + 23), 20f));
            temp0.llxAllColliders[9][0] = (SphereCollider.CreateShell(new Vector2(-16 - 6, -24 + 23), 23f));
            temp0.llxAllColliders[9][1] = (SphereCollider.CreateShell(new Vector2(-35 - 6, -24 + 23), 20f));
            AddStandardEnemyTargets(temp0);
            temp0.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            // The registered key is "Solem".
            xMasterList.Add("Solem", temp);
        }

        /// <summary>
        /// Builds the "OrangeSlimeAlly" table: keys 4–7, each with one 10-radius sphere in frames
        /// 10–16 of a 23-frame list. Unlike the other tables, these loaders never call
        /// AddStandardEnemyTargets and add the Enemies layer instead.
        /// </summary>
        private void InitEnemyAttackPhases_OrangeSlimeAlly()
        {
            Dictionary<ushort, AttackPhaseLoader> temp = new Dictionary<ushort, AttackPhaseLoader>();
            AttackPhaseLoader temp0;
            AttackStats attackStats = new AttackStats();
            // Knockback 15. No direction override is set anywhere in this method.
            attackStats.fKnockBack = 15;

            temp0 = new AttackPhaseLoader();
            temp.Add(4, temp0);
            // All four loaders are handed the same attackStats variable by plain assignment.
            temp0.xAttackStats = attackStats;
            // This layer is added before FillEmptyList and again at the end. Each loader's
            // lenLayers ends up listing DynamicEnvironment, Enemies, DynamicEnvironment in that
            // order.
            temp0.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            temp0.FillEmptyList(23, 1);
            // The loop covers k = 10 to 16, which is seven frames. Each frame gets the same sphere
            // at (8−9, −10+7) = (−1, −3).
            for (int k = 10; k < 17; ++k)
            {
                temp0.llxAllColliders[k][0] = (SphereCollider.CreateShell(new Vector2(8 - 9, -10 + 7), 10f));
            }
            // Frame 17's whole entry is replaced with null, right after the last filled frame.
            temp0.llxAllColliders[17] = null;
            // Enemies is the target layer here, where the other tables use
            // AddStandardEnemyTargets.
            temp0.lenLayers.Add(Collider.ColliderLayers.Enemies);
            temp0.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            temp0 = new AttackPhaseLoader();
            temp.Add(5, temp0);
            temp0.xAttackStats = attackStats;
            temp0.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            temp0.FillEmptyList(23, 1);
            for (int k = 10; k < 17; ++k)
            {
                temp0.llxAllColliders[k][0] = (SphereCollider.CreateShell(new Vector2(8 - 9, -10 + 7), 10f));
            }
            temp0.llxAllColliders[17] = null;
            temp0.lenLayers.Add(Collider.ColliderLayers.Enemies);
            temp0.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            temp0 = new AttackPhaseLoader();
            // Keys 5, 6 and 7 repeat key 4's setup exactly, so all four keys hit the same shape.
            temp.Add(6, temp0);
            temp0.xAttackStats = attackStats;
            temp0.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            temp0.FillEmptyList(23, 1);
            for (int k = 10; k < 17; ++k)
            {
                temp0.llxAllColliders[k][0] = (SphereCollider.CreateShell(new Vector2(8 - 9, -10 + 7), 10f));
            }
            temp0.llxAllColliders[17] = null;
            temp0.lenLayers.Add(Collider.ColliderLayers.Enemies);
            temp0.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            temp0 = new AttackPhaseLoader();
            temp.Add(7, temp0);
            temp0.xAttackStats = attackStats;
            temp0.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            temp0.FillEmptyList(23, 1);
            for (int k = 10; k < 17; ++k)
            {
                temp0.llxAllColliders[k][0] = (SphereCollider.CreateShell(new Vector2(8 - 9, -10 + 7), 10f));
            }
            temp0.llxAllColliders[17] = null;
            temp0.lenLayers.Add(Collider.ColliderLayers.Enemies);
            temp0.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            // Registered as "OrangeSlimeAlly".
            xMasterList.Add("OrangeSlimeAlly", temp);
        }
    }
}
