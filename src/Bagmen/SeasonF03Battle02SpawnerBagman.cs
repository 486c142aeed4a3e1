/*
 * Runs a wave battle that fences in an arena and feeds enemies in from a fixed list until the list
 * is used up and the arena is cleared. The constructor builds a list of season-relative aliases
 * sized by player count. AddSpawn turns an alias into a concrete seasonal enemy type, plays a
 * spawn effect and queues the spawn with a delay. Update, on non-client roles only, counts queued
 * spawns down, creates the enemies, tops up the living count under a difficulty-scaled cap, and
 * calls Finish once everything is spawned and gone. OnInstruction handles numbered instructions
 * that start the trap (0), end it (1), replay spawn effects (2), and raise (3) or lower (4) the
 * fence; the fence animation in Update runs on every role.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bagmen
{
    public class SeasonF03Battle02SpawnerBagman : Bagman
    {
        /// <summary>
        /// Fills lenSpawnList with one alias per enemy from a repeating ten-step pattern: four
        /// on-season knights, two on-season mages, two OffSeasonKnight01 and one of each off-season
        /// mage. With one player it makes 24 entries, which is two full cycles plus knight,
        /// OffSeasonKnight01, mage and knight.
        /// </summary>
        public SeasonF03Battle02SpawnerBagman()
        {
            // Each player adds ten enemies, and this always replaces the field's initial value of
            // 20.
            this.iEnemiesToSpawn = 14 + SoG.CAS.NumberOfPlayers * 10;
            for (int i = 0; i < iEnemiesToSpawn; i++)
            {
                // i % 10 picks the slot in the pattern, and each branch ends with continue, so
                // exactly one alias is added per index.
                if (i % 10 == 0)
                {
                    lenSpawnList.Add(EnemyAliases.OnSeasonKnight);
                    continue;
                }
                if (i % 10 == 1)
                {
                    lenSpawnList.Add(EnemyAliases.OffSeasonKnight01);
                    continue;
                }
                if (i % 10 == 2)
                {
                    lenSpawnList.Add(EnemyAliases.OnSeasonMage);
                    continue;
                }
                if (i % 10 == 3)
                {
                    lenSpawnList.Add(EnemyAliases.OnSeasonKnight);
                    continue;
                }
                if (i % 10 == 4)
                {
                    lenSpawnList.Add(EnemyAliases.OffSeasonMage02);
                    continue;
                }
                if (i % 10 == 5)
                {
                    lenSpawnList.Add(EnemyAliases.OffSeasonMage01);
                    continue;
                }
                if (i % 10 == 6)
                {
                    lenSpawnList.Add(EnemyAliases.OnSeasonKnight);
                    continue;
                }
                if (i % 10 == 7)
                {
                    lenSpawnList.Add(EnemyAliases.OffSeasonKnight01);
                    continue;
                }
                if (i % 10 == 8)
                {
                    lenSpawnList.Add(EnemyAliases.OnSeasonMage);
                    continue;
                }
                if (i % 10 == 9)
                {
                    lenSpawnList.Add(EnemyAliases.OnSeasonKnight);
                }
            }
        }

        /// <summary>
        /// Resolves an alias against the current season. OnSeason gives the same season, 01 gives
        /// the next one in the cycle summer, autumn, winter, and 02 gives the one after that; in
        /// fall, for example, OffSeasonKnight01 becomes a winter knight. The spawn is then queued
        /// with a 40-tick countdown that Update decrements.
        /// </summary>
        public void AddSpawn(EnemyAliases enAlias, Vector2 v2Pos)
        {
            SoG.EnemyCodex.EnemyTypes enEnType;
            if (SoG.RenderMaster.enPlayfieldPassOne == SoG.RenderMaster.PlayfieldRenderPass.Season_Summer)
            {
                if (enAlias == EnemyAliases.OnSeasonKnight)
                    enEnType = SoG.EnemyCodex.EnemyTypes.SeasonKnight_Summer;
                else if (enAlias == EnemyAliases.OffSeasonKnight01)
                    enEnType = SoG.EnemyCodex.EnemyTypes.SeasonKnight_Autumn;
                else if (enAlias == EnemyAliases.OffSeasonKnight02)
                    enEnType = SoG.EnemyCodex.EnemyTypes.SeasonKnight_Winter;
                else if (enAlias == EnemyAliases.OnSeasonMage)
                    enEnType = SoG.EnemyCodex.EnemyTypes.SeasonMage_Summer;
                else if (enAlias == EnemyAliases.OffSeasonMage01)
                    enEnType = SoG.EnemyCodex.EnemyTypes.SeasonMage_Autumn;
                else
                    enEnType = SoG.EnemyCodex.EnemyTypes.SeasonMage_Winter;
            }
            else if (SoG.RenderMaster.enPlayfieldPassOne == SoG.RenderMaster.PlayfieldRenderPass.Season_Fall)
            {
                if (enAlias == EnemyAliases.OnSeasonKnight)
                    enEnType = SoG.EnemyCodex.EnemyTypes.SeasonKnight_Autumn;
                else if (enAlias == EnemyAliases.OffSeasonKnight01)
                    enEnType = SoG.EnemyCodex.EnemyTypes.SeasonKnight_Winter;
                else if (enAlias == EnemyAliases.OffSeasonKnight02)
                    enEnType = SoG.EnemyCodex.EnemyTypes.SeasonKnight_Summer;
                else if (enAlias == EnemyAliases.OnSeasonMage)
                    enEnType = SoG.EnemyCodex.EnemyTypes.SeasonMage_Autumn;
                else if (enAlias == EnemyAliases.OffSeasonMage01)
                    enEnType = SoG.EnemyCodex.EnemyTypes.SeasonMage_Winter;
                else
                    enEnType = SoG.EnemyCodex.EnemyTypes.SeasonMage_Summer;
            }
            else
            {
                // Any pass other than summer and fall, winter included, uses the winter-based
                // mapping.
                if (enAlias == EnemyAliases.OnSeasonKnight)
                    enEnType = SoG.EnemyCodex.EnemyTypes.SeasonKnight_Winter;
                else if (enAlias == EnemyAliases.OffSeasonKnight01)
                    enEnType = SoG.EnemyCodex.EnemyTypes.SeasonKnight_Summer;
                else if (enAlias == EnemyAliases.OffSeasonKnight02)
                    enEnType = SoG.EnemyCodex.EnemyTypes.SeasonKnight_Autumn;
                else if (enAlias == EnemyAliases.OnSeasonMage)
                    enEnType = SoG.EnemyCodex.EnemyTypes.SeasonMage_Winter;
                else if (enAlias == EnemyAliases.OffSeasonMage01)
                    enEnType = SoG.EnemyCodex.EnemyTypes.SeasonMage_Summer;
                else
                    enEnType = SoG.EnemyCodex.EnemyTypes.SeasonMage_Autumn;
            }
            // The effect appears when the spawn is queued, so it plays during the 40 ticks before
            // the enemy arrives.
            AddSpawnEffect(v2Pos);
            lxSpawnQueue.Add(new SpawnInfo(40, enEnType, v2Pos));
        }

        public override void Update()
        {
            // While raising, the counter advances every tick and every fifth tick adds one part at
            // each of four spots. That makes 24 parts in six rounds, done at counter 30, after
            // which iFenceState returns to idle.
            if (iFenceState == 1)
            {
                iFenceCounter++;
                if (iFenceCounter % 5 == 0)
                {
                    if (lxFenceParts.Count < 24)
                    {
                        // Each offset uses the list count at the moment that part is made, so
                        // parts within a round step by different amounts. In round two, counts 4
                        // to 7 give x = 294 + 32/4 = 302, then y = 185 + 30/4 = 192, 374 + 36/4 =
                        // 383 and 374 + 42/4 = 384.
                        SoG.SortedAnimated xFence =
                        SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(new Vector2(294 + 8 * lxFenceParts.Count / 4, 463),
                            SoG.SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
                        lxFenceParts.Add(xFence);
                        xFence =
                        SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(new Vector2(149, 185 + 6 * lxFenceParts.Count / 4),
                            SoG.SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
                        lxFenceParts.Add(xFence);
                        xFence =
                        SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(new Vector2(149, 374 + 6 * lxFenceParts.Count / 4),
                            SoG.SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
                        lxFenceParts.Add(xFence);
                        xFence =
                        SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(new Vector2(477, 374 + 6 * lxFenceParts.Count / 4),
                            SoG.SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
                        lxFenceParts.Add(xFence);
                        if (lxFenceParts.Count == 24)
                            iFenceState = 0;
                    }
                }
            }
            

            // While lowering, on counter 1, 6, 11 and so on, (counter / 5) * 4 gives 0, 4, 8 and
            // so on, the first index of the next group of four, which switch to animation 2. With
            // 24 parts the index reaches 24 at counter 31, which ends lowering. The parts stay in
            // lxFenceParts, and the four-at-a-time indexing relies on the list holding whole
            // groups of four, as raising adds them.
            if (iFenceState == -1)
            {
                iFenceCounter++;
                if (iFenceCounter % 5 == 1)
                {
                    int iFenceToSwitch = iFenceCounter / 5;
                    iFenceToSwitch *= 4;

                    if (lxFenceParts.Count <= iFenceToSwitch)
                        iFenceState = 0;
                    else
                    {
                        lxFenceParts[iFenceToSwitch].xRenderComponent.AsAnimated().SwitchAnimation(2);
                        lxFenceParts[iFenceToSwitch + 1].xRenderComponent.AsAnimated().SwitchAnimation(2);
                        lxFenceParts[iFenceToSwitch + 2].xRenderComponent.AsAnimated().SwitchAnimation(2);
                        lxFenceParts[iFenceToSwitch + 3].xRenderComponent.AsAnimated().SwitchAnimation(2);
                    }
                }
            }


            // Spawning and finishing below run only on non-client roles; clients run just the
            // fence steps above.
            if (SoG.Program.game.xNetworkInfo.enCurrentRole == SoG.NetworkHelperInterface.NetworkRole.Client) return;

            if (iSpawnState == 1)
            {
                this.iTimeSinceLastSpawn++;
                for (int i = 0; i < lxSpawnQueue.Count; i++)
                {
                    // Every queued spawn counts down each tick, and it spawns on exactly the tick
                    // its counter reaches 0.
                    lxSpawnQueue[i].iCountDown--;
                    if (lxSpawnQueue[i].iCountDown == 0)
                    {
                        SoG.EnemyCodex.EnemyTypes enType = lxSpawnQueue[i].enType;
                        Vector2 v2Pos = lxSpawnQueue[i].v2Pos;
                        // bOffSeason becomes true only when the enemy's season matches the current
                        // playfield pass; under any other pass it stays false. It is passed to
                        // _EntityMaster_AddEnemy as it stands.
                        bool bOffSeason = false;
                        if (SoG.RenderMaster.enPlayfieldPassOne == SoG.RenderMaster.PlayfieldRenderPass.Season_Fall)
                        {
                            if (enType == SoG.EnemyCodex.EnemyTypes.SeasonMage_Autumn || enType == SoG.EnemyCodex.EnemyTypes.SeasonKnight_Autumn)
                                bOffSeason = true;
                        }
                        else if (SoG.RenderMaster.enPlayfieldPassOne == SoG.RenderMaster.PlayfieldRenderPass.Season_Summer)
                        {
                            if (enType == SoG.EnemyCodex.EnemyTypes.SeasonMage_Summer || enType == SoG.EnemyCodex.EnemyTypes.SeasonKnight_Summer)
                                bOffSeason = true;
                        }
                        else if (SoG.RenderMaster.enPlayfieldPassOne == SoG.RenderMaster.PlayfieldRenderPass.Season_Winter)
                        {
                            if (enType == SoG.EnemyCodex.EnemyTypes.SeasonMage_Winter || enType == SoG.EnemyCodex.EnemyTypes.SeasonKnight_Winter)
                                bOffSeason = true;
                        }
                        

                        SoG.Enemy enSpawned = SoG.Program.game._EntityMaster_AddEnemy(enType, v2Pos, 1, 0f, bOffSeason,
                            SoG.Enemy.SpawnEffectType.Trap, new float[0]);

                        // If bagman slot 0 holds a SeasonChangeBagman, the new enemy is registered
                        // with it through AddAffectedEntity.
                        if (SoG.Program.game.xEntityMaster.dbyxBagmen.ContainsKey(0))
                        {
                            if (SoG.Program.game.xEntityMaster.dbyxBagmen[0] is SeasonChangeBagman)
                            {
                                (SoG.Program.game.xEntityMaster.dbyxBagmen[0] as SeasonChangeBagman).AddAffectedEntity(enSpawned);
                            }
                        }

                        lxSpawnedEnemies.Add(enSpawned);

                        // RemoveAt(i--) steps the index back, so the entry shifted into slot i is
                        // not skipped.
                        lxSpawnQueue.RemoveAt(i--);
                    }
                }
                // Destroyed enemies are pruned here, so the cap check and the finish test count
                // only living ones.
                for (int i = 0; i < lxSpawnedEnemies.Count; i++)
                {
                    if (lxSpawnedEnemies[i].bToBeDestroyed) lxSpawnedEnemies.RemoveAt(i--);
                }
                // This is the cap on living enemies: 2 plus DifficultyModifier minus
                // DifficultySetting, plus one when DifficultySetting is above zero. The cap then
                // grows by the fraction of the list already spawned. With a base of 2 and half the
                // list spawned, the cap is 2 + (int)(2 * 0.5) = 3, and it nears double by the end.
                int iToSpawn = 2 + SoG.CAS.DifficultyModifier - SoG.CAS.DifficultySetting;
                if (SoG.CAS.DifficultySetting > 0) iToSpawn = iToSpawn + 1;
                float fReinforcedBasedone = iEnemiesSpawned / (float)this.lenSpawnList.Count;
                iToSpawn = iToSpawn + (int)(iToSpawn * fReinforcedBasedone);

                // This is the minimum ticks between spawns: 120, less 10 per DifficultyModifier
                // and 25 per DifficultySetting, floored at 30. A modifier of 2 and a setting of 1
                // give 75.
                int iUpdateCountDown = 120 - SoG.CAS.DifficultyModifier * 10 - SoG.CAS.DifficultySetting * 25;
                if (iUpdateCountDown < 30) iUpdateCountDown = 30;

                // A new enemy is queued only if the list has entries left, the living count is
                // under the cap, and the cooldown has passed.
                if (this.iEnemiesSpawned < this.lenSpawnList.Count && lxSpawnedEnemies.Count < iToSpawn &&
                    iTimeSinceLastSpawn > iUpdateCountDown)
                {
                    iTimeSinceLastSpawn = 0;
                    // Spawns land at a random point in a box whose corner is at (238, 198), 154
                    // wide and 216 tall.
                    Rectangle rctBox = new Rectangle(238, 198, 154, 216);
                    this.AddSpawn(lenSpawnList[this.iEnemiesSpawned], new Vector2(rctBox.Left + SoG.CAS.RandomInLogic.Next(rctBox.Width),
                        rctBox.Top + SoG.CAS.RandomInLogic.Next(rctBox.Height)));
                    this.iEnemiesSpawned++;
                }

                // The battle ends only when all aliases are used, none are alive and none are
                // still queued.
                if (iEnemiesSpawned == lenSpawnList.Count && lxSpawnedEnemies.Count == 0 && lxSpawnQueue.Count == 0)
                {
                    Finish();
                }
            }
        }
        /// <summary>
        /// Runs instruction 1 (trap ends) and then 4 (fence lowers) locally, then passes the same
        /// IDs to SendNetworkInstruction. Instruction 1 sets iSpawnState to 0, which keeps Update
        /// from reaching Finish again.
        /// </summary>
        private void Finish()
        {
            this.OnInstruction(1, new float[] { });
            this.OnInstruction(4, new float[] { });

            this.SendNetworkInstruction(1, new float[] { });
            this.SendNetworkInstruction(4, new float[] { });
        }

        private void AddSpawnEffect(Vector2 v2EffectPos)
        {
            SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(v2EffectPos,
                SoG.SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_TeleportSpawn,
                SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));

            // Only the server forwards the position; a receiver replays the effect through
            // instruction 2, which calls this method again without resending.
            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(2, new float[] { v2EffectPos.X, v2EffectPos.Y});
            }
        }


        /// <summary>
        /// Dispatches on the instruction ID. More than one ID is never handled per call, because
        /// each branch tests a distinct value.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            // Instruction 0 blocks the four exits with static colliders and starts spawning.
            if (byInstructionID == 0)
            {
                bInTrap = true;
                colRight = new SoG.BoxCollider(new Rectangle(472, 354, 59, 59));
                SoG.Program.game.xCollisionMaster.RegisterStaticCollider(colRight);
                colLeftTop = new SoG.BoxCollider(new Rectangle(91, 150, 66, 73));
                SoG.Program.game.xCollisionMaster.RegisterStaticCollider(colLeftTop);
                colLeftBot = new SoG.BoxCollider(new Rectangle(91, 346, 66, 73));
                SoG.Program.game.xCollisionMaster.RegisterStaticCollider(colLeftBot);
                colBot = new SoG.BoxCollider(new Rectangle(282, 460, 70, 36));
                SoG.Program.game.xCollisionMaster.RegisterStaticCollider(colBot);

                iSpawnState = 1;
                
            }

            // Instruction 1 unregisters the same four colliders created by instruction 0, marks
            // the battle done in the session flags and stops spawning. It depends on instruction 0
            // having created them first.
            if (byInstructionID == 1)
            {
                bInTrap = false;

                SoG.Program.game.xCollisionMaster.UnregisterStaticCollider(colRight);
                SoG.Program.game.xCollisionMaster.UnregisterStaticCollider(colLeftTop);
                SoG.Program.game.xCollisionMaster.UnregisterStaticCollider(colBot);
                SoG.Program.game.xCollisionMaster.UnregisterStaticCollider(colLeftBot);

                SoG.Program.game.xGameSessionData.henActiveFlags.Add(SoG.FlagCodex.FlagID.THORPEBattle02_Done);
                this.iSpawnState = 0;
            }

            if (byInstructionID == 2)
            {
                AddSpawnEffect(new Vector2(afParams[0], afParams[1]));
            }

            // Instructions 3 and 4 reset the counter, so raising and lowering both start from the
            // first round or group.
            if (byInstructionID == 3)
            {
                iFenceCounter = 0;
                iFenceState = 1;
            }

            if (byInstructionID == 4)
            {
                iFenceCounter = 0;
                iFenceState = -1;
            }
        }

        /// <summary>
        /// This field is replaced in the constructor before the list is built.
        /// </summary>
        int iEnemiesToSpawn = 20;
        /// <summary>
        /// This is the spawn order, consumed front to back with iEnemiesSpawned as the index.
        /// </summary>
        public List<EnemyAliases> lenSpawnList = new List<EnemyAliases>();
        /// <summary>
        /// These are pending spawns, each removed once its countdown reaches 0 and its enemy is
        /// created.
        /// </summary>
        public List<SpawnInfo> lxSpawnQueue = new List<SpawnInfo>();

        bool bInTrap = false;

        /// <summary>
        /// These are season-relative labels resolved by AddSpawn. OffSeasonKnight02 has a mapping
        /// there, but the constructor never adds it to the list.
        /// </summary>
        public enum EnemyAliases : int
        {
            OnSeasonKnight = 0,
            OnSeasonMage = 1,
            OffSeasonKnight01 = 2,
            OffSeasonKnight02 = 3,
            OffSeasonMage01 = 4,
            OffSeasonMage02 = 5
        }
        /// <summary>
        /// SpawnInfo is a queued spawn: the ticks left before it appears, the resolved enemy type
        /// and the position.
        /// </summary>
        public class SpawnInfo
        {
            public int iCountDown;
            public SoG.EnemyCodex.EnemyTypes enType;
            public Vector2 v2Pos;

            public SpawnInfo(int iCountDown, SoG.EnemyCodex.EnemyTypes enType, Vector2 v2Pos)
            {
                this.iCountDown = iCountDown;
                this.enType = enType;
                this.v2Pos = v2Pos;
            }
        }

        /// <summary>
        /// iSpawnState is 1 while the trap is active, set by instruction 0 and cleared by
        /// instruction 1; Update spawns only in state 1.
        /// </summary>
        int iSpawnState = 0;
        int iSpawnCounter = 0;
        /// <summary>
        /// iEnemiesSpawned counts the aliases taken from lenSpawnList and is also the index of the
        /// next one.
        /// </summary>
        int iEnemiesSpawned = 0;
        /// <summary>
        /// These are enemies spawned by this bagman and not yet destroyed.
        /// </summary>
        List<SoG.Enemy> lxSpawnedEnemies = new List<SoG.Enemy>();
        /// <summary>
        /// These are the exit blockers, created by instruction 0 and unregistered by instruction 1.
        /// </summary>
        SoG.Collider colRight;
        SoG.Collider colLeftTop;
        SoG.Collider colLeftBot;
        SoG.Collider colBot;

        /// <summary>
        /// These are fence parts stored in groups of four, one per spot, in creation order.
        /// </summary>
        public List<SoG.SortedAnimated> lxFenceParts = new List<SoG.SortedAnimated>();
        /// <summary>
        /// iFenceState is 1 while raising, -1 while lowering and 0 when idle; iFenceCounter is the
        /// tick count within the current phase.
        /// </summary>
        int iFenceState = 0;
        int iFenceCounter = 0;

        /// <summary>
        /// These are ticks since the last queued spawn, compared against the difficulty-based
        /// cooldown.
        /// </summary>
        int iTimeSinceLastSpawn = 0;

        public override void OnAdd()
        {
        }
    }
}
