/*
 * Runs the first-floor wave fight while bInFight is true. Each tick it counts time spent without
 * the twilight flag and fires a suggestion event every 900 such ticks. It can also raise two
 * spear-fence lines. Outside clients, it spawns enemies at fixed counter ticks for the current
 * iFightStage and tracks them in lxEnemies. A stage advances once every tracked enemy is defeated
 * after tick 120, and reaching stage 3 calls EncounterWon. EncounterWon ends the fight, fires the
 * follow-up event, lowers the spears and unregisters the colliders. On the server it also sends
 * instruction 1, so that clients run EncounterWon through OnInstruction.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SoG;

namespace Bagmen
{
    public class GhostShip_F1_FightController : Bagman
    {
        /// <summary>
        /// Enemies spawned for the current stage. Defeated ones are pruned each tick, and an empty
        /// list after tick 120 ends the stage.
        /// </summary>
        public List<Enemy> lxEnemies = new List<Enemy>();
        private Rectangle recFightBounds = new Rectangle(143, 114, 353, 183);
        public bool bInFight = false;
        public int iEnemiesSpawned = 0;
        private int iCounter = 0;

        public List<Collider> lcolFightColliders = new List<Collider>();
        public List<SortedAnimated> lxSpears = new List<SortedAnimated>();

        private int iSpearCounter = 0;

        /// <summary>
        /// Stage 0 spawns nothing, so it only lasts until the counter passes 120 with an empty
        /// list, about 121 ticks. Stages 1 and 2 spawn waves, and stage 3 wins.
        /// </summary>
        public int iFightStage = 0;

        /// <summary>
        /// Ticks without twilight use. Reset to 0 after each suggestion, so the event repeats every
        /// 900 ticks until the flag is set.
        /// </summary>
        public int iHasntUsedTwilight = 0;

        public override void OnAdd()
        {
        }

        public override void Update()
        {
            if (bInFight)
            {
                if (!CAS.Flags.Contains(FlagCodex.FlagID._Player_Has_Used_Twilight_F1))
                {
                    this.iHasntUsedTwilight++;

                    if (this.iHasntUsedTwilight == 900)
                    {
                        Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID._Event_Ghost_Ship_Twilight_Suggestion_F1_Fight);
                        this.iHasntUsedTwilight = 0;
                    }
                }
                // Spear lines, one segment every 6 ticks for positions 0 to 7. One column runs at
                // x 57 from y 187 down in steps of 5. The other is a row at y 310 from x 423 in
                // steps of 7.
                if (this.iSpearCounter > 0)
                {
                    this.iSpearCounter++;
                    if (this.iSpearCounter % 6 == 0)
                    {
                        int position = this.iSpearCounter / 6 - 1;
                        this.lxSpears.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(278 - 221, 349 - 162 + 5 * position),
                                SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));

                        this.lxSpears.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(423 + 7 * position, 310),
                            SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));

                        if (position >= 7)
                        {
                            this.iSpearCounter = 0;
                        }
                    }
                }

                // Clients only run the visual parts above. Spawning and stage progress happen on
                // the server or in single play.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    this.iCounter++;

                    for (int i = 0; i < this.lxEnemies.Count; i++)
                    {
                        if (this.lxEnemies[i].bDefeated)
                        {
                            // The post-decrement keeps the index on the element that shifted into
                            // the removed slot.
                            this.lxEnemies.RemoveAt(i--);
                        }
                    }

                    if (this.iFightStage == 1)
                    {
                        if (this.iCounter == 60)
                        {
                            Enemy enemy = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GhostShip_LivingSkull, new Vector2(207, 175), 1, 0, false, Enemy.SpawnEffectType.FadeIn, 0);
                            this.lxEnemies.Add(enemy);
                        }
                        else if (this.iCounter == 90)
                        {
                            // The fifth argument is true here only when DifficultySetting is above
                            // 0. Stage 1 spawns three living skulls at ticks 60, 90 and 120.
                            Enemy enemy = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GhostShip_LivingSkull, new Vector2(357, 139), 1, 0, CAS.DifficultySetting > 0,
                            Enemy.SpawnEffectType.FadeIn, 0);
                            this.lxEnemies.Add(enemy);
                        }
                        else if (this.iCounter == 120)
                        {
                            Enemy enemy = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GhostShip_LivingSkull, new Vector2(392, 247), 1, 0, CAS.DifficultySetting > 0,
                                Enemy.SpawnEffectType.FadeIn, 0);
                            this.lxEnemies.Add(enemy);
                        }
                    }
                    else if (this.iFightStage == 2)
                    {
                        if (this.iCounter == 60)
                        {
                            Enemy enemy = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GhostShip_LivingSkull, new Vector2(207, 175), 1, 0, false, Enemy.SpawnEffectType.FadeIn, 0);
                            this.lxEnemies.Add(enemy);
                        }
                        else if (this.iCounter == 80)
                        {
                            Enemy enemy = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GhostShip_LivingSkull, new Vector2(357, 139), 1, 0, true, Enemy.SpawnEffectType.FadeIn, 0);
                            this.lxEnemies.Add(enemy);
                        }
                        else if (this.iCounter == 100)
                        {
                            // Stage 2 adds two skulls at ticks 60 and 80 and two GhostShipRowdy at
                            // ticks 100 and 120, each with a different trailing argument.
                            Enemy enemy = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GhostShipRowdy, new Vector2(453, 130), 1, 0, false, Enemy.SpawnEffectType.NoEffect,
                                0, 3);
                            this.lxEnemies.Add(enemy);
                        }
                        else if (this.iCounter == 120)
                        {
                            Enemy enemy = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GhostShipRowdy, new Vector2(201, 284), 1, 0, false, Enemy.SpawnEffectType.NoEffect,
                                0, 1);
                            this.lxEnemies.Add(enemy);
                        }
                    }

                    // The last spawn of each stage happens at tick 120, so requiring more than 120
                    // means a stage cannot end before all its enemies exist.
                    if (this.lxEnemies.Count == 0 && this.iCounter > 120)
                    {
                        this.iCounter = 0;
                        this.iFightStage++;

                        if (this.iFightStage == 3)
                        {
                            this.EncounterWon();
                        }
                    }
                }
            }
        }

        public void EncounterWon()
        {
            // Clearing bInFight stops all of Update, including spear raising and the twilight
            // suggestion.
            this.bInFight = false;
            Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID._Event_GhostShip_Castaways_CaptainBonesFightOn);
            foreach (SortedAnimated spear in this.lxSpears)
            {
                spear.xRenderComponent.AsAnimated().SwitchAnimation(2);
            }

            foreach (Collider col in this.lcolFightColliders)
            {
                Program.game.xCollisionMaster.UnregisterCollider(col);
            }

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                this.SendNetworkInstruction(1);
            }
        }

        /// <summary>
        /// Instruction 1 lets clients run the same win handling. Instruction 0 does nothing.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
            }
            else if (byInstructionID == 1)
            {
                this.EncounterWon();
            }
        }
    }
}
