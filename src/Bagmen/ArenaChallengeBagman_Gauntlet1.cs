/*
 * Runs a multi-wave arena challenge as a stage machine driven by Update. iEncounterStage picks the
 * current wave or pause, iCounter times events within it, and iMonstersSpawned, bumped by every
 * completed SpawnEnemy call, decides when a wave ends. Wave stages open the three doors and spawn
 * enemies from the left, top and right points on counter-based timers that tighten with player
 * count. The pause stage after each wave closes the doors and waits until exactly two active
 * enemies remain before the next wave opens. The two bosses passed to the constructor are
 * level-scaled there and brought in later, xVilya in stage 2 and xGigaSlime in stage 8. Update
 * advances stages only when the role is not Client; door changes and boss entrances are mirrored
 * through SendNetworkInstruction, and OnInstruction applies those numbered instructions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using SoG;

using Bagmen;

namespace Bagmen
{
    /// <summary>
    /// Extends ArenaChallengeBagman, whose inherited door effects, colliders, door open/close
    /// helpers and network instruction plumbing are used directly here.
    /// </summary>
    public class ArenaChallengeBagman_Gauntlet1 : ArenaChallengeBagman
    {
        /// <summary>
        /// iCounter is the tick counter within the current stage and is reset to 0 on most stage
        /// changes; iMonstersSpawned counts spawns and is compared against each wave's quota.
        /// </summary>
        public int iCounter, iMonstersSpawned;
        /// <summary>
        /// Door spawn points for left, top and right; enemies appear here and then path toward a
        /// jittered point inside the arena.
        /// </summary>
        public Vector2 v2SpawnLeft = new Vector2( 279f, 329f );
        public Vector2 v2SpawnTop = new Vector2( 515f, 234f );
        public Vector2 v2SpawnRight = new Vector2( 751f, 322f );
        public List<SortedAnimated> lxConfettiLol = new List<SortedAnimated>();
        /// <summary>
        /// Bosses supplied by the constructor; Update sets xVilya to null once its HP drops to 0,
        /// and stage 3 waits for that.
        /// </summary>
        public Boss xGigaSlime, xVilya;
        /// <summary>
        /// Untargetable one-HP GreenSlime created by instruction 7 and destroyed by instruction 8
        /// when the main character ends up with no weapon.
        /// </summary>
        public Enemy xPublicEnemy;
        public ScreenFade xScreenFade;
        /// <summary>
        /// Fixed seed, so every instance draws the same sequence of spawn offsets and enemy choices
        /// for the same sequence of calls.
        /// </summary>
        public Random knark = new Random( 100 );

        /// <summary>
        /// Stage values: -1 fires the challenge trigger once and becomes -2, negative stages do
        /// nothing further, 0, 2, 4 and 6 are spawning waves, 1, 3, 5 and 7 are close-and-wait
        /// pauses, and 8 brings in xGigaSlime. Instructions 5, 7 and 10 set it to 0, 14 and 16.
        /// </summary>
        public int iEncounterStage;
        /// <summary>
        /// Cached Program.game, set at the end of the constructor.
        /// </summary>
        Game1 master;

        public ArenaChallengeBagman_Gauntlet1( Boss xGigaSlime, Boss xVilya )
            : base()
        {
            this.xVilya = xVilya;
            this.xGigaSlime = xGigaSlime;

            // Bosses are scaled to the average of the main character's level and that level capped
            // at 15. Level 10 gives (10+10)/2 = 10. Level 25 gives (15+25)/2 = 20, so above 15
            // they trail the player by half the excess.
            int iScaledLevel = Program.game.xGameSessionData.xMainCharacter.xViewStats.iLevel;
            iScaledLevel = Math.Min( iScaledLevel, 15 );

            int iScaledToLevel = ( iScaledLevel + Program.game.xGameSessionData.xMainCharacter.xViewStats.iLevel ) / 2;

            BossRefightBagman.ScaleEnemy( xGigaSlime, 1, iScaledToLevel );

            BossRefightBagman.ScaleEnemy( xVilya, 1, iScaledToLevel );

            master = Program.game;
        }

        /// <summary>
        /// Creates the five door animation effects, two layered ones at each side door and one at
        /// the top, then registers all seven door colliders with the collision master; only
        /// colMidClosed starts active.
        /// </summary>
        public override void OnAdd()
        {
            Game1 game = Program.game;

            rcLeftDoor1 = game._EffectMaster_AddEffect( new SortedAnimated( new Vector2( 283f, 322f ), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_LeftDoor1, RenderMaster.SubRenderLayer.Unregistered,
                Level.WorldRegion.NotLoaded ) );
            rcLeftDoor2 = game._EffectMaster_AddEffect( new SortedAnimated( new Vector2( 283f, 322f ), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_LeftDoor2, RenderMaster.SubRenderLayer.Unregistered,
                Level.WorldRegion.NotLoaded ) );

            //Right
            rcRightDoor1 = game._EffectMaster_AddEffect( new SortedAnimated( new Vector2( 750f, 322f ), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_RightDoor1, RenderMaster.SubRenderLayer.Unregistered,
                Level.WorldRegion.NotLoaded ) );
            rcRightDoor2 = game._EffectMaster_AddEffect( new SortedAnimated( new Vector2( 750f, 322f ), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_RightDoor2, RenderMaster.SubRenderLayer.Unregistered,
                Level.WorldRegion.NotLoaded ) );

            //Top
            rcTopDoor = game._EffectMaster_AddEffect( new SortedAnimated( new Vector2( 516f, 243f ), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindArena_TopDoor, RenderMaster.SubRenderLayer.Unregistered,
                Level.WorldRegion.NotLoaded ) );


            colLeft1.bIsActive = false;
            colLeft2.bIsActive = false;

            colMid1.bIsActive = false;
            colMid2.bIsActive = false;
            colMidClosed.bIsActive = true;

            colRight1.bIsActive = false;
            colRight2.bIsActive = false;

            game.xCollisionMaster.RegisterStaticCollider( colLeft1 );
            game.xCollisionMaster.RegisterStaticCollider( colLeft2 );
            game.xCollisionMaster.RegisterStaticCollider( colMid1 );
            game.xCollisionMaster.RegisterStaticCollider( colMid2 );
            game.xCollisionMaster.RegisterStaticCollider( colMidClosed );
            game.xCollisionMaster.RegisterStaticCollider( colRight1 );
            game.xCollisionMaster.RegisterStaticCollider( colRight2 );
        }

        public override void Update()
        {
            // Once xVilya's HP reaches 0, fades its render component out over a 180-length fade
            // and drops the reference; the null check makes this run only once, and stage 3 relies
            // on the null.
            if( xVilya != null && xVilya.xBaseStats.iHP <= 0 )
            {
                Program.game._EntityMaster_AddWatcher( new Watchers.FadeOutRenderComponent( xVilya.xRenderComponent, 180, 1f, 0f ), true );

                xVilya = null;
            }

            if( !master.xCutsceneMaster.bInCutscene )
            {
                // Challenge time advances by 1 per update only while no cutscene is playing.
                master.xChallengeData.AddTime( 1 );
            }


            // Clients stop here and get door and boss changes through OnInstruction instead of
            // running the stages; they also skip base.Update.
            if( Program.game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client )
            {
                return;
            }

            // Stage -1 fires the Gauntlet1 challenge trigger once, then parks at -2 so it is not
            // fired again.
            if( iEncounterStage == -1 )
            {
                master._Trigger_HandleTriggerEvent( FlagCodex.FlagID._Challenge_Arena_Gauntlet1, 1 );
                iEncounterStage = -2;
            }

            // Any negative stage idles, returning before base.Update.
            if( iEncounterStage < 0 )
            {
                return;
            }

            // Incremented once per update for every non-negative stage. The pause stages 1, 3, 5
            // and 7 increment again, so there the counter moves by 2 and only even values occur,
            // which the == 60 and >= 120 checks still hit after 30 and 60 updates.
            iCounter++;

            if( iEncounterStage == 0 )
            {
                // Nothing happens for the first 120 updates of stage 0, and these returns skip
                // base.Update too.
                if( iCounter < 120 ) return;

                if( iCounter == 120 )
                {
                    OpenLeftDoor();
                    OpenRightDoor();
                    OpenTopDoor();
                    SendNetworkInstruction( 0 );

                    // A rotated box collider is added once, at the moment the doors first open; it
                    // is not stored, so later stages never change it.
                    master.xCollisionMaster.RegisterStaticCollider( new BoxCollider( new Rectangle( 247, 302, 56, 23 ), MathHelper.ToRadians( -44 ) ) );
                }


                // The spawn period shrinks with player count: 1 player gives 200 and 4 players
                // give 110. The three checks below fire 0, 10 and 20 ticks into each period, each
                // spawning a slime and a Rabbi, so one period adds 6 enemies.
                int iModOffset = 230 - 30 * Program.game.dixPlayers.Count;

                if( iCounter % iModOffset == 0 )
                {
                    // Targets are a base point plus a random offset; knark.Next(40) returns 0 to
                    // 39, so -20 + it spans -20 to 19.
                    SpawnEnemy( EnemyCodex.EnemyTypes.GreenSlime, v2SpawnLeft, new Vector2( 351f, 341f ) + new Vector2( -20 + knark.Next( 40 ), -30 + knark.Next( 60 ) ) );
                    SpawnEnemy( EnemyCodex.EnemyTypes.Rabbi, v2SpawnRight, new Vector2( 516f, 295f ) + new Vector2( -40 + knark.Next( 80 ), -20 + knark.Next( 40 ) ) );
                }
                if( (iCounter - 10) % iModOffset == 0 )
                {
                    SpawnEnemy( EnemyCodex.EnemyTypes.GreenSlime, v2SpawnTop, new Vector2( 516f, 295f ) + new Vector2( -40 + knark.Next( 80 ), -20 + knark.Next( 40 ) ) );
                    SpawnEnemy( EnemyCodex.EnemyTypes.Rabbi, v2SpawnLeft, new Vector2( 516f, 295f ) + new Vector2( -40 + knark.Next( 80 ), -20 + knark.Next( 40 ) ) );
                }
                if( (iCounter - 20) % iModOffset == 0 )
                {
                    SpawnEnemy( EnemyCodex.EnemyTypes.GreenSlime, v2SpawnRight, new Vector2( 674f, 347f ) + new Vector2( -20 + knark.Next( 40 ), -30 + knark.Next( 60 ) ) );
                    SpawnEnemy( EnemyCodex.EnemyTypes.Rabbi, v2SpawnTop, new Vector2( 516f, 295f ) + new Vector2( -40 + knark.Next( 80 ), -20 + knark.Next( 40 ) ) );
                }
                

                // The quota is 10 + 10 per player. With 1 player the pairs come at 200, 210, 220,
                // 400, 410, 420, 600, 610, 620 and 800, so the count reaches 20 at counter 800 and
                // stage 1 begins.
                if( iMonstersSpawned >= 10 + 10 * Program.game.dixPlayers.Count  )
                {
                    iEncounterStage = 1;
                    iCounter = 0;
                }
            }

            else if( iEncounterStage == 1 )
            {
                iCounter++;

                // At 60 the doors close, and clients are told with instruction 1.
                if( iCounter == 60 )
                {
                    CloseRightDoor();
                    CloseTopDoor();
                    CloseLeftDoor();
                    SendNetworkInstruction( 1 );
                }

                else if( iCounter >= 120 && master.xEntityMaster.lxActiveEnemies.Count == 2 )
                {
                    // Reached once the doors have been shut and exactly two active enemies remain;
                    // the doors reopen, the counters reset and Blomma pairs spawn immediately.
                    OpenLeftDoor();
                    OpenRightDoor();
                    OpenTopDoor();
                    SendNetworkInstruction( 0 );

                    iEncounterStage = 2;
                    iCounter = 0;
                    // Reset before the Blomma spawns, so those 2 to 8 Blommas count toward stage
                    // 2's quota.
                    iMonstersSpawned = 0;

                    int iPlayerCount = Program.game.dixPlayers.Count;
                    // Blommas spawn directly on the arena floor with a zero target, one pair per
                    // player up to four players: 2, 4, 6 or 8 in total.
                    SpawnEnemy( EnemyCodex.EnemyTypes.Blomma, new Vector2( 426f, 378f ), Vector2.Zero );
                    SpawnEnemy( EnemyCodex.EnemyTypes.Blomma, new Vector2( 577f, 382f ), Vector2.Zero );
                    if( iPlayerCount >= 2 )
                    {
                        SpawnEnemy( EnemyCodex.EnemyTypes.Blomma, new Vector2( 281f, 380f ), Vector2.Zero );
                        SpawnEnemy( EnemyCodex.EnemyTypes.Blomma, new Vector2( 742f, 376f ), Vector2.Zero );
                    }
                    if( iPlayerCount >= 3 )
                    {
                        SpawnEnemy( EnemyCodex.EnemyTypes.Blomma, new Vector2( 350f, 316f ), Vector2.Zero );
                        SpawnEnemy( EnemyCodex.EnemyTypes.Blomma, new Vector2( 665f, 316f ), Vector2.Zero );
                    }
                    if( iPlayerCount >= 4 )
                    {
                        SpawnEnemy( EnemyCodex.EnemyTypes.Blomma, new Vector2( 457f, 276f ), Vector2.Zero );
                        SpawnEnemy( EnemyCodex.EnemyTypes.Blomma, new Vector2( 564f, 271f ), Vector2.Zero );
                    }
                }
            }

            else if( iEncounterStage == 2 )
            {
                int iPlayerCount = Program.game.dixPlayers.Count;
                // The period is 180 - 30 per player: 150 for 1 player, 60 for 4. Stage 2
                // increments the counter only once per update.
                int iModOffset = 180 - 30 * iPlayerCount;
                

                // Vilya is placed at the top door and activated on this side, and instruction 11
                // does the same on clients.
                if( iCounter == 30 )
                {
                    xVilya.xTransform.v2Pos = v2SpawnTop;
                    xVilya.xBehaviour.bActive = true;

                    SendNetworkInstruction( 11 );
                }
                if( iCounter == 60 )
                {
                    // One Boar at counter 60; this overload takes the position first and then a
                    // list of types to pick from.
                    SpawnEnemy( v2SpawnTop, new Vector2( 516f, 295f ) + new Vector2( -40 + knark.Next( 80 ), -20 + knark.Next( 40 ) ), EnemyCodex.EnemyTypes.Boar );
                }

                // With more than 2 players, a Bee comes from each door every two periods, e.g.
                // every 180 ticks with 3 players (period 90).
                if( iPlayerCount > 2 && iCounter % (iModOffset * 2) == 0 )
                {
                    SpawnEnemy( v2SpawnLeft, new Vector2( 351f, 341f ) + new Vector2( -20 + knark.Next( 40 ), -30 + knark.Next( 60 ) ), EnemyCodex.EnemyTypes.Bee );
                    SpawnEnemy( v2SpawnTop, new Vector2( 516f, 295f ) + new Vector2( -40 + knark.Next( 80 ), -20 + knark.Next( 40 ) ), EnemyCodex.EnemyTypes.Bee );
                    SpawnEnemy( v2SpawnRight, new Vector2( 674f, 347f ) + new Vector2( -20 + knark.Next( 40 ), -30 + knark.Next( 60 ) ), EnemyCodex.EnemyTypes.Bee );
                }

                // Every 300 ticks one Bee spawns, and iMonstersSpawned % 3 picks the door, so the
                // door rotates as the total grows. The three branches cover every remainder
                // because the count never goes negative.
                if( iCounter % 300 == 0 )
                {
                    if( iMonstersSpawned % 3 == 0 )
                    {
                        SpawnEnemy( v2SpawnLeft, new Vector2( 351f, 341f ) + new Vector2( -20 + knark.Next( 40 ), -30 + knark.Next( 60 ) ), EnemyCodex.EnemyTypes.Bee );
                    }
                    else if( iMonstersSpawned % 3 == 1 )
                    {
                        SpawnEnemy( v2SpawnTop, new Vector2( 516f, 295f ) + new Vector2( -40 + knark.Next( 80 ), -20 + knark.Next( 40 ) ), EnemyCodex.EnemyTypes.Bee );
                    }
                    else if( iMonstersSpawned % 3 == 2 )
                    {
                        SpawnEnemy( v2SpawnRight, new Vector2( 674f, 347f ) + new Vector2( -20 + knark.Next( 40 ), -30 + knark.Next( 60 ) ), EnemyCodex.EnemyTypes.Bee );
                    }
                }

                // Each door spawns a Rabbi or GreenSlime, picked at random, once per period at
                // staggered offsets. With 1 player (period 150) the top fires at 130, the left at
                // 140 and the right at 150.
                if( ( iCounter + 10 ) % (iModOffset) == 0 )
                {
                    SpawnEnemy( v2SpawnLeft, new Vector2( 351f, 341f ) + new Vector2( -20 + knark.Next( 40 ), -30 + knark.Next( 60 ) ), EnemyCodex.EnemyTypes.Rabbi, EnemyCodex.EnemyTypes.GreenSlime );
                }
                if( ( iCounter + 20 ) % ( iModOffset ) == 0 )
                {
                    SpawnEnemy( v2SpawnTop, new Vector2( 516f, 295f ) + new Vector2( -40 + knark.Next( 80 ), -20 + knark.Next( 40 ) ), EnemyCodex.EnemyTypes.Rabbi, EnemyCodex.EnemyTypes.GreenSlime );
                }
                if(  iCounter  % ( iModOffset ) == 0 )
                {
                    SpawnEnemy( v2SpawnRight, new Vector2( 674f, 347f ) + new Vector2( -20 + knark.Next( 40 ), -30 + knark.Next( 60 ) ), EnemyCodex.EnemyTypes.Rabbi, EnemyCodex.EnemyTypes.GreenSlime );
                }

                // The quota is 10 + 5 per player, and it already includes the Blommas and the
                // Boar.
                if( iMonstersSpawned >= 10 + 5 * Program.game.dixPlayers.Count )
                {
                    iEncounterStage = 3;
                    iCounter = 0;
                }
            }

            else if( iEncounterStage == 3 )
            {
                iCounter++;

                if( iCounter == 60 )
                {
                    CloseRightDoor();
                    CloseTopDoor();
                    CloseLeftDoor();
                    SendNetworkInstruction( 1 );
                }

                else if( iCounter >= 120 && master.xEntityMaster.lxActiveEnemies.Count == 2 && xVilya == null )
                {
                    // Stage 3 also waits for xVilya to be cleared by the HP check at the top of
                    // Update; no enemies spawn on reopening.
                    OpenLeftDoor();
                    OpenRightDoor();
                    OpenTopDoor();
                    SendNetworkInstruction( 0 );

                    iEncounterStage = 4;
                    iCounter = 0;
                    iMonstersSpawned = 0;
                }
            }

            else if( iEncounterStage == 4 )
            {
                int iPlayerCount = Program.game.dixPlayers.Count;
                // The period is 220 - 20 per player: 200 for 1 player, 140 for 4.
                int iModOffset = 220 - 20 * iPlayerCount;

                // Pumpkins come from each door once per period. With period 200 the left fires at
                // 190, the top at 180 and the right at 200.
                if( ( iCounter + 10 ) % ( iModOffset ) == 0 )
                {
                    SpawnEnemy( v2SpawnLeft, new Vector2( 351f, 341f ) + new Vector2( -20 + knark.Next( 40 ), -30 + knark.Next( 60 ) ), EnemyCodex.EnemyTypes.Pumpkin );
                }
                if( ( iCounter + 20 ) % ( iModOffset ) == 0 )
                {
                    SpawnEnemy( v2SpawnTop, new Vector2( 516f, 295f ) + new Vector2( -40 + knark.Next( 80 ), -20 + knark.Next( 40 ) ), EnemyCodex.EnemyTypes.Pumpkin );
                }
                if( iCounter % ( iModOffset ) == 0 )
                {
                    SpawnEnemy( v2SpawnRight, new Vector2( 674f, 347f ) + new Vector2( -20 + knark.Next( 40 ), -30 + knark.Next( 60 ) ), EnemyCodex.EnemyTypes.Pumpkin );
                }

                // Every two periods each door adds a Ghosty or a PyroPumpkin. With period 200
                // (cycle 400) the left fires at 360, the top at 350 and the right at 370.
                if( ( iCounter + 40 ) % ( iModOffset * 2 ) == 0 )
                {
                    SpawnEnemy( v2SpawnLeft, new Vector2( 351f, 341f ) + new Vector2( -20 + knark.Next( 40 ), -30 + knark.Next( 60 ) ), EnemyCodex.EnemyTypes.Ghosty, EnemyCodex.EnemyTypes.PyroPumpkin );
                }
                if( ( iCounter + 50 ) % ( iModOffset * 2 ) == 0 )
                {
                    SpawnEnemy( v2SpawnTop, new Vector2( 516f, 295f ) + new Vector2( -40 + knark.Next( 80 ), -20 + knark.Next( 40 ) ), EnemyCodex.EnemyTypes.Ghosty, EnemyCodex.EnemyTypes.PyroPumpkin );
                }
                if( ( iCounter + 30 ) % ( iModOffset * 2 ) == 0 )
                {
                    SpawnEnemy( v2SpawnRight, new Vector2( 674f, 347f ) + new Vector2( -20 + knark.Next( 40 ), -30 + knark.Next( 60 ) ), EnemyCodex.EnemyTypes.Ghosty, EnemyCodex.EnemyTypes.PyroPumpkin );
                }

                // The quota is 15 + 10 per player, e.g. 25 for 1 player.
                if( iMonstersSpawned >= 15 + 10 * iPlayerCount )
                {
                    iEncounterStage = 5;
                    iCounter = 0;
                }
            }

            else if( iEncounterStage == 5 )
            {
                iCounter++;

                if( iCounter == 60 )
                {
                    CloseRightDoor();
                    CloseTopDoor();
                    CloseLeftDoor();
                    SendNetworkInstruction( 1 );
                }

                else if( iCounter >= 120 && master.xEntityMaster.lxActiveEnemies.Count == 2 )
                {
                    OpenLeftDoor();
                    OpenRightDoor();
                    OpenTopDoor();
                    SendNetworkInstruction( 0 );

                    iEncounterStage = 6;
                    iCounter = 0;
                    iMonstersSpawned = 0;
                }
            }

            else if( iEncounterStage == 6 )
            {
                int iPlayerCount = Program.game.dixPlayers.Count;
                int iModOffset = 220 - 20 * iPlayerCount;

                // Halloweeds come at counter 60: one at the top, a second at the left with 2 or
                // more players, a third at the right with 3 or more, each with a zero target like
                // the Blommas.
                if( iCounter == 60 )
                {
                  SpawnEnemy( EnemyCodex.EnemyTypes.Halloweed, v2SpawnTop, Vector2.Zero );
                  if( iPlayerCount >= 2 ) SpawnEnemy( EnemyCodex.EnemyTypes.Halloweed, v2SpawnLeft, Vector2.Zero );
                  if( iPlayerCount >= 3 ) SpawnEnemy( EnemyCodex.EnemyTypes.Halloweed, v2SpawnRight, Vector2.Zero );
                }
                

                if( ( iCounter + 10 ) % ( iModOffset ) == 0 )
                {
                    SpawnEnemy( v2SpawnLeft, new Vector2( 351f, 341f ) + new Vector2( -20 + knark.Next( 40 ), -30 + knark.Next( 60 ) ), EnemyCodex.EnemyTypes.Pumpkin );
                }
                if( ( iCounter + 20 ) % ( iModOffset ) == 0 )
                {
                    SpawnEnemy( v2SpawnTop, new Vector2( 516f, 295f ) + new Vector2( -40 + knark.Next( 80 ), -20 + knark.Next( 40 ) ), EnemyCodex.EnemyTypes.Pumpkin );
                }
                if( iCounter  % ( iModOffset ) == 0 )
                {
                    SpawnEnemy( v2SpawnRight, new Vector2( 674f, 347f ) + new Vector2( -20 + knark.Next( 40 ), -30 + knark.Next( 60 ) ), EnemyCodex.EnemyTypes.Pumpkin );
                }

                if( ( iCounter + 40 ) % ( iModOffset * 2 ) == 0 )
                {
                    SpawnEnemy( v2SpawnLeft, new Vector2( 351f, 341f ) + new Vector2( -20 + knark.Next( 40 ), -30 + knark.Next( 60 ) ), EnemyCodex.EnemyTypes.Ghosty, EnemyCodex.EnemyTypes.PyroPumpkin );
                }
                if( ( iCounter + 50 ) % ( iModOffset * 2 ) == 0 )
                {
                    // The timings match stage 4, but the top door's alternate spawn is always a
                    // Scarecrow and the right door picks a Scarecrow or a PyroPumpkin.
                    SpawnEnemy( v2SpawnTop, new Vector2( 516f, 295f ) + new Vector2( -40 + knark.Next( 80 ), -20 + knark.Next( 40 ) ), EnemyCodex.EnemyTypes.Scarecrow );
                }
                if( ( iCounter + 30 ) % ( iModOffset * 2 ) == 0 )
                {
                    SpawnEnemy( v2SpawnRight, new Vector2( 674f, 347f ) + new Vector2( -20 + knark.Next( 40 ), -30 + knark.Next( 60 ) ), EnemyCodex.EnemyTypes.Scarecrow, EnemyCodex.EnemyTypes.PyroPumpkin );
                }

                // Same quota as stage 4: 15 + 10 per player.
                if( iMonstersSpawned >= 15 + 10 * iPlayerCount )
                {
                    iEncounterStage = 7;
                    iCounter = 0;
                }
            }

            else if( iEncounterStage == 7 )
            {
                iCounter++;

                if( iCounter == 60 )
                {
                    CloseRightDoor();
                    CloseTopDoor();
                    CloseLeftDoor();

                    SendNetworkInstruction( 1 );
                }

                else if( iCounter >= 120 && master.xEntityMaster.lxActiveEnemies.Count == 2 )
                {
                    // Stage 7 leaves the doors closed on moving to stage 8.
                    iEncounterStage = 8;
                    iCounter = 0;
                    iMonstersSpawned = 0;
                }
            }

            else if( iEncounterStage == 8 )
            {
                // Only the right door opens, at counter 10; no network instruction is sent for it
                // here.
                if( iCounter == 10 )
                {
                    OpenRightDoor();
                }
                if( iCounter == 50 )
                {
                    // At 50, instruction 12 runs locally to bring in xGigaSlime, and it is
                    // forwarded when CAS.NetworkRole is Server.
                    OnInstruction( 12 );

                    if( CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server )
                    {
                        SendNetworkInstruction( 12 );
                    }
                }

                else if( iCounter == 320 )
                {
                    // At 320 the right door closes again; Update itself never moves past stage 8,
                    // so the counter just keeps rising.
                    CloseRightDoor();
                }
            }
            
            // Reached by every stage that did not return early.
            base.Update();
        }

        /// <summary>
        /// The base class gets every id first; the branches here handle ids 4 through 12 and ignore
        /// the others. Stage 8 also calls this directly for id 12.
        /// </summary>
        public override void OnInstruction( byte byInstructionID, params float[] afParams )
        {
            base.OnInstruction( byInstructionID, afParams );

            // Instruction 4 restarts the top door's animation 0 unless it is already playing.
            if( byInstructionID == 4 )
            {
                (rcTopDoor.xRenderComponent as AnimatedRenderComponent).SwitchAnimation( 0, Animation.CancelOptions.IgnoreIfPlaying );
            }


            else if( byInstructionID == 5 )
            {
                // Instruction 5 puts the encounter into its first wave stage without resetting
                // iCounter.
                iEncounterStage = 0;
            }

            else if( byInstructionID == 6 )
            {
                // Instruction 6 lowers by 1000 the virtual height of every player, and of every
                // wind cloud spell, at or above 500; for example 1200 becomes 200, and values
                // below 500 are left alone.
                foreach( PlayerView xView in Program.game.dixPlayers.Values )
                {
                    if( xView.xEntity.xRenderComponent.fVirtualHeight >= 500f )
                    {
                        xView.xEntity.xRenderComponent.fVirtualHeight -= 1000f;
                    }
                }
                foreach( ISpellInstance xSpell in Program.game.xEntityMaster.dixActiveSpellInstances.Values )
                {
                    if( xSpell.enType == SpellCodex.SpellTypes._Magic_Wind_SummonCloud &&
                        xSpell.xRenderComponent.fVirtualHeight >= 500f )
                    {
                        xSpell.xRenderComponent.fVirtualHeight -= 1000f;
                    }
                }
            }

            else if( byInstructionID == 7 )
            {
                // Instruction 7 sets stage 14 and spawns an untargetable 1-HP GreenSlime with no
                // loot. It uses an extra looping animation registered under id 1337 and renders
                // 200 pixels above its position.
                iEncounterStage = 14;
                iCounter = 0;

                xPublicEnemy = Program.game._EntityMaster_AddEnemy( EnemyCodex.EnemyTypes.GreenSlime, new Vector2( 514f, 362f ), 1, 0.0f, 
                    false, Enemy.SpawnEffectType.None );

                xPublicEnemy.xBaseStats.bUntargetable = true;
                xPublicEnemy.lxLootTable.Clear();
                xPublicEnemy.bDropsAnyLoot = false;
                xPublicEnemy.xBaseStats.iHP = 1;

                xPublicEnemy.xRenderComponent.dixAnimations.Add(1337,
                    new Animation( 1337, 0, Program.game.xLevelMaster.contRegionContent.Load<Texture2D>( "Sprites/Monster/Bosses/Papa Slime/Spawn/BallSmall" ), new Vector2( 11, 16 ), 4, 4, 22, 21, 0, 0, 10, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true ) );

                xPublicEnemy.xRenderComponent.SwitchAnimation(1337, Animation.CancelOptions.IgnoreIfPlaying );

                xPublicEnemy.xRenderComponent.v2OffsetRenderPos = new Vector2( 0, -200 );
            }

            else if( byInstructionID == 8 )
            {
                // Instruction 8 affects only the local main character. An empty weapon slot is
                // refilled from xBufferWeapon, then the animation and attack set follow the weapon
                // category: 100 for one-handed, 200 for two-handed. Other categories change
                // nothing.
                PlayerView xView = Program.game.xGameSessionData.xMainCharacter;

                if( xView.xEquipment.xWeapon == null )
                {
                    xView.xEquipment.xWeapon = xView.xEquipment.xBufferWeapon;
                }

                if( xView.xEquipment.xWeapon != null )
                {
                    if( xView.xEquipment.xWeapon.enWeaponCategory == WeaponInfo.WeaponCategory.OneHanded )
                    {
                        xView.xEntity.xRenderComponent.SwitchAnimation(100, Animation.CancelOptions.IgnoreIfPlaying );
                        xView.xEntity.xAttackPhase.LoadAttackPhase( "OneHanded", 100 );
                    }
                    else if( xView.xEquipment.xWeapon.enWeaponCategory == WeaponInfo.WeaponCategory.TwoHanded )
                    {
                        xView.xEntity.xRenderComponent.SwitchAnimation(200, Animation.CancelOptions.IgnoreIfPlaying );
                        xView.xEntity.xAttackPhase.LoadAttackPhase( "TwoHanded", 200 );
                    }
                }
                else
                {
                    // With no weapon even after the refill, the xPublicEnemy from instruction 7 is
                    // damaged, destroyed and flagged, so instruction 7 must have run first.
                    Program.game._Enemy_TakeDamage( xPublicEnemy, 8, 0, new AttackPhase( new EntityShell() ) );
                    Program.game._EntityMaster_DestroyEnemy( xPublicEnemy.iID, true, false );
                    xPublicEnemy.bToBeDestroyed = true;
                }
            }

            else if( byInstructionID == 9 )
            {
                // Instruction 9 adds a total black fade effect.
                Program.game._EffectMaster_AddEffect( new SortedAnimated( Vector2.Zero, SortedAnimated.SortedAnimatedEffects.TotalBlackFade,
                 RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded ) );
            }

            else if( byInstructionID == 10 )
            {
                // Instruction 10 sets stage 16, which Update has no branch for, so only the
                // counter and base.Update run there; stage 14 behaves the same way.
                iEncounterStage = 16;
            }

            else if( byInstructionID == 11 )
            {
                // Mirrors the stage 2 entrance at counter 30, so clients place and activate Vilya
                // too.
                xVilya.xTransform.v2Pos = v2SpawnTop;
                xVilya.xBehaviour.bActive = true;
            }

            else if( byInstructionID == 12 )
            {
                // Instruction 12 places xGigaSlime 15 units up and left of the right spawn, at
                // (736, 307), activates it, starts its battle and fades it in over a 40-length
                // fade.
                xGigaSlime.xTransform.SetBoth( v2SpawnRight + new Vector2( -15f, -15f ) );
                xGigaSlime.xBehaviour.bActive = true;
                xGigaSlime.EnterBattle();

                Program.game._EntityMaster_AddWatcher( new Watchers.FadeInRenderComponent( xGigaSlime.xRenderComponent, 40, 1f, 0f, 0 ), true );
            }

        }

        #region Utility Methods
        /// <summary>
        /// Picks one of the given types uniformly with knark and spawns it. An empty list spawns
        /// nothing and returns null without touching iMonstersSpawned. The argument order differs
        /// from the overload below.
        /// </summary>
        private Enemy SpawnEnemy( Vector2 v2Pos, Vector2 v2Target, params EnemyCodex.EnemyTypes[] aenSpawnable )
        {
            if( aenSpawnable.Length > 0 )
            {
                return SpawnEnemy( aenSpawnable[knark.Next( aenSpawnable.Length )], v2Pos, v2Target );
            }
            return null;
        }

        /// <summary>
        /// Spawns one enemy at level 1 with no spawn effect and widens its behaviour's range fields
        /// to 500 by type. It then makes the enemy aggressive, fades it in, scales it, gives it a
        /// path target and counts it toward the wave quota. The casts assume each listed type uses
        /// the matching behaviour class.
        /// </summary>
        protected Enemy SpawnEnemy( EnemyCodex.EnemyTypes en, Vector2 v2Pos, Vector2 v2Target )
        {
            Enemy xSpawned = master._EntityMaster_AddEnemy( en, v2Pos, 1, 0.0f,
                    false, Enemy.SpawnEffectType.None );



            if( en == EnemyCodex.EnemyTypes.Rabbi )
            {
                ( (Behaviours.BunnyAI)xSpawned.xBehaviour ).bAggro = true;
                ( (Behaviours.BunnyAI)xSpawned.xBehaviour ).fFurthestAllowedDistance = 500f;
            }
            else if( en == EnemyCodex.EnemyTypes.GreenSlime )
            {
                ( (Behaviours.SlimeAI)xSpawned.xBehaviour ).fFurthestAllowedDistance = 500f;
            }
            else if( en == EnemyCodex.EnemyTypes.Bee )
            {
                ( (Behaviours.BeeAI)xSpawned.xBehaviour ).fAggroDistance = 500f;
            }
            else if( en == EnemyCodex.EnemyTypes.Blomma )
            {
                ( (Behaviours.BlommaAI)xSpawned.xBehaviour ).Appear();

                // Blommas on the left half (x up to 512) use animation 10 and those on the right
                // use 11; the stage 1 positions put one of each pair on each side.
                if( v2Pos.X <= 512f )
                {
                    xSpawned.xRenderComponent.SwitchAnimation( 10, Animation.CancelOptions.IgnoreIfPlaying );
                }
                else
                {
                    xSpawned.xRenderComponent.SwitchAnimation( 11, Animation.CancelOptions.IgnoreIfPlaying );
                }
            }
            else if( en == EnemyCodex.EnemyTypes.Pumpkin )
            {
                ( (Behaviours.PumpkinAI)xSpawned.xBehaviour ).fFurthestAllowedDistance = 500f;
            }
            else if( en == EnemyCodex.EnemyTypes.Scarecrow )
            {
                ( (Behaviours.ScarecrowAI)xSpawned.xBehaviour ).fAggroDistance = 500f;
            }
            else if( en == EnemyCodex.EnemyTypes.PyroPumpkin )
            {
                ( (Behaviours.JackLanternAI)xSpawned.xBehaviour ).fAggroDistance = 500f;
            }
            else if( en == EnemyCodex.EnemyTypes.Halloweed )
            {
                ( (Behaviours.HalloweedAI)xSpawned.xBehaviour ).fActivationDistance = 500f;
            }
            else if( en == EnemyCodex.EnemyTypes.Ghosty )
            {
                ( (Behaviours.HauntieAI)xSpawned.xBehaviour ).fFurthestAllowedDistance = 500f;
            }

            xSpawned.xBehaviour.MakeAgressive();

            // Ghosts get no fade-in watcher here; every other type fades in over a 20-length fade.
            if( en != EnemyCodex.EnemyTypes.Ghosty )
            {
                Program.game._EntityMaster_AddWatcher( new Watchers.FadeInRenderComponent( xSpawned.xRenderComponent, 20, 1f, 0f, 0 ), true );
            }


            int iLevelGoTo = ( 15 + Program.game.xGameSessionData.xMainCharacter.xViewStats.iLevel ) / 2;
            iLevelGoTo = Program.game.xGameSessionData.xMainCharacter.xViewStats.iLevel;

            // Spawned enemies are scaled to the main character's level with no cap, unlike the
            // bosses in the constructor.
            BossRefightBagman.ScaleEnemy( xSpawned, 1, iLevelGoTo );

            // The target becomes a pathfinding point, so spawned enemies head from the door into
            // the arena.
            xSpawned.xBehaviour.lv2PathFindingPositions.Add( v2Target );

            // Every spawn through this method counts, including Blommas, the Boar, Halloweeds and
            // Bees, which is why the wave quotas include them.
            iMonstersSpawned++;

            // The loot and level flags are set after ScaleEnemy, so scaling runs before iLevel is
            // set to 0.
            xSpawned.bDropsNoRegularLoot = true;
            xSpawned.bExpAwarded = true;
            xSpawned.xBaseStats.iLevel = 0;

            return xSpawned;
        }
        #endregion
    }
}
