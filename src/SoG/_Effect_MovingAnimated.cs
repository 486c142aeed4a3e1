/*
 * A sorted animated effect that drifts by a per-frame velocity. It can wait before moving, fade
 * in, follow one of three fall patterns on its render offset, compound its velocity, rotation and
 * scale each frame, and fade out before its survive time. Update runs these steps in order: the
 * wait countdown, movement, fade-in, counter increment, fall pattern, modifiers, survive and
 * fade-out, then base.Update. The CreateChameleon factories build an instance of type Chameleon
 * and fill its render component with copied animations. _Effect_MovingAnimatedWithCollision adds a
 * CollisionComponent and unregisters it once the effect is marked for destruction.
 */
using System.Collections.Generic;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace SoG
{
    public class _Effect_MovingAnimated : SortedAnimated
    {
        /// <summary>
        /// Per-frame step. It is multiplied component-wise by v2TravelDirSpeedFactor when applied,
        /// and by v2SpeedMod on each frame inside the modify window.
        /// </summary>
        public Vector2 v2TravelDirSpeed;

        /// <summary>
        /// Number of final frames over which alpha is brought down to 0.
        /// </summary>
        public int iFadeBeforeEnd;
        protected int iSurviveTime;

        public Vector2 v2TravelDirSpeedFactor = new Vector2(1f, 1f);

        /// <summary>
        /// With iDoNotModifyUntil, this bounds the counter range [iDoNotModifyUntil,
        /// iStopModifyingAt) in which the speed, rotation and scale modifiers apply.
        /// </summary>
        public int iStopModifyingAt = int.MaxValue;

        /// <summary>
        /// When set, movement shifts the render offset and leaves the transform position unchanged.
        /// </summary>
        public bool bMoveOffsetNotPosition;
        /// <summary>
        /// 0 means no pattern; 1, 2 and 3 select the offset patterns in Update.
        /// </summary>
        public int iSlowFallVersion;
        /// <summary>
        /// Frames to skip entirely before Update does anything.
        /// </summary>
        public int iCountDownUntilMove;
        public int iDoNotModifyUntil;

        protected Vector2 v2SpeedMod = new Vector2(1f, 1f);
        protected int iCounter;
        public float fRotationMod;
        public float fScaleMod = 1f;//Once per frame

        /// <summary>
        /// Cap on fScale; any value of 0 or less, such as the default -1, means no cap.
        /// </summary>
        public float fMaxScale = -1f;

        private int iFadeIn;

        /// <summary>
        /// Rebuilds the given animation under index 0 with a cloned instruction list, so
        /// instructions are not shared with the caller's Animation, then starts it from the
        /// beginning.
        /// </summary>
        public static _Effect_MovingAnimated CreateChameleon(Vector2 v2Position, Animation xAnimation, Vector2 p_v2TravelDirSpeed, int p_iSurviveTime, int p_iFadeBeforeEnd, Vector2 p_v2SpeedMod, RenderMaster.SubRenderLayer enOverrideLayer = RenderMaster.SubRenderLayer.Unregistered)
        {
            _Effect_MovingAnimated recallEffect = new _Effect_MovingAnimated(v2Position, SortedAnimated.SortedAnimatedEffects.Chameleon, p_v2TravelDirSpeed, p_iSurviveTime, p_iFadeBeforeEnd, p_v2SpeedMod, enOverrideLayer);
            AnimationInstruction[] clone = new AnimationInstruction[xAnimation.lxAnimationInstructions.Count];
            for (int i=0; i<clone.Length; i++)
            {
                clone[i] = xAnimation.lxAnimationInstructions[i].Clone();
            }
            // The sprite effect is saved and set again because the Animation constructor used here
            // takes no sprite-effect argument.
            SpriteEffects på = xAnimation.enSpriteEffect;
            xAnimation = new Animation(0, xAnimation.byAnimationDirection, xAnimation.txTexture, xAnimation.v2PositionOffset, xAnimation.iTicksPerFrame, xAnimation.iEndFrame, xAnimation.iCellWidth, xAnimation.iCellHeight, xAnimation.iOffsetX, xAnimation.iOffsetY, xAnimation.iFramesPerRow, xAnimation.enLoopSettings, xAnimation.enCancelOptions, xAnimation.bIsMoveCancellable, xAnimation.bIsAttackCancellable, xAnimation.bIsSpellCancellable, clone);
            xAnimation.enSpriteEffect = på;
            ((AnimatedRenderComponent)recallEffect.xRenderComponent).dixAnimations[0] = xAnimation;
            ((AnimatedRenderComponent)recallEffect.xRenderComponent).SwitchAnimation(0, Animation.CancelOptions.RestartIfPlaying);
            return recallEffect;
        }

        /// <summary>
        /// Defaults: no fade-before-end and v2SpeedMod (1,1), so the velocity never changes. A
        /// survive time of int.MaxValue is never reached in practice.
        /// </summary>
        public static _Effect_MovingAnimated CreateChameleon(Vector2 v2Position, Animation xAnimation, Vector2 p_v2TravelDirSpeed, int p_iSurviveTime = int.MaxValue)
        {
            return CreateChameleon(v2Position, xAnimation, p_v2TravelDirSpeed, p_iSurviveTime, 0, Vector2.One);
        }

        public static _Effect_MovingAnimated CreateChameleon(Vector2 v2Position, Animation xAnimation, Vector2 p_v2TravelDirSpeed, int p_iSurviveTime, int p_iFadeBeforeEnd)
        {
            return CreateChameleon(v2Position, xAnimation, p_v2TravelDirSpeed, p_iSurviveTime, p_iFadeBeforeEnd, Vector2.One);
        }

        /// <summary>
        /// Plays copies of the given animations, starting with iStartAnimation. With no survive
        /// time it moves until something else ends it.
        /// </summary>
        public static _Effect_MovingAnimated CreateChameleon(Vector2 v2Position, ushort iStartAnimation, Dictionary<ushort, Animation> dixAnimations, Vector2 p_v2TravelDirSpeed, int p_iSurviveTime = int.MaxValue)
        {
            return CreateChameleon(v2Position, iStartAnimation, dixAnimations, p_v2TravelDirSpeed, p_iSurviveTime, 0, Vector2.One);
        }

        /// <summary>
        /// Each entry is cloned under its own key, so the effect does not share Animation objects
        /// with the caller's dictionary.
        /// </summary>
        public static _Effect_MovingAnimated CreateChameleon(Vector2 v2Position, ushort iStartAnimation, Dictionary<ushort, Animation> dixAnimations, Vector2 p_v2TravelDirSpeed, int p_iSurviveTime, int p_iFadeBeforeEnd, Vector2 p_v2SpeedMod, RenderMaster.SubRenderLayer enOverrideLayer = RenderMaster.SubRenderLayer.Unregistered)
        {
            _Effect_MovingAnimated xEffect = new _Effect_MovingAnimated(v2Position, SortedAnimated.SortedAnimatedEffects.Chameleon, p_v2TravelDirSpeed, p_iSurviveTime, p_iFadeBeforeEnd, p_v2SpeedMod, enOverrideLayer);
            AnimatedRenderComponent xRC = (AnimatedRenderComponent)xEffect.xRenderComponent;
            foreach (KeyValuePair<ushort, Animation> kvp in dixAnimations)
            {
                xRC.dixAnimations[kvp.Key] = kvp.Value.Clone();
            }
            xRC.SwitchAnimation(iStartAnimation, Animation.CancelOptions.RestartIfPlaying);
            return xEffect;
        }

        /// <summary>
        /// With no survive time the effect moves until its animation has played once.
        /// </summary>
        public _Effect_MovingAnimated(Vector2 v2Position, SortedAnimated.SortedAnimatedEffects enEffect, Vector2 p_v2TravelDirSpeed)
            : this(v2Position, enEffect, p_v2TravelDirSpeed, int.MaxValue)
        {
            ((AnimatedRenderComponent)xRenderComponent).GetCurrentAnimation().enLoopSettings = Animation.LoopSettings.Clamp;
        }

        /// <summary>
        /// Uses v2SpeedMod (1,1), so the velocity stays constant.
        /// </summary>
        public _Effect_MovingAnimated(Vector2 v2Position, SortedAnimated.SortedAnimatedEffects enEffect, Vector2 p_v2TravelDirSpeed, int p_iSurviveTime, int p_iFadeBeforeEnd)
            : this(v2Position, enEffect, p_v2TravelDirSpeed, p_iSurviveTime, p_iFadeBeforeEnd, Vector2.One)
        {
        }

        public _Effect_MovingAnimated(Vector2 v2Position, SortedAnimated.SortedAnimatedEffects enEffect, Vector2 p_v2TravelDirSpeed, int p_iSurviveTime, int p_iFadeBeforeEnd, Vector2 p_v2SpeedMod, RenderMaster.SubRenderLayer enOverrideLayer = RenderMaster.SubRenderLayer.Unregistered)
            : base(v2Position, enEffect, enOverrideLayer, Level.WorldRegion.NotLoaded)
        {
            v2TravelDirSpeed = p_v2TravelDirSpeed;
            iSurviveTime = p_iSurviveTime;
            iFadeBeforeEnd = p_iFadeBeforeEnd;

            v2SpeedMod = p_v2SpeedMod;
        }

        /// <summary>
        /// The single speed factor is applied to both axes.
        /// </summary>
        public _Effect_MovingAnimated(Vector2 v2Position, SortedAnimated.SortedAnimatedEffects enEffect, Vector2 p_v2TravelDirSpeed, int p_iSurviveTime, int p_iFadeBeforeEnd, float p_fSpeedMod, RenderMaster.SubRenderLayer enOverrideLayer = RenderMaster.SubRenderLayer.Unregistered)
            : base(v2Position, enEffect, enOverrideLayer, Level.WorldRegion.NotLoaded)
        {
            v2TravelDirSpeed = p_v2TravelDirSpeed;
            iSurviveTime = p_iSurviveTime;
            iFadeBeforeEnd = p_iFadeBeforeEnd;

            v2SpeedMod = new Vector2(p_fSpeedMod);
        }

        /// <summary>
        /// Leaves iFadeBeforeEnd at 0 and v2SpeedMod at (1,1).
        /// </summary>
        public _Effect_MovingAnimated(Vector2 v2Position, SortedAnimated.SortedAnimatedEffects enEffect, Vector2 p_v2TravelDirSpeed, int p_iSurviveTime)
            : base(v2Position, enEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)
        {
            v2TravelDirSpeed = p_v2TravelDirSpeed;
            iSurviveTime = p_iSurviveTime;
        }

        public _Effect_MovingAnimated(SortedAnimated.SortedAnimatedEffects enEffect, Vector2 p_v2TravelDirSpeed, int p_iSurviveTime)
                : base(enEffect)
        {
            v2TravelDirSpeed = p_v2TravelDirSpeed;
            iSurviveTime = p_iSurviveTime;
        }

        /// <summary>
        /// Builds the effect from a bare texture and offset instead of an effect type; unlike the
        /// other constructors, the layer defaults to Sorted.
        /// </summary>
        public _Effect_MovingAnimated(Vector2 v2Position, Texture2D txTexture, Vector2 v2Offset, Vector2 p_v2TravelDirSpeed, int p_iSurviveTime, int p_iFadeBeforeEnd, Vector2 p_v2SpeedMod, RenderMaster.SubRenderLayer enOverrideLayer = RenderMaster.SubRenderLayer.Sorted)
            : base(v2Position, txTexture, v2Offset, enOverrideLayer)
        {
            v2TravelDirSpeed = p_v2TravelDirSpeed;
            iSurviveTime = p_iSurviveTime;
            iFadeBeforeEnd = p_iFadeBeforeEnd;

            v2SpeedMod = p_v2SpeedMod;
        }

        /// <summary>
        /// From now on the effect only ends when something else ends it.
        /// </summary>
        public void MakeImmortal()
        {
            iSurviveTime = int.MaxValue;
            bDestroyAtEnd = false;
        }

        /// <summary>
        /// Update only raises alpha while iCounter ≤ iFadeIn, so the ramp follows the effect's own
        /// age. With iFadeIn 10, counter 5 gives alpha 0.5 and counter 10 gives 1.
        /// </summary>
        public void SetFadeIn(int iFadeIn)
        {
            this.iFadeIn = iFadeIn;
            xRenderComponent.fAlpha = 0f;
        }

        public override void Update()
        {
            // Post-decrement: a value of 3 skips three frames and moves on the fourth. While
            // waiting, nothing else runs, including base.Update, so the counter and animation both
            // stay where they are.
            if (iCountDownUntilMove-- > 0)
            {
                return;
            }

            // Movement only happens while the current animation has bIsMoveCancellable set.
            if (((AnimatedRenderComponent)xRenderComponent).GetCurrentAnimation().bIsMoveCancellable)
            {
                if (bMoveOffsetNotPosition)
                    xRenderComponent.v2OffsetRenderPos += v2TravelDirSpeed * v2TravelDirSpeedFactor;
                else
                    xTransform.v2Pos += v2TravelDirSpeed * v2TravelDirSpeedFactor;
            }

            // Uses the counter before the increment, so the first frame of a fade-in has alpha 0.
            if (iFadeIn > 0 && iCounter <= iFadeIn)
            {
                xRenderComponent.fAlpha = iCounter / (float)iFadeIn;
            }

            iCounter++;

            if (iSlowFallVersion == 1)
            {
                // Counters 1 to 9 rise 3 units each (27 in total); after that the offset sinks
                // 0.25 per frame with no end.
                if (iCounter < 10)
                {
                    xRenderComponent.v2OffsetRenderPos.Y -= 3f;
                }
                else
                {
                    xRenderComponent.v2OffsetRenderPos.Y += 0.25f;
                }
            }
            else if (iSlowFallVersion == 2)
            {
                // From counter 20 the offset rises by counter/20 per frame and speeds up: 1 at 20,
                // 2 at 40.
                if (iCounter >= 20)
                {
                    xRenderComponent.v2OffsetRenderPos.Y -= iCounter / 20f;
                }
            }
            else if (iSlowFallVersion == 3)
            {
                // Survive 65 gives (65 % 20) * 2 = 10, so from counter 10 the drop is 0.1 per
                // frame, growing to the cap of 1 at counter 100. If the survive time is a multiple
                // of 20, iTimeMod is 0, the float division gives infinity and Min holds the drop
                // at 1 from the first frame.
                int iTimeMod = (iSurviveTime%20)*2;
                if (iCounter >= iTimeMod)
                {
                    float fMax = 1f;
                    float fMod = Math.Min(iCounter / (float)iTimeMod * 0.1f, fMax);
                    xRenderComponent.v2OffsetRenderPos.Y += fMod;

                    if (xRenderComponent.v2OffsetRenderPos.Y >= 0f)
                    {
                        // Once the offset comes back to 0 or below, a 12-frame
                        // FadeOutRenderComponent watcher is added. Setting the version to 0 makes
                        // sure only one watcher is added.
                        Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xRenderComponent,
                            12, this, 1f, 0f), true);
                        iSlowFallVersion = 0;
                    }
                }

            }

            if (iCounter >= iDoNotModifyUntil && iCounter < iStopModifyingAt)
            {
                // These effects compound. A v2SpeedMod of 0.9 leaves 0.9^10 ≈ 0.35 of the speed
                // after ten modified frames, and fMaxScale only limits growth.
                v2TravelDirSpeed *= v2SpeedMod;
                xRenderComponent.fRotation += fRotationMod;
                xRenderComponent.fScale *= fScaleMod;

                if (fMaxScale > 0f && xRenderComponent.fScale > fMaxScale)
                    xRenderComponent.fScale = fMaxScale;
            }


            if (iCounter >= iSurviveTime)
            {
                bToBeDestroyed = true;
            }
            if (iCounter >= iSurviveTime - iFadeBeforeEnd)
            {
                // Despite its name, iPassedTime holds the frames still left. With survive 100 and
                // fade 20, counter 90 leaves 10, so n = 0.5. Alpha is only ever lowered here, so a
                // lower alpha set elsewhere is kept.
                int iPassedTime = iSurviveTime - iCounter;
                float n = iPassedTime / (float)iFadeBeforeEnd;

                if (xRenderComponent.fAlpha > n)
                    xRenderComponent.fAlpha = iPassedTime / (float)iFadeBeforeEnd;
            }

            base.Update();
        }

        public void SetNewDirSpeed(Vector2 v2NewDirSpeed)
        {
            v2TravelDirSpeed = v2NewDirSpeed;
        }

        public void SetNewSpeedMod(Vector2 v2New)
        {
            // The new factor is applied from the next frame that falls inside the modify window.
            v2SpeedMod = v2New;
        }

        public override IEffect Clone()
        {
            // The copy keeps position, type, velocity, survive time, fade and speed mod. Counters,
            // rotation and scale mods, fall pattern and the other public settings start at their
            // defaults.
            return new _Effect_MovingAnimated(xTransform.v2Pos, enEffectType, v2TravelDirSpeed, iSurviveTime, iFadeBeforeEnd, v2SpeedMod);
        }
    }

    /// <summary>
    /// Moving effect that owns a CollisionComponent for its lifetime.
    /// </summary>
    public class _Effect_MovingAnimatedWithCollision : _Effect_MovingAnimated
    {
        public CollisionComponent xCollisionComponent = new CollisionComponent();

        public _Effect_MovingAnimatedWithCollision(Vector2 v2Position, SortedAnimated.SortedAnimatedEffects enEffect, Vector2 p_v2TravelDirSpeed, int p_iSurviveTime, int p_iFadeBeforeEnd, Vector2 p_v2SpeedMod)
            : base(v2Position, enEffect, p_v2TravelDirSpeed, p_iSurviveTime, p_iFadeBeforeEnd, p_v2SpeedMod)
        {
            v2TravelDirSpeed = p_v2TravelDirSpeed;
            iSurviveTime = p_iSurviveTime;
            iFadeBeforeEnd = p_iFadeBeforeEnd;

            v2SpeedMod = p_v2SpeedMod;
        }

        public _Effect_MovingAnimatedWithCollision(Vector2 v2Position, SortedAnimated.SortedAnimatedEffects enEffect, Vector2 p_v2TravelDirSpeed, int p_iSurviveTime, int p_iFadeBeforeEnd, float p_fSpeedMod)
            : base(v2Position, enEffect, p_v2TravelDirSpeed, p_iSurviveTime, p_iFadeBeforeEnd, p_fSpeedMod)
        {
            v2TravelDirSpeed = p_v2TravelDirSpeed;
            iSurviveTime = p_iSurviveTime;
            iFadeBeforeEnd = p_iFadeBeforeEnd;

            v2SpeedMod = new Vector2(p_fSpeedMod, p_fSpeedMod);
        }


        public override void Update()
        {
            // base.Update runs first, so a destruction flag set by this frame's survive check
            // unregisters the collisions in the same frame.
            base.Update();

            if (bToBeDestroyed)
            {
                xCollisionComponent.UnregisterAll();
            }

        }

        public override IEffect Clone()
        {
            // Returns a plain _Effect_MovingAnimated, so the copy has no collision component, no
            // fade-before-end and a speed mod of (1,1).
            return new _Effect_MovingAnimated(xTransform.v2Pos, enEffectType, v2TravelDirSpeed, iSurviveTime);
        }
    }
}
