/*
 * Runs a scripted three-stage enemy encounter against a living painting. OnAdd places fence pieces
 * and two outline colliders, and Update, while bInFight is true, spawns enemies at fixed ticks
 * within each stage. A stage advances once its enemy list is empty, more than 120 ticks have
 * passed and no WhateverFlyingInArcWatcher is live. Painting changes go through SetPaintingState
 * and SetPaintingMoveAndAttack, which apply the change locally and, on a server, send instructions
 * 2 and 3 so clients repeat it in OnInstruction. Clearing stage 3 calls EncounterWon, which kills
 * the painting, updates fences and colliders, notifies clients and spawns the inspection trigger.
 */
using System;
using System.Collections.Generic;
using SoG;
using Microsoft.Xna.Framework;
using Behaviours;
using Watchers;

namespace Bagmen
{
    public class GhostShip_F2_PaintingFightController : Bagman
    {
        /// <summary>
        /// Enemies of the current wave. Defeated entries are pruned on the host each tick, and the
        /// stage waits for this list to be empty.
        /// </summary>
        public List<Enemy> lxEnemies = new List<Enemy>();

        public bool bInFight;

        public int iEnemiesSpawned;

        /// <summary>
        /// Stage-local tick count, reset to 0 when the stage advances. Exact-value checks against
        /// it fire each spawn or painting change once per stage.
        /// </summary>
        int iCounter;
        /// <summary>
        /// While positive, it steps the fence-adding block in Update; at 0 that block is skipped.
        /// </summary>
        int iSpearCounter;

        /// <summary>
        /// Must be assigned before stage 1 reaches tick 10, where its iState is read, and before
        /// EncounterWon calls Kill on it.
        /// </summary>
        public SoG.LivingPainting xLivingPainting;

        /// <summary>
        /// Values 1 to 3 select a spawn timeline, and reaching 4 ends the encounter. If left at 0,
        /// nothing spawns, and the clear check moves it to 1 after 121 ticks.
        /// </summary>
        public int iFightStage;

        /// <summary>
        /// Home rectangle for the MuckyCancer spawns, spanning x 187 to 455 and y 141 to 285.
        /// </summary>
        private Microsoft.Xna.Framework.Rectangle recFightBounds = new Microsoft.Xna.Framework.Rectangle(187, 141, 268, 144);

        /// <summary>
        /// Colliders registered in OnAdd and kept so EncounterWon can unregister those same
        /// instances.
        /// </summary>
        public List<Collider> lcolFightColliders = new List<Collider>();
        public List<SortedAnimated> lxSpears = new List<SortedAnimated>();

        /// <summary>
        /// Stays -1 until stage 1 reaches tick 10. There it becomes 5 and iEyeCounter is zeroed,
        /// unless the debug flag "noeye" is set. iEyeCounter rises by one on every Update while the
        /// fight runs.
        /// </summary>
        public int iEyeStage = -1;
        public int iEyeCounter;

        /// <summary>
        /// Adds a dialogue trigger whose box collider covers the inspect area, plus an examine
        /// icon. EncounterWon calls it, so both the host and any client receiving instruction 1 get
        /// the trigger.
        /// </summary>
        public static void SpawnInspection()
        {
            DialogueInteractionTrigger xInspectTrigger = (DialogueInteractionTrigger)Program.game._EntityMaster_AddDynamicEnvironment(SoG.DynamicEnvironmentCodex.ObjectTypes.__DialogueInteractionTrigger, new Microsoft.Xna.Framework.Vector2(237, 135));
            xInspectTrigger.SetInfo(new BoxCollider(396, 133, 57, 49), "Inspect_CaptainJournal_Pt05", 1, false, "");

            Program.game._SpecialConditions_AddExamineIcon(new Microsoft.Xna.Framework.Vector2(420, 140),
                new Microsoft.Xna.Framework.Rectangle(341, 129, 129, 89),
                1);
        }

        /// <summary>
        /// Adds small fence pieces at x 319, 326 and 333 on y 141, then five tall ones from y 197
        /// to 217 in steps of 5. The tall ends sit at x 184 and the middle three at 185. All pieces
        /// go into lxSpears for EncounterWon.
        /// </summary>
        public override void OnAdd()
        {
            for (int iSideBySide = 0; iSideBySide < 3; iSideBySide++)
            {
                lxSpears.Add(Program.game._EffectMaster_AddEffect(
                    new SortedAnimated(new Microsoft.Xna.Framework.Vector2(319 + 7 * iSideBySide, 141),
                                       SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small,
                                       RenderMaster.SubRenderLayer.Unregistered,
                                       Level.WorldRegion.NotLoaded)));
            }
            for (int iTopDown = 0; iTopDown < 5; iTopDown++)
            {
                lxSpears.Add(Program.game._EffectMaster_AddEffect(
                    new SortedAnimated(new Microsoft.Xna.Framework.Vector2(184 + ((iTopDown >= 1 && iTopDown <= 3) ? 1 : 0), 197 + 5 * iTopDown),
                                       SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence,
                                       RenderMaster.SubRenderLayer.Unregistered,
                                       Level.WorldRegion.NotLoaded)));
            }

            // These two outline colliders close off parts of the room until EncounterWon
            // unregisters them.
            BoxCollider xCol = new BoxCollider(262, 0, 138, 143);
            Program.game.xCollisionMaster.RegisterStaticCollider_Outline(xCol);
            lcolFightColliders.Add(xCol);

            xCol = new BoxCollider(33, 62, 156, 227);
            Program.game.xCollisionMaster.RegisterStaticCollider_Outline(xCol);
            lcolFightColliders.Add(xCol);
        }

        /// <summary>
        /// Every state change also zeroes the painting's own counter, so the new state starts from
        /// 0. A client applies received states through this method, and the role check stops it
        /// from sending them again.
        /// </summary>
        public void SetPaintingState(int iState)
        {
            xLivingPainting.iState = iState;
            xLivingPainting.iCounter = 0;
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(2, iState);
            }
        }

        /// <summary>
        /// Forwards both values to NewPosition. A server also sends them as instruction 3, which
        /// clients route back into this method. Stage 2 uses (1, 4) and stage 3 uses (2, 6).
        /// </summary>
        public void SetPaintingMoveAndAttack(int iMove, int iAttack)
        {
            xLivingPainting.NewPosition(iMove, iAttack);
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(3, iMove, iAttack);
            }
        }

        public override void Update()
        {
            if (bInFight)
            {
                // Once started, the counter rises by one per tick, and every sixth tick adds a
                // column piece at (57, 187 + 5 × set) and a row piece at (423 + 7 × set, 310),
                // where set = counter / 6 − 1. At counter 48 the set is 7, so after the eighth
                // pair the counter is zeroed.
                if (iSpearCounter > 0)
                {
                    iSpearCounter++;
                    if (iSpearCounter % 6 == 0)
                    {
                        int iSet = (iSpearCounter / 6) - 1;

                        lxSpears.Add(Program.game._EffectMaster_AddEffect(
                            new SortedAnimated(new Microsoft.Xna.Framework.Vector2(57, 187 + 5 * iSet),
                                                SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small,
                                                RenderMaster.SubRenderLayer.Unregistered,
                                                Level.WorldRegion.NotLoaded)));
                        lxSpears.Add(Program.game._EffectMaster_AddEffect(
                            new SortedAnimated(new Microsoft.Xna.Framework.Vector2(423 + 7 * iSet, 310),
                                                SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small,
                                                RenderMaster.SubRenderLayer.Unregistered,
                                                Level.WorldRegion.NotLoaded)));

                        if (iSet >= 7)
                        {
                            iSpearCounter = 0;
                        }
                    }
                }


                // Both counters advance on every network role, but in this method only the host
                // reads iCounter.
                iEyeCounter++;
                iCounter++;

                // Pruning, spawns and stage changes run only on a non-client; clients follow
                // through instructions 1 to 3.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    for (int iCurrent = 0; iCurrent < lxEnemies.Count; iCurrent++)
                    {
                        if (lxEnemies[iCurrent].bDefeated)
                        {
                            // The post-decrement makes the loop re-check the slot the next enemy
                            // shifted into, so adjacent defeated enemies are all removed.
                            lxEnemies.RemoveAt(iCurrent--);
                        }
                    }

                    if (iFightStage == 1)
                    {
                        if (iCounter == 10)
                        {
                            if (!SoG.CAS.IsDebugFlagSet("noeye"))
                            {
                                iEyeStage = 5;
                                iEyeCounter = 0;
                            }

                            // The painting is woken only if it is still in state 0, and the
                            // wake-up sound plays at its transform.
                            if (xLivingPainting.iState == 0)
                            {
                                SetPaintingState(1);


                                Program.game.xSoundSystem.PlayCue("Painting_WakeUp", xLivingPainting.xTransform);
                            }
                        }
                        if (iCounter == 90)
                        {
                            // The AI receives this same list instance, so anything it puts there
                            // must also be cleared before the stage ends.
                            Enemy xEnemy = Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.Warrior_Skelefrog, new Vector2(243, 199), 1, 0f, false, SoG.Enemy.SpawnEffectType.Dig, new float[1]);
                            (xEnemy.xBehaviour as SkeletonAI).lxToAddHeadToOnSpawn = lxEnemies;
                            lxEnemies.Add(xEnemy);
                        }
                        else if (iCounter == 105)
                        {
                            // Crabby receives a one-element array holding 1, while the other
                            // spawns receive a single 0.
                            Enemy xEnemy = Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.GhostShip_Crabby, new Vector2(364, 204), 1, 0f, false, SoG.Enemy.SpawnEffectType.Dig, new float[] { 1f });
                            lxEnemies.Add(xEnemy);
                        }
                        else if (iCounter == 120)
                        {
                            lxEnemies.Add(Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.GhostShip_GrumpyBeard, new Vector2(404, 204), 1, 0f, false, SoG.Enemy.SpawnEffectType.Dig, new float[1]));
                        }
                    }
                    else if (iFightStage == 2)
                    {
                        // At tick 10 of stages 2 and 3 the painting gets a new move and attack,
                        // before that stage's first spawn.
                        if (iCounter == 10)
                        {
                            SetPaintingMoveAndAttack(1, 4);
                        }

                        if (iCounter == 40)
                        {
                            lxEnemies.Add(Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.GhostShip_GrumpyBeard, new Vector2(404, 204), 1, 0f, false, SoG.Enemy.SpawnEffectType.Dig, new float[1]));
                        }
                        else if (iCounter == 60)
                        {
                            Enemy xEnemy = Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.Skelefrog_MuckyCancer, new Vector2(235, 234), 1, 0f, false, SoG.Enemy.SpawnEffectType.Dig, new float[1]);
                            // Keeps this enemy's home area inside recFightBounds.
                            xEnemy.xBehaviour.recHomeRectangle = recFightBounds;
                            lxEnemies.Add(xEnemy);
                        }
                        else if (iCounter == 80)
                        {
                            Enemy xEnemy = Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.GhostShip_Crabby, new Vector2(412, 202), 1, 0f, false, SoG.Enemy.SpawnEffectType.Dig, new float[] { 1f });
                            lxEnemies.Add(xEnemy);
                        }
                        else if (iCounter == 100)
                        {
                            lxEnemies.Add(Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.GhostPirate_SpearbonePistol, new Vector2(368, 175), 1, 0f, false, SoG.Enemy.SpawnEffectType.Dig, new float[1]));
                        }
                    }
                    else if (iFightStage == 3)
                    {
                        if (iCounter == 10)
                        {
                            SetPaintingMoveAndAttack(2, 6);
                        }
                        if (iCounter == 60)
                        {
                            lxEnemies.Add(Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.GhostShip_GrumpyBeard, new Vector2(404, 204), 1, 0f, false, SoG.Enemy.SpawnEffectType.Dig, new float[1]));
                        }
                        else if (iCounter == 80)
                        {
                            Enemy xEnemy = Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.Skelefrog_MuckyCancer, new Vector2(282, 234), 1, 0f, false, SoG.Enemy.SpawnEffectType.Dig, new float[1]);
                            xEnemy.xBehaviour.recHomeRectangle = recFightBounds;
                            lxEnemies.Add(xEnemy);
                        }
                        else if (iCounter == 100)
                        {
                            Enemy xEnemy = Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.Warrior_Skelefrog, new Vector2(246, 174), 1, 0f, false, SoG.Enemy.SpawnEffectType.Dig, new float[1]);
                            (xEnemy.xBehaviour as SkeletonAI).lxToAddHeadToOnSpawn = lxEnemies;
                            lxEnemies.Add(xEnemy);
                        }
                        else if (iCounter == 120)
                        {
                            // This last spawn of stage 3 comes at tick 120, so the check below,
                            // which needs more than 120 ticks, cannot end the stage before it.
                            lxEnemies.Add(Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.GhostPirate_SpearbonePistol, new Vector2(272, 157), 1, 0f, false, SoG.Enemy.SpawnEffectType.Dig, new float[1]));
                        }
                    }

                    // A live WhateverFlyingInArcWatcher keeps the stage open. The check repeats
                    // each tick and advances on the first tick none is found, resetting the
                    // counter for the next timeline.
                    if (lxEnemies.Count == 0
                     && iCounter > 120)
                    {
                        bool bEyeDone = false;

                        foreach (Watcher xCurrent in Program.game.xEntityMaster.lxWatchers)
                        {
                            if ((xCurrent as Watchers.WhateverFlyingInArcWatcher) != null)
                            {
                                bEyeDone = true;
                            }
                        }

                        if (bEyeDone == false)
                        {
                            iCounter = 0;
                            iFightStage++;

                            // The increment from 3 to 4 ends the encounter.
                            if (iFightStage == 4)
                            {
                                EncounterWon();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called by the host when stage 3 clears and by clients on instruction 1. Clearing
        /// bInFight first stops any further Update work.
        /// </summary>
        public void EncounterWon()
        {
            bInFight = false;
            xLivingPainting.Kill();

            // Fires the trigger event for this flag and also records the flag in CAS.Flags.
            Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID._MainStory_GhostShip_DefeatedF2BattleRoomRight);
            CAS.Flags.Add(FlagCodex.FlagID._MainStory_GhostShip_DefeatedF2BattleRoomRight);

            foreach (SortedAnimated xCurrent in lxSpears)
            {
                // Animation 2 is applied to every piece in lxSpears, including any added during
                // the fight.
                xCurrent.xRenderComponent.AsAnimated().SwitchAnimation(2);
            }

            foreach(Collider xColCur in lcolFightColliders)
            {
                Program.game.xCollisionMaster.UnregisterCollider(xColCur);
            }

            // Only a server broadcasts, so a client handling instruction 1 does not send it back.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(1);
            }

            // Runs last, after the fences and colliders are handled, on every machine that
            // executes this method.
            SpawnInspection();
        }

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
            }
            else if (byInstructionID == 1)
            {
                // Boss Defeated
                EncounterWon();
            }
            else if (byInstructionID == 2)
            {
                // Parameters arrive as floats and are cast back to int. Instruction 2 carries one
                // value and instruction 3 carries two.
                SetPaintingState((int)afParams[0]);
            }
            else if (byInstructionID == 3)
            {
                SetPaintingMoveAndAttack((int)afParams[0], (int)afParams[1]);
            }
        }
    }
}
