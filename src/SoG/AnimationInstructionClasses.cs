using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace SoG
{
    public class AnimationInstruction
    {
        //ENUMS
        public enum Criteria
        {
            TriggerAtEnd,           //Trigger at the end of the current animation.
            ClampAtEndForXFrames,   //Clamp the animation at its last frame for X frames and trigger the triggerable at the end of it.
        }

        public enum EventType
        {
            PlayAnimation,      //Plays an animation in the chain.
        }

        //MEMBERS
        public AnimInsCriteria xCriteria;
        public AnimInsEvent xEvent;

        public void Reset()
        {
            xCriteria.Reset();
            xEvent.Reset();
        }

        /// <summary>
        /// Deep-copies the value arrays so each clone keeps its own counters; sharing them would
        /// let one playing animation advance another's ticks or trigger counts.
        /// </summary>
        public AnimationInstruction Clone()
        {
            AnimationInstruction xClonedAnimIns;

            // Delegate events carry no script or values, so they are rebuilt only from the
            // delegate; copying their value array would fail since it is never set.
            if (xEvent.enEventType == AnimInsEvent.EventType.RunDelegate)
                xClonedAnimIns = new AnimationInstruction(new AnimInsCriteria(xCriteria.enCriteriaType, xCriteria.afAlterableValues.ToArray()), new AnimInsEvent(xEvent.xDelegateFunction));
            else
                xClonedAnimIns = new AnimationInstruction(new AnimInsCriteria(xCriteria.enCriteriaType, xCriteria.afAlterableValues.ToArray()), new AnimInsEvent(xEvent.enEventType, xEvent.sCustomScript, xEvent.afAlterableValues.ToArray()));

            xClonedAnimIns.xEvent.xEffect = xEvent.xEffect;

            return xClonedAnimIns;
        }

        //CONSTRUCTOR
        public AnimationInstruction(AnimInsCriteria p_xCriteria, AnimInsEvent p_xEvent)
        {
            xCriteria = p_xCriteria;
            xEvent = p_xEvent;
        }
    }

    public class AnimInsCriteria
    {
        public enum Criteria
        {
            TriggerAtEnd,           //Trigger at the end of the current animation.
            ClampAtEndForXFrames,   //Clamp the animation at its last frame for X frames and trigger the triggerable at the end of it.
            TriggerAtStart,         //Trigger when the animation starts
            TriggerAtFrameX,        //Trigger when the animation reaches frame X
            TriggerONCEAtFrameX,    //Trigger the first time the animation reaches frame X
            TriggerYTimesAtFrameX,  //Trigger the Y first time the animation reaches frame X
            TriggerAtFramesXtoY,            //Trigger whenever the frame is between X and Y (inclusive).
            TriggerAtInterrupt,             //Trigger when an animation is interrupted - For PlayerRC, for enemies: death. Triggers after it has been completed/interrupted.
            TriggerAlwaysAfterXTicks,
            TriggerOnceAfterXTicks,
            TriggerEveryXTicks,
            SequenceOnly,
            FrameAndSequence,
            ByIndex,
            GivenFrameStart,

            AtFrame = TriggerAtFrameX,
            TriggerAtFrame = TriggerAtFrameX,
            PlayFrame = TriggerAtFrameX,
            FrameOnly = TriggerAtFrameX,
            AtOrAfter = TriggerAtFrameX,
            JustBeforeOrAt = TriggerAtFrameX,
            TriggerAtFrameXOnce = TriggerONCEAtFrameX,
            TriggerBetweenFramesXAndY = TriggerAtFramesXtoY,
            WhenAnimationIsAt = TriggerAtFramesXtoY,
            TriggerAtInterval = TriggerEveryXTicks,
        }

        public Criteria enCriteriaType;
        public string sCustomScript;            //N.A.
        /// <summary>
        /// Index layout depends on the criteria type; Set() grows the array so the internal counter
        /// slots always exist.
        /// </summary>
        public float[] afAlterableValues;       //0 in TriggerOnceAfterXTicks = time after which to trigger, 1 used internally to store ticks passed. 
                                                //TriggerAtFrameX: 0 = Frame, 1 used internally to store ticks passed.
                                                //TriggerYTimesAtFrameX: 0 = Frame, 1 = Amount of times to trigger, 2 used internally to store times already triggered.
                                                //TriggerAtFramesXtoY: 0 = X, 1 = Y.
                                                //TriggerEveryXTicks: 0 = X, 1 = Ticks counter.

        /**<Summary>Trivial tasks associated with loading the criteria: sets local internal variables.</Summary>*/
        public void Set()
        {
            // Callers may pass only the time; the array is widened so index 1 can hold ticks
            // passed. Example: {30} becomes {30, 0}.
            if (enCriteriaType == Criteria.TriggerOnceAfterXTicks && afAlterableValues.Length < 2)
            {
                float fTime = afAlterableValues[0];
                afAlterableValues = new float[2];
                afAlterableValues[0] = fTime;
            }

            // Same widening for the frame number, so index 1 can hold the internal flag and
            // Reset() can clear it.
            if (enCriteriaType == Criteria.TriggerONCEAtFrameX && afAlterableValues.Length < 2)
            {
                float fFrameNumber = afAlterableValues[0];
                afAlterableValues = new float[2];
                afAlterableValues[0] = fFrameNumber;
            }

            // Widened to three so index 2 can count triggers already fired. Example: {5, 2}
            // becomes {5, 2, 0}.
            if (enCriteriaType == Criteria.TriggerYTimesAtFrameX && afAlterableValues.Length < 3)
            {
                float fFrame = afAlterableValues[0];
                float fAmountOfTimes = afAlterableValues[1];
                afAlterableValues = new float[3];
                afAlterableValues[0] = fFrame;
                afAlterableValues[1] = fAmountOfTimes;
            }
        }

        /**<Summary>Counters/switches, reset.</Summary>*/
        public void Reset()
        {
            // Reset assumes Set() already widened the array; without it these indexes would be out
            // of range.
            if (enCriteriaType == Criteria.TriggerOnceAfterXTicks)
                afAlterableValues[1] = 0.0f;

            if (enCriteriaType == Criteria.TriggerONCEAtFrameX)
                afAlterableValues[1] = 0.0f;

            if (enCriteriaType == Criteria.TriggerYTimesAtFrameX)
                afAlterableValues[2] = 0.0f;
        }

        public AnimInsCriteria(Criteria p_enCriteriaType, params float[] p_afAlterableValues)
        {
            enCriteriaType = p_enCriteriaType;
            afAlterableValues = p_afAlterableValues;

            Set();
        }

        /// <summary>
        /// afAlterableValues stays null here, so Set() must not meet a type that reads it; none of
        /// the widened types can be used with this constructor.
        /// </summary>
        public AnimInsCriteria(Criteria p_enCriteriaType, string p_sCustomScript)
        {
            enCriteriaType = p_enCriteriaType;
            sCustomScript = p_sCustomScript;

            Set();
        }
    }

    public class AnimInsEvent
    {
        public delegate void DelegateFunction();

        /// <summary>Animation directions, in the order of the animation direction byte.</summary>
        public enum Direction
        {
            Up,
            Right,
            Down,
            Left,
        }

        public enum EventType
        {
            PlayAnimation,      //Plays an animation in the anim chain or in the attach renderes of the animated rendercomponent.
            AddSmoothPush,
            AdjustPosition,
            SetMoveCancel,
            AttackCancelTrue,
            SpellCancelTrue,
            SetFlashCancel,
            SetRenderWeapon,
            SetRenderHat,
            PlayEffect,
            FreezeFrame,
            SetShield,
            SetBow,           
            CallBackAnimation,  //Goes back chained animation. (Only works if animation wasnt called from server).
            SetWeaponRenderOrder,       
            SetScale,           
            FreezeFrameRandomly,
            AdjustScale,
            SetAlpha,
            AdjustAlpha,
            SetRotation,
            AdjustRotation,
            ResetAnimation,
            LoopXTimes,
            SpecialClass,
            SkipFrameFractions,
            SetCameraShake,
            PlaySound,
            SetMovementSpeed,
            SetMoveColliderWeight,
            CreateGhostImage,
            OverrideHatDirection,
            OverrideHatRotation,
            KillEnemy,
            KillEnemy_Immediate,
            SetServerAnimationSynchInEnemy,
            SetKnockbackResistance,
            ClearAttackphaseHitlist,
            ToBeDestroyed,
            ChangeTimeWarp,
            PlayAnimationOfWantedQuad,
            RepeatFromFrameXYTimes,
            SetVirtualHeight,
            SetOffsetPosition,
            GoToFrame,
            SetDamageNumberOffset,
            CancelCombo,
            RunDelegate,    //Runs the delegate function.
            ReleaseTransformFromMount,
            PlayCue,            //Plays the cue named by the custom script once, at the owner.
            None,
            AttackFrame,
            Shake,
            CreateSpriteBumpWithSpin,
            ClearFromMakeshiftCurrentameFifty,
            ForceAttackSpriteOffset,
            AlterBasicAnimation,
            SwapAnimationFrame,
            ChangeDialougeOptions,
            AddParticleTest,
            SendServer_MessageAtFrame,
            ParticleBurst,
            EnableLayering,
            SpawnEffectAtFeet,
            SoftDeleteRenderComponent,
            RunsAtLoopDL,
            PlayerSpeak,
            FlashRemoteOnce,
            Effect_SmallPoof,
            DisappearGraphics,
            SetAfterImage,
            SendOutsideInstruction,
            RunAnimationFrames,
            ResumePlayback,
            PlayAnimationAndFireNetworkInstruction,
            LoopForward,
            InsertTypeB,
            ExecuteInstruction,
            ECHO_MESSAGE,
            CreateParticle,
            CLASSEVENT,
            BecomeInvisible,
            TrueClearSilent,
            StopSound,
            _WillSetRelativeColorMatrix,
            _IncreaseLightRadius,
            PlayAudio,
            PlaySFX,
            PlaySample,
            Sound,
            PlaySingleSound,
            RegisterSound,
            PlaySoundTillEnd,

            NULL = None,
            SwitchAnimation = PlayAnimation,    //Switches to animation value 0 (restarting it); value 1, if given, is the tick to start at.
            StartAnim = SwitchAnimation,
            ChangeAnimation = SwitchAnimation,
            JumpToFrame = GoToFrame,
            ChangeFrame = GoToFrame,
            FrameNumber = GoToFrame,
            DelayAnimation = FreezeFrame,
            Delay = FreezeFrame,
            PauseAnimation = FreezeFrame,
            HitStop = FreezeFrame,
            FreezeFrameRandom = FreezeFrameRandomly,
            Expire = ToBeDestroyed,
            DestroyParent = ToBeDestroyed,
            SetDespawnFlag = ToBeDestroyed,
            Callback = CallBackAnimation,
            CallbackFromOwner = CallBackAnimation,
            FunctionCall = CallBackAnimation,
            ContinueAnimFunction = CallBackAnimation,
            SoundThatMustBePlayedOftenForGame = PlayCue,
            PlayInterfaceSound = PlayCue,
            FireArbitrarySoundEffect = PlayCue,
            PlaySoundEffect = PlayCue,
        }

        public IEffect xEffect;
        public EventType enEventType;
        public DelegateFunction xDelegateFunction;
        public string sCustomScript = "";
        /// <summary>
        /// Index meaning depends on the event type; constructors below pad the array so internal
        /// slots exist.
        /// </summary>
        public float[] afAlterableValues;    //- Standard (ticks of pushing) 
                                             //  Custom List: 
                                             //   - SetMoveCancel: (0 = SetTo (0: False, 1: True))
                                             //   - Adjustposition: (0 = Dir (0: STATIC, 1: XPOS, 2: XNEG, 3 YPOS, 4 YNEG), dir has to be synched ,1 internal use for ticks pushing)
                                             //   - PlaySound: (0 = cueID)
                                             //   - FreezeFrame: (0 = TicksToFreeze, 1 used internally for ticks frozen, 2 = Should the lower body be frozen)
                                             //   - FreezeFrameRandomly: (0 = TicksToFreeze, 1 used internally for ticks frozen (make negative to enable), 2 = Chance to freeze out of 100, 3 used for internally ticks until next freeze roll) if TicksToFreeze <= 0 then constantly rolling.
                                             //   - SetScale: (0 = x, 1 = y) - POSITION LOCKED
                                             //   - SetShield: (0 = Shield Frame, 1 = Hat Offset x, 2 = Hat Offset y)
                                             //   - SetBow: (0 = bow frame)
                                             //   - SetKnockbackResistance: (0 = how many the resistance should increase)
                                             //   - AdjustScale: (0 = x, 1 = y)
                                             //   - SetAlpha: (0 = alpha)
                                             //   - AdjustAlpha: (0 = alpha change)
                                             //   - SetRotation: (0 = radians)
                                             //   - AdjustRotation: (0 = radians change)
                                             //   - LoopXTimes: (0 = Number of times to repeat, 1 = used internally to count the iterations.)
                                             //   - SkipFrameFractions: (0 = fraction that determines when the current frame is skipped, ergo 3 would mean repeated x frame 1, 4, 3, 1(!), 4...)
                                             //   - SetMovementSpeed: (0 = Set to num)
                                             //   - SetMoveColliderWeight: (0 = Set to num)
                                             //   - CreateGhostImage: (0 = Dirminus, 1 = Dirplus, 2 = interval, 3 = minquads, 4 = maxquads) creates a cool ghost trail.
                                             //   - OverrideHatDirection: (0 = direction)
                                             //   - OverrideHatRotation: (0 = rotation)
                                             //   - SetServerAnimationSynchInEnemy: (0 = True, 1 = False)
                                             //   - ClearAttackphaseHitlist: there is a variant in AI which takes a fixed value which says when to clear the hitlist.
                                             
                                             //   - ChangeTimeWarp: (0 = New Time Warp Value.)
                                             
                                             //   - PlayAnimationOfWantedQuad: (0 = QuadIDtoTagChainedPlayTo)
                                             
                                             //   - RepeatFromFrameXYTimes: (0 = ResetToFrame, 1 = repeat times. 2 used internally for counting repeated times)
                                             
                                             //   - SetVirtualHeight: (0 = virtual height)
                                             
                                             //   - SetOffsetPosition: (0 = xOffset, 1 = yOffset)
                                             //   - GoToFrame: 0 = goto which frame, 1 unused. 

        //CONSTRUCTORS
        public AnimInsEvent()
        { }

        public AnimInsEvent(EventType p_enEventType, params float[] p_afAlterableValues)
        {
            enEventType = p_enEventType;
            afAlterableValues = p_afAlterableValues;

            // A single value means only ticks to freeze; slot 1 is added for the ticks-frozen
            // counter that Reset() clears.
            if (p_enEventType == EventType.FreezeFrame && p_afAlterableValues.Length == 1)
            {
                float fChanceOutOfX = afAlterableValues[0];
                afAlterableValues = new float[2];
                afAlterableValues[0] = fChanceOutOfX;
            }

            // No value means set move cancel to true (1).
            if (p_enEventType == EventType.SetMoveCancel && p_afAlterableValues.Length == 0) //Standard to set it True.
                afAlterableValues = new float[] { 1.0f };

            // Gives a one-slot array so reading the cue at index 0 does not go out of range; the
            // cue defaults to 0.
            if (p_enEventType == EventType.PlaySound && p_afAlterableValues.Length == 0)
            {
                afAlterableValues = new float[1];
            }

            // Adds slot 2 for counting repeats. Example: {4, 2} becomes {4, 2, 0}.
            if (p_enEventType == EventType.RepeatFromFrameXYTimes && p_afAlterableValues.Length == 2)
            {
                float[] afNewValues = new float[3];
                afNewValues[0] = this.afAlterableValues[0];
                afNewValues[1] = this.afAlterableValues[1];
                afAlterableValues = afNewValues;
            }

            // Adds slots 2 and 3; slot 3 starts at -1, the same value Reset() puts back.
            if (p_enEventType == EventType.FreezeFrameRandomly && p_afAlterableValues.Length == 2)
            {
                float[] afNewValues = new float[4];
                afNewValues[0] = this.afAlterableValues[0];
                afNewValues[1] = this.afAlterableValues[1];
                afNewValues[3] = -1.0f;
                afAlterableValues = afNewValues;
            }
        }

        public AnimInsEvent(EventType p_enEventType, string p_sCustomScript, params float[] p_afAlterableValues)
        {
            enEventType = p_enEventType;
            sCustomScript = p_sCustomScript;
            afAlterableValues = p_afAlterableValues;

            if (p_enEventType == EventType.PlaySound && p_afAlterableValues.Length == 0)
            {
                afAlterableValues = new float[1];
            }
        }

        public AnimInsEvent(IEffect p_xEffect, params float[] p_afAlterableValues)
        {
            enEventType = EventType.PlayEffect;
            xEffect = p_xEffect;
            afAlterableValues = p_afAlterableValues;

            // Effects with no values get two zeroed slots so later index reads stay in range.
            if (afAlterableValues.Length == 0)
                afAlterableValues = new float[2];
        }

        /// <summary>
        /// Delegate events leave afAlterableValues null; Clone() relies on this by not copying it.
        /// </summary>
        public AnimInsEvent(DelegateFunction xDelegateFunc)
        {
            xDelegateFunction = xDelegateFunc;
            enEventType = EventType.RunDelegate;
        }

        /**<Summary>Trivial tasks associated with loading the event: resetting counters (reset ticks frozen when freezeframing).</Summary>*/
        public void Reset()
        {
            // Assumes the array was padded to at least two slots by the constructor.
            if (enEventType == EventType.FreezeFrame)
                afAlterableValues[1] = 0.0f;

            if (enEventType == EventType.FreezeFrameRandomly)
            {
                // Needs four slots; only a two-value construction pads to that length.
                afAlterableValues[2] = 0.0f;
                afAlterableValues[3] = -1.0f;
            }
        }

        /**<Summary>Class member to be overriden</Summary>*/
        public virtual void RunSpecialEvent()
        { }
    }
}
