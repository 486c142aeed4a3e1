/*
 * Builds the skill-menu entry for the blink support spell: localized texts, icon, tags and a
 * detailed description filled from SpellVariable values. It also supplies the per-level upgrade
 * cost, the upgrade preview and a new blink activation on each GetActivation call.
 */
using System;

using Microsoft.Xna.Framework.Graphics;

using SoG;

namespace SpellDescriptions
{
    public class Support_Blink : SpellDescription
    {
        public Support_Blink()
        {
            sFullName = Program.game.MiscTextLibrary_GetText("Spells", "BlinkName");
            sDescription = Program.game.MiscTextLibrary_GetText("Spells", "BlinkFlavor");
            txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/icon_utility_blink");
            enSpellType = SpellCodex.SpellTypes._Magic_Support_Blink;
            abyTierSpans = new byte[1] { 3 };
            sNameLibraryHandle = "BlinkName";
            sFlavorLibraryHandle = "BlinkFlavor";
            lenDescriptionTags.Add(DescriptionTag.Utility);
            lenDescriptionTags.Add(DescriptionTag.HighMobility);
            // [EP] shows the cost at level one, the integer base minus one level's reduction, for
            // example 20 − 2 = 18. Each tag includes its brackets, so replacing [EP] leaves
            // [EPLVL] and [EPDEBUFF] untouched. Values are captured once, at construction.
            sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "BlinkBasic").Replace("[EP]",
                (SpellVariable.GetInt(SpellVariable.Handle.Spells_Utility_BlinkBaseEPCost) -
                SpellVariable.GetInt(SpellVariable.Handle.Spells_Utility_BlinkBaseEPCostReductionPerLevel)).ToString()
                ).Replace("[EPLVL]", SpellVariable.GetInt(SpellVariable.Handle.Spells_Utility_BlinkBaseEPCostReductionPerLevel).ToString()
                ).Replace("[EPDEBUFF]", SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BlinkEPIncreasePerCast).ToString()
                ).Replace("[DURATION]", SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BlinkEPIncreaseDebuffDurationInSeconds).ToString());
            bEquippable = true;
            sPictureName = "blink";
            bImplemented = true;
        }

        /// <summary>
        /// Cost is the current level plus one: from 0 it costs 1, and from 4 it costs 5.
        /// </summary>
        public override int GetCostToLevel(int iCurrentLevel)
        {
            return iCurrentLevel + 1;
        }

        /// <summary>
        /// Any level other than 0 gets the silver cost line and the EP reduction per level with a
        /// leading minus, for example " -2".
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
                    Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_EPCost") + " -" +
                    SpellVariable.GetInt(SpellVariable.Handle.Spells_Utility_BlinkBaseEPCostReductionPerLevel) + "{/}";
            }
        }

        public override ISpellActivation GetActivation()
        {
            return new _Spells_BlinkActivation();
        }
    }
}
