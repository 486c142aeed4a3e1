/*
 * Describes a talent for the skill menu and previews its effect chance per level. The constructor
 * loads localized texts and an icon and sets one tier span of 3. GetSkillupPreview labels the line
 * with the EffectChance text and multiplies the chance variable by the level.
 */
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace SpellDescriptions
{
    public class Talent_BurningWeapon : SoG.SpellDescription
    {
        public Talent_BurningWeapon() 
        {
            // Keys are passed literally and repeated in the handle fields below, so both places
            // must change together.
            sFullName = SoG.Program.game.MiscTextLibrary_GetText("Spells", "Talent_BurningWeapon_Name");
            sDescription = SoG.Program.game.MiscTextLibrary_GetText("Spells", "Talent_BurningWeapon_Flavor");
            txSmallIcon = SoG.Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/melee_burningweapon");
            enSpellType = SoG.SpellCodex.SpellTypes._Talent_BurningWeapon;
            sDetailedDescription = SoG.Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashBasic");

            bEquippable = false;
            bImplemented = true;

            sNameLibraryHandle = "Talent_BurningWeapon_Name";
            sFlavorLibraryHandle = "Talent_BurningWeapon_Flavor";

            abyTierSpans = new byte[] { 3 };
        }

        public override string GetSkillupPreview(SoG.PlayerView xPlayer, int iLevel)
        {
            SoG.SpellVariable.Handle idChanceBurn = SoG.SpellVariable.Handle.Talent_BurningWeapon_ChanceToBurn;
            string text = SoG.CAS.GetLibraryText("Menus", "InGameMenu_Stats_EffectChance");
            // Level 0 shows 0 % moving to one step of the raw variable.
            if (iLevel == 0)
            {
                return text + "\n  0 % > " + SoG.SpellVariable.Get(idChanceBurn) + " %";
            }
            // With a chance variable of 5, levels 1 and 2 read "5 % > 10 %" and "10 % > 15 %", and
            // level 3 and up give the single value "15 %".
            if (iLevel < abyTierSpans[0])
            {
                return string.Concat(new object[]
                {
                    text,
                    "\n  ",
                    (float)SoG.SpellVariable.Get(idChanceBurn) * iLevel,
                    " % > ",
                    (float)SoG.SpellVariable.Get(idChanceBurn) * (iLevel + 1),
                    " %"
                });
            }
            return string.Concat(new object[]
            {
                text,
                "\n  ",
                (float)SoG.SpellVariable.Get(idChanceBurn) * iLevel,
                " %"
            });
        }

    }
}
