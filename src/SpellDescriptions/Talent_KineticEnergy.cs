/*
 * Describes a talent for the skill menu and previews an EP amount per level. The constructor
 * resolves texts from handles set first, loads the icon and sets one tier span of 3.
 * GetSkillupPreview shows plain numbers, without percent signs, as the spell variable times the
 * level.
 */
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace SpellDescriptions
{
    public class Talent_KineticEnergy : SoG.SpellDescription
    {
        public Talent_KineticEnergy()
        {
            // These are set first because the lookups below use them as keys.
            sNameLibraryHandle = "Talent_KineticEnergy_Name";
            sFlavorLibraryHandle = "Talent_KineticEnergy_Flavor";

            sFullName = SoG.Program.game.MiscTextLibrary_GetText("Spells", sNameLibraryHandle);
            sDescription = SoG.Program.game.MiscTextLibrary_GetText("Spells", sFlavorLibraryHandle);
            txSmallIcon = SoG.Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/general_kineticenergy");
            enSpellType = SoG.SpellCodex.SpellTypes._Talent_General_KineticEnergy;

            bEquippable = false;
            bImplemented = true;
            abyTierSpans = new byte[] { 3 };
        }

        public override string GetSkillupPreview(SoG.PlayerView xPlayer, int iLevel)
        {
            SoG.SpellVariable.Handle sh = SoG.SpellVariable.Handle.Talent_KineticEnergy_EPRegPerShieldHit;
            string text = SoG.CAS.GetLibraryText("Menus", "InGameMenu_Stats_EP");
            if (iLevel == 0)
            {
                return text + "\n  0 > " + SoG.SpellVariable.Get(sh);
            }
            // With a variable of 2, level 1 reads "2 > 4" and level 2 reads "4 > 6", and level 3
            // or above returns "6" with no next step.
            if (iLevel < abyTierSpans[0])
            {
                return string.Concat(new object[]
                {
                    text,
                    "\n  ",
                    (float)SoG.SpellVariable.Get(sh) * iLevel,
                    " > ",
                    (float)SoG.SpellVariable.Get(sh) * (iLevel + 1)
                });
            }
            return text + "\n  " + (float)SoG.SpellVariable.Get(sh) * iLevel;
        }
    }
}
