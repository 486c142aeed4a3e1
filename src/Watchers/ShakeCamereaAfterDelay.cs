/*
 * Counts iDelay down by one per frame. At zero or below it shakes the camera by iShakeAmount and
 * flags itself done, so a delay of 0 or 1 shakes on the first update.
 */
using Microsoft.Xna.Framework;

namespace Watchers
{
    public class ShakeCamereaAfterDelay : Watcher
    {
        /// <summary>
        /// Delay before shaking.
        /// </summary>
        public int iDelay;

        public int iShakeAmount;

        public ShakeCamereaAfterDelay(int iDelay, int iShakeAmount)
        {
            this.iDelay = iDelay;
            this.iShakeAmount = iShakeAmount;
        }

        public override void Update()
        {
            if ((iDelay -= 1) <= 0)
            {
                SoG.CAS.Camera.SetShake(iShakeAmount);
                bToBeDestroyed = true;
            }
        }
    }
}
