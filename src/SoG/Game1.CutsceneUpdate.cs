/*
 * Advances the active cutscene once per frame and does nothing outside a cutscene.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public partial class Game1 : Game
    {
        public void _Cutscene_Update()
        {
            if (!xCutsceneMaster.bInCutscene)
                return;

            if (xCutsceneMaster.bDestroySpellInstancesNextFrame)
            {
                // The flag is cleared before spell instances are destroyed, so each request
                // destroys them only once.
                xCutsceneMaster.bDestroySpellInstancesNextFrame = false;
                Program.GetTheGame()._EntityMaster_DestroyAllSpellInstances("Cutscene");
            }

            // The cutscene is skipped after the menu button is held for 34 frames, but not while a
            // screen fade is running.
            if (xInput_Menu.MenuButton.iFramesDown >= 34 && 
                xCutsceneMaster.xScreenFadeHandle == null)
            {
                xCutsceneMaster.SkipCutscene();
                // The counter restarts at 1, so the button must be held for another 33 frames
                // before it can skip again.
                xInput_Menu.MenuButton.iFramesDown = 1;
            }

            xCutsceneMaster.Update();
        }
    }
}
