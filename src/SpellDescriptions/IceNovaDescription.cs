/*
 * Describes the Ice Nova spell for the skill menu. The constructor reads the localized name,
 * flavor and rule text from the "Spells" library. It writes the EPL1 to EPL4 values into the [EP]
 * placeholder of the basic text and of the bronze, silver and gold texts, and records the icon,
 * tags and picture name. Preview hands back an empty preview object, GetSkillupPreview builds the
 * per-level upgrade text, and GetActivation creates a new activation on each call.
 */
using System;
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SoG;

namespace SpellDescriptions
{
    /// <summary>
    /// Ice Nova spell description.
    /// </summary>
    public class IceNovaDescription : SoG.SpellDescription
    {
        /// <summary>
        /// Basic constructor. Just sets up all the values
        /// </summary>
        public IceNovaDescription()
        {
            sDescription = Program.game.MiscTextLibrary_GetText("Spells", "IceNovaFlavor");
            sFullName = Program.game.MiscTextLibrary_GetText("Spells", "IceNovaName");
            txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/HUD/SpellIcons/icon_frostnova_clover");
            bEquippable = true;
            enSpellType = SoG.SpellCodex.SpellTypes._Magic_Ice_IceNova;
            sPictureName = "icenova";
            // These handles equal the keys used for sFullName and sDescription above and must be
            // kept in step with them.
            sNameLibraryHandle = "IceNovaName";
            sFlavorLibraryHandle = "IceNovaFlavor";
            // [EP] in the basic text takes EPL1. Each tier below takes the next handle, from EPL2
            // for bronze up to EPL4 for gold, in the order the tiers are appended to
            // lxTierDescriptions.
            sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "IceNovaBasic").Replace("[EP]", SoG.SpellVariable.GetInt(SoG.SpellVariable.Handle.Spells_IceNova_EPL1).ToString());
            lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Bronze, Program.game.MiscTextLibrary_GetText("Spells", "IceNovaC1").Replace("[EP]", SoG.SpellVariable.GetInt(SoG.SpellVariable.Handle.Spells_IceNova_EPL2).ToString())));
            lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Silver, Program.game.MiscTextLibrary_GetText("Spells", "IceNovaC2").Replace("[EP]", SoG.SpellVariable.GetInt(SoG.SpellVariable.Handle.Spells_IceNova_EPL3).ToString())));
            lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Gold, Program.game.MiscTextLibrary_GetText("Spells", "IceNovaC3").Replace("[EP]", SoG.SpellVariable.GetInt(SoG.SpellVariable.Handle.Spells_IceNova_EPL4).ToString())));
            // The three tags are appended in order, so the list order is Slowing, Surrounding,
            // EaseOfUse.
            lenDescriptionTags.Add(DescriptionTag.Slowing);
            lenDescriptionTags.Add(DescriptionTag.Surrounding);
            lenDescriptionTags.Add(DescriptionTag.EaseOfUse);
        }

        /// <summary>
        /// Preview the spell ingame
        /// </summary>
        public override SoG.InGameMenu.SkillView.SpellPreviewInfo Preview(int iLevel)
        {
            // Whatever iLevel is, this returns a freshly constructed SpellPreviewInfo with none of
            // its members set here.
            SoG.InGameMenu.SkillView.SpellPreviewInfo spellInfo = new SoG.InGameMenu.SkillView.SpellPreviewInfo();
            return spellInfo;
        }

        /// <summary>
        /// Get the description for a skillup preview
        /// </summary>
        public override string GetSkillupPreview(SoG.PlayerView xPlayer, int iLevel)
        {
            // Level 0 returns the inherited sStandardFirst. Other levels below 5 show the silver
            // cost, and 5 and above show the gold cost. Unlike Frosty Friend, only a damage
            // increase is listed.
            if (iLevel == 0)
            {
                return sStandardFirst;
            }
            else if (iLevel < 5)
            {
                // Level 4 adds the SilverCharge line after the damage line. For example, iLevel 2
                // goes to the else branch and shows only silver cost and damage.
                if (iLevel == 4)
                {
                    return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Silver") + "{/} \n" + "\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/}" + "\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_SilverCharge") + "{/}";
                }
                else
                {
                    return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Silver") + "{/} \n" + "\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/}";
                }
            }
            // Reached for any level of 5 or more. Compared with the silver branch, only the cost
            // key changes.
            return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Gold") + "{/} \n" + "\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/}";
        }

        /// <summary>
        /// Get an instance of this spell (and initialize its variables)
        /// </summary>
        public override SoG.ISpellActivation GetActivation()
        {
            // A new activation object is created on every call.
            return new _Spells_IceNovaActivation();
        }
    }
}
