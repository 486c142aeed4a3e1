/*
 * Bobs three stacked animated sprites up and down on a 60-frame sine wave and pulses their
 * shadow's scale in step. The shadow is registered as a layer-60 shadow when the watcher is
 * constructed.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SoG;

namespace Watchers
{
    public class FlashbackOrbEffect : Watcher
    {
        // Variables
        public List<SortedAnimated> lxEffects = new List<SortedAnimated>();
        private StaticRenderComponent xShadow;
        public int iCounter;

        // Methods
        public FlashbackOrbEffect(SortedAnimated x1, SortedAnimated x2, SortedAnimated x3, StaticRenderComponent xShadowRC, float fVirtualHeight = 0.0f)
            : base()
        {
            // A virtual height of zero keeps the sprites' own heights; any other value h gives
            // them h, h + 1 and h + 2.
            if (fVirtualHeight != 0.0f)
            {
                x1.xRenderComponent.fVirtualHeight = fVirtualHeight;
                x2.xRenderComponent.fVirtualHeight = fVirtualHeight + 1.0f;
                x3.xRenderComponent.fVirtualHeight = fVirtualHeight + 2.0f;
            }
            lxEffects.Add(x1);
            lxEffects.Add(x2);
            lxEffects.Add(x3);
            xShadow = xShadowRC;
            xShadow.v2Offset = new Vector2(12.0f, 29.0f);
            Program.game.xRenderMaster.RegisterShadowLayer(xShadow, 60);
        }

        public override void Update()
        {
            iCounter++;

            int iValue = iCounter % 60;

            // At frame 15 of each cycle the sine is 1, which lifts the sprites by 2 and scales the
            // shadow to 1.0; at frame 45 they drop by 2 and the shadow shrinks to 0.8.
            float fOffset = (float)Math.Sin(iValue / 60.0f * MathHelper.TwoPi);
            float fSize = fOffset * 2.0f;
            foreach (SortedAnimated rm in lxEffects)
            {
                rm.xRenderComponent.v2OffsetRenderPos.Y = fSize;
            }
            xShadow.fScale = fOffset * 0.1f + 0.90f;
        }
    }
}
