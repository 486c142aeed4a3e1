/*
 * Runs a boss fight as a per-frame state machine kept in iMeriGoRoundLogic. OnUpdate counts
 * iNextHardUpdate down and then chooses among hop-jumps, hammer strikes, slime summons,
 * HP-triggered spins and a super jump used only with several players. OnClientUpdate only replays
 * the jump, spin and super-jump motion that the server starts through SendClientInstruction and
 * InstructionsFromServer. Jump height is drawn by shifting the render offset while colliders are
 * switched to flying. Animation callbacks tie hazards, particle bursts and guard toggling to
 * animation frames, and Kill stops all updates and turns the boss into a ghost collider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

using SoG;

namespace Behaviours
{
    /// <summary>
    /// All fight state lives in these fields and is shared by OnUpdate, OnClientUpdate, the network
    /// handlers and the animation callbacks, so a field written by one path must stay consistent
    /// for the others.
    /// </summary>
    public class FinalSlime : EnemyBehaviour
    {
        /// <summary>
        /// Frame clock incremented once per active OnUpdate and never in OnClientUpdate; the
        /// iCounterAt... timestamps are compared against it to space out attacks.
        /// </summary>
        private int iCounter;
        /// <summary>
        /// Countdown decremented each OnUpdate; the decision branch runs only once it reaches zero
        /// or below. Each action writes its own wait, for example 30 for the jump preparation, 120
        /// after a hammer and 10000 during a spin.
        /// </summary>
        private int iNextHardUpdate;
        /// <summary>
        /// Makes the first active frame enter battle exactly once, on either the server or the
        /// client path.
        /// </summary>
        private bool bInited;

        /// <summary>
        /// Set true on the first active frame; no code in this class sets it back to false.
        /// </summary>
        private bool bInCombat;
        
        
        //0: idle, about to prepare a jump.
        //1: prep (casting an animation or so in which the player can ideally escape).
        //2: jump to position.
        //3: after landing, pick the next action.
        //4: in spin, moving towards the player.
        //5: super jump.
        //-1: animating after landing in the super jump (with a small wait period first).
        private int iMeriGoRoundLogic;
        
        /// <summary>
        /// Direction added to the position every OnUpdate, scaled by fMovementSpeed. It is set by
        /// jumps and steered during spins, and it is zeroed on landing and when a spin ends so that
        /// the boss stops drifting.
        /// </summary>
        private Vector2 v2RandMoveDir = Vector2.Zero;
        private Vector2 v2TargetPos = Vector2.Zero;
        /// <summary>
        /// Stored by SetJumpArc and forwarded to clients with the jump instruction; the vertical
        /// motion itself uses only fCurrentVerticalSpeed.
        /// </summary>
        private float fVerticalSpeedFactor = 1.0f;
        /// <summary>
        /// Amount subtracted from the render offset Y each frame, so positive values lift the
        /// sprite and negative values bring it down; the offset never goes above zero because
        /// landing clamps it.
        /// </summary>
        private float fCurrentVerticalSpeed = 1.0f;

        /// <summary>
        /// The last player to hit this boss.
        /// </summary>
        private PlayerEntity xLastHitBy;

        /// <summary>
        /// The counter at the last time we used a hammer attack.
        /// </summary>
        private int iCounterAtLastHammer;

        /// <summary>
        /// Number of frames we're in the air.
        /// </summary>
        private int iFramesInTheAir;
        /// <summary>
        /// Number of frames since we last jumped.
        /// </summary>
        private int iTimeSinceJump;

        /// <summary>
        /// Frames spent in spin animation 9. The spin timeline runs to 400, and OnPlayerGameover
        /// can jump it straight to that end.
        /// </summary>
        private int iSpinCounter;
        /// <summary>
        /// Set to 120 whenever the spin lands a hit. It lowers the spin's top speed and counts down
        /// one per frame while the spin cruises at its capped speed.
        /// </summary>
        private int iHitWithSpin;
        /// <summary>
        /// HP fraction that triggers the next spin. It steps 0.75, 0.5, 0.25, 0, so a spin can
        /// start at most once per quarter lost, and only at a landing decision. A drop from 80% to
        /// 40% in one go gives two spins on two successive landings.
        /// </summary>
        private float fNextSpin = 0.75f;


        /// <summary>
        /// Timestamp of the last summon. Its difference from iCounter, shortened by the target's
        /// distance, gates the next summon.
        /// </summary>
        public int iCounterAtLastSlimeSpawn;
        /// <summary>
        /// Timestamp of the last super jump, used like the summon timestamp with a longer base
        /// wait.
        /// </summary>
        public int iCounterAtLastSuperjump;

        /// <summary>
        /// How many slimes has this boss slowly spawned in? He does this over time so as to not spike too hard the processing.
        /// Slime number mod number of players is who we aim our summoned slime at.
        /// </summary>
        private int iNumberOfSlimesSpawned;

        public int iCurrentAction;
        /// <summary>
        /// Slime rain progress: 0 means off, the summon callback sets it to 1, and it counts up to
        /// 300 before resetting. A spawn happens when the value is above 40 and divisible by 20,
        /// that is at 60, 80, ... 280, which gives twelve spawns per summon.
        /// </summary>
        public int iSlimeRainInc;


        /// <summary>
        /// The behaviour starts inactive, so OnUpdate and OnClientUpdate return immediately until
        /// bActive is set true.
        /// </summary>
        public FinalSlime(Enemy xEnemy)
        {
            this.xOwner = xEnemy;
            
            bActive = false;
        }

        /// <summary>
        /// Each frame runs in this order: the counters, a one-time battle entry, the drift
        /// movement, the slime rain, and then the current state. Because movement comes before the
        /// state logic, a direction chosen this frame only moves the boss from the next frame on.
        /// </summary>
        public override void OnUpdate()
        {
            // The counters freeze while inactive, so no cooldown runs out during that time.
            if (bActive == false) return;
            
            iCounter++;
            iNextHardUpdate--;

            // Done here instead of in the constructor so that the battle starts on the first
            // active frame, with animation 0 restarted.
            if (bInited == false)
            {
                bInited = true;
                bInCombat = true;
                xOwner.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.RestartIfPlaying);
                ((Boss)xOwner).EnterBattle();
            }

            // The step per frame is the direction times the movement speed. A jump direction of
            // length 0.5 at speed 2 moves the boss 1 unit per frame until landing.
            if (v2RandMoveDir != Vector2.Zero)
            {
                xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
            }

            if (iSlimeRainInc > 0)
            {
                // The rain keeps going in whatever state the boss is in, including jumps and
                // spins, because this block sits outside the state branches.
                if (iSlimeRainInc > 40 && iSlimeRainInc % 20 == 0)
                {
                    //IT SORTA RAINS SLIMES.
                    Random knarf = Program.GetTheGame().randomInLogic;

                    // Needs at least one entry in dixPlayers, because the index is taken modulo
                    // the player count.
                    List<PlayerEntity> lxPlayers = new List<PlayerEntity>();
                    foreach (PlayerView xView in Program.GetTheGame().dixPlayers.Values)
                    {
                        lxPlayers.Add(xView.xEntity);
                    }
                    // Round-robin target choice: with three players, spawns 0 to 5 go to players
                    // 0, 1, 2, 0, 1, 2 in dictionary order, dead players included.
                    PlayerEntity xPlayerFor = lxPlayers[iNumberOfSlimesSpawned % lxPlayers.Count];

                    Vector2 v2Placement = xPlayerFor.xTransform.v2Pos;
                    // Tries up to ten random offsets, each axis drawn from -30 to 29 because
                    // Next(60) returns 0 to 59. The first spot with no static collision is used;
                    // if all ten collide, the spawn lands on the player's own position.
                    for(int i = 0; i < 10; i++)
                    {
                        //try and find empty spot
                        Vector2 v2TrySpawnLocation = v2Placement + new Vector2(knarf.Next(60) - 30, knarf.Next(60) - 30);
                        if (!Program.GetTheGame()._CollisionMaster_CheckVsStatic(v2TrySpawnLocation, 15, 1))
                        {
                            v2Placement = v2TrySpawnLocation;
                            break;
                        }
                    }

                    Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.SlimeHealRain, v2Placement);
                    // Advanced only on an actual spawn, so the round-robin moves one player per
                    // drop.
                    iNumberOfSlimesSpawned++;
                }

                // Incremented after the spawn check, so the value 300 resets the rain without
                // spawning.
                iSlimeRainInc++;
                if (iSlimeRainInc == 300)
                {
                    iSlimeRainInc = 0;
                }
            }


            // States 2 and 4 are handled every frame regardless of the countdown; only the other
            // states wait for the decision branch.
            if (iMeriGoRoundLogic == 2)
            {
                MoveInJump();
            }
            else if (iMeriGoRoundLogic == 4)
            {
                // iSpinCounter only advances once animation 9 is active, so during the lead-in
                // animation it stays 0 and the target is re-picked every frame; after that, every
                // 20 spin frames.
                if (iSpinCounter % 20 == 0)
                {
                    List<PlayerEntity> lxPlayers = new List<PlayerEntity>();
                    foreach (PlayerView xView in Program.GetTheGame().dixPlayers.Values)
                    {
                        lxPlayers.Add(xView.xEntity);
                    }
                    // Picks the nearest living player, but the last player who hit the boss counts
                    // as 40 units closer. With A at 100 and the last hitter B at 130, B scores 90
                    // and is chosen.
                    float fDist = 100000000f;
                    PlayerEntity xPlayerClos = null;
                    int iOnesClose = 0;
                    for (int iK = 0; iK < lxPlayers.Count; iK++)
                    {
                        if (lxPlayers[iK].Owner.xViewStats.bIsDead == false)
                        {
                            float fCurrentDist = Vector2.Distance(lxPlayers[iK].xTransform.v2Pos, xOwner.xTransform.v2Pos);
                            if (fCurrentDist < 30)
                            {
                                iOnesClose++;
                            }
                            if (xLastHitBy == lxPlayers[iK])
                            {
                                fCurrentDist -= 40; //closer to the one who hit
                            }
                            if (fCurrentDist < fDist)
                            {
                                xPlayerClos = lxPlayers[iK];
                                fDist = fCurrentDist;
                            }
                        }
                    }
                    // When every player is dead this becomes null, the steering below is skipped
                    // and the spin keeps its last direction.
                    xPlayerLockedOnto = xPlayerClos;
                }
                if (xPlayerLockedOnto != null)
                {
                    // Moves the direction a fifth of the way toward the target each frame without
                    // renormalizing. Starting from zero with the target to the east, its length
                    // goes 0.2, 0.36, 0.488 and so on toward 1, so the spin accelerates and turns
                    // smoothly.
                    Vector2 v2Target = Vector2.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos);
                    Vector2 v2CurrentDir = v2RandMoveDir;
                    Vector2 v2NewDir = (v2Target + v2CurrentDir * 4) / 5;
                    // The same vector also overrides the spinner attack's direction, so hits push
                    // along the boss's travel.
                    v2RandMoveDir = v2NewDir;
                    ((SlimeBoss)xOwner).xSpinnerAttackPhase.xStats.v2AttackDirectionOverride = v2RandMoveDir;
                }
                UpdateSpinAnimation();
            }
            else if (bInCombat && iNextHardUpdate <= 0 && xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
            {
                if (iMeriGoRoundLogic == 0)
                {
                    // The 30-frame preparation animation gives players a window before the jump.
                    iMeriGoRoundLogic = 1;
                    iNextHardUpdate = 30;
                    xOwner.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
                }
                else if (iMeriGoRoundLogic == 1)
                {
                    // Without a locked player the direction stays zero and the boss hops in place.
                    // The lock comes from the previous landing decision, so it can be out of date.
                    Vector2 v2JumpDir = Vector2.Zero;
                    int iJumpFrames = 40;
                    if (xPlayerLockedOnto != null)
                    {
                        v2JumpDir = Vector2.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos);
                        float fDist = Vector2.Distance(xPlayerLockedOnto.xTransform.v2Pos, xOwner.xTransform.v2Pos);
                        // Close targets shorten the hop: a player 40 away scales the direction to
                        // length 0.5, so the boss covers half its usual ground and lands near the
                        // player rather than past them.
                        if (fDist < 80)
                        {
                            v2JumpDir *= fDist / 80;
                        }
                    }
                    SetJumpArc(v2JumpDir, 1f, iJumpFrames);
                }
                else if (iMeriGoRoundLogic == 3)
                {
                    // Checked first on every landing, so a pending spin comes before summons,
                    // super jumps and hammers.
                    if (xOwner.xBaseStats.iHP / (float)xOwner.xBaseStats.iMaxHP < fNextSpin)
                    {
                        fNextSpin -= 0.25f;
                        BeginSpin();
                    }
                    else
                    {
                        // Default wait; each branch below either keeps it or writes its own.
                        iNextHardUpdate = 10;

                        List<PlayerEntity> lxPlayers = new List<PlayerEntity>();
                        foreach (PlayerView xView in Program.GetTheGame().dixPlayers.Values)
                        {
                            lxPlayers.Add(xView.xEntity);
                        }
                        float fDist = 100000000f;
                        PlayerEntity xPlayerClos = null;
                        int iOnesClose = 0;
                        for (int iK = 0; iK < lxPlayers.Count; iK++)
                        {
                            if (lxPlayers[iK].Owner.xViewStats.bIsDead == false)
                            {
                                float fCurrentDist = Vector2.Distance(lxPlayers[iK].xTransform.v2Pos, xOwner.xTransform.v2Pos);
                                if (fCurrentDist < 30)
                                {
                                    iOnesClose++;
                                }
                                if (xLastHitBy == lxPlayers[iK])
                                {
                                    fCurrentDist -= 40; //closer to the one who hit
                                }
                                if (fCurrentDist < fDist)
                                {
                                    xPlayerClos = lxPlayers[iK];
                                    fDist = fCurrentDist;
                                }
                            }
                        }
                        xPlayerLockedOnto = xPlayerClos;
                        if (xPlayerLockedOnto != null)
                        {
                            float fDistPlay = Vector2.Distance(xPlayerLockedOnto.xTransform.v2Pos, xOwner.xTransform.v2Pos);
                            // Rearranged, this asks whether the frames since the last summon
                            // exceed 700 − 100×players − distance. With two players and a target
                            // 100 away, more than 400 frames must have passed; farther targets
                            // shorten the wait. No summon happens while 65 or more enemies exist.
                            if (iCounterAtLastSlimeSpawn - fDistPlay < iCounter - (700 - lxPlayers.Count * 100) &&
                                Program.GetTheGame().dixEnemyList.Count < 65)
                            {
                                iCounterAtLastSlimeSpawn = iCounter;
                                // The state stays 3 and the method returns, so the boss decides
                                // again after 100 frames without jumping. The rain itself starts
                                // from the animation callback.
                                xOwner.xRenderComponent.SwitchAnimation(11, Animation.CancelOptions.IgnoreIfPlaying);
                                iNextHardUpdate = 100;
                                return;
                            }
                            else if (lxPlayers.Count >= 2 && iCounterAtLastSuperjump - fDistPlay < iCounter - (800 - lxPlayers.Count * 30))
                            {
                                xOwner.xRenderComponent.SwitchAnimation(12, Animation.CancelOptions.RestartIfPlaying);
                                iMeriGoRoundLogic = 5;
                                iTimeSinceJump = 0;
                                // Speed 0 keeps the boss on the ground through the wind-up, until
                                // frame 56 of the super jump timeline.
                                fCurrentVerticalSpeed = 0;
                                iCounterAtLastSuperjump = iCounter;
                                SendClientInstruction(3);
                            }
                            else if (fDistPlay > 180)
                            {
                                iMeriGoRoundLogic = 0;
                                // fDist here still holds the 40-unit bonus given to the last
                                // hitter. An unbiased player 200 away gives a wait of 30, the same
                                // player as last hitter gives 70, and distances over 230 give a
                                // negative wait, so the boss decides again on the next frame.
                                iNextHardUpdate = (int)(230 - fDist);
                            }
                            else
                            {
                                //we can see the player
                                if (fDistPlay <= 80 && iCounterAtLastHammer < iCounter - (600 - lxPlayers.Count * 100))
                                {
                                    ushort uiAnimIndex;
                                    // The value 5 means no direction fits; it falls through to the
                                    // default case and starts a jump cycle instead.
                                    byte byDir = 5;
                                    // Vertical strike: the target within 30 units horizontally and
                                    // under 43 away. A smaller Y than the boss means north (0);
                                    // otherwise south (2).
                                    if (Utility.IsWithinRange(xPlayerLockedOnto.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.X - 30, xOwner.xTransform.v2Pos.X + 30) && fDistPlay < 43)
                                    {
                                        if (xPlayerLockedOnto.xTransform.v2Pos.Y < xOwner.xTransform.v2Pos.Y)
                                        {
                                            byDir = 0;
                                        }
                                        else
                                        {
                                            byDir = 2;
                                        }
                                    }
                                    else if (Utility.IsWithinRange(xPlayerLockedOnto.xTransform.v2Pos.Y, xOwner.xTransform.v2Pos.Y - 20, xOwner.xTransform.v2Pos.Y + 20) && MathHelper.Distance(xPlayerLockedOnto.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.X) > 40)
                                    {
                                        if (xPlayerLockedOnto.xTransform.v2Pos.X < xOwner.xTransform.v2Pos.X)
                                        {
                                            byDir = 3;
                                        }
                                        else
                                        {
                                            byDir = 1;
                                        }
                                    }
                                    switch (byDir)
                                    {
                                        case 1: //east
                                        case 3: //west
                                            {
                                                //we're to the side of the dude.
                                                if (byDir == 1)
                                                {
                                                    // Attack animations by direction: east 5, west 7,
                                                    // south 6, north 4.
                                                    uiAnimIndex = 5;
                                                }
                                                else
                                                {
                                                    uiAnimIndex = 7;
                                                }
                                                Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, uiAnimIndex);
                                                // The state stays 3 after a hammer, so 120 frames
                                                // later the boss runs this landing decision again
                                                // instead of jumping.
                                                iNextHardUpdate = 120;
                                                iCounterAtLastHammer = iCounter;
                                                break;
                                            }
                                        case 0: //north
                                        case 2: //south
                                            {
                                                //so he strikes at the required point
                                                if (byDir == 2)
                                                {
                                                    uiAnimIndex = 6;
                                                }
                                                else
                                                {
                                                    uiAnimIndex = 4;
                                                }
                                                Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, uiAnimIndex);
                                                iNextHardUpdate = 120;
                                                iCounterAtLastHammer = iCounter;
                                                break;
                                            }
                                        default:
                                            {
                                                // No strike line fits, so the boss goes back to
                                                // state 0 and jumps toward the target.
                                                iMeriGoRoundLogic = 0;
                                                iNextHardUpdate = 10;
                                                break;
                                            }
                                    }
                                }
                                else
                                {
                                    // The target is within 180 units but out of hammer reach or
                                    // still on cooldown, so the boss hops again.
                                    iMeriGoRoundLogic = 0;
                                    iNextHardUpdate = 10;
                                }
                            }
                        }
                        else
                        {
                            // Every player is dead; the boss keeps cycling hops in place, since a
                            // null lock gives a zero jump direction.
                            iMeriGoRoundLogic = 0;
                            iNextHardUpdate = 10;
                        }
                    }
                }
                else if (iMeriGoRoundLogic == 4)
                {
                }
                else if (iMeriGoRoundLogic == 5)
                {
                    // Super jump timeline: frames 1 to 55 wind up on the ground, frame 56 launches
                    // at speed 3, the speed then shrinks by 10% per frame to about 29 units of
                    // height, frame 90 reverses to −1.5, and the fall grows 10% per frame until
                    // the ground is reached roughly twelve frames later.
                    iTimeSinceJump++;
                    if (iTimeSinceJump == 56)
                    {
                        fCurrentVerticalSpeed = 3;
                        // Flying colliders stay set for the whole time in the air and are switched
                        // back on landing.
                        xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.All, CollisionComponent.ColliderProperty.Flying);
                    }
                    else if (iTimeSinceJump == 90)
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
                    xOwner.xRenderComponent.v2OffsetRenderPos.Y += -fCurrentVerticalSpeed;
                    // A positive offset means the sprite has passed the ground; it is clamped to 0
                    // and the landing runs once, because the state leaves 5 here.
                    if (xOwner.xRenderComponent.v2OffsetRenderPos.Y > 0)
                    {
                        xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.All, CollisionComponent.ColliderProperty.NonFlying);
                        xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;
                        Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 14);
                        iMeriGoRoundLogic = 0;
                        iNextHardUpdate = 90;
                        Program.GetTheGame().xCamera.SetShake(50);
                        LandSlimeEffect();

                        // Five balls go to random points whose coordinates each range from 300 to
                        // 499 (Next(200) returns 0 to 199), plus one aimed at each player's
                        // position, so three players get eight balls.
                        int iNumberOfProjectiles = 5;
                        for (int i = 0; i < iNumberOfProjectiles; i++)
                        {
                            CreatePrisonSlimeBall(new Vector2(300 + (Program.GetTheGame().randomInLogic.Next(200)), 300 + (Program.GetTheGame().randomInLogic.Next(200))));
                        }

                        foreach (PlayerView xView in Program.GetTheGame().dixPlayers.Values)
                        {
                            CreatePrisonSlimeBall(xView.xEntity.xTransform.v2Pos);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Spawns the projectile at the boss and aims it at v2Pos. On the server, its id, speed and
        /// travel direction are sent so that clients create a matching object.
        /// </summary>
        public void CreatePrisonSlimeBall(Vector2 v2Pos)
        {
            PapaSlimePrisonRain xPSPR = (PapaSlimePrisonRain)Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.PapaSlimeGoesRain, xOwner.xTransform.v2Pos);
            xPSPR.SetTarget(v2Pos);

            Game1 xGame = Program.GetTheGame();
            {
                if (xGame.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    xGame._DynamicEnvironment_SendOnNetworkEvent(xPSPR.iID, false, xPSPR.fSpeed, xPSPR.v2TravelDir.X, xPSPR.v2TravelDir.Y);
                }
            }
        }


        /// <summary>
        /// Draws a normal hop; both the server and the client call it once per frame in state 2.
        /// With 40 frames, the boss rises about 32 units over the first 16 frames, hangs until
        /// frame 22, then falls at a rate growing 20% per frame, and reaches the ground near frame
        /// 41 when the landing below runs.
        /// </summary>
        public void MoveInJump()
        {
            if (iTimeSinceJump < 16)
            {
                // The factor is applied before the offset changes, so the first frame rises by
                // 2.85 rather than 3.
                fCurrentVerticalSpeed *= 0.95f;
            }
            if (iTimeSinceJump == 16)
            {
                fCurrentVerticalSpeed = 0;
            }
            // The fall starts 18 frames before the end of the jump, and the landing attack
            // animation starts at 8 frames before the end.
            if (iTimeSinceJump == iFramesInTheAir - 18)
            {
                fCurrentVerticalSpeed = -0.2f;
            }
            else if (iTimeSinceJump > iFramesInTheAir - 18)
            {
                fCurrentVerticalSpeed *= 1.2f;
                if (iTimeSinceJump == iFramesInTheAir - 8)
                {
                    // Clients only switch the animation, while the server or a single player
                    // enters it as an attack, so the attack part runs on one side only.
                    if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                    {
                        xOwner.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    else
                    {
                        Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 3);
                    }
                }
            }

            xOwner.xRenderComponent.v2OffsetRenderPos.Y += -fCurrentVerticalSpeed;
            
            // The landing runs once, because it moves the state to 3 and the state 2 handler stops
            // calling this method. The hazard explosion is spawned only off the client, while
            // shake and particles show everywhere.
            if (iTimeSinceJump > iFramesInTheAir)
            {
                v2RandMoveDir = Vector2.Zero;
                iMeriGoRoundLogic = 3;
                iNextHardUpdate = 60;
                xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.All, CollisionComponent.ColliderProperty.NonFlying);
                Program.GetTheGame().xCamera.SetShake(40);
                LandSlimeEffect();

                if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.SlimeExplosionLateDangerous, xOwner.xTransform.v2Pos);
                }
            }
            // Holds the sprite at ground level if the fall overshoots before the landing frame.
            // The speed is zeroed so that it stays there.
            if (iTimeSinceJump > 20 && xOwner.xRenderComponent.v2OffsetRenderPos.Y > 0)
            {
                fCurrentVerticalSpeed = 0;
                xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;
            }

            // Incremented last, so the first call sees 0 and the timing checks above count from
            // the jump's start.
            iTimeSinceJump++;
        }


        /// <summary>
        /// Starts a hop; the server reaches it from the state 1 decision and clients reach it
        /// through instruction 0. Only the server re-sends the arguments, so a client applying the
        /// instruction does not echo it.
        /// </summary>
        public void SetJumpArc(Vector2 v2Dir, float fVerticalSpeedFactor, int iFramesInAir)
        {
            v2RandMoveDir = v2Dir;
            this.fVerticalSpeedFactor = fVerticalSpeedFactor;
            iFramesInTheAir = iFramesInAir;
            iMeriGoRoundLogic = 2;
            iNextHardUpdate = iFramesInAir;
            iTimeSinceJump = 0;
            // Matches the first frame that MoveInJump expects: a speed of 3, shrunk by 5% per
            // frame.
            fCurrentVerticalSpeed = 3;
            xOwner.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.All, CollisionComponent.ColliderProperty.Flying);

            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendClientInstruction(0, v2Dir.X, v2Dir.Y, fVerticalSpeedFactor, iFramesInAir);
            }
        }

        /// <summary>
        /// Starts the spin on the server and, through instruction 1, on clients. A countdown of
        /// 10000 keeps decisions locked until UpdateSpinAnimation ends the spin. Animation sync is
        /// turned off, so each side plays its own spin animation.
        /// </summary>
        public void BeginSpin()
        {
            iMeriGoRoundLogic = 4;
            iSpinCounter = 0;
            iNextHardUpdate = 10000;
            xOwner.xRenderComponent.SwitchAnimation(8, Animation.CancelOptions.RestartIfPlaying);
            xOwner.xBaseStats.fMovementSpeed = 0;
            xOwner.bSyncAnimationWithServer = false;

            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendClientInstruction(1);
            }
        }

        /// <summary>
        /// Advances a 400-frame spin once animation 9 is active. Frames 1 to 59 speed up the
        /// animation with no movement, 60 to 280 move at a speed that ramps and is capped, 281 to
        /// 399 slow down, and from 400 the spin waits for a suitable animation frame to exit.
        /// </summary>
        public void UpdateSpinAnimation()
        {
            if (xOwner.xRenderComponent.iActiveAnimation == 9)
            {
                float fDesSpeed = 2;
                int iTotalFrames = 400;

                iSpinCounter++;
                // Between frames 61 and 339, off the client, the hit list is cleared every 30
                // frames so a player can be hit again, and on the other multiples of 10 (70, 80,
                // 100, 110 and so on) an explosion is dropped at the boss.
                if (iSpinCounter > 60 && iSpinCounter < iTotalFrames - 60 && Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    if (iSpinCounter % 30 == 0)
                    {
                        ((SlimeBoss)xOwner).xSpinnerAttackPhase.lxHitEntities.Clear();
                    }
                    else if (iSpinCounter % 10 == 0)
                    {
                        Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.SlimeExplosionLateDefensive, xOwner.xTransform.v2Pos);
                    }
                }

                if (iSpinCounter < 60)
                {
                    xOwner.xBaseStats.fMovementSpeed = 0;
                    // Ramps the animation speed linearly: 0.5 at the start, 1.5 at frame 30, and
                    // nearly 2.5 by frame 59.
                    xOwner.xRenderComponent.fAnimationTimeWarp = (iSpinCounter / 60f) * fDesSpeed + 0.5f;
                    // The damaging attack phase is registered halfway through the wind-up and
                    // stays active until frame 380.
                    if (iSpinCounter == 30)
                    {
                        if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            ((SlimeBoss)xOwner).xSpinnerAttackPhase.RegisterCurrent();
                            ((SlimeBoss)xOwner).xSpinnerAttackPhase.lxHitEntities.Clear();
                        }
                    }
                }
                else if (iSpinCounter > iTotalFrames - 120)
                {
                    if (iSpinCounter == iTotalFrames - 20)
                    {
                        ((SlimeBoss)xOwner).xSpinnerAttackPhase.UnregisterCurrent();
                    }
                    if (iSpinCounter < iTotalFrames)
                    {
                        // Mirrors the ramp-up: at frame 340 the time warp is 1.5 and the movement
                        // speed 1.0, falling to 0.5 and 0 at frame 400.
                        xOwner.xRenderComponent.fAnimationTimeWarp = ((iTotalFrames - iSpinCounter) / 120f) * fDesSpeed + 0.5f;
                        // A recent spin hit keeps the lower of the two speeds; the hit counter
                        // does not decay in this phase.
                        if (iHitWithSpin > 0 && fDesSpeed - (iHitWithSpin / 120f) * (fDesSpeed - 0.2f) < ((iTotalFrames - iSpinCounter) / 120f) * 2.0f)
                        {
                            xOwner.xBaseStats.fMovementSpeed = fDesSpeed - (iHitWithSpin / 120f) * (fDesSpeed - 0.2f);
                        }
                        else
                        {
                            xOwner.xBaseStats.fMovementSpeed = ((iTotalFrames - iSpinCounter) / 120f) * 2.0f;
                        }
                    }
                    else
                    {
                        xOwner.xRenderComponent.fAnimationTimeWarp = 0.5f;
                        //We can only force the boss out of this spin when we have a frame with 2 active. Sort of depends on the animation.
                        if (xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame == 2)
                        {
                            iMeriGoRoundLogic = 0;
                            iNextHardUpdate = 120;
                            xOwner.xRenderComponent.SwitchAnimation(10, Animation.CancelOptions.IgnoreIfPlaying);
                            // Always leaves the movement speed at 2, whatever it was before
                            // BeginSpin zeroed it.
                            xOwner.xBaseStats.fMovementSpeed = fDesSpeed;
                            xOwner.bSyncAnimationWithServer = true;
                            v2RandMoveDir = Vector2.Zero;
                            iHitWithSpin = 0;
                        }
                    }
                }
                else
                {
                    // From frame 60 to 159 the speed ramps as (frame − 30)/130 × 2, from about
                    // 0.46 up to 1.98, unless the hit cap is lower.
                    if (iSpinCounter < 160 && (iSpinCounter - 30) / 130f * 2.0f < fDesSpeed - (iHitWithSpin / 120f) * (fDesSpeed - 0.2f))
                    {
                        xOwner.xBaseStats.fMovementSpeed = ((iSpinCounter - 30) / 130f) * 2.0f;
                    }
                    else
                    {
                        // Cap = 2 − (iHitWithSpin/120) × 1.8. Right after a hit it is 0.2, and 60
                        // frames later it is 1.1; it climbs back to 2 as the counter decays.
                        xOwner.xBaseStats.fMovementSpeed = fDesSpeed - (iHitWithSpin / 120f) * (fDesSpeed - 0.2f);
                        if (iHitWithSpin > 0)
                        {
                            iHitWithSpin--;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Remembers the attacker for the target bias; attacks owned by anything other than a
        /// PlayerEntity set it to null. The server mirrors the particle burst to clients with
        /// instruction 4.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);
            // Clearing this on non-player hits means the 40-unit preference only follows the
            // latest hit, whoever made it.
            xLastHitBy = xAtPhase.xOwner as PlayerEntity;

            Vector2 v2Mid = xAtColData.v2PointOfImpact;
            AddHitEffect(v2Mid);
            
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendClientInstruction(4, v2Mid.X, v2Mid.Y);
            }
        }

        /// <summary>
        /// Any hit the boss lands while spinning slows the spin through iHitWithSpin; clients get
        /// the same reset through instruction 2.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            base.OnAttackHit(xAtColData, xBaseStats);
            if (iMeriGoRoundLogic == 4)
            {
                iHitWithSpin = 120;
                SendClientInstruction(2);
            }
        }


        public override void OnMovementCollision(CollisionData xCollisionData)
        {
            base.OnMovementCollision(xCollisionData);
        }

        /// <summary>
        /// Dispatches on the first value of the animation event: 0 starts a summon, 1 a landing
        /// burst, 2 a hammer burst, and 3 and 4 turn the ultimate guard on and off.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                //summon slimes is up

                Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(xOwner.xTransform.v2Pos + new Vector2(2, -70), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PapaSlimeSpawnBall, new Vector2(0, -10), 100));

                // Only the server or a single player starts the rain, so clients show the summon
                // effect but never spawn slimes themselves.
                if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    iSlimeRainInc = 1;
                }
                
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                //when we land
                LandSlimeEffect();
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2)
            {
                // The second event value picks one of HammeSlimeEffect's four layouts; any other
                // value shows nothing.
                HammeSlimeEffect((byte)xIns.xEvent.afAlterableValues[1]);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 3)
            {
                xOwner.xBaseStats.bUltimateGuard = true;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 4)
            {
                xOwner.xBaseStats.bUltimateGuard = false;
            }
        }


        /// <summary>
        /// Instruction ids match the SendClientInstruction calls in this class: 0 jump with
        /// direction, factor and frames, 1 spin, 2 spin hit, 3 super jump, 4 hit effect at a point.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                SetJumpArc(new Vector2(afParams[0], afParams[1]), afParams[2], (int)afParams[3]);
                // Only the super-jump recovery in OnClientUpdate sets this flag back to false.
                bRunClientUpdate = true;
            }
            else if (byInstructionID == 1)
            {
                BeginSpin();
                bRunClientUpdate = true;
            }
            else if (byInstructionID == 2)
            {
                // A spin hit that arrives when the client is not in state 4 is ignored.
                if (iMeriGoRoundLogic == 4)
                {
                    iHitWithSpin = 120;
                }
            }
            else if (byInstructionID == 3)
            {
                // Mirrors the server's super jump start, but also stops animation sync so the
                // client can play the jump animation itself.
                bRunClientUpdate = true;
                //super jump
                iMeriGoRoundLogic = 5;
                iTimeSinceJump = 0;
                fCurrentVerticalSpeed = 0;
                xOwner.xRenderComponent.SwitchAnimation(12, Animation.CancelOptions.IgnoreIfPlaying);
                xOwner.bSyncAnimationWithServer = false;
            }
            else if (byInstructionID == 4)
            {
                Vector2 v2Mid = new Vector2 (afParams[0], afParams[1]);
                AddHitEffect(v2Mid);
            }
        }

        /// <summary>
        /// Replays motion only: no decisions, no drift movement and no projectile spawning happen
        /// here.
        /// </summary>
        public override void OnClientUpdate()
        {
            if (bActive == false) return;
            
            // Unlike OnUpdate, no animation switch is made on the client's first frame.
            if (bInited == false)
            {
                bInited = true;
                bInCombat = true;

                ((Boss)xOwner).EnterBattle();
            }

            if (iMeriGoRoundLogic == 2)
            {
                MoveInJump();
            }
            else if (iMeriGoRoundLogic == 4)
            {
                UpdateSpinAnimation();
            }
            else if (iMeriGoRoundLogic == 5)
            {
                // Same height timeline as the server's super jump, so both sides land on the same
                // frame when they start together.
                iTimeSinceJump++;
                if (iTimeSinceJump == 56)
                {
                    fCurrentVerticalSpeed = 3;
                    xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.All, CollisionComponent.ColliderProperty.Flying);
                }
                else if (iTimeSinceJump == 90)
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
                xOwner.xRenderComponent.v2OffsetRenderPos.Y += -fCurrentVerticalSpeed;
                if (xOwner.xRenderComponent.v2OffsetRenderPos.Y > 0)
                {
                    xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.All, CollisionComponent.ColliderProperty.NonFlying);
                    xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;
                    // On landing, the client plays animation 14 directly and enters state -1,
                    // instead of returning to state 0 as the server does.
                    xOwner.xRenderComponent.SwitchAnimation(14, Animation.CancelOptions.IgnoreIfPlaying);
                    iMeriGoRoundLogic = -1;
                    Program.GetTheGame().xCamera.SetShake(50);
                    LandSlimeEffect();
                    iTimeSinceJump = 0;
                }
            }
            else if (iMeriGoRoundLogic == -1)
            {
                // Thirty frames after landing, client updates stop and animation sync resumes; the
                // state stays -1 until the next instruction.
                iTimeSinceJump++;
                if (iTimeSinceJump >= 30)
                {
                    bRunClientUpdate = false;
                    xOwner.bSyncAnimationWithServer = true;
                }
            }
        }

        /// <summary>
        /// Sprays 18 slime particles from points around the boss's base, each moving away from a
        /// shared middle point. It draws from randomInVisual, not from the randomInLogic source
        /// used for spawn placement.
        /// </summary>
        public void LandSlimeEffect()
        {
            Random knark = Program.GetTheGame().randomInVisual;
            //no server needed.
            Vector2 v2Of = -new Vector2(52, 80);
            Vector2 v2TrulyFinalMiddle = new Vector2(52, 75);

            // Each point becomes a position of boss + v2Of + point. (11, 78) sits at offset (−41,
            // −2) and moves along (−41, 3) from the middle (52, 75), so leftward.
            _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(11, 78));
            _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(20, 82));
            _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(33, 83));
            // The same point is listed twice, which spawns two particles there.
            _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(33, 83));
            _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(40, 84));
            _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(49, 84));
            _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(58, 85));
            _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(64, 85));
            _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(72, 83));
            _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(77, 83));
            _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(85, 81));
            _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(90, 79));
            _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(96, 77));
            _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(91, 71));
            _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(80, 67));
            _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(13, 70));
            _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(18, 68));
            _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(24, 68));
        
        }

        /// <summary>
        /// Picks a particle layout by strike direction 0 to 3 and, off the client, places a hammer
        /// hazard at boss + v2Of + v2TrulyFinalMiddle. That gives offsets of (0, −4) north, (65, 4)
        /// east, (1, 18) south and (−61, 4) west.
        /// </summary>
        private void HammeSlimeEffect(byte byDir)
        {
            //Random variations
            Random knark = Program.GetTheGame().randomInVisual;
            // North makes no particles, only the hazard.
            if (byDir == 0)
            {
                Vector2 v2Of = -new Vector2(48, 87);

                Vector2 v2TrulyFinalMiddle = new Vector2(48, 83);

                
                if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.SlimeHammerRegular, xOwner.xTransform.v2Pos + v2Of + v2TrulyFinalMiddle);
                }
            }
            else if (byDir == 1)
            {
                Vector2 v2Of = -new Vector2(85, 105);
                Vector2 v2TrulyFinalMiddle = new Vector2(150, 109);

                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(131, 109));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(135, 109));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(138, 110));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(141, 110));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(142, 111));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(144, 111));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(146, 111));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(148, 113));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(152, 112));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(156, 111));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(160, 110));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(163, 110));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(165, 109));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(165, 107));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(162, 106));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(134, 106));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(132, 107));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(130, 108));
                if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.SlimeHammerRegular, xOwner.xTransform.v2Pos + v2Of + v2TrulyFinalMiddle);
                }
            }
            else if (byDir == 2)
            {
                Vector2 v2Of = -new Vector2(49, 102);
                Vector2 v2TrulyFinalMiddle = new Vector2(50, 120);

                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(29, 120));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(28, 118));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(29, 117));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(31, 121));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(35, 121));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(38, 121));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(42, 121));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(47, 121));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(51, 121));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(55, 121));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(59, 121));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(63, 121));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(67, 121));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(70, 119));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(66, 116));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(33, 116));
                if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.SlimeHammerRegular, xOwner.xTransform.v2Pos + v2Of + v2TrulyFinalMiddle);
                }
            }
            else if (byDir == 3)
            {
                Vector2 v2Of = -new Vector2(86, 105);
                Vector2 v2TrulyFinalMiddle = new Vector2(25, 109);

                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(7, 109));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(9, 110));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(12, 110));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(15, 110));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(18, 111));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(21, 111));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(24, 112));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(27, 113));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(30, 113));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(34, 112));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(37, 111));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(41, 110));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(42, 109));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(8, 108));
                _LolSlimeEffe(knark, v2Of, v2TrulyFinalMiddle, new Vector2(7, 109));
                if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.SlimeHammerRegular, xOwner.xTransform.v2Pos + v2Of + v2TrulyFinalMiddle);
                }
            }
        }

        /// <summary>
        /// Spawns one particle at boss + v2Of + v2Mod moving away from v2TruMid at speed 1 to 2.
        /// Every listed point differs from its middle point, which keeps the normalized direction
        /// defined. One random value sets both the integer argument (35 to 59) and the animation
        /// time warp (0.7 to 1.3).
        /// </summary>
        void _LolSlimeEffe(Random knark, Vector2 v2Of, Vector2 v2TruMid, Vector2 v2Mod)
        {
            Vector2 v2Oak = v2Of + v2Mod;
            Vector2 v2Blarg = Vector2.Normalize((v2Mod - v2TruMid));
            float fActe = (float)knark.NextDouble();
            SortedAnimated xEffect = Program.GetTheGame()._EffectMaster_AddEffect(
                    new _Effect_MovingAnimated(xOwner.xTransform.v2Pos + v2Oak,
                    SortedAnimated.SortedAnimatedEffects._HitEffect_SlimeParticle,
                    v2Blarg * (1 + (float)knark.NextDouble()), 35 + (int)(25 * fActe), 25, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
            // Adds the boss's virtual height so the particles are drawn at the boss's height.
            xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
            ((AnimatedRenderComponent)xEffect.xRenderComponent).fAnimationTimeWarp = 0.7f + fActe * 0.6f;
        }


        /// <summary>
        /// Death goes through Kill instead of the base handling.
        /// </summary>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            Kill();
        }

        /// <summary>
        /// Scales HP by 0.25 + 0.75 × players: one player keeps 1.0×, two get 1.75× and four get
        /// 3.25×. iHP is then refilled from iMaxHP, not from the value just written.
        /// </summary>
        public override void ScaleForMultiplayer(int iNumberOfPlayers)
        {
            xOwner.xBaseStats.iBaseMaxHP = (int)(xOwner.xBaseStats.iMaxHP * (0.25f + 0.75f * iNumberOfPlayers));
            xOwner.xBaseStats.iHP = xOwner.xBaseStats.iMaxHP;
        }

        /// <summary>
        /// A game over during a spin jumps the counter to the exit phase, so the spin ends at its
        /// next suitable animation frame.
        /// </summary>
        public override void OnPlayerGameover()
        {
            if (iMeriGoRoundLogic == 4 && iSpinCounter < 400)
            {
                iSpinCounter = 400;
            }
        }

        /// <summary>
        /// Raises the draw height of the boss, every player and each summon-cloud spell by 1000. It
        /// also moves two named entities onto the boss and 40 units above it, so both must exist in
        /// denxNamedEntities.
        /// </summary>
        public void Kill()
        {
            xOwner.xRenderComponent.fVirtualHeight += 1000;
            foreach (PlayerView xView in Program.GetTheGame().dixPlayers.Values)
            {
                xView.xEntity.xRenderComponent.fVirtualHeight += 1000;
            }
            foreach (ISpellInstance xIns in Program.GetTheGame().xEntityMaster.dixActiveSpellInstances.Values)
            {
                if (xIns.enType == SpellCodex.SpellTypes._Magic_Wind_SummonCloud)
                {
                    xIns.xRenderComponent.fVirtualHeight += 1000;
                }
            }
            Program.GetTheGame().xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign03].xTransform.v2Pos = xOwner.xTransform.v2Pos;
            Program.GetTheGame().xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign04].xTransform.v2Pos = xOwner.xTransform.v2Pos + new Vector2(0, -40);

            // Swapping the movement collider for a ghost collider and disabling the combat group
            // stops blocking and hits, and clearing bActive halts both update paths.
            Program.GetTheGame().xCollisionMaster.UnregisterMovementCollider(xOwner.xCollisionComponent.xMovementCollider);
            Program.GetTheGame().xCollisionMaster.RegisterGhostCollider(xOwner.xCollisionComponent.xMovementCollider);
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            bActive = false;
            xOwner.xAttackPhase.CancelPhase();

            xOwner.xRenderComponent.SwitchAnimation(15, Animation.CancelOptions.RestartIfPlaying);
        }

        
        /// <summary>
        /// Bursts six particles at the impact point, unless effects are off.
        /// </summary>
        public void AddHitEffect(Vector2 v2MidPoint)
        {
            if (!Program.GetTheGame().bEffectsOn) return;
            Random knark = Program.GetTheGame().randomInVisual;

            Vector2 v2SlimeBlood = v2MidPoint;

            for (int i = 0; i < 6; i++)
            {
                // Directions come from the square from −1 to 1 and are then normalized; the exact
                // zero case is replaced by (1, 0) so Normalize has something to work on.
                Vector2 v2Dir = new Vector2(-1 + (float)knark.NextDouble() * 2, -1 + (float)knark.NextDouble() * 2);
                if (v2Dir == Vector2.Zero)
                {
                    v2Dir = new Vector2(1, 0);
                }
                v2Dir.Normalize();
                float fActe = (float)knark.NextDouble();
                // The speed factor ranges from 0.5 to 2.5 and uses a separate randomInVisual draw
                // from the one in fActe.
                SortedAnimated xEffect = Program.GetTheGame()._EffectMaster_AddEffect(
                    new _Effect_MovingAnimated(new Vector2(v2SlimeBlood.X, v2SlimeBlood.Y),
                    SortedAnimated.SortedAnimatedEffects._HitEffect_SlimeParticle,
                    v2Dir * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2), 35 + (int)(25 * fActe), 25, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
                xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                ((AnimatedRenderComponent)xEffect.xRenderComponent).fAnimationTimeWarp = 0.7f + fActe * 0.6f;
            }
        }
    }
}
