/*
 * Describes a hidden, non-equippable spell of type _Hidden_MaxEPPenalty10, reusing the steady
 * defense talent's name and flavor text.
 */
using SoG;
using SoG.Localization;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;


namespace SpellDescriptions
{
    public class Hidden_Remove10MaxEP : SpellDescription
    {
        public Hidden_Remove10MaxEP()
        {
            this.sNameLibraryHandle = "Talent_SteadyDefense_Name";
            this.sFlavorLibraryHandle = "Talent_SteadyDefense_Flavor";
            // Name and description are looked up here, once, from the Spells text library using
            // the handles set above.
            this.sFullName = Program.game.MiscTextLibrary_GetText("Spells", this.sNameLibraryHandle);
            this.sDescription = Program.game.MiscTextLibrary_GetText("Spells", this.sFlavorLibraryHandle);

            // The null texture serves as the icon; the single tier span is 3.
            this.txSmallIcon = RenderMaster.txNullTex;
            this.enSpellType = SpellCodex.SpellTypes._Hidden_MaxEPPenalty10;
            this.bEquippable = false;

            this.bImplemented = true;
            this.abyTierSpans = new byte[] { 3 };
        }
    }
}
