/*
 * Drives an escort NPC through a staged quest. On the server, OnUpdate runs a state machine keyed
 * on iCycleProgress: it walks the NPC along hard-coded waypoint lists, pauses for timed
 * enemy-spawn intermissions, and stops when no player keeps up. StartMoving begins a run from
 * stage 0 (first map) or stage 10 (after SpawnOnMap02). Each walk ends in ReachedEnd, which picks
 * the next stage, and OnDeathOverride diverts any stage into a knocked-out walk back to the start.
 * Server state changes go to clients through SendClientInstruction, and InstructionsFromServer
 * replays the matching bubble, HP bar or collider change there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;
using Quests;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Content;

namespace Behaviours
{
    /// <summary>
    /// Escort behaviour for a single Enemy owner. The server advances the stage machine, while a
    /// client only ticks the chat bubble and reacts to instructions.
    /// </summary>
    public class NPC_Halloween_AlchemistQuest : EnemyBehaviour
    {
        /// <summary>
        /// Unit direction toward the current waypoint, recomputed on every moving tick; Stop zeroes
        /// it.
        /// </summary>
        Vector2 v2MoveDir = Vector2.Zero;
        Vector2 v2NextTarget = Vector2.Zero;

        /// <summary>
        /// Ticks since the current stage began. It is incremented once per OnUpdate before the
        /// stage branches run, and a stage that must wait parks it by decrementing it again in the
        /// same tick.
        /// </summary>
        int iCounter = 0;
        int iNextHardUpdate = 0;
        bool bInited = false;
        public Rectangle recMoveWithin;

        /// <summary>
        /// HP bar for the NPC, rebuilt by ResetHPBar at the start of each run. ClearObjective and
        /// instructions 4 and 5 force it closed, and the end of the knocked-out return unregisters
        /// it.
        /// </summary>
        public MiniBossHPRenderComponent xHPRenderComponent;


        /// <summary>
        /// Current stage. First map: 0 idle, 1 walking, 2 intermission, 3 animation, 4 walking, 5
        /// intermission, 6 animation, 7 walking, 8 sliding right. Second map: 10 idle, 11 walking,
        /// 12 intermission, 13 and 16 animation waits, 14 walking, 15 sliding left. -1 is knocked
        /// out and -2 is walking back.
        /// </summary>
        int iCycleProgress = 0;
        int iPartialProgress = 0;

        /// <summary>
        /// Remaining waypoints. Index 0 is the current target and is removed once the NPC is within
        /// 10 units of it; an empty list triggers ReachedEnd.
        /// </summary>
        List<Vector2> lv2WayPoints = new List<Vector2>();
        int iMoveDir = 0;

        /// <summary>
        /// Chat bubble shown above the NPC; SetBubble replaces its text and refreshes it.
        /// </summary>
        ChatbubbleRendercomponent xChatBubble;

        // Connected enemies that should be killed first
        List<Enemy> lxConnectedEnemies = new List<Enemy>();

        bool bRecheckClosesWayPoint = false;

        int iStopCounterLOL = 0;

        /// <summary>
        /// True until SpawnOnMap02 runs. It selects which return route and which idle stage (0 or
        /// 10) a knock-out leads back to.
        /// </summary>
        bool bFirstZone = true;
        /// <summary>
        /// Gates waypoint walking; set when a walking stage starts and cleared by ReachedEnd.
        /// </summary>
        bool bMoving = false;

        /// <summary>
        /// Set when no player is close enough while walking. While it is set, OnUpdate only turns
        /// the NPC toward the closest player until one comes within 120 units on X.
        /// </summary>
        bool bWaitingForPlayer = false;
        Vector2 v2HitDir = Vector2.Zero;
        /// <summary>
        /// HP at the end of the previous OnUpdate, compared with the current HP to detect crossings
        /// of the 95, 75, 50 and 25 thresholds.
        /// </summary>
        int iLastRegisteredHP = 0;
        /// <summary>
        /// Ticks left in the pause after a hit; while above zero, OnUpdate returns before any
        /// movement.
        /// </summary>
        int iWasHit = 0;

        /// <summary>
        /// Builds the chat bubble with a fixed opening text and registers it for GUI rendering, so
        /// every instance owns one from construction. The popup timer of 180 is set directly on the
        /// bubble.
        /// </summary>
        public NPC_Halloween_AlchemistQuest( Enemy xEnemy )
        {
            xOwner = xEnemy;

            xChatBubble = new ChatbubbleRendercomponent( ChatbubbleRendercomponent.ChatTileSet.Regular, xEnemy.xTransform, "Let's go!" );
            Program.GetTheGame().xRenderMaster.RegisterGUIRenderComponent( xChatBubble, true );
            xChatBubble.xBubble.iPopupTimer = 180;
        }

        public void ResetHPBar()
        {
            // Each call builds and registers a fresh bar rather than reusing the previous one. The
            // display name comes from the NPCNames library, with a flag recording whether a
            // translation exists.
            xHPRenderComponent = new MiniBossHPRenderComponent( xOwner, Program.GetTheGame().xLevelMaster.contRegionContent, 211 );
            xHPRenderComponent.sNameOverride = CAS.GetLibraryText( "NPCNames", "Remedi" );
            xHPRenderComponent.bNameOverrideTranslated = CAS.TranslationExists( "NPCNames", "Remedi" );
            Program.GetTheGame().xRenderMaster.RegisterGUIRenderComponent( xHPRenderComponent );
        }


        /// <summary>
        /// Clients only tick the bubble here. All stage logic runs in OnUpdate on the server, and
        /// clients learn of changes through InstructionsFromServer.
        /// </summary>
        public override void OnClientUpdate()
        {
            xChatBubble.Update();
        }

        public override void OnUpdate()
        {
            // Runs once on the first update rather than in the constructor. It switches to
            // animation 6, which the end of the knocked-out return also restores.
            if ( bInited == false )
            {
                xOwner.xRenderComponent.SwitchAnimation( 6, Animation.CancelOptions.UseAnimationDefault );
                bInited = true;
            }

            xChatBubble.Update();

            // Check if connected objects have been destroyed
            for ( int i = 0; i < lxConnectedEnemies.Count; i++ )
            {
                // RemoveAt(i--) steps the index back, so the element that slides into slot i is
                // not skipped.
                if ( lxConnectedEnemies[ i ].bToBeDestroyed )
                {
                    lxConnectedEnemies.RemoveAt( i-- );
                }
            }

            // The chain is else-if, so at most one threshold reacts per tick. Example: HP falls
            // from 100 to 70 in one hit; only the 95 bubble shows, and because iLastRegisteredHP
            // then becomes 70, the 75 threshold is never crossed later. Each bubble is also sent
            // to clients under the matching instruction ID.
            if ( iLastRegisteredHP > 95 && xOwner.xBaseStats.iHP <= 95 )
            {
                SetBubble( "AlchemistChatBubble_ProtectMe" );
                SendClientInstruction( 19 );
            }
            else if ( iLastRegisteredHP > 75 && xOwner.xBaseStats.iHP <= 75 )
            {
                SetBubble( "AlchemistChatBubble_GetRid" );
                SendClientInstruction( 20 );
            }
            else if ( iLastRegisteredHP > 50 && xOwner.xBaseStats.iHP <= 50 )
            {
                SetBubble( "AlchemistChatBubble_Help" );
                SendClientInstruction( 21 );
            }
            else if ( iLastRegisteredHP > 25 && xOwner.xBaseStats.iHP <= 25 )
            {
                SetBubble( "AlchemistChatBubble_CantTakeMuchMore" );
                SendClientInstruction( 22 );
            }
            // Recorded on every tick, including ticks that return early below, so a threshold
            // reacts only on the tick it is crossed.
            iLastRegisteredHP = xOwner.xBaseStats.iHP;

            // Incremented before the stage branches, so a branch that decrements iCounter holds it
            // at the same value on the next tick.
            iCounter++;

            // After being hit and an idle animation ends, we have to check for player proximity.
            if ( iCycleProgress > 0 && bWaitingForPlayer == true )
            {
                // Movement is frozen while waiting, but the current position is still copied to
                // the server position each tick.
                xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
                // Keeps waiting, with no proximity test, until the current animation (for example
                // a hit reaction) can be cancelled.
                if ( xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable == false )
                {
                    return;
                }

                PlayerView xClosestPlayer = null;
                float fClosestDist = 0;
                // Closeness is judged by the signed X difference (NPC minus player), not by full
                // distance. Any player whose value is 120 or less ends the wait, including anyone
                // level with or to the right of the NPC. Example: NPC at X 900 and player at 800
                // give 100, so walking resumes.
                foreach ( PlayerView xView in Program.GetTheGame().dixPlayers.Values )
                {
                    if ( xClosestPlayer == null )
                    {
                        xClosestPlayer = xView;
                        fClosestDist = ( xOwner.xTransform.v2Pos.X - xClosestPlayer.xEntity.xTransform.v2Pos.X );
                        if ( fClosestDist <= 120 )
                        {
                            bWaitingForPlayer = false;
                            return;
                        }
                        continue;
                    }

                    float fDistLOL = (xOwner.xTransform.v2Pos.X - xView.xEntity.xTransform.v2Pos.X );
                    if ( fClosestDist > fDistLOL )
                    {
                        xClosestPlayer = xView;
                        fClosestDist = fDistLOL;
                        if ( fClosestDist <= 120 )
                        {
                            bWaitingForPlayer = false;
                            return;
                        }
                    }
                }

                // No player came within 120, so the NPC faces the closest one using idle animation
                // 4 plus the nearest animation direction.
                Vector2 v2FaceDir = Vector2.Normalize( xClosestPlayer.xEntity.xTransform.v2Pos - xOwner.xTransform.v2Pos );
                byte byDir = Utility.ConvertV2DirectionToClosestAnimationDirection( v2FaceDir );
                xOwner.xRenderComponent.SwitchAnimation( (ushort)(4 + byDir), Animation.CancelOptions.IgnoreIfPlaying );
                xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
                return;
            }

            // Cycle -1, knocked out, head back to the start
            else if ( iCycleProgress == -1 )
            {
                // Runs once, 60 ticks after the knock-out reset iCounter to 0. It shows one of
                // three random bubbles, tells clients to do the same, and switches off every
                // collider group.
                if ( iCounter == 60 )
                {
                    Random xRand = Program.GetTheGame().randomInVisual;
                    int iChoice = xRand.Next( 3 );
                    if ( iChoice == 0 )
                    {
                        SetBubble( "AlchemistChatBubble_OuttaHere" );
                    }
                    else if ( iChoice == 1 )
                    {
                        SetBubble( "AlchemistChatBubble_WhatAreYouDoing" );
                    }
                    else if ( iChoice == 2 )
                    {
                        SetBubble( "AlchemistChatBubble_Unacceptable" );
                    }

                    SendClientInstruction( 100 );

                    xOwner.xCollisionComponent.DeactivateGroup( CollisionComponent.ColliderGroup.All );
                }

                // Once the knock-out animation can be cancelled, the return walk starts. The route
                // for the current map is trimmed to points at or left of the NPC and bMoving is
                // set, so the shared waypoint mover below carries the NPC back.
                if ( xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable == true )
                {
                    iCycleProgress = -2;

                    if ( bFirstZone == true )
                    {
                        SetReturnWayPointZone01();
                    }
                    else
                    {
                        SetReturnWayPointZone02();
                    }
                }
            }

            // Cycle 2, intermission with a few enemies, one hit
            else if ( iCycleProgress == 2 )
            {
                // First-map intermission, counted from arrival: two Pumpkins at tick 100, a bubble
                // at 500, then a Pumpkin pair and a Scarecrow at 600.
                if ( iCounter == 100 )
                {
                    SpawnEnemy( EnemyCodex.EnemyTypes.Pumpkin, new Vector2( 1235, 210 ) );
                    SpawnEnemy( EnemyCodex.EnemyTypes.Pumpkin, new Vector2( 1433, 230 ) );
                }

                
                if ( iCounter == 500 )
                {
                    SendClientInstruction( 17 );
                    SetBubble( "AlchemistChatBubble_Fascinating" );
                }

                if ( iCounter == 600 )
                {
                    SpawnEnemy( EnemyCodex.EnemyTypes.Pumpkin, new Vector2( 1459, 266 ) );
                    SpawnEnemy( EnemyCodex.EnemyTypes.Pumpkin, new Vector2( 1483, 228 ) );
                    SpawnEnemy( EnemyCodex.EnemyTypes.Scarecrow, new Vector2( 1524, 290 ) );
                }
                // Ends only after 1000 ticks and once every spawned enemy has been removed from
                // lxConnectedEnemies. Animation 18 plays, and objective 1 is cleared in the local
                // quest log and on clients.
                if ( iCounter >= 1000 && lxConnectedEnemies.Count == 0 )
                {
                    xOwner.xRenderComponent.SwitchAnimation( 18, Animation.CancelOptions.IgnoreIfPlaying );
                    iCycleProgress = 3;
                    iCounter = 0;
                    SetBubble( "AlchemistChatBubble_AlrightLetsContinue" );

                    SendClientInstruction( 16 );
                    ClearObjective( 1 );
                }
            }
            // Cycle 3, just an animation cycle
            else if ( iCycleProgress == 3 )
            {
                // Waits until animation 18 can be cancelled, then loads the next route and
                // re-enables knockback for the walk.
                if ( xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable == true )
                {
                    SetWayPointZone01_02();
                    iCycleProgress = 4;
                    iCounter = 0;
                    bMoving = true;
                    xOwner.xBaseStats.bAllowKnockback = true;
                }
            }
            // Cycle 5,  intermission with enemies
            else if ( iCycleProgress == 5 )
            {
                // Each later wave spawns only when the previous wave is gone. At 700 and 1100, a
                // live enemy makes iCounter step back, so the counter stays parked at that value
                // until the list empties. Example: if the first wave is cleared while parked at
                // 700, the second wave spawns that tick and the 800 bubble follows 100 ticks
                // later.
                if ( iCounter == 200 )
                {
                    SpawnEnemy( EnemyCodex.EnemyTypes.Pumpkin, new Vector2( 1945, 404 ) );
                    SpawnEnemy( EnemyCodex.EnemyTypes.Pumpkin, new Vector2( 1993, 443 ) );
                    SpawnEnemy( EnemyCodex.EnemyTypes.Pumpkin, new Vector2( 2067, 436 ) );
                    SpawnEnemy( EnemyCodex.EnemyTypes.Pumpkin, new Vector2( 2114, 408 ) );
                }

                // Wait until all involved enemies are dead
                if ( iCounter == 700 )
                {
                    if ( lxConnectedEnemies.Count == 0 )
                    {
                        SpawnEnemy( EnemyCodex.EnemyTypes.Pumpkin, new Vector2( 1955, 422 ) );
                        SpawnEnemy( EnemyCodex.EnemyTypes.Scarecrow, new Vector2( 2076, 411 ) );

                        SpawnEnemy( EnemyCodex.EnemyTypes.PyroPumpkin, new Vector2( 1996, 443 ) );
                        SpawnEnemy( EnemyCodex.EnemyTypes.PyroPumpkin, new Vector2( 2047, 442 ) );
                    }
                    else
                    {
                        iCounter--;
                    }
                }

                // Wait until all involved enemies are dead
                if ( iCounter == 1100 )
                {
                    if ( lxConnectedEnemies.Count == 0 )
                    {
                        SpawnEnemy( EnemyCodex.EnemyTypes.Pumpkin, new Vector2( 1959, 420 ) );
                        SpawnEnemy( EnemyCodex.EnemyTypes.Pumpkin, new Vector2( 2101, 416 ) );

                        SpawnEnemy( EnemyCodex.EnemyTypes.Halloweed, new Vector2( 2039, 432 ) );
                    }
                    else
                    {
                        iCounter--;
                    }
                }


                // These bubble checks depend on the same counter, so a parked counter delays them
                // too.
                if ( iCounter == 800 )
                {
                    SendClientInstruction( 15 );
                    SetBubble( "AlchemistChatBubble_HowDoTheseFish" );
                }
                else if ( iCounter == 1200 )
                {
                    SendClientInstruction( 14 );
                    SetBubble( "AlchemistChatBubble_JustAMomentMore" );
                }
                // Completing the stage removes the NPC from the NPC target list, reports it as a
                // removed world actor, heals it to full and turns off its Combat colliders, so it
                // walks on unharmed. Objective 2 is cleared last.
                if ( iCounter >= 1500 && lxConnectedEnemies.Count == 0 )
                {
                    xOwner.xRenderComponent.SwitchAnimation( 18, Animation.CancelOptions.IgnoreIfPlaying );
                    iCycleProgress = 6;
                    iCounter = 0;
                    SendClientInstruction( 13 );
                    SetBubble( "AlchemistChatBubble_AllDoneHere" );

                    // Make the player no longer target the NPC.
                    Program.GetTheGame().xEntityMaster.lxNPCTargets.Remove( xOwner );
                    Program.GetTheGame()._Enemies_ReportWorldActorRemoval( xOwner );
                    xOwner.xBaseStats.iHP = xOwner.xBaseStats.iMaxHP;

                    xOwner.xCollisionComponent.DeactivateGroup( CollisionComponent.ColliderGroup.Combat );

                    ClearObjective( 2 );
                }
            }
            else if ( iCycleProgress == 6 )
            {
                // Same hand-off as stage 3. It loads the last first-map route, whose end in
                // ReachedEnd starts the slide to the right.
                if ( xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable == true )
                {
                    SetWayPointZone01_03();
                    iCycleProgress = 7;
                    iCounter = 0;
                    bMoving = true;
                    xOwner.xBaseStats.bAllowKnockback = true;
                }
            }

            // Cycle 12, intermission zone 2
            else if ( iCycleProgress == 12 )
            {
                // Second-map intermission. ReachedEnd sets iCounter to -300 on arrival, so the
                // first wave at 200 comes 500 ticks after arrival. The waves at 600, 1100 and 1750
                // use the same hold as stage 5, but the single spawns at 2000 and 2100 do not
                // wait.
                if ( iCounter == 200 )
                {
                    SpawnEnemy( EnemyCodex.EnemyTypes.Pumpkin, new Vector2( 670, 240 ) );
                    SpawnEnemy( EnemyCodex.EnemyTypes.Pumpkin, new Vector2( 717, 291 ) );
                    SpawnEnemy( EnemyCodex.EnemyTypes.Pumpkin, new Vector2( 795, 316 ) );
                    SpawnEnemy( EnemyCodex.EnemyTypes.Pumpkin, new Vector2( 857, 287 ) );
                    SpawnEnemy( EnemyCodex.EnemyTypes.Pumpkin, new Vector2( 890, 225 ) );
                }

                
                if ( iCounter == 500 )
                {
                    SendClientInstruction( 12 );
                    SetBubble( "AlchemistChatBubble_ThisDiscovery" );
                }

                if ( iCounter == 600 )
                {
                    if ( lxConnectedEnemies.Count == 0 )
                    {
                        SpawnEnemy( EnemyCodex.EnemyTypes.Pumpkin, new Vector2( 837, 299 ) );
                        SpawnEnemy( EnemyCodex.EnemyTypes.Pumpkin, new Vector2( 746, 319 ) );
                        SpawnEnemy( EnemyCodex.EnemyTypes.Scarecrow, new Vector2( 648, 290 ) );
                        SpawnEnemy( EnemyCodex.EnemyTypes.Scarecrow, new Vector2( 873, 324 ) );
                        SpawnEnemy( EnemyCodex.EnemyTypes.Pumpkin, new Vector2( 743, 349 ) );
                    }
                    else
                    {
                        iCounter--;
                    }
                }

                if ( iCounter == 1000 )
                {
                    SendClientInstruction( 11 );
                    SetBubble( "AlchemistChatBubble_ProcureASample" );
                }

                if ( iCounter == 1100 )
                {
                    if ( lxConnectedEnemies.Count == 0 )
                    {
                        SpawnEnemy( EnemyCodex.EnemyTypes.PyroPumpkin, new Vector2( 664, 280 ) );
                        SpawnEnemy( EnemyCodex.EnemyTypes.PyroPumpkin, new Vector2( 885, 297 ) );
                        SpawnEnemy( EnemyCodex.EnemyTypes.Scarecrow, new Vector2( 779, 339 ) );
                        SpawnEnemy( EnemyCodex.EnemyTypes.Pumpkin, new Vector2( 681, 333 ) );
                        SpawnEnemy( EnemyCodex.EnemyTypes.Pumpkin, new Vector2( 838, 351 ) );
                        SpawnEnemy( EnemyCodex.EnemyTypes.Scarecrow, new Vector2( 745, 410 ) );
                    }
                    else
                    {
                        iCounter--;
                    }
                }

                if ( iCounter == 1500 )
                {
                    SendClientInstruction( 10 );
                    SetBubble( "AlchemistChatBubble_HangInThere" );
                }

                if ( iCounter == 1750 )
                {
                    if ( lxConnectedEnemies.Count == 0 )
                    {
                        SpawnEnemy( EnemyCodex.EnemyTypes.Halloweed, new Vector2( 863, 369 ) );
                        SpawnEnemy( EnemyCodex.EnemyTypes.Pumpkin, new Vector2( 688, 316 ) );
                        SpawnEnemy( EnemyCodex.EnemyTypes.Pumpkin, new Vector2( 787, 316 ) );
                        SpawnEnemy( EnemyCodex.EnemyTypes.Ghosty, new Vector2( 676, 343 ) );
                        SpawnEnemy( EnemyCodex.EnemyTypes.Ghosty, new Vector2( 843, 365 ) );
                    }
                    else
                    {
                        iCounter--;
                    }
                }

                if ( iCounter == 2000 )
                {
                    SpawnEnemy( EnemyCodex.EnemyTypes.Halloweed, new Vector2( 693, 359 ) );
                }
                if ( iCounter == 2100 )
                {
                    SpawnEnemy( EnemyCodex.EnemyTypes.Pumpkin, new Vector2( 702, 386 ) );
                }

                if ( iCounter == 2000 )
                {
                    SendClientInstruction( 9 );
                    SetBubble( "AlchemistChatBubble_Almost" );
                }

                // Completes like stage 5 but clears objective 3. Stage 13 then waits on the
                // animation before the next route loads.
                if ( iCounter >= 2500 && lxConnectedEnemies.Count == 0 )
                {
                    xOwner.xRenderComponent.SwitchAnimation( 18, Animation.CancelOptions.IgnoreIfPlaying );
                    iCycleProgress = 13;
                    iCounter = 0;
                    SendClientInstruction( 8 );
                    SetBubble( "AlchemistChatBubble_GotIt" );

                    // Make the player no longer target the NPC.
                    Program.GetTheGame().xEntityMaster.lxNPCTargets.Remove( xOwner );
                    Program.GetTheGame()._Enemies_ReportWorldActorRemoval( xOwner );
                    xOwner.xBaseStats.iHP = xOwner.xBaseStats.iMaxHP;

                    xOwner.xCollisionComponent.DeactivateGroup( CollisionComponent.ColliderGroup.Combat );

                    ClearObjective( 3 );
                }
            }
            else if ( iCycleProgress == 13 )
            {
                // Proceeds only when the active animation is exactly 4; it then starts animation
                // 30 and moves to stage 16.
                if ( xOwner.xRenderComponent.iActiveAnimation == 4 )
                {
                    xOwner.xRenderComponent.SwitchAnimation( 30, Animation.CancelOptions.IgnoreIfPlaying );
                    iCycleProgress = 16;
                    iCounter = 0;
                }
            }
            else if ( iCycleProgress == 16 )
            {
                // While animation 30 cannot be cancelled, the decrement cancels the tick's
                // increment, so the 30-tick delay counts only from when it becomes cancellable.
                if ( xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable == true )
                {
                    if ( iCounter >= 30 )
                    {
                        SetWayPointZone02_02();
                        iCycleProgress = 14;
                        iCounter = 0;
                        bMoving = true;
                        xOwner.xBaseStats.bAllowKnockback = true;
                    }
                }
                else
                {
                    iCounter--;
                }
            }


            // A recent hit pauses all movement for the ticks set in OnHitByAttack. This return
            // also skips the server-position copy at the end of the method.
            if ( iWasHit > 0 )
            {
                iWasHit--;
                return;
            }

            // Move to the right
            if ( iCycleProgress == 8 )
            {
                // Slide stage after the last first-map route. All colliders are off, and each tick
                // the NPC moves right by its movement speed without using waypoints.
                xOwner.xTransform.v2Pos += new Vector2( 1, 0 ) * xOwner.xBaseStats.fMovementSpeed;
            }
            // Move to the left
            else if ( iCycleProgress == 15 )
            {
                // Mirror of stage 8 for the second map, sliding left.
                xOwner.xTransform.v2Pos += new Vector2( -1, 0 ) * xOwner.xBaseStats.fMovementSpeed;
            }
            else if ( bWaitingForPlayer == false && bMoving == true && xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable )
            {
                // The keep-up check runs only while hitbox collider 0 is active, so walking with
                // that collider switched off never stops to wait for players.
                if ( xOwner.xCollisionComponent.lxHitboxColliders[ 0 ].bIsActive )
                {
                    bool bPlayerClose = false;
                    foreach ( PlayerView xView in Program.GetTheGame().dixPlayers.Values )
                    {
                        // Signed X difference again. The NPC starts waiting only when every
                        // player's value is 200 or more, meaning all of them are at least 200
                        // units to its left.
                        float fDist = xOwner.xTransform.v2Pos.X - xView.xEntity.xTransform.v2Pos.X;
                        if ( fDist < 200 )
                        {
                            bPlayerClose = true;
                            break;
                        }
                    }
                    if ( bPlayerClose == false )
                    {
                        // Starts the wait. Instruction 7 makes the client roll its own random
                        // line, so the client's bubble can differ from the server's.
                        bWaitingForPlayer = true;

                        SendClientInstruction( 7 );
                        Random xRand = Program.GetTheGame().randomInVisual;
                        int iRand = xRand.Next( 3 );
                        if ( iRand == 0 )
                        {
                            SetBubble( "AlchemistChatBubble_WhatsTakingSoLong" );
                            return;
                        }
                        else if ( iRand == 1 )
                        {
                            SetBubble( "AlchemistChatBubble_HurryUp" );
                            return;
                        }
                        else if ( iRand == 2 )
                        {
                            SetBubble( "AlchemistChatBubble_GetAMoveOn" );
                            return;
                        }
                        return;
                    }
                }

                // Heads straight for the first waypoint, using walk animation 8 plus the nearest
                // direction. Example: from (126,394) toward (262,401) the step direction is about
                // (0.999, 0.051).
                v2MoveDir = Vector2.Normalize( lv2WayPoints[ 0 ] - xOwner.xTransform.v2Pos );
                xOwner.xRenderComponent.SwitchAnimation( (ushort)( 8 + Utility.ConvertV2DirectionToClosestAnimationDirection( v2MoveDir ) ), Animation.CancelOptions.IgnoreIfPlaying );

                xOwner.xTransform.v2Pos += v2MoveDir * xOwner.xBaseStats.fMovementSpeed;

                if ( Vector2.Distance( xOwner.xTransform.v2Pos, lv2WayPoints[ 0 ] ) < 10 )
                {
                    lv2WayPoints.RemoveAt( 0 );
                }

                // Checked right after the removal, so ReachedEnd runs on the same tick the last
                // point is reached.
                if ( lv2WayPoints.Count == 0 )
                {
                    ReachedEnd();
                }
            }

            // On the normal path, the simulated position is copied to the server position every
            // tick.
            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }

        /// <summary>
        /// Adds an enemy through the game and fades it in unless its description opts out. It casts
        /// xBehaviour to the AI class for that enemy type and sets that AI's range field to 500.
        /// The enemy then goes into lxConnectedEnemies, which the intermission stages poll and
        /// OnUpdate prunes of destroyed entries.
        /// </summary>
        void SpawnEnemy( EnemyCodex.EnemyTypes enType, Vector2 v2Pos )
        {
            Enemy xEnemy = Program.GetTheGame()._EntityMaster_AddEnemy( enType, v2Pos, 1 );
            if ( xEnemy.xEnemyDescription.bNoFadeIn == false )
            {
                Program.GetTheGame()._EntityMaster_AddWatcher( new Watchers.FadeInRenderComponent( xEnemy.xRenderComponent ), true );
            }


            if ( enType == EnemyCodex.EnemyTypes.Pumpkin )
            {
                ( (PumpkinAI)xEnemy.xBehaviour ).fFurthestAllowedDistance = 500;
            }
            else if ( enType == EnemyCodex.EnemyTypes.Scarecrow )
            {
                ( (ScarecrowAI)xEnemy.xBehaviour ).fAggroDistance = 500;
            }
            else if ( enType == EnemyCodex.EnemyTypes.PyroPumpkin )
            {
                ( (JackLanternAI)xEnemy.xBehaviour ).fAggroDistance = 500;
            }
            else if ( enType == EnemyCodex.EnemyTypes.Halloweed )
            {
                ( (HalloweedAI)xEnemy.xBehaviour ).fActivationDistance = 500;
            }
            else if ( enType == EnemyCodex.EnemyTypes.Ghosty )
            {
                ( (HauntieAI)xEnemy.xBehaviour ).fFurthestAllowedDistance = 500;
            }


            lxConnectedEnemies.Add( xEnemy );

        }

        /// <summary>
        /// Called when the waypoint list empties. It stops walking, turns knockback off and picks
        /// the next stage from the one just finished: stages 1, 4 and 11 start an intermission, 7
        /// and 14 start sliding off the map, and -2 finishes the knocked-out return.
        /// </summary>
        void ReachedEnd()
        {
            bMoving = false;
            xOwner.xBaseStats.bAllowKnockback = false;

            // Pumpkin
            if ( iCycleProgress == 1 )
            {
                iCycleProgress = 2;
                iCounter = 0;
                SendClientInstruction( 1 );

                // Each intermission opens with animation 16 and a bubble; the instruction sent
                // first lets clients show the same bubble.
                xOwner.xRenderComponent.SwitchAnimation( 16, Animation.CancelOptions.IgnoreIfPlaying );
                SetBubble( "AlchemistChatBubble_PeculiarMushroom" );
            }
            // Scarecrow
            else if ( iCycleProgress == 4 )
            {
                iCycleProgress = 5;
                iCounter = 0;
                SendClientInstruction( 2 );

                xOwner.xRenderComponent.SwitchAnimation( 16, Animation.CancelOptions.IgnoreIfPlaying );
                SetBubble( "AlchemistChatBubble_TakeSamples" );
            }
            // Halloweed
            else if ( iCycleProgress == 7 )
            {
                // All colliders go off before the slide, and instruction 200 does the same on
                // clients.
                SendClientInstruction( 200 );
                xOwner.xCollisionComponent.DeactivateGroup( CollisionComponent.ColliderGroup.All );
                iCycleProgress = 8;
                iCounter = 0;
            }
            else if ( iCycleProgress == 11 )
            {
                iCycleProgress = 12;
                // A negative start adds a 300-tick lead before stage 12's first timed event.
                iCounter = -300;
                SendClientInstruction( 6 );

                xOwner.xRenderComponent.SwitchAnimation( 16, Animation.CancelOptions.IgnoreIfPlaying );
                SetBubble( "AlchemistChatBubble_ItExists" );
            }
            else if ( iCycleProgress == 14 )
            {
                SendClientInstruction( 200 );
                xOwner.xCollisionComponent.DeactivateGroup( CollisionComponent.ColliderGroup.All );
                iCycleProgress = 15;
                iCounter = 0;
            }
            // Reset the whole thing if the waypoint movement has ended.
            else if ( iCycleProgress == -2 )
            {
                // Return finished. It restores animation 6 and the Movement colliders, removes the
                // HP bar and goes back to stage 0 or 10 depending on the map. It also makes the
                // NPC interactable, heals it, clears the knock-out speed bonus, and raises the
                // quest flag that makes later starts use the second-attempt bubble.
                xOwner.xRenderComponent.SwitchAnimation( 6, Animation.CancelOptions.IgnoreIfPlaying );
                xOwner.xCollisionComponent.ActivateGroup( CollisionComponent.ColliderGroup.Movement );

                Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent( xHPRenderComponent );

                if ( bFirstZone == true )
                {
                    iCycleProgress = 0;
                }
                else
                {
                    iCycleProgress = 10;
                }
                ((NPC)xOwner).bIsInteractable = true;

                SendClientInstruction( 101 );

                xOwner.xBaseStats.iHP = xOwner.xBaseStats.iMaxHP;
                Program.GetTheGame()._Trigger_HandleTriggerEvent( FlagCodex.FlagID.Quest_AlchemistSampleZone01 );
                xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd = 0;
            }
        }

        /// <summary>
        /// Call before StartMoving on the second map. Stage 10 makes StartMoving load the
        /// second-map route, and clearing bFirstZone sends any knock-out back to stage 10.
        /// </summary>
        public void SpawnOnMap02()
        {
            iCycleProgress = 10;
            bFirstZone = false;
        }

        /// <summary>
        /// Client side of SendClientInstruction. Most IDs up to 22 replay server bubbles; 3 to 5
        /// clear objectives, with 4 and 5 also closing the HP bar; 0 and 18 rebuild the HP bar; 100
        /// and 101 mirror the knock-out and its reset; 200 turns off all colliders.
        /// </summary>
        public override void InstructionsFromServer( byte byInstructionID, params float[] afParams )
        {
            // Inform about quest start
            if ( byInstructionID == 0 )
            {
                // This flag is raised when a knocked-out return finishes, and it selects the
                // second-attempt line.
                bool bOnSecondAttempt = Program.GetTheGame().xGameSessionData.henActiveFlags.Contains( FlagCodex.FlagID.Quest_AlchemistSampleZone01 );
                ResetHPBar();

                if ( bOnSecondAttempt == false )
                {
                    SetBubble( "AlchemistChatBubble_LetsGo" );
                }
                else
                {
                    SetBubble( "AlchemistChatBubble_DoItBetter" );
                }
            }
            // Pumpkin found
            else if ( byInstructionID == 1 )
            {
                SetBubble( "AlchemistChatBubble_PeculiarMushroom" );
            }
            // Scarecrow found
            else if ( byInstructionID == 2 )
            {
                SetBubble( "AlchemistChatBubble_TakeSamples" );
            }
            // Clear objectives
            else if ( byInstructionID == 3 )
            {
                ClearObjective( 1 );
            }
            else if ( byInstructionID == 4 )
            {
                ClearObjective( 2 );
                xHPRenderComponent.bForceClose = true;
            }
            else if ( byInstructionID == 5 )
            {
                ClearObjective( 3 );
                xHPRenderComponent.bForceClose = true;
            }

            else if ( byInstructionID == 6 )
            {
                SetBubble( "AlchemistChatBubble_ItExists" );
            }
            else if ( byInstructionID == 7 )
            {
                // Rolled on the client, so the line can differ from the one the server picked.
                int iRand = Program.GetTheGame().randomInVisual.Next( 3 );
                if ( iRand == 0 )
                {
                    SetBubble( "AlchemistChatBubble_WhatsTakingSoLong" );
                    return;
                }
                else if ( iRand == 1 )
                {
                    SetBubble( "AlchemistChatBubble_HurryUp" );
                    return;
                }
                else if ( iRand == 2 )
                {
                    SetBubble( "AlchemistChatBubble_GetAMoveOn" );
                    return;
                }
            }
            else if ( byInstructionID == 8 )
            {
                SetBubble( "AlchemistChatBubble_GotIt" );
            }
            else if ( byInstructionID == 9 )
            {
                SetBubble( "AlchemistChatBubble_Almost" );
            }
            else if ( byInstructionID == 10 )
            {
                SetBubble( "AlchemistChatBubble_HangInThere" );
            }
            else if ( byInstructionID == 11 )
            {
                SetBubble( "AlchemistChatBubble_ProcureASample" );
            }
            else if ( byInstructionID == 12 )
            {
                SetBubble( "AlchemistChatBubble_ThisDiscovery" );
            }
            else if ( byInstructionID == 13 )
            {
                SetBubble( "AlchemistChatBubble_AllDoneHere" );
            }
            else if ( byInstructionID == 14 )
            {
                SetBubble( "AlchemistChatBubble_JustAMomentMore" );
            }
            else if ( byInstructionID == 15 )
            {
                SetBubble( "AlchemistChatBubble_HowDoTheseFish" );
            }
            else if ( byInstructionID == 16 )
            {
                SetBubble( "AlchemistChatBubble_AlrightLetsContinue" );
            }
            else if ( byInstructionID == 17 )
            {
                SetBubble( "AlchemistChatBubble_Fascinating" );
            }
            else if ( byInstructionID == 18 )
            {
                ResetHPBar();
                SetBubble( "AlchemistChatBubble_LetsGo" );
            }
            else if ( byInstructionID == 19 )
            {
                SetBubble( "AlchemistChatBubble_ProtectMe" );
            }
            else if ( byInstructionID == 20 )
            {
                SetBubble( "AlchemistChatBubble_GetRid" );
            }
            else if ( byInstructionID == 21 )
            {
                SetBubble( "AlchemistChatBubble_Help" );
            }
            else if ( byInstructionID == 22 )
            {
                SetBubble( "AlchemistChatBubble_CantTakeMuchMore" );
            }



            else if ( byInstructionID == 100 )
            {
                Random xRand = Program.GetTheGame().randomInVisual;
                int iChoice = xRand.Next( 3 );
                if ( iChoice == 0 )
                {
                    SetBubble( "AlchemistChatBubble_OuttaHere" );
                }
                else if ( iChoice == 1 )
                {
                    SetBubble( "AlchemistChatBubble_WhatAreYouDoing" );
                }
                else if ( iChoice == 2 )
                {
                    SetBubble( "AlchemistChatBubble_Unacceptable" );
                }

                xOwner.xCollisionComponent.DeactivateGroup( CollisionComponent.ColliderGroup.All );

                // Knock-out speed bonus, cleared again by instruction 101.
                xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd = 1;
            }
            else if ( byInstructionID == 101 )
            {
                // The client reset sets stage 0 whichever map the NPC is on.
                xOwner.xCollisionComponent.ActivateGroup( CollisionComponent.ColliderGroup.Movement );

                iCycleProgress = 0;
                ((NPC)xOwner).bIsInteractable = true;
                xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd = 0;
                Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent( xHPRenderComponent );

                xOwner.xBaseStats.iHP = xOwner.xBaseStats.iMaxHP;
            }
            else if ( byInstructionID == 200 )
            {
                xOwner.xCollisionComponent.DeactivateGroup( CollisionComponent.ColliderGroup.All );
            }
        }

        /// <summary>
        /// Marks one special quest objective in the local player's quest log and sends instruction
        /// 3, 4 or 5, whose client handler calls ClearObjective with the same number. Numbers 2 and
        /// 3 also force the HP bar closed; any other number does nothing.
        /// </summary>
        void ClearObjective( int iNumber )
        {
            if ( iNumber == 1 )
            {
                Program.GetTheGame().xLocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition( Objective_SpecialObjective.UniqueID._Pumpkin_AlchemistSample01, true );
                SendClientInstruction( 3 );
                return;
            }
            else if ( iNumber == 2 )
            {
                Program.GetTheGame().xLocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition( Objective_SpecialObjective.UniqueID._Pumpkin_AlchemistSample02, true );
                xHPRenderComponent.bForceClose = true;
                SendClientInstruction( 4 );
                return;
            }
            else if ( iNumber == 3 )
            {
                Program.GetTheGame().xLocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition( Objective_SpecialObjective.UniqueID._Pumpkin_AlchemistSample03, true );
                SendClientInstruction( 5 );
                xHPRenderComponent.bForceClose = true;
            }
        }

        /// <summary>
        /// Replaces death with a knock-out. Clearing lxConnectedEnemies first releases any
        /// intermission that is waiting on spawned enemies.
        /// </summary>
        public override void OnDeathOverride( AttackPhase xKillingAP )
        {
            lxConnectedEnemies.Clear();

            // Clients stop here; the server drives the knock-out and mirrors it with instruction
            // 100.
            if ( Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client )
            {
                return;
            }

            // Stage is already -1 or -2, so a second defeat does not restart the knock-out.
            if ( iCycleProgress < 0 )
            {
                return;
            }
            
            // Make the player no longer target the NPC.
            Program.GetTheGame().xEntityMaster.lxNPCTargets.Remove( xOwner );

            // Stage -1 with iCounter at 0 makes OnUpdate show its bubble 60 ticks later. Animation
            // 20 must become cancellable before the return walk starts.
            iCycleProgress = -1;
            iCounter = 0;
            bWaitingForPlayer = false;
            Program.GetTheGame()._Enemies_ReportWorldActorRemoval( xOwner );
            xOwner.xCollisionComponent.DeactivateGroup( CollisionComponent.ColliderGroup.All );
            xOwner.xRenderComponent.SwitchAnimation( 20, Animation.CancelOptions.IgnoreIfPlaying );

            // Speed bonus for the return walk, cleared when the walk ends in ReachedEnd.
            xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd = 1;
        }

        /// <summary>
        /// Starts a run only from idle stage 0 or 10; from any other stage it just sets knockback
        /// and bMoving. A run rebuilds the HP bar, loads the route, records HP so thresholds start
        /// fresh, turns on Combat colliders, and notifies clients with instruction 0 or 18.
        /// </summary>
        public void StartMoving()
        {
            xOwner.xBaseStats.bAllowKnockback = true;


            // Cycle 0, just started
            if ( iCycleProgress == 0 )
            {
                ResetHPBar();

                SetWayPointZone01();

                iCycleProgress = 1;

                xChatBubble.RefreshBubble();
                iLastRegisteredHP = xOwner.xBaseStats.iHP;
                xOwner.xCollisionComponent.ActivateGroup( CollisionComponent.ColliderGroup.Combat );

                bool bOnSecondAttempt = Program.GetTheGame().xGameSessionData.henActiveFlags.Contains( FlagCodex.FlagID.Quest_AlchemistSampleZone01 );
                SendClientInstruction( 0 );

                if ( bOnSecondAttempt == false )
                {
                    SetBubble( "AlchemistChatBubble_LetsGo" );
                }
                else
                {
                    SetBubble( "AlchemistChatBubble_DoItBetter" );
                }
            }
            else if ( iCycleProgress == 10 )
            {
                ResetHPBar();

                SetWayPointZone02();
                iCycleProgress = 11;
                xOwner.xCollisionComponent.ActivateGroup( CollisionComponent.ColliderGroup.Combat );
                iLastRegisteredHP = xOwner.xBaseStats.iHP;
                bool bDoesBubbleExistYet = Program.GetTheGame().xGameSessionData.henActiveFlags.Contains( FlagCodex.FlagID.Quest_AlchemistSampleZone01 );
                SendClientInstruction( 18 );
                SetBubble( "AlchemistChatBubble_LetsGo" );

            }

            bMoving = true;
        }

        /// <summary>
        /// Looks up the text in the DialogueSnippets library, refreshes the bubble with it, and
        /// records whether a translation exists.
        /// </summary>
        public void SetBubble( string sStringID )
        {
            string sLocText = CAS.GetLibraryText( "DialogueSnippets", sStringID );
            bool bTranl = CAS.TranslationExists( "DialogueSnippets", sStringID );
            xChatBubble.xBubble.sMessage = sLocText;
            xChatBubble.RefreshBubble();
            xChatBubble.bTranslated = bTranl;
        }

        /// <summary>
        /// First-map outward route ending at the first intermission. Unlike the other route
        /// setters, it also sets stage 1 itself.
        /// </summary>
        public void SetWayPointZone01()
        {
            lv2WayPoints = new List<Vector2>
            {
                new Vector2( 126, 394 ),
                new Vector2( 262, 401 ),
                new Vector2( 446, 384 ),
                new Vector2( 600, 362 ),
                new Vector2( 748, 357 ),
                new Vector2( 849, 306 ), // Last one before raise
                new Vector2( 1058, 199 ),
                new Vector2( 1292, 195), // First tele one
                new Vector2( 1315, 166),
            };

            iCycleProgress = 1;
        }

        /// <summary>
        /// Route from the first intermission to the second; the caller sets the stage.
        /// </summary>
        public void SetWayPointZone01_02()
        {
            lv2WayPoints = new List<Vector2>
            {
                new Vector2( 1331, 209), // First teleporter one
                new Vector2( 1520, 247), // Last one before the teleporter
                new Vector2( 1534, 455), // First teleporter two
                new Vector2( 1614, 454),
                new Vector2( 1686, 445),
                new Vector2( 1779, 465),
                new Vector2( 1902, 458),
                new Vector2( 2037, 433),
                new Vector2( 2041, 327),
            };
        }

        /// <summary>
        /// Short last route on the first map; its end starts the slide to the right.
        /// </summary>
        public void SetWayPointZone01_03()
        {
            lv2WayPoints = new List<Vector2>
            {
                new Vector2( 2038, 436),
                new Vector2( 2167, 454), // First teleporter two
                new Vector2( 2297, 425), 
                new Vector2( 2332, 419),
            };
        }

        /// <summary>
        /// Second-map outward route ending at the stage 12 intermission; StartMoving sets stage 11
        /// after loading it.
        /// </summary>
        public void SetWayPointZone02()
        {
            lv2WayPoints = new List<Vector2>
            {
                new Vector2( 67, 530),
                new Vector2( 126, 527),
                new Vector2( 257, 466),
                new Vector2( 392, 460), // Last one before teleporter
                new Vector2( 461, 482), // First one after teleporter
                new Vector2( 618, 413), 
                new Vector2( 669, 350),
                new Vector2( 680, 276),
                new Vector2( 800, 244),
            };
        }

        /// <summary>
        /// Second-map route back toward the left edge; its end starts the slide to the left.
        /// </summary>
        public void SetWayPointZone02_02()
        {
            lv2WayPoints = new List<Vector2>
            {
                new Vector2( 753, 399),
                new Vector2( 617, 408), // First one after tp
                new Vector2( 465, 480),
                new Vector2( 375, 458), // Last one before tp
                new Vector2( 255, 464),
                new Vector2( 187, 495),
                new Vector2( 112, 528),
                new Vector2( 10, 524),
            };
        }

        /// <summary>
        /// Return points run from right to left, so after trimming, the list leads from the NPC
        /// back to the start.
        /// </summary>
        public void SetReturnWayPointZone01()
        {
            lv2WayPoints = new List<Vector2>
            {
                new Vector2( 2255, 433),
                new Vector2( 2175, 440), 
                new Vector2( 2039, 428), // First before tele
                new Vector2( 1880, 463), // First after tele
                new Vector2( 1695, 447), 
                new Vector2( 1551, 456),
                new Vector2( 1531, 440),
                new Vector2( 1526, 246),
                new Vector2( 1366, 210),
                new Vector2( 1080, 198),
                new Vector2( 1018, 215), // First tele before last
                new Vector2( 731, 355), // First tele afer first
                new Vector2( 382, 393), // Last one after tele
                new Vector2( 253, 403),
                new Vector2( 92, 371),
                new Vector2( 87, 340),
            };

            // Drops every point whose X is greater than the NPC's, so the return begins at the
            // first point level with or left of it. Example: knocked out at X 1600, the points at
            // 2255, 2175, 2039, 1880 and 1695 are removed and the walk begins at (1551, 456). The
            // a-- keeps the index on the element that slid into place.
            for ( int a = 0; a < lv2WayPoints.Count; a++ )
            {
                if ( lv2WayPoints[ a ].X > xOwner.xTransform.v2Pos.X )
                {
                    lv2WayPoints.RemoveAt( a-- );
                }
            }

            // Re-enables the shared waypoint mover; ReachedEnd for stage -2 handles arrival.
            bMoving = true;
        }

        public void SetReturnWayPointZone02()
        {
            lv2WayPoints = new List<Vector2>
            {
                new Vector2( 755, 247),
                new Vector2( 688, 268), // First tele before last
                new Vector2( 623, 411), // First tele after first
                new Vector2( 459, 483), // Last one after tele
                new Vector2( 384, 458),
                new Vector2( 251, 464),
                new Vector2( 171, 505),
                new Vector2( 61, 507),
            };

            // Same trim as the first-map return, keeping only points level with or left of the
            // NPC.
            for ( int a = 0; a < lv2WayPoints.Count; a++ )
            {
                if ( lv2WayPoints[ a ].X > xOwner.xTransform.v2Pos.X )
                {
                    lv2WayPoints.RemoveAt( a-- );
                }
            }

            bMoving = true;
        }


        /// <summary>
        /// Ignored at stage 0 or below, that is while idle, knocked out or returning. During
        /// intermissions 2, 5 and 12 the NPC only plays animation 19 and keeps its state. In other
        /// stages it records the hit direction, pauses movement for 6 ticks, and plays hit
        /// animation 12 plus its facing direction.
        /// </summary>
        public override void OnHitByAttack( AttackCollisionData xAtColData, AttackPhase xAtPhase )
        {
            if ( iCycleProgress <= 0 )
            {
                return;
            }

            if ( iCycleProgress != 5 && iCycleProgress != 2 && iCycleProgress != 12 )
            {
                v2HitDir = Vector2.Normalize( xOwner.xTransform.v2Pos - xAtPhase.xOwner.xTransform.v2Pos );
                iWasHit = 6;
                xOwner.xRenderComponent.SwitchAnimation( (ushort)(12 + xOwner.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying );
            }
            else
            {
                xOwner.xRenderComponent.SwitchAnimation( 19, Animation.CancelOptions.IgnoreIfPlaying );
            }
        }

        public override void OnGenericOutsideInstruction( int iID )
        {
            
        }

        /// <summary>
        /// Zeroes the move direction, counts the call and sends server request 0. OnUpdate
        /// recomputes v2MoveDir on every moving tick.
        /// </summary>
        public void Stop()
        {
            v2MoveDir = Vector2.Zero;
            iStopCounterLOL++;
            SendServerRequest( 0 );
        }
    }
}
