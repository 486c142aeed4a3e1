/*
 * Runs a multi-round arena gauntlet. OnAdd builds the doors and colliders and a fixed cast of
 * bosses and statues parked off-screen or inactive; Update then steps a stage machine once per
 * tick, driven by iCounter. Even stages open the doors, fill lxSpawnQueue with the current round's
 * wave and release it one enemy at a time through the left, right and top doors. Odd stages close
 * the doors and wait until nothing is left alive before the next round, and after round 6 the
 * challenge ends with a cutscene. Every spawn funnels into the full SpawnEnemy overload, which can
 * defer an enemy as a delayed teleport (FFSpawn), place rooted enemies at random, hand the giant
 * worm types to the pre-built worms and scale levels. Network clients skip all of this and follow
 * along through numbered OnInstruction events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Bagmen;

namespace Bagmen
{
    /// <summary>
    /// Door effects (rcLeftDoor1 and the rest), the col* colliders, the Open/Close door helpers and
    /// SendNetworkInstruction are inherited members used here alongside the fields declared below.
    /// </summary>
    public class ArenaChallengeBagman_Gauntlet4 : ArenaChallengeBagman
    {
        /// <summary>
        /// Per-stage tick clock, reset to 0 on every stage change, so thresholds such as 20, 60, 90
        /// and 900 count from the start of the current stage. It is bumped once per host Update,
        /// and a second time inside odd stages.
        /// </summary>
        public int iCounter;

        /// <summary>
        /// Counts live tracked enemies plus teleports still counting down in lxFFSpawn, so a round
        /// can't be treated as cleared while a deferred spawn is still pending.
        /// </summary>
        public int ActiveEnemies
        {
            get { return lxEnemies.Count + lxFFSpawn.Count; }
        }

        /// <summary>
        /// Spawn tally read by the every-Xth teleport rule in SpawnEnemy; reset to 0 when an odd
        /// stage moves on to the next round.
        /// </summary>
        public int iMonstersSpawned;
        public ScreenFade xScreenFade;
        /// <summary>
        /// Stage encoding: -1 means every round is done, an even value 2n runs the wave of round n,
        /// and the odd value 2n+1 closes the doors and waits for round n to be cleared. Update
        /// derives the round as iEncounterStage / 2.
        /// </summary>
        public int iEncounterStage;
        public bool bThornWormDefeated;

        /// <summary>
        /// Enemies the stage watches. Defeated entries are pruned each Update, and the count feeds
        /// ActiveEnemies.
        /// </summary>
        public List<Enemy> lxEnemies = new List<Enemy>();
        /// <summary>
        /// Deferred teleport spawns waiting out their 38-tick countdown in Update.
        /// </summary>
        public List<FFSpawn> lxFFSpawn = new List<FFSpawn>();

        /// <summary>
        /// When positive, a spawn made while iMonstersSpawned is a multiple of this value becomes a
        /// delayed teleport instead of an immediate spawn; the default 0 turns the rule off
        /// entirely.
        /// </summary>
        public int iSpawnEveryXAsFF = 0;

        /// <summary>
        /// Pre-built bosses from OnAdd, kept off-screen with their AI off until instructions 11,
        /// 12, 14 and 15 move, activate and start tracking them.
        /// </summary>
        public Enemy xThornWormA;
        public Enemy xThornWormB;
        public Enemy xVilya;
        public Enemy xMarino;

        /// <summary>
        /// Statues created inactive in OnAdd with their combat colliders off; statue A wakes in
        /// round 0 and statue B in round 1.
        /// </summary>
        public Enemy xStatueA;
        public Enemy xStatueB;

        /// <summary>
        /// One-shot latches, so the second worm wave and Marino are queued at most once per
        /// challenge.
        /// </summary>
        public bool bThornWormBSpawned;
        public bool bMarinoSpawned;

        /// <summary>
        /// Door spawn points used by the door-based SpawnEnemy overload (0 left, 1 top, anything
        /// else right); the top point is also where Vilya and Marino enter.
        /// </summary>
        public Vector2 v2SpawnLeft = new Vector2(279, 329);
        public Vector2 v2SpawnTop = new Vector2(515, 234);
        public Vector2 v2SpawnRight = new Vector2(751, 322);

        /// <summary>
        /// Game instance captured at construction; the rest of the class mixes it with direct
        /// Program.game calls.
        /// </summary>
        private Game1 master;

        public List<SortedAnimated> lxConfettiLol = new List<SortedAnimated>();

        public ArenaChallengeBagman_Gauntlet4()
        {
            master = Program.game;
        }

        /// <summary>
        /// Sets up the arena once: door effects, colliders, the parked bosses and statues, then
        /// level scaling, and finally puts both statues into their inactive state.
        /// </summary>
        public override void OnAdd()
        {
            Game1 game = Program.game;
            // Left and right doors each get two effect layers at the same position; all five
            // handles are kept in inherited fields.
            this.rcLeftDoor1 = game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(283,322), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_LeftDoor1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            this.rcLeftDoor2 = game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(283, 322), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_LeftDoor2, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            this.rcRightDoor1 = game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(750, 322), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_RightDoor1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            this.rcRightDoor2 = game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(750, 322), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_RightDoor2, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            this.rcTopDoor = game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(516, 243), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_TopDoor, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

            // Only the closed middle collider starts active. All seven are registered with the
            // collision master whatever their state.
            this.colLeft1.bIsActive = false;
            this.colLeft2.bIsActive = false;
            this.colMid1.bIsActive = false;
            this.colMid2.bIsActive = false;
            this.colMidClosed.bIsActive = true;
            this.colRight1.bIsActive = false;
            this.colRight2.bIsActive = false;

            game.xCollisionMaster.RegisterStaticCollider(this.colLeft1);
            game.xCollisionMaster.RegisterStaticCollider(this.colLeft2);
            game.xCollisionMaster.RegisterStaticCollider(this.colMid1);
            game.xCollisionMaster.RegisterStaticCollider(this.colMid2);
            game.xCollisionMaster.RegisterStaticCollider(this.colMidClosed);
            game.xCollisionMaster.RegisterStaticCollider(this.colRight1);
            game.xCollisionMaster.RegisterStaticCollider(this.colRight2);

            // Both worms start at (-300,-300) and (-300,-305) with their AI off. Their home
            // rectangle and the AI's small home override both cover x 242..779, y 296..633. They
            // stay out of lxEnemies until instruction 11 or 12, so the out-of-bounds kill in
            // Update doesn't reach them while they are parked.
            xThornWormA =  Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.TimeTemple_GiantWorm,new Vector2(-300,-300),1,0,false,0);
            xThornWormA.xBehaviour.bActive = false;
            xThornWormA.bDisplayNameOnHit = true;
            xThornWormA.xBehaviour.recHomeRectangle = new Rectangle(242, 296, 538, 338);
            (xThornWormA.xBehaviour as Behaviours.GiantThornWormAI).recOverrideSmallHomeRec = new Rectangle(242, 296, 538, 338);
            xThornWormA.xRenderComponent.SwitchAnimation(2);
            xThornWormB = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.TimeTemple_GiantWorm_Recolor, new Vector2(-300, -305), 1, 0, false, 0);
            xThornWormB.xBehaviour.bActive = false;
            xThornWormB.bDisplayNameOnHit = true;
            xThornWormB.xBehaviour.recHomeRectangle = new Rectangle(242, 296, 538, 338);
            (xThornWormB.xBehaviour as Behaviours.GiantThornWormAI).recOverrideSmallHomeRec = new Rectangle(242, 296, 538, 338);
            xThornWormB.xRenderComponent.SwitchAnimation(2);

            // Statues sit at (352,425) and (667,425) with combat colliders off and loot off.
            xStatueA = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.TimeTemple_Statue, new Vector2(352, 425), 1, 0, false, 0);
            xStatueA.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xStatueA.bDropsAnyLoot = false;
            xStatueA.bExpAwarded = true;
            xStatueB= Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.TimeTemple_Statue, new Vector2(667, 425), 1, 0, false, 0);
            xStatueB.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xStatueB.bDropsAnyLoot = false;
            xStatueB.bExpAwarded = true;

            // Vilya is parked at (-1500,-100), made elite, and her base move speed is multiplied
            // by 1.6.
            Enemy xSpawn = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Vilya, new Vector2(-1500, -100), 1, 0, false, 0);
            xSpawn.xBehaviour.bActive = false;
            xSpawn.bDropsAnyLoot = false;
            xSpawn.xRenderComponent.SwitchAnimation(6, Animation.CancelOptions.IgnoreIfPlaying);
            xSpawn.bDisplayNameOnHit = true;
            Program.game._Enemy_MakeElite(xSpawn, false);
            // The speed is raised before being copied into the AI's fOriginalMoveSpeed, so the
            // AI's stored original already includes the 1.6 factor.
            xSpawn.xBaseStats.fBaseMoveSpeed *= 1.6f;
            (xSpawn.xBehaviour as Behaviours.VilyaTheFirst).fOriginalMoveSpeed = xSpawn.xBaseStats.fBaseMoveSpeed;
            // Her boss HP bar is drawn with a (0, 400) render offset.
            this.xVilya = xSpawn;
            (this.xVilya as Boss).xHPRenderComponent.v2OffsetRenderPos = new Vector2(0, 400);

            // Marino gets the same parking and setup as Vilya, but he is not made elite and his
            // speed is not changed.
            xSpawn = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Marino, new Vector2(-1500, -100), 1, 0, false, 0);
            xSpawn.xBehaviour.bActive = false;
            xSpawn.bDropsAnyLoot = false;
            xSpawn.xRenderComponent.SwitchAnimation(6, Animation.CancelOptions.IgnoreIfPlaying);
            xSpawn.bDisplayNameOnHit = true;
            this.xMarino = xSpawn;

            // Player level is capped at 30 and averaged with 18. At level 10 that is (18+10)/2 =
            // 14, and at 30 or above it is 24. Worm B gets one level more, while Vilya and Marino
            // get four less (10 and 20 in those two cases).
            int iCap = 30;
            int iActualLevelLOL = (18 + Math.Min(Program.game.xGameSessionData.xMainCharacter.xViewStats.iLevel, iCap)) / 2;
            BossRefightBagman.ScaleEnemy(xThornWormA, 1, iActualLevelLOL - 0);
            BossRefightBagman.ScaleEnemy(xThornWormB, 1, iActualLevelLOL - 0 + 1);
            BossRefightBagman.ScaleEnemy(xStatueA, 1, iActualLevelLOL - 0);
            BossRefightBagman.ScaleEnemy(xStatueB, 1, iActualLevelLOL - 0);
            BossRefightBagman.ScaleEnemy(xVilya, 1, iActualLevelLOL - 4);
            BossRefightBagman.ScaleEnemy(xMarino, 1, iActualLevelLOL - 4);


            (xStatueA.xBehaviour as Behaviours.BasicStatueAI).SpawnAsInactive();
            (xStatueB.xBehaviour as Behaviours.BasicStatueAI).SpawnAsInactive();
        }

        /// <summary>
        /// Host tick: it runs the teleport countdowns, enemy pruning and the stage machine, then
        /// base.Update. Only the time accounting also runs on clients.
        /// </summary>
        public override void Update()
        {
            // Challenge time accrues on every peer, clients included, but pauses during cutscenes.
            if (!master.xCutsceneMaster.bInCutscene)
                master.xChallengeData.AddTime(1);

            // Clients return here, so they skip spawning, pruning, stage changes and base.Update;
            // they see events only through OnInstruction.
            if (Program.game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client) return;

            // Each pending teleport counts up. On reaching 38 its enemy is created through the
            // Vector2 overload (bFromFFSpawn true, so it can't be deferred again) and the entry is
            // removed, with i-- keeping the loop on the element that slid into its slot.
            for (int i = 0; i < lxFFSpawn.Count; i++)
            {
                lxFFSpawn[i].iCounter++;
                if (lxFFSpawn[i].iCounter == 38)
                {
                    SpawnEnemy(lxFFSpawn[i].xToSpawn, lxFFSpawn[i].v2SpawnPlace);
                    lxFFSpawn.RemoveAt(i--);
                }
            }

            // The clock advances before any stage check, so the first tick after a reset is seen
            // as 1.
            iCounter++;
            // Defeated enemies are dropped. Any live tracked enemy whose position falls outside x
            // 190..841, y 214..702 takes 9999 damage, so escapees are killed.
            for (int i = 0; i < lxEnemies.Count; i++)
            {
                if (lxEnemies[i].bDefeated)
                {
                    lxEnemies.RemoveAt(i--);
                    continue;
                }

                Rectangle rec = new Rectangle(190, 214, 652, 489);
                if (!rec.Contains(Utility.Vector2ToPoint(lxEnemies[i].xTransform.v2Pos)))
                {
                    Program.game._Enemy_TakeArbitraryDamage(lxEnemies[i], 9999, 0, null);
                }
            }

            // Integer division maps stages 4 and 5 both to round 2. For -1 it gives 0, but the -1
            // branch doesn't read it.
            int iStageBegin = iEncounterStage / 2;

            // The finished state is tested first. In C#, -1 % 2 is -1, so it would match neither
            // parity branch anyway. Sixty ticks after the last clear it fires the trigger, loads
            // the cutscene and opens the top door; iCounter keeps rising afterwards, so this runs
            // once.
            if (iEncounterStage == -1)
            {
                if (iCounter == 60)
                {
                    master._Trigger_HandleTriggerEvent(FlagCodex.FlagID.Trigger_EvergrindEncounter_Gauntlet_Waitroom);
                    Program.game.xCutsceneMaster.LoadCutscene(SoG.CutsceneLibrary.CutsceneID._SideQuest_Trials_ChallengeX_ArbitraryArenaCompleted);
                    OpenTopDoor();
                }
            }
            else if (iEncounterStage % 2 == 0)
            {
                #region Doors
                // All three doors open 20 ticks into each wave stage.
                if (iCounter == 20)
                {
                    OpenLeftDoor();
                    OpenRightDoor();
                    OpenTopDoor();
                }
                #endregion

                // Per-round defaults. Round 1 raises the minimum stage time to 900, round 2 cuts
                // the gap to 60, and round 6 raises the minimum to 1200.
                int iGapBetweenSpawns = 200;
                int iMinimumStageTime = 300;

                #region Spawn Variables
                switch (iStageBegin)
                {
                    // Round 0 has four base enemies. Extra players add 2, then 3, then 3 more, so
                    // four players face 12 in total.
                    case 0: 
                        #region Spawns
                        if (iCounter == 60)
                        {
                            // Rounds 0 to 2 replace lxSpawnQueue with a fresh list at tick 60.
                            lxSpawnQueue = new List<OpenGatesAtEnemyClear.GauntletSpawn>();
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.TimeTemple_Monkey));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.TimeTemple_Echo));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.TimeTemple_Worm));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.TimeTemple_Moss));

                            if (CAS.NumberOfPlayers > 1)
                            {
                                lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.TimeTemple_Monkey));
                                lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.TimeTemple_Moss));
                            }

                            if (CAS.NumberOfPlayers > 2)
                            {
                                lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.TimeTemple_Echo));
                                lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.TimeTemple_Monkey));
                                lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.TimeTemple_Worm));
                            }

                            if (CAS.NumberOfPlayers > 3)
                            {
                                lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.TimeTemple_Moss));
                                lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.TimeTemple_Monkey));
                                lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.TimeTemple_Worm));
                            }
                        }
                        #endregion

                        #region Wake up statue
                        // Thirty ticks after its wave is queued, statue A wakes and its combat
                        // colliders turn on.
                        if (iCounter == 90)
                        {
                            (xStatueA.xBehaviour as Behaviours.BasicStatueAI).WakeUp();
                            this.xStatueA.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
                        }
                        #endregion
                        break;
                    // Round 1 has six base entries plus two per extra player. The GiantWorm entry
                    // creates no new enemy: SpawnEnemy routes it to instruction 11 and the parked
                    // xThornWormA.
                    case 1:
                        #region Variable Change
                        iMinimumStageTime = 900;
                        #endregion

                        #region Wake up statue
                        // Statue B wakes the same way at tick 90 of round 1.
                        if (iCounter == 90)
                        {
                            (xStatueB.xBehaviour as Behaviours.BasicStatueAI).WakeUp();
                            this.xStatueB.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
                        }
                        #endregion

                        #region Spawns
                        if (iCounter == 60)
                        {
                            lxSpawnQueue = new List<OpenGatesAtEnemyClear.GauntletSpawn>();
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.TimeTemple_Worm));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.TimeTemple_Worm));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.TimeTemple_Worm));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.TimeTemple_GiantWorm));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.TimeTemple_Worm));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_Larva));

                            if (CAS.NumberOfPlayers > 1)
                            {
                                lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.TimeTemple_Worm));
                                lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_Larva));
                            }

                            if (CAS.NumberOfPlayers > 2)
                            {
                                lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.TimeTemple_Worm));
                                lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_Larva));
                            }

                            if (CAS.NumberOfPlayers > 3)
                            {
                                lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.TimeTemple_Worm));
                                lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_Larva));
                            }
                        }
                        // The second worm wave is appended once, at tick 900 or as soon as worm A
                        // is defeated. Its recolor entry brings in xThornWormB through instruction
                        // 12. Because this runs before the queue check below and advancing needs
                        // iCounter above 900, the round can't end without this wave.
                        if (!bThornWormBSpawned && (iCounter == 900 || xThornWormA.bDefeated))
                        {
                            bThornWormBSpawned = true;
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.TimeTemple_Worm));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.TimeTemple_Worm));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.TimeTemple_Worm));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.TimeTemple_GiantWorm_Recolor));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.TimeTemple_Worm));
                        }
                        #endregion
                        break;
                    // Round 2 queues 22 entries, and extra players add 3, then 4, then 4 (33 for
                    // four players). The second constructor argument is the elite flag that
                    // SpawnEnemy passes on. With a gap of 60, the three doors fire every 20 ticks
                    // before player scaling.
                    case 2:
                        #region Variable Change
                        iGapBetweenSpawns = 60;
                        #endregion

                        #region Spawns
                        if (iCounter == 60)
                        {
                            lxSpawnQueue = new List<OpenGatesAtEnemyClear.GauntletSpawn>();
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.Desert_VegetableCarrot));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.Desert_VegetableLettuce));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.Desert_VegetableOnion));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.Desert_VegetableTomato));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.Desert_VegetableCarrot));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.Desert_VegetableLettuce));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.Desert_VegetableOnion));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.Desert_VegetableTomato));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.Desert_VegetableCarrot));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.Desert_VegetableLettuce));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.Desert_VegetableOnion));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.Desert_VegetableTomato));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.Blomma, false));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.Halloweed, true));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.TimeTemple_Moss));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.TimeTemple_Moss));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.Blomma, false));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.Desert_Cacute));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.Desert_Cacute));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.Desert_Cacute));

                            if (CAS.NumberOfPlayers > 1)
                            {
                                lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.TimeTemple_Moss));
                                lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.Desert_Cacute));
                                lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.Halloweed));
                            }

                            if (CAS.NumberOfPlayers > 2)
                            {
                                lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.TimeTemple_Moss));
                                lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower));
                                lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower));
                                lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.Desert_Cacute));
                            }

                            if (CAS.NumberOfPlayers > 3)
                            {
                                lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.TimeTemple_Moss));
                                lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.Halloweed));
                                lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.Blomma));
                                lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.Desert_Cacute));
                            }
                        }
                        #endregion
                        break;
                    // Rounds 3 to 5 append to lxSpawnQueue instead of replacing it. It is empty by
                    // then, because a stage only advances once the queue has drained.
                    case 3:
                        #region Spawns
                        if (iCounter == 60)
                        {
                            // Round 3 queues eight enemies at tick 60 and also revives statue A
                            // partway through building the list.
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.Bee));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.Scarecrow, true));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.Wisp));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.FrostlingRogue));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.SeasonKnight_Summer, true));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.SeasonMage_Summer));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_CrystalBeetle));
                            (xStatueA.xBehaviour as Behaviours.BasicStatueAI).Revive();
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.Desert_Bird));
                        }
                        #endregion
                        break;
                    // Round 4 queues eleven entries at tick 60, five of them elite.
                    case 4:
                        #region Spawns
                        if (iCounter == 60)
                        {
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.RabbyWhite, true));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.Pumpkin));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.PyroPumpkin));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.Pumpkin, true));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.BrawlerBot));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.FrostlingScoundrel));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.SeasonKnight_Winter, true));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.SeasonMage_Winter, true));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_Larva));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.TimeTemple_Moss));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.Desert_Cacute));
                        }
                        #endregion
                        break;
                    // Round 5 queues ten entries at tick 60.
                    case 5:
                        #region Spawns
                        if (iCounter == 60)
                        {
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.Boar, true));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.Ghosty));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.Yeti));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.SeasonKnight_Autumn, true));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.SeasonMage_Autumn, true));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_Shroom));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_FireShroom));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_Shroom));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.TimeTemple_Worm));
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.Desert_Solem));
                        }
                        #endregion
                        break;
                    // Final round. At tick 60, Vilya enters through instruction 14 (run locally,
                    // then sent to peers), two elite Ghosty come straight out of the left and
                    // right doors without waiting in the queue, and one moss is queued.
                    case 6:
                        #region Variable Change
                        iMinimumStageTime = 1200;
                        #endregion

                        #region Spawn Events
                        if (iCounter == 60)
                        {
                            OnInstruction(14);
                            SendNetworkInstruction(14);
                            SpawnEnemy(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.Ghosty, true), 0);
                            SpawnEnemy(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.Ghosty, true), 2);
                            lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.TimeTemple_Moss));
                        }
                        else if (!bMarinoSpawned)
                        {
                            // Marino comes once, at tick 1100 or when Vilya falls, with three
                            // shrooms queued behind him. Being an else branch of the tick-60 test,
                            // this can't fire on tick 60. The 1200 minimum ensures he always
                            // arrives before the round can end.
                            if (iCounter == 1100 || xVilya.bDefeated)
                            {
                                bMarinoSpawned = true;
                                OnInstruction(15);
                                SendNetworkInstruction(15);
                                lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_Shroom));
                                lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_FireShroom));
                                lxSpawnQueue.Add(new OpenGatesAtEnemyClear.GauntletSpawn(EnemyCodex.EnemyTypes.MtBloom_Shroom));
                            }
                        }
                        #endregion
                        break;
                    default: break;
                }

                // The gap shrinks by about ten percent per player beyond the first: the factor is
                // about 1.0 for one player and about 0.7 for four. The scaled gap is truncated to
                // an int.
                float fPlayerModifier = 1.1f - CAS.NumberOfPlayers * 0.10f;
                iGapBetweenSpawns = (int)(iGapBetweenSpawns * fPlayerModifier);
                #endregion

                #region Enemy Spawns
                // While entries remain, each door fires once per gap cycle at staggered offsets.
                // With a gap of 200, left fires at iCounter % 200 == 0, right at 66 and top at
                // 132.
                if (lxSpawnQueue.Count > 0)
                {
                    if (iCounter % iGapBetweenSpawns == 0)
                    {
                        SpawnEnemyFromQueueIfPossible(0);
                    }
                    if (iCounter % iGapBetweenSpawns == iGapBetweenSpawns / 3)
                    {
                        SpawnEnemyFromQueueIfPossible(2);
                    }
                    if (iCounter % iGapBetweenSpawns == iGapBetweenSpawns / 3 * 2)
                    {
                        SpawnEnemyFromQueueIfPossible(1);
                    }
                }
                else if (iCounter > iMinimumStageTime && lxSpawnQueue.Count == 0)
                {
                    if (lxSpawnQueueQueue.Count > 0)
                    {
                        if (ActiveEnemies == 0)
                        {
                            lxSpawnQueue = lxSpawnQueueQueue[0];
                            lxSpawnQueueQueue.RemoveAt(0);
                        }
                    }
                    else
                    {
                        iEncounterStage++;
                        iCounter = 0;
                    }
                }
                #endregion
            }
            else if (iEncounterStage % 2 == 1)
            {
                // This second increment makes the clock rise by 2 per Update in odd stages. It
                // only ever shows even values here, so tick 60 comes after 30 updates and 120
                // after 60.
                iCounter++;
                if (iCounter == 60)
                {
                    // The doors close at tick 60. That tick skips the clear check, because the
                    // check sits in the else branch.
                    CloseRightDoor();
                    CloseTopDoor();
                    CloseLeftDoor();
                }
                else if (iStageBegin != 6 || iCounter % 200 != 0)
                {
                    // In round 6 the check is skipped on ticks divisible by 200. Otherwise, once
                    // no enemy or teleport remains and at least 120 counted ticks have passed,
                    // round 6 goes to -1 (finish); other rounds go to the next wave stage with the
                    // spawn tally reset.
                    if (ActiveEnemies == 0 && iCounter >= 120)
                    {
                        if (iStageBegin == 6)
                        {
                            iEncounterStage = -1;
                            iCounter = 0;
                        }
                        else
                        {
                            iEncounterStage++;
                            iCounter = 0;
                            iMonstersSpawned = 0;
                        }
                    }
                }
            }

            // The base tick runs last, and only on the host.
            base.Update();
        }

        /// <summary>
        /// Handles numbered events. The base handler runs first. Calls from this class run an event
        /// locally and then send it with SendNetworkInstruction, so every peer shows the same
        /// thing. ID 10 jumps to stage 16, which is round 8, and no case in Update handles that
        /// round.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            base.OnInstruction(byInstructionID, afParams);

            if (byInstructionID == 5)
            {
                // ID 5 restarts at the first wave stage.
                iEncounterStage = 0;
            }
            else if (byInstructionID == 6)
            {
                // ID 6 lowers every player, and every summoned wind cloud, whose virtual height is
                // 500 or more by 1000.
                foreach (PlayerView playerView in Program.game.dixPlayers.Values)
                {
                    if (playerView.xEntity.xRenderComponent.fVirtualHeight >= 500)
                        playerView.xEntity.xRenderComponent.fVirtualHeight -= 1000;
                }

                foreach (ISpellInstance activeSpell in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
                {
                    if ((activeSpell.enType == SpellCodex.SpellTypes._Magic_Wind_SummonCloud) &&
                        activeSpell.xRenderComponent.fVirtualHeight >= 500)
                        activeSpell.xRenderComponent.fVirtualHeight -= 1000;
                }
            }
            else if (byInstructionID == 9)
            {
                // ID 9 adds a full black fade effect.
                Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.TotalBlackFade, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            }
            else if (byInstructionID == 10)
            {
                 iEncounterStage = 16;
            }
            else if (byInstructionID == 11)
            {
                // ID 11 moves worm A to (427,484), turns its AI on, switches its animation and
                // starts tracking it in lxEnemies. ID 12 does the same for worm B at (607,484).
                xThornWormA.xTransform.SetBoth(new Vector2(427, 484));
                xThornWormA.xBehaviour.bActive = true;
                xThornWormA.xRenderComponent.SwitchAnimation(4);
                xThornWormA.bDisplayNameOnHit = true;
                lxEnemies.Add(xThornWormA);
            }
            else if (byInstructionID == 12)
            {
                xThornWormB.xTransform.SetBoth(new Vector2(607, 484));
                xThornWormB.xBehaviour.bActive = true;
                xThornWormB.xRenderComponent.SwitchAnimation(5);
                xThornWormB.bDisplayNameOnHit = true;
                lxEnemies.Add(xThornWormB);
            }
            else if (byInstructionID == 13)//spawner horn
            {
                // ID 13 draws the teleport marker at the X and Y passed as the first two
                // parameters, which is how SpawnEnemy's deferral path shows it on peers.
                Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(afParams[0], afParams[1]), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_TeleportSpawn, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            }
            else if (byInstructionID == 14)
            {
                // ID 14 puts Vilya at the top door, turns her AI on, adds a fade-in watcher and
                // tracks her, so she counts toward ActiveEnemies and falls under the bounds kill.
                // ID 15 does the same for Marino.
                xVilya.xTransform.SetBoth(v2SpawnTop);
                xVilya.xBehaviour.bActive = true;
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xVilya.xRenderComponent, 40, 1, 0), true);
                lxEnemies.Add(xVilya);
            }
            else if (byInstructionID == 15)
            {
                xMarino.xTransform.SetBoth(v2SpawnTop);
                xMarino.xBehaviour.bActive = true;
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xMarino.xRenderComponent, 40, 1, 0), true);
                lxEnemies.Add(xMarino);
            }
        }

        #region Spawning
        /// <summary>
        /// Picks one of the given types uniformly with knark. An empty list returns null without
        /// spawning.
        /// </summary>
        private Enemy SpawnEnemy(Vector2 v2Pos, Vector2 v2Target, params EnemyCodex.EnemyTypes[] aenSpawnable)
        {
            if (aenSpawnable.Length > 0)
                return SpawnEnemy(aenSpawnable[knark.Next(aenSpawnable.Length)], v2Pos, v2Target);
            return null;
        }

        /// <summary>
        /// Used when a teleport resolves. Spawn and target are the same point, and bFromFFSpawn
        /// true skips deferral and selects the fold spawn effect.
        /// </summary>
        protected Enemy SpawnEnemy(OpenGatesAtEnemyClear.GauntletSpawn xGauntletSpawn, Vector2 v2Pos)
        {
            return SpawnEnemy(xGauntletSpawn.enType, v2Pos, v2Pos, xGauntletSpawn.bSpawnAsElite, true);
        }

        /// <summary>
        /// Door overload: 0 is left, 1 is top, and any other value is right. The walk-in target is
        /// jittered per door: left x 351..390, y 311..370; top x 476..555, y 275..314; right x
        /// 644..683, y 317..376.
        /// </summary>
        protected Enemy SpawnEnemy(OpenGatesAtEnemyClear.GauntletSpawn xGauntletSpawn, int iWhichDoor)
        {
            Vector2 v2SpawnPos, v2TargetPos;

            if (iWhichDoor == 0)
            {
                v2SpawnPos = v2SpawnLeft;
                v2TargetPos = new Vector2(361, 341) + new Vector2(-10 + knark.Next(40), -30 + knark.Next(60));
            }
            else if (iWhichDoor == 1)
            {
                v2SpawnPos = v2SpawnTop;
                v2TargetPos = new Vector2(516, 295) + new Vector2(-40 + knark.Next(80), -20 + knark.Next(40));
            }
            else
            {
                v2SpawnPos = v2SpawnRight;
                v2TargetPos = new Vector2(664, 347) + new Vector2(-20 + knark.Next(40), -30 + knark.Next(60));
            }
            return SpawnEnemy(xGauntletSpawn.enType, v2SpawnPos, v2TargetPos, xGauntletSpawn.bSpawnAsElite, false);
        }

        /// <summary>
        /// Pops the head of the queue, or returns null if it is empty. The entry is removed even
        /// when SpawnEnemy deferred it (null) or routed it to a parked worm.
        /// </summary>
        protected Enemy SpawnEnemyFromQueueIfPossible(int iWhichDoor)
        {
            if (lxSpawnQueue.Count == 0)
                return null;

            Enemy xLol = SpawnEnemy(lxSpawnQueue[0], iWhichDoor);
            lxSpawnQueue.RemoveAt(0);

            return xLol;
        }

        /// <summary>
        /// The main spawn path. In order: the teleport decision, then rooted placement or worm
        /// routing, creation, per-type tweaks, home area, level scaling, path target and
        /// bookkeeping. It returns null for a deferred spawn.
        /// </summary>
        protected Enemy SpawnEnemy(EnemyCodex.EnemyTypes en, Vector2 v2Pos, Vector2 v2Target, bool bElite = false, bool bFromFFSpawn = false)
        {
            bool bSpawnAsFF = false;

            // The tally is bumped here when the rule fires, because the early return below skips
            // the increment at the end.
            if (iSpawnEveryXAsFF > 0 && (iMonstersSpawned % iSpawnEveryXAsFF == 0))
            {
                bSpawnAsFF = true;
                iMonstersSpawned++;
            }

            // Resolved teleports skip this block. Otherwise, every Guardian and RiftCrystal is
            // always deferred, along with rule-picked spawns. A zero target falls back to the
            // spawn point. The marker is drawn locally and sent as instruction 13, and the real
            // enemy arrives 38 ticks later.
            if (!bFromFFSpawn)
            {
                if (bSpawnAsFF || en == EnemyCodex.EnemyTypes.Guardian || en == EnemyCodex.EnemyTypes.RiftCrystal)
                {
                    if (v2Target == Vector2.Zero)
                        v2Target = v2Pos;

                    Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Target, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_TeleportSpawn, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    SendNetworkInstruction(13, v2Target.X, v2Target.Y);
                    lxFFSpawn.Add(new FFSpawn(v2Target, new OpenGatesAtEnemyClear.GauntletSpawn(en, bElite)));

                    return null;
                }
            }

            #region Positions
            // These types ignore the door. A point is sampled inside x 283..747, y 322..603 and
            // redrawn while it falls inside the centre block x 446..582, y 369..490. Spawn and
            // target are then both set to that point.
            if (en == EnemyCodex.EnemyTypes.Desert_Solem ||
                en == EnemyCodex.EnemyTypes.TimeTemple_Moss ||
                en == EnemyCodex.EnemyTypes.TimeTemple_Worm||
                en == EnemyCodex.EnemyTypes.Blomma ||
                en == EnemyCodex.EnemyTypes.Halloweed ||
                en == EnemyCodex.EnemyTypes.MtBloom_PoisonFlower)
            {
                Rectangle recLol = new Rectangle(283,322,465,282);
                Rectangle recInner = new Rectangle(446, 369, 137, 122);
                Vector2 v2RandomPos;
                do
                {
                    v2RandomPos = Utility.RandomizePositionInsideRectangle(recLol, knark);
                }
                while (recInner.Contains(Utility.Vector2ToPoint(v2RandomPos)));

                v2Pos = v2Target = v2RandomPos;
            }
            else if (en == EnemyCodex.EnemyTypes.TimeTemple_GiantWorm)
            {
                OnInstruction(11);
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    SendNetworkInstruction(11);
                return xThornWormA;
            }
            else if (en == EnemyCodex.EnemyTypes.TimeTemple_GiantWorm_Recolor)
            {
                OnInstruction(12);
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    SendNetworkInstruction(12);
                return xThornWormB;
            }
            #endregion

            // Resolved teleports appear with the horizontal fold effect, and all other spawns with
            // the normal one.
            Enemy xLol = master._EntityMaster_AddEnemy(en, v2Pos, 1, 0, bElite, bFromFFSpawn ? Enemy.SpawnEffectType.HorizontalFold : Enemy.SpawnEffectType.Normal);

            #region Aggro range
            // For the listed types, aggro, activation or leash distances are set to 500, and Rabbi
            // is also forced into aggro. Blomma is made to appear and uses animation 10 when
            // spawned at x 512 or less, and 11 otherwise.
            if (en == EnemyCodex.EnemyTypes.Rabbi)
            {
                (xLol.xBehaviour as Behaviours.BunnyAI).bAggro = true;
                (xLol.xBehaviour as Behaviours.BunnyAI).fFurthestAllowedDistance = 500f;
            }
            else if (en == EnemyCodex.EnemyTypes.GreenSlime)
            {
                (xLol.xBehaviour as Behaviours.SlimeAI).fFurthestAllowedDistance = 500f;
            }
            else if (en == EnemyCodex.EnemyTypes.Bee)
            {
                (xLol.xBehaviour as Behaviours.BeeAI).fAggroDistance = 500f;
            }
            else if (en == EnemyCodex.EnemyTypes.Blomma)
            {
                (xLol.xBehaviour as Behaviours.BlommaAI).Appear();
                if (v2Pos.X <= 512)
                {
                    xLol.xRenderComponent.SwitchAnimation(10, Animation.CancelOptions.IgnoreIfPlaying);
                }
                else
                {
                    xLol.xRenderComponent.SwitchAnimation(11, Animation.CancelOptions.IgnoreIfPlaying);
                }
            }
            else if (en == EnemyCodex.EnemyTypes.Pumpkin)
            {
                (xLol.xBehaviour as Behaviours.PumpkinAI).fFurthestAllowedDistance = 500f;
            }
            else if (en == EnemyCodex.EnemyTypes.Scarecrow)
            {
                (xLol.xBehaviour as Behaviours.ScarecrowAI).fAggroDistance = 500f;
            }
            else if (en == EnemyCodex.EnemyTypes.PyroPumpkin)
            {
                (xLol.xBehaviour as Behaviours.JackLanternAI).fAggroDistance = 500f;
            }
            else if (en == EnemyCodex.EnemyTypes.Halloweed)
            {
                (xLol.xBehaviour as Behaviours.HalloweedAI).fActivationDistance = 500f;
            }
            else if (en == EnemyCodex.EnemyTypes.Ghosty)
            {
                (xLol.xBehaviour as Behaviours.HauntieAI).fFurthestAllowedDistance = 500f;
            }
            #endregion

            // Every created enemy gets the home area x 204..820, y 239..662 and is made
            // aggressive.
            xLol.xBehaviour.recHomeRectangle = new Rectangle(204, 239, 617, 424);
            xLol.xBehaviour.MakeAgressive();

            // Ghosty is the one type that gets no fade-in watcher.
            if (en != EnemyCodex.EnemyTypes.Ghosty)
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xLol.xRenderComponent, 20, 1, 0), true);


            // Uses (20 + min(30, player level)) / 2, so level 10 gives 15 and 30 or above gives
            // 25. That is always exactly one level above OnAdd's base formula for the same player.
            int iCap = 30;
            int iActualLevelLOL = (20 + Math.Min(iCap, Program.game.xGameSessionData.xMainCharacter.xViewStats.iLevel)) / 2;
            BossRefightBagman.ScaleEnemy(xLol, 1, iActualLevelLOL);

            // The door target, or the random point for rooted types, is added as a pathfinding
            // position.
            xLol.xBehaviour.lv2PathFindingPositions.Add(v2Target);

            // Only non-teleport spawns count here; a deferred spawn was already counted when it
            // was deferred.
            if (!bFromFFSpawn)
                iMonstersSpawned++;
            lxEnemies.Add(xLol);


            // Regular loot is turned off, and the stat level is set to 0 after scaling has already
            // used the computed level.
            xLol.bDropsNoRegularLoot = true;
            xLol.bExpAwarded = true;
            xLol.xBaseStats.iLevel = 0;

            return xLol;
        }
        #endregion

        /// <summary>
        /// A pending teleport: where the enemy will appear and what to spawn. iCounter starts at 0,
        /// and Update spawns the enemy and drops the entry when it reaches 38.
        /// </summary>
        public class FFSpawn
        {
            public int iCounter;
            public Vector2 v2SpawnPlace;
            public OpenGatesAtEnemyClear.GauntletSpawn xToSpawn;

            public FFSpawn(Vector2 v2SpawnPlace, OpenGatesAtEnemyClear.GauntletSpawn xToSpawn)
            {
                this.v2SpawnPlace = v2SpawnPlace;
                this.xToSpawn = xToSpawn;
            }
        }

        /// <summary>
        /// Fixed seed 100, so door jitter, rooted placement and random type picks repeat
        /// identically for a fresh instance that makes the same sequence of calls.
        /// </summary>
        public System.Random knark = new System.Random(100);
        /// <summary>
        /// The current wave, consumed front first by SpawnEnemyFromQueueIfPossible.
        /// </summary>
        public List<OpenGatesAtEnemyClear.GauntletSpawn> lxSpawnQueue = new List<OpenGatesAtEnemyClear.GauntletSpawn>();
        /// <summary>
        /// Further wave lists, moved into lxSpawnQueue in order, each only once the previous one
        /// has drained and ActiveEnemies is 0.
        /// </summary>
        public List<List<OpenGatesAtEnemyClear.GauntletSpawn>> lxSpawnQueueQueue = new List<List<OpenGatesAtEnemyClear.GauntletSpawn>>();

    }
}
