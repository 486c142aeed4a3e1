/*
 * Sets up a talent's menu data and its level-up tooltip. The tooltip joins the ATK and BONUS
 * labels from the Menus library. It then shows the current and next percentage, each being the
 * spell variable times a level, capped by one tier span of 3.
 */
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace SpellDescriptions
{
    public class Talent_Backhander : SoG.SpellDescription
    {
        public Talent_Backhander() 
        {
            // Text is looked up with literal keys here, and the same keys are stored in the handle
            // fields below, so renaming one means renaming both.
            sFullName = SoG.Program.game.MiscTextLibrary_GetText("Spells", "Talent_Backhander_Name");
            sDescription = SoG.Program.game.MiscTextLibrary_GetText("Spells", "Talent_Backhander_Flavor");
            txSmallIcon = SoG.Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/melee_backhanded");
            enSpellType = SoG.SpellCodex.SpellTypes._Talent_Backhander;
            sDetailedDescription = SoG.Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashBasic");

            bEquippable = false;
            bImplemented = true;

            sNameLibraryHandle = "Talent_Backhander_Name";
            sFlavorLibraryHandle = "Talent_Backhander_Flavor";

            abyTierSpans = new byte[] { 3 };
        }

        public override string GetSkillupPreview(SoG.PlayerView xPlayer, int iLevel)
        {
            SoG.SpellVariable.Handle sh = SoG.SpellVariable.Handle.Talent_Backhander_ATKIncrease;
            string sStat = SoG.CAS.GetLibraryText("Menus", "InGameMenu_Stats_ATK");
            string sBonus = SoG.CAS.GetLibraryText("Menus", "InGameMenu_Stats_BONUS");
            // Level 0 shows the variable uncast as the first step.
            if (iLevel == 0)
            {
                return string.Concat(new object[]
                {
                    sStat,
                    " ",
                    sBonus,
                    "\n  0 % > ",
                    SoG.SpellVariable.Get(sh),
                    " %"
                });
            }
            // Levels 1 and 2 show current and next. With a variable of 10, level 2 reads "20 % >
            // 30 %", and level 3 drops to the final branch as "30 %".
            if (iLevel < abyTierSpans[0])
            {
                return string.Concat(new object[]
                {
                    sStat,
                    " ",
                    sBonus,
                    "\n  ",
                    (float)SoG.SpellVariable.Get(sh) * iLevel,
                    " % > ",
                    (float)SoG.SpellVariable.Get(sh) * (iLevel + 1),
                    " %"
                });
            }
            return string.Concat(new object[]
            {
                sStat,
                " ",
                sBonus,
                "\n  ",
                (float)SoG.SpellVariable.Get(sh) * iLevel,
                " %"
            });
        }

    }
}
