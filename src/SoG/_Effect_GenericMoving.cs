using Microsoft.Xna.Framework;

namespace SoG
{
    // Effect that is generic in a sense that it moves in one direction, and eventually just stops, for example: a broken rock
    // or something and this can be reused for many other instances without making it more specific.
    public class _Effect_GenericMoving : IEffect
    {
        /// <summary>
        /// -1 turns slow-down off; any value from 0 upward starts damping on that frame.
        /// </summary>
        public int iSlowDownAfter = -1;
        float fSlowDownFactor = 0.96f;
        int iCounter = 0;

        public int iFadeOutAfter = -1;
        public int iFadeOutTime = 0;
        public bool bDestroyAfterFadeout = false;
        float fFadeOutStartAlpha = 0.0f;
        bool bFadeOutStarted = false;

        // The velocity (jump) of the stone
        public Vector2 v2SpeedDir;

        public override IEffect Clone()
        {
            return null;
        }

        /// <summary>
        /// Shares the render component's transform, so moving one moves the other.
        /// </summary>
        public _Effect_GenericMoving(RenderComponent xRenderComp, Vector2 v2MoveSpeedDir)
        {
            xRenderComponent = xRenderComp;
            v2SpeedDir = v2MoveSpeedDir;
            xTransform = xRenderComponent.xTransform;
        }

        public void SetSlowDown(int iSlowDownAfter, float fSlowDownFactor = 0.96f)
        {
            this.iSlowDownAfter = iSlowDownAfter;
            this.fSlowDownFactor = fSlowDownFactor;
        }

        public void SetFadeOut(int iFadeOutAfter, int iFadeOutTime, bool bDestroyAfterFadeout)
        {
            this.iFadeOutAfter = iFadeOutAfter;
            this.iFadeOutTime = iFadeOutTime;
            this.bDestroyAfterFadeout = bDestroyAfterFadeout;
            this.bFadeOutStarted = false;
        }

        public override void Update()
        {
            iCounter++;

            // Changing its position "ballistically"
            xRenderComponent.xTransform.v2Pos += v2SpeedDir;

            // This changes its ballistic velocity to make it slow down
            if (iSlowDownAfter >= 0)
            {
                if (iCounter >= iSlowDownAfter)
                {
                    // Exponential damping: with 0.96, speed drops to about 44% after 20 frames.
                    v2SpeedDir *= fSlowDownFactor;
                }
            }

            // This is fadeout
            if (iFadeOutAfter >= 0)
            {
                if (iCounter >= iFadeOutAfter)
                {
                    // Takes the starting alpha on the first fade frame, so the fade scales from
                    // whatever alpha the effect had then.
                    if (!bFadeOutStarted)
                    {
                        fFadeOutStartAlpha = xRenderComponent.fAlpha;
                        bFadeOutStarted = true;
                    }

                    int iTimeCounter = iCounter - iFadeOutAfter;

                    // Linear fade to zero over iFadeOutTime frames; an iFadeOutTime of 0 makes
                    // the effect vanish at once.
                    float fAlpha = iFadeOutTime > 0 ? (1.0f - iTimeCounter / (float)iFadeOutTime) * fFadeOutStartAlpha : 0.0f;

                    xRenderComponent.fAlpha = fAlpha;
                    // Without bDestroyAfterFadeout the alpha keeps dropping below zero and the
                    // effect stays alive.
                    if (fAlpha <= 0 && bDestroyAfterFadeout == true)
                    {
                        this.bToBeDestroyed = true;
                        this.xRenderComponent.Unregister();
                    }
                }
            }

            xRenderComponent.Update();
        }
    }
}
