/*
 * Runs a barrel-throwing fight against monkeys. StartMonkeyBarrelFight registers two barrier
 * colliders and starts two rows of spears. On non-clients, Update spawns a monkey at one of two
 * points every 90 updates, with an Echo taking the place of the sixth and eighth spawn, and it
 * switches both throw piles off while too many bouncing barrels are in the arena. The fight is won
 * when the spawn total is reached and every tracked enemy is defeated. MonkeyBarrelEncounterWon
 * then clears barrels, retracts the spears, drops the barriers and, on a server, sends instruction
 * 1 so receivers follow.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SoG;
namespace Bagmen
{
    public class TaiMing_Zone02_MonkeyFightController : Bagman
    {
        public bool bInMonkeyBarrelFight = false;
        /// <summary>
        /// Enemies alive in the fight, Echoes included; the count caps new spawns.
        /// </summary>
        public List<Enemy> lxMankis = new List<Enemy>();
        public List<Vector2> lv2PossibleSpawnLocations = new List<Vector2>();
        private List<Collider> lcolMonkeyBarrelFightColliders = new List<Collider>();
        private List<SortedAnimated> lxMonkeyBarrelSpears = new List<SortedAnimated>();
        public MonkeyThrowPile xPileRight;
        public MonkeyThrowPile xPileLeft;
        /// <summary>
        /// Counts all spawns, Echoes included, against the total in Update.
        /// </summary>
        public int iMonkisSpawned = 0;
        private int iCounter = 0;
        private int iMonkeyBarrelSpearCounter = 0;
        public override void OnAdd()
        {
            // Spawn points 149 units right and 159 units left of x 8320, that is x 8469 and x
            // 8161.
            lv2PossibleSpawnLocations.Add(new Vector2(8320f+149f, 236f));
            lv2PossibleSpawnLocations.Add(new Vector2(8320f-159f, 236f));

            // Barriers are built here, registered in StartMonkeyBarrelFight and unregistered on
            // victory.
            lcolMonkeyBarrelFightColliders.Add(new BoxCollider(8279, 256, 79, 200));
            lcolMonkeyBarrelFightColliders.Add(new BoxCollider(8145, 0, 95, 137));
        }
        public int GetNumberOfActiveBarrels()
        {
            int iActiveBarrels = 0;
            // Counts bouncing barrels whose position lies inside the arena rectangle; barrels
            // elsewhere do not count.
            Rectangle recArea = new Rectangle(8166, 137, 306, 118);
            foreach(DynamicEnvironment xEnv in Program.game.xEntityMaster.dixDynamicEnvironment.Values)
            {
                if (recArea.Contains(Utility.Vector2ToPoint(xEnv.xTransform.v2Pos)) && xEnv.enType == DynamicEnvironmentCodex.ObjectTypes.Puzzlish_TaiMing_MonkeyThrowThing_BouncingBarrel)
                {
                    iActiveBarrels++;
                }
            }
            return iActiveBarrels;
        }
        public void SpawnMonkeyHere(Vector2 v2Pos, ushort iID)
        {
            Vector2 v2Dir = new Vector2(1f, 0f);
            // The left spawn point (x 8161) gets a random direction, with X from 0 to 9 and Y from
            // 0 to -4, before normalising. The right point (x 8469) always faces straight left.
            if (v2Pos.X < 8300f)
            {
                v2Dir.X = CAS.RandomInLogic.Next(10);
                v2Dir.Y = -CAS.RandomInLogic.Next(5);
                v2Dir = Utility.Normalize(v2Dir);
            }
            else
            {
                v2Dir.X = -1f;
                v2Dir.Y = 0f;
                v2Dir = Utility.Normalize(v2Dir);
            }


            // Spawn parameters are 2 followed by the normalised direction.
            Enemy xEnemy = Program.game._EntityMaster_AddEnemy(iID, EnemyCodex.EnemyTypes.TimeTemple_Monkey, v2Pos, 1, 0f, Enemy.SpawnEffectType.Instant, false, true, new float[] { 2f, v2Dir.X, v2Dir.Y });
            lxMankis.Add(xEnemy);
            
            Behaviours.MonkeyAI xAI = xEnemy.xBehaviour as Behaviours.MonkeyAI;
            // Monkeys are set passive with aggro 1000, home in the barrel arena, may use both
            // throw piles and get an extra pickup chance of 0.2.
            xAI.recHomeRectangle = new Rectangle(8174 + 4, 137 + 8, 281, 103);
            xAI.bPassiveMonkey = true;
            xAI.fAggroDistance = 1000f;
            xAI.lxPilesAvailable.Add(xPileLeft);
            xAI.lxPilesAvailable.Add(xPileRight);
            xAI.fExtraPickupChance = 0.2f;
            iMonkisSpawned++;
            
        }
        public override void Update()
        {
            if (bInMonkeyBarrelFight)
            {
                // Every 6th update adds two spears: one at x 8297 + 7 × i, y 262 and one at x 8190
                // + 5 × i, y 136. With i running from 0 to 6, this stops at counter 42 after 14
                // spears.
                if (iMonkeyBarrelSpearCounter > 0)
                {
                    iMonkeyBarrelSpearCounter++;
                    if (iMonkeyBarrelSpearCounter % 6 == 0)
                    {
                        int i = (iMonkeyBarrelSpearCounter / 6) - 1;
                        lxMonkeyBarrelSpears.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(297 + (7 * i) + 8000, 262f), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                        lxMonkeyBarrelSpears.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(190 + (5 * i) + 8000, 136f), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                        if (i >= 6)
                        {
                            iMonkeyBarrelSpearCounter = 0;
                        }
                    }
                }
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    iCounter++;
                    // Both piles shut off at 3 + DifficultySetting barrels in the arena and turn
                    // back on when the count drops. Example: at setting 1, four barrels disable
                    // both.
                    int iBarrelsInPlay = GetNumberOfActiveBarrels();
                    if (iBarrelsInPlay >= 3 + CAS.DifficultySetting)
                    {
                        xPileLeft.bActive = false;
                        xPileRight.bActive = false;
                    }
                    else
                    {
                        xPileLeft.bActive = true;
                        xPileRight.bActive = true;
                    }
                    // This uses integer division: 1 player allows 2 alive at once, 2 or 3 players
                    // allow 3, and 4 players allow 4. The total is 5 plus DifficultyModifier.
                    int iMaxForFight = 2 + CAS.NumberOfPlayers / 2;
                    int iTotal = 5 + CAS.DifficultyModifier;
                    if (lxMankis.Count < iMaxForFight && iMonkisSpawned < iTotal)
                    {
                        if (iCounter % 90 == 0)
                        {
                            // At counts 5 and 7 an Echo spawns at (8320, 151) instead. Since
                            // spawning needs the count below 5 + DifficultyModifier, these Echoes
                            // only appear when that modifier is at least 1 and at least 3
                            // respectively.
                            if(iMonkisSpawned == 5 || iMonkisSpawned == 7)
                            {
                                lxMankis.Add(Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.TimeTemple_Echo, new Vector2(8320f, 151f), 1, 0f, false, Enemy.SpawnEffectType.Instant));
                                iMonkisSpawned++;
                            }
                            else
                            {
                                Vector2 v2Pos = lv2PossibleSpawnLocations[CAS.RandomInLogic.Next(lv2PossibleSpawnLocations.Count)];
                                // Monkeys take the next ID from Enemy.iIDPool.
                                SpawnMonkeyHere(v2Pos, Enemy.iIDPool++);
                            }
                        }
                    }
                    for (int i = 0; i < lxMankis.Count; i++)
                    {
                        if (lxMankis[i].bDefeated)
                        {
                            // Stepping i back keeps the enemy that moved into this slot from being
                            // skipped.
                            lxMankis.RemoveAt(i--);
                        }
                    }
                    if (lxMankis.Count == 0 && iMonkisSpawned >= iTotal)
                    {
                        MonkeyBarrelEncounterWon();
                    }
                }
            }
        }
        public void MonkeyBarrelEncounterWon()
        {
            // Clearing the flag first stops Update from calling this again.
            bInMonkeyBarrelFight = false;
            Program.game.xLevelMaster.xCurrentLevel.byUsedEntryPoint = 6;
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Non-clients destroy every bouncing barrel in the level, not only those in the
                // arena.
                foreach (DynamicEnvironment xEnv in Program.game.xEntityMaster.dixDynamicEnvironment.Values)
                {
                    if (xEnv is MonkeyThrowThing_BouncingBarrel)
                    {
                        (xEnv as MonkeyThrowThing_BouncingBarrel).Destroy();
                    }
                }
            }
            Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID.TaiMing_Zone02_MonkeyIntro_Camera, 1);
            foreach (SortedAnimated xSpear in lxMonkeyBarrelSpears)
            {
                xSpear.xRenderComponent.AsAnimated().SwitchAnimation(2);
            }
            foreach (Collider xCollider in lcolMonkeyBarrelFightColliders)
            {
                Program.game.xCollisionMaster.UnregisterCollider(xCollider);
            }
            // A server forwards the victory as instruction 1.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(1);
            }
        }
        /// <summary>
        /// Guarded so a second start does not register the barriers twice. Entry point 3 is set
        /// here, and 6 on victory.
        /// </summary>
        public void StartMonkeyBarrelFight()
        {
            if (bInMonkeyBarrelFight)
            {
                return;
            }
            bInMonkeyBarrelFight = true;
            for (int i = 0; i < lcolMonkeyBarrelFightColliders.Count; i++)
            {
                Program.game.xCollisionMaster.RegisterStaticCollider(lcolMonkeyBarrelFightColliders[i]);
            }
            iMonkeyBarrelSpearCounter = 1;
            Program.game.xLevelMaster.xCurrentLevel.byUsedEntryPoint = 3;
        }
        /// <summary>
        /// 0 starts the fight and 1 ends it.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                StartMonkeyBarrelFight();
            }
            else if (byInstructionID == 1)
            {
                MonkeyBarrelEncounterWon();
            }
        }
    }
}
