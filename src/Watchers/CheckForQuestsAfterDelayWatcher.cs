/*
 * Decrements iDelay on each Update; at zero or below it runs the quest check once and flags
 * itself, so a delay of 0 or 1 fires on the first Update.
 */
using Microsoft.Xna.Framework;
using SoG;


namespace Watchers
{
    //This watcher will check for quests after a certain delay
    public class CheckForQuestsAfterDelayWatcher : Watcher
    {
        int iDelay;

        public CheckForQuestsAfterDelayWatcher(int iDelay)
        {
            this.iDelay = iDelay;
        }

        public override void Update()
        {
            this.iDelay--;

            if (this.iDelay <= 0)
            {
                Program.game._NPC_CheckForQuests();
                bToBeDestroyed = true;
            }
        }
    }
}
