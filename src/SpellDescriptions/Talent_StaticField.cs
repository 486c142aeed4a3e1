/*
 * Describes a talent entry whose name and flavor come from the LockedSkill keys and whose icon is
 * the melee_chillytouch texture. The constructor also sets one tier span of 3. GetSkillupPreview
 * shows a stun-chance variable times the level under the EffectChance label.
 */
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace SpellDescriptions
{
    public class Talent_StaticField : SoG.SpellDescription
    {
        public Talent_StaticField() 
        {
            // The keys here and in sNameLibraryHandle and sFlavorLibraryHandle below are the same,
            // LockedSkill and LockedSkillFlavor.
            sFullName = SoG.Program.game.MiscTextLibrary_GetText("Spells", "LockedSkill");
            sDescription = SoG.Program.game.MiscTextLibrary_GetText("Spells", "LockedSkillFlavor");
            txSmallIcon = SoG.Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/melee_chillytouch");
            enSpellType = SoG.SpellCodex.SpellTypes._Talent_StaticField;
            sDetailedDescription = SoG.Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashBasic");

            bEquippable = false;
            bImplemented = true;

            sNameLibraryHandle = "LockedSkill";
            sFlavorLibraryHandle = "LockedSkillFlavor";

            abyTierSpans = new byte[] { 3 };
        }

        public override string GetSkillupPreview(SoG.PlayerView xPlayer, int iLevel)
        {
            SoG.SpellVariable.Handle idStun = SoG.SpellVariable.Handle.Talent_StaticField_ChanceToStun;
            string text = SoG.CAS.GetLibraryText("Menus", "InGameMenu_Stats_EffectChance");
            // Level 0 prints the raw variable as the first step.
            if (iLevel == 0)
            {
                return text + "\n  0 % > " + SoG.SpellVariable.Get(idStun) + " %";
            }
            // With a chance variable of 10, level 2 reads "20 % > 30 %", and level 3 or above
            // shows "30 %" alone.
            if (iLevel < abyTierSpans[0])
            {
                return string.Concat(new object[]
                {
                    text,
                    "\n  ",
                    (float)SoG.SpellVariable.Get(idStun) * iLevel,
                    " % > ",
                    (float)SoG.SpellVariable.Get(idStun) * (iLevel + 1),
                    " %"
                });
            }
            return string.Concat(new object[]
            {
                text,
                "\n  ",
                (float)SoG.SpellVariable.Get(idStun) * iLevel,
                " %"
            });
        }
    }
}
