/*
 * Freezes a render component's animation on one of the given frames. OnAdd records which animation
 * is active. Each Update ends the watcher if another animation has started, or sets
 * fAnimationTimeWarp to 0 and ends when the current frame matches a listed one. The two
 * constructors fill either rc or rcP, and the rc path is checked first. With neither set, Update
 * does nothing and the watcher stays.
 */
using System.Collections.Generic;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework;


namespace Watchers
{
    public class StopAnimationWhenOnFrame : Watcher
    {
        public AnimatedRenderComponent rc;
        public PlayerRenderComponent rcP;
        public List<int> liFramesToStopAt;
        private ushort iAnim = 0;

        //---------------------------------------------------------------------------------------------------

        public StopAnimationWhenOnFrame(AnimatedRenderComponent rc, params int[] iFramesToStopAt)
        {
            liFramesToStopAt = iFramesToStopAt.ToList<int>();
            this.rc = rc;
        }

        //---------------------------------------------------------------------------------------------------

        public StopAnimationWhenOnFrame(PlayerRenderComponent rc, params int[] iFramesToStopAt)
        {
            liFramesToStopAt = iFramesToStopAt.ToList<int>();
            rcP = rc;
        }

        //---------------------------------------------------------------------------------------------------

        public override void OnAdd()
        {
            if (rc != null)
                iAnim = rc.iActiveAnimation;
            else if (rcP != null)
                iAnim = rcP.iActiveAnimation;
        }

        //---------------------------------------------------------------------------------------------------

        public override void Update()
        {
            if (rc != null)
            {
                if (rc.iActiveAnimation != iAnim)
                { this.bToBeDestroyed = true; return; }
                foreach (var iFrame in liFramesToStopAt)
                {
                    // Listed frames are compared with iRenderedFrame + 1, so a listed 3 stops the
                    // animation on iRenderedFrame 2.
                    if (rc.GetCurrentAnimation().iRenderedFrame + 1 == iFrame)
                    {
                        rc.fAnimationTimeWarp = 0f;
                        this.bToBeDestroyed = true;
                    }
                }
            }
            else if (rcP != null)
            {
                if (rcP.iActiveAnimation != iAnim)
                { this.bToBeDestroyed = true; return; }
                foreach (var iFrame in liFramesToStopAt)
                {
                    if (rcP.GetCurrentAnimation().iRenderedFrame + 1 == iFrame)
                    {
                        rcP.fAnimationTimeWarp = 0f;
                        this.bToBeDestroyed = true;
                    }
                }
            }
        }
    }
}
