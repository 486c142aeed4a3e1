/*
 * Builds the skill-menu description for the two-handed skill keyed "Berserk", whose texts carry
 * many placeholders. The constructor first adds up the per-level damage values into running
 * totals. It then fills the basic text and the bronze, silver and gold tier texts with per-level
 * values, running totals and products of stack count and per-hit bonus. The tiers add placeholders
 * as they go: crit values appear from silver on, and a dealt-damage value appears only in gold.
 * The other overrides give the cost of the next level, the upgrade preview and the activation
 * object.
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
    public class TwoHanded_BerserkMode : SpellDescription
    {
        public TwoHanded_BerserkMode()
            : base()
        {
            sFullName = Program.game.MiscTextLibrary_GetText("Spells", "BerserkName");
            sDescription = Program.game.MiscTextLibrary_GetText("Spells", "BerserkFlavor");
            // This path resolves to "GUI/InGameMenu/Skills/icon_berserk".
            txSmallIcon = global::SoG.Program.GetTheGame().Content.Load<Texture2D>("GUI/" + "InGameMenu/Skills/icon_berserk");
            enSpellType = SpellCodex.SpellTypes._Skill_TwoHanded_BerserkMode;
            bEquippable = true;
            sPictureName = "berserker";
            this.bImplemented = true;
            // These handles repeat the keys used for the name and flavor lookups above, so a
            // renamed key must be changed in both places.
            sNameLibraryHandle = "BerserkName";
            sFlavorLibraryHandle = "BerserkFlavor";
            this.lenDescriptionTags.Add(DescriptionTag.HighDMG);
            this.lenDescriptionTags.Add(DescriptionTag.AttackModifier);
            this.lenDescriptionTags.Add(DescriptionTag.PassiveEffect);
            this.lenDescriptionTags.Add(DescriptionTag.HighSkill);
            // The totals are running sums of the per-level values. For example, per-level values
            // of 10, 5, 5 and 5 give totals of 10, 15, 20 and 25. The basic text shows the
            // level-one total, and each tier shows the total for its own level.
            int iTotalBonusDamageL1 = SpellVariable.GetInt(SpellVariable.Handle.Spells_BerserkMode_DamageResistanceDebuffL1);
            int iTotalBonusDamageL2 = iTotalBonusDamageL1 + SpellVariable.GetInt(SpellVariable.Handle.Spells_BerserkMode_DamageResistanceDebuffL2);
            int iTotalBonusDamageL3 = iTotalBonusDamageL2 + SpellVariable.GetInt(SpellVariable.Handle.Spells_BerserkMode_DamageResistanceDebuffL3);
            int iTotalBonusDamageL4 = iTotalBonusDamageL3 + SpellVariable.GetInt(SpellVariable.Handle.Spells_BerserkMode_DamageResistanceDebuffL4);
            // In each text, "[DMG]" gets that level's own increment and "[DMGTOTAL]" gets the
            // running sum. "[EP]" reads the same per-second value in every tier. The brackets stop
            // "[DMG]" from matching inside "[DMGTOTAL]", "[EP]" inside "[EPREG]" and "[ASPD]"
            // inside "[MAXASPD]", so the order of the chained Replace calls does not matter.
            this.sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "BerserkBasic").Replace("[EP]", SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_EPDepletionPerSecond).ToString())
                                                                                                      .Replace("[DMG]", SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_DamageResistanceDebuffL1).ToString())
                                                                                                      .Replace("[DMGTOTAL]", iTotalBonusDamageL1.ToString())
                                                                                                      .Replace("[EPREG]", SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_EPRecoveryPerHitL1).ToString())
                                                                                                      .Replace("[BUFFTIME]", SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_BonusStackDurationInSeconds).ToString())
                                                                                                      .Replace("[BUFFDECAY]", SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_BonusStackDecayRateInSeconds).ToString())
                                                                                                      .Replace("[ASPD]", SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_BonusASPDPerHitL1).ToString())
                                                                                                      .Replace("[MAXASPD]", (SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_BonusMaxStacksL1) * SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_BonusASPDPerHitL1)).ToString());
            // The bronze text fills six tokens. It has no crit placeholders, so any "[CRIT]" in
            // that text would be shown literally.
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Bronze, Program.game.MiscTextLibrary_GetText("Spells", "BerserkC1").Replace("[EP]", SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_EPDepletionPerSecond).ToString())
                                                                                                                                  .Replace("[DMG]", SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_DamageResistanceDebuffL2).ToString())
                                                                                                                                  .Replace("[EPREG]", SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_EPRecoveryPerHitL2).ToString())
                                                                                                                                  .Replace("[ASPD]", SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_BonusASPDPerHitL1).ToString())
                                                                                                                                  .Replace("[MAXASPD]", (SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_BonusMaxStacksL1) * SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_BonusASPDPerHitL1)).ToString())
                                                                                                                                  .Replace("[DMGTOTAL]", iTotalBonusDamageL2.ToString())));
            // From silver on, the text also gets "[CRIT]" and "[MAXCRIT]". "[MAXCRIT]" is worked
            // out like "[MAXASPD]", as the level's stack cap times its per-hit crit value.
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Silver, Program.game.MiscTextLibrary_GetText("Spells", "BerserkC2").Replace("[EP]", SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_EPDepletionPerSecond).ToString())
                                                                                                                                  .Replace("[DMG]", SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_DamageResistanceDebuffL3).ToString())
                                                                                                                                  .Replace("[EPREG]", SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_EPRecoveryPerHitL2).ToString())
                                                                                                                                  .Replace("[ASPD]", SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_BonusASPDPerHitL3).ToString())
                                                                                                                                  .Replace("[MAXASPD]", (SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_BonusMaxStacksL3) * SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_BonusASPDPerHitL3)).ToString())
                                                                                                                                  .Replace("[CRIT]", SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_BonusCritPerHitL3).ToString())
                                                                                                                                  .Replace("[MAXCRIT]", (SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_BonusMaxStacksL3) * SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_BonusCritPerHitL3)).ToString())
                                                                                                                                  .Replace("[DMGTOTAL]", iTotalBonusDamageL3.ToString())));
            // The gold text fills every token from silver plus "[DMGDEALT]", which only this tier
            // sets.
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Gold, Program.game.MiscTextLibrary_GetText("Spells", "BerserkC3").Replace("[EP]", SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_EPDepletionPerSecond).ToString())
                                                                                                                                  .Replace("[DMG]", SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_DamageResistanceDebuffL4).ToString())
                                                                                                                                  .Replace("[EPREG]", SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_EPRecoveryPerHitL4).ToString())
                                                                                                                                  .Replace("[ASPD]", SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_BonusASPDPerHitL4).ToString())
                                                                                                                                  .Replace("[MAXASPD]", (SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_BonusMaxStacksL4) * SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_BonusASPDPerHitL4)).ToString())
                                                                                                                                  .Replace("[CRIT]", SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_BonusCritPerHitL4).ToString())
                                                                                                                                  .Replace("[MAXCRIT]", (SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_BonusMaxStacksL4) * SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_BonusCritPerHitL4)).ToString())
                                                                                                                                  .Replace("[DMGDEALT]", SpellVariable.Get(SpellVariable.Handle.Spells_BerserkMode_DamageBoostL4).ToString())
                                                                                                                                  .Replace("[DMGTOTAL]", iTotalBonusDamageL4.ToString())));
        }

		/// <summary>
		/// The cost to reach the next level is the current level plus one, for example 1 from level
		/// 0 and 5 from level 4.
		/// </summary>
		public override int GetCostToLevel(int iCurrentLevel) { return iCurrentLevel + 1; }

		/// <summary>
		/// Level 0 gives the shared first-level text. Levels 1 to 3 give the silver cost with the
		/// damage line, and level 4 adds the silver-charge line. Level 5 and above give the gold
		/// cost, and values below 0 fall into the silver branch.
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
		/// Each call returns a newly built activation object.
		/// </summary>
		public override ISpellActivation GetActivation() { return new _Spells_BerserkActivation();}
    }
}
