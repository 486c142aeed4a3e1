/*
 * Builds the description for the shadow clone skill: the constructor fills the inherited fields
 * with text from the "Spells" text library, an icon texture, four tags and three tier tooltips
 * (Bronze, Silver, Gold), and the other methods only read their arguments. Numbers in the tooltips
 * are not stored in the text. The constructor replaces placeholders such as [EP] and [DMG] with
 * SpellVariable values, so the strings are fixed when the object is built. The Gold [PROC] figure
 * is the gold boost plus the base chance plus ten times the per-level chance; with boost 10, base
 * 5 and per-level 1 it shows 25.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace SpellDescriptions
{
    /// <summary>
    /// Description of the shadow clone spell.
    /// </summary>
    public class OneHanded_ShadowDance : SoG.SpellDescription
    {
        /// <summary>
        /// Hardcode all the Spell's commmon data right here, along with more detailed tier data.
        /// </summary>
        public OneHanded_ShadowDance()
        {
            //It is probably in the best interest of incremental builds that we have our first 2 strings in code.
            this.sFullName = Program.game.MiscTextLibrary_GetText("Spells", "ShadowCloneName");
            this.sDescription = Program.game.MiscTextLibrary_GetText("Spells", "ShadowCloneFlavor");
            this.txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/HUD/SpellIcons/icon_shadowclone");
            // Holds the same keys as the two lookups above, so the name and flavor can be found
            // again by key; rename both places together.
            this.sNameLibraryHandle = "ShadowCloneName";
            this.sFlavorLibraryHandle = "ShadowCloneFlavor";

            /// Specific to the object type.
            this.enSpellType = SoG.SpellCodex.SpellTypes._Skill_OneHanded_ShadowClone;
            this.bEquippable = true;

            /// File path to the needed file type
            /// GUI/InGameMenu/SpellDescriptions/ + FileName + .png
            this.sPictureName = "shadowclone";

            /// All Sog.spelldescriptions have this boolean.
            this.bImplemented = true;

            // Tags are appended in this order, after any the base class may already hold.
            this.lenDescriptionTags.Add(SoG.SpellDescription.DescriptionTag.PassiveEffect);
            this.lenDescriptionTags.Add(SoG.SpellDescription.DescriptionTag.BlocksEnergy);
            this.lenDescriptionTags.Add(SoG.SpellDescription.DescriptionTag.AttackModifier);
            this.lenDescriptionTags.Add(SoG.SpellDescription.DescriptionTag.EaseOfUse);

            // Each Replace swaps one placeholder for a number turned into text. A placeholder
            // absent from the library text is skipped, and one not handled in this chain stays in
            // the tooltip as written.
            this.sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "ShadowCloneBasic").
                Replace("[EP]", SpellVariable.Get(SpellVariable.Handle.Spells_ShadowClone_EPL1).ToString()).
                Replace("[DMG]", SpellVariable.Get(SpellVariable.Handle.Spells_ShadowClone_DamageCloneOneBase).ToString()).
                Replace("[BONUSDMG]", SpellVariable.Get(SpellVariable.Handle.Spells_ShadowClone_DamagePerSkillLvl).ToString()).
                Replace("[PROC]", SpellVariable.Get(SpellVariable.Handle.Spells_ShadowClone_ProcApplyChanceBase).ToString()). 
                Replace("[BONUSPROC]", SpellVariable.Get(SpellVariable.Handle.Spells_ShadowClone_ProcApplyChancePerLvl).ToString());

            //Tooltip 1
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Bronze,
                Program.game.MiscTextLibrary_GetText("Spells", "ShadowCloneC1").
                Replace("[EP]", SpellVariable.Get(SpellVariable.Handle.Spells_ShadowClone_EPL2).ToString()).
                Replace("[DMG]", ((SpellVariable.Get(SpellVariable.Handle.Spells_ShadowClone_DamageCloneOneBase) + SpellVariable.Get(SpellVariable.Handle.Spells_ShadowClone_DamageCloneOneBronzeBoost))).ToString()).
                Replace("[BONUSDMG]", SpellVariable.Get(SpellVariable.Handle.Spells_ShadowClone_DamagePerSkillLvl).ToString())));

            //Tooltip 2
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Silver, 
                Program.game.MiscTextLibrary_GetText("Spells", "ShadowCloneC2").
                Replace("[EP]", SpellVariable.Get(SpellVariable.Handle.Spells_ShadowClone_EPL3).ToString()).
                Replace("[DMG]", SpellVariable.Get(SpellVariable.Handle.Spells_ShadowClone_DamageCloneTwoBase).ToString()).
                Replace("[BONUSDMG]", SpellVariable.Get(SpellVariable.Handle.Spells_ShadowClone_DamagePerSkillLvl).ToString())));

            //Tooltip 3
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Gold, 
                Program.game.MiscTextLibrary_GetText("Spells", "ShadowCloneC3").
                Replace("[EP]", SpellVariable.Get(SpellVariable.Handle.Spells_ShadowClone_EPL4).ToString()).
                Replace("[DMG]", SpellVariable.Get(SpellVariable.Handle.Spells_ShadowClone_DamageBoostGold).ToString()).
                Replace("[PROC]", (SpellVariable.Get(SpellVariable.Handle.Spells_ShadowClone_ProcApplyBoostGold) + SpellVariable.Get(SpellVariable.Handle.Spells_ShadowClone_ProcApplyChanceBase) + SpellVariable.Get(SpellVariable.Handle.Spells_ShadowClone_ProcApplyChancePerLvl) * 10f).ToString())));
        }

        /// <summary>
        /// one =  2 , two = 3, etc
        /// </summary>
        /// <param name="iCurrentLevel"></param>
        /// <returns></returns>
        public override int GetCostToLevel(int iCurrentLevel)
        {
            // The cost grows by one per level with no cap: level 0 costs 1 and level 9 costs 10,
            // while a negative level gives zero or less.
            return iCurrentLevel + 1;
        }

        /// <summary>
        /// Tooltip for character inventory and skill tree
        /// </summary>
        /// <param name="xPlayer"></param>
        /// <param name="iLevel"></param>
        /// <returns></returns>
        public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
        {
            // Level 0 is the first purchase and gets the shared standard text instead of a cost
            // line.
            if (iLevel == 0)
            {
                return SpellDescription.sStandardFirst;
            }
            else
            {
                // Levels 1 to 4, and any negative level, land here and show a silver cost.
                if (iLevel < 5)
                {
                    // Level 4 is the last silver step, so its preview adds the silver-charge line
                    // after the damage line.
                    if (iLevel == 4)
                    {
                        return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Silver") + "{/}" + " \n\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/}\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_SilverCharge") + "{/}";
                    }

                    // Levels 1 to 3, and negative levels, show only the silver cost and the damage
                    // increase.
                    return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Silver") + "{/}" + " " + "\n\n" + "{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/}";
                }
                else
                {
                    // Any level of 5 or more reaches this branch, so every later step shows the
                    // same gold cost text.
                    return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Gold") + "{/}" + " " + "\n\n" + "{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/}";
                }
            }
        }

        /// <summary>
        /// The library code for shenanigans.
        /// </summary>
        /// <returns></returns>
        public override ISpellActivation GetActivation()
        {
            // A new activation object is created on every call, so separate callers never receive
            // the same instance.
            return new _Skills_ShadowCloneActivation();
        }

    }
}
