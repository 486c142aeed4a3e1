/*
 * Base type for all objectives. It stores the objective type, long and short text keys, numeric
 * slots in liAlterableValues and the bFinished flag, and offers virtual hooks for subclasses. By
 * default, texts are looked up through CAS.GetLibraryText in the "Quests" library, progress is 0
 * or 1 from bFinished, and update events and load checks do nothing. SetNewDescription swaps in
 * new keys while keeping the old short key, so the previous short text can still be fetched.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SoG;

namespace Quests
{
    public class QuestObjective
    {
        public enum ObjectiveTypes
        {
            KillEnemies,
            FindItems,
            OwnItems,
            Special,
            VisitPlace,
            GenericCounting,
        }
        public ObjectiveTypes enObjectiveType;
        public string sObjectiveDescriptionTemplateReference = "";
        public string sShortObjectiveDescriptionTemplateReference = "";
        public string sPreviousShortDescription = "";
        /// <summary>
        /// Each subclass gives these indices its own meaning; the counting objectives keep the
        /// current count at 0 and the target at 1.
        /// </summary>
        public List<ushort> liAlterableValues = new List<ushort>();
        public bool bFinished = false;
        public int iJustUpdated = 1000;

        public virtual void SetToCompleted() 
        {
            this.bFinished = true;
        }
        public virtual void CheckCompletionOnLoad()
        {
        }

        public virtual void ServerRequestUpdate(byte byEventID, params float[] afParams)
        {

        }
        public virtual void ClientRequestUpdate(byte byEventID, PlayerView xSourceView, params float[] afParams)
        {

        }
        public virtual void SetNewDescription(string sShortDescription, string sLongDescription = "")
        {
            // The old short key is saved before it is overwritten, so GetPreviousShortDescription
            // returns the text shown before the change.
            this.sPreviousShortDescription = this.sShortObjectiveDescriptionTemplateReference;
            this.sShortObjectiveDescriptionTemplateReference = sShortDescription;
            // Without a long key, the short key is used for both, and GetDescription and
            // GetShortDescription then return the same text.
            if (sLongDescription != "")
            {
                this.sObjectiveDescriptionTemplateReference = sLongDescription;
            }
            else
            {
                this.sObjectiveDescriptionTemplateReference = sShortDescription;
            }
        }
        public virtual string GetDescription()
        {
            return CAS.GetLibraryText("Quests", this.sObjectiveDescriptionTemplateReference);
        }
        public virtual string GetPreviousShortDescription()
        {
            return CAS.GetLibraryText("Quests", this.sPreviousShortDescription);
        }
        public virtual string GetShortDescription()
        {
            return CAS.GetLibraryText("Quests", this.sShortObjectiveDescriptionTemplateReference);
        }
        public virtual float GetFinishPercentage()
        {
            if (bFinished)
                return 1.0f;
            else
                return 0.0f;
        }
    }
}
