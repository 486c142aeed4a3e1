/*
 * Runs a vegetable-field side-quest encounter in a zone whose positions are all offset by
 * (4000,4000). OnAdd places field props, a key straw bundle and two outline colliders, but only
 * while the released flag is unset. OnInstruction is a byte-keyed dispatcher for the encounter's
 * steps: 7 and 0 spawn the first enemies, 1 starts the fight, 2 ends it, 3 opens the gate, 4
 * releases the quest, 5 plays dust, 6 grants the reward and 8 darkens the area. Update and
 * OnInstruction share lxActiveEnemies, iPreviousMax, iCounter, iSpawnedThisWave and
 * bWaitingForNextSpawnWave. Instruction 1 seeds the first wave size from whatever enemies are
 * already in lxActiveEnemies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bagmen
{
    public class FarmaEncounterBagman : Bagman
    {
        public bool bEncounterActive = false;
        public int iEnemiesSpawned = 0;
        public int iCounter;
        public int iPreviousMax;
        public int iSpawnedThisWave;
        public bool bWaitingForNextSpawnWave;
        public List<SoG.Enemy> lxActiveEnemies = new List<SoG.Enemy>();
        /// <summary>
        /// Starts as a 640x360 zone; instruction 1 replaces it with a 1000x1000 zone and registers
        /// it as a watcher, and instruction 2 calls Restore on that replacement.
        /// </summary>
        public Watchers.FreezeOperationsOnThingsOutsideZone xFreezeOp = new Watchers.FreezeOperationsOnThingsOutsideZone(new Rectangle(4000, 4000, 640, 360));
        /// <summary>
        /// Blocks the spear gate until instruction 3 deactivates it; the gate's visuals are the
        /// effects kept in lxGateParts.
        /// </summary>
        public SoG.Collider colSpearGate = new SoG.BoxCollider(4296, 4215, 50, 49);
        /// <summary>
        /// Registered in OnAdd only while the quest is unreleased, and deactivated by instruction
        /// 4.
        /// </summary>
        public SoG.Collider colExit = new SoG.BoxCollider(4298, 4078, 37, 35);
        public List<SoG.SortedAnimated> lxGateParts = new List<SoG.SortedAnimated>();
        /// <summary>
        /// Watched by Update; once it is marked for destruction on a non-client, instruction 4 runs
        /// and sets this to null so the release fires only once.
        /// </summary>
        public SoG.DynamicEnvironment xMostImportantCrate;

        public override void OnAdd()
        {
            colExit.AddSpecialLayer(SoG.Collider.SpecialLayer.StaticOutlineCollider);
            colSpearGate.AddSpecialLayer(SoG.Collider.SpecialLayer.StaticOutlineCollider);

            // When the released flag is already set, no props or colliders are created, and
            // xMostImportantCrate stays null, so Update never triggers the release.
            if (!SoG.CAS.Flags.Contains(SoG.FlagCodex.FlagID._SideQuest_Desert_FarmaReleased))
            {
            // Resets the dynamic environment ID counter to a fixed base before the five objects
            // below are added.
            SoG.DynamicEnvironment.iIDPool = 1000;
            SoG.Program.game._EntityMaster_AddDynamicEnvironment(SoG.DynamicEnvironmentCodex.ObjectTypes._Farm_FarmaFieldGrass,
                new Vector2(302, 122) + new Vector2(4000, 4000)).bInstantiateInNetwork = false;
            SoG.Program.game._EntityMaster_AddDynamicEnvironment(SoG.DynamicEnvironmentCodex.ObjectTypes._Farm_FarmaFieldGrass,
                new Vector2(333, 134) + new Vector2(4000, 4000)).bInstantiateInNetwork = false;
            SoG.Program.game._EntityMaster_AddDynamicEnvironment(SoG.DynamicEnvironmentCodex.ObjectTypes._Farm_PilableStrawBundle,
                new Vector2(309, 132) + new Vector2(4000, 4000)).bInstantiateInNetwork = false;
            SoG.Program.game._EntityMaster_AddDynamicEnvironment(SoG.DynamicEnvironmentCodex.ObjectTypes._Farm_ComposterWithSolution,
                new Vector2(332, 112) + new Vector2(4000, 4000)).bInstantiateInNetwork = false;
            // Only this bundle is kept; destroying it is what releases the quest in Update.
            xMostImportantCrate = SoG.Program.game._EntityMaster_AddDynamicEnvironment(SoG.DynamicEnvironmentCodex.ObjectTypes._Farm_PilableStrawBundle,
                new Vector2(315, 107) + new Vector2(4000, 4000));
            xMostImportantCrate.bInstantiateInNetwork = false;

            SoG.Program.game.xCollisionMaster.RegisterStaticCollider_Outline(colExit);
            SoG.Program.game.xCollisionMaster.RegisterStaticCollider_Outline(colSpearGate);
            }
        }

        public override void Update()
        {
            // Instruction 8 sets iLightFadeCounter, and from then on the light grows by 1% per
            // frame until it reaches 2.5. Starting from the 0.75 set in instruction 7, that takes
            // about 121 frames, since 1.01^121 ≈ 3.33.
            if (iLightFadeCounter > 0 && xWellLight.fOriginScale < 2.5f)
            {
                xWellLight.SetScale(xWellLight.fOriginScale*1.01f);
            }

            // Instruction 4 sets "farmacheck". Once the local player is left of x = 3000, the
            // farmer is moved to (3310,3159) and the flag is cleared, so the move happens once.
            if (SoG.Program.game.xGameSessionData.hsActiveStringFlags.Contains("farmacheck") && SoG.CAS.LocalPlayer.xEntity.xTransform.v2Pos.X < 3000)
            {
                SoG.Program.game.xGameSessionData.hsActiveStringFlags.Remove("farmacheck");
                (SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.Desert_Farmer_Master] as SoG.NPC).xTransform.SetBoth(new Vector2(310, 159) + new Vector2(3000, 3000));
            }

            // Clients never trigger the release themselves; they receive instruction 4 from the
            // server.
            if (xMostImportantCrate != null && xMostImportantCrate.bToBeDestroyed &&  SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                OnInstruction(4);
            }

            if (bEncounterActive)
            {
                // Caps the total number of enemies spawned over the whole encounter, counting the
                // opening enemies from instructions 7 and 0.
                int targetMax = 70;
                for (int i = 0; i < lxActiveEnemies.Count; i++)
                {
                    if (lxActiveEnemies[i].bToBeDestroyed || lxActiveEnemies[i].bDefeated)
                    {
                        // Decrementing i after RemoveAt keeps the element that shifts into slot i
                        // from being skipped.
                        lxActiveEnemies.RemoveAt(i--);
                    }
                }

                // Clients only prune their list; wave timing, spawning and the end of the fight
                // are decided off-client.
                if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Client)
                {
                    return;
                }

                if (bWaitingForNextSpawnWave)
                {
                    // While waiting, iCounter counts only the frames with no enemies alive; it is
                    // reset to 0 when the next wave begins.
                    if (lxActiveEnemies.Count == 0)
                        iCounter++;

                    // The fight ends once all 70 enemies have been spawned, none are alive and 135
                    // empty frames have passed. Instruction 2 clears bEncounterActive, so this
                    // runs only once.
                    if (lxActiveEnemies.Count == 0 && iEnemiesSpawned >= targetMax && iCounter >= 135)
                    {
                        OnInstruction(2);
                    }

                    // A new wave starts when fewer than 35% of the previous wave's size remain
                    // alive. Wave sizes grow by 1.5x, truncated and capped at 40. From 3 the sizes
                    // run 4, 6, 9, 13, 19, 28, 40. With a size of 4, the threshold is 1.4, so at
                    // most one enemy may be alive.
                    if (lxActiveEnemies.Count < iPreviousMax * (0.35f) && iEnemiesSpawned < targetMax)
                    {
                        bWaitingForNextSpawnWave = false;
                        iPreviousMax = (int)(iPreviousMax * 1.5f);
                        if (iPreviousMax > 40)
                        {
                            iPreviousMax = 40;
                        }
                        iCounter = 0;
                        iSpawnedThisWave = 0;
                    }
                }
                else 
                {
                    // iCounter is reset to 0 at the start of each wave and after each spawn, so
                    // this switches the farmer to animation 110 two frames after each of those
                    // points.
                    if (iCounter == 1)
                    {
                        (SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.Desert_Farmer_Master] as SoG.NPC).xRenderComponent.SwitchAnimation(110);
                    }

                    // The counter stalls when the wave is full and enemies are still alive.
                    if (iSpawnedThisWave < iPreviousMax || lxActiveEnemies.Count == 0)
                        iCounter++;

                    int desiredMax = iPreviousMax;
                    // Bigger waves spawn faster. A wave of 4 waits 40 − 8 = 32 frames between
                    // spawns, and any wave of 18 or more waits the 5-frame minimum.
                    int targetLength = 40 - desiredMax * 2;
                    if (targetLength < 5)
                        targetLength = 5;

                    if (iCounter >= targetLength && iSpawnedThisWave < desiredMax)
                    {
                        Rectangle mapBounds = new Rectangle(4126, 4266, 395, 153);
                        iCounter = 0;
                        // Picks one of the four consecutive enemy type values 102 to 105 at
                        // random, using the logic random source.
                        SoG.EnemyCodex.EnemyTypes spawn = (SoG.EnemyCodex.EnemyTypes)(102 + SoG.CAS.RandomInLogic.Next(4));
                        SoG.Enemy instance = SoG.Program.game._EntityMaster_AddEnemy(spawn, SoG.Utility.RandomizePositionInsideRectangle(mapBounds, SoG.CAS.RandomInLogic));
                        instance.xBehaviour.MakeAgressive();
                        // Later waves get weaker enemies. A wave of 4 gives 1 − 0.6·4/70 ≈ 0.966,
                        // and a wave of 40 gives about 0.657. With the cap of 40, the 0.4 floor is
                        // never reached.
                        float ratio =  1.0f * iPreviousMax / targetMax;
                        float mod = 0.6f;
                        float strengthMul = 1 - mod * ratio;
                        if (strengthMul < 0.4f)
                        {
                            strengthMul = 0.4f;
                        }

                        // Current HP and base max HP are both set to the scaled max HP, so the
                        // enemy starts at full health for its reduced total.
                        instance.xBaseStats.iHP = instance.xBaseStats.iBaseMaxHP = (int)(instance.xBaseStats.iMaxHP * strengthMul);
                        lxActiveEnemies.Add(instance);
                        iEnemiesSpawned++;
                        iSpawnedThisWave++;
                    }
                    // The wave is complete once desiredMax enemies are out; the next spawn happens
                    // only after the 35% check reopens spawning.
                    if (iSpawnedThisWave == desiredMax)
                    {
                        bWaitingForNextSpawnWave = true;
                    }
                }
            }
        }

        public SoG.DynamicLight xWellLight;
        public int iLightFadeCounter;
        /// <summary>
        /// Called from Update, from network relays and from other callers. afParams is read only by
        /// instruction 0, and each branch depends on the state left by earlier instructions as
        /// described for each.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                // afParams[0] selects both the spawn slot and a throttle. For a value of 2, an
                // onion spawns only if at most 5 enemies are alive. Any value other than 0 to 6
                // falls through to the final carrot branch.
                if(lxActiveEnemies.Count > afParams[0] + 3)
                {
                    return;
                }
                // The ID base follows iEnemiesSpawned, which is incremented after each add, so
                // successive spawns get consecutive bases. Enemy instantiation sending is switched
                // off only for the duration of this add.
                SoG.Enemy.iIDPool = (ushort)(20000 + iEnemiesSpawned);
                SoG.ServerHelper.SendEnemyInstantiation = false;
                SoG.Enemy newEnemy = null;
                if (afParams[0] == 0)
                {
                    newEnemy = SoG.Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.Desert_VegetableCarrot,
                        new Vector2(237, 273) + new Vector2(4000, 4000));
                }
                else if (afParams[0] == 1)
                {
                    newEnemy = SoG.Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.Desert_VegetableLettuce,
                        new Vector2(418, 279) + new Vector2(4000, 4000));
                }
                else if (afParams[0] == 2)
                {
                    newEnemy = SoG.Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.Desert_VegetableOnion,
                        new Vector2(235, 387) + new Vector2(4000, 4000));
                }
                else if (afParams[0] == 3)
                {
                    newEnemy = SoG.Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.Desert_VegetableTomato,
                        new Vector2(375, 381) + new Vector2(4000, 4000));
                }
                else if (afParams[0] == 4)
                {
                    newEnemy = SoG.Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.Desert_VegetableLettuce,
                        new Vector2(464, 264) + new Vector2(4000, 4000));
                }
                else if (afParams[0] == 5)
                {
                    newEnemy = SoG.Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.Desert_VegetableOnion,
                        new Vector2(171, 376) + new Vector2(4000, 4000));
                }
                else if (afParams[0] == 6)
                {
                    newEnemy = SoG.Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.Desert_VegetableTomato,
                        new Vector2(149, 276) + new Vector2(4000, 4000));
                }
                else
                {
                    newEnemy = SoG.Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.Desert_VegetableCarrot,
                        new Vector2(484, 386) + new Vector2(4000, 4000));
                }

                newEnemy.xBehaviour.MakeAgressive();
                SoG.ServerHelper.SendEnemyInstantiation = true;
                lxActiveEnemies.Add(newEnemy);
                iEnemiesSpawned++;
            }
            else if (byInstructionID == 1)
            {

                // The "boss" teleport block stays until instruction 4 removes it.
                SoG.Program.game.xLevelMaster.AddTeleportDisableReason("boss");
                bEncounterActive = true;
                bWaitingForNextSpawnWave = true;
                // The first wave size equals the enemies already present from instructions 7 and
                // 0. Update multiplies this value by 1.5 for each following wave.
                iPreviousMax = lxActiveEnemies.Count;

                foreach (SoG.PlayerView pv in SoG.Program.game.dixPlayers.Values)
                {
                    // Resets every player's render height to ground level at the start of the
                    // fight.
                    pv.xEntity.xRenderComponent.fVirtualHeight = 0;
                }
                if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Client)
                {
                    // On clients, enemies already tracked follow the server's animation state,
                    // because clients do not run the spawning logic.
                    foreach(SoG.Enemy e in lxActiveEnemies)
                    {
                        e.bSyncAnimationWithServer = true;
                    }
                }

                xFreezeOp = new Watchers.FreezeOperationsOnThingsOutsideZone(new Rectangle(4000, 4000, 1000, 1000));
                SoG.Program.game._EntityMaster_AddWatcher(xFreezeOp, true);

                // Builds the fence from nine spear segments spaced 5 px apart, from x = 4302 to
                // 4342 at y = 4263, and keeps them so instruction 3 can animate them.
                for (int i = 0; i < 9; i++)
                {
                    lxGateParts.Add(SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(new Vector2(302 + 5 * i, 263) + new Vector2(4000, 4000),
                        SoG.SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence,
                        SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded)));
                }
            }
            else if (byInstructionID == 2)
            {
                // The server relays the end to clients, and every peer then restores the frozen
                // area, records the journal entry and loads the defeat cutscene.
                if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
                    SendNetworkInstruction(2);
                xFreezeOp.Restore();
                bEncounterActive = false;

                SoG.CAS.LocalPlayer.xJournalInfo.henKnownEnemies.Add(SoG.EnemyCodex.EnemyTypes.Desert_VegetableCardEntry);
                SoG.Program.game.xCutsceneMaster.LoadCutscene(SoG.CutsceneLibrary.GetCutscene(SoG.CutsceneLibrary.CutsceneID._SideQuest_Desert_FarmaDefeated));
            }
            else if (byInstructionID == 3)
            {
                // Runs once: after the collider is deactivated, repeat calls return early. Every
                // fence segment switches to animation 2.
                if (!colSpearGate.bIsActive)
                {
                    return;
                }
                colSpearGate.bIsActive = false;
                foreach (SoG.SortedAnimated s in lxGateParts)
                {
                    s.xRenderComponent.AsAnimated().SwitchAnimation(2);
                }
            }
            else if (byInstructionID == 4)
            {
                // Sets the string flag that Update uses to relocate the farmer once the player
                // leaves.
                SoG.Program.game.xGameSessionData.hsActiveStringFlags.Add("farmacheck");
                SoG.Program.game.xLevelMaster.RemoveTeleportDisableReason("boss");
                // Clearing the crate stops Update from calling this again on later frames.
                xMostImportantCrate = null;
                // Multiplying by 0 gives a fully transparent colour. Partition 2's overlay fades
                // to it through a 40-step watcher, and the target is also assigned directly.
                Color newColor = new Color(7, 18, 53) * 0;
                SoG.Program.game._EntityMaster_AddWatcher(new Watchers.DarknessOverlayColorChange(SoG.Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions[2].cOverlayColor, 
                    newColor, 40), true);
                SoG.Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions[2].cOverlayColor = newColor;

                colExit.bIsActive = false;
                // The persistent released flag makes OnAdd skip its setup in later visits, and the
                // quest check follows it.
                SoG.CAS.Flags.Add(SoG.FlagCodex.FlagID._SideQuest_Desert_FarmaReleased);
                SoG.Program.game._NPC_CheckForQuests();
                if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
                    SendNetworkInstruction(byInstructionID);

                // Shows a dots emote 12 px right and 34 px above the farmer's position.
                SoG.NPC farmer = SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.Desert_Farmer_Master] as SoG.NPC;
                SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(farmer.xTransform.v2Pos, SoG.SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Dots,
                    SoG.RenderMaster.SubRenderLayer.GUI, SoG.Level.WorldRegion.NotLoaded)).xRenderComponent.v2OffsetRenderPos = new Vector2(12, -34);
            }
            else if (byInstructionID == 5)
            {
                // For each player, spawns two rings of 8 dust puffs. Each puff gets a random angle
                // inside its own 45° sector, a speed between 1 and 1.75, and a lifetime of 30 to
                // 34. It also inherits the player's render height.
                foreach (SoG.PlayerView pv in SoG.Program.game.dixPlayers.Values)
                {
                    SoG.PlayerEntity e = pv.xEntity;
                    Random r = SoG.Program.GetTheGame().randomInVisual;
                    for (int i = 0; i < 8; i++)
                    {
                        // 0.785398 rad is 45°, so i·45° plus a random 0–45° spreads the 8 puffs
                        // over the full circle.
                        float rad = 0.785398f * i + (float)r.NextDouble()  * 0.785398f;
                        Vector2 unit = SoG.Utility.RadiansToVector2(rad);
                        float fTimeMod = (float)r.NextDouble();
                        SoG._Effect_MovingAnimated particle = SoG.Program.GetTheGame()._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(e.xTransform.v2Pos,
                            SoG.SortedAnimated.SortedAnimatedEffects.Particle_DustCloudSmall01, unit * (1.0f + ((float)SoG.Program.GetTheGame().randomInVisual.NextDouble()) * 0.75f),
                            30 + (int)(5 * fTimeMod),
                            10, 0.9f, SoG.RenderMaster.SubRenderLayer.Unregistered));
                        particle.xRenderComponent.fVirtualHeight += e.xRenderComponent.fVirtualHeight;
                        (particle.xRenderComponent as SoG.AnimatedRenderComponent).fAnimationTimeWarp = 1.3f;

                        particle.fRotationMod = (float)r.NextDouble() * 0.5f - 0.25f;
                    }
                    for (int i = 0; i < 8; i++)
                    {
                        float rad = 0.785398f * i + (float)r.NextDouble() * 0.785398f;
                        Vector2 unit = SoG.Utility.RadiansToVector2(rad);
                        float fTimeMod = (float)r.NextDouble();
                        SoG._Effect_MovingAnimated particle = SoG.Program.GetTheGame()._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(e.xTransform.v2Pos,
                            SoG.SortedAnimated.SortedAnimatedEffects.Particle_DustCloudSmall02, unit * (1.0f + ((float)SoG.Program.GetTheGame().randomInVisual.NextDouble()) * 0.75f),
                            30 + (int)(5 * fTimeMod),
                            10, 0.9f, SoG.RenderMaster.SubRenderLayer.Unregistered));
                        particle.xRenderComponent.fVirtualHeight += e.xRenderComponent.fVirtualHeight;
                        (particle.xRenderComponent as SoG.AnimatedRenderComponent).fAnimationTimeWarp = 1.3f;

                        particle.fRotationMod = (float)r.NextDouble() * 0.5f - 0.25f;
                    }
                }
            }
            else if (byInstructionID == 6)
            {
                // The taming item is given only when the player has neither the vegetable pet nor
                // the item, which avoids duplicates on repeated calls.
                if (!SoG.CAS.LocalPlayer.xJournalInfo.denxOwnedPets.ContainsKey(SoG.NPCCodex.NPCTypes.Pet_Vegetable) && SoG.CAS.LocalPlayer.xInventory.GetAmount(SoG.ItemCodex.ItemTypes._KeyItem_VegetableTamingItem) == 0)
                {
                    SoG.Program.game._Item_PickUp(SoG.ItemCodex.ItemTypes._KeyItem_VegetableTamingItem, SoG.CAS.LocalPlayer, true);
                }


                SoG.CAS.Flags.Add(SoG.FlagCodex.FlagID._SideQuest_Desert_FarmaRewardClaimed);
                SoG.Program.game._NPC_CheckForQuests();
                // Off-client, adds a spawner over a 154x71 area with the four vegetable types
                // weighted 20 each. Its bReachedZero and iCounter values are preset as shown.
                if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                {
                    SoG.EnemySpawner spawner = SoG.Program.game._EntityMaster_AddBagman(new SoG.EnemySpawner(new Rectangle(980, 705, 154, 71), 5, 300, 1, 0,
                        new SoG.EnemySpawner.EnemyChancePair(20, SoG.EnemyCodex.EnemyTypes.Desert_VegetableCarrot),
                        new SoG.EnemySpawner.EnemyChancePair(20, SoG.EnemyCodex.EnemyTypes.Desert_VegetableLettuce),
                        new SoG.EnemySpawner.EnemyChancePair(20, SoG.EnemyCodex.EnemyTypes.Desert_VegetableOnion),
                        new SoG.EnemySpawner.EnemyChancePair(20, SoG.EnemyCodex.EnemyTypes.Desert_VegetableTomato)), 200) as SoG.EnemySpawner;
                    spawner.bReachedZero = true;
                    spawner.iCounter = 840;
                }
            }
            else if (byInstructionID == 7)
            {
                // Instruction 7 opens the fight: it preloads the boss name display, mounts a soft
                // light at (4320,4312) to this object and spawns the three opening enemies.
                SoG.BossNameAppears.PreLoadIt(SoG.EnemyCodex.EnemyTypes.Desert_VegetableCardEntry, SoG.Level.WorldRegion.NotLoaded);

                SoG.DynamicLight light = new SoG.DynamicLight();
                light.xRenderComponent.xTransform = new SoG.TransformComponent(new Vector2(320, 312) + new Vector2(4000, 4000));
                light.xRenderComponent.dixAnimations.Add(0, new SoG.Animation(0, 0, SoG.Program.GetTheGame().xRenderMaster.dstxLightSources["OmniSoftLightRad100"],
                    new Vector2(100, 100), 4, 1, 200, 200, 0, 0, 1, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.IgnoreIfPlaying, true, true));
                light.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -3);
                light.SetScale(0.75f);
                light.xMountObject = this;
                light.enDestructionType = SoG.DynamicLight.DestructionType.Immediate;
                light.fFlicker = 0;
                light.iFlickerInterval = 15;
                SoG.Program.game._DynamicLight_CreateDynamicLight(light);

                // Kept so Update can grow the light once instruction 8 sets iLightFadeCounter.
                xWellLight = light;

                for (int i = 0; i < 3; i++)
                {
                    // Same ID and instantiation handling as instruction 0. Each of the three
                    // enemies also gets its own starting animation and has every collider group
                    // activated.
                    SoG.Enemy.iIDPool = (ushort)(20000 + iEnemiesSpawned);
                    SoG.ServerHelper.SendEnemyInstantiation = false;
                    SoG.Enemy newEnemy = null;
                    if (i == 0)
                    {
                        newEnemy = SoG.Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.Desert_VegetableCarrot,
                            new Vector2(227, 319) + new Vector2(4000, 4000));
                        newEnemy.xRenderComponent.SwitchAnimation(1);
                    }
                    else if (i == 1)
                    {
                        newEnemy = SoG.Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.Desert_VegetableLettuce,
                            new Vector2(422, 322) + new Vector2(4000, 4000));
                        newEnemy.xRenderComponent.SwitchAnimation(3);
                    }
                    else if (i == 2)
                    {
                        newEnemy = SoG.Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.Desert_VegetableOnion,
                            new Vector2(322, 414) + new Vector2(4000, 4000));
                        newEnemy.xRenderComponent.SwitchAnimation(0);
                    }

                    newEnemy.xBehaviour.MakeAgressive();
                    newEnemy.xCollisionComponent.ActivateGroup(SoG.CollisionComponent.ColliderGroup.All);
                    SoG.ServerHelper.SendEnemyInstantiation = true;
                    lxActiveEnemies.Add(newEnemy);
                    iEnemiesSpawned++;
                }
            }
            else if (byInstructionID == 8)
            {
                // One-shot: once iLightFadeCounter is set, repeat calls return early. It fades
                // partition 2 to 60% dark blue over 40 steps and starts the light growth in
                // Update.
                if (iLightFadeCounter > 0)
                    return;
                iLightFadeCounter = 1;
                Color newColor = new Color(7, 18, 53) * 0.6f;
                SoG.Program.game._EntityMaster_AddWatcher(new Watchers.DarknessOverlayColorChange(SoG.Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions[2].cOverlayColor,
                    newColor, 40), true);
                SoG.Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions[2].cOverlayColor = newColor;
            }
        }
    }
}
