/*
 * Cutscene steps that drive the sound system. They stop the song with or without a fade, ease the
 * music volume modifier to a target, and play or queue a song by name.
 */
using Microsoft.Xna.Framework;
using SoG;

namespace CutsceneEvents
{
    public class StopSong : CutsceneEvent
    {
        public int iFadeOutTime = 100;

        public StopSong(bool bImmediate)
        {
            // An immediate stop passes a fade-out time of 0; otherwise the default of 100 is used.
            if (bImmediate)
            {
                iFadeOutTime = 0;
            }
            else
            {
                iFadeOutTime = 100;
            }
        }

        public StopSong(int iFadeOutTime)
        {
            this.iFadeOutTime = iFadeOutTime;
        }

        public override void OnEnter()
        {
            Program.GetTheGame().xSoundSystem.StopSong(iFadeOutTime);
        }
    }

    public class AdjustVolume : CutsceneEvent
    {
        public float fTargetVolumePercentage; //value between 0 and 1.0f, the amount to lerp to
        public int iFadeTime;

        public AdjustVolume(float fTargetVolumePercentage, int iFadeTime = 60)
        {
            this.fTargetVolumePercentage = fTargetVolumePercentage;
            this.iFadeTime = iFadeTime;
        }

        public override void OnEnter()
        {
            bToBeDestroyed = true;

            // There is nothing to do when the modifier already equals the target; the step is
            // already marked for removal above.
            if (fTargetVolumePercentage == Program.game.xSoundSystem.xMusicVolumeMods.fIndoorsOutdorsFadeMod)
            {
                return;
            }

            // The second argument is the gap divided by iFadeTime: going from 1.0 to 0.4 with the
            // default 60, it is 0.01.
            Program.game.xSoundSystem.AdjustMusicToSpecificVolumeMod(fTargetVolumePercentage, MathHelper.Distance(Program.game.xSoundSystem.xMusicVolumeMods.fIndoorsOutdorsFadeMod, fTargetVolumePercentage) / iFadeTime);
        }

        /// <summary>
        /// Empty, so the step does no per-frame work once entered.
        /// </summary>
        public override void Update()
        {
        }
    }

    public class PlaySong : CutsceneEvent
    {
        public bool bFade;
        public string sName;

        public PlaySong(string sName, bool bFade)
        {
            this.bFade = bFade;
            this.sName = sName;
        }

        public override void OnEnter()
        {
            bToBeDestroyed = true;
            Program.GetTheGame().xSoundSystem.PlaySong(sName, bFade);
        }
    }

    public class QueueSong : CutsceneEvent
    {
        public string sName;

        public QueueSong(string sName)
        {
            this.sName = sName;
        }

        public override void OnEnter()
        { 
            bToBeDestroyed = true;
            Program.GetTheGame().xSoundSystem.QueueSong(sName);
        }
    }
}
