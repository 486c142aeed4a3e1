/*
 * Builds the skill-menu entry for the attack-buff support spell: localized name and flavor, icon,
 * tags, and a detailed description whose placeholders are filled from SpellVariable. It also gives
 * the upgrade cost per level, an upgrade preview and a new attack-buff activation per
 * GetActivation call.
 */
using System;

using Microsoft.Xna.Framework.Graphics;

using SoG;

namespace SpellDescriptions
{
    public class Support_BuffATKUP : SpellDescription
    {
        public Support_BuffATKUP()
        {
            sFullName = Program.game.MiscTextLibrary_GetText("Spells", "EmpowerName");
            sDescription = Program.game.MiscTextLibrary_GetText("Spells", "EmpowerFlavor");
            txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/icon_dmgup");
            enSpellType = SpellCodex.SpellTypes._Magic_Support_BuffATK;
            abyTierSpans = new byte[1] { 3 };
            sNameLibraryHandle = "EmpowerName";
            sFlavorLibraryHandle = "EmpowerFlavor";
            lenDescriptionTags.Add(DescriptionTag.Utility);
            lenDescriptionTags.Add(DescriptionTag.Buff);
            // [BASE] is the buff at level one, base plus one per-level step, so 10 and 5 print as
            // 15. [PERLV] shows the step alone. All values are read once, when the object is
            // constructed.
            sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "EmpowerBasic").Replace("[EP]",
                SpellVariable.GetInt(SpellVariable.Handle.Spells_Utility_BuffATK_EPCost).ToString()
                ).Replace("[BASE]",
                (SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BuffATK_BaseBuffInPct) +
                SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BuffATK_PerLevelBuffInPct)).ToString()
                ).Replace("[PERLV]", SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BuffATK_PerLevelBuffInPct).ToString()
                ).Replace("[DURATION]", SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BuffATK_DurationInSeconds).ToString());
            bEquippable = true;
            sPictureName = "empower";
            bImplemented = true;
        }

        /// <summary>
        /// Cost is one more than the current level: from 0 it costs 1, and from 2 it costs 3.
        /// </summary>
        public override int GetCostToLevel(int iCurrentLevel)
        {
            return iCurrentLevel + 1;
        }

        /// <summary>
        /// Level 0 returns the inherited standard text. Any other level shows the silver cost and
        /// the per-level damage increase as "+N %", for example " +5 %".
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
                    Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamageSpecific") + " +" +
                    SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BuffATK_PerLevelBuffInPct) + " %{/}";
            }
        }

        public override ISpellActivation GetActivation()
        {
            return new _Spells_BuffATKActivation();
        }
    }
}
