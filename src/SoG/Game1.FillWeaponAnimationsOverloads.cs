/*
 * Two overloads forward to the two-argument weapon-animation fill, passing the player entity's
 * render component so callers only need a PlayerView.
 */
#region Usings

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Windows.Forms;
using Steamworks;

#endregion

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        public void _Animations_FillWeaponAnimations_Thread(object xPlayerView)
        {
            // The cast gives null when the argument is not a PlayerView, and reading p.xEntity
            // then throws.
            PlayerView p = xPlayerView as PlayerView;
            this._Animations_FillWeaponAnimations(p, p.xEntity.xRenderComponent);
        }

        public void _Animations_FillWeaponAnimations(PlayerView xPlayerView)
        {
            this._Animations_FillWeaponAnimations(xPlayerView, xPlayerView.xEntity.xRenderComponent);
        }
    }
}
