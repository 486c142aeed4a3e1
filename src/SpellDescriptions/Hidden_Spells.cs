/*
 * Two hidden, non-equippable spell descriptions that borrow the Steady Defense name and flavor
 * text and use the null texture as their icon; they differ only in the spell type they register.
 * Both skill-up previews show a requirement that falls by a fixed amount per level: the base
 * requirement minus the per-level reduction times the level. The single tier span of 3 caps the
 * levels, and at the cap only the current value is shown.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace SpellDescriptions
{
    public class Hidden_Remove1MaxHP : SpellDescription
    {
        public Hidden_Remove1MaxHP()
        {
            this.sNameLibraryHandle = "Talent_SteadyDefense_Name";
            this.sFlavorLibraryHandle = "Talent_SteadyDefense_Flavor";
            this.sFullName = Program.game.MiscTextLibrary_GetText("Spells", this.sNameLibraryHandle);
            this.sDescription = Program.game.MiscTextLibrary_GetText("Spells", this.sFlavorLibraryHandle);
            this.txSmallIcon = RenderMaster.txNullTex;
            this.enSpellType = SpellCodex.SpellTypes._Hidden_MaxHPPenalty1;
            this.bEquippable = false;
            this.bImplemented = true;
            // abyTierSpans[0] is the level at which the preview stops showing a next value.
            this.abyTierSpans = new byte[] { 3 };
        }
        public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
        {
            SpellVariable.Handle enVHandle = SpellVariable.Handle.Talent_SteadyDefense_BaseDefRequirement;
            string str = CAS.GetLibraryText("Menus", "InGameMenu_Stats_Requirement");
            // Current requirement at iLevel; with a base of 20 and a reduction of 2, level 1 gives
            // 18.
            string str2 = (SpellVariable.Get(enVHandle) - SpellVariable.Get(SpellVariable.Handle.Talent_SteadyDefense_LowerDefRequirementPerLevel) * iLevel).ToString();
            if (iLevel == 0)
            {
                // At level 0 there is no current value, so a dash placeholder is followed by the
                // level 1 requirement.
                return str + "\n  -- > " + ((SpellVariable.Get(enVHandle) - SpellVariable.Get(SpellVariable.Handle.Talent_SteadyDefense_LowerDefRequirementPerLevel) * (iLevel + 1)));
            }
            else if (iLevel < this.abyTierSpans[0])
            {
                // Levels 1 and 2 show the current value and then the next, for example 18 > 16
                // with the numbers above.
                return str + "\n  " + str2 + " > " + ((SpellVariable.Get(enVHandle) - SpellVariable.Get(SpellVariable.Handle.Talent_SteadyDefense_LowerDefRequirementPerLevel) * (iLevel + 1))).ToString();
            }
            else
            {
                return str + "\n  " + str2;
            }
        }
    }
    public class Hidden_Remove10MaxHP : SpellDescription
    {
        public Hidden_Remove10MaxHP()
        {
            this.sNameLibraryHandle = "Talent_SteadyDefense_Name";
            this.sFlavorLibraryHandle = "Talent_SteadyDefense_Flavor";
            this.sFullName = Program.game.MiscTextLibrary_GetText("Spells", this.sNameLibraryHandle);
            this.sDescription = Program.game.MiscTextLibrary_GetText("Spells", this.sFlavorLibraryHandle);
            this.txSmallIcon = RenderMaster.txNullTex;
            // Only the spell type differs from Hidden_Remove1MaxHP; the preview logic below is the
            // same.
            this.enSpellType = SpellCodex.SpellTypes._Hidden_MaxHPPenalty10;
            this.bEquippable = false;
            this.bImplemented = true;
            this.abyTierSpans = new byte[] { 3 };
        }
        public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
        {
            SpellVariable.Handle enVHandle = SpellVariable.Handle.Talent_SteadyDefense_BaseDefRequirement;
            string str = CAS.GetLibraryText("Menus", "InGameMenu_Stats_Requirement");
            string str2 = (SpellVariable.Get(enVHandle) - SpellVariable.Get(SpellVariable.Handle.Talent_SteadyDefense_LowerDefRequirementPerLevel) * iLevel).ToString();
            if (iLevel == 0)
            {
                return str + "\n  -- > " + ((SpellVariable.Get(enVHandle) - SpellVariable.Get(SpellVariable.Handle.Talent_SteadyDefense_LowerDefRequirementPerLevel) * (iLevel + 1)));
            }
            else if (iLevel < this.abyTierSpans[0])
            {
                return str + "\n  " + str2 + " > " + ((SpellVariable.Get(enVHandle) - SpellVariable.Get(SpellVariable.Handle.Talent_SteadyDefense_LowerDefRequirementPerLevel) * (iLevel + 1))).ToString();
            }
            else
            {
                return str + "\n  " + str2;
            }
        }
    }
}
