/*
 * Builds the skill-menu entry for the barrier support spell. The constructor loads its localized
 * name, flavor text and icon, adds tags, and fills the detailed description by putting
 * SpellVariable tuning values into bracketed placeholders. GetCostToLevel and GetSkillupPreview
 * supply the upgrade cost and preview text. GetActivation creates a fresh barrier activation on
 * each call.
 */
using System;

using Microsoft.Xna.Framework.Graphics;

using SoG;

namespace SpellDescriptions
{
    public class Support_Barrier : SpellDescription
    {
        public Support_Barrier()
        {
            sFullName = Program.game.MiscTextLibrary_GetText("Spells", "BarrierName");
            sDescription = Program.game.MiscTextLibrary_GetText("Spells", "BarrierFlavor");
            txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/icon_utility_barrier");
            enSpellType = SpellCodex.SpellTypes._Magic_Support_Barrier;
            abyTierSpans = new byte[1] { 3 };
            sNameLibraryHandle = "BarrierName";
            sFlavorLibraryHandle = "BarrierFlavor";
            lenDescriptionTags.Add(DescriptionTag.Utility);
            lenDescriptionTags.Add(DescriptionTag.Buff);
            // The text is built once, so SpellVariable values are fixed at construction time, and
            // each ToString uses the current culture. [HPPCT] shows the absorb share at level one,
            // base plus one level's increment, as a percentage rounded to one place: 0.1 and 0.05
            // give 15. [HPPCTLVL] converts the per-level fraction to decimal before scaling and
            // rounding.
            sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "BarrierBasic").Replace("[EP]",
                SpellVariable.GetInt(SpellVariable.Handle.Spells_Utility_BarrierEPCost).ToString()
                ).Replace("[MAXHITS]", SpellVariable.GetInt(SpellVariable.Handle.Spells_Utility_BarrierMaxTimesHitBeforeBreak).ToString()
                ).Replace("[COOLDOWN]", SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BarrierCooldownInSeconds).ToString()
                ).Replace("[DURATION]", SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BarrierDurationInSeconds).ToString()
                ).Replace("[HPPCT]",
                Math.Round((SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BarrierBaseAbsorbMaxHPPCT) +
                SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BarrierAbsorbMAXHPPCTPerLevel)) * 100, 1).ToString()
                ).Replace("[HPPCTLVL]",
                Math.Round((decimal)SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BarrierAbsorbMAXHPPCTPerLevel) * 100, 1).ToString()
                );
            bEquippable = true;
            sPictureName = "barrier";
            bImplemented = true;
        }

        /// <summary>
        /// Cost rises by one per level: from level 0 it costs 1, and from level 3 it costs 4.
        /// </summary>
        public override int GetCostToLevel(int iCurrentLevel)
        {
            return iCurrentLevel + 1;
        }

        /// <summary>
        /// Level 0 gets the inherited standard text. Every other value, negatives included, gets
        /// the silver cost line and the durability note, each wrapped in {c=...}…{/} markup.
        /// </summary>
        public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
        {
            //For level 0 return the simple first level up
            if (iLevel == 0)
            {
                return sStandardFirst;
            }
            //Specific info for other levels
            else
            {
                return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Silver") + "{/} \n\n{c=green}" +
                    Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDurability") + "{/}";
            }
        }

        public override ISpellActivation GetActivation()
        {
            return new _Spells_BarrierActivation();
        }
    }
}
