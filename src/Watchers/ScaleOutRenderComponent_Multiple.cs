/*
 * After an optional delay, shrinks every listed render component from fStartScale down to zero
 * over iFadeOutEnd frames, either uniformly or along X only. On the last frame it destroys itself
 * and flags the optional entity list for destruction.
 */
using System.Collections.Generic;
using SoG;
using Microsoft.Xna.Framework;

namespace Watchers
{
    public class ScaleOutRenderComponent_Multiple : Watcher
    {
        public int iCounter;
        public int iFadeOutEnd;
        public List<RenderComponent> lrc;
        public int iDelayBeforeStart;
        public List<IEntity> lxDestroyAtEnd;
        public bool bHorizontalOnly;
        /// <summary>
        /// The constructor always overwrites this initializer.
        /// </summary>
        public float fStartScale = 1;

        public ScaleOutRenderComponent_Multiple(List<RenderComponent> lrcComponent, int iFadeOutEnd, float fStartScale, bool bHorizontalOnly = false, int iDelayBeforeStart = 0, List<IEntity> lxDestroyAtEnd = null)
        {
            this.fStartScale = fStartScale;
            this.iFadeOutEnd = iFadeOutEnd;
            this.lrc = lrcComponent;
            this.bHorizontalOnly = bHorizontalOnly;
            this.iDelayBeforeStart = iDelayBeforeStart;
            this.lxDestroyAtEnd = lxDestroyAtEnd;
            this.bCheckConflicts = true;
        }

        public override void OnAdd()
        {
            foreach (RenderComponent rc in this.lrc)
            {
                rc.fScale = fStartScale;
            }
        }


        public override void Update()
        {
            if (this.iDelayBeforeStart > 0)
            {
                this.iDelayBeforeStart--;
                return;
            }
            iCounter += 1;
            // Start 1.5, 30 frames and frame 10 give (1 - 1/3) × 1.5 = 1.0. The last frame reaches
            // 0.
            float fFinal = 1 - iCounter / (float)iFadeOutEnd;
            fFinal *= fStartScale;
            foreach (RenderComponent rc in lrc)
            {
                if (!bHorizontalOnly)
                {
                    rc.fScale = fFinal;
                }
                else
                {
                    // Horizontal-only mode keeps each component's current Y scale.
                    rc.v2Scale = new Vector2(fFinal, rc.v2Scale.Y);
                }
            }
            if (iCounter >= iFadeOutEnd)
            {
                this.bToBeDestroyed = true;
                if(lxDestroyAtEnd != null)
                {
                    foreach(IEntity x in lxDestroyAtEnd)
                    {
                        x.bToBeDestroyed = true;
                    }
                }
            }
        }
    }
}
