/*
 * Swaps the weapon layer of the player's bow animations for the named bow by loading a texture for
 * each animation key in the ranges 300–307 and 320–339. Each block of keys covers one pose folder
 * (Charge, Release, Idle, Walk, FullCharge, WalkCharge). Only the txWeapon field of each texture
 * set is replaced, so body and other layers stay as they were.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

using Microsoft.Xna.Framework.Content;
using SoG;
namespace SoG {
    public partial class Game1 : Microsoft.Xna.Framework.Game {
        /// <summary>
        /// The asset path for each key is built as "Sprites/Heroes/BowNew/&lt;pose&gt;/Weapons/" +
        /// sWeaponName + "/&lt;Right|Down|Left&gt;". If a load throws for a missing asset, the keys
        /// assigned before it already hold the new textures and the rest keep the previous ones.
        /// </summary>
        public void _Animations_EquipBowAnimations(PlayerRenderComponent xAnimlol, string sWeaponName) {
            // XNA's ContentManager caches assets by name. Paths that repeat below, such as Walk
            // Right for keys 326 and 328, therefore return the texture already loaded rather than
            // reading the file again.
            ContentManager contPlayerStuff = RenderMaster.contPlayerStuff;
            // The first key of each four-key block gets the shared null texture instead of a
            // loaded file, so no weapon sprite is drawn for that animation.
            xAnimlol.dixAnimations[300].xTextureSet.txWeapon = RenderMaster.txNullTex;
            xAnimlol.dixAnimations[301].xTextureSet.txWeapon = contPlayerStuff.Load<Texture2D>("Sprites/Heroes/BowNew/Charge/Weapons/" + sWeaponName + "/Right");
            xAnimlol.dixAnimations[302].xTextureSet.txWeapon = contPlayerStuff.Load<Texture2D>("Sprites/Heroes/BowNew/Charge/Weapons/" + sWeaponName + "/Down");
            xAnimlol.dixAnimations[303].xTextureSet.txWeapon = contPlayerStuff.Load<Texture2D>("Sprites/Heroes/BowNew/Charge/Weapons/" + sWeaponName + "/Left");
            xAnimlol.dixAnimations[304].xTextureSet.txWeapon = RenderMaster.txNullTex;
            xAnimlol.dixAnimations[305].xTextureSet.txWeapon = contPlayerStuff.Load<Texture2D>("Sprites/Heroes/BowNew/Release/Weapons/" + sWeaponName + "/Right");
            xAnimlol.dixAnimations[306].xTextureSet.txWeapon = contPlayerStuff.Load<Texture2D>("Sprites/Heroes/BowNew/Release/Weapons/" + sWeaponName + "/Down");
            xAnimlol.dixAnimations[307].xTextureSet.txWeapon = contPlayerStuff.Load<Texture2D>("Sprites/Heroes/BowNew/Release/Weapons/" + sWeaponName + "/Left");
            // Keys 308–319 are not touched here and keep whatever weapon texture they had.
            xAnimlol.dixAnimations[320].xTextureSet.txWeapon = RenderMaster.txNullTex;
            xAnimlol.dixAnimations[321].xTextureSet.txWeapon = contPlayerStuff.Load<Texture2D>("Sprites/Heroes/BowNew/Idle/Weapons/" + sWeaponName + "/Right");
            xAnimlol.dixAnimations[322].xTextureSet.txWeapon = contPlayerStuff.Load<Texture2D>("Sprites/Heroes/BowNew/Idle/Weapons/" + sWeaponName + "/Down");
            xAnimlol.dixAnimations[323].xTextureSet.txWeapon = contPlayerStuff.Load<Texture2D>("Sprites/Heroes/BowNew/Idle/Weapons/" + sWeaponName + "/Left");
            xAnimlol.dixAnimations[324].xTextureSet.txWeapon = RenderMaster.txNullTex;
            xAnimlol.dixAnimations[325].xTextureSet.txWeapon = contPlayerStuff.Load<Texture2D>("Sprites/Heroes/BowNew/Walk/Weapons/" + sWeaponName + "/Right");
            xAnimlol.dixAnimations[326].xTextureSet.txWeapon = contPlayerStuff.Load<Texture2D>("Sprites/Heroes/BowNew/Walk/Weapons/" + sWeaponName + "/Down");
            xAnimlol.dixAnimations[327].xTextureSet.txWeapon = contPlayerStuff.Load<Texture2D>("Sprites/Heroes/BowNew/Walk/Weapons/" + sWeaponName + "/Left");
            // The Walk block has two extra keys: 328 reuses the Right texture and 329 the Left
            // one, so no Down variant is loaded for them.
            xAnimlol.dixAnimations[328].xTextureSet.txWeapon = contPlayerStuff.Load<Texture2D>("Sprites/Heroes/BowNew/Walk/Weapons/" + sWeaponName + "/Right");
            xAnimlol.dixAnimations[329].xTextureSet.txWeapon = contPlayerStuff.Load<Texture2D>("Sprites/Heroes/BowNew/Walk/Weapons/" + sWeaponName + "/Left");
            xAnimlol.dixAnimations[330].xTextureSet.txWeapon = RenderMaster.txNullTex;
            xAnimlol.dixAnimations[331].xTextureSet.txWeapon = contPlayerStuff.Load<Texture2D>("Sprites/Heroes/BowNew/FullCharge/Weapons/" + sWeaponName + "/Right");
            xAnimlol.dixAnimations[332].xTextureSet.txWeapon = contPlayerStuff.Load<Texture2D>("Sprites/Heroes/BowNew/FullCharge/Weapons/" + sWeaponName + "/Down");
            xAnimlol.dixAnimations[333].xTextureSet.txWeapon = contPlayerStuff.Load<Texture2D>("Sprites/Heroes/BowNew/FullCharge/Weapons/" + sWeaponName + "/Left");
            xAnimlol.dixAnimations[334].xTextureSet.txWeapon = RenderMaster.txNullTex;
            xAnimlol.dixAnimations[335].xTextureSet.txWeapon = contPlayerStuff.Load<Texture2D>("Sprites/Heroes/BowNew/WalkCharge/Weapons/" + sWeaponName + "/Right");
            xAnimlol.dixAnimations[336].xTextureSet.txWeapon = contPlayerStuff.Load<Texture2D>("Sprites/Heroes/BowNew/WalkCharge/Weapons/" + sWeaponName + "/Down");
            xAnimlol.dixAnimations[337].xTextureSet.txWeapon = contPlayerStuff.Load<Texture2D>("Sprites/Heroes/BowNew/WalkCharge/Weapons/" + sWeaponName + "/Left");
            // WalkCharge follows the same six-key pattern as Walk, with 338 reusing Right and 339
            // reusing Left.
            xAnimlol.dixAnimations[338].xTextureSet.txWeapon = contPlayerStuff.Load<Texture2D>("Sprites/Heroes/BowNew/WalkCharge/Weapons/" + sWeaponName + "/Right");
            xAnimlol.dixAnimations[339].xTextureSet.txWeapon = contPlayerStuff.Load<Texture2D>("Sprites/Heroes/BowNew/WalkCharge/Weapons/" + sWeaponName + "/Left");
        }
    }
}
