/*
 * Runs a multi-wave enemy encounter in a garden area. Instruction 0 starts the trap and raises a
 * fence and colliders. Update then fills spawns with the next wave, spawns each entry on its tick,
 * and waits until no undefeated enemy is left inside recEncounterArea before moving on. Spawning
 * and wave advancing run only when not a client; OnInstruction applies the fence, flag and effect
 * changes on each peer, and SendNetworkInstruction forwards them. iWavesDefeated picks the next
 * wave, and the NPC flag swaps the end after wave 2 for waves 4 and 5. When the waves run out,
 * instructions 1 and 4 remove the colliders and lower the fences.
 */
using System.Collections.Generic;
using SoG;
using Microsoft.Xna.Framework;
using Behaviours;
using Puzzling;

namespace Bagmen
{
    public class TaiMing_Zone01_GardenSpawner : Bagman
    {
        /// <summary>
        /// Set by instructions 0 and 5 and cleared by instruction 1. The wave-advance block in
        /// Update runs only while it is true, and instruction 3 ignores calls while it is false.
        /// </summary>
        bool bInTrap;
        /// <summary>
        /// 1 while a wave is spawning or its enemies remain in the area, 0 once the area is clear;
        /// the change from 1 to 0 is what advances to the next wave.
        /// </summary>
        int iSpawnState;
        /// <summary>
        /// Ticks since the current wave started. Entries are looked up at iSpawnCounter - 40, so a
        /// timer of 0 fires on tick 40.
        /// </summary>
        int iSpawnCounter;
        /// <summary>
        /// Raised once each time the area clears during the trap. Values 1, 2, 4 and 5 start waves;
        /// 3 jumps to 4 when the NPC flag is set and ends the trap otherwise; 6 or more ends it.
        /// </summary>
        int iWavesDefeated;

        /// <summary>
        /// colBot is registered by instruction 3 and colTop by SpawnTopFence; instruction 1
        /// unregisters both.
        /// </summary>
        Collider colBot;
        Collider colTop;

        /// <summary>
        /// Statue A wakes on wave 1 and statue B on wave 2; statue B is woken again or revived on
        /// wave 5.
        /// </summary>
        public BasicStatueAI xGardenStatueA;
        public BasicStatueAI xGardenStatueB;

        /// <summary>
        /// 1 raises lxFencePartsTop one piece at a time, -1 switches pieces to animation 2 in turn,
        /// and 0 is idle. iFenceCounter times both and is reset to 0 when either starts.
        /// </summary>
        int iFenceState;
        int iFenceCounter;

        List<Enemy> lxSpawnedEnemies = new List<Enemy>();
        public List<SortedAnimated> lxFencePartsTop = new List<SortedAnimated>();
        public List<SortedAnimated> lxFencePartsBot = new List<SortedAnimated>();

        /// <summary>
        /// Schedule for the current wave, mapping timer tick to a position-to-type map.
        /// AddEncounterTimer fills it and each wave clears it first.
        /// </summary>
        public Dictionary<int, Dictionary<Vector2, EnemyCodex.EnemyTypes>> spawns = new Dictionary<int, Dictionary<Vector2, EnemyCodex.EnemyTypes>>();

        /// <summary>
        /// Spans x 293 to 751 and y 879 to 1246. A wave counts as cleared only when no undefeated
        /// enemy stands inside it, whether spawned here or not.
        /// </summary>
        public Rectangle recEncounterArea = new Rectangle(293, 879, 458, 367);

        public override void Update()
        {
            // Raising: every 5th tick adds a piece 8 pixels right of the last, starting at x 519.
            // Pieces land at 519, 527, 535, 543 and 551 on ticks 5 to 25, and the state goes idle
            // once five exist.
            if (iFenceState == 1)
            {
                iFenceCounter++;

                if (iFenceCounter % 5 == 0)
                {
                    if (lxFencePartsTop.Count <= 5)
                    {
                        var vPos = new Vector2(519 + 8 * lxFencePartsTop.Count, 1243);
                        var iAnim = SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small;

                        var vFence = Program.game._EffectMaster_AddEffect(new SortedAnimated(vPos, iAnim, RenderMaster.SubRenderLayer.Unregistered));
                        vFence.xRenderComponent.fVirtualHeight = 0;
                        lxFencePartsTop.Add(vFence);

                        if (lxFencePartsTop.Count == 5)
                        {
                            iFenceState = 0;
                        }
                    }
                }
            }
            else if (iFenceState == -1)
            {
                iFenceCounter++;

                // Lowering: on ticks 1, 6, 11, 16 and 21, iFenceCounter / 5 gives parts 0 to 4,
                // and the matching piece in both lists switches to animation 2. Later ticks index
                // past the lists and the Count checks skip them.
                if (iFenceCounter % 5 == 1)
                {
                    int iPart = iFenceCounter / 5;

                    if (lxFencePartsBot.Count > iPart)
                        lxFencePartsBot[iPart].xRenderComponent.AsAnimated().SwitchAnimation(2);

                    if (lxFencePartsTop.Count > iPart)
                        lxFencePartsTop[iPart].xRenderComponent.AsAnimated().SwitchAnimation(2);
                }

                // Lowering stays active until tick 180, well after the last piece switches on tick
                // 21.
                if (iFenceCounter == 180)
                {
                    iFenceState = 0;
                }
            }

            // Only a non-client spawns enemies and decides when a wave is cleared.
            if (iSpawnState == 1 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                #region The Waves
                // The 40-tick offset delays every entry. For example, wave 1 with 3 players uses
                // timers 0, 10, 40 and 60, so enemies spawn on ticks 40, 50, 80 and 100.
                if (spawns.ContainsKey(iSpawnCounter - 40))
                {
                    foreach (var k in spawns[iSpawnCounter - 40])
                    {
                        Enemy e;

                        // Pecko uses the longer overload with extra arguments; every other type
                        // uses the shorter one.
                        if (k.Value == EnemyCodex.EnemyTypes.Pecko)
                        {
                            e = Program.game._EntityMaster_AddEnemy(k.Value, k.Key, 1, 0, false, Enemy.SpawnEffectType.Default,  1, 1104, 579 );
                        }
                        else
                        {
                            e = Program.game._EntityMaster_AddEnemy(k.Value, k.Key, 1, 0, false, Enemy.SpawnEffectType.Default);
                        }

                        // Per-type setup after spawning: moss gets a home rectangle inside the
                        // encounter area and an aggro distance of 500. Worms get 300, and statues
                        // wake at once.
                        if (k.Value == EnemyCodex.EnemyTypes.TimeTemple_Moss)
                        {
                            e.xBehaviour.recHomeRectangle = new Rectangle(361, 948, 360, 244);
                            (e.xBehaviour as MossClumpAI).fAggroDistance = 500;
                        }
                        else if (k.Value == EnemyCodex.EnemyTypes.TimeTemple_Worm)
                        {
                            (e.xBehaviour as BurroWormAI).fAggroDistance = 300;
                        }
                        else if (k.Value == EnemyCodex.EnemyTypes.TimeTemple_Statue)
                        {
                            (e.xBehaviour as BasicStatueAI).WakeUp();
                        }

                        lxSpawnedEnemies.Add(e);
                    }
                }

                iSpawnCounter++;

                #endregion

                #region are there enemies left to kill
                // The clear check starts at tick 200. The latest timer used is 80, which spawns on
                // tick 120, so a wave cannot end before its last enemy appears.
                if (iSpawnCounter >= 200)
                {
                    bool bGood = false;
                    // Scans every enemy in the game, not only lxSpawnedEnemies, and stops at the
                    // first undefeated one inside the area.
                    foreach (var v in Program.game.dixEnemyList.Values)
                    {
                        if ((!v.bDefeated) && recEncounterArea.Contains((Utility.Vector2ToPoint(v.xTransform.v2Pos))))
                        {
                            bGood = true;
                            break;
                        }
                    }

                    if (!bGood)
                    {
                        iSpawnState = 0;
                    }
                }

                #endregion
            }

            #region npc statue
            // Runs once per clear. Starting a wave sets iSpawnState back to 1, and the ending
            // branch clears bInTrap through instruction 1, so this block does not repeat on the
            // next tick.
            if (iSpawnState == 0 && bInTrap && Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                iWavesDefeated++;

                // With the first-NPC flag set, the third clear jumps to wave 4 instead of ending.
                // It swaps that flag for the misted-guy flag and sends instruction 6 so peers swap
                // it too.
                if (iWavesDefeated == 3 && Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.TaiMing_Garden_nFirstNPCEncounter))
                {
                    iWavesDefeated = 4;
                    Program.game.xGameSessionData.henActiveFlags.Remove(FlagCodex.FlagID.TaiMing_Garden_nFirstNPCEncounter);
                    Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID.TaiMing_Garden_nMistedGuy);

                    SendNetworkInstruction(6);
                }

                // Each wave clears the old schedule, resets the tick counter and returns to
                // spawning. Extra timers are added at 2, 3 and 4 players.
                if (iWavesDefeated == 1)
                {
                    xGardenStatueA.xOwner.bDefeated = false;
                    xGardenStatueA.WakeUp();

                    iSpawnState = 1;
                    iSpawnCounter = 0;

                    spawns.Clear();

                    #region Zone 01 Wave 1

                    AddEncounterTimer(0 , EnemyCodex.EnemyTypes.TimeTemple_Worm, new Vector2(443, 1096));
                    AddEncounterTimer(10 , EnemyCodex.EnemyTypes.TimeTemple_Worm, new Vector2(629, 1053));

                    if (Program.game.dixPlayers.Count >= 2)
                    {
                        AddEncounterTimer( 40, EnemyCodex.EnemyTypes.TimeTemple_Worm, new Vector2(662, 1019));
                    }
                    if (Program.game.dixPlayers.Count >= 3)
                    {
                        AddEncounterTimer( 60, EnemyCodex.EnemyTypes.TimeTemple_Worm, new Vector2(437, 1026));
                    }
                    if (Program.game.dixPlayers.Count >= 4)
                    {
                        AddEncounterTimer( 80, EnemyCodex.EnemyTypes.TimeTemple_Worm, new Vector2(540, 1043));
                    }

                    #endregion
                }
                else if (iWavesDefeated == 2)
                {
                    xGardenStatueB.xOwner.bDefeated = false;
                    xGardenStatueB.WakeUp();

                    iSpawnState = 1;
                    iSpawnCounter = 0;

                    spawns.Clear();

                    #region Zone 01 Wave 2

                    AddEncounterTimer( 0, EnemyCodex.EnemyTypes.TimeTemple_Moss, new Vector2(532, 1066));
                    AddEncounterTimer( 10, EnemyCodex.EnemyTypes.TimeTemple_Moss, new Vector2(657, 1016));
                    AddEncounterTimer( 20, EnemyCodex.EnemyTypes.TimeTemple_Worm, new Vector2(621, 1060));
                    AddEncounterTimer( 60, EnemyCodex.EnemyTypes.TimeTemple_Worm, new Vector2(565, 958));

                    if (Program.game.dixPlayers.Count >= 2)
                    {
                        AddEncounterTimer( 40, EnemyCodex.EnemyTypes.TimeTemple_Worm, new Vector2(662, 1019));
                    }
                    if (Program.game.dixPlayers.Count >= 3)
                    {
                        AddEncounterTimer( 61, EnemyCodex.EnemyTypes.TimeTemple_Worm, new Vector2(437, 1026));
                    }
                    if (Program.game.dixPlayers.Count >= 4)
                    {
                        AddEncounterTimer( 80, EnemyCodex.EnemyTypes.TimeTemple_Moss, new Vector2(528, 1132));
                    }

                    #endregion
                }
                else if (iWavesDefeated == 4)
                {
                    iSpawnState = 1;
                    iSpawnCounter = 0;

                    spawns.Clear();

                    #region Zone 01 Wave 4

                    AddEncounterTimer(0, EnemyCodex.EnemyTypes.TimeTemple_Moss, new Vector2(656, 1013));
                    AddEncounterTimer(10, EnemyCodex.EnemyTypes.TimeTemple_Moss, new Vector2(629, 1051));
                    AddEncounterTimer(20, EnemyCodex.EnemyTypes.TimeTemple_Echo, new Vector2(532, 1040));
                    AddEncounterTimer(60, EnemyCodex.EnemyTypes.TimeTemple_Moss, new Vector2(433, 1092));

                    if (Program.game.dixPlayers.Count >= 2)
                    {
                        AddEncounterTimer(40, EnemyCodex.EnemyTypes.TimeTemple_Worm, new Vector2(662, 1019));
                    }
                    if (Program.game.dixPlayers.Count >= 3)
                    {
                        AddEncounterTimer(61, EnemyCodex.EnemyTypes.TimeTemple_Echo, new Vector2(437, 1026));
                    }
                    if (Program.game.dixPlayers.Count >= 4)
                    {
                        AddEncounterTimer(80, EnemyCodex.EnemyTypes.TimeTemple_Moss, new Vector2(528, 1132));
                    }

                    #endregion
                }
                else if (iWavesDefeated == 5)
                {
                    iSpawnState = 1;
                    iSpawnCounter = 0;

                    spawns.Clear();

                    #region Zone 01 Wave 5

                    // Statue B is woken if it is still sleeping and revived otherwise, so it joins
                    // wave 5 in either case.
                    if(xGardenStatueB.enCurrentAction == BasicStatueAI.Action.Sleeping)
                    xGardenStatueB.WakeUp(); //npc guy sends you here to help out, so its helpful
                    else
                        xGardenStatueB.Revive(); //npc guy sends you here to help out, so its helpful

                    AddEncounterTimer(0, EnemyCodex.EnemyTypes.TimeTemple_Moss, new Vector2(532, 1066));
                    AddEncounterTimer(20, EnemyCodex.EnemyTypes.TimeTemple_Echo, new Vector2(621, 1060));
                    AddEncounterTimer(60, EnemyCodex.EnemyTypes.TimeTemple_Worm, new Vector2(565, 958));

                    if (Program.game.dixPlayers.Count >= 2)
                    {
                        AddEncounterTimer(40, EnemyCodex.EnemyTypes.TimeTemple_Statue, new Vector2(662, 1019));
                    }
                    if (Program.game.dixPlayers.Count >= 3)
                    {
                        AddEncounterTimer(61, EnemyCodex.EnemyTypes.TimeTemple_Echo, new Vector2(437, 1026));
                    }
                    if (Program.game.dixPlayers.Count >= 4)
                    {
                        AddEncounterTimer(80, EnemyCodex.EnemyTypes.TimeTemple_Moss, new Vector2(528, 1132));
                    }

                    #endregion
                }
                else
                {
                    // Reached on the third clear without the NPC flag, or on the sixth after wave
                    // 5. Instruction 1 drops the colliders and sets flags, and instruction 4
                    // lowers both fences; each runs locally and is also sent to peers.
                    OnInstruction(1);
                    OnInstruction(4);
                    SendNetworkInstruction(1);
                    SendNetworkInstruction(4);
                }
            }
            #endregion
        }

        /// <summary>
        /// Creates the inner map the first time a tick is used. A second entry at the same tick and
        /// position makes Dictionary.Add throw.
        /// </summary>
        void AddEncounterTimer(int iTimer, EnemyCodex.EnemyTypes enType, Vector2 v2Pos)
        {
            if (!spawns.ContainsKey(iTimer))
            {
                spawns.Add(iTimer, new Dictionary<Vector2, EnemyCodex.EnemyTypes>());
            }

            spawns[iTimer].Add(v2Pos, enType);
        }

        /// <summary>
        /// Plays the teleport spawn effect. On the server it also sends instruction 2 with the
        /// position; a receiver runs instruction 2 through this method, and a non-server role does
        /// not send it again.
        /// </summary>
        void AddSpawnEffect(Vector2 v2EffectPos)
        {
            var vEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2EffectPos, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_TeleportSpawn, RenderMaster.SubRenderLayer.Unregistered));

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                SendNetworkInstruction(2, v2EffectPos.X, v2EffectPos.Y);
        }

        /// <summary>
        /// Fills lxFencePartsBot with five pieces at y 933 and x 620 to 652 in steps of 8, then
        /// registers colTop over them. The list is cleared first, so it holds only these five
        /// pieces.
        /// </summary>
        public void SpawnTopFence()
        {
            lxFencePartsBot.Clear();
            for (int h = 0; h < 5; h++)
            {
                var v = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(620 + 8 * lxFencePartsBot.Count, 933), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered));
                v.xRenderComponent.fVirtualHeight = 0;
                lxFencePartsBot.Add(v);
            }

            colTop = new BoxCollider(new Rectangle(608, 883, 51, 56));
            Program.game.xCollisionMaster.RegisterStaticCollider(colTop);
        }

        /// <summary>
        /// Handles both local calls and network instructions. IDs 0 and 5 start the trap and 1 ends
        /// it. ID 2 plays a spawn effect at afParams[0], afParams[1]; 3 and 4 raise and lower
        /// fences; 6 and 7 repeat flag changes.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                // On first use spawns is still empty, so this state only waits out the 200-tick
                // check. Once the area is clear, wave 1 starts.
                bInTrap = true;
                iSpawnState = 1;

                SpawnTopFence();
            }
            else if (byInstructionID == 1)
            {
                bInTrap = false;

                Program.game.xCollisionMaster.UnregisterStaticCollider(colBot);
                Program.game.xCollisionMaster.UnregisterStaticCollider(colTop);

                Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID.TaiMing_Garden_nMistedGuy);

                // iWavesDefeated goes past 3 only through the NPC-flag jump or instruction 5, so
                // statues-helped is set only when wave 4 was reached. The wave-advance block never
                // runs on a client, so instruction 7 carries this flag to peers.
                if (iWavesDefeated > 3)
                {
                    Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID.TaiMing_Garden_bStatuesHelped);
                    SendNetworkInstruction(7);
                }
            }
            else if (byInstructionID == 2)
            {
                AddSpawnEffect(new Vector2(afParams[0], afParams[1]));
            }
            else if (byInstructionID == 3)
            {
                // Does nothing outside the trap. Inside it, colBot blocks a strip at y 1240 and
                // raising restarts from an empty lxFencePartsTop.
                if (bInTrap)
                {
                    colBot = new BoxCollider(new Rectangle(497, 1240, 76, 20));
                    Program.game.xCollisionMaster.RegisterStaticCollider(colBot);

                    lxFencePartsTop.Clear();

                    iFenceCounter = 0;
                    iFenceState = 1;
                }
            }
            else if (byInstructionID == 4)
            {
                // Restarts lowering from tick 0, covering both fence lists.
                iFenceCounter = 0;
                iFenceState = -1;
            }
            else if (byInstructionID == 5) //debug force trap.
            {
                iSpawnState = 1;

                bInTrap = true;
                // Jumps straight to wave 4 with only its four base entries and none of the
                // per-player extras. The next clear then moves on to wave 5.
                iWavesDefeated = 4;
                iSpawnCounter = 0;

                SpawnTopFence();

                #region Zone 01 Wave 4

                spawns.Clear();

                AddEncounterTimer(0, EnemyCodex.EnemyTypes.TimeTemple_Moss, new Vector2(656, 1013));
                AddEncounterTimer(10, EnemyCodex.EnemyTypes.TimeTemple_Moss, new Vector2(629, 1051));
                AddEncounterTimer(20, EnemyCodex.EnemyTypes.TimeTemple_Echo, new Vector2(532, 1040));
                AddEncounterTimer(60, EnemyCodex.EnemyTypes.TimeTemple_Moss, new Vector2(433, 1092));

                #endregion
            }
            else if (byInstructionID == 6)
            {
                // Repeats on this peer the flag swap made on the third clear.
                Program.game.xGameSessionData.henActiveFlags.Remove(FlagCodex.FlagID.TaiMing_Garden_nFirstNPCEncounter);
                Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID.TaiMing_Garden_nMistedGuy);
            }
            else if (byInstructionID == 7)
            {
                    Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID.TaiMing_Garden_bStatuesHelped);
            }
        }

        public override void OnAdd()
        {
        }
    }
}
