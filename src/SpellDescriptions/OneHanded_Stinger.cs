/*
 * Describes the one-handed skill keyed "PiercingDash" for the skill menu. The constructor reads
 * its name, flavor and rule texts from the "Spells" library and writes the integer "[EP]" values
 * for levels one to four into the basic text and the three tier texts. It also sets three
 * description tags and loads a HUD icon. The overrides report the cost of the next level, the
 * upgrade preview text, and the activation object that runs the skill.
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
    public class OneHanded_Stinger : SpellDescription
    {
        public OneHanded_Stinger() : base()
        {
            sFullName = Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashName");
            // This path resolves to "GUI/HUD/SpellIcons/icon_stinger_clover".
            txSmallIcon = global::SoG.Program.GetTheGame().Content.Load<Texture2D>("GUI/" + "HUD/SpellIcons/icon_stinger_clover");
            enSpellType = SpellCodex.SpellTypes._Skill_OneHanded_Stinger;
            sDescription = Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashFlavor");
            this.bEquippable = true;
            sPictureName = "piercingdash";
            // These handles match the keys used for sFullName and sDescription, so keep them in
            // step when renaming.
            sNameLibraryHandle = "PiercingDashName";
            sFlavorLibraryHandle = "PiercingDashFlavor";
            lenDescriptionTags.Add(DescriptionTag.HighMobility);
            lenDescriptionTags.Add(DescriptionTag.FastCharge);
            lenDescriptionTags.Add(DescriptionTag.EaseOfUse);
            // GetInt supplies each value, and ToString writes it into every "[EP]" in the text.
            // The basic text uses level one, and the tiers below use levels two, three and four in
            // order.
            this.sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashBasic").Replace("[EP]", SpellVariable.GetInt(SpellVariable.Handle.Spells_PiercingDash_EPL1).ToString());
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Bronze, Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashC1").Replace("[EP]", SpellVariable.GetInt(SpellVariable.Handle.Spells_PiercingDash_EPL2).ToString())));
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Silver, Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashC2").Replace("[EP]", SpellVariable.GetInt(SpellVariable.Handle.Spells_PiercingDash_EPL3).ToString())));
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Gold, Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashC3").Replace("[EP]", SpellVariable.GetInt(SpellVariable.Handle.Spells_PiercingDash_EPL4).ToString())));
        }
        /// <summary>
        /// Returns the current level plus one, for example 4 when moving up from level 3.
        /// </summary>
        public override int GetCostToLevel(int iCurrentLevel)                                            {            return iCurrentLevel + 1;        }

        public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
        {
            // Level 0 returns the shared first-level text. Levels 1 to 3 return the silver cost
            // and the damage line, and level 4 adds the silver-charge line. Level 5 and above
            // return the gold cost, and a negative level gets the silver text.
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
        /// A new activation object is created on each call.
        /// </summary>
        public override ISpellActivation GetActivation() { return new _Skills_StingerActivation();}
    }
}
