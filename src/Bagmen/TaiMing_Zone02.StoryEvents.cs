/*
 * Story-event handlers for one time-travel zone, run from cutscenes and switches, that change
 * level geometry, colliders, visuals, sounds and session flags. RaiseWater and LowerWater are
 * mirror images: each flips the water state and calls BuildGrannyBridge or RemoveGrannyBridge.
 * Those two share lcolGrannyBridge and move the floating crates up or down by 30. Most colliders
 * are registered twice, once at a position and once 10000 units away on Y, so each change hits
 * both copies of the area. The worm-battle methods add and remove arena colliders and sync the
 * second worm over the network, and RuinHQ swaps the headquarters scene for ruins once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;
using Microsoft.Xna.Framework.Audio;

namespace Bagmen
{
    public partial class TaiMing_Zone02 : Bagman
    {
        /// <summary>
        /// Opens the lab gates in both time copies and flips both switch sprites to frame set 1.
        /// The past switch's transform is used as the sound source.
        /// </summary>
        public void FreeMonkeys()
        {
            Program.game.xSoundSystem.PlayCue("TrainSwitch", xLabSwitchPast.xTransform);
            xLabSwitchPresent.xRenderComponent.AsAnimated().SwitchAnimation(1);
            xLabGatePast.Open();
            xLabGatePresent.Open();
            xLabSwitchPast.xRenderComponent.SwitchAnimation(1);
            // Only skeleton A is null-checked, so skeleton B is taken to exist whenever A does.
            // Unregistering the render component hides each skeleton at once, and bToBeDestroyed
            // leaves its removal to the entity system.
            if (xMonkeySkeletonA != null)
            {
                xMonkeySkeletonA.xRenderComponent.Unregister();
                xMonkeySkeletonB.xRenderComponent.Unregister();
                xMonkeySkeletonA.bToBeDestroyed = true;
                xMonkeySkeletonB.bToBeDestroyed = true;
            }
        }
        /// <summary>
        /// Linear scan of lxFloatingBoxes that returns true as soon as any crate lies strictly
        /// within 10 units of v2Pos. It returns false for an empty list. Callers pass a crate's
        /// position plus its push length to ask whether a neighbouring grid cell is occupied.
        /// </summary>
        bool CrateIsHere(Vector2 v2Pos)
        {
            for (int iPC = 0; iPC < lxFloatingBoxes.Count; iPC++)
            {
                if (Vector2.Distance(lxFloatingBoxes[iPC].xTransform.v2Pos, v2Pos) < 10.0f)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Lifts the floating crates by 30 and rebuilds the bridge colliders around the crate
        /// group. A wall is added only on crate sides that have no neighbour, so adjacent crates
        /// form one walkable surface. It also sets or clears the GrannyBridge flag depending on
        /// whether the three end-to-end slots are filled.
        /// </summary>
        void BuildGrannyBridge() 
        {
            // Old bridge colliders are unregistered and the list emptied first, so repeated calls
            // don't stack duplicate colliders in the collision master.
            for (int iPC = 0; iPC < this.lcolGrannyBridge.Count; iPC++)
            {
                Program.game.xCollisionMaster.UnregisterStaticCollider(lcolGrannyBridge[iPC]);
            }
            this.lcolGrannyBridge.Clear();

            // Every call lifts each crate 30 units, and only RemoveGrannyBridge lowers them again,
            // so the two calls must alternate to keep crates at their resting height.
            // lxFutureBoxes is indexed in step with lxFloatingBoxes, so it needs at least as many
            // entries.
            for (int iPC = 0; iPC < lxFloatingBoxes.Count; iPC++)
            {
                 GenericPushableThing ePush = lxFloatingBoxes[iPC];
                ePush.xTransform.v2Pos.Y -= 30;
                 ePush.xRenderComponent.SwitchAnimation(1);
                 lxFutureBoxes[iPC].xRenderComponent.SwitchAnimation(1);
            }

            // bC1 and bC2 record whether some crate sits in the left end slot (793, 11193) or the
            // right end slot (843, 11193). Those slots are 25 apart from the middle slot (818,
            // 11193) checked later.
            bool bC1 = false;
            bool bC2 = false;
            for (int iPC = 0; iPC < lxFloatingBoxes.Count; iPC++)
            {
                GenericPushableThing ePush = lxFloatingBoxes[iPC];

                // A crate in the left end slot gets no left wall, because the fixed end wall at x
                // 778 is dropped instead when bC1 is set. Otherwise a left wall is built only if
                // no crate lies one push length to the left.
                if (Vector2.Distance(new Vector2(793, 11193), ePush.xTransform.v2Pos) > 10)
                {
                    if (CrateIsHere(ePush.xTransform.v2Pos + new Vector2(-ePush.iPushLengthX, 0)) == false)
                    {
                        // For a crate at (818, 11193), this wall gets X 818 - 20 = 798 and Y 11193
                        // - 12 = 11181, with size 6 by 22. The next line adds the same wall 10000
                        // lower on Y, at 1181.
                        lcolGrannyBridge.Add(new BoxCollider((int)ePush.xTransform.v2Pos.X - 20, (int)ePush.xTransform.v2Pos.Y - 6 - 6, 6, 22));
                        lcolGrannyBridge.Add(new BoxCollider((int)ePush.xTransform.v2Pos.X - 20, (int)ePush.xTransform.v2Pos.Y - 6 - 6 - 10000, 6, 22));
                    }
                }
                else
                {
                    bC1 = true;
                }

                // Mirror of the left-edge check: the right end slot sets bC2 instead of getting a
                // wall. Right walls sit at X + 11.
                if (Vector2.Distance(new Vector2(843, 11193), ePush.xTransform.v2Pos) > 10)
                {
                    if (CrateIsHere(ePush.xTransform.v2Pos + new Vector2(ePush.iPushLengthX, 0)) == false)
                    {
                        lcolGrannyBridge.Add(new BoxCollider((int)ePush.xTransform.v2Pos.X + 11, (int)ePush.xTransform.v2Pos.Y - 6 - 6, 6, 22));
                        lcolGrannyBridge.Add(new BoxCollider((int)ePush.xTransform.v2Pos.X + 11, (int)ePush.xTransform.v2Pos.Y - 6 - 6 - 10000, 6, 22));

                    }
                }
                else
                {
                    bC2 = true;
                }

                // A top wall is added when no crate lies one vertical push length above. The top
                // and bottom checks have no end-slot exception.
                if (CrateIsHere(ePush.xTransform.v2Pos + new Vector2(0, -ePush.iPushLengthY)) == false)
                {
                    lcolGrannyBridge.Add(new BoxCollider((int)ePush.xTransform.v2Pos.X - 14, (int)ePush.xTransform.v2Pos.Y - 18, 25, 6));
                    lcolGrannyBridge.Add(new BoxCollider((int)ePush.xTransform.v2Pos.X - 14, (int)ePush.xTransform.v2Pos.Y - 18 - 10000, 25, 6));
                }

                // Bottom edge uses the same rule with the wall at Y + 11. For a crate at Y 11193,
                // that places it at Y 11204 and at 1204 in the second copy.
                if (CrateIsHere(ePush.xTransform.v2Pos + new Vector2(0, ePush.iPushLengthY)) == false)
                {
                    lcolGrannyBridge.Add(new BoxCollider((int)ePush.xTransform.v2Pos.X - 14, (int)ePush.xTransform.v2Pos.Y + 11, 25, 6));
                    lcolGrannyBridge.Add(new BoxCollider((int)ePush.xTransform.v2Pos.X - 14, (int)ePush.xTransform.v2Pos.Y + 11 - 10000, 25, 6));
                }
            }

            // The fixed end walls at x 845 and x 778 close each end of the gap only when its end
            // slot is empty. A crate in the slot lets players walk through onto it.
            if (bC2 == false)
            {
                lcolGrannyBridge.Add(new BoxCollider(845, 1171 + 10000, 9, 45));
                lcolGrannyBridge.Add(new BoxCollider(845, 1171, 9, 45));
            }
            if (bC1 == false)
            {
                lcolGrannyBridge.Add(new BoxCollider(778, 1171 + 10000, 9, 45));
                lcolGrannyBridge.Add(new BoxCollider(778, 1171, 9, 45));
            }

             

            // The flag needs both end slots and the middle slot occupied. Because it is removed
            // otherwise, moving a crate out and rebuilding clears it again.
            if (bC1 && bC2 &&
                CrateIsHere(new Vector2(818, 11193)))
            {
                // The quest check runs right after the flag is added, so NPC quest state can react
                // to the finished bridge.
                Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._34_02_GrannyBridge);
                Program.game._NPC_CheckForQuests();
            }
            else
            {
                Program.game.xGameSessionData.henActiveFlags.Remove(FlagCodex.FlagID._34_02_GrannyBridge);
            }

            // Layers and registration are applied only once the list is complete, which covers the
            // walls added by every branch above. Every bridge collider uses the layer mask built
            // from 2 and 9.
            for (int iPC = 0; iPC < this.lcolGrannyBridge.Count; iPC++)
            {
                lcolGrannyBridge[iPC].ibitLayers = Utility.CreateIntMask(new int[] { 2, 9 });
                Program.game.xCollisionMaster.RegisterStaticCollider(lcolGrannyBridge[iPC]);
            }
        }
        /// <summary>
        /// Undoes BuildGrannyBridge: clears the flag, lowers each crate by 30, restores frame set 0
        /// on both crate lists, and replaces all bridge colliders with the four fixed end walls.
        /// </summary>
        void RemoveGrannyBridge()
        {
            Program.game.xGameSessionData.henActiveFlags.Remove(FlagCodex.FlagID._34_02_GrannyBridge);
            
            for (int iPC = 0; iPC < lxFloatingBoxes.Count; iPC++)
            {
                GenericPushableThing ePush = lxFloatingBoxes[iPC];
                // Reverses the 30-unit lift from BuildGrannyBridge. This is correct only if a
                // build happened before, since nothing here checks the crates' current height.
                ePush.xTransform.v2Pos.Y += 30;
                ePush.xRenderComponent.SwitchAnimation(0);
                lxFutureBoxes[iPC].xRenderComponent.SwitchAnimation(0);
            }

            for (int iPC = 0; iPC < this.lcolGrannyBridge.Count; iPC++)
            {
                Program.game.xCollisionMaster.UnregisterStaticCollider(lcolGrannyBridge[iPC]);
            }
            this.lcolGrannyBridge.Clear();

            // With the crates lowered, both ends are closed unconditionally, in both copies of the
            // area. That matches the build case where neither end slot is filled.
            this.lcolGrannyBridge.Add(new BoxCollider(845, 1171 + 10000, 9, 45));
            this.lcolGrannyBridge.Add(new BoxCollider(778, 1171 + 10000, 9, 45));
            this.lcolGrannyBridge.Add(new BoxCollider(845, 1171, 9, 45));
            this.lcolGrannyBridge.Add(new BoxCollider(778, 1171, 9, 45));

            for (int iPC = 0; iPC < this.lcolGrannyBridge.Count; iPC++)
            {
                lcolGrannyBridge[iPC].ibitLayers = Utility.CreateIntMask(new int[] { 2, 9 });
                Program.game.xCollisionMaster.RegisterStaticCollider(lcolGrannyBridge[iPC]);
            }
        }
        
        /// <summary>
        /// Switches the zone to its raised-water state and is the counterpart of LowerWater. Values
        /// changed here, such as the ball's Y, the flag and the stair colliders, are reversed
        /// there.
        /// </summary>
        public void RaiseWater()
        {
            // Only a server or a non-networked game forwards the instruction and culls enemies. A
            // client runs just the local visual and collider changes below, keeping enemy removal
            // authoritative.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                SendNetworkInstruction((byte)NetInstruction.RaiseWater, new float[0]);

                // The cull area covers X 772 to 861 and Y 1108 to 1294. The list holds one
                // rectangle but lets more areas be added.
                List<Rectangle> lrec = new List<Rectangle>();
                lrec.Add(new Rectangle(772, 1108, 90, 187));
                foreach (Rectangle rec in lrec)
                {
                    // Enemies are only flagged here, not removed, so enumerating the dictionary
                    // values while changing them does not alter the collection.
                    var enums = Program.game.dixEnemyList.Values;
                    foreach (Enemy _enemy in enums)
                    {
                        if (rec.Contains(Utility.Vector2ToPoint(_enemy.xTransform.v2Pos)))
                        {
                            // Culled enemies drop no loot, and their experience is marked as
                            // already awarded so the removal grants none.
                            _enemy.bToBeDestroyed = true;
                            _enemy.bDropsAnyLoot = false;
                            _enemy.bExpAwarded = true;
                        }
                    }
                }
            }

            this.StartWaterfallSound();

            // Objects in lrcHideWhenWaterIsLow are shown here and hidden by LowerWater.
            foreach (RenderComponent rc in this.lrcHideWhenWaterIsLow)
            {
                rc.fAlpha = 1.0f;
            }

            // The ball moves up 20 here and LowerWater moves it down 20, so these calls must
            // alternate.
            this.xBall.xTransform.v2Pos.Y -= 20;

            Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._34_04_Dam);
            // The dam flag is added before the bridge is built, and BuildGrannyBridge may then add
            // the bridge flag and trigger the quest check.
            BuildGrannyBridge();
            xDamSwitchPast.xRenderComponent.SwitchAnimation(3);

            // The waterfall-start effect is spawned at a fixed world point near the dam. It uses
            // the unregistered sub-layer and the NotLoaded region values.
            Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1265, 10856), SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_WaterfallStart, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            Program.game.xCamera.SetShake(25);

            this.xSprinklerRight.xRenderComponent.AsAnimated().SwitchAnimation(1);
            this.xSprinklerLeft.xRenderComponent.AsAnimated().SwitchAnimation(1);

            this.xVinesPast.xRenderComponent.AsAnimated().SwitchAnimation(1);

            // The three present-time vine objects get frame set 2 and are activated. LowerWater
            // puts them back to frame set 0 and deactivates them.
            this.xVinesPresentLeft.xRenderComponent.SwitchAnimation(2);
            this.xVinesPresentMid.xRenderComponent.SwitchAnimation(2);
            this.xVinesPresentRight.xRenderComponent.SwitchAnimation(2);

            this.xVinesPresentLeft.bActive =true;
            this.xVinesPresentMid.bActive = true;
            this.xVinesPresentRight.bActive = true;


            // Both bottom chest sprites are hidden and the floating chest shown. LowerWater
            // decides which bottom chest comes back.
            this.xChestOnBottom.xRenderComponent.fAlpha = 0.0f;
            this.xChestOnBottom_Open.xRenderComponent.fAlpha = 0.0f;
            this.xFloatingChest.xRenderComponent.fAlpha = 1.0f;
            
            this.xWaterfallEndFoam.xRenderComponent.fVirtualHeight = 100.0f;

            // The first two entries of lxVattenkanter have their render offset reset to zero, so
            // the list needs at least two items.
            this.lxVattenkanter[0].xRenderComponent.v2OffsetRenderPos.Y = 0;
            this.lxVattenkanter[1].xRenderComponent.v2OffsetRenderPos.Y = 0;

            
            // The four stair colliders (two areas, each in two copies) are registered only while
            // the water is high. LowerWater unregisters the same four objects.
            Program.game.xCollisionMaster.RegisterStaticCollider(this.colLeftWaterStairs);
            Program.game.xCollisionMaster.RegisterStaticCollider(this.colMiddleWaterStairs);

            Program.game.xCollisionMaster.RegisterStaticCollider(this.colLeftWaterStairs_Present);
            Program.game.xCollisionMaster.RegisterStaticCollider(this.colMiddleWaterStairs_Present);

            // iPrepareWaterChange is +1 here and -1 in LowerWater, giving the direction to
            // ShowWaterStuff. iInWaterChange is zeroed first so each change starts fresh.
            this.iPrepareWaterChange = 1;
            this.iInWaterChange = 0;
            this.ShowWaterStuff();

            // The water part alphas are set after ShowWaterStuff, so zero is the value they hold
            // when this method returns.
            for (var _j = 0; _j < this.lxWaterParts.Count; _j++)
            {
                this.lxWaterParts[_j].xRenderComponent.fAlpha = 0;
            }

            this.bWaterRaised = true;

            // The break sound plays at a fixed point near the dam, not at the switch.
            Program.game.xSoundSystem.PlayCue("DoorBreakB", new Microsoft.Xna.Framework.Vector2(1307, 10859));

            foreach (SortedAnimated _sa in this.lxWaterfallParts_Present)
            {
                _sa.xRenderComponent.fAlpha = 1.0f;
            }

            this.xWaterfallRings_Present.xRenderComponent.fAlpha = 1.0f;
            this.xWaterfallEndFoam_Present.xRenderComponent.fAlpha = 1.0f;
        }

        /// <summary>
        /// Returns the zone to low water: hides the high-water objects, stops looping sounds,
        /// lowers the ball, removes the dam flag and bridge, and unregisters the stair colliders.
        /// </summary>
        public void LowerWater()
        {
            // Same server-side forwarding and enemy cull as in RaiseWater, over the same
            // rectangle.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                SendNetworkInstruction((byte)NetInstruction.LowerWater, new float[0]);

                List<Rectangle> lrec = new List<Rectangle>();
                lrec.Add(new Rectangle(772, 1108, 90, 187));
                foreach (Rectangle rec in lrec)
                {
                    var enums = Program.game.dixEnemyList.Values;
                    foreach (Enemy _enemy in enums)
                    {
                        if (rec.Contains(Utility.Vector2ToPoint(_enemy.xTransform.v2Pos)))
                        {
                            _enemy.bToBeDestroyed = true;
                            _enemy.bDropsAnyLoot = false;
                            _enemy.bExpAwarded = true;
                        }
                    }
                }
            }

            foreach (RenderComponent rc in this.lrcHideWhenWaterIsLow)
            {
                rc.fAlpha = 0;
            }

            Program.game.xSoundSystem.PlayCue("WaterDisappear", new Vector2(1307, 10859+91));
            // Only the waterfall cue is null-checked. The two sprinkler cues are taken to be live
            // whenever it is, and all three are nulled so a second call doesn't stop them again.
            if (this.cueWaterFallNoise != null)
            {
                this.cueWaterFallNoise.Stop();
                this.cueWaterFallNoise = null;
                this.cueSprinklerRight.Stop();
                this.cueSprinklerRight = null;
                this.cueSprinklerLeft.Stop();
                this.cueSprinklerLeft = null;
            }


            this.xBall.xTransform.v2Pos.Y += 20;

            Program.game.xGameSessionData.henActiveFlags.Remove(FlagCodex.FlagID._34_04_Dam);
            xDamSwitchPast.xRenderComponent.SwitchAnimation(1);
            // RemoveGrannyBridge lowers the crates and leaves only the end walls, so the bridge
            // flag cannot stay set after low water.
            RemoveGrannyBridge();
            // The stop effect is kept so its virtual height can be set to 200. That matches the
            // end foam's height here, against 100 in RaiseWater.
            SortedAnimated sa00 =Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1258, 10856), SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_WaterfallStop, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            sa00.xRenderComponent.fVirtualHeight = 200.0f;

            this.xWaterfallEndFoam.xRenderComponent.fVirtualHeight = 200.0f;

            this.HideWaterfall();

            this.xSprinklerRight.xRenderComponent.AsAnimated().SwitchAnimation(0);
            this.xSprinklerLeft.xRenderComponent.AsAnimated().SwitchAnimation(0);

            this.xVinesPast.xRenderComponent.AsAnimated().SwitchAnimation(0);

            this.xVinesPresentLeft.xRenderComponent.SwitchAnimation(0);
            this.xVinesPresentMid.xRenderComponent.SwitchAnimation(0);
            this.xVinesPresentRight.xRenderComponent.SwitchAnimation(0);

            this.xVinesPresentLeft.bActive = false;
            this.xVinesPresentMid.bActive = false;
            this.xVinesPresentRight.bActive = false;

            // Which bottom chest returns depends on the trapdoor flag. If the flag is present, the
            // open variant is shown, so an already opened chest isn't shown closed again.
            if (CAS.Flags.Contains(FlagCodex.FlagID._34_04_TheTrapdoor) == false)
            {
                this.xChestOnBottom.xRenderComponent.fAlpha = 1.0f;
            }
            else
            {
                this.xChestOnBottom_Open.xRenderComponent.fAlpha = 1.0f;
            }

            this.xFloatingChest.xRenderComponent.fAlpha = 0.0f;

            Program.game.xCamera.SetShake(25);

            Program.game.xCollisionMaster.UnregisterStaticCollider(this.colLeftWaterStairs);
            Program.game.xCollisionMaster.UnregisterStaticCollider(this.colMiddleWaterStairs);

            Program.game.xCollisionMaster.UnregisterStaticCollider(this.colLeftWaterStairs_Present);
            Program.game.xCollisionMaster.UnregisterStaticCollider(this.colMiddleWaterStairs_Present);


            // Water details near the dam and the lxVattenkanter items get virtual height 106, and
            // the three past-dam shadow layers get -60, 60 and 30.
            foreach (SortedAnimated sa in this.lxWaterDetailsNearDam)
            {
                sa.xRenderComponent.fVirtualHeight = 106.0f;
            }
            
            foreach (SortedAnimated sa in this.lxVattenkanter)
            {
                sa.xRenderComponent.fVirtualHeight = 106.0f;
            }
            this.rcPastDamWaterShadows.fVirtualHeight = -60.0f;
            this.rcPastDamWaterShadowsMid.fVirtualHeight = 60.0f;
            this.rcPastDamWaterShadowsBot.fVirtualHeight = 30.0f;

            // -1 gives ShowWaterStuff the lowering direction. The background water images are
            // hidden only after that call returns.
            this.iPrepareWaterChange = -1;
            this.iInWaterChange = 0;
            this.ShowWaterStuff();
            this.xBkgWithWater_Past.fAlpha = 0;
            this.xBkgWithWater_Present.fAlpha = 0;
            this.bWaterRaised = false;

            Program.game.xSoundSystem.PlayCue("DoorBreakB", new Microsoft.Xna.Framework.Vector2(1307, 10859));
        }
        /// <summary>
        /// Adds five fixed colliders for the worm arena: two side walls, a bottom block and two
        /// smaller blocks inside. Each call adds new objects to lcolWormBattleHelpers.
        /// </summary>
        public void SetupWormBattle()
        {
            lcolWormBattleHelpers.Add(new BoxCollider(682, 10445, 62, 300)); //left wall
            lcolWormBattleHelpers.Add(new BoxCollider(1195, 10445, 62, 300)); //right wall
            lcolWormBattleHelpers.Add(new BoxCollider(733, 10726, 531, 121));
            lcolWormBattleHelpers.Add(new BoxCollider(919, 10456, 104, 84));
            lcolWormBattleHelpers.Add(new BoxCollider(935, 10726, 72, 17));

            foreach (Collider col in this.lcolWormBattleHelpers)
            {
                // Arena colliders use the mask built from layers 2 and 30, not the 2 and 9 used by
                // the bridge colliders.
                col.ibitLayers = Utility.CreateIntMask(new int[] { 2, 30});
                Program.game.xCollisionMaster.RegisterStaticCollider(col);
            }
        }
        /// <summary>
        /// Switches every spear-fence piece to frame set 2 and unregisters the arena colliders.
        /// </summary>
        public void CleanupAfterWormBattle()
        {
            for (int iPC = 0; iPC < this.lxWormBattleSpearFence.Count; iPC++)
            {
                this.lxWormBattleSpearFence[iPC].xRenderComponent.AsAnimated().SwitchAnimation(2);
            }
            // The colliders are unregistered here but stay in lcolWormBattleHelpers.
            foreach (Collider col in this.lcolWormBattleHelpers)
            {
                Program.game.xCollisionMaster.UnregisterStaticCollider(col);
            }
        }
        public void SecondWormRumbleSoundStart()
        {
            Program.game.xSoundSystem.PlayCue("GiantThornWorm_Intro", new Vector2(864, 10575));
            // The cue plays locally on every machine that runs this. Only the server forwards it,
            // so clients play it once, when the instruction arrives.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction((byte)NetInstruction.Worm2_SoundStart, new float[0]);
            }
        }
        /// <summary>
        /// Spawns the second worm with the given entity ID at v2Pos. It sets the worm's home area,
        /// HP-bar offset and collider layer, and keeps it updating during cutscenes.
        /// </summary>
        public void SpawnNumberTwo(Vector2 v2Pos, ushort iID)
        {
            // Generic enemy-spawn messages are turned off around the add, because the server sends
            // its own Worm2 instruction below with the same ID. If the add throws, the setting
            // stays false.
            ServerHelper.SendEnemyInstantiation = false;
            // The cast to Boss throws InvalidCastException if the returned enemy is not a Boss.
            xWORM2 = (Boss)Program.game._EntityMaster_AddEnemy(iID, EnemyCodex.EnemyTypes.TimeTemple_GiantWorm_Recolor, v2Pos, 2, 0, Enemy.SpawnEffectType.TimeCrumble);
            ServerHelper.SendEnemyInstantiation = true;
            // The home rectangle spans X 764 to 1177 and Y 10527 to 10717, inside the side walls
            // set up by SetupWormBattle.
            xWORM2.xBehaviour.recHomeRectangle = new Rectangle(764, 10527, 414, 191);
            xWORM2.xHPRenderComponent.v2OffsetRenderPos = new Vector2(0, -24);
            xWORM2.xCollisionComponent.ChangeColliderLayer((int)Collider.BitMasks.ICS_PLAYER);
            xWORM2.bUpdateInCutscene = true;

            
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                // The payload is ID, X and Y as floats. A ushort ID up to 65535 converts to float
                // exactly, so the receiver can cast it back without loss.
                SendNetworkInstruction((byte)NetInstruction.Worm2_SpawnSecondGiantWorm, new float[] { iID, v2Pos.X, v2Pos.Y });
            }
        }
        /// <summary>
        /// Runs once: bHQRuined makes later calls return at once. It removes the HQ dummies, loads
        /// the ruin images, destroys whole barrels and crates in the HQ area, and scatters debris.
        /// </summary>
        public void RuinHQ()
        {
            if (bHQRuined == true)
                return;

            for (int iPC = 0; iPC < lxHQDummies.Count; iPC++)
            {
                lxHQDummies[iPC].bToBeDestroyed = true;
            }

            

            bHQRuined = true;
            // The first static's reference is overwritten by the next load. Only the sand cover is
            // moved from its default render registration into the below-sorted layer.
            StaticEnvironment st8tic =  Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_Past/HQRuins/Building", new Vector2(857, 10443), Vector2.Zero, 50.0f);
            st8tic = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_Past/HQRuins/SandCover", new Vector2(777, 10607), Vector2.Zero, 0.0f);
            st8tic.xRenderComponent.Unregister();
            Program.game.xRenderMaster.RegisterBelowSorted(st8tic.xRenderComponent);

            // The area spans X 746 to 1194 and Y 10504 to 10722. Only whole TaiMing barrels and
            // crates whose position falls inside are destroyed.
            Rectangle rcArea = new Rectangle(746, 10504, 449, 219);
            var hmm = Program.game.xEntityMaster.dixDynamicEnvironment.Values;
            foreach (var thing111 in hmm)
            {
                if (thing111.enType == SoG.DynamicEnvironmentCodex.ObjectTypes.Barrel_TaiMingWhole ||
                    thing111.enType == SoG.DynamicEnvironmentCodex.ObjectTypes.Crate_TaiMingWhole)
                {
                    if (rcArea.Contains(Utility.Vector2ToPoint(thing111.xTransform.v2Pos)))
                    {
                        thing111.bToBeDestroyed = true;
                    }
                }
            }

            // Debris positions are written in the same numbers as the lower copy and shifted by
            // this offset. For example, (820, 538) becomes (820, 10538), which lies inside rcArea.
            Vector2 v2HackOffset = new Vector2(0, 10000);
            // Each debris piece is added without keeping a reference and with the same last two
            // arguments, 0 and 2, so none of them can be found or removed later from this class.
            Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_CrateBlackA, new Vector2(820, 538) + v2HackOffset, 0, 2);
            Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_CrateBlackB, new Vector2(1156, 544) + v2HackOffset, 0, 2);
            Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_CrateRedA, new Vector2(768, 551) + v2HackOffset, 0, 2);
            Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_CrateRedB, new Vector2(780, 541) + v2HackOffset, 0, 2);
            Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_CrateRedC, new Vector2(806, 530) + v2HackOffset, 0, 2);
            Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_CrateRedD, new Vector2(837, 551) + v2HackOffset, 0, 2);
            Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_CrateRedE, new Vector2(869, 540) + v2HackOffset, 0, 2);
            Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_CrateRedF, new Vector2(1067, 545) + v2HackOffset, 0, 2);
            Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_CrateYellowB, new Vector2(784, 558) + v2HackOffset, 0, 2);
            Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_CrateYellowC, new Vector2(840, 538) + v2HackOffset, 0, 2);
            Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_CrateYellowD, new Vector2(1082, 557) + v2HackOffset, 0, 2);
            Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartA, new Vector2(814, 636) + v2HackOffset, 0, 2);
            Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartB, new Vector2(801, 649) + v2HackOffset, 0, 2);
            Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartC, new Vector2(787, 665) + v2HackOffset, 0, 2);
            Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartD, new Vector2(800, 672) + v2HackOffset, 0, 2);
            Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartE, new Vector2(778, 681) + v2HackOffset, 0, 2);
            Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartF, new Vector2(801, 691) + v2HackOffset, 0, 2);
            Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartG, new Vector2(825, 665) + v2HackOffset, 0, 2);
            Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartD, new Vector2(854, 647) + v2HackOffset, 0, 2);
            Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartB, new Vector2(835, 679) + v2HackOffset, 0, 2);
            Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartF, new Vector2(851, 669) + v2HackOffset, 0, 2);
            Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartA, new Vector2(1027, 656) + v2HackOffset, 0, 2);
            Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartG, new Vector2(1039, 670) + v2HackOffset, 0, 2);
            Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartF, new Vector2(1074, 648) + v2HackOffset, 0, 2);
            Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartC, new Vector2(1091, 633) + v2HackOffset, 0, 2);
            Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartE, new Vector2(1096, 651) + v2HackOffset, 0, 2);
            Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartG, new Vector2(1100, 662) + v2HackOffset, 0, 2);
            Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartA, new Vector2(1099, 681) + v2HackOffset, 0, 2);
            Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartC, new Vector2(1122, 682) + v2HackOffset, 0, 2);
            Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartF, new Vector2(1122, 656) + v2HackOffset, 0, 2);
            Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartD, new Vector2(1114, 644) + v2HackOffset, 0, 2);
            Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartB, new Vector2(1159, 675) + v2HackOffset, 0, 2);
            Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartB, new Vector2(1154, 695) + v2HackOffset, 0, 2);
            Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartC, new Vector2(1155, 617) + v2HackOffset, 0, 2);
            Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartF, new Vector2(1175, 609) + v2HackOffset, 0, 2);
            Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartA, new Vector2(1162, 599) + v2HackOffset, 0, 2);
            Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBounceCrap_DollPartD, new Vector2(881, 665) + v2HackOffset, 0, 2);
            
        }
    }
}
