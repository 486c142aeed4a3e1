/*
 * Counts iDelay down by one per frame. At zero or below it flags itself done and marks the given
 * special objective's condition true in the local player's quest log, so a delay of 0 or 1 fires
 * on the first update.
 */
using Microsoft.Xna.Framework;
using SoG;

namespace Watchers
{
    public class UpdateQuestObjectiveAfterDelayWatcher : Watcher
    {
        public int iDelay;
        public Quests.Objective_SpecialObjective.UniqueID enObjectiveID;

        public UpdateQuestObjectiveAfterDelayWatcher(int iDelay, Quests.Objective_SpecialObjective.UniqueID enObjectiveID)
        {
            this.iDelay = iDelay;
            this.enObjectiveID = enObjectiveID;
        }

        public override void Update()
        {
            if ((iDelay -= 1) <= 0)
            {
                bToBeDestroyed = true;
                SoG.CAS.LocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(enObjectiveID, true);
            }
        }
    }
}
