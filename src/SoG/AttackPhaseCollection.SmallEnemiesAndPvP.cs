/*
 * Builds the hit data for several small enemies' attacks, and lets player weapon attacks be
 * switched to also hit players. Each InitEnemyAttackPhases_ method makes one dictionary keyed by a
 * ushort phase number. It fills one AttackPhaseLoader per attack direction with stats, a per-frame
 * collider table and layers, then stores the dictionary in xMasterList under an enemy name.
 * FillEmptyList sizes the frame table before single entries are written, so every written index
 * has to fall inside that size. EnablePvP and DisablePvP go back over the already registered
 * OneHanded and TwoHanded entries, add or remove the Players layer on each phase, and record the
 * setting in the session data.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public partial class AttackPhaseCollection
    {
        /// <summary>
        /// Registers the four BrawlerBot swipes under keys 4 to 7, in the order up, right, down,
        /// left. All four use one template with knockback 25 and knockback to the owner turned off.
        /// </summary>
        private void InitEnemyAttackPhases_BrawlerBot()
        {
            Dictionary<UInt16, AttackPhaseLoader> dxAttackPhases;
            AttackPhaseLoader xNewAttackPhase;
            // Template passed to each phase through CopyStats. The direction override is then set
            // on each phase's own xAttackStats, never on this template.
            AttackStats xSwipeStats = new AttackStats();
            xSwipeStats.fKnockBack = 25;
            xSwipeStats.bKnockBackOwner = false;

            //--- Swipe Up ---//
            dxAttackPhases = new Dictionary<ushort, AttackPhaseLoader>();
            xNewAttackPhase = new AttackPhaseLoader();
            dxAttackPhases.Add(4, xNewAttackPhase);
            xNewAttackPhase.xAttackStats.CopyStats(xSwipeStats);
            xNewAttackPhase.xAttackStats.v2AttackDirectionOverride = new Vector2(0, -1);
            // Twelve frames with one collider slot each are expected here. Only frames 6 to 9 get
            // a hitbox, so the swipe can hit for four frames, and the other frames stay as
            // FillEmptyList left them.
            xNewAttackPhase.FillEmptyList(12, 1);
            // The upward swipe's sphere moves from y -2 to -7 to -15 and holds at -15 on frame 9.
            // Negative y is up, matching the (0, -1) direction override.
            xNewAttackPhase.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(0, -2), 10);
            xNewAttackPhase.llxAllColliders[7][0] = SphereCollider.CreateShell(new Vector2(0, -7), 10);
            xNewAttackPhase.llxAllColliders[8][0] = SphereCollider.CreateShell(new Vector2(0, -15), 10);
            xNewAttackPhase.llxAllColliders[9][0] = SphereCollider.CreateShell(new Vector2(0, -15), 10);
            AddStandardEnemyTargets(xNewAttackPhase);
            // Besides the standard enemy targets, DynamicEnvironment is added to this phase's
            // layers. The Ghosty and CrystalBeetle phases below don't get it.
            xNewAttackPhase.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            //--- Swipe Right ---//
            xNewAttackPhase = new AttackPhaseLoader();
            dxAttackPhases.Add(5, xNewAttackPhase);
            xNewAttackPhase.xAttackStats.CopyStats(xSwipeStats);
            xNewAttackPhase.xAttackStats.v2AttackDirectionOverride = new Vector2(1, 0);
            xNewAttackPhase.FillEmptyList(12, 1);
            // Side swipes use a smaller radius of 7, sit 4 units up, and step out 8, 12 and 15
            // along x. The left swipe mirrors these x values.
            xNewAttackPhase.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(8, -4), 7);
            xNewAttackPhase.llxAllColliders[7][0] = SphereCollider.CreateShell(new Vector2(12, -4), 7);
            xNewAttackPhase.llxAllColliders[8][0] = SphereCollider.CreateShell(new Vector2(15, -4), 7);
            xNewAttackPhase.llxAllColliders[9][0] = SphereCollider.CreateShell(new Vector2(15, -4), 7);
            AddStandardEnemyTargets(xNewAttackPhase);
            xNewAttackPhase.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            //--- Swipe Down ---//
            xNewAttackPhase = new AttackPhaseLoader();
            dxAttackPhases.Add(6, xNewAttackPhase);
            xNewAttackPhase.xAttackStats.CopyStats(xSwipeStats);
            xNewAttackPhase.xAttackStats.v2AttackDirectionOverride = new Vector2(0, 1);
            xNewAttackPhase.FillEmptyList(12, 1);
            // The downward reach is much shorter than the upward one: 2, 4 and 6 against -2, -7
            // and -15.
            xNewAttackPhase.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(0, 2), 10);
            xNewAttackPhase.llxAllColliders[7][0] = SphereCollider.CreateShell(new Vector2(0, 4), 10);
            xNewAttackPhase.llxAllColliders[8][0] = SphereCollider.CreateShell(new Vector2(0, 6), 10);
            xNewAttackPhase.llxAllColliders[9][0] = SphereCollider.CreateShell(new Vector2(0, 6), 10);
            AddStandardEnemyTargets(xNewAttackPhase);
            xNewAttackPhase.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            //--- Swipe Left ---//
            xNewAttackPhase = new AttackPhaseLoader();
            dxAttackPhases.Add(7, xNewAttackPhase);
            xNewAttackPhase.xAttackStats.CopyStats(xSwipeStats);
            xNewAttackPhase.xAttackStats.v2AttackDirectionOverride = new Vector2(-1, 0);
            xNewAttackPhase.FillEmptyList(12, 1);
            xNewAttackPhase.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(-8, -4), 7);
            xNewAttackPhase.llxAllColliders[7][0] = SphereCollider.CreateShell(new Vector2(-12, -4), 7);
            xNewAttackPhase.llxAllColliders[8][0] = SphereCollider.CreateShell(new Vector2(-15, -4), 7);
            xNewAttackPhase.llxAllColliders[9][0] = SphereCollider.CreateShell(new Vector2(-15, -4), 7);
            AddStandardEnemyTargets(xNewAttackPhase);
            xNewAttackPhase.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            // Registered under the name "BrawlerBot"; callers find these phases by this string.
            xMasterList.Add("BrawlerBot", dxAttackPhases);
        }

        /// <summary>
        /// Ghosty has only two lasso phases, key 9 for right and key 11 for left. Knockback 17 is
        /// the only value set on its template.
        /// </summary>
        private void InitEnemyAttackPhases_Ghosty()
        {
            Dictionary<UInt16, AttackPhaseLoader> dxAttackPhases;
            AttackPhaseLoader xNewAttackPhase;
            AttackStats xLassoStats = new AttackStats();
            xLassoStats.fKnockBack = 17;

            //--- Lasso Right ---//
            dxAttackPhases = new Dictionary<ushort, AttackPhaseLoader>();
            xNewAttackPhase = new AttackPhaseLoader();
            dxAttackPhases.Add(9, xNewAttackPhase);
            xNewAttackPhase.xAttackStats.CopyStats(xLassoStats);
            xNewAttackPhase.xAttackStats.v2AttackDirectionOverride = new Vector2(1, 0);
            // Offsets are given in sprite coordinates and shifted by subtracting this center. For
            // example, (20, 22) minus (12, 29) gives a sphere at (8, -7) relative to the attacker.
            Vector2 v2CollidersCenter = new Vector2(12, 29);
            xNewAttackPhase.FillEmptyList(2, 1);
            // Both frames of the two-frame list get the same radius-8 sphere, so the lasso can hit
            // for the whole phase.
            xNewAttackPhase.llxAllColliders[0][0] = SphereCollider.CreateShell(-v2CollidersCenter + new Vector2(20, 22), 8);
            xNewAttackPhase.llxAllColliders[1][0] = SphereCollider.CreateShell(-v2CollidersCenter + new Vector2(20, 22), 8);
            AddStandardEnemyTargets(xNewAttackPhase);

            //--- Lasso Left ---//
            xNewAttackPhase = new AttackPhaseLoader();
            dxAttackPhases.Add(11, xNewAttackPhase);
            xNewAttackPhase.xAttackStats.CopyStats(xLassoStats);
            xNewAttackPhase.xAttackStats.v2AttackDirectionOverride = new Vector2(-1, 0);
            // The left sprite uses a different center, so (6, 22) minus (15, 29) places the sphere
            // at (-9, -7). This is not an exact mirror of the right lasso's (8, -7).
            v2CollidersCenter = new Vector2(15, 29);
            xNewAttackPhase.FillEmptyList(2, 1);
            xNewAttackPhase.llxAllColliders[0][0] = SphereCollider.CreateShell(-v2CollidersCenter + new Vector2(6, 22), 8);
            xNewAttackPhase.llxAllColliders[1][0] = SphereCollider.CreateShell(-v2CollidersCenter + new Vector2(6, 22), 8);
            AddStandardEnemyTargets(xNewAttackPhase);

            xMasterList.Add("Ghosty", dxAttackPhases);
        }

        /// <summary>
        /// Builds CrystalBeetle's projectile phases under keys 16 to 19, one per direction. The
        /// stats are knockback 40, breaking power 4 and damage modifier 1.0.
        /// </summary>
        private void InitEnemyAttackPhases_CrystalBeetle()
        {
            Dictionary<UInt16, AttackPhaseLoader> dxAttackPhases;
            AttackPhaseLoader xNewAttackPhase;
            AttackStats xShootStats = new AttackStats();
            xShootStats = new AttackStats();
            xShootStats.fKnockBack = 40;
            // Knockback shield redistribution is set to Always for these shots; the other enemies
            // here leave it unset.
            xShootStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.Always;
            xShootStats.iBreakingPower = 4;
            xShootStats.fDamageModifier = 1.0f;          

            //--- PartialProjectile Up ---//
            dxAttackPhases = new Dictionary<ushort, AttackPhaseLoader>();
            xNewAttackPhase = new AttackPhaseLoader();
            dxAttackPhases.Add(16, xNewAttackPhase);
            // Unlike the other enemies, the stats object is assigned directly instead of passed
            // through CopyStats, and no direction override is set. All four directions therefore
            // carry identical stats.
            xNewAttackPhase.xAttackStats = xShootStats;
            xNewAttackPhase.FillEmptyList(16, 1);
            // Frames 0 to 2 of the sixteen get the same radius-15 sphere centred on the origin.
            // The four directions differ only by key, not by hitbox.
            xNewAttackPhase.llxAllColliders[0][0] = SphereCollider.CreateShell(new Vector2(0, 0), 15);
            xNewAttackPhase.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(0, 0), 15);
            xNewAttackPhase.llxAllColliders[2][0] = SphereCollider.CreateShell(new Vector2(0, 0), 15);
            AddStandardEnemyTargets(xNewAttackPhase);

            //--- PartialProjectile Right ---//
            xNewAttackPhase = new AttackPhaseLoader();
            dxAttackPhases.Add(17, xNewAttackPhase);
            xNewAttackPhase.xAttackStats = xShootStats;
            xNewAttackPhase.FillEmptyList(16, 1);
            xNewAttackPhase.llxAllColliders[0][0] = SphereCollider.CreateShell(new Vector2(0, 0), 15);
            xNewAttackPhase.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(0, 0), 15);
            xNewAttackPhase.llxAllColliders[2][0] = SphereCollider.CreateShell(new Vector2(0, 0), 15);
            AddStandardEnemyTargets(xNewAttackPhase);

            //--- PartialProjectile Down ---//
            xNewAttackPhase = new AttackPhaseLoader();
            dxAttackPhases.Add(18, xNewAttackPhase);
            xNewAttackPhase.xAttackStats = xShootStats;
            xNewAttackPhase.FillEmptyList(16, 1);
            xNewAttackPhase.llxAllColliders[0][0] = SphereCollider.CreateShell(new Vector2(0, 0), 15);
            xNewAttackPhase.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(0, 0), 15);
            xNewAttackPhase.llxAllColliders[2][0] = SphereCollider.CreateShell(new Vector2(0, 0), 15);
            AddStandardEnemyTargets(xNewAttackPhase);

            //--- PartialProjectile Left ---//
            xNewAttackPhase = new AttackPhaseLoader();
            dxAttackPhases.Add(19, xNewAttackPhase);
            xNewAttackPhase.xAttackStats = xShootStats;
            xNewAttackPhase.FillEmptyList(16, 1);
            xNewAttackPhase.llxAllColliders[0][0] = SphereCollider.CreateShell(new Vector2(0, 0), 15);
            xNewAttackPhase.llxAllColliders[1][0] = SphereCollider.CreateShell(new Vector2(0, 0), 15);
            xNewAttackPhase.llxAllColliders[2][0] = SphereCollider.CreateShell(new Vector2(0, 0), 15);
            AddStandardEnemyTargets(xNewAttackPhase);


            xMasterList.Add("CrystalBeetle", dxAttackPhases);
        }

        /// <summary>
        /// Builds the gift box's drop attack under keys 8 to 11 (up, right, down, left). Each
        /// direction uses a box instead of a sphere and can hit on frame 7 of 18 only.
        /// </summary>
        private void InitEnemyAttackPhases_Gift()
        {
            Dictionary<UInt16, AttackPhaseLoader> dxAttackPhases;
            AttackPhaseLoader xNewAttackPhase;
            AttackStats xStats = new AttackStats();
            xStats.fKnockBack = 40;

            //--- DropBelow Up ---//
            Vector2 v2CollidersCenter = new Vector2(11, 22);
            dxAttackPhases = new Dictionary<ushort, AttackPhaseLoader>();
            xNewAttackPhase = new AttackPhaseLoader();
            dxAttackPhases.Add(8, xNewAttackPhase);
            xNewAttackPhase.xAttackStats.CopyStats(xStats);
            xNewAttackPhase.xAttackStats.v2AttackDirectionOverride = new Vector2(0, -1);
            xNewAttackPhase.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xNewAttackPhase.FillEmptyList(18, 1);
            // The (int) casts truncate the center coordinates, which are whole numbers here, so no
            // offset is lost.
            xNewAttackPhase.llxAllColliders[7][0] = new BoxCollider(new Rectangle(4 - (int)v2CollidersCenter.X, 4 - (int)v2CollidersCenter.Y, 16, 17));
            AddStandardEnemyTargets(xNewAttackPhase);

            //--- DropBelow Right ---//
            v2CollidersCenter = new Vector2(15, 24);
            xNewAttackPhase = new AttackPhaseLoader();
            dxAttackPhases.Add(9, xNewAttackPhase);
            xNewAttackPhase.xAttackStats.CopyStats(xStats);
            xNewAttackPhase.xAttackStats.v2AttackDirectionOverride = new Vector2(1, 0);
            xNewAttackPhase.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xNewAttackPhase.FillEmptyList(18, 1);
            // For Right, (14 - 15, 15 - 24) puts a 17 by 14 box at (-1, -9). The side boxes are
            // wider than tall; the up and down boxes are taller than wide.
            xNewAttackPhase.llxAllColliders[7][0] = new BoxCollider(new Rectangle(14 - (int)v2CollidersCenter.X, 15 - (int)v2CollidersCenter.Y, 17, 14));
            AddStandardEnemyTargets(xNewAttackPhase);

            //--- DropBelow Down ---//
            v2CollidersCenter = new Vector2(11, 25);
            xNewAttackPhase = new AttackPhaseLoader();
            dxAttackPhases.Add(10, xNewAttackPhase);
            xNewAttackPhase.xAttackStats.CopyStats(xStats);
            xNewAttackPhase.xAttackStats.v2AttackDirectionOverride = new Vector2(0, 1);
            xNewAttackPhase.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xNewAttackPhase.FillEmptyList(18, 1);
            // For Down, (3 - 11, 24 - 25) gives (-8, -1), so the box lies almost wholly below the
            // center.
            xNewAttackPhase.llxAllColliders[7][0] = new BoxCollider(new Rectangle(3 - (int)v2CollidersCenter.X, 24 - (int)v2CollidersCenter.Y, 16, 17));
            AddStandardEnemyTargets(xNewAttackPhase);

            //--- DropBelow Left ---//
            v2CollidersCenter = new Vector2(24, 24);
            xNewAttackPhase = new AttackPhaseLoader();
            dxAttackPhases.Add(11, xNewAttackPhase);
            xNewAttackPhase.xAttackStats.CopyStats(xStats);
            xNewAttackPhase.xAttackStats.v2AttackDirectionOverride = new Vector2(-1, 0);
            xNewAttackPhase.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xNewAttackPhase.FillEmptyList(18, 1);
            // For Left, (10 - 24, 15 - 24) gives (-14, -9), so the box spans x -14 to 3. The right
            // box spans -1 to 16 instead.
            xNewAttackPhase.llxAllColliders[7][0] = new BoxCollider(new Rectangle(10 - (int)v2CollidersCenter.X, 15 - (int)v2CollidersCenter.Y, 17, 14));
            AddStandardEnemyTargets(xNewAttackPhase);

            // The key is "MeleeGiftBox", so lookups must use that name, not "Gift".
            xMasterList.Add("MeleeGiftBox", dxAttackPhases);
        }

        /// <summary>
        /// Builds Blomma's two attacks for right and left only: SlamDouble under keys 10 and 11,
        /// and SwipeHuge under keys 14 and 15.
        /// </summary>
        private void InitEnemyAttackPhases_Blomma()
        {
            Dictionary<UInt16, AttackPhaseLoader> dxAttackPhases;
            AttackPhaseLoader xNewAttackPhase;
            AttackStats xSwipeStats = new AttackStats();
            xSwipeStats.fKnockBack = 27;
            xSwipeStats.bKnockBackOwner = false;

            //--- SlamDouble Right ---//
            dxAttackPhases = new Dictionary<ushort, AttackPhaseLoader>();
            xNewAttackPhase = new AttackPhaseLoader();
            dxAttackPhases.Add(10, xNewAttackPhase);
            xNewAttackPhase.xAttackStats.CopyStats(xSwipeStats);
            xNewAttackPhase.xAttackStats.v2AttackDirectionOverride = new Vector2(1, 0);
            xNewAttackPhase.FillEmptyList(20, 1);
            // A single large sphere of radius 22 at the origin, on frame 2 of 20, is the whole
            // hitbox for the slam.
            xNewAttackPhase.llxAllColliders[2][0] = SphereCollider.CreateShell(Vector2.Zero, 22);
            AddStandardEnemyTargets(xNewAttackPhase);
            xNewAttackPhase.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            //--- SlamDouble Left ---//
            xNewAttackPhase = new AttackPhaseLoader();
            dxAttackPhases.Add(11, xNewAttackPhase);
            xNewAttackPhase.xAttackStats.CopyStats(xSwipeStats);
            xNewAttackPhase.xAttackStats.v2AttackDirectionOverride = new Vector2(-1, 0);
            xNewAttackPhase.FillEmptyList(20, 1);
            xNewAttackPhase.llxAllColliders[2][0] = SphereCollider.CreateShell(Vector2.Zero, 22);
            AddStandardEnemyTargets(xNewAttackPhase);
            xNewAttackPhase.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            //--- SwipeHuge Right ---//
            xSwipeStats = new AttackStats();
            xSwipeStats.fKnockBack = 27;
            xSwipeStats.iBaseDamage = 35;
            xSwipeStats.bKnockBackOwner = false;
            xNewAttackPhase = new AttackPhaseLoader();
            dxAttackPhases.Add(14, xNewAttackPhase);
            xNewAttackPhase.xAttackStats.CopyStats(xSwipeStats);
            xNewAttackPhase.xAttackStats.v2AttackDirectionOverride = new Vector2(1, 0);
            xNewAttackPhase.FillEmptyList(14, 1);
            // The swipe arcs across the body. It starts behind and above at (-23, -12), passes
            // over the top, and ends forward and down at (19, 17), with the radius peaking at 22
            // on frame 9.
            xNewAttackPhase.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(-23, -12), 13);
            xNewAttackPhase.llxAllColliders[7][0] = SphereCollider.CreateShell(new Vector2(-14, -16), 13);
            xNewAttackPhase.llxAllColliders[8][0] = SphereCollider.CreateShell(new Vector2(15, -13), 18);
            xNewAttackPhase.llxAllColliders[9][0] = SphereCollider.CreateShell(new Vector2(26, -1), 22);
            xNewAttackPhase.llxAllColliders[10][0] = SphereCollider.CreateShell(new Vector2(19, 17), 17);
            // Frame 11's slot and frame 12's whole frame entry are set to null. Any code reading
            // llxAllColliders for this phase must handle a null frame list as well as a null slot.
            xNewAttackPhase.llxAllColliders[11][0] = null;
            xNewAttackPhase.llxAllColliders[12] = null;
            AddStandardEnemyTargets(xNewAttackPhase);
            xNewAttackPhase.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            //--- SwipeHuge Left ---//
            xNewAttackPhase = new AttackPhaseLoader();
            dxAttackPhases.Add(15, xNewAttackPhase);
            xNewAttackPhase.xAttackStats.CopyStats(xSwipeStats);
            xNewAttackPhase.xAttackStats.v2AttackDirectionOverride = new Vector2(-1, 0);
            xNewAttackPhase.FillEmptyList(14, 1);
            // The left swipe negates every x offset of the right one and keeps each y and radius.
            xNewAttackPhase.llxAllColliders[6][0] = SphereCollider.CreateShell(new Vector2(23, -12), 13);
            xNewAttackPhase.llxAllColliders[7][0] = SphereCollider.CreateShell(new Vector2(14, -16), 13);
            xNewAttackPhase.llxAllColliders[8][0] = SphereCollider.CreateShell(new Vector2(-15, -13), 18);
            xNewAttackPhase.llxAllColliders[9][0] = SphereCollider.CreateShell(new Vector2(-26, -1), 22);
            xNewAttackPhase.llxAllColliders[10][0] = SphereCollider.CreateShell(new Vector2(-19, 17), 17);
            xNewAttackPhase.llxAllColliders[11][0] = null;
            xNewAttackPhase.llxAllColliders[12] = null;
            AddStandardEnemyTargets(xNewAttackPhase);
            xNewAttackPhase.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

            xMasterList.Add("Blomma", dxAttackPhases);
        }

        /// <summary>
        /// Adds the Players layer to every phase of the "OneHanded" and "TwoHanded" entries, so
        /// those weapon hits are also tested against players. It then sets PvP on in the session
        /// data and posts a chat message. Both entries must already be registered in xMasterList
        /// before this runs.
        /// </summary>
        public void EnablePvP() {
            Dictionary<UInt16, AttackPhaseLoader> dsAttackPhases;
            dsAttackPhases = xMasterList["OneHanded"];
            foreach (AttackPhaseLoader xAttLoader in dsAttackPhases.Values)
            {
                // Changes the stored loaders in place, so the layer stays on these phases until
                // DisablePvP removes it.
                xAttLoader.lenLayers.Add(Collider.ColliderLayers.Players);
            }
            dsAttackPhases = xMasterList["TwoHanded"];
            foreach (AttackPhaseLoader xAttLoader in dsAttackPhases.Values)
            {
                xAttLoader.lenLayers.Add(Collider.ColliderLayers.Players);
            }
            // The session flag is set after the layers change, so it records the state just
            // applied.
            Program.GetTheGame().xGameSessionData.bPvPEnabled = true;
            CAS.AddChatMessage("Crappy PVP Enabled!");
        }

        /// <summary>
        /// Undoes EnablePvP: removes Players from the same two weapon sets, clears the session flag
        /// and posts a chat message.
        /// </summary>
        public void DisablePvP() {
            Dictionary<UInt16, AttackPhaseLoader> dsAttackPhases;
            dsAttackPhases = xMasterList["OneHanded"];
            foreach (AttackPhaseLoader xAttLoader in dsAttackPhases.Values)
            {
                // Remove is called whether or not EnablePvP ran before.
                xAttLoader.lenLayers.Remove(Collider.ColliderLayers.Players);
            }
            dsAttackPhases = xMasterList["TwoHanded"];
            foreach (AttackPhaseLoader xAttLoader in dsAttackPhases.Values)
            {
                xAttLoader.lenLayers.Remove(Collider.ColliderLayers.Players);
            }
            Program.GetTheGame().xGameSessionData.bPvPEnabled = false;
            CAS.AddChatMessage("Crappy PVP Disabled!");
        }
    }
}
