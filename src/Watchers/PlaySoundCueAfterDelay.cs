/*
 * Counts a frame delay down, then plays the cue on the attached entity's transform, or as an
 * interface cue when no entity is attached, and flags itself done.
 */
using Microsoft.Xna.Framework;

namespace Watchers
{
    /// <summary>
    /// A simple watcher that plays a cue after a delay and then destroys itself.
    /// </summary>
    public class PlaySoundCueAfterDelay : Watcher
    {
        private string sCue;
        private int iDelay;

		private SoG.IEntity xAttachTo;

        public PlaySoundCueAfterDelay(string sCue, int iDelay, SoG.IEntity xAttachTo = null)
        {
            this.sCue = sCue;
            this.iDelay = iDelay;
			this.xAttachTo = xAttachTo;
        }

        public override void Update()
        {
            iDelay--;

            // The delay drops by two per update, once on the line above and once here. A delay of
            // 10 therefore fires on the fifth update.
            if ((iDelay -= 1) <= 0)
            {
                bToBeDestroyed = true;
				if (xAttachTo != null)
				{
					SoG.CAS.SoundSystem.PlayCue(sCue, xAttachTo.xTransform);
				}
				else
				{
					SoG.CAS.SoundSystem.PlayInterfaceCue(sCue);
				}
            }
        }
    }
}
