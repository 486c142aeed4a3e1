/*
 * Builds the skill-menu entry for the focus support spell: localized texts, icon, a single tag and
 * a detailed description built from SpellVariable regeneration values. It also supplies the
 * per-level cost, an upgrade preview, and a new focus activation per GetActivation call.
 */
using System;

using Microsoft.Xna.Framework.Graphics;

using SoG;

namespace SpellDescriptions
{
    public class Support_Focus : SpellDescription
    {
        public Support_Focus()
        {
            sFullName = Program.game.MiscTextLibrary_GetText("Spells", "FocusName");
            sDescription = Program.game.MiscTextLibrary_GetText("Spells", "FocusFlavor");
            txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/icon_utility_focus");
            enSpellType = SpellCodex.SpellTypes._Magic_Support_Focus;
            abyTierSpans = new byte[1] { 3 };
            sNameLibraryHandle = "FocusName";
            sFlavorLibraryHandle = "FocusFlavor";
            lenDescriptionTags.Add(DescriptionTag.Utility);
            // The multipliers are fractions turned into percentages. [BASEREG] scales each term by
            // 100 before adding them, so 0.5 and 0.1 give 50 + 10 = 60, the level-one figure.
            // [FOCUSEDBONUS] shows only the gain over normal regeneration, so a full-channel
            // multiplier of 1.5 gives 150 − 100 = 50. No [EP] tag is filled here.
            sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "FocusBasic").Replace("[DURATION]",
                SpellVariable.Get(SpellVariable.Handle.Spells_Utility_FocusFullChannelTimeInSeconds).ToString()
                ).Replace("[BASEREG]",
                (SpellVariable.Get(SpellVariable.Handle.Spells_Utility_FocusBaseEPRegMultiplier) * 100
                + SpellVariable.Get(SpellVariable.Handle.Spells_Utility_FocusEPRegMultiplierPerLevel) * 100).ToString()
                ).Replace("[LVREG]",
                (SpellVariable.Get(SpellVariable.Handle.Spells_Utility_FocusEPRegMultiplierPerLevel) * 100).ToString()
                ).Replace("[LESSEP]", SpellVariable.Get(SpellVariable.Handle.Spells_Utility_FocusSigilEPReductionInPCT).ToString()
                ).Replace("[FOCUSEDBONUS]",
                (SpellVariable.Get(SpellVariable.Handle.Spells_Utility_FocusEPRegMultiplierAtFullChannel) * 100 - 100).ToString());
            bEquippable = true;
            sPictureName = "focus";
            bImplemented = true;
        }

        /// <summary>
        /// Cost is the current level plus one: from 0 it costs 1.
        /// </summary>
        public override int GetCostToLevel(int iCurrentLevel)
        {
            return iCurrentLevel + 1;
        }

        /// <summary>
        /// Apart from level 0, the preview shows no number, only the silver cost and the EP
        /// regeneration text followed by "++".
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
                    Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseEPReg") + "++{/}";
            }
        }

        public override ISpellActivation GetActivation()
        {
            return new _Spells_FocusActivation();
        }
    }
}
