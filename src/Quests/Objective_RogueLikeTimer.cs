/*
 * Shows a countdown for a timed challenge. Remaining frames are formatted through
 * Utility.GetMinutesSecondsHundredsFromFrames, and the text switches to failure templates once the
 * elapsed value reaches the limit, with "Time ran out!" when a failure key is empty. Both update
 * overrides are empty, so network events do not change the elapsed value. Progress reports only 0
 * or 1 from bFinished. CheckCompletionOnLoad clamps the elapsed value and re-derives bFinished.
 */
using System;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SoG;

namespace Quests
{
    public class Objective_RogueLikeTimer : QuestObjective
    {
        // for rogue like mode
        // value 0 is the frames of gametime already passed
        // value 1 is the time in frames after which we consider the challenge failed
        private string sFailedLongTemplate = "";
        /// <summary>
        /// Library keys for the failure texts; an empty key makes the description methods return
        /// the literal fallback.
        /// </summary>
        private string sFailedShortTemplate = "";

        public Objective_RogueLikeTimer(ushort p_iTimeToFail, string p_sDescriptionTemplate, string p_sShortDescription, string p_sDescriptionTemplateFail, string p_sShortDescriptionFail)
        {
            Game1 xGame = Program.GetTheGame();

            // Registered under the GenericCounting type rather than a type of its own.
            this.enObjectiveType = ObjectiveTypes.GenericCounting;
            this.liAlterableValues.Add(0);
            this.liAlterableValues.Add(p_iTimeToFail);
            this.sObjectiveDescriptionTemplateReference = p_sDescriptionTemplate;
            this.sShortObjectiveDescriptionTemplateReference = p_sShortDescription;
            this.sFailedShortTemplate = p_sShortDescriptionFail;
            this.sFailedLongTemplate = p_sDescriptionTemplateFail;
        }

        public override string GetDescription()
        {
            // The remaining time is computed before the failure check. The ushort operands
            // subtract as int, so with a limit of 3600 and 600 elapsed, 3000 frames are formatted.
            string sTimeLeft = Utility.GetMinutesSecondsHundredsFromFrames(this.liAlterableValues[1] - this.liAlterableValues[0]);
            // Once elapsed reaches the limit, the failure text replaces the countdown entirely.
            if(this.liAlterableValues[0] >= this.liAlterableValues[1])//it's over, player has failed
            {
                if (this.sFailedLongTemplate == "")
                {
                    return "Time ran out!";
                }
                else
                {
                    return CAS.GetLibraryText("Quests", this.sFailedLongTemplate);
                }
            }

            // An empty key skips the library lookup and returns an inline sentence with the
            // remaining time.
            if (this.sObjectiveDescriptionTemplateReference == "")
                return "You have " + sTimeLeft + " left!";

            string sStringToReturn = CAS.GetLibraryText("Quests", this.sObjectiveDescriptionTemplateReference);
            // Only the (0) placeholder is used here, and it gets the formatted remaining time.
            sStringToReturn = sStringToReturn.Replace("(0)", sTimeLeft);
            return sStringToReturn;
        }
        public override string GetShortDescription()
        {
            string sTimeLeft = Utility.GetMinutesSecondsHundredsFromFrames(this.liAlterableValues[1] -this.liAlterableValues[0]);
            if (this.liAlterableValues[0] >= this.liAlterableValues[1])//it's over, player has failed
            {
                if (this.sFailedShortTemplate == "")
                {
                    return "Time ran out!";
                }
                else
                {
                    return CAS.GetLibraryText("Quests", this.sFailedShortTemplate);
                }
            }

            if (this.sShortObjectiveDescriptionTemplateReference == "")
                return "You have " + sTimeLeft + " left!";

            string sStringToReturn = CAS.GetLibraryText("Quests", this.sShortObjectiveDescriptionTemplateReference);
            sStringToReturn = sStringToReturn.Replace("(0)", sTimeLeft);
            return sStringToReturn;
        }

        public override float GetFinishPercentage()
        {
            // All or nothing: the elapsed/limit ratio is not reported as progress.
            if (bFinished)
                return 1.0f;
            else
                return 0.0f;
        }

        public override void ServerRequestUpdate(byte byEventID, params float[] afParams)
        {
            
        }

        public override void ClientRequestUpdate(byte byEventID, PlayerView xSourceView, params float[] afParams)
        {

        }
        /// <summary>
        /// Setting elapsed equal to the limit also makes both description methods take their
        /// time-ran-out branch.
        /// </summary>
        public override void SetToCompleted()
        {
            this.bFinished = true;
            this.liAlterableValues[0] = this.liAlterableValues[1];
        }
        public override void CheckCompletionOnLoad()
        {
            Game1 xGame = Program.GetTheGame();

            // An elapsed value at or past the limit is clamped to the limit and marks the
            // objective finished; a lower value clears bFinished.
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
