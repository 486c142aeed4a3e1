/*
 * Bobs a render component up and down along a sine wave with amplitude fMaxOffset and a period of
 * iCycleTime ticks. One constructor builds a static texture sprite at a position and registers it
 * for sorted rendering. The other wraps an existing render component without registering it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class Effect_FloatyThing : IEffect
    {
        /// <summary>
        /// A nonzero starting counter shifts the phase; iCycleTime/4 starts the sprite at its top.
        /// </summary>
        public int iCounter, iCycleTime;
        public float fMaxOffset;

        public override IEffect Clone()
        {
            return null;
        }
        private Effect_FloatyThing(float fMaxOffset, int iCycleTime, int iCounter = 0)
        {
            this.fMaxOffset = fMaxOffset;
            this.iCycleTime = iCycleTime;
            this.iCounter = iCounter;
        }
        public Effect_FloatyThing(Vector2 v2Pos, string sStaticAsset, float fVirtualHeight, float fMaxOffset, int iCycleTime, int iCounter = 0, bool bTwilightOnly = false)
            : this(fMaxOffset, iCycleTime, iCounter)
        {
            var arc = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(sStaticAsset), new TransformComponent(v2Pos));
            xTransform = arc.xTransform;
            arc.fVirtualHeight = fVirtualHeight;
            xRenderComponent = arc;
            // In twilight-only mode the texture moves to txTwilightRender, and the normal texture
            // becomes RenderMaster's null texture.
            if (bTwilightOnly)
            {
                arc.txTwilightRender = arc.txTexture;
                arc.txTexture = RenderMaster.txNullTex_ForceRender;
            }
            Program.game.xRenderMaster.RegisterSortedRenderComponent(arc);
        }
        public Effect_FloatyThing(RenderComponent rc, float fMaxOffset, int iCycleTime, int iCounter = 0)
            : this(fMaxOffset, iCycleTime, iCounter)
        {
            this.xRenderComponent = rc;
            this.xTransform = xRenderComponent.xTransform;
        }
        public override void Update()
        {
            iCounter++;
            // With iCycleTime 60 and fMaxOffset 4, counter 15 gives +4, 30 gives 0, 45 gives -4,
            // and 60 returns to 0. Only the Y offset is overwritten each tick.
            float fNewOffset = (float)Math.Sin((iCounter / (float)iCycleTime) * MathHelper.TwoPi);
            xRenderComponent.v2OffsetRenderPos.Y = fNewOffset * fMaxOffset;
        }
    }
}
