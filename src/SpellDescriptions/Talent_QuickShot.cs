/*
 * Describes a talent and previews its speed bonus per level. The constructor stores the text keys,
 * resolves name and flavor from them, loads the icon and sets one tier span of 3.
 * GetSkillupPreview builds one label from SPD and BONUS and multiplies the spell variable by the
 * level.
 */
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace SpellDescriptions
{
    public class Talent_QuickShot : SoG.SpellDescription
    {
        public Talent_QuickShot()
        {
            // These are assigned before the lookups below, which read them as keys.
            sNameLibraryHandle = "Talent_QuickShot_Name";
            sFlavorLibraryHandle = "Talent_QuickShot_Flavor";

            sFullName = SoG.Program.game.MiscTextLibrary_GetText("Spells", sNameLibraryHandle);
            sDescription = SoG.Program.game.MiscTextLibrary_GetText("Spells", sFlavorLibraryHandle);
            txSmallIcon = SoG.Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/general_quickshot");
            enSpellType = SoG.SpellCodex.SpellTypes._Talent_General_QuickShot;

            bEquippable = false;
            bImplemented = true;
            abyTierSpans = new byte[] { 3 };
        }

        public override string GetSkillupPreview(SoG.PlayerView xPlayer, int iLevel)
        {
            SoG.SpellVariable.Handle sh = SoG.SpellVariable.Handle.Talent_QuickShot_FiringSpeedIncreaseInPCT;
            // Both labels are joined with a space into one heading used by every branch.
            string text = SoG.CAS.GetLibraryText("Menus", "InGameMenu_Stats_SPD") + " " + SoG.CAS.GetLibraryText("Menus", "InGameMenu_Stats_BONUS");
            if (iLevel == 0)
            {
                return text + "\n  0 % > " + SoG.SpellVariable.Get(sh) + " %";
            }
            // With a per-level 5, level 1 reads "5 % > 10 %", and from level 3 only the current
            // "15 %" follows the label.
            if (iLevel < abyTierSpans[0])
            {
                return string.Concat(new object[]
                {
                    text,
                    "\n  ",
                    (float)SoG.SpellVariable.Get(sh) * iLevel,
                    " % > ",
                    (float)SoG.SpellVariable.Get(sh) * (iLevel + 1),
                    " %"
                });
            }
            return string.Concat(new object[]
            {
                text,
                "\n  ",
                (float)SoG.SpellVariable.Get(sh) * iLevel,
                " %"
            });
        }
    }
}
