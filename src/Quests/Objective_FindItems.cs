/*
 * Tracks progress toward collecting a set number of one item type, with the current count in
 * liAlterableValues[0] and the target in liAlterableValues[1]. The constructors look up the item
 * description once and choose text template keys, using generic keys when the long template or
 * short template argument is empty. GetDescription and GetShortDescription fill the (0), (1) and
 * (2) placeholders from the two counts and the item's full name. ServerRequestUpdate overwrites
 * the count and recomputes bFinished, which GetFinishPercentage checks before it falls back to the
 * count ratio.
 */
using System;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SoG;


namespace Quests
{
    public class Objective_FindItems : QuestObjective
    {
        /// <summary>
        /// Item type the count refers to; xItemDescription is looked up from it once in the
        /// constructor, so the item name in descriptions cannot change afterwards.
        /// </summary>
        public ItemCodex.ItemTypes enTypeToGet;
        public ItemDescription xItemDescription;
        /// <summary>
        /// Defaults to true, but both constructors overwrite it with their argument.
        /// </summary>
        public bool bAutoRemoveItemOnCompletion = true;

        /// <summary>
        /// Chains to the four-argument constructor first, so the generic short key is already set
        /// and is replaced only when a non-empty short template is given.
        /// </summary>
        public Objective_FindItems(ItemCodex.ItemTypes p_enTypeToGet, ushort p_iAmountToGet, string p_sDescriptionTemplate, bool p_bAutoRemoveOnComplete, string p_sShortDescriptionTemplate)
            : this(p_enTypeToGet,  p_iAmountToGet,  p_sDescriptionTemplate,  p_bAutoRemoveOnComplete)
        {
            if (p_sShortDescriptionTemplate != "")
            {
                this.sShortObjectiveDescriptionTemplateReference = p_sShortDescriptionTemplate;
            }
        }

        public Objective_FindItems(ItemCodex.ItemTypes p_enTypeToGet, ushort p_iAmountToGet, string p_sDescriptionTemplate, bool p_bAutoRemoveOnComplete)
        {
            this.enObjectiveType = ObjectiveTypes.FindItems;
            this.xItemDescription = ItemCodex.GetItemDescription(p_enTypeToGet);
            // Index 0 is the current count, starting at zero, and index 1 is the target. The other
            // methods read these slots by index, so the order of these two Adds matters.
            this.liAlterableValues.Add(0);
            this.liAlterableValues.Add(p_iAmountToGet);
            this.enTypeToGet = p_enTypeToGet;
            if (p_sDescriptionTemplate != "")
            {
                this.sObjectiveDescriptionTemplateReference = p_sDescriptionTemplate;
            }
            else
            {
                this.sObjectiveDescriptionTemplateReference = "GenericFindItemsObjectiveLong";
            }
            this.sShortObjectiveDescriptionTemplateReference = "GenericFindItemsObjectiveShort";
            this.bAutoRemoveItemOnCompletion = p_bAutoRemoveOnComplete;
        }

        public override string GetDescription()
        {
            string sStringToReturn = CAS.GetLibraryText("Quests", this.sObjectiveDescriptionTemplateReference);
            // Replace leaves the text unchanged when a placeholder is absent, so a template may
            // use any subset of (0), (1) and (2).
            sStringToReturn = sStringToReturn.Replace("(0)", this.liAlterableValues[0].ToString());
            sStringToReturn = sStringToReturn.Replace("(1)", this.liAlterableValues[1].ToString());	
            sStringToReturn = sStringToReturn.Replace("(2)", this.xItemDescription.sFullName);			
			
            return sStringToReturn;
        }
        public override string GetShortDescription()
        {
            string sStringToReturn = CAS.GetLibraryText("Quests", this.sShortObjectiveDescriptionTemplateReference);
            sStringToReturn = sStringToReturn.Replace("(0)", this.liAlterableValues[0].ToString());
            sStringToReturn = sStringToReturn.Replace("(1)", this.liAlterableValues[1].ToString());		
            sStringToReturn = sStringToReturn.Replace("(2)", this.xItemDescription.sFullName);			

            return sStringToReturn;
        }

        public override float GetFinishPercentage()
        {
            if (bFinished)
                return 1.0f;

            // Example: a count of 3 toward a target of 4 gives 0.75; once bFinished is set, the
            // ratio is skipped and 1.0 is returned.
            return this.liAlterableValues[0] / (float)this.liAlterableValues[1];
        }

        public override void ServerRequestUpdate(byte byEventID, params float[] afParams)
        {
            // Event 0 carries the new absolute count in afParams[0], and other event IDs are
            // ignored. The float is truncated by the ushort cast, so 2.9 becomes 2.
            if (byEventID == 0)
            {
                ushort iAdd = (ushort)afParams[0];
                // The count is replaced, not added to, and completion is recomputed in both
                // directions, so a lower count clears bFinished again.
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
        public override void SetToCompleted()
        {
            this.bFinished = true;
            // Raising the count to the target keeps the descriptions in line with the finished
            // flag.
            this.liAlterableValues[0] = this.liAlterableValues[1];
        }
    }
}
