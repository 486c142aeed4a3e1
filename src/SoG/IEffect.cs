/*
 * Base type for effects: marks the entity as an Effect and holds its render component plus an
 * optional parent render component. On each update the effect's virtual height is set to the
 * parent's height plus an offset. Subclasses override Update, Destroy and Clone; the default Clone
 * throws.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace SoG
{
    public class IEffect : IEntity
    {
        public RenderComponent xParentRC;
        // relative height to the parent rc
        public float fVirtualHeightMod;
        public RenderComponent xRenderComponent;
        public SpellCodex.SpellTypes enSpellType;

        public IEffect()
        {
            this.enEntityType = EntityType.Effect;
        }
        /// <summary>
        /// Unregisters the current component before registering the new one on the given layer, so
        /// xRenderComponent must be non-null when this is called.
        /// </summary>
        public void ReArrange(RenderComponent xNewRC, RenderMaster.SubRenderLayer enLayer)
        {
            xRenderComponent.Unregister();
            Program.game.xRenderMaster.RegisterComponent(enLayer, xNewRC);
            this.xRenderComponent = xNewRC;
        }

        public virtual void Update()
        {
            if (xParentRC != null && xRenderComponent != null)
            {
                // Follows the parent each frame; for example, a parent height of 10 and a modifier
                // of 5 give 15.
                xRenderComponent.fVirtualHeight = xParentRC.fVirtualHeight + fVirtualHeightMod;
            }
        }

        public virtual void Destroy()
        {
        }

        public virtual IEffect Clone()
        {
            throw new NotImplementedException("Trying to clone an effect which does not support cloning!");
        }
    }
}
