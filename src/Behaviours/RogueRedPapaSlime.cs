/*
 * Runs a jumping slime boss fight as a frame-by-frame state machine kept in iMeriGoRoundLogic:
 * warn, jump in an arc toward a target, land, then choose slime spawning, a multiplayer mega leap,
 * a hammer strike, another round of jumps or a spin. OnUpdate makes the decisions and passes key
 * moments to clients through numbered SendClientInstruction calls. InstructionsFromServer replays
 * those instructions, and OnClientUpdate advances the same jump, spin and leap motion locally.
 * Animation events arrive in OnAnimationCallback and set shared fields such as iSlimeRainInc and
 * bSlowSlimeSpawned, which the update loop reads on later frames. Spawn points for gameplay
 * objects come from the logic random source, while particle values come from the visual one.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Behaviours
{
    /// <summary>
    /// Holds one Enemy given to the constructor; the owner is also cast to Boss and SlimeBoss
    /// before calling their members, so those calls expect it to be both.
    /// </summary>
    public class RogueRedPapaSlime : EnemyBehaviour
    {
        /// <summary>
        /// Animation ids of the big slimes (same as RedPapaSlime's).
        /// </summary>
        public static class Slime
        {
            /// <summary>
            /// Values are cast to UInt16 for SwitchAnimation. Hammer attacks compute their id as
            /// BigSlimeHammerUp plus a direction from 0 to 3, so ids 4 to 7 are used even though
            /// only 4 is named here.
            /// </summary>
            public enum AnimationType : ushort
            {
                Idle = 0,
                BigSlimeJumpWarning = 1,
                BigSlimeJumpGo = 2,
                BigSlimeBeforeSlam = 3,
                BigSlimeHammerUp = 4,
                BigSlimeButtSlam = 8,
                BigSlimeSpin = 9,
                BigSlimeSpinSpin = 10,
                BossJumpShowOff = 11,
                BossMegaLeap = 12,
                BossIdle = 14,
                BossDead = 15
            }
        }

        /// <summary>
        /// Frames of OnUpdate since activation; the iCounterAtLast fields keep snapshots of it, so
        /// each cooldown is measured as a difference from this count.
        /// </summary>
        int iCounter;
        int iNextHardUpdate; // If countdown reaches 0, change behaviour
        /// <summary>
        /// Also 4 while spinning, 5 during the mega leap, and -1 on clients for the short wait
        /// after a mega leap landing.
        /// </summary>
        int iMeriGoRoundLogic; // 0 = Run Choice, 1 = Spawn Jump Shadow, 2 = Jump In Arc, 3 = Decide When To Next Attack
        int iSubMeri; // indicates how many cycles we should not enter an attack
        bool bInited; // Boss stuff. Client and Server set this to true

        /// <summary>
        /// Gates the decision block in OnUpdate; set once, together with bInited.
        /// </summary>
        bool bInCombat;


        /// <summary>
        /// Applied each frame, scaled by fMovementSpeed; cleared on jump landing and when a spin
        /// finishes.
        /// </summary>
        Vector2 v2RandMoveDir = Vector2.Zero; // Vector that is used to move the boss when jumping/walking randomly
        Vector2 v2TargetPos = Vector2.Zero;


        /// <summary>
        /// Stored by SetJumpArc and forwarded to clients with instruction 0.
        /// </summary>
        float fVerticalSpeedFactor = 1.0f;
        /// <summary>
        /// Per-frame change of the render offset: positive values raise the sprite (offset Y
        /// decreases) and negative values bring it down.
        /// </summary>
        float fCurrentVerticalSpeed = 1.0f;

        /// <summary>
        /// Frames elapsed in the current jump or mega leap; MoveInJump and the leap code choose
        /// their phases by this value.
        /// </summary>
        int iTimeSinceJump;
        /// <summary>
        /// Length of the current jump arc; landing happens once iTimeSinceJump exceeds it.
        /// </summary>
        int iFramesInTheAir;

        /// <summary>
        /// Spin frame count, advanced only while the BigSlimeSpin animation is active; 400 marks
        /// the end of the spin.
        /// </summary>
        int iSpinCounter;
        /// <summary>
        /// HP fraction below which the next spin starts; lowered by 0.25 per spin, so spins trigger
        /// below 75%, 50% and 25% HP.
        /// </summary>
        float fNextSpin = 0.75f;


        /// <summary>
        /// Player whose attack last hit the boss, or null when the hitter is not a PlayerEntity;
        /// target selection treats this player as 40 units closer.
        /// </summary>
        PlayerEntity xLastHitBy;

        /// <summary>
        /// Slow-down timer set to 120 when the spin hits something, then lowered by one per frame
        /// during the middle phase of the spin.
        /// </summary>
        int iHitWithSpin;

        /// <summary>
        /// iCounter values at the last hammer, slime spawn and mega leap, used as cooldown anchors.
        /// </summary>
        int iCounterAtLastHammer;
        public int iCounterAtLastSlimeSpawn;
        public int iCounterAtLastSuperjump;
        /// <summary>
        /// Prisons dropped by slime rain so far; its remainder modulo the player count picks the
        /// next player to target, rotating through them.
        /// </summary>
        int iNumberOfSlimesSpawned;

        public int iCurrentAction;

        /// <summary>
        /// Slime rain frame counter: 0 means off. Animation event 0 sets it to 1 off the client; it
        /// then counts up and resets at 120.
        /// </summary>
        public int iSlimeRainInc;
        /// <summary>
        /// Set by animation event 5 after the SlimyControl object spawns; it lets state 3 leave its
        /// wait.
        /// </summary>
        public bool bSlowSlimeSpawned;
        

        public RogueRedPapaSlime(Enemy xEnemy)
        {
            // The behaviour does nothing until bActive becomes true; both update methods return at
            // once while it is false.
            xOwner = xEnemy;
            bActive = false;
        }

        #region Overrides

        public override void OnUpdate()
        {
            if (bActive == false)
            {
                return;
            }

            if (bInited == false)
            {
                // Runs on the first active frame only: starts combat, resets to the idle animation
                // and calls EnterBattle on the owner cast as Boss.
                this.bInited = true;
                this.bInCombat = true;

                this.xOwner.xRenderComponent.SwitchAnimation((UInt16)Slime.AnimationType.Idle, Animation.CancelOptions.RestartIfPlaying);

                (xOwner as Boss).EnterBattle();
            }

            // Both counters tick on every active frame, before any state logic, so a countdown of
            // N lets the decision block run again N frames later.
            iCounter++;
            iNextHardUpdate--;
            

            // Drift from jumps and spins. During a jump the direction is at most unit length, so
            // the boss moves at most fMovementSpeed units per frame.
            if (v2RandMoveDir != Vector2.Zero)
            {
                xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
            }

            
            // The counter is checked before it is incremented, so prisons drop at counter values
            // 60, 80 and 100, three per rain. On reaching 120 the counter resets to 0 and the rain
            // stops.
            if (iSlimeRainInc > 0)
            {
                if (iSlimeRainInc > 40 && iSlimeRainInc % 20 == 0)
                {
                    Random rndInLogic = Program.GetTheGame().randomInLogic;

                    List<PlayerEntity> lxPlayerEntity = new List<PlayerEntity>();
                    foreach (PlayerView pv in Program.GetTheGame().dixPlayers.Values)
                    {
                        lxPlayerEntity.Add(pv.xEntity);
                    }

                    // Round robin: with three players and iNumberOfSlimesSpawned at 4, index 4 % 3
                    // = 1 is targeted.
                    PlayerEntity xTargeted = lxPlayerEntity[iNumberOfSlimesSpawned % lxPlayerEntity.Count];
                    Vector2 v2Position = xTargeted.xTransform.v2Pos;

                    // Up to ten tries at a random offset of -30 to 29 on each axis. The first spot
                    // whose 15-unit circle is clear of static collision is used; if none is, the
                    // prison lands on the player's own position.
                    for (int i = 0; i < 10; i++)
                    {
                        Vector2 v2Re = v2Position + new Vector2(rndInLogic.Next(60) - 30, rndInLogic.Next(60) - 30);

                        if (Program.GetTheGame()._CollisionMaster_CheckVsStatic(v2Re, 15.00f, 1) == false)
                        {
                            v2Position = v2Re;
                            break;
                        }
                    }

                    Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.PapaSlimePrison, v2Position);


                    // Instruction 5 makes clients add the same prison at the same spot.
                    SendClientInstruction(5, v2Position.X, v2Position.Y);
                    iNumberOfSlimesSpawned++;
                }

                iSlimeRainInc++;

                if (iSlimeRainInc == 120)
                {
                    iSlimeRainInc = 0;
                }
            }


            // State 2 advances the jump every frame whatever the countdown says; state 4 steers
            // and advances the spin.
            if (iMeriGoRoundLogic == 2)
            {
                MoveInJump();
            }
            else if (iMeriGoRoundLogic == 4)
            {
                // Retargets every 20 spin frames. Because iSpinCounter stays at 0 until the
                // BigSlimeSpin animation plays, the boss retargets every frame before then.
                if (iSpinCounter % 20 == 0)
                {
                    List<PlayerEntity> lxPlayerEntity = new List<PlayerEntity>();
                    foreach (PlayerView pv in Program.GetTheGame().dixPlayers.Values)
                    {
                        lxPlayerEntity.Add(pv.xEntity);
                    }

                    // Picks the nearest living player, with the last hitter's distance reduced by
                    // 40: a last hitter at 70 units beats another player at 50.
                    float fMinDist = 100000000.0f;
                    PlayerEntity xTargetedEntity = null;

                    int iCloser = 0;

                    for (int i = 0; i < lxPlayerEntity.Count; i++)
                    {
                        if (lxPlayerEntity[i].Owner.xViewStats.bIsDead)
                        {
                            continue;
                        }

                        float fDistance = Vector2.Distance(lxPlayerEntity[i].xTransform.v2Pos, xOwner.xTransform.v2Pos);

                        if (fDistance < 30.0f)
                        {
                            iCloser++;
                        }

                        if (xLastHitBy == lxPlayerEntity[i])
                        {
                            fDistance -= 40.0f;
                        }

                        if (fDistance < fMinDist)
                        {
                            xTargetedEntity = lxPlayerEntity[i];
                            fMinDist = fDistance;
                        }
                    }

                    xPlayerLockedOnto = xTargetedEntity;

                }

                if (xPlayerLockedOnto != null)
                {
                    // Blends one part target direction with four parts previous direction, so the
                    // boss turns gradually: old (1,0) and target (0,1) give (0.8,0.2). The result
                    // is not renormalised.
                    Vector2 v2RobRandMoveDir = Vector2.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos);

                    v2RobRandMoveDir = (v2RobRandMoveDir + v2RandMoveDir * 4) / 5;

                    v2RandMoveDir = v2RobRandMoveDir;
                }

                UpdateSpinAnimation();
            }
            

            // The decision block needs combat, an expired countdown and a move-cancellable current
            // animation, so an attack animation that is still playing delays it.
            if (bInCombat == true && iNextHardUpdate <= 0 && xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable == true)
            {
                if (iMeriGoRoundLogic == 0)
                {
                    // Shows the jump warning for 30 frames and uses up one of the iSubMeri jumps.
                    iMeriGoRoundLogic = 1; // Setting Target
                    iNextHardUpdate = 30;
                    iSubMeri--;

                    xOwner.xRenderComponent.SwitchAnimation((UInt16)Slime.AnimationType.BigSlimeJumpWarning, Animation.CancelOptions.RestartIfPlaying);
                }
                else if (iMeriGoRoundLogic == 1)
                {
                    // Jumps toward the locked target over 40 frames; with no target the direction
                    // stays zero and the boss jumps in place.
                    Vector2 v2VerticalSpeedFactor = Vector2.Zero;
                    int iFramesInAir = 40;

                    if (xPlayerLockedOnto != null)
                    {
                        v2VerticalSpeedFactor = Vector2.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos);
                        float fTargetToBossDist = Vector2.Distance(xPlayerLockedOnto.xTransform.v2Pos, xOwner.xTransform.v2Pos);


                        // Closer than 80 units the drift shrinks in proportion: a target at 40
                        // units halves the direction's length, so the boss drifts half as far per
                        // frame.
                        if (fTargetToBossDist < 80.0f)
                        {
                            v2VerticalSpeedFactor *= fTargetToBossDist / 80.0f;
                        }
                    }

                    SetJumpArc(v2VerticalSpeedFactor, 1.0f, iFramesInAir);

                }
                else if (iMeriGoRoundLogic == 3)
                {
                    // While jumps remain, state 3 returns every frame without acting until
                    // bSlowSlimeSpawned is set, then goes back to state 0 and clears the flag.
                    if (iSubMeri > 0)
                    {

                        if (bSlowSlimeSpawned == true)
                        {
                            iMeriGoRoundLogic = 0;
                            iNextHardUpdate = 0;

                            bSlowSlimeSpawned = false;
                        }

                        return;
                    }

                    // Only one spin starts per check. If HP falls from 80% to 40% at once, a spin
                    // starts at the 0.75 threshold, and the 0.5 threshold starts another the next
                    // time state 3 is reached.
                    if (xOwner.xBaseStats.iHP / (float)xOwner.xBaseStats.iMaxHP < fNextSpin)
                    {
                        fNextSpin -= 0.25f;

                        this.BeginSpin();
                        return;
                    }

                    // Default delay before the next decision, used when none of the branches below
                    // returns.
                    iNextHardUpdate = 10;


                    // Same nearest-living-player choice as in the spin, including the 40-unit
                    // reduction for the last hitter.
                    List<PlayerEntity> lxPlayerEntity = new List<PlayerEntity>();
                    foreach (PlayerView pv in Program.GetTheGame().dixPlayers.Values)
                    {
                        lxPlayerEntity.Add(pv.xEntity);
                    }


                    float fMinDist = 100000000.0f;
                    PlayerEntity xTargetedEntity = null;

                    int iCloser = 0;

                    for (int i = 0; i < lxPlayerEntity.Count; i++)
                    {
                        if (lxPlayerEntity[i].Owner.xViewStats.bIsDead)
                        {
                            continue;
                        }

                        float fDistance = Vector2.Distance(lxPlayerEntity[i].xTransform.v2Pos, xOwner.xTransform.v2Pos);

                        if (fDistance < 30.0f)
                        {
                            iCloser++;
                        }

                        if (xLastHitBy == lxPlayerEntity[i])
                        {
                            fDistance -= 40.0f;
                        }

                        if (fDistance < fMinDist)
                        {
                            xTargetedEntity = lxPlayerEntity[i];
                            fMinDist = fDistance;
                        }
                    }

                    xPlayerLockedOnto = xTargetedEntity;

                    if (xPlayerLockedOnto != null)
                    {
                        float fTargetDist = Vector2.Distance(xPlayerLockedOnto.xTransform.v2Pos, xOwner.xTransform.v2Pos);


                        // Rearranged, frames since the last spawn must exceed the player-count
                        // cooldown minus the target's distance: with one player and the target at
                        // 100 units, more than 500 frames. This branch only sets the animation and
                        // a 100-frame wait, and restarts the cooldown.
                        if (iCounterAtLastSlimeSpawn - fTargetDist < iCounter - (700 - lxPlayerEntity.Count * 100)) // 600 frames for single player, down to 200 for 5 players
                        {
                            iCounterAtLastSlimeSpawn = iCounter;

                            xOwner.xRenderComponent.SwitchAnimation((UInt16)Slime.AnimationType.BossJumpShowOff, Animation.CancelOptions.IgnoreIfPlaying);
                            iNextHardUpdate = 100;
                            return;
                        }
                        else if (lxPlayerEntity.Count >= 2 && iCounterAtLastSuperjump - fTargetDist < iCounter - (800 - lxPlayerEntity.Count * 30))
                        {
                            // The mega leap needs at least two players and a cooldown of 800 minus
                            // 30 per player, again shortened by target distance: two players with
                            // the target at 140 need more than 600 frames. State 5 then runs the
                            // leap, and instruction 3 starts it on clients.
                            xOwner.xRenderComponent.SwitchAnimation((UInt16)Slime.AnimationType.BossMegaLeap, Animation.CancelOptions.RestartIfPlaying);
                            iMeriGoRoundLogic = 5;
                            iTimeSinceJump = 0;

                            fCurrentVerticalSpeed = 0;

                            iCounterAtLastSuperjump = iCounter;

                            SendClientInstruction(3);

                            return;
                        }
                        else if (fTargetDist > 180.0f)
                        {
                            // A far target sends the boss back to jumping with five jumps queued.
                            // The wait is 230 minus the adjusted distance, so a target at 200
                            // gives 30 frames, and one beyond 230 gives a wait that has already
                            // run out.
                            iMeriGoRoundLogic = 0;
                            iSubMeri = 5;
                            iNextHardUpdate = (int)(230.0f - fMinDist);
                            return;
                        }
                        else
                        {
                            Vector2 v2DirToPlayer = Vector2.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos);

                            // The hammer needs the target within 80 units and a cooldown of 600
                            // minus 100 per unit of the difficulty modifier.
                            if (fTargetDist <= 80.0f && iCounterAtLastHammer < iCounter - (600 - Program.GetTheGame()._Enemy_GetDifficultyModifier() *100))
                            {
                                // we have to determine where to hit based on player position
                                // 0 = up, 1 = right, 2 = down, 3 = left
                                int iAttackType = 5;

                                // Above or below: the target is horizontally within 30 units and
                                // closer than 43; a smaller Y means up (0), otherwise down (2). To
                                // the side: vertically within 20 units and more than 40 units away
                                // horizontally; left is 3, right is 1. Anything else leaves 5.
                                if (Utility.IsWithinRange(xPlayerLockedOnto.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.X - 30, xOwner.xTransform.v2Pos.X + 30) == true && fTargetDist < 43.0f)
                                {
                                    if (xPlayerLockedOnto.xTransform.v2Pos.Y < xOwner.xTransform.v2Pos.Y)
                                    {
                                        iAttackType = 0;
                                    }
                                    else
                                    {
                                        iAttackType = 2;
                                    }
                                }
                                else if (Utility.IsWithinRange(xPlayerLockedOnto.xTransform.v2Pos.Y, xOwner.xTransform.v2Pos.Y - 20, xOwner.xTransform.v2Pos.Y + 20) == true && MathHelper.Distance(xPlayerLockedOnto.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.X) > 40)
                                {
                                    if (xPlayerLockedOnto.xTransform.v2Pos.X < xOwner.xTransform.v2Pos.X)
                                    {
                                        iAttackType = 3;
                                    }
                                    else
                                    {
                                        iAttackType = 1;
                                    }
                                }

                                bool bAttacked = false;

                                // Only a direction from 0 to 3 leads to an attack; 5 falls to
                                // default, and the boss goes on to the reset below.
                                switch (iAttackType)
                                {
                                    case 1:
                                    case 3:
                                        bAttacked = true;
                                        break;

                                    case 0:
                                    case 2:
                                    {
                                        if (fTargetDist <= 43.0f)
                                        {
                                            bAttacked = true;
                                        }

                                        break;
                                    }
                                    default:
                                        break;
                                }


                                if (bAttacked)
                                {
                                    // The attack animation id is BigSlimeHammerUp plus the
                                    // direction, for example 4 + 3 = 7 for a target on the left;
                                    // 120 frames pass before the next decision.
                                    Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, (ushort)((int)Slime.AnimationType.BigSlimeHammerUp + iAttackType));

                                    iNextHardUpdate = 120;
                                    iCounterAtLastHammer = iCounter;

                                    return;
                                }
                            }
                        }
                        
                    }

                   
                    // Reached when there is no target or no attack fires: back to jumping with
                    // three jumps, or five when the base difficulty is above 0.
                    iMeriGoRoundLogic = 0;
                    iNextHardUpdate = 10;
                    iSubMeri = 3;

                    bSlowSlimeSpawned = false;

                    if (GameSessionData.iBaseDifficulty > 0)
                    {
                        iSubMeri = 5;
                    }
                }
                else if (iMeriGoRoundLogic == 4)
                {
                    // spin
                }
                else if (iMeriGoRoundLogic == 5)
                {
                    // Server mega leap: frames 1 to 55 wind up at speed 0. Frame 56 lifts off at
                    // speed 3 with flying collision, and speed decays by 0.9 per frame until frame
                    // 89. From frame 90 it falls at -1.5, growing by 1.1 per frame. From an offset
                    // of 0 this rises about 29 units and lands about 12 frames after the fall
                    // begins.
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


                    // Landing happens once the offset passes below ground (Y > 0): it clamps the
                    // offset to 0, restores ground collision, slams, shakes the camera and
                    // scatters prison balls.
                    if (xOwner.xRenderComponent.v2OffsetRenderPos.Y > 0)
                    {
                        xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.All,
                                                                 CollisionComponent.ColliderProperty.NonFlying);

                        xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;

                        Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, (ushort)(Slime.AnimationType.BigSlimeButtSlam));

                        iMeriGoRoundLogic = 0;

                        iSubMeri = 3;
                        iNextHardUpdate = 40;


                        Program.GetTheGame().xCamera.SetShake(50);

                        this.LandSlimeEffect();


                        // Sends five balls to random points inside the current room bounds, using
                        // the logic random source, then one aimed at each player.
                        int iCounter = 5;
                        for (int i = 0; i < iCounter; i++)
                        {
                            CreatePrisonSlimeBall(
                                new Vector2(Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.recBounds.Left
                                            + Program.GetTheGame().randomInLogic.Next(Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.recBounds.Width),
                                            Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.recBounds.Top
                                            + Program.GetTheGame().randomInLogic.Next(Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.recBounds.Height)));
                        }

                        foreach(PlayerView pv in Program.GetTheGame().dixPlayers.Values)
                        {
                            CreatePrisonSlimeBall(pv.xEntity.xTransform.v2Pos);
                        }
                    }
                }
            }
        }

        #endregion Overrides

        /// <summary>
        /// The ball spawns at the boss and is aimed at v2Pos, with the spawned object cast to
        /// PapaSlimePrisonRain. Only the server relays instruction 6, so when a client calls this
        /// from that instruction it does not send it again.
        /// </summary>
        public void CreatePrisonSlimeBall(Vector2 v2Pos)
        {
            PapaSlimePrisonRain xSlime = Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.PapaSlimePrisonExplode, xOwner.xTransform.v2Pos) as PapaSlimePrisonRain;
            xSlime.SetTarget(v2Pos);

            // Create exploding
            Game1 game = Program.GetTheGame();

            if (game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendClientInstruction(6, v2Pos.X, v2Pos.Y);
            }
           
        }

        /// <summary>
        /// Called once per frame in state 2 on both server and client. Rise: speed starts at 3 and
        /// is multiplied by 0.95 before use for 16 frames, lifting about 32 units, then holds at 0.
        /// Fall: from iFramesInTheAir - 18 (22 for a 40-frame jump) speed is -0.2, growing by 1.2
        /// per frame.
        /// </summary>
        public void MoveInJump()
        {
            if (iTimeSinceJump < 16)
            {
                fCurrentVerticalSpeed *= 0.95f;
            }
            else if (iTimeSinceJump == 16)
            {
                fCurrentVerticalSpeed = 0;
            }

            if (iTimeSinceJump == iFramesInTheAir - 18)
            {
                fCurrentVerticalSpeed = -0.2f;

            }
            else if (iTimeSinceJump > iFramesInTheAir - 18)
            {
                fCurrentVerticalSpeed *= 1.2f;

                // Ten frames before the end of the arc (frame 30 of 40): clients only switch the
                // animation, while other roles enter it as an attack.
                if (iTimeSinceJump == iFramesInTheAir - 8)
                {
                    if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                    {
                         xOwner.xRenderComponent.SwitchAnimation((UInt16)Slime.AnimationType.BigSlimeBeforeSlam, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    else
                    {
                        Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, (ushort)(Slime.AnimationType.BigSlimeBeforeSlam));
                    }
                }
            }

            xOwner.xRenderComponent.v2OffsetRenderPos.Y += -fCurrentVerticalSpeed;

            // Lands on the frame after iFramesInTheAir: moves to state 3 with a 60-frame wait, or
            // no wait while jumps remain.
            if (iTimeSinceJump > iFramesInTheAir)
            {
                v2RandMoveDir = Vector2.Zero;
                iMeriGoRoundLogic = 3;
                iNextHardUpdate = 60;

                if (iSubMeri > 0)
                {
                    iNextHardUpdate = 0;
                }

                xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.All, CollisionComponent.ColliderProperty.NonFlying);
                Program.GetTheGame().xCamera.SetShake(40);

                this.LandSlimeEffect();
            }

            // bounce off the ground
            if (iTimeSinceJump > 20 && xOwner.xRenderComponent.v2OffsetRenderPos.Y > 0)
            {
                // After 20 frames, any offset below ground is clamped to 0 and the fall stops.
                fCurrentVerticalSpeed = 0;
                xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;

                
            }

            // Incremented last, so the first call sees 0.
            iTimeSinceJump++;
        }

        /// <summary>
        /// Starts a jump: stores the arc parameters, enters state 2 and sets the countdown to the
        /// air time, so the decision block stays idle during the arc. The server forwards all three
        /// parameters as instruction 0, and clients pass them back into this method.
        /// </summary>
        public void SetJumpArc(Vector2 v2Dir, float fVerticalSpeedFactor, int iFramesInAir)
        {
            this.v2RandMoveDir = v2Dir;
            this.fVerticalSpeedFactor = fVerticalSpeedFactor;
            this.iFramesInTheAir = iFramesInAir;

            this.iMeriGoRoundLogic = 2; // meri logic for jump shadow
            this.iNextHardUpdate = iFramesInAir;
            this.iTimeSinceJump = 0;

            this.fCurrentVerticalSpeed = 3;

            xOwner.xRenderComponent.SwitchAnimation((UInt16)Slime.AnimationType.BigSlimeJumpGo, Animation.CancelOptions.IgnoreIfPlaying);

            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.All, CollisionComponent.ColliderProperty.Flying);

            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendClientInstruction(0, v2Dir.X, v2Dir.Y, fVerticalSpeedFactor, iFramesInAir);
            }
           
        }

        /// <summary>
        /// Enters state 4 with a countdown large enough to keep the decision block out for the
        /// whole spin; UpdateSpinAnimation ends the spin itself. Movement is zeroed and server
        /// animation sync turned off; the server tells clients with instruction 1.
        /// </summary>
        public void BeginSpin()
        {
            // 400 Frames total
            this.iMeriGoRoundLogic = 4;
            this.iSpinCounter = 0;

            this.iNextHardUpdate = 10000;

            xOwner.xRenderComponent.SwitchAnimation((UInt16)Slime.AnimationType.BigSlimeSpinSpin, Animation.CancelOptions.RestartIfPlaying);

            xOwner.xBaseStats.fMovementSpeed = 0;
            xOwner.bSyncAnimationWithServer = false;

            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendClientInstruction(1);
            }
        }

        /// <summary>
        /// Spin timeline over iSpinCounter, 400 frames. Frames 0 to 59 spin up without moving, with
        /// time warp rising from 0.5 toward 2.5 and the attack phase registered at 30. Frames 60 to
        /// 280 ramp up movement; 281 to 399 wind down. From 400 it waits for rendered frame 2 and
        /// then finishes. Runs only while the active animation is BigSlimeSpin.
        /// </summary>
        public void UpdateSpinAnimation()
        {
            if (xOwner.xRenderComponent.iActiveAnimation == (UInt16)Slime.AnimationType.BigSlimeSpin)
            {
                float fSpeed = 2.0f;
                int iSpinTime = 400;

                this.iSpinCounter++;

                // Between frames 61 and 339, non-clients clear the hit list every 30 frames so the
                // spin can hit the same player again, and add a ground splash on the other
                // multiples of 10.
                if (iSpinCounter > 60 && iSpinCounter < iSpinTime - 60)
                {

                    if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        if (iSpinCounter % 30 == 0)
                        {
                            (this.xOwner as SlimeBoss).xSpinnerAttackPhase.lxHitEntities.Clear();
                        }
                        else if (iSpinCounter % 10 == 0)
                        {
                            Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.PapaSlimeGroundSplash, xOwner.xTransform.v2Pos);

                        }
                    }
                   
                }

                if (iSpinCounter < 60)
                {
                    xOwner.xBaseStats.fMovementSpeed = 0;
                    xOwner.xRenderComponent.fAnimationTimeWarp = (iSpinCounter / 60.0f) * fSpeed + 0.5f;

                    // The spinner attack phase is registered once, at frame 30, and only off the
                    // client.
                    if (iSpinCounter == 30 && Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        (this.xOwner as SlimeBoss).xSpinnerAttackPhase.RegisterCurrent();
                        (this.xOwner as SlimeBoss).xSpinnerAttackPhase.lxHitEntities.Clear();
                    }
                }
                else if(iSpinCounter > iSpinTime - 120)
                {
                    // Unregistered at 380, which matches the 30 to 379 window checked in
                    // OnPlayerGameover.
                    if (iSpinCounter == iSpinTime - 20)
                    {
                        (this.xOwner as SlimeBoss).xSpinnerAttackPhase.UnregisterCurrent();

                    }

                    if (iSpinCounter < iSpinTime)
                    {
                        // Wind-down: time warp and speed fall linearly toward 0.5 and 0 as frame
                        // 400 nears; at 340 the speed ramp gives 60/120*2 = 1.0. The speed used is
                        // the lower of this ramp and the hit cap 2 - iHitWithSpin/120*1.8.
                        xOwner.xRenderComponent.fAnimationTimeWarp = ((iSpinTime - iSpinCounter)/ 120.0f) * fSpeed+ 0.5f;

                        if (iHitWithSpin <= 0 || !(2.0f - ((iHitWithSpin / 120.0f) * 1.80f) <  ((iSpinTime - iSpinCounter) / 120.0f) * 2.0f))
                        {
                            xOwner.xBaseStats.fMovementSpeed = ((iSpinTime - iSpinCounter) / 120.0f) * 2.0f;
                        }
                        else
                        {
                            xOwner.xBaseStats.fMovementSpeed = 2.0f - ((iHitWithSpin / 120.0f) * 1.80f);
                        }
                    }
                    else
                    {
                        xOwner.xRenderComponent.fAnimationTimeWarp = 0.5f;

                        // Waits for rendered frame 2, then hands back to state 0 with a 70-frame
                        // wait and three jumps; iSpinCounter keeps rising while it waits.
                        if (xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame == 2)
                        {
                            iMeriGoRoundLogic = 0;

                            iNextHardUpdate = 70;
                            iSubMeri = 3;
                            
                            xOwner.xRenderComponent.SwitchAnimation((UInt16)Slime.AnimationType.BossIdle, Animation.CancelOptions.IgnoreIfPlaying);

                            xOwner.xBaseStats.fMovementSpeed = 2.0f;
                            xOwner.bSyncAnimationWithServer = true;

                            v2RandMoveDir = Vector2.Zero;

                            this.iHitWithSpin = 0;
                        }
                    }
                }
                else
                {
                    // Speed ramps as (counter-30)/130*2, reaching 2.0 at frame 160, unless the hit
                    // cap is lower. At frame 100 the ramp gives about 1.08, while a fresh hit
                    // (120) caps it at 0.2. The early return skips the iHitWithSpin decrement, so
                    // the slow-down wears off only while the cap is the limit.
                    if (iSpinCounter < 160)
                    {
                        if (((iSpinCounter - 30) / 130.0f) * 2.0f < 2.0f - ((iHitWithSpin / 120.0f) * 1.80f))
                        {
                            xOwner.xBaseStats.fMovementSpeed = ((iSpinCounter - 30) / 130.0f) * 2.0f;

                            return;
                        } 
                    }

                    xOwner.xBaseStats.fMovementSpeed = 2.0f - ((iHitWithSpin / 120.0f) * 1.80f);

                    if (iHitWithSpin > 0)
                    {
                        iHitWithSpin--;
                    }
                }
            }
        }

        #region OverridesContinued
        /// <summary>
        /// Records the hitter for targeting and sprays particles at the impact point; the server
        /// relays the point as instruction 4.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);

            this.xLastHitBy = xAtPhase.xOwner as PlayerEntity;

            Vector2 v2Midpoint = xAtColData.v2PointOfImpact;


            AddHitEffect(v2Midpoint);

            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendClientInstruction(4, v2Midpoint.X, v2Midpoint.Y);
            }

        }

        /// <summary>
        /// When the boss's attack lands during a spin, setting iHitWithSpin to 120 caps movement at
        /// 0.2 for the following frames; instruction 2 does the same on clients.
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
        #endregion OverridesContinued


        /// <summary>
        /// Handles animation events by afAlterableValues[0]. 0 shows a rising ball and starts slime
        /// rain off the client; 1 plays the landing splash; 2 plays the hammer splash for direction
        /// afAlterableValues[1]; 3 and 4 turn bUltimateGuard on and off; 5 spawns SlimyControl and
        /// releases the state-3 wait.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                // top middle
                Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(xOwner.xTransform.v2Pos + new Vector2(2, -70), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PapaSlimeSpawnBall_Red, new Vector2(0, -10), 100));


                if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    iSlimeRainInc = 1;
                }

            }
            else if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                LandSlimeEffect(); 
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2)
            {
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
            else if (xIns.xEvent.afAlterableValues[0] == 5)
            {
                Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.SlimyControl, xOwner.xTransform.v2Pos);

                bSlowSlimeSpawned = true;
            }



        }

        /// <summary>
        /// Client side of the numbered instructions: 0 jump, 1 spin, 2 spin-hit slow-down, 3 mega
        /// leap, 4 hit particles, 5 rain prison, 6 prison ball. Instructions 0, 1 and 3 also set
        /// bRunClientUpdate so OnClientUpdate advances the motion locally.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {

            if (byInstructionID == 0)
            {
                SetJumpArc(new Vector2(afParams[0], afParams[1]), afParams[2], (int)afParams[3]);

                this.bRunClientUpdate = true;
            }
            else if (byInstructionID == 1)
            {
                BeginSpin();

                this.bRunClientUpdate = true;
            }
            else if (byInstructionID == 2)
            {
                // Ignored when the client is not spinning.
                if (iMeriGoRoundLogic == 4)
                {
                    iHitWithSpin = 120;
                }
            }
            else if (byInstructionID == 3)
            {
                this.bRunClientUpdate = true;


                iMeriGoRoundLogic = 5;
                iTimeSinceJump = 0;

                fCurrentVerticalSpeed = 0;

                xOwner.xRenderComponent.SwitchAnimation((UInt16)Slime.AnimationType.BossMegaLeap, Animation.CancelOptions.IgnoreIfPlaying);

                // Animation sync stays off until OnClientUpdate finishes the wait after landing.
                xOwner.bSyncAnimationWithServer = false;
            }
            else if (byInstructionID == 4)
            {
                Vector2 v2Midpoint = new Vector2(afParams[0], afParams[1]);
                AddHitEffect(v2Midpoint);
            }
            else if (byInstructionID == 5)
            {
                Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.PapaSlimePrison, new Vector2(afParams[0], afParams[1]));
            }
            else if (byInstructionID == 6)
            {
                CreatePrisonSlimeBall(new Vector2(afParams[0], afParams[1]));
            }
        }

        /// <summary>
        /// Advances the jump, spin and leap motion locally without making any decisions; the leap
        /// uses the same speed schedule as the server.
        /// </summary>
        public override void OnClientUpdate()
        {
            if (bActive == false)
            {
                return;
            }

            if (bInited == false)
            {
                bInited = true;
                bInCombat = true;

                (xOwner as Boss).EnterBattle();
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
                iTimeSinceJump++;

                if (iTimeSinceJump == 56)
                {
                    fCurrentVerticalSpeed = 3;
                    xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.All, 
                        CollisionComponent.ColliderProperty.Flying);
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

                    xOwner.xRenderComponent.SwitchAnimation((UInt16)Slime.AnimationType.BigSlimeButtSlam, Animation.CancelOptions.IgnoreIfPlaying);

                    // Instead of returning to state 0, the client enters -1 and waits 30 frames
                    // before stopping client updates and restoring animation sync.
                    iMeriGoRoundLogic = -1;
                    Program.GetTheGame().xCamera.SetShake(50);


                    this.LandSlimeEffect();

                    this.iTimeSinceJump = 0;
                }
                
            }
            // animation logic behind this
            else if (iMeriGoRoundLogic == -1)
            {
                iTimeSinceJump++;

                if (iTimeSinceJump >= 30)
                {
                    bRunClientUpdate = false;
                    xOwner.bSyncAnimationWithServer = true;
                }
            }

            
        }

        #region SlimeLandSlamEffect
        /// <summary>
        /// Eighteen splash particles at a fixed ring of sprite-space points. All share the same
        /// offset and centre, so each one flies outward from the centre.
        /// </summary>
        public void LandSlimeEffect()
        {
            Random r = Program.GetTheGame().randomInVisual;
            Vector2 v2Par;
            Vector2 v2Mid;

            v2Par = -new Vector2(52, 80);
            v2Mid = new Vector2(52, 75);

            _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(11, 78));
            _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(20, 82));
            _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(33, 83));
            _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(33, 83));
            _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(40, 84));
            _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(49, 84));
            _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(58, 85));
            _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(64, 85));
            _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(72, 83));
            _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(77, 83));
            _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(85, 81));
            _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(90, 79));
            _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(96, 77));
            _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(91, 71));
            _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(80, 67));
            _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(13, 70));
            _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(18, 68));
            _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(24, 68));
        }

        /// <summary>
        /// Hammer splash for direction 0 up, 1 right, 2 down, 3 left. Off the client a
        /// PapaSlimePrisonS is placed at the splash centre, offset (0,-4), (65,4), (1,18) and
        /// (-61,4) from the boss for directions 0 to 3. Direction 0 adds no particles.
        /// </summary>
        void HammeSlimeEffect(byte byDir)
        {
            Random r = Program.GetTheGame().randomInVisual;
            Vector2 v2Par;
            Vector2 v2Mid;

            if (byDir == 0)
            {
                Vector2 v2Prison = -new Vector2(48, 87);
                Vector2 v2Mod = new Vector2(48, 83);

                if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.PapaSlimePrisonS, xOwner.xTransform.v2Pos + v2Prison + v2Mod);
                }
            }
            else if (byDir == 1)
            {
                v2Par = -new Vector2(85, 105);
                v2Mid = new Vector2(150, 109);

                _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(131, 109));
                _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(135, 109));
                _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(138, 110));
                _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(141, 110));
                _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(142, 111));
                _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(144, 111));
                _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(146, 111));
                _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(148, 113));
                _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(152, 112));
                _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(156, 111));
                _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(160, 110));
                _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(163, 110));
                _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(165, 109));
                _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(165, 107));
                _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(162, 106));
                _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(134, 106));
                _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(132, 107));
                _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(130, 108));


                if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.PapaSlimePrisonS, xOwner.xTransform.v2Pos + v2Par + v2Mid);
                }
            }
            else if(byDir == 2)
            {
                Vector2 v2Prison = -new Vector2(49, 102);
                Vector2 v2Mod = new Vector2(50, 120);

                _LolSlimeEffe(r, v2Prison, v2Mod, new Vector2(29, 120));
                _LolSlimeEffe(r, v2Prison, v2Mod, new Vector2(28, 118));
                _LolSlimeEffe(r, v2Prison, v2Mod, new Vector2(29, 117));
                _LolSlimeEffe(r, v2Prison, v2Mod, new Vector2(31, 121));
                _LolSlimeEffe(r, v2Prison, v2Mod, new Vector2(35, 121));
                _LolSlimeEffe(r, v2Prison, v2Mod, new Vector2(38, 121));
                _LolSlimeEffe(r, v2Prison, v2Mod, new Vector2(42, 121));
                _LolSlimeEffe(r, v2Prison, v2Mod, new Vector2(47, 121));
                _LolSlimeEffe(r, v2Prison, v2Mod, new Vector2(51, 121));
                _LolSlimeEffe(r, v2Prison, v2Mod, new Vector2(55, 121));
                _LolSlimeEffe(r, v2Prison, v2Mod, new Vector2(59, 121));
                _LolSlimeEffe(r, v2Prison, v2Mod, new Vector2(63, 121));
                _LolSlimeEffe(r, v2Prison, v2Mod, new Vector2(67, 121));
                _LolSlimeEffe(r, v2Prison, v2Mod, new Vector2(70, 119));
                _LolSlimeEffe(r, v2Prison, v2Mod, new Vector2(66, 116));
                _LolSlimeEffe(r, v2Prison, v2Mod, new Vector2(33, 116));


                if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.PapaSlimePrisonS, xOwner.xTransform.v2Pos + v2Prison + v2Mod);
                }
            }
            else if(byDir == 3)
            {
                v2Par = -new Vector2(86, 105);
                v2Mid = new Vector2(25, 109);

                _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(7, 109));
                _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(9, 110));
                _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(12, 110));
                _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(15, 110));
                _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(18, 111));
                _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(21, 111));
                _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(24, 112));
                _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(27, 113));
                _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(30, 113));
                _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(34, 112));
                _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(37, 111));
                _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(41, 110));
                _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(42, 109));
                _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(8, 108));
                _LolSlimeEffe(r, v2Par, v2Mid, new Vector2(7, 109));


                if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.PapaSlimePrisonS, xOwner.xTransform.v2Pos + v2Par + v2Mid);
                }
            }
        }

        /// <summary>
        /// Spawns one particle at boss position + v2Of + v2Mod, moving in the direction from
        /// v2TruMid to v2Mod at a speed of 1 to 2. For (11,78) in the landing ring the offset is
        /// (-41,-2) and the motion is mostly leftward. One random r sets both the lifetime (35 to
        /// 59) and the time warp (0.7 to 1.3).
        /// </summary>
        void _LolSlimeEffe(Random knark, Vector2 v2Of, Vector2 v2TruMid, Vector2 v2Mod)
        {
            Vector2 v2Par = v2Of + v2Mod;

            Vector2 v2Vel = Vector2.Normalize( v2Mod - v2TruMid);
            float r = (float)knark.NextDouble();

            SortedAnimated _Effect = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(xOwner.xTransform.v2Pos + v2Par,
                    SortedAnimated.SortedAnimatedEffects._HitEffect_RedSlimeParticle, v2Vel * (1 + (float)knark.NextDouble()), 35 + (int)(25.0f * r)
                      , 25, 0.9f));

            _Effect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;

            (_Effect.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + r * 0.6f;
        }
        #endregion SlimeLandSlamEffect

        /// <summary>
        /// Death goes through Kill rather than the base handler, then drops loot if the owner
        /// allows it.
        /// </summary>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            // We kill Papa Slime for good now :(
            Kill();

            if (xOwner.bDropsAnyLoot == true)
            {
                Program.game._Enemy_DropLoot(xOwner);
            }
        }

        /// <summary>
        /// Base max HP = max HP × (0.25 + 0.75 × players): one player keeps 1.0×, two give 1.75×
        /// and four give 3.25×. HP is then set to iMaxHP.
        /// </summary>
        public override void ScaleForMultiplayer(int iNumberOfPlayers)
        {
            xOwner.xBaseStats.iBaseMaxHP = (int)(xOwner.xBaseStats.iMaxHP * (0.25f + 0.75f * iNumberOfPlayers));
            xOwner.xBaseStats.iHP = xOwner.xBaseStats.iMaxHP;
        }

        /// <summary>
        /// If a player game over comes mid-spin, the attack phase is unregistered when it is
        /// registered (frames 30 to 379), and the counter jumps to 400 so the spin's finish runs
        /// next.
        /// </summary>
        public override void OnPlayerGameover()
        {
            if (iMeriGoRoundLogic == 4 && iSpinCounter < 400)
            {
                if (iSpinCounter >= 30 && iSpinCounter < 380)
                    (this.xOwner as SlimeBoss).xSpinnerAttackPhase.UnregisterCurrent();
                iSpinCounter = 400;
            }
        }

        /// <summary>
        /// Adds 1000 to the virtual height of the boss, every player and every wind cloud spell,
        /// and moves the two named NPCs onto the boss and 40 units above it. It then turns the
        /// movement collider into a ghost collider, disables the combat colliders, sets bActive to
        /// false so both update methods return early, cancels the attack and plays the death
        /// animation.
        /// </summary>
        public void Kill()
        {
            xOwner.xRenderComponent.fVirtualHeight += 1000.0f;

            foreach (PlayerView pv in Program.GetTheGame().dixPlayers.Values)
            {
                pv.xEntity.xRenderComponent.fVirtualHeight += 1000.0f;
            }

            foreach (ISpellInstance xInstance in Program.GetTheGame().xEntityMaster.dixActiveSpellInstances.Values)
            {
                if (xInstance.enType == SpellCodex.SpellTypes._Magic_Wind_SummonCloud)
                {
                    xInstance.xRenderComponent.fVirtualHeight += 1000.0f;
                }
            }


            Program.GetTheGame().xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign03].xTransform.v2Pos = xOwner.xTransform.v2Pos;
            Program.GetTheGame().xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign04].xTransform.v2Pos = xOwner.xTransform.v2Pos + new Vector2(0, -40);

            Program.GetTheGame().xCollisionMaster.UnregisterMovementCollider(xOwner.xCollisionComponent.xMovementCollider);
            Program.GetTheGame().xCollisionMaster.RegisterGhostCollider(xOwner.xCollisionComponent.xMovementCollider);

            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);

            bActive = false;
            xOwner.xAttackPhase.CancelPhase();
            xOwner.xRenderComponent.SwitchAnimation((UInt16)Slime.AnimationType.BossDead, Animation.CancelOptions.RestartIfPlaying);
        }


        /// <summary>
        /// Six particles leave v2MidPoint in random directions at speeds from 0.5 to 2.5; nothing
        /// is added when effects are off.
        /// </summary>
        public void AddHitEffect(Vector2 v2MidPoint)
        {
            if (Program.GetTheGame().bEffectsOn == false)
            {
                return;
            }

            Random rand = Program.GetTheGame().randomInVisual;

            for (int i = 0; i < 6; i++)
            {
                Vector2 v2Move = new Vector2((-1.0f + (float)rand.NextDouble() * 2.0f), (-1.0f + (float)rand.NextDouble() * 2.0f));

                // A zero vector cannot be normalised, so it is replaced by (1,0).
                if (v2Move == Vector2.Zero)
                {
                    v2Move = new Vector2(1, 0);
                }

                v2Move.Normalize();

                float r = (float)rand.NextDouble();

                SortedAnimated _Effect = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2MidPoint,
                    SortedAnimated.SortedAnimatedEffects._HitEffect_RedSlimeParticle, v2Move * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2.0f), 35 + (int)(25.0f*r)
                      , 25, 0.9f));

                _Effect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;

                (_Effect.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = (0.7f + r * 0.6f);
            }
        }
    }
}
