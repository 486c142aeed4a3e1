/*
 * Runs a slime boss fight as a per-frame state machine held in iMeriGoRoundLogic. OnUpdate counts
 * down iNextHardUpdate and, when the current animation can be cancelled, picks the next action:
 * hop toward the nearest living player, start a spiker rain, do a superjump that rains prison
 * slime balls, swing a hammer, or start a spin once health drops far enough. MoveInJump and
 * UpdateSpinAnimation move the boss during jumps and spins, and both the host path (OnUpdate) and
 * the client path (OnClientUpdate) call them. Jumps, spins, superjumps, hit effects and spawns are
 * sent to clients as SendClientInstruction ids 0 to 6, and InstructionsFromServer replays them
 * there. Animation callbacks feed back into the logic: they start the rain, switch ultimate guard
 * on and off, and set bSlowSlimeSpawned, which lets a chain of hops continue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Behaviours
{
    /// <summary>
    /// Behaviour attached to a boss enemy; it only acts after bActive is set to true from outside,
    /// since the constructor leaves it false.
    /// </summary>
    public class RedPapaSlime : EnemyBehaviour
    {

        /// <summary>
        /// Value of iCounter when the last slime rain animation was started; the decide step
        /// compares it against iCounter, so its 0 start lets the first rain come early.
        /// </summary>
        public int iCounterAtLastSlimeSpawn = 0;
        /// <summary>
        /// Value of iCounter when the last superjump started, used like iCounterAtLastSlimeSpawn
        /// but with a longer cooldown.
        /// </summary>
        public int iCounterAtLastSuperjump = 0;
        /// <summary>
        /// Counts the spikers spawned so far; taken modulo the player count, it picks which player
        /// the next spiker lands near.
        /// </summary>
        int iNumberOfSlimesSpawned = 0;

        /// <summary>
        /// Number of OnUpdate ticks since the behaviour became active; all cooldowns are measured
        /// against it.
        /// </summary>
        int iCounter;
        /// <summary>
        /// Countdown in frames until the next decision; the decision block runs only once it
        /// reaches 0 or below.
        /// </summary>
        int iNextHardUpdate;
        bool bInited = false;
        bool bInCombat = false;

        /// <summary>
        /// Current phase: 0 prepares a hop, 1 launches it, 2 is airborne, 3 decides, 4 spins, 5
        /// superjumps; clients also use -1 after a superjump landing.
        /// </summary>
        int iMeriGoRoundLogic;

        /// <summary>
        /// v2RandMoveDir is added to the position every frame, scaled by fMovementSpeed. iSubMeri
        /// is the number of hops left in the current chain; phase 0 lowers it by one per hop.
        /// </summary>
        Vector2 v2RandMoveDir = Vector2.Zero; int iSubMeri;

        /// <summary>
        /// Last player whose attack hit the boss; target selection treats this player as 40 units
        /// closer than they are.
        /// </summary>
        SoG.PlayerEntity xLastHitBy = null;
        /// <summary>
        /// Value of iCounter at the last hammer swing, used for the difficulty-scaled hammer
        /// cooldown.
        /// </summary>
        int iCounterAtLastHammer = 0;
        Vector2 v2TargetPos = Vector2.Zero;
        /// <summary>
        /// Length of the current hop in frames; MoveInJump ends the hop once iTimeSinceJump passes
        /// it.
        /// </summary>
        int iFramesInTheAir = 0;
        float fVerticalSpeedFactor = 1.0f;
        /// <summary>
        /// Vertical speed of the sprite offset; positive values move it up, because the offset
        /// changes by minus this value each frame.
        /// </summary>
        float fCurrentVerticalSpeed = 1f;
        /// <summary>
        /// Frames since the current jump or superjump began; MoveInJump and the superjump code read
        /// their timings from it.
        /// </summary>
        int iTimeSinceJump = 0;

        /// <summary>
        /// Frames counted by UpdateSpinAnimation while spin animation 9 plays; the spin lasts 400
        /// of these.
        /// </summary>
        int iSpinCounter = 0;
        /// <summary>
        /// Set to 120 when the spin hits something. It caps the spin speed at 2 -
        /// iHitWithSpin/120*1.8 and counts down by one per frame, so a hit slows the spin to 0.2
        /// and the speed comes back over 120 frames.
        /// </summary>
        int iHitWithSpin = 0;
        /// <summary>
        /// Health fraction below which the next spin starts. It begins at 0.75, or 0.5 in RogueLike
        /// mode, and drops after each spin.
        /// </summary>
        float fNextSpin = 0.75f;

        public int iCurrentAction = 0;

        /// <summary>
        /// Progress of a slime rain: 0 means idle, and 1 to 119 means running; OnUpdate advances it
        /// by one per frame.
        /// </summary>
        public int iSlimeRainInc = 0;
        /// <summary>
        /// Set by animation callback 5 when the slow slime appears; a hop chain waits for it before
        /// the next hop.
        /// </summary>
        public bool bSlowSlimeSpawned = false;

        public RedPapaSlime(SoG.Enemy xEnemy)
        {
            // Only stored here; bActive stays false until something outside this class turns the
            // behaviour on.
            xOwner = xEnemy;
            bActive = false;

            // RogueLike starts the spin threshold at 0.5 instead of 0.75, so the first spin
            // happens at half health.
            if(SoG.CAS.GameMode== SoG.StateMaster.GameModes.RogueLike)
                fNextSpin -= 0.25f;
        }

        public override void OnUpdate()
        {
            // Nothing runs until the behaviour is activated; Kill sets bActive back to false,
            // which stops the boss logic after death.
            if (!bActive)
                return;

            // Runs once on the first active frame: enters combat, restarts animation 0 and starts
            // the boss battle.
            if(!bInited)
            {
                bInited = true;
                bInCombat = true;
                xOwner.xRenderComponent.SwitchAnimation(0, SoG.Animation.CancelOptions.RestartIfPlaying);
                (xOwner as SoG.Boss).EnterBattle();
            }

            // iCounter counts up and iNextHardUpdate counts down on every active frame, before any
            // branch below can return early.
            iCounter++;
            iNextHardUpdate--;
                 
            // Moves the boss one step along v2RandMoveDir each frame; jumps and spins set this
            // vector, and landing or the end of a spin clears it.
            if (v2RandMoveDir != Vector2.Zero)
                xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;

            // Slime rain runs while iSlimeRainInc is above 0. Spikers spawn when the counter is
            // 60, 80 and 100, so each rain drops three, and the counter resets to 0 on reaching
            // 120.
            if(iSlimeRainInc>0)
            {
                if(iSlimeRainInc>40)
                    if ((iSlimeRainInc % 20) == 0)
                    {
                        // randomInLogic is used because spawn positions affect gameplay; the
                        // clients get each position through instruction 5 and do not roll their
                        // own.
                        Random xRandom = SoG.Program.GetTheGame().randomInLogic;
                        
                        List<SoG.PlayerEntity> lxPlayers = new List<SoG.PlayerEntity>();
                        foreach (SoG.PlayerView xPlayer in SoG.Program.GetTheGame().dixPlayers.Values)
                            lxPlayers.Add(xPlayer.xEntity);

                        // Rotates through the players in turn. For example, with two players and 3
                        // spikers already spawned, 3 % 2 = 1 picks the second player.
                        SoG.PlayerEntity xWhichPlayer = lxPlayers[iNumberOfSlimesSpawned%lxPlayers.Count];

                        Vector2 v2Pos = xWhichPlayer.xTransform.v2Pos;
                        // Tries up to 10 random offsets from -30 to +29 on each axis and keeps the
                        // first one with no static collision; if all ten collide, the spiker lands
                        // on the player's exact position.
                        for (int i = 0; i < 10; i++)
                        {
                            Vector2 v2Candidate = v2Pos + new Vector2(xRandom.Next(60) - 30, xRandom.Next(60) - 30);

                            if (!SoG.Program.GetTheGame()._CollisionMaster_CheckVsStatic(v2Candidate, 15, 1))
                            {
                                v2Pos = v2Candidate;
                                break;
                            }
                        }

                        SoG.Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(SoG.DynamicEnvironmentCodex.ObjectTypes._Spiker01, v2Pos);
                        SendClientInstruction(5, v2Pos.X, v2Pos.Y);

                        iNumberOfSlimesSpawned++;
                    }

                iSlimeRainInc++;
                
                if(iSlimeRainInc==120)
                    iSlimeRainInc = 0;
            }

            // While airborne from a hop, MoveInJump runs every frame, whatever iNextHardUpdate
            // says.
            if (iMeriGoRoundLogic == 2)
            {
                MoveInJump();
            }

            // During the spin, the target is chosen again every 20 spin frames. Between those
            // frames the boss steers toward whoever is locked on.
            if (iMeriGoRoundLogic == 4)
            {
                if (iSpinCounter % 20 == 0)
                {
                    List<SoG.PlayerEntity> lxPlayers = new List<SoG.PlayerEntity>();
                    foreach (SoG.PlayerView xPlayer in SoG.Program.GetTheGame().dixPlayers.Values)
                        lxPlayers.Add(xPlayer.xEntity);

                    // Nearest-target search: dead players are skipped, and the last player to hit
                    // the boss counts as 40 units closer. For example, a last hitter at 100 scores
                    // 60 and is chosen over another player at 70.
                    float fMinDist = 100000000;
                    SoG.PlayerEntity xClosest = null;
                    int iFootballCount = 0;

                    for (int i = 0; i < lxPlayers.Count; i++)
                    {
                        if (lxPlayers[i].Owner.xViewStats.bIsDead)
                            continue;

                        float fDistance = Vector2.Distance(lxPlayers[i].xTransform.v2Pos, xOwner.xTransform.v2Pos);
                        if (fDistance < 30)
                            iFootballCount++;

                        if (xLastHitBy == lxPlayers[i])
                        {
                            fDistance -= 40;
                        }

                        {
                            if (fDistance < fMinDist)
                            {
                                xClosest = lxPlayers[i];
                                fMinDist = fDistance;
                            }
                        }
                    }

                    // May become null when every player is dead; the steering below then keeps its
                    // last direction.
                    xPlayerLockedOnto = xClosest;
                }

                if (xPlayerLockedOnto != null)
                {
                    // Steering smooths the direction: the new heading gets one fifth of the weight
                    // and the old heading four fifths. Starting from zero, the first frame gives a
                    // vector of length 0.2, so the spin speeds up gradually.
                    Vector2 v2Dir = Vector2.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos);
                    Vector2 v2Current = v2RandMoveDir;

                    Vector2 v2Closeness = (v2Dir + v2Current * 4) / 5;

                    v2RandMoveDir = v2Closeness;
                }

                UpdateSpinAnimation();
            }

            // The decision block runs only when the countdown has run out and the current
            // animation allows a move to cancel it, so an animation can hold the boss in place.
            if (bInCombat && iNextHardUpdate <= 0 && xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
            {
                if (iMeriGoRoundLogic == 0)
                {
                    //move to jumping spot:
                    iMeriGoRoundLogic = 1;
                    // Waits 30 frames in animation 1 before the hop; iSubMeri drops by one per
                    // hop, so a chain started at 3 gives three hops.
                    iNextHardUpdate = 30;
                    iSubMeri--;
                    xOwner.xRenderComponent.SwitchAnimation(1, SoG.Animation.CancelOptions.RestartIfPlaying);
                }
                else if(iMeriGoRoundLogic==1)
                {
                    // Hop vector: a unit vector toward the locked player, shortened when the
                    // player is within 80 units. For example, at 40 units the vector is 0.5 long,
                    // so the hop covers half as much ground.
                    Vector2 v2Dir=Vector2.Zero;
                    int iFrames = 40;

                    if (xPlayerLockedOnto != null)
                    {
                        v2Dir = Vector2.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos);

                        float fDist = Vector2.Distance(xPlayerLockedOnto.xTransform.v2Pos, xOwner.xTransform.v2Pos);

                        if (fDist < 80)
                            v2Dir *= (fDist / 80f);
                    }

                    // Every hop lasts 40 frames; SetJumpArc switches the phase to 2.
                    SetJumpArc(v2Dir, 1f, iFrames);
                }
                else if (iMeriGoRoundLogic == 3)                
                {
                    //decide:
                    //jumping or spinning?
                        if (iSubMeri > 0)
                        {
                            // While hops remain in the chain, the boss waits here each frame until
                            // animation callback 5 sets bSlowSlimeSpawned; then it goes back to
                            // phase 0 with no delay.
                            if (bSlowSlimeSpawned)
                            {
                                iMeriGoRoundLogic = 0;
                                iNextHardUpdate = 0;
                                bSlowSlimeSpawned = false;
                            }
                            return;
                        }

                        // Health check for the spin. For example, with 1000 max HP and 740 HP,
                        // 0.74 < 0.75 starts a spin and the threshold drops to 0.5 (0.25 in normal
                        // mode, or from 0.5 to 0 in RogueLike, which lowers it twice).
                        if (xOwner.xBaseStats.iHP / (float)xOwner.xBaseStats.iMaxHP < fNextSpin)                        
                        {
                            fNextSpin -= 0.25f;
                            if(SoG.CAS.GameMode== SoG.StateMaster.GameModes.RogueLike)
                                fNextSpin -= 0.25f;
                            
                            BeginSpin();
                            return;
                        }

                        // Default wait of 10 frames, used unless an action below sets its own.
                        iNextHardUpdate = 10;

                        #region Determine enemies:
                        // Same target search as in the spin phase, including skipping dead players
                        // and giving the last hitter a 40-unit advantage.
                        List<SoG.PlayerEntity> lxPlayers = new List<SoG.PlayerEntity>();
                        foreach (SoG.PlayerView xPlayer in SoG.Program.GetTheGame().dixPlayers.Values)
                            lxPlayers.Add(xPlayer.xEntity);

                        float fMinDist = 100000000;
                        SoG.PlayerEntity xClosest = null;
                        int iFootballCount = 0;

                        for (int i = 0; i < lxPlayers.Count; i++)
                        {
                            if (lxPlayers[i].Owner.xViewStats.bIsDead)
                                continue;

                            float fDistance = Vector2.Distance(lxPlayers[i].xTransform.v2Pos, xOwner.xTransform.v2Pos);
                            if (fDistance < 30)
                                iFootballCount++;

                            if (xLastHitBy == lxPlayers[i])
                            {
                                fDistance -= 40;
                            }

                            {
                                if (fDistance < fMinDist)
                                {
                                    xClosest = lxPlayers[i];
                                    fMinDist = fDistance;
                                }
                            }
                        }

                        xPlayerLockedOnto = xClosest; 
                        #endregion

                        if (xPlayerLockedOnto != null)
                        {
                            float fRelDist = Vector2.Distance(xPlayerLockedOnto.xTransform.v2Pos, xOwner.xTransform.v2Pos);

                            // Rearranged, this means frames since the last rain > 700 - 100 *
                            // players - distance. For example, with 2 players at 100 units, the
                            // rain needs more than 400 frames since the last one; a farther target
                            // shortens the wait.
                            if (iCounterAtLastSlimeSpawn - fRelDist < iCounter - (700 - lxPlayers.Count * 100))
                            {                                
                                iCounterAtLastSlimeSpawn = iCounter;
                                // Animation 11 casts the rain; its callback value 0 sets
                                // iSlimeRainInc, and the 100-frame wait covers the cast.
                                xOwner.xRenderComponent.SwitchAnimation(11, SoG.Animation.CancelOptions.IgnoreIfPlaying);
                                iNextHardUpdate = 100;
                                return;
                            }
                            else if (lxPlayers.Count >= 2 && iCounterAtLastSuperjump-fRelDist<iCounter-(800-lxPlayers.Count*30))
                            {
                                xOwner.xRenderComponent.SwitchAnimation(12, SoG.Animation.CancelOptions.RestartIfPlaying);
                                // Phase 5 runs frame by frame in the decision block below. Setting
                                // the vertical speed to 0 keeps the boss on the ground during the
                                // 56-frame windup.
                                iMeriGoRoundLogic = 5;
                                iTimeSinceJump = 0;
                                fCurrentVerticalSpeed = 0;
                                iCounterAtLastSuperjump = iCounter;

                                SendClientInstruction(3);
                                return;
                            }
                            else if (fRelDist > 180) //Dynamic: timing
                            {
                                // A distant target starts a five-hop chain. The wait is 230 -
                                // fMinDist: for example, a target at 200 units gives 30 frames,
                                // and a negative result means no wait. fMinDist includes the
                                // 40-unit bonus for the last hitter.
                                iMeriGoRoundLogic = 0;
                                iSubMeri = 5;
                                iNextHardUpdate = (int)(230f-fMinDist);
                                return;
                            }
                            else //Close up: try hitting him!!
                            {
                                // Only targets within 80 units and past the hammer cooldown are
                                // considered; the cooldown is 600 - 100 * difficulty modifier
                                // frames.
                                Vector2 v2Dir = Vector2.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos);


                                //short animation n hit n all that:
                                if (fRelDist <= 80)
                                    if (iCounterAtLastHammer < iCounter - (600 - SoG.Program.GetTheGame()._Enemy_GetDifficultyModifier() * 100))
                                    {
                                        //Vertical:
                                        byte byDir = 5;
                                        // Vertical swing when the target is within 30 units on the
                                        // X axis and less than 43 units away: direction 0 if the
                                        // target is above, 2 if below.
                                        if (SoG.Utility.IsWithinRange(xPlayerLockedOnto.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.X - 30, xOwner.xTransform.v2Pos.X + 30) && fRelDist < 30 + 13)
                                        {
                                            if (xPlayerLockedOnto.xTransform.v2Pos.Y < xOwner.xTransform.v2Pos.Y)
                                                byDir = 0;
                                            else
                                                byDir = 2;
                                        }
                                        else if (SoG.Utility.IsWithinRange(xPlayerLockedOnto.xTransform.v2Pos.Y, xOwner.xTransform.v2Pos.Y - 20, xOwner.xTransform.v2Pos.Y +20) && MathHelper.Distance(xPlayerLockedOnto.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.X) > 40)
                                        {
                                            // Horizontal swing when the target is within 20 units
                                            // on the Y axis and more than 40 units away on the X
                                            // axis: direction 3 to the left, 1 to the right.
                                            if (xPlayerLockedOnto.xTransform.v2Pos.X < xOwner.xTransform.v2Pos.X)
                                                byDir = 3;
                                            else
                                                byDir = 1;
                                        }

                                        // When neither test matches, byDir stays 5 and the swing
                                        // is skipped, so a diagonal target falls through to the
                                        // no-action step.
                                        bool bInReach = byDir == 1 || byDir == 3 || ((byDir == 0 || byDir == 2) && fRelDist <= 13 + 30);

                                        if (bInReach)
                                        {
                                            // Attack animations 4 to 7 are the hammer swings for
                                            // directions 0 to 3.
                                            SoG.Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, (ushort)(byDir+4));//primary!

                                            iNextHardUpdate = 120;

                                            iCounterAtLastHammer = iCounter;
                                            return;
                                        }
                                    }
                            }
                        } 
                    //no action:                        
                        iMeriGoRoundLogic = 0;
                        // No action was chosen: the boss restarts with a new three-hop chain, or
                        // five hops when base difficulty is above 1.
                        iNextHardUpdate = 10;                        
                        iSubMeri = 3;
                        bSlowSlimeSpawned = false;
                        if (SoG.GameSessionData.iBaseDifficulty > 1)
                            iSubMeri = 5;
                }
                else if (iMeriGoRoundLogic == 4)
                {
                    // The spin phase is driven above through UpdateSpinAnimation, so nothing is
                    // decided here until the spin ends and sets the phase back to 0.
                    return;
                }
                else if(iMeriGoRoundLogic==5)
                {
                    // Superjump timing: 56 frames of windup, then a launch at speed 3 shrinking by
                    // 0.9 per frame, which rises about 29 units by frame 90. From frame 90 the
                    // boss falls at -1.5, speeding up by 1.1 per frame, until the sprite offset
                    // goes below 0.
                    iTimeSinceJump++;

                    if(iTimeSinceJump==56)
                    {
                        fCurrentVerticalSpeed = 3;
                        // While flying, the collider property is switched so the boss's collision
                        // treats it as airborne until landing switches it back.
                        xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.All, SoG.CollisionComponent.ColliderProperty.Flying);
                    } else
                    if(iTimeSinceJump==90)
                    {
                        fCurrentVerticalSpeed = -1.5f;                        
                    }
                    else if(iTimeSinceJump>90)
                    {
                        fCurrentVerticalSpeed *= 1.1f;
                    }
                    else if(iTimeSinceJump>56)
                    {
                        fCurrentVerticalSpeed *= 0.9f;
                    }

                    xOwner.xRenderComponent.v2OffsetRenderPos += Vector2.UnitY * (-fCurrentVerticalSpeed);

                    // Landing: snaps the offset to the ground, plays attack animation 14, shakes
                    // the camera, and sends prison slime balls to five random points and to each
                    // player's current position.
                    if(xOwner.xRenderComponent.v2OffsetRenderPos.Y>0)
                    {
                        xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.All, SoG.CollisionComponent.ColliderProperty.NonFlying);
                        xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;
                        SoG.Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 14);
                        iMeriGoRoundLogic = 0;
                        iSubMeri = 3;
                        iNextHardUpdate = 40;
                        SoG.Program.GetTheGame().xCamera.SetShake(50);
                        LandSlimeEffect();

                        {
                            // Normal mode picks points from 300 to 499 on both axes; RogueLike
                            // picks points inside the current room's bounds.
                            int iPapaSlimes = 5;
                            for (int i = 0; i < iPapaSlimes; i++)
                            {
                                if(SoG.CAS.GameMode!= SoG.StateMaster.GameModes.RogueLike)
                                    CreatePrisonSlimeBall(new Vector2(300 + SoG.Program.GetTheGame().randomInLogic.Next(200), 300  + SoG.Program.GetTheGame().randomInLogic.Next(200)));
                                else
                                    CreatePrisonSlimeBall(new Vector2(SoG.Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.recBounds.Left + SoG.Program.GetTheGame().randomInLogic.Next(SoG.Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.recBounds.Width), SoG.Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.recBounds.Top  + SoG.Program.GetTheGame().randomInLogic.Next(SoG.Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.recBounds.Height)));
                            }
                            foreach (SoG.PlayerView xPlayer in SoG.Program.GetTheGame().dixPlayers.Values)
                            {
                                CreatePrisonSlimeBall(xPlayer.xEntity.xTransform.v2Pos);
                            }
                        }

                    }
                }
            }
        }

        public void CreatePrisonSlimeBall(Vector2 v2Pos)
        {
            // Each ball starts at the boss and is given its target point afterwards; the cast to
            // PapaSlimePrisonRain relies on this object type creating that class.
            SoG.PapaSlimePrisonRain xPrisonSlimeRain = ((SoG.PapaSlimePrisonRain)SoG.Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(SoG.DynamicEnvironmentCodex.ObjectTypes._Enemy_PapaBossPrison, xOwner.xTransform.v2Pos));
            xPrisonSlimeRain.SetTarget(v2Pos);

            // Only the server sends instruction 6. A client replaying it calls this same method
            // but does not send it again.
            if (SoG.Program.GetTheGame().xNetworkInfo.enCurrentRole == SoG.NetworkHelperInterface.NetworkRole.Server)
                SendClientInstruction(6, v2Pos.X, v2Pos.Y);
        }

        public void MoveInJump()
        {
            // Hop arc: speed 3 shrinks by 0.95 per frame until frame 16, about 32 units of rise,
            // then the boss hangs. At iFramesInTheAir - 18 it starts falling at 0.2, growing by
            // 1.2 per frame; with a 40-frame hop, the fall starts at frame 22 and the slam
            // animation at frame 32.
            if (iTimeSinceJump < 16)
                fCurrentVerticalSpeed *= 0.95f;
            if (iTimeSinceJump == 16)
                fCurrentVerticalSpeed = 0f;

            if (iTimeSinceJump == iFramesInTheAir - 18)
            {
                fCurrentVerticalSpeed = -0.2f;
            }
            else if (iTimeSinceJump > iFramesInTheAir - 18)
            {
                fCurrentVerticalSpeed *= 1.2f;

                if (iTimeSinceJump == iFramesInTheAir - 8)
                {
                    // Clients only play animation 3, while the host enters it as an attack
                    // animation.
                    if (SoG.Program.GetTheGame().xNetworkInfo.enCurrentRole == SoG.NetworkHelperInterface.NetworkRole.Client)
                        xOwner.xRenderComponent.SwitchAnimation(3, SoG.Animation.CancelOptions.IgnoreIfPlaying);
                    else
                        SoG.Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 3);
                }
            }

            xOwner.xRenderComponent.v2OffsetRenderPos += Vector2.UnitY * (-fCurrentVerticalSpeed);

            // The hop ends when iTimeSinceJump passes iFramesInTheAir (frame 41 for a 40-frame
            // hop). The next decision comes right away if hops remain in the chain, otherwise
            // after 60 frames.
            if (iTimeSinceJump > iFramesInTheAir)
            {
                v2RandMoveDir = Vector2.Zero;
                iMeriGoRoundLogic = 3;
                iNextHardUpdate = 60;
                if (iSubMeri > 0)
                    iNextHardUpdate = 0;

                xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.All, SoG.CollisionComponent.ColliderProperty.NonFlying);
                SoG.Program.GetTheGame().xCamera.SetShake(40);
                LandSlimeEffect();
            }

            // The fall can overshoot the ground; after frame 20, any downward offset is clamped
            // back to ground level.
            if (iTimeSinceJump > 20 && xOwner.xRenderComponent.v2OffsetRenderPos.Y > 0) //keep him from sinking below the ground
            {
                fCurrentVerticalSpeed = 0;
                xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;
            }

            iTimeSinceJump++;
        }

        /// <summary>
        /// Starts a hop: stores the horizontal direction and length, switches to phase 2 with speed
        /// 3, and marks the collider as flying. The server sends all four parameters to clients as
        /// instruction 0.
        /// </summary>
        public void SetJumpArc(Vector2 v2Dir, float fVerticalSpeedFactor, int iFramesInAir)
        {
            v2RandMoveDir = v2Dir;
            this.fVerticalSpeedFactor = fVerticalSpeedFactor;
            iFramesInTheAir = iFramesInAir;

            iMeriGoRoundLogic = 2;
            // Setting the countdown to the hop length keeps it positive through the hop;
            // MoveInJump sets a new wait on landing.
            iNextHardUpdate = iFramesInAir;
            iTimeSinceJump = 0;
            fCurrentVerticalSpeed = 3;
            xOwner.xRenderComponent.SwitchAnimation(2, SoG.Animation.CancelOptions.IgnoreIfPlaying);

            xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.All, SoG.CollisionComponent.ColliderProperty.Flying);

            if (SoG.Program.GetTheGame().xNetworkInfo.enCurrentRole == SoG.NetworkHelperInterface.NetworkRole.Server)
                SendClientInstruction(0, v2Dir.X, v2Dir.Y, fVerticalSpeedFactor, iFramesInAir);
        }

        /// <summary>
        /// Switches to phase 4 with a countdown of 10000 so no decision can interrupt the spin;
        /// UpdateSpinAnimation ends the spin itself. Speed is zeroed and animation sync with the
        /// server is turned off until the spin finishes.
        /// </summary>
        public void BeginSpin()
        {            
            iMeriGoRoundLogic = 4;
            iSpinCounter = 0;
            iNextHardUpdate = 10000;
            xOwner.xRenderComponent.SwitchAnimation(8, SoG.Animation.CancelOptions.RestartIfPlaying);
            xOwner.xBaseStats.fMovementSpeed = 0;
            xOwner.bSyncAnimationWithServer = false;

            if (SoG.Program.GetTheGame().xNetworkInfo.enCurrentRole == SoG.NetworkHelperInterface.NetworkRole.Server)
                SendClientInstruction(1);
        }

        public void UpdateSpinAnimation()
        {
            // Spin frames count only while animation 9 plays. Until then, the counter stays at 0,
            // and the spin phase's target search runs every frame.
            if (xOwner.xRenderComponent.iActiveAnimation == 9)
            {
                float fBaseBoost = 2;
                int iSpinTime = 400;                

                iSpinCounter++;

                // From frame 61 to 339, on the host only, the list of entities hit is cleared
                // every 30 frames so the blade can hit the same target again, and a blade
                // decoration spawns every other 10 frames.
                if (iSpinCounter > 60)
                    if (iSpinCounter < iSpinTime - 60)
                    {
                        if (SoG.Program.GetTheGame().xNetworkInfo.enCurrentRole != SoG.NetworkHelperInterface.NetworkRole.Client)//client isn't ridiculously inside owner triggers anymore...
                        if (iSpinCounter % 30 == 0)
                        {
                            (xOwner as SoG.SlimeBoss).xSpinnerAttackPhase.lxHitEntities.Clear(); //recharge 
                        }
                        else if (iSpinCounter % 10 == 0)
                        {
                            SoG.Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(SoG.DynamicEnvironmentCodex.ObjectTypes._AttackDeco_PapaSlimeBossBladeSpin, xOwner.xTransform.v2Pos);
                        }
                    }

                // Windup for the first 60 frames: the boss stays still, the animation speed ramps
                // from 0.5 toward 2.5, and at frame 30 the host registers the spin attack.
                if (iSpinCounter < 60)
                {
                    xOwner.xBaseStats.fMovementSpeed = 0;
                    xOwner.xRenderComponent.fAnimationTimeWarp = (iSpinCounter / 60f) * fBaseBoost + 0.5f;

                    if(iSpinCounter == 30)
                        if (SoG.Program.GetTheGame().xNetworkInfo.enCurrentRole != SoG.NetworkHelperInterface.NetworkRole.Client)                        
                        {                            
                            (xOwner as SoG.SlimeBoss).xSpinnerAttackPhase.RegisterCurrent();
                            (xOwner as SoG.SlimeBoss).xSpinnerAttackPhase.lxHitEntities.Clear(); //recharge 
                        }

                }
                else if (iSpinCounter > iSpinTime - 120)
                {
                    // The spin attack is unregistered at frame 380. OnPlayerGameover uses the same
                    // 30 to 379 window to decide whether to unregister it.
                    if(iSpinCounter == iSpinTime - 20)
                    {
                        (xOwner as SoG.SlimeBoss).xSpinnerAttackPhase.UnregisterCurrent();
                    }

                    if(iSpinCounter<iSpinTime)
                    {
                        // Slowdown from frame 281 to 399: animation speed and movement speed fall
                        // toward 0.5 and 0 as (400 - counter)/120, and a recent hit can lower the
                        // movement speed further.
                        xOwner.xRenderComponent.fAnimationTimeWarp = ((iSpinTime- iSpinCounter) / 120f) * fBaseBoost + 0.5f;

                        if (iHitWithSpin > 0 &&
                            2f - iHitWithSpin / 120f * 1.8f < ((iSpinTime - iSpinCounter) / 120f) * 2f)
                        {
                            xOwner.xBaseStats.fMovementSpeed = 2f - iHitWithSpin / 120f * 1.8f;
                        }
                        else
                            xOwner.xBaseStats.fMovementSpeed = ((iSpinTime - iSpinCounter) / 120f) * 2;
                    }
                    else
                    {
                        xOwner.xRenderComponent.fAnimationTimeWarp = (0.5f);


                        // After frame 400, the boss waits for rendered frame 2 of the animation,
                        // then goes back to phase 0 with a 70-frame wait and a three-hop chain,
                        // and restores speed 2 and animation sync.
                        if (xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame == 2)
                        {
                            iMeriGoRoundLogic = 0;
                            iNextHardUpdate = 70;
                            iSubMeri = 3;
                            xOwner.xRenderComponent.SwitchAnimation(10, SoG.Animation.CancelOptions.IgnoreIfPlaying);
                            xOwner.xBaseStats.fMovementSpeed = 2;
                            xOwner.bSyncAnimationWithServer = true;
                            v2RandMoveDir = Vector2.Zero;
                            iHitWithSpin = 0;
                        }
                    }
                }
                else //Start
                {
                    // Middle of the spin: speed ramps as (counter - 30)/130 * 2, reaching 2 at
                    // frame 160, unless the hit cap is lower. Once capped, iHitWithSpin counts
                    // down one per frame. For example, at iHitWithSpin 60 the cap is 1.1.
                    if (iSpinCounter < 160 && (iSpinCounter - 30) / 130f * 2f < 2f - iHitWithSpin / 120f * 1.8f)
                    {
                        xOwner.xBaseStats.fMovementSpeed = (iSpinCounter - 30) / 130f * 2;
                    }
                    else
                    {
                        xOwner.xBaseStats.fMovementSpeed = 2f - iHitWithSpin / 120f * 1.8f;

                        if (iHitWithSpin > 0)
                            iHitWithSpin--;
                    }

                }
            }
        }



        public override void OnHitByAttack(SoG.AttackCollisionData xAtColData, SoG.AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);

            // The cast gives null when the attacker is not a player, which removes the 40-unit
            // bonus from every player.
            xLastHitBy = xAtPhase.xOwner as SoG.PlayerEntity;

            Vector2 v2MidPoint = xAtColData.v2PointOfImpact;
            AddHitEffect(v2MidPoint);

            if (SoG.Program.GetTheGame().xNetworkInfo.enCurrentRole == SoG.NetworkHelperInterface.NetworkRole.Server)
                SendClientInstruction(4, v2MidPoint.X, v2MidPoint.Y);
        }

        public override void OnAttackHit(SoG.AttackCollisionData xAtColData, SoG.BaseStats xBaseStats)
        {
            base.OnAttackHit(xAtColData, xBaseStats);

            // A spin hit sets the slowdown to its full 120 frames, and instruction 2 does the same
            // on clients.
            if (iMeriGoRoundLogic == 4)
            {
                iHitWithSpin = 120;
                SendClientInstruction(2);
            }
        }

        public override void OnMovementCollision(SoG.CollisionData xCollisionData)
        {
            base.OnMovementCollision(xCollisionData);
        }

        public override void OnAnimationCallback(SoG.AnimationInstruction xIns)
        {
            // Callback value 0 belongs to the rain cast animation. Every peer shows the rising
            // ball effect, but only a non-client starts the rain, because spiker spawns reach
            // clients through instruction 5.
            if(xIns.xEvent.afAlterableValues[0]==0)//spawn spikers
            {
                SoG.Program.GetTheGame()._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(xOwner.xTransform.v2Pos + new Vector2(2, -70), SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PapaSlimeSpawnBall_Red, new Vector2(0, -10), 100));

                if (SoG.Program.GetTheGame().xNetworkInfo.enCurrentRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                    iSlimeRainInc=1;
            }
            else if(xIns.xEvent.afAlterableValues[0]==1)
            {
                LandSlimeEffect();
            }
            else if(xIns.xEvent.afAlterableValues[0]==2)//spawn hammer
            {   
                // The second callback value is the swing direction, which HammeSlimeEffect
                // compares with AnimationDirection.
                HammeSlimeEffect((byte)xIns.xEvent.afAlterableValues[1]);
            }
            else if(xIns.xEvent.afAlterableValues[0]==3)//ultimate guard ON
            {
                // Callbacks 3 and 4 switch bUltimateGuard on and off during the animation that
                // triggers them.
                xOwner.xBaseStats.bUltimateGuard = true;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 4)//ultimate guard OFF
            {
                xOwner.xBaseStats.bUltimateGuard = false;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 5)//slow slime spawn
            {
                // Callback 5 spawns the slow slime and sets bSlowSlimeSpawned, which lets the
                // waiting hop chain in phase 3 continue.
                SoG.Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(SoG.DynamicEnvironmentCodex.ObjectTypes._AttackDeco_SlowSlime, xOwner.xTransform.v2Pos);
                bSlowSlimeSpawned = true;
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // Parameters for instruction 0 follow the send order in SetJumpArc: direction X,
            // direction Y, speed factor, frames in the air.
            if(byInstructionID==0)//SetJumpArc
            {
                SetJumpArc(new Vector2(afParams[0],afParams[1]),afParams[2],(int)afParams[3]);
                // Instructions 0, 1 and 3 set bRunClientUpdate so OnClientUpdate moves the boss
                // through the jump, spin or superjump.
                bRunClientUpdate = true;
            } else if(byInstructionID==1)//BeginSpin
            {                
                BeginSpin();
                bRunClientUpdate = true;
            }
            else if(byInstructionID==2)//OnAttackHit if iMeriGoRoundLogic==4 SPINNING)
            {
                if (iMeriGoRoundLogic == 4)
                {
                    iHitWithSpin = 120;
                }
            }
            else if(byInstructionID==3)//Superjump
            {
                bRunClientUpdate = true;

                iMeriGoRoundLogic = 5;
                iTimeSinceJump = 0;
                fCurrentVerticalSpeed = 0;
                xOwner.xRenderComponent.SwitchAnimation(12, SoG.Animation.CancelOptions.IgnoreIfPlaying);
                // Animation sync stays off during the superjump until 30 frames after landing,
                // when OnClientUpdate turns it back on.
                xOwner.bSyncAnimationWithServer = false;
                
            }
            else if(byInstructionID==4)//Add hit effect
            {
                AddHitEffect(new Vector2(afParams[0], afParams[1]));

            }
            else if(byInstructionID==5)//spawn the lame spiker thing
            {
                // Spawns at the host's chosen spot, so clients see the spiker where the host
                // placed it.
                SoG.Program.game._EntityMaster_AddDynamicEnvironment(SoG.DynamicEnvironmentCodex.ObjectTypes._Spiker01, new Vector2(afParams[0],afParams[1]));
            }
            else if(byInstructionID==6)//spawn prison rain thing:
            {
                CreatePrisonSlimeBall(new Vector2(afParams[0], afParams[1]));
            }
        }

        public override void OnClientUpdate()
        {
            if (!bActive)
                return;

            // Same one-time combat entry as on the host, but the animation is left to server sync.
            if (!bInited)
            {
                bInited = true;
                bInCombat = true;

                (xOwner as SoG.Boss).EnterBattle();
            }

            // Clients run the same hop code; returning here skips the other phase handlers for
            // this frame.
            if(iMeriGoRoundLogic==2)//JUMPING
            {
                MoveInJump();
                return;
            }

            else if(iMeriGoRoundLogic==4)//circling
            {
                UpdateSpinAnimation();
            }
            else if(iMeriGoRoundLogic==5)//SuperJump
            {
                // Same superjump timing as the host (56-frame windup, 90-frame peak). On landing,
                // the client switches to phase -1 instead of spawning anything, because the host
                // sends the prison balls.
                iTimeSinceJump++;

                if (iTimeSinceJump == 56)
                {
                    fCurrentVerticalSpeed = 3;
                    xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.All, SoG.CollisionComponent.ColliderProperty.Flying);
                }
                else
                if (iTimeSinceJump == 90)
                {
                    fCurrentVerticalSpeed = -1.5f;
                }
                else if (iTimeSinceJump > 90)
                {
                    fCurrentVerticalSpeed *= 1.1f;
                }
                else if (iTimeSinceJump > 56)
                {
                    fCurrentVerticalSpeed *= 0.9f;
                }

                xOwner.xRenderComponent.v2OffsetRenderPos += Vector2.UnitY * (-fCurrentVerticalSpeed);

                if (xOwner.xRenderComponent.v2OffsetRenderPos.Y > 0)
                {
                    xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.All, SoG.CollisionComponent.ColliderProperty.NonFlying);
                    xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;
                    xOwner.xRenderComponent.SwitchAnimation(14, SoG.Animation.CancelOptions.IgnoreIfPlaying);
                    iMeriGoRoundLogic = -1;
                    SoG.Program.GetTheGame().xCamera.SetShake(50);
                    LandSlimeEffect();

                    iTimeSinceJump = 0;
                }
            }
            else if(iMeriGoRoundLogic==-1)//when dead on ground
            {
                // Thirty frames after the superjump landing, the client stops its own updates and
                // resumes animation sync.
                iTimeSinceJump++;

                if (iTimeSinceJump >= 30)
                {
                    bRunClientUpdate = false;
                    xOwner.bSyncAnimationWithServer = true;
                }
            }
        }

        #region Effects
        public void LandSlimeEffect()
        {
            // Uses randomInVisual because these particles are cosmetic and do not affect gameplay
            // state.
            Random xRandom = SoG.Program.GetTheGame().randomInVisual;

            // Each particle starts at the boss position + v2TopLeft + its point, and drifts away
            // from v2TopRight. For example, point (11, 78) starts at (-41, -2) from the boss and
            // drifts along (-41, 3), to the left.
            Vector2 v2TopLeft = -new Vector2(52, 80);
            Vector2 v2TopRight = new Vector2(52, 75);

            _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(11, 78));
            _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(20, 82));
            _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(33, 83));
            _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(33, 83));

            _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(40, 84));
            _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(49, 84));
            _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(58, 85));
            _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(64, 85));

            _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(72, 83));
            _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(77, 83));
            _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(85, 81));
            _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(90, 79));

            _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(96, 77));
            _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(91, 71));
            _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(80, 67));
            _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(13, 70));

            _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(18, 68));
            _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(24, 68));
        }

        void HammeSlimeEffect(byte byDir)
        {
            Random xRandom = SoG.Program.GetTheGame().randomInVisual;

            // Down spawns only the hammer decoration. The other three directions also scatter
            // particles along the hammer's impact line.
            if(byDir==(byte)SoG.Utility.AnimationDirection.Down)
            {
                Vector2 v2TopLeft = -new Vector2(48, 87);
                Vector2 v2TopRight = new Vector2(48, 83);

                // The decoration appears at the sum of the two offsets: (0, -4) from the boss for
                // Down, (65, 4) for Right, (1, 18) for Up and (-61, 4) for Left. Only non-clients
                // spawn it.
                if (SoG.Program.GetTheGame().xNetworkInfo.enCurrentRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                    SoG.Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(SoG.DynamicEnvironmentCodex.ObjectTypes._AttackDeco_RedSlimeHammerDown, xOwner.xTransform.v2Pos + v2TopLeft + v2TopRight);
            }
            else if(byDir==(byte)SoG.Utility.AnimationDirection.Right)
            {
                Vector2 v2TopLeft = -new Vector2(85, 105);
                Vector2 v2TopRight = new Vector2(150, 109);

                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(131, 109));
                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(135, 109));
                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(138, 110));
                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(141, 110));

                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(142, 111));
                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(144, 111));
                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(146, 111));
                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(148, 113));

                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(152, 112));
                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(156, 111));
                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(160, 110));
                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(163, 110));
                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(165, 109));
                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(165, 107));

                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(162, 106));
                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(134, 106));
                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(132, 107));
                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(130, 108));

                if (SoG.Program.GetTheGame().xNetworkInfo.enCurrentRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                    SoG.Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(SoG.DynamicEnvironmentCodex.ObjectTypes._AttackDeco_RedSlimeHammerDown, xOwner.xTransform.v2Pos + v2TopLeft + v2TopRight);
            }
            else if(byDir==(byte)SoG.Utility.AnimationDirection.Up)
            {
                Vector2 v2TopLeft = -new Vector2(49, 102);
                Vector2 v2TopRight = new Vector2(50, 120);

                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(29, 120));
                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(28, 118));
                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(29, 117));

                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(31, 121));
                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(35, 121));
                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(38, 121));
                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(42, 121));
                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(47, 121));
                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(51, 121));
                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(55, 121));
                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(59, 121));
                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(63, 121));
                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(67, 121));
                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(70, 119));
                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(66, 116));
                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(33, 116));

                if (SoG.Program.GetTheGame().xNetworkInfo.enCurrentRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                    SoG.Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(SoG.DynamicEnvironmentCodex.ObjectTypes._AttackDeco_RedSlimeHammerDown, xOwner.xTransform.v2Pos + v2TopLeft + v2TopRight);
            }
            else if(byDir==(byte)SoG.Utility.AnimationDirection.Left)
            {
                Vector2 v2TopLeft = -new Vector2(86, 105);
                Vector2 v2TopRight = new Vector2(25, 109);

                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(7, 109));
                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(9, 110));
                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(12, 110));
                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(15, 110));
                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(18, 111));
                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(21, 111));
                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(24, 112));
                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(27, 113));
                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(30, 113));
                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(34, 112));
                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(37, 111));
                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(41, 110));
                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(42,109));
                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(8, 108));
                _LolSlimeEffe(xRandom, v2TopLeft, v2TopRight, new Vector2(7, 109));

                if (SoG.Program.GetTheGame().xNetworkInfo.enCurrentRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                    SoG.Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(SoG.DynamicEnvironmentCodex.ObjectTypes._AttackDeco_RedSlimeHammerDown, xOwner.xTransform.v2Pos + v2TopLeft + v2TopRight);
            }
        }

        void _LolSlimeEffe(Random knark, Vector2 v2Of, Vector2 v2TruMid, Vector2 v2Mod)
        {
            // Particle placement: v2Of + v2Mod is the start point relative to the boss. It moves
            // along the unit vector from v2TruMid to v2Mod at speed 1 to 2, lasts 35 to 59 frames,
            // and plays its animation at 0.7 to 1.3 times normal speed.
            Vector2 v2Distance = v2Of + v2Mod;

            Vector2 v2Drag = Vector2.Normalize(v2Mod - v2TruMid);
            
            float fPercentAway = (float)knark.NextDouble();

            SoG.SortedAnimated xEffectLiquid = SoG.Program.GetTheGame()._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(xOwner.xTransform.v2Pos + v2Distance, SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_RedSlimeParticle,
           v2Drag * (1f + (float)knark.NextDouble()), 35 + (int)(25f * fPercentAway), 25, 0.9f));
            // The particle's virtual height is raised by the boss's own virtual height, so it
            // follows the boss's height (for example after Kill raises it).
            xEffectLiquid.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
            (xEffectLiquid.xRenderComponent as SoG.AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + fPercentAway * 0.6f;

        }
        #endregion

        /// <summary>
        /// Called when overriden damage, to determine if should die, if should drop uniques, anything related to it.  When overriden functions must call the xOwner functions.
        /// </summary>
        public override void OnDeathOverride(SoG.AttackPhase xKillingAP)
        {
            // Kill runs before loot is dropped; loot drops only when the owner is flagged to drop
            // any.
            Kill();
            if (xOwner.bDropsAnyLoot)
                SoG.Program.game._Enemy_DropLoot(xOwner);
        }

        public override void ScaleForMultiplayer(int iNumberOfPlayers)
        {
            // Health scales as 0.25 + 0.75 per player: one player gets 1.0 times, two get 1.75
            // times, four get 3.25 times.
            xOwner.xBaseStats.iBaseMaxHP = (int)(xOwner.xBaseStats.iMaxHP * (0.25f + 0.75f * iNumberOfPlayers));
            xOwner.xBaseStats.iHP = xOwner.xBaseStats.iMaxHP;
        }

        public override void OnPlayerGameover()
        {
            // On a game over during a spin, the counter jumps to 400 so the spin ends. The spin
            // attack is unregistered only if it is still registered, which is from frame 30 up to
            // frame 379.
            if(iMeriGoRoundLogic==4)
                if (iSpinCounter < 400)
                {
                    if (iSpinCounter >= 30 && iSpinCounter < 380)
                        (xOwner as SoG.SlimeBoss).xSpinnerAttackPhase.UnregisterCurrent();
                    iSpinCounter = 400;
                }
        }

        public void Kill()
        {
            // Puts the sprite back on the ground, and raises the virtual height by 1000 for the
            // boss, every player and each active summoned-cloud spell, so all of them shift by the
            // same amount.
            xOwner.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
            xOwner.xRenderComponent.fVirtualHeight += 1000;

            foreach (SoG.PlayerView xPlayer in SoG.Program.GetTheGame().dixPlayers.Values)
                xPlayer.xEntity.xRenderComponent.fVirtualHeight += 1000;

            foreach (SoG.ISpellInstance xCloud in SoG.Program.GetTheGame().xEntityMaster.dixActiveSpellInstances.Values)
                if(xCloud.enType == SoG.SpellCodex.SpellTypes._Magic_Wind_SummonCloud)
                    xCloud.xRenderComponent.fVirtualHeight += 1000;

            // Moves two named level entities to the boss's death spot, the second 40 units above
            // it; the indexer expects both entries to exist.
            SoG.Program.GetTheGame().xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.GuestOrSign03].xTransform.v2Pos = xOwner.xTransform.v2Pos;
            SoG.Program.GetTheGame().xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.GuestOrSign04].xTransform.v2Pos = xOwner.xTransform.v2Pos + new Vector2(0, -40);

            // The movement collider is moved to the ghost collider list and the combat colliders
            // are turned off; clearing bActive stops OnUpdate.
            SoG.Program.GetTheGame().xCollisionMaster.UnregisterMovementCollider(xOwner.xCollisionComponent.xMovementCollider);
            SoG.Program.GetTheGame().xCollisionMaster.RegisterGhostCollider(xOwner.xCollisionComponent.xMovementCollider);

            xOwner.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.Combat);
            bActive = false;            
            xOwner.xAttackPhase.CancelPhase();
            xOwner.xRenderComponent.SwitchAnimation(15, SoG.Animation.CancelOptions.RestartIfPlaying);//Death
        }

        public void AddHitEffect(Vector2 v2MidPoint)
        {
            // Does nothing when effects are off. Otherwise it scatters six particles in random
            // directions, with speeds from 0.5 to 2.5.
            if (SoG.Program.GetTheGame().bEffectsOn)
            {
                Random xRandom = SoG.Program.GetTheGame().randomInVisual;
                Vector2 v2Point = v2MidPoint;

                for (int i = 0; i < 6; i++)
                {
                    Vector2 v2Drag = new Vector2(-1 + (float)xRandom.NextDouble() * 2, -1 + (float)xRandom.NextDouble() * 2);
                    // A zero vector cannot be normalized, so the rare all-zero roll is replaced by
                    // a unit vector pointing right.
                    if (v2Drag == Vector2.Zero)
                        v2Drag = new Vector2(1, 0);
                    v2Drag.Normalize();

                    float fPercentAway = (float)xRandom.NextDouble();

                    SoG.SortedAnimated xSpark = SoG.Program.GetTheGame()._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(v2Point, SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_RedSlimeParticle,
                   v2Drag * (0.5f + (float)SoG.Program.GetTheGame().randomInVisual.NextDouble() * 2), 35 + (int)(25f * fPercentAway), 25, 0.9f));
                    xSpark.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                    (xSpark.xRenderComponent as SoG.AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + fPercentAway * 0.6f;
                }
            }
        }
    }
}
