/*
 * Moves a transform in a straight line from where it was at construction to a target, one step per
 * Update, over iMoveTime Updates.
 */
using SoG;
using Microsoft.Xna.Framework;

namespace Watchers
{
    public class MoveOrLerpTransformTo : Watcher
    {
        private TransformComponent xTransform;
        private int iCounter;
        private int iMoveTime;
        private Vector2 v2StartPos;
        private Vector2 v2EndPos;

        public MoveOrLerpTransformTo(TransformComponent xTransform, Vector2 v2Target, int iMoveTime)
        {
            this.xTransform = xTransform;
            this.iMoveTime = iMoveTime;
            // The start is captured in the constructor, so any movement before the watcher is
            // added gets snapped back on the first Update.
            this.v2StartPos = xTransform.v2Pos;
            this.v2EndPos = v2Target;
        }

        public override void OnAdd()
        {
        }

        public override void Update()
        {
            this.iCounter++;
            this.xTransform.SetBoth(Vector2.Lerp(v2StartPos, v2EndPos, iCounter / (float)this.iMoveTime));

            // On frame iMoveTime the lerp factor is exactly 1, so the transform ends on the
            // target.
            if (iCounter == iMoveTime)
            {
                this.bToBeDestroyed = true;
            }
        }
    }
}
