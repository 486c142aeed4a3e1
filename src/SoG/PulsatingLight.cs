/*
 * Scales a light in a repeating cycle of four phases: inflate, hold at full size, deflate, and
 * rest at origin size. The cycle position is iCounter modulo the sum of the four durations, and
 * that sum must be greater than zero. The pulse stops once destruction begins, leaving the base
 * animation in control of the scale.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace SoG
{
    public class PulsatingLight : DynamicLight
    {
        public float fSizeIncrease;
        public int iInflateTime;
        public int iBigTime;
        public int iDeflateTime;
        public int iSmallTime;


        public PulsatingLight(float fSizeIncrease, int iInflateTime, int iBigTime, int iDeflateTime, int iSmallTime)
        {
            xTransform = new TransformComponent(Vector2.Zero);
            xRenderComponent = new AnimatedRenderComponent(this);

            enEntityType = EntityType.DynamicLight;

            this.fSizeIncrease = fSizeIncrease;
            this.iInflateTime = iInflateTime;
            this.iBigTime = iBigTime;
            this.iDeflateTime = iDeflateTime;
            this.iSmallTime = iSmallTime;
        }

        public override void Update()
        {
            base.Update();

            if (bInDestruction)
                return;

            // For example, with fSizeIncrease 0.5 and durations 10, 5, 10 and 5, the total is 30.
            // A counter of 35 gives point 5 and scale ×1.25, point 12 gives ×1.5, point 20 gives
            // ×1.25 while deflating, and point 27 gives the origin scale.
            int iTotalTime = iInflateTime + iBigTime + iDeflateTime + iSmallTime;
            int iPoint = iCounter % iTotalTime;
            Vector2 v2Scale = v2OriginScale;

            if (iPoint < iInflateTime)
                v2Scale = v2OriginScale * (1 + (float)iPoint / iInflateTime * fSizeIncrease);
            else if (iPoint < iInflateTime + iBigTime)
                v2Scale = v2OriginScale * (1 + fSizeIncrease);
            else if (iPoint < iInflateTime + iBigTime + iDeflateTime)
            {
                int iPoint2 = iPoint - iInflateTime - iBigTime;
                v2Scale = v2OriginScale * (1 + fSizeIncrease * (1 - (float)iPoint2 / iDeflateTime));
            }
            else
                v2Scale = v2OriginScale;

            xRenderComponent.v2Scale = v2Scale;
        }

    }
}
