/*
 * Adapts caller-supplied delegates into a render component. Render forwards the sprite batch to
 * the delegate given at construction. PreRender, from IPreRenderable, forwards the sprite batch
 * and graphics device to the second delegate. The component holds no drawing state of its own.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace SoG
{
    public class DelegateRenderComponent : RenderComponent, IPreRenderable
    {
        public delegate void RenderDelegate(SpriteBatch spriteBatch);
        public delegate void PreRenderDelegate(SpriteBatch spriteBatch, GraphicsDevice graphics);
        RenderDelegate toCall;
        PreRenderDelegate toCallOnPrerender;

        public DelegateRenderComponent(RenderDelegate del)
        {
            toCall = del;
        }
        public DelegateRenderComponent(RenderDelegate del, PreRenderDelegate delPreRender)
        {
            toCall = del;
            toCallOnPrerender = delPreRender;
        }

        public override void Render(SpriteBatch spriteBatch)
        {
            toCall(spriteBatch);
        }
        public void PreRender(SpriteBatch spriteBatch, GraphicsDevice graphics)
        {
            toCallOnPrerender(spriteBatch, graphics);
        }
    }
}
