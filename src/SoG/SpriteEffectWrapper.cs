using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    /// <summary>
    /// Historically, I used the child class extending approach to add to SpriteBase. Doesn't work, because in cases where I need to call for
    /// methods, I have to make the methods virtual, which eats quite a bit of performance.
    /// 
    /// This is a simple, new approach that allows me to store sprite effects from anywhere, and then have a Sprite method render it.
    /// </summary>
    public class SpriteEffectWrapper
    {
        /// <summary>
        /// None, Whole, WeaponOnly and ShieldOnly choose which part of the sprite the effect is
        /// applied to.
        /// </summary>
        public enum RenderSpan { None, Whole, WeaponOnly, ShieldOnly}
        public Effect xEffect;
        /// <summary>
        /// Decides which part of the sprite gets rendered with the sprite effect.
        /// </summary>
        public RenderSpan enCase;

        /// <summary>
        /// Only stores the effect and the span. Applying them is left to whatever code draws the
        /// sprite.
        /// </summary>
        public SpriteEffectWrapper(Effect p_xEffect, RenderSpan p_enCase)
        {
            this.xEffect = p_xEffect;
            this.enCase = p_enCase;
        }
    }
}
