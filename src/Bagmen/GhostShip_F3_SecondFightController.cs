/*
 * Runs a one-time wave fight: it spawns a fixed list of enemies a few at a time, keeps spawning
 * rolling eye enemies while the fight lasts, and opens the arena when the list is used up and
 * every tracked enemy is defeated. OnAdd builds the spear fences, the barricade colliders and the
 * spawn list. StartFight turns the barricades into blocking colliders and sets bInFight, which
 * drives Update. Only the server or a local game advances the wave and decides victory; clients
 * follow through instructions 0, 1 and 2 in OnInstruction, with 2 replaying each eye spawn from
 * the same seed.
 */
namespace Bagmen
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using SoG;
    using Behaviours;
    using System.Linq;    
    public class GhostShip_F3_SecondFightController : Bagman
    {                
        /// <summary>
        /// Set by StartFight and cleared by EncounterWon; Update does nothing while it is false.
        /// </summary>
        public bool bInFight;

        /// <summary>
        /// Enemies from the spawn list that are still alive. Only the non-client side fills and
        /// prunes it, and eye enemies are never added, so they do not hold up the win.
        /// </summary>
        public List<Enemy> lxEnemies = new List<Enemy>();
        /// <summary>
        /// Both the count of list entries used so far and the index of the next one in lenToSpawn.
        /// </summary>
        public int iEnemiesSpawned;
        /// <summary>
        /// Counts updates while the fight runs and is never reset, so the 90-update spawn rhythm
        /// continues across the whole fight.
        /// </summary>
        int iCounter;

        /// <summary>
        /// Area where wave enemies appear; most of them also use it as their home rectangle.
        /// </summary>
        Rectangle recFightBounds = new Rectangle(218, 153, 175, 117);
        /// <summary>
        /// The two barricades. They are outline colliders from OnAdd until StartFight registers
        /// them as blocking, and EncounterWon unregisters them.
        /// </summary>
        public List<Collider> lcolFightColliders = new List<Collider>();
        /// <summary>
        /// Fence effects; EncounterWon switches each of them to animation 2.
        /// </summary>
        public List<SortedAnimated> lxSpears = new List<SortedAnimated>();
        /// <summary>
        /// Spawn order, used from front to back. Its length scales with the player count.
        /// </summary>
        List<EnemyCodex.EnemyTypes> lenToSpawn = new List<EnemyCodex.EnemyTypes>();
        /// <summary>
        /// Becomes true on the first non-client update that finds no live enemies and stays true.
        /// It holds back spawning until then.
        /// </summary>
        public bool bReachedZero;

        public override void OnAdd()
        {            

            recFightBounds = new Rectangle(218, 153, 175, 117);

            // Seven fence pieces 7 units apart along y 283, at x 295, 302, and so on up to 337.
            for (int i = 0; i < 7; i++)
            {
                this.lxSpears.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(295 + (7 * i), 283),
                    SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence)));
            };

            // Five fence pieces down the column at x 459, at y 179, 184, and so on up to 199.
            for (int i = 0; i < 5; i++)
            {
                this.lxSpears.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(459, 179 + (5 * i)),
                    SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence)));
            };


            // Each barricade box is kept in lcolFightColliders so StartFight and EncounterWon can
            // find it later.
            BoxCollider colBarricade1 = new BoxCollider(276, 279, 98, 55);
            Program.game.xCollisionMaster.RegisterStaticCollider_Outline(colBarricade1);
            lcolFightColliders.Add(colBarricade1);

            BoxCollider colBarricade2 = new BoxCollider(453, 170, 80, 81);
            Program.game.xCollisionMaster.RegisterStaticCollider_Outline(colBarricade2);
            lcolFightColliders.Add(colBarricade2);

            // Fourteen entries are always added. Two more are added above 2 players and two more
            // above 3, so 1 to 2 players get 14 enemies, 3 players get 16 and 4 players get 18.
            lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Skeleton);

            if (CAS.NumberOfPlayers > 2)
                lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Hauntie);

            lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Hauntie);
            lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Hauntie);
            lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Skeleton);
            lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Wizard);
            
            if (CAS.NumberOfPlayers > 3)
                lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Skeleton);

            lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Hauntie);
            lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Skeleton);
            lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Hauntie);
            lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Hauntie);
            lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Wizard);
            
            if (CAS.NumberOfPlayers > 2)
                lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Wizard);

            lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Skeleton);
            
            if (CAS.NumberOfPlayers > 3)
                lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Hauntie);

            lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Hauntie);
            lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Skeleton);
            lenToSpawn.Add(EnemyCodex.EnemyTypes.GhostShip_Wizard);


            // Adds layer flag 11 to every registered static collider. SpawnEye puts each eye on
            // the layer-11 mask, so eyes share this layer with the room's static colliders.
            foreach (Collider xCollider in Program.game.xCollisionMaster.lxStaticColliders)
            {
                xCollider.ibitLayers = Utility.AddIntFlag(xCollider.ibitLayers, 11);
            }            
        }

        /// <summary>
        /// Becomes 1 once iEnemiesSpawned is above zero and is not set back to 0 here. Clients
        /// never call SpawnEnemy, so they stay at 0 and get their eyes from instruction 2.
        /// </summary>
        public int iEyeSpawnState;
        /// <summary>
        /// Counts updates between eye spawns and is reset to 0 after each one.
        /// </summary>
        public int iEyeSpawnCounter;

        public override void Update()
        {
            if (bInFight)
            {
                iCounter++;

                // The wave logic runs only when this side is not a client. This keeps spawning and
                // the victory decision in one place.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // Integer division: 1 or 2 players allow 3 enemies at once, and 3 or 4 players
                    // allow 4.
                    int iMaxEnemies = 3;
                    iMaxEnemies += CAS.NumberOfPlayers / 3;
                    int iTotalEnemies = lenToSpawn.Count;

                    if (lxEnemies.Count == 0)
                        bReachedZero = true;

                    // A new enemy appears at most once every 90 updates, and only while fewer than
                    // the cap are alive, the list still has entries and bReachedZero has been set.
                    if (lxEnemies.Count < iMaxEnemies && (iEnemiesSpawned < iTotalEnemies) && bReachedZero && iCounter % 90 == 0)
                    {
                        this.SpawnEnemy();
                    }

                    // Drops defeated enemies. RemoveAt(i--) moves the index back so the element
                    // that shifts into slot i is still checked.
                    for (int i = 0; i < lxEnemies.Count; i++)
                    {
                        if (lxEnemies[i].bDefeated)
                        {
                            lxEnemies.RemoveAt(i--);
                            continue;
                        }
                    }

                    // A win needs both an exhausted list and no live tracked enemies. EncounterWon
                    // clears bInFight, so this fires only once.
                    if (lxEnemies.Count == 0 && iEnemiesSpawned >= iTotalEnemies)
                    {
                        EncounterWon();
                    }
                }

                if (iEnemiesSpawned > 0)
                    iEyeSpawnState = 1;

                if(iEyeSpawnState > 0)
                {
                    iEyeSpawnCounter++;

                    // One eye every 150 updates once the state is active.
                    int iEyeSpawnDuration = 150;
                    if (iEyeSpawnCounter >= iEyeSpawnDuration)
                    {
                        iEyeSpawnCounter = 0;

                        // The spawn X is drawn from the band from x 225 to 440. The Y from this
                        // band is used only to derive the drop offset in SpawnEye, and the eye
                        // itself starts at y 173.
                        Vector2 v2Pos = Utility.RandomizePositionInsideRectangle(new Rectangle(225, 89, 215, 5), CAS.RandomInLogic);

                        // The seed and the new ID are chosen here and passed on, so the server and
                        // its clients build the same eye with the same random draws. Both values
                        // are below 2^24, so they survive the trip as floats.
                        int iSeed = CAS.RandomInLogic.Next(10000);                            
                        ushort iEnemyID = Enemy.iIDPool++;

                        SpawnEye(iEnemyID, v2Pos, iSeed);                        
                    }
                }
            }
        }

        public void SpawnEye(ushort iEnemyID, Vector2 v2Poso, int iSeed)
        {
            // Local generator from the shared seed. Every side that gets the same seed gets the
            // same target Y and speed factor.
            System.Random rand = new System.Random(iSeed);

            // Turns off the generic enemy broadcast for this one spawn. Clients create the eye
            // themselves from instruction 2 instead.
            ServerHelper.SendEnemyInstantiation = false;
            Enemy xEnemy = Program.game._EntityMaster_AddEnemy(iEnemyID, EnemyCodex.EnemyTypes.GhostShip_MiniEyeRollingExplodingVersion,
                    new Vector2(v2Poso.X, 173),
                    1, 0, Enemy.SpawnEffectType.Poof, false, false);
            ServerHelper.SendEnemyInstantiation = true;

            MiniEyeRollingAI xAI = (xEnemy.xBehaviour as MiniEyeRollingAI);
            // The target Y is 172 plus 0 to 39. The second argument is 173 minus the drawn Y plus
            // 15, so a drawn Y of 90 gives 98. The last argument falls between 0.5 and 1.5.
            xAI.SpawningFromWall(new Vector2(v2Poso.X, 172 + rand.Next(40)), xEnemy.xTransform.v2Pos.Y - v2Poso.Y + 15, 0.5f + 1f * (float)rand.NextDouble());
            // Takes up to 10 frames of client delay off the 300-frame countdown. A delay of 4
            // gives 296, and a delay of 25 is capped, giving 290.
            xAI.iStartCountDownIn = 300 - Math.Min(10, CAS.ClientDelayInFrames); 
            xEnemy.xBehaviour.recHomeRectangle = new Rectangle(185, 149, 270, 130);
            xEnemy.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(11));

            // Only the server forwards the spawn. The values passed here are read back by
            // OnInstruction case 2.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(2, iEnemyID, v2Poso.X, v2Poso.Y, iSeed);
            }
        }

        public void SpawnEnemy()
        {
            // The caller checks iEnemiesSpawned against the list length first; calling this
            // directly after the list is used up would index past its end.
            EnemyCodex.EnemyTypes enType = this.lenToSpawn[this.iEnemiesSpawned];
            this.iEnemiesSpawned++;

            if (enType == EnemyCodex.EnemyTypes.GhostShip_Skeleton)
            {
                SkeletonAI xAI = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GhostShip_Skeleton,
                Utility.RandomizePositionInsideRectangle(recFightBounds, CAS.RandomInLogic),
                1, 0,
                false, Enemy.SpawnEffectType.Poof,
                new float[] { 0 })
                .xBehaviour as SkeletonAI;
                xAI.fAggroDistance = 1000;
                this.lxEnemies.Add(xAI.xOwner);   
            }
            else if (enType == EnemyCodex.EnemyTypes.GhostShip_Wizard)
            {
                // Wizards appear without the poof effect and get a wider fixed home rectangle
                // instead of recFightBounds.
                WizardAI xAI = Program.game._EntityMaster_AddEnemy(
                    EnemyCodex.EnemyTypes.GhostShip_Wizard,
                    Utility.RandomizePositionInsideRectangle(recFightBounds, CAS.RandomInLogic),
                1, 0, false, Enemy.SpawnEffectType.None, new float[] { 0 }).xBehaviour as WizardAI;
                xAI.xOwner.xBehaviour.recHomeRectangle = new Rectangle(185, 149, 270, 130);
                xAI.fAggroDistance = 1000;

                this.lxEnemies.Add(xAI.xOwner);
            }
            else
            {
                // The extra parameter is 0 for a Hauntie and 1 for any other type reaching this
                // branch.
                Enemy enSpawned = Program.game._EntityMaster_AddEnemy(enType, Utility.RandomizePositionInsideRectangle(recFightBounds, CAS.RandomInLogic),
                    1, 0, false, Enemy.SpawnEffectType.Poof, new float[] { enType == EnemyCodex.EnemyTypes.GhostShip_Hauntie ? 0 : 1 });
                enSpawned.xBehaviour.recHomeRectangle = recFightBounds;
                this.lxEnemies.Add(enSpawned);

                if (enType == EnemyCodex.EnemyTypes.GhostShip_Hauntie)
                {
                    HauntieAI xAI = enSpawned.xBehaviour as HauntieAI;
                    xAI.fAggroDistance = 1000;
                }
                else if (enType == EnemyCodex.EnemyTypes.GhostShip_Crabby)
                {
                    CrabbyAI xAI = enSpawned.xBehaviour as CrabbyAI;
                    xAI.fAggroDistance = 1000;
                }
            }
        }

        public void EncounterWon()
        {
            bInFight = false;

            // Setting the flag makes any later StartFight return at once, so the fight cannot
            // start again.
            CAS.Flags.Add(FlagCodex.FlagID.GhostShip_F3_E9_FightEncounterWon);

            // Open the fences and remove the barricades so the arena can be left.
            foreach (var spear in lxSpears)
            {
                spear.xRenderComponent.AsAnimated().SwitchAnimation(2);
            }

            foreach (var collider in lcolFightColliders)
            {
                Program.game.xCollisionMaster.UnregisterCollider(collider);
            }

            // Remaining eye enemies are marked for removal, since they are not counted in
            // lxEnemies.
            foreach (Enemy xEnemy in Program.game.dixEnemyList.Values)
            {
                if (xEnemy.enType == EnemyCodex.EnemyTypes.GhostShip_MiniEyeRollingExplodingVersion)
                    xEnemy.bToBeDestroyed = true;
            }

            // The server tells clients to run this same method through instruction 1. On clients
            // this method runs only from that instruction.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(1);
            }
        }

        public void StartFight()
        {
            // Refuses to start once the encounter has been won or while a fight is already
            // running. This makes repeated triggers harmless.
            if (CAS.Flags.Contains(FlagCodex.FlagID.GhostShip_F3_E9_FightEncounterWon))
                return;

            if (bInFight)
                return;

            bInFight = true;

            // Registers the barricades as blocking static colliders for the length of the fight.
            for (int i = 0; i < lcolFightColliders.Count; i++)
            {
                Program.game.xCollisionMaster.RegisterStaticCollider(lcolFightColliders[i]);
            }
        }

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
            else if (byInstructionID == 2)
            {
                // Rebuilds the server's eye from its ID, position and seed, in the order SpawnEye
                // sent them.
                SpawnEye((ushort)afParams[0], new Vector2(afParams[1], afParams[2]), (int)afParams[3]);
            }
        }
    }
}
