/*
 * Creates an RC_ArrowTrail behind an arrow, registers it for sorted rendering and fades it out.
 * The owner sets the trail length through SetProgress each frame. Fade starts a 30-frame alpha
 * ramp, after which the effect marks itself for destruction. Finish also sets bEnded, so later
 * SetProgress calls are ignored and the trail stops growing while it fades.
 */
using Microsoft.Xna.Framework;

namespace SoG
{
    public class Effect_ArrowTrail : IEffect
    {
        public string sAsset;
        public int iFrameCount;
        public float fTargetYOffset;
        

        public override IEffect Clone()
        {
            return null;
        }
        public bool bStartFade;
        public bool bEnded;
        public int iEndCounter;
        public Vector2 v2Start;
        public Effect_ArrowTrail(_Spells_ArrowInstance xInst, byte byDirection, int iCharge)
        {
            RC_ArrowTrail arctr = new RC_ArrowTrail(byDirection, iCharge);
            arctr.xTransform = new TransformComponent(xInst.xTransform.v2Pos);
            this.xRenderComponent = arctr;
            arctr.v2StartPos = xInst.xTransform.v2Pos;
            Vector2 v2Offset = Vector2.Zero;
            // Direction 1 and 3 shift Y by 4 and 5, direction 0 shifts X by 4, and any other value
            // shifts X by 5; direction 1 then also gets X 7. The offset is subtracted from the
            // start point below.
            if (byDirection == 1)
                v2Offset.Y = 4;
            else if (byDirection == 3)
                v2Offset.Y = 5;
            else if (byDirection == 0)
                v2Offset.X = 4;
            else
                v2Offset.X = 5;

            if (byDirection == 1)
                v2Offset.X = 7;
            // The start point is the arrow's position plus its render offset and its current
            // animation's position offset, minus the direction offset.
            arctr.v2StartPos += xInst.xRenderComponent.v2OffsetRenderPos + xInst.xRenderComponent.GetCurrentAnimation().v2PositionOffset - v2Offset;
            arctr.fVirtualHeight = xInst.xRenderComponent.fVirtualHeight;

            v2Start = xInst.xTransform.v2Pos;

            Program.GetTheGame().xRenderMaster.RegisterSortedRenderComponent(this.xRenderComponent);
        }
        /// <summary>
        /// Builds the same trail from an explicit position and offset; here the offset is added,
        /// not subtracted.
        /// </summary>
        public Effect_ArrowTrail(Vector2 v2Pos, Vector2 v2Offset, float fVirtualHeight, byte byDirection, int iCharge)
        {
            RC_ArrowTrail arctr = new RC_ArrowTrail(byDirection, iCharge);
            arctr.xTransform = new TransformComponent(v2Pos);
            this.xRenderComponent = arctr;
            arctr.v2StartPos = v2Pos;
            arctr.v2StartPos += v2Offset;
            arctr.fVirtualHeight = fVirtualHeight;

            v2Start = v2Pos;

            Program.GetTheGame().xRenderMaster.RegisterSortedRenderComponent(this.xRenderComponent);
        }
        public override void Update()
        {
            
            if (bStartFade)
            {
                iEndCounter++;
                if (iEndCounter > 0)
                {
                    // Alpha falls linearly with the counter; for example, frame 15 gives 0.5 and
                    // frame 30 gives 0, which is also the frame that destroys the effect.
                    float fAlpha = 1.0f - iEndCounter / 30.0f;
                    xRenderComponent.fAlpha = fAlpha;
                }
                if (iEndCounter >= 30)
                    bToBeDestroyed = true;
            }
        }
        public void SetProgress(float fProgress)
        {
            if (!bEnded)
                ((RC_ArrowTrail)xRenderComponent).fProgress = fProgress;
        }
        public void Fade()
        {
            bStartFade = true;
        }
        public void Finish()
        {
            bEnded = true;
            Fade();
        }
    }
}
