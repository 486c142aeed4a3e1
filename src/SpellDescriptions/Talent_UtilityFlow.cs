/*
 * Describes a talent and previews its cost reduction per level. The constructor stores the text
 * keys first, resolves name and flavor from them, loads the icon and sets one tier span of 3.
 * GetSkillupPreview shows the spell variable times the level as a percentage under the
 * CostReduction label.
 */
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace SpellDescriptions
{
    public class Talent_UtilityFlow : SoG.SpellDescription
    {
        public Talent_UtilityFlow()
        {
            // These must come before the lookups, which read these fields as keys.
            sNameLibraryHandle = "Talent_UtilityFlow_Name";
            sFlavorLibraryHandle = "Talent_UtilityFlow_Flavor";

            sFullName = SoG.Program.game.MiscTextLibrary_GetText("Spells", sNameLibraryHandle);
            sDescription = SoG.Program.game.MiscTextLibrary_GetText("Spells", sFlavorLibraryHandle);
            txSmallIcon = SoG.Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/general_utilityflow");
            enSpellType = SoG.SpellCodex.SpellTypes._Talent_General_UtilityFlow;

            bEquippable = false;
            bImplemented = true;
            abyTierSpans = new byte[] { 3 };
        }

        public override string GetSkillupPreview(SoG.PlayerView xPlayer, int iLevel)
        {
            SoG.SpellVariable.Handle sh = SoG.SpellVariable.Handle.Talent_UtilityFlow_CostDecreasePerSpellInPCT;
            string text = SoG.CAS.GetLibraryText("Menus", "InGameMenu_Stats_CostReduction");
            // Level 0 uses the raw variable as the first step.
            if (iLevel == 0)
            {
                return text + "\n  0 % > " + SoG.SpellVariable.Get(sh) + " %";
            }
            // With a per-level 5, level 2 reads "10 % > 15 %", and level 3 and above show "15 %"
            // with no next step.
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
