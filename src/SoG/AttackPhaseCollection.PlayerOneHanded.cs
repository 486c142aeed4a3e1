/*
 * Builds the collider data for every one-handed attack as a dictionary from ushort keys to
 * AttackPhaseLoader entries, then stores that dictionary in xMasterList under "OneHanded". Each
 * entry gets an AttackStats, a grid of colliders in llxAllColliders indexed by phase and slot, a
 * HitEffectMap event and three collider layers. Every block follows the same order: create the
 * loader, add it under its key, assign the stats, call FillEmptyList, then write colliders into
 * the phase and slot positions. The locals AStat, vCOMOffset, iAttackMod and fColliderSize carry
 * over from block to block, so moving a block can change the stats or offsets it picks up. From
 * the Stinger group onward, each sphere centre is written as a literal point minus vCOMOffset,
 * which turns it into an offset from a reference point chosen per direction.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SoG
{
    public partial class AttackPhaseCollection
    {
        /// <summary>
        /// Takes no arguments and returns nothing; its only output is the dictionary passed to
        /// xMasterList at the end. Every key added here must be unique, because Dictionary.Add
        /// throws ArgumentException on a repeated key.
        /// </summary>
        void InitPlayerAttackPhases_ShortSword()
        {
            // Keys fall into groups: 100–107 for the basic swings, 112–115 (also 156–159) for
            // Stinger, 124–127 for Million Stab, 132–139 for the two advanced parts and 144–147
            // for the power attacks.
            Dictionary<ushort, AttackPhaseLoader> xAttackCollection = new Dictionary<ushort, AttackPhaseLoader>();
            // Reused for every entry, so all writes meant for one loader must come before the next
            // block assigns a new AttackPhaseLoader to this variable.
            AttackPhaseLoader xAttackLoader;
            // Replaced at the start of each move group, and each entry takes whichever AStat is
            // current when its xAttackStats line runs: knockback 6 for the basic group, 10 for
            // Stinger, 0 for Million Stab, 20 with breaking power 5 for advanced part 1, 0 for
            // part 2, and breaking power 5 for the power attacks.
            AttackStats AStat;
            //#1

            AStat = new AttackStats();
            // Only the basic group sets fSelfKnockback and sAttackHandle; the later groups build a
            // fresh AttackStats and set only knockback or breaking power.
            AStat.fKnockBack = 6;
            AStat.fSelfKnockback = 3;
            // All eight basic entries, keys 100 to 107, are given this same AStat, because it is
            // not reassigned until the Stinger region.
            AStat.sAttackHandle = "1HBasic";
            xAttackLoader = new AttackPhaseLoader();
            // Key 100 opens the basic group of eight entries, each with eight phases and one
            // collider slot per phase.
            xAttackCollection.Add(100, xAttackLoader);
            xAttackLoader.xAttackStats = AStat;

            // This call must come before any llxAllColliders write. The indices used below reach
            // phase 7 and slot 0, which stay inside the 8 and 1 passed here. Unlike keys 101–103,
            // phase 0 is never written for this key, so it keeps whatever FillEmptyList put there.
            xAttackLoader.FillEmptyList(8, 1);
            // Phases 1 to 4 move the sphere centre through x values -15, 0, 20 and 22, with y
            // between -18 and -8. In XNA screen coordinates, where y grows downward, this is a
            // left-to-right arc above the origin. The top point (0,-18) gets a larger radius, 12
            // instead of 9.
            xAttackLoader.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(-15, -14), 9);
            xAttackLoader.llxAllColliders[2][0] = SphereCollider.CreateShell(new Vector2(0, -18), 12);
            xAttackLoader.llxAllColliders[3][0] = SphereCollider.CreateShell(new Vector2(20, -14), 9);
            xAttackLoader.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(22, -8), 9);
            // Two forms of "no collider" appear here. Phase 5 keeps its slot list with a null
            // entry in it, while phases 6 and 7 have the whole list replaced by null. Anything
            // that reads llxAllColliders meets both a null entry and a null list.
            xAttackLoader.llxAllColliders[5][0] = null; //Retract
            xAttackLoader.llxAllColliders[6] = null; //Sheath
            xAttackLoader.llxAllColliders[7] = null; //Idle
            
            
            // Keys 100 to 102 and 107 use OneHandedRight; keys 103 to 106 use OneHandedLeft.
            xAttackLoader.enEffectEvent = HitEffectMap.HitEffectEvent.OneHandedRight;
            // Every entry in this method adds these three layers in the same order: Enemies,
            // DynamicEnvironment, StaticEnvironment.
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);


            //#2
            xAttackLoader = new AttackPhaseLoader();
            // Key 101 gets the same AStat as key 100, because AStat is not reassigned between
            // them.
            xAttackCollection.Add(101, xAttackLoader);
            xAttackLoader.xAttackStats = AStat;

            xAttackLoader.FillEmptyList(8, 1);
            // Here phase 0 is set to a null list, so this entry has no collider before phase 1.
            xAttackLoader.llxAllColliders[0] = null; //Ready
            
            // The centres go (11,-18), (20,-4), (12,12), (4,12). This sweeps down the right side,
            // starting above the origin and ending below it.
            xAttackLoader.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(11, -18), 9);
            xAttackLoader.llxAllColliders[2][0] = SphereCollider.CreateShell(new Vector2(20, -4), 9);
            xAttackLoader.llxAllColliders[3][0] = SphereCollider.CreateShell(new Vector2(12, 12), 9);
            xAttackLoader.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(4, 12), 9);
            xAttackLoader.llxAllColliders[5][0] = null; //Retract
            xAttackLoader.llxAllColliders[6] = null; //Sheath
            xAttackLoader.llxAllColliders[7] = null; //Idle
            
            
            // This entry uses the same right-hand effect as key 100 even though its arc runs
            // downward rather than across.
            xAttackLoader.enEffectEvent = HitEffectMap.HitEffectEvent.OneHandedRight;
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);

            //#3
            xAttackLoader = new AttackPhaseLoader();
            // Key 102 continues the basic group with the same stats and the same null phase 0.
            xAttackCollection.Add(102, xAttackLoader);
            xAttackLoader.xAttackStats = AStat;

            xAttackLoader.FillEmptyList(8, 1);
            xAttackLoader.llxAllColliders[0] = null; //Ready
            
            // The centres (12,3), (6,10), (-13,7), (-24,0) move right to left across the lower
            // half and end at the far left.
            xAttackLoader.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(12, 3), 9);
            xAttackLoader.llxAllColliders[2][0] = SphereCollider.CreateShell(new Vector2(6, 10), 9);
            xAttackLoader.llxAllColliders[3][0] = SphereCollider.CreateShell(new Vector2(-13, 7), 9);
            xAttackLoader.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(-24, 0), 9);
            xAttackLoader.llxAllColliders[5][0] = null; //Retract
            xAttackLoader.llxAllColliders[6] = null; //Sheath
            xAttackLoader.llxAllColliders[7] = null; //Idle
            
            
            xAttackLoader.enEffectEvent = HitEffectMap.HitEffectEvent.OneHandedRight;
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);

            //#4
            xAttackLoader = new AttackPhaseLoader();
            // Key 103 is the last entry before the order of the basic arcs is reversed.
            xAttackCollection.Add(103, xAttackLoader);
            xAttackLoader.xAttackStats = AStat;

            xAttackLoader.FillEmptyList(8, 1);
            xAttackLoader.llxAllColliders[0] = null; //Ready
            
            // Key 103 mirrors key 101 on the left side: (-11,-17), (-19,-8), (-12,9), (0,10) sweep
            // down the left, and this entry switches to OneHandedLeft.
            xAttackLoader.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(-11, -17), 9);
            xAttackLoader.llxAllColliders[2][0] = SphereCollider.CreateShell(new Vector2(-19, -8), 9);
            xAttackLoader.llxAllColliders[3][0] = SphereCollider.CreateShell(new Vector2(-12, 9), 9);
            xAttackLoader.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(0, 10), 9);
            xAttackLoader.llxAllColliders[5][0] = null; //Retract
            xAttackLoader.llxAllColliders[6] = null; //Sheath
            xAttackLoader.llxAllColliders[7] = null; //Idle
            
            
            xAttackLoader.enEffectEvent = HitEffectMap.HitEffectEvent.OneHandedLeft;
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);

            //#7
            xAttackLoader = new AttackPhaseLoader();
            // Key 104 runs key 100's arc backwards. Phase 1 gets key 100's phase 4 point (22,-8),
            // and phase 4 ends at (-18,-14) with radius 10, close to key 100's (-15,-14) with
            // radius 9.
            xAttackCollection.Add(104, xAttackLoader);
            xAttackLoader.xAttackStats = AStat;

            // As with key 100, phase 0 is not nulled here, so it stays as FillEmptyList left it.
            xAttackLoader.FillEmptyList(8, 1);
            xAttackLoader.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(22, -8), 9);
            xAttackLoader.llxAllColliders[2][0] = SphereCollider.CreateShell(new Vector2(20, -14), 9);
            // The radius-12 sphere at (0,-18) moves from phase 2 in key 100 to phase 3 here, as a
            // result of the reversal.
            xAttackLoader.llxAllColliders[3][0] = SphereCollider.CreateShell(new Vector2(0, -18), 12);
            xAttackLoader.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(-18, -14), 10);
            xAttackLoader.llxAllColliders[5][0] = null; //Retract
            xAttackLoader.llxAllColliders[6] = null; //Sheath
            xAttackLoader.llxAllColliders[7] = null; //Idle
            
            
            xAttackLoader.enEffectEvent = HitEffectMap.HitEffectEvent.OneHandedLeft;
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);



            //#6
            xAttackLoader = new AttackPhaseLoader();
            // Key 105 is the first of three entries, 105 to 107, that write phases from 4 down to
            // 1.
            xAttackCollection.Add(105, xAttackLoader);
            xAttackLoader.xAttackStats = AStat;
            
            xAttackLoader.FillEmptyList(8, 1);
            xAttackLoader.llxAllColliders[0] = null; //Ready
            
            // Key 105 reverses key 101: phase 4 starts at (11,-18) and phase 1 ends at (4,7). The
            // two lower points, (12,10) and (4,7), differ slightly from key 101's (12,12) and
            // (4,12).
            xAttackLoader.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(11, -18), 9);
            xAttackLoader.llxAllColliders[3][0] = SphereCollider.CreateShell(new Vector2(20, -4), 9);
            xAttackLoader.llxAllColliders[2][0] = SphereCollider.CreateShell(new Vector2(12, 10), 9);
            // The writes appear in descending order, but each one targets its own phase, so
            // changing their order would not change the result.
            xAttackLoader.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(4, 7), 9);
            xAttackLoader.llxAllColliders[5][0] = null; //Retract
            xAttackLoader.llxAllColliders[6] = null;    //Sheath
            xAttackLoader.llxAllColliders[7] = null;    //Idle


            xAttackLoader.enEffectEvent = HitEffectMap.HitEffectEvent.OneHandedLeft;
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);


            //#8
            xAttackLoader = new AttackPhaseLoader();
            // Key 106 keeps the left-hand effect used by keys 103 to 105.
            xAttackCollection.Add(106, xAttackLoader);
            xAttackLoader.xAttackStats = AStat;

            xAttackLoader.FillEmptyList(8, 1);
            xAttackLoader.llxAllColliders[0] = null; //Ready
            
            // Key 106 reverses key 102 exactly: the same four centres, with phase 1 at (-24,0) and
            // phase 4 at (12,3).
            xAttackLoader.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(12, 3), 9);
            xAttackLoader.llxAllColliders[3][0] = SphereCollider.CreateShell(new Vector2(6, 10), 9);
            xAttackLoader.llxAllColliders[2][0] = SphereCollider.CreateShell(new Vector2(-13, 7), 9);
            xAttackLoader.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(-24, 0), 9);
            xAttackLoader.llxAllColliders[5][0] = null; //Retract
            xAttackLoader.llxAllColliders[6] = null;    //Sheath
            xAttackLoader.llxAllColliders[7] = null;    //Idle


            xAttackLoader.enEffectEvent = HitEffectMap.HitEffectEvent.OneHandedLeft;
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);


            //#5
            xAttackLoader = new AttackPhaseLoader();
            // Key 107 closes the basic group and is the only reversed entry that takes
            // OneHandedRight.
            xAttackCollection.Add(107, xAttackLoader);
            xAttackLoader.xAttackStats = AStat;

            
            xAttackLoader.FillEmptyList(8, 1);
            xAttackLoader.llxAllColliders[0] = null; //Ready
            
            // Key 107 reverses key 103 exactly, moving from (0,10) up the left side to (-11,-17)
            // between phases 1 and 4.
            xAttackLoader.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(-11, -17), 9);
            xAttackLoader.llxAllColliders[3][0] = SphereCollider.CreateShell(new Vector2(-19, -8), 9);
            xAttackLoader.llxAllColliders[2][0] = SphereCollider.CreateShell(new Vector2(-12, 9), 9);
            xAttackLoader.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(0, 10), 9);
            xAttackLoader.llxAllColliders[5][0] = null; //Retract
            xAttackLoader.llxAllColliders[6] = null; //Sheath
            xAttackLoader.llxAllColliders[7] = null; //Idle
            
            
            xAttackLoader.enEffectEvent = HitEffectMap.HitEffectEvent.OneHandedRight;
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);



            #region Stinger
            // This new AttackStats for the Stinger group sets only fKnockBack, to 10. The
            // fSelfKnockback and sAttackHandle values set for the basic group are not carried into
            // it.
            AStat = new AttackStats();
            AStat.fKnockBack = 10;

            //#12
            xAttackLoader = new AttackPhaseLoader();
            // One loader is added under two keys, 112 and 156. The same pairing is used for
            // 113/157, 114/158 and 115/159, and both keys of a pair are given the loader held in
            // xAttackLoader at that moment.
            xAttackCollection.Add(112, xAttackLoader);
            xAttackCollection.Add(156, xAttackLoader);
            xAttackLoader.xAttackStats = AStat;

            // vCOMOffset is subtracted from each literal point. With (15,42), the point (15,13)
            // becomes (0,-29) and (15,20) becomes (0,-22).
            Vector2 vCOMOffset = new Vector2(15, 42);
            // Five phases with two slots each, so each phase holds two spheres; the indices below
            // reach phase 4 and slot 1.
            xAttackLoader.FillEmptyList(5, 2);
            // Phases 0 to 4 all receive the same pair of radius-12 spheres at (0,-29) and (0,-22),
            // a column 7 units tall above the origin. The hit area therefore stays in place for
            // every phase of this entry.
            xAttackLoader.llxAllColliders[0][0] = SphereCollider.CreateShell(new Vector2(15 + 0, 13 + 0) - vCOMOffset, 12);
            xAttackLoader.llxAllColliders[0][1] = SphereCollider.CreateShell(new Vector2(15 + 0, 13 + 7) - vCOMOffset, 12);
            xAttackLoader.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(15 + 0, 13 + 0) - vCOMOffset, 12);   //Formation
            xAttackLoader.llxAllColliders[1][1] = SphereCollider.CreateShell(new Vector2(15 + 0, 13 + 7) - vCOMOffset, 12);
            xAttackLoader.llxAllColliders[2][0] = SphereCollider.CreateShell(new Vector2(15 + 0, 13 + 0) - vCOMOffset, 12);   //windup
            xAttackLoader.llxAllColliders[2][1] = SphereCollider.CreateShell(new Vector2(15 + 0, 13 + 7) - vCOMOffset, 12);
            xAttackLoader.llxAllColliders[3][0] = SphereCollider.CreateShell(new Vector2(15 + 0, 13 + 0) - vCOMOffset, 12);   //stingering
            xAttackLoader.llxAllColliders[3][1] = SphereCollider.CreateShell(new Vector2(15 + 0, 13 + 7) - vCOMOffset, 12);
            xAttackLoader.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(15 + 0, 13 + 0) - vCOMOffset, 12);   //wind down
            xAttackLoader.llxAllColliders[4][1] = SphereCollider.CreateShell(new Vector2(15 + 0, 13 + 7) - vCOMOffset, 12);

            // The four Stinger entries face up, right, down and left in that order: 112 StingerUp,
            // 113 StingerRight, 114 StingerDown, 115 StingerLeft. Each direction matches the sign
            // of that entry's offset.
            xAttackLoader.enEffectEvent = HitEffectMap.HitEffectEvent.StingerUp;
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);


            //#13
            xAttackLoader = new AttackPhaseLoader();
            // Key 113 is also added as 157.
            xAttackCollection.Add(113, xAttackLoader);
            xAttackCollection.Add(157, xAttackLoader);
            xAttackLoader.xAttackStats = AStat;


            // (42,28) minus (17,35) gives (25,-7): a sphere to the right of the origin and
            // slightly above it.
            vCOMOffset = new Vector2(17, 35);
            // Only one slot per phase here, unlike key 112's two, so each phase holds a single
            // sphere.
            xAttackLoader.FillEmptyList(5, 1);
            xAttackLoader.llxAllColliders[0][0] = SphereCollider.CreateShell(new Vector2(42, 28) - vCOMOffset, 12);
            xAttackLoader.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(42, 28) - vCOMOffset, 12);   //Formation
            xAttackLoader.llxAllColliders[2][0] = SphereCollider.CreateShell(new Vector2(42, 28) - vCOMOffset, 12);   //windup
            xAttackLoader.llxAllColliders[3][0] = SphereCollider.CreateShell(new Vector2(42, 28) - vCOMOffset, 12);   //stingering
            xAttackLoader.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(42, 28) - vCOMOffset, 12);   //wind down

            xAttackLoader.enEffectEvent = HitEffectMap.HitEffectEvent.StingerRight;
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);


            //#14
            xAttackLoader = new AttackPhaseLoader();
            // Key 114 is also added as 158.
            xAttackCollection.Add(114, xAttackLoader);
            xAttackCollection.Add(158, xAttackLoader);
            xAttackLoader.xAttackStats = AStat;

            // (14,43) minus (14,31) gives (0,12), straight below the origin.
            vCOMOffset = new Vector2(14, 31);
            xAttackLoader.FillEmptyList(5, 1);
            xAttackLoader.llxAllColliders[0][0] = SphereCollider.CreateShell(new Vector2(14, 43) - vCOMOffset, 12);
            xAttackLoader.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(14, 43) - vCOMOffset, 12);   //Formation
            xAttackLoader.llxAllColliders[2][0] = SphereCollider.CreateShell(new Vector2(14, 43) - vCOMOffset, 12);   //windup
            xAttackLoader.llxAllColliders[3][0] = SphereCollider.CreateShell(new Vector2(14, 43) - vCOMOffset, 12);   //stingering
            xAttackLoader.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(14, 43) - vCOMOffset, 12);   //wind down

            xAttackLoader.enEffectEvent = HitEffectMap.HitEffectEvent.StingerDown;
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);


            //#15
            xAttackLoader = new AttackPhaseLoader();
            // Key 115 is also added as 159.
            xAttackCollection.Add(115, xAttackLoader);
            xAttackCollection.Add(159, xAttackLoader);
            xAttackLoader.xAttackStats = AStat;

            // (16,28) minus (42,35) gives (-26,-7), to the left of the origin. The same (42,35)
            // offset returns in every later left-facing sphere entry.
            vCOMOffset = new Vector2(42, 35);
            xAttackLoader.FillEmptyList(5, 1);
            xAttackLoader.llxAllColliders[0][0] = SphereCollider.CreateShell(new Vector2(16, 28) - vCOMOffset, 12);
            xAttackLoader.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(16, 28) - vCOMOffset, 12);   //Formation
            xAttackLoader.llxAllColliders[2][0] = SphereCollider.CreateShell(new Vector2(16, 28) - vCOMOffset, 12);   //windup
            xAttackLoader.llxAllColliders[3][0] = SphereCollider.CreateShell(new Vector2(16, 28) - vCOMOffset, 12);   //stingering
            xAttackLoader.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(16, 28) - vCOMOffset, 12);   //wind down

            xAttackLoader.enEffectEvent = HitEffectMap.HitEffectEvent.StingerLeft;
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);

            #endregion Stinger

            #region Million Stab
            // Million Stab stats: knockback explicitly set to 0 and nothing else set.
            AStat = new AttackStats();
            AStat.fKnockBack = 0;
            //#16
            xAttackLoader = new AttackPhaseLoader();
            // Unlike the Stinger entries, each Million Stab entry is added under a single key.
            xAttackCollection.Add(124, xAttackLoader);
            xAttackLoader.xAttackStats = AStat;


            // (15,42) is the same up-facing offset used for key 112, so the trailing sphere lands
            // at the same (0,-22).
            vCOMOffset = new Vector2(15, 42);
            // iAttackMod pushes the leading sphere 7 units further along the attack direction. For
            // key 124, (15,13-7) minus (15,42) gives (0,-36), against (0,-22) for the trailing
            // sphere. Its value is raised later, so this block depends on running before that
            // change.
            int iAttackMod = 7;

            // Six phases of two slots: one phase more than Stinger, labelled Stabstop at index 4.
            xAttackLoader.FillEmptyList(6, 2);
            xAttackLoader.llxAllColliders[0][0] = SphereCollider.CreateShell(new Vector2(15 + 0, 13 + 0 - iAttackMod) - vCOMOffset, 12);
            // Slot 1 is the trailing sphere and keeps the same position in every phase and in
            // every up-facing entry of this group and the next.
            xAttackLoader.llxAllColliders[0][1] = SphereCollider.CreateShell(new Vector2(15 + 0, 13 + 7) - vCOMOffset, 12);
            xAttackLoader.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(15 + 0, 13 + 0 - iAttackMod) - vCOMOffset, 12);   //Formation
            xAttackLoader.llxAllColliders[1][1] = SphereCollider.CreateShell(new Vector2(15 + 0, 13 + 7) - vCOMOffset, 12);
            xAttackLoader.llxAllColliders[2][0] = SphereCollider.CreateShell(new Vector2(15 + 0, 13 + 0 - iAttackMod) - vCOMOffset, 12);   //windup
            xAttackLoader.llxAllColliders[2][1] = SphereCollider.CreateShell(new Vector2(15 + 0, 13 + 7) - vCOMOffset, 12);
            xAttackLoader.llxAllColliders[3][0] = SphereCollider.CreateShell(new Vector2(15 + 0, 13 + 0 - iAttackMod) - vCOMOffset, 12);   //stingering
            xAttackLoader.llxAllColliders[3][1] = SphereCollider.CreateShell(new Vector2(15 + 0, 13 + 7) - vCOMOffset, 12);
            xAttackLoader.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(15 + 0, 13 + 0 - iAttackMod) - vCOMOffset, 12);   //Stabstop
            xAttackLoader.llxAllColliders[4][1] = SphereCollider.CreateShell(new Vector2(15 + 0, 13 + 7) - vCOMOffset, 12);
            xAttackLoader.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(15 + 0, 13 + 0 - iAttackMod) - vCOMOffset, 12);   //wind down
            xAttackLoader.llxAllColliders[5][1] = SphereCollider.CreateShell(new Vector2(15 + 0, 13 + 7) - vCOMOffset, 12);

            // Key 124 reuses StingerUp as its effect event.
            xAttackLoader.enEffectEvent = HitEffectMap.HitEffectEvent.StingerUp;
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);


            //#17
            xAttackLoader = new AttackPhaseLoader();
            // Key 125 faces right and uses radius 13, one more than the up-facing entry.
            xAttackCollection.Add(125, xAttackLoader);
            xAttackLoader.xAttackStats = AStat;


            vCOMOffset = new Vector2(17, 35);
            
            xAttackLoader.FillEmptyList(6, 2);
            // Leading sphere: (42+7,28) minus (17,35) gives (32,-7). Trailing sphere: (35,28)
            // gives (18,-7).
            xAttackLoader.llxAllColliders[0][0] = SphereCollider.CreateShell(new Vector2(42 + iAttackMod, 28) - vCOMOffset, 13);
            xAttackLoader.llxAllColliders[0][1] = SphereCollider.CreateShell(new Vector2(35, 28) - vCOMOffset, 13);
            xAttackLoader.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(42 + iAttackMod, 28) - vCOMOffset, 13);   //Formation
            xAttackLoader.llxAllColliders[1][1] = SphereCollider.CreateShell(new Vector2(35, 28) - vCOMOffset, 13);
            xAttackLoader.llxAllColliders[2][0] = SphereCollider.CreateShell(new Vector2(42 + iAttackMod, 28) - vCOMOffset, 13);   //windup
            xAttackLoader.llxAllColliders[2][1] = SphereCollider.CreateShell(new Vector2(35, 28) - vCOMOffset, 13);
            xAttackLoader.llxAllColliders[3][0] = SphereCollider.CreateShell(new Vector2(42 + iAttackMod, 28) - vCOMOffset, 13);   //stingering
            xAttackLoader.llxAllColliders[3][1] = SphereCollider.CreateShell(new Vector2(35, 28) - vCOMOffset, 13);
            xAttackLoader.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(42 + iAttackMod, 28) - vCOMOffset, 13);   //Stabstop
            xAttackLoader.llxAllColliders[4][1] = SphereCollider.CreateShell(new Vector2(35, 28) - vCOMOffset, 13);
            xAttackLoader.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(42 + iAttackMod, 28) - vCOMOffset, 13);   //wind down
            xAttackLoader.llxAllColliders[5][1] = SphereCollider.CreateShell(new Vector2(35, 28) - vCOMOffset, 13);

            xAttackLoader.enEffectEvent = HitEffectMap.HitEffectEvent.MillionStabRight;
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);

            //#18
            xAttackLoader = new AttackPhaseLoader();
            // Key 126 faces down and returns to radius 12.
            xAttackCollection.Add(126, xAttackLoader);
            xAttackLoader.xAttackStats = AStat;
            

            // This offset (21,33) differs from Stinger's down offset (14,31), so the down-facing
            // spheres sit at x = -1 rather than 0.
            vCOMOffset = new Vector2(21, 33);
            xAttackLoader.FillEmptyList(6, 2);
            // (20,48+7) minus (21,33) gives (-1,22), and (20,40) gives (-1,7): a pair reaching
            // downward.
            xAttackLoader.llxAllColliders[0][0] = SphereCollider.CreateShell(new Vector2(20, 48 + iAttackMod) - vCOMOffset, 12);
            xAttackLoader.llxAllColliders[0][1] = SphereCollider.CreateShell(new Vector2(20, 40) - vCOMOffset, 12);
            xAttackLoader.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(20, 48 + iAttackMod) - vCOMOffset, 12);   //Formation
            xAttackLoader.llxAllColliders[1][1] = SphereCollider.CreateShell(new Vector2(20, 40) - vCOMOffset, 12);
            xAttackLoader.llxAllColliders[2][0] = SphereCollider.CreateShell(new Vector2(20, 48 + iAttackMod) - vCOMOffset, 12);   //windup
            xAttackLoader.llxAllColliders[2][1] = SphereCollider.CreateShell(new Vector2(20, 40) - vCOMOffset, 12);
            xAttackLoader.llxAllColliders[3][0] = SphereCollider.CreateShell(new Vector2(20, 48 + iAttackMod) - vCOMOffset, 12);   //stingering
            xAttackLoader.llxAllColliders[3][1] = SphereCollider.CreateShell(new Vector2(20, 40) - vCOMOffset, 12);
            xAttackLoader.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(20, 48 + iAttackMod) - vCOMOffset, 12);   //Stabstop
            xAttackLoader.llxAllColliders[4][1] = SphereCollider.CreateShell(new Vector2(20, 40) - vCOMOffset, 12);
            xAttackLoader.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(20, 48 + iAttackMod) - vCOMOffset, 12);   //wind down
            xAttackLoader.llxAllColliders[5][1] = SphereCollider.CreateShell(new Vector2(20, 40) - vCOMOffset, 12);
            
            xAttackLoader.enEffectEvent = HitEffectMap.HitEffectEvent.MillionStabDown;
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);



            //#19
            xAttackLoader = new AttackPhaseLoader();
            // Key 127 faces left and uses radius 13 like key 125.
            xAttackCollection.Add(127, xAttackLoader);
            xAttackLoader.xAttackStats = AStat;


            vCOMOffset = new Vector2(42, 35);
            xAttackLoader.FillEmptyList(6, 2);
            // (16-7,28) minus (42,35) gives (-33,-7), and (23,28) gives (-19,-7). iAttackMod is
            // subtracted here because the reach runs toward negative x.
            xAttackLoader.llxAllColliders[0][0] = SphereCollider.CreateShell(new Vector2(16 - iAttackMod, 28) - vCOMOffset, 13);
            xAttackLoader.llxAllColliders[0][1] = SphereCollider.CreateShell(new Vector2(23, 28) - vCOMOffset, 13);
            xAttackLoader.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(16 - iAttackMod, 28) - vCOMOffset, 13);   //Formation
            xAttackLoader.llxAllColliders[1][1] = SphereCollider.CreateShell(new Vector2(23, 28) - vCOMOffset, 13);
            xAttackLoader.llxAllColliders[2][0] = SphereCollider.CreateShell(new Vector2(16 - iAttackMod, 28) - vCOMOffset, 13);   //windup
            xAttackLoader.llxAllColliders[2][1] = SphereCollider.CreateShell(new Vector2(23, 28) - vCOMOffset, 13);
            xAttackLoader.llxAllColliders[3][0] = SphereCollider.CreateShell(new Vector2(16 - iAttackMod, 28) - vCOMOffset, 13);   //stingering
            xAttackLoader.llxAllColliders[3][1] = SphereCollider.CreateShell(new Vector2(23, 28) - vCOMOffset, 13);
            xAttackLoader.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(16 - iAttackMod, 28) - vCOMOffset, 13);   //Stabstop
            xAttackLoader.llxAllColliders[4][1] = SphereCollider.CreateShell(new Vector2(23, 28) - vCOMOffset, 13);
            xAttackLoader.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(16 - iAttackMod, 28) - vCOMOffset, 13);   //wind down
            xAttackLoader.llxAllColliders[5][1] = SphereCollider.CreateShell(new Vector2(23, 28) - vCOMOffset, 13);

            xAttackLoader.enEffectEvent = HitEffectMap.HitEffectEvent.MillionStabRight;
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);
            #endregion Million Stab

            #region Advanced Stinger / Advanced Million Stinger Part 1
            // Stats for advanced part 1: knockback 20 and iBreakingPower 5.
            AStat = new AttackStats();
            AStat.fKnockBack = 20;
            AStat.iBreakingPower = 5;
            // iAttackMod goes from 7 to 10 and stays there, so the leading spheres of keys 132–135
            // sit 3 units further out than in keys 124–127.
            iAttackMod += 3;
            //#20
            xAttackLoader = new AttackPhaseLoader();
            // Key 132 is the up-facing entry of advanced part 1.
            xAttackCollection.Add(132, xAttackLoader);
            xAttackLoader.xAttackStats = AStat;

            vCOMOffset = new Vector2(15, 42);
            // Six phases are made, but only phases 3 to 5 are written here, so phases 0 to 2 carry
            // no spheres from this block.
            xAttackLoader.FillEmptyList(6, 2);
            // (15,13-10) minus (15,42) gives (0,-39), three units beyond key 124's (0,-36).
            xAttackLoader.llxAllColliders[3][0] = SphereCollider.CreateShell(new Vector2(15 + 0, 13 + 0 - iAttackMod) - vCOMOffset, 12);
            xAttackLoader.llxAllColliders[3][1] = SphereCollider.CreateShell(new Vector2(15 + 0, 13 + 7) - vCOMOffset, 12);
            xAttackLoader.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(15 + 0, 13 + 0 - iAttackMod) - vCOMOffset, 12);   //Stabstop
            xAttackLoader.llxAllColliders[4][1] = SphereCollider.CreateShell(new Vector2(15 + 0, 13 + 7) - vCOMOffset, 12);
            xAttackLoader.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(15 + 0, 13 + 0 - iAttackMod) - vCOMOffset, 12);   //wind down
            xAttackLoader.llxAllColliders[5][1] = SphereCollider.CreateShell(new Vector2(15 + 0, 13 + 7) - vCOMOffset, 12);

            xAttackLoader.enEffectEvent = HitEffectMap.HitEffectEvent.StingerUp;
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);


            //#21
            xAttackLoader = new AttackPhaseLoader();
            xAttackCollection.Add(133, xAttackLoader);
            xAttackLoader.xAttackStats = AStat;


            vCOMOffset = new Vector2(17, 35);
            xAttackLoader.FillEmptyList(6, 2);
            // (42+10,28) minus (17,35) gives (35,-7); the trailing sphere stays at (18,-7).
            xAttackLoader.llxAllColliders[3][0] = SphereCollider.CreateShell(new Vector2(42 + iAttackMod, 28) - vCOMOffset, 13);
            xAttackLoader.llxAllColliders[3][1] = SphereCollider.CreateShell(new Vector2(35, 28) - vCOMOffset, 13);
            xAttackLoader.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(42 + iAttackMod, 28) - vCOMOffset, 13);   //Stabstop
            xAttackLoader.llxAllColliders[4][1] = SphereCollider.CreateShell(new Vector2(35, 28) - vCOMOffset, 13);
            xAttackLoader.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(42 + iAttackMod, 28) - vCOMOffset, 13);   //wind down
            xAttackLoader.llxAllColliders[5][1] = SphereCollider.CreateShell(new Vector2(35, 28) - vCOMOffset, 13);

            xAttackLoader.enEffectEvent = HitEffectMap.HitEffectEvent.MillionStabRight;
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);


            
            
            //#22
            xAttackLoader = new AttackPhaseLoader();
            // Key 134 is the down-facing entry of part 1.
            xAttackCollection.Add(134, xAttackLoader);
            xAttackLoader.xAttackStats = AStat;
            

            vCOMOffset = new Vector2(21, 33);
            xAttackLoader.FillEmptyList(6, 2);
            // (20,48+10) minus (21,33) gives (-1,25); the trailing sphere stays at (-1,7).
            xAttackLoader.llxAllColliders[3][0] = SphereCollider.CreateShell(new Vector2(20, 48 + iAttackMod) - vCOMOffset, 12);
            xAttackLoader.llxAllColliders[3][1] = SphereCollider.CreateShell(new Vector2(20, 40) - vCOMOffset, 12);
            xAttackLoader.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(20, 48 + iAttackMod) - vCOMOffset, 12);   //Stabstop
            xAttackLoader.llxAllColliders[4][1] = SphereCollider.CreateShell(new Vector2(20, 40) - vCOMOffset, 12);
            xAttackLoader.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(20, 48 + iAttackMod) - vCOMOffset, 12);   //wind down
            xAttackLoader.llxAllColliders[5][1] = SphereCollider.CreateShell(new Vector2(20, 40) - vCOMOffset, 12);

            xAttackLoader.enEffectEvent = HitEffectMap.HitEffectEvent.MillionStabDown;
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);



            //#23
            xAttackLoader = new AttackPhaseLoader();
            // Key 135 is the left-facing entry of part 1 and the last block that reads iAttackMod.
            xAttackCollection.Add(135, xAttackLoader);
            xAttackLoader.xAttackStats = AStat;


            vCOMOffset = new Vector2(42, 35);
            xAttackLoader.FillEmptyList(6, 2);
            // (16-10,28) minus (42,35) gives (-36,-7); the trailing sphere stays at (-19,-7).
            xAttackLoader.llxAllColliders[3][0] = SphereCollider.CreateShell(new Vector2(16 - iAttackMod, 28) - vCOMOffset, 13);
            xAttackLoader.llxAllColliders[3][1] = SphereCollider.CreateShell(new Vector2(23, 28) - vCOMOffset, 13);
            xAttackLoader.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(16 - iAttackMod, 28) - vCOMOffset, 13);   //Stabstop
            xAttackLoader.llxAllColliders[4][1] = SphereCollider.CreateShell(new Vector2(23, 28) - vCOMOffset, 13);
            xAttackLoader.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(16 - iAttackMod, 28) - vCOMOffset, 13);   //wind down
            xAttackLoader.llxAllColliders[5][1] = SphereCollider.CreateShell(new Vector2(23, 28) - vCOMOffset, 13);

            xAttackLoader.enEffectEvent = HitEffectMap.HitEffectEvent.MillionStabRight;
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);
            #endregion Advanced

            #region Advanced Stinger / Advanced Million Stinger Part 2
            // Part 2 gets its own AttackStats with knockback 0 and no breaking power set, so keys
            // 136 to 139 do not take part 1's knockback 20 or breaking power 5.
            AStat = new AttackStats();
            AStat.fKnockBack = 0;
            //#25
            xAttackLoader = new AttackPhaseLoader();
            xAttackCollection.Add(136, xAttackLoader);
            xAttackLoader.xAttackStats = AStat;


            vCOMOffset = new Vector2(15, 42);
            // fColliderSize of 16 makes every part-2 sphere larger than the 12 and 13 used
            // earlier; keys 138 and 139 rely on it still holding 16.
            float fColliderSize = 16;
            xAttackLoader.FillEmptyList(6, 2);
            // Leading centre: (15,9) minus (15,42) gives (0,-33), written as a literal rather than
            // through iAttackMod. The trailing centre is (0,-22). Unlike part 1, all six phases
            // are filled.
            xAttackLoader.llxAllColliders[0][0] = SphereCollider.CreateShell(new Vector2(15 + 0, 9) - vCOMOffset, fColliderSize);
            xAttackLoader.llxAllColliders[0][1] = SphereCollider.CreateShell(new Vector2(15 + 0, 13 + 7) - vCOMOffset, fColliderSize);
            xAttackLoader.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(15 + 0, 9) - vCOMOffset, fColliderSize);   //Formation
            xAttackLoader.llxAllColliders[1][1] = SphereCollider.CreateShell(new Vector2(15 + 0, 13 + 7) - vCOMOffset, fColliderSize);
            xAttackLoader.llxAllColliders[2][0] = SphereCollider.CreateShell(new Vector2(15 + 0, 9) - vCOMOffset, fColliderSize);   //windup
            xAttackLoader.llxAllColliders[2][1] = SphereCollider.CreateShell(new Vector2(15 + 0, 13 + 7) - vCOMOffset, fColliderSize);
            xAttackLoader.llxAllColliders[3][0] = SphereCollider.CreateShell(new Vector2(15 + 0, 9) - vCOMOffset, fColliderSize);   //stingering
            xAttackLoader.llxAllColliders[3][1] = SphereCollider.CreateShell(new Vector2(15 + 0, 13 + 7) - vCOMOffset, fColliderSize);
            xAttackLoader.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(15 + 0, 9) - vCOMOffset, fColliderSize);   //Stabstop
            xAttackLoader.llxAllColliders[4][1] = SphereCollider.CreateShell(new Vector2(15 + 0, 13 + 7) - vCOMOffset, fColliderSize);
            xAttackLoader.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(15 + 0, 9) - vCOMOffset, fColliderSize);   //wind down
            xAttackLoader.llxAllColliders[5][1] = SphereCollider.CreateShell(new Vector2(15 + 0, 13 + 7) - vCOMOffset, fColliderSize);

            xAttackLoader.enEffectEvent = HitEffectMap.HitEffectEvent.StingerUp;
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);


            //#26
            xAttackLoader = new AttackPhaseLoader();
            xAttackCollection.Add(137, xAttackLoader);
            xAttackLoader.xAttackStats = AStat;


            vCOMOffset = new Vector2(17, 35);
            // Setting 16 again leaves the size unchanged. It is still 16 when keys 138 and 139
            // read it without setting it.
            fColliderSize = 16;
            xAttackLoader.FillEmptyList(6, 2);
            // (46,28) minus (17,35) gives (29,-7), and (35,28) gives (18,-7).
            xAttackLoader.llxAllColliders[0][0] = SphereCollider.CreateShell(new Vector2(46, 28) - vCOMOffset, fColliderSize);
            xAttackLoader.llxAllColliders[0][1] = SphereCollider.CreateShell(new Vector2(35, 28) - vCOMOffset, fColliderSize);
            xAttackLoader.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(46, 28) - vCOMOffset, fColliderSize);   //Formation
            xAttackLoader.llxAllColliders[1][1] = SphereCollider.CreateShell(new Vector2(35, 28) - vCOMOffset, fColliderSize);
            xAttackLoader.llxAllColliders[2][0] = SphereCollider.CreateShell(new Vector2(46, 28) - vCOMOffset, fColliderSize);   //windup
            xAttackLoader.llxAllColliders[2][1] = SphereCollider.CreateShell(new Vector2(35, 28) - vCOMOffset, fColliderSize);
            xAttackLoader.llxAllColliders[3][0] = SphereCollider.CreateShell(new Vector2(46, 28) - vCOMOffset, fColliderSize);   //stingering
            xAttackLoader.llxAllColliders[3][1] = SphereCollider.CreateShell(new Vector2(35, 28) - vCOMOffset, fColliderSize);
            xAttackLoader.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(46, 28) - vCOMOffset, fColliderSize);   //Stabstop
            xAttackLoader.llxAllColliders[4][1] = SphereCollider.CreateShell(new Vector2(35, 28) - vCOMOffset, fColliderSize);
            xAttackLoader.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(46, 28) - vCOMOffset, fColliderSize);   //wind down
            xAttackLoader.llxAllColliders[5][1] = SphereCollider.CreateShell(new Vector2(35, 28) - vCOMOffset, fColliderSize);

            xAttackLoader.enEffectEvent = HitEffectMap.HitEffectEvent.MillionStabRight;
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);

            //#27
            xAttackLoader = new AttackPhaseLoader();
            xAttackCollection.Add(138, xAttackLoader);
            xAttackLoader.xAttackStats = AStat;


            vCOMOffset = new Vector2(21, 33);
            // Key 138 has one slot per phase, so only the forward sphere is placed: (20,52) minus
            // (21,33) gives (-1,19), with no trailing sphere.
            xAttackLoader.FillEmptyList(6, 1);
            xAttackLoader.llxAllColliders[0][0] = SphereCollider.CreateShell(new Vector2(20, 52) - vCOMOffset, fColliderSize);
            xAttackLoader.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(20, 52) - vCOMOffset, fColliderSize);   //Formation
            xAttackLoader.llxAllColliders[2][0] = SphereCollider.CreateShell(new Vector2(20, 52) - vCOMOffset, fColliderSize);   //windup
            xAttackLoader.llxAllColliders[3][0] = SphereCollider.CreateShell(new Vector2(20, 52) - vCOMOffset, fColliderSize);   //stingering
            xAttackLoader.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(20, 52) - vCOMOffset, fColliderSize);   //Stabstop
            xAttackLoader.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(20, 52) - vCOMOffset, fColliderSize);   //wind down

            xAttackLoader.enEffectEvent = HitEffectMap.HitEffectEvent.MillionStabDown;
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);


            //#28
            xAttackLoader = new AttackPhaseLoader();
            xAttackCollection.Add(139, xAttackLoader);
            xAttackLoader.xAttackStats = AStat;


            vCOMOffset = new Vector2(42, 35);
            xAttackLoader.FillEmptyList(6, 2);
            // (10,28) minus (42,35) gives (-32,-7), and (23,28) gives (-19,-7).
            xAttackLoader.llxAllColliders[0][0] = SphereCollider.CreateShell(new Vector2(10, 28) - vCOMOffset, fColliderSize);
            xAttackLoader.llxAllColliders[0][1] = SphereCollider.CreateShell(new Vector2(23, 28) - vCOMOffset, fColliderSize);
            xAttackLoader.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(10, 28) - vCOMOffset, fColliderSize);   //Formation
            xAttackLoader.llxAllColliders[1][1] = SphereCollider.CreateShell(new Vector2(23, 28) - vCOMOffset, fColliderSize);
            xAttackLoader.llxAllColliders[2][0] = SphereCollider.CreateShell(new Vector2(10, 28) - vCOMOffset, fColliderSize);   //windup
            xAttackLoader.llxAllColliders[2][1] = SphereCollider.CreateShell(new Vector2(23, 28) - vCOMOffset, fColliderSize);
            xAttackLoader.llxAllColliders[3][0] = SphereCollider.CreateShell(new Vector2(10, 28) - vCOMOffset, fColliderSize);   //stingering
            xAttackLoader.llxAllColliders[3][1] = SphereCollider.CreateShell(new Vector2(23, 28) - vCOMOffset, fColliderSize);
            xAttackLoader.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(10, 28) - vCOMOffset, fColliderSize);   //Stabstop
            xAttackLoader.llxAllColliders[4][1] = SphereCollider.CreateShell(new Vector2(23, 28) - vCOMOffset, fColliderSize);
            xAttackLoader.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(10, 28) - vCOMOffset, fColliderSize);   //wind down
            xAttackLoader.llxAllColliders[5][1] = SphereCollider.CreateShell(new Vector2(23, 28) - vCOMOffset, fColliderSize);

            xAttackLoader.enEffectEvent = HitEffectMap.HitEffectEvent.MillionStabRight;
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);
            #endregion Million Stab

            // Used by the four power-attack entries 144 to 147: breaking power 5, knockback left
            // unset.
            AStat = new AttackStats();
            AStat.iBreakingPower = 5;
            #region Power Attack 1L
            xAttackLoader = new AttackPhaseLoader();
            // Key 144 is the up-facing power attack.
            xAttackCollection.Add(144, xAttackLoader);
            xAttackLoader.xAttackStats = AStat;
            

            vCOMOffset = new Vector2(15, 42);
            fColliderSize = 12;
            // Fifteen phases are made, but only phases 1 to 8 receive colliders here; phase 0 and
            // phases 9 to 14 stay as FillEmptyList left them.
            xAttackLoader.FillEmptyList(15, 1);

            // This entry uses a BoxCollider rather than spheres. The value in xSweetSpot is placed
            // in phases 1 to 5.
            BoxCollider xSweetSpot = new BoxCollider(43, 50, 0, new Vector2(0, -25), null, 0, null);
            xAttackLoader.llxAllColliders[1][0] = xSweetSpot;
            xAttackLoader.llxAllColliders[2][0] = xSweetSpot;
            xAttackLoader.llxAllColliders[3][0] = xSweetSpot;
            xAttackLoader.llxAllColliders[4][0] = xSweetSpot;
            xAttackLoader.llxAllColliders[5][0] = xSweetSpot;
            // Assigning a new BoxCollider to xSweetSpot does not change phases 1 to 5, which are
            // already written. Only phases 6 to 8 get this second box. Its Vector2 argument moves
            // from (0,-25) to (0,-40), in the same upward direction as this entry's StingerUp
            // event.
            xSweetSpot = new BoxCollider(27, 74, 0, new Vector2(0, -40), null, 0, null);
            xAttackLoader.llxAllColliders[6][0] = xSweetSpot;
            xAttackLoader.llxAllColliders[7][0] = xSweetSpot;
            xAttackLoader.llxAllColliders[8][0] = xSweetSpot;
            
            xAttackLoader.enEffectEvent = HitEffectMap.HitEffectEvent.StingerUp;
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);
            #endregion Power Attack 1L
            #region Power Attack 1R
            xAttackLoader = new AttackPhaseLoader();
            // Key 145 is the right-facing power attack and uses the same AStat as key 144.
            xAttackCollection.Add(145, xAttackLoader);
            xAttackLoader.xAttackStats = AStat;
            

            vCOMOffset = new Vector2(17, 35);
            fColliderSize = 13;
            xAttackLoader.FillEmptyList(15, 1);

            // The right-facing boxes use Vector2 (25,-7) for phases 1 to 5 and (44,-7) for phases
            // 6 to 8.
            xSweetSpot = new BoxCollider(50, 39, 0, new Vector2(25, -7), null, 0, null);
            xAttackLoader.llxAllColliders[1][0] = xSweetSpot;
            xAttackLoader.llxAllColliders[2][0] = xSweetSpot;
            xAttackLoader.llxAllColliders[3][0] = xSweetSpot;
            xAttackLoader.llxAllColliders[4][0] = xSweetSpot;
            xAttackLoader.llxAllColliders[5][0] = xSweetSpot;
            // The second box's 75 and 27 are close to the up-facing second box's 27 and 74 with
            // the two numbers swapped.
            xSweetSpot = new BoxCollider(75, 27, 0, new Vector2(44, -7), null, 0, null);
            xAttackLoader.llxAllColliders[6][0] = xSweetSpot;
            xAttackLoader.llxAllColliders[7][0] = xSweetSpot;
            xAttackLoader.llxAllColliders[8][0] = xSweetSpot;
            
            xAttackLoader.enEffectEvent = HitEffectMap.HitEffectEvent.MillionStabRight;
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);
            #endregion Power Attack 1R

            #region Power Attack 2L
            xAttackLoader = new AttackPhaseLoader();
            // Key 146 is the down-facing power attack.
            xAttackCollection.Add(146, xAttackLoader);
            xAttackLoader.xAttackStats = AStat;
            
            
            vCOMOffset = new Vector2(21, 33);
            fColliderSize = 13;
            xAttackLoader.FillEmptyList(15, 1);

            // The down-facing boxes use Vector2 (0,25) for phases 1 to 5 and (0,37) for phases 6
            // to 8, the up-facing offsets with their sign flipped.
            xSweetSpot = new BoxCollider(40, 50, 0, new Vector2(0, 25), null, 0, null);
            xAttackLoader.llxAllColliders[1][0] = xSweetSpot;
            xAttackLoader.llxAllColliders[2][0] = xSweetSpot;
            xAttackLoader.llxAllColliders[3][0] = xSweetSpot;
            xAttackLoader.llxAllColliders[4][0] = xSweetSpot;
            xAttackLoader.llxAllColliders[5][0] = xSweetSpot;
            xSweetSpot = new BoxCollider(27, 71, 0, new Vector2(0, 37), null, 0, null);
            xAttackLoader.llxAllColliders[6][0] = xSweetSpot;
            xAttackLoader.llxAllColliders[7][0] = xSweetSpot;
            xAttackLoader.llxAllColliders[8][0] = xSweetSpot;
            
            xAttackLoader.enEffectEvent = HitEffectMap.HitEffectEvent.MillionStabDown;
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);
            #endregion Power Attack 2L
            #region Power Attack 2R
            xAttackLoader = new AttackPhaseLoader();
            // Key 147 is the last entry added before the dictionary is handed to xMasterList.
            xAttackCollection.Add(147, xAttackLoader);
            xAttackLoader.xAttackStats = AStat;


            vCOMOffset = new Vector2(42, 35);
            fColliderSize = 13;
            xAttackLoader.FillEmptyList(15, 1);

            // Key 147 mirrors key 145 with x negated: (-25,-7), then (-44,-7), with the same box
            // sizes.
            xSweetSpot = new BoxCollider(50, 39, 0, new Vector2(-25, -7), null, 0, null);
            xAttackLoader.llxAllColliders[1][0] = xSweetSpot;
            xAttackLoader.llxAllColliders[2][0] = xSweetSpot;
            xAttackLoader.llxAllColliders[3][0] = xSweetSpot;
            xAttackLoader.llxAllColliders[4][0] = xSweetSpot;
            xAttackLoader.llxAllColliders[5][0] = xSweetSpot;
            xSweetSpot = new BoxCollider(75, 27, 0, new Vector2(-44, -7), null, 0, null);
            xAttackLoader.llxAllColliders[6][0] = xSweetSpot;
            xAttackLoader.llxAllColliders[7][0] = xSweetSpot;
            xAttackLoader.llxAllColliders[8][0] = xSweetSpot;
            
            // Key 147 reuses MillionStabRight, as keys 127, 135 and 139 do for their left-reaching
            // colliders.
            xAttackLoader.enEffectEvent = HitEffectMap.HitEffectEvent.MillionStabRight;
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAttackLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);
            #endregion Power Attack 2R
            
            //Save All
            xMasterList.Add("OneHanded", xAttackCollection);
        }
    }
}
