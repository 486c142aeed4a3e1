/*
 * Runs a scripted three-stage enemy encounter against a mask enemy. OnAdd places fence pieces and
 * two outline colliders, and Update, while bInFight is true, spawns enemies at fixed ticks within
 * each stage. Only a non-client drives the waves. A stage advances once the tracked enemy list is
 * empty, enough ticks have passed and no WhateverFlyingInArcWatcher is live, and clearing stage 3
 * calls EncounterWon. EncounterWon ends the fight, switches the fences to animation 2 and
 * unregisters the colliders. On a server it also sends instruction 1, so clients run EncounterWon
 * through OnInstruction.
 */
using System;
using System.Collections.Generic;
using SoG;
using Microsoft.Xna.Framework;
using Watchers;
using Behaviours;

namespace Bagmen
{
    public class GhostShip_F2_MaskFightController : Bagman
    {
        /// <summary>
        /// Enemies of the current wave. Defeated entries are pruned each host tick, and a stage
        /// cannot end until this list is empty.
        /// </summary>
        public List<Enemy> lxEnemies = new List<Enemy>();

        public bool bInFight;

        public int iEnemiesSpawned;

        /// <summary>
        /// Ticks since the current stage began. It is compared against exact values, so each timed
        /// spawn happens once per stage, and it is reset to 0 on every stage change.
        /// </summary>
        int iCounter;
        /// <summary>
        /// While positive, it steps the fence-adding block in Update; at 0 that block is skipped.
        /// </summary>
        int iSpearCounter;

        /// <summary>
        /// Must be assigned before stage 1 reaches tick 10, where WakeUp is called on it, and
        /// before EncounterWon, which calls Defeated on it.
        /// </summary>
        public _EnemySpells_DashingTwilightMask xMask;

        /// <summary>
        /// Values 1 to 3 select a spawn timeline, and reaching 4 ends the encounter. If left at 0,
        /// nothing spawns, so the clear check passes after 121 host ticks and moves it to 1.
        /// </summary>
        public int iFightStage;

        /// <summary>
        /// Given to the MuckyCancer spawns as their home rectangle; it spans x 187 to 455 and y 141
        /// to 285.
        /// </summary>
        private Microsoft.Xna.Framework.Rectangle recFightBounds = new Microsoft.Xna.Framework.Rectangle(187, 141, 268, 144);

        /// <summary>
        /// Colliders registered in OnAdd, kept so EncounterWon can unregister the same instances.
        /// </summary>
        public List<Collider> lcolFightColliders = new List<Collider>();
        public List<SortedAnimated> lxSpears = new List<SortedAnimated>();

        /// <summary>
        /// Static, so it needs no controller instance: adds a dialogue trigger with a box collider
        /// over the inspect area, plus an examine icon.
        /// </summary>
        public static void SpawnInspection()
        {
            DialogueInteractionTrigger xInspectTrigger = (DialogueInteractionTrigger)Program.game._EntityMaster_AddDynamicEnvironment(SoG.DynamicEnvironmentCodex.ObjectTypes.__DialogueInteractionTrigger, new Microsoft.Xna.Framework.Vector2(237, 135));
            xInspectTrigger.SetInfo(new BoxCollider(212, 124, 37, 39), "Inspect_CaptainJournal_Pt06", 0, false, "");

            Program.game._SpecialConditions_AddExamineIcon(new Microsoft.Xna.Framework.Vector2(232, 127),
                new Microsoft.Xna.Framework.Rectangle(186, 110, 148, 96),
                1);
        }

        /// <summary>
        /// Adds three small fence pieces 7 units apart at x 305, 312 and 319 on y 141. It then adds
        /// five tall pieces down a column from y 197 to 217 in steps of 5, with the middle three at
        /// x 455 and the two ends at 456. Every piece goes into lxSpears so EncounterWon can switch
        /// its animation.
        /// </summary>
        public override void OnAdd()
        {
            for (int iSideBySide = 0; iSideBySide < 3; iSideBySide++)
            {
                lxSpears.Add(Program.game._EffectMaster_AddEffect(
                    new SortedAnimated(new Microsoft.Xna.Framework.Vector2(305 + 7 * iSideBySide, 141),
                                       SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small,
                                       RenderMaster.SubRenderLayer.Unregistered,
                                       Level.WorldRegion.NotLoaded)));
            }
            for (int iTopDown = 0; iTopDown < 5; iTopDown++)
            {
                lxSpears.Add(Program.game._EffectMaster_AddEffect(
                    new SortedAnimated(new Microsoft.Xna.Framework.Vector2(456 - ((iTopDown >= 1 && iTopDown <= 3) ? 1 : 0), 197 + 5 * iTopDown),
                                       SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence,
                                       RenderMaster.SubRenderLayer.Unregistered,
                                       Level.WorldRegion.NotLoaded)));
            }

            // These two outline colliders block parts of the room until EncounterWon unregisters
            // them.
            BoxCollider xCol = new BoxCollider(244, 61, 129, 83);
            Program.game.xCollisionMaster.RegisterStaticCollider_Outline(xCol);
            lcolFightColliders.Add(xCol);

            xCol = new BoxCollider(451, 124, 59, 134);
            Program.game.xCollisionMaster.RegisterStaticCollider_Outline(xCol);
            lcolFightColliders.Add(xCol);
        }

        public override void Update()
        {
            if (bInFight)
            {
                // Once started, the counter rises by one per tick, and every sixth tick adds a
                // pair of small pieces. One goes in a column at x 57 (y 187 + 5 × set) and one in
                // a row at y 310 (x 423 + 7 × set), where set = counter / 6 − 1. At counter 48 the
                // set is 7, so after the eighth pair the counter drops to 0.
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
                
                // Clients skip pruning, spawns and stage changes, and learn of the win only
                // through instruction 1.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // The counter advances only on a non-client, so on a client it stays
                    // unchanged.
                    iCounter++;

                    for (int iCurrent = 0; iCurrent < lxEnemies.Count; iCurrent++)
                    {
                        if (lxEnemies[iCurrent].bDefeated)
                        {
                            // Decrementing after RemoveAt makes the loop re-check the slot the
                            // next entry shifted into. Without it, the second of two adjacent
                            // defeated enemies would stay in the list.
                            lxEnemies.RemoveAt(iCurrent--);
                        }
                    }
                    
                    if (iFightStage == 1)
                    {
                        if (iCounter == 10)
                        {
                            xMask.WakeUp();
                        }
                        if (iCounter == 90)
                        {
                            // The AI receives this same list instance, not a copy, so anything it
                            // puts into the list must also be cleared before the stage can end.
                            Enemy xEnemy = Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.Warrior_Skelefrog, new Vector2(243, 199), 1, 0f, false, SoG.Enemy.SpawnEffectType.Dig, new float[1]);
                            (xEnemy.xBehaviour as SkeletonAI).lxToAddHeadToOnSpawn = lxEnemies;
                            lxEnemies.Add(xEnemy);
                        }
                        else if (iCounter == 120)
                        {
                            Enemy xEnemy = Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.Warrior_Skelefrog, new Vector2(364, 204), 1, 0f, false, SoG.Enemy.SpawnEffectType.Dig, new float[1]);
                            (xEnemy.xBehaviour as SkeletonAI).lxToAddHeadToOnSpawn = lxEnemies;
                            lxEnemies.Add(xEnemy);
                        }
                    }
                    else if (iFightStage == 2)
                    {
                        if (iCounter == 40)
                        {
                            lxEnemies.Add(Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.GhostShip_GrumpyBeard, new Vector2(300, 172), 1, 0f, false, SoG.Enemy.SpawnEffectType.Dig, new float[1]));
                        }
                        else if (iCounter == 70)
                        {
                            Enemy xEnemy = Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.Skelefrog_MuckyCancer, new Vector2(235, 234), 1, 0f, false, SoG.Enemy.SpawnEffectType.Dig, new float[1]);
                            xEnemy.xBehaviour.recHomeRectangle = recFightBounds;
                            lxEnemies.Add(xEnemy);
                        }
                        else if (iCounter == 100)
                        {
                            // Crabby spawns receive a one-element array holding 1, where the other
                            // spawns receive a single 0.
                            Enemy xEnemy = Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.GhostShip_Crabby, new Vector2(412, 202), 1, 0f, false, SoG.Enemy.SpawnEffectType.Dig, new float[] { 1f });
                            lxEnemies.Add(xEnemy);
                        }
                    }
                    else if (iFightStage == 3)
                    {
                        // The last spawn here is at tick 180, which is why this stage's clear
                        // check needs more than 180 ticks. With 120, an early clear could end the
                        // stage before the frogs at 140 and 180 appear.
                        if (iCounter == 50)
                        {
                            lxEnemies.Add(Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.GhostShip_GrumpyBeard, new Vector2(326, 255), 1, 0f, false, SoG.Enemy.SpawnEffectType.Dig, new float[1]));
                        }
                        else if (iCounter == 90)
                        {
                            Enemy xEnemy = Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.Skelefrog_MuckyCancer, new Vector2(233, 171), 1, 0f, false, SoG.Enemy.SpawnEffectType.Dig, new float[1]);
                            xEnemy.xBehaviour.recHomeRectangle = recFightBounds;
                            lxEnemies.Add(xEnemy);
                        }
                        else if (iCounter == 140)
                        {
                            Enemy xEnemy = Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.Warrior_Skelefrog, new Vector2(215, 244), 1, 0f, false, SoG.Enemy.SpawnEffectType.Dig, new float[1]);
                            (xEnemy.xBehaviour as SkeletonAI).lxToAddHeadToOnSpawn = lxEnemies;
                            lxEnemies.Add(xEnemy);
                        }
                        else if (iCounter == 180)
                        {
                            Enemy xEnemy = Program.game._EntityMaster_AddEnemy(SoG.EnemyCodex.EnemyTypes.Warrior_Skelefrog, new Vector2(394, 181), 1, 0f, false, SoG.Enemy.SpawnEffectType.Dig, new float[1]);
                            (xEnemy.xBehaviour as SkeletonAI).lxToAddHeadToOnSpawn = lxEnemies;
                            lxEnemies.Add(xEnemy);
                        }
                    }

                    // Needs an empty wave list and more than 120 ticks in the current stage (180 in
                    // stage 3) before moving on.
                    if (lxEnemies.Count == 0
                     && iCounter > (iFightStage == 3 ? 180 : 120))
                    {
                        // Any live WhateverFlyingInArcWatcher holds the stage open even with every
                        // enemy gone. The check repeats each tick while the counter keeps rising,
                        // so the stage advances on the first tick no such watcher is found.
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
                            // Resetting the counter starts the next stage's timeline at tick 0.
                            iCounter = 0;
                            iFightStage++;

                            // Clearing stage 3 makes this 4, which ends the encounter.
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
        /// Runs on the host when stage 3 clears and on a client when instruction 1 arrives.
        /// Clearing bInFight first stops Update from doing anything further.
        /// </summary>
        public void EncounterWon()
        {
            bInFight = false;

            xMask.Defeated();

            // Fires the trigger event for this flag and also records the flag in CAS.Flags.
            Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID._MainStory_GhostShip_DefeatedF2BattleRoomLeft);
            CAS.Flags.Add(FlagCodex.FlagID._MainStory_GhostShip_DefeatedF2BattleRoomLeft);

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

            // Only a server broadcasts, so a client running this from OnInstruction does not send
            // it back.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(1);
            }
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
        }
    }
}
