/*
 * Sets the background music cue's Volume variable from the distance between a transform and the
 * local player. This happens only while the active sound system is playing the named song. On
 * removal it sets Volume to 0 under the same conditions instead of restoring the earlier volume.
 */
using SoG;
using Microsoft.Xna.Framework;

namespace Watchers
{
    public class PositionBasedMusicCrossfadeWatcher : Watcher
    {
        private TransformComponent xTransformToBaseDistanceOn;
        private string sSongName;
        /// <summary>
        /// At or below this distance the volume is full.
        /// </summary>
        private float fMaxVolumeAtThisDistance;
        /// <summary>
        /// Beyond this distance the volume is silent. It must be larger than the full-volume
        /// distance for the fade in between to be linear.
        /// </summary>
        private float fMinVolumeAtThisDistance;
        private bool bTracksAreEqualAtMaxVolume;

        public PositionBasedMusicCrossfadeWatcher(string sSongName, TransformComponent xTransformToBaseDistanceOn,
            float fMaxVolumeAtThisDistance, float fMinVolumeAtThisDistance, bool bTracksAreEqualAtMaxVolume)
        {
            this.sSongName = sSongName;
            this.xTransformToBaseDistanceOn = xTransformToBaseDistanceOn;
            this.fMaxVolumeAtThisDistance = fMaxVolumeAtThisDistance;
            this.fMinVolumeAtThisDistance = fMinVolumeAtThisDistance;
            this.bTracksAreEqualAtMaxVolume = bTracksAreEqualAtMaxVolume;
        }

        public override void OnAdd()
        {

        }

        public override void OnRemove()
        {
            if (Program.game.xSoundSystem.bSystemActive && Program.game.xSoundSystem.cueBackgroundMusic != null &&
          Program.game.xSoundSystem.cueBackgroundMusic.IsPlaying && Program.game.xSoundSystem.xMusicVolumeMods.sCurrentSong == sSongName)
            {
                Program.game.xSoundSystem.cueBackgroundMusic.SetVariable("Volume", 0);
            }

        }

        public override void Update()
        {
            //Calculate volume
            float fDis = Vector2.Distance(this.xTransformToBaseDistanceOn.v2Pos, CAS.LocalPlayer.xEntity.xTransform.v2Pos);
            float fVolume;
            if (fDis > fMinVolumeAtThisDistance)
            {
                fVolume = 0;
            }
            else if (fDis < fMaxVolumeAtThisDistance)
            {
                fVolume = 1;
            }
            else
            {
                // Linear fade between the two distances. With 100 and 300, a distance of 200 gives
                // 1 - 100 / 200 = 0.5.
                fVolume = 1 - (fDis - fMaxVolumeAtThisDistance) / (fMinVolumeAtThisDistance - fMaxVolumeAtThisDistance);
            }

            if (bTracksAreEqualAtMaxVolume)
            {
                // Scales the result to 75%, so 0.5 becomes 0.375.
                fVolume *= 0.75f;
            }

            if (Program.game.xSoundSystem.bSystemActive && Program.game.xSoundSystem.cueBackgroundMusic != null &&
                Program.game.xSoundSystem.cueBackgroundMusic.IsPlaying && Program.game.xSoundSystem.xMusicVolumeMods.sCurrentSong == sSongName)
            {
                try
                {
                    // Sends a whole number from 0 to 100, truncated, so 0.375 becomes 37. Any
                    // exception from SetVariable is swallowed.
                    Program.game.xSoundSystem.cueBackgroundMusic.SetVariable("Volume", (int)(fVolume * 100f));
                }
                catch { }
            }
        }
    }
}
