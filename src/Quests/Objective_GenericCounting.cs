/*
 * Counts progress toward a target that is not tied to an item or enemy type, with the current
 * count at index 0, the target at index 1 and a byte ID at index 2 of liAlterableValues.
 * Descriptions come from library templates with (0) and (1) filled in, or from a fixed inline
 * sentence when the template key is empty. ServerRequestUpdate event 0 and SetToCompleted set the
 * count, and CheckCompletionOnLoad clamps it and re-derives bFinished after loading.
 */
using System;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SoG;



namespace Quests
{
    public class Objective_GenericCounting : QuestObjective
    {
        public Objective_GenericCounting(ushort p_iAmountToGet, byte p_byID, string p_sDescriptionTemplate, string p_sShortDescription)
        {
            Game1 xGame = Program.GetTheGame();

            this.enObjectiveType = ObjectiveTypes.GenericCounting;
            this.liAlterableValues.Add(0);
            this.liAlterableValues.Add(p_iAmountToGet);
            // The ID goes after the count and target, so indices 0 and 1 keep the same meaning as
            // in the other counting objectives.
            this.liAlterableValues.Add(p_byID);
            this.sObjectiveDescriptionTemplateReference = p_sDescriptionTemplate;
            this.sShortObjectiveDescriptionTemplateReference = p_sShortDescription;
        }

        public override string GetDescription()
        {
            // An empty key skips the library lookup and builds an inline sentence, with the
            // {c=item}...{/} markup passed through unchanged.
            if (this.sObjectiveDescriptionTemplateReference == "")
                return "You have " + this.liAlterableValues[0] + " of " + this.liAlterableValues[1] + " {c=item}something{/}!";

            string sStringToReturn = CAS.GetLibraryText("Quests", this.sObjectiveDescriptionTemplateReference);
            sStringToReturn = sStringToReturn.Replace("(0)", this.liAlterableValues[0].ToString());
            sStringToReturn = sStringToReturn.Replace("(1)", this.liAlterableValues[1].ToString());
            return sStringToReturn;
        }
        public override string GetShortDescription()
        {
            if (this.sShortObjectiveDescriptionTemplateReference == "")
                return this.liAlterableValues[0] + " of " + this.liAlterableValues[1] + " {c=item}sumthn{/} found";

            string sStringToReturn = CAS.GetLibraryText("Quests", this.sShortObjectiveDescriptionTemplateReference);
            sStringToReturn = sStringToReturn.Replace("(0)", this.liAlterableValues[0].ToString());
            sStringToReturn = sStringToReturn.Replace("(1)", this.liAlterableValues[1].ToString());
            return sStringToReturn;
        }

        public override float GetFinishPercentage()
        {
            if (bFinished)
                return 1.0f;

            // Example: 5 of 20 gives 0.25.
            return this.liAlterableValues[0] / (float)this.liAlterableValues[1];
        }

        public override void ServerRequestUpdate(byte byEventID, params float[] afParams)
        {
            if (byEventID == 0)
            {
                // Event 0 sets the count to afParams[0], truncated to a ushort, and other events
                // are ignored. Completion is recomputed each time, so a lower value clears
                // bFinished.
                ushort iAdd = (ushort)afParams[0];
                this.liAlterableValues[0] = iAdd;
                if (this.liAlterableValues[0] >= this.liAlterableValues[1])
                {
                    this.bFinished = true;
                }
                else
                {
                    this.bFinished = false;
                }
            }
        }

        public override void ClientRequestUpdate(byte byEventID, PlayerView xSourceView, params float[] afParams)
        {

        }
        public override void SetToCompleted()
        {
            this.bFinished = true;
            this.liAlterableValues[0] = this.liAlterableValues[1];
        }
        public override void CheckCompletionOnLoad()
        {
            Game1 xGame = Program.GetTheGame();

            // Caps an overshooting count, for example 25 of 20 becomes 20, so the displayed count
            // does not exceed the target; a lower count clears bFinished.
            if (this.liAlterableValues[0] >= this.liAlterableValues[1])
            {
                this.liAlterableValues[0] = this.liAlterableValues[1];
                this.bFinished = true;
            }
            else
            {
                this.bFinished = false;
            }
        }
    }
}
