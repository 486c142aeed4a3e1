/*
 * Holds six skill descriptions in two groups. The three bow classes carry hard-coded English text.
 * Their skill-up preview computes a MaxMP bonus of 5 per level and takes the point cost from the
 * inherited GetCostToLevel. The three two-handed classes read localized texts from the "Spells"
 * library and fill bracketed placeholders with SpellVariable values. Each of those classes adds
 * bronze, silver and gold tiers and sets the cost to level plus one. All six return a new
 * activation object from GetActivation.
 */
using System;
using SoG;
namespace SpellDescriptions
{
    /// <summary>
    /// Normal arrow skill description. Nothing special.
    /// </summary>
    public class Bow_NormalArrow : SoG.SpellDescription
    {
        /// <summary>
        /// Basic constructor. Just sets up all the values
        /// </summary>
        public Bow_NormalArrow()
        {
            // These strings are literals, so they are not localized and do not come from the text
            // library.
            this.sDescription = "Increases your maximum MP with each rank, enabling you to cast more spells!";
            this.sFullName = "Mana Boost";
            this.enSpellType = SoG.SpellCodex.SpellTypes._Skill_Bow_ShootArrow;
        }
        /// <summary>
        /// Gets the description for a skillup preview
        /// </summary>
        public override string GetSkillupPreview(SoG.PlayerView xPlayer, int iLevel)
        {
            // GetCostToLevel is not overridden here, so the inherited version supplies the cost.
            // Level 0 shows a flat +5. Higher levels show the current and next bonus at 5 per
            // level: level 2 gives "MaxMP:+10-> +15".
            if (iLevel == 0)
                return "Point Cost: " + this.GetCostToLevel(0) + "\n\nMaxMP:+5\nPassive";
            return "Point Cost: " + this.GetCostToLevel(iLevel) + "\n\nMaxMP:+" + (5 * iLevel) + "-> +" + (5 * (iLevel + 1)) + "\nPassive";
        }
        /// <summary>
        /// Gets an instance of this spell (and initializes its variables)
        /// </summary>
        public override SoG.ISpellActivation GetActivation()
        {
            // Returns a new _Spells_ArrowActivation on each call.
            return new _Spells_ArrowActivation();
        }
    }

    /// <summary>
    /// Splitting arrow skill description. 
    /// </summary>
    public class Bow_SplittingArrow : SoG.SpellDescription
    {
        /// <summary>
        /// Basic constructor. Just sets up all the values
        /// </summary>
        public Bow_SplittingArrow()
        {
            this.sDescription = "SPLTITITIT!";
            this.sFullName = "Mana Boost";
            // Loads the small icon through the XNA content manager; a missing asset path makes
            // Load throw.
            txSmallIcon = Program.GetTheGame().Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("GUI/HUD/SpellIcons/icon_splittingarrow_clover");
            this.enSpellType = SoG.SpellCodex.SpellTypes._Skill_Bow_SplittingArrow;
        }
        /// <summary>
        /// Gets the description for a skillup preview
        /// </summary>
        public override string GetSkillupPreview(SoG.PlayerView xPlayer, int iLevel)
        {
            if (iLevel == 0)
                return "Point Cost: " + this.GetCostToLevel(0) + "\n\nMaxMP:+5\nPassive";
            // This uses the same formula as Bow_NormalArrow. For example, level 3 shows
            // "MaxMP:+15-> +20", with the cost from the inherited GetCostToLevel.
            return "Point Cost: " + this.GetCostToLevel(iLevel) + "\n\nMaxMP:+" + (5 * iLevel) + "-> +" + (5 * (iLevel + 1)) + "\nPassive";
        }
        /// <summary>
        /// Gets an instance of this spell (and initializes its variables)
        /// </summary>
        public override SoG.ISpellActivation GetActivation()
        {
            // Returns a new _Skills_SplittingArrowActivation on each call.
            return new _Skills_SplittingArrowActivation();
        }
    }

    /// <summary>
    /// Machine bow description. 
    /// </summary>
    public class Bow_MachineBow : SoG.SpellDescription
    {
        /// <summary>
        /// Basic constructor. Just sets up all the values
        /// </summary>
        public Bow_MachineBow()
        {
            this.sDescription = "Machina!!";
            this.sFullName = "Mana Boost";
            // Loads the icon from the HUD SpellIcons folder through the cached content manager.
            txSmallIcon = Program.GetTheGame().Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("GUI/HUD/SpellIcons/icon_machinebow_clover");
            this.enSpellType = SoG.SpellCodex.SpellTypes._Skill_Bow_MachineBow;
        }
        /// <summary>
        /// Gets the description for a skillup preview
        /// </summary>
        public override string GetSkillupPreview(SoG.PlayerView xPlayer, int iLevel)
        {
            if (iLevel == 0)
                return "Point Cost: " + this.GetCostToLevel(0) + "\n\nMaxMP:+5\nPassive";
            // The bonus is 5 × iLevel before and 5 × (iLevel + 1) after, so level 1 shows "+5->
            // +10".
            return "Point Cost: " + this.GetCostToLevel(iLevel) + "\n\nMaxMP:+" + (5 * iLevel) + "-> +" + (5 * (iLevel + 1)) + "\nPassive";
        }
        /// <summary>
        /// Gets an instance of this spell (and initializes its variables)
        /// </summary>
        public override SoG.ISpellActivation GetActivation()
        {
            // Returns a new _Skills_MachineBowActivation on each call.
            return new _Skills_MachineBowActivation();
        }
    }

    /// <summary>
    /// Overhead description.
    /// </summary>
    public class TwoHanded_Overhead : SoG.SpellDescription
    {
        /// <summary>
        /// Basic constructor. Just sets up all the values
        /// </summary>
        public TwoHanded_Overhead()
        {
            // Text comes from the HeroicSlam keys of the "Spells" library, even though the class
            // and spell type use the name Overhead.
            sDescription = Program.game.MiscTextLibrary_GetText("Spells", "HeroicSlamFlavor");
            sFullName = Program.game.MiscTextLibrary_GetText("Spells", "HeroicSlamName");
            txSmallIcon = Program.GetTheGame().Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("GUI/InGameMenu/Skills/icon_overhead");
            enSpellType = SoG.SpellCodex.SpellTypes._Skill_TwoHanded_Overhead;
            bEquippable = true;
            sPictureName = "overhead";
            // These handles repeat the HeroicSlam keys used for sFullName and sDescription and
            // must stay equal to them.
            sNameLibraryHandle = "HeroicSlamName";
            sFlavorLibraryHandle = "HeroicSlamFlavor";
            lenDescriptionTags.Add(SpellDescription.DescriptionTag.HighDMG);
            lenDescriptionTags.Add(SpellDescription.DescriptionTag.FastCharge);
            // This uses SpellVariable.Get rather than GetInt, so [EP] shows whatever Get's return
            // value prints as through ToString.
            sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "HeroicSlamBasic").Replace("[EP]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_HeroicSlam_EPL1).ToString());
            // Tiers are appended in the order bronze, silver, gold, taking EPL2, EPL3 and EPL4 in
            // turn.
            lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Bronze, Program.game.MiscTextLibrary_GetText("Spells", "HeroicSlamC1").Replace("[EP]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_HeroicSlam_EPL2).ToString())));
            lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Silver, Program.game.MiscTextLibrary_GetText("Spells", "HeroicSlamC2").Replace("[EP]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_HeroicSlam_EPL3).ToString())));
            lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Gold, Program.game.MiscTextLibrary_GetText("Spells", "HeroicSlamC3").Replace("[EP]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_HeroicSlam_EPL4).ToString())));
        }
        /// <summary>
        /// Gets the cost for the next level of this skill. 
        /// </summary>
        public override int GetCostToLevel(int iCurrentLevel)
        {
            // The cost is one more than the current level, so level 0 costs 1 and level 4 costs 5.
            return iCurrentLevel + 1;
        }
        /// <summary>
        /// Gets the description for a skillup preview
        /// </summary>
        public override string GetSkillupPreview(SoG.PlayerView xPlayer, int iLevel)
        {
            // Level 0 returns the inherited sStandardFirst. Levels below 5 show the silver cost,
            // and level 5 and above the gold cost.
            if (iLevel == 0)
            {
                return sStandardFirst;
            }
            else if (iLevel < 5)
            {
                // Level 4 is the only silver level that adds the SilverCharge line.
                if (iLevel == 4)
                {
                    return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Silver") + "{/} \n" + "\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/}" + "\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_SilverCharge") + "{/}";
                }
                else
                {
                    return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Silver") + "{/} \n" + "\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/}";
                }
            }
            // Reached for any level of 5 or more.
            return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Gold") + "{/} \n" + "\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/}";
        }
        /// <summary>
        /// Gets an instance of this spell (and initializes its variables)
        /// </summary>
        public override SoG.ISpellActivation GetActivation()
        {
            // Returns a new _Skills_OverheadActivation on each call.
            return new _Skills_OverheadActivation();
        }
    }

    /// <summary>
    /// Spin description.
    /// </summary>
    public class TwoHanded_Spin : SoG.SpellDescription
    {
        /// <summary>
        /// Basic constructor. Just sets up all the values
        /// </summary>
        public TwoHanded_Spin()
        {
            // Text comes from the Whirlslash keys, which sNameLibraryHandle and
            // sFlavorLibraryHandle below repeat.
            sDescription = Program.game.MiscTextLibrary_GetText("Spells", "WhirlslashFlavor");
            sFullName = Program.game.MiscTextLibrary_GetText("Spells", "WhirlslashName");
            txSmallIcon = Program.GetTheGame().Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("GUI/HUD/SpellIcons/icon_swirl_clover");
            enSpellType = SoG.SpellCodex.SpellTypes._Skill_TwoHanded_Spin;
            bEquippable = true;
            sPictureName = "spin";
            sNameLibraryHandle = "WhirlslashName";
            sFlavorLibraryHandle = "WhirlslashFlavor";
            // Three tags are appended in order: Surrounding, FastCharge, EaseOfUse.
            lenDescriptionTags.Add(SpellDescription.DescriptionTag.Surrounding);
            lenDescriptionTags.Add(SpellDescription.DescriptionTag.FastCharge);
            lenDescriptionTags.Add(SpellDescription.DescriptionTag.EaseOfUse);
            // As in TwoHanded_Overhead, [EP] is filled from SpellVariable.Get, with EPL1 here and
            // EPL2 to EPL4 in the tiers.
            sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "WhirlslashBasic").Replace("[EP]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_Whirlslash_EPL1).ToString());
            lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Bronze, Program.game.MiscTextLibrary_GetText("Spells", "WhirlslashC1").Replace("[EP]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_Whirlslash_EPL2).ToString())));
            lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Silver, Program.game.MiscTextLibrary_GetText("Spells", "WhirlslashC2").Replace("[EP]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_Whirlslash_EPL3).ToString())));
            lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Gold, Program.game.MiscTextLibrary_GetText("Spells", "WhirlslashC3").Replace("[EP]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_Whirlslash_EPL4).ToString())));
        }
        /// <summary>
        /// Gets the cost for the next level of this skill. 
        /// </summary>
        public override int GetCostToLevel(int iCurrentLevel)
        {
            // The cost is level plus one: level 2 costs 3.
            return iCurrentLevel + 1;
        }
        /// <summary>
        /// Gets the description for a skillup preview
        /// </summary>
        public override string GetSkillupPreview(SoG.PlayerView xPlayer, int iLevel)
        {
            // This follows the same branching as the other two-handed skills: the inherited
            // sStandardFirst at 0, the silver cost below 5, and the gold cost from 5 up.
            if (iLevel == 0)
            {
                return sStandardFirst;
            }
            else if (iLevel < 5)
            {
                // Level 4 adds the SilverCharge line.
                if (iLevel == 4)
                {
                    return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Silver") + "{/} \n" + "\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/}" + "\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_SilverCharge") + "{/}";
                }
                else
                {
                    return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Silver") + "{/} \n" + "\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/}";
                }
            }
            // Reached for any level of 5 or more.
            return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Gold") + "{/} \n" + "\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/}";
        }
        /// <summary>
        /// Gets an instance of this spell (and initializes its variables)
        /// </summary>
        public override SoG.ISpellActivation GetActivation()
        {
            // Returns a new _Skills_SpinActivation on each call.
            return new _Skills_SpinActivation();
        }
    }

    /// <summary>
    /// Titan's throw weapon throwing description.
    /// </summary>
    public class TwoHanded_Throw : SoG.SpellDescription
    {
        /// <summary>
        /// Basic constructor. Just sets up all the values
        /// </summary>
        public TwoHanded_Throw()
        {
            // Text comes from the Throw keys, which the handles below repeat.
            sFullName = Program.game.MiscTextLibrary_GetText("Spells", "ThrowName");
            sDescription = Program.game.MiscTextLibrary_GetText("Spells", "ThrowFlavor");
            txSmallIcon = Program.GetTheGame().Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("GUI/InGameMenu/Skills/icon_2hthrow");
            sNameLibraryHandle = "ThrowName";
            sFlavorLibraryHandle = "ThrowFlavor";
            enSpellType = SoG.SpellCodex.SpellTypes._Skill_TwoHanded_Throw;
            bEquippable = true;
            sPictureName = "titanthrow";
            bImplemented = true;
            // Three tags are appended in order: LongRange, Targeted, HighSkill.
            lenDescriptionTags.Add(SpellDescription.DescriptionTag.LongRange);
            lenDescriptionTags.Add(SpellDescription.DescriptionTag.Targeted);
            lenDescriptionTags.Add(SpellDescription.DescriptionTag.HighSkill);
            // Two lookup styles are mixed here. [EP] comes from SpellVariable.Get, while [REFUND]
            // comes from GetInt on the pickup-refund percentage handle.
            sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "ThrowBasic").Replace("[EP]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_TitansThrow_EPL1).ToString()).Replace("[REFUND]", SoG.SpellVariable.GetInt(SoG.SpellVariable.Handle.Spells_TitansThrow_EPRefundAtPickupInPCT).ToString());
            lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Bronze, Program.game.MiscTextLibrary_GetText("Spells", "ThrowC1").Replace("[EP]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_TitansThrow_EPL2).ToString())));
            lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Silver, Program.game.MiscTextLibrary_GetText("Spells", "ThrowC2").Replace("[EP]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_TitansThrow_EPL3).ToString())));
            // Only the gold tier fills the extra [EPRETURN] placeholder, using the EPReturn
            // handle.
            lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Gold, Program.game.MiscTextLibrary_GetText("Spells", "ThrowC3").Replace("[EP]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_TitansThrow_EPL4).ToString()).Replace("[EPRETURN]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_TitansThrow_EPReturn).ToString())));
        }
        /// <summary>
        /// Gets the cost for the next level of this skill. 
        /// </summary>
        public override int GetCostToLevel(int iCurrentLevel)
        {
            // The cost is level plus one: level 1 costs 2.
            return iCurrentLevel + 1;
        }
        /// <summary>
        /// Gets the description for a skillup preview
        /// </summary>
        public override string GetSkillupPreview(SoG.PlayerView xPlayer, int iLevel)
        {
            // Level 0 returns the inherited sStandardFirst. Levels below 5 show the silver cost,
            // and 5 and up the gold cost.
            if (iLevel == 0)
            {
                return sStandardFirst;
            }
            else if (iLevel < 5)
            {
                // Level 4 adds the SilverCharge line.
                if (iLevel == 4)
                {
                    return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Silver") + "{/} \n" + "\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/}" + "\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_SilverCharge") + "{/}";
                }
                else
                {
                    return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Silver") + "{/} \n" + "\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/}";
                }
            }
            // Reached for any level of 5 or more.
            return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Gold") + "{/} \n" + "\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/}";
        }
        /// <summary>
        /// Gets an instance of this spell (and initializes its variables)
        /// </summary>
        public override SoG.ISpellActivation GetActivation()
        {
            // Returns a new _Spells_ThrowActivation on each call.
            return new _Spells_ThrowActivation();
        }
    }
}
