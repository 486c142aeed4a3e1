/*
 * Builds an effect that draws one fixed texture at a position, taken either directly or loaded by
 * asset path through a ContentManager.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public class StaticEffect : IEffect
    {
        public StaticEffect(Texture2D tx, Vector2 v2Pos, Vector2 v2Offset)
        {
            xRenderComponent = new StaticRenderComponent(tx, new TransformComponent(v2Pos));
            (xRenderComponent as StaticRenderComponent).v2Offset = v2Offset;
        }

        /// <summary>
        /// The offset is not set here, so it keeps its default.
        /// </summary>
        public StaticEffect(string sPath, ContentManager Content, Vector2 v2Pos)
        {
            xRenderComponent = new StaticRenderComponent(Content.Load<Texture2D>(sPath), new TransformComponent(v2Pos));
        }


        public StaticEffect(string sPath, ContentManager Content, Vector2 v2Pos, float fVirtualHeight)
        {
            xRenderComponent = new StaticRenderComponent(Content.Load<Texture2D>(sPath), new TransformComponent(v2Pos));
            // Only this overload sets the virtual height.
            xRenderComponent.fVirtualHeight = fVirtualHeight;
        }
    }
}
