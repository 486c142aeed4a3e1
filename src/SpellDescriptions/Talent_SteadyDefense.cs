/*
 * Describes a talent whose preview shows a requirement that falls as the level rises. The
 * constructor resolves texts from handles set first, loads the icon and sets one tier span of 3.
 * GetSkillupPreview subtracts the per-level reduction times the level from a base requirement.
 */
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace SpellDescriptions
{
    public class Talent_SteadyDefense : SoG.SpellDescription
    {
        public Talent_SteadyDefense() {

            sNameLibraryHandle = "Talent_SteadyDefense_Name";
            sFlavorLibraryHandle = "Talent_SteadyDefense_Flavor";

            sFullName = SoG.Program.game.MiscTextLibrary_GetText("Spells", sNameLibraryHandle);
            sDescription = SoG.Program.game.MiscTextLibrary_GetText("Spells", sFlavorLibraryHandle);
            txSmallIcon = SoG.Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/general_unknown");
            enSpellType = SoG.SpellCodex.SpellTypes._Talent_General_SteadyDefense;
            bEquippable = false;
            bImplemented = true;
            abyTierSpans = new byte[] { 3 };
        }

        public override string GetSkillupPreview(SoG.PlayerView xPlayer, int iLevel) {
            SoG.SpellVariable.Handle sh = SoG.SpellVariable.Handle.Talent_SteadyDefense_BaseDefRequirement;
            string sRequirement = SoG.CAS.GetLibraryText("Menus", "InGameMenu_Stats_Requirement");
            // The current requirement is base minus reduction times level, so with base 50 and
            // reduction 5, level 2 gives 40.
            string sCurrentRequirement = ((float)SoG.SpellVariable.Get(sh) - (float)SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Talent_SteadyDefense_LowerDefRequirementPerLevel) * iLevel).ToString();
            // Level 0 has no current value, so "--" is shown before the first reduced value, 45 in
            // the example above.
            if (iLevel == 0)
            {
                return string.Concat(new object[]
                {
                    sRequirement,
                    "\n  -- > ",
                    (float)SoG.SpellVariable.Get(sh) - (float)SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Talent_SteadyDefense_LowerDefRequirementPerLevel) * (iLevel + 1)
                });
            }
            // Levels 1 and 2 show current then next, for example 40 > 35 at level 2, and level 3
            // and up show only the current value, 35.
            if (iLevel < abyTierSpans[0])
            {
                return string.Concat(new object[]
                {
                    sRequirement,
                    "\n  ",
                    sCurrentRequirement,
                    " > ",
                    (float)SoG.SpellVariable.Get(sh) - (float)SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Talent_SteadyDefense_LowerDefRequirementPerLevel) * (iLevel + 1)
                });
            }
            return sRequirement + "\n  " + sCurrentRequirement;
        }
    }
}
