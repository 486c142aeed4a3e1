/*
 * Tracks whether the local player holds at least a target amount of one item type. The count is
 * seeded from the player's inventory at construction and again in CheckCompletionOnLoad. The
 * current amount sits at index 0 of liAlterableValues and the target at index 1; both inventory
 * reads clamp the count to the target and set bFinished when the target is reached.
 * diiAmountPerView records the raw inventory amount under the local player's connection
 * identifier. The descriptions fill (0), (1) and (2) from the counts and the item name, and
 * ServerRequestUpdate event 0 overwrites the count and recomputes bFinished.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SoG;



namespace Quests
{
    public class Objective_OwnItems : QuestObjective
    {
        public ItemCodex.ItemTypes enTypeToGet;
        public ItemDescription xItemDescription;
        /// <summary>
        /// Defaults to false and is not set by the constructor.
        /// </summary>
        public bool bDontRemoveOnComplete = false;
        /// <summary>
        /// Maps a connection identifier to the last inventory amount recorded for it. The
        /// constructor and CheckCompletionOnLoad write the local player's entry and overwrite any
        /// earlier value.
        /// </summary>
        public Dictionary<long, ushort> diiAmountPerView = new Dictionary<long, ushort>();

        public Objective_OwnItems(ItemCodex.ItemTypes p_enTypeToGet, ushort p_iAmountToGet, string p_sDescriptionTemplate, string p_sShortDescriptionTemplate = "")
        {
            Game1 xGame = Program.GetTheGame();

            this.enObjectiveType = ObjectiveTypes.OwnItems;
            this.xItemDescription = ItemCodex.GetItemDescription(p_enTypeToGet);
            // The zero reserves index 0 so that the inventory check below can assign to it.
            this.liAlterableValues.Add(0);
            this.liAlterableValues.Add(p_iAmountToGet);
            int iCurrentAmount = Program.GetTheGame().xLocalPlayer.xInventory.GetAmount(p_enTypeToGet);
            // Example: holding 7 with a target of 5 stores 5 and finishes immediately; holding 3
            // stores 3 and leaves the objective unfinished.
            if (iCurrentAmount >= p_iAmountToGet)
            {
                this.liAlterableValues[0] = p_iAmountToGet;
                this.bFinished = true;
            }
            else
            {
                // The int amount is cast to ushort only in this branch, where it is below the
                // ushort target.
                this.liAlterableValues[0] = (ushort)iCurrentAmount;
            }
            this.enTypeToGet = p_enTypeToGet;
            if (p_sDescriptionTemplate != "")
            {
                this.sObjectiveDescriptionTemplateReference = p_sDescriptionTemplate;
            }
            else
            {
                this.sObjectiveDescriptionTemplateReference = "GenericOwnItemsObjectiveLong";
            }
            if (p_sShortDescriptionTemplate != "")
            {
                this.sShortObjectiveDescriptionTemplateReference = p_sShortDescriptionTemplate;
            }
            else
            {
                this.sShortObjectiveDescriptionTemplateReference = "GenericOwnItemsObjectiveShort";
            }
            // Stores the raw inventory amount, not the clamped count, so with 7 held and a target
            // of 5 the dictionary gets 7.
            diiAmountPerView[xGame.xLocalPlayer.iConnectionIdentifier] = (ushort)iCurrentAmount;
        }

        public override string GetDescription()
        {
            string sStringToReturn = CAS.GetLibraryText("Quests", this.sObjectiveDescriptionTemplateReference);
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

            return this.liAlterableValues[0] / (float)this.liAlterableValues[1];
        }

        public override void ServerRequestUpdate(byte byEventID, params float[] afParams)
        {
            if (byEventID == 0)
            {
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

            // Re-reads the inventory instead of relying on the saved count, so the count reflects
            // what the player holds at load time.
            ushort iAmountNow = (ushort)xGame.xLocalPlayer.xInventory.GetAmount(this.enTypeToGet);
            diiAmountPerView[xGame.xLocalPlayer.iConnectionIdentifier] = iAmountNow;
            this.liAlterableValues[0] = iAmountNow;
            if (this.liAlterableValues[0] >= this.liAlterableValues[1])
            {
                // Clamps as the constructor does, so holding more than the target still shows
                // exactly the target.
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
