/*
 * Content manager for the light Protect spell: it sets the spell type and lists the single asset
 * path, Effects/SpellEffects/Protect/Shield, for the base manager to load.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SoG;
using Microsoft.Xna.Framework;
using Lidgren.Network;
using Microsoft.Xna.Framework.Content;

namespace SpellAssets
{
    public class ProtectSpellContent : ISpellContentManager
    {
        public ProtectSpellContent(ContentManager Content)
            : base(Content)
        {
            Content = contSpellContent;

            this.enType = SoG.SpellCodex.SpellTypes._Magic_Light_Protect;
            string sSpellContentFile = "Effects/SpellEffects/";
            asAssets = new string[1]
            {
                sSpellContentFile + "Protect/Shield",
            };
        }
    }
}
