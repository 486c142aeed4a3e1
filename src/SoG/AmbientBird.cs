/*
 * Drives a decorative bird through a per-frame state machine with three phases: idling on its
 * perch, fleeing when a player comes within 75 units, and, if allowed, waiting off level and
 * gliding back to where it started. Update picks the phase by checking bWaitingToReturn first,
 * then bFlyingIn, then iFlownAway. iHardUpdate serves as the frame counter for whichever phase is
 * running. SetFlyIn starts a glide and FlyAway starts a flight; each resets or advances the
 * counters that Update reads on the next frame. The bird also moves its render component between
 * render lists as it lands and as it climbs.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class AmbientBird : DynamicEnvironment
    {
        /// <summary>
        /// Flight heading. When a player scares the bird, X is set to ±1 pointing away from that
        /// player and Y is set negative, then the vector is normalized. Its X sign also picks the
        /// take-off animation.
        /// </summary>
        public Vector2 v2TravelDirection = new Vector2(1, 0);
        /// <summary>
        /// Zero while the bird is perched. FlyAway sets it to 1 and Update adds one per frame after
        /// that, so it is also the flight's frame count that drives speed and animation timing.
        /// </summary>
        public int iFlownAway = 0;
        /// <summary>
        /// Frame counter shared by three phases: the idle check interval, fly-in progress and the
        /// return delay. Each phase resets it when that phase starts or ends.
        /// </summary>
        int iHardUpdate = 0;

        bool bFlyingIn = false;
        Vector2 v2LandingPos;
        Vector2 v2FlyInFrom;
        float fFlyInTime;
        /// <summary>
        /// Home spot used when returning. It is captured on the first Update while it is still
        /// Vector2.Zero.
        /// </summary>
        Vector2 v2StartPos = Vector2.Zero;

        /// <summary>
        /// bDontFlyAway skips the scare check entirely. bReturnAfterFlyAway makes leaving the level
        /// bounds start a wait-and-return instead of destroying the bird.
        /// </summary>
        public bool bDontFlyAway = false;
        public bool bReturnAfterFlyAway = false;
        public bool bWaitingToReturn = false;
        float fFlyInFromDistance = 300;

        /// <summary>
        /// Starts a glide from v2ComeFrom to v2LandingPos that lasts fFlyInTime frames. Update
        /// interpolates the position and lowers the drawn height each frame until iHardUpdate
        /// reaches that duration.
        /// </summary>
        public void SetFlyIn(Vector2 v2LandingPos, Vector2 v2ComeFrom, float fFlyInTime = 120)
        {
            bFlyingIn = true;
            this.v2LandingPos = v2LandingPos;
            v2FlyInFrom = v2ComeFrom;
            this.fFlyInTime = fFlyInTime;
            // Progress is computed as iHardUpdate / fFlyInTime, so the counter must start at zero
            // here.
            iHardUpdate = 0;
            Vector2 v2Dir = Utility.Normalize(v2LandingPos - v2ComeFrom);
            xTransform.v2Pos = v2ComeFrom;
            xRenderComponent.v2OffsetRenderPos.Y -= 160;

            // A target straight above or below (X of 0) counts as rightward.
            if (v2Dir.X >= 0)
            {
                xRenderComponent.SwitchAnimation(6, Animation.CancelOptions.RestartIfPlaying);
            }
            else
            {
                xRenderComponent.SwitchAnimation(7, Animation.CancelOptions.RestartIfPlaying);
            }
        }

        /// <summary>
        /// Raising iFlownAway above 0 is what switches Update into the flight branch. The heading
        /// must already be set, because its X sign picks the animation.
        /// </summary>
        public void FlyAway()
        {
            bFlyingIn = false;
            iFlownAway++;
            if (v2TravelDirection.X >= 0)
            {
                xRenderComponent.SwitchAnimation(4, Animation.CancelOptions.RestartIfPlaying);
            }
            else
            {
                xRenderComponent.SwitchAnimation(5, Animation.CancelOptions.RestartIfPlaying);
            }
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
        }

        public override void Update()
        {
            if (v2StartPos == Vector2.Zero)
            {
                v2StartPos = xTransform.v2Pos;
            }

            Game1 game = Program.GetTheGame();

            iHardUpdate++;
            // While waiting, any player within 150 units of the home spot blocks the return.
            // iHardUpdate was already advanced above, so the 300-frame delay keeps counting on
            // those frames too.
            if (bWaitingToReturn)
            {
                
                foreach (PlayerView p in game.dixPlayers.Values)
                {
                    if (Vector2.Distance(v2StartPos, p.xEntity.xTransform.v2Pos) <= 150)
                    {
                        return;
                    }
                }

                if (iHardUpdate > 300)
                {
                    // The glide takes half the truncated distance, in frames. For example, 401.7
                    // units truncates to 401, and 401 / 2f gives 200.5 frames.
                    SetFlyIn(v2StartPos, xTransform.v2Pos, (int)Vector2.Distance(v2StartPos, xTransform.v2Pos) / 2f);
                    bWaitingToReturn = false;
                }
            }
            else
            {



                if (bFlyingIn)
                {
                    // Runs from 0 to 1 across the glide; with fFlyInTime of 120 it is 0.5 at frame
                    // 60.
                    float fFlyTime = iHardUpdate / fFlyInTime;
                    float fAlpha = 1;
                    // Fades the bird in over the first 10 frames; for example, alpha is 0.3 at
                    // frame 3.
                    if (iHardUpdate < 10)
                    {
                        fAlpha = iHardUpdate / 10f;
                    }

                    xRenderComponent.fAlpha = fAlpha;

                    xTransform.v2Pos = Vector2.Lerp(v2FlyInFrom, v2LandingPos, fFlyTime);

                    // The drawn offset shrinks linearly from -160 at the start to 0 on landing.
                    xRenderComponent.v2OffsetRenderPos.Y = (1 - fFlyTime) * -160;

                    // These checks test exact equality against the truncated duration. With 120,
                    // the bird re-enters the sorted render list at frame 100 and starts its
                    // landing animation at 116. With 200.5, they fire at frames 180 and 196, and
                    // the glide finishes at frame 201.
                    if (iHardUpdate == (int)fFlyInTime - 20)
                    {
                        Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(xRenderComponent);
                        Program.GetTheGame().xRenderMaster.RegisterSortedRenderComponent(xRenderComponent);
                    }
                    if (iHardUpdate == (int)fFlyInTime - 4)
                    {
                        xRenderComponent.fVirtualHeight = 0;
                        if (xRenderComponent.GetCurrentAnimation().byAnimationDirection == 1)
                        {
                            xRenderComponent.SwitchAnimation(8, Animation.CancelOptions.IgnoreIfPlaying);
                        }
                        else
                        {
                            xRenderComponent.SwitchAnimation(9, Animation.CancelOptions.IgnoreIfPlaying);
                        }
                    }

                    // Resetting the counter hands the bird to the perched branch, which waits 10
                    // frames before its first scare check.
                    if (iHardUpdate >= fFlyInTime)
                    {
                        iHardUpdate = 0;
                        bFlyingIn = false;
                        xRenderComponent.fVirtualHeight = 0;
                    }
                }
                else
                {
                    if (iFlownAway == 0)
                    {
                        // Perched logic runs only once every 10 frames.
                        if (iHardUpdate >= 10)
                        {
                            iHardUpdate = 0;

                            float fScareDistance = 75f;

                            // Next(20) yields 0 to 19, so 4 of the 20 values (20%) trigger the
                            // idle animation for the current facing.
                            if (game.randomInVisual.Next(20) <= 3)
                            {
                                if (xRenderComponent.GetCurrentAnimation().byAnimationDirection == 1)
                                {
                                    xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                                }
                                else
                                {
                                    xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                                }
                            }

                            if (!bDontFlyAway)
                            {
                                // The first player found within range decides the heading, and the
                                // loop stops after a single FlyAway.
                                foreach (PlayerView p in game.dixPlayers.Values)
                                {
                                    if (Vector2.Distance(xTransform.v2Pos, p.xEntity.xTransform.v2Pos) <= fScareDistance)
                                    {
                                        if (xTransform.v2Pos.X < p.xEntity.xTransform.v2Pos.X)
                                        {
                                            v2TravelDirection.X = -1;
                                        }
                                        else
                                        {
                                            v2TravelDirection.X = 1;
                                        }
                                        // Y is always negative. A bird above the player gets -1.6
                                        // to -0.6; otherwise it gets -0.8 to -0.3. Normalizing
                                        // then follows.
                                        if (xTransform.v2Pos.Y < p.xEntity.xTransform.v2Pos.Y)
                                        {
                                            v2TravelDirection.Y = -0.6f - (float)game.randomInVisual.NextDouble();
                                        }
                                        else
                                        {
                                            v2TravelDirection.Y = -0.3f - ((float)game.randomInVisual.NextDouble() * 0.5f);
                                        }

                                        v2TravelDirection.Normalize();

                                        FlyAway();
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        iFlownAway++;

                        float fFlySpeed = 2.5f;

                        // Below frame 35, speed ramps linearly toward 2.5; the first flight frame
                        // has n = 2, giving about 0.14. Speed holds at 2.5 through frame 40. After
                        // that it is 1.5 + n/40 (2.525 at frame 41, 3.5 at 80), and the animation
                        // time warp rises with it (1.6 at frame 80).
                        if (iFlownAway < 35)
                        {
                            fFlySpeed = ((float)iFlownAway / 35) * 2.5f;
                        }
                        else if (iFlownAway > 40)
                        {
                            fFlySpeed = 1.5f + ((float)iFlownAway / 40) * 1f;

                            xRenderComponent.GetCurrentAnimation().fInnateTimeWarp = 0.8f + ((float)iFlownAway / 40) * 0.4f;

                        }
                        // At frame 60 the bird is moved to the render list filled by
                        // RegisterAboveSorted.
                        if (iFlownAway == 60)
                        {
                            Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(xRenderComponent);
                            Program.GetTheGame().xRenderMaster.RegisterAboveSorted(xRenderComponent);
                        }

                        // The bird only moves while the current animation reports
                        // bIsMoveCancellable, so take-off frames hold it in place.
                        if (xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
                        {
                            xTransform.v2Pos += v2TravelDirection * fFlySpeed;
                            // Heading Y is negative, so this raises the virtual height while the
                            // bird moves up-screen.
                            xRenderComponent.fVirtualHeight -= v2TravelDirection.Y * fFlySpeed;
                            xTransform.v2ServerPos = xTransform.v2Pos; //doens't really matter since they move predictably and are visual-only
                        }

                        // Uses the level bounds grown by 20 on every side, so the bird counts as
                        // gone only a little past the edge.
                        Rectangle recBounds = new Rectangle(game.xLevelMaster.xCurrentLevel.recCurrentBounds.X - 20,
                                                            game.xLevelMaster.xCurrentLevel.recCurrentBounds.Y - 20,
                                                            game.xLevelMaster.xCurrentLevel.recCurrentBounds.Width + 40,
                                                            game.xLevelMaster.xCurrentLevel.recCurrentBounds.Height + 40);

                        if (!recBounds.Contains(new Point((int)(xTransform.v2Pos.X), (int)(xTransform.v2Pos.Y))))
                        {
                            if (!bReturnAfterFlyAway)
                            {
                                bToBeDestroyed = true;
                            }
                            else
                            {
                                // Resets both counters so the next Update enters the waiting
                                // branch with a fresh 300-frame delay.
                                bWaitingToReturn = true;
                                iHardUpdate = 0;
                                iFlownAway = 0;
                            }
                        }
                    }
                }
            }
        }
    }
}
