/*
 * Builds the player's shield animation table. For each of four facings it creates raise, hold,
 * lower, walk, hit and break animations and stores them in numbered slots of one render component.
 * The animations are linked only through their instruction lists, which name other slots by
 * number. Raising sets the shield state to 2 and then 1 and hands off to the hold loop. A hit also
 * returns to the hold loop. Lowering sets the state to 0, and both lowering and breaking end by
 * playing slot 0 to 3 for the same facing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Lidgren.Network;
using System.Windows.Forms;
using System.Security.Cryptography;

namespace SoG
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>

    ////////////////////////////////////////////////////////////////////////
    /// 
    /// MAIN CLASS 
    /// 
    ////////////////////////////////////////////////////////////////////////

    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Assigns a new PlayerAnimation to each shield slot of xAnimlol.dixAnimations; xPlayerView
        /// is used only as the first argument of every _Animations_GetAnimationSet call. Each
        /// constructor's first argument repeats its slot number, and its second is the facing
        /// index: 0 for Up, 1 for Right, 2 for Down, 3 for Left, in every group here. PlayAnimation
        /// events name their targets by raw number (20 + facing for hold, facing alone for the end
        /// of a lowering or break). Moving any slot therefore means editing every instruction that
        /// points at it, or the chain jumps to the wrong animation.
        /// </summary>
        public void _Animations_SetShield(PlayerView xPlayerView, PlayerRenderComponent xAnimlol)
        {
            ///////////////
            /// Thats a shield!
            /// 
            ///     First we raise the shield towards our body and after that we switch to the idle shield animation of that direction
            /// 
            /// ATK_SHIELD_FW
            xAnimlol.dixAnimations[16] = new PlayerAnimation(16, 0, _Animations_GetAnimationSet(xPlayerView, "ShieldPull", "Up", false, false, true, false),
                new Vector2(15f, 30f), 4, 2, 25, 33, 0, 0, 2,
                Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, false,
                new AnimationInstruction[] {
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.SetShield, 2)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.SetShield, 1)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 20)),
                                    });

            /// 3 More Directions
            /// 
            /// ATK_SHIELD_RT

            xAnimlol.dixAnimations[17] = new PlayerAnimation(17, 1, _Animations_GetAnimationSet(xPlayerView, "ShieldPull", "Right", false, false, true, false),
new Vector2(12f, 30f), 4, 2, 24, 33, 0, 0, 2,
Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, false,
new AnimationInstruction[] {
                new AnimationInstruction(new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.SetShield, 2)),
                new AnimationInstruction(new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.SetShield, 1)),
                new AnimationInstruction(new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 21)),
});

            /// ATK_SHIELD_DW
            xAnimlol.dixAnimations[18] = new PlayerAnimation(18, 2, _Animations_GetAnimationSet(xPlayerView, "ShieldPull", "Down", false, false, true, false),
new Vector2(13f, 34f), 4, 2, 26, 41, 0, 0, 2,
Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, false,
new AnimationInstruction[] {
                new AnimationInstruction(new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.SetShield, 2)),
                new AnimationInstruction(new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.SetShield, 1)),
                new AnimationInstruction(new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 22)),
});

            /// ATK_SHIELD_LT
            xAnimlol.dixAnimations[19] = new PlayerAnimation(19, 3, _Animations_GetAnimationSet(xPlayerView, "ShieldPull", "Right", false, false, true, false),
new Vector2(12f, 30f), 4, 2, 24, 33, 0, 0, 2,
Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, false,
new AnimationInstruction[] {
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.SetShield, 2)),
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.SetShield, 1)),
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 23)),
});
            // The flip is set after the assignment above because that assignment puts a new object
            // at slot 19. Set any earlier, it would land on whatever object was there before and
            // be lost. Slot 19 repeats slot 17's "Right" sprite set and numeric arguments,
            // differing only in facing index 3 and hold target 23. Mirroring is what turns it into
            // the left-facing raise.
            xAnimlol.dixAnimations[19].enSpriteEffect = SpriteEffects.FlipHorizontally;
            ///////////////
            /// When Shielding
            /// 

            ///  IDLE_SHIELD_FW
            xAnimlol.dixAnimations[20] = new PlayerAnimation(20, 0, _Animations_GetAnimationSet(xPlayerView, "ShieldIdle", "Up", false, false, true, false), new Vector2(15f, 30f), 4, 1, 25, 33, 0, 0, 1,
                Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, true, new AnimationInstruction[0]);

            /// IDLE_SHIELD_RT
            xAnimlol.dixAnimations[21] = new PlayerAnimation(21, 1, _Animations_GetAnimationSet(xPlayerView, "ShieldIdle", "Right", false, false, true, false), new Vector2(12f, 30f), 4, 1, 24, 33, 0, 0, 1,
                Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, true, new AnimationInstruction[0]);

            /// IDLE_SHIELD_DW
            xAnimlol.dixAnimations[22] = new PlayerAnimation(22, 2, _Animations_GetAnimationSet(xPlayerView, "ShieldIdle", "Down", false, false, true, false), new Vector2(13f, 34f), 4, 1, 26, 41, 0, 0, 1,
                Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, true, new AnimationInstruction[0]);

            /// IDLE_SHIELD_LT
            xAnimlol.dixAnimations[23] = new PlayerAnimation(23, 3, _Animations_GetAnimationSet(xPlayerView, "ShieldIdle", "Right", false, false, true, false), new Vector2(12f, 30f), 4, 1, 24, 33, 0, 0, 1,
                Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, true, new AnimationInstruction[0]);
            // The hold animations carry empty instruction lists and loop, so they run until
            // something plays another slot. The raise and hit for facing f both end in slot 20 +
            // f. For example, left raise 19 and left hit 35 both lead to slot 23. This slot is the
            // "Right" hold mirrored, like slot 19.
            xAnimlol.dixAnimations[23].enSpriteEffect = SpriteEffects.FlipHorizontally;

            /// ///////////
            /// ///////////
            /// 
            /// This means're removing shield, so we must setup reverse-playback animations
            /// 

            /// ATK_SHIELD_PULLBACK_FW
            xAnimlol.dixAnimations[24] = new PlayerAnimation(24, 0, _Animations_GetAnimationSet(xPlayerView, "ShieldPull", "Up", false, false, true, false),
                new Vector2(15f, 30f), 4, 2, 25, 33, 0, 0, 2,
                Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, false,
                new AnimationInstruction[] {
                    new AnimationInstruction(new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.SetShield, 0)),
                    new AnimationInstruction(new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 0)),
                });
            // Slot 24 is built with exactly the same sprite set and numeric arguments as raise
            // slot 16. Reverse playback is therefore the only thing that makes it a lowering,
            // running the raise frames backwards. SetShield 0 fires at start, so the shield state
            // drops before the motion ends. At the end it plays slot 0, the slot equal to its
            // facing index. Like the flips, this flag must be set after the constructor call that
            // replaces the slot.
            xAnimlol.dixAnimations[24].bReversePlayback = true;

            /// ATK_SHIELD_PULLBACK_RT
            xAnimlol.dixAnimations[25] = new PlayerAnimation(25, 1, _Animations_GetAnimationSet(xPlayerView, "ShieldPull", "Right", false, false, true, false),
new Vector2(12f, 30f), 4, 2, 24, 33, 0, 0, 2,
Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, false,
new AnimationInstruction[] {
                    new AnimationInstruction(new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.SetShield, 0)),
                    new AnimationInstruction(new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1)),
});
            // Lowering follows the rule slot = 24 + f with end target f. For the right facing, f =
            // 1 gives slot 25, which ends in slot 1. The arguments copy raise slot 17, so both
            // must stay in step when the sprites change.
            xAnimlol.dixAnimations[25].bReversePlayback = true;

            /// ATK_SHIELD_PULLBACK_DW

            xAnimlol.dixAnimations[26] = new PlayerAnimation(26, 2, _Animations_GetAnimationSet(xPlayerView, "ShieldPull", "Down", false, false, true, false),
new Vector2(13f, 34f), 4, 2, 26, 41, 0, 0, 2,
Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, false,
new AnimationInstruction[] {
                    new AnimationInstruction(new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.SetShield, 0)),
                    new AnimationInstruction(new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 2)),
});
            // Slot 26 replays the "Down" raise frames of slot 18 backwards and ends in slot 2,
            // following the same 24 + f rule with f = 2.
            xAnimlol.dixAnimations[26].bReversePlayback = true;

            /// ATK_SHIELD_PULLBACK_LT

            xAnimlol.dixAnimations[27] = new PlayerAnimation(27, 3, _Animations_GetAnimationSet(xPlayerView, "ShieldPull", "Right", false, false, true, false),
new Vector2(12f, 30f), 4, 2, 24, 33, 0, 0, 2,
Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, false,
new AnimationInstruction[] {
                    new AnimationInstruction(new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.SetShield, 0)),
                    new AnimationInstruction(new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 3)),
});
            // Slot 27 needs both settings. The mirror turns the "Right" frames into the left
            // facing, and reverse playback turns the raise into a lowering. Without the flip, the
            // lowering would show facing right even though it ends in left slot 3.
            xAnimlol.dixAnimations[27].enSpriteEffect = SpriteEffects.FlipHorizontally;
            // With reversal, slot 27 runs slot 19's frames backwards, sets SetShield 0 at start
            // and plays slot 3 at the end.
            xAnimlol.dixAnimations[27].bReversePlayback = true;
            /// ///////////
            /// ///////////
            /// 
            /// On Shield-user:
            /// 

            ///MOVE_SHIELD_FW
            xAnimlol.dixAnimations[28] = new PlayerAnimation(28, 0, _Animations_GetAnimationSet(xPlayerView, "ShieldWalk/Up", "Up", false, false, false, false),
                new Vector2(15f, 30f), 4, 10, 24, 35, 0, 0, 10,
                Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, true,
                new AnimationInstruction[] {
                    new AnimationInstruction(new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtFrameX, 3), new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, 5, 3)),
                    new AnimationInstruction(new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtFrameX, 8), new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, 5, 3)),
                }
                );


            ///MOVE_SHIELD_RT
            xAnimlol.dixAnimations[29] = new PlayerAnimation(29, 1, _Animations_GetAnimationSet(xPlayerView, "ShieldWalk/Right", "Right", false, false, false, false),
new Vector2(14f, 30f), 4, 10, 26, 34, 0, 0, 10,
Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, true,
new AnimationInstruction[] {
                    new AnimationInstruction(new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtFrameX, 3), new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, 5, 3)),
                    new AnimationInstruction(new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtFrameX, 8), new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, 5, 3)),
}
);

            ///MOVE_SHIELD_DW
            xAnimlol.dixAnimations[30] = new PlayerAnimation(30, 2, _Animations_GetAnimationSet(xPlayerView, "ShieldWalk/Down", "Down", false, false, false, false),
new Vector2(10f, 28f), 4, 10, 18, 31, 0, 0, 10,
Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, true,
new AnimationInstruction[] {
                    new AnimationInstruction(new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtFrameX, 3), new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, 5, 3)),
                    new AnimationInstruction(new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtFrameX, 8), new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, 5, 3)),
}
);

            ///MOVE_SHIELD_LT
            xAnimlol.dixAnimations[31] = new PlayerAnimation(31, 3, _Animations_GetAnimationSet(xPlayerView, "ShieldWalk/Right", "Right", false, false, false, false),
new Vector2(12f, 30f), 4, 10, 26, 34, 0, 0, 10,
Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, true,
new AnimationInstruction[] {
                    new AnimationInstruction(new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtFrameX, 3), new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, 5, 3)),
                    new AnimationInstruction(new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtFrameX, 8), new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, 5, 3)),
});
            // The walk slots 28 to 31 loop. Each issues CallBackAnimation with arguments 5 and 3
            // when frame 3 or frame 8 is reached, so the callback fires twice per pass. Unlike the
            // other groups, these take their sprite sets from the "ShieldWalk/Up",
            // "ShieldWalk/Right" and "ShieldWalk/Down" paths, and all four flags of
            // _Animations_GetAnimationSet are false. Slot 31 is not a numeric copy of slot 29: its
            // Vector2 starts at 12 rather than 14. When editing one side, check the other side
            // explicitly. As elsewhere, the mirror is applied only after the slot is assigned.
            xAnimlol.dixAnimations[31].enSpriteEffect = SpriteEffects.FlipHorizontally;
            /// ///////////
            /// ///////////
            /// 
            /// ON Shield Damage
            /// 

            /// HURT_SHIELD_UP
            xAnimlol.dixAnimations[32] = new PlayerAnimation(32, 0, _Animations_GetAnimationSet(xPlayerView, "ShieldDamage", "Up", false, false, false, false),
new Vector2(14f, 28f), 4, 4, 23, 32, 0, 0, 4,
Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, false,
new AnimationInstruction[] {
                new AnimationInstruction(new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 20)),
});

            /// HURT_SHIELD_RT
            xAnimlol.dixAnimations[33] = new PlayerAnimation(33, 1, _Animations_GetAnimationSet(xPlayerView, "ShieldDamage", "Right", false, false, false, false),
new Vector2(13f, 30f), 4, 4, 27, 34, 0, 0, 4,
Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, false,
new AnimationInstruction[] {
                new AnimationInstruction(new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 21)),
});

            /// HURT_SHIELD_DW
            xAnimlol.dixAnimations[34] = new PlayerAnimation(34, 2, _Animations_GetAnimationSet(xPlayerView, "ShieldDamage", "Down", false, false, false, false),
new Vector2(10f, 28f), 4, 4, 23, 32, 0, 0, 4,
Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, false,
new AnimationInstruction[] {
                new AnimationInstruction(new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 22)),
});

            /// HURT_SHIELD_LT
            xAnimlol.dixAnimations[35] = new PlayerAnimation(35, 3, _Animations_GetAnimationSet(xPlayerView, "ShieldDamage", "Right", false, false, false, false),
new Vector2(14f, 30f), 4, 4, 27, 34, 0, 0, 4,
Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, false,
new AnimationInstruction[] {
                new AnimationInstruction(new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 23)),
});
            // The hit animations 32 to 35 clamp rather than loop. They have no SetShield event, so
            // they leave the shield state as it was, and at the end they return to hold slot 20 +
            // f. For example, slot 35 leads to 23. Slot 35 reuses the "Right" hit sprites, but its
            // Vector2 x is 14 against slot 33's 13, so mirrored entries keep their own numbers.
            // The flip here again has to follow the assignment.
            xAnimlol.dixAnimations[35].enSpriteEffect = SpriteEffects.FlipHorizontally;

            /// ////////////////////////
            /// Shield Break with shakes...?
            /// 

            ///  ATK_SHIELD_BREAK_UP
            xAnimlol.dixAnimations[52] = new PlayerAnimation(52, 0, _Animations_GetAnimationSet(xPlayerView, "ShieldBreak", "Up", false, false, true, false),
                new Vector2(14f, 31f), 4, 12, 27, 37, 0, 0, 15,
                Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, false,
                new AnimationInstruction[] {
                    new AnimationInstruction(new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtFramesXtoY, 1, 3), new AnimInsEvent(AnimInsEvent.EventType.Shake, 0, 7)),
                    new AnimationInstruction(new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtFramesXtoY, 4, 5), new AnimInsEvent(AnimInsEvent.EventType.Shake, 0, 4)),
                    new AnimationInstruction(new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtFrameXOnce, 6), new AnimInsEvent(AnimInsEvent.EventType.Shake, 0, 3)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(new SortedAnimated(SortedAnimated.SortedAnimatedEffects._HitEffect_ShieldBreak), 0, 0)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFramesXtoY, 1, 5), new AnimInsEvent(new SortedAnimated(SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke), -1, 0)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFramesXtoY, 1, 5), new AnimInsEvent(new SortedAnimated(SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke), 2, -2)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 0)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 1), new AnimInsEvent(AnimInsEvent.EventType.PlaySound, "Shield_Break", 0f)),
});

            ///  ATK_SHIELD_BREAK_RT
            xAnimlol.dixAnimations[53] = new PlayerAnimation(53, 1, _Animations_GetAnimationSet(xPlayerView, "ShieldBreak", "Right", false, false, true, false),
new Vector2(13f, 30f), 4, 12, 26, 34, 0, 0, 15,
Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, false,
new AnimationInstruction[] {
                    new AnimationInstruction(new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtFramesXtoY, 1, 3), new AnimInsEvent(AnimInsEvent.EventType.Shake, -6, 0)),
                    new AnimationInstruction(new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtFramesXtoY, 4, 5), new AnimInsEvent(AnimInsEvent.EventType.Shake, -3, 0)),
                    new AnimationInstruction(new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtFrameXOnce, 6), new AnimInsEvent(AnimInsEvent.EventType.Shake, -2, 0)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(new SortedAnimated(SortedAnimated.SortedAnimatedEffects._HitEffect_ShieldBreak), 0, 0)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFramesXtoY, 1, 5), new AnimInsEvent(new SortedAnimated(SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke), 0, -1)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFramesXtoY, 1, 5), new AnimInsEvent(new SortedAnimated(SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke), 2, 2)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 1), new AnimInsEvent(AnimInsEvent.EventType.PlaySound, "Shield_Break", 0f)),
});

            ///  ATK_SHIELD_BREAK_DW
            xAnimlol.dixAnimations[54] = new PlayerAnimation(54, 2, _Animations_GetAnimationSet(xPlayerView, "ShieldBreak", "Down", false, false, true, false),
new Vector2(15f, 32f), 4, 12, 29, 38, 0, 0, 15,
Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, false,
new AnimationInstruction[] {
                    new AnimationInstruction(new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtFramesXtoY, 1, 3), new AnimInsEvent(AnimInsEvent.EventType.Shake, 0, -7)),
                    new AnimationInstruction(new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtFramesXtoY, 4, 5), new AnimInsEvent(AnimInsEvent.EventType.Shake, 0, -4)),
                    new AnimationInstruction(new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtFrameXOnce, 6), new AnimInsEvent(AnimInsEvent.EventType.Shake, 0, -3)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(new SortedAnimated(SortedAnimated.SortedAnimatedEffects._HitEffect_ShieldBreak), 0, 0)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFramesXtoY, 1, 5), new AnimInsEvent(new SortedAnimated(SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke), 2, 0)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFramesXtoY, 1, 5), new AnimInsEvent(new SortedAnimated(SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke), -1, 2)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 2)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 1), new AnimInsEvent(AnimInsEvent.EventType.PlaySound, "Shield_Break", 0f)),
});

            ///  ATK_SHIELD_BREAK_LT
            xAnimlol.dixAnimations[55] = new PlayerAnimation(55, 3, _Animations_GetAnimationSet(xPlayerView, "ShieldBreak", "Right", false, false, true, false),
new Vector2(13f, 30f), 4, 12, 26, 34, 0, 0, 15,
Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, false,
new AnimationInstruction[] {
                    new AnimationInstruction(new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtFramesXtoY, 1, 3), new AnimInsEvent(AnimInsEvent.EventType.Shake, 6, 0)),
                    new AnimationInstruction(new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtFramesXtoY, 4, 5), new AnimInsEvent(AnimInsEvent.EventType.Shake, 3, 0)),
                    new AnimationInstruction(new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtFrameXOnce, 6), new AnimInsEvent(AnimInsEvent.EventType.Shake, 2, 0)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(new SortedAnimated(SortedAnimated.SortedAnimatedEffects._HitEffect_ShieldBreak), 0, 0)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFramesXtoY, 1, 5), new AnimInsEvent(new SortedAnimated(SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke), 0, 2)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFramesXtoY, 1, 5), new AnimInsEvent(new SortedAnimated(SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke), -2, -1)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 3)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 1), new AnimInsEvent(AnimInsEvent.EventType.PlaySound, "Shield_Break", 0f)),
});
            // Each break slot shakes along its facing: Up (0, 7), Right (-6, 0), Down (0, -7),
            // Left (6, 0). The shake weakens in three steps: frames 1 to 3, then frames 4 to 5,
            // then once at frame 6. That gives 7, 4, 3 for vertical facings and 6, 3, 2 for
            // horizontal ones. The left slot writes its own shake signs and its two ground-smoke
            // offsets, (0, 2) and (-2, -1), rather than reusing slot 53's. Every break starts the
            // shield-break hit effect, plays "Shield_Break" at frame 1, spawns two ground smokes
            // on frames 1 to 5, and finally plays slot f. Slot 55 is mirrored only after it is
            // assigned.
            xAnimlol.dixAnimations[55].enSpriteEffect = SpriteEffects.FlipHorizontally;
        }

    }
}
