/*
 * Runs a wave-based arena fight. StartFight raises a barrier collider and a growing spear fence.
 * Then, on non-clients, Update spawns enemies one at a time from a queue built in OnAdd, keeping
 * at most three alive and spacing spawns 90 updates apart. Statues in the queue are not created
 * but woken or revived from lxStatues, which must already hold one entry per statue. When the
 * queue is used up and every tracked enemy is defeated, EncounterWon drops the barrier, retracts
 * the spears and, on a server, sends instruction 1 so receivers do the same. RiftAway pacifies the
 * fight and hands control to bagman 100.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SoG;
namespace Bagmen
{
    public class TaiMing_Zone02_HQFightController : Bagman
    {
        /// <summary>
        /// Set by StartFight and cleared by EncounterWon; Update does nothing while this is false.
        /// </summary>
        public bool bInFight = false;
        /// <summary>
        /// Enemies currently alive in the fight. Defeated ones are pruned each update, and the
        /// count caps new spawns.
        /// </summary>
        public List<Enemy> lxEnemies = new List<Enemy>();
        /// <summary>
        /// Area where non-statue enemies spawn, also used as their home rectangle.
        /// </summary>
        private Rectangle recFightBounds = new Rectangle(752, 519, 439, 198);
        private List<Collider> lcolFightColliders = new List<Collider>();
        private List<SortedAnimated> lxSpears = new List<SortedAnimated>();
        public List<Behaviours.BasicStatueAI> lxStatues = new List<Behaviours.BasicStatueAI>();

        /// <summary>
        /// Spawn queue, consumed in order by SpawnEnemy with iEnemiesSpawned as the read index.
        /// </summary>
        private List<EnemyCodex.EnemyTypes> lenToSpawn = new List<EnemyCodex.EnemyTypes>();
        public int iEnemiesSpawned = 0;
        private int iCounter = 0;
        /// <summary>
        /// Index of the next statue in lxStatues; the first statue is woken, later ones are
        /// revived.
        /// </summary>
        private int iStatuesAwoken = 0;
        private int iSpearCounter = 0;
        public override void OnAdd()
        {
            // The barrier is built here but only registered with collision in StartFight, and it
            // is unregistered in EncounterWon.
            lcolFightColliders.Add(new BoxCollider(694, 529, 58, 207));
            lcolFightColliders[0].ibitLayers = 2;

            // Queue length depends on player count: 10 entries for one player, 13 for two, 16 for
            // three and 19 for four or more. The trailing numbers give the order with four
            // players. There are 3 statue entries, or 4 with four or more players.
            lenToSpawn.Add(EnemyCodex.EnemyTypes.TimeTemple_Statue);//1
            lenToSpawn.Add(EnemyCodex.EnemyTypes.TimeTemple_Moss);//2
            lenToSpawn.Add(EnemyCodex.EnemyTypes.TimeTemple_Worm);//3

            if (CAS.NumberOfPlayers > 1)
            {
                lenToSpawn.Add(EnemyCodex.EnemyTypes.TimeTemple_Echo);//4
            }
            if (CAS.NumberOfPlayers > 2)
            {
                lenToSpawn.Add(EnemyCodex.EnemyTypes.TimeTemple_Moss);//5
            }
            lenToSpawn.Add(EnemyCodex.EnemyTypes.TimeTemple_Moss);//6

            if (CAS.NumberOfPlayers > 1)
            {
                lenToSpawn.Add(EnemyCodex.EnemyTypes.TimeTemple_Worm);//7
            }
            if (CAS.NumberOfPlayers > 2)
            {
                lenToSpawn.Add(EnemyCodex.EnemyTypes.TimeTemple_Echo);//8
            }
            lenToSpawn.Add(EnemyCodex.EnemyTypes.TimeTemple_Statue);//9

            lenToSpawn.Add(EnemyCodex.EnemyTypes.TimeTemple_Echo); //10
            lenToSpawn.Add(EnemyCodex.EnemyTypes.TimeTemple_Worm); //11

            if (CAS.NumberOfPlayers > 3)
            {
                lenToSpawn.Add(EnemyCodex.EnemyTypes.TimeTemple_Moss); //12
            }
            lenToSpawn.Add(EnemyCodex.EnemyTypes.TimeTemple_Moss); //13
            lenToSpawn.Add(EnemyCodex.EnemyTypes.TimeTemple_Statue); //14

            if (CAS.NumberOfPlayers > 3)
            {
                lenToSpawn.Add(EnemyCodex.EnemyTypes.TimeTemple_Echo);//15
            }
            if (CAS.NumberOfPlayers > 1)
            {
                lenToSpawn.Add(EnemyCodex.EnemyTypes.TimeTemple_Worm);//16
            }
            if (CAS.NumberOfPlayers > 2)
            {
                lenToSpawn.Add(EnemyCodex.EnemyTypes.TimeTemple_Moss);//17
            }

            lenToSpawn.Add(EnemyCodex.EnemyTypes.TimeTemple_Echo);//18
            if (CAS.NumberOfPlayers > 3)
            {
                lenToSpawn.Add(EnemyCodex.EnemyTypes.TimeTemple_Statue);//19
            }
        }
        public override void Update()
        {
            if (bInFight)
            {
                // iSpearCounter is 0 when idle. StartFight sets it to 1, and every 10th update
                // adds one spear at x 744, y 607 + 10 × i. Example: counter 10 gives i = 0 at y
                // 607, and counter 120 gives i = 11 at y 717 and stops, for 12 spears. This part
                // runs on clients too.
                if (iSpearCounter > 0)
                {
                    iSpearCounter++;
                    if (iSpearCounter % 10 == 0)
                    {
                        int i = (iSpearCounter / 10) - 1;
                        lxSpears.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(752 - 8, 519 + 88 + (i * 10)), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                        if (i >= 11)
                        {
                            iSpearCounter = 0;
                        }
                    }
                }
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // iCounter counts every fight update on non-clients. A spawn happens only on
                    // multiples of 90, and only while fewer than three enemies are alive and queue
                    // entries remain.
                    iCounter++;
                    int iMaxForFight = 3;
                    int iTotal = lenToSpawn.Count;
                    if (lxEnemies.Count < iMaxForFight && iEnemiesSpawned < iTotal)
                    {
                        if (iCounter % 90 == 0)
                        {
                            SpawnEnemy();
                        }
                    }
                    for (int i = 0; i < lxEnemies.Count; i++)
                    {
                        if (lxEnemies[i].bDefeated)
                        {
                            // Decrementing i after RemoveAt re-checks the index that the next
                            // enemy slid into.
                            lxEnemies.RemoveAt(i--);
                        }
                    }
                    // Once EncounterWon clears bInFight this check stops running, so it fires
                    // once.
                    if (lxEnemies.Count == 0 && iEnemiesSpawned >= iTotal)
                    {
                        EncounterWon();
                    }
                }
            }
        }
        public void SpawnEnemy()
        {
            // Reads the next queue entry. iEnemiesSpawned must stay below the queue length, which
            // Update checks before calling.
            EnemyCodex.EnemyTypes enType = lenToSpawn[iEnemiesSpawned];
            iEnemiesSpawned++;
            if (enType == EnemyCodex.EnemyTypes.TimeTemple_Statue)
            {
                // The first statue entry wakes lxStatues[0], and later entries revive the next
                // statue in order. The statue's owning enemy is then tracked like any other.
                if (iStatuesAwoken == 0)//Spawn
                {
                    lxStatues[iStatuesAwoken].WakeUp();
                }
                else//Revive
                {
                    lxStatues[iStatuesAwoken].Revive();
                }
                lxEnemies.Add(lxStatues[iStatuesAwoken].xOwner);                
                iStatuesAwoken++;
            }
            else
            {
                // Other types spawn at a random point in the fight bounds, drawn from the logic
                // random source. Their aggro distance is set to 1000 through the matching AI type.
                Enemy xEnemy = Program.game._EntityMaster_AddEnemy(enType, Utility.RandomizePositionInsideRectangle(recFightBounds, CAS.RandomInLogic), 2, 0f, false, Enemy.SpawnEffectType.Instant);
                xEnemy.xBehaviour.recHomeRectangle = recFightBounds;
                lxEnemies.Add(xEnemy);
                if (enType == EnemyCodex.EnemyTypes.TimeTemple_Moss)
                {
                    (xEnemy.xBehaviour as Behaviours.MossClumpAI).fAggroDistance = 1000f;
                }
                else if (enType == EnemyCodex.EnemyTypes.TimeTemple_Worm)
                {
                    (xEnemy.xBehaviour as Behaviours.BurroWormAI).fAggroDistance = 1000f;
                }
                else if (enType == EnemyCodex.EnemyTypes.TimeTemple_Echo)
                {
                    (xEnemy.xBehaviour as Behaviours.EchoOfMadnessAI).fAggroDistance = 1000f;
                }
            }
        }
        public void EncounterWon()
        {
            bInFight = false;
            // Entry point 6 replaces the 5 set by StartFight.
            Program.game.xLevelMaster.xCurrentLevel.byUsedEntryPoint = 6;
            Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID.TaiMing_Zone02NSw_CameraTriggerHQ, 1);
            foreach (SortedAnimated xSpear in lxSpears)
            {
                // Switches every placed spear to animation 2 and removes the barrier; a server
                // then sends instruction 1 so receivers do the same.
                xSpear.xRenderComponent.AsAnimated().SwitchAnimation(2);
            }
            foreach (Collider xCollider in lcolFightColliders)
            {
                Program.game.xCollisionMaster.UnregisterCollider(xCollider);
            }
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(1);
            }
        }
        public void StartFight()
        {
            // If the HQ camera flag is already present, no fight is set up. Instead, every enemy
            // in the level is unpacified and bagman 100 gets instruction 3.
            if (CAS.Flags.Contains(FlagCodex.FlagID.TaiMing_Zone02NSw_CameraTriggerHQ))
            {
                foreach (Enemy xEnemy in Program.game.dixEnemyList.Values)
                {
                    xEnemy.xBehaviour.bPacified = false;
                }
                Program.game.xEntityMaster.dbyxBagmen[100].OnInstruction(3);
                return;
            }
            // Guard so a repeated start neither registers the barrier twice nor restarts the
            // spears.
            if (bInFight)
            {
                return;
            }
            bInFight = true;
            for (int i = 0; i < lcolFightColliders.Count; i++)
            {
                Program.game.xCollisionMaster.RegisterStaticCollider(lcolFightColliders[i]);
            }
            iSpearCounter = 1;
            for (int i = 0; i < lxEnemies.Count; i++)
            {
                lxEnemies[i].xBehaviour.bPacified = false;
            }
            Program.game.xLevelMaster.xCurrentLevel.byUsedEntryPoint = 5;
        }
        public void RiftAway()
        {
            foreach (Enemy xEnemy in lxEnemies)
            {
                // Every tracked enemy except elite Echoes is pacified, along with all statues,
                // before bagman 100 gets instructions 1 and then 2.
                if (!(xEnemy.enType == EnemyCodex.EnemyTypes.TimeTemple_Echo && xEnemy.xBehaviour.bIsElite))
                {
                    xEnemy.xBehaviour.bPacified = true;
                }
            }
            foreach (Behaviours.BasicStatueAI xAI in lxStatues)
            {
                xAI.bPacified = true;
            }
            Program.game.xEntityMaster.dbyxBagmen[100].OnInstruction(1);
            Program.game.xEntityMaster.dbyxBagmen[100].OnInstruction(2);
        }
        /// <summary>
        /// 0 starts the fight and 1 ends it, letting receivers follow the server.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                StartFight();
            }
            else if (byInstructionID == 1)
            {
                EncounterWon();
            }
        }
    }

}
