/*
 * Sets up a talent's menu entry and previews an EP bonus that scales with level. The constructor
 * loads texts and icon by literal keys and sets one tier span of 5. GetSkillupPreview joins the EP
 * and BONUS labels and shows the spell variable times the level as a plain number.
 */
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace SpellDescriptions
{
    public class Talent_SecondWind : SoG.SpellDescription
    {
        public Talent_SecondWind() 
        {
            // The same literal keys are kept in the handle fields below, so the two must match.
            sFullName = SoG.Program.game.MiscTextLibrary_GetText("Spells", "Talent_SecondWind_Name");
            sDescription = SoG.Program.game.MiscTextLibrary_GetText("Spells", "Talent_SecondWind_Flavor");
            txSmallIcon = SoG.Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/melee_secondbreath");
            enSpellType = SoG.SpellCodex.SpellTypes._Talent_SecondWind;
            sDetailedDescription = SoG.Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashBasic");

            bEquippable = false;
            bImplemented = true;

            sNameLibraryHandle = "Talent_SecondWind_Name";
            sFlavorLibraryHandle = "Talent_SecondWind_Flavor";

            // The preview caps at this value, and from level 5 no next step is shown.
            abyTierSpans = new byte[] { 5 };
        }

        public override string GetSkillupPreview(SoG.PlayerView xPlayer, int iLevel)
        {
            SoG.SpellVariable.Handle sh = SoG.SpellVariable.Handle.Talent_SecondWind_EnergyPerProc;
            string sStat = SoG.CAS.GetLibraryText("Menus", "InGameMenu_Stats_EP");
            string sBonus = SoG.CAS.GetLibraryText("Menus", "InGameMenu_Stats_BONUS");
            // Level 0 shows 0 moving to the raw variable.
            if (iLevel == 0)
            {
                return string.Concat(new object[]
                {
                    sStat,
                    " ",
                    sBonus,
                    "\n  0 > ",
                    SoG.SpellVariable.Get(sh),
                    " "
                });
            }
            // Levels 1 to 4 show the current then the next value. With a per-level 2, level 4
            // pairs 8 with 10, while level 5 or above shows only 10.
            if (iLevel < abyTierSpans[0])
            {
                return string.Concat(new object[]
                {
                    sStat,
                    " ",
                    sBonus,
                    "\n  ",
                    (float)SoG.SpellVariable.Get(sh) * iLevel,
                    "  > ",
                    (float)SoG.SpellVariable.Get(sh) * (iLevel + 1),
                    " "
                });
            }
            return string.Concat(new object[]
            {
                sStat,
                " ",
                sBonus,
                "\n  ",
                (float)SoG.SpellVariable.Get(sh) * iLevel,
                " "
            });
        }

    }
}
