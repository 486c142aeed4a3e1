/*
 * Moves a 640x360 view rectangle around the level once per Update call. The view centre normally
 * follows xMountTransform plus an offset that eases from v2AdjustPos toward v2AdjustTarget.
 * OverrideViewPort instead pins the centre to a fixed point, either at once or gliding at
 * fStandardMoveSpeed, and edge mode then shifts it so the mount stays a margin inside the view.
 * Each Update ends by building recViewRec around the centre and clamping it into the level's
 * bounds or the override bounds. GetState and RestoreFromCameraState save and reapply just the two
 * overrides.
 */
using Microsoft.Xna.Framework;
using System;

namespace SoG
{
    public class Camera
    {
        /// <summary>
        /// World point the view is centred on. It is not clamped, so it can lie outside the bounds
        /// that recViewRec is later pushed back into.
        /// </summary>
        public Vector2 v2ViewPort;
        /// <summary>
        /// Visible area, rebuilt at the end of every Update from v2ViewPort and then clamped. Edge
        /// mode reads the value left by the previous update.
        /// </summary>
        public Rectangle recViewRec;
        public bool bEnableBoundsOverride;
        private Rectangle recOverrideBounds;
        /// <summary>
        /// Offset added to the mount position. v2AdjustPos moves toward this target by at most
        /// fMaxAdjustSpeed per Update.
        /// </summary>
        public Vector2 v2AdjustTarget = Vector2.Zero;
        private Vector2 v2AdjustPos = Vector2.Zero;
        public float fMaxAdjustSpeed = 2f;
        /// <summary>
        /// Glide speed per Update. Each Update resets it to 2.5 unless fOverrideMoveSpeed is
        /// positive.
        /// </summary>
        public float fStandardMoveSpeed = 2.5f;
        public bool bDontResetAdjustmentOnZoning;
        /// <summary>
        /// Margin, in world units, that edge mode keeps between the mount and each side of the
        /// view; 0 turns edge mode off.
        /// </summary>
        private int iEdgeMode;
        /// <summary>
        /// Set once edge mode has shifted the view. From then on the override point is no longer
        /// followed until OverrideViewPort or SetEdgeMode clears it.
        /// </summary>
        private bool bEdgeHasBeenReached;
        /// <summary>
        /// Counts Updates since SetEdgeMode, so that edge checks start only on the fourth call.
        /// </summary>
        private int iEdgeModeCounter;
        /// <summary>
        /// -1 means snap to the override point. Positive values replace fStandardMoveSpeed in
        /// Update.
        /// </summary>
        public float fOverrideMoveSpeed;
        /// <summary>
        /// While true, the view glides toward its target at fStandardMoveSpeed instead of jumping
        /// there; Update clears it on arrival.
        /// </summary>
        public bool bBeABanana;
        public bool bEnableViewPortOverride;
        public Vector2 v2ViewPortOverride;
        /// <summary>
        /// Remaining shake frames, lowered by one in each Update.
        /// </summary>
        public int iCameraShake;
        public float fPreviousRot;
        public int iScreenWidth = 640;
        public int iScreenHeight = 360;
        public Vector2 v2PreviousShake = Vector2.Zero;
        public Level xCurLevel;
        public TransformComponent xMountTransform;
        /// <summary>
        /// Mount position at the end of the previous Update, used to measure how far the mount has
        /// moved since then.
        /// </summary>
        private Vector2 v2LastMountedPos = Vector2.Zero;

        /// <summary>
        /// Restarts the edge-mode delay counter and lets the override point be followed again.
        /// </summary>
        public void SetEdgeMode(int iBounds)
        {
            this.iEdgeModeCounter = 0;
            this.iEdgeMode = iBounds;
            this.bEdgeHasBeenReached = false;
        }
        public void DisableEdgeMode()
        {
            this.iEdgeMode = 0;
            this.bEdgeHasBeenReached = false;
            this.iEdgeModeCounter = 0;
        }
        /// <summary>
        /// Top-left of the clamped view rectangle, not of the unclamped centre.
        /// </summary>
        public Vector2 v2TopLeft
        {
            get
            {
                return new Vector2(recViewRec.Left, recViewRec.Top);
            }
        }
        public void SetNewMount(TransformComponent p_xMountTransform)
        {
            this.xMountTransform = p_xMountTransform;
        }
        /// <summary>
        /// Restoring always snaps to the saved override point (speed -1) instead of gliding.
        /// </summary>
        public void RestoreFromCameraState(Camera.CameraState x)
        {
            if (x.bOverridenBounds)
            {
                this.OverrideBounds(x.recBounds);
            }
            else
            {
                this.EndBoundOverride();
            }
            if (x.bOverridenViewPort)
            {
                this.OverrideViewPort(x.v2ViewPort, -1f);
                return;
            }
            this.EndViewportOverride();
        }
        /// <summary>
        /// The rectangle and point are copied even when their override flag is off; restoring uses
        /// them only when the flag is set.
        /// </summary>
        public Camera.CameraState GetState()
        {
            return new Camera.CameraState
            {
                bOverridenBounds = this.bEnableBoundsOverride,
                bOverridenViewPort = this.bEnableViewPortOverride,
                recBounds = this.recOverrideBounds,
                v2ViewPort = this.v2ViewPortOverride
            };
        }
        /// <summary>
        /// Puts the view rectangle at the origin; it is recomputed on the next Update that has a
        /// level.
        /// </summary>
        public void Reset()
        {
            this.EndBoundOverride();
            this.EndViewportOverride();
            this.v2ViewPort = Vector2.Zero;
            this.recViewRec = new Rectangle(0, 0, 640, 360);
        }
        public void OverrideBounds(Rectangle newRec)
        {
            this.recOverrideBounds = newRec;
            this.bEnableBoundsOverride = true;
        }
        public void EndBoundOverride()
        {
            this.bEnableBoundsOverride = false;
        }
        /// <summary>
        /// A target more than 3000 units away is always snapped to. Any other speed besides -1,
        /// including 0, starts a glide, but only positive speeds change the glide rate; the rest
        /// fall back to 2.5. Clearing bEdgeHasBeenReached makes Update follow the new point again.
        /// </summary>
        public void OverrideViewPort(Vector2 v2Center, float fSpeedOverride = -1f)
        {
            this.fOverrideMoveSpeed = fSpeedOverride;
            if (Vector2.Distance(v2Center, this.v2ViewPort) > 3000f)
            {
                this.fOverrideMoveSpeed = -1f;
            }
            if (this.fOverrideMoveSpeed == -1f)
            {
                this.v2ViewPort = v2Center;
            }
            else
            {
                this.bBeABanana = true;
            }
            this.bEnableViewPortOverride = true;
            this.bEdgeHasBeenReached = false;
            this.v2ViewPortOverride = v2Center;
        }
        /// <summary>
        /// bBeABanana is left as it is, so a glide in progress carries on, now toward the mount.
        /// </summary>
        public void EndViewportOverride()
        {
            this.fOverrideMoveSpeed = 0f;
            this.iEdgeMode = 0;
            this.bEnableViewPortOverride = false;
        }
        /// <summary>
        /// bInstant jumps the current offset to the target; otherwise Update eases it there. When
        /// called while iZoningStateProgress is above zero, it also sets
        /// bDontResetAdjustmentOnZoning.
        /// </summary>
        public void SetAdjustment(Vector2 v2Adjustment, bool bInstant, float fMaxSpeed = 2f)
        {
            this.v2AdjustTarget = v2Adjustment;
            if (bInstant)
            {
                this.v2AdjustPos = v2Adjustment;
            }
            this.fMaxAdjustSpeed = fMaxSpeed;
            if (Program.game.xLevelMaster.xZoningHelper.iZoningStateProgress > 0)
            {
                this.bDontResetAdjustmentOnZoning = true;
            }
        }
        /// <summary>
        /// Keeps the larger of the current and requested counts, so a weaker shake never cuts a
        /// stronger one short. The "noshake" debug flag ignores all requests.
        /// </summary>
        public void SetShake(int iShake)
        {
            if (CAS.IsDebugFlagSet_Release("noshake"))
            {
                return;
            }
            if (iShake > this.iCameraShake)
            {
                this.iCameraShake = iShake;
            }
        }
        public void StopShake()
        {
            this.iCameraShake = 0;
        }
        /// <summary>
        /// Requires xMountTransform to be set. The mount position is rounded to whole units by
        /// Utility.Vector2_ToInts before the offset is added.
        /// </summary>
        public void SnapToMount()
        {
            this.v2ViewPort = Utility.Vector2_ToInts(this.xMountTransform.v2Pos) + this.v2AdjustPos;
        }
        public void Update()
        {
            if (this.fOverrideMoveSpeed > 0f)
            {
                this.fStandardMoveSpeed = this.fOverrideMoveSpeed;
            }
            else
            {
                this.fStandardMoveSpeed = 2.5f;
            }
            if (this.iCameraShake > 0)
            {
                this.iCameraShake--;
            }
            // Without a level nothing moves and recViewRec keeps its last value, though speed and
            // shake were still updated above.
            if (this.xCurLevel == null)
            {
                return;
            }
            if (this.v2AdjustTarget != this.v2AdjustPos)
            {
                float fSpeed = 1f;
                Vector2 v2Normal = Utility.Normalize(this.v2AdjustTarget - this.v2AdjustPos);
                float fDistance = Vector2.Distance(this.v2AdjustPos, this.v2AdjustTarget);
                // The step per Update is 1 within 10 units, then grows by 1 for every 40 units
                // further, capped by fMaxAdjustSpeed: at distance 50 it is (50-10)/40+1 = 2.
                if (fDistance > 10f)
                {
                    fSpeed = (fDistance - 10f) / 40f + 1f;
                }
                if (fSpeed > this.fMaxAdjustSpeed)
                {
                    fSpeed = this.fMaxAdjustSpeed;
                }
                Vector2 v2MountMotion = Vector2.Zero;
                if (this.xMountTransform != null)
                {
                    // Mount movement since the last Update, kept only on the axes the offset is
                    // moving along, is taken off the step below.
                    v2MountMotion = (this.xMountTransform.v2Pos - this.v2LastMountedPos) * new Vector2(Math.Abs(v2Normal.X), Math.Abs(v2Normal.Y));
                }
                // Outside the Desert region, any such movement sets the shake counter to 1.
                if (v2MountMotion != Vector2.Zero && Program.game.xLevelMaster.xCurrentLevel.enRegion != Level.WorldRegion.Desert)
                {
                    this.iCameraShake = 1;
                }
                Vector2 v2Step = v2Normal * fSpeed;
                v2Step -= v2MountMotion;
                // Snapping when the remaining distance is below one step stops the offset from
                // overshooting the target and swinging back.
                if (fDistance < fSpeed)
                {
                    this.v2AdjustPos = this.v2AdjustTarget;
                }
                else
                {
                    this.v2AdjustPos += v2Step;
                }
            }
            if (!this.bEnableViewPortOverride)
            {
                if (this.xMountTransform != null)
                {
                    if (!this.bBeABanana)
                    {
                        this.v2ViewPort = Utility.Vector2_ToInts(this.xMountTransform.v2Pos) + this.v2AdjustPos;
                    }
                    else
                    {
                        Vector2 a = Utility.Vector2_ToInts(this.xMountTransform.v2Pos) + this.v2AdjustPos;
                        // When the target and the view coincide, the distance is 0, so the snap
                        // branch runs and this direction is not used.
                        Vector2 v2Direction = Vector2.Normalize(a - this.v2ViewPort);
                        if (Vector2.Distance(a, this.v2ViewPort) <= this.fStandardMoveSpeed)
                        {
                            this.v2ViewPort = a;
                            this.bBeABanana = false;
                        }
                        else
                        {
                            this.v2ViewPort += v2Direction * this.fStandardMoveSpeed;
                        }
                    }
                }
            }
            else
            {
                // Once edge mode has shifted the view, the override point is no longer applied;
                // the view stays where the edge rules put it.
                if (!this.bEdgeHasBeenReached)
                {
                    if (!this.bBeABanana)
                    {
                        this.v2ViewPort = Utility.Vector2_ToInts(this.v2ViewPortOverride);
                    }
                    else
                    {
                        Vector2 v2ViewPortOverride = this.v2ViewPortOverride;
                        Vector2 v2OverrideDirection = Vector2.Normalize(v2ViewPortOverride - this.v2ViewPort);
                        if (Vector2.Distance(v2ViewPortOverride, this.v2ViewPort) <= this.fStandardMoveSpeed)
                        {
                            this.v2ViewPort = v2ViewPortOverride;
                            this.bBeABanana = false;
                        }
                        else
                        {
                            this.v2ViewPort += v2OverrideDirection * this.fStandardMoveSpeed;
                        }
                    }
                }
                if (this.iEdgeMode > 0)
                {
                    int iPreviousEdgeCounter;
                    this.iEdgeModeCounter = (iPreviousEdgeCounter = this.iEdgeModeCounter) + 1;
                    // The previous count must exceed 2, so after SetEdgeMode the checks run from
                    // the fourth Update on, and only when there is a mount.
                    if (iPreviousEdgeCounter > 2 && this.xMountTransform != null)
                    {
                        if (this.bEdgeHasBeenReached)
                        {
                            // Restarts from the centre of the previous update's clamped rectangle,
                            // so the shifts below are measured from what was actually shown.
                            this.v2ViewPort = Utility.PointToVector2(this.recViewRec.Center);
                        }
                        // A mount closer than iEdgeMode to the left edge shifts the view left.
                        // With Left 100, margin 50 and mount X 120, the shift is 120-150 = -30,
                        // which puts the new left at mount X minus 50. The other three sides
                        // mirror this.
                        if (recViewRec.Left > this.xMountTransform.v2Pos.X - iEdgeMode)
                        {
                            this.v2ViewPort.X = this.v2ViewPort.X + (this.xMountTransform.v2Pos.X - (this.recViewRec.Left + this.iEdgeMode));
                            this.bEdgeHasBeenReached = true;
                        }
                        if (recViewRec.Right < this.xMountTransform.v2Pos.X + iEdgeMode)
                        {
                            this.v2ViewPort.X = this.v2ViewPort.X + (this.xMountTransform.v2Pos.X - (this.recViewRec.Right - this.iEdgeMode));
                            this.bEdgeHasBeenReached = true;
                        }
                        if (recViewRec.Top > this.xMountTransform.v2Pos.Y - iEdgeMode)
                        {
                            this.v2ViewPort.Y = this.v2ViewPort.Y + (this.xMountTransform.v2Pos.Y - (this.recViewRec.Top + this.iEdgeMode));
                            this.bEdgeHasBeenReached = true;
                        }
                        if (recViewRec.Bottom < this.xMountTransform.v2Pos.Y + iEdgeMode)
                        {
                            this.v2ViewPort.Y = this.v2ViewPort.Y + (this.xMountTransform.v2Pos.Y - (this.recViewRec.Bottom - this.iEdgeMode));
                            this.bEdgeHasBeenReached = true;
                        }
                    }
                }
            }
            // Centres the rectangle on the view point: a centre at (1000, 500) gives X 680 and Y
            // 320 for 640x360.
            this.recViewRec = new Rectangle((int)this.v2ViewPort.X - this.iScreenWidth / 2, (int)this.v2ViewPort.Y - this.iScreenHeight / 2, this.iScreenWidth, this.iScreenHeight);
            Rectangle recCurrentBounds = this.xCurLevel.recCurrentBounds;
            if (this.bEnableBoundsOverride)
            {
                recCurrentBounds = this.recOverrideBounds;
            }
            // Top is checked before bottom, so a bounds area shorter than the screen aligns the
            // view's top with its top. Math.Max below gives the same result when only the bottom
            // overflows.
            if (this.recViewRec.Top < recCurrentBounds.Top)
            {
                this.recViewRec.Y = recCurrentBounds.Top;
            }
            else
            {
                if (this.recViewRec.Bottom > recCurrentBounds.Bottom)
                {
                    this.recViewRec.Y = Math.Max(recCurrentBounds.Top, recCurrentBounds.Bottom - this.iScreenHeight);
                }
            }
            // Same rule horizontally, with left taking priority over right.
            if (this.recViewRec.Left < recCurrentBounds.Left)
            {
                this.recViewRec.X = recCurrentBounds.Left;
            }
            else
            {
                if (this.recViewRec.Right > recCurrentBounds.Right)
                {
                    this.recViewRec.X = Math.Max(recCurrentBounds.Left, recCurrentBounds.Right - this.iScreenWidth);
                }
            }
            // Recorded last, so the next Update's adjustment step can measure mount motion.
            if (this.xMountTransform != null)
            {
                this.v2LastMountedPos = this.xMountTransform.v2Pos;
            }
        }

        /// <summary>
        /// Snapshot of the bounds and viewport overrides, used by GetState and
        /// RestoreFromCameraState.
        /// </summary>
        public class CameraState
        {
            public bool bOverridenBounds;
            public bool bOverridenViewPort;
            public Rectangle recBounds;
            public Vector2 v2ViewPort;
        }
    }
}
