/*
 * Adds steady drift to the fading ghost by moving its render offset each tick after the base fade
 * runs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class VFX_GenericGhostImage_MemoryVersion : VFX_GenericGhostImage
    {
        /// <summary>
        /// Added to the render offset once per Update, so the total drift grows with the number of
        /// ticks the ghost lives.
        /// </summary>
        public Vector2 v2FlowDir;
        public VFX_GenericGhostImage_MemoryVersion(Vector2 v2Pos, RenderComponent xParent, float fFadeSpeed, float fStartAlpha, Color cCol, Vector2 v2FlowDir) : base(v2Pos, xParent, fFadeSpeed, fStartAlpha, cCol)
        {
            this.v2FlowDir = v2FlowDir;
        }

        /// <summary>
        /// In the plain ghost colour (azure).
        /// </summary>
        public VFX_GenericGhostImage_MemoryVersion(Vector2 v2Pos, RenderComponent xParent, float fFadeSpeed, float fStartAlpha, Vector2 v2FlowDir) : this(v2Pos, xParent, fFadeSpeed, fStartAlpha, Color.Azure, v2FlowDir)
        {
        }

        public override void Update()
        {
            base.Update();
            // This shifts the draw offset, not the transform, so the ghost keeps its anchor while
            // its image slides away.
            xRenderComponent.v2OffsetRenderPos += v2FlowDir;
        }
    }
}
