/*
 * Runs a three-wave timed enemy encounter inside a fenced area, and opens the fence once every
 * wave is beaten. OnAdd raises spear fences and outline colliders, then sets bInFight. On the
 * host, Update advances iCounter each tick and spawns enemies at fixed counter values for the
 * current iFightStage. It moves to the next stage once lxEnemies is empty and no arc watcher
 * remains. Reaching stage 4 calls EncounterWon, which drops the fences, removes the colliders and
 * sets the cleared flag; a server also sends instruction 1 so clients run EncounterWon through
 * OnInstruction. SpawnInspection is a separate static helper that places an examine point.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SoG;
using Watchers;

namespace Bagmen
{
    public class GhostShip_F3_FirstFightController : Bagman
    {
        /// <summary>
        /// Enemies of the current wave that are still alive. Update drops defeated ones each tick,
        /// and a wave counts as cleared only when this list is empty. The same list is handed to
        /// each small skeleton's SkeletonAI as lxToAddHeadToOnSpawn.
        /// </summary>
        public List<Enemy> lxEnemies = new List<Enemy>();
        public bool bInFight;
        /// <summary>
        /// Home area given to the mini skeletons of stages 2 and 3, spanning x 187..455 and y
        /// 141..285.
        /// </summary>
        Rectangle recFightBounds = new Rectangle(187, 141, 268, 144);
        public int iEnemiesSpawned;
        /// <summary>
        /// Colliders registered in OnAdd; EncounterWon unregisters each one so they stop blocking
        /// once the fight is won.
        /// </summary>
        public List<Collider> lcolFightColliders = new List<Collider>();

        /// <summary>
        /// Ticks since the current stage began, counted on the host only. It resets to 0 on every
        /// stage change, so each spawn threshold in Update is measured from the start of its stage.
        /// </summary>
        int iCounter;
        int iSpearCounter;

        /// <summary>
        /// Every fence effect this controller placed; EncounterWon switches each one to animation
        /// 2.
        /// </summary>
        public List<SortedAnimated> lxSpears = new List<SortedAnimated>();

        /// <summary>
        /// Places an examine point for a journal entry: a dialogue trigger at (237,135) whose box
        /// collider spans x 212..249 and y 124..163, plus an examine icon tied to a 148x96 area.
        /// </summary>
        public static void SpawnInspection()
        {
            DialogueInteractionTrigger xInspect =
                Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.DialogInteractionTrigger, new Vector2(237f, 135f)) as DialogueInteractionTrigger;

            xInspect.SetInfo(new BoxCollider(212, 124, 37, 39), "Inspect_CaptainJournal_Pt06", 0, false);

            Program.game._SpecialConditions_AddExamineIcon(new Vector2(232f, 127f), new Rectangle(186, 110, 148, 96), 1);
        }

        /// <summary>
        /// Builds the arena: three small fences in a row at x 312, 319 and 326, a column of five
        /// fences at y 197..217, and two outline colliders. Setting bInFight is what lets Update
        /// start counting.
        /// </summary>
        public override void OnAdd()
        {
            for (int i = 0; i < 3; i++)
            {
                lxSpears.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(312 + 7*i, 150f),
                    SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
            }

            for (int i = 0; i < 5; i++)
            {
                // The middle three fences (i = 1..3) sit at x 455 instead of 456, nudging the
                // column by one pixel.
                lxSpears.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(456 - ((i>=1 && i<=3) ? 1 : 0), 197 + 5*i),
                    SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));   
            }

            BoxCollider col = new BoxCollider(295, 110, 53, 41);
            Program.game.xCollisionMaster.RegisterStaticCollider_Outline(col);
            lcolFightColliders.Add(col);

            col = new BoxCollider(454, 146, 72, 113);
            Program.game.xCollisionMaster.RegisterStaticCollider_Outline(col);
            lcolFightColliders.Add(col);

            bInFight = true;
        }

        public override void Update()
        {
            if (bInFight)
            {

                // While positive, this adds a pair of small fences every 6 ticks. At tick 6 the
                // index is 0, giving (57,187) and (423,310); at tick 12 the index is 1, giving
                // (57,192) and (430,310). Index 7, at tick 48, places the eighth pair and resets
                // the counter to 0, which ends the build.
                if (iSpearCounter > 0)
                {
                    iSpearCounter++;
                    if (iSpearCounter % 6 == 0)
                    {
                        int iIndex = (iSpearCounter / 6) - 1;
                        lxSpears.Add( Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(57f, 187 + 5 * iIndex), 
                            SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) );

                        lxSpears.Add( Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(423 + 7*iIndex, 310f),
                            SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)) );
                        
                        if(iIndex>=7)
                            iSpearCounter = 0;
                    }
                }

                // Clients only run the fence build above. Spawning, wave tracking and stage
                // changes happen on the host, and clients learn of the win through instruction 1.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    return;

                iCounter++;

                // Decrementing i after RemoveAt keeps the next enemy, now shifted into this slot,
                // from being skipped.
                for (int i = 0; i < lxEnemies.Count; i++)
                {
                    if (lxEnemies[i].bDefeated)
                        lxEnemies.RemoveAt(i--);
                }

                // Stage 0 has no spawn branch. Its list stays empty, so once iCounter passes 120
                // the stage advances to 1, giving a short lead-in before the first wave.
                if (iFightStage == 1)
                {
                    // Pile A is switched on and faded in over 30 ticks, with smoke spawned over a
                    // 30x30 square centred on it. This happens 80 ticks before the first skeleton
                    // appears.
                    if (iCounter == 10)
                    {
                        xSpawnerPileA.bIsActive = true;
                        Program.game._EntityMaster_AddWatcher(
                            new FadeInRenderComponent(xSpawnerPileA.xRenderComponent, 30, 1f, 0f));
                        Program.game._EntityMaster_AddWatcher(new PeriodicalEffectSpawner(
                            SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_MeteorGroundBurnSmoke,
                            new Rectangle((int)(xSpawnerPileA.xTransform.v2Pos.X - 15f), (int)(xSpawnerPileA.xTransform.v2Pos.Y - 15f), 30, 30),
                            6, 2, 30, 0f));
                    }
                    else if (iCounter == 90)
                    {
                        // Each small skeleton's SkeletonAI receives a reference to lxEnemies, so
                        // the wave's list is shared with that behaviour.
                        var enem = Program.game._EntityMaster_AddEnemy(
                               EnemyCodex.EnemyTypes.Skeleton_Small, new Vector2(243f, 199f), 1, 0f, false, Enemy.SpawnEffectType.Awesome, 0f);

                        (enem.xBehaviour as Behaviours.SkeletonAI).lxToAddHeadToOnSpawn = lxEnemies;
                        lxEnemies.Add(enem);
                    }
                    else if (iCounter == 120)
                    {
                        var enem = Program.game._EntityMaster_AddEnemy(
                               EnemyCodex.EnemyTypes.Skeleton_Small, new Vector2(364f, 204f), 1, 0f, false, Enemy.SpawnEffectType.Awesome, 0f);

                        (enem.xBehaviour as Behaviours.SkeletonAI).lxToAddHeadToOnSpawn = lxEnemies;
                        lxEnemies.Add(enem);
                    }
                }
                else if (iFightStage == 2)
                {
                    // Stage 2 brings in pile B the same way as pile A, and spawns a ghost ship
                    // skeleton on the same tick.
                    if (iCounter == 40)
                    {
                        xSpawnerPileB.bIsActive = true;
                        Program.game._EntityMaster_AddWatcher(
                            new FadeInRenderComponent(xSpawnerPileB.xRenderComponent, 30, 1f, 0f));
                        Program.game._EntityMaster_AddWatcher(new PeriodicalEffectSpawner(
                            SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_MeteorGroundBurnSmoke,
                            new Rectangle((int)(xSpawnerPileB.xTransform.v2Pos.X - 15f), (int)(xSpawnerPileB.xTransform.v2Pos.Y - 15f), 30, 30),
                            6, 2, 30, 0f));

                        lxEnemies.Add(
                            Program.game._EntityMaster_AddEnemy(
                                EnemyCodex.EnemyTypes.GhostShip_Skeleton, new Vector2(300f, 172f), 1, 0f,
                                false, Enemy.SpawnEffectType.Awesome, 0f));
                    }
                    else if (iCounter == 70)
                    {
                        var enem = Program.game._EntityMaster_AddEnemy(
                               EnemyCodex.EnemyTypes.Skeleton_Mini, new Vector2(235f, 234f), 1, 0f, false, Enemy.SpawnEffectType.Awesome, 0f);
                        // Mini skeletons are given recFightBounds as their home area.
                        enem.xBehaviour.recHomeRectangle = recFightBounds;

                        lxEnemies.Add(enem);
                    }
                    else if (iCounter == 100)
                    {
                        var enem =

                            Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GhostShip_Crabby,
                                                                new Vector2(412f, 202f), 1, 0f, false,
                                                                Enemy.SpawnEffectType.None, 1f);

                        lxEnemies.Add(enem);
                    }
                }
                else if (iFightStage == 3)
                {
                    if (iCounter == 50)
                    {
                        lxEnemies.Add(
                            Program.game._EntityMaster_AddEnemy(
                                EnemyCodex.EnemyTypes.GhostShip_Skeleton, new Vector2(326f, 255f), 1, 0f,
                                false, Enemy.SpawnEffectType.Awesome, 0f));
                    }
                    else if (iCounter == 90)
                    {
                        var enem = Program.game._EntityMaster_AddEnemy(
                               EnemyCodex.EnemyTypes.Skeleton_Mini, new Vector2(233f, 171f), 1, 0f, false, Enemy.SpawnEffectType.Awesome, 0f);
                        enem.xBehaviour.recHomeRectangle = recFightBounds;

                        lxEnemies.Add(enem);
                    }
                    else if (iCounter == 140)
                    {
                        var enem = Program.game._EntityMaster_AddEnemy(
                               EnemyCodex.EnemyTypes.Skeleton_Small, new Vector2(215f, 244f), 1, 0f, false, Enemy.SpawnEffectType.Awesome, 0f);

                        (enem.xBehaviour as Behaviours.SkeletonAI).lxToAddHeadToOnSpawn = lxEnemies;
                        lxEnemies.Add(enem);
                    }
                    else if (iCounter == 180)
                    {
                        var enem = Program.game._EntityMaster_AddEnemy(
                               EnemyCodex.EnemyTypes.Skeleton_Small, new Vector2(394f, 181f), 1, 0f, false, Enemy.SpawnEffectType.Awesome, 0f);

                        (enem.xBehaviour as Behaviours.SkeletonAI).lxToAddHeadToOnSpawn = lxEnemies;
                        lxEnemies.Add(enem);
                    }
                }

                // The counter must pass 120 so a wave is not judged cleared before its last timed
                // spawn. Stage 3 still spawns at 140 and 180, so it must pass 180 instead.
                if (lxEnemies.Count == 0 && iCounter > (iFightStage == 3 ? 180 : 120))
                {
                    bool bWhateverInArc = false; //don't go to the next stage while the player can kill a bunch of enemies w a hundred arcs lmao
                    // Any WhateverFlyingInArcWatcher still in the entity master holds the stage.
                    // iCounter keeps rising meanwhile, so this check repeats every tick until none
                    // remain.
                    foreach (Watcher watcher in Program.game.xEntityMaster.lxWatchers)
                    {
                        if (watcher is WhateverFlyingInArcWatcher)
                            bWhateverInArc = true;
                    }

                    if (!bWhateverInArc)
                    {
                        // Resetting iCounter restarts the spawn timeline for the next stage. Stage
                        // 4 has no spawns and ends the fight.
                        iCounter = 0;
                        iFightStage++;

                        if (iFightStage == 4)
                        {
                            EncounterWon();
                        }
                    }
                }
            }
        }

        public SkullSpawnerPile xSpawnerPileA;
        public SkullSpawnerPile xSpawnerPileB;

        /// <summary>
        /// Ends the fight; once bInFight is false, Update does nothing more. It runs on the server
        /// when stage 4 is reached and on clients through instruction 1. Only a server sends the
        /// instruction, so clients do not echo it back.
        /// </summary>
        public void EncounterWon()
        {
            bInFight = false;
            xSpawnerPileB.bIsActive = false;
            xSpawnerPileA.bIsActive = false;
            Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID.GhostShip_F3_FirstCombatCleared);
            CAS.Flags.Add(FlagCodex.FlagID.GhostShip_F3_FirstCombatCleared);

            foreach (SortedAnimated sAn in lxSpears)
            {
                // Animation 2 is the state every fence is switched to when the encounter ends.
                sAn.xRenderComponent.AsAnimated().SwitchAnimation(2);
            }

            foreach (Collider collider in lcolFightColliders)
            {
                Program.game.xCollisionMaster.UnregisterCollider(collider);
            }

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                SendNetworkInstruction(1, new float[]{});
        }

        /// <summary>
        /// 0 before the first wave, 1 to 3 during the waves, and 4 once the encounter is won.
        /// </summary>
        public int iFightStage;

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                //fight starting

            }
            else if (byInstructionID == 1)
            {
                //fight over
                EncounterWon();
            }
        }
    }
}
