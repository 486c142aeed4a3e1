/*
 * Animates a render component's alpha over the effect's lifetime: an optional linear fade-in, a
 * hold, then a fixed alpha drop on each update until the alpha reaches zero. At that point the
 * effect flags itself for destruction and unregisters the component. Both constructors set the
 * starting alpha and register the component with the render master. Update also calls the
 * component's own Update each tick, so the component needs no separate driver.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class _Effect_GenericFadeOut : IEffect
    {
        private int iCounter;
        private int iFadeOutAt;
        private float fFadeOutSpeed;
        /// <summary>
        /// Number of ticks the fade-in lasts; zero or less skips the fade-in and keeps the starting
        /// alpha.
        /// </summary>
        public int iFadeIn;

        public override IEffect Clone()
        {
            return null;
        }

        public _Effect_GenericFadeOut(RenderComponent xRenderComp, int iFadeOutAt, float fFadeOutSpeed, float fStartAlpha)
        {
            xRenderComponent = xRenderComp;
            this.iFadeOutAt = iFadeOutAt;
            this.fFadeOutSpeed = fFadeOutSpeed;
            xRenderComp.fAlpha = fStartAlpha;
            Program.GetTheGame().xRenderMaster.RegisterSortedRenderComponent(xRenderComponent);
        }

        public _Effect_GenericFadeOut(RenderComponent xRenderComp, int iFadeOutAt, float fFadeOutSpeed, float fStartAlpha, RenderMaster.SubRenderLayer enLayer)
        {
            xRenderComponent = xRenderComp;
            this.iFadeOutAt = iFadeOutAt;
            this.fFadeOutSpeed = fFadeOutSpeed;
            xRenderComp.fAlpha = fStartAlpha;

            // Any layer other than BelowSorted falls back to the sorted list.
            if (enLayer == RenderMaster.SubRenderLayer.BelowSorted)
                Program.GetTheGame().xRenderMaster.RegisterBelowSorted(xRenderComponent);
            else
                Program.GetTheGame().xRenderMaster.RegisterSortedRenderComponent(xRenderComponent);
        }

        public override void Update()
        {
            iCounter++;

            if (iFadeIn > 0 && iCounter <= iFadeIn)
            {
                // Overrides the starting alpha while it runs. With iFadeIn 10, tick 5 gives alpha
                // 0.5.
                xRenderComponent.fAlpha = (iCounter / (float)iFadeIn);
            }

            if (iCounter >= iFadeOutAt)
            {
                // With speed 0.05 and alpha 1, the alpha reaches zero 20 ticks after iFadeOutAt.
                xRenderComponent.fAlpha -= fFadeOutSpeed;

                if (xRenderComponent.fAlpha <= 0f)
                {
                    this.bToBeDestroyed = true;
                    this.xRenderComponent.Unregister();
                }
            }

            xRenderComponent.Update();
        }
    }
}
