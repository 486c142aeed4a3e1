/*
 * Ends the running cutscene by halting the cutscene master and running its skip handling, then
 * removes itself.
 */
using Microsoft.Xna.Framework;
using SoG;
using Watchers;

namespace CutsceneEvents
{
    /// <summary>
    /// End the current cutscene.
    /// </summary>
    public class EndCutscene : CutsceneEvent
    {
        public override void OnEnter()
        {
            Program.GetTheGame().xCutsceneMaster.bBreak = true;
            Program.GetTheGame().xCutsceneMaster.OnSkipped();
            bToBeDestroyed = true;
        }
    }
}
