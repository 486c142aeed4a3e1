using Microsoft.Xna.Framework;
using SoG;

namespace CutsceneEvents
{
    /// <summary>
    /// This just performs the "check for quests" check on the NPCs. Useful for letting the game know to check for quests after stuff has changed.
    /// </summary>
    public class CheckForQuestsEvent : CutsceneEvent
    {
        /// <summary>
        /// Never flags itself for destruction.
        /// </summary>
        public override void OnEnter()
        {
            Program.game._NPC_CheckForQuests();
        }
    }
}
