/*
 * Keeps a home area stocked with randomly chosen enemies and runs only where the network role is
 * not Client. Each Update advances a counter and rebuilds the active list from the game's enemy
 * list inside recHomeRectangle. When the counter reaches the interval for the current party size,
 * it sizes a batch from the weighted count of living enemies. The batch is then released one
 * SpawnEnemy call at a time, every iSpawnBatchDelay counter ticks. SpawnEnemy gets a type from
 * GetRandomEnemy, which draws from the weighted chance pairs and respects per-type caps. It then
 * places the enemy at a random free point in a spawn rectangle or at special points for monkeys
 * and crabs. Every per-party array is indexed by player count minus one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Behaviours;

namespace SoG
{
    public class EnemySpawner : global::Bagmen.Bagman
    {
        /// <summary>
        /// While false, Update returns at once; instructions 0 and 1 switch it.
        /// </summary>
        public bool bActive = true;

        /// <summary>
        /// Monkeys spawn only at one of these points, picked at random, never inside a spawn
        /// rectangle, so the list must be non-empty whenever monkeys can be drawn.
        /// </summary>
        public List<Vector2> lv2MonkeySpawnPoints = new List<Vector2>();
        /// <summary>
        /// Optional; when empty, crabs always use the random rectangle position.
        /// </summary>
        public List<Vector2> lv2CrabbySpawnPoints = new List<Vector2>();

        /// <summary>
        /// Index 0 to 3 stands for a party of 1 to 4 players, so Update expects between one and
        /// four players.
        /// </summary>
        public int[] iSpawnInterval = new int[4];
        public int[] iMaxEnemies = new int[4];

        /// <summary>
        /// Caps per type, checked against lxActiveEnemies in GetRandomEnemy; types without an entry
        /// are uncapped.
        /// </summary>
        public Dictionary<EnemyCodex.EnemyTypes, int> deniMaxOfType = new Dictionary<EnemyCodex.EnemyTypes, int>();
        
        /// <summary>
        /// Update increments it and compares it to the interval; SpawnEnemy calls happen only when
        /// it is a multiple of iSpawnBatchDelay.
        /// </summary>
        public int iCounter;

        public bool bSpawnEnemiesAsPassive;

        private List<EnemyChancePair> lxEnemyChancePairs = new List<EnemyChancePair>();
        /// <summary>
        /// Sum of every pair's chance and the exclusive upper bound of the random draw in
        /// GetRandomEnemy.
        /// </summary>
        private int iTotalChance;

        /// <summary>
        /// Set in the constructor from the network role at construction time; when true, Update
        /// does no work at all.
        /// </summary>
        public bool bOnClient;

        /// <summary>
        /// When true, Update does not rebuild lxActiveEnemies from the home rectangle, so the list
        /// holds only what this spawner added or attached.
        /// </summary>
        public bool bDoNotOrphan;
        /// <summary>
        /// Enemies still to spawn in the current batch; a new batch is sized only once this drops
        /// to zero or below.
        /// </summary>
        public int iSpawnBatch;
        public int iSpawnBatchDelay = 25;

        /// <summary>
        /// When true, the counter is reset after each cycle to a head start that grows with
        /// iCyclesPassed.
        /// </summary>
        public bool bAutoAccelerateSpawnRate = true;
        public bool bRespawnEnabled = true;
        /// <summary>
        /// Set once the active list is empty and never cleared by this class; after that the
        /// counter keeps running.
        /// </summary>
        public bool bReachedZero;

        /// <summary>
        /// Lets the counter run before the area first empties; it is decremented on each non-monkey
        /// spawn.
        /// </summary>
        public int iInitAdds;
        /// <summary>
        /// Capped at 14 in Update, and raises the share of the cap that a batch may fill.
        /// </summary>
        public int iCyclesPassed;

        /// <summary>
        /// Every type ever given a chance, duplicates included; Update uses it to adopt matching
        /// enemies in the home area.
        /// </summary>
        private List<EnemyCodex.EnemyTypes> lenSpawnedTypes = new List<EnemyCodex.EnemyTypes>();
        /// <summary>
        /// Collider layer bits given to spawned and attached enemies.
        /// </summary>
        private int ibitLayer;

        private float fVirtualHeight;

        public List<EnemySpawner> lxLinkedSpawners = new List<EnemySpawner>();

        public List<Enemy> lxActiveEnemies = new List<Enemy>();

        public List<Rectangle> lrecSpawnRectangles = new List<Rectangle>();
        /// <summary>
        /// While Empty, the active list is not rebuilt. It also bounds statue revival, picks the
        /// crab lane, aims new monkeys and is given to spawned behaviours as their home.
        /// </summary>
        public Rectangle recHomeRectangle = Rectangle.Empty;

        public class EnemyChancePair
        {
            public int iChance;
            public EnemyCodex.EnemyTypes enType;

            public EnemyChancePair(int iChance, EnemyCodex.EnemyTypes enType)
            {
                this.iChance = iChance;
                this.enType = enType;
            }
        }

        /// <summary>
        /// All four party sizes start with the same interval; the caps are changed below.
        /// </summary>
        public EnemySpawner(Rectangle recSpawnRectangle, int iMaxEnemies, int iSpawnInterval, int ibitLayer, float fVirtualHeight, params EnemyChancePair[] axParams)
        {
            lrecSpawnRectangles.Add(recSpawnRectangle);
            this.iMaxEnemies[0] = this.iMaxEnemies[1] = this.iMaxEnemies[2] = this.iMaxEnemies[3] = iMaxEnemies;
            this.iSpawnInterval[0] = this.iSpawnInterval[1] = this.iSpawnInterval[2] = this.iSpawnInterval[3] = iSpawnInterval;
            this.ibitLayer = ibitLayer;
            this.fVirtualHeight = fVirtualHeight;

            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                bOnClient = true;
            }

            for (int i = 0; i < axParams.Length; i++)
            {
                AddEnemyChancePair(axParams[i].iChance, axParams[i].enType);
            }

            // The caps for larger parties are raised by one per extra player, so iMaxEnemies 4
            // gives {4, 5, 6, 7}; SetMaxEnemies replaces them afterwards.
            this.iMaxEnemies[1] = this.iMaxEnemies[0] + 1;
            this.iMaxEnemies[2] = this.iMaxEnemies[0] + 2;
            this.iMaxEnemies[3] = this.iMaxEnemies[0] + 3;
        }

        //instead of messing with indexes a-la "SetMaxEnemies(x, x, y, z)"; go for "SetMaxEnemies(inPartyOf1 => x, inPartyOf2 => x, inPartyOf3 => y, inPartyOf4 => z)"
        public void SetMaxEnemies(int i1P, int i2P, int i3P, int i4P)
        {
            iMaxEnemies[0] = i1P;
            iMaxEnemies[1] = i2P;
            iMaxEnemies[2] = i3P;
            iMaxEnemies[3] = i4P;
        }

        public void SetStandardMultiplayerSpawnTimeDeviation()
        {
            // Shortens the interval for larger parties, truncating to int; a base of 100 gives
            // {100, 80, 60, 40}.
            iSpawnInterval[1] = (int)(iSpawnInterval[0] * 0.8f);
            iSpawnInterval[2] = (int)(iSpawnInterval[0] * 0.6f);
            iSpawnInterval[3] = (int)(iSpawnInterval[0] * 0.4f);
        }

        public void SetMultiplayerSpawnTimeDeviation(int i1P, int i2P, int i3P, int i4P)
        {
            iSpawnInterval[0] = i1P;
            iSpawnInterval[1] = i2P;
            iSpawnInterval[2] = i3P;
            iSpawnInterval[3] = i4P;
        }

        /// <summary>
        /// Adding the same type twice gives it the combined chance in the draw, and a chance of 0
        /// can never be drawn.
        /// </summary>
        public void AddEnemyChancePair(int iChance, EnemyCodex.EnemyTypes enType)
        {
            lenSpawnedTypes.Add(enType);
            lxEnemyChancePairs.Add(new EnemyChancePair(iChance, enType));
            iTotalChance += iChance;
        }

        /// <summary>
        /// Takes in an enemy created elsewhere so it counts toward this spawner's limits and
        /// weights.
        /// </summary>
        public void AttachEnemy(Enemy xEnemy)
        {
            lxActiveEnemies.Add(xEnemy);
            // The skeleton moves its sword entity's collider, not its own; wizards, haunties and
            // ghosties keep their colliders unchanged.
            xEnemy.xRenderComponent.fVirtualHeight = fVirtualHeight;

            //some edgecases
            if (xEnemy.enType == EnemyCodex.EnemyTypes.GhostShip_Skeleton)
            {
                (xEnemy.xBehaviour as SkeletonAI).xSwordSlaveEntity.xCollisionComponent.ChangeColliderLayer(ibitLayer);
            }
            else if (xEnemy.enType == EnemyCodex.EnemyTypes.GhostShip_Wizard ||
                xEnemy.enType == EnemyCodex.EnemyTypes.GhostShip_Hauntie)
            {
                return;
            }
            else if (xEnemy.enType == EnemyCodex.EnemyTypes.Ghosty)
            {
                return;
            }
            else
            {
                xEnemy.xCollisionComponent.ChangeColliderLayer(ibitLayer);
            }
        }

        public int GetAmountOfType(EnemyCodex.EnemyTypes enType)
        {
            int iCount = 0;

            foreach (Enemy xEnemy in lxActiveEnemies)
                if (xEnemy.enType == enType) iCount++;

            return iCount;
        }

        public EnemyCodex.EnemyTypes GetRandomEnemy()
        {
            // Draws from [0, iTotalChance) and walks the running sum of chances. With A=30 and
            // B=70, a draw of 45 fails A (45 < 30 is false), the sum becomes 30, and B takes it
            // (45 < 100).
            int iSelectEnemy = Program.GetTheGame().randomInLogic.Next(iTotalChance);
            int iRunSum = 0;

            for (int i = 0; i < lxEnemyChancePairs.Count; i++)
            {
                bool bMaxCheckPassed = true;

                if (deniMaxOfType.ContainsKey(lxEnemyChancePairs[i].enType))
                {
                    // A capped type is skipped, but its chance is still added to the running sum.
                    // A draw in its band therefore goes to the next type, or to Null if no later
                    // type accepts it.
                    if (GetAmountOfType(lxEnemyChancePairs[i].enType) >= deniMaxOfType[lxEnemyChancePairs[i].enType]) bMaxCheckPassed = false;
                }

                if (bMaxCheckPassed && iSelectEnemy < lxEnemyChancePairs[i].iChance + iRunSum)
                {
                    return lxEnemyChancePairs[i].enType;
                }
                else
                {
                    iRunSum += lxEnemyChancePairs[i].iChance;
                }
            }

            return EnemyCodex.EnemyTypes.Null;
        }

        public void AddSpawnRectangle(Rectangle rec)
        {
            lrecSpawnRectangles.Add(rec);
        }

        public void SpawnEnemy()
        {
            // A 5% chance, and only when the elite difficulty flag is active.
            float fChanceToSpawnElite = 0.05f;

            EnemyCodex.EnemyTypes enType = GetRandomEnemy();

            // Nothing spawns, yet Update still counts this call against the batch.
            if (enType == EnemyCodex.EnemyTypes.Null)
                return;

            // Statues are revived instead of created: the first defeated statue in the home
            // rectangle whose action is Dead is revived and re-added. If none is found, the draw
            // is repeated until it gives a different type.
            if (enType == EnemyCodex.EnemyTypes.TimeTemple_Statue) //in case of statue, do not respawn, but use the remains of existing ones 
            {
                List<Enemy> xAvailableStatues = new List<Enemy>();

                foreach (Enemy xEnemy in Program.game.dixEnemyList.Values)
                {
                    if (xEnemy.enType == enType && xEnemy.bDefeated) xAvailableStatues.Add(xEnemy);
                }

                foreach (Enemy xEnemy in xAvailableStatues)
                {
                    if (recHomeRectangle.Contains(Utility.Vector2ToPoint(xEnemy.xTransform.v2Pos))) //why would you look at statues outside of your own home?
                    {
                        if ((xEnemy.xBehaviour as BasicStatueAI).enCurrentAction == BasicStatueAI.Action.Dead)
                        {
                            ((xEnemy.xBehaviour as BasicStatueAI)).Revive();
                            xEnemy.xBehaviour.bPacified = bSpawnEnemiesAsPassive;
                            lxActiveEnemies.Add(xEnemy);
                            return;
                        }
                    }
                }

                while (enType == EnemyCodex.EnemyTypes.TimeTemple_Statue)
                {
                    enType = GetRandomEnemy(); //if we don't find a match, try again.
                } 
            }

            if (enType == EnemyCodex.EnemyTypes.TimeTemple_Echo)
            {
                // An elite echo already in the active list sets the elite chance to zero for this
                // spawn.
                foreach (Enemy xEnemy in lxActiveEnemies)
                {
                    if (xEnemy.enType == EnemyCodex.EnemyTypes.TimeTemple_Echo && xEnemy.xBehaviour.bIsElite)
                        fChanceToSpawnElite = 0; //if an elite echo is already around, don't spawn another.
                }
            }

            // Up to 20 random points in one rectangle, chosen once, are tried. A point whose
            // radius-15 circle hits static colliders on layer bit 1 costs one attempt, and if all
            // attempts fail nothing is spawned.
            int iMaxAttemptsToSpawnEnemy = 20;

            Rectangle rec = lrecSpawnRectangles[Program.GetTheGame().randomInLogic.Next(lrecSpawnRectangles.Count)];

            while (iMaxAttemptsToSpawnEnemy > 0)
            {
                Vector2 v2Pos = new Vector2(Program.GetTheGame().randomInLogic.Next(rec.Width) + rec.X, Program.GetTheGame().randomInLogic.Next(rec.Height) + rec.Y);

                if (Program.GetTheGame()._CollisionMaster_CheckVsStatic(v2Pos, 15f, 0b_0001)) { iMaxAttemptsToSpawnEnemy--; continue; }

                bool bMakeElite = Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.Global_DifficultyElite) && fChanceToSpawnElite > CAS.RandomInLogic.NextDouble();

                // For enum values 45 to 50, the random elite roll is dropped; a season type here
                // becomes elite only while the first playfield render pass matches its season.
                if ((int)enType >= 45 && (int)enType <= 50)
                {
                    bMakeElite = false;

                    if (enType == EnemyCodex.EnemyTypes.SeasonKnight_Summer || enType == EnemyCodex.EnemyTypes.SeasonMage_Summer)
                    {
                        if (RenderMaster.enPlayfieldPassOne == RenderMaster.PlayfieldRenderPass.Season_Summer) bMakeElite = true;
                    }

                    if (enType == EnemyCodex.EnemyTypes.SeasonKnight_Autumn || enType == EnemyCodex.EnemyTypes.SeasonMage_Autumn)
                    {
                        if (RenderMaster.enPlayfieldPassOne == RenderMaster.PlayfieldRenderPass.Season_Fall) bMakeElite = true;
                    }

                    if (enType == EnemyCodex.EnemyTypes.SeasonKnight_Winter || enType == EnemyCodex.EnemyTypes.SeasonMage_Winter)
                    {
                        if (RenderMaster.enPlayfieldPassOne == RenderMaster.PlayfieldRenderPass.Season_Winter) bMakeElite = true;
                    }
                }

                Enemy xAdd = null;

                // Monkeys use a spawn point instead of v2Pos and take the next ID from the pool.
                // This path returns before the post-addition setup, the fade-in and the iInitAdds
                // decrement, because SpawnMonkeyHere adds the monkey to the active list itself.
                if (enType == EnemyCodex.EnemyTypes.TimeTemple_Monkey)
                {
                    Vector2 v2MonkeyPos = lv2MonkeySpawnPoints[CAS.RandomInLogic.Next(lv2MonkeySpawnPoints.Count)];
                    SpawnMonkeyHere(v2MonkeyPos, bMakeElite, Enemy.iIDPool++);
                    return;
                }
                else if (enType == EnemyCodex.EnemyTypes.GhostShip_Crabby)
                {
                    // When crab points exist, half the crabs spawn at one of them, with lane 3
                    // right of the home centre and lane 1 otherwise; the rest use v2Pos.
                    if (lv2CrabbySpawnPoints.Count > 0 && CAS.RandomInLogic.Next(2) == 0)
                    {
                        Vector2 v2CrabbyPos = lv2CrabbySpawnPoints[CAS.RandomInLogic.Next(lv2CrabbySpawnPoints.Count)];
                        
                        int iCornerLane = (v2CrabbyPos.X > recHomeRectangle.Center.X) ? 3 : 1;

                        xAdd = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GhostShip_Crabby, v2CrabbyPos, ibitLayer, fVirtualHeight, bMakeElite, Enemy.SpawnEffectType.None, 0, iCornerLane);
                    }
                    else
                    {
                        xAdd = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GhostShip_Crabby, v2Pos, ibitLayer, fVirtualHeight, bMakeElite, Enemy.SpawnEffectType.None, 1f);
                    }
                }
                else if (enType == EnemyCodex.EnemyTypes.GhostShip_Skeleton || 
                         enType == EnemyCodex.EnemyTypes.GhostShip_Wizard || 
                         enType == EnemyCodex.EnemyTypes.Ghosty || 
                         enType == EnemyCodex.EnemyTypes.GhostShip_Hauntie ||
                         enType == EnemyCodex.EnemyTypes.GhostShip_LivingSkull) //Statues cannot be spawned in regularly because of new spawning behaviour ("won't respawn over existing statue remains"); creation is handled above.
                {
                    xAdd = Program.game._EntityMaster_AddEnemy(enType, v2Pos, ibitLayer, fVirtualHeight, bMakeElite, Enemy.SpawnEffectType.None, 0f);
                }

                // Every type not handled above uses the shorter AddEnemy overload.
                if (xAdd == null)
                {
                    xAdd = Program.GetTheGame()._EntityMaster_AddEnemy(enType, v2Pos, ibitLayer, fVirtualHeight, bMakeElite);
                }
                // All branches currently make the same two assignments.
                switch (xAdd.enType) //Post-Addition
                {
                    case EnemyCodex.EnemyTypes.GhostShip_Skeleton:
                        {
                            xAdd.xBehaviour.recHomeRectangle = recHomeRectangle;
                            xAdd.xBehaviour.bPacified = bSpawnEnemiesAsPassive;
                        }
                        break;
                    case EnemyCodex.EnemyTypes.GhostShip_Hauntie:
                        {
                            xAdd.xBehaviour.recHomeRectangle = recHomeRectangle;
                            xAdd.xBehaviour.bPacified = bSpawnEnemiesAsPassive;
                        }
                        break;

                    default:
                        {
                            xAdd.xBehaviour.recHomeRectangle = recHomeRectangle;
                            xAdd.xBehaviour.bPacified = bSpawnEnemiesAsPassive;
                        }
                        break;
                }

                Bagmen.SeasonChangeBagman xSeasonChanger = Program.game._EntityMaster_GetBagmanOfType<Bagmen.SeasonChangeBagman>();
                // Registers the new enemy with the season changer, if one exists.
                if (xSeasonChanger != null) xSeasonChanger.AddAffectedEntity(xAdd);
                
                lxActiveEnemies.Add(xAdd);

                // A 40-frame fade-in is added only when the type allows fading and a spawn effect
                // is set.
                if (!xAdd.xEnemyDescription.bNoFadeIn && xAdd.enSpawnEffect != Enemy.SpawnEffectType.None) Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xAdd.xRenderComponent, 40, 1, 0, 0), true);

                iInitAdds--;
                return;
            }
        }

        /// <summary>
        /// Aims the monkey at the home rectangle's centre by passing the normalised direction to
        /// AddEnemy, then points its AI at the same home rectangle.
        /// </summary>
        public void SpawnMonkeyHere(Vector2 v2Pos, bool bElite, ushort iID)
        {
            Vector2 v2Dif = new Vector2(1f, 0f);
            v2Dif = Utility.Normalize(Utility.PointToVector2(recHomeRectangle.Center) - v2Pos);

            Enemy xAdd = Program.game._EntityMaster_AddEnemy(iID, EnemyCodex.EnemyTypes.TimeTemple_Monkey, v2Pos, ibitLayer, fVirtualHeight, Enemy.SpawnEffectType.None, bElite, true, 2f, v2Dif.X, v2Dif.Y);

            lxActiveEnemies.Add(xAdd);

            MonkeyAI xAI = xAdd.xBehaviour as MonkeyAI;
            xAI.recHomeRectangle = recHomeRectangle;
        }

        public override void Update()
        {
            // The client role, inactivity and a running cutscene each stop the spawner for this
            // tick.
            if (bOnClient) return;
            if (!bActive) return;

            if (Program.game.xCutsceneMaster.bInCutscene) return;

            // Player count, used minus one as the index into every per-party array.
            int iInPartyOf = Program.GetTheGame().dixPlayers.Count;

            #region Respawn
            // Uses the list count from before the rebuild below, and counts only after the area
            // has emptied once or while initial adds are pending.
            if (bRespawnEnabled && lxActiveEnemies.Count < iMaxEnemies[iInPartyOf - 1])
            {
                if (bReachedZero || iInitAdds > 0) iCounter++;
            }
            #endregion

            #region Feed Actives
            if (recHomeRectangle != Rectangle.Empty && !bDoNotOrphan)
            {
                // Rebuilt from scratch every tick, so any living enemy of a spawned type inside
                // the home rectangle counts, whoever created it.
                lxActiveEnemies.Clear();
                foreach (Enemy xEnemy in Program.game.dixEnemyList.Values)
                    if (!xEnemy.bDefeated && recHomeRectangle.Contains(Utility.Vector2ToPoint(xEnemy.xTransform.v2Pos)) && lenSpawnedTypes.Contains(xEnemy.enType)) lxActiveEnemies.Add(xEnemy);
            }
            #endregion

            if (lxActiveEnemies.Count == 0) bReachedZero = true;

            #region Spawn Management
            // A new cycle starts only when the interval has been reached and no batch is in
            // progress.
            if (iCounter >= iSpawnInterval[iInPartyOf - 1] && iSpawnBatch <= 0) //next up to spawn
            {
                int iLocalMaxEnemies = iMaxEnemies[iInPartyOf - 1];

                // Weighted count of living enemies: the small types count 0.5, statues 1.5, and
                // halloweeds, boars and echoes 2. Elites count 1.5 times as much but at least 1,
                // so an elite slime counts 1, not 0.75.
                float fActiveWeight = 0;
                foreach (Enemy xEnemy in lxActiveEnemies)
                {
                    float fWeight = 1f;
                    if (xEnemy.enType == EnemyCodex.EnemyTypes.GreenSlime ||
                        xEnemy.enType == EnemyCodex.EnemyTypes.BlueSlime ||
                        xEnemy.enType == EnemyCodex.EnemyTypes.MtBloom_Shroom ||
                        xEnemy.enType == EnemyCodex.EnemyTypes.Pumpkin)
                    {
                        fWeight = 1f / 2f;
                    }
                    else if (xEnemy.enType == EnemyCodex.EnemyTypes.TimeTemple_Statue)
                    {
                        fWeight = 1.5f;
                    }
                    else if (xEnemy.enType == EnemyCodex.EnemyTypes.Halloweed ||
                        xEnemy.enType == EnemyCodex.EnemyTypes.Boar ||
                        xEnemy.enType == EnemyCodex.EnemyTypes.TimeTemple_Echo)
                    {
                        fWeight = 2f;
                    }

                    if (xEnemy.xBehaviour.bIsElite)
                    {
                        fWeight *= 1.5f;

                        if (fWeight < 1f)
                            fWeight = 1f;
                    }

                    fActiveWeight += fWeight;
                }

                if (fActiveWeight < iLocalMaxEnemies)
                {
                    // With a cap of 8 and no cycles passed, iInterval = 2, the fill share is 0.35,
                    // iHighestWish = 2 and the batch is 2. After 14 cycles the fill share is 0.35
                    // + 0.4 × 14/18 ≈ 0.661, so iHighestWish = 5 and the batch is 2 plus Next(4),
                    // giving 2 to 5.
                    int iInterval = (int)(iLocalMaxEnemies * 0.25f);
                    float fPercentageToFill = Math.Min(0.35f + (0.4f * (iCyclesPassed / 18f)), 0.75f);
                    int iHighestWish = (int)(iLocalMaxEnemies * fPercentageToFill);
                    int iRange = iHighestWish - iInterval;

                    int iThisBatch = Math.Max(iInterval, 1);
                    if (iRange > 0) iThisBatch = Program.GetTheGame().randomInLogic.Next(iRange + 1) + iThisBatch;

                    // The batch is trimmed to the room left but never below 1; a weight of 7.5
                    // against a cap of 8 still gives 1.
                    if (fActiveWeight + iThisBatch > iMaxEnemies[iInPartyOf - 1])
                    {
                        iThisBatch = (int)Math.Max(iMaxEnemies[iInPartyOf - 1] - fActiveWeight, 1);
                    }

                    iSpawnBatch = iThisBatch;
                }

                if (iCyclesPassed < 14) iCyclesPassed++;

                // Integer division comes first, so an interval of 300 after 3 cycles gives 300 /
                // 16 × 3 = 54. When acceleration is off, the counter is not reset and stays at or
                // above the interval.
                if (bAutoAccelerateSpawnRate) iCounter = iSpawnInterval[iInPartyOf - 1] / 16 * iCyclesPassed;
            }

            // If the counter stops advancing on a multiple of the delay, one enemy spawns every
            // Update until the batch is empty; on any other value, none spawn.
            if (iSpawnBatch > 0 && iCounter % iSpawnBatchDelay == 0) 
            {
                SpawnEnemy();
                iSpawnBatch--;
            }
            #endregion

            #region Purge Defeated Enemies from List
            for(int i = 0; i < lxActiveEnemies.Count; i++)
            {
                if (lxActiveEnemies[i].bToBeDestroyed || lxActiveEnemies[i].bDefeated)
                {
                    // Decrementing i after RemoveAt keeps the loop from skipping the element that
                    // moves into the freed slot.
                    lxActiveEnemies.RemoveAt(i--);
                    if (lxActiveEnemies.Count == 0)
                        bReachedZero = true;
                }
            }
            #endregion
        }

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            // 0 - stop spawning
            // 1 - start spawning
            // 2 - set passive true
            // 3 - set passive false

            if (byInstructionID == 0)
            {
                // The server forwards instructions 0 and 1 to every remote player so their
                // spawners mirror the flag. Instructions 2 and 3 only change local state, and any
                // other ID is ignored.
                bActive = false;
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    SendNetworkInstruction(0);
                }
            }
            else if (byInstructionID == 1)
            {
                bActive = true;
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    SendNetworkInstruction(1);
                }
            }
            else if (byInstructionID == 2)
            {
                bSpawnEnemiesAsPassive = true;
            }
            else if (byInstructionID == 3)
            {
                bSpawnEnemiesAsPassive = false;
            }
        }
    }
}
