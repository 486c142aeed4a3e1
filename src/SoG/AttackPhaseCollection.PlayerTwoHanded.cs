/*
 * Builds the collider timelines for the two-handed weapon's player attacks and registers them in
 * the shared master list under "TwoHanded". The single method fills a local dictionary, keyed by
 * attack code, with 28 loaders in seven groups of four. For each loader it sets these things in
 * order: an AttackStats object, a frame-by-slot grid sized with FillEmptyList, sphere shells
 * placed in chosen frame and slot cells, an optional null frame, a hit effect event and three
 * collision layers. Within a group, loaders usually share one AttackStats instance, so changing a
 * field on it affects the whole group. Nothing is visible outside the method until the final
 * xMasterList.Add call.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SoG
{
    /// <summary>
    /// Contains the actual collider data for all attacks.
    /// </summary>
    public partial class AttackPhaseCollection
    {




        /// <summary>
        /// Fills one local dictionary and hands it to xMasterList at the very end. A loader's data
        /// must therefore be complete before that call, and adding a loader after it would not
        /// register it under "TwoHanded".
        /// </summary>
        private void InitPlayerAttackPhases_TwoHanded()
        {
            // Keys are the attack codes cast to ushort. Dictionary.Add throws ArgumentException on
            // a duplicate key, so each code in this method must be different.
            Dictionary<ushort, AttackPhaseLoader> xLoaders = new Dictionary<ushort, AttackPhaseLoader>();


            //Test Metor Swing
            AttackPhaseLoader xLoader;
            // This one object is assigned to all four base loaders below, not copied. A later
            // change to any of its fields changes all four attacks at once.
            AttackStats xStats = new AttackStats();
            xStats.fKnockBack = 13f;
            xStats.fSelfKnockback = 6.5f;     //Restored to normal.
            xStats.iBreakingPower = 1;      //Really small, more of an annoyance.
            // The heavy set below is given the same handle string, so the base and heavy loaders
            // report the same handle while keeping separate stat objects.
            xStats.sAttackHandle = "2HBasic";

            xLoader = new AttackPhaseLoader();
            // The enum member is cast to ushort to match the dictionary's key type.
            xLoaders.Add((ushort)UberCode.two_handed_base1, xLoader);

            // Shares xStats by reference with base2 to base4.
            xLoader.xAttackStats = xStats;
            xLoader.FillEmptyList(15, 2);       //Normal sword is 8 frames, 2 Sides. 2 copies of each frame.

            //Gather loading frames.
            //Gather sweeping frames
            xLoader.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(-15f - 15f, -11f), 11);
            // Frame 4 gets two shells: slot 0 at (-15 - 15, -11) = (-30, -11) with size 11, and
            // slot 1 at (-6, -12) with size 14. Frames 0 to 3 keep whatever FillEmptyList put
            // there.
            xLoader.llxAllColliders[4][1] = SphereCollider.CreateShell(new Vector2(-6f, -12f), 14);

            // Frames 5 and 6 each fill only slot 0. The sweep's shells move from (-7, -18) to (21,
            // -16), left to right across the front.
            xLoader.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(-7f, -18f), 18);

            xLoader.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(21f, -16f), 17);

            // Frame 7 keeps its list object, but both of its slots are set to null one at a time.
            // Frame 8 below is handled differently: the whole frame entry is replaced.
            xLoader.llxAllColliders[7][0] = null;
            xLoader.llxAllColliders[7][1] = null;

            // Here the frame-level entry itself becomes null, not just its slots. This is a
            // different state from frame 7's list of null slots.
            xLoader.llxAllColliders[8] = null;      //Terminate Empty.

            // Base1 to base3 use TwoHandedRight, and base4 uses TwoHandedLeft.
            xLoader.enEffectEvent = HitEffectMap.HitEffectEvent.TwoHandedRight;

            // Every loader in this method adds these same three layers in this same order:
            // Enemies, DynamicEnvironment, StaticEnvironment.
            xLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);

            xLoader = new AttackPhaseLoader();
            // Casting to int still compiles against a ushort key. The cast enum member is a
            // constant expression, and C# converts an int constant to ushort implicitly when its
            // value fits in 0 to 65535.
            xLoaders.Add((int)UberCode.two_handed_base2, xLoader);

            xLoader.xAttackStats = xStats;
            xLoader.FillEmptyList(15, 2);       //Normal sword is 8 frames, 2 Sides. 2 copies of each frame.

            //Gather loading frames.
            //Gather sweeping frames
            xLoader.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(7f, -30f), 11);
            // Base2 and base4 are mirror images. Every shell here has its x negated in base4, for
            // example (7, -15) here and (-7, -15) there, with the same y values and sizes.
            xLoader.llxAllColliders[4][1] = SphereCollider.CreateShell(new Vector2(7f, -15f), 11);

            xLoader.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(22f, -10f), 19);

            xLoader.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(15f, 13f), 18);

            // The y argument is the int literal 14, which is converted to float. It gives the same
            // point as 14f.
            xLoader.llxAllColliders[7][0] = SphereCollider.CreateShell(new Vector2(10f, 14), 18);

            xLoader.llxAllColliders[8] = null;      //Terminate Empty.

            // Base2 uses TwoHandedRight while its mirror, base4, uses TwoHandedLeft.
            xLoader.enEffectEvent = HitEffectMap.HitEffectEvent.TwoHandedRight;

            xLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);

            xLoader = new AttackPhaseLoader();
            // Base3 places shells only in frames 4, 5 and 6. Frame 7 is not touched, so it keeps
            // its FillEmptyList contents.
            xLoaders.Add((ushort)UberCode.two_handed_base3, xLoader);

            xLoader.xAttackStats = xStats;
            xLoader.FillEmptyList(15, 2);       //Normal sword is 8 frames, 2 Sides. 2 copies of each frame.

            //Gather loading frames.
            //Gather sweeping frames
            xLoader.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(18f, 2f), 18);

            // The sweep moves from (18, 2) in frame 4 to (13, 16) in frame 5, and on to the far
            // side in frame 6.
            xLoader.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(13f, 16f), 19);

            xLoader.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(-19f, 12f), 19);
            // Frame 6 has two shells: a size-19 shell at (-19, 12) and a smaller size-10 shell
            // further out at (-32, 0).
            xLoader.llxAllColliders[6][1] = SphereCollider.CreateShell(new Vector2(-32f, 0), 10);

            // As in base1 and base2, frame 8 is replaced outright, so base3's active shells end at
            // frame 6.
            xLoader.llxAllColliders[8] = null;      //Terminate Empty.

            xLoader.enEffectEvent = HitEffectMap.HitEffectEvent.TwoHandedRight;

            xLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);

            xLoader = new AttackPhaseLoader();
            // This is the mirror of base2, built with the same frame layout and with x negated.
            xLoaders.Add((ushort)UberCode.two_handed_base4, xLoader);

            xLoader.xAttackStats = xStats;
            xLoader.FillEmptyList(15, 2);       //Normal sword is 8 frames, 2 Sides. 2 copies of each frame.

            //Gather loading frames.
            //Gather sweeping frames
            xLoader.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(-7f, -30f), 11);
            xLoader.llxAllColliders[4][1] = SphereCollider.CreateShell(new Vector2(-7f, -15f), 11);

            xLoader.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(-22f, -10f), 19);

            xLoader.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(-15f, 13f), 18);

            xLoader.llxAllColliders[7][0] = SphereCollider.CreateShell(new Vector2(-10f, 14), 18);

            xLoader.llxAllColliders[8] = null;      //Terminate Empty.

            // This is the only base loader set to TwoHandedLeft.
            xLoader.enEffectEvent = HitEffectMap.HitEffectEvent.TwoHandedLeft;

            xLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);


            /// Heavy/Cellar

            xStats = new AttackStats();
            // A fresh object, so heavy tuning here cannot change the base loaders that still hold
            // the earlier instance. The fields not set here keep whatever AttackStats starts with.
            xStats.fKnockBack = 13f;
            xStats.fDamageModifier = 1f;
            xStats.fSelfKnockback = 6.5f;     //Restored to normal.
            xStats.sAttackHandle = "2HBasic";


            xLoader = new AttackPhaseLoader();
            xLoaders.Add((ushort)UberCode.two_handed_heavy1, xLoader);

            xLoader.xAttackStats = xStats;

            // Each heavy shell is written as a point minus a per-attack anchor. Here the anchor is
            // (19 + 29, 59 - 7) = (48, 52).
            Vector2 v2Temp = new Vector2(19f + 29f, 59f + -7f);

            // Second argument 1: the heavy loaders only write slot 0 of each frame.
            xLoader.FillEmptyList(15, 1);
            // Worked through: (69, 39) - (48, 52) = (21, -13) with size 13. The next frames move
            // to (-1, -21), (-20, -18) and (-26, -12).
            xLoader.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(69f, 39f) - v2Temp, 13);
            xLoader.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(47f, 31f) - v2Temp, 18);
            xLoader.llxAllColliders[7][0] = SphereCollider.CreateShell(new Vector2(28f, 34f) - v2Temp, 18);
            xLoader.llxAllColliders[8][0] = SphereCollider.CreateShell(new Vector2(22f, 40f) - v2Temp, 14);
            // Replaces frame 9, so the heavy shells occupy frames 5 to 8 only. The same frame
            // window is used by all four heavy loaders.
            xLoader.llxAllColliders[9] = null;      //Terminate Empty.
            // Heavy1 to heavy3 use TwoHandedLeft, and heavy4 uses TwoHandedRight.
            xLoader.enEffectEvent = HitEffectMap.HitEffectEvent.TwoHandedLeft;
            xLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);

            xLoader = new AttackPhaseLoader();
            xLoaders.Add((ushort)UberCode.two_handed_heavy2, xLoader);

            // The same heavy stats instance is shared by all four heavy loaders.
            xLoader.xAttackStats = xStats;

            // The anchor is (19, 59). Heavy2 and heavy4 come out as exact mirror images after the
            // subtraction.
            v2Temp = new Vector2(19f, 59f);

            xLoader.FillEmptyList(15, 1);
            // (34, 72) - (19, 59) = (15, 13). The following frames give (18, -4), (22, -21) and
            // (13, -25), each with the x negated in heavy4.
            xLoader.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(34f, 72f) - v2Temp, 18);
            xLoader.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(37f, 55f) - v2Temp, 18);
            xLoader.llxAllColliders[7][0] = SphereCollider.CreateShell(new Vector2(41f, 38f) - v2Temp, 18);
            xLoader.llxAllColliders[8][0] = SphereCollider.CreateShell(new Vector2(32f, 34f) - v2Temp, 15);
            xLoader.llxAllColliders[9] = null;      //Terminate Empty.
            xLoader.enEffectEvent = HitEffectMap.HitEffectEvent.TwoHandedLeft;
            xLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);

            xLoader = new AttackPhaseLoader();
            xLoaders.Add((ushort)UberCode.two_handed_heavy3, xLoader);

            xLoader.xAttackStats = xStats;

            // The anchor is (39, 59 - 28) = (39, 31).
            v2Temp = new Vector2(39f, 59f - 28f);

            xLoader.FillEmptyList(15, 1);
            // (25, 37) - (39, 31) = (-14, 6). The next frames give (3, 21), (17, 5) and (29, -2),
            // so this heavy swing moves from left to right.
            xLoader.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(25f, 37f) - v2Temp, 18);
            xLoader.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(42f, 52f) - v2Temp, 18);
            xLoader.llxAllColliders[7][0] = SphereCollider.CreateShell(new Vector2(56f, 36f) - v2Temp, 18);
            xLoader.llxAllColliders[8][0] = SphereCollider.CreateShell(new Vector2(68f, 29f) - v2Temp, 14);
            xLoader.llxAllColliders[9] = null;      //Terminate Empty.
            xLoader.enEffectEvent = HitEffectMap.HitEffectEvent.TwoHandedLeft;
            xLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);

            xLoader = new AttackPhaseLoader();
            xLoaders.Add((ushort)UberCode.two_handed_heavy4, xLoader);

            xLoader.xAttackStats = xStats;

            // The anchor is (41, 59). It was chosen so that this loader mirrors heavy2.
            v2Temp = new Vector2(41f, 59f);

            xLoader.FillEmptyList(15, 1);
            // (26, 72) - (41, 59) = (-15, 13), which mirrors heavy2's (15, 13). The sizes 18, 18,
            // 18 and 15 match heavy2's.
            xLoader.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(26f, 72f) - v2Temp, 18);
            xLoader.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(23f, 55f) - v2Temp, 18);
            xLoader.llxAllColliders[7][0] = SphereCollider.CreateShell(new Vector2(19f, 38f) - v2Temp, 18);
            xLoader.llxAllColliders[8][0] = SphereCollider.CreateShell(new Vector2(28f, 34f) - v2Temp, 15);
            xLoader.llxAllColliders[9] = null;      //Terminate Empty.
            // This is the only heavy loader using TwoHandedRight; its mirror, heavy2, uses
            // TwoHandedLeft.
            xLoader.enEffectEvent = HitEffectMap.HitEffectEvent.TwoHandedRight;
            xLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);

            /// upward vertical combo

            xStats = new AttackStats();
            // No sAttackHandle is set here, unlike the base and heavy stats.
            xStats.fKnockBack = 30f;
            xStats.fSelfKnockback = 20f;     //Half.
            xStats.iBreakingPower = 6;

            xLoader = new AttackPhaseLoader();
            xLoaders.Add((int)UberCode.two_handed_upward_combo1, xLoader);

            // All four upward loaders share this stats object.
            xLoader.xAttackStats = xStats;     //Normal sword strikes off of 13.
            xLoader.FillEmptyList(15, 1);
            // The offset works out to -(40, 50) + (40, 28) = (0, -22). The shell sits straight up
            // on the y axis.
            xLoader.llxAllColliders[8][0] = SphereCollider.CreateShell(-new Vector2(40, 50) + new Vector2(40, 28), 16);
            // Only frame 8 holds a shell, and frame 13 is replaced with null. Frames 9 to 12 keep
            // their FillEmptyList contents.
            xLoader.llxAllColliders[13] = null;     //End at 13.
            xLoader.enEffectEvent = HitEffectMap.HitEffectEvent.OverHead;
            xLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);

            xLoader = new AttackPhaseLoader();
            xLoaders.Add((int)UberCode.two_handed_upward_combo2, xLoader);

            xLoader.xAttackStats = xStats;     //Normal sword strikes off of 13.
            xLoader.FillEmptyList(15, 1);

            // (78, 62) - (53, 62) = (25, 0), so the shell sits directly to the right.
            xLoader.llxAllColliders[8][0] = SphereCollider.CreateShell(new Vector2(78, 62) - new Vector2(53, 62), 16);
            xLoader.llxAllColliders[13] = null;     //End at 13.
            xLoader.enEffectEvent = HitEffectMap.HitEffectEvent.OverHead;
            xLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);

            xLoader = new AttackPhaseLoader();
            xLoaders.Add((int)UberCode.two_handed_upward_combo3, xLoader);

            xLoader.xAttackStats = xStats;     //Normal sword strikes off of 13.
            xLoader.FillEmptyList(15, 1);

            // (42, 73) - (40, 56) = (2, 17), so the shell sits almost straight down.
            xLoader.llxAllColliders[8][0] = SphereCollider.CreateShell(new Vector2(42, 73) - new Vector2(40, 56), 16);
            xLoader.llxAllColliders[13] = null;     //End at 13.
            xLoader.enEffectEvent = HitEffectMap.HitEffectEvent.OverHead;
            xLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);

            xLoader = new AttackPhaseLoader();
            xLoaders.Add((int)UberCode.two_handed_upward_combo4, xLoader);

            xLoader.xAttackStats = xStats;     //Normal sword strikes off of 13.
            xLoader.FillEmptyList(15, 1);
            // (28, 62) - (53, 62) = (-25, 0), so the shell sits directly to the left. The four
            // upward loaders cover up, right, down and left.
            xLoader.llxAllColliders[8][0] = SphereCollider.CreateShell(new Vector2(28, 62) - new Vector2(53, 62), 16);
            xLoader.llxAllColliders[13] = null;     //End at 13.
            xLoader.enEffectEvent = HitEffectMap.HitEffectEvent.OverHead;
            xLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);

            /// Downward vertical combo

            xStats = new AttackStats();
            // The downward combo uses separate stats, with tripled damage modifier and lower
            // knockback than the upward set.
            xStats.fKnockBack = 15f;
            xStats.fDamageModifier = 3;
            xStats.fSelfKnockback = 10f;     //Half.
            xStats.iBreakingPower = 6;
            xStats.iVisualBreakingPowerOverride = 1;
            // This starting value, (0, -1), is the direction kept by downward combo1. Combos 2 to
            // 4 replace it on their own copies.
            xStats.v2KnockbackDirectionOverride = new Vector2(0, -1);

            xStats.bDoesNotBreakIce = true;

            // Each downward loader gets its own copy made with CopyStats. That lets one loader
            // change the knockback direction without touching the others. The template xStats
            // itself is never assigned to a loader.
            AttackStats xBaseStat = new AttackStats();
            xBaseStat.CopyStats(xStats);

            xLoader = new AttackPhaseLoader();
            xLoaders.Add((int)UberCode.two_handed_downward_combo1, xLoader);

            xLoader.xAttackStats = xBaseStat;     //Normal sword strikes off of 13.
            xLoader.FillEmptyList(15, 1);
            // Frames 1 and 8 both get the shell at (0, -22) with size 16, the same offset as
            // upward combo1, so this attack has two separate active frames.
            xLoader.llxAllColliders[1][0] = SphereCollider.CreateShell(-new Vector2(40, 50) + new Vector2(40, 28), 16);
            xLoader.llxAllColliders[8][0] = SphereCollider.CreateShell(-new Vector2(40, 50) + new Vector2(40, 28), 16);
            xLoader.llxAllColliders[13] = null;     //End at 13.
            xLoader.enEffectEvent = HitEffectMap.HitEffectEvent.OverHead;
            xLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);

            xLoader = new AttackPhaseLoader();
            xLoaders.Add((int)UberCode.two_handed_downward_combo2, xLoader);

            // A new copy must be made before the override is changed. Writing to the previous
            // xBaseStat would change combo1's stats as well.
            xBaseStat = new AttackStats();
            xBaseStat.CopyStats(xStats);
            // The knockback direction matches the side the shell sits on: the collider is at (25,
            // 0) and the push is (1, 0).
            xBaseStat.v2KnockbackDirectionOverride = new Vector2(1, 0);
            xLoader.xAttackStats = xBaseStat;     //Normal sword strikes off of 13.
            xLoader.FillEmptyList(15, 1);
            xLoader.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(78, 62) - new Vector2(53, 62), 16);
            xLoader.llxAllColliders[8][0] = SphereCollider.CreateShell(new Vector2(78, 62) - new Vector2(53, 62), 16);
            xLoader.llxAllColliders[13] = null;     //End at 13.
            xLoader.enEffectEvent = HitEffectMap.HitEffectEvent.OverHead;
            xLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);

            xLoader = new AttackPhaseLoader();
            xLoaders.Add((int)UberCode.two_handed_downward_combo3, xLoader);

            xBaseStat = new AttackStats();
            xBaseStat.CopyStats(xStats);
            // The shell is at (2, 17), below the origin, and the knockback is (0, 1), also
            // downward.
            xBaseStat.v2KnockbackDirectionOverride = new Vector2(0, 1);

            xLoader.xAttackStats = xBaseStat;     //Normal sword strikes off of 13.
            xLoader.FillEmptyList(15, 1);
            xLoader.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(42, 73) - new Vector2(40, 56), 16);
            xLoader.llxAllColliders[8][0] = SphereCollider.CreateShell(new Vector2(42, 73) - new Vector2(40, 56), 16);
            xLoader.llxAllColliders[13] = null;     //End at 13.
            xLoader.enEffectEvent = HitEffectMap.HitEffectEvent.OverHead;
            xLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);

            xLoader = new AttackPhaseLoader();
            xLoaders.Add((int)UberCode.two_handed_downward_combo4, xLoader);

            xBaseStat = new AttackStats();
            xBaseStat.CopyStats(xStats);
            // The shell is at (-25, 0) and the knockback is (-1, 0), so all four downward loaders
            // push away from the side they hit on.
            xBaseStat.v2KnockbackDirectionOverride = new Vector2(-1, 0);

            xLoader.xAttackStats = xBaseStat;     //Normal sword strikes off of 13.
            xLoader.FillEmptyList(15, 1);
            // Frames 1 and 8 share this offset, as in the other downward loaders.
            xLoader.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(28, 62) - new Vector2(53, 62), 16);
            xLoader.llxAllColliders[8][0] = SphereCollider.CreateShell(new Vector2(28, 62) - new Vector2(53, 62), 16);
            xLoader.llxAllColliders[13] = null;     //End at 13.
            xLoader.enEffectEvent = HitEffectMap.HitEffectEvent.OverHead;
            xLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);


            /// Leaping attack


            xStats = new AttackStats();
            // Only three fields are set. fSelfKnockback and sAttackHandle stay at whatever
            // AttackStats starts with.
            xStats.fKnockBack = 15f;
            xStats.fDamageModifier = 1.25f;
            xStats.iBreakingPower = 1;

            xLoader = new AttackPhaseLoader();
            xLoaders.Add((int)UberCode.two_handed_leaping1, xLoader);

            xLoader.xAttackStats = xStats;     //Normal sword strikes off of 13.
            // Frames 0 to 5 hold shells. No frame is nulled out, unlike the base, heavy and
            // vertical loaders.
            xLoader.FillEmptyList(18, 2);
            // All leaping and sweep shells are a point minus the anchor (45, 45) with size 25. For
            // example, (35, 29) - (45, 45) = (-10, -16).
            xLoader.llxAllColliders[0][0] = SphereCollider.CreateShell(new Vector2(35, 29) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(57, 32) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[2][0] = SphereCollider.CreateShell(new Vector2(62, 63) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[3][0] = SphereCollider.CreateShell(new Vector2(30, 62) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(27, 35) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(44, 26) - new Vector2(45, 45), 25);
            // Every leaping and sweep loader uses TwoHandedRight.
            xLoader.enEffectEvent = HitEffectMap.HitEffectEvent.TwoHandedRight;
            xLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);

            xLoader = new AttackPhaseLoader();
            xLoaders.Add((int)UberCode.two_handed_leaping2, xLoader);

            xLoader.xAttackStats = xStats;     //Normal sword strikes off of 13.
            xLoader.FillEmptyList(18, 2);
            xLoader.llxAllColliders[0][0] = SphereCollider.CreateShell(new Vector2(65, 37) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(55, 65) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[2][0] = SphereCollider.CreateShell(new Vector2(27, 58) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[3][0] = SphereCollider.CreateShell(new Vector2(27, 27) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(53, 30) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(65, 57) - new Vector2(45, 45), 25);
            xLoader.enEffectEvent = HitEffectMap.HitEffectEvent.TwoHandedRight;
            xLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);

            xLoader = new AttackPhaseLoader();
            xLoaders.Add((int)UberCode.two_handed_leaping3, xLoader);

            xLoader.xAttackStats = xStats;     //Normal sword strikes off of 13.
            xLoader.FillEmptyList(18, 2);
            xLoader.llxAllColliders[0][0] = SphereCollider.CreateShell(new Vector2(58, 62) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(26, 62) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[2][0] = SphereCollider.CreateShell(new Vector2(26, 37) - new Vector2(45, 45), 25);
            // Leaping3 is the only leaping loader with a second slot filled. Frame 2 has shells at
            // (-19, -8) and (-2, -19).
            xLoader.llxAllColliders[2][1] = SphereCollider.CreateShell(new Vector2(43, 26) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[3][0] = SphereCollider.CreateShell(new Vector2(65, 37) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(27, 59) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(30, 64) - new Vector2(45, 45), 25);
            xLoader.enEffectEvent = HitEffectMap.HitEffectEvent.TwoHandedRight;
            xLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);

            xLoader = new AttackPhaseLoader();
            xLoaders.Add((int)UberCode.two_handed_leaping4, xLoader);

            xLoader.xAttackStats = xStats;     //Normal sword strikes off of 13.
            xLoader.FillEmptyList(18, 2);
            xLoader.llxAllColliders[0][0] = SphereCollider.CreateShell(new Vector2(26, 56) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(25, 25) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[2][0] = SphereCollider.CreateShell(new Vector2(58, 28) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[3][0] = SphereCollider.CreateShell(new Vector2(59, 61) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(27, 59) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(24, 35) - new Vector2(45, 45), 25);
            xLoader.enEffectEvent = HitEffectMap.HitEffectEvent.TwoHandedRight;
            xLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);



            /// Dual sweep Left

            xStats = new AttackStats();
            // This instance is shared by all eight loaders that follow: the four super loaders and
            // the four superflip loaders, since no new AttackStats is created before the superflip
            // group.
            xStats.fKnockBack = 4f;
            xStats.fDamageModifier = 1.25f;
            xStats.iBreakingPower = 2;

            xLoader = new AttackPhaseLoader();
            xLoaders.Add((int)UberCode.two_handed_super1, xLoader);

            xLoader.xAttackStats = xStats;     //Normal sword strikes off of 13.
            // Frames 0 to 10 are filled, which is eleven frames. That is longer than the leaping
            // attacks' six.
            xLoader.FillEmptyList(18, 2);
            xLoader.llxAllColliders[0][0] = SphereCollider.CreateShell(new Vector2(33, 27) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(60, 34) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[2][0] = SphereCollider.CreateShell(new Vector2(60, 62) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[3][0] = SphereCollider.CreateShell(new Vector2(27, 58) - new Vector2(45, 45), 25);
            // Super1 frames 4 to 9 repeat leaping1 frames 0 to 5 point for point. Frames 0 to 3
            // and 10 are added around them.
            xLoader.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(35, 29) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(57, 32) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(62, 63) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[7][0] = SphereCollider.CreateShell(new Vector2(30, 62) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[8][0] = SphereCollider.CreateShell(new Vector2(27, 35) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[9][0] = SphereCollider.CreateShell(new Vector2(44, 26) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[10][0] = SphereCollider.CreateShell(new Vector2(61, 25) - new Vector2(45, 45), 25);
            xLoader.enEffectEvent = HitEffectMap.HitEffectEvent.TwoHandedRight;
            xLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);

            xLoader = new AttackPhaseLoader();
            xLoaders.Add((int)UberCode.two_handed_super2, xLoader);

            xLoader.xAttackStats = xStats;     //Normal sword strikes off of 13.
            xLoader.FillEmptyList(18, 2);
            xLoader.llxAllColliders[0][0] = SphereCollider.CreateShell(new Vector2(60, 36) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(53, 62) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[2][0] = SphereCollider.CreateShell(new Vector2(30, 56) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[3][0] = SphereCollider.CreateShell(new Vector2(30, 29) - new Vector2(45, 45), 25);
            // Super2 frames 4 to 9 repeat leaping2 frames 0 to 5.
            xLoader.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(65, 37) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(55, 65) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(27, 58) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[7][0] = SphereCollider.CreateShell(new Vector2(27, 27) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[8][0] = SphereCollider.CreateShell(new Vector2(53, 30) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[9][0] = SphereCollider.CreateShell(new Vector2(65, 57) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[10][0] = SphereCollider.CreateShell(new Vector2(62, 64) - new Vector2(45, 45), 25);
            xLoader.enEffectEvent = HitEffectMap.HitEffectEvent.TwoHandedRight;
            xLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);

            xLoader = new AttackPhaseLoader();
            xLoaders.Add((int)UberCode.two_handed_super3, xLoader);

            xLoader.xAttackStats = xStats;     //Normal sword strikes off of 13.
            xLoader.FillEmptyList(18, 2);

            // Super3 repeats leaping3's frames 0 to 5 at the start, including the two-shell frame
            // 2, and not at frames 4 to 9 as super1, super2 and super4 do.
            xLoader.llxAllColliders[0][0] = SphereCollider.CreateShell(new Vector2(58, 62) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(26, 62) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[2][0] = SphereCollider.CreateShell(new Vector2(26, 37) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[2][1] = SphereCollider.CreateShell(new Vector2(43, 26) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[3][0] = SphereCollider.CreateShell(new Vector2(65, 37) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(27, 59) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(30, 64) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(32, 25) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[7][0] = SphereCollider.CreateShell(new Vector2(62, 25) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[8][0] = SphereCollider.CreateShell(new Vector2(65, 27) - new Vector2(45, 45), 25);
            // Frame 8 holds two shells: (20, -18) and (13, 17) after subtracting the anchor.
            xLoader.llxAllColliders[8][1] = SphereCollider.CreateShell(new Vector2(58, 62) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[9][0] = SphereCollider.CreateShell(new Vector2(37, 62) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[10][0] = SphereCollider.CreateShell(new Vector2(27, 51) - new Vector2(45, 45), 25);
            xLoader.enEffectEvent = HitEffectMap.HitEffectEvent.TwoHandedRight;
            xLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);

            xLoader = new AttackPhaseLoader();
            xLoaders.Add((int)UberCode.two_handed_super4, xLoader);

            // Same shared dual-sweep stats as super1 to super3.
            xLoader.xAttackStats = xStats;
            xLoader.FillEmptyList(18, 2);

            xLoader.llxAllColliders[0][0] = SphereCollider.CreateShell(new Vector2(26, 55) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(27, 28) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[2][0] = SphereCollider.CreateShell(new Vector2(58, 30) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[3][0] = SphereCollider.CreateShell(new Vector2(57, 60) - new Vector2(45, 45), 25);
            // Super4 frames 4 to 9 repeat leaping4 frames 0 to 5.
            xLoader.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(26, 56) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(25, 25) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(58, 28) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[7][0] = SphereCollider.CreateShell(new Vector2(59, 61) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[8][0] = SphereCollider.CreateShell(new Vector2(27, 59) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[9][0] = SphereCollider.CreateShell(new Vector2(24, 35) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[10][0] = SphereCollider.CreateShell(new Vector2(29, 25) - new Vector2(45, 45), 25);
            xLoader.enEffectEvent = HitEffectMap.HitEffectEvent.TwoHandedRight;
            xLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);


            /// Dual sweep Right

            xLoader = new AttackPhaseLoader();
            // Superflip1 has every shell, the stats object and the effect event identical to
            // super1. Only the dictionary key differs.
            xLoaders.Add((int)UberCode.two_handed_superflip1, xLoader);

            xLoader.xAttackStats = xStats;     //Normal sword strikes off of 13.
            xLoader.FillEmptyList(18, 2);
            xLoader.llxAllColliders[0][0] = SphereCollider.CreateShell(new Vector2(33, 27) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(60, 34) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[2][0] = SphereCollider.CreateShell(new Vector2(60, 62) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[3][0] = SphereCollider.CreateShell(new Vector2(27, 58) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(35, 29) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(57, 32) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(62, 63) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[7][0] = SphereCollider.CreateShell(new Vector2(30, 62) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[8][0] = SphereCollider.CreateShell(new Vector2(27, 35) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[9][0] = SphereCollider.CreateShell(new Vector2(44, 26) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[10][0] = SphereCollider.CreateShell(new Vector2(61, 25) - new Vector2(45, 45), 25);
            xLoader.enEffectEvent = HitEffectMap.HitEffectEvent.TwoHandedRight;
            xLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);

            xLoader = new AttackPhaseLoader();
            // Identical in data to super2.
            xLoaders.Add((int)UberCode.two_handed_superflip2, xLoader);

            xLoader.xAttackStats = xStats;     //Normal sword strikes off of 13.
            xLoader.FillEmptyList(18, 2);
            xLoader.llxAllColliders[0][0] = SphereCollider.CreateShell(new Vector2(60, 36) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(53, 62) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[2][0] = SphereCollider.CreateShell(new Vector2(30, 56) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[3][0] = SphereCollider.CreateShell(new Vector2(30, 29) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(65, 37) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(55, 65) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(27, 58) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[7][0] = SphereCollider.CreateShell(new Vector2(27, 27) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[8][0] = SphereCollider.CreateShell(new Vector2(53, 30) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[9][0] = SphereCollider.CreateShell(new Vector2(65, 57) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[10][0] = SphereCollider.CreateShell(new Vector2(62, 64) - new Vector2(45, 45), 25);
            xLoader.enEffectEvent = HitEffectMap.HitEffectEvent.TwoHandedRight;
            xLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);

            xLoader = new AttackPhaseLoader();
            // Identical in data to super3, including the second slots in frames 2 and 8.
            xLoaders.Add((int)UberCode.two_handed_superflip3, xLoader);

            xLoader.xAttackStats = xStats;     //Normal sword strikes off of 13.
            xLoader.FillEmptyList(18, 2);

            xLoader.llxAllColliders[0][0] = SphereCollider.CreateShell(new Vector2(58, 62) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(26, 62) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[2][0] = SphereCollider.CreateShell(new Vector2(26, 37) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[2][1] = SphereCollider.CreateShell(new Vector2(43, 26) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[3][0] = SphereCollider.CreateShell(new Vector2(65, 37) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(27, 59) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(30, 64) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(32, 25) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[7][0] = SphereCollider.CreateShell(new Vector2(62, 25) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[8][0] = SphereCollider.CreateShell(new Vector2(65, 27) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[8][1] = SphereCollider.CreateShell(new Vector2(58, 62) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[9][0] = SphereCollider.CreateShell(new Vector2(37, 62) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[10][0] = SphereCollider.CreateShell(new Vector2(27, 51) - new Vector2(45, 45), 25);
            xLoader.enEffectEvent = HitEffectMap.HitEffectEvent.TwoHandedRight;
            xLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);

            xLoader = new AttackPhaseLoader();
            // Identical in data to super4.
            xLoaders.Add((int)UberCode.two_handed_superflip4, xLoader);

            xLoader.xAttackStats = xStats;     //Normal sword strikes off of 13.
            xLoader.FillEmptyList(18, 2);

            xLoader.llxAllColliders[0][0] = SphereCollider.CreateShell(new Vector2(26, 55) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(27, 28) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[2][0] = SphereCollider.CreateShell(new Vector2(58, 30) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[3][0] = SphereCollider.CreateShell(new Vector2(57, 60) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[4][0] = SphereCollider.CreateShell(new Vector2(26, 56) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[5][0] = SphereCollider.CreateShell(new Vector2(25, 25) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(58, 28) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[7][0] = SphereCollider.CreateShell(new Vector2(59, 61) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[8][0] = SphereCollider.CreateShell(new Vector2(27, 59) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[9][0] = SphereCollider.CreateShell(new Vector2(24, 35) - new Vector2(45, 45), 25);
            xLoader.llxAllColliders[10][0] = SphereCollider.CreateShell(new Vector2(29, 25) - new Vector2(45, 45), 25);
            xLoader.enEffectEvent = HitEffectMap.HitEffectEvent.TwoHandedRight;
            xLoader.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xLoader.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xLoader.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);

            // Registers all 28 loaders under "TwoHanded". This is the only line that makes them
            // visible outside this method.
            xMasterList.Add("TwoHanded", xLoaders);
        }

    }
}
