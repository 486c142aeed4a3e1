/*
 * Holds the textures and flags that one player animation draws with. Each texture starts as
 * RenderMaster.txNullTex, so an unset layer is never null, and the hat animation starts with an
 * empty offset array.
 */
using Microsoft.Xna.Framework.Graphics;
namespace SoG
{
    /// <summary>
    /// Class that contains textures for a player animation.
    /// </summary>
    public class PlayerAnimationTextureSet
    {
        public Texture2D txBase = RenderMaster.txNullTex;
        public Texture2D txHair = RenderMaster.txNullTex, txHat = RenderMaster.txNullTex, txWeapon = RenderMaster.txNullTex, txShield = RenderMaster.txNullTex;
        public bool bWeaponOnTop, bIgnoreHatStuff;
        public System.Collections.Generic.List<Texture2D> ltxRenderOnTop = new System.Collections.Generic.List<Texture2D>();
        public HatAnimation xHatAnimation = new HatAnimation(new Microsoft.Xna.Framework.Vector2[0]);
    }
}
