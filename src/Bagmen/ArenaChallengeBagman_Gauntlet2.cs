/*
 * Runs a staged arena gauntlet as a per-frame state machine. Update moves iEncounterStage through
 * open stages, where doors open and enemies stream in from a spawn queue, and closing stages,
 * where doors shut and the game waits for the arena to empty. The sequence ends at stage 8 with a
 * completion flag and a cutscene. Clients return before the stage logic and are kept in step by
 * numbered instructions that OnInstruction handles. Every spawn funnels into the last SpawnEnemy
 * overload, which records the enemy in lxEnemies; Guardians and RiftCrystals first wait 38 ticks
 * in lxFFSpawn behind a teleport effect. ActiveEnemies, the size of both lists together, gates
 * spawning and stage changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Bagmen
{
    /// <summary>
    /// Host-side gauntlet controller. iCounter and iEncounterStage together decide what each Update
    /// tick does, and iCounter is reset to 0 on every stage change.
    /// </summary>
    public class ArenaChallengeBagman_Gauntlet2 : ArenaChallengeBagman
    {
        public int ActiveEnemies
        {
            get
            {
                // Pending teleport spawns count as active, so a stage waiting for an empty arena
                // cannot pass during the 38-tick delay before a Guardian or RiftCrystal appears.
                return lxEnemies.Count + lxFFSpawn.Count;
            }
        }
        /// <summary>
        /// Holds every enemy spawned by this class plus the phase boss once stage 2 adds it.
        /// Defeated entries are pruned at the start of each host tick.
        /// </summary>
        public List<SoG.Enemy> lxEnemies = new List<SoG.Enemy>();
        /// <summary>
        /// Deferred spawns, each ticking its own counter until it becomes a real enemy at its
        /// stored position.
        /// </summary>
        public List<FFSpawn> lxFFSpawn = new List<FFSpawn>();
        /// <summary>
        /// Tick counter within the current stage. Update adds 1 each host tick, and the closing
        /// stages 1, 3, 5 and 7 add a second 1, so they count two per tick.
        /// </summary>
        public int iCounter;
        /// <summary>
        /// Incremented by every real spawn and reset to 0 when stages 1, 3 and 5 hand over. Nothing
        /// in this class reads it.
        /// </summary>
        public int iMonstersSpawned;
        public SoG.Boss xPhaseMan;
        public SoG.Enemy xLivingPuzzleBlock;
        public SoG.ScreenFade xScreenFade;
        /// <summary>
        /// Stages 0 to 8 have branches in Update, and a negative value halts the host logic.
        /// Instruction 5 sets 0, and instruction 10 sets 16, which matches no branch, so only the
        /// shared per-tick work keeps running.
        /// </summary>
        public int iEncounterStage;

        private SoG.Game1 master;
        /// <summary>
        /// Door spawn points. Enemies appear here and then walk toward a randomised point inside
        /// the arena.
        /// </summary>
        public Vector2 v2SpawnLeft = new Vector2(279, 329);
        public Vector2 v2SpawnTop = new Vector2(515, 234);
        public Vector2 v2SpawnRight = new Vector2(751, 322);

        public List<SoG.SortedAnimated> lxConfettiLol = new List<SoG.SortedAnimated>();
        /// <summary>
        /// Seeded with a fixed 100, so each instance produces the same sequence of target offsets
        /// and random type picks.
        /// </summary>
        public Random knark = new Random(100);

        //input spawn and wave queue
        public List<OpenGatesAtEnemyClear.GauntletSpawn> lxSpawnQueue = new List<OpenGatesAtEnemyClear.GauntletSpawn>();
        /// <summary>
        /// Waves waiting to replace lxSpawnQueue once it drains and the arena is clear. Only stage
        /// 4 adds to it.
        /// </summary>
        public List<List<OpenGatesAtEnemyClear.GauntletSpawn>> lxSpawnQueueQueue = new List<List<OpenGatesAtEnemyClear.GauntletSpawn>>();

        public ArenaChallengeBagman_Gauntlet2(SoG.Boss xPhaseMan, SoG.Enemy xLivingPuzzleBlock)
            : base()
        {
            this.xLivingPuzzleBlock = xLivingPuzzleBlock;
            this.xPhaseMan = xPhaseMan;

            int iMaxPlayerLevel = 26;
            int iWishedLevel;
            // Player level is capped at 26 and averaged with 10. For example, level 40 gives (10 +
            // 26) / 2 = 18, and level 8 gives 18 / 2 = 9 after integer division.
            iWishedLevel = 10 + Math.Min(iMaxPlayerLevel, SoG.Program.game.xGameSessionData.xMainCharacter.xViewStats.iLevel);
            iWishedLevel /= 2;

            // The two pre-placed special enemies are scaled at construction, with a lower base
            // than the (15 + level) / 2 formula used for wave spawns.
            BossRefightBagman.ScaleEnemy(xLivingPuzzleBlock, IEnemyScalingMethod.ScalingMethod.PLAYER_AVERAGE_LEVEL, iWishedLevel);
            BossRefightBagman.ScaleEnemy(xPhaseMan, IEnemyScalingMethod.ScalingMethod.PLAYER_AVERAGE_LEVEL, iWishedLevel);

            master = SoG.Program.game;
        }

        public override void OnAdd()
        {
            SoG.Game1 game = SoG.Program.game;

            // Door animation effects, placed roughly at the three spawn points: left near (279,
            // 329), right near (751, 322) and top near (515, 234).
            rcLeftDoor1 = game._EffectMaster_AddEffect(new SoG.SortedAnimated(new Vector2(283, 322), SoG.SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_LeftDoor1, SoG.RenderMaster.SubRenderLayer.Unregistered));
            rcLeftDoor2 = game._EffectMaster_AddEffect(new SoG.SortedAnimated(new Vector2(283, 322), SoG.SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_LeftDoor2, SoG.RenderMaster.SubRenderLayer.Unregistered));
            rcRightDoor1 = game._EffectMaster_AddEffect(new SoG.SortedAnimated(new Vector2(750, 322), SoG.SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_RightDoor1, SoG.RenderMaster.SubRenderLayer.Unregistered));
            rcRightDoor2 = game._EffectMaster_AddEffect(new SoG.SortedAnimated(new Vector2(750, 322), SoG.SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_RightDoor2, SoG.RenderMaster.SubRenderLayer.Unregistered));
            rcTopDoor = game._EffectMaster_AddEffect(new SoG.SortedAnimated(new Vector2(516, 243), SoG.SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_TopDoor, SoG.RenderMaster.SubRenderLayer.Unregistered));

            // Only the closed middle collider starts active. All seven are registered so they can
            // be switched on and off later rather than added again.
            colLeft1.bIsActive = false;
            colLeft2.bIsActive = false;
            colMid1.bIsActive = false;
            colMid2.bIsActive = false;
            colMidClosed.bIsActive = true;
            colRight1.bIsActive = false;
            colRight2.bIsActive = false;

            game.xCollisionMaster.RegisterStaticCollider(colLeft1);
            game.xCollisionMaster.RegisterStaticCollider(colLeft2);
            game.xCollisionMaster.RegisterStaticCollider(colMid1);
            game.xCollisionMaster.RegisterStaticCollider(colMid2);
            game.xCollisionMaster.RegisterStaticCollider(colMidClosed);
            game.xCollisionMaster.RegisterStaticCollider(colRight1);
            game.xCollisionMaster.RegisterStaticCollider(colRight2);
        }

        public override void Update()
        {
            // Runs for host and client alike. Setting the field to null means the fade-out watcher
            // is added just once after the block's HP reaches 0.
            if (xLivingPuzzleBlock != null && xLivingPuzzleBlock.xBaseStats.iHP <= 0)
            {
                SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xLivingPuzzleBlock.xRenderComponent, 180, 1f, 0f), true);
                xLivingPuzzleBlock = null;
            }

            // The challenge timer advances on every non-cutscene tick, on clients too, because
            // this sits before the role check.
            if (!master.xCutsceneMaster.bInCutscene)
                master.xChallengeData.AddTime(1);
            
            // client can not do any of this
            if (SoG.Program.game.xNetworkInfo.enCurrentRole == SoG.NetworkHelperInterface.NetworkRole.Client)
                return;

            // A negative stage stops the host logic. Like the client return, it also skips
            // base.Update at the end.
            if (iEncounterStage < 0)
                return;

            // Each pending teleport spawn ticks once per host tick. At 38 it goes through the
            // FFSpawn overload, which passes bFromFFSpawn and so is not deferred again, and i--
            // keeps the next entry from being skipped after RemoveAt.
            for (int i = 0; i < lxFFSpawn.Count; i++)
            {
                lxFFSpawn[i].iCounter++;
                if (lxFFSpawn[i].iCounter == 38)
                {
                    SpawnEnemy(lxFFSpawn[i].xToSpawn, lxFFSpawn[i].v2SpawnPlace);
                    lxFFSpawn.RemoveAt(i--);
                }
            }


            iCounter++;
            // Walks the enemies backwards-safely with i--, dropping defeated ones.
            for (int i = 0; i < lxEnemies.Count; i++)
            {
                // remove defeated foes
                if (lxEnemies[i].bDefeated)
                    lxEnemies.RemoveAt(i--);

                else if (!new Rectangle(190, 214, 652, 489).Contains(SoG.Utility.Vector2ToPoint(lxEnemies[i].xTransform.v2Pos))) //original arena bounds
                    SoG.Program.game._Enemy_TakeArbitraryDamage(lxEnemies[i], 9999, 0);
            }

            //Open catch everything level 0
            if (iEncounterStage == 0)
            {
                // Stage 0 does nothing for its first 120 ticks. The queue is built exactly on tick
                // 120.
                if (iCounter < 120)
                    return;

                if (iCounter == 120)
                {
                    //GENERATE LIST
                    lxSpawnQueue = new List<OpenGatesAtEnemyClear.GauntletSpawn>();
                    //5+
                    lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.BrawlerBot));
                    // The second BrawlerBot is elite only with more than two players.
                    lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.BrawlerBot, SoG.CAS.NumberOfPlayers > 2));
                    lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.Guardian));
                    lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.Wisp));
                    lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.Pecko));
                    //5+X
                    for (int i = 0; i < (SoG.CAS.NumberOfPlayers / 2); i++)
                        lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.BrawlerBot));
                    // Both loops add NumberOfPlayers / 2 entries by integer division: 0 for one
                    // player, 1 for two or three, 2 for four.
                    lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.Guardian));
                    for (int i = 0; i < (SoG.CAS.NumberOfPlayers / 2); i++)
                        lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.Wisp));
                    //5+X+Elites
                    lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.BrawlerBot, true));
                    lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.Guardian));
                    if (SoG.CAS.NumberOfPlayers > 1) // For 2-4
                    {
                        lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.Pecko));

                        lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.BrawlerBot, true));
                        if (SoG.CAS.NumberOfPlayers == 4) // For 4 only
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.BrawlerBot, true));
                        lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.Guardian));
                        lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.Wisp));
                        lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.Wisp));
                    }

                    //BonusWisp
                    lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.Wisp));
                    // Queue length is 9 for one player, 16 for two or three, and 19 for four.
                    lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.BrawlerBot));

                    // All three doors open on the same tick the queue is built, so the spawn
                    // cadence below has open doors.
                    OpenLeftDoor();
                    OpenRightDoor();
                    OpenTopDoor();

                    // Adds a box collider rotated -44 degrees at (247, 302) near the left door.
                    master.xCollisionMaster.RegisterStaticCollider(new SoG.BoxCollider(new Rectangle(247, 302, 56, 23), MathHelper.ToRadians(-44)));
                }

                // Spawn period in ticks, shrinking by 10 per player. With two players it is 210:
                // at ticks 210, 420 and so on the left then right door spawn, 20 ticks later right
                // then left, and 20 ticks after that the top door, so up to five per period.
                int iSpawnCorner = 230 - 10 * SoG.Program.game.dixPlayers.Count;
                // The cap of 5 + NumberOfPlayers is checked once per tick. Both spawns in one tick
                // still go ahead, so the count can end up one over the cap. If the arena is at the
                // cap on a cadence tick, that slot is lost until the next period.
                if (ActiveEnemies < 5 + SoG.CAS.NumberOfPlayers && lxSpawnQueue.Count > 0)
                {
                    if (iCounter % (iSpawnCorner) == 0)
                    {
                        SpawnEnemyFromQueueIfPossible(0);
                        SpawnEnemyFromQueueIfPossible(2);
                    }
                    if ((iCounter - 20) % (iSpawnCorner) == 0)
                    {
                        SpawnEnemyFromQueueIfPossible(2);
                        SpawnEnemyFromQueueIfPossible(0);
                    }
                    if ((iCounter - 40) % (iSpawnCorner) == 0)
                    {
                        SpawnEnemyFromQueueIfPossible(1);
                    }
                }

                // The stage ends as soon as the queue is empty, even with enemies still alive.
                // Stage 1 then waits for them to die.
                if (lxSpawnQueue.Count == 0)
                {
                    iEncounterStage = 1;
                    iCounter = 0;
                }
            }
            //close, end super
            else if (iEncounterStage == 1)
            {
                // Counts twice per tick here, so the doors close after 30 ticks. Because the
                // counter starts at 0 and moves in steps of 2, it lands exactly on 60.
                iCounter++;
                if (iCounter == 60)
                {
                    // Doors shut on tick 60 while the closing-stage branch waits for the counter
                    // to reach 120 and the arena to clear.
                    CloseRightDoor();
                    CloseTopDoor();
                    CloseLeftDoor();
                }
                else if (iCounter >= 120 && ActiveEnemies == 0)
                {
                    // Doors reopen for the rift-crystal stage only once the arena is empty.
                    OpenLeftDoor();
                    OpenRightDoor();
                    OpenTopDoor();
                    iEncounterStage = 2;
                    iCounter = 0;
                    iMonstersSpawned = 0;

                    // Rift crystal count is 2 for one player, 4 for two, 6 for three and 7 for
                    // four.
                    int p = SoG.Program.game.dixPlayers.Count;
                    // A zero target makes SpawnEnemy use the given position, and a RiftCrystal is
                    // deferred, so each crystal shows a teleport mark there and appears 38 ticks
                    // later.
                    SpawnEnemy(SoG.EnemyCodex.EnemyTypes.RiftCrystal, new Vector2(373, 426), Vector2.Zero);
                    SpawnEnemy(SoG.EnemyCodex.EnemyTypes.RiftCrystal, new Vector2(645, 426), Vector2.Zero);
                    if (p >= 2)
                    {
                        SpawnEnemy(SoG.EnemyCodex.EnemyTypes.RiftCrystal, new Vector2(564, 379), Vector2.Zero);
                        SpawnEnemy(SoG.EnemyCodex.EnemyTypes.RiftCrystal, new Vector2(564, 480), Vector2.Zero);
                    }
                    if (p >= 3)
                    {
                        SpawnEnemy(SoG.EnemyCodex.EnemyTypes.RiftCrystal, new Vector2(465, 480), Vector2.Zero);
                        SpawnEnemy(SoG.EnemyCodex.EnemyTypes.RiftCrystal, new Vector2(515, 309), Vector2.Zero);
                    }
                    if (p >= 4)
                    {
                        SpawnEnemy(SoG.EnemyCodex.EnemyTypes.RiftCrystal, new Vector2(515, 565), Vector2.Zero);
                    }
                }
            }
            else if (iEncounterStage == 2)
            {
                int p = SoG.Program.game.dixPlayers.Count;

                // Stage 2 timeline: the first pair spawns on tick 60, a second pair on tick 180
                // with more than two players, the phase boss on tick 280, and the hand-over on
                // tick 300.
                if (iCounter == 280)
                {
                    // The boss is not created here. The existing instance is moved to the top
                    // door, reactivated and tracked, and instruction 11 makes clients do the same.
                    xPhaseMan.xTransform.v2Pos = v2SpawnTop;
                    xPhaseMan.xBehaviour.bActive = true;
                    lxEnemies.Add(xPhaseMan);

                    //tell client to re-add it.
                    SendNetworkInstruction(11);
                }
                if (iCounter == 60)
                {
                    // Both targets are offsets around (351, 341) on the left side. The Guardian is
                    // deferred, so it appears at its target after 38 ticks, not at v2SpawnRight.
                    SpawnEnemy(SoG.EnemyCodex.EnemyTypes.BrawlerBot, v2SpawnLeft, new Vector2(351, 341) + new Vector2(-20 + knark.Next(40), -30 + knark.Next(60)), true);
                    SpawnEnemy(SoG.EnemyCodex.EnemyTypes.Guardian, v2SpawnRight, new Vector2(351, 341) + new Vector2(-20 + knark.Next(40), -30 + knark.Next(60)));
                }
                if (p > 2 && iCounter == 180)
                {
                    SpawnEnemy(SoG.EnemyCodex.EnemyTypes.Guardian, v2SpawnLeft, new Vector2(351, 341) + new Vector2(-20 + knark.Next(40), -30 + knark.Next(60)));
                    // This elite BrawlerBot aims for the right side around (674, 347). Its partner
                    // Guardian is again deferred to a left-side target.
                    SpawnEnemy(SoG.EnemyCodex.EnemyTypes.BrawlerBot, v2SpawnRight, new Vector2(674, 347) + new Vector2(-20 + knark.Next(40), -30 + knark.Next(60)), true);
                }

                // Stage 2 ends on a fixed tick regardless of enemies. Stage 3 does the waiting.
                if (iCounter == 60 * 5)
                {
                    iEncounterStage = 3;
                    iCounter = 0;
                }
            }
            //close, end super
            else if (iEncounterStage == 3)
            {
                iCounter++;
                // Stage 3 counts twice per tick like stage 1, so the doors shut on tick 60 after
                // 30 ticks.
                if (iCounter == 60)
                {
                    CloseRightDoor();
                    CloseTopDoor();
                    CloseLeftDoor();
                }
                else if ((!lxEnemies.Contains(xPhaseMan) || iCounter % (60 * 20) != 580 || lxEnemies.Count >= 5) && iCounter >= 120 && ActiveEnemies == 0)
                {
                    // Reached once the counter is at least 120 and ActiveEnemies is 0. With
                    // ActiveEnemies at 0, lxEnemies is empty, so !Contains(xPhaseMan) is true and
                    // the bracketed clause holds by itself. The doors stay shut until stage 4 tick
                    // 60.
                    iEncounterStage = 4;
                    iCounter = 0;
                    iMonstersSpawned = 0;
                }
            }
            //Open swarms level 1
            else if (iEncounterStage == 4)
            {
                // Doors open on tick 60, and the wave list follows on tick 120.
                if (iCounter == 60)
                {
                    OpenTopDoor();
                    OpenLeftDoor();
                    OpenRightDoor();
                }
                // The first wave holds 7 entries for one player, 10 for two, 13 for three and 16
                // for four.
                if (iCounter == 120)
                {
                    //GENERATE LIST
                    lxSpawnQueue = new List<OpenGatesAtEnemyClear.GauntletSpawn>();
                    //5+
                    lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.FrostlingRogue));
                    lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.FrostlingScoundrel));
                    lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.GiftBoxMelee));
                    lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.GiftBoxRanged));
                    lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.Yeti));
                    lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.BlueSlime));
                    lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.BlueSlime));

                    if (SoG.CAS.NumberOfPlayers > 1) // For 2-4
                    {
                        lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.FrostlingScoundrel));
                        lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.Yeti));
                        lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.GiftBoxRanged));
                    }
                    if (SoG.CAS.NumberOfPlayers > 2) // For typical parties
                    {
                        lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.BlueSlime));
                        lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.GiftBoxMelee));
                        lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.GiftBoxRanged));
                    }
                    if (SoG.CAS.NumberOfPlayers > 3) // For 4p
                    {
                        lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.Yeti));
                        lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.FrostlingScoundrel));
                        lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.FrostlingScoundrel));
                    }

                    // A second wave of 5, 7, 9 or 11 entries for one to four players is parked in
                    // lxSpawnQueueQueue. It starts only after the first wave is fully spawned and
                    // killed.
                    List<OpenGatesAtEnemyClear.GauntletSpawn> lxSpawnQueue2 = new List<OpenGatesAtEnemyClear.GauntletSpawn>();
                    lxSpawnQueue2.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.LivingPuzzleBlock));
                    lxSpawnQueue2.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.FrostlingScoundrel));
                    lxSpawnQueue2.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.FrostlingRogue, true));
                    lxSpawnQueue2.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.FrostlingScoundrel, true));
                    lxSpawnQueue2.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.LivingPuzzleBlock));
                    if (SoG.CAS.NumberOfPlayers > 1) // For 2-4
                    {
                        lxSpawnQueue2.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.FrostlingScoundrel));
                        lxSpawnQueue2.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.GiftBoxRanged));
                    }
                    if (SoG.CAS.NumberOfPlayers > 2) // For typical parties
                    {
                        lxSpawnQueue2.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.BlueSlime));
                        lxSpawnQueue2.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.GiftBoxRanged));
                    }
                    if (SoG.CAS.NumberOfPlayers > 3) // For 4p
                    {
                        lxSpawnQueue2.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.Yeti));
                        lxSpawnQueue2.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.FrostlingRogue));
                    }

                    lxSpawnQueueQueue.Add(lxSpawnQueue2);
                }

                // Same cadence as stage 0.
                int iSpawnCorner = 230 - 10 * SoG.Program.game.dixPlayers.Count;
                // Unlike stage 0, there is no ActiveEnemies cap here. Queued enemies keep coming
                // every period until the queue is empty.
                if (lxSpawnQueue.Count > 0)
                {
                    if (iCounter % (iSpawnCorner) == 0)
                    {
                        SpawnEnemyFromQueueIfPossible(0);
                        SpawnEnemyFromQueueIfPossible(2);
                    }
                    if ((iCounter - 20) % (iSpawnCorner) == 0)
                    {
                        SpawnEnemyFromQueueIfPossible(2);
                        SpawnEnemyFromQueueIfPossible(0);
                    }
                    if ((iCounter - 40) % (iSpawnCorner) == 0)
                    {
                        SpawnEnemyFromQueueIfPossible(1);
                    }
                }
                else if (iCounter > 120 && ActiveEnemies == 0)
                {
                    // Before tick 120 the queue is empty (stage 0 only ends with it empty), and
                    // the iCounter > 120 guard stops the stage from ending before its waves are
                    // built.
                    if (lxSpawnQueueQueue.Count == 0)
                    {
                        iEncounterStage = 5;
                        iCounter = 0;
                    }
                    else
                    {
                        // The next wave reuses the running iCounter, so spawning resumes at the
                        // next cadence tick rather than restarting at 120.
                        lxSpawnQueue = lxSpawnQueueQueue[0];
                        lxSpawnQueueQueue.RemoveAt(0);
                    }
                }
            }
            //close, end swarms
            else if (iEncounterStage == 5)
            {
                // Double counting again: the doors shut on tick 60, and the stage passes once the
                // counter reaches 120 and the arena is clear.
                iCounter++;
                if (iCounter == 60)
                {
                    CloseRightDoor();
                    CloseTopDoor();
                    CloseLeftDoor();
                }
                else if (iCounter >= 120 && ActiveEnemies == 0)
                {
                    // Doors reopen immediately on entering stage 6.
                    OpenLeftDoor();
                    OpenRightDoor();
                    OpenTopDoor();
                    iEncounterStage = 6;
                    iCounter = 0;
                    iMonstersSpawned = 0;
                }
            }
            //Open elites + boss level 2
            else if (iEncounterStage == 6)
            {
                // Stage 6's single queue holds 5 entries for one player, 7 for two, 10 for three
                // and 13 for four, and it includes one FrostlingBoss.
                if (iCounter == 120)
                {
                    //GENERATE LIST
                    lxSpawnQueue = new List<OpenGatesAtEnemyClear.GauntletSpawn>();
                    //5+
                    lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.FrostlingRogue));
                    lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.FrostlingScoundrel));
                    lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.GiftBoxMelee));
                    lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.GiftBoxRanged));
                    lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.FrostlingBoss));

                    if (SoG.CAS.NumberOfPlayers > 1) // For 2-4
                    {
                        lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.FrostlingScoundrel));
                        lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.Yeti));
                    }
                    if (SoG.CAS.NumberOfPlayers > 2) // For typical parties
                    {
                        lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.BlueSlime));
                        lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.GiftBoxMelee));
                        lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.GiftBoxRanged));
                    }
                    if (SoG.CAS.NumberOfPlayers > 3) // For 4p
                    {
                        lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.Yeti));
                        lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.FrostlingScoundrel));
                        lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(SoG.EnemyCodex.EnemyTypes.FrostlingScoundrel));
                    }
                }

                int iSpawnCorner = 230 - 10 * SoG.Program.game.dixPlayers.Count;
                if (lxSpawnQueue.Count > 0)
                {
                    if (iCounter % (iSpawnCorner) == 0)
                    {
                        SpawnEnemyFromQueueIfPossible(0);
                        SpawnEnemyFromQueueIfPossible(2);
                    }
                    if ((iCounter - 20) % (iSpawnCorner) == 0)
                    {
                        SpawnEnemyFromQueueIfPossible(2);
                        SpawnEnemyFromQueueIfPossible(0);
                    }
                    if ((iCounter - 40) % (iSpawnCorner) == 0)
                    {
                        SpawnEnemyFromQueueIfPossible(1);
                    }
                }
                else if (iCounter > 120 && ActiveEnemies == 0) //can pass on if no more monsters
                {
                    // Stage 4 drains lxSpawnQueueQueue, so this usually moves straight to stage 7
                    // once the queue is spent and the arena is clear.
                    if (lxSpawnQueueQueue.Count == 0)
                    {
                        iEncounterStage = 7;
                        iCounter = 0;
                    }
                    else
                    {
                        lxSpawnQueue = lxSpawnQueueQueue[0];
                        lxSpawnQueueQueue.RemoveAt(0);
                    }
                }
            }
            //Close, end elites+boss
            else if (iEncounterStage == 7)
            {
                // Final closing stage: the doors shut on tick 60, and once the counter reaches 120
                // with no enemies left the game goes to stage 8 without reopening the doors.
                iCounter++;
                if (iCounter == 60)
                {
                    CloseRightDoor();
                    CloseTopDoor();
                    CloseLeftDoor();
                }
                else if (iCounter >= 120 && ActiveEnemies == 0)
                {
                    iEncounterStage = 8;
                    iCounter = 0;
                }
            }
            else if (iEncounterStage == 8)
            {
                // iCounter keeps rising past 60 in stage 8, so the flag, the cutscene and the
                // top-door opening happen once.
                if (iCounter == 60)
                {
                    master._Trigger_HandleTriggerEvent(SoG.FlagCodex.FlagID._Challenges_ArbitraryCompletedArenaGauntlet);
                    master.xCutsceneMaster.LoadCutscene(SoG.CutsceneLibrary.CutsceneID._SideQuest_Trials_ChallengeX_ArbitraryArenaCompleted);
                    OpenTopDoor();
                }
            }
            // Reached only by a non-client with a non-negative stage. The early returns above skip
            // it.
            base.Update();
        }

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            // The base class handles the instruction first, and the IDs below then add this
            // gauntlet's own reactions.
            base.OnInstruction(byInstructionID, afParams);
            // ID 5 starts the gauntlet at stage 0.
            if (byInstructionID == 5)
                iEncounterStage = 0;

            //unrift players thing...
            else if (byInstructionID == 6)
            {
                foreach (SoG.PlayerView pv in SoG.Program.game.dixPlayers.Values)
                {
                    // Any player at virtual height 500 or more is lowered by 1000; for example,
                    // 1000 becomes 0 and 520 becomes -480. Wind summon-cloud spells get the same
                    // shift below.
                    if (pv.xEntity.xRenderComponent.fVirtualHeight >= 500)
                        pv.xEntity.xRenderComponent.fVirtualHeight -= 1000;
                }
                foreach (SoG.ISpellInstance si in SoG.Program.game.xEntityMaster.dixActiveSpellInstances.Values)
                {
                    if (si.enType == SoG.SpellCodex.SpellTypes._Magic_Wind_SummonCloud && si.xRenderComponent.fVirtualHeight >= 500)
                        si.xRenderComponent.fVirtualHeight -= 1000;
                }
            }
            else if (byInstructionID == 9)
            {
                // ID 9 adds a full black fade effect.
                SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(Vector2.Zero, SoG.SortedAnimated.SortedAnimatedEffects.TotalBlackFade, SoG.RenderMaster.SubRenderLayer.Unregistered));
            }
            else if (byInstructionID == 10)
                iEncounterStage = 16;

            else if (byInstructionID == 11)
            {
                // Client side of the host's stage 2 tick-280 step: it places and activates the
                // boss and fades it in over 40 ticks.
                xPhaseMan.xTransform.v2Pos = v2SpawnTop;
                xPhaseMan.xBehaviour.bActive = true;
                SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xPhaseMan.xRenderComponent, 40, 1f, 0, 0), true);
            }
            else if (byInstructionID == 12)
            {
                // ID 12 places the living puzzle block at the top door, enables it and fades it in
                // over 40 ticks.
                xLivingPuzzleBlock.xTransform.SetBoth(v2SpawnTop);
                xLivingPuzzleBlock.xBehaviour.bActive = true;
                xLivingPuzzleBlock.bCompleteDisable = false;
                SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xLivingPuzzleBlock.xRenderComponent, 40, 1f, 0, 0), true);
            }
            else if (byInstructionID == 13)
            {
                // afParams carry the X and Y that SpawnEnemy sends with instruction 13, so clients
                // show the same teleport mark as the host.
                SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(new Vector2(afParams[0], afParams[1]), SoG.SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_TeleportSpawn, SoG.RenderMaster.SubRenderLayer.Unregistered));
            }
        }

        /// <summary>
        /// Picks one type uniformly with knark and spawns it as a non-elite. Returns null when no
        /// types are given.
        /// </summary>
        private SoG.Enemy SpawnEnemy(Vector2 v2Pos, Vector2 v2Target, params SoG.EnemyCodex.EnemyTypes[] aenSpawnable)
        {
            if (aenSpawnable.Length > 0)
                return SpawnEnemy(aenSpawnable[knark.Next(aenSpawnable.Length)], v2Pos, v2Target);
            return null;
        }
        protected SoG.Enemy SpawnEnemy(OpenGatesAtEnemyClear.GauntletSpawn xGauntletSpawn, Vector2 v2Pos)
        {
            // Completes a deferred spawn. Spawn point and target are the same position, and
            // bFromFFSpawn skips the deferral check and selects the fold-in spawn effect.
            return SpawnEnemy(xGauntletSpawn.enType, v2Pos, v2Pos, xGauntletSpawn.bSpawnAsElite, true);
        }
        protected SoG.Enemy SpawnEnemy(OpenGatesAtEnemyClear.GauntletSpawn xGauntletSpawn, int iWhichDoor)
        {
            Vector2 v2Pos, v2Target;
            // Door 0 is left, 1 is top, and anything else is right. Targets: left x 351 to 390 and
            // y 311 to 370; top x 476 to 555 and y 275 to 314; right x 644 to 683 and y 317 to 376
            // (Next(n) returns 0 to n - 1).
            if (iWhichDoor == 0)
            {
                v2Pos = v2SpawnLeft;
                v2Target = new Vector2(361, 341) + new Vector2(-10 + knark.Next(40), -30 + knark.Next(60));
            }
            else if (iWhichDoor == 1)
            {
                v2Pos = v2SpawnTop;
                v2Target = new Vector2(516, 295) + new Vector2(-40 + knark.Next(80), -20 + knark.Next(40));
            }
            else
            {
                v2Pos = v2SpawnRight;
                v2Target = new Vector2(664, 347) + new Vector2(-20 + knark.Next(40), -30 + knark.Next(60));
            }
            return SpawnEnemy(xGauntletSpawn.enType, v2Pos, v2Target, xGauntletSpawn.bSpawnAsElite);
        }

        protected SoG.Enemy SpawnEnemyFromQueueIfPossible(int iWhichDoor)
        {
            if (lxSpawnQueue.Count == 0)
                return null;

            // The head entry is removed even when SpawnEnemy returns null for a deferred Guardian,
            // so null here does not mean the queue was empty.
            SoG.Enemy xReturn = SpawnEnemy(lxSpawnQueue[0], iWhichDoor);
            lxSpawnQueue.RemoveAt(0);
            return xReturn;
        }

        protected SoG.Enemy SpawnEnemy(SoG.EnemyCodex.EnemyTypes en, Vector2 v2Pos, Vector2 v2Target, bool bElite = false, bool bFromFFSpawn = false)
        {
            if (!bFromFFSpawn)
            {
                // Unless already deferred, Guardians and RiftCrystals are not created yet. A
                // teleport mark appears at the target, clients get instruction 13 with its X and
                // Y, and an FFSpawn is queued for 38 ticks.
                if (en == SoG.EnemyCodex.EnemyTypes.Guardian || en == SoG.EnemyCodex.EnemyTypes.RiftCrystal)
                {
                    // A zero target means "appear at the spawn position".
                    if (v2Target == Vector2.Zero)
                        v2Target = v2Pos;

                    SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(v2Target, SoG.SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_TeleportSpawn, SoG.RenderMaster.SubRenderLayer.Unregistered));
                    SendNetworkInstruction(13, v2Target.X, v2Target.Y);

                    lxFFSpawn.Add(new FFSpawn(v2Target, new OpenGatesAtEnemyClear.GauntletSpawn(en, bElite)));
                    return null;
                }
            }

            // Deferred spawns use the horizontal-fold spawn effect, and all others use the normal
            // one.
            SoG.Enemy xReturn = master._EntityMaster_AddEnemy(en, v2Pos, 1, 0, bElite, bFromFFSpawn ? SoG.Enemy.SpawnEffectType.HorizontalFold : SoG.Enemy.SpawnEffectType.Normal);

            // Several enemy types get aggro or leash distances raised to 500 so they engage across
            // the arena. A Blomma's appear animation is picked by side: 10 when spawned at x 512
            // or less, otherwise 11.
            if (en == SoG.EnemyCodex.EnemyTypes.Rabbi)
            {
                (xReturn.xBehaviour as Behaviours.BunnyAI).bAggro = true;
                (xReturn.xBehaviour as Behaviours.BunnyAI).fFurthestAllowedDistance = 500;
            }
            else if (en == SoG.EnemyCodex.EnemyTypes.GreenSlime)
                (xReturn.xBehaviour as Behaviours.SlimeAI).fFurthestAllowedDistance = 500;
            else if (en == SoG.EnemyCodex.EnemyTypes.Bee)
                (xReturn.xBehaviour as Behaviours.BeeAI).fAggroDistance = 500;
            else if (en == SoG.EnemyCodex.EnemyTypes.Blomma)
            {
                (xReturn.xBehaviour as Behaviours.BlommaAI).Appear();
                if (v2Pos.X <= 512)
                    xReturn.xRenderComponent.SwitchAnimation(10, SoG.Animation.CancelOptions.IgnoreIfPlaying);
                else
                    xReturn.xRenderComponent.SwitchAnimation(11, SoG.Animation.CancelOptions.IgnoreIfPlaying);
            }
            else if (en == SoG.EnemyCodex.EnemyTypes.Pumpkin)
                (xReturn.xBehaviour as Behaviours.PumpkinAI).fFurthestAllowedDistance = 500;
            else if (en == SoG.EnemyCodex.EnemyTypes.Scarecrow)
                (xReturn.xBehaviour as Behaviours.ScarecrowAI).fAggroDistance = 500;
            else if (en == SoG.EnemyCodex.EnemyTypes.PyroPumpkin)
                (xReturn.xBehaviour as Behaviours.JackLanternAI).fAggroDistance = 500;
            else if (en == SoG.EnemyCodex.EnemyTypes.Halloweed)
                (xReturn.xBehaviour as Behaviours.HalloweedAI).fActivationDistance = 500;
            else if (en == SoG.EnemyCodex.EnemyTypes.Ghosty)
                (xReturn.xBehaviour as Behaviours.HauntieAI).fFurthestAllowedDistance = 500;

            // AI ASPECTS
            xReturn.xBehaviour.recHomeRectangle = new Rectangle(204, 239, 617, 424);
            // The home rectangle spans x 204 to 820 and y 239 to 662, inside the kill bounds used
            // in Update.
            xReturn.xBehaviour.MakeAgressive();

            // Ghosty enemies skip the 20-tick fade-in watcher.
            if (en != SoG.EnemyCodex.EnemyTypes.Ghosty)
                SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xReturn.xRenderComponent, 20, 1f, 0, 0), true);

            // Player level is capped at 30 and averaged with 15. For example, level 20 gives 35 /
            // 2 = 17, and level 50 gives 45 / 2 = 22.
            int iMaxPlayerLevel = 30;
            int iWishedLevel = 15 + Math.Min(iMaxPlayerLevel, SoG.Program.game.xGameSessionData.xMainCharacter.xViewStats.iLevel);
            iWishedLevel /= 2;
            BossRefightBagman.ScaleEnemy(xReturn, IEnemyScalingMethod.ScalingMethod.PLAYER_AVERAGE_LEVEL, iWishedLevel);
            // Dodge spawnhang
            xReturn.xBehaviour.lv2PathFindingPositions.Add(v2Target);
            // Every real spawn is counted and tracked in lxEnemies, so it feeds ActiveEnemies and
            // the kill-bounds check in Update.
            iMonstersSpawned++;
            lxEnemies.Add(xReturn);

            // Set on every enemy spawned here: no regular loot, the experience flag set to true,
            // and base level set to 0 after scaling.
            xReturn.bDropsNoRegularLoot = true;
            xReturn.bExpAwarded = true;
            xReturn.xBaseStats.iLevel = 0;
            return xReturn;
        }

        /// <summary>
        /// A deferred spawn: what to create, where, and how many host ticks it has waited.
        /// </summary>
        public class FFSpawn
        {
            /// <summary>
            /// Advanced by Update once per host tick. When it reaches 38, the enemy is spawned and
            /// the entry is removed.
            /// </summary>
            public int iCounter = 0;
            public Vector2 v2SpawnPlace;
            public OpenGatesAtEnemyClear.GauntletSpawn xToSpawn;
            
            public FFSpawn(Vector2 v2SpawnPlace, OpenGatesAtEnemyClear.GauntletSpawn xToSpawn)
            {
                this.v2SpawnPlace = v2SpawnPlace;
                this.xToSpawn = xToSpawn;
            }
        }
    }
}
