/*
 * Describes the two-handed skill keyed "Smash" for the skill menu. The constructor reads its
 * localized texts from the "Spells" library, fills "[EP]" with the level-one value in the basic
 * text and the level-two to level-four values in the bronze, silver and gold tiers, loads a HUD
 * icon and sets three description tags. The overrides give the next-level cost, the upgrade
 * preview text and a new activation object.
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
    public class TwoHanded_Smash : SpellDescription
    {
        public TwoHanded_Smash() : base()
        {
            this.sFullName = Program.game.MiscTextLibrary_GetText("Spells", "SmashName");
            this.sDescription = Program.game.MiscTextLibrary_GetText("Spells", "SmashFlavor");
            // This path resolves to "GUI/HUD/SpellIcons/icon_2hsmash".
            txSmallIcon = global::SoG.Program.GetTheGame().Content.Load<Texture2D>("GUI/" + "HUD/SpellIcons/icon_2hsmash");
            enSpellType = SpellCodex.SpellTypes._Skill_TwoHanded_Smash;
            this.bEquippable = true;
            this.sPictureName = "smash";
            bImplemented = true;
            this.sNameLibraryHandle = "SmashName";
            this.sFlavorLibraryHandle = "SmashFlavor";
            // SpellVariable.Get values are written in through ToString, and string.Replace fills
            // every "[EP]" found in the text.
            this.sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "SmashBasic").Replace("[EP]", SpellVariable.Get(SpellVariable.Handle.Spells_Smash_EPL1).ToString());
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Bronze, Program.game.MiscTextLibrary_GetText("Spells", "SmashC1").Replace("[EP]", SpellVariable.Get(SpellVariable.Handle.Spells_Smash_EPL2).ToString())));
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Silver, Program.game.MiscTextLibrary_GetText("Spells", "SmashC2").Replace("[EP]", SpellVariable.Get(SpellVariable.Handle.Spells_Smash_EPL3).ToString())));
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Gold, Program.game.MiscTextLibrary_GetText("Spells", "SmashC3").Replace("[EP]", SpellVariable.Get(SpellVariable.Handle.Spells_Smash_EPL4).ToString())));
            // Tags go in their own list, so adding them after the tiers does not change the tier
            // texts.
            this.lenDescriptionTags.Add(DescriptionTag.HighDMG);
            this.lenDescriptionTags.Add(DescriptionTag.HighSkill);
            this.lenDescriptionTags.Add(DescriptionTag.Gimmicky);
        }

		/// <summary>
		/// Returns the current level plus one, for example 3 when moving up from level 2.
		/// </summary>
		public override int GetCostToLevel(int iCurrentLevel)                      {  return iCurrentLevel + 1; }

        /// <summary>
        /// Level 0 gives the shared first-level text. Levels 1 to 3 give the silver cost and the
        /// damage line, and level 4 adds the silver-charge line. Level 5 and above give the gold
        /// cost.
        /// </summary>
        public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
        {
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
        /// A new activation object is made on every call.
        /// </summary>
        public override ISpellActivation GetActivation() { return new _Skills_SmashActivation(); }
		
    }
}
