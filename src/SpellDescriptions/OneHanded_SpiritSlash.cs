/*
 * Describes the one-handed skill keyed "SpiritSlash" for the skill menu. The constructor loads its
 * localized texts from the "Spells" library. It puts the level-one "[EP]" value into the basic
 * text and the level-two to level-four values into the bronze, silver and gold tier texts, and it
 * takes its icon from the HUD spell-icon folder. The remaining overrides give the per-level cost,
 * the upgrade preview text and a new activation object.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

using SoG;
namespace SpellDescriptions
{
    public class OneHanded_SpiritSlash : SpellDescription
    {
        public OneHanded_SpiritSlash() : base()
        {
            sFullName = Program.game.MiscTextLibrary_GetText("Spells", "SpiritSlashName");
            sDescription = Program.game.MiscTextLibrary_GetText("Spells", "SpiritSlashFlavor");
            // This path resolves to "GUI/HUD/SpellIcons/icon_soulstrike".
            txSmallIcon = global::SoG.Program.GetTheGame().Content.Load<Texture2D>("GUI/" + "HUD/SpellIcons/icon_soulstrike");
            this.sNameLibraryHandle = "SpiritSlashName";
            this.sFlavorLibraryHandle = "SpiritSlashFlavor";
            enSpellType = SpellCodex.SpellTypes._Skill_OneHanded_SpiritSlash;
            // The value from SpellVariable.Get is inserted through its ToString. A text with no
            // "[EP]" passes through unchanged.
            this.sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "SpiritSlashBasic").Replace("[EP]", SpellVariable.Get(SpellVariable.Handle.Spells_SpiritSlash_EPL1).ToString());
            this.bEquippable = true;
            sPictureName = "spiritslash";
            bImplemented = true;
            lenDescriptionTags.Add(DescriptionTag.Surrounding);
            lenDescriptionTags.Add(DescriptionTag.EaseOfUse);
            // Tiers are appended in the order bronze, silver, gold, so their list order follows
            // tier order.
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Bronze, Program.game.MiscTextLibrary_GetText("Spells", "SpiritSlashC1").Replace("[EP]", SpellVariable.Get(SpellVariable.Handle.Spells_SpiritSlash_EPL2).ToString())));
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Silver, Program.game.MiscTextLibrary_GetText("Spells", "SpiritSlashC2").Replace("[EP]", SpellVariable.Get(SpellVariable.Handle.Spells_SpiritSlash_EPL3).ToString())));
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Gold, Program.game.MiscTextLibrary_GetText("Spells", "SpiritSlashC3").Replace("[EP]", SpellVariable.Get(SpellVariable.Handle.Spells_SpiritSlash_EPL4).ToString())));
        }
        /// <summary>
        /// Returns one more than the current level, for example 2 when moving up from level 1.
        /// </summary>
        public override int GetCostToLevel(int iCurrentLevel)                                            {            return iCurrentLevel + 1;        }

        public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
        {
            // Level 0 gives the shared first-level text. Levels 1 to 3 give the silver cost and
            // the damage line, level 4 adds the silver-charge line, and level 5 and above give the
            // gold cost.
            if (iLevel == 0) return SoG.SpellDescription.sStandardFirst;
            else if (iLevel < 5)
            {
                if (iLevel == 4)
                    return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Silver") + "{/} \n\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/}\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_SilverCharge") + "{/}";
                else
                    return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Silver") + "{/} \n\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/}";
            }
            else return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Gold") + "{/} \n\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/}";
        }
        /// <summary>
        /// Builds a new activation object on each call.
        /// </summary>
        public override ISpellActivation GetActivation() { return new _Skills_SpiritSlashActivation();}
    }
}
