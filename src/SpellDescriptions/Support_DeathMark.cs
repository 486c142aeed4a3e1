/*
 * Builds the skill-menu entry for the death-mark support spell. The constructor loads localized
 * texts and icon and gives it three tags. It fills a detailed description with EP cost, delay,
 * duration, the absorbed-damage share, a power cap and two execution modifiers, all from
 * SpellVariable. It also provides the per-level cost and preview, and a new death-mark activation
 * from GetActivation.
 */
using System;

using Microsoft.Xna.Framework.Graphics;

using SoG;

namespace SpellDescriptions
{
    public class Support_DeathMark : SpellDescription
    {
        public Support_DeathMark()
        {
            sFullName = Program.game.MiscTextLibrary_GetText("Spells", "DeathSentenceName");
            sDescription = Program.game.MiscTextLibrary_GetText("Spells", "DeathSentenceFlavor");
            txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/icon_utility_deathmark");
            enSpellType = SpellCodex.SpellTypes._Magic_Support_DeathMark;
            abyTierSpans = new byte[1] { 3 };
            sNameLibraryHandle = "DeathSentenceName";
            sFlavorLibraryHandle = "DeathSentenceFlavor";
            lenDescriptionTags.Add(DescriptionTag.Utility);
            lenDescriptionTags.Add(DescriptionTag.Targeted);
            lenDescriptionTags.Add(DescriptionTag.LongRange);
            // [EP] and [DELAY] are read as integers, and the rest as plain values. [BASEPCT] is
            // the absorbed share at level one, base plus one per-level step, so 30 and 5 give 35.
            // [EXECUTE] is replaced before [EXECUTEBOSS], but because each tag includes its
            // closing bracket the first replacement cannot clip the second. The whole text is
            // fixed at construction.
            sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "DeathSentenceBasic").Replace("[EP]",
                SpellVariable.GetInt(SpellVariable.Handle.Spells_Utility_DeathMarkEPCost).ToString()
                ).Replace("[DELAY]", SpellVariable.GetInt(SpellVariable.Handle.Spells_Utility_DeathMarkMaxTimeBeforeCountStartsInSeconds).ToString()
                ).Replace("[DURATION]", SpellVariable.Get(SpellVariable.Handle.Spells_Utility_DeathMarkDurationInSeconds).ToString()
                ).Replace("[BASEPCT]",
                (SpellVariable.Get(SpellVariable.Handle.Spells_Utility_DeathMarkDamageAbsorbedIntoMarkInPCTBase) +
                SpellVariable.Get(SpellVariable.Handle.Spells_Utility_DeathMarkDamageAbsorbedIntoMarkInPCTPerLevel)).ToString()
                ).Replace("[LVLPCT]", SpellVariable.Get(SpellVariable.Handle.Spells_Utility_DeathMarkDamageAbsorbedIntoMarkInPCTPerLevel).ToString()
                ).Replace("[PWRPCT]", SpellVariable.Get(SpellVariable.Handle.Spells_Utility_DeathMarkMaxDamage_MultiplierOfATKAndMATKInPCTBase).ToString()
                ).Replace("[EXECUTE]", SpellVariable.Get(SpellVariable.Handle.Spells_Utility_DeathMarkDamageModifierIfExecution_InPCT).ToString()
                ).Replace("[EXECUTEBOSS]", SpellVariable.Get(SpellVariable.Handle.Spells_Utility_DeathMarkDamageModifierIfExecutionOfBoss_InPCT).ToString()
                );
            bEquippable = true;
            sPictureName = "deathmark";
            bImplemented = true;
        }

        /// <summary>
        /// Cost is one above the current level: from 0 it costs 1, and from 3 it costs 4.
        /// </summary>
        public override int GetCostToLevel(int iCurrentLevel)
        {
            return iCurrentLevel + 1;
        }

        /// <summary>
        /// Level 0 gets the inherited standard text. Other levels get the silver cost and the
        /// per-level absorbed-damage gain as " +N %".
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
                return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Silver") + "{/} \n\n" +
                    "{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamageSpecific") + " +" +
                    SpellVariable.Get(SpellVariable.Handle.Spells_Utility_DeathMarkDamageAbsorbedIntoMarkInPCTPerLevel) + " %{/}";
            }
        }

        public override ISpellActivation GetActivation()
        {
            return new _Spells_DeathMarkActivation();
        }
    }
}
