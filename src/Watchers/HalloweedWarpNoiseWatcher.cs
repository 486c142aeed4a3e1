/*
 * Plays ghost sounds at frames 30, 50 and 90 after it starts, each placed 50 units from the local
 * player in a random direction.
 */
using Microsoft.Xna.Framework;

namespace Watchers
{
    public class HalloweedWarpNoiseWatcher : Watcher
    {
        public int iCounter;

        public override void Update()
        {
            // The counter starts at 0 and rises before the checks, so the first Update is frame 1.
            // After frame 90, nothing more plays.
            this.iCounter++;

            if (this.iCounter == 30)
            {
                SoG.Program.game.xSoundSystem.PlayCue("Ghost_Attack",SoG.CAS.LocalPlayer.xEntity.xTransform.v2Pos + SoG.Utility.RandomizeVector2Direction(SoG.CAS.RandomInVisual) * 50.0f);
            }

            if (this.iCounter == 50)
            {
                SoG.Program.game.xSoundSystem.PlayCue("Ghost_Laugh", SoG.CAS.LocalPlayer.xEntity.xTransform.v2Pos + SoG.Utility.RandomizeVector2Direction(SoG.CAS.RandomInVisual) * 50.0f);
            }

            if (this.iCounter == 90)
            {
                SoG.Program.game.xSoundSystem.PlayCue("Ghost_Attack", SoG.CAS.LocalPlayer.xEntity.xTransform.v2Pos + SoG.Utility.RandomizeVector2Direction(SoG.CAS.RandomInVisual) * 50.0f);
            }
        }
    }
}
