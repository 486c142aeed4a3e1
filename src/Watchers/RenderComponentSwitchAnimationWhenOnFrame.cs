/*
 * Waits until the component's current animation renders one of liFramesToSwitchOn, then switches
 * to iAnimationToSwitchTo and sets bToBeDestroyed; if bUnPauseCutscene is set, it also clears the
 * cutscene master's bBreak.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework;

namespace Watchers
{
    public class RenderComponentSwitchAnimationWhenOnFrame : Watcher
    {
        public List<int> liFramesToSwitchOn = new List<int>();

        public AnimatedRenderComponent rc;
        public ushort iAnimationToSwitchTo;

        public bool bUnPauseCutscene;

        public RenderComponentSwitchAnimationWhenOnFrame(AnimatedRenderComponent rc, ushort iAnimationToSwitchTo, params int[] aiFramesToSwitchOn)
        {
            // Passing no frames gives an empty list, so the switch never fires.
            this.liFramesToSwitchOn = aiFramesToSwitchOn.ToList();
            this.rc = rc;
            this.iAnimationToSwitchTo = iAnimationToSwitchTo;
        }

        public override void Update()
        {
            if (this.liFramesToSwitchOn.Contains(this.rc.GetCurrentAnimation().iRenderedFrame))
            {
                this.rc.SwitchAnimation(this.iAnimationToSwitchTo);
                this.bToBeDestroyed = true;

                if (this.bUnPauseCutscene) Program.game.xCutsceneMaster.bBreak = false;
            }
        }
    }
}
