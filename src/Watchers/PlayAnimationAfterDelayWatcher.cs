/*
 * Counts down iDelay and, when it reaches zero, switches the given component's animation and
 * destroys itself.
 */
using SoG;

namespace Watchers
{
    public class PlayAnimationAfterDelayWatcher : Watcher
    {
        RenderComponent rc;
        ushort iAnimation;
        int iDelay;

        public PlayAnimationAfterDelayWatcher(RenderComponent rc, ushort iAnimation, int iDelay)
        {
            this.rc = rc; this.iAnimation = iAnimation; this.iDelay = iDelay;
        }

        public override void Update()
        {
            // The decrement happens before the check, so an iDelay of 3 fires on the third Update.
            if ((--this.iDelay) == 0)
            {
                // AnimatedRenderComponent is tested first. Player components do not restart an
                // animation that is already playing. Any other type gets no switch, but the
                // watcher still ends.
                if (this.rc is AnimatedRenderComponent)
                {
                    (this.rc as AnimatedRenderComponent).SwitchAnimation(this.iAnimation);
                }
                else if (this.rc is PlayerRenderComponent)
                {
                    (this.rc as PlayerRenderComponent).SwitchAnimation(this.iAnimation, Animation.CancelOptions.IgnoreIfPlaying);
                }
                this.bToBeDestroyed = true;
            }
        }
    }
}
