/*
 * Defines a talent's skill-menu entry. The constructor fills in name, flavor text, icon, spell
 * type and a single tier span of 5 from the game's text library and content pipeline.
 * GetSkillupPreview builds the level-up tooltip from one spell variable, scaled linearly by level.
 */
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace SpellDescriptions
{
    public class Talent_Alchemist : SoG.SpellDescription
    {
        public Talent_Alchemist()
        {
            // The handles are assigned first because the two text lookups below read them as keys.
            sNameLibraryHandle = "Talent_Alchemist_Name";
            sFlavorLibraryHandle = "Talent_Alchemist_Flavor";

            sFullName = SoG.Program.game.MiscTextLibrary_GetText("Spells", sNameLibraryHandle);
            sDescription = SoG.Program.game.MiscTextLibrary_GetText("Spells", sFlavorLibraryHandle);
            txSmallIcon = SoG.Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/general_alchemist");
            enSpellType = SoG.SpellCodex.SpellTypes._Talent_General_Alchemist;
            bEquippable = false;
            bImplemented = true;
            // This is one tier of 5 levels, and the preview treats abyTierSpans[0] as the level
            // cap.
            abyTierSpans = new byte[] { 5 };
        }

        public override string GetSkillupPreview(SoG.PlayerView xPlayer, int iLevel) {

            SoG.SpellVariable.Handle sh = SoG.SpellVariable.Handle.Talent_Alchemist_FasterPotionRechargeInPCT;
            string text = SoG.CAS.GetLibraryText("Menus", "InGameMenu_Stats_BONUS");
            if (iLevel == 0)
            {
                return text + "\n  0 % > " + SoG.SpellVariable.Get(sh) + " %";
            }
            // With a per-level value of 4, level 2 gives "8 % > 12 %", while level 5 or higher
            // falls through to a plain "20 %" with no next step.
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
