/*
 * Runs a three-wave trap fight. Instruction 0 registers two box colliders and starts a spawn
 * schedule. On a non-client, Update steps that schedule one tick per call: it shows a teleport
 * effect at each scheduled position and creates the enemy 40 ticks later. When a wave's schedule
 * has run out and every tracked enemy is marked for destruction, the spawns table is refilled for
 * the next wave. After the third wave, instructions 1 and 4 release the colliders, set a session
 * flag and lower the fence. The fence rises or falls in Update under iFenceState, which
 * instructions 3 and 4 set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;

namespace Bagmen
{
    public class SeasonF02Battle01SpawnerBagman : Bagman
    {
        // General.
        private bool bInTrap;
        /// <summary>
        /// 1 while the spawn schedule is running and 0 otherwise. It is set to 1 by instruction 0
        /// and again at the start of each later wave.
        /// </summary>
        private int iSpawnState;
        /// <summary>
        /// Counts Update calls since the current wave started, is reset to 0 between waves, and is
        /// compared against the keys of spawns.
        /// </summary>
        private int iSpawnCounter;
        private int iBirdsSpawned;
        /// <summary>
        /// Counts each time all tracked enemies were found destroyed. A value of 1 or 2 starts the
        /// second or third wave, and 3 ends the fight.
        /// </summary>
        private int iWavesDefeated;
        /// <summary>
        /// Static colliders that exist only between instruction 0, which registers them, and
        /// instruction 1, which unregisters them.
        /// </summary>
        private Collider colRight;
        private Collider colTop;
        /// <summary>
        /// Holds every enemy created in any wave and is never cleared, so the end-of-wave check
        /// also covers enemies from earlier waves.
        /// </summary>
        private List<Enemy> lxSpawnedEnemies = new List<Enemy>();
        /// <summary>
        /// 1 while the fence rises, -1 while it falls, 0 when idle. iFenceCounter counts Update
        /// calls since the last change.
        /// </summary>
        private int iFenceState;
        private int iFenceCounter;
        /// <summary>
        /// Fence parts are stored in pairs: even indices form the row at y 208, and odd indices
        /// form the column at x 478.
        /// </summary>
        public List<SortedAnimated> lxFenceParts = new List<SortedAnimated>();


        /// <summary>
        /// Maps a value of iSpawnCounter to the positions and enemy types scheduled for it. The
        /// effect shows at that tick and the enemy appears 40 ticks later.
        /// </summary>
        public Dictionary<int, Dictionary<Vector2, EnemyCodex.EnemyTypes>> spawns = new Dictionary<int, Dictionary<Vector2, EnemyCodex.EnemyTypes>>();


        public SeasonF02Battle01SpawnerBagman()
        {
            // First wave. The second autumn mage is added only when there are exactly two players.
            this.spawns.Add(0, new Dictionary<Vector2, EnemyCodex.EnemyTypes>());
            this.spawns[0].Add(new Vector2(271.0f, 303.0f), EnemyCodex.EnemyTypes.SeasonMage_Autumn);
            if(CAS.NumberOfPlayers == 2)
                this.spawns[0].Add(new Vector2(361.0f, 280.0f), EnemyCodex.EnemyTypes.SeasonMage_Autumn);
            

            // One or two players get a single knight at tick 60. Three or four players get a
            // second knight, at a different position for each count.
            this.spawns.Add(60, new Dictionary<Vector2, EnemyCodex.EnemyTypes>());
            this.spawns[60].Add(new Vector2(325.0f, 378.0f), EnemyCodex.EnemyTypes.SeasonKnight_Autumn);
            if(CAS.NumberOfPlayers == 3)
                this.spawns[60].Add(new Vector2(362.0f, 357.0f), EnemyCodex.EnemyTypes.SeasonKnight_Autumn);
            if (CAS.NumberOfPlayers == 4)
                this.spawns[60].Add(new Vector2(362.0f, 276.0f), EnemyCodex.EnemyTypes.SeasonKnight_Autumn);


        }

        public override void Update()
        {
            if (this.iFenceState == 1) // Going up.
            {
                this.iFenceCounter++;
                // One pair is added every fifth call, so all twelve parts take 30 calls.
                if (this.iFenceCounter % 5 == 0)
                {
                    if (this.lxFenceParts.Count < 12)
                    {
                        // Count is even here, so 8 * Count / 2 is 4 * Count in integer math. For
                        // example, Count 4 gives x 316.
                        SortedAnimated saFence = Program.game._EffectMaster_AddEffect
                            (new SortedAnimated(new Vector2(300.0f + 8 * this.lxFenceParts.Count / 2, 208.0f),
                            SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence,
                            RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        this.lxFenceParts.Add(saFence);

                        // Count is now odd. For example, Count 5 gives 6 * 5 / 2 = 15 in integer
                        // math, so y is 405.
                        saFence = Program.game._EffectMaster_AddEffect
                            (new SortedAnimated(new Vector2(478.0f, 390.0f + 6 * this.lxFenceParts.Count / 2),
                            SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence,
                            RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        this.lxFenceParts.Add(saFence);

                        if (this.lxFenceParts.Count == 12)
                            this.iFenceState = 0;
                    }
                }
            }
            // Going down.
            else if (this.iFenceState == -1)
            {
                this.iFenceCounter++;
                // Lowers one pair at counter 1, 6, 11 and so on. The expression counter / 5 * 2
                // gives pair starts 0, 2, 4.
                if (this.iFenceCounter % 5 == 1)
                {
                    int iIndex = this.iFenceCounter / 5;
                    iIndex *= 2;

                    // Past the last pair the falling stops. Parts stay in the list and only switch
                    // to animation 2.
                    if (this.lxFenceParts.Count <= iIndex)
                        this.iFenceState = 0;
                    else
                    {
                        this.lxFenceParts[iIndex].xRenderComponent.AsAnimated().SwitchAnimation(2);
                        this.lxFenceParts[iIndex + 1].xRenderComponent.AsAnimated().SwitchAnimation(2);
                    }
                }
            }

            // Enemies are created only when not a client. Clients see the spawn effects through
            // instruction 2.
            if (this.iSpawnState ==1 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Shows the teleport effect at the scheduled tick. Pecko entries get no effect.
                if (this.spawns.ContainsKey(this.iSpawnCounter))
                    foreach(KeyValuePair<Vector2, EnemyCodex.EnemyTypes> kvEnemies in this.spawns[this.iSpawnCounter])
                        if (kvEnemies.Value != EnemyCodex.EnemyTypes.Pecko)
                            this.AddSpawnEffect(kvEnemies.Key);

                // Creates the entries scheduled 40 ticks ago. The counter stops at 200, so the
                // highest key ever reached here is 159.
                if (this.spawns.ContainsKey(this.iSpawnCounter - 40))
                    foreach (KeyValuePair<Vector2, EnemyCodex.EnemyTypes> kvEnemies in this.spawns[this.iSpawnCounter - 40])
                    {
                        Enemy enSpawned;

                        // Pecko uses a longer overload with no spawn effect.
                        if (kvEnemies.Value == EnemyCodex.EnemyTypes.Pecko)
                            enSpawned = Program.game._EntityMaster_AddEnemy(kvEnemies.Value, kvEnemies.Key, 1, 0.0f, false, Enemy.SpawnEffectType.None,
                                1.0f, 1104.0f, 579.0f);
                        else
                        {
                            // bPreExisting is true when the enemy's season matches the season in
                            // enPlayfieldPassOne. For example, a winter knight while the pass is
                            // Season_Winter.
                            bool bPreExisting = false;

                            if (RenderMaster.enPlayfieldPassOne == RenderMaster.PlayfieldRenderPass.Season_Fall)
                                if (kvEnemies.Value == EnemyCodex.EnemyTypes.SeasonMage_Autumn || kvEnemies.Value == EnemyCodex.EnemyTypes.SeasonKnight_Autumn)
                                    bPreExisting = true;

                            if (RenderMaster.enPlayfieldPassOne == RenderMaster.PlayfieldRenderPass.Season_Summer)
                                if (kvEnemies.Value == EnemyCodex.EnemyTypes.SeasonMage_Summer || kvEnemies.Value == EnemyCodex.EnemyTypes.SeasonKnight_Summer)
                                    bPreExisting = true;

                            if (RenderMaster.enPlayfieldPassOne == RenderMaster.PlayfieldRenderPass.Season_Winter)
                                if (kvEnemies.Value == EnemyCodex.EnemyTypes.SeasonMage_Winter || kvEnemies.Value == EnemyCodex.EnemyTypes.SeasonKnight_Winter)
                                    bPreExisting = true;


                            enSpawned = Program.game._EntityMaster_AddEnemy(kvEnemies.Value, kvEnemies.Key, 1, 0.0f, bPreExisting, Enemy.SpawnEffectType._EnemySelfRndr_SpawnTeleport);


                            // Find that altar and add to it as well.
                            if (Program.game.xEntityMaster.dbyxBagmen.ContainsKey(0))
                                if (Program.game.xEntityMaster.dbyxBagmen[0] is SeasonChangeBagman)
                                    (Program.game.xEntityMaster.dbyxBagmen[0] as SeasonChangeBagman).AddAffectedEntity(enSpawned);



                        }

                        // Pecko enemies are tracked too, so they must also be destroyed before the
                        // wave counts as beaten.
                        this.lxSpawnedEnemies.Add(enSpawned);
                    }

              

                // After 200 calls the schedule ends and the end-of-wave check below can run.
                this.iSpawnCounter++;
                if (this.iSpawnCounter >= 200) // Aaaand once we don't spawn anything, just stop.
                    this.iSpawnState = 0;



            }

            

            // If the battle is done, open all those doors, wherever they are...
            if (this.iSpawnState == 0 && this.bInTrap && Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Any tracked enemy not yet marked for destruction ends this Update early, and the
                // check repeats on the next call.
                for (int i = 0; i < this.lxSpawnedEnemies.Count; i++)
                    if (!this.lxSpawnedEnemies[i].bToBeDestroyed)
                        return;

                // Counted once per cleared wave, because each branch below either restarts
                // spawning or ends the trap.
                this.iWavesDefeated++;
                if (this.iWavesDefeated == 1)
                {
                    
                    
                    // SPAWN THE SECOND WAVE!
                    this.iSpawnState = 1;
                    this.iSpawnCounter = 0;


                    // Clearing is needed because the counter restarts at 0, so the old keys would
                    // otherwise fire again.
                    spawns.Clear();


                    // Second wave: a winter knight is created at tick 80 and a winter mage at tick
                    // 110. A second mage is added when dixPlayers holds more than two entries.
                    this.spawns.Add(40, new Dictionary<Vector2, EnemyCodex.EnemyTypes>());
                    this.spawns[40].Add(new Vector2(278.0f, 254.0f), EnemyCodex.EnemyTypes.SeasonKnight_Winter);
                    
                    this.spawns.Add(70, new Dictionary<Vector2, EnemyCodex.EnemyTypes>());
                    this.spawns[70].Add(new Vector2(233f, 350f), EnemyCodex.EnemyTypes.SeasonMage_Winter);
                    if(Program.game.dixPlayers.Count>2)
                        this.spawns[70].Add(new Vector2(420f, 324f), EnemyCodex.EnemyTypes.SeasonMage_Winter);
                }
                else if (this.iWavesDefeated == 2)
                {
                    
                    
                    
                    // SPAWN THE THIRD AND LAST WAVE!
                    this.iSpawnState = 1;
                    this.iSpawnCounter = 0;


                    spawns.Clear();


                    // Third wave: four enemies are created at ticks 80, 100, 120 and 140.
                    this.spawns.Add(40, new Dictionary<Vector2, EnemyCodex.EnemyTypes>());
                    this.spawns[40].Add(new Vector2(272.0f, 385.0f), EnemyCodex.EnemyTypes.SeasonKnight_Winter);

                    this.spawns.Add(60, new Dictionary<Vector2, EnemyCodex.EnemyTypes>());
                    this.spawns[60].Add(new Vector2(359.0f, 250.0f), EnemyCodex.EnemyTypes.SeasonKnight_Autumn);

                    this.spawns.Add(80, new Dictionary<Vector2, EnemyCodex.EnemyTypes>());
                    this.spawns[80].Add(new Vector2(275.0f, 253.0f), EnemyCodex.EnemyTypes.SeasonMage_Winter);


                    this.spawns.Add(100, new Dictionary<Vector2, EnemyCodex.EnemyTypes>());
                    this.spawns[100].Add(new Vector2(359.0f, 367.0f), EnemyCodex.EnemyTypes.SeasonMage_Autumn);
                }
                else
                {
                    // We're all done, open up those doors, man!
                    this.OnInstruction(1);
                    this.OnInstruction(4);
                    // Clients get the same two instructions so their colliders and fence follow.
                    // bInTrap is now false, so this check stops running.
                    this.SendNetworkInstruction(1);
                    this.SendNetworkInstruction(4);
                }




            }


        }

        /// <summary>
        /// Plays the teleport effect locally, and on the server also sends its position as
        /// instruction 2. A client handles that by calling back here, and since it is not the
        /// server it sends nothing further.
        /// </summary>
        private void AddSpawnEffect(Vector2 v2EffectPos)
        {
            Program.game._EffectMaster_AddEffect(new SortedAnimated(v2EffectPos, 
                SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_TeleportSpawn,
                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                this.SendNetworkInstruction(2, v2EffectPos.X, v2EffectPos.Y);
        }

        /// <summary>
        /// Reached from Update and, with the same IDs, through network instructions. ID 2 reads two
        /// floats from afParams.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            // Activation!
            if (byInstructionID == 0)
            {
                // iSpawnCounter is not reset here, so it starts from its field default of 0.
                this.bInTrap = true;

                this.colRight = new BoxCollider(new Rectangle(476, 375, 64, 54));
                Program.game.xCollisionMaster.RegisterStaticCollider(this.colRight);

                this.colTop = new BoxCollider(new Rectangle(286, 149, 72, 64));
                Program.game.xCollisionMaster.RegisterStaticCollider(this.colTop);

                this.iSpawnState = 1;
            }
            // Termination!
            else if (byInstructionID == 1)
            {
                this.bInTrap = false;
                Program.game.xCollisionMaster.UnregisterStaticCollider(this.colRight);
                Program.game.xCollisionMaster.UnregisterStaticCollider(this.colTop);

                // Records the first final battle as won in the session data.
                Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID.SeasonTempleFinalBattle);
            }
            else if (byInstructionID == 2)
            {
                this.AddSpawnEffect(new Vector2(afParams[0], afParams[1]));
            }
            // Fence go up!
            else if (byInstructionID == 3)
            {
                // Resetting the counter makes the first pair appear after five calls.
                this.iFenceCounter = 0;
                this.iFenceState = 1;
            }
            // Fence go down!
            else if (byInstructionID == 4)
            {
                // Resetting the counter makes pair 0 fall on the next call, when the counter is 1.
                this.iFenceCounter = 0;
                this.iFenceState = -1;
            }
        }

        /// <summary>
        /// Nothing is set up when the object is added.
        /// </summary>
        public override void OnAdd()
        {
            return;
        }
    }
}
