/*
 * Fills a locked skill slot. It shows the locked name, flavor and icon, but carries the
 * piercing-dash detailed text, picture and four tier descriptions. Unlike the implemented spells,
 * it sets no tier spans or description tags, marks itself not implemented, and GetActivation
 * returns a bare ISpellActivation. The preview text changes with the level: the fourth upgrade
 * adds an extra line and the fifth onward costs gold.
 */
using Microsoft.Xna.Framework.Graphics;

using SoG;

namespace SpellDescriptions
{
    public class Support_Offensive2 : SpellDescription
    {
        public Support_Offensive2()
        {
            sFullName = Program.game.MiscTextLibrary_GetText("Spells", "LockedSkill");
            sDescription = Program.game.MiscTextLibrary_GetText("Spells", "LockedSkillFlavor");
            txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/icon_locked");
            enSpellType = SpellCodex.SpellTypes._Magic_Support_Offensive2;
            sNameLibraryHandle = "LockedSkill";
            sFlavorLibraryHandle = "LockedSkillFlavor";
            sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashBasic");
            bEquippable = true;
            sPictureName = "piercingdash";
            bImplemented = false;
            // The tier descriptions are added in Bronze, Silver, Gold, Final order, and each takes
            // its text from the matching PiercingDash C1 to C4 entry.
            lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Bronze,
                Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashC1")));
            lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Silver,
                Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashC2")));
            lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Gold,
                Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashC3")));
            lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Final,
                Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashC4")));
        }

        /// <summary>
        /// Cost grows by one per level: from level 0 it costs 1, and from level 4 it costs 5.
        /// </summary>
        public override int GetCostToLevel(int iCurrentLevel)
        {
            return iCurrentLevel + 1;
        }

        /// <summary>
        /// The branches run as follows. Level 0 gets the standard text. Levels 1 to 3 get the
        /// silver cost and a damage line. Level 4 adds a silver-charge line. Level 5 and above
        /// switch to the gold cost. Negative levels pass the &lt; 5 test and get the plain silver
        /// text.
        /// </summary>
        public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
        {
            //For level 0 return the simple first level up
            if (iLevel == 0)
            {
                return sStandardFirst;
            }
            //Specific info for other levels
            else if (iLevel < 5)
            {
                if (iLevel == 4)
                {
                    return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Silver") + "{/} \n\n{c=green}" +
                        Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/}\n" +
                        "{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_SilverCharge") + "{/}";
                }
                else
                {
                    return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Silver") + "{/} \n\n{c=green}" +
                        Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/}";
                }
            }
            //Max level
            else
            {
                return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Gold") + "{/} \n\n{c=green}" +
                    Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/}";
            }
        }

        /// <summary>
        /// Returns a plain ISpellActivation instead of one of the dedicated activation types that
        /// the implemented spells return.
        /// </summary>
        public override ISpellActivation GetActivation()
        {
            return new ISpellActivation();
        }
    }
}
