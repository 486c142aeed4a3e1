/*
 * Draws a parent render component a second time at this component's own position, by moving the
 * parent's transform there for one Render call.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class DuplicateRC : RenderComponent
    {
        public RenderComponent xParentComponent;

        public DuplicateRC(RenderComponent p_xParentComponent, TransformComponent xOverrideTransform)
        {
            xParentComponent = p_xParentComponent;
            xTransform =  xOverrideTransform;
        }

        public override void Render(SpriteBatch spriteBatch)
        {
            Vector2 v2Backup = xParentComponent.xTransform.v2Pos;
            // The parent's position is put back afterwards, so its own draw and game logic still
            // see its real position.
            xParentComponent.xTransform.v2Pos = xTransform.v2Pos;
            xParentComponent.Render(spriteBatch);
            xParentComponent.xTransform.v2Pos = v2Backup;
        }
    }
}
