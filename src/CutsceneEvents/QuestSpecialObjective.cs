using Microsoft.Xna.Framework;
using SoG;

using Quests;

namespace CutsceneEvents
{
    /// <summary>
    /// This lets the game know that certain special objectives may have been completed.
    /// </summary>
    public class QuestSpecialObjective : CutsceneEvent
    {
        /// <summary>
        /// Marked as met, with true, in the local player's quest log on entry.
        /// </summary>
        private Objective_SpecialObjective.UniqueID enID;

        public QuestSpecialObjective(Objective_SpecialObjective.UniqueID enID)
        {
            this.enID = enID;
        }

        public override void OnEnter()
        {
            Program.game.xLocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(enID, true);
            bToBeDestroyed = true;
        }
    }
}
