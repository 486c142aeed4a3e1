/*
 * Render component that draws nothing itself and forwards each Render call to its
 * NPCRenderComponent's RenderQuestMark, using that parent's state.
 */
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class NPCQuestMarkGUIRenderComponent : RenderComponent
    {
        public NPCQuestMarkGUIRenderComponent(NPCRenderComponent xParent)
        {
            this.xParent = xParent;
        }

        public override void Render(SpriteBatch spriteBatch)
        {
            this.xParent.RenderQuestMark(spriteBatch);
        }

        private NPCRenderComponent xParent;
    }
}
