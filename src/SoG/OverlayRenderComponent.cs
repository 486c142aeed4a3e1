/*
 * Draws a solid rectangle in cColor scaled by fAlpha, using the shared untextured
 * RenderMaster.txNoTex, and is marked as a static render component.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class OverlayRenderComponent : RenderComponent
    {
        /// <summary>
        /// Screen rectangle that is filled; it is public, so it can be moved after construction.
        /// </summary>
        public Rectangle recRenderAt;

        public override void Render(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(RenderMaster.txNoTex, recRenderAt, cColor * fAlpha);
        }

        public OverlayRenderComponent(Rectangle rec, Color color)
        {
            this.enType = RenderComponent.ComponentType.StaticRenderComponent;
            this.cColor = color;

            this.recRenderAt = rec;
        }
    }
}
