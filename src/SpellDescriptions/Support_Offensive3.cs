/*
 * Fills a second locked skill slot, the same as the other locked entry except for its spell type.
 * It shows the locked name, flavor and icon with the piercing-dash detailed text, picture and four
 * tier descriptions. It adds no tier spans or description tags and marks itself not implemented.
 * GetActivation yields a bare ISpellActivation, and the preview text changes at the fourth and
 * fifth upgrades.
 */
using Microsoft.Xna.Framework.Graphics;

using SoG;

namespace SpellDescriptions
{
    public class Support_Offensive3 : SpellDescription
    {
        public Support_Offensive3()
        {
            sFullName = Program.game.MiscTextLibrary_GetText("Spells", "LockedSkill");
            sDescription = Program.game.MiscTextLibrary_GetText("Spells", "LockedSkillFlavor");
            txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/icon_locked");
            enSpellType = SpellCodex.SpellTypes._Magic_Support_Offensive3;
            sNameLibraryHandle = "LockedSkill";
            sFlavorLibraryHandle = "LockedSkillFlavor";
            sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashBasic");
            bEquippable = true;
            sPictureName = "piercingdash";
            bImplemented = false;
            // Four tier descriptions are added in Bronze, Silver, Gold, Final order, and each
            // reads the matching PiercingDash C1 to C4 text.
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
        /// Cost is the current level plus one: from 0 it costs 1, and from 4 it costs 5.
        /// </summary>
        public override int GetCostToLevel(int iCurrentLevel)
        {
            return iCurrentLevel + 1;
        }

        /// <summary>
        /// The preview has three cases. Level 0 gets the standard text. Levels 1 to 3, and any
        /// negative level, get the silver cost with a damage line. Level 4 adds the silver-charge
        /// line. Anything from 5 up shows the gold cost instead.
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
        /// Returns a bare ISpellActivation rather than a dedicated activation like the implemented
        /// spells use.
        /// </summary>
        public override ISpellActivation GetActivation()
        {
            return new ISpellActivation();
        }
    }
}
