/*
 * Builds the skill-menu descriptions for two wind spells: a summoned cloud and chain lightning.
 * Each constructor fills the inherited description fields from the "Spells" text library and
 * replaces numeric tokens such as [EP] with SpellVariable values for the base level and the
 * Bronze, Silver and Gold tiers. It then appends a fixed set of description tags.
 * GetSkillupPreview builds upgrade text that depends on the level, GetActivation returns a new
 * activation object, and Preview returns an empty SpellPreviewInfo.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using static SoG.InGameMenu.SkillView;

namespace SpellDescriptions
{
    /// <summary>
    /// Description of the summon-cloud spell, whose text has a single [EP] token at every tier.
    /// </summary>
    public class CloudDescription : SpellDescription
    {
        public CloudDescription()
        {
            // Name and flavor text are resolved here, and the raw keys are also stored below in
            // sNameLibraryHandle and sFlavorLibraryHandle, which use the same strings.
            this.sDescription = Program.game.MiscTextLibrary_GetText("Spells", "CloudStrikeFlavor");
            this.sFullName = Program.game.MiscTextLibrary_GetText("Spells", "CloudStrikeName");
            // The icon goes through the game's ContentManager, which caches assets by name, so
            // every instance built later gets the same loaded texture.
            this.txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/icon_summoncloud");
            this.bEquippable = true;
            this.enSpellType = SpellCodex.SpellTypes._Magic_Wind_SummonCloud;
            this.sPictureName = "cloud";
            
            this.sNameLibraryHandle = "CloudStrikeName";
            this.sFlavorLibraryHandle = "CloudStrikeFlavor";

            // All these strings are built once, when the object is constructed, so a later change
            // to a SpellVariable value does not reach them. Replace swaps every occurrence of
            // "[EP]" and leaves the text unchanged if the token is absent.
            this.sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "CloudStrikeBasic").Replace("[EP]", SpellVariable.GetInt(SpellVariable.Handle.Spells_CloudStrike_EPL1).ToString());

            // Tiers are added as Bronze, Silver, Gold, which puts them at indices 0, 1 and 2. Each
            // tier takes its [EP] from the next level handle: L2, L3, then L4, while the base text
            // uses L1.
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Bronze, Program.game.MiscTextLibrary_GetText("Spells", "CloudStrikeC1").Replace("[EP]", SpellVariable.GetInt(SpellVariable.Handle.Spells_CloudStrike_EPL2).ToString())));
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Silver, Program.game.MiscTextLibrary_GetText("Spells", "CloudStrikeC2").Replace("[EP]", SpellVariable.GetInt(SpellVariable.Handle.Spells_CloudStrike_EPL3).ToString())));
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Gold, Program.game.MiscTextLibrary_GetText("Spells", "CloudStrikeC3").Replace("[EP]", SpellVariable.GetInt(SpellVariable.Handle.Spells_CloudStrike_EPL4).ToString())));

            // Four tags are appended in this order, after any the base class may already have
            // added.
            this.lenDescriptionTags.Add(DescriptionTag.Summon);
            this.lenDescriptionTags.Add(DescriptionTag.BlocksEnergy);
            this.lenDescriptionTags.Add(DescriptionTag.PassiveEffect);
            this.lenDescriptionTags.Add(DescriptionTag.EaseOfUse);
        }

        /// <summary>
        /// Ignores iLevel and always returns a new SpellPreviewInfo with no fields set.
        /// </summary>
        public override SpellPreviewInfo Preview(int iLevel)
        {
            SpellPreviewInfo xPreviewInfo = new SpellPreviewInfo();
            // Currently empty
            return xPreviewInfo;
        }

        /// <summary>
        /// Returns sStandardFirst for level 0 and a silver-cost line for levels below 5, negatives
        /// included. It returns a gold-cost line for 5 and above. Each segment sits inside a
        /// {c=...}…{/} markup span.
        /// </summary>
        public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
        {
            if (iLevel == 0)
            {
                return SpellDescription.sStandardFirst;
            }
            else if (iLevel < 5)
            {
                // Only level 4 adds the third "SilverCharge" line. Levels 1 to 3 (and any negative
                // level) take the two-line branch instead.
                if (iLevel == 4)
                {
                    return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Silver") + "{/} \n\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/}\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_SilverCharge") + "{/}";
                }
                else
                {
                    return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Silver") + "{/} \n\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/}";
                }
            }
            else
            {
                // Reached only when iLevel is 5 or more. The text swaps to the "Cost1Gold" string
                // but has no SilverCharge line.
                return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Gold") + "{/} \n\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/}";
            }
        }

        public override ISpellActivation GetActivation()
        {
            // Each call creates a new activation object, so callers do not share activation state.
            return new _Spells_CloudActivation();
        }
    }

    /// <summary>
    /// Description of the chain-lightning spell. Its tier text carries a [JUMPS] bounce count as
    /// well as [EP].
    /// </summary>
    public class ChainLightningDescription : SpellDescription
    {
        public ChainLightningDescription()
        {
            this.sDescription = Program.game.MiscTextLibrary_GetText("Spells", "ChainLightningFlavor");
            this.sFullName = Program.game.MiscTextLibrary_GetText("Spells", "ChainLightningName");
            this.txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/icon_chainlightning");
            this.bEquippable = true;
            this.enSpellType = SpellCodex.SpellTypes._Magic_Wind_ChainLightning;
            this.sPictureName = "chainlightning";
            this.sNameLibraryHandle = "ChainLightningName";
            this.sFlavorLibraryHandle = "ChainLightningFlavor";

            // Two tokens are filled from the level-1 handles. For example, "[EP]" takes EPL1 and
            // "[JUMPS]" takes BouncesL1.
            this.sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "ChainLightningBasic").Replace("[EP]", SpellVariable.GetInt(SpellVariable.Handle.Spells_ChainLightning_EPL1).ToString()).Replace("[JUMPS]", SpellVariable.GetInt(SpellVariable.Handle.Spells_ChainLightning_BouncesL1).ToString());

            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Bronze, Program.game.MiscTextLibrary_GetText("Spells", "ChainLightningC1").Replace("[EP]", SpellVariable.GetInt(SpellVariable.Handle.Spells_ChainLightning_EPL2).ToString()).Replace("[JUMPS]", SpellVariable.GetInt(SpellVariable.Handle.Spells_ChainLightning_BouncesL2).ToString())));
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Silver, Program.game.MiscTextLibrary_GetText("Spells", "ChainLightningC2").Replace("[EP]", SpellVariable.GetInt(SpellVariable.Handle.Spells_ChainLightning_EPL3).ToString()).Replace("[JUMPS]", SpellVariable.GetInt(SpellVariable.Handle.Spells_ChainLightning_BouncesL3).ToString())));
            // The Gold tier alone also fills "[MAXLIGHTNING]" from MaxInstancesL4. The other
            // tiers' text gets no such substitution.
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Gold, Program.game.MiscTextLibrary_GetText("Spells", "ChainLightningC3").Replace("[EP]", SpellVariable.GetInt(SpellVariable.Handle.Spells_ChainLightning_EPL4).ToString()).Replace("[JUMPS]", SpellVariable.GetInt(SpellVariable.Handle.Spells_ChainLightning_BouncesL4).ToString()).Replace("[MAXLIGHTNING]", SpellVariable.GetInt(SpellVariable.Handle.Spells_ChainLightning_MaxInstancesL4).ToString())));

            this.lenDescriptionTags.Add(DescriptionTag.LongRange);
            this.lenDescriptionTags.Add(DescriptionTag.EaseOfUse);
        }

        public override SpellPreviewInfo Preview(int iLevel)
        {
            SpellPreviewInfo xPreviewInfo = new SpellPreviewInfo();
            // Currently empty
            return xPreviewInfo;
        }

        /// <summary>
        /// Uses the same level branching as the cloud spell: 0 gives sStandardFirst, 4 adds the
        /// SilverCharge line, and 5 or more gives the gold-cost text.
        /// </summary>
        public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
        {
            if (iLevel == 0)
            {
                return SpellDescription.sStandardFirst;
            }
            else if (iLevel < 5)
            {
                if (iLevel == 4)
                {
                    return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Silver") + "{/} \n\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/}\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_SilverCharge") + "{/}";
                }
                else
                {
                    return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Silver") + "{/} \n\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/}";
                }
            }
            else
            {
                return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Gold") + "{/} \n\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/}";
            }
        }

        public override ISpellActivation GetActivation()
        {
            return new _Spells_ChainLightningActivation();
        }
    }
}
