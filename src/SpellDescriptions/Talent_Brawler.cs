/*
 * Builds a talent's menu description: the constructor loads its texts and icon and fixes one tier
 * span of 5. GetSkillupPreview prefixes the DEF and BONUS labels to a percentage computed as the
 * spell variable times the level.
 */
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace SpellDescriptions
{
    public class Talent_Brawler : SoG.SpellDescription
    {
        public Talent_Brawler() 
        {
            // These literal keys duplicate sNameLibraryHandle and sFlavorLibraryHandle set below,
            // so they must match.
            sFullName = SoG.Program.game.MiscTextLibrary_GetText("Spells", "Talent_Brawler_Name");
            sDescription = SoG.Program.game.MiscTextLibrary_GetText("Spells", "Talent_Brawler_Flavor");
            txSmallIcon = SoG.Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/melee_brawler");
            enSpellType = SoG.SpellCodex.SpellTypes._Talent_Brawler;
            sDetailedDescription = SoG.Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashBasic");

            bEquippable = false;
            bImplemented = true;

            sNameLibraryHandle = "Talent_Brawler_Name";
            sFlavorLibraryHandle = "Talent_Brawler_Flavor";

            // The preview reads abyTierSpans[0] as the maximum level, and a next step is shown
            // only below it.
            abyTierSpans = new byte[] { 5 };
        }

        public override string GetSkillupPreview(SoG.PlayerView xPlayer, int iLevel)
        {
            SoG.SpellVariable.Handle sh = SoG.SpellVariable.Handle.Talent_Brawler_DEFIncrease;
            string sStat = SoG.CAS.GetLibraryText("Menus", "InGameMenu_Stats_DEF");
            string sBonus = SoG.CAS.GetLibraryText("Menus", "InGameMenu_Stats_BONUS");
            if (iLevel == 0)
            {
                return sStat + " " + sBonus + "\n  0 % > " + SoG.SpellVariable.Get(sh) + " %";
            }
            // Levels 1 to 4 show current and next. With a per-level value of 3, level 4 reads "12
            // % > 15 %", and level 5 falls through to "15 %".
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
