/*
 * Runs a toy factory boss fight: it builds the room's rails, levers and lamps, then drives the
 * fight each update through a phase number (iPhase) and a train state number (iState). OnAdd lays
 * out the rails and levers. Update runs bomb lines, scatter bombs and minion waves in the boss
 * phases, and runs train waves that hurt the boss when a train reaches the boss point. Only
 * non-client roles choose phases, patterns and damage; each decision is sent with
 * SendNetworkInstruction and replayed by OnInstruction, which also takes the cutscene and defeat
 * steps. iState starts at -10, so Update does nothing until an instruction or phase step sets
 * another state. Boss death stops the fight, kills minions and, through iBossDefeatState, fades a
 * white overlay and drops loot once.
 */
using System;
using Microsoft.Xna.Framework;
using Behaviours;
using System.Collections.Generic;
using SoG;
using SORT = SoG.SortedAnimated;

namespace Bagmen
{
    /// <summary>
    /// Uses the rail, switch and train types of the base bagman. The indexes of lxSwitches and
    /// lxTrainSwitchLevers must stay paired, because OnInstruction reads rail k and switches lever
    /// k.
    /// </summary>
    public class ToyFactoryBossRoomBagman : ToyFactoryTrainStuffBagman
    {
        /// <summary>
        /// Builds the room once it is added. Levers are made hidden, unclickable and already
        /// unlocked. Rails get fixed list indexes: 0 to 4 have levers, 5 and 6 are the right and
        /// left lever-less switches, and 7 to 14 are static.
        /// </summary>
        public override void OnAdd()
        {
            // Only while the boss-defeated flag is missing: blocks the bottom exit, sets the game
            // over tip and draws four candy bars. Once the flag is set, none of this is built, and
            // colBottomCollider is never registered.
            if (!Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._ToyFactory_BossDefeated))
            {
                Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Clear();
                Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Add("GameOverHintBToyMachine_FocusMinions");

                // Four bars, 11 pixels apart, at x = 302, 313, 324 and 335 on row 345. Instruction
                // 16 later moves them to animation 2 and removes the collider.
                for (int i = 0; i < 4; i++)
                {
                    lxCandyBarsBot.Add(Program.game._EffectMaster_AddEffect(new SORT(new Vector2(302 + 11 * i, 345), SORT.SortedAnimatedEffects._Blocks_Polka, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    lxCandyBarsBot[i].xRenderComponent.AsAnimated().SwitchAnimation(3);
                }
                // The box at (276, 327), 90 by 33, blocks the exit until instruction 16
                // unregisters it.
                Program.game.xCollisionMaster.RegisterStaticCollider(colBottomCollider);
            }
            // Runs on every add. When the flag was already set and the list is still empty, this
            // loop does nothing.
            for (int i = 0; i < lxCandyBarsBot.Count; i++)
            {
                lxCandyBarsBot[i].xRenderComponent.AsAnimated().SwitchAnimation(0);
            }

            // A 640 by 360 white layer drawn above sorted sprites. It starts fully transparent,
            // the defeat fade in Update changes its alpha, and instruction 17 unregisters it.
            xColorOverlayWhite = new OverlayRenderComponent(new Rectangle(0, 0, 640, 360), Color.White);
            xColorOverlayWhite.fAlpha = 0f;
            Program.game.xRenderMaster.RegisterAboveSorted(xColorOverlayWhite);
            // The lamps mark which side the next warned train comes from: OnInstruction sets
            // animation 1 on the lit side, and Victory and the end of a run reset both lamps to 0.
            xLeftLamp = Program.game._EffectMaster_AddEffect(new SORT(new Vector2(129, 90), SORT.SortedAnimatedEffects._Unique_ToyFactory_WarningLamp, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xRightLamp = Program.game._EffectMaster_AddEffect(new SORT(new Vector2(496, 89), SORT.SortedAnimatedEffects._Unique_ToyFactory_WarningLamp, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xLeftLamp.xRenderComponent.fVirtualHeight = xRightLamp.xRenderComponent.fVirtualHeight = 30f;
            //load these to save load times
            new ToyFactoryTrainStuffBagman.Train(Vector2.Zero, Vector2.Zero, 0f, ToyFactoryTrainStuffBagman.Train.GraphicType.Cart01).xRenderComponent.Unregister();
            // Each preload train gets a zero position, a zero direction and speed 0, and its
            // render component is unregistered at once. It is never added to lxTrains, so the
            // train loop in Update never sees it.
            new ToyFactoryTrainStuffBagman.Train(Vector2.Zero, Vector2.Zero, 0f, ToyFactoryTrainStuffBagman.Train.GraphicType.Engine01).xRenderComponent.Unregister();
            // Each lever is made right after its rail and bound by SetInfo to the last added rail
            // and the shared train list. So lever k works rail k for k from 0 to 4.
            lxSwitches.Add(new ToyFactoryTrainStuffBagman.SwitchRail(new Vector2(122, 230), 2));
            TrainSwitchLever lever = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.SwitchLever, new Vector2(108, 220)) as TrainSwitchLever;
            lever.SetInfo(lxSwitches[lxSwitches.Count - 1], lxTrains);
            lever.bUnlocked = true;
            // Animations 8 and 9 are the hidden poses: HideLevers treats 8 and above as hidden,
            // and ShowLevers moves each lever to 4 or 5. Height -20 keeps a hidden lever below the
            // floor layer.
            lever.xRenderComponent.SwitchAnimation(8);
            lever.xRenderComponent.fVirtualHeight = -20;
            // Levers start without collision. The warned-run start and phase 10 turn it on, and
            // the end of each train run turns it off.
            lever.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
            lxTrainSwitchLevers.Add(lever);
            lxSwitches.Add(new ToyFactoryTrainStuffBagman.SwitchRail(new Vector2(190, 232), 0));
            lever = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.SwitchLever, new Vector2(197, 220)) as TrainSwitchLever;
            lever.SetInfo(lxSwitches[lxSwitches.Count - 1], lxTrains);
            lever.bUnlocked = true;
            lever.xRenderComponent.SwitchAnimation(9);
            lever.xRenderComponent.fVirtualHeight = -20;
            lever.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
            lxTrainSwitchLevers.Add(lever);
            lxSwitches.Add(new ToyFactoryTrainStuffBagman.SwitchRail(new Vector2(305, 181), 2));
            lever = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.SwitchLever, new Vector2(312, 207)) as TrainSwitchLever;
            lever.SetInfo(lxSwitches[lxSwitches.Count - 1], lxTrains);
            lever.xRenderComponent.SwitchAnimation(8);
            lever.xRenderComponent.fVirtualHeight = -20;
            lever.bUnlocked = true;
            lever.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
            lxTrainSwitchLevers.Add(lever);
            lxSwitches.Add(new ToyFactoryTrainStuffBagman.SwitchRail(new Vector2(420, 232), 0));
            lever = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.SwitchLever, new Vector2(427, 220)) as TrainSwitchLever;
            lever.SetInfo(lxSwitches[lxSwitches.Count - 1], lxTrains);
            lever.bUnlocked = true;
            lever.xRenderComponent.SwitchAnimation(9);
            lever.xRenderComponent.fVirtualHeight = -20;
            lever.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
            lxTrainSwitchLevers.Add(lever);
            lxSwitches.Add(new ToyFactoryTrainStuffBagman.SwitchRail(new Vector2(489, 230), 2));
            lever = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.SwitchLever, new Vector2(517, 220)) as TrainSwitchLever;
            lever.SetInfo(lxSwitches[lxSwitches.Count - 1], lxTrains);
            lever.bUnlocked = true;
            lever.xRenderComponent.SwitchAnimation(8);
            lever.xRenderComponent.fVirtualHeight = -20;
            lever.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
            lxTrainSwitchLevers.Add(lever);
            // The right and left switches have no lever. Only OnInstruction sets them, by calling
            // Switch when their state differs from the one the pattern needs.
            xRightSwitch = new ToyFactoryTrainStuffBagman.SwitchRail(new Vector2(420, 293), 2);
            lxSwitches.Add(xRightSwitch);
            xLeftSwitch = new ToyFactoryTrainStuffBagman.SwitchRail(new Vector2(190, 294), 2);
            lxSwitches.Add(xLeftSwitch);
            // Static rails, indexes 7 to 14, are marked bIsStatic and are never touched again
            // here.
            lxSwitches.Add(new ToyFactoryTrainStuffBagman.SwitchRail(new Vector2(86, 232), 0));
            lxSwitches[lxSwitches.Count - 1].bIsStatic = true;
            lxSwitches.Add(new ToyFactoryTrainStuffBagman.SwitchRail(new Vector2(87, 295), 3));
            lxSwitches[lxSwitches.Count - 1].bIsStatic = true;
            lxSwitches.Add(new ToyFactoryTrainStuffBagman.SwitchRail(new Vector2(252, 294), 2));
            lxSwitches[lxSwitches.Count - 1].bIsStatic = true;
            lxSwitches.Add(new ToyFactoryTrainStuffBagman.SwitchRail(new Vector2(252, 183), 0));
            lxSwitches[lxSwitches.Count - 1].bIsStatic = true;
            lxSwitches.Add(new ToyFactoryTrainStuffBagman.SwitchRail(new Vector2(527, 231), 1));
            lxSwitches[lxSwitches.Count - 1].bIsStatic = true;
            lxSwitches.Add(new ToyFactoryTrainStuffBagman.SwitchRail(new Vector2(527, 293), 2));
            lxSwitches[lxSwitches.Count - 1].bIsStatic = true;
            lxSwitches.Add(new ToyFactoryTrainStuffBagman.SwitchRail(new Vector2(360, 294), 3));
            lxSwitches[lxSwitches.Count - 1].bIsStatic = true;
            lxSwitches.Add(new ToyFactoryTrainStuffBagman.SwitchRail(new Vector2(359, 182), 1));
            lxSwitches[lxSwitches.Count - 1].bIsStatic = true;
        }
        /// <summary>
        /// Raises all levers to their shown pose with one sound. Only lever 0 is checked: if its
        /// animation is 5 or lower, the set counts as shown and nothing happens, so a repeat call
        /// plays no second sound.
        /// </summary>
        public void ShowLevers()
        {
            if (lxTrainSwitchLevers[0].xRenderComponent.iActiveAnimation <= 5)
            {
                //not hidden.
                return;
            }
            Program.game.xSoundSystem.PlayInterfaceCue("Gund4m_Flaps_A");
            foreach (TrainSwitchLever lever in lxTrainSwitchLevers)
            {
                // The shown pose depends on the direction of the lever's current animation:
                // direction 1 goes to 5, any other direction to 4. HideLevers uses the same rule
                // to pick 7 or 6.
                if (lever.xRenderComponent.GetCurrentAnimation().byAnimationDirection == 1)
                {
                    lever.xRenderComponent.SwitchAnimation(5);
                }
                else
                {
                    lever.xRenderComponent.SwitchAnimation(4);
                }
                lever.xRenderComponent.fVirtualHeight = 0;
            }
        }
        /// <summary>
        /// Sinks each lever that is not yet hidden (animation below 8) into its hiding pose and
        /// drops it to height -20. Levers already at 8 or 9 are left alone, so calling this twice
        /// is harmless.
        /// </summary>
        public void HideLevers()
        {
            foreach (TrainSwitchLever lever in lxTrainSwitchLevers)
            {
                if (lever.xRenderComponent.iActiveAnimation < 8)
                {
                    //not hidden.
                    if (lever.xRenderComponent.GetCurrentAnimation().byAnimationDirection == 1)
                    {
                        lever.xRenderComponent.SwitchAnimation(7);
                    }
                    else
                    {
                        lever.xRenderComponent.SwitchAnimation(6);
                    }
                    lever.xRenderComponent.fVirtualHeight = -20;
                }
            }
        }
        /// <summary>
        /// Runs on the host when the boss HP first reaches zero, and on clients through instruction
        /// 13. Resetting iCounter makes the flag trigger in Update fire 60 updates after this call.
        /// </summary>
        private void Victory()
        {
            bVictory = true;
            iCounter = 0;
            xLeftLamp.xRenderComponent.AsAnimated().SwitchAnimation(0);
            xRightLamp.xRenderComponent.AsAnimated().SwitchAnimation(0);
            xBoss.xOwner.xRenderComponent.SwitchAnimation(1);
        }
        /// <summary>
        /// Drops the cog shield at (313, 170) with a sound. It can be reached both from the end of
        /// the white fade-in and from instruction 17. bDroppedLoot is never cleared, so the drop
        /// happens at most once, and never in the boss refight zone.
        /// </summary>
        private void DropLoot()
        {
            if (bDroppedLoot || CAS.CurrentZone == Level.ZoneEnum.ArenaBossRefightBaseLevel)
            {
                return;
            }
            bDroppedLoot = true;
            Program.game._EntityMaster_AddItem(20000, ItemCodex.ItemTypes._Shield_CogShield, new Vector2(313, 170f), 0, 1, Vector2.Zero, false);
            CAS.SoundSystem.PlayCue("Itemdrop", new Vector2(313, 170f));
        }
        /// <summary>
        /// Order matters. The defeat fade runs first; a dead boss then returns before any phase or
        /// train logic. The phase logic runs next and may change iState, and the train state block
        /// runs last in the same update using that new state.
        /// </summary>
        public override void Update()
        {
            // -10 is the initial state, so base.Update and everything below wait until an
            // instruction or phase step changes it. xBoss is not dereferenced before this check.
            if (iState == -10)
            {
                return;
            }
            base.Update();
            // iBossDefeatState 1 is set by instruction 14 and 3 by instruction 15. States 2 and 4
            // are resting states, in which the counter keeps rising but nothing changes.
            if (iBossDefeatState > 0)
            {
                iBossDefeatCounter++;
                if (iBossDefeatState == 1)
                {
                    // The counter is raised before use, so the alpha reaches 1/120 on the first
                    // update, 0.5 at 60 and 1 at 120, when the loot drops.
                    xColorOverlayWhite.fAlpha = iBossDefeatCounter / 120f;
                    if (iBossDefeatCounter == 120)
                    {
                        iBossDefeatState = 2;
                        DropLoot();
                    }
                }
                if (iBossDefeatState == 3)
                {
                    // Instruction 15 resets the counter, so this fades from 1 down to 0 over 60
                    // updates. For example, at 30 the alpha is 0.5.
                    xColorOverlayWhite.fAlpha = 1f - iBossDefeatCounter / 60f;
                    if (iBossDefeatCounter == 60)
                    {
                        iBossDefeatState = 4;
                    }
                }
            }
            // Once the boss is dead this block always returns, so no phase, bomb or train logic
            // runs again. Bombs already dropping just stop being added.
            if (xBoss.xOwner.xBaseStats.iHP <= 0)
            {
                if (xTrainAlarm != null)
                {
                    xTrainAlarm.Stop();
                    xTrainAlarm = null;
                }
                // bVictory is set on clients by instruction 13. The flag event fires only on the
                // update when iCounter equals 60, and the counter keeps rising after that.
                if (bVictory)
                {
                    iCounter++;
                    if (iCounter == 60)
                    {
                        Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID._ToyFactory_BossDefeated);
                    }
                }
                // Only the host decides victory and then tells clients. Every active enemy other
                // than the boss takes 9999 damage.
                if (!bVictory && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    Victory();
                    SendNetworkInstruction(13);
                    for (int i = 0; i < Program.game.xEntityMaster.lxActiveEnemies.Count; i++)
                    {
                        if (Program.game.xEntityMaster.lxActiveEnemies[i] != xBoss.xOwner)
                        {
                            //kill minions
                            Program.game._Enemy_TakeArbitraryDamage(Program.game.xEntityMaster.lxActiveEnemies[i], 9999, 0, new AttackPhase(this));
                        }
                    }
                }
                return;
            }
            iCounter++;
            // Boss HP as a fraction of max HP, for example 900 / 1000 gives 0.9. The phase steps
            // compare it with 0.95, 0.9, 0.85 and 0.8.
            float fHP = xBoss.xOwner.xBaseStats.iHP / (float)xBoss.xOwner.xBaseStats.iMaxHP;

            // While the boss is in stasis, bombs, phases and the counters inside them stand still.
            // The train state block below still runs.
            if (!xBoss.xOwner.bInStasis)
            {
                // A bomb line drops one bomb every second update. The counter is halved to give
                // the bomb's index along the line.
                if (bBombsActive)
                {
                    if (iBombCycleCounter % 2 == 0)
                    {
                        int iBombIndex = iBombCycleCounter / 2;
                        int iX;
                        if (iBombFallDirection == 1)
                        {
                            // Left to right from x 70 in steps of 15, or right to left from 580.
                            // Index 34 gives 70 + 15 * 34 = 580, so the 35 bombs of a line cover x
                            // 70 to 580 in 69 updates.
                            iX = 70 + 15 * iBombIndex;
                        }
                        else
                        {
                            iX = 580 - 15 * iBombIndex;
                        }
                        // Each bomb's y is the chosen row plus an offset from -8 to +7, since
                        // Next(16) returns 0 to 15.
                        Bomb bomb = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Bomb, new Vector2(iX, iBombFallY - 8 + CAS.RandomInLogic.Next(16))) as Bomb;
                        bomb.SetInfo_Fall(180, 100);
                        if (iBombIndex == 34)
                        {
                            bBombsActive = false;
                        }
                    }
                    iBombCycleCounter++;
                }
                // Scatter bombs also drop every second update, at a random x from 66 to 585 and a
                // random y from 120 to 326.
                if (bScatterBombsActive)
                {
                    if (iScatterBombCounter % 2 == 0)
                    {
                        int iBombIndex = iScatterBombCounter / 2;
                        Vector2 iV2Pos = new Vector2(66 + CAS.RandomInLogic.Next(520), 120 + CAS.RandomInLogic.Next(207));
                        Bomb bomb = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Bomb, iV2Pos) as Bomb;
                        bomb.SetInfo_Fall(180, 100);
                        // The stop test runs after the bomb is placed and uses ==, so an amount of
                        // 10 drops indices 0 to 10, which is 11 bombs.
                        if (iBombIndex == iScatterBombAmount)
                        {
                            bScatterBombsActive = false;
                        }
                    }
                    iScatterBombCounter++;
                }
                // Phase -1 drops a bomb line every 600 updates, starting at update 60, on the
                // local player's row and from a random side.
                if (iPhase == -1)
                {
                    iPhaseCounter++;
                    if (iPhaseCounter % 600 == 60)
                    {
                        bBombsActive = true;
                        iBombFallY = (int)Program.game.xLocalPlayer.xEntity.xTransform.v2Pos.Y;
                        iBombFallDirection = CAS.RandomInLogic.Next(2);
                        iBombCycleCounter = 0;
                    }
                }

                // Only the host or single player runs phases, waves and bomb timing. Clients get
                // them through PreparePackageSpawn, PrepareBombSpawn and the other instructions.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // Phase 0 waits for the boss to become active. iSpawnedWaves makes each wave
                    // spawn once, since a phase counter can only pass its spawn value once between
                    // resets.
                    if (iPhase == 0 && xBoss.bActive)
                    {
                        iPhaseCounter++;
                        if (iPhaseCounter == 60 && iSpawnedWaves == 0)
                        {
                            iSpawnedWaves++;
                            // Wave 1 has two ranged packages, plus one melee above two players and
                            // one ranged above three. Four players get four packages.
                            List<EnemyCodex.EnemyTypes> packageTypes = new List<EnemyCodex.EnemyTypes>() { EnemyCodex.EnemyTypes.GiftBoxRanged, EnemyCodex.EnemyTypes.GiftBoxRanged };
                            if (CAS.NumberOfPlayers > 2)
                            {
                                packageTypes.Add(EnemyCodex.EnemyTypes.GiftBoxMelee);
                            }
                            if (CAS.NumberOfPlayers > 3)
                            {
                                packageTypes.Add(EnemyCodex.EnemyTypes.GiftBoxRanged);
                            }
                            PreparePackageSpawn(packageTypes.ToArray());
                        }
                        // Phase 1 starts once the boss loses 5% of its HP, or when only one active
                        // enemy is left.
                        if ((iSpawnedWaves == 1) && (fHP < 0.95f || Program.game.xEntityMaster.lxActiveEnemies.Count == 1))
                        {
                            iPhase = 1;
                            iPhaseCounter = 0;
                        }
                    }
                    else if (iPhase == 1)
                    {
                        iPhaseCounter++;
                        // Wave 2 has five packages, plus one for each player above one, up to
                        // eight for four players.
                        if (iPhaseCounter == 30 && iSpawnedWaves == 1)
                        {
                            iSpawnedWaves++;
                            List<EnemyCodex.EnemyTypes> packageTypes = new List<EnemyCodex.EnemyTypes>() { EnemyCodex.EnemyTypes.GiftBoxRanged, EnemyCodex.EnemyTypes.GiftBoxRanged, EnemyCodex.EnemyTypes.GiftBoxMelee, EnemyCodex.EnemyTypes.GiftBoxMelee, EnemyCodex.EnemyTypes.GiftBoxMelee };
                            if (CAS.NumberOfPlayers > 1)
                            {
                                packageTypes.Add(EnemyCodex.EnemyTypes.GiftBoxRanged);
                            }
                            if (CAS.NumberOfPlayers > 2)
                            {
                                packageTypes.Add(EnemyCodex.EnemyTypes.GiftBoxMelee);
                            }
                            if (CAS.NumberOfPlayers > 3)
                            {
                                packageTypes.Add(EnemyCodex.EnemyTypes.GiftBoxRanged);
                            }
                            PreparePackageSpawn(packageTypes.ToArray());
                        }
                        // One bomb line every 300 updates, or every 200 when DifficultySetting is
                        // above 0. The funnel is primed 40 updates before the line starts, at 160
                        // of 200.
                        int iBombPeriod = 300 - (CAS.DifficultySetting > 0 ? 100 : 0);
                        if (iPhaseCounter % iBombPeriod == iBombPeriod - 40)
                        {
                            PrepareBombSpawn(CAS.RandomInLogic.Next(2));
                        }
                        // The line uses the direction PrepareBombSpawn stored on the boss, so the
                        // drop side matches the funnel that was primed.
                        if (iPhaseCounter % iBombPeriod == 0)
                        {
                            List<WorldActor> xLeadTargets = Program.game._Enemy_GetTargetList(xBoss, true);
                            // With no target, no bombs start.
                            if (xLeadTargets.Count > 0)
                            {
                                bBombsActive = true;
                                iBombFallY = (int)xLeadTargets[0].xTransform.v2Pos.Y;
                                iBombFallDirection = xBoss.iBombShootDirection;
                                iBombCycleCounter = 0;
                            }
                        }
                        // The phase waits for no bomb line running, the funnel back at animation 0
                        // and at least 180 updates in the phase. The HP threshold is 90%, or one
                        // enemy left.
                        if (!bBombsActive && xBoss.xFunnel.xRenderComponent.AsAnimated().iActiveAnimation == 0 && iPhaseCounter > 180
                                 && iSpawnedWaves == 2 && (fHP < 0.9f || Program.game.xEntityMaster.lxActiveEnemies.Count == 1))
                        {
                            // This goes straight to phase 3 and starts a hidden-lever train run
                            // (state 3). Raising iSpawnedWaves to 3 here is what lets phase 3's
                            // wave check pass.
                            iPhase = 3;
                            iCounter = 0;
                            iPhaseCounter = 0;
                            iState = 3;
                            iSpawnedWaves++;
                        }
                    }
                    else if (iPhase == 2)
                    {
                        // Phase 2 spawns its wave at update 30 only when iSpawnedWaves is 2. It
                        // runs its bombs only while more than one enemy is active.
                        iPhaseCounter++;
                        if (iPhaseCounter == 30 && iSpawnedWaves == 2)
                        {
                            iSpawnedWaves++;
                            List<EnemyCodex.EnemyTypes> packageTypes = new List<EnemyCodex.EnemyTypes>() { EnemyCodex.EnemyTypes.GiftBoxRanged, EnemyCodex.EnemyTypes.GiftBoxRanged, EnemyCodex.EnemyTypes.GiftBoxMelee, EnemyCodex.EnemyTypes.GiftBoxMelee };
                            if (CAS.NumberOfPlayers > 1)
                            {
                                packageTypes.Add(EnemyCodex.EnemyTypes.GiftBoxMelee);
                            }
                            if (CAS.NumberOfPlayers > 2)
                            {
                                packageTypes.Add(EnemyCodex.EnemyTypes.GiftBoxRanged);
                            }
                            if (CAS.NumberOfPlayers > 3)
                            {
                                packageTypes.Add(EnemyCodex.EnemyTypes.GiftBoxMelee);
                            }
                            PreparePackageSpawn(packageTypes.ToArray());
                        }
                        if (Program.game.xEntityMaster.lxActiveEnemies.Count > 1)
                        {
                            // Primes 40 updates before each 360-update bomb line. The line targets
                            // the local player's row, not the boss's target list.
                            if (iPhaseCounter % 360 == 320)
                            {
                                PrepareBombSpawn(CAS.RandomInLogic.Next(2));
                            }
                            if (iPhaseCounter % 360 == 0)
                            {
                                bBombsActive = true;
                                iBombFallY = (int)Program.game.xLocalPlayer.xEntity.xTransform.v2Pos.Y;
                                iBombFallDirection = xBoss.iBombShootDirection;
                                iBombCycleCounter = 0;
                            }
                        }
                        // Leaves for phase 3 under the same funnel and bomb checks as phase 1,
                        // with an 85% HP threshold.
                        if (!bBombsActive && xBoss.xFunnel.xRenderComponent.AsAnimated().iActiveAnimation == 0 && iPhaseCounter > 180
                                 && iSpawnedWaves == 3 && (fHP < 0.85f || Program.game.xEntityMaster.lxActiveEnemies.Count == 1))
                        {
                            iPhase = 3;
                            iPhaseCounter = 0;
                        }
                    }
                    else if (iPhase == 3)
                    {
                        iPhaseCounter++;
                        // Wave 4 needs iSpawnedWaves at 3, which the phase 1 step ensures.
                        if (iPhaseCounter == 30 && iSpawnedWaves == 3)
                        {
                            iSpawnedWaves++;
                            List<EnemyCodex.EnemyTypes> packageTypes = new List<EnemyCodex.EnemyTypes>() { EnemyCodex.EnemyTypes.GiftBoxRanged, EnemyCodex.EnemyTypes.GiftBoxMelee, EnemyCodex.EnemyTypes.GiftBoxMelee, EnemyCodex.EnemyTypes.GiftBoxMelee };
                            if (CAS.NumberOfPlayers > 1)
                            {
                                packageTypes.Add(EnemyCodex.EnemyTypes.GiftBoxRanged);
                            }
                            if (CAS.NumberOfPlayers > 2)
                            {
                                packageTypes.Add(EnemyCodex.EnemyTypes.GiftBoxMelee);
                            }
                            if (CAS.NumberOfPlayers > 3)
                            {
                                packageTypes.Add(EnemyCodex.EnemyTypes.GiftBoxRanged);
                            }
                            PreparePackageSpawn(packageTypes.ToArray());
                        }
                        if (Program.game.xEntityMaster.lxActiveEnemies.Count > 1)
                        {
                            // Scatter volleys of 10 every 340 updates, or 240 at higher
                            // difficulty, primed 40 updates earlier. They run only while minions
                            // remain.
                            int iScatterPeriod = 340 - (CAS.DifficultySetting > 0 ? 100 : 0);
                            if (iPhaseCounter % iScatterPeriod == iScatterPeriod - 40)
                            {
                                PrepareScatterBombSpawn(10);
                            }
                            if (iPhaseCounter % iScatterPeriod == 0)
                            {
                                bScatterBombsActive = true;
                                iScatterBombCounter = 0;
                                iScatterBombAmount = 10;
                            }
                        }
                        // Below 80% HP every minion is killed, so the wave-clear checks below can
                        // pass.
                        if (fHP < 0.8f && Program.game.xEntityMaster.lxActiveEnemies.Count > 1)
                        {
                            for (int i = 0; i < Program.game.xEntityMaster.lxActiveEnemies.Count; i++)
                            {
                                if (Program.game.xEntityMaster.lxActiveEnemies[i] != xBoss.xOwner)
                                {
                                    //kill minions
                                    Program.game._Enemy_TakeArbitraryDamage(Program.game.xEntityMaster.lxActiveEnemies[i], 9999, 0, new AttackPhase(this));
                                }
                            }
                        }
                        // With only one enemy left after 180 updates, train runs stop locally, and
                        // the server sends instruction 9 so clients stop too.
                        if (Program.game.xEntityMaster.lxActiveEnemies.Count == 1 && iPhaseCounter > 180)
                        {
                            iState = 0;
                            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                            {
                                SendNetworkInstruction(9);
                            }
                        }
                        // The move to phase 10 also needs no trains, no scatter volley, an idle
                        // funnel and a position past 180 in the 340-update cycle.
                        if (lxTrains.Count == 0 && !bScatterBombsActive && xBoss.xFunnel.xRenderComponent.AsAnimated().iActiveAnimation == 0 && (iPhaseCounter % 340) > 180
                            && iSpawnedWaves == 4 && Program.game.xEntityMaster.lxActiveEnemies.Count == 1)
                        {
                            iPhase = 10;
                            iPhaseCounter = 0;
                            iState = 0;
                        }
                    }
                    else if (iPhase == 10)
                    {
                        // 120 updates into phase 10 the cutscene loads, here and on clients
                        // through instruction 7, and the levers become clickable. Nothing here
                        // leaves phase 10; instruction 1 moves it to phase 11.
                        iPhaseCounter++;
                        if (iPhaseCounter == 120)
                        {
                            Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._MainStory_Winterland_DalbedexEnterBossFight);
                            SendNetworkInstruction(7);
                            for (int i = 0; i < lxTrainSwitchLevers.Count; i++)
                            {
                                lxTrainSwitchLevers[i].xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
                            }
                        }
                    }
                    else if (iPhase == 11)
                    {
                        // Phases 11 and 13 open a warned train run 60 updates in, restarting the
                        // looping alarm. When that run's trains are gone, the train block moves 11
                        // to 12 and 13 to 14.
                        iPhaseCounter++;
                        if (iPhaseCounter == 60)
                        {
                            iState = 1;
                            iCounter = 0;
                            if (xTrainAlarm != null)
                            {
                                xTrainAlarm.Stop();
                                xTrainAlarm = null;
                            }
                            xTrainAlarm = Program.game.xSoundSystem.PlayTrackableInterfaceCue("TrainAlarmLooped");
                        }
                    }
                    else if (iPhase == 12)
                    {
                        iPhaseCounter++;
                        if (iPhaseCounter == 30)
                        {
                            // Stores the HP percentage when the wave spawns. The phase can end
                            // once HP is 0.04 below it, for example under 0.56 from 0.60, after
                            // 900 updates (1800 at higher difficulty), or at once when one enemy
                            // is left.
                            fHPAtPhaseBegin = xBoss.xOwner.xBaseStats.HPAsPercentage;
                            iSpawnedWaves++;
                            List<EnemyCodex.EnemyTypes> packageTypes = new List<EnemyCodex.EnemyTypes>() { EnemyCodex.EnemyTypes.GiftBoxRanged, EnemyCodex.EnemyTypes.GiftBoxRanged, EnemyCodex.EnemyTypes.GiftBoxMelee, EnemyCodex.EnemyTypes.GiftBoxMelee };
                            if (CAS.NumberOfPlayers > 1)
                            {
                                packageTypes.Add(EnemyCodex.EnemyTypes.GiftBoxMelee);
                            }
                            if (CAS.NumberOfPlayers > 2)
                            {
                                packageTypes.Add(EnemyCodex.EnemyTypes.GiftBoxMelee);
                            }
                            if (CAS.NumberOfPlayers > 3)
                            {
                                packageTypes.Add(EnemyCodex.EnemyTypes.GiftBoxRanged);
                            }
                            PreparePackageSpawn(packageTypes.ToArray());
                        }

                        bool bTransition = Program.game.xEntityMaster.lxActiveEnemies.Count == 1 || (xBoss.xOwner.xBaseStats.HPAsPercentage < fHPAtPhaseBegin - 0.04f && iPhaseCounter > (CAS.DifficultySetting > 0 ? 1800 : 900));
                        if (!bTransition)
                        {
                            // Bomb lines every 360 updates, or 240 at higher difficulty, primed 40
                            // earlier. They stop once the transition is due, so the bomb check
                            // below can pass.
                            int iBombPeriod = 360 - (CAS.DifficultySetting > 0 ? 120 : 0);
                            if (iPhaseCounter % iBombPeriod == iBombPeriod - 40)
                            {
                                PrepareBombSpawn(CAS.RandomInLogic.Next(2));
                            }
                            if (iPhaseCounter % iBombPeriod == 0)
                            {
                                List<WorldActor> xLeadTargets = Program.game._Enemy_GetTargetList(xBoss, true);
                                if (xLeadTargets.Count > 0)
                                {
                                    bBombsActive = true;
                                    iBombFallY = (int)xLeadTargets[0].xTransform.v2Pos.Y;
                                    iBombFallDirection = xBoss.iBombShootDirection;
                                    iBombCycleCounter = 0;
                                }
                            }
                        }
                        // Moves on only when no trains or bomb lines are left and the funnel is
                        // idle. Instruction 20 makes clients drop their trains and go idle.
                        if (bTransition && lxTrains.Count == 0 && !bBombsActive && xBoss.xFunnel.xRenderComponent.AsAnimated().iActiveAnimation == 0 && iPhaseCounter > 180)
                        {
                            iPhase = 13;
                            iPhaseCounter = 0;
                            iState = 0;
                            SendNetworkInstruction(20);
                        }
                    }
                    else if (iPhase == 13)
                    {
                        // Same as phase 11, but the run's end leads to phase 14, so the loop
                        // alternates bomb phases (12) and scatter phases (14).
                        iPhaseCounter++;
                        if (iPhaseCounter == 60)
                        {
                            iState = 1;
                            iCounter = 0;
                            if (xTrainAlarm != null)
                            {
                                xTrainAlarm.Stop();
                                xTrainAlarm = null;
                            }
                            xTrainAlarm = Program.game.xSoundSystem.PlayTrackableInterfaceCue("TrainAlarmLooped");
                        }
                    }
                    else if (iPhase == 14)
                    {
                        iPhaseCounter++;
                        if (iPhaseCounter == 30)
                        {
                            fHPAtPhaseBegin = xBoss.xOwner.xBaseStats.HPAsPercentage;
                            iSpawnedWaves++;
                            List<EnemyCodex.EnemyTypes> packageTypes = new List<EnemyCodex.EnemyTypes>() { EnemyCodex.EnemyTypes.GiftBoxRanged, EnemyCodex.EnemyTypes.GiftBoxMelee, EnemyCodex.EnemyTypes.GiftBoxMelee, EnemyCodex.EnemyTypes.GiftBoxMelee };
                            if (CAS.NumberOfPlayers > 1)
                            {
                                packageTypes.Add(EnemyCodex.EnemyTypes.GiftBoxRanged);
                            }
                            if (CAS.NumberOfPlayers > 2)
                            {
                                packageTypes.Add(EnemyCodex.EnemyTypes.GiftBoxMelee);
                            }
                            if (CAS.NumberOfPlayers > 3)
                            {
                                packageTypes.Add(EnemyCodex.EnemyTypes.GiftBoxRanged);
                            }
                            PreparePackageSpawn(packageTypes.ToArray());
                        }
                        // Same exit rule as phase 12. Here the cycle check uses the scatter
                        // period, so the move waits past 180 in the current volley cycle.
                        int iScatterPeriod = 340 - (CAS.DifficultySetting > 0 ? 120 : 0);
                        bool bTransition = Program.game.xEntityMaster.lxActiveEnemies.Count == 1 || (xBoss.xOwner.xBaseStats.HPAsPercentage < fHPAtPhaseBegin - 0.04f && iPhaseCounter > (CAS.DifficultySetting > 0 ? 1800 : 900));
                        if (!bTransition)
                        {
                            if (iPhaseCounter % iScatterPeriod == iScatterPeriod - 40)
                            {
                                PrepareScatterBombSpawn(10);
                            }
                            if (iPhaseCounter % iScatterPeriod == 0)
                            {
                                bScatterBombsActive = true;
                                iScatterBombCounter = 0;
                                iScatterBombAmount = 10;
                            }
                        }
                        if (bTransition && lxTrains.Count == 0 && !bScatterBombsActive && xBoss.xFunnel.xRenderComponent.AsAnimated().iActiveAnimation == 0 && (iPhaseCounter % iScatterPeriod) > 180)
                        {
                            // Going back to phase 11 closes the loop 11, 12, 13, 14, 11, which
                            // runs until the boss dies.
                            iPhase = 11;
                            iPhaseCounter = 0;
                            iState = 0;
                            SendNetworkInstruction(20);
                        }
                    }
                }
            }
            // iState 0 idles, 1 warns and counts down to a run with levers, 2 moves trains, and 3
            // prepares a run with hidden levers. After a run the host goes to 3, so runs repeat
            // until phase logic sets 0 or 1.
            if (iState == 0)
            {
                //nothing
            }
            else if (iState == 1)// Treni spawn
            {                
                float fSpeed = 4;
                // The warning gets 60 updates shorter per train hit and 30 per difficulty step,
                // with a floor of 300. For example, 2 hits at modifier 1 give 730 - 120 - 30 =
                // 580; 8 hits at modifier 0 give 250, which is raised to 300.
                int iSpawnPeriod = 730 - 60 * iTrainHits - 30 * CAS.DifficultyModifier;
                if (iSpawnPeriod < 300)
                {
                    iSpawnPeriod = 300;
                }
                // Every 10 updates an arrow falls under the lit lamp, the right lamp first. If
                // neither lamp is lit, it is placed at (-500, -500), off screen.
                if ((iCounter % 900) % 10 == 0)
                {
                    Vector2 v2FlashPos = new Vector2(-500f, -500f);
                    if (xRightLamp.xRenderComponent.AsAnimated().iActiveAnimation != 0)
                    {
                        v2FlashPos = new Vector2(496, 118);
                    }
                    else if (xLeftLamp.xRenderComponent.AsAnimated().iActiveAnimation != 0)
                    {
                        v2FlashPos = new Vector2(129, 118);
                    }
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2FlashPos, SORT.SortedAnimatedEffects._GUIEffects_ArrowDown, new Vector2(0, 1), 30, 5, new Vector2(1, 1), RenderMaster.SubRenderLayer.Unregistered)).xRenderComponent.fAlpha = 0.7f;
                }
                if (!bSuccessfullyRedirectedTrainsOnce)
                {
                    Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Clear();
                    Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Add("GameOverHintBToyMachine_RedirectTrains");
                }

                // The pattern is chosen on the update when the counter reaches 1. Clients enter
                // this state through instruction 5 with the counter at 3, so only the host picks.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && (iCounter % 900) == 1)
                {
                    // Picks from patterns 0 to 3, leaving out used ones and the last one. For
                    // example, used {0, 2} with last 2 leaves {1, 3}. The list is never empty: the
                    // last pattern is always in the used list unless it was just cleared, and at
                    // most three remain used.
                    List<int> liValidPatterns = new List<int>(); 
                    for(int i=0; i<4; i++)
                    {
                        if(!liUsedPatterns.Contains(i) && iPreviousPattern != i)
                        {
                            liValidPatterns.Add(i);
                        }
                    }
                    iNextPattern = iPreviousPattern = liValidPatterns[CAS.RandomInLogic.Next(liValidPatterns.Count)];
                    liUsedPatterns.Add(iNextPattern);
                    // OnInstruction applies the pattern here, and on a server also forwards it as
                    // instruction 0. Instruction 5 then puts clients into the warning state with
                    // the alarm.
                    OnInstruction(0, new float[]{ iNextPattern });
                    SendNetworkInstruction(5);
                    if (liUsedPatterns.Count == 4)
                    {
                        liUsedPatterns.Clear();
                    }
                    for (int i = 0; i < lxTrainSwitchLevers.Count; i++)
                    {
                        lxTrainSwitchLevers[i].bUnlocked = true;
                        lxTrainSwitchLevers[i].xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
                    }
                    // Cleared so the next train run counts as a new hit and plays engine debris
                    // for its first piece.
                    bHitThisTime = false;
                }

                // Spawns an engine plus four carts above it, 20 pixels apart, at y 0, -20, -40,
                // -60 and -80. They move down at speed 4 on the left column (x 129) for patterns 0
                // and 1, or the right column (x 497) for 2 and 3.
                if (iCounter % 900 == iSpawnPeriod)
                {
                    Vector2 iV2Pos = new Vector2(129, 0);
                    if (iNextPattern >= 2)
                    {
                        iV2Pos.X = 497;
                    }
                    lxTrains.Add(new Train(iV2Pos, new Vector2(0, 1), fSpeed, Train.GraphicType.Engine01));
                    for (int i = 1; i < 5; i++)
                    {
                        lxTrains.Add(new Train(iV2Pos + new Vector2(0, -20 * i), new Vector2(0, 1), fSpeed, Train.GraphicType.Cart01));
                    }
                    iCounter = 0;
                    iState = 2;
                }
            }
            else if (iState == 2)
            {
                //Control trains
                for (int i = 0; i < lxTrains.Count; i++)
                {
                    Train train = lxTrains[i];
                    // A piece counts as reaching the boss point (312, 156) when it is closer than
                    // its own speed. So a piece whose path runs through the point is caught on the
                    // update it gets there.
                    if (Vector2.Distance(train.xTransform.v2Pos, new Vector2(312, 156)) < train.fSpeed)
                    {
                        _Spells_StasisInstance.BreakStasisOnEnemy(xBoss.xOwner);
                        train.bToBeDestroyed = true;
                        Program.game._EffectMaster_AddEffect(new SORT(train.xTransform.v2Pos, SORT.SortedAnimatedEffects.ExplosionBombA, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            // Only the host deals damage, 2000 by default, once for each piece
                            // that reaches the point.
                            Program.game._Enemy_TakeDamage(xBoss.xOwner, iTrainDamage, 0, new AttackPhase(this));
                        }
                        //hit sfx
                        Random r = Program.GetTheGame().randomInVisual;
                        Vector2 v2MinionPos = new Vector2(312, 156);
                        for (int i2 = 0; i2 < 5; i2++)
                        {
                            // Debris directions have x from -1 to 1 and y from -0.25 to 1.75, so
                            // they lean downward. The zero-vector check keeps SafeNormalized from
                            // getting a zero input.
                            Vector2 v2Dir = new Vector2(-1.0f + (float)r.NextDouble() * 2.0f, -0.25f + (float)r.NextDouble() * 2.0f);
                            if (v2Dir == Vector2.Zero)
                            {
                                v2Dir = new Vector2(1, 0);
                            }
                            v2Dir = v2Dir.SafeNormalized();
                            SORT.SortedAnimatedEffects iType = SORT.SortedAnimatedEffects._HitEffect_ToyMachineBrass;
                            int iRand = CAS.RandomInVisual.Next(3);
                            if (iRand == 1)
                            {
                                iType = SORT.SortedAnimatedEffects._HitEffect_ToyMachineMetal;
                            }
                            else if (iRand == 2)
                            {
                                iType = SORT.SortedAnimatedEffects._HitEffect_ToyMachineScrew;
                            }
                            float zRand = (float)r.NextDouble();
                            // Speed is the unit direction times (0.5 to 2.5) times 2, which is 1
                            // to 5. Lifetime is 60 to 84 updates, and the animation time warp is
                            // 0.7 to 1.3.
                            SORT effect = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2MinionPos, iType, v2Dir * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2f) * 2.0f, 60 + (int)(25 * zRand), 25, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
                            (effect.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + zRand * 0.6f;
                        }
                        // The engine leads the column, so the first piece to arrive per run gets
                        // engine body, chimney and wheel debris, and later pieces get a random
                        // cart body.
                        if (!bHitThisTime)
                        {
                            //train
                            SORT.SortedAnimatedEffects iTypeMoving = SORT.SortedAnimatedEffects._Unique_ToyFactory_TrainEngineDeath_Body;
                            Vector2 v2Dir2 = new Vector2(-1.0f + (float)r.NextDouble() * 2.0f, -0.25f + (float)r.NextDouble() * 2.0f);
                            if (v2Dir2 == Vector2.Zero)
                            {
                                v2Dir2 = new Vector2(1, 0);
                            }
                            v2Dir2 = v2Dir2.SafeNormalized();
                            float zRand2 = (float)CAS.RandomInVisual.NextDouble();
                            SORT effect2 = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(train.xTransform.v2Pos, iTypeMoving, v2Dir2 * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2f), 60 + (int)(25 * zRand2), 25, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
                            (effect2.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + zRand2 * 0.6f;
                            iTypeMoving = SORT.SortedAnimatedEffects._Unique_ToyFactory_TrainEngineDeath_Chimney;
                            v2Dir2 = new Vector2(-1.0f + (float)r.NextDouble() * 2.0f, -0.25f + (float)r.NextDouble() * 2.0f);
                            if (v2Dir2 == Vector2.Zero)
                            {
                                v2Dir2 = new Vector2(1, 0);
                            }
                            v2Dir2 = v2Dir2.SafeNormalized();
                            zRand2 = (float)CAS.RandomInVisual.NextDouble();
                            effect2 = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(train.xTransform.v2Pos, iTypeMoving, v2Dir2 * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2f), 60 + (int)(25 * zRand2), 25, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
                            (effect2.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + zRand2 * 0.6f;
                            iTypeMoving = SORT.SortedAnimatedEffects._Unique_ToyFactory_TrainEngineDeath_Wheel;
                            v2Dir2 = new Vector2(-1.0f + (float)r.NextDouble() * 2.0f, -0.25f + (float)r.NextDouble() * 2.0f);
                            if (v2Dir2 == Vector2.Zero)
                            {
                                v2Dir2 = new Vector2(1, 0);
                            }
                            v2Dir2 = v2Dir2.SafeNormalized();
                            zRand2 = (float)CAS.RandomInVisual.NextDouble();
                            effect2 = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(train.xTransform.v2Pos, iTypeMoving, v2Dir2 * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2f), 60 + (int)(25 * zRand2), 25, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
                            (effect2.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + zRand2 * 0.6f;

                        }
                        else
                        {
                            //train car
                            SORT.SortedAnimatedEffects iTypeMoving = SORT.SortedAnimatedEffects._Unique_ToyFactory_TrainCartDeath_BodyA;
                            int iRand = CAS.RandomInVisual.Next(2);
                            if (iRand == 1)
                            {
                                iTypeMoving = SORT.SortedAnimatedEffects._Unique_ToyFactory_TrainCartDeath_BodyB;
                            }
                            Vector2 v2Dir2 = new Vector2(-1.0f + (float)r.NextDouble() * 2.0f, -0.25f + (float)r.NextDouble() * 2.0f);
                            if (v2Dir2 == Vector2.Zero)
                            {
                                v2Dir2 = new Vector2(1, 0);
                            }
                            v2Dir2 = v2Dir2.SafeNormalized();
                            float zRand2 = (float)CAS.RandomInVisual.NextDouble();
                            SORT effect2 = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(train.xTransform.v2Pos, iTypeMoving, v2Dir2 * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2f), 60 + (int)(25 * zRand2), 25, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
                            (effect2.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + zRand2 * 0.6f;
                        }
                        // iTrainHits rises once per run, not once per piece. That shortens later
                        // warnings and switches the game over tip to focusing minions. Instruction
                        // 18 mirrors it to clients.
                        if (!bHitThisTime)
                        {
                            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                            {
                                iTrainHits++;
                                SendNetworkInstruction(18);
                                bSuccessfullyRedirectedTrainsOnce = true;
                            }
                            bHitThisTime = true;
                        }
                    }
                }
                // When the last piece is gone the run ends: the alarm stops, levers become
                // unclickable and both lamps go dark. The host goes on to a hidden-lever run, and
                // a client idles until the next instruction.
                if (lxTrains.Count == 0)
                {
                    iCounter = 0;
                    iState = 3;
                    if (xTrainAlarm != null)
                    {
                        xTrainAlarm.Stop();
                        xTrainAlarm = null;
                    }
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    {
                        iState = 0;
                    }
                    foreach (TrainSwitchLever lever in lxTrainSwitchLevers)
                    {
                        lever.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
                    }
                    xLeftLamp.xRenderComponent.AsAnimated().SwitchAnimation(0);
                    xRightLamp.xRenderComponent.AsAnimated().SwitchAnimation(0);
                    // Only the warned runs of phases 11 and 13 advance the phase. Runs in other
                    // phases leave iPhase alone.
                    if (iPhase == 11)
                    {
                        iPhaseCounter = 0;
                        iPhase = 12;
                    }
                    else if (iPhase == 13)
                    {
                        iPhaseCounter = 0;
                        iPhase = 14;
                    }
                }
            }
            else if (iState == 3)
            {
                float fSpeed = 4;
                int iSpawnPeriod = 200 - 60 * iTrainHits - 30 * CAS.DifficultyModifier;
                if (iSpawnPeriod < 60)
                {
                    iSpawnPeriod = 60;
                }
                iSpawnPeriod = 30;
                if (bSuccessfullyRedirectedTrainsOnce)
                {
                    Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Clear();
                    Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Add("GameOverHintBToyMachine_FocusMinions");
                }

                // Hidden runs use patterns 1 or 2, sent as 5 or 6. For those values OnInstruction
                // turns both lamps off and skips ShowLevers, then stores the pattern back as 1 or
                // 2.
                if ((iCounter % 900) == 1 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    iNextPattern = 1 + CAS.RandomInLogic.Next(2);
                    OnInstruction(0, new float[] { 4 + iNextPattern });
                    SendNetworkInstruction(6);
                    bHitThisTime = false;
                }
                if (iCounter % 900 == iSpawnPeriod)
                {
                    // The levers sink and are locked before the trains appear, so players cannot
                    // redirect this run. Pattern 1 starts on the left column and 2 on the right.
                    HideLevers();
                    for (int i = 0; i < lxTrainSwitchLevers.Count; i++)
                    {
                        lxTrainSwitchLevers[i].bUnlocked = false;
                    }
                    Vector2 iV2Pos = new Vector2(129, 0);
                    if (iNextPattern >= 2)
                    {
                        iV2Pos.X = 497;
                    }
                    lxTrains.Add(new Train(iV2Pos, new Vector2(0, 1), fSpeed, Train.GraphicType.Engine01));
                    for (int i = 1; i < 5; i++)
                    {
                        lxTrains.Add(new Train(iV2Pos + new Vector2(0, -20 * i), new Vector2(0, 1), fSpeed, Train.GraphicType.Cart01));
                    }
                    iCounter = 0;
                    iState = 2;
                }
            }
        }
        /// <summary>
        /// Starts the boss's package drop with the wave's enemy types. Only a server sends
        /// instruction 2, and a client receiving it calls this with an empty array.
        /// </summary>
        public void PreparePackageSpawn(params EnemyCodex.EnemyTypes[] aenTypes)
        {
            xBoss.GoPackage(aenTypes);
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(2);
            }
        }
        /// <summary>
        /// Primes the funnel and stores the shot direction on the boss. The bomb line started 40
        /// updates later reads that direction back from iBombShootDirection.
        /// </summary>
        public void PrepareBombSpawn(int iDirection)
        {
            xBoss.xFunnel.xRenderComponent.AsAnimated().SwitchAnimation(2);
            xBoss.iBombShootCounter = 0;
            xBoss.iBombShootDirection = iDirection;
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(3, iDirection);
            }
        }
        /// <summary>
        /// Clients replay this through instruction 4 with the same bomb count. Instruction 4 is
        /// sent only from a server, so the replay does not send it again.
        /// </summary>
        public void PrepareScatterBombSpawn(int iNumberOfBombs)
        {
            xBoss.GoScatterBomb(iNumberOfBombs);
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(4, iNumberOfBombs);
            }
        }
        public void SpawnTrain(Vector2 v2Pos, byte byDir, byte byType)
        {
        }
        /// <summary>
        /// Applies both local calls and network instructions, and is the only place pattern rails
        /// are set. IDs not listed here do nothing.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    // A server receiving or raising instruction 0 passes the raw parameter on, so
                    // clients run this same pattern setup.
                    SendNetworkInstruction(byInstructionID, afParams[0]);
                }
                iNextPattern = (int)afParams[0];
                // Raw values 0 and 1 light the left lamp, 2 to 4 the right lamp, and 5 or more
                // leave both dark. For example, 6 turns both lamps off and is then stored as
                // pattern 2.
                if (iNextPattern < 2)
                {
                    xLeftLamp.xRenderComponent.AsAnimated().SwitchAnimation(1);
                    xRightLamp.xRenderComponent.AsAnimated().SwitchAnimation(0);
                }
                else if (iNextPattern < 5)
                {
                    xLeftLamp.xRenderComponent.AsAnimated().SwitchAnimation(0);
                    xRightLamp.xRenderComponent.AsAnimated().SwitchAnimation(1);
                }
                else
                {
                    xLeftLamp.xRenderComponent.AsAnimated().SwitchAnimation(0);
                    xRightLamp.xRenderComponent.AsAnimated().SwitchAnimation(0);
                }
                if (iNextPattern >= 5)
                {
                    iNextPattern -= 4;
                }
                // The pattern blocks test the raw parameter, not iNextPattern. Each one sets the
                // left and right switches and calls Switch on lever k where rail k's state differs
                // from the one the pattern needs.
                if (afParams[0] == 0f)
                {
                    if (xLeftSwitch.bSwitchedState)
                    {
                        xLeftSwitch.Switch();
                    }
                    if (xRightSwitch.bSwitchedState)
                    {
                        xRightSwitch.Switch();
                    }
                    if (lxSwitches[0].bSwitchedState)
                    {
                        lxTrainSwitchLevers[0].Switch();
                    }
                    if (!lxSwitches[1].bSwitchedState)
                    {
                        lxTrainSwitchLevers[1].Switch();
                    }
                    if (lxSwitches[2].bSwitchedState)
                    {
                        lxTrainSwitchLevers[2].Switch();
                    }
                    if (lxSwitches[3].bSwitchedState)
                    {
                        lxTrainSwitchLevers[3].Switch();
                    }
                }
                if (afParams[0] == 1f)
                {
                    if (!xLeftSwitch.bSwitchedState)
                    {
                        xLeftSwitch.Switch();
                    }
                    if (xRightSwitch.bSwitchedState)
                    {
                        xRightSwitch.Switch();
                    }
                    if (!lxSwitches[0].bSwitchedState)
                    {
                        lxTrainSwitchLevers[0].Switch();
                    }
                    if (lxSwitches[1].bSwitchedState)
                    {
                        lxTrainSwitchLevers[1].Switch();
                    }
                    if (!lxSwitches[2].bSwitchedState)
                    {
                        lxTrainSwitchLevers[2].Switch();
                    }
                    if (lxSwitches[3].bSwitchedState)
                    {
                        lxTrainSwitchLevers[3].Switch();
                    }
                }
                if (afParams[0] == 2f)
                {
                    if (!xLeftSwitch.bSwitchedState)
                    {
                        xLeftSwitch.Switch();
                    }
                    if (!xRightSwitch.bSwitchedState)
                    {
                        xRightSwitch.Switch();
                    }
                    if (!lxSwitches[0].bSwitchedState)
                    {
                        lxTrainSwitchLevers[0].Switch();
                    }
                    if (!lxSwitches[1].bSwitchedState)
                    {
                        lxTrainSwitchLevers[1].Switch();
                    }
                    lxTrainSwitchLevers[2].Switch();
                    if (lxSwitches[3].bSwitchedState)
                    {
                        lxTrainSwitchLevers[3].Switch();
                    }
                    if (lxSwitches[4].bSwitchedState)
                    {
                        lxTrainSwitchLevers[4].Switch();
                    }
                }
                if (afParams[0] == 3f)
                {
                    if (xLeftSwitch.bSwitchedState)
                    {
                        xLeftSwitch.Switch();
                    }
                    if (xRightSwitch.bSwitchedState)
                    {
                        xRightSwitch.Switch();
                    }
                    if (!lxSwitches[0].bSwitchedState)
                    {
                        lxTrainSwitchLevers[0].Switch();
                    }
                    if (lxSwitches[1].bSwitchedState)
                    {
                        lxTrainSwitchLevers[1].Switch();
                    }
                    if (lxSwitches[2].bSwitchedState)
                    {
                        lxTrainSwitchLevers[2].Switch();
                    }
                    if (!lxSwitches[3].bSwitchedState)
                    {
                        lxTrainSwitchLevers[3].Switch();
                    }
                    if (!lxSwitches[4].bSwitchedState)
                    {
                        lxTrainSwitchLevers[4].Switch();
                    }
                }
                // Hidden-lever runs (5 and 6) share one rail layout. The spawn column alone
                // differs between them.
                if (afParams[0] == 5f || afParams[0] == 6f)
                {
                    if (xLeftSwitch.bSwitchedState)
                    {
                        xLeftSwitch.Switch();
                    }
                    if (!xRightSwitch.bSwitchedState)
                    {
                        xRightSwitch.Switch();
                    }
                    if (lxSwitches[0].bSwitchedState)
                    {
                        lxTrainSwitchLevers[0].Switch();
                    }
                    if (lxSwitches[1].bSwitchedState)
                    {
                        lxTrainSwitchLevers[1].Switch();
                    }
                    if (lxSwitches[2].bSwitchedState)
                    {
                        lxTrainSwitchLevers[2].Switch();
                    }
                    if (!lxSwitches[3].bSwitchedState)
                    {
                        lxTrainSwitchLevers[3].Switch();
                    }
                    if (!lxSwitches[4].bSwitchedState)
                    {
                        lxTrainSwitchLevers[4].Switch();
                    }
                }
                // Only warned patterns raise the levers. Hidden runs keep them down so HideLevers
                // can lock them.
                if (afParams[0] < 5f)
                {
                    ShowLevers();
                }
            }
            else if (byInstructionID == 1)
            {
                // Starts the train cycle after the cutscene. The counter starts at 1, so phase
                // 11's alarm comes 59 updates later.
                iPhase = 11;
                iPhaseCounter = 1;
            }
            else if (byInstructionID == 2)
            {
                // The client copy of a package spawn carries no enemy types.
                PreparePackageSpawn(new EnemyCodex.EnemyTypes[0]);
            }
            else if (byInstructionID == 3)
            {
                PrepareBombSpawn((int)afParams[0]);
            }
            else if (byInstructionID == 4)
            {
                PrepareScatterBombSpawn((int)afParams[0]);
            }
            else if (byInstructionID == 5)
            {
                // The client side of a warned run: it enters the warning state and restarts the
                // alarm, stopping any alarm still playing so only one loops.
                iState = 1;
                iCounter = 3;
                if (xTrainAlarm != null)
                {
                    xTrainAlarm.Stop();
                    xTrainAlarm = null;
                }
                xTrainAlarm = Program.game.xSoundSystem.PlayTrackableInterfaceCue("TrainAlarmLooped");
            }
            else if (byInstructionID == 6)
            {
                // The client side of a hidden-lever run. Both this and instruction 5 start the
                // counter at 3, past the host-only pattern pick at 1.
                iState = 3;
                iCounter = 3;
            }
            else if (byInstructionID == 7)
            {
                Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._MainStory_Winterland_DalbedexEnterBossFight);
            }
            else if (byInstructionID == 9)
            {
                // Stops train handling without touching trains already in lxTrains. Instruction 20
                // clears those.
                iState = 0;
                iCounter = 0;
            }
            else if (byInstructionID == 10)
            {
                Program.game._EffectMaster_AddEffect(new SORT(new Vector2(475, 92), SORT.SortedAnimatedEffects._Unique_ToyFactory_BossRoomWindow_FallingDoor, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = -16f;
            }
            else if (byInstructionID == 11)
            {
                ShowLevers();
            }
            else if (byInstructionID == 13)
            {
                Victory();
            }
            else if (byInstructionID == 14)
            {
                // Starts the white fade-in. At full white, Update drops the loot and holds in
                // state 2.
                iBossDefeatState = 1;
            }
            else if (byInstructionID == 15)
            {
                // Starts the fade-out from full white. The counter is reset here because the
                // fade-out formula counts from 0.
                iBossDefeatState = 3;
                iBossDefeatCounter = 0;
            }
            else if (byInstructionID == 16)
            {
                // Ends the encounter: both flags are set, the named NPC gets its follow behaviour
                // aimed at the local player, the exit collider is removed and the candy bars play
                // animation 2.
                Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._ToyFactory_NanivaJoined);
                Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._ToyFactory_BossDefeated);
                NPC xNaniva = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fae_Naniva] as NPC;
                xNaniva.xBehaviour = new NPC_Naniva(xNaniva);
                (xNaniva.xBehaviour as NPC_Naniva).xFollowView = CAS.LocalPlayer;
                Program.game.xCollisionMaster.UnregisterStaticCollider(colBottomCollider);
                for (int i = 0; i < lxCandyBarsBot.Count; i++)
                {
                    lxCandyBarsBot[i].xRenderComponent.AsAnimated().SwitchAnimation(2);
                }
                // Removes the "Event" guard added by instruction 19, and updates the quest's
                // special objective.
                Program.game.xNetworkInfo.xServerHelper.lsTemporaryConnectGuards.Remove("Event");
                Program.game.xLocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(Quests.Objective_SpecialObjective.UniqueID._DoStuff_ChaseFrostlingsOutOfToyFactory, true);
            }
            else if (byInstructionID == 17)
            {
                // Removes the overlay from rendering. DropLoot still drops only once, even if the
                // fade already dropped it.
                xColorOverlayWhite.Unregister();
                DropLoot();
            }
            else if (byInstructionID == 18)
            {
                iTrainHits++;
                bSuccessfullyRedirectedTrainsOnce = true;
            }
            else if (byInstructionID == 19)
            {
                iState = 0;
                iCounter = 0;
                // Stops train handling and adds the "Event" guard, which instruction 16 removes
                // again.
                Program.game.xNetworkInfo.xServerHelper.lsTemporaryConnectGuards.Add("Event");
            }
            else if (byInstructionID == 20)
            {
                // Destroys every train and empties the list, so the lxTrains.Count == 0 checks in
                // the phases and in state 2 pass at once.
                iState = 0;
                foreach (Train train in lxTrains)
                {
                    train.Destroy();
                }
                lxTrains.Clear();
            }
            else if (byInstructionID == 21)
            {
                // Stops any idle loop before starting another, so only one plays. Instruction 22
                // stops it and clears the reference.
                if (xIdleCue != null)
                {
                    xIdleCue.Stop();
                }
                xIdleCue = Program.game.xSoundSystem.PlayTrackableInterfaceCue("ToyMachine_Idle");
            }
            else if (byInstructionID == 22)
            {
                if (xIdleCue != null)
                {
                    xIdleCue.Stop();
                }
                xIdleCue = null;
            }
        }
        /// <summary>
        /// Shared by the train states (counted modulo 900) and by the death delay; Victory resets
        /// it before the 60-update count.
        /// </summary>
        private int iCounter;
        /// <summary>
        /// 0 to 3 in warned runs, 1 or 2 in hidden runs. A value of 2 or more spawns trains on the
        /// right column.
        /// </summary>
        private int iNextPattern;
        /// <summary>
        /// Patterns used in the current cycle; cleared once all four have been used.
        /// </summary>
        private List<int> liUsedPatterns = new List<int>();
        /// <summary>
        /// -1 matches no pattern, so the first pick can choose any of the four.
        /// </summary>
        private int iPreviousPattern = -1;
        /// <summary>
        /// HP percentage stored when a phase 12 or 14 wave spawns. That phase can end once HP is
        /// 0.04 below it.
        /// </summary>
        private float fHPAtPhaseBegin = 1;
        /// <summary>
        /// Assigned outside this class. Update and OnInstruction dereference it, so it must be set
        /// before iState leaves -10 or any instruction arrives.
        /// </summary>
        public Behaviours.EnragedToyMachineAI xBoss;
        /// <summary>
        /// Set by the first counted hit. It switches the game over tip from redirecting trains to
        /// focusing minions.
        /// </summary>
        private bool bSuccessfullyRedirectedTrainsOnce;
        /// <summary>
        /// Lever k is bound to rail lxSwitches[k]. OnInstruction depends on this pairing for
        /// indexes 0 to 4.
        /// </summary>
        public List<TrainSwitchLever> lxTrainSwitchLevers = new List<TrainSwitchLever>();
        /// <summary>
        /// False until the first piece of the current run is hit, so engine debris plays only once
        /// per run.
        /// </summary>
        private bool bHitThisTime;
        private int iTrainHits;
        /// <summary>
        /// The boss phase: -1, 0, 1, 2 and 3 run the early fight, 10 leads to the cutscene, and 11
        /// to 14 run the train cycle.
        /// </summary>
        private int iPhase;
        /// <summary>
        /// Counts the spawned waves. Each phase spawns only when this holds its expected value, so
        /// a wave never spawns twice.
        /// </summary>
        private int iSpawnedWaves;
        private int iPhaseCounter;

        /// <summary>
        /// Row and side of the next bomb line. 1 drops left to right, and any other value right to
        /// left.
        /// </summary>
        private int iBombFallY = 275;
        private int iBombFallDirection = 1;
        private SORT xLeftLamp;
        private SORT xRightLamp;
        private OverlayRenderComponent xColorOverlayWhite;

        /// <summary>
        /// -10 keeps Update from doing anything. 0 to 3 are the train states handled at the end of
        /// Update.
        /// </summary>
        private int iState = -10;
        ToyFactoryTrainStuffBagman.SwitchRail xLeftSwitch;
        ToyFactoryTrainStuffBagman.SwitchRail xRightSwitch;
        public bool bBombsActive;
        private int iBombCycleCounter;
        /// <summary>
        /// Damage dealt to the boss for each train piece that reaches the boss point.
        /// </summary>
        public int iTrainDamage = 2000;

        public bool bScatterBombsActive;
        /// <summary>
        /// Last bomb index of a scatter volley, so a volley drops this many bombs plus one.
        /// </summary>
        private int iScatterBombAmount;
        private int iScatterBombCounter;
        private List<SORT> lxCandyBarsBot = new List<SORT>();
        /// <summary>
        /// Blocks the bottom exit while the boss lives. It is registered only when the defeat flag
        /// is missing.
        /// </summary>
        Collider colBottomCollider = new BoxCollider(new Rectangle(276, 327, 90, 33));
        private SoundSystem.CueWrapper xIdleCue;
        private SoundSystem.CueWrapper xTrainAlarm;

        /// <summary>
        /// Defeat fade state: 1 fades in, 2 holds at white, 3 fades out, and 4 is done.
        /// </summary>
        int iBossDefeatState;
        int iBossDefeatCounter;

        /// <summary>
        /// Set by Victory. It keeps victory from being decided twice and starts the countdown to
        /// the flag event.
        /// </summary>
        bool bVictory;
        bool bDroppedLoot;
    }
}
