/*
 * Runs a scripted arena encounter: a fight in waves, followed by a short scripted slime event.
 * `Update` is a frame-driven state machine keyed on `iEncounterStage`, and `iCounter` times each
 * stage. The host side spawns the waves and opens and closes the three gates, and passes 0 (open
 * all) or 1 (close all) to `SendNetworkInstruction`. `OnInstruction` handles those same IDs, plus
 * further scripted events such as the falling slime, the forced attack, fades, confetti and
 * save-and-quit. Both `SpawnEnemy` overloads create and tune enemies and increment
 * `iMonstersSpawned`, which is what ends each spawning wave. Each gate is an animated effect plus
 * static colliders, all created in `OnAdd`.
 */
using System;
using System.Collections.Generic;
using Behaviours;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using Watchers;

namespace Bagmen;

public class MonsterSpawnInArenaTrials : Bagman
{
    /// <summary>
    /// Update advances this only when the role is not Client and the stage is non-negative. It is
    /// reset to 0 on each stage change. In stages 1, 3 and 5 it is incremented twice per update, so
    /// it only takes even values there.
    /// </summary>
    public int iCounter;

    /// <summary>
    /// Incremented by every `SpawnEnemy` call that creates an enemy, including bees and the two
    /// Blommas. It is reset to 0 when stages 2, 4 and 6 begin.
    /// </summary>
    public int iMonstersSpawned;

    /// <summary>
    /// Assigned only by instruction 7. Stages 14 and 15 and instruction 8 dereference it, so they
    /// depend on instruction 7 having run first.
    /// </summary>
    public Enemy xPublicEnemy;

    public ScreenFade xScreenFade;

    /// <summary>
    /// Stages 0 to 5 run the waves, 6 ends them, 14 and 15 run the falling-slime event, 16 runs
    /// confetti, and 30 follows the slime's destruction. A negative value stops the host-side logic
    /// in Update.
    /// </summary>
    public int iEncounterStage;

    public SortedAnimated rcLeftDoor1;

    public SortedAnimated rcLeftDoor2;

    public SortedAnimated rcTopDoor;

    public SortedAnimated rcRightDoor1;

    public SortedAnimated rcRightDoor2;

    private Game1 master;

    /// <summary>
    /// Each enemy appears at one of these three gate points. `SpawnEnemy` then gives it a path
    /// target: a jittered point in front of that gate.
    /// </summary>
    public Vector2 v2SpawnLeft = new Vector2(279f, 329f);

    public Vector2 v2SpawnTop = new Vector2(515f, 234f);

    public Vector2 v2SpawnRight = new Vector2(751f, 322f);

    /// <summary>
    /// The left and right pairs are active only while their door is open. `colMid1`/`colMid2` and
    /// `colMidClosed` are kept mutually exclusive: the pair while the top door is open,
    /// `colMidClosed` while it is closed.
    /// </summary>
    public BoxCollider colLeft1 = new BoxCollider(new Rectangle(256, 331, 41, 13), MathHelper.ToRadians(24f));

    public BoxCollider colLeft2 = new BoxCollider(new Rectangle(282, 307, 40, 13), MathHelper.ToRadians(26f));

    public BoxCollider colMid1 = new BoxCollider(new Rectangle(488, 207, 14, 55), MathHelper.ToRadians(0f));

    public BoxCollider colMid2 = new BoxCollider(new Rectangle(531, 207, 14, 55), MathHelper.ToRadians(0f));

    public BoxCollider colMidClosed = new BoxCollider(new Rectangle(477, 218, 79, 26), MathHelper.ToRadians(0f));

    public BoxCollider colRight1 = new BoxCollider(new Rectangle(709, 307, 43, 11), MathHelper.ToRadians(-27f));

    public BoxCollider colRight2 = new BoxCollider(new Rectangle(737, 330, 43, 11), MathHelper.ToRadians(-28f));

    /// <summary>
    /// Grows by one effect every other update in stage 16, and every entry is moved on each of
    /// those updates.
    /// </summary>
    public List<SortedAnimated> lxConfettiLol = new List<SortedAnimated>();

    /// <summary>
    /// `master` is cached here and used for the collision master, the entity master and
    /// `randomInLogic`.
    /// </summary>
    public MonsterSpawnInArenaTrials()
    {
        master = Program.game;
    }

    /// <summary>
    /// Creates the five door-half effects and registers all seven colliders exactly once. The open
    /// and close helpers afterwards only flip `bIsActive`, so this must run before any of them or
    /// before `OnInstruction` IDs 0 to 4.
    /// </summary>
    public override void OnAdd()
    {
        Game1 game = Program.game;
        rcLeftDoor1 = game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(283f, 322f), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_LeftDoor1));
        rcLeftDoor2 = game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(283f, 322f), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_LeftDoor2));
        rcRightDoor1 = game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(750f, 322f), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_RightDoor1));
        rcRightDoor2 = game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(750f, 322f), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_RightDoor2));
        rcTopDoor = game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(516f, 243f), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_TopDoor));
        colLeft1.bIsActive = false;
        colLeft2.bIsActive = false;
        colMid1.bIsActive = false;
        colMid2.bIsActive = false;
        // The top door starts closed, so only the blocking collider across its gap is active. The
        // left and right colliders start inactive.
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

    /// <summary>
    /// Animation 1 is the opening animation and animation 3 the closing one, for all three doors.
    /// Each door half also gets its own `fVirtualHeight` while open and is set back to -50 when
    /// closed.
    /// </summary>
    private void OpenLeftDoor()
    {
        (rcLeftDoor1.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1);
        rcLeftDoor1.xRenderComponent.fVirtualHeight = 21f;
        rcLeftDoor2.xRenderComponent.fVirtualHeight = -2f;
        (rcLeftDoor2.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1);
        colLeft1.bIsActive = true;
        colLeft2.bIsActive = true;
    }

    private void CloseLeftDoor()
    {
        (rcLeftDoor1.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3);
        rcLeftDoor1.xRenderComponent.fVirtualHeight = -50f;
        rcLeftDoor2.xRenderComponent.fVirtualHeight = -50f;
        (rcLeftDoor2.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3);
        colLeft1.bIsActive = false;
        colLeft2.bIsActive = false;
    }

    /// <summary>
    /// The opposite of the side doors: opening enables the two post colliders and drops the one
    /// that spans the gap. Only the top door plays a sound cue.
    /// </summary>
    private void OpenTopDoor()
    {
        (rcTopDoor.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1);
        colMid1.bIsActive = true;
        colMid2.bIsActive = true;
        colMidClosed.bIsActive = false;
        Program.game.xSoundSystem.PlayInterfaceCue("Gates_open");
    }

    private void CloseTopDoor()
    {
        (rcTopDoor.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3);
        colMid1.bIsActive = false;
        colMid2.bIsActive = false;
        colMidClosed.bIsActive = true;
        Program.game.xSoundSystem.PlayInterfaceCue("Gates_close");
    }

    private void OpenRightDoor()
    {
        (rcRightDoor1.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1);
        rcRightDoor1.xRenderComponent.fVirtualHeight = 16f;
        rcRightDoor2.xRenderComponent.fVirtualHeight = -8f;
        (rcRightDoor2.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1);
        colRight1.bIsActive = true;
        colRight2.bIsActive = true;
    }

    private void CloseRightDoor()
    {
        (rcRightDoor1.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3);
        rcRightDoor1.xRenderComponent.fVirtualHeight = -50f;
        rcRightDoor2.xRenderComponent.fVirtualHeight = -50f;
        (rcRightDoor2.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3);
        colRight1.bIsActive = false;
        colRight2.bIsActive = false;
    }

    public override void Update()
    {
        // Stage 15 always returns before the shared counter logic. Once the slime is flagged for
        // destruction, a `CardWatcher` for `GreenSlime` is added at its position and the stage
        // moves to 30, so the watcher is added only once.
        if (iEncounterStage == 15)
        {
            if (xPublicEnemy.bToBeDestroyed)
            {
                Program.game._EntityMaster_AddWatcher(new CardWatcher(Program.game.xLocalPlayer.xEntity, xPublicEnemy.xTransform.v2Pos, EnemyCodex.EnemyTypes.GreenSlime));
                iEncounterStage = 30;
            }
            // On a client, the slime is killed once the main character's attack animation is far
            // enough along. With ID 100 or more, the rendered frame must be above 2; with ID 200
            // or more, it must be at least 6. IDs 100 and 200 are the ones instruction 8 switches
            // to.
            if (Program.game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                PlayerView playerView = Program.game.xGameSessionData.xMainCharacter;
                if ((playerView.xEntity.xRenderComponent.iActiveAnimation >= 200 && playerView.xEntity.xRenderComponent.GetCurrentAnimation().iRenderedFrame >= 6) || (playerView.xEntity.xRenderComponent.iActiveAnimation >= 100 && playerView.xEntity.xRenderComponent.GetCurrentAnimation().iRenderedFrame > 2))
                {
                    Program.game._Enemy_TakeDamage(xPublicEnemy, 8, 0, new AttackPhase(new EntityShell()));
                    Program.game._EntityMaster_DestroyEnemy(xPublicEnemy.iID, bWithEffect: true);
                    xPublicEnemy.bToBeDestroyed = true;
                }
            }
            return;
        }
        // The slime drops 4 pixels per update from the -200 offset set by instruction 7. The
        // offset reaches 0 after 50 updates and exceeds it on the 51st. It is then clamped to 0
        // and the landing effects run once.
        if (iEncounterStage == 14)
        {
            xPublicEnemy.xRenderComponent.v2OffsetRenderPos.Y += 4f;
            if (xPublicEnemy.xRenderComponent.v2OffsetRenderPos.Y > 0f)
            {
                xPublicEnemy.xRenderComponent.v2OffsetRenderPos.Y = 0f;
                iEncounterStage = 15;
                Program.game.xSoundSystem.PlayCue("GigaSlime_PrisonDestroyed", xPublicEnemy.xTransform.v2Pos);
                xPublicEnemy.xRenderComponent.SwitchAnimation(0);
                Random random = Program.game.randomInVisual;
                Vector2 v2Pos = xPublicEnemy.xTransform.v2Pos;
                Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Regular_Unique_OutdoorsSlime2_BrokenPrison, xPublicEnemy.xTransform.v2Pos);
                // Six slime particles burst from the landing point. Speed is 0.5 to 2.5 along a
                // random unit direction. Lifetime is 35 + (int)(25 × fRandom), so 35 to 59. The
                // same fRandom sets the animation time warp between 0.7 and 1.3.
                for (int k = 0; k < 6; k++)
                {
                    Vector2 v2Dir = new Vector2(-1f + (float)random.NextDouble() * 2f, -1f + (float)random.NextDouble() * 2f);
                    // Both random components can be exactly 0. This substitutes a fixed direction
                    // so that `Normalize` never runs on a zero-length vector.
                    if (v2Dir == Vector2.Zero)
                    {
                        v2Dir = new Vector2(1f, 0f);
                    }
                    v2Dir.Normalize();
                    float fRandom = (float)random.NextDouble();
                    SortedAnimated sortedAnimated = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._HitEffect_SlimeParticle, v2Dir * (0.5f + (float)Program.game.randomInVisual.NextDouble() * 2f), 35 + (int)(25f * fRandom)));
                    (sortedAnimated.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + fRandom * 0.6f;
                }
            }
        }
        else if (iEncounterStage == 16)
        {
            // Confetti spawns at a random X from 0 to 629, just above the top edge, whenever
            // `iCounter` is even. Every tracked piece drifts 0.5 right and 1 down per update.
            Random random2 = Program.game.randomInVisual;
            if (iCounter % 2 == 0)
            {
                SortedAnimated sortedAnimated2 = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(random2.Next(630), -10f), SortedAnimated.SortedAnimatedEffects.Confetti01));
                lxConfettiLol.Add(sortedAnimated2);
            }
            for (int j = 0; j < lxConfettiLol.Count; j++)
            {
                lxConfettiLol[j].xTransform.v2Pos.X += 0.5f;
                lxConfettiLol[j].xTransform.v2Pos.Y += 1f;
            }
        }
        // Everything below is the host or single-player flow. Stages 14 and 16 also fall through
        // to here, and they end at the `iEncounterStage != 5` check.
        if (Program.game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client || iEncounterStage < 0)
        {
            return;
        }
        iCounter++;
        // Stage 0 waits until `iCounter` reaches 120, then opens all gates once and starts the
        // first wave of green slimes.
        if (iEncounterStage == 0)
        {
            if (iCounter < 120)
            {
                return;
            }
            if (iCounter == 120)
            {
                OpenLeftDoor();
                OpenRightDoor();
                OpenTopDoor();
                SendNetworkInstruction(0);
                // This extra angled collider is registered on the update where `iCounter` is 120.
                // It is not stored in any field.
                master.xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(247, 302, 56, 23), MathHelper.ToRadians(-44f)));
            }
            // With 1 player the period is 230 − 30 = 200. The left gate spawns at 200, the top at
            // 210 and the right at 220, then again 200 frames later. With 4 players the period is
            // 110.
            int iSpawnPeriod = 230 - 30 * Program.game.dixPlayers.Count;
            if (iCounter % iSpawnPeriod == 0)
            {
                SpawnEnemy(EnemyCodex.EnemyTypes.GreenSlime, v2SpawnLeft, new Vector2(351f, 341f) + new Vector2(-20 + master.randomInLogic.Next(40), -30 + master.randomInLogic.Next(60)));
            }
            if ((iCounter - 10) % iSpawnPeriod == 0)
            {
                SpawnEnemy(EnemyCodex.EnemyTypes.GreenSlime, v2SpawnTop, new Vector2(516f, 295f) + new Vector2(-40 + master.randomInLogic.Next(80), -20 + master.randomInLogic.Next(40)));
            }
            if ((iCounter - 20) % iSpawnPeriod == 0)
            {
                SpawnEnemy(EnemyCodex.EnemyTypes.GreenSlime, v2SpawnRight, new Vector2(674f, 347f) + new Vector2(-20 + master.randomInLogic.Next(40), -30 + master.randomInLogic.Next(60)));
            }
            // Worked trace for 1 player, where the threshold is 10. Spawns happen at 200, 210,
            // 220, 400, 410, 420, 600, 610, 620 and 800. The tenth spawn, at frame 800, switches
            // to stage 1.
            if (iMonstersSpawned >= 5 + 5 * Program.game.dixPlayers.Count)
            {
                iEncounterStage = 1;
                iCounter = 0;
            }
            return;
        }
        // This extra increment, together with the one above, makes the close at `iCounter` 60
        // happen after 30 updates. The reopen check starts after 60 updates.
        if (iEncounterStage == 1)
        {
            iCounter++;
            if (iCounter == 60)
            {
                CloseRightDoor();
                CloseTopDoor();
                CloseLeftDoor();
                SendNetworkInstruction(1);
                return;
            }
            // The next wave starts only when the active enemy list holds exactly one entry and at
            // least 120 counter units have passed. A different count keeps this stage waiting.
            if (iCounter >= 120 && master.xEntityMaster.lxActiveEnemies.Count == 1)
            {
                OpenLeftDoor();
                OpenRightDoor();
                OpenTopDoor();
                SendNetworkInstruction(0);
                iEncounterStage = 2;
                iCounter = 0;
                iMonstersSpawned = 0;
                return;
            }
        }
        else
        {
            // Wave 2 mixes rabbits and slimes. With 1 player the period is 160, and `iCounter`
            // restarts from 1. So the top gate spawns at 140, the left at 150 and the right at 160
            // in each cycle.
            if (iEncounterStage == 2)
            {
                int count = Program.game.dixPlayers.Count;
                int iSpawnPeriod = 190 - 30 * count;
                if ((iCounter + 10) % iSpawnPeriod == 0)
                {
                    Vector2 v2Pos2 = v2SpawnLeft;
                    Vector2 v2Target = new Vector2(351f, 341f) + new Vector2(-20 + master.randomInLogic.Next(40), -30 + master.randomInLogic.Next(60));
                    EnemyCodex.EnemyTypes[] aenSpawnable = new EnemyCodex.EnemyTypes[2] { EnemyCodex.EnemyTypes.Rabbi, EnemyCodex.EnemyTypes.GreenSlime };
                    SpawnEnemy(v2Pos2, v2Target, aenSpawnable);
                }
                if ((iCounter + 20) % iSpawnPeriod == 0)
                {
                    Vector2 v2Pos2 = v2SpawnTop;
                    Vector2 v2Target2 = new Vector2(516f, 295f) + new Vector2(-40 + master.randomInLogic.Next(80), -20 + master.randomInLogic.Next(40));
                    EnemyCodex.EnemyTypes[] aenSpawnable2 = new EnemyCodex.EnemyTypes[2] { EnemyCodex.EnemyTypes.Rabbi, EnemyCodex.EnemyTypes.GreenSlime };
                    SpawnEnemy(v2Pos2, v2Target2, aenSpawnable2);
                }
                if (iCounter % iSpawnPeriod == 0)
                {
                    Vector2 v2Pos2 = v2SpawnRight;
                    Vector2 v2Target3 = new Vector2(674f, 347f) + new Vector2(-20 + master.randomInLogic.Next(40), -30 + master.randomInLogic.Next(60));
                    EnemyCodex.EnemyTypes[] aenSpawnable3 = new EnemyCodex.EnemyTypes[2] { EnemyCodex.EnemyTypes.Rabbi, EnemyCodex.EnemyTypes.GreenSlime };
                    SpawnEnemy(v2Pos2, v2Target3, aenSpawnable3);
                }
                // The threshold is 15 for 1 player and 30 for 4. The check runs after all three
                // gate tests, so it can be met on the same update as a spawn.
                if (iMonstersSpawned >= 10 + 5 * Program.game.dixPlayers.Count)
                {
                    iEncounterStage = 3;
                    iCounter = 0;
                }
                return;
            }
            if (iEncounterStage == 3)
            {
                iCounter++;
                if (iCounter == 60)
                {
                    CloseRightDoor();
                    CloseTopDoor();
                    CloseLeftDoor();
                    SendNetworkInstruction(1);
                    return;
                }
                if (iCounter >= 120 && master.xEntityMaster.lxActiveEnemies.Count == 1)
                {
                    OpenLeftDoor();
                    OpenRightDoor();
                    OpenTopDoor();
                    SendNetworkInstruction(0);
                    iEncounterStage = 4;
                    iCounter = 0;
                    iMonstersSpawned = 0;
                    // Both Blommas go through `SpawnEnemy`, so stage 4 begins with
                    // `iMonstersSpawned` already at 2. Their target is `Vector2.Zero`.
                    SpawnEnemy(EnemyCodex.EnemyTypes.Blomma, new Vector2(426f, 378f), Vector2.Zero);
                    SpawnEnemy(EnemyCodex.EnemyTypes.Blomma, new Vector2(577f, 382f), Vector2.Zero);
                    return;
                }
            }
            else if (iEncounterStage == 4)
            {
                // Wave 3: the period is 160 − 20 × players, so 140 for 1 player and 80 for 4.
                // Rabbit/slime spawns follow the same offsets as wave 2.
                int count2 = Program.game.dixPlayers.Count;
                int iSpawnPeriod = 160 - 20 * count2;
                // Only with 3 or more players: every three periods, each gate releases a bee at
                // once.
                if (count2 > 2 && iCounter % (iSpawnPeriod * 3) == 0)
                {
                    SpawnEnemy(v2SpawnLeft, new Vector2(351f, 341f) + new Vector2(-20 + master.randomInLogic.Next(40), -30 + master.randomInLogic.Next(60)), EnemyCodex.EnemyTypes.Bee);
                    SpawnEnemy(v2SpawnTop, new Vector2(516f, 295f) + new Vector2(-40 + master.randomInLogic.Next(80), -20 + master.randomInLogic.Next(40)), EnemyCodex.EnemyTypes.Bee);
                    SpawnEnemy(v2SpawnRight, new Vector2(674f, 347f) + new Vector2(-20 + master.randomInLogic.Next(40), -30 + master.randomInLogic.Next(60)), EnemyCodex.EnemyTypes.Bee);
                }
                if ((iCounter + 10) % iSpawnPeriod == 0)
                {
                    Vector2 v2Pos2 = v2SpawnLeft;
                    Vector2 v2Target4 = new Vector2(351f, 341f) + new Vector2(-20 + master.randomInLogic.Next(40), -30 + master.randomInLogic.Next(60));
                    EnemyCodex.EnemyTypes[] aenSpawnable4 = new EnemyCodex.EnemyTypes[2] { EnemyCodex.EnemyTypes.Rabbi, EnemyCodex.EnemyTypes.GreenSlime };
                    SpawnEnemy(v2Pos2, v2Target4, aenSpawnable4);
                }
                if ((iCounter + 20) % iSpawnPeriod == 0)
                {
                    Vector2 v2Pos2 = v2SpawnTop;
                    Vector2 v2Target5 = new Vector2(516f, 295f) + new Vector2(-40 + master.randomInLogic.Next(80), -20 + master.randomInLogic.Next(40));
                    EnemyCodex.EnemyTypes[] aenSpawnable5 = new EnemyCodex.EnemyTypes[2] { EnemyCodex.EnemyTypes.Rabbi, EnemyCodex.EnemyTypes.GreenSlime };
                    SpawnEnemy(v2Pos2, v2Target5, aenSpawnable5);
                }
                if (iCounter % iSpawnPeriod == 0)
                {
                    Vector2 v2Pos2 = v2SpawnRight;
                    Vector2 v2Target6 = new Vector2(674f, 347f) + new Vector2(-20 + master.randomInLogic.Next(40), -30 + master.randomInLogic.Next(60));
                    EnemyCodex.EnemyTypes[] aenSpawnable6 = new EnemyCodex.EnemyTypes[2] { EnemyCodex.EnemyTypes.Rabbi, EnemyCodex.EnemyTypes.GreenSlime };
                    SpawnEnemy(v2Pos2, v2Target6, aenSpawnable6);
                }
                // Every 300 frames one bee spawns. The gate is chosen by `iMonstersSpawned` mod 3
                // (left, top, right), so it shifts with however many enemies came before.
                if (iCounter % 300 == 0)
                {
                    if (iMonstersSpawned % 3 == 0)
                    {
                        SpawnEnemy(v2SpawnLeft, new Vector2(351f, 341f) + new Vector2(-20 + master.randomInLogic.Next(40), -30 + master.randomInLogic.Next(60)), EnemyCodex.EnemyTypes.Bee);
                    }
                    else if (iMonstersSpawned % 3 == 1)
                    {
                        SpawnEnemy(v2SpawnTop, new Vector2(516f, 295f) + new Vector2(-40 + master.randomInLogic.Next(80), -20 + master.randomInLogic.Next(40)), EnemyCodex.EnemyTypes.Bee);
                    }
                    else if (iMonstersSpawned % 3 == 2)
                    {
                        SpawnEnemy(v2SpawnRight, new Vector2(674f, 347f) + new Vector2(-20 + master.randomInLogic.Next(40), -30 + master.randomInLogic.Next(60)), EnemyCodex.EnemyTypes.Bee);
                    }
                }
                // The fixed threshold of 20 includes the two Blommas and all bees. It does not
                // scale with player count.
                if (iMonstersSpawned >= 20)
                {
                    iEncounterStage = 5;
                    iCounter = 0;
                }
                return;
            }
            if (iEncounterStage != 5)
            {
                return;
            }
            // Same double counting as stages 1 and 3: doors close at 60. Once 120 is passed and
            // one active enemy remains, the encounter ends.
            iCounter++;
            if (iCounter == 60)
            {
                CloseRightDoor();
                CloseTopDoor();
                CloseLeftDoor();
                SendNetworkInstruction(1);
            }
            else
            {
                if (iCounter < 120 || master.xEntityMaster.lxActiveEnemies.Count != 1)
                {
                    return;
                }
                // The flag event `DefeatedReptobrawlWave` with value 1 fires once, because stage 6
                // has no branch here and returns at the stage-5 check.
                iEncounterStage = 6;
                iCounter = 0;
                iMonstersSpawned = 0;
                master._Trigger_HandleTriggerEvent(FlagCodex.FlagID.DefeatedReptobrawlWave, 1);
            }
        }
        return;
    }

    /// <summary>
    /// Dispatches on the instruction ID. 0 and 1 open or close all gates. 2 to 4 act on the top
    /// gate only. IDs above 13, and 11, do nothing.
    /// </summary>
    public override void OnInstruction(byte byInstructionID, params float[] afParams)
    {
        if (byInstructionID == 0)
        {
            OpenLeftDoor();
            OpenRightDoor();
            OpenTopDoor();
            return;
        }
        if (byInstructionID == 1)
        {
            CloseRightDoor();
            CloseTopDoor();
            CloseLeftDoor();
            return;
        }
        if (byInstructionID == 2)
        {
            OpenTopDoor();
            return;
        }
        if (byInstructionID == 3)
        {
            CloseTopDoor();
            return;
        }
        if (byInstructionID == 4)
        {
            CloseTopDoor();
            (rcTopDoor.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(0);
            return;
        }
        if (byInstructionID == 5)
        {
            iEncounterStage = 0;
            return;
        }
        // Any player or wind-cloud spell render component with a virtual height of 500 or more is
        // lowered by 1000. Lower values are left unchanged.
        if (byInstructionID == 6)
        {
            foreach (PlayerView value in Program.game.dixPlayers.Values)
            {
                if (value.xEntity.xRenderComponent.fVirtualHeight >= 500f)
                {
                    value.xEntity.xRenderComponent.fVirtualHeight -= 1000f;
                }
            }
            {
                foreach (ISpellInstance value2 in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
                {
                    if (value2.enType == SpellCodex.SpellTypes._Magic_Wind_SummonCloud && value2.xRenderComponent.fVirtualHeight >= 500f)
                    {
                        value2.xRenderComponent.fVirtualHeight -= 1000f;
                    }
                }
                return;
            }
        }
        // Creates the 1-HP, untargetable, loot-free slime with its HP bar unregistered. Custom
        // animation 1337 is registered and shown. Then stage 14 starts so Update can drop it into
        // place.
        if (byInstructionID == 7)
        {
            iEncounterStage = 14;
            iCounter = 0;
            xPublicEnemy = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GreenSlime, new Vector2(514f, 362f), 1, 0f, bAsElite: false, Enemy.SpawnEffectType.None);
            xPublicEnemy.xBaseStats.bUntargetable = true;
            xPublicEnemy.lxLootTable.Clear();
            xPublicEnemy.bDropsAnyLoot = false;
            xPublicEnemy.xBaseStats.iHP = 1;
            xPublicEnemy.rcRegularHPRenderComponent.Unregister();
            xPublicEnemy.xRenderComponent.dixAnimations.Add(1337, new Animation(1337, 0, Program.game.xLevelMaster.contRegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Papa Slime/Spawn/BallSmall"), new Vector2(11f, 16f), 4, 4, 22, 21, 0, 0, 10, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true));
            xPublicEnemy.xRenderComponent.SwitchAnimation(1337);
            // Stage 14 moves this offset up to 0. That takes 51 updates at 4 pixels each.
            xPublicEnemy.xRenderComponent.v2OffsetRenderPos = new Vector2(0f, -200f);
            return;
        }
        // Forces the main character into a basic attack. A missing weapon is first replaced by the
        // buffer weapon. One-handed uses animation and phase 100; two-handed uses 200.
        if (byInstructionID == 8)
        {
            PlayerView xMainCharacter = Program.game.xGameSessionData.xMainCharacter;
            if (xMainCharacter.xEquipment.xWeapon == null)
            {
                xMainCharacter.xEquipment.xWeapon = xMainCharacter.xEquipment.xBufferWeapon;
            }
            if (xMainCharacter.xEquipment.xWeapon != null)
            {
                if (xMainCharacter.xEquipment.xWeapon.enWeaponCategory == WeaponInfo.WeaponCategory.OneHanded)
                {
                    xMainCharacter.xEntity.xRenderComponent.SwitchAnimation(100);
                    xMainCharacter.xEntity.xAttackPhase.LoadAttackPhase("OneHanded", 100);
                }
                else if (xMainCharacter.xEquipment.xWeapon.enWeaponCategory == WeaponInfo.WeaponCategory.TwoHanded)
                {
                    xMainCharacter.xEntity.xRenderComponent.SwitchAnimation(200);
                    xMainCharacter.xEntity.xAttackPhase.LoadAttackPhase("TwoHanded", 200);
                }
                return;
            }
            // Reached only when there is still no weapon. The slime is then damaged and destroyed
            // directly, which stage 15 detects through `bToBeDestroyed`.
            Program.game._Enemy_TakeDamage(xPublicEnemy, 8, 0, new AttackPhase(new EntityShell()));
            Program.game._EntityMaster_DestroyEnemy(xPublicEnemy.iID, bWithEffect: true);
            xPublicEnemy.bToBeDestroyed = true;
        }
        else
        {
            // The full black fade effect is added. In the demo it goes on the GUI sub-layer.
            if (byInstructionID == 9)
            {
                if (!Program.game.bIsDemo)
                {
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.TotalBlackFade));
                    return;
                }
                Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.TotalBlackFade, RenderMaster.SubRenderLayer.GUI));
                return;
            }
            if (byInstructionID == 10)
            {
                iEncounterStage = 16;
                return;
            }
            // ID 11 lands here and leaves without doing anything.
            if (byInstructionID != 11)
            {
                if (byInstructionID == 12)
                {
                    // Every player gets the slime card in their album. One fade effect set to
                    // animation 3 is added per player.
                    foreach (PlayerView value3 in Program.game.dixPlayers.Values)
                    {
                        value3.xJournalInfo.henCardAlbum.Add(EnemyCodex.EnemyTypes.GreenSlime);
                        Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.TotalBlackFade)).xRenderComponent.AsAnimated().SwitchAnimation(3);
                    }
                    return;
                }
                // Sets the save point to `EvergrindCity` and quits the session. A world save is
                // written first only when the `CAS` role is Client and no world file exists for
                // the slot.
                if (byInstructionID == 13)
                {
                    Program.game.xGameSessionData.enSavePoint = SavePoint.SavePointID.EvergrindCity;
                    int iSaveSlot = Program.game.xGameSessionData.iSaveSlot;
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client && !Program.game._Saving_CheckForWorldFile(iSaveSlot))
                    {
                        Program.game.xGlobalData.lxWorldSaves[iSaveSlot].enSavePointID = SavePoint.SavePointID.EvergrindCity;
                        Program.game._Saving_SaveWorldToFile(iSaveSlot);
                    }
                    Program.game._State_QuitSession();
                    return;
                }
                return;
            }
        }
    }

    /// <summary>
    /// Picks one type uniformly from the given list. An empty list returns null without spawning or
    /// touching `iMonstersSpawned`. Single-type callers always get that type.
    /// </summary>
    private Enemy SpawnEnemy(Vector2 v2Pos, Vector2 v2Target, params EnemyCodex.EnemyTypes[] aenSpawnable)
    {
        if (aenSpawnable.Length != 0)
        {
            return SpawnEnemy(aenSpawnable[master.randomInLogic.Next(aenSpawnable.Length)], v2Pos, v2Target);
        }
        return null;
    }

    /// <summary>
    /// Adds a level-1, non-elite enemy and tunes its AI by type through `as` casts. It then
    /// attaches a `FadeInRenderComponent` watcher, queues `v2Target` as its path point and counts
    /// the spawn.
    /// </summary>
    protected Enemy SpawnEnemy(EnemyCodex.EnemyTypes en, Vector2 v2Pos, Vector2 v2Target)
    {
        Enemy enemy = master._EntityMaster_AddEnemy(en, v2Pos, 1, 0f, bAsElite: false, Enemy.SpawnEffectType.None);
        if (en == EnemyCodex.EnemyTypes.Rabbi)
        {
            (enemy.xBehaviour as BunnyAI).bAggro = true;
            (enemy.xBehaviour as BunnyAI).fFurthestAllowedDistance = 500f;
        }
        else if (en == EnemyCodex.EnemyTypes.GreenSlime)
        {
            (enemy.xBehaviour as SlimeAI).fFurthestAllowedDistance = 500f;
        }
        else if (en == EnemyCodex.EnemyTypes.Bee)
        {
            (enemy.xBehaviour as BeeAI).fAggroDistance = 500f;
        }
        else if (en == EnemyCodex.EnemyTypes.Blomma)
        {
            (enemy.xBehaviour as BlommaAI).Appear();
            // Blommas in the left half (X ≤ 512) use animation 10, others use 11. So the pair
            // spawned at X 426 and 577 use 10 and 11 respectively.
            if (v2Pos.X <= 512f)
            {
                enemy.xRenderComponent.SwitchAnimation(10);
            }
            else
            {
                enemy.xRenderComponent.SwitchAnimation(11);
            }
        }
        Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(enemy.xRenderComponent, 20, 1f, 0f, 0));
        enemy.xBehaviour.lv2PathFindingPositions.Add(v2Target);
        // Every enemy created here counts toward the wave thresholds, whatever its type or origin.
        iMonstersSpawned++;
        return enemy;
    }
}
