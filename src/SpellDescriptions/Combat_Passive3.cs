using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace SpellDescriptions
{
    /// <summary>
    /// Description of a locked combat passive skill slot.
    /// </summary>
    public class Combat_Passive3 : SoG.SpellDescription
    {
        /// <summary>
        /// Hardcode all the Spell's commmon data right here, along with more detailed tier data.
        /// </summary>
        public Combat_Passive3()
        {
            //It is probably in the best interest of incremental builds that we have our first 2 strings in code.
            this.sFullName = Program.game.MiscTextLibrary_GetText("Spells", "LockedSkill");
            // Locked entries use the shared LockedSkill texts and set no library handles of their
            // own.
            this.sDescription = Program.game.MiscTextLibrary_GetText("Spells", "LockedSkillFlavor");
            // The locked icon takes the place of a real skill icon while this entry is
            // unavailable.
            this.txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/icon_locked");

            /// Specific to the object type.
            this.enSpellType = SoG.SpellCodex.SpellTypes._Skill_CombatPassive3;

            // Detailed text and tier tooltips reuse the PiercingDash entries, so editing those
            // entries changes this locked slot too.
            this.sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashBasic");
            // The entry stays equippable even though bImplemented is set to false below.
            this.bEquippable = true;

            /// File path to the needed file type
            /// GUI/InGameMenu/SpellDescriptions/ + FileName + .png
            this.sPictureName = "piercingdash";

            /// All Sog.spelldescriptions have this boolean.
            this.bImplemented = false;


            #region TierDescriptions

            //Tooltip 1
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Bronze, Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashC1")));
            //Tooltip 2
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Silver, Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashC2")));
            //Tooltip 3
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Gold, Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashC3")));
            //Tooltip 4
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Final, Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashC4")));
            #endregion
        }

        /// <summary>
        /// one =  2 , two = 3, etc
        /// </summary>
        /// <param name="iCurrentLevel"></param>
        /// <returns></returns>
        public override int GetCostToLevel(int iCurrentLevel)
        {
            // Same cost rule as the other entries: iCurrentLevel + 1, so level 3 costs 4.
            return iCurrentLevel + 1;
        }

        /// <summary>
        /// Tooltip for character inventory and skill tree
        /// </summary>
        /// <param name="xPlayer"></param>
        /// <param name="iLevel"></param>
        /// <returns></returns>
        public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
        {
            // Level 0 shows the shared first-purchase text.
            if (iLevel == 0)
            {
                return SpellDescription.sStandardFirst;
            }
            else
            {
                // Levels below 5 show the silver cost and levels from 5 show the gold cost.
                if (iLevel < 5)
                {
                    // Level 4 adds the silver charge line.
                    if (iLevel == 4)
                    {
                        // The text assumes a damage upgrade even though this entry is a locked
                        // placeholder.
                        return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Silver") + "{/}" + " \n\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/}\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_SilverCharge") + "{/}";
                    }

                    return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Silver") + "{/}" + " " + "\n\n" + "{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/}";
                }
                else
                {
                    return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Gold") + "{/}" + " " + "\n\n" + "{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/}";
                }
            }
        }

        /// <summary>
        /// The library code for shenanigans.
        /// </summary>
        /// <returns></returns>
        public override ISpellActivation GetActivation()
        {
            // A base ISpellActivation is returned, with no spell-specific activation class.
            return new ISpellActivation();
        }

    }
}
