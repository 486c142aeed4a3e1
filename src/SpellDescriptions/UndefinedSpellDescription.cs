/*
 * Builds a non-equippable description for whichever spell type it is given, showing the locked
 * skill icon and locked texts.
 */
using SoG;
using SoG.Localization;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;


namespace SpellDescriptions
{
    public class UndefinedSpellDescription : SpellDescription
    {
        public UndefinedSpellDescription(SpellCodex.SpellTypes enSpellType)
        {
            this.txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/icon_locked");
            this.bEquippable = false;
            this.enSpellType = enSpellType;
            // Only the handles are set; sFullName and sDescription are not looked up here.
            this.sNameLibraryHandle = "LockedSkill";
            this.sFlavorLibraryHandle = "LockedSkillFlavor";
        }
    }
}
