/*
 * Sets up a talent's skill-menu entry and its cost-reduction preview. The constructor stores the
 * text keys first, resolves name and flavor from them, loads the icon and sets one tier span of 3.
 * GetSkillupPreview shows the reduction as the spell variable times the level.
 */
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace SpellDescriptions
{
    public class Talent_EfficientCounter : SoG.SpellDescription
    {
        public Talent_EfficientCounter()
        {
            // These are assigned before the lookups, which read these fields as keys.
            sNameLibraryHandle = "Talent_EfficientCounter_Name";
            sFlavorLibraryHandle = "Talent_EfficientCounter_Flavor";

            sFullName = SoG.Program.game.MiscTextLibrary_GetText("Spells", sNameLibraryHandle);
            sDescription = SoG.Program.game.MiscTextLibrary_GetText("Spells", sFlavorLibraryHandle);
            txSmallIcon = SoG.Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/general_efficientcounter");
            enSpellType = SoG.SpellCodex.SpellTypes._Talent_General_EfficientCounter;

            bEquippable = false;
            bImplemented = true;
            abyTierSpans = new byte[] { 3 };
        }

        public override string GetSkillupPreview(SoG.PlayerView xPlayer, int iLevel)
        {
            SoG.SpellVariable.Handle sh = SoG.SpellVariable.Handle.Talent_EfficientCounter_CostReductonInPCT;
            string text = SoG.CAS.GetLibraryText("Menus", "InGameMenu_Stats_CostReduction");
            // At level 0 no multiplication happens, and the raw value is the first step.
            if (iLevel == 0)
            {
                return text + "\n  0 % > " + SoG.SpellVariable.Get(sh) + " %";
            }
            // Levels 1 and 2 show the current and next reduction. A per-level 10 gives "20 % > 30
            // %" at level 2, and level 3 gives "30 %" alone.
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
