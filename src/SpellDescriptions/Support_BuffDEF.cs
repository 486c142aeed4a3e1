/*
 * Builds the skill-menu entry for the defence-buff support spell, which raises three stats at
 * once. The constructor loads localized texts and icon, tags it, and fills a detailed description
 * with one base figure and one per-level figure per stat. The preview lists all three per-level
 * gains, and GetActivation returns a new defence-buff activation each time.
 */
using System;

using Microsoft.Xna.Framework.Graphics;

using SoG;

namespace SpellDescriptions
{
    public class Support_BuffDEF : SpellDescription
    {
        public Support_BuffDEF()
        {
            sFullName = Program.game.MiscTextLibrary_GetText("Spells", "ToughenName");
            sDescription = Program.game.MiscTextLibrary_GetText("Spells", "ToughenFlavor");
            txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/icon_protect_clover");
            enSpellType = SpellCodex.SpellTypes._Magic_Support_BuffDEF;
            abyTierSpans = new byte[1] { 3 };
            sNameLibraryHandle = "ToughenName";
            sFlavorLibraryHandle = "ToughenFlavor";
            lenDescriptionTags.Add(DescriptionTag.Utility);
            lenDescriptionTags.Add(DescriptionTag.Buff);
            // Each of DEF, SREG and EPREG gets two values. The *BASE tag holds its level-one
            // value, base plus one per-level step, so 10 and 2 give 12. The *PERLV tag holds the
            // step alone. The text is frozen at construction time, and the bracketed tags do not
            // overlap, so the order of replacement does not change the result.
            sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "ToughenBasic").Replace("[EP]",
                SpellVariable.GetInt(SpellVariable.Handle.Spells_Utility_BuffDEF_EPCost).ToString()
                ).Replace("[DEFBASE]",
                (SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BuffDEF_DEFBaseBuffInPct) +
                SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BuffDEF_DEFPerLevelBuffInPct)).ToString()
                ).Replace("[DEFPERLV]", SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BuffDEF_DEFPerLevelBuffInPct).ToString()
                ).Replace("[SHDBASE]",
                (SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BuffDEF_SREGBaseBuffInPct) +
                SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BuffDEF_SREGPerLevelBuffInPct)).ToString()
                ).Replace("[SHDPERLV]", SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BuffDEF_SREGPerLevelBuffInPct).ToString()
                ).Replace("[EPBASE]",
                (SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BuffDEF_EPREGBaseBuffInPct) +
                SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BuffDEF_EPREGPerLevelBuffInPct)).ToString()
                ).Replace("[EPPERLV]", SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BuffDEF_EPREGPerLevelBuffInPct).ToString()
                ).Replace("[DURATION]", SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BuffDEF_DurationInSeconds).ToString());
            bEquippable = true;
            sPictureName = "fortify";
            bImplemented = true;
        }

        /// <summary>
        /// Cost grows by one per level: from level 0 it costs 1, and from level 5 it costs 6.
        /// </summary>
        public override int GetCostToLevel(int iCurrentLevel)
        {
            return iCurrentLevel + 1;
        }

        /// <summary>
        /// Level 0 yields the inherited standard text. Otherwise the result is the silver cost
        /// followed by three green lines, for DEF, SREG and EPREG in that order, each showing " +N
        /// %" with its per-level increase.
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
                    Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDEF") + " +" +
                    SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BuffDEF_DEFPerLevelBuffInPct) + " %{/}" +
                    "{/} \n" +
                    "{c=green}" +
                    Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseSReg") + " +" +
                    SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BuffDEF_SREGPerLevelBuffInPct) + " %{/}" +
                    "{/} \n" +
                    "{c=green}" +
                    Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseEPReg") + " +" +
                    SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BuffDEF_EPREGPerLevelBuffInPct) + " %{/}";
            }
        }

        public override ISpellActivation GetActivation()
        {
            return new _Spells_BuffDEFActivation();
        }
    }
}
