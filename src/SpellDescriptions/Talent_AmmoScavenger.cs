/*
 * Describes a talent for the skill menu. The constructor loads its localized name, flavor, icon
 * and spell type and sets one tier span of 3. GetSkillupPreview formats a bonus line whose
 * percentage is the spell variable times the level.
 */
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace SpellDescriptions
{
    public class Talent_AmmoScavenger : SoG.SpellDescription
    {
        public Talent_AmmoScavenger()
        {
            // These keys must be set before the lookups below, which read them back.
            sNameLibraryHandle = "Talent_AmmoScavenger_Name";
            sFlavorLibraryHandle = "Talent_AmmoScavenger_Flavor";

            sFullName = SoG.Program.game.MiscTextLibrary_GetText("Spells", sNameLibraryHandle);
            sDescription = SoG.Program.game.MiscTextLibrary_GetText("Spells", sFlavorLibraryHandle);
            txSmallIcon = SoG.Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/general_arrowscavenger");
            enSpellType = SoG.SpellCodex.SpellTypes._Talent_General_AmmoScavenger;

            bEquippable = false;
            bImplemented = true;
            abyTierSpans = new byte[] { 3 };
        }

        public override string GetSkillupPreview(SoG.PlayerView xPlayer, int iLevel)
        {
            SoG.SpellVariable.Handle sh = SoG.SpellVariable.Handle.Talent_AmmoScavenger_AddedChanceInPCT;
            string text = SoG.CAS.GetLibraryText("Menus", "InGameMenu_Stats_BONUS");
            // At level 0 the raw variable is shown as the first step, for example "0 % > 5 %" for
            // a value of 5.
            if (iLevel == 0)
            {
                return text + "\n  0 % > " + SoG.SpellVariable.Get(sh) + " %";
            }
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
            // This is reached only when iLevel is 3 or more, so no next step is appended.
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
