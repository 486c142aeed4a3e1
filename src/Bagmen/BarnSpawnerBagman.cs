/*
 * Drives a scripted arena fight as a tick-driven state machine kept in iState, with iCounter
 * timing each state. OnAdd builds an enemy queue sized by player count. It then either spawns four
 * opening enemies or, in the refight zone, creates the boss, its adds, blocking thorn effects and
 * an exit collider directly. Update does real work only when the machine is not a network client:
 * it prunes dead enemies, paces spawns with a delay counter (and, in the boss state, a running
 * threat total), and advances states. Numbered instructions carry state changes to OnInstruction,
 * which Update also calls locally when it sends them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using SoG;
namespace Bagmen
{
    //==========================================================================================

    public class BarnSpawnerBagman : Bagman
    {
        /// <summary>
        /// Thorn effects placed across the exit by instruction 0 or RefightSetup; instruction 1
        /// switches each one to animation 2 once the fight is won.
        /// </summary>
        public List<SortedAnimated> lxBlockingThorns = new List<SortedAnimated>();
        /// <summary>
        /// Enemies added through SpawnEnemy or instruction 4; Update drops entries that are
        /// defeated or at 0 HP, so Count is the live enemy count that every spawn rule reads.
        /// </summary>
        public List<Enemy> lxActiveEnemies = new List<Enemy>();
        /// <summary>
        /// In state 1 this is consumed from the front, one entry per spawn; in state 10 it is never
        /// shortened and is read cyclically instead.
        /// </summary>
        public List<EnemyCodex.EnemyTypes> lenSpawnQueue = new List<EnemyCodex.EnemyTypes>();
        /// <summary>
        /// Set only by instruction 4 with type code 0; states 10 and 11 and instructions 3 and 6
        /// dereference it, so the boss must exist before those run.
        /// </summary>
        public Enemy xMotherPlant;

        /// <summary>
        /// Box collider across the exit. Being non-null also marks that the thorns were already
        /// built, and instruction 1 deactivates it, so it must exist before instruction 1 arrives.
        /// </summary>
        public Collider colExit;

        //0: waiting for the first enemies to be cleared
        //10: MP fight
        //11: MP dead, kill all adds
        //12: fight end, cutscene
        public int iState;
        /// <summary>
        /// Reset to 0 on most state changes and incremented once per Update on every machine, so
        /// checks such as iCounter == 180 fire once per state. States not listed above: 1 is
        /// queue-driven waves, 2 and 3 are the win delay and after, 20 is the end of a refight.
        /// </summary>
        public int iCounter;

        /// <summary>
        /// Queue length after filtering, taken before any spawn; state 1 compares the remaining
        /// length against fractions of this value to raise the enemy cap.
        /// </summary>
        public int iSpawnQueueInitialCount;
        /// <summary>
        /// Incremented before each spawn in states 1 and 10. In state 1, every count divisible by 5
        /// (including 0) gets the longer 140-tick delay; in state 10 it indexes the queue.
        /// </summary>
        public int iEnemiesSpawned;
        /// <summary>
        /// In state 1 it counts up toward a per-spawn maximum; in state 10 it counts down, and a
        /// spawn happens once it reaches 0 or below.
        /// </summary>
        public int iSpawnDelay;
        /// <summary>
        /// Sum of each state-10 spawn's delay divided by 10. The whole total adds 4 ticks per point
        /// to every later delay, and at 40 it is cleared in exchange for a 200-tick pause.
        /// </summary>
        public int iAccumulatedThreat;

        //-2: wait before the boss cutscene
        //-1: void state

        private bool bInRefight;
        //==========================================================================================

        public override void OnAdd()
        {
            // Read once here; it picks RefightSetup over InitialSetup and makes spawned enemies
            // drop no loot and, through SpawnEnemy, get level 15 and refight scaling.
            bInRefight = CAS.CurrentZone == Level.ZoneEnum.ArenaBossRefightBaseLevel;
            EnemyCodex.GetEnemyInstance(EnemyCodex.EnemyTypes.Boss_MotherPlant, Level.WorldRegion.EvergrindWest);

            // The queue is built in blocks, and entry order is spawn order; the blocks guarded by
            // NumberOfPlayers add entries for two, three and four players.
            lenSpawnQueue.Add(EnemyCodex.EnemyTypes.MtBloom_FireShroom);
            lenSpawnQueue.Add(EnemyCodex.EnemyTypes.Pumpkin);
            lenSpawnQueue.Add(EnemyCodex.EnemyTypes.Desert_Cacute);
            lenSpawnQueue.Add(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower);
            lenSpawnQueue.Add(EnemyCodex.EnemyTypes.Blomma);
            lenSpawnQueue.Add(EnemyCodex.EnemyTypes.Pumpkin);
            lenSpawnQueue.Add(EnemyCodex.EnemyTypes.MtBloom_Shroom);
            lenSpawnQueue.Add(EnemyCodex.EnemyTypes.Desert_Cacute);
            lenSpawnQueue.Add(EnemyCodex.EnemyTypes.Pumpkin);
            lenSpawnQueue.Add(EnemyCodex.EnemyTypes.Blomma);

            if (CAS.NumberOfPlayers >= 2)
            {
                lenSpawnQueue.Add(EnemyCodex.EnemyTypes.Pumpkin);
                lenSpawnQueue.Add(EnemyCodex.EnemyTypes.Desert_Cacute);
                lenSpawnQueue.Add(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower);
                lenSpawnQueue.Add(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower);
                lenSpawnQueue.Add(EnemyCodex.EnemyTypes.MtBloom_FireShroom);
                lenSpawnQueue.Add(EnemyCodex.EnemyTypes.Blomma);
                lenSpawnQueue.Add(EnemyCodex.EnemyTypes.Pumpkin);
                lenSpawnQueue.Add(EnemyCodex.EnemyTypes.Halloweed);
            }

            lenSpawnQueue.Add(EnemyCodex.EnemyTypes.Halloweed);
            lenSpawnQueue.Add(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower);
            lenSpawnQueue.Add(EnemyCodex.EnemyTypes.TimeTemple_Moss);
            lenSpawnQueue.Add(EnemyCodex.EnemyTypes.Blomma);
            lenSpawnQueue.Add(EnemyCodex.EnemyTypes.MtBloom_Shroom);
            lenSpawnQueue.Add(EnemyCodex.EnemyTypes.Blomma);
            lenSpawnQueue.Add(EnemyCodex.EnemyTypes.Pumpkin);
            lenSpawnQueue.Add(EnemyCodex.EnemyTypes.MtBloom_FireShroom);

            if (CAS.NumberOfPlayers >= 3)
            {
                lenSpawnQueue.Add(EnemyCodex.EnemyTypes.TimeTemple_Moss);
                lenSpawnQueue.Add(EnemyCodex.EnemyTypes.MtBloom_Shroom);
                lenSpawnQueue.Add(EnemyCodex.EnemyTypes.Pumpkin);
                lenSpawnQueue.Add(EnemyCodex.EnemyTypes.Blomma);
                lenSpawnQueue.Add(EnemyCodex.EnemyTypes.MtBloom_FireShroom);
                lenSpawnQueue.Add(EnemyCodex.EnemyTypes.Blomma);
                lenSpawnQueue.Add(EnemyCodex.EnemyTypes.Pumpkin);
                lenSpawnQueue.Add(EnemyCodex.EnemyTypes.Halloweed);
                lenSpawnQueue.Add(EnemyCodex.EnemyTypes.MtBloom_Shroom);
            }

            lenSpawnQueue.Add(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower);
            lenSpawnQueue.Add(EnemyCodex.EnemyTypes.MtBloom_FireShroom);
            lenSpawnQueue.Add(EnemyCodex.EnemyTypes.Blomma);
            lenSpawnQueue.Add(EnemyCodex.EnemyTypes.Pumpkin);
            lenSpawnQueue.Add(EnemyCodex.EnemyTypes.Halloweed);
            lenSpawnQueue.Add(EnemyCodex.EnemyTypes.MtBloom_Shroom);
            lenSpawnQueue.Add(EnemyCodex.EnemyTypes.Blomma);
            lenSpawnQueue.Add(EnemyCodex.EnemyTypes.Desert_Cacute);
            lenSpawnQueue.Add(EnemyCodex.EnemyTypes.Halloweed);
            lenSpawnQueue.Add(EnemyCodex.EnemyTypes.Pumpkin);
            lenSpawnQueue.Add(EnemyCodex.EnemyTypes.Blomma);

            if (CAS.NumberOfPlayers >= 4)
            {
                lenSpawnQueue.Add(EnemyCodex.EnemyTypes.MtBloom_Shroom);
                lenSpawnQueue.Add(EnemyCodex.EnemyTypes.Blomma);
                lenSpawnQueue.Add(EnemyCodex.EnemyTypes.Pumpkin);
                lenSpawnQueue.Add(EnemyCodex.EnemyTypes.Desert_Cacute);
                lenSpawnQueue.Add(EnemyCodex.EnemyTypes.Halloweed);
                lenSpawnQueue.Add(EnemyCodex.EnemyTypes.MtBloom_Shroom);
                lenSpawnQueue.Add(EnemyCodex.EnemyTypes.Blomma);
                lenSpawnQueue.Add(EnemyCodex.EnemyTypes.Pumpkin);
                lenSpawnQueue.Add(EnemyCodex.EnemyTypes.MtBloom_FireShroom);
                lenSpawnQueue.Add(EnemyCodex.EnemyTypes.Blomma);
            }

            // Unless the morestuff debug flag is set, every Shroom, FireShroom, Cacute and Pumpkin
            // entry is stripped, leaving Blomma, PoisonFlower, Halloweed and Moss in their
            // original order. For one player that cuts 29 entries to 14, and each extra player
            // block keeps 4 more.
            if (!CAS.IsDebugFlagSet("morestuff"))
            {
                List<EnemyCodex.EnemyTypes> lenNoweeds = new List<EnemyCodex.EnemyTypes>
                {
                    EnemyCodex.EnemyTypes.MtBloom_Shroom,
                    EnemyCodex.EnemyTypes.MtBloom_FireShroom,
                    EnemyCodex.EnemyTypes.Desert_Cacute,
                    EnemyCodex.EnemyTypes.Pumpkin
                };

                foreach (EnemyCodex.EnemyTypes enType in lenNoweeds)
                {
                    // Remove deletes only the first match, so the loop repeats until Contains
                    // finds none.
                    while (lenSpawnQueue.Contains(enType))
                    {
                        lenSpawnQueue.Remove(enType);
                    }
                }
            }

            // Taken after filtering, so the state 1 thresholds scale with the queue that is
            // actually used.
            iSpawnQueueInitialCount = lenSpawnQueue.Count;

            // The normal fight leaves iState at 0, so Update waits for the four opening enemies to
            // die; the refight goes straight to state 10.
            if (!bInRefight)
            {
                InitialSetup();
                return;
            }

            RefightSetup();
        }

        /// <summary>
        /// The default ID ushort.MaxValue means allocate a fresh ID with a fade-in. Any other value
        /// reuses that exact ID with the Enwall effect, which is how a client replaying instruction
        /// 5 ends up with the server's ID.
        /// </summary>
        public void SpawnEnemy(EnemyCodex.EnemyTypes enType, Vector2 v2Pos, ushort iEnemyID = ushort.MaxValue)
        {
            // The SendEnemyInstantiation flag is cleared only around the add call and restored
            // right after; on a server, this method sends its own instruction 5 at the end.
            ServerHelper.SendEnemyInstantiation = false;
            Enemy xEnemy;
            if (iEnemyID == ushort.MaxValue)
            {
                xEnemy = Program.game._EntityMaster_AddEnemy(enType, v2Pos, 1, 0, false, Enemy.SpawnEffectType.FadeIn);
                // The allocated ID is needed both for the animation parity below and for the
                // instruction 5 payload.
                iEnemyID = xEnemy.iID;
            }
            else
            {
                xEnemy = Program.game._EntityMaster_AddEnemy(iEnemyID, enType, v2Pos, 1, 0, Enemy.SpawnEffectType.Enwall, false); 
            }
            
            ServerHelper.SendEnemyInstantiation = true;

            if (enType == EnemyCodex.EnemyTypes.Blomma || enType == EnemyCodex.EnemyTypes.Halloweed)
            {
                // Blomma and Halloweed take animation 10 for even IDs and 11 for odd ones, so
                // machines sharing an ID agree. For example, InitialSetup's Halloweed with ID 0
                // gets 10 and its Blomma with ID 3 gets 11.
                xEnemy.xRenderComponent.SwitchAnimation((ushort)(iEnemyID % 2 == 0 ? 10 : 11));
                if (enType == EnemyCodex.EnemyTypes.Blomma)
                    (xEnemy.xBehaviour as Behaviours.BlommaAI).Appear();
                else
                {
                    (xEnemy.xBehaviour as Behaviours.HalloweedAI).Appear();
                    (xEnemy.xBehaviour as Behaviours.HalloweedAI).iMeriGoRoundLogic = 2;
                }
            }
            xEnemy.xBehaviour.MakeAgressive();
            xEnemy.bDropsHealthOrbs = false;
            // The home area is the same rectangle Update draws spawn points from.
            xEnemy.xBehaviour.recHomeRectangle = new Rectangle(161, 132, 317, 221);

            // Refight enemies drop no loot, are marked as having awarded experience, and are fixed
            // at level 15 before BossRefightBagman scales them.
            if (bInRefight)
            {
                xEnemy.bDropsAnyLoot = false;
                xEnemy.bExpAwarded = true;
                xEnemy.xBaseStats.iLevel = 15;

                BossRefightBagman.ScaleEnemy(xEnemy);
            }
            // HP is set to iMaxHP last, after the level change and scaling above, so the enemy
            // starts at full health under its final stats.
            xEnemy.xBaseStats.iHP = xEnemy.xBaseStats.iMaxHP;
            lxActiveEnemies.Add(xEnemy);
            // Only the server forwards the spawn, sending type, x, y and ID as floats. Any ushort
            // up to 65535 is exactly representable in a float, so instruction 5 recovers the ID
            // unchanged.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(5, new float[]{
                    (float)enType,
                    v2Pos.X, v2Pos.Y,
                    iEnemyID
                });
            }
        }

        /// <summary>
        /// Resets the ID pool to 100 and spawns the four opening enemies with explicit IDs 0 to 3,
        /// which are below the pool's start.
        /// </summary>
        public void InitialSetup()
        {
            Enemy.iIDPool = 100;

            SpawnEnemy(EnemyCodex.EnemyTypes.Halloweed, new Vector2(323f, 223f), 0);
            SpawnEnemy(EnemyCodex.EnemyTypes.Blomma, new Vector2(233f, 261f), 1);
            SpawnEnemy(EnemyCodex.EnemyTypes.Blomma, new Vector2(408f, 258f), 2);
            SpawnEnemy(EnemyCodex.EnemyTypes.Blomma, new Vector2(317f, 159f), 3);
        }

        /// <summary>
        /// Builds the boss fight at once, without the cutscene path. Instruction 4's type codes are
        /// 0 for the boss, 1 Blomma, 2 Halloweed and 3 Moss; the last float is the instance ID
        /// (20000 to 20007 for adds, 20020 for the boss).
        /// </summary>
        public void RefightSetup()
        {
            Enemy.iIDPool = 100 + 4;

            // Called directly rather than sent; instruction 4 ignores any ID already in
            // dixEnemyList, so repeating these calls adds nothing.
            OnInstruction(4, new float[]{ 1, 275, 206, 20000});
            OnInstruction(4, new float[] { 1, 413, 197, 20001 });
            OnInstruction(4, new float[] { 2, 224, 233, 20002 });
            OnInstruction(4, new float[] { 1, 435, 254, 20003 });
            OnInstruction(4, new float[] { 3, 400, 233, 20004 });
            OnInstruction(4, new float[] { 1, 215, 186, 20005 });
            OnInstruction(4, new float[] { 1, 368, 208, 20006 });
            OnInstruction(4, new float[] { 1, 189, 274, 20007 });

            // The boss must be created here, before the lines below dereference xMotherPlant.
            OnInstruction(4, new float[] { 0, 320, 185, 20020 });

            iState = 10;
            iCounter = 0;

            // Same battle start as instruction 3, plus animation 10 on the boss.
            xMotherPlant.xRenderComponent.SwitchAnimation(10);
            (xMotherPlant as Boss).EnterBattle();
            (xMotherPlant.xBehaviour as Behaviours.MotherPlantAI).iCounter = 0;

            // Same three thorns and exit collider as instruction 0: x 299, 319 and 339 at y 371,
            // with the middle one at 368. Because colExit becomes non-null, a later instruction 0
            // returns without duplicating them.
            for (int n=0; n<3; n++)
            {
                float f = 371;
                if (n == 1)
                    f -= 3;
                SortedAnimated sa = Program.game._EffectMaster_AddEffect(
                    new SortedAnimated(
                        new Vector2(299 + 20 * n, f),
                        SortedAnimated.SortedAnimatedEffects._Blocks_BushAHalloween,
                        RenderMaster.SubRenderLayer.Unregistered,
                        Level.WorldRegion.NotLoaded));

                lxBlockingThorns.Add(sa);
            }

            colExit = new BoxCollider(239, 351, 155, 140);
            Program.game.xCollisionMaster.RegisterStaticCollider_Outline(colExit);
        }

        /// <summary>
        /// Starts state 2's 180-tick wait, after which instruction 1 opens the exit.
        /// </summary>
        public void Win()
        {
            iState = 2;
            iCounter = 0;
        }

        //==========================================================================================

        public override void Update()
        {
            // Incremented before the client check, so clients keep time even though only
            // non-clients run the state logic below.
            iCounter++;
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            // Stepping n back after RemoveAt revisits the slot the next enemy shifted into;
            // without it, the enemy after each removed one would be skipped for a tick.
            for (int n = 0; n < lxActiveEnemies.Count; n++)
            {
                if (lxActiveEnemies[n].bDefeated || (lxActiveEnemies[n].xBaseStats.iHP <= 0))
                {
                    lxActiveEnemies.RemoveAt(n--);
                }
            }

            // 105 ticks after the opening enemies die, instruction 2 is applied locally and sent,
            // which loads the boss cutscene and parks the state at -1.
            if (iState == -2)
            {
                if (iCounter == 105)
                {
                    OnInstruction(2);
                    SendNetworkInstruction(2);
                }
            }
            else if (iState == -1)
            {
                //void state
            }
            else if (iState == 0)
            {
                // Applies to the four opening enemies from InitialSetup; clearing them starts the
                // -2 wait.
                if (lxActiveEnemies.Count == 0)
                {
                    iState = -2;
                    iCounter = 0;
                }
            }
            else if (iState == 1)
            {
                // The cap is 3, plus one each for two and three players, plus one each as the
                // remaining queue drops under 75%, 60% and 40% of its initial size, plus one under
                // 20% on difficulty 3 or higher. For example, one player with 14 initial entries
                // and 2 left gets 3 + 3 = 6, or 7 on difficulty 3.
                int iEnemyMaximum = 3;
                if (CAS.NumberOfPlayers >= 2)
                    iEnemyMaximum += 1;
                if (CAS.NumberOfPlayers >= 3)
                    iEnemyMaximum += 1;
                if (lenSpawnQueue.Count < (iSpawnQueueInitialCount * 0.75f))
                    iEnemyMaximum += 1;
                if (lenSpawnQueue.Count < (iSpawnQueueInitialCount * 0.6f))
                    iEnemyMaximum += 1;
                if (lenSpawnQueue.Count < (iSpawnQueueInitialCount * 0.4f))
                    iEnemyMaximum += 1;
                if (lenSpawnQueue.Count < (iSpawnQueueInitialCount * 0.20f) && CAS.DifficultySetting >= 3)
                    iEnemyMaximum += 1;
                
                // Winning needs an empty queue and no live enemies; with an empty queue but
                // enemies still alive nothing happens, since spawning sits in the else branch.
                if (lenSpawnQueue.Count == 0)
                {
                    if (lxActiveEnemies.Count == 0)
                    {
                        Win();
                        return;
                    }
                }
                else if (lxActiveEnemies.Count < iEnemyMaximum)
                {
                    // The delay grows by one per tick, plus 5 more with no enemies alive or 1 more
                    // with exactly one.
                    iSpawnDelay++;
                    int iSpawnDelayMaximum = 90;

                    // The four types below override either maximum to 30. Example: the filtered
                    // queue starts with PoisonFlower at count 0, so the maximum is 140; with no
                    // enemies alive the delay grows 6 per tick from 0, and the first spawn comes
                    // on the 24th tick (144 ≥ 140).
                    if (iEnemiesSpawned % 5 == 0)
                        iSpawnDelayMaximum = 140;

                    if (lenSpawnQueue[0] == EnemyCodex.EnemyTypes.Pumpkin || 
                        lenSpawnQueue[0] == EnemyCodex.EnemyTypes.MtBloom_FireShroom || 
                        lenSpawnQueue[0] == EnemyCodex.EnemyTypes.MtBloom_Shroom ||
                        lenSpawnQueue[0] == EnemyCodex.EnemyTypes.Blomma)
                        iSpawnDelayMaximum = 30;

                    if (lxActiveEnemies.Count == 0) 
                        iSpawnDelay += 5;
                    if (lxActiveEnemies.Count == 1)
                        iSpawnDelay += 1;
                    
                    if (iSpawnDelay >= iSpawnDelayMaximum)
                    {
                        iEnemiesSpawned++;
                        iSpawnDelay = 0;
                        Vector2 v2Spawn;
                        do 
                        {
                            // A random point inside the arena rectangle, redrawn until the static
                            // collision check with values 5 and 1 returns false.
                            v2Spawn = Utility.RandomizePositionInsideRectangle(new Rectangle(161, 132, 317, 221), CAS.RandomInVisual);
                        } while (Program.game._CollisionMaster_CheckVsStatic(v2Spawn, 5, 1));
                        SpawnEnemy(lenSpawnQueue[0], v2Spawn);
                        
                        // Removed only after SpawnEnemy so that lenSpawnQueue[0] stays valid for
                        // the call.
                        lenSpawnQueue.RemoveAt(0);
                    }
                }
            }
            else if (iState == 2)
            {
                // After the 180-tick win delay, instruction 1 is sent and applied locally, opening
                // the exit.
                if (iCounter == 180)
                {
                    iState = 3;
                    iCounter = 0;
                    SendNetworkInstruction(1); //no parms
                    OnInstruction(1); //no parms
                }
            }
            else if (iState == 3)
            {
            }
            //MP fight
            else if (iState == 10)
            {
                // On the boss's death every live enemy takes 10000 arbitrary damage; the rest of
                // this branch still runs in the same tick.
                if (xMotherPlant.xBaseStats.iHP <= 0)
                {
                    iState = 11;
                    foreach (Enemy xEn in lxActiveEnemies)
                    {
                        Program.game._Enemy_TakeArbitraryDamage(xEn, 10000);
                    }

                }

                // Blommas beyond the third are not counted; for example, 5 Blommas and 2 others
                // count as 5.
                int iCurrentEnemies = 0;
                int iCurrentBlommaEnemies = 0;
                foreach (Enemy xEn in lxActiveEnemies)
                {
                    if (xEn.enType == EnemyCodex.EnemyTypes.Blomma)
                    {
                        iCurrentBlommaEnemies++;
                        if (iCurrentBlommaEnemies > 3)
                            continue;
                    }

                    iCurrentEnemies++;
                }
                // The nospawn debug flag makes the enemy count look full, so no spawns happen.
                if (CAS.IsDebugFlagSet("nospawn"))
                    iCurrentEnemies = 10000;

                // Example: two living players on difficulty 3 give a minimum of 9 and a maximum of
                // 9 + 2 + (int)0.8 = 11; three living players give 10 and 10 + 2 + (int)1.2 = 13.
                int iEnemyMinimum = 5 + CAS.NumberOfLivingPlayers;

                if (CAS.DifficultySetting == 1)
                    iEnemyMinimum += 1;
                else if (CAS.DifficultySetting >= 3)
                    iEnemyMinimum += 2;

                int iEnemyMaximum = iEnemyMinimum + 2 + (int)(CAS.NumberOfLivingPlayers * 0.4f);

                // Below the minimum the delay drops every tick; between minimum and maximum it
                // drops only when iCounter is a multiple of 3; at or above the maximum it does not
                // drop.
                if (iCurrentEnemies < iEnemyMaximum)
                {
                    if (iCurrentEnemies < iEnemyMinimum)
                    {
                        iSpawnDelay-=1;
                    }
                    else
                    {
                        if (iCounter % 3 == 0)
                            iSpawnDelay -= 1;
                    }

                    if (iSpawnDelay <= 0)
                    {
                        iEnemiesSpawned++;

                        Vector2 v2Spawn;
                        do
                        {
                            v2Spawn = Utility.RandomizePositionInsideRectangle(new Rectangle(161, 132, 317, 221), CAS.RandomInVisual);
                        } while (Program.game._CollisionMaster_CheckVsStatic(v2Spawn, 5, 1));

                        EnemyCodex.EnemyTypes enToSpawn;
                        // The queue is read as a cycle and not consumed. Because iEnemiesSpawned
                        // is incremented first, a 14-entry queue at count 15 picks index 1.
                        enToSpawn = lenSpawnQueue[iEnemiesSpawned % lenSpawnQueue.Count];

                        SpawnEnemy(enToSpawn, v2Spawn);
                        // The base delay by type is 20, 30, 40 or 120. A type with no branch, such
                        // as PoisonFlower, keeps the current delay, which is 0 or below at this
                        // point.
                        if (enToSpawn == EnemyCodex.EnemyTypes.Pumpkin || enToSpawn == EnemyCodex.EnemyTypes.Blomma)
                            iSpawnDelay = 20;
                        else if (enToSpawn == EnemyCodex.EnemyTypes.MtBloom_Shroom || enToSpawn == EnemyCodex.EnemyTypes.MtBloom_FireShroom)
                            iSpawnDelay = 30;
                        else if (enToSpawn == EnemyCodex.EnemyTypes.Halloweed)
                            iSpawnDelay = 40;
                        else if (enToSpawn == EnemyCodex.EnemyTypes.Desert_Cacute || enToSpawn == EnemyCodex.EnemyTypes.TimeTemple_Moss)
                            iSpawnDelay = 120;

                        // From zero threat, a Halloweed sets 40, adds 4 threat, then gets 40 + 120
                        // + 16 = 176 ticks. A Cacute or Moss adds 12 threat, a Blomma 2, and
                        // integer division makes a delay of 0 or -1 add none.
                        iAccumulatedThreat += iSpawnDelay / 10;

                        iSpawnDelay += 120;

                        iSpawnDelay += iAccumulatedThreat * 4;

                        // Once the total reaches 40, a 200-tick pause is added and the total
                        // restarts from 0.
                        if (iAccumulatedThreat >= 40)
                        {
                            iSpawnDelay += 200;
                            iAccumulatedThreat = 0;
                        }

                    }
                }
            }
            else if (iState == 11)
            {
                // Waits for the boss to be flagged for destruction before starting state 12's
                // 180-tick end delay.
                if (xMotherPlant.bToBeDestroyed)
                {
                    iState = 12;
                    iCounter = 0;
                }
            }
            else if (iState == 12)
            {
                // Outside the refight, the win instruction 1 is applied and sent once; in the
                // refight the state moves to 20, which Update handles no further.
                if (iCounter == 180)
                {
                    if (!bInRefight)
                    {
                        OnInstruction(1);
                        SendNetworkInstruction(1);
                    }
                    else
                    {
                        iState = 20;
                        iCounter = 0;
                    }
                }
            }

        }

        /// <summary>
        /// Instructions 4 and 5 read afParams as type code, x, y and instance ID; instructions 0,
        /// 1, 2, 3 and 6 use no parameters.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                // Prevents building the thorns twice, since RefightSetup builds them itself and
                // sets colExit.
                if (colExit != null)
                    return;
                for (int n = 0; n < 3; n++)
                {
                    float f = 371;
                    if (n == 1)
                        f -= 3;
                    SortedAnimated sa = Program.game._EffectMaster_AddEffect(
                        new SortedAnimated(
                            new Vector2(299 + 20 * n, f),
                            SortedAnimated.SortedAnimatedEffects._Blocks_BushAHalloween,
                            RenderMaster.SubRenderLayer.Unregistered,
                            Level.WorldRegion.NotLoaded));

                    lxBlockingThorns.Add(sa);
                }
                colExit = new BoxCollider(239, 351, 155, 140);
                Program.game.xCollisionMaster.RegisterStaticCollider_Outline(colExit);
            }
            else if (byInstructionID == 1)
            {
                // Needs colExit from instruction 0 or RefightSetup, since it deactivates the exit
                // collider and then switches every thorn to animation 2.
                Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.GetQuestObjectiveCutscene(Quests.Objective_SpecialObjective.UniqueID._DoStuff_ClearTheBarn, "BarnClearedForReal01"));
                Program.game.xSoundSystem.QueueSong("WesternFields");
                colExit.bIsActive = false;
                foreach (SortedAnimated sa in lxBlockingThorns)
                {
                    sa.xRenderComponent.AsAnimated().SwitchAnimation(2);
                }

                
            }
            else if(byInstructionID == 2)
            {
                // Parks the state at -1; in this code, only instruction 3 moves it on to the boss
                // fight.
                Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._SideQuest_EndGame_TheBarn_BossSpawn);
                iState = -1;
            }
            else if (byInstructionID == 3)
            {
                iState = 10;
                iCounter = 0;

                (xMotherPlant as Boss).EnterBattle();
                (xMotherPlant.xBehaviour as Behaviours.MotherPlantAI).iCounter = 0;
            }
            else if (byInstructionID == 4)
            {
                // The type code in afParams[0] is 0 for the boss, 1 Blomma, 2 Halloweed and 3
                // Moss.
                Vector2 v2Spawn = new Vector2(afParams[1], afParams[2]);
                ushort iInstanceID = (ushort)afParams[3];

                // An ID already present in dixEnemyList is ignored, so a repeated instruction
                // never spawns the same enemy twice.
                if (Program.game.dixEnemyList.ContainsKey(iInstanceID))
                    return;
                Enemy xEnemy = null;
                ServerHelper.SendEnemyInstantiation = false;
                if (afParams[0] == 0)
                {
                    // The boss is kept in xMotherPlant, its AI gets a back-reference to this
                    // bagman, and its regular HP render component is unregistered.
                    xEnemy = Program.game._EntityMaster_AddEnemy(iInstanceID, EnemyCodex.EnemyTypes.Boss_MotherPlant, v2Spawn, 1, 0, Enemy.SpawnEffectType.Flash);
                    xMotherPlant = xEnemy;
                    (xMotherPlant.xBehaviour as Behaviours.MotherPlantAI).xBag = this;
                    (xMotherPlant).rcRegularHPRenderComponent.Unregister();
                }
                else if (afParams[0] == 1)
                {
                    xEnemy = Program.game._EntityMaster_AddEnemy(iInstanceID, EnemyCodex.EnemyTypes.Blomma, v2Spawn, 1, 0, Enemy.SpawnEffectType.Flash);
                    // Here the animation is picked by side: x below 320 uses 10, otherwise 11, so
                    // RefightSetup's Blomma at x 413 gets 11.
                    if (v2Spawn.X < 320)
                        xEnemy.xRenderComponent.SwitchAnimation(10);
                    else
                        xEnemy.xRenderComponent.SwitchAnimation(11);
                }
                else if (afParams[0] == 2)
                {
                    xEnemy = Program.game._EntityMaster_AddEnemy(iInstanceID, EnemyCodex.EnemyTypes.Halloweed, v2Spawn, 1, 0, Enemy.SpawnEffectType.Flash);
                    if (v2Spawn.X < 320)
                        xEnemy.xRenderComponent.SwitchAnimation(10);
                    else
                        xEnemy.xRenderComponent.SwitchAnimation(11);
                    
                }
                else if (afParams[0] == 3)
                {
                    xEnemy = Program.game._EntityMaster_AddEnemy(iInstanceID, EnemyCodex.EnemyTypes.TimeTemple_Moss, v2Spawn, 1, 0, Enemy.SpawnEffectType.Flash);
                }



                if (xEnemy.enType == EnemyCodex.EnemyTypes.Blomma)
                    (xEnemy.xBehaviour as Behaviours.BlommaAI).Appear();
                else if (xEnemy.enType == EnemyCodex.EnemyTypes.Halloweed)
                {
                    (xEnemy.xBehaviour as Behaviours.HalloweedAI).Appear();
                    (xEnemy.xBehaviour as Behaviours.HalloweedAI).iMeriGoRoundLogic = 2;
                }

                // In the refight these enemies drop no loot and are marked as having awarded
                // experience.
                if (bInRefight)
                {
                    xEnemy.bDropsAnyLoot = false;
                    xEnemy.bExpAwarded = true;
                }
                ServerHelper.SendEnemyInstantiation = true;

                xEnemy.xBehaviour.MakeAgressive();
                xEnemy.bDropsHealthOrbs = false;
                xEnemy.xBehaviour.recHomeRectangle = new Rectangle(161, 132, 317, 221);
                lxActiveEnemies.Add(xEnemy);
            }
            else if (byInstructionID == 5)
            {
                // Client side of SpawnEnemy's server message: the float type code is cast back
                // through int to the enum and the ID to ushort. The client reuses the server's ID,
                // and its own network role check stops it from re-sending.
                SpawnEnemy((EnemyCodex.EnemyTypes)((int)afParams[0]), new Vector2(afParams[1], afParams[2]), (ushort)afParams[3]);
            }
            else if (byInstructionID == 6)
            {
                // Switches the boss to animation 2; requires xMotherPlant to be set.
                xMotherPlant.xRenderComponent.SwitchAnimation(2);
            }
        }
    }
    //==========================================================================================
}
