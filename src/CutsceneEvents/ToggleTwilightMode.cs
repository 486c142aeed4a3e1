/*
 * Turns twilight mode on or off for every player, judging the current state by the local player
 * alone.
 */
using Microsoft.Xna.Framework;
using SoG;

namespace CutsceneEvents
{
    public class ToggleTwilightMode : CutsceneEvent
    {
        public bool bTwilightOn; //whether we're turning on twilight mode

        public ToggleTwilightMode(bool bTwilightOn)
        {
            this.bTwilightOn = bTwilightOn;
        }

        public override void OnEnter()
        {
            // If the local player is already in the requested state nothing happens, so entering
            // this step twice has no further effect.
            if (bTwilightOn && !CAS.LocalPlayer.xEntity.bInTwilightMode)
            {
                foreach (PlayerView pView in Program.game.dixPlayers.Values)
                    Program.game.EnterTwilightMode(pView);
            }

            else if (!bTwilightOn && CAS.LocalPlayer.xEntity.bInTwilightMode)
            {
                foreach (PlayerView pView in Program.game.dixPlayers.Values)
                    Program.game.ExitTwilightMode(pView);
            }

            bToBeDestroyed = true;
        }
    }
}
