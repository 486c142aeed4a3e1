/*
 * Describes the one-handed skill keyed "BladeFlurry" for the skill menu. The constructor reads its
 * name, flavor and rule texts from the "Spells" text library, writes the level-one "[EP]" value
 * into the basic text and the level-two to level-four values into the bronze, silver and gold tier
 * texts, and loads its icon. GetSkillupPreview picks the upgrade text for a given level, and
 * GetActivation supplies the object that runs the skill.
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
    public class OneHanded_MillionStabs : SpellDescription
    {
        public OneHanded_MillionStabs() : base()
        {
            sDescription = Program.game.MiscTextLibrary_GetText("Spells", "BladeFlurryFlavor");
            sFullName = Program.game.MiscTextLibrary_GetText("Spells", "BladeFlurryName");
            // The path joins to "GUI/InGameMenu/Skills/icon_millionstabs". XNA's ContentManager
            // caches assets by name, so every instance of this description gets the same texture.
            txSmallIcon = global::SoG.Program.GetTheGame().Content.Load<Texture2D>("GUI/" + "InGameMenu/Skills/icon_millionstabs");

            this.bEquippable = true;
            enSpellType = SpellCodex.SpellTypes._Skill_OneHanded_MillionStabs;
            // These handles are the same keys as the two lookups above, so a renamed text key has
            // to be changed in both places.
            sNameLibraryHandle = "BladeFlurryName";
            sFlavorLibraryHandle = "BladeFlurryFlavor";
            lenDescriptionTags.Add(DescriptionTag.HighDMG);
            lenDescriptionTags.Add(DescriptionTag.FastCharge);;
            // Values come from SpellVariable.GetInt and are turned into text with ToString.
            // string.Replace swaps every "[EP]" in the text, and a text without the token passes
            // through unchanged.
            this.sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "BladeFlurryBasic").Replace("[EP]", SpellVariable.GetInt(SpellVariable.Handle.Spells_BladeFlurry_EPL1).ToString());
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Bronze, Program.game.MiscTextLibrary_GetText("Spells", "BladeFlurryC1").Replace("[EP]", SpellVariable.GetInt(SpellVariable.Handle.Spells_BladeFlurry_EPL2).ToString())));
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Silver, Program.game.MiscTextLibrary_GetText("Spells", "BladeFlurryC2").Replace("[EP]", SpellVariable.GetInt(SpellVariable.Handle.Spells_BladeFlurry_EPL3).ToString())));
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Gold, Program.game.MiscTextLibrary_GetText("Spells", "BladeFlurryC3").Replace("[EP]", SpellVariable.GetInt(SpellVariable.Handle.Spells_BladeFlurry_EPL4).ToString())));
            sPictureName = "bladeflurry";

        }
        public override SoG.InGameMenu.SkillView.SpellPreviewInfo Preview(int iLevel)
        {
            SoG.InGameMenu.SkillView.SpellPreviewInfo p = new SoG.InGameMenu.SkillView.SpellPreviewInfo();

            return p;
        }
        public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
        {
            // Level 0 returns the shared first-level text. Levels 1 to 3 return the silver cost
            // with the damage line, and level 4 adds the silver-charge line. Level 5 and above
            // return the gold cost. A negative level falls into the 1-to-3 branch.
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
        /// A new activation object is built on every call, so callers never share one through this
        /// method.
        /// </summary>
        public override ISpellActivation GetActivation() { return new _Skills_StabActivation();}

    }
}
