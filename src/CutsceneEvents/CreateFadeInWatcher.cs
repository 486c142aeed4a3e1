/*
 * Fades in the resolved entity by registering a FadeInRenderComponent watcher on its render
 * component, and finishes within OnEnter. The event marks itself for destruction whether or not a
 * watcher was added. No watcher is added when there is no entity, or when the entity is not an
 * Enemy, NPC, Player or StaticEnvironment.
 */
using Microsoft.Xna.Framework;
using SoG;
using Microsoft.Xna.Framework.Graphics;
using static SoG.NPCCodex;

namespace CutsceneEvents
{
    public class CreateFadeInWatcher : EntityEvent
    {
        /// <summary>
        /// Fade end value, passed to the watcher as its second argument.
        /// </summary>
        public int iFadeInEnd;
        public CreateFadeInWatcher(NPCTypes p_enEntity, int p_iFadeInEnd)
        {
            this.enEntityEnum = p_enEntity;
            this.iFadeInEnd = p_iFadeInEnd;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            if (xEntity == null)
            {
                this.bToBeDestroyed = true;
                return;
            }

            this.bToBeDestroyed = true;
            RenderComponent xRC;
            // Enemy and NPC use the Enemy cast, and Player uses PlayerEntity. StaticEnvironment is
            // matched by runtime type; anything else returns with no watcher.
            if (xEntity.enEntityType == IEntity.EntityType.Enemy || xEntity.enEntityType == IEntity.EntityType.NPC)
                xRC = (xEntity as Enemy).xRenderComponent;
            else if (xEntity.enEntityType == IEntity.EntityType.Player)
                xRC = (xEntity as PlayerEntity).xRenderComponent;
            else if (xEntity is StaticEnvironment)
                xRC = (xEntity as StaticEnvironment).xRenderComponent;
            else
                return;

            // The remaining watcher arguments are fixed at 1.0f, 0.0f and 0.
            Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xRC, iFadeInEnd, 1.0f, 0.0f, 0), true);
        }
    }
}
