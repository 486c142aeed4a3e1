/*
 * Builds the skill-menu description for the skill keyed "DodgingStrike". The constructor fills its
 * localized texts from SpellVariable: two per-level values ("[EP]" and "[EP2]") at each of the
 * four levels, a bonus-time value in the basic text, and two extra values that only the gold tier
 * uses. The class also sets the cost of each next level, the upgrade preview text for a given
 * level, and the activation object that runs the skill.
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
    public class OneHanded_QuickCounter : SpellDescription
    {
        public OneHanded_QuickCounter() : base()
        {
            this.sFullName = Program.game.MiscTextLibrary_GetText("Spells", "DodgingStrikeName");
            this.sDescription = Program.game.MiscTextLibrary_GetText("Spells", "DodgingStrikeFlavor");
            // Resolves to "GUI/InGameMenu/Skills/icon_dodgingstrike", loaded through the game's
            // content manager.
            txSmallIcon = global::SoG.Program.GetTheGame().Content.Load<Texture2D>("GUI/" + "InGameMenu/Skills/icon_dodgingstrike");
            enSpellType = SpellCodex.SpellTypes._Skill_OneHanded_QuickCounter;
            // These are the same keys as the two lookups at the top, so a renamed key must be
            // changed in both places.
            this.sNameLibraryHandle = "DodgingStrikeName";
            this.sFlavorLibraryHandle = "DodgingStrikeFlavor";
            this.bEquippable = true;
            sPictureName = "dodgingstrike";
            bImplemented = true;
            lenDescriptionTags.Add(DescriptionTag.HighMobility);
            lenDescriptionTags.Add(DescriptionTag.HighSkill);
            // The brackets keep the tokens apart. Replace("[EP]") cannot match inside "[EP2]"
            // because the "2" stands where "]" would have to be, so the order of the chained calls
            // does not matter. A token that the text lacks is simply skipped.
            this.sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "DodgingStrikeBasic").Replace("[EP]", SpellVariable.Get(SpellVariable.Handle.Spells_DodgingStrike_EPL1).ToString())
                                                                                                      .Replace("[EP2]", SpellVariable.Get(SpellVariable.Handle.Spells_DodgingStrikeCounter_EPL1).ToString())
                                                                                                      .Replace("[BONUSTIME]", SpellVariable.Get(SpellVariable.Handle.Spells_DodgingStrike_ChargeInheritanceDuration).ToString());
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Bronze, Program.game.MiscTextLibrary_GetText("Spells", "DodgingStrikeC1").Replace("[EP]", SpellVariable.Get(SpellVariable.Handle.Spells_DodgingStrike_EPL2).ToString())
                                                                                                                                  .Replace("[EP2]", SpellVariable.Get(SpellVariable.Handle.Spells_DodgingStrikeCounter_EPL2).ToString())));
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Silver, Program.game.MiscTextLibrary_GetText("Spells", "DodgingStrikeC2").Replace("[EP]", SpellVariable.Get(SpellVariable.Handle.Spells_DodgingStrike_EPL3).ToString())
                                                                                                                                  .Replace("[EP2]", SpellVariable.Get(SpellVariable.Handle.Spells_DodgingStrikeCounter_EPL3).ToString())));
            // Only the gold tier fills "[MARKED]" and "[MARKEDDMG]". If a bronze or silver text
            // contained those tokens, they would be shown literally.
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Gold, Program.game.MiscTextLibrary_GetText("Spells", "DodgingStrikeC3").Replace("[EP]", SpellVariable.Get(SpellVariable.Handle.Spells_DodgingStrike_EPL4).ToString())
                                                                                                                                  .Replace("[EP2]", SpellVariable.Get(SpellVariable.Handle.Spells_DodgingStrikeCounter_EPL4).ToString())
                                                                                                                                  .Replace("[MARKED]", SpellVariable.Get(SpellVariable.Handle.Spells_DodgingStrike_MarkedDurationSeconds).ToString())
                                                                                                                                  .Replace("[MARKEDDMG]", SpellVariable.Get(SpellVariable.Handle.Spells_DodgingStrike_MarkedDamageAdditionWholePct).ToString())));
        }
        /// <summary>
        /// The cost grows by one per level: moving up from level 0 costs 1, and moving up from
        /// level 3 costs 4.
        /// </summary>
        public override int GetCostToLevel(int iCurrentLevel)                                            {            return iCurrentLevel + 1;        }

        /// <summary>
        /// Level 0 returns the shared first-level text. Levels 1 to 3 return the silver cost with
        /// the damage line, and level 4 also lists the silver-charge line. Level 5 and above return
        /// the gold cost. Negative levels take the 1-to-3 branch.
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
        /// Returns a fresh activation object on every call.
        /// </summary>
        public override ISpellActivation GetActivation() { return new _Skills_ShortswingActivation();}
    }
}
