/*
 * Builds the skill-menu entry for the stasis support spell: localized texts, icon, three tags, and
 * a detailed description showing EP cost and durations from SpellVariable. It also gives the
 * per-level cost, the upgrade preview and a new stasis activation per GetActivation call.
 */
using System;

using Microsoft.Xna.Framework.Graphics;

using SoG;

namespace SpellDescriptions
{
    public class Support_Stasis : SpellDescription
    {
        public Support_Stasis()
        {
            sFullName = Program.game.MiscTextLibrary_GetText("Spells", "StasisName");
            sDescription = Program.game.MiscTextLibrary_GetText("Spells", "StasisFlavor");
            txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/icon_utility_sleep");
            enSpellType = SpellCodex.SpellTypes._Magic_Support_Stasis;
            abyTierSpans = new byte[1] { 3 };
            sNameLibraryHandle = "StasisName";
            sFlavorLibraryHandle = "StasisFlavor";
            lenDescriptionTags.Add(DescriptionTag.Utility);
            lenDescriptionTags.Add(DescriptionTag.Targeted);
            lenDescriptionTags.Add(DescriptionTag.Control);
            // [DURATION] is the level-one duration, base plus one per-level step, so 2 and 0.5
            // give 2.5. [LVLDURATION] is replaced first, but "[DURATION]" is not a substring of
            // it, since L precedes D, so the order does not matter. Values are read once, at
            // construction.
            sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "StasisBasic").Replace("[EP]",
                SpellVariable.GetInt(SpellVariable.Handle.Spells_Utility_StasisEPCost).ToString()
                ).Replace("[LVLDURATION]", SpellVariable.Get(SpellVariable.Handle.Spells_Utility_StasisPerLevelDurationInSeconds).ToString()
                ).Replace("[DURATION]",
                (SpellVariable.Get(SpellVariable.Handle.Spells_Utility_StasisBaseDurationInSeconds) +
                SpellVariable.Get(SpellVariable.Handle.Spells_Utility_StasisPerLevelDurationInSeconds)).ToString()
                );
            bEquippable = true;

            sPictureName = "stasis";
            bImplemented = true;
        }

        /// <summary>
        /// Cost rises by one per level: from 0 it costs 1, and from 2 it costs 3.
        /// </summary>
        public override int GetCostToLevel(int iCurrentLevel)
        {
            return iCurrentLevel + 1;
        }

        /// <summary>
        /// Other than at level 0, the preview shows the silver cost and the duration added per
        /// level, suffixed with "s", for example " +0.5s".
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
                    "{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDuration") + " +" +
                    SpellVariable.Get(SpellVariable.Handle.Spells_Utility_StasisPerLevelDurationInSeconds) + "s{/}";
            }
        }

        public override ISpellActivation GetActivation()
        {
            return new _Spells_StasisActivation();
        }
    }
}
