/*
 * Sets up a talent's menu entry and previews a CSPD bonus. The constructor loads texts and icon by
 * literal keys and sets one tier span of 3. GetSkillupPreview joins the CSPD and BONUS labels and
 * shows the spell variable times the level as a percentage.
 */
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace SpellDescriptions
{
    public class Talent_Wit : SoG.SpellDescription
    {
        public Talent_Wit() 
        {
            // These literal keys are duplicated in the handle fields below, so keep them matching.
            sFullName = SoG.Program.game.MiscTextLibrary_GetText("Spells", "Talent_Wit_Name");
            sDescription = SoG.Program.game.MiscTextLibrary_GetText("Spells", "Talent_Wit_Flavor");
            txSmallIcon = SoG.Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/melee_wit");
            enSpellType = SoG.SpellCodex.SpellTypes._Talent_Wit;
            sDetailedDescription = SoG.Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashBasic");

            bEquippable = false;
            bImplemented = true;

            sNameLibraryHandle = "Talent_Wit_Name";
            sFlavorLibraryHandle = "Talent_Wit_Flavor";

            // The preview reads this as the cap, and at level 3 the next step is dropped.
            abyTierSpans = new byte[] { 3 };
        }

        public override string GetSkillupPreview(SoG.PlayerView xPlayer, int iLevel)
        {
            SoG.SpellVariable.Handle idCSPD = SoG.SpellVariable.Handle.Talent_Wit_ChargeSpeedBonus;
            string sStat = SoG.CAS.GetLibraryText("Menus", "InGameMenu_Stats_CSPD");
            string sBonus = SoG.CAS.GetLibraryText("Menus", "InGameMenu_Stats_BONUS");
            // Level 0 prints the raw variable as the first step.
            if (iLevel == 0)
            {
                return string.Concat(new object[] { sStat, " ", sBonus, "\n  0 % > ", SoG.SpellVariable.Get(idCSPD), " %" });
            }
            // Levels 1 and 2 show current then next. A per-level 10 makes level 2 read "20 % > 30
            // %", and level 3 shows "30 %" only.
            if (iLevel < abyTierSpans[0])
            {
                return string.Concat(new object[]
                {
                    sStat,
                    " ",
                    sBonus,
                    "\n  ",
                    (float)SoG.SpellVariable.Get(idCSPD) * iLevel,
                    " % > ",
                    (float)SoG.SpellVariable.Get(idCSPD) * (iLevel + 1),
                    " %"
                });
            }
            return string.Concat(new object[]
            {
                sStat,
                " ",
                sBonus,
                "\n  ",
                (float)SoG.SpellVariable.Get(idCSPD) * iLevel,
                " %"
            });
        }

    }
}
