/*
 * Keeps an interface cue playing while the local player stands inside a rectangle, and stops it
 * when they leave.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;

namespace Watchers
{
    public class PlayCueWhenWithinRectangle : Watcher
    {
        public string sCueName;
        public Rectangle recPlayWithin;
        public SoG.SoundSystem.CueWrapper cuePlaying;
        public PlayCueWhenWithinRectangle(string sCueName,Rectangle recPlayWithin)
        {
            this.sCueName = sCueName;
            this.recPlayWithin = recPlayWithin;
        }

        public override void Update()
        {
            // The player's position is turned into a Point before the containment test.
            bool bIsWithin = recPlayWithin.Contains(Utility.Vector2ToPoint(Program.game.xLocalPlayer.xEntity.xTransform.v2Pos));
            if (bIsWithin)
            {
                // Holding the wrapper stops the cue from being started again each frame. Clearing
                // it on exit lets the cue start anew on re-entry.
                if (this.cuePlaying == null)
                {
                    this.cuePlaying = Program.game.xSoundSystem.PlayTrackableInterfaceCue(this.sCueName);
                }
            }
            else
            {
                if (this.cuePlaying != null)
                {
                    this.cuePlaying.Stop();
                    this.cuePlaying = null;
                }
            }
        }



    }
}
