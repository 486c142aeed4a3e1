/*
 * Shrinks a render component's scale linearly to zero over a number of frames, after an optional
 * delay and optionally along X only, then can flag an entity for destruction. Another
 * ScaleOutRenderComponent on the same component makes this one mark itself for destruction.
 */
using Microsoft.Xna.Framework;
using SoG;

namespace Watchers
{
    public class ScaleOutRenderComponent : Watcher
    {
        public int iCounter;
        public int iFadeOutEnd;
        public RenderComponent rc;
        public float fStartScale = 1.0f;

        public int iDelayBeforeStart;

        public IEntity xDestroyAtEnd;

        public bool bHorizontalOnly;

        public ScaleOutRenderComponent(RenderComponent rcComponent, int iFadeOutEnd, float fStartScale = 1.0f, bool bHorizontalOnly = false, int iDelayBeforeStart = 0, IEntity xDestroyAtEnd = null)
        {
            this.fStartScale = fStartScale;
            this.iFadeOutEnd = iFadeOutEnd;
            rc = rcComponent;
            this.bHorizontalOnly = bHorizontalOnly;
            this.iDelayBeforeStart = iDelayBeforeStart;
            this.xDestroyAtEnd = xDestroyAtEnd;

            this.bCheckConflicts = true;
        }

        public override void OnAdd()
        {
            rc.fScale = this.fStartScale;
        }

        public override void CheckConflict(Watcher xWatcherToAdd)
        {
            if (xWatcherToAdd is ScaleOutRenderComponent)
            {
                if (rc == (xWatcherToAdd as ScaleOutRenderComponent).rc)
                {
                    bToBeDestroyed = true;
                }
            }
        }

        public override void Update()
        {
            if (iDelayBeforeStart > 0)
            {
                iDelayBeforeStart--;
                return;
            }

            iCounter++;
            // The counter advances first, so Update never writes the start scale itself;
            // iFadeOutEnd 4 with fStartScale 2 gives 1.5, 1.0, 0.5, 0.
            float fCurrentScale = 1.0f - (iCounter / (float)iFadeOutEnd);
            fCurrentScale *= fStartScale;
            if (!bHorizontalOnly)
            {
                rc.fScale = fCurrentScale;
            }
            else
            {
                // Horizontal mode keeps the existing Y scale and rewrites only X.
                rc.v2Scale = new Vector2(fCurrentScale, rc.v2Scale.Y);                
            }
            if (iCounter >= iFadeOutEnd)
            {
                // The final frame sets the uniform fScale to 0 in both modes.
                rc.fScale = 0.0f;
                bToBeDestroyed = true;
                if (xDestroyAtEnd != null)
                {
                    xDestroyAtEnd.bToBeDestroyed = true;
                }
            }
        }
    }
}
