/*
 * After an optional delay, grows every listed render component from a start scale to an end scale,
 * either uniformly or along one axis. OnAdd applies the start scale, and the watcher destroys
 * itself once iFadeInEnd counted frames have passed.
 */
using System.Collections.Generic;
using SoG;
using Microsoft.Xna.Framework;

namespace Watchers
{
    public class ScaleInRenderComponent_Multiple : Watcher
    {
        public int iCounter;
        public int iFadeInEnd;
        public List<RenderComponent> lrc;
        public float fStartScale;
        public int iDelayBeforeStart;
        public float fEndScale;
        private DimensionToScale enToScale;

        public bool bOnlyHorizontal;
        public bool bOnlyVertical;

        public ScaleInRenderComponent_Multiple(List<RenderComponent> rcComponent, int iFadeInEnd, float fStartScale = 0f, int iDelayBeforeStart = 0, DimensionToScale enToScale = DimensionToScale.Both, float fEndScale = 1)
        {
            this.iFadeInEnd = iFadeInEnd;
            this.lrc = rcComponent;
            this.fStartScale = fStartScale;
            this.iDelayBeforeStart = iDelayBeforeStart;
            this.enToScale = enToScale;
            this.fEndScale = fEndScale;
            this.bCheckConflicts = true;
        }

        public override void OnAdd()
        {
            foreach (RenderComponent rc in lrc)
            {
                // OnAdd sets the uniform fScale even in the single-axis modes.
                rc.fScale = fStartScale;
            }
        }

        public override void Update()
        {
            if (iDelayBeforeStart > 0)
            {
                iDelayBeforeStart--;
                return;
            }
            iCounter += 1;
            // Progress is the counted frames over the total. Frame 5 of 20 gives 0.25.
            float fGlobalScale = iCounter / (float)iFadeInEnd;
            foreach (RenderComponent rc in lrc)
            {
                if (this.enToScale == DimensionToScale.Both)
                {
                    // Goes from start to end linearly. Start 0, end 2 and progress 0.25 give 0.5.
                    rc.fScale = fStartScale + (fEndScale- fStartScale) * fGlobalScale;
                }
                else if (this.enToScale == DimensionToScale.OnlyHorizontal)
                {
                    // In single-axis mode the start scale is a fraction, and the whole vector,
                    // including the fixed axis, is multiplied by fEndScale. Start 0.5, end 2 and
                    // progress 0.5 give (1.5, 2).
                    rc.v2Scale = new Vector2(fStartScale + (1-fStartScale) * fGlobalScale, 1) * fEndScale;
                }
                else if (this.enToScale == DimensionToScale.OnlyVertical)
                {
                    rc.v2Scale = new Vector2(1, fStartScale + (1 - fStartScale) * fGlobalScale) * fEndScale;
                }
            }
            if (iCounter >= iFadeInEnd)
            {
                this.bToBeDestroyed = true;
            }
        }

        public enum DimensionToScale : int
        {
            Both,
            OnlyHorizontal,
            OnlyVertical
        }
    }
}
