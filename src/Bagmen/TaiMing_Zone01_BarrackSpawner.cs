/*
 * Runs a scripted ambush inside an area offset 4000 units along X. Instruction 0 arms the trap,
 * raises the top spear fence with a collider and starts a wave pass. Instruction 3 closes the
 * bottom, and Update then builds the bottom fence piece by piece. On non-client roles, Update
 * spawns enemies from a timer-keyed table, revives statues during the second pass and ends each
 * pass once no undefeated enemy is left in the area. When the second pass finishes, instructions 1
 * and 4 remove the colliders, set a session flag and lower both fences, both locally and for
 * peers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using Behaviours;

namespace Bagmen
{
    /// <summary>
    /// Defines the logic for a bagman object in the adventure level/scripted sequence.
    /// </summary>
    public class TaiMing_Zone01_BarrackSpawner : Bagman
    {   
        #region Variables
        //basic
        public List<BasicStatueAI> lxStatues = new List<BasicStatueAI>();
        /// <summary>
        /// Top pieces are added all at once by SpawnTopFence, and bottom pieces one at a time by
        /// Update; both lists are indexed together when the fences are lowered.
        /// </summary>
        public List<SortedAnimated> lxFencePartsTop = new List<SortedAnimated>();
        public List<SortedAnimated> lxFencePartsBot = new List<SortedAnimated>();
        private List<Enemy> lxSpawnedEnemies = new List<Enemy>();
        /// <summary>
        /// Used only by the end-of-pass check: an undefeated enemy whose position falls in this
        /// 640x360 box keeps the pass running.
        /// </summary>
        public Rectangle recEncounterArea = new Rectangle(4000, 0, 640, 360);

        //trap-sprung state and wave completion counting on a per-object basis
        private bool bInTrap = false;
        /// <summary>
        /// 0 means idle and 1 means a pass is running; Update sets it back to 0 once the area is
        /// empty.
        /// </summary>
        private int iSpawnState;
        /// <summary>
        /// Frames since the current pass began; spawn table keys are compared against this value
        /// minus 40.
        /// </summary>
        private int iSpawnCounter;
        /// <summary>
        /// Counts how often the idle-in-trap check has fired: 1 starts the Echo pass with statue
        /// revives, and 2 ends the encounter.
        /// </summary>
        private int iWavesDefeated;

        private Collider colBot;
        private Collider colTop;

        //spawns, timer, ID, type, vPosition
        public Dictionary<int, Dictionary<Vector2, EnemyCodex.EnemyTypes>> spawns = new Dictionary<int,Dictionary<Vector2,EnemyCodex.EnemyTypes>>();
        /// <summary>
        /// 1 builds the bottom fence, -1 lowers both fences over 180 frames and 0 does nothing;
        /// iFenceCounter is the frame count for either.
        /// </summary>
        private int iFenceState;
        private int iFenceCounter;
        #endregion
        #region Methods

        #region Game Methods
        public void SpawnTopFence()
        {
            // Pieces sit 8 units apart from x 4301, so four pieces land at 4301, 4309, 4317 and
            // 4325 at y 139.
            for (int i = 0; i < 4; i++)
            {
                SortedAnimated Fence = Program.game._EffectMaster_AddEffect(
                    new SortedAnimated(new Vector2(301 + 8 * lxFencePartsTop.Count, 139) + new Vector2(4000, 0),
                    SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small,
                    RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                Fence.xRenderComponent.fVirtualHeight = 0f;
                lxFencePartsTop.Add(Fence);

                if (lxFencePartsTop.Count == 4)
                {
                    iFenceState = 0; //fence spawn is done!
                }
            }
            // Blocks x 4284 to 4345 and y 113 to 137, just above the fence row.
            colTop = new BoxCollider(new Rectangle(284 + 4000, 113, 61, 24));
            Program.game.xCollisionMaster.RegisterStaticCollider(colTop);
            
        }

        public override void Update()
        {
            if (iFenceState == 1)
            {
                iFenceCounter++;
                // Because the check is Count <= 4, five pieces are placed, at frames 5, 10, 15, 20
                // and 25, from x 4174 to 4206; the state stays 1 afterwards, but nothing more is
                // added.
                if (iFenceCounter % 5 == 0 && lxFencePartsBot.Count <=4)
                {
                    SortedAnimated Fence = Program.game._EffectMaster_AddEffect(
                        new SortedAnimated(new Vector2(174 + 8 * lxFencePartsBot.Count, 140) + new Vector2(4000, 0),
                        SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    Fence.xRenderComponent.fVirtualHeight = 0f;
                    lxFencePartsBot.Add(Fence);
                }
            }

            if (iFenceState == -1)
            {
                iFenceCounter++;

                // Frames 1, 6, 11 and so on give index 0, 1, 2, so piece n of each row switches to
                // animation 2 at frame 5n+1; the Count checks skip indexes past the end of the
                // shorter row.
                if (iFenceCounter % 5 == 1)
                {
                    int iFenceNumber = iFenceCounter / 5;
                    if (lxFencePartsBot.Count > iFenceNumber)
                        lxFencePartsBot[iFenceNumber].xRenderComponent.AsAnimated().SwitchAnimation(2);
                    if (lxFencePartsTop.Count > iFenceNumber)
                        lxFencePartsTop[iFenceNumber].xRenderComponent.AsAnimated().SwitchAnimation(2);
                }

                if (iFenceCounter == 180)
                    iFenceState = 0;
            }

            

            // Clients skip this block; enemies are created only on other roles.
            if (iSpawnState == 1 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) //start wave
            {
                // A timer key of 0 fires at frame 40, which delays the first spawn after a pass
                // starts.
                if (spawns.ContainsKey(iSpawnCounter - 40))
                {
                    Enemy instSpawnedEnemy;
                    // Pecko gets a fixed three-value parameter array; every other type gets an
                    // empty one.
                    foreach (KeyValuePair<Vector2, EnemyCodex.EnemyTypes> kvpSpawns in spawns[iSpawnCounter - 40])
                    {
                        //regular spawn logic with network enemy spawning parameters
                        if (kvpSpawns.Value == EnemyCodex.EnemyTypes.Pecko)
                            instSpawnedEnemy = Program.game._EntityMaster_AddEnemy(kvpSpawns.Value, kvpSpawns.Key, 1, 0f, false, Enemy.SpawnEffectType.None, new float[] { 1f, 1104f, 579f }); //network data, hardcoded
                        else
                            instSpawnedEnemy = Program.game._EntityMaster_AddEnemy(kvpSpawns.Value, kvpSpawns.Key, 1, 0f, false, Enemy.SpawnEffectType.None, new float[0]);

                        // Moss is held to a home rectangle from x 4142 to 4500 with a 500 aggro
                        // range; the casts assume Moss and Worm use MossClumpAI and BurroWormAI.
                        if (kvpSpawns.Value == EnemyCodex.EnemyTypes.TimeTemple_Moss)
                        {
                            instSpawnedEnemy.xBehaviour.recHomeRectangle = new Rectangle(142 + 4000, 135, 358, 144);
                            (instSpawnedEnemy.xBehaviour as Behaviours.MossClumpAI).fAggroDistance = 500f; //custom aggro distance tailored for setpiece-show-off
                        }
                        if (kvpSpawns.Value == EnemyCodex.EnemyTypes.TimeTemple_Worm)
                            (instSpawnedEnemy.xBehaviour as Behaviours.BurroWormAI).fAggroDistance = 300f;


                        lxSpawnedEnemies.Add(instSpawnedEnemy);
                    }
                }
                iSpawnCounter++;

                // Only in the second pass: frame 20 revives statue 0, frame 40 statue 1, and so
                // on, one every 20 frames until the list runs out.
                if (iWavesDefeated == 1 && iSpawnCounter % 20 == 0)
                {
                    int iStatueTimer = iSpawnCounter / 20;
                    iStatueTimer--;
                    if (iStatueTimer < lxStatues.Count)
                    {
                        lxStatues[iStatueTimer].Revive(); //revive statues one by one
                    }
                }

                // A pass can't end before frame 200; after that, every frame scans all enemies in
                // the game.
                if (iSpawnCounter >= 200)
                {
                    // Despite its name, blClear becomes true when an undefeated enemy is still
                    // inside recEncounterArea.
                    bool blClear = false;
                    foreach (Enemy enemy in Program.game.dixEnemyList.Values)
                    {
                        if ((!enemy.bDefeated && this.recEncounterArea.Contains(Utility.Vector2ToPoint(enemy.xTransform.v2Pos))))
                        {
                            blClear = true;
                            break;
                        }
                    }

                    if (!blClear)
                    {
                        iSpawnState = 0; //reset wave to sleep and stop until next time
                    }
                }
            }


            //check if entered area
            if (iSpawnState == 0 && bInTrap  //didn't start
                && Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client) //check for role
            {
                // Runs each time a pass ends while bInTrap is still set. The first pass, started
                // by instruction 0, has an empty table unless spawns was filled from outside, so
                // it ends at frame 200 once the area is empty.
                iWavesDefeated++;
                if (iWavesDefeated == 1)
                {
                    iSpawnState = 1;
                    iSpawnCounter = 0;

                    // Clearing leaves the Echo at timer 0 as the only spawn, appearing at x 4187,
                    // y 147 at frame 40.
                    spawns.Clear();

                    AddEncounterTimer(0, EnemyCodex.EnemyTypes.TimeTemple_Echo, new Vector2(187, 147) + new Vector2(4000, 0));
                }
                else
                {
                    //DONE!
                    this.OnInstruction(1); //disable trap, just cause
                    // Run locally and then sent, so peers also drop the colliders, set the flag
                    // and lower the fences; bInTrap becomes false, so this block doesn't fire
                    // again.
                    this.OnInstruction(4); //top and bot fences remove

                    this.SendNetworkInstruction(1);
                    this.SendNetworkInstruction(4);
                }
            }
        }

        /// <summary>
        /// Groups spawns by timer; adding the same position twice under one timer makes
        /// Dictionary.Add throw.
        /// </summary>
        private void AddEncounterTimer(int iTimer, EnemyCodex.EnemyTypes enType, Vector2 v2Pos)
        {
            if (!spawns.ContainsKey(iTimer))
            {
                spawns.Add(iTimer, new Dictionary<Vector2, EnemyCodex.EnemyTypes>());
            }
            spawns[iTimer].Add(v2Pos, enType);
        }

        /// <summary>
        /// Adds the spawn effect and synchronizes it from the server.
        /// </summary>
        /// <param name="v2EffectPos">The location of the effect.</param>
        private void AddSpawnEffect(Vector2 v2EffectPos)
        {
            //add fancy effect
            Program.game._EffectMaster_AddEffect(new SortedAnimated(v2EffectPos,
                SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_TeleportSpawn,
                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)); //no offset since the marker vPosition is already offset

            // Only the server forwards the effect, as instruction 2 with x and y; a client
            // receiving it through case 2 doesn't resend it.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                this.SendNetworkInstruction(2, v2EffectPos.X, v2EffectPos.Y);
            }
        }
        #endregion

        /// <summary>
        /// Instructions come from local calls and from peers: 0 arms the trap, 1 ends it, 2 shows a
        /// spawn effect, 3 closes the bottom and 4 lowers the fences.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            switch (byInstructionID)
            {
                case 0: //enter trap
                    bInTrap = true;
                    SpawnTopFence();
                    iSpawnState = 1; //wave ready to go
                    break;
                case 1: //disable trap
                    bInTrap = false;
                    Program.game.xCollisionMaster.UnregisterStaticCollider(colBot); //remove colliders
                    Program.game.xCollisionMaster.UnregisterStaticCollider(colTop); //remove colliders
                    // Records the ambush as finished in the session's active flags.
                    Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID.Fable_BarrackAmbush);
                    break;
                case 2: //spawn effect: pos x, pos y
                    // afParams must hold at least two values, x then y, as sent by AddSpawnEffect.
                    AddSpawnEffect(new Vector2(afParams[0], afParams[1]));
                    break;
                case 3: 
                    // Ignored unless instruction 0 has run, so the bottom only closes on an armed
                    // trap.
                    if (bInTrap)
                    {
                        // Same size as the top collider, shifted 129 units left to x 4155.
                        colBot = new BoxCollider(new Rectangle(284 - 129 + 4000, 113, 61, 24)); //use same as top
                        Program.game.xCollisionMaster.RegisterStaticCollider(colBot);
                        iFenceCounter = 0;
                        iFenceState = 1;
                    }
                    break;
                case 4: //fences going down
                    iFenceCounter = 0;
                    iFenceState = -1;
                    break;
            }
        }

        public override void OnAdd()
        {
            
        }
        #endregion


        
    }
}
