/*
 * Runs a single-wave trap fight. Instruction 0 registers two box colliders and starts a spawn
 * schedule. On a non-client, Update steps that schedule one tick per call: it shows a teleport
 * effect at each scheduled position and creates the enemy 40 ticks later. Once the schedule has
 * run 200 ticks and every tracked enemy is marked for destruction, instructions 1 and 4 are
 * applied and sent to clients. This removes the colliders, sets a session flag and lowers the
 * fence. The fence rises or falls in Update under iFenceState, which instructions 3 and 4 set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;

namespace Bagmen
{
    public class SeasonF02Battle02SpawnerBagman : Bagman
    {
        // General.
        private bool bInTrap;
        /// <summary>
        /// 1 while the schedule runs, and 0 before activation or once the schedule ends.
        /// </summary>
        private int iSpawnState;
        private int iSpawnCounter;
        private int iBirdsSpawned;
        private int iWavesDefeated;
        /// <summary>
        /// Static colliders at the bottom and top, present only between instructions 0 and 1.
        /// </summary>
        private Collider colBot;
        private Collider colTop;
        /// <summary>
        /// Holds all created enemies. The fight ends when every one has bToBeDestroyed set.
        /// </summary>
        private List<Enemy> lxSpawnedEnemies = new List<Enemy>();
        /// <summary>
        /// 1 while raising, -1 while lowering, 0 when idle. iFenceCounter counts Update calls since
        /// the change.
        /// </summary>
        private int iFenceState;
        private int iFenceCounter;
        /// <summary>
        /// Top row at y 212 and bottom row at y 444, each built left to right in steps of 8.
        /// </summary>
        public List<SortedAnimated> lxFencePartsTop = new List<SortedAnimated>();
        public List<SortedAnimated> lxFencePartsBot = new List<SortedAnimated>();


        /// <summary>
        /// Maps a value of iSpawnCounter to positions and enemy types. The effect shows at that
        /// tick and the enemy appears 40 ticks later.
        /// </summary>
        public Dictionary<int, Dictionary<Vector2, EnemyCodex.EnemyTypes>> spawns = new Dictionary<int, Dictionary<Vector2, EnemyCodex.EnemyTypes>>();


        public SeasonF02Battle02SpawnerBagman()
        {
            // Three summer knights are created at tick 40 and two summer mages at tick 100,
            // whatever the player count.
            this.spawns.Add(0, new Dictionary<Vector2, EnemyCodex.EnemyTypes>());
            this.spawns[0].Add(new Vector2(321.0f, 349.0f), EnemyCodex.EnemyTypes.SeasonKnight_Summer);
            this.spawns[0].Add(new Vector2(270.0f, 317.0f), EnemyCodex.EnemyTypes.SeasonKnight_Summer);
            this.spawns[0].Add(new Vector2(363.0f, 317.0f), EnemyCodex.EnemyTypes.SeasonKnight_Summer);

            this.spawns.Add(60, new Dictionary<Vector2, EnemyCodex.EnemyTypes>());
            this.spawns[60].Add(new Vector2(244.0f, 232.0f), EnemyCodex.EnemyTypes.SeasonMage_Summer);
            this.spawns[60].Add(new Vector2(392.0f, 232.0f), EnemyCodex.EnemyTypes.SeasonMage_Summer);
        }

        public override void Update()
        {
            if (this.iFenceState == 1) // Going up.
            {
                this.iFenceCounter++;
                // Every fifth call adds up to one part to each row.
                if (this.iFenceCounter % 5 == 0)
                {
                    // The bottom row caps at six parts, from x 298 to 338, and is full at call 30.
                    if (this.lxFencePartsBot.Count < 6) // Bottom.
                    {
                        SortedAnimated saFence = Program.game._EffectMaster_AddEffect
                            (new SortedAnimated(new Vector2(298.0f + 8 * this.lxFencePartsBot.Count, 444.0f),
                            SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence,
                            RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        saFence.xRenderComponent.fVirtualHeight = 0.0f;
                        this.lxFencePartsBot.Add(saFence);
                    }

                    if (this.lxFencePartsTop.Count < 10) // Top.
                    {
                        SortedAnimated saFence = Program.game._EffectMaster_AddEffect
                            (new SortedAnimated(new Vector2(286.0f + 8 * this.lxFencePartsTop.Count, 212.0f),
                            SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence,
                            RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        saFence.xRenderComponent.fVirtualHeight = 0.0f;
                        this.lxFencePartsTop.Add(saFence);

                        // Rising ends at call 45, when the top row holds nine parts. So the top
                        // row never reaches its cap of ten, and the bottom row is already full by
                        // then.
                        if (this.lxFencePartsTop.Count == 9)
                            this.iFenceState = 0;
                    }
                }
            }
            // Going down.
            else if (this.iFenceState == -1)
            {
                this.iFenceCounter++;
                // At calls 1, 6, 11 and so on, counter / 5 gives the same index in both rows, so
                // both rows fall one part at a time from the left.
                if (this.iFenceCounter % 5 == 1)
                {
                    int iIndex = this.iFenceCounter / 5;

                    // The count checks skip a row that has run out. The shorter bottom row
                    // finishes at index 5.
                    if (this.lxFencePartsBot.Count > iIndex)
                        this.lxFencePartsBot[iIndex].xRenderComponent.AsAnimated().SwitchAnimation(2);

                    if (this.lxFencePartsTop.Count > iIndex)
                        this.lxFencePartsTop[iIndex].xRenderComponent.AsAnimated().SwitchAnimation(2);

                }

                // Lowering stops by time, not by count: it ends at call 180, though the last top
                // part falls at call 41.
                if (this.iFenceCounter == 180)
                    this.iFenceState = 0;
            }

            // Only a non-client creates enemies. Clients get the effects through instruction 2.
            if (this.iSpawnState == 1 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                if (this.spawns.ContainsKey(this.iSpawnCounter))
                    foreach (KeyValuePair<Vector2, EnemyCodex.EnemyTypes> kvEnemies in this.spawns[this.iSpawnCounter])
                        if (kvEnemies.Value != EnemyCodex.EnemyTypes.Pecko)
                            this.AddSpawnEffect(kvEnemies.Key);

                // Creates the entries scheduled 40 ticks ago. Keys above 159 are never reached
                // because the counter stops at 200.
                if (this.spawns.ContainsKey(this.iSpawnCounter - 40))
                    foreach (KeyValuePair<Vector2, EnemyCodex.EnemyTypes> kvEnemies in this.spawns[this.iSpawnCounter - 40])
                    {
                        Enemy enSpawned;

                        if (kvEnemies.Value == EnemyCodex.EnemyTypes.Pecko)
                            enSpawned = Program.game._EntityMaster_AddEnemy(kvEnemies.Value, kvEnemies.Key, 1, 0.0f, false, Enemy.SpawnEffectType.None,
                                1.0f, 1104.0f, 579.0f);
                        else
                        {
                            bool bPreExisting = false;

                            // bPreExisting marks an enemy whose season matches the one in
                            // enPlayfieldPassOne.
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

                        // Every created enemy, Pecko included, must be destroyed to end the fight.
                        this.lxSpawnedEnemies.Add(enSpawned);
                    }



                this.iSpawnCounter++;
                if (this.iSpawnCounter >= 200) // Aaaand once we don't spawn anything, just stop.
                    this.iSpawnState = 0;



            }

            // If the battle is done, open all those doors, wherever they are...
            if (this.iSpawnState == 0 && this.bInTrap && Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // One live enemy ends this Update early, and the check repeats on later calls.
                for (int i = 0; i < this.lxSpawnedEnemies.Count; i++)
                    if (!this.lxSpawnedEnemies[i].bToBeDestroyed)
                        return;

                this.iWavesDefeated++;

                // Applied here and sent to clients. bInTrap becomes false, so this block runs only
                // once.
                this.OnInstruction(1);
                this.OnInstruction(4);
                this.SendNetworkInstruction(1);
                this.SendNetworkInstruction(4);
            }


        }

        /// <summary>
        /// Plays the effect locally, and on the server also sends its position as instruction 2. On
        /// a client, that instruction calls back here without sending again.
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
        /// Reached from Update and through network instructions. ID 2 reads two floats from
        /// afParams.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            // Activation!
            if (byInstructionID == 0)
            {
                // iSpawnCounter is not reset here, so it starts from its field default of 0.
                this.bInTrap = true;

                this.colBot = new BoxCollider(new Rectangle(277, 440, 90, 33));
                Program.game.xCollisionMaster.RegisterStaticCollider(this.colBot);

                this.colTop = new BoxCollider(new Rectangle(278, 186, 82, 34));
                Program.game.xCollisionMaster.RegisterStaticCollider(this.colTop);

                this.iSpawnState = 1;
            }
            // Termination!
            else if (byInstructionID == 1)
            {
                this.bInTrap = false;
                Program.game.xCollisionMaster.UnregisterStaticCollider(this.colBot);
                Program.game.xCollisionMaster.UnregisterStaticCollider(this.colTop);

                // Records the second final battle as won in the session data.
                Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID.SeasonTempleFinalBattle2);
            }
            else if (byInstructionID == 2)
            {
                this.AddSpawnEffect(new Vector2(afParams[0], afParams[1]));
            }
            // Fence go up!
            else if (byInstructionID == 3)
            {
                // Resetting the counter makes the first parts appear after five calls.
                this.iFenceCounter = 0;
                this.iFenceState = 1;
            }
            // Fence go down!
            else if (byInstructionID == 4)
            {
                // Resetting the counter makes index 0 fall on the next call and measures the
                // 180-call stop from here.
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
