/*
 * Makes a render component bob up and down around a fixed lift above its transform, with an
 * optional shadow whose scale pulses in step. OnAdd sets the starting lift and, only for a
 * positive shadow scale, creates and registers the shadow. Update then advances a frame counter
 * and drives both the render offset and the shadow scale from one sine wave.
 */
using System;
using Microsoft.Xna.Framework;
using SoG;

namespace Watchers
{
    public class FloatInAirWatcher : Watcher
    {
        RenderComponent rcShadow;
        RenderComponent rcFlyingThing;

        int iCounter;

        float fFloatDistance;

        int iCycleTime;

        float fMiddleOffset;

        float fShadowScale;

        public FloatInAirWatcher(RenderComponent rcFlyingThing, float fFloatHeight, float fFloatGuppDistance, int iCycleTime, float fShadowScale = 0)
        {
            this.fMiddleOffset = fFloatHeight;
            this.fFloatDistance = fFloatGuppDistance;
            this.iCycleTime = iCycleTime;
            this.fShadowScale = fShadowScale;

            this.rcFlyingThing = rcFlyingThing;
        }

        public override void OnAdd()
        {
            rcFlyingThing.v2OffsetRenderPos.Y = -fMiddleOffset;


            if (fShadowScale > 0)
            {
                rcShadow = new StaticRenderComponent(CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Tai Ming/Moss/Attack/Spore/Shadow"), rcFlyingThing.xTransform);
                rcShadow.fScale = fShadowScale;
                rcShadow.fAlpha = .8f;
                Program.game.xRenderMaster.RegisterShadowLayer(rcShadow, 60);
            }
        }

        public override void Update()
        {
            iCounter++;

            // Phase within the cycle, in [0,1). For example, a 60-frame cycle at counter 15 gives
            // 0.25, which the sine turns into 1, the largest offset.
            float fPercentage = (iCounter % iCycleTime) / (float)iCycleTime;


            fPercentage = (float)Math.Sin(fPercentage * Utility.TWOPI);


            rcFlyingThing.v2OffsetRenderPos.Y = -fMiddleOffset + fPercentage * fFloatDistance;


            if (rcShadow != null)
            {
                // The scale swings from 0.7 to 1.1 times the base and centres on 0.9. For example,
                // a sine of -1 gives s - 0.1s - 0.2s.
                rcShadow.fScale = fShadowScale + ((-.1f * fShadowScale) + (fPercentage * (.2f * fShadowScale)));
            }
        }
    }
}
