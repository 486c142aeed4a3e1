/*
 * When entered, registers a TeleportFromPastTaiMing watcher built from the two distortion values
 * given to the constructor. The watcher then carries the effect itself.
 */
using Microsoft.Xna.Framework;
using SoG;

namespace CutsceneEvents
{
    public class CreateTaiMingTeleportEffectWatcher : CutsceneEvent
    {
        private float fDistortIncreaseSpeed;
        private float fMaxDistort;

        public CreateTaiMingTeleportEffectWatcher(float fDistortIncreaseSpeed, float fMaxDistort)
            : base()
        {
            this.fDistortIncreaseSpeed = fDistortIncreaseSpeed;
            this.fMaxDistort = fMaxDistort;
        }

        public override void OnEnter()
        {
            Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.TeleportFromPastTaiMing(fDistortIncreaseSpeed, fMaxDistort), true);
        }
    }
}
