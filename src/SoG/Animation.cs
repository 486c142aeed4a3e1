/*
 * Describes one sprite-sheet animation and tracks its playback. A caller passes elapsed ticks to
 * Update, which turns them into a frame under the loop setting. Update also counts loops so
 * frame-based instructions can fire again each loop, and recomputes recCurrentFrame, the source
 * rectangle in the texture. CheckLogicFrame applies the same frame mapping but only writes
 * iLogicFrame. The constructor overloads funnel into the two full constructors, and Clone and
 * Reset let a template be copied and replayed with its own state.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SoG
{
    public class Animation
    {
        /// <summary> Player animations that scripted scenes switch to by name: the item-get pose, standing. </summary>
        public static class AnimationIndexInstructions
        {
            public const ushort GrabbedByBishop = 0;
            public const ushort TheTrollDiedInBossFight = 1;
            public const ushort Item1DisplayDefeat = 81;
        }

        /// <summary>
        /// Only four distinct values exist; every alias equals Looping or Clamp, so code testing
        /// enLoopSettings sees just those four. For example, OneShot behaves exactly like Clamp,
        /// and Reverse is Clamp too and does not set bReversePlayback.
        /// </summary>
        public enum LoopSettings
        {
            Looping = 0, Clamp = 1, PingPong = 2, ReturnToIdle = 3,

            Loop = Looping, LoopAll = Looping, LoopForever = Looping, Continue = Looping, Normal = Looping, Reset = Looping,
            OneTime = Clamp, OneShot = Clamp, Playonce = Clamp, PlayOnceThenStop = Clamp, NoLoop = Clamp, HoldLastFrame = Clamp,
            ContinueLastLoop = Clamp, PauseOne = Clamp, Deactivate = Clamp, Linear = Clamp, Reverse = Clamp,
        }
        /// <summary>
        /// Four distinct values; note that UseDefault equals UseCurrentAnimation, not
        /// UseAnimationDefault.
        /// </summary>
        public enum CancelOptions
        {
            UseAnimationDefault, RestartIfPlaying, IgnoreIfPlaying,
            UseCurrentAnimation,    //Uses the cancel options of the animation playing now.

            UseDefault = UseCurrentAnimation,
            CancelIfAlreadyPlayingThis = RestartIfPlaying, Anything = RestartIfPlaying, CanInterrupt = RestartIfPlaying, Cancellable = RestartIfPlaying, CancelImmediately = RestartIfPlaying,
            CancelIfDifferentAndNotAlreadyPlaying = IgnoreIfPlaying, CantCancel = IgnoreIfPlaying, NoCancel = IgnoreIfPlaying, Queue = IgnoreIfPlaying,
        }
        /// <summary>Animation keys shared by simple animated objects.</summary>
        public enum AnimationType : ushort
        {
            Idle,
            Spawn,
        }
        /// <summary>
        /// The facing directions; NumberCommonDirections counts them and stands for "none".
        /// </summary>
        public enum CommonAnimationDirection : byte { Up = AnimationDirection.Up, Right = AnimationDirection.Right, Down = AnimationDirection.Down, Left = AnimationDirection.Left, NumberCommonDirections }
        public const byte DIRECTION_UP = AnimationDirection.Up;
        public const byte DIRECTION_RIGHT = AnimationDirection.Right;
        public const byte DIRECTION_DOWN = AnimationDirection.Down;
        public const byte DIRECTION_LEFT = AnimationDirection.Left;

        public ushort iID;
        /// <summary>
        /// Ticks per frame: the raw frame is ticks × fInnateTimeWarp / iTicksPerFrame, truncated;
        /// with 100, ticks 0 to 99 give frame 0.
        /// </summary>
        public int iTicksPerFrame;
        /// <summary>
        /// Frame count: rendered frames run from 0 to iEndFrame - 1.
        /// </summary>
        public int iEndFrame;
        /// <summary>
        /// Only changes which cell is drawn (frame 0 shows the last cell); the frame counters still
        /// count forward.
        /// </summary>
        public bool bReversePlayback;

        /// <summary>
        /// The raw, unwrapped frame of the last Update. Reset sets it to -1 so the next Update
        /// always recomputes, even at frame 0.
        /// </summary>
        public int iPreviousFrame;

        /// <summary>
        /// The wrapped frame used to pick the cell; behaviours read it to time movement.
        /// </summary>
        public int iRenderedFrame;

        /// <summary>
        /// For Looping only: the number of full passes so far, from total ticks. Update compares it
        /// with iLoopResets.
        /// </summary>
        public int iLoops;

        /// <summary>
        /// Width of one cell
        /// </summary>
        public int iCellWidth;
        /// <summary>
        /// Height of one cell
        /// </summary>
        public int iCellHeight;

        /// <summary>
        /// Width of one cell when rendered
        /// </summary>
        public int iCellRenderWidth;
        /// <summary>
        /// Height of one cell when rendered
        /// </summary>
        public int iCellRenderHeight;

        /// <summary>
        /// Offset to the 0,0 coordinate in the texture where the animation starts
        /// </summary>
        public int iOffsetXOverride;
        /// <summary>
        /// The override offsets are what the source rectangle uses. iOffsetX and iOffsetY keep the
        /// constructor values, while SetLimitedRenderRectangle changes only the overrides.
        /// </summary>
        public int iOffsetYOverride;
        public int iOffsetX;
        public int iOffsetY;
        /// <summary>
        /// How mnany frames until the row ends, and we start at the next row
        /// (note: at the beginning of each new row, the textures starts at 0 + offSetX (horizontal))
        /// </summary>
        public int iFramesPerRow;
        public bool bDisableAnimationMovement;

        public bool bIgnoreSentTicks;
       
        public CancelOptions enCancelOptions;
        public byte byAnimationDirection;
        public Vector2 v2PositionOffset;

        public Rectangle recCurrentFrame;

        public Texture2D txTexture;
        public Texture2D txTwilightTexture;


        public LoopSettings enLoopSettings;

        /// <summary>
        /// -1 means no ticks have passed yet.
        /// </summary>
        public int iLogicFrame = -1;

        public int iMaximumClientPrediction;

        public bool bOverrideRotation;
        public float fRotation;

        /// <summary>
        /// Scales elapsed ticks: 2 plays twice as fast and 0.5 half as fast.
        /// </summary>
        public float fInnateTimeWarp = 1;

        /// <summary>
        /// Behaviours check bIsMoveCancellable before moving or re-planning, as the AI classes here
        /// do.
        /// </summary>
        public bool bIsMoveCancellable;
        public bool bIsSpellCancellable;
        public bool bIsAttackCancellable;
        public bool bIsFlashCancellable;

        public List<AnimationInstruction> lxAnimationInstructions = new List<AnimationInstruction>();

        public SpriteEffects enSpriteEffect;

        /// <summary>
        /// Set by Update when a Clamp or ReturnToIdle animation runs past its last frame; cleared
        /// only by Reset.
        /// </summary>
        public bool bAtEnd;
        /// <summary>
        /// The loop count at which frame-based instructions were last reset.
        /// </summary>
        public int iLoopResets;
        /// <summary>
        /// Rewinds playback and re-arms every instruction. Time warp, offsets, the crop and the
        /// textures are left as they are.
        /// </summary>
        public void Reset()
        {
            bAtEnd = false;
            iLoops = 0;
            iLoopResets = 0;
            iPreviousFrame = -1;
            iRenderedFrame = 0;
            bDisableAnimationMovement = false;
            ResetInstructions();
        }
        /// <summary>
        /// A copy with its own playback state and its own instructions.
        /// </summary>
        public Animation Clone()
        {
            // MemberwiseClone copies the value fields and shares references such as the textures.
            // The instruction list is replaced by per-instruction clones so firing state is not
            // shared between copies.
            Animation xCopy = (Animation)MemberwiseClone();
            xCopy.lxAnimationInstructions = lxAnimationInstructions.ConvertAll(xIns => xIns.Clone());
            return xCopy;
        }

        public void SetRotationOverride(float fRot)
        {
            bOverrideRotation = true;
            fRotation = fRot;
        }

        /// <summary>
        /// Treats the whole texture as one cell and one frame at 100 ticks, played once, with no
        /// move, spell or attack cancel.
        /// </summary>
        public Animation(ushort p_iID, byte p_byAnimationDirection, Texture2D p_txTexture, Vector2 p_v2PositionOffset)
        {
            iID = p_iID;
            txTexture = p_txTexture;
            iTicksPerFrame = 100;
            iEndFrame = 1;
            iCellRenderHeight = iCellHeight = txTexture.Height;
            iCellRenderWidth = iCellWidth = txTexture.Width;
            iOffsetX = 0;
            iOffsetY = 0;
            iOffsetXOverride = 0;
            iOffsetYOverride = 0;
            enLoopSettings = LoopSettings.Clamp;
            iFramesPerRow = 1;
            v2PositionOffset = p_v2PositionOffset;
            enCancelOptions = CancelOptions.IgnoreIfPlaying;
            bIsMoveCancellable = false;
            bIsSpellCancellable = false;
            byAnimationDirection = p_byAnimationDirection;
        }


        /// <summary>
        /// Full form where attack cancel follows the move-cancel flag.
        /// </summary>
        public Animation(ushort p_iID, byte p_byAnimationDirection, Texture2D p_txTexture, Vector2 p_v2PositionOffset, int p_iTicksPerFrame, int p_iEndFrame, int p_iCellWidth,
            int p_iCellHeight, int p_iOffsetX, int p_iOffsetY, int p_iFramesPerRow,
            LoopSettings p_enLoopSettings, CancelOptions p_enDefaultCancelOptions,
            bool p_bIsMoveCancellable, bool p_bIsSpellCancellable, params AnimationInstruction[] p_axAnimationInstructions)
        {
            iID = p_iID;
            txTexture = p_txTexture;

            iTicksPerFrame = p_iTicksPerFrame;
            iEndFrame = p_iEndFrame;

            iCellRenderHeight = iCellHeight = p_iCellHeight;
            iCellRenderWidth = iCellWidth = p_iCellWidth;

            iCellRenderWidth = iCellWidth = p_iCellWidth;

            iOffsetX = p_iOffsetX;
            iOffsetY = p_iOffsetY;
            iOffsetXOverride = p_iOffsetX;
            iOffsetYOverride = p_iOffsetY;
            enLoopSettings = p_enLoopSettings;
            iFramesPerRow = p_iFramesPerRow;
            v2PositionOffset = p_v2PositionOffset;
            enCancelOptions = p_enDefaultCancelOptions;

            lxAnimationInstructions = p_axAnimationInstructions.ToList<AnimationInstruction>();

            bIsAttackCancellable = bIsMoveCancellable = p_bIsMoveCancellable;

            bIsSpellCancellable = p_bIsSpellCancellable;
            byAnimationDirection = p_byAnimationDirection;
        }

        /// <summary>
        /// Full form with separate move, attack and spell cancel flags.
        /// </summary>
        public Animation(ushort p_iID, byte p_byAnimationDirection, Texture2D p_txTexture, Vector2 p_v2PositionOffset, int p_iTicksPerFrame, int p_iEndFrame, int p_iCellWidth,
          int p_iCellHeight, int p_iOffsetX, int p_iOffsetY, int p_iFramesPerRow,
          LoopSettings p_enLoopSettings, CancelOptions p_enDefaultCancelOptions,
          bool p_bIsMoveCancellable, bool p_bIsAttackCancellable, bool p_bIsSpellCancellable, params AnimationInstruction[] p_axAnimationInstructions)
        {
            iID = p_iID;
            txTexture = p_txTexture;

            iTicksPerFrame = p_iTicksPerFrame;
            iEndFrame = p_iEndFrame;

            iCellRenderHeight = iCellHeight = p_iCellHeight;
            iCellRenderWidth = iCellWidth = p_iCellWidth;

            iOffsetX = p_iOffsetX;
            iOffsetY = p_iOffsetY;
            iOffsetXOverride = p_iOffsetX;
            iOffsetYOverride = p_iOffsetY;
            enLoopSettings = p_enLoopSettings;
            iFramesPerRow = p_iFramesPerRow;
            v2PositionOffset = p_v2PositionOffset;
            enCancelOptions = p_enDefaultCancelOptions;

            lxAnimationInstructions = p_axAnimationInstructions.ToList<AnimationInstruction>();
            bIsAttackCancellable = p_bIsAttackCancellable;
            bIsMoveCancellable = p_bIsMoveCancellable;

            bIsSpellCancellable = p_bIsSpellCancellable;
            byAnimationDirection = p_byAnimationDirection;
        }

        /// <summary>
        /// The short form: offsets default to 0, all frames in one row, playing once, and
        /// cancellable by moving and by spells.
        /// </summary>
        public Animation(ushort p_iID, byte p_byAnimationDirection, Texture2D p_txTexture, Vector2 p_v2PositionOffset, int p_iTicksPerFrame, int p_iEndFrame, int p_iCellWidth,
            int p_iCellHeight, int p_iOffsetX = 0, int p_iOffsetY = 0, int p_iFramesPerRow = 0,
            LoopSettings p_enLoopSettings = LoopSettings.Clamp, CancelOptions p_enDefaultCancelOptions = CancelOptions.IgnoreIfPlaying, bool p_bIsMoveCancellable = true)
            : this(p_iID, p_byAnimationDirection, p_txTexture, p_v2PositionOffset, p_iTicksPerFrame, p_iEndFrame, p_iCellWidth, p_iCellHeight, p_iOffsetX, p_iOffsetY,
                  p_iFramesPerRow == 0 ? p_iEndFrame : p_iFramesPerRow, p_enLoopSettings, p_enDefaultCancelOptions, p_bIsMoveCancellable, true)
        {
        }

        /// <summary>
        /// Chains to the form where attack cancel follows move cancel, with IgnoreIfPlaying, so
        /// move, attack and spell cancel are all true.
        /// </summary>
        public Animation(ushort p_iID, byte p_byAnimationDirection, Texture2D p_txTexture, Vector2 p_v2PositionOffset, int p_iTicksPerFrame, int p_iEndFrame, int p_iCellWidth,
            int p_iCellHeight, int p_iOffsetX, int p_iOffsetY, int p_iFramesPerRow, LoopSettings p_enLoopSettings, params AnimationInstruction[] p_axAnimationInstructions)
            : this(p_iID, p_byAnimationDirection, p_txTexture, p_v2PositionOffset, p_iTicksPerFrame, p_iEndFrame, p_iCellWidth, p_iCellHeight, p_iOffsetX, p_iOffsetY,
                  p_iFramesPerRow, p_enLoopSettings, CancelOptions.IgnoreIfPlaying, true, true, p_axAnimationInstructions)
        {
        }

        public const ushort iSTART_ZERO = 0;

        /// <summary>
        /// The named form of the scripted scenes: the values stand in the order of the full form
        /// (ticks per frame, end frame, cell width, cell height, offsets, frames per row).
        /// </summary>
        public Animation(ushort p_iID, byte p_byAnimationDirection, Texture2D p_txTexture, Vector2 v2Center, int iFrames, int iWidth, int iHeight,
            int iFrameWidth, int iFrameHeight, int iFrameStart, int iTpf, params AnimationInstruction[] xInstructions)
            : this(p_iID, p_byAnimationDirection, p_txTexture, v2Center, iFrames, iWidth, iHeight, iFrameWidth, iFrameHeight, iFrameStart, iTpf, LoopSettings.Clamp, xInstructions)
        {
        }

        /// <summary>
        /// Passes its arguments positionally into the full form: frames as ticks per frame,
        /// frameFrequency as end frame, width and height as the cell size, verticalOffset as the X
        /// offset, horizontalOffset as the Y offset and totalBytes as frames per row. A null cancel
        /// becomes UseAnimationDefault, and null instructions are dropped.
        /// </summary>
        public Animation(ushort p_iID, byte p_byAnimationDirection, Texture2D p_txTexture, Vector2 p_v2PositionOffset, int frames, int frameFrequency, int width,
            int height, int verticalOffset, int horizontalOffset, int totalBytes, LoopSettings looping, CancelOptions? cancel, bool FlipHorizontally, bool FlipVertically,
            AnimationInstruction instructions = null, AnimationInstruction xNextInstruction = null)
            : this(p_iID, p_byAnimationDirection, p_txTexture, p_v2PositionOffset, frames, frameFrequency, width, height, verticalOffset, horizontalOffset, totalBytes,
                  looping, cancel ?? CancelOptions.UseAnimationDefault, true, true, new AnimationInstruction[] { instructions, xNextInstruction }.Where(x => x != null).ToArray())
        {
            // The flip flags are combined with OR; both false gives SpriteEffects.None.
            enSpriteEffect = (FlipHorizontally ? SpriteEffects.FlipHorizontally : SpriteEffects.None) | (FlipVertically ? SpriteEffects.FlipVertically : SpriteEffects.None);
        }

        /// <summary>
        /// Starts at frame iSwitchToFrame when it is not 0.
        /// </summary>
        public Animation(ushort p_iID, byte p_byAnimationDirection, Texture2D p_txTexture, Vector2 p_v2PositionOffset, int p_iTicksPerFrame, int p_iEndFrame, int p_iCellWidth,
            int p_iCellHeight, int iOffsetX = 0, int iOffsetY = 0, int iFramesPerRow = 0, LoopSettings loopSettings = LoopSettings.Clamp, int iSwitchToFrame = 0, params AnimationInstruction[] iInstructions)
            : this(p_iID, p_byAnimationDirection, p_txTexture, p_v2PositionOffset, p_iTicksPerFrame, p_iEndFrame, p_iCellWidth, p_iCellHeight, iOffsetX, iOffsetY,
                  iFramesPerRow == 0 ? p_iEndFrame : iFramesPerRow, loopSettings, iInstructions)
        {
            // Inserted at index 0 so the start jump comes before any supplied instructions; a
            // frames-per-row value of 0 means all frames in one row.
            if (iSwitchToFrame != 0)
                lxAnimationInstructions.Insert(0, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, iSwitchToFrame)));
        }

        public Animation(ushort p_iID, byte p_byAnimationDirection, Texture2D p_txTexture, Vector2 p_v2PositionOffset, int p_iTicksPerFrame, int p_iEndFrame, int p_iCellWidth,
            int p_iCellHeight, int p_iOffsetX, int p_iOffsetY, int p_iFramesPerRow, LoopSettings p_enLoopSettings, CancelOptions p_enDefaultCancelOptions, bool? bStraightAlpha, bool bIgnoreTime = false)
            : this(p_iID, p_byAnimationDirection, p_txTexture, p_v2PositionOffset, p_iTicksPerFrame, p_iEndFrame, p_iCellWidth, p_iCellHeight, p_iOffsetX, p_iOffsetY,
                  p_iFramesPerRow, p_enLoopSettings, p_enDefaultCancelOptions, true, true)
        {
            // Only this overload sets bIgnoreSentTicks; the bStraightAlpha argument is not read.
            bIgnoreSentTicks = bIgnoreTime;
        }

        /// <summary>
        /// Same mapping as Update without touching iPreviousFrame, iLoops, bAtEnd or the rectangle;
        /// zero ticks give -1.
        /// </summary>
        public void CheckLogicFrame(float p_fPassedTicks)
        {
            if (p_fPassedTicks == 0)
            {
                iLogicFrame = -1;
                return;
            }
          
                iLogicFrame = (int)(p_fPassedTicks * fInnateTimeWarp / iTicksPerFrame);

                if (enLoopSettings == LoopSettings.PingPong)
                {
                    // PingPong repeats every 2 × iEndFrame - 1 raw frames and folds the second
                    // half back. With iEndFrame 4 the period is 7, and raw frames 0 to 6 map to 0,
                    // 1, 2, 3, 3, 2, 1, so the last frame shows twice and frame 0 once per cycle.
                    iLogicFrame %= iEndFrame * 2 - 1;
                    if (iLogicFrame >= iEndFrame)
                    {
                        iLogicFrame = iEndFrame - ((iLogicFrame % iEndFrame) + 1);
                    }
                }
                else if (enLoopSettings == LoopSettings.Clamp || enLoopSettings == LoopSettings.ReturnToIdle)
                {
                    // Clamp and ReturnToIdle hold the last frame: with iEndFrame 4 and 100 ticks
                    // per frame, 500 ticks give raw 5, which becomes 3.
                    if (iLogicFrame >= iEndFrame)
                    {
                        iLogicFrame = iEndFrame - 1;
                    }
                }
                else if (enLoopSettings == LoopSettings.Looping)
                {
                    iLogicFrame %= iEndFrame;
                }
           
        }

        /// <summary>
        /// Column is frame % iFramesPerRow and row is frame / iFramesPerRow, stepping by the full
        /// cell size but sized by the render size, so a crop keeps the grid. Example: frame 5 with
        /// 4 per row and 32×32 cells at offset 0 gives (32, 32).
        /// </summary>
        public void UpdateRecCurrentFrame()
        {
             if (!bReversePlayback)
             {
                 recCurrentFrame = new Rectangle(iOffsetXOverride + (iRenderedFrame % iFramesPerRow) * iCellWidth,
                        iOffsetYOverride + (iRenderedFrame / iFramesPerRow) * iCellHeight, iCellRenderWidth, iCellRenderHeight);

             }
             else
             {
                 int iF = iEndFrame - 1 - iRenderedFrame;
                  recCurrentFrame = new Rectangle(iOffsetXOverride + (iF % iFramesPerRow) * iCellWidth,
                        iOffsetYOverride + iF / iFramesPerRow * iCellHeight, iCellRenderWidth, iCellRenderHeight);
             }
        }

        public void Update(float p_fPassedTicks)
        {
            // The raw frame is computed from total elapsed ticks, not by adding to the last frame,
            // so skipped ticks jump straight to the right frame. Negative ticks are treated as
            // frame 0.
            int iFrame = (int)(p_fPassedTicks * fInnateTimeWarp / iTicksPerFrame);

            if (iFrame < 0)
            {
                iFrame = 0;
            }
            // The unchanged check uses the raw frame before wrapping, so a looping animation still
            // updates when it wraps back to the same rendered frame.
            if (iFrame == iPreviousFrame)
            {
                return;
            }

            iPreviousFrame = iFrame;
            if (enLoopSettings == LoopSettings.PingPong)
            {
                // Same PingPong folding as CheckLogicFrame (iEndFrame 4 gives 0, 1, 2, 3, 3, 2,
                // 1).
                iFrame %= iEndFrame * 2 - 1;
                if (iFrame >= iEndFrame)
                {
                    iFrame = iEndFrame - ((iFrame % iEndFrame) + 1);
                }
            }
            else if (enLoopSettings == LoopSettings.Clamp || enLoopSettings == LoopSettings.ReturnToIdle)
            {
                if (iFrame >= iEndFrame)
                {
                    bAtEnd = true;
                    iFrame = iEndFrame - 1;
                }
            }
            else if (enLoopSettings == LoopSettings.Looping)
            {
                // Example: raw frame 9 with iEndFrame 4 gives iLoops 2 and rendered frame 1.
                iLoops = iFrame / iEndFrame;
                iFrame %= iEndFrame;
            }
            if (iFrame < 0)
            {
                iFrame = 0;
            }
            // When a new loop begins, frame-triggered instructions are re-armed so they fire
            // again. A jump across several loops re-arms them only once.
            if (iLoops > iLoopResets)
            {
                ResetInstructions_Loop();
                iLoopResets = iLoops;
            }


            iRenderedFrame = iFrame;

            UpdateRecCurrentFrame();
        }
        /// <summary>
        /// Crops what is drawn from each cell without changing the cell step. It takes effect on
        /// the next UpdateRecCurrentFrame, and Reset does not undo it.
        /// </summary>
        public void SetLimitedRenderRectangle(Rectangle recPart)
        {
            iOffsetXOverride = recPart.X;
            iOffsetYOverride = recPart.Y;
            iCellRenderWidth = recPart.Width;
            iCellRenderHeight = recPart.Height;
        }
        /// <summary>
        /// Re-arms only instructions triggered at a frame, a frame range or Y times at a frame;
        /// others, such as start-triggered ones, keep their state across loops.
        /// </summary>
        public void ResetInstructions_Loop()
        {
          
                foreach (AnimationInstruction xInstruction in lxAnimationInstructions)
                {
                    if (xInstruction.xCriteria.enCriteriaType == AnimInsCriteria.Criteria.TriggerAtFrameX ||
                        xInstruction.xCriteria.enCriteriaType == AnimInsCriteria.Criteria.TriggerAtFramesXtoY ||
                        xInstruction.xCriteria.enCriteriaType == AnimInsCriteria.Criteria.TriggerYTimesAtFrameX)
                    {
                        xInstruction.Reset();
                    }
                }
        }
        /// <summary>
        /// Re-arms every instruction regardless of its trigger; Reset uses this.
        /// </summary>
        public void ResetInstructions()
        {
           
                foreach (AnimationInstruction xInstruction in lxAnimationInstructions)
                {
                    xInstruction.Reset();
                }
        }
    }
}
