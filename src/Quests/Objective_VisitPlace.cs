/*
 * Marks a zone the player must reach by storing the target Level.ZoneEnum and its text keys.
 * Progress is all or nothing from bFinished, and within this class only the inherited
 * SetToCompleted sets that flag.
 */
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SoG;



namespace Quests
{
    public class Objective_VisitPlace : QuestObjective
    {
        public Level.ZoneEnum enZone;

        public Objective_VisitPlace(Level.ZoneEnum enZone, string sDescription, string sShortDescription)
        {
            this.enObjectiveType = ObjectiveTypes.VisitPlace;
            this.enZone = enZone;
            this.sObjectiveDescriptionTemplateReference = sDescription;
            this.sShortObjectiveDescriptionTemplateReference = sShortDescription;
        }

        public override float GetFinishPercentage()
        {
            if (bFinished)
                return 1.0f;
            else
                return 0.0f;
        }

    }
}
