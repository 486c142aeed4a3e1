/*
 * Drives a three-layer ghost eye made of pupil, eyeball and lid effects that Setup creates at the
 * object's position, while the object's own sprite stays transparent. Update runs a frame-counted
 * state machine in iVisualState. In state 0 the lid stays closed and iOpenEyeIn counts down; state
 * 1 waits for the lid to open before showing eyeball and pupil; state 4 fades them out and returns
 * to 0. Each frame Update also spawns a faint particle into the twilight mask list and turns the
 * pupil toward the local player. ShutEye forces the closed state with a very long countdown, and
 * SetInfo registers the object with the twilight control. Setup must run before Update or ShutEye,
 * since both use the three effects.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Watchers;
using Microsoft.Xna.Framework.Graphics;
using System.Runtime.CompilerServices;

namespace SoG
{
    /// <summary>
    /// The object's own render component is kept at alpha 0. What shows on screen is the three
    /// effects, which are created with bDestroyAtEnd false so they persist after their clamped
    /// clips finish.
    /// </summary>
    public class GhostEye_ForceIntoTwilight : DynamicEnvironment
    {
        /// <summary>
        /// Frames per cycle of the sine phase in Update; SetInfo overwrites it. It is an integer
        /// divisor there, so a value of zero throws DivideByZeroException.
        /// </summary>
        public int iCycleLength = 10;
        /// <summary>
        /// Frames since creation, raised once per Update; only its remainder by iCycleLength is
        /// used.
        /// </summary>
        public int iCounter;
        /// <summary>
        /// Angle toward the local player, recomputed at the end of each Update and turned back into
        /// the pupil's offset direction.
        /// </summary>
        public float fCurrentLookDir;

        /// <summary>
        /// Frames left before the closed lid opens, counted down only in state 0. With the default
        /// 120 the lid starts twitching on the 91st update, when it reads 30, and opens on the
        /// 120th.
        /// </summary>
        public int iOpenEyeIn = 120;

        /// <summary>
        /// Values 4 to 8 advance one step per frame and wrap to 0 at 9, so a blink started at 4
        /// lasts five frames; values below 4 stay put.
        /// </summary>
        public int iBlinkProgress;

        /// <summary>
        /// Visible layers of the eye; each is a chameleon effect holding its own dictionary of
        /// clips keyed by the private enums at the end of the class.
        /// </summary>
        public SortedAnimated xPupilEffect;
        public SortedAnimated xEyeBallEffect;
        public SortedAnimated xEyeLidEffect;

        /// <summary>
        /// Update acts on 0, 1 and 4. State 2 has no branch, so the eye stays open until ShutEye
        /// resets it to 0.
        /// </summary>
        public int iVisualState;
        /// <summary>
        /// Frames since the last state change; each transition resets it to 0, so the thresholds
        /// 11, 7 and 20 count from that change.
        /// </summary>
        public int iVisualCounter;

        /// <summary>
        /// Builds the effects in the order pupil, eyeball, lid, each created on its Opening clip.
        /// </summary>
        public override void Setup()
        {
            base.Setup();
            // Only the effects are meant to be seen, never the object itself.
            this.xRenderComponent.fAlpha = 0f;

            //Pupil 
            Dictionary<ushort, Animation> dixAnims = new Dictionary<ushort, Animation>();
            ContentManager cRegion = CAS.RegionContent;

            // Opening clamps on its last frame and then plays Idle through the TriggerAtEnd
            // instruction; the same pattern links LockOn to LockingOnIdle in all three
            // dictionaries.
            dixAnims[(ushort)PupilAnim.Opening] = new Animation((ushort)PupilAnim.Opening, 1, cRegion.Load<Texture2D>("Bkg/Zone018_GhostShip/Stuff/Eye/Open/Iris"), new Vector2(6, 7), 4, 2, 12, 13, 0, 0, 19, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, (float)PupilAnim.Idle)));
            dixAnims[(ushort)PupilAnim.Idle] = new Animation((ushort)PupilAnim.Idle, 1, cRegion.Load<Texture2D>("Bkg/Zone018_GhostShip/Stuff/Eye/Idle/Iris"), new Vector2(6, 6), 4, 1, 12, 11, 0, 0, 19, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            dixAnims[(ushort)PupilAnim.LockOn] = new Animation((ushort)PupilAnim.LockOn, 1, cRegion.Load<Texture2D>("Bkg/Zone018_GhostShip/Stuff/Eye/LockOn/Iris"), new Vector2(7, 7), 4, 1, 14, 12, 0, 0, 19, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, (float)PupilAnim.LockingOnIdle)));
            dixAnims[(ushort)PupilAnim.LockingOnIdle] = new Animation((ushort)PupilAnim.LockingOnIdle, 1, cRegion.Load<Texture2D>("Bkg/Zone018_GhostShip/Stuff/Eye/LockOn/Iris"), new Vector2(7, 7), 4, 2, 14, 12, 14, 0, 19, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);

            xPupilEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xTransform.v2Pos, (ushort)PupilAnim.Opening, dixAnims));
            // Keeping the effect alive matters because it is reused for every opening and closing
            // instead of being re-created.
            this.xPupilEffect.bDestroyAtEnd = false;
            this.xPupilEffect.xRenderComponent.fVirtualHeight = 1f;
            // The pupil stays hidden until state 1 reveals it eleven frames after the lid starts
            // opening.
            this.xPupilEffect.xRenderComponent.fAlpha = 0f;

            //Eyeball
            dixAnims = new Dictionary<ushort, Animation>();
            dixAnims[(ushort)EyeBallAnim.Opening] = new Animation((ushort)EyeBallAnim.Opening, 1, cRegion.Load<Texture2D>("Bkg/Zone018_GhostShip/Stuff/Eye/Open/Eyeball"), new Vector2(16, 10), 4, 2, 32, 22, 0, 0, 19, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, (float)EyeBallAnim.Idle)));
            dixAnims[(ushort)EyeBallAnim.Idle] = new Animation((ushort)EyeBallAnim.Idle, 1, cRegion.Load<Texture2D>("Bkg/Zone018_GhostShip/Stuff/Eye/Idle/Eyeball"), new Vector2(15, 9), 4, 1, 30, 20, 0, 0, 19, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            dixAnims[(ushort)EyeBallAnim.LockOn] = new Animation((ushort)EyeBallAnim.LockOn, 1, cRegion.Load<Texture2D>("Bkg/Zone018_GhostShip/Stuff/Eye/LockOn/Eyeball"), new Vector2(15, 10), 4, 1, 30, 22, 0, 0, 19, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, (float)EyeBallAnim.LockingOnIdle)));
            dixAnims[(ushort)EyeBallAnim.LockingOnIdle] = new Animation((ushort)EyeBallAnim.LockingOnIdle, 1, cRegion.Load<Texture2D>("Bkg/Zone018_GhostShip/Stuff/Eye/LockOn/Eyeball"), new Vector2(15, 10), 4, 2, 30, 22, 30, 0, 19, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);

            // OpeningAll reuses the opening sheet played backwards, and ShutEye uses it to close
            // the eyeball. Unlike Opening it has no end instruction, so it stays clamped on its
            // final frame.
            dixAnims[(ushort)EyeBallAnim.OpeningAll] = new Animation((ushort)EyeBallAnim.OpeningAll, 1, cRegion.Load<Texture2D>("Bkg/Zone018_GhostShip/Stuff/Eye/Open/Eyeball"), new Vector2(16, 10), 4, 2, 32, 22, 0, 0, 19, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            dixAnims[(ushort)EyeBallAnim.OpeningAll].bReversePlayback = true;

            this.xEyeBallEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xTransform.v2Pos, (ushort)EyeBallAnim.Opening, dixAnims));
            this.xEyeBallEffect.bDestroyAtEnd = false;
            // The eyeball is hidden for the same reason as the pupil.
            this.xEyeBallEffect.xRenderComponent.fAlpha = 0f;

            //Eye LID
            dixAnims = new Dictionary<ushort, Animation>();
            dixAnims[(ushort)EyeLidAnim.Opening] = new Animation((ushort)EyeLidAnim.Opening, 1, cRegion.Load<Texture2D>("Bkg/Zone018_GhostShip/Stuff/Eye/Open/Eyelid"), new Vector2(16, 10), 4, 5, 32, 22, 0, 0, 19, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, (float)EyeLidAnim.Idle)));
            dixAnims[(ushort)EyeLidAnim.Idle] = new Animation((ushort)EyeLidAnim.Idle, 1, cRegion.Load<Texture2D>("Bkg/Zone018_GhostShip/Stuff/Eye/Idle/Eyelid"), new Vector2(15, 9), 4, 1, 30, 20, 0, 0, 19, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            dixAnims[(ushort)EyeLidAnim.LockOn] = new Animation((ushort)EyeLidAnim.LockOn, 1, cRegion.Load<Texture2D>("Bkg/Zone018_GhostShip/Stuff/Eye/LockOn/Eyelid"), new Vector2(15, 10), 4, 1, 30, 22, 0, 0, 19, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, (float)EyeLidAnim.LockingOnIdle)));
            dixAnims[(ushort)EyeLidAnim.LockingOnIdle] = new Animation((ushort)EyeLidAnim.LockingOnIdle, 1, cRegion.Load<Texture2D>("Bkg/Zone018_GhostShip/Stuff/Eye/LockOn/Eyelid"), new Vector2(15, 10), 4, 2, 30, 22, 30, 0, 19, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);

            // Closed is the lid's resting clip between openings: a clamped clip on the opening
            // sheet.
            dixAnims[(ushort)EyeLidAnim.Closed] = new Animation((ushort)EyeLidAnim.Closed, 1, cRegion.Load<Texture2D>("Bkg/Zone018_GhostShip/Stuff/Eye/Open/Eyelid"), new Vector2(16, 10), 4, 1, 32, 22, 0, 1000, 19, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            // Twitching loops on the opening sheet and is started in Update when iOpenEyeIn reads
            // 30.
            dixAnims[(ushort)EyeLidAnim.Twitching] = new Animation((ushort)EyeLidAnim.Twitching, 1, cRegion.Load<Texture2D>("Bkg/Zone018_GhostShip/Stuff/Eye/Open/Eyelid"), new Vector2(16, 10), 4, 2, 32, 22, 0, 0, 19, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);

            // This is the reversed lid opening. When it ends the lid switches to Closed, so
            // ShutEye leaves the lid in its resting clip.
            dixAnims[(ushort)EyeLidAnim.OpeningAll] = new Animation((ushort)EyeLidAnim.OpeningAll, 1, cRegion.Load<Texture2D>("Bkg/Zone018_GhostShip/Stuff/Eye/Open/Eyelid"), new Vector2(16, 10), 4, 3, 32, 22, 0, 0, 19, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, (float)EyeLidAnim.Closed)));
            dixAnims[(ushort)EyeLidAnim.OpeningAll].bReversePlayback = true;

            xEyeLidEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xTransform.v2Pos, (ushort)EyeLidAnim.Opening, dixAnims));
            this.xEyeLidEffect.bDestroyAtEnd = false;
            // The lid gets virtual height 2 and the pupil 1, giving the layers distinct heights.
            this.xEyeLidEffect.xRenderComponent.fVirtualHeight = 2f;
            // The lid is created on Opening and switched at once to Closed, so the object starts
            // with a shut eye in state 0.
            this.xEyeLidEffect.xRenderComponent.AsAnimated().SwitchAnimation((ushort)EyeLidAnim.Closed);
        }

        public int ibitAffectedLayers = int.MaxValue;
        /// <summary>
        /// Stores the cycle length and adds the object to the twilight control's affected list.
        /// </summary>
        public void SetInfo(int iCycleLength, float fPendulumStart, float fPendulumLength, Vector2 v2PositionToTeleportTo, int ibitColliderLayerToTeleportTo)
        {
            this.iCycleLength = iCycleLength;
            Program.game.xEntityMaster.xTwilightControl.lxAffectedThings.Add(this);
        }

        //STATES

        public void ShutEye()
        {
            // Forces the closed state. A countdown of one million frames keeps state 0 from
            // reopening the eye for a very long time.
            this.iVisualState = 0;
            this.iVisualCounter = 0;
            this.iOpenEyeIn = (int)1E6;
            // Both reversed clips play as a closing; the lid ends on Closed through its end
            // instruction.
            this.xEyeLidEffect.xRenderComponent.AsAnimated().SwitchAnimation((ushort)EyeLidAnim.OpeningAll);
            this.xEyeBallEffect.xRenderComponent.AsAnimated().SwitchAnimation((ushort)EyeBallAnim.OpeningAll);
            this.xPupilEffect.xRenderComponent.AsAnimated().SwitchAnimation((ushort)PupilAnim.Idle);
            // Eyeball and pupil vanish at once here, instead of fading in steps as state 4 does.
            this.xEyeBallEffect.xRenderComponent.fAlpha = 0f;
            this.xPupilEffect.xRenderComponent.fAlpha = 0f;
        }

        /// <summary>
        /// Per-frame step in this order: counters and blink, twilight particle, sine phase, state
        /// machine, then pupil aim.
        /// </summary>
        public override void Update()
        {
            this.iCounter++;
            this.iVisualCounter++;

            // This is always true, so the particle below is spawned on every frame.
            bool bPlayerIsLookingInMyDirection = true;

            if (iBlinkProgress >= 4)
            {
                this.iBlinkProgress++;
                if (this.iBlinkProgress == 9)
                {
                    this.iBlinkProgress = 0;
                }
            }

            if (bPlayerIsLookingInMyDirection)
            {
                // Next(33) and Next(9) give offsets with x in -14..18 and y in -6..2 around the
                // eye.
                SortedAnimated eff = Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xTransform.v2Pos + new Vector2(-14 + CAS.RandomInVisual.Next(33), -6 + CAS.RandomInVisual.Next(9)),
                      SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleBig, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                eff.xRenderComponent.fAlpha = 0.2f;
                eff.xRenderComponent.fScale = 1.4f;
                // The particle is taken out of normal rendering and handed to the twilight mask
                // list, so it is drawn only through that mask.
                eff.xRenderComponent.Unregister();
                Program.game.xEntityMaster.xTwilightControl.lxTwilightMaskRendercomps.Add(eff.xRenderComponent);
            }

            // The integer % runs before the float division, giving a phase in [0,1). With
            // iCycleLength 10 and iCounter 23, 23 % 10 = 3 gives 0.3, and Sin(0.6π) is about 0.95
            // on the next line.
            float fProgress = iCounter % iCycleLength / (float)iCycleLength;
            fProgress = (float)Math.Sin(fProgress * 2f * Math.PI);

            if (this.iVisualState == 0)
            {
                // This is checked before the decrement, so twitching starts when 30 frames remain.
                if (this.iOpenEyeIn == 30)
                {
                    this.xEyeLidEffect.xRenderComponent.AsAnimated().SwitchAnimation((ushort)EyeLidAnim.Twitching);
                }
                // Only an exact hit on 0 opens the lid. A countdown already at or below 0 would
                // run on into negatives, which is why state 4 resets it to 8.
                if (--this.iOpenEyeIn == 0)
                {
                    this.xEyeLidEffect.xRenderComponent.AsAnimated().SwitchAnimation((ushort)EyeLidAnim.Opening);
                    this.iVisualState = 1;
                    this.iVisualCounter = 0;
                }
            }
            else if (this.iVisualState == 1)
            {
                // Eleven frames after the lid starts opening, eyeball and pupil restart Opening,
                // become visible, and a blink begins.
                if (this.iVisualCounter == 11)
                {
                    this.iBlinkProgress = 4;
                    this.xEyeBallEffect.xRenderComponent.AsAnimated().SwitchAnimation((ushort)EyeBallAnim.Opening, Animation.CancelOptions.RestartIfPlaying);
                    this.xEyeBallEffect.xRenderComponent.fAlpha = 1f;
                    this.xPupilEffect.xRenderComponent.AsAnimated().SwitchAnimation((ushort)PupilAnim.Opening, Animation.CancelOptions.RestartIfPlaying);
                    this.xPupilEffect.xRenderComponent.fAlpha = 1f;
                    this.iVisualState = 2;
                    this.iVisualCounter = 0;
                }
            }
            else if (this.iVisualState == 4)
            {
                // Closing fade: the pupil is hidden at frame 7, the eyeball at 11, and at 20 the
                // eye returns to the closed state.
                if (this.iVisualCounter == 7)
                {
                    this.xPupilEffect.xRenderComponent.fAlpha = 0f;
                }
                if (this.iVisualCounter == 11)
                {
                    this.xEyeBallEffect.xRenderComponent.fAlpha = 0f;
                }
                if (this.iVisualCounter == 20)
                {
                    this.iVisualState = 0;
                    this.iVisualCounter = 0;
                    // Coming from an opened eye the countdown sits at 0, so it is set to 8 to
                    // reopen after eight frames. A positive value, such as ShutEye's, is kept.
                    if (iOpenEyeIn <= 0)
                    {
                        iOpenEyeIn = 8;
                    }
                }
            }

            // Angle from the eye to the local player, converted back to a direction vector for the
            // pupil.
            this.fCurrentLookDir = Utility.Vector2ToRadiansReverse(Utility.Normalize(CAS.LocalPlayer.xEntity.xTransform.v2Pos - this.xTransform.v2Pos));
            Vector2 v2Direction = Utility.RadiansToVector2(this.fCurrentLookDir);
            // For a unit direction d the offset is (4·d.x, 2.4·d.y + 1). That gives up to 4 units
            // sideways and a flatter vertical swing around a point one unit below center.
            this.xPupilEffect.xRenderComponent.v2OffsetRenderPos = ((v2Direction * 4) * new Vector2(1f, 0.6f)) + new Vector2(0, 1);
        }

        //Animations
        private enum PupilAnim : ushort { Opening = 0, Idle = 1, LockOn = 2, LockingOnIdle = 3 }
        /// <summary>
        /// Keys of the eyeball dictionary; OpeningAll is the reversed opening that ShutEye plays.
        /// </summary>
        private enum EyeBallAnim : ushort { Opening = 0, Idle = 1, LockOn = 2, LockingOnIdle = 3, OpeningAll = 20 }
        /// <summary>
        /// Keys of the lid dictionary. Closed is the resting clip, Twitching runs before opening,
        /// and OpeningAll plays in reverse and ends on Closed.
        /// </summary>
        private enum EyeLidAnim : ushort { Opening = 0, Idle = 1, LockOn = 2, LockingOnIdle = 3, Closed = 10, Twitching = 11, OpeningAll = 20 }
    }
}
