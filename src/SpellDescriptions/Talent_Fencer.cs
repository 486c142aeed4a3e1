/*
 * Describes a talent whose preview is based on the player's attack speed rather than on a
 * per-level product. The constructor loads texts, icon and one tier span of 5. GetSkillupPreview
 * reads the base ASPD from xPlayer and shows it plus the spell variable.
 */
using Microsoft.Xna.Framework.Graphics;

namespace SpellDescriptions
{
    public class Talent_Fencer : SoG.SpellDescription
    {
        public Talent_Fencer() 
        {
            sFullName = SoG.Program.game.MiscTextLibrary_GetText("Spells", "Talent_Fencer_Name");
            sDescription = SoG.Program.game.MiscTextLibrary_GetText("Spells", "Talent_Fencer_Flavor");
            txSmallIcon = SoG.Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/melee_fencer");
            enSpellType = SoG.SpellCodex.SpellTypes._Talent_Fencer;
            sDetailedDescription = SoG.Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashBasic");

            bEquippable = false;
            bImplemented = true;

            sNameLibraryHandle = "Talent_Fencer_Name";
            sFlavorLibraryHandle = "Talent_Fencer_Flavor";

            abyTierSpans = new byte[] { 5 };
        }

        public override string GetSkillupPreview(SoG.PlayerView xPlayer, int iLevel)
        {
            SoG.SpellVariable.Handle idAttackSpeed = SoG.SpellVariable.Handle.Talent_Fencer_ASPDIncrease;

            string sStat = SoG.CAS.GetLibraryText("Menus", "InGameMenu_Stats_ASPD");
            string sBonus = SoG.CAS.GetLibraryText("Menus", "InGameMenu_Stats_BONUS");

            // xPlayer, its xEntity and xBaseStats must all be non-null, or this line throws.
            int iBaseAttackSpeed = xPlayer.xEntity.xBaseStats.iAttackSPD;
            if (iLevel == 0)
            {
                return sStat + "\n  " + iBaseAttackSpeed + " > " + (iBaseAttackSpeed + SoG.SpellVariable.Get(idAttackSpeed));
            }
            // Levels 0 through 4 produce the same text: with a base of 10 and a variable of 2, it
            // reads "10 > 12" at any of them.
            if (iLevel < abyTierSpans[0])
            {
                return sStat + "\n  " + iBaseAttackSpeed + " > " + (iBaseAttackSpeed + SoG.SpellVariable.Get(idAttackSpeed));
            }
            // From level 5 only the base value is shown, for example "10".
            return sStat + "\n  " + iBaseAttackSpeed;
        }

    }
}
