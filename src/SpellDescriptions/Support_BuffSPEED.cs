/*
 * Builds the skill-menu entry for the speed-buff support spell: localized texts, icon, tags and a
 * detailed description filled from SpellVariable. It also supplies the level-up cost, the upgrade
 * preview, and a new speed-buff activation per GetActivation call.
 */
using System;

using Microsoft.Xna.Framework.Graphics;

using SoG;

namespace SpellDescriptions
{
    public class Support_BuffSPEED : SpellDescription
    {
        public Support_BuffSPEED()
        {
            sFullName = Program.game.MiscTextLibrary_GetText("Spells", "HasteName");
            sDescription = Program.game.MiscTextLibrary_GetText("Spells", "HasteFlavor");
            txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/icon_speedup");
            enSpellType = SpellCodex.SpellTypes._Magic_Support_BuffSPD;
            abyTierSpans = new byte[1] { 3 };
            sNameLibraryHandle = "HasteName";
            sFlavorLibraryHandle = "HasteFlavor";
            lenDescriptionTags.Add(DescriptionTag.Utility);
            lenDescriptionTags.Add(DescriptionTag.Buff);
            // [BASE] is the speed bonus at level one, the base plus one per-level step, for
            // example 20 + 5 = 25. [PERLV] is that step alone. [EP] is read as an integer. All of
            // these values are fixed when the object is constructed.
            sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "HasteBasic").Replace("[EP]",
                SpellVariable.GetInt(SpellVariable.Handle.Spells_Utility_BuffSPD_EPCost).ToString()
                ).Replace("[BASE]",
                (SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BuffSPD_BaseBuffInPct) +
                SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BuffSPD_PerLevelBuffInPct)).ToString()
                ).Replace("[PERLV]", SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BuffSPD_PerLevelBuffInPct).ToString()
                ).Replace("[DURATION]", SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BuffSPD_DurationInSeconds).ToString());
            bEquippable = true;
            sPictureName = "haste";
            bImplemented = true;
        }

        /// <summary>
        /// Cost is the current level plus one: from 1 it costs 2.
        /// </summary>
        public override int GetCostToLevel(int iCurrentLevel)
        {
            return iCurrentLevel + 1;
        }

        /// <summary>
        /// Any level but 0 shows the silver cost and the speed gain per level as " +N %". Level 0
        /// reuses the inherited standard text.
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
                    Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseSPD") + " +" +
                    SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BuffSPD_PerLevelBuffInPct) + " %{/}";
            }
        }

        public override ISpellActivation GetActivation()
        {
            return new _Spells_BuffSPDActivation();
        }
    }
}
