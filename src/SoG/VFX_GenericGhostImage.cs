/*
 * Leaves a fading copy of another render component's image at a fixed spot. Each constructor wraps
 * the parent in a SnatchRenderComponent tied to its own transform, copies the parent's depth and
 * offset, sets tint and starting alpha, and registers the copy with the sorted render master.
 * Every Update lowers alpha by fFadeSpeed and can also grow or shrink the scale. The effect flags
 * itself for destruction once alpha drops below zero.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class VFX_GenericGhostImage : IEffect
    {
        public int iCounter;
        public bool bSnatchedTexture;
        public float fScaleChange;

        public override IEffect Clone()
        {
            return null;
        }

        /// <summary>
        /// Passes three floats, so it resolves to the overload that takes a scale change, with no
        /// scale change and the default azure tint.
        /// </summary>
        public VFX_GenericGhostImage(Vector2 v2Pos, RenderComponent xParent) : this(v2Pos, xParent, 0.03f, 0.7f, 0f)
        {
        }


        public VFX_GenericGhostImage(Vector2 v2Pos, RenderComponent xParent, float fFadeSpeed = 0.03f, float fStartAlpha = 0.7f, float fScaleChange = 0)
        {
            xTransform = new TransformComponent(v2Pos);

            SnatchRenderComponent xSRC = new SnatchRenderComponent(xParent, xTransform);
            xRenderComponent = xSRC;
            // Sits one virtual-height unit below the parent, so the copy sorts as a separate layer
            // next to its source.
            xRenderComponent.fVirtualHeight = xParent.fVirtualHeight - 1f;
            xRenderComponent.cColor = Color.Azure;
            xRenderComponent.fAlpha = fStartAlpha;
            xRenderComponent.v2OffsetRenderPos = xParent.v2OffsetRenderPos;

            this.fFadeSpeed = fFadeSpeed;
            this.fScaleChange = fScaleChange;

            Program.GetTheGame().xRenderMaster.RegisterSortedRenderComponent(xRenderComponent);
        }


        public VFX_GenericGhostImage(Vector2 v2Pos, RenderComponent xParent, Color cOverlayColor, float fFadeSpeed = 0.03f, float fStartAlpha = 0.7f, float fScaleChange = 0)
        {
            xTransform = new TransformComponent(v2Pos);

            SnatchRenderComponent xSRC = new SnatchRenderComponent(xParent, xTransform);
            xRenderComponent = xSRC;
            xRenderComponent.fVirtualHeight = xParent.fVirtualHeight - 1f;
            xRenderComponent.cColor = Color.Azure;
            xRenderComponent.fAlpha = fStartAlpha;
            xRenderComponent.v2OffsetRenderPos = xParent.v2OffsetRenderPos;
            // Unlike the other constructors, this one also gives the snatched image an overlay
            // colour.
            xSRC.cOverlayColor = cOverlayColor;

            this.fFadeSpeed = fFadeSpeed;
            this.fScaleChange = fScaleChange;

            Program.GetTheGame().xRenderMaster.RegisterSortedRenderComponent(xRenderComponent);
        }


        /// <summary>
        /// Takes the tint from the caller instead of azure. It never sets fScaleChange, so it stays
        /// 0 and Update never rescales.
        /// </summary>
        public VFX_GenericGhostImage(Vector2 v2Pos, RenderComponent xParent, float fFadeSpeed, float fStartAlpha, Color cCol)
        {
            xTransform = new TransformComponent(v2Pos);

            SnatchRenderComponent xSRC = new SnatchRenderComponent(xParent, xTransform);
            xRenderComponent = xSRC;
            xRenderComponent.fVirtualHeight = xParent.fVirtualHeight - 1f;
            xRenderComponent.cColor = cCol;
            xRenderComponent.fAlpha = fStartAlpha;
            xRenderComponent.v2OffsetRenderPos = xParent.v2OffsetRenderPos;

            this.fFadeSpeed = fFadeSpeed;

            Program.GetTheGame().xRenderMaster.RegisterSortedRenderComponent(xRenderComponent);
        }

        /// <summary>
        /// Amount of alpha removed per Update. With the defaults, 0.7 at 0.03 per tick goes
        /// negative on about the 24th Update.
        /// </summary>
        public float fFadeSpeed = 0.03f;
        public override void Update()
        {
            if (fScaleChange != 0)
            {
                xRenderComponent.fScale += fScaleChange;
            }
            xRenderComponent.fAlpha -= fFadeSpeed;
            // Clamps to 0 on the tick the effect is flagged, so the last frame never draws with
            // negative alpha.
            if (xRenderComponent.fAlpha < 0) { xRenderComponent.fAlpha = 0; bToBeDestroyed = true; }
        }
    }
}
