/*
 * Builds a field of raindrop components and draws all of them through one delegate component on a
 * chosen render layer. Every drop is created in the constructor. Render forwards to each drop in
 * list order, and each drop works out its own moving screen position.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class Effect_RainOverlay : IEffect
    {
        public List<RC_RainOverlay> lxBeamParts = new List<RC_RainOverlay>();
        int iCounter;

        Vector2 v2ParallaxFactor;
        RenderMaster.SubRenderLayer enRenderLayer;

        public override IEffect Clone()
        {
            return null;
        }

        /// <summary>
        /// The default overlay draws above the sorted layer with a parallax factor of 1 on both
        /// axes.
        /// </summary>
        public Effect_RainOverlay()
            : this(RenderMaster.SubRenderLayer.AboveSorted, new Vector2(1,1))
        {
        }

        public DelegateRenderComponent delRC;

        public bool bFirstIn;

        public Effect_RainOverlay(RenderMaster.SubRenderLayer enRenderLayer, Vector2 v2ParallaxFactor)
        {
            this.v2ParallaxFactor = v2ParallaxFactor;
            this.enRenderLayer = enRenderLayer;
            int iWidth = 0;
            int iHeight = 0;
            int iWidthDiff = 40;
            int iHeightDiff = 40;

            // Rows are placed every 40 px while Y is below 700. Within a row, X steps forward by a
            // random 40 to 79 until it reaches 800, so the last drop in each row sits between 800
            // and 878. Each drop's Y gets a random 0 to 39 jitter within its row.
            for (; iHeight < 700; iHeight += iHeightDiff)
            {
                while (iWidth < 800)
                {
                    iWidth += Program.game.randomInVisual.Next(iWidthDiff) + iWidthDiff;
                    RC_RainOverlay rco = new RC_RainOverlay(v2ParallaxFactor);
                    rco.v2StartPos = new Vector2(iWidth, iHeight + Program.game.randomInVisual.Next(iHeightDiff));
                    lxBeamParts.Add(rco);
                    rco.cColor = new Color(205, 255, 254);
                    rco.fAlpha = 0.7f;
                    // The transform stays at zero because each drop is placed from v2StartPos
                    // during its own Render.
                    rco.xTransform = new TransformComponent(Vector2.Zero);
                    rco.fVirtualHeight = 1200;
                }
                // X restarts for each new row.
                iWidth = 0;
            }

            // A single delegate registration means the whole rain field draws at one point within
            // the layer.
            this.delRC = new DelegateRenderComponent(new DelegateRenderComponent.RenderDelegate(Render));
            Program.GetTheGame().xRenderMaster.RegisterComponent(enRenderLayer, delRC);
        }

        public void Render(SpriteBatch spriteBatch)
        {
            int iCount = lxBeamParts.Count;
            for (int i = 0; i < iCount; i++)
            {
                lxBeamParts[i].Render(spriteBatch);
            }
        }
        public override void Update()
        {
            iCounter++;
        }
    }
}
