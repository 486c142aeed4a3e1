/*
 * Describes a talent for the skill menu and previews its chill chance. The constructor pulls name
 * and flavor under Talent_ChillingTouch keys, loads the icon and sets one tier span of 3.
 * GetSkillupPreview multiplies the chance variable by the level under the EffectChance label.
 */
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace SpellDescriptions
{
    public class Talent_ChillyTouch : SoG.SpellDescription
    {
        public Talent_ChillyTouch() 
        {
            // The text keys use the ChillingTouch spelling, which matches the handle fields set
            // below rather than the class name.
            sFullName = SoG.Program.game.MiscTextLibrary_GetText("Spells", "Talent_ChillingTouch_Name");
            sDescription = SoG.Program.game.MiscTextLibrary_GetText("Spells", "Talent_ChillingTouch_Flavor");
            txSmallIcon = SoG.Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/melee_chillytouch");
            enSpellType = SoG.SpellCodex.SpellTypes._Talent_ChillyTouch;
            sDetailedDescription = SoG.Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashBasic");

            bEquippable = false;
            bImplemented = true;

            sNameLibraryHandle = "Talent_ChillingTouch_Name";
            sFlavorLibraryHandle = "Talent_ChillingTouch_Flavor";

            abyTierSpans = new byte[] { 3 };
        }

        public override string GetSkillupPreview(SoG.PlayerView xPlayer, int iLevel)
        {
            SoG.SpellVariable.Handle idChanceChill = SoG.SpellVariable.Handle.Talent_ChillyTouch_ChanceToChill;
            string text = SoG.CAS.GetLibraryText("Menus", "InGameMenu_Stats_EffectChance");
            // Level 0 prints the variable uncast as the first step.
            if (iLevel == 0)
            {
                return text + "\n  0 % > " + SoG.SpellVariable.Get(idChanceChill) + " %";
            }
            // With a variable of 4, level 1 reads "4 % > 8 %", level 2 reads "8 % > 12 %", and
            // level 3 or above shows just "12 %".
            if (iLevel < abyTierSpans[0])
            {
                return string.Concat(new object[]
                {
                    text,
                    "\n  ",
                    (float)SoG.SpellVariable.Get(idChanceChill) * iLevel,
                    " % > ",
                    (float)SoG.SpellVariable.Get(idChanceChill) * (iLevel + 1),
                    " %"
                });
            }
            return string.Concat(new object[]
            {
                text,
                "\n  ",
                (float)SoG.SpellVariable.Get(idChanceChill) * iLevel,
                " %"
            });
        }

    }
}
