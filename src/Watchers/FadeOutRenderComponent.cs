/*
 * Moves a render component's alpha linearly from a start value to a target over a number of
 * frames, after an optional delay, then can flag an entity for destruction. A static helper flags
 * every such watcher on a given component. A FadeInRenderComponent on the same component makes
 * this one mark itself for destruction.
 */
using Microsoft.Xna.Framework;
using SoG;

namespace Watchers
{
    public class FadeOutRenderComponent : Watcher
    {
        public int iDelayBeforeFade;
        public int iCounter;
        public int iFadeOutEnd;
        public RenderComponent rc;
        float fStartAlpha = 1.0f;
        float fTargetAlpha;
        public IEntity xDestroyAtEnd;

        /// <summary>
        /// Scans every watcher in lxWatchers and flags each FadeOutRenderComponent bound to rc;
        /// more than one can match.
        /// </summary>
        public static void FindAndDestroy(RenderComponent rc)
        {
            for (int a = 0; a < Program.game.xEntityMaster.lxWatchers.Count; a++)
            {
                if (Program.game.xEntityMaster.lxWatchers[a] is FadeOutRenderComponent && 
                    (Program.game.xEntityMaster.lxWatchers[a] as FadeOutRenderComponent).rc == rc)
                {
                    Program.game.xEntityMaster.lxWatchers[a].bToBeDestroyed = true;
                }
            }
        }

        public FadeOutRenderComponent(RenderComponent rcComponent, int iFadeOutEnd,float fStartAlpha=1.0f, float fEndAlpha=0.0f) : this(rcComponent, iFadeOutEnd, 0, null, fStartAlpha, fEndAlpha)
        {
        }

        /// <summary>
        /// The other constructors chain here with a delay of zero.
        /// </summary>
        public FadeOutRenderComponent(RenderComponent rcComponent, int iFadeOutEnd,int iDelayBeforeFade, IEntity xDestroyAtEnd, float fStartAlpha = 1.0f, float fEndAlpha = 0.0f)
        {
            this.iDelayBeforeFade = iDelayBeforeFade;
            this.iFadeOutEnd = iFadeOutEnd;
            rc = rcComponent;
            this.xDestroyAtEnd = xDestroyAtEnd;
            this.fStartAlpha = fStartAlpha;
            this.fTargetAlpha = fEndAlpha;
            this.bCheckConflicts = true;
        }

        public FadeOutRenderComponent(RenderComponent rcComponent, int iFadeOutEnd, IEntity xDestroyAtEnd, float fStartAlpha = 1.0f, float fEndAlpha = 0.0f)
            : this(rcComponent, iFadeOutEnd, 0, xDestroyAtEnd, fStartAlpha, fEndAlpha)
        {
        }

        public override void CheckConflict(Watcher xWatcherToAdd)
        {
            if(xWatcherToAdd is FadeInRenderComponent)
            {
                if(rc == (xWatcherToAdd as FadeInRenderComponent).rc)
                {
                    bToBeDestroyed = true;
                }
            }
        }

        /// <summary>
        /// The start alpha is applied on add, so the component shows it during the delay as well.
        /// </summary>
        public override void OnAdd()
        {
            rc.fAlpha = fStartAlpha;
        }

        public override void Update()
        {
            if (bToBeDestroyed) return;
            if (iDelayBeforeFade > 0)
            {
                iDelayBeforeFade--;
                return;
            }

            // iCounter is read before it is incremented, so the first faded frame writes
            // fStartAlpha. With iFadeOutEnd 4, start 1 and target 0, the frames write 1, 0.75,
            // 0.5, and the last snaps to 0.
            float fCurrentPercent = 1.0f - (iCounter / (float)iFadeOutEnd);
            // The lerp works in either direction, since nothing requires the target to be below
            // the start.
            rc.fAlpha = fTargetAlpha + (fStartAlpha-fTargetAlpha) * fCurrentPercent;
            iCounter++;
            if (iCounter >= iFadeOutEnd)
            {
                rc.fAlpha = fTargetAlpha;
                bToBeDestroyed = true;
                if (xDestroyAtEnd != null)
                {
                    xDestroyAtEnd.bToBeDestroyed = true;
                }
            }
        }
    }
}
