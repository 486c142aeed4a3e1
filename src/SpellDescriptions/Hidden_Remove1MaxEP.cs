/*
 * Describes a hidden, non-equippable spell of type _Hidden_MaxEPPenalty1, borrowing the steady
 * defense talent's name and flavor text.
 */
using SoG;
using SoG.Localization;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;


namespace SpellDescriptions
{
    public class Hidden_Remove1MaxEP : SpellDescription
    {
        public Hidden_Remove1MaxEP()
        {
            this.sNameLibraryHandle = "Talent_SteadyDefense_Name";
            this.sFlavorLibraryHandle = "Talent_SteadyDefense_Flavor";
            // Both texts are resolved here from the Spells library through the handles set just
            // above.
            this.sFullName = Program.game.MiscTextLibrary_GetText("Spells", this.sNameLibraryHandle);
            this.sDescription = Program.game.MiscTextLibrary_GetText("Spells", this.sFlavorLibraryHandle);

            // Has no real icon, only the null texture, and one tier span of 3.
            this.txSmallIcon = RenderMaster.txNullTex;
            this.enSpellType = SpellCodex.SpellTypes._Hidden_MaxEPPenalty1;
            this.bEquippable = false;

            this.bImplemented = true;
            this.abyTierSpans = new byte[] { 3 };
        }
    }
}
