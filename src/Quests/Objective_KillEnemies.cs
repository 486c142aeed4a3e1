/*
 * Counts kills toward a target, optionally limited to one enemy type, with the current count at
 * index 0 and the target at index 1 of liAlterableValues. EnemyTypes.Null means any enemy counts.
 * In that case no enemy description is looked up, and both description methods leave the (2)
 * placeholder untouched. ServerRequestUpdate event 0 overwrites the count and recomputes
 * bFinished, and SetToCompleted raises the count to the target.
 */
using System;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SoG;



namespace Quests
{
    public class Objective_KillEnemies : QuestObjective
    {
        public EnemyCodex.EnemyTypes enTypeToKill;
        public EnemyDescription xEnemyDescription;

        // set p_enTypeToKill to EnemyTypes.Null if there aren't any restrictions on which enemy to kill
        public Objective_KillEnemies(EnemyCodex.EnemyTypes p_enTypeToKill, ushort p_iAmountToKill, string p_sDescriptionTemplate)
        {
            this.enObjectiveType = ObjectiveTypes.KillEnemies;
            // With Null, xEnemyDescription stays null, and the description methods check for that
            // before reading sFullName.
            if (p_enTypeToKill != EnemyCodex.EnemyTypes.Null)
            {
                this.xEnemyDescription = EnemyCodex.GetEnemyDescription(p_enTypeToKill);
            }
			this.liAlterableValues.Add(0);
            this.liAlterableValues.Add(p_iAmountToKill);
            this.enTypeToKill = p_enTypeToKill;
            // An empty template falls back to the generic kill-many long key. The short key is
            // always the generic one here, although the inherited SetNewDescription can replace it
            // later.
            if (p_sDescriptionTemplate != "")
            {
                this.sObjectiveDescriptionTemplateReference = p_sDescriptionTemplate;
            }
            else
            {
                this.sObjectiveDescriptionTemplateReference = "GenericKillManyObjectiveLong";
            }
            this.sShortObjectiveDescriptionTemplateReference = "GenericKillManyObjectiveShort";
        }

        public override string GetDescription()
        {
            string sStringToReturn = CAS.GetLibraryText("Quests", this.sObjectiveDescriptionTemplateReference);
            sStringToReturn = sStringToReturn.Replace("(0)", this.liAlterableValues[0].ToString());
            sStringToReturn = sStringToReturn.Replace("(1)", this.liAlterableValues[1].ToString());
            // Without an enemy type, the literal (2) remains in the returned text.
            if (xEnemyDescription != null)
            {
                sStringToReturn = sStringToReturn.Replace("(2)", this.xEnemyDescription.sFullName);
            }		
			
            return sStringToReturn;
        }
        public override string GetShortDescription()
        {
            string sStringToReturn = CAS.GetLibraryText("Quests", this.sShortObjectiveDescriptionTemplateReference);
            sStringToReturn = sStringToReturn.Replace("(0)", this.liAlterableValues[0].ToString());
            sStringToReturn = sStringToReturn.Replace("(1)", this.liAlterableValues[1].ToString());
            if (xEnemyDescription != null)
            {
                sStringToReturn = sStringToReturn.Replace("(2)", this.xEnemyDescription.sFullName);
            }			
			
            return sStringToReturn;
        }

        public override float GetFinishPercentage()
        {
            if (bFinished)
                return 1.0f;

            // Example: 7 kills of 10 gives 0.7.
            return this.liAlterableValues[0] / (float)this.liAlterableValues[1];
        }

        public override void ServerRequestUpdate(byte byEventID, params float[] afParams)
        {
            if (byEventID == 0)
            {
                // Event 0 sets the count to afParams[0], truncated to a ushort, and other events
                // are ignored. A value below the target clears bFinished again.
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
        public override void SetToCompleted()
        {
            this.bFinished = true;
            // Setting the count to the target makes the descriptions read, for example, 10 of 10
            // once completed.
            this.liAlterableValues[0] = this.liAlterableValues[1];
        }
    }
}
