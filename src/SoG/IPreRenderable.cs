using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    /// <summary>A component in RenderMaster's prerender queue, drawn into its own target before each frame.</summary>
    public interface IPreRenderable
    {
        void PreRender(SpriteBatch spriteBatch, GraphicsDevice graphics);
    }
}
