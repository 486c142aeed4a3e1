/*
 * Makes a parallax layer whose opacity swings back and forth between a minimum and a maximum,
 * moving one fixed step per Update, and draws it at double scale with that opacity.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class FadeInFadeOutRenderComponent : ParallaxRenderComponent //this component is for materials that perpetually fades in and out
    {
        private float fMinAlpha;
        private float fMaxAlpha = 1.0f;
        private float fFadeSpeed;

        /// <summary>
        /// This is +1 while the alpha rises and -1 while it falls; Update flips it at each bound.
        /// </summary>
        private int iFadeDirection = 1;
        private float fCurAlpha;

        public FadeInFadeOutRenderComponent(Texture2D p_txTextre, Vector2 p_v2Pos, Vector2 p_v2ParallaxGrade, float p_fMinAlpha, float p_fMaxAlpha, float p_fFadeSpeed) : base(p_txTextre, p_v2Pos, p_v2ParallaxGrade)
        {
            this.fMinAlpha = p_fMinAlpha;
            this.fMaxAlpha = p_fMaxAlpha;
            this.fFadeSpeed = p_fFadeSpeed;
            // The alpha starts at the minimum with the direction rising, so the first cycle is a
            // fade in.
            this.fCurAlpha = fMinAlpha;
        }

        /// <summary>
        /// With min 0, max 1 and speed 0.25, the alpha goes 0.25, 0.5, 0.75, 1.0, then clamps and
        /// turns, then falls back to 0 and turns again. Any overshoot is clamped, so the alpha
        /// never leaves the range.
        /// </summary>
        public override void Update()
        {
            if (this.iFadeDirection == 1) //fade in
            {
                this.fCurAlpha += fFadeSpeed;
                if (fCurAlpha >= fMaxAlpha)
                {
                    fCurAlpha = fMaxAlpha;
                    iFadeDirection = -1;
                }
            }
            else //fade out
            {
                this.fCurAlpha -= fFadeSpeed;
                if (fCurAlpha <= fMinAlpha)
                {
                    fCurAlpha = fMinAlpha;
                    iFadeDirection = 1;
                }
            }
        }

        public override void Render(SpriteBatch spriteBatch)
        {
            // Unlike the base Render, this ignores alternate and twilight textures and
            // v2CameraOriginOffset, and it passes the position without Utility.Vector2_ToInts.
            spriteBatch.Draw(this.txTexture, this.v2TopLeftPosition - xCamera.v2TopLeft* this.v2ParallaxFactor, null, this.cColor * this.fCurAlpha, 0.0f, Vector2.Zero, 2.0f, SpriteEffects.None, 0.0f);
        }        
    }
}
