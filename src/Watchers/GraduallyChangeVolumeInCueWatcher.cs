/*
 * Eases a sound cue's Volume variable toward a target by lerping a fixed fraction of the gap on
 * each Update, and ends once within 1 of it. Adding another such watcher for the same cue ends
 * this one, and a null cue ends at once.
 */
using Microsoft.Xna.Framework;
using SoG;
using static SoG.SoundSystem;


namespace Watchers
{
    public class GraduallyChangeVolumeInCueWatcher : Watcher
    {
        public CueWrapper cue;
        float fTargetVolume;
        float fChangeFactor;

        public GraduallyChangeVolumeInCueWatcher(CueWrapper cue, float fTargetVolume, float fChangeFactor)
        {
            this.cue = cue;
            this.fTargetVolume = fTargetVolume;
            this.fChangeFactor = fChangeFactor;
            bCheckConflicts = true;
        }

        public override void OnAdd()
        {
            if (cue == null)
            {
                this.bToBeDestroyed = true;
            }
        }

        public override void CheckConflict(Watcher xWatcherToAdd)
        {
            if (xWatcherToAdd is GraduallyChangeVolumeInCueWatcher && 
                (xWatcherToAdd as GraduallyChangeVolumeInCueWatcher).cue == this.cue)
                this.bToBeDestroyed = true;
        }

        public override void Update()
        {
            if (this.bToBeDestroyed)
                return;

            // Example: volume 0, target 100 and factor 0.1 give 10, then 19, then 27.1.
            cue.xCue.SetVariable("Volume", MathHelper.Lerp(cue.xCue.GetVariable("Volume"), fTargetVolume, fChangeFactor));

            if (MathHelper.Distance(fTargetVolume, cue.xCue.GetVariable("Volume")) < 1f)
            {
                this.bToBeDestroyed = true;
            }
        }
    }
}
