/*
 * Runs a wave-based enemy encounter in one room, plus a side interaction with a character sprite
 * that reacts when stepped on. StartMonkeyBarrelFight registers blocking colliders and starts a
 * spear-fence animation. Update then raises the fences a few frames at a time. On any role but
 * client, Update also spawns a new scripted wave every 90 frames while every tracked enemy is
 * defeated. After the fifth wave, MonkeyBarrelEncounterWon sets a flag, lowers the fences and
 * removes the colliders, then either ends the fight or switches to endless pairs of monkeys.
 * OnInstruction maps byte IDs to these same actions so that networked peers replay them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoG;
using static SoG.Level;
using Behaviours;
using Watchers;
using Microsoft.Xna.Framework;

namespace Bagmen
{
    /// <summary>
    /// Manages the spawning of enemies in the room with the monkey barrel fight.
    /// </summary>
    public class TaiMing_Zone03_SecondFightController : Bagman
    {
        /// <summary>
        /// Gates all spear and spawn logic in Update. StartMonkeyBarrelFight and instruction 4 set
        /// it, and MonkeyBarrelEncounterWon clears it when the encounter ends.
        /// </summary>
        public bool bInMonkeyBarrelFight = false;

        /// <summary>
        /// Every enemy of the current wave: spawned monkeys, revived statue owners and the other
        /// spawns. Update removes defeated entries, and a new wave only starts once the list is
        /// empty.
        /// </summary>
        public List<Enemy> lxMankis = new List<Enemy>();
        /// <summary>
        /// OnAdd fills this with a right-side point (X 545) and a left-side point (X 85). Update
        /// indexes entries 0 and 1 directly, so it must hold at least two.
        /// </summary>
        public List<Vector2> lv2PossibleSpawnLocations = new List<Vector2>();
        /// <summary>
        /// Two box colliders that StartMonkeyBarrelFight registers and MonkeyBarrelEncounterWon
        /// unregisters.
        /// </summary>
        private List<Collider> lcolMonkeyBarrelFightColliders = new List<Collider>();
        /// <summary>
        /// Fence effects, appended two per step while the fences rise; on a win they are switched
        /// to animation 2.
        /// </summary>
        private List<SortedAnimated> lxMonkeyBarrelSpears = new List<SortedAnimated>();

        /// <summary>
        /// Both piles are added to the available piles of every monkey made by SpawnMonkeyHere.
        /// </summary>
        public MonkeyThrowPile xPileRight;
        public MonkeyThrowPile xPileLeft;

        
        // Where the statues go
        public List<BasicStatueAI> lxStatues = new List<BasicStatueAI>();

        // AI stuff
        public Rectangle recHomeRectangle = new Rectangle(96, 123, 450, 193);
        public Rectangle recSpawnForbidden = new Rectangle(421, 88, 152, 84);
        /// <summary>
        /// Wave index. Update bumps 0 to 1 on its first active tick, values 1 to 4 pick the
        /// scripted waves, and reaching 5 enables the win check. Instruction 4 sets it to 10 to
        /// skip straight past the scripted waves.
        /// </summary>
        public int iMonkisSpawned = 0;
        /// <summary>
        /// Advances only on non-client machines while the fight is active. A wave may spawn only on
        /// ticks where this is a multiple of 90.
        /// </summary>
        private int iCounter = 0;
        /// <summary>
        /// 0 means idle. StartMonkeyBarrelFight sets it to 1, and Update then advances it each
        /// tick, placing a fence pair every 6 ticks.
        /// </summary>
        private int iMonkeyBarrelSpearCounter = 0;

        /// <summary>
        /// While set, each spawn tick with an empty room spawns two monkeys whatever the wave
        /// index. MonkeyBarrelEncounterWon returns early instead of ending the fight, so spawning
        /// continues until instruction 3 clears this.
        /// </summary>
        public bool bPostFightMonkeySpawnActive = false;
        

        public SortedAnimated xShiiduMonterOverlay;
        public SortedAnimated xShiidu;
        public SortedAnimated xShiiduOutOfMonter;
        public GroundFlagTrigger xStepOnShiiduTrigger;
        public FlagInteractionTrigger xTalkToShiiduTrigger;
        public Collider colShiiduMonterCollider;
        /// <summary>
        /// Counts accepted steps. Its parity picks the chat bubble, and from 2 onward it sets a
        /// flag.
        /// </summary>
        private int iTimesStepOnShiidu = 0;
        /// <summary>
        /// Frames left before another step is accepted. StepOnShiidu sets it to 45 and Update
        /// counts it down.
        /// </summary>
        public int iShiiduStepCooldown = 0;

        /// <summary>
        /// Builds the two spawn points and the colliders. The colliders are only created here;
        /// registration happens in StartMonkeyBarrelFight.
        /// </summary>
        public override void OnAdd()
        {
            this.lv2PossibleSpawnLocations.Add(new Vector2(545.0F, 282.0F));
            this.lv2PossibleSpawnLocations.Add(new Vector2(085.0F, 292.0F));

            colShiiduMonterCollider = new BoxCollider(185, 116, 31, 28);

            this.lcolMonkeyBarrelFightColliders.Add(new BoxCollider(0, 157, 93, 109));
            this.lcolMonkeyBarrelFightColliders.Add(new BoxCollider(274, 318, 113, 100));
        }

        /// <summary>
        /// Counts non-metal bouncing barrels whose position lies in the rectangle at (92,120) sized
        /// 459x202, covering about x 92 to 550 and y 120 to 321. Positions are rounded to points by
        /// Utility.Vector2ToPoint before the containment test.
        /// </summary>
        public int GetNumberOfActiveBarrels()
        {
            int iCount = 0;
            Rectangle rec = new Rectangle(92, 120, 459, 202);
            foreach (DynamicEnvironment deEnvi in Program.game.xEntityMaster.dixDynamicEnvironment.Values)
            {
                if (rec.Contains(Utility.Vector2ToPoint(deEnvi.xTransform.v2Pos)) && deEnvi.enType == DynamicEnvironmentCodex.ObjectTypes.Puzzlish_TaiMing_MonkeyThrowThing_BouncingBarrel)
                {
                    iCount++;
                }
            }

            return iCount;
        }


        /// <summary>
        /// Spawns one monkey with an initial heading picked from its side of the room. The monkey
        /// is tracked in lxMankis and set to roam the room and use both throw piles.
        /// </summary>
        public void SpawnMonkeyHere(Vector2 v2Pos, ushort iID)
        {
            Vector2 v2RandomDir = Vector2.One;
            // Left-side points get a random up-right heading, for example Next(10)=3 and Next(5)=4
            // give (3,-4), normalized to (0.6,-0.8). Right-side points always head straight left.
            if (v2Pos.X < 300f)
            {
                v2RandomDir.X = CAS.RandomInLogic.Next(10);
                v2RandomDir.Y = -CAS.RandomInLogic.Next(5);
                v2RandomDir = Utility.Normalize(v2RandomDir);
            }
            else
            {
                v2RandomDir.X = -1;
                v2RandomDir.Y = 0;
                v2RandomDir = Utility.Normalize(v2RandomDir);
            }

            // The heading's X and Y go into the spawn parameter array after a leading 2.
            Enemy enn = Program.game._EntityMaster_AddEnemy(iID, EnemyCodex.EnemyTypes.TimeTemple_Monkey, v2Pos, 1, 0f, Enemy.SpawnEffectType.None, false, true, new float[] { 2f, v2RandomDir.X, v2RandomDir.Y });
            this.lxMankis.Add(enn);

            MonkeyAI monkeyBrain = enn.xBehaviour as MonkeyAI;

            // Roam Around The Room (like you do)
            monkeyBrain.recHomeRectangle = new Rectangle(92, 120, 459, 202);

            // Passive behaviour with a 1000-unit aggro range, matching revived statues.
            monkeyBrain.bPassiveMonkey = true;
            monkeyBrain.fAggroDistance = 1000f;

            monkeyBrain.lxPilesAvailable.Add(this.xPileLeft);
            monkeyBrain.lxPilesAvailable.Add(this.xPileRight);

            monkeyBrain.fExtraPickupChance = 0.2f;
        }

        /// <summary>
        /// Brings a placed statue back as part of the current wave. The index must be valid in
        /// lxStatues, and the waves use indices 0 and 1.
        /// </summary>
        public void ReviveStatue(int iWhich, bool bElite)
        {
            lxStatues[iWhich].Revive();

            if (bElite)
            {
                Program.game._Enemy_MakeElite(lxStatues[iWhich].xOwner, true);
                // Only elite revivals are forwarded, as instruction 7 with the statue index, so
                // peers apply the elite status too.
                SendNetworkInstruction(7, iWhich);
            }

            lxStatues[iWhich].fAggroDistance = 1000f;
            // Adding the owner means the wave only counts as cleared once the statue is defeated
            // as well.
            lxMankis.Add(lxStatues[iWhich].xOwner);
        }

        public override void Update()
        {
            if (this.iShiiduStepCooldown > 0)
            {
                // Counts down the step cooldown that StepOnShiidu sets.
                this.iShiiduStepCooldown--;
            }

            // Prune dead guys
            for (int i = 0; i < lxMankis.Count; i++)
            {
                if (lxMankis[i].bDefeated)
                {
                    // The post-decrement makes the next pass re-check index i, which now holds the
                    // element that followed the removed one, so adjacent defeated enemies are not
                    // skipped.
                    lxMankis.RemoveAt(i--);
                }
            }

            if (this.bInMonkeyBarrelFight)
            {
                // Runs on every network role. The counter goes 1, 2, 3, and so on, firing at 6, 12
                // … 42, which gives iWhich 0 to 6. That is seven pairs: small fences stepping 10
                // right from (300,325) and large fences stepping 5 down from (86,205). At iWhich 6
                // the counter resets to 0.
                if (iMonkeyBarrelSpearCounter > 0)
                {
                    iMonkeyBarrelSpearCounter++;
                    if (iMonkeyBarrelSpearCounter % 6 == 0)
                    {
                        int iWhich = (iMonkeyBarrelSpearCounter / 6) - 1;
                        this.lxMonkeyBarrelSpears.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(300f + (10f * iWhich), 325f), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered, WorldRegion.NotLoaded)));
                        this.lxMonkeyBarrelSpears.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(86f, 205f + (5f * iWhich)), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence, RenderMaster.SubRenderLayer.Unregistered, WorldRegion.NotLoaded)));
                        if (iWhich >= 6)
                        {
                            iMonkeyBarrelSpearCounter = 0;
                        }
                    }
                }

                // Clients skip wave spawning and the win check; they reach those actions through
                // OnInstruction.
                if (!(CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client))
                {
                    iCounter++;
                    int iBarrelsActive = GetNumberOfActiveBarrels();

                    int iBarrels = CAS.NumberOfPlayers / 2;

                    int iTotalMonkisToSpawn = 5;
                    // Moves the first active tick from index 0 to 1, so the first wave uses the
                    // index-1 branch.
                    if (iMonkisSpawned == 0)
                    {
                        iMonkisSpawned++;
                    }

                    if (this.lxMankis.Count <= 0)
                    {
                        // 60 + 30 gives a 90-frame spacing between spawn checks, measured on
                        // iCounter.
                        if ((iMonkisSpawned < iTotalMonkisToSpawn || bPostFightMonkeySpawnActive) && iCounter % (60 + 30) == 0)
                        {
                            // Checked first, so post-fight mode overrides the wave index and
                            // always spawns one monkey at each spawn point.
                            if (bPostFightMonkeySpawnActive)
                            {
                                SpawnMonkeyHere(this.lv2PossibleSpawnLocations[0], Enemy.iIDPool++);
                                SpawnMonkeyHere(this.lv2PossibleSpawnLocations[1], Enemy.iIDPool++);
                                iMonkisSpawned++;
                            }
                            else if (iMonkisSpawned == 1)
                            {
                                // Wave 1: a monkey at each spawn point, plus an Echo with 2 or
                                // more players and a Moss with 3 or more.
                                SpawnMonkeyHere(this.lv2PossibleSpawnLocations[0], Enemy.iIDPool++);
                                SpawnMonkeyHere(this.lv2PossibleSpawnLocations[1], Enemy.iIDPool++);

                                // The repeated rectangle is (107,177) sized 435x132, spanning
                                // about x 107 to 542 and y 177 to 309. Each spawn gets a random
                                // point inside it.
                                if (CAS.NumberOfPlayers > 1)
                                    this.lxMankis.Add(Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.TimeTemple_Echo, Utility.RandomizePositionInsideRectangle(new Rectangle((16 * 6) + 11, (16 * 11) + 1, 16 * 27 + 3, 8 * 16 + 4), CAS.RandomInLogic), 1, 0, true, Enemy.SpawnEffectType.None));
                                if (CAS.NumberOfPlayers > 2)
                                {
                                    this.lxMankis.Add(Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.TimeTemple_Moss, Utility.RandomizePositionInsideRectangle(new Rectangle((16 * 6) + 11, (16 * 11) + 1, 16 * 27 + 3, 8 * 16 + 4), CAS.RandomInLogic), 1, 0, false, Enemy.SpawnEffectType.None));
                                    // Non-monkey spawns get this class's home rectangle
                                    // (96,123,450,193), not the one SpawnMonkeyHere gives monkeys.
                                    this.lxMankis[this.lxMankis.Count - 1].xBehaviour.recHomeRectangle = this.recHomeRectangle;
                                }
                                iMonkisSpawned++;
                            }
                            else if (iMonkisSpawned == 2)
                            {
                                // Wave 2: statue 0 as a normal enemy, two Worms and a monkey at a
                                // random spawn point. A Moss is added for 2 or more players and
                                // two more Worms for 3 or more.
                                ReviveStatue(0, false);

                                this.lxMankis.Add(Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.TimeTemple_Worm, Utility.RandomizePositionInsideRectangle(new Rectangle((16 * 6) + 11, (16 * 11) + 1, 16 * 27 + 3, 8 * 16 + 4), CAS.RandomInLogic), 1, 0, false, Enemy.SpawnEffectType.None));
                                this.lxMankis[this.lxMankis.Count - 1].xBehaviour.recHomeRectangle = this.recHomeRectangle;
                                this.lxMankis.Add(Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.TimeTemple_Worm, Utility.RandomizePositionInsideRectangle(new Rectangle((16 * 6) + 11, (16 * 11) + 1, 16 * 27 + 3, 8 * 16 + 4), CAS.RandomInLogic), 1, 0, false, Enemy.SpawnEffectType.None));
                                this.lxMankis[this.lxMankis.Count - 1].xBehaviour.recHomeRectangle = this.recHomeRectangle;
                                SpawnMonkeyHere(this.lv2PossibleSpawnLocations[CAS.RandomInLogic.Next(this.lv2PossibleSpawnLocations.Count)], Enemy.iIDPool++);

                                if (CAS.NumberOfPlayers > 1)
                                {
                                    this.lxMankis.Add(Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.TimeTemple_Moss, Utility.RandomizePositionInsideRectangle(new Rectangle((16 * 6) + 11, (16 * 11) + 1, 16 * 27 + 3, 8 * 16 + 4), CAS.RandomInLogic), 1, 0, false, Enemy.SpawnEffectType.None));
                                    this.lxMankis[this.lxMankis.Count - 1].xBehaviour.recHomeRectangle = this.recHomeRectangle;
                                }
                                if (CAS.NumberOfPlayers > 2)
                                {
                                    this.lxMankis.Add(Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.TimeTemple_Worm, Utility.RandomizePositionInsideRectangle(new Rectangle((16 * 6) + 11, (16 * 11) + 1, 16 * 27 + 3, 8 * 16 + 4), CAS.RandomInLogic), 1, 0, false, Enemy.SpawnEffectType.None));
                                    this.lxMankis[this.lxMankis.Count - 1].xBehaviour.recHomeRectangle = this.recHomeRectangle;
                                    this.lxMankis.Add(Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.TimeTemple_Worm, Utility.RandomizePositionInsideRectangle(new Rectangle((16 * 6) + 11, (16 * 11) + 1, 16 * 27 + 3, 8 * 16 + 4), CAS.RandomInLogic), 1, 0, false, Enemy.SpawnEffectType.None));
                                    this.lxMankis[this.lxMankis.Count - 1].xBehaviour.recHomeRectangle = this.recHomeRectangle;
                                }
                                iMonkisSpawned++;
                            }
                            else if (iMonkisSpawned == 3)
                            {
                                // Wave 3: a monkey at a random spawn point and a Moss, then statue
                                // 1 revived as elite, which also notifies peers.
                                SpawnMonkeyHere(this.lv2PossibleSpawnLocations[CAS.RandomInLogic.Next(this.lv2PossibleSpawnLocations.Count)], Enemy.iIDPool++);
                                this.lxMankis.Add(Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.TimeTemple_Moss, Utility.RandomizePositionInsideRectangle(new Rectangle((16 * 6) + 11, (16 * 11) + 1, 16 * 27 + 3, 8 * 16 + 4), CAS.RandomInLogic), 1, 0, false, Enemy.SpawnEffectType.None));
                                this.lxMankis[this.lxMankis.Count - 1].xBehaviour.recHomeRectangle = this.recHomeRectangle;

                                iMonkisSpawned++;
                                ReviveStatue(1, true);
                            }
                            else if (iMonkisSpawned == 4)
                            {
                                // Wave 4: statue 0 again and an Echo. Extra monkeys, Moss and Worm
                                // are added for 2, 3 and 4 or more players, and the index reaches
                                // 5, enabling the win check below.
                                ReviveStatue(0, false);

                                this.lxMankis.Add(Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.TimeTemple_Echo, Utility.RandomizePositionInsideRectangle(new Rectangle((16 * 6) + 11, (16 * 11) + 1, 16 * 27 + 3, (8 * 16) + 4), CAS.RandomInLogic), 1, 0, true, Enemy.SpawnEffectType.None));
                                iMonkisSpawned++;
                                if (CAS.NumberOfPlayers > 1)
                                {
                                    SpawnMonkeyHere(this.lv2PossibleSpawnLocations[CAS.RandomInLogic.Next(this.lv2PossibleSpawnLocations.Count)], Enemy.iIDPool++);
                                }
                                if (CAS.NumberOfPlayers > 2)
                                {
                                    this.lxMankis.Add(Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.TimeTemple_Moss, Utility.RandomizePositionInsideRectangle(new Rectangle((16 * 6) + 11, (16 * 11) + 1, 16 * 27 + 3, 8 * 16 + 4), CAS.RandomInLogic), 1, 0, false, Enemy.SpawnEffectType.None));
                                    this.lxMankis[this.lxMankis.Count - 1].xBehaviour.recHomeRectangle = this.recHomeRectangle;
                                }
                                if (CAS.NumberOfPlayers > 3)
                                {
                                    SpawnMonkeyHere(this.lv2PossibleSpawnLocations[CAS.RandomInLogic.Next(this.lv2PossibleSpawnLocations.Count)], Enemy.iIDPool++);
                                    this.lxMankis.Add(Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.TimeTemple_Worm, Utility.RandomizePositionInsideRectangle(new Rectangle((16 * 6) + 11, (16 * 11) + 1, 16 * 27 + 3, 8 * 16 + 4), CAS.RandomInLogic), 1, 0, false, Enemy.SpawnEffectType.None));
                                    this.lxMankis[this.lxMankis.Count - 1].xBehaviour.recHomeRectangle = this.recHomeRectangle;
                                }

                            }
                            else
                            {
                                SpawnMonkeyHere(this.lv2PossibleSpawnLocations[0], Enemy.iIDPool++);
                                SpawnMonkeyHere(this.lv2PossibleSpawnLocations[1], Enemy.iIDPool++);
                                iMonkisSpawned++;
                            }

                        }
                    }

                    // Runs on every tick the room is empty once five waves have passed. In
                    // post-fight mode the spawn branch above has usually just refilled the list,
                    // and on ticks when it has not, the win method returns early.
                    if (this.lxMankis.Count == 0 && iMonkisSpawned >= iTotalMonkisToSpawn)
                    {
                        MonkeyBarrelEncounterWon();
                    }
                }
            }

        }

        /// <summary>
        /// Handles the end of the waves. On the first call it sets the win flag, lowers the fences,
        /// removes the colliders and either ends the fight or starts post-fight spawning. Later
        /// calls only end the fight once post-fight spawning has been turned off.
        /// </summary>
        public void MonkeyBarrelEncounterWon()
        {
            // The flag is set below on the first win, so repeat calls land here. This path breaks
            // metal barrels locally and forwards instruction 6, skipping the fence and collider
            // steps.
            if (CAS.Flags.Contains(FlagCodex.FlagID.TaiMing_Zone04_FightOne_Monkey_IsDead))
            {
                if (!bPostFightMonkeySpawnActive)
                {
                    bInMonkeyBarrelFight = false;
                    foreach (DynamicEnvironment ddtEntity in Program.game.xEntityMaster.dixDynamicEnvironment.Values)
                    {
                        if (ddtEntity.enType == DynamicEnvironmentCodex.ObjectTypes.Puzzlish_TaiMing_MonkeyThrowThing_BouncingBarrel_Metal)
                        {
                            ((MonkeyThrowThing_BouncingBarrel)ddtEntity).MetalBreak();
                        }
                    }
                    SendNetworkInstruction(6);
                }
                return;
            }

            // If either later-stage flag is already set, the fight ends at once. Otherwise the
            // room switches to endless monkey pairs, which only stop after instruction 3.
            bool bFightAlreadyWasOver = CAS.Flags.Contains(FlagCodex.FlagID.TaiMing_Zone04_FightOne_WallOfMonkeys_IsDead) || CAS.Flags.Contains(FlagCodex.FlagID.TaiMing_Zone04_FightTwo_Shidu_SpiritIsPresent);

            if (bFightAlreadyWasOver)
            {
                bInMonkeyBarrelFight = false;

                foreach (DynamicEnvironment ddtEntity in Program.game.xEntityMaster.dixDynamicEnvironment.Values)
                {
                    if (ddtEntity.enType == DynamicEnvironmentCodex.ObjectTypes.Puzzlish_TaiMing_MonkeyThrowThing_BouncingBarrel_Metal)
                    {
                        ((MonkeyThrowThing_BouncingBarrel)ddtEntity).MetalBreak();
                    }
                }
                SendNetworkInstruction(6);
            }
            else
            {
                this.bPostFightMonkeySpawnActive = true;                
            }

            // Setting this flag sends every later call into the early-return path above.
            CAS.Flags.Add(FlagCodex.FlagID.TaiMing_Zone04_FightOne_Monkey_IsDead);

            // Animation 2 on the fences and removing the blocking colliders together reopen the
            // room's exits.
            foreach (SortedAnimated sanSpr in this.lxMonkeyBarrelSpears)
                sanSpr.xRenderComponent.AsAnimated().SwitchAnimation(2);
            foreach (Collider colColl in this.lcolMonkeyBarrelFightColliders)
                Program.game.xCollisionMaster.UnregisterCollider(colColl);

            // Only the server forwards instruction 1, so peers run this method once each.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                SendNetworkInstruction(1);
        }


        /// <summary>
        /// Guarded so repeated calls do nothing while the fight runs. It registers the character's
        /// collider and both fight colliders, then sets the spear counter to 1 so Update begins
        /// raising the fences.
        /// </summary>
        public void StartMonkeyBarrelFight()
        {
            if (bInMonkeyBarrelFight)
                return;

            bInMonkeyBarrelFight = true;

            Program.game.xCollisionMaster.RegisterStaticCollider(colShiiduMonterCollider);

            for (int i = 0; i < lcolMonkeyBarrelFightColliders.Count; i++)
                Program.game.xCollisionMaster.RegisterStaticCollider(lcolMonkeyBarrelFightColliders[i]);
            iMonkeyBarrelSpearCounter = 1;
        }

        /// <summary>
        /// Reacts to the character being stepped on, with a 45-frame cooldown between accepted
        /// steps.
        /// </summary>
        public void StepOnShiidu()
        {
            // A step arriving with 1 to 9 frames left pushes the cooldown back up to 10 and is
            // rejected. For example, cooldown 3 becomes 10, so continuous stepping never gets
            // through until the player stays off for 10 frames.
            if (iShiiduStepCooldown > 0 && iShiiduStepCooldown < 10)
            {
                iShiiduStepCooldown = 10;
            }

            if (iShiiduStepCooldown > 0)
                return;

            // Only reached with the cooldown at 0.
            this.iShiiduStepCooldown = 45;

            this.iTimesStepOnShiidu++;

            Program.game.xSoundSystem.PlayCue("Knight_Damage", this.xShiidu.xTransform.v2Pos);
            // Two star particles start at (204,183). Any positive X in their random velocity is
            // negated, so they never drift right.
            for (int i = 0; i < 2; i++)
            {
                Vector2 v2RandomVelocity = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 1f;
                if (v2RandomVelocity.X>0)
                {
                    v2RandomVelocity.X *= -1;
                }
                IEffect e = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(new Vector2(204f, 183f), SortedAnimated.SortedAnimatedEffects._HitEffect_SmashStarParticleB, v2RandomVelocity, 30, 5, 0.98f, RenderMaster.SubRenderLayer.Unregistered));
                e.xRenderComponent.fVirtualHeight = 100f;
            }
            // Set on the second accepted step and again on each later one.
            if (iTimesStepOnShiidu >= 2)
            {
                CAS.Flags.Add(FlagCodex.FlagID.TaiMing_Zone04_FightTwo_ShieldStomping_GotHelp_2);
            }

            


            // Odd step counts show bubble 01 and even counts show bubble 02, both at (204,179) for
            // 120 frames.
            if (iTimesStepOnShiidu % 2 == 1)
            {
                Program.game._EntityMaster_AddWatcher(new ArbitraryChatBubble(new Vector2(16f * 12.75f, 179f), "TaiMing_Shiidu_SteppedOn01", true, 120, -1, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"), true);
            }
            else
            {
                Program.game._EntityMaster_AddWatcher(new ArbitraryChatBubble(new Vector2(16f * 12.75f, 179f), "TaiMing_Shiidu_SteppedOn02", true, 120, -1, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"), true);

            }
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                SendNetworkInstruction(5);
        }
        /// <summary>
        /// Dispatches network instructions to the same actions used locally. IDs 0, 1, 5 and 6
        /// replay the start, the win, a step and the barrel break. IDs 2, 3, 4 and 7 change state
        /// directly.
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
            else if (byInstructionID == 2)
            {

                // Instruction 2 removes the character: the step trigger stops setting a flag, the
                // talk trigger and sprite are destroyed, and its collider is switched off.
                this.xStepOnShiiduTrigger.enFlagToTrigger = FlagCodex.FlagID.Null;

                this.xTalkToShiiduTrigger.bToBeDestroyed = true;
                this.xShiidu.bToBeDestroyed = true;

                this.colShiiduMonterCollider.bIsActive = false;

                // Swaps the spirit-present flag for the wall-of-monkeys flag. That flag also makes
                // a later first win end the fight at once.
                CAS.Flags.Remove(FlagCodex.FlagID.TaiMing_Zone04_FightTwo_Shidu_SpiritIsPresent);
                CAS.Flags.Add(FlagCodex.FlagID.TaiMing_Zone04_FightOne_WallOfMonkeys_IsDead);
                // Each machine grants the shield to its own local player, and only if that player
                // does not already have it.
                if (!CAS.LocalPlayer.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._Shield_Shiidu))
                {
                    Program.game._Item_PickUp(ItemCodex.ItemTypes._Shield_Shiidu, CAS.LocalPlayer, true);

                }
                
            }
            else if (byInstructionID == 3)
            {
                // Ending post-fight mode lets the next empty-room check in
                // MonkeyBarrelEncounterWon end the fight.
                this.bPostFightMonkeySpawnActive = false;
            }
            else if (byInstructionID == 4)
            {
                // Puts a peer straight into post-fight mode. Index 10 is above the five scripted
                // waves, so none of them run.
                this.bInMonkeyBarrelFight = true;
                this.bPostFightMonkeySpawnActive = true;

                this.iMonkisSpawned = 10;
            }
            else if (byInstructionID == 5)
            {
                StepOnShiidu();
            }
            else if (byInstructionID == 6)
            {

                foreach (DynamicEnvironment ddtEntity in Program.game.xEntityMaster.dixDynamicEnvironment.Values)
                {
                    if (ddtEntity.enType == DynamicEnvironmentCodex.ObjectTypes.Puzzlish_TaiMing_MonkeyThrowThing_BouncingBarrel_Metal)
                    {
                        ((MonkeyThrowThing_BouncingBarrel)ddtEntity).MetalBreak();
                    }
                }
            }
            else if (byInstructionID == 7)
            {
                // The statue index arrives as a float and is truncated to an int.
                int iWhich = (int)afParams[0];
                Program.game._Enemy_MakeElite(lxStatues[iWhich].xOwner, true);

            }
        }

    }
}
