/*
 * Per-frame watchers that drive render components and the game camera, mostly by moving one value
 * a step toward a goal on each Update and setting bToBeDestroyed once the goal is reached or a
 * watched component is no longer registered. Some copy alpha, render offset or virtual height from
 * a source component to a target every frame. Others poll animation frames or status-effect
 * durations to trigger shakes, animation restarts, or the end of an effect or glow. The camera
 * watchers share Program.game.xCamera: they write through OverrideViewPort and end the override
 * once they arrive or find the camera stuck. All timing is counted in Update calls, so durations
 * are frame counts and speeds are units per frame.
 */
namespace Watchers
{
    using Microsoft.Xna.Framework;
    using SoG;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Moves rc's render offset out toward v2TargetOffset, holds it while retriggered, then walks
    /// it back to zero and flags itself when it arrives.
    /// </summary>
    public class OffsetRenderComponent : Watcher
    {
        /// <summary>
        /// Together with rc, identifies which incoming watchers count as the same offset in
        /// CheckConflict.
        /// </summary>
        public string sID;
        public RenderComponent rc;
        public Vector2 v2TargetOffset;
        public float fChangeSpeed;

        /// <summary>
        /// Number of Updates since the last start or retrigger after which the offset starts
        /// returning to zero.
        /// </summary>
        public int iStartResetIn = 2;

        /// <summary>
        /// Running total this watcher has added to rc.v2OffsetRenderPos, kept so OnRemove can take
        /// back exactly its own part.
        /// </summary>
        public Vector2 v2ChangeSoFar;

        /// <summary>
        /// Unit vector toward the target; outward steps add it and return steps subtract it.
        /// </summary>
        private Vector2 v2Dir;

        /// <summary>
        /// True while the offset is being walked back toward zero rather than out toward the
        /// target.
        /// </summary>
        public bool bInReset;

        /// <summary>
        /// Updates since the start or the last retrigger; CheckConflict puts it back to 0.
        /// </summary>
        private int iCounter;

        public OffsetRenderComponent(string sID, RenderComponent rc, Vector2 v2Target, float fSpeed)
        {
            this.sID = sID;
            this.rc = rc;
            v2TargetOffset = v2Target;
            fChangeSpeed = fSpeed;
            bCheckConflicts = true;
            // Computed once, so both the outward and the return moves follow this one line from
            // zero to the target.
            v2Dir = SoG.Utility.Normalize(v2TargetOffset);
            bCheckConflicts = true;
        }

        public override void CheckConflict(Watcher xWatcherToAdd)
        {
            // A matching incoming watcher is discarded and this one's counter restarts, so a
            // repeated trigger extends the hold instead of stacking a second offset on the same
            // component.
            if ((xWatcherToAdd is OffsetRenderComponent) && ((xWatcherToAdd as OffsetRenderComponent).rc == rc) && ((xWatcherToAdd as OffsetRenderComponent).sID == sID))
            {
                xWatcherToAdd.bToBeDestroyed = true;
                iCounter = 0;
            }
        }

        public override void OnRemove()
        {
            // Subtracting only v2ChangeSoFar leaves other contributions to the component's offset
            // in place.
            rc.v2OffsetRenderPos -= v2ChangeSoFar;
        }

        /// <summary>
        /// Example with target (4,0), speed 1.5 and iStartResetIn 4: change goes 1.5, 3, then
        /// clamps to 4 on frame 3; on frame 4 reset begins and it goes 2.5, 1.0, then clamps to 0
        /// on frame 6 and is flagged.
        /// </summary>
        public override void Update()
        {
            // Reset state is recomputed on every frame, so a retrigger during the return swings
            // the offset back outward.
            iCounter++;
            if (iCounter >= iStartResetIn)
            {
                bInReset = true;
            }
            else
            {
                bInReset = false;
            }

            // Goal for this frame: the target while holding, zero while resetting.
            Vector2 v2MoveToward = v2TargetOffset;

            if (bInReset)
            {
                v2MoveToward = Vector2.Zero;
            }


            Vector2 v2DirOfTravel = v2Dir;

            if (bInReset)
            {
                v2DirOfTravel = -v2Dir;
            }

            // When the remaining distance is under one step, the step shrinks to that distance so
            // the goal is hit exactly; arriving at zero during reset is what ends this watcher.
            if (v2ChangeSoFar != v2MoveToward)
            {
                float fDistance = Vector2.Distance(v2ChangeSoFar, v2MoveToward);
                float fMoveAmount = fChangeSpeed;
                if (fDistance < fMoveAmount)
                {
                    fMoveAmount = fDistance;
                    v2ChangeSoFar = v2MoveToward;
                    if (bInReset)
                    {
                        bToBeDestroyed = true;
                    }
                }
                else
                {
                    v2ChangeSoFar = v2ChangeSoFar + (v2DirOfTravel * fMoveAmount);
                }

                // The component moves by the same amount v2ChangeSoFar gained or lost, which keeps
                // the two in step for OnRemove.
                rc.v2OffsetRenderPos += (v2DirOfTravel * fMoveAmount);
            }
        }
    }

    /// <summary>
    /// Each frame sets xTarget's alpha from xSource's, rescaled between the two maximums, and stops
    /// once xTarget is no longer registered.
    /// </summary>
    public class MatchAlphaWatcher : Watcher
    {
        public RenderComponent xSource;
        public RenderComponent xTarget;

        public float fSoruceMax = 1f;

        public float fTargetMax = 1f;

        public MatchAlphaWatcher(RenderComponent xSource, RenderComponent xTarget, float fSoruceMax = 1f, float fTargetMax = 1f)
        {
            this.xSource = xSource;
            this.xTarget = xTarget;
            this.fSoruceMax = fSoruceMax;
            this.fTargetMax = fTargetMax;
        }

        public override void Update()
        {
            // Source alpha as a fraction of its maximum, capped at 1; for example 0.25 with
            // fSoruceMax 0.5 gives 0.5, and with fTargetMax 0.8 the target gets 0.4.
            float fAlpha = Math.Min(xSource.fAlpha / fSoruceMax, 1f);
            xTarget.fAlpha = fAlpha * fTargetMax;

            // Checked after the write, so the last frame still assigns alpha before the watcher is
            // flagged.
            if (!xTarget.bRegistered)
            {
                bToBeDestroyed = true;
            }
        }
    }

    /// <summary>
    /// Keeps xTarget's render offset equal to xSource's plus a fixed v2Difference, ending once
    /// xTarget is no longer registered.
    /// </summary>
    public class MatchRenderOffsetWatcher : Watcher
    {
        public RenderComponent xSource;
        public RenderComponent xTarget;
        public Vector2 v2Difference = Vector2.Zero;

        public MatchRenderOffsetWatcher(RenderComponent xSource, RenderComponent xTarget)
        {
            this.xSource = xSource;
            this.xTarget = xTarget;
        }

        public MatchRenderOffsetWatcher(RenderComponent xSource, RenderComponent xTarget, Vector2 v2Difference)
        {
            this.xSource = xSource;
            this.xTarget = xTarget;
            this.v2Difference = v2Difference;
        }

        public override void Update()
        {
            // Assigns rather than adds, so anything else that changed the target's offset this
            // frame is overwritten.
            xTarget.v2OffsetRenderPos = xSource.v2OffsetRenderPos + v2Difference;

            if (!xTarget.bRegistered)
            {
                bToBeDestroyed = true;
            }
        }
    }

    /// <summary>
    /// After an optional delay, moves rc.fVirtualHeight linearly from fStartHeight to fEndHeight
    /// over iDuration Updates, then flags itself.
    /// </summary>
    public class AdjustVirtualHeight : Watcher
    {
        public RenderComponent rc;
        public float fStartHeight;
        public float fEndHeight;
        public int iDelayBeforeChange;
        public int iDuration;
        private int iCounter = 0;

        public AdjustVirtualHeight(RenderComponent rc, int iDuration, float fStartHeight, float fEndHeight, int iDelayBefore = 0)
        {
            this.rc = rc;
            this.iDuration = iDuration;
            this.fStartHeight = fStartHeight;
            this.fEndHeight = fEndHeight;
            this.iDelayBeforeChange = iDelayBefore;
        }

        /// <summary>
        /// With no delay the start height is applied at once; with a delay the height is left
        /// unchanged until the first interpolated step.
        /// </summary>
        public override void OnAdd()
        {
            if (iDelayBeforeChange == 0)
            {
                rc.fVirtualHeight = fStartHeight;
            }
        }

        /// <summary>
        /// Delay frames are used up first and make no change.
        /// </summary>
        public override void Update()
        {
            if (iDelayBeforeChange > 0)
            {
                iDelayBeforeChange--;
                return;
            }

            iCounter++;

            // Fraction of the way to the end height; with iDuration 4 and heights 0 to 8 the
            // height goes 2, 4, 6, 8.
            float fWeightOfEnd = iCounter / ((float)iDuration);

            rc.fVirtualHeight = MathHelper.Lerp(fStartHeight, fEndHeight, fWeightOfEnd);

            // Exact equality: the watcher ends on the Update whose count equals iDuration, when
            // the fraction is 1.
            if (iCounter == iDuration)
            {
                bToBeDestroyed = true;
            }
        }
    }

    /// <summary>
    /// Keeps xTarget's virtual height equal to xSource's plus fDifference, ending once xTarget is
    /// no longer registered.
    /// </summary>
    public class MatchVirtualHeightWatcher : Watcher
    {
        public RenderComponent xSource;
        public RenderComponent xTarget;
        public float fDifference;

        public MatchVirtualHeightWatcher(RenderComponent xSource, RenderComponent xTarget)
        {
            this.xSource = xSource;
            this.xTarget = xTarget;
        }

        public MatchVirtualHeightWatcher(RenderComponent xSource, RenderComponent xTarget, float fDifference)
        {
            this.xSource = xSource;
            this.xTarget = xTarget;
            this.fDifference = fDifference;
        }

        public override void Update()
        {
            xTarget.fVirtualHeight = xSource.fVirtualHeight + fDifference;

            if (!xTarget.bRegistered)
            {
                bToBeDestroyed = true;
            }
        }
    }

    /// <summary>
    /// Shakes xToShake horizontally for 10 frames whenever xARC's current animation reaches one of
    /// the listed frames, optionally only while one animation is active.
    /// </summary>
    public class ShakeRendercomponentAtAnimationFrames : Watcher
    {
        public AnimatedRenderComponent xARC;
        public RenderComponent xToShake;
        /// <summary>
        /// Frame numbers compared against the rendered frame plus one.
        /// </summary>
        public List<int> liFramesToShakeAt;
        private int iShakeCounter = 0;
        public bool bActive = true;
        /// <summary>
        /// Both constructors replace this default with an empty string, so Shake plays a cue only
        /// if the field is assigned after construction.
        /// </summary>
        public string sSoundEffect = "Hit_Punchy";
        /// <summary>
        /// Starts at -1 so the first rendered frame seen always counts as a change.
        /// </summary>
        public int iLastCheck = -1;

        /// <summary>
        /// 65535 means any animation; any other value restricts shaking to that animation id.
        /// </summary>
        private ushort iAllowedAnimation = 65535;

        public ShakeRendercomponentAtAnimationFrames(AnimatedRenderComponent xARC, RenderComponent xToShake, params int[] aiFramesToShake)
        {
            this.xARC = xARC;
            this.xToShake = xToShake;
            liFramesToShakeAt = aiFramesToShake.ToList();
            sSoundEffect = "";
        }

        public ShakeRendercomponentAtAnimationFrames(AnimatedRenderComponent xARC, RenderComponent xToShake, ushort iAllowedAnimation, params int[] aiFramesToShake)
        {
            this.xARC = xARC;
            this.xToShake = xToShake;
            liFramesToShakeAt = aiFramesToShake.ToList();
            sSoundEffect = "";
            this.iAllowedAnimation = iAllowedAnimation;
        }

        /// <summary>
        /// Restarting the counter at 10 also restarts a shake that is still running.
        /// </summary>
        private void Shake()
        {
            iShakeCounter = 10;
            if (sSoundEffect != "")
            {
                Program.game.xSoundSystem.PlayCue(sSoundEffect, xToShake.xTransform);
            }
        }

        /// <summary>
        /// While bActive is false, nothing moves and no frames are tracked.
        /// </summary>
        public override void Update()
        {
            if (!bActive) { return; }

            if (iAllowedAnimation != 65535 && xARC.iActiveAnimation != iAllowedAnimation)
            {
                return;
            }

            // Triggers only when the rendered frame changes, so a frame shown for several Updates
            // shakes once.
            if (iLastCheck != xARC.GetCurrentAnimation().iRenderedFrame)
            {
                iLastCheck = xARC.GetCurrentAnimation().iRenderedFrame;

                // Adds one to the zero-based rendered frame before looking it up in the list.
                if (liFramesToShakeAt.Contains(iLastCheck + 1))
                {
                    Shake();
                }
            }

            if (iShakeCounter > 0)
            {
                iShakeCounter--;


                // Counter 9 to 5 gives amplitude 2 and 4 to 0 gives amplitude 1; the sign flips
                // every two frames, so X runs 2, 2, -2, -2, 2, 1, -1, -1, 1, then 0.
                int iValue = (iShakeCounter / 5) + 1;
                int iDir = 1;
                if ((iShakeCounter / 2) % 2 == 0)
                {
                    iDir = 1;
                }
                else
                {
                    iDir = -1;
                }

                // Sets X outright, so any other horizontal offset on this component is replaced
                // while shaking.
                xToShake.v2OffsetRenderPos.X = iValue * iDir;
                if (iShakeCounter == 0)
                {
                    xToShake.v2OffsetRenderPos.X = 0f;
                }
            }
        }
    }

    /// <summary>
    /// While rcSource plays iSourceAnimation, restarts iAnimationToPlay on rcTarget each time the
    /// source reaches a listed frame; Update never flags this watcher.
    /// </summary>
    public class SyncTwoAnimations : Watcher
    {
        public AnimatedRenderComponent rcSource;
        public AnimatedRenderComponent rcTarget;
        public ushort iSourceAnimation;
        public ushort iAnimationToPlay;
        public List<ushort> liAnimationFramesToTrigger;

        /// <summary>
        /// Starts at 0, so frame 0 triggers only after the source has first shown some other frame.
        /// </summary>
        private int iLastSeenFrame;

        public SyncTwoAnimations(AnimatedRenderComponent rcSource, AnimatedRenderComponent rcTarget, ushort iSourceAnimation, ushort iAnimationToPlay, params ushort[] aiAnimationFramesToTrigger)
        {
            this.rcSource = rcSource;
            this.rcTarget = rcTarget;
            this.iSourceAnimation = iSourceAnimation;
            this.iAnimationToPlay = iAnimationToPlay;
            this.liAnimationFramesToTrigger = aiAnimationFramesToTrigger.ToList();
        }


        /// <summary>
        /// Frames are tracked only while the source plays the watched animation, so returning to it
        /// on the same frame number does not trigger again.
        /// </summary>
        public override void Update()
        {
            if (rcSource.iActiveAnimation != iSourceAnimation)
            {
                return;
            }
            if (iLastSeenFrame == rcSource.GetCurrentAnimation().iRenderedFrame)
            {
                return;
            }

            iLastSeenFrame = rcSource.GetCurrentAnimation().iRenderedFrame;

            // The rendered frame is cast to ushort to match the list's element type.
            if (liAnimationFramesToTrigger.Contains((ushort)iLastSeenFrame))
            {
                rcTarget.SwitchAnimation(iAnimationToPlay, Animation.CancelOptions.RestartIfPlaying);
            }
        }
    }

    /// <summary>
    /// Ends xEffect once xStats no longer holds a duration for enTypeToWatch.
    /// </summary>
    public class EffectAndBaseStatWrapper : Watcher
    {
        public IEffect xEffect;
        public BaseStats xStats;
        public BaseStats.StatusEffectSource enTypeToWatch;

        public EffectAndBaseStatWrapper(IEffect xEffect, BaseStats xStats, BaseStats.StatusEffectSource enTypeToWatch)
        {
            this.xEffect = xEffect;
            this.xStats = xStats;
            this.enTypeToWatch = enTypeToWatch;
        }

        public override void Update()
        {
            // The status is treated as over as soon as its key is missing from the duration table.
            if (!xStats.deniStatusChangeDuration.ContainsKey(enTypeToWatch))
            {
                // Animated effects are switched to animation 1000 and left to end themselves; this
                // watcher then ends, since the effect no longer needs it.
                if (xEffect.xRenderComponent.enType == RenderComponent.ComponentType.AnimatedRenderComponent)
                {
                    ((AnimatedRenderComponent)xEffect.xRenderComponent).SwitchAnimation(1000, Animation.CancelOptions.IgnoreIfPlaying);
                    bToBeDestroyed = true;
                }
                else
                {
                    // Effects that are not animated are flagged directly.
                    xEffect.bToBeDestroyed = true;
                    bToBeDestroyed = true;
                }
            }
        }
    }

    /// <summary>
    /// Turns xGlow off once xStats no longer holds a duration for enTypeToWatch; the watcher does
    /// not flag itself, so this check repeats on every later frame.
    /// </summary>
    public class GlowEndAndBaseStatWrapper : Watcher
    {
        public GlowParameters xGlow;
        public BaseStats xStats;
        public BaseStats.StatusEffectSource enTypeToWatch;

        public GlowEndAndBaseStatWrapper(GlowParameters xGlow, BaseStats xStats, BaseStats.StatusEffectSource enTypeToWatch)
        {
            this.xGlow = xGlow;
            this.xStats = xStats;
            this.enTypeToWatch = enTypeToWatch;
        }

        /// <summary>
        /// Setting bIsActive to false is the only change; the glow object itself is left as it is.
        /// </summary>
        public override void Update()
        {
            if (!xStats.deniStatusChangeDuration.ContainsKey(enTypeToWatch))
            {
                xGlow.bIsActive = false;
            }
        }
    }

    /// <summary>
    /// Slides the camera's overridden viewport from its current center to v2Target at fSpeed per
    /// frame, and gives up if anything else moves the camera meanwhile.
    /// </summary>
    public class MoveCameraToPosition : Watcher
    {
        public Vector2 v2Target;
        public float fSpeed;

        /// <summary>
        /// Last position this watcher handed to OverrideViewPort, compared each frame against what
        /// the camera actually holds.
        /// </summary>
        public Vector2 v2LastCameraPosition;



        public MoveCameraToPosition(Vector2 v2Target, float fSpeed)
        {
            this.v2Target = v2Target;
            this.fSpeed = fSpeed;

            // Current center is the top-left plus half the screen size, passed through
            // Vector2_ToInts and applied at once so Update's first comparison matches.
            v2LastCameraPosition = Utility.Vector2_ToInts(Program.game.xCamera.v2TopLeft + (new Vector2(Program.game.xCamera.iScreenWidth, Program.game.xCamera.iScreenHeight) / 2f));

            Program.game.xCamera.OverrideViewPort(v2LastCameraPosition);
        }

        public override void Update()
        {
            // Reads the override position when overrides are enabled, otherwise the plain
            // viewport.
            Vector2 v2LastSetPos = Program.game.xCamera.v2ViewPort;
            if (CAS.Camera.bEnableViewPortOverride)
            {
                v2LastSetPos = Program.game.xCamera.v2ViewPortOverride;
            }

            // A mismatch means another caller moved the camera, so this watcher stops without
            // touching it further.
            if (v2LastCameraPosition != v2LastSetPos)
            {
                bToBeDestroyed = true;
                return;
            }

            // Example from (0,0) to (10,0) at speed 4: (4,0), (8,0), then the distance of 2 is
            // within one step, so the camera is set to (10,0) and the watcher ends.
            if (Vector2.Distance(v2Target, v2LastCameraPosition) > fSpeed)
            {
                Vector2 v2Dir = Utility.Normalize(v2Target - v2LastCameraPosition);
                v2LastCameraPosition = Utility.Vector2_ToInts(v2LastCameraPosition + (v2Dir * fSpeed));
                Program.game.xCamera.OverrideViewPort(v2LastCameraPosition);
            }
            else
            {
                Program.game.xCamera.OverrideViewPort(v2Target);
                bToBeDestroyed = true;
            }
        }

    }

    /// <summary>
    /// Moves the camera from its current center toward the local player, kept inside the level
    /// bounds, at a rampable speed, then hands control back with EndViewportOverride.
    /// </summary>
    public class MoveCameraToPlayer_UsingPosition : Watcher
    {
        public Vector2 v2Position;
        public float fSpeed;
        private int iCounter;
        public int iFullSpeedAt;
        /// <summary>
        /// Decides which of two watchers of this type survives in CheckConflict; with the default
        /// false, the incoming one wins.
        /// </summary>
        public bool bConflictPriority;

        /// <summary>
        /// Consecutive Updates in which the camera's top-left did not change; six in a row end the
        /// watcher.
        /// </summary>
        public int iStuckFrames;
        public Vector2 v2ActualPosLastFrame = Vector2.Zero;

        /// <summary>
        /// Maps a frame count to a new fSpeed; the replacement lasts for every later frame.
        /// </summary>
        public Dictionary<int, float> difIncreaseSpeedAtFrames = new Dictionary<int, float>();

        public MoveCameraToPlayer_UsingPosition(float fSpeed)
        {
            // Far-off start value compared with the camera's top-left on the first Update.
            v2ActualPosLastFrame = new Vector2(-1000, -1000);
            Vector2 v2PlayerPosition = CAS.LocalPlayer.xEntity.xTransform.v2Pos;

            int iScreenWidth = Program.game.xCamera.iScreenWidth;
            int iScreenHeight = Program.game.xCamera.iScreenHeight;

            Rectangle recCameraTooltip = new Rectangle((int)v2PlayerPosition.X - (iScreenWidth / 2), (int)v2PlayerPosition.Y - (iScreenHeight / 2), iScreenWidth, iScreenHeight);

            Level xLevel = Program.game.xLevelMaster.xCurrentLevel;

            if (recCameraTooltip.Top < xLevel.recCurrentBounds.Top)
            {
                recCameraTooltip.Y = xLevel.recCurrentBounds.Top;
            }
            else if (recCameraTooltip.Bottom > xLevel.recCurrentBounds.Bottom)
            {
                recCameraTooltip.Y = xLevel.recCurrentBounds.Bottom - iScreenHeight;
            }

            if (recCameraTooltip.Left < xLevel.recCurrentBounds.Left)
            {
                recCameraTooltip.X = xLevel.recCurrentBounds.Left;
            }
            else if (recCameraTooltip.Right > xLevel.recCurrentBounds.Right)
            {
                recCameraTooltip.X = xLevel.recCurrentBounds.Right - iScreenWidth;
            }

            // The move starts from the camera's current center rather than from where the player
            // is.
            this.v2Position = Utility.Vector2_ToInts(Program.game.xCamera.v2TopLeft + (new Vector2(Program.game.xCamera.iScreenWidth, Program.game.xCamera.iScreenHeight) / 2f));

            this.fSpeed = fSpeed;

            bCheckConflicts = true;
        }

        /// <summary>
        /// If this watcher is already flagged it gives up priority; then exactly one of the pair is
        /// flagged, this one when bConflictPriority is false.
        /// </summary>
        public override void CheckConflict(Watcher xWatcherToAdd)
        {
            if (xWatcherToAdd is MoveCameraToPlayer_UsingPosition)
            {
                if (bToBeDestroyed)
                {
                    bConflictPriority = false;
                }

                xWatcherToAdd.bToBeDestroyed = bConflictPriority;
                bToBeDestroyed = !bConflictPriority;
            }
        }

        /// <summary>
        /// Each frame recomputes the goal, so a moving player is followed while the camera closes
        /// in.
        /// </summary>
        public override void Update()
        {
            Vector2 v2PlayerPosition = CAS.LocalPlayer.xEntity.xTransform.v2Pos;

            // CAS.Camera.v2AdjustTarget shifts the goal away from the player's exact position.
            if (CAS.Camera.v2AdjustTarget != Vector2.Zero)
            {
                v2PlayerPosition += CAS.Camera.v2AdjustTarget;
            }

            int iScreenWidth = Program.game.xCamera.iScreenWidth;
            int iScreenHeight = Program.game.xCamera.iScreenHeight;

            // Clamps a screen-sized rectangle centered on the goal inside the level and uses its
            // center; Math.Max pins a level smaller than the screen to its top or left edge, so
            // bounds 0 to 200 with screen height 300 and player Y 250 give center Y 150.
            Rectangle recCameraTooltip = new Rectangle((int)v2PlayerPosition.X - (iScreenWidth / 2), (int)v2PlayerPosition.Y - (iScreenHeight / 2), iScreenWidth, iScreenHeight);

            Level xLevel = Program.game.xLevelMaster.xCurrentLevel;

            if (recCameraTooltip.Top < xLevel.recCurrentBounds.Top)
            {
                recCameraTooltip.Y = xLevel.recCurrentBounds.Top;
            }
            else if (recCameraTooltip.Bottom > xLevel.recCurrentBounds.Bottom)
            {
                recCameraTooltip.Y = Math.Max(xLevel.recCurrentBounds.Top, xLevel.recCurrentBounds.Bottom - iScreenHeight);
            }

            if (recCameraTooltip.Left < xLevel.recCurrentBounds.Left)
            {
                recCameraTooltip.X = xLevel.recCurrentBounds.Left;
            }
            else if (recCameraTooltip.Right > xLevel.recCurrentBounds.Right)
            {
                recCameraTooltip.X = Math.Max(xLevel.recCurrentBounds.Left, xLevel.recCurrentBounds.Right - iScreenWidth);
            }

            v2PlayerPosition = Utility.PointToVector2(recCameraTooltip.Center);


            iCounter++;

            // Six frames without camera movement end the override and the watcher early.
            if (v2ActualPosLastFrame == Program.game.xCamera.v2TopLeft)
            {
                iStuckFrames++;
                if (iStuckFrames >= 6)
                {
                    bToBeDestroyed = true;
                    v2Position = Vector2.Zero;
                    Program.game.xCamera.EndViewportOverride();
                    return;
                }
            }
            else
            {
                iStuckFrames = 0;
            }

            // Looked up before the ramp, so a replaced speed is also scaled while the ramp runs.
            if (difIncreaseSpeedAtFrames.ContainsKey(iCounter))
            {
                fSpeed = difIncreaseSpeedAtFrames[iCounter];
            }

            // With iFullSpeedAt 4 and fSpeed 8 the first four frames move 2, 4, 6, then 8.
            float fSpeedThisFrame = fSpeed;
            if (iFullSpeedAt > 0 && iFullSpeedAt > iCounter)
            {
                fSpeedThisFrame *= iCounter / ((float)iFullSpeedAt);
            }

            // Within one step of the goal the watcher releases the camera instead of snapping to
            // the exact point.
            if (Vector2.Distance(v2PlayerPosition, v2Position) > fSpeedThisFrame)
            {
                v2Position += (Utility.Normalize(v2PlayerPosition - v2Position) * fSpeedThisFrame);
                Program.game.xCamera.OverrideViewPort(v2Position);
            }
            else
            {
                bToBeDestroyed = true;
                v2Position = Vector2.Zero;
                Program.game.xCamera.EndViewportOverride();
            }

            v2ActualPosLastFrame = Program.game.xCamera.v2TopLeft;
        }
    }


    /// <summary>
    /// Follows the local player through a shrinking offset: the viewport is the clamped player
    /// center minus v2Offset, and the offset loses fSpeedThisFrame of length per frame until the
    /// camera is released.
    /// </summary>
    public class MoveCameraToPlayer_UsingOffset : Watcher
    {
        public Vector2 v2Offset;
        public float fSpeed;
        private int iCounter;
        public int iFullSpeedAt;
        public bool bConflictPriority;

        public int iStuckFrames;
        public Vector2 v2ActualPosLastFrame = Vector2.Zero;

        public Dictionary<int, float> difIncreaseSpeedAtFrames = new Dictionary<int, float>();

        /// <summary>
        /// Offset starts as the gap between the clamped player center and the current camera
        /// center, so the first placement matches where the camera already is.
        /// </summary>
        public MoveCameraToPlayer_UsingOffset(float fSpeed)
        {
            v2ActualPosLastFrame = new Vector2(-1000, -1000);
            Vector2 v2PlayerPosition = CAS.LocalPlayer.xEntity.xTransform.v2Pos;

            int iScreenWidth = Program.game.xCamera.iScreenWidth;
            int iScreenHeight = Program.game.xCamera.iScreenHeight;

            Rectangle recCameraTooltip = new Rectangle((int)v2PlayerPosition.X - (iScreenWidth / 2), (int)v2PlayerPosition.Y - (iScreenHeight / 2), iScreenWidth, iScreenHeight);

            Level xLevel = Program.game.xLevelMaster.xCurrentLevel;

            if (recCameraTooltip.Top < xLevel.recCurrentBounds.Top)
            {
                recCameraTooltip.Y = xLevel.recCurrentBounds.Top;
            }
            else if (recCameraTooltip.Bottom > xLevel.recCurrentBounds.Bottom)
            {
                recCameraTooltip.Y = Math.Max(xLevel.recCurrentBounds.Top, xLevel.recCurrentBounds.Bottom - iScreenHeight);
            }

            if (recCameraTooltip.Left < xLevel.recCurrentBounds.Left)
            {
                recCameraTooltip.X = xLevel.recCurrentBounds.Left;
            }
            else if (recCameraTooltip.Right > xLevel.recCurrentBounds.Right)
            {
                recCameraTooltip.X = Math.Max(xLevel.recCurrentBounds.Left, xLevel.recCurrentBounds.Right - iScreenWidth);
            }

            // For example, clamped player center (500,300) and camera center (400,300) give an
            // offset of (100,0).
            this.v2Offset = Utility.PointToVector2(recCameraTooltip.Center) - Utility.Vector2_ToInts(Program.game.xCamera.v2TopLeft + (new Vector2(Program.game.xCamera.iScreenWidth, Program.game.xCamera.iScreenHeight) / 2f));

            this.fSpeed = fSpeed;

            bCheckConflicts = true;
        }

        /// <summary>
        /// Takes a caller-chosen offset directly; no bounds clamping happens here.
        /// </summary>
        public MoveCameraToPlayer_UsingOffset(Vector2 v2Offset, float fSpeed)
        {
            this.v2Offset = v2Offset;
            this.fSpeed = fSpeed;
            bCheckConflicts = true;
        }

        /// <summary>
        /// Unlike the position-based version, an already flagged watcher keeps its
        /// bConflictPriority here.
        /// </summary>
        public override void CheckConflict(Watcher xWatcherToAdd)
        {
            if (xWatcherToAdd is MoveCameraToPlayer_UsingOffset)
            {
                xWatcherToAdd.bToBeDestroyed = bConflictPriority;
                bToBeDestroyed = !bConflictPriority;
            }
        }

        /// <summary>
        /// Stuck detection, speed table and ramp behave as in the position-based watcher; only the
        /// movement uses the offset.
        /// </summary>
        public override void Update()
        {
            iCounter++;

            if (v2ActualPosLastFrame == Program.game.xCamera.v2TopLeft)
            {
                iStuckFrames++;
                if(iStuckFrames >= 6)
                {
                    bToBeDestroyed = true;
                    v2Offset = Vector2.Zero;
                    Program.game.xCamera.EndViewportOverride();
                    return;
                }
            }
            else
            {
                iStuckFrames = 0;
            }

            if (difIncreaseSpeedAtFrames.ContainsKey(iCounter))
            {
                fSpeed = difIncreaseSpeedAtFrames[iCounter];
            }

            float fSpeedThisFrame = fSpeed;
            if (iFullSpeedAt > 0 && iFullSpeedAt > iCounter)
            {
                fSpeedThisFrame *= iCounter / ((float)iFullSpeedAt);
            }

            // Continuing the example at speed 30: the offset goes 70, 40, 10, and the next frame
            // finds 10 within one step and ends the override.
            if (v2Offset.Length() > fSpeedThisFrame)
            {
                // Shrinks the offset along its own direction, so the camera approaches the player
                // along a straight line relative to the player.
                v2Offset -= (v2Offset.SafeNormalized() * fSpeedThisFrame);
                Vector2 v2PlayerPosition = CAS.LocalPlayer.xEntity.xTransform.v2Pos;

                int iScreenWidth = Program.game.xCamera.iScreenWidth;
                int iScreenHeight = Program.game.xCamera.iScreenHeight;

                Rectangle recCameraTooltip = new Rectangle((int)v2PlayerPosition.X - (iScreenWidth / 2), (int)v2PlayerPosition.Y - (iScreenHeight / 2), iScreenWidth, iScreenHeight);

                Level xLevel = Program.game.xLevelMaster.xCurrentLevel;

                if (recCameraTooltip.Top < xLevel.recCurrentBounds.Top)
                {
                    recCameraTooltip.Y = xLevel.recCurrentBounds.Top;
                }
                else if (recCameraTooltip.Bottom > xLevel.recCurrentBounds.Bottom)
                {
                    recCameraTooltip.Y = Math.Max(xLevel.recCurrentBounds.Top, xLevel.recCurrentBounds.Bottom - iScreenHeight);
                }

                if (recCameraTooltip.Left < xLevel.recCurrentBounds.Left)
                {
                    recCameraTooltip.X = xLevel.recCurrentBounds.Left;
                }
                else if (recCameraTooltip.Right > xLevel.recCurrentBounds.Right)
                {
                    recCameraTooltip.X = Math.Max(xLevel.recCurrentBounds.Left, xLevel.recCurrentBounds.Right - iScreenWidth);
                }

                v2PlayerPosition = Utility.PointToVector2(recCameraTooltip.Center);
                // Re-clamping each frame keeps the camera following a player who moves while the
                // offset shrinks.
                Program.game.xCamera.OverrideViewPort(v2PlayerPosition - v2Offset);
            }
            else
            {
                bToBeDestroyed = true;
                v2Offset = Vector2.Zero;
                Program.game.xCamera.EndViewportOverride();
            }

            v2ActualPosLastFrame = Program.game.xCamera.v2TopLeft;
        }
    }

    /// <summary>
    /// Applies the FlashWhite effect to rc and lowers its WhiteGrade from 1 to 0 over iFadeInEnd
    /// frames, then clears the effect.
    /// </summary>
    public class WhiteFadeInWatcher : Watcher
    {
        public int iCounter;
        public int iFadeInEnd;
        public RenderComponent rc;

        public int iDelay;

        public WhiteFadeInWatcher(RenderComponent rcComponent, int iFadeInEnd)
        {
            this.iFadeInEnd = iFadeInEnd;
            this.rc = rcComponent;
        }

        /// <summary>
        /// Waits iDelay frames, then shows the component and fades it in from white.
        /// </summary>
        public WhiteFadeInWatcher(RenderComponent rcComponent, int iFadeInEnd, int iDelay) : this(rcComponent, iFadeInEnd)
        {
            this.iDelay = iDelay;
        }

        /// <summary>
        /// Skipped while a delay remains; Update calls it again when the delay runs out.
        /// </summary>
        public override void OnAdd()
        {
            if (iDelay > 0) return;
            rc.SetEffect(Program.game.dsxEffects["FlashWhite"], 10);
            rc.dsfFloatShaderParameters["WhiteGrade"] = 1f;
        }

        /// <summary>
        /// Example with iFadeInEnd 4: WhiteGrade goes 0.75, 0.5, 0.25, 0, then the effect is
        /// cleared.
        /// </summary>
        public override void Update()
        {
            if (iDelay > 0)
            {
                // On the last delay frame the component is made fully opaque and the effect is
                // applied; the fade starts on the next Update.
                if (--iDelay == 0)
                {
                    rc.fAlpha = 1f;
                    OnAdd();
                }
                return;
            }
            iCounter++;

            float fDelta = iCounter / ((float)iFadeInEnd);

            rc.dsfFloatShaderParameters["WhiteGrade"] = 1f - fDelta;

            if (iCounter >= this.iFadeInEnd)
            {
                bToBeDestroyed = true;
                rc.ClearEffect();
            }
        }
    }

    /// <summary>
    /// Grows rc's horizontal scale from 0 to 1 over iFadeInEnd frames, so the component opens out
    /// sideways.
    /// </summary>
    public class HorizontalAppearWatcher : Watcher
    {
        public int iCounter;
        public int iFadeInEnd;
        public RenderComponent rc;

        public HorizontalAppearWatcher(RenderComponent rcComponent, int iFadeInEnd)
        {
            this.iFadeInEnd = iFadeInEnd;
            this.rc = rcComponent;
        }

        public override void OnAdd()
        {
            rc.v2Scale.X = 0f;
        }

        /// <summary>
        /// With iFadeInEnd 5 the X scale goes 0.2, 0.4, 0.6, 0.8, 1.0.
        /// </summary>
        public override void Update()
        {
            iCounter++;

            float fDelta = iCounter / ((float)iFadeInEnd);
            rc.v2Scale.X = fDelta;

            if (iCounter >= this.iFadeInEnd)
            {
                // Pinned to exactly 1 so float rounding in the division cannot leave it short.
                rc.v2Scale.X = 1f;

                bToBeDestroyed = true;

            }
        }
    }

    /// <summary>
    /// After an optional delay, scales rc from fStartScale up to full size over iFadeInEnd frames,
    /// either uniformly or along one axis, multiplied by fEndScale.
    /// </summary>
    public class ScaleInRenderComponent : Watcher
    {
        public int iCounter;
        public int iFadeInEnd;
        public RenderComponent rc;

        public float fStartScale;
        public int iDelayBeforeStart;
        public float fEndScale;

        private DimensionToScale enToScale;

        public bool bOnlyHorizontal;
        public bool bOnlyVertical;

        public ScaleInRenderComponent(RenderComponent rcComponent, int iFadeInEnd, float fStartScale = 0f, int iDelayBeforeStart = 0, DimensionToScale enToScale = DimensionToScale.Both, float fEndScale = 1f)
        {
            this.iFadeInEnd = iFadeInEnd;
            this.rc = rcComponent;
            this.fStartScale = fStartScale;
            this.iDelayBeforeStart = iDelayBeforeStart;
            this.enToScale = enToScale;
            this.fEndScale = fEndScale;
            bCheckConflicts = true;
        }

        /// <summary>
        /// The uniform scale is set to the start value in every mode.
        /// </summary>
        public override void OnAdd()
        {
            rc.fScale = fStartScale;
        }

        /// <summary>
        /// A newer scale-in on the same component makes this one flag itself, so the two never run
        /// together.
        /// </summary>
        public override void CheckConflict(Watcher xWatcherToAdd)
        {
            if ((xWatcherToAdd is ScaleInRenderComponent) && (rc == (xWatcherToAdd as ScaleInRenderComponent).rc))
            {
                bToBeDestroyed = true;
            }
        }

        public override void Update()
        {
            if (iDelayBeforeStart > 0)
            {
                iDelayBeforeStart--;
                return;
            }

            iCounter++;

            // Linear progress; with fStartScale 0.5 and iFadeInEnd 4 the scale goes 0.625, 0.75,
            // 0.875, 1.0.
            float fDelta = iCounter / ((float)iFadeInEnd);

            if (enToScale == DimensionToScale.Both)
            {
                rc.fScale = (fStartScale + ((1f - fStartScale) * fDelta)) * fEndScale;
            }
            else if (enToScale == DimensionToScale.OnlyHorizontal)
            {
                // Single-axis modes write v2Scale and leave the other axis at 1 times fEndScale.
                rc.v2Scale = new Vector2(fStartScale + ((1f - fStartScale) * fDelta), 1f) * fEndScale;
            }
            else if (enToScale == DimensionToScale.OnlyVertical)
            {
                rc.v2Scale = new Vector2(1f, fStartScale + ((1f - fStartScale) * fDelta)) * fEndScale;
            }

            if (iCounter >= iFadeInEnd)
            {

                rc.fScale = 1f;

                bToBeDestroyed = true;

            }
        }

        public enum DimensionToScale
        {
            Both,
            OnlyHorizontal,
            OnlyVertical
        }
    }

    /// <summary>
    /// After an optional delay, moves rc's alpha from fStartOpacity to fTargetOpacity over
    /// iFadeInEnd frames, yielding to any fade-out on the same component.
    /// </summary>
    public class FadeInRenderComponent : Watcher
    {
        public int iCounter;
        public int iFadeInEnd;
        public RenderComponent rc;
        public float fStartOpacity;
        public int iDelay;

        public float fTargetOpacity = 1f;

        public FadeInRenderComponent(RenderComponent rcComponent, int iFadeInEnd = 60, float fTargetOpacity = 1f, float fStartOpacity = 0f, int iDelay = 0)
        {
            this.fTargetOpacity = fTargetOpacity;
            this.iFadeInEnd = iFadeInEnd;
            this.rc = rcComponent;
            this.fStartOpacity = fStartOpacity;
            this.iDelay = iDelay;
            this.bCheckConflicts = true;
        }

        /// <summary>
        /// Start alpha is applied at once, so it holds through the delay.
        /// </summary>
        public override void OnAdd()
        {
            rc.fAlpha = fStartOpacity;
        }

        /// <summary>
        /// An incoming FadeOutRenderComponent on the same component makes this fade-in flag itself
        /// instead of fighting it.
        /// </summary>
        public override void CheckConflict(Watcher xWatcherToAdd)
        {
            if ((xWatcherToAdd is FadeOutRenderComponent) && (rc == (xWatcherToAdd as FadeOutRenderComponent).rc))
            {
                bToBeDestroyed = true;
            }
        }

        public override void Update()
        {
            if (iDelay > 0)
            {
                iDelay--;
                return;
            }

            iCounter++;

            float fAlpha = iCounter / ((float)iFadeInEnd);

            // With start 0.2, target 1 and 4 frames, alpha goes 0.4, 0.6, 0.8, 1.0.
            rc.fAlpha = fStartOpacity + (fAlpha * (fTargetOpacity - fStartOpacity));

            if (iCounter >= iFadeInEnd)
            {

                rc.fAlpha = fTargetOpacity;

                bToBeDestroyed = true;
            }
        }
    }

    /// <summary>
    /// Holds rc at fStartAlpha for iFadeInDelay frames, then fades linearly to fEndAlpha over
    /// iFadeTime frames; it has no conflict handling.
    /// </summary>
    public class DelayedFadeInRenderComponent : Watcher
    {
        public int iCounter;
        public int iFadeInDelay;
        public int iFadeTime;
        public float fStartAlpha;
        public float fEndAlpha;
        public RenderComponent rc;

        public DelayedFadeInRenderComponent(RenderComponent rcComponent, int iDelay, int iFadeTime, float fStartAlpha = 0f, float fEndAlpha = 1f)
        {
            this.iFadeTime = iFadeTime;
            this.fStartAlpha = fStartAlpha;
            this.fEndAlpha = fEndAlpha;
            this.iFadeInDelay = iDelay;
            this.rc = rcComponent;
        }

        /// <summary>
        /// Start alpha is applied at once and holds through the delay.
        /// </summary>
        public override void OnAdd()
        {
            rc.fAlpha = fStartAlpha;
        }

        public override void Update()
        {

            if (iFadeInDelay > 0)
            {
                iFadeInDelay--;
                return;
            }


            iCounter++;

            float fAlpha = iCounter / ((float)iFadeTime);

            // With delay 2, fade time 2 and alpha 0 to 1: two frames at 0, then 0.5, then 1.0 and
            // the watcher is flagged.
            rc.fAlpha = fStartAlpha + ((fEndAlpha - fStartAlpha) * fAlpha);

            if (iCounter >= iFadeTime)
            {

                rc.fAlpha = fEndAlpha;

                bToBeDestroyed = true;

            }
        }
    }
}
