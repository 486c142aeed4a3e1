/*
 * Builds the skill-menu descriptions for three fire spells: fireball, meteor and flamethrower.
 * Each constructor reads the name, flavor and detailed text from the "Spells" text library. It
 * fills numeric tokens from SpellVariable, with the L1 handles for the base text and L2 to L4 for
 * the Bronze, Silver and Gold tiers, and then appends description tags. The three classes share
 * one GetSkillupPreview branching on level, and each GetActivation returns a new activation
 * object. Flamethrower differs from the other two: it marks itself implemented, overrides
 * GetCostToLevel and does not override Preview.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using static SoG.InGameMenu.SkillView;

namespace SpellDescriptions
{
    /// <summary>
    /// Description of the fireball spell, with a single [EP] token at every tier.
    /// </summary>
    public class FireballDescription : SpellDescription
    {
        public FireballDescription()
        {
            this.sDescription = Program.game.MiscTextLibrary_GetText("Spells", "FireballFlavor");
            this.sFullName = Program.game.MiscTextLibrary_GetText("Spells", "FireballName");
            this.txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/icon_fireball");
            this.bEquippable = true;
            this.enSpellType = SpellCodex.SpellTypes._Magic_Fire_Fireball;
            this.sPictureName = "fireball";

            this.sNameLibraryHandle = "FireballName";
            this.sFlavorLibraryHandle = "FireballFlavor";

            // This is resolved once at construction. Every "[EP]" is replaced with the level-1
            // value, and text without the token passes through unchanged.
            this.sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "FireballBasic").Replace("[EP]", SpellVariable.GetInt(SpellVariable.Handle.Spells_FireBall_EPL1).ToString());

            // The tier order (Bronze, Silver, Gold) fixes their list indices at 0, 1 and 2, and
            // their values come from EPL2, EPL3 and EPL4 in turn.
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Bronze, Program.game.MiscTextLibrary_GetText("Spells", "FireballC1").Replace("[EP]", SpellVariable.GetInt(SpellVariable.Handle.Spells_FireBall_EPL2).ToString())));
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Silver, Program.game.MiscTextLibrary_GetText("Spells", "FireballC2").Replace("[EP]", SpellVariable.GetInt(SpellVariable.Handle.Spells_FireBall_EPL3).ToString())));
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Gold, Program.game.MiscTextLibrary_GetText("Spells", "FireballC3").Replace("[EP]", SpellVariable.GetInt(SpellVariable.Handle.Spells_FireBall_EPL4).ToString())));

            // Three tags are appended in this order.
            this.lenDescriptionTags.Add(DescriptionTag.LongRange);
            this.lenDescriptionTags.Add(DescriptionTag.FastCharge);
            this.lenDescriptionTags.Add(DescriptionTag.EaseOfUse);
        }

        /// <summary>
        /// Returns a fresh SpellPreviewInfo with nothing filled in, whatever the level.
        /// </summary>
        public override SpellPreviewInfo Preview(int iLevel)
        {
            SpellPreviewInfo xPreviewInfo = new SpellPreviewInfo();
            // Currently empty
            return xPreviewInfo;
        }

        /// <summary>
        /// Level 0 returns the shared sStandardFirst string. Levels below 5 list the silver cost
        /// and a damage increase, and level 5 and above list the gold cost instead.
        /// </summary>
        public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
        {
            if (iLevel == 0)
            {
                return SpellDescription.sStandardFirst;
            }
            else if (iLevel < 5)
            {
                // For example, iLevel 4 gives three lines: silver cost, damage increase and
                // "SilverCharge". iLevel 2 gives only the first two.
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
            // Each call returns a separate activation instance.
            return new _Spells_FireballActivation();
        }
    }

    /// <summary>
    /// Description of the meteor spell. Its text and tier handling match the fireball's, with
    /// Meteor handles and keys.
    /// </summary>
    public class MeteorDescription : SpellDescription
    {
        public MeteorDescription()
        {
            this.sDescription = Program.game.MiscTextLibrary_GetText("Spells", "MeteorFlavor");
            this.sFullName = Program.game.MiscTextLibrary_GetText("Spells", "MeteorName");
            this.txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/icon_meteor");
            this.bEquippable = true;
            this.enSpellType = SpellCodex.SpellTypes._Magic_Fire_Meteor;
            this.sPictureName = "meteor";

            this.sNameLibraryHandle = "MeteorName";
            this.sFlavorLibraryHandle = "MeteorFlavor";

            // [EP] is taken from Spells_Meteor_EPL1. The tiers below use EPL2 to EPL4.
            this.sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "MeteorBasic").Replace("[EP]", SpellVariable.GetInt(SpellVariable.Handle.Spells_Meteor_EPL1).ToString());

            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Bronze, Program.game.MiscTextLibrary_GetText("Spells", "MeteorC1").Replace("[EP]", SpellVariable.GetInt(SpellVariable.Handle.Spells_Meteor_EPL2).ToString())));
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Silver, Program.game.MiscTextLibrary_GetText("Spells", "MeteorC2").Replace("[EP]", SpellVariable.GetInt(SpellVariable.Handle.Spells_Meteor_EPL3).ToString())));
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Gold, Program.game.MiscTextLibrary_GetText("Spells", "MeteorC3").Replace("[EP]", SpellVariable.GetInt(SpellVariable.Handle.Spells_Meteor_EPL4).ToString())));

            // Four tags are appended, the most of any fire spell here.
            this.lenDescriptionTags.Add(DescriptionTag.HighDMG);
            this.lenDescriptionTags.Add(DescriptionTag.LongRange);
            this.lenDescriptionTags.Add(DescriptionTag.Targeted);
            this.lenDescriptionTags.Add(DescriptionTag.HighSkill);
        }

        public override SpellPreviewInfo Preview(int iLevel)
        {
            SpellPreviewInfo xPreviewInfo = new SpellPreviewInfo();
            // Currently empty
            return xPreviewInfo;
        }

        /// <summary>
        /// Same branches as the fireball: 0, then 1 to 4 with the extra line only at 4, then 5 and
        /// above.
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
            return new _Spells_MeteorActivation();
        }
    }

    /// <summary>
    /// Description of the flamethrower spell. It is the only class here that sets bImplemented and
    /// overrides GetCostToLevel, and it inherits Preview from the base class.
    /// </summary>
    public class FlamethrowerDescription : SpellDescription
    {
        public FlamethrowerDescription()
        {
            this.sFullName = Program.game.MiscTextLibrary_GetText("Spells", "FlameThrowerName");
            this.sDescription = Program.game.MiscTextLibrary_GetText("Spells", "FlameThrowerFlavor");
            this.txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/icon_flamethrower");
            this.enSpellType = SpellCodex.SpellTypes._Magic_Fire_Flamethrower;

            this.sNameLibraryHandle = "FlameThrowerName";
            this.sFlavorLibraryHandle = "FlameThrowerFlavor";

            // Three tokens are filled in. [EP] and [BASE] come from level-1 handles through
            // GetInt. [ADD] comes through Get, which is shared by every tier, so its text is
            // whatever ToString gives for the type Get returns.
            this.sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "FlameThrowerBasic").Replace("[EP]", SpellVariable.GetInt(SpellVariable.Handle.Spells_FlameThrower_EPL1).ToString()).Replace("[BASE]", SpellVariable.GetInt(SpellVariable.Handle.Spells_FlameThrower_BaseDurationL1).ToString()).Replace("[ADD]", SpellVariable.Get(SpellVariable.Handle.Spells_FlameThrower_AdditionalDuration).ToString());
            this.bEquippable = true;
            this.sPictureName = "flamethrower";

            // Only this description sets bImplemented, and it does so before the tier text is
            // built.
            this.bImplemented = true;

            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Bronze, Program.game.MiscTextLibrary_GetText("Spells", "FlameThrowerC1").Replace("[EP]", SpellVariable.GetInt(SpellVariable.Handle.Spells_FlameThrower_EPL2).ToString()).Replace("[BASE]", SpellVariable.GetInt(SpellVariable.Handle.Spells_FlameThrower_BaseDurationL2).ToString()).Replace("[ADD]", SpellVariable.Get(SpellVariable.Handle.Spells_FlameThrower_AdditionalDuration).ToString())));
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Silver, Program.game.MiscTextLibrary_GetText("Spells", "FlameThrowerC2").Replace("[EP]", SpellVariable.GetInt(SpellVariable.Handle.Spells_FlameThrower_EPL3).ToString()).Replace("[BASE]", SpellVariable.GetInt(SpellVariable.Handle.Spells_FlameThrower_BaseDurationL3).ToString()).Replace("[ADD]", SpellVariable.Get(SpellVariable.Handle.Spells_FlameThrower_AdditionalDuration).ToString())));
            // The Gold tier also fills "[ADUR]" and "[ADUREP]". The earlier "[EP]" replacement
            // cannot touch "[ADUREP]", because that token has "R" rather than "[" before "EP]".
            // "[ADUR]" is not a substring of "[ADUREP]" either, so these replacements can run in
            // any order.
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Gold, Program.game.MiscTextLibrary_GetText("Spells", "FlameThrowerC3").Replace("[EP]", SpellVariable.GetInt(SpellVariable.Handle.Spells_FlameThrower_EPL4).ToString()).Replace("[BASE]", SpellVariable.GetInt(SpellVariable.Handle.Spells_FlameThrower_BaseDurationL4).ToString()).Replace("[ADD]", SpellVariable.Get(SpellVariable.Handle.Spells_FlameThrower_AdditionalDuration).ToString()).Replace("[ADUR]", SpellVariable.GetInt(SpellVariable.Handle.Spells_FlameThrower_ContinuousDuration).ToString()).Replace("[ADUREP]", SpellVariable.Get(SpellVariable.Handle.Spells_FlameThrower_ContinuousCost).ToString())));

            this.lenDescriptionTags.Add(DescriptionTag.HighDMG);
            this.lenDescriptionTags.Add(DescriptionTag.HighSkill);
        }

        /// <summary>
        /// Cost grows by one per level. iCurrentLevel 0 returns 1 and iCurrentLevel 3 returns 4,
        /// with no upper bound checked.
        /// </summary>
        public override int GetCostToLevel(int iCurrentLevel)
        {
            return iCurrentLevel + 1;
        }

        /// <summary>
        /// Uses the same level branches as the other spells. It does not depend on GetCostToLevel,
        /// so the shown cost string stays "Cost1Silver" or "Cost1Gold" whatever that method
        /// returns.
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
            // Each call creates a new flamethrower activation object.
            return new _Spells_FlamethrowerActivation();
        }
    }
}
