// XNA Includes
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        #region Animation-Stuff
        /// <summary>
        /// Loads only the base sheet from RenderMaster.contPlayerStuff using the given asset path
        /// and returns a set with no hat, hair, shield or weapon layers.
        /// </summary>
        public PlayerAnimationTextureSet _Animations_GetAnimationSet(string sBaseTexture) {
            PlayerAnimationTextureSet toRet = new PlayerAnimationTextureSet();
            toRet.txBase = RenderMaster.contPlayerStuff.Load<Texture2D>(sBaseTexture);
            toRet.bIgnoreHatStuff = true;
            return toRet;
        }
        /// <summary>
        /// Every layer path follows one shape: "Sprites/Heroes/" plus sSex and sAnimation, then an
        /// optional layer folder with resource name, then sDirection; for example, a hat named Cap
        /// gives ".../Walk/Hats/Cap/Up" for animation Walk and direction Up.
        /// </summary>
        public PlayerAnimationTextureSet _Animations_GetAnimationSet(PlayerView xPlayerView, string sAnimation, string sDirection, bool bWithWeapon, bool bCustomHat, bool bWithShield, bool bWeaponOnTop) {
            PlayerAnimationTextureSet toRet = new PlayerAnimationTextureSet();
            toRet.bWeaponOnTop = bWeaponOnTop;
            string sSex = "";
            toRet.txBase = RenderMaster.contPlayerStuff.Load<Texture2D>("Sprites/Heroes/" + sSex + sAnimation + "/" + sDirection);
            // The hat layer needs bCustomHat, an equipped hat and a non-empty resource name;
            // otherwise txHat and txHair stay unset.
            if (bCustomHat && xPlayerView.xEquipment.xHat != null && xPlayerView.xEquipment.xHat.sResourceName != "") {
                toRet.txHat = RenderMaster.contPlayerStuff.Load<Texture2D>("Sprites/Heroes/" + sSex + sAnimation + "/" + "Hats/" + xPlayerView.xEquipment.xHat.sResourceName + "/" + sDirection);
                // Hair is loaded only inside the hat branch, from the hairdo's resource name for
                // the same animation and direction.
                toRet.txHair = RenderMaster.contPlayerStuff.Load<Texture2D>("Sprites/Heroes/" + sSex + sAnimation + "/" + "Hairdos/" + xPlayerView.xEquipment.xHairdo.sResourceName + "/" + sDirection);
            }
            // Uses DisplayShield rather than another shield field, under the same null and
            // empty-name checks as the hat.
            if (bWithShield && xPlayerView.xEquipment.DisplayShield != null && xPlayerView.xEquipment.DisplayShield.sResourceName != "") {
                toRet.txShield = RenderMaster.contPlayerStuff.Load<Texture2D>("Sprites/Heroes/" + sSex + sAnimation + "/" + "Shields/" + xPlayerView.xEquipment.DisplayShield.sResourceName + "/" + sDirection);
            }
            if (bWithWeapon) {
                // The weapon layer gets RenderMaster.txNullTex instead of a sheet loaded by path.
                toRet.txWeapon = RenderMaster.txNullTex;
            }
            return toRet;
        }
        /// <summary>
        /// Forwards to the three-argument overload with false as the last argument.
        /// </summary>
        public void _Animations_InitPlayerRendercomponent(PlayerView xPlayerView, PlayerRenderComponent xAnimlol) {
            _Animations_InitPlayerRendercomponent(xPlayerView, xAnimlol, false);
        }
        #endregion
    }
}
