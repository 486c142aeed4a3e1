/*
 * Defines a player-specific Animation that draws its frames from a PlayerAnimationTextureSet
 * instead of a single texture. Both constructors forward every frame, cell, loop, cancel and
 * instruction parameter to the Animation base with null in the texture slot, then store the
 * texture set. The second one also sets fInnateTimeWarp after the base constructor has run.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace SoG
{
    /**<Summary>Animation to store a reference to a full animation texture set (full texture set of all animation frames) to be used by the PlayerRenderComponent
     * as well as the standard ANIMATION parameters.</Summary>*/
    public class PlayerAnimation : Animation
    {
        /// <summary>
        /// Holds the frames this animation renders from, because the base texture argument is
        /// always null for this type.
        /// </summary>
        public PlayerAnimationTextureSet xTextureSet;

        /// <summary>
        /// Does not touch fInnateTimeWarp; use the other overload when a time warp must be set.
        /// </summary>
        public PlayerAnimation(ushort p_iID, byte p_byAnimationDirection, PlayerAnimationTextureSet p_txTextureSet, Vector2 p_v2PositionOffset, int p_iTicksPerFrame, int p_iEndFrame,
            int p_iCellWidth, int p_iCellHeight, int p_iOffsetX, int p_iOffsetY, int p_iFramesPerRow, LoopSettings p_enLoopSettings, CancelOptions p_enDefaultCancelOptions, bool p_bIsMoveCancellable,
            bool p_bIsAttackCancellable, bool p_bIsSpellCancellable, params AnimationInstruction[] p_axAnimationInstructions)
            : base(p_iID, p_byAnimationDirection, null, p_v2PositionOffset, p_iTicksPerFrame, p_iEndFrame, p_iCellWidth, p_iCellHeight, p_iOffsetX, p_iOffsetY, p_iFramesPerRow,
                    p_enLoopSettings, p_enDefaultCancelOptions, p_bIsMoveCancellable, p_bIsAttackCancellable, p_bIsSpellCancellable, p_axAnimationInstructions)
        {
            xTextureSet = p_txTextureSet;
        }

        public PlayerAnimation(ushort p_iID, byte p_byAnimationDirection, PlayerAnimationTextureSet p_txTextureSet, Vector2 p_v2PositionOffset, int p_iTicksPerFrame, int p_iEndFrame,
        int p_iCellWidth, int p_iCellHeight, int p_iOffsetX, int p_iOffsetY, int p_iFramesPerRow, LoopSettings p_enLoopSettings, CancelOptions p_enDefaultCancelOptions, bool p_bIsMoveCancellable,
        bool p_bIsAttackCancellable, bool p_bIsSpellCancellable, float p_fInnateTimeWarp, params AnimationInstruction[] p_axAnimationInstructions)
            : base(p_iID, p_byAnimationDirection, null, p_v2PositionOffset, p_iTicksPerFrame, p_iEndFrame, p_iCellWidth, p_iCellHeight, p_iOffsetX, p_iOffsetY, p_iFramesPerRow,
                    p_enLoopSettings, p_enDefaultCancelOptions, p_bIsMoveCancellable, p_bIsAttackCancellable, p_bIsSpellCancellable, p_axAnimationInstructions)
        {
            xTextureSet = p_txTextureSet;
            // Assigned after the base call, so it replaces any value the base constructor left
            // there.
            fInnateTimeWarp = p_fInnateTimeWarp;
        }
    }
}
