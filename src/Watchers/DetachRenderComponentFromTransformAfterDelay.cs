/*
 * After a countdown, frees a render component from the transform it shares with another object by
 * giving it a fresh transform at its current position.
 */
namespace Watchers
{
    using SoG;

    public class DetachRenderComponentFromTransformAfterDelay : Watcher
    {
        public RenderComponent rc;
        public int iDelay;

        public DetachRenderComponentFromTransformAfterDelay(RenderComponent rc, int iDelay)
        {
            this.rc = rc;
            this.iDelay = iDelay;
        }

        public override void Update()
        {
            this.iDelay--;
            // Using <= means a delay of zero or less detaches on the first update.
            if (this.iDelay <= 0)
            {
                // The new transform starts where the old one was, so the sprite stays in place but
                // no longer follows the old owner.
                rc.xTransform = new TransformComponent(rc.xTransform.v2Pos);
                this.bToBeDestroyed = true;
            }
        }
    }
}
