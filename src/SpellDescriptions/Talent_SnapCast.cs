/*
 * Describes the Snap Cast talent. Its constructor fills in the name, flavor and a detailed
 * description from the Spells library using literal keys, then records the name and flavor handles
 * afterwards. The preview shows a MATK percentage that grows by a fixed step per level, up to a
 * tier span of 3.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace SpellDescriptions
{
    public class Talent_SnapCast : SpellDescription
    {
        public Talent_SnapCast()
        {
            this.sFullName = Program.game.MiscTextLibrary_GetText("Spells", "Talent_SnapCast_Name");
            this.sDescription = Program.game.MiscTextLibrary_GetText("Spells", "Talent_SnapCast_Flavor");
            this.txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/magic_snapcast");
            this.enSpellType = SpellCodex.SpellTypes._Talent_SnapCast;
            this.sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashBasic");
            this.bEquippable = false;
            this.bImplemented = true;
            this.sNameLibraryHandle = "Talent_SnapCast_Name";
            this.sFlavorLibraryHandle = "Talent_SnapCast_Flavor";
            this.abyTierSpans = new byte[] { 3 };
        }

        public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
        {
            SpellVariable.Handle enVHandle = SpellVariable.Handle.Talent_SnapCast_MATKIncrease;
            string sBonus = CAS.GetLibraryText("Menus", "InGameMenu_Stats_BONUS");
            if (iLevel == 0)
            {
                // Level 0 starts from 0 % and shows a single step.
                return sBonus + "\n  0 % > " + SpellVariable.Get(enVHandle) + " %";
            }
            if (iLevel < this.abyTierSpans[0])
            {
                // With a step of 4 at level 2 this reads 8 % > 12 %.
                return sBonus + "\n  " + (SpellVariable.Get(enVHandle) * iLevel).ToString() + " % > " + (SpellVariable.Get(enVHandle) * (iLevel + 1)).ToString() + " %";
            }
            // From level 3 on, only the current percentage is shown.
            return sBonus + "\n  " + (SpellVariable.Get(enVHandle) * iLevel).ToString() + " %";
        }
    }
}
