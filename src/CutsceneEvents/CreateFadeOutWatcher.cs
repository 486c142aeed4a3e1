/*
 * Fades out the resolved entity by registering a FadeOutRenderComponent watcher on its render
 * component, and finishes within OnEnter. The entity is named either by NPC type or by a string
 * id. The event marks itself for destruction whether or not a watcher was added. Effects are
 * accepted here as well as Enemy, NPC, Player and StaticEnvironment entities.
 */
using Microsoft.Xna.Framework;
using SoG;
using static SoG.NPCCodex;

namespace CutsceneEvents
{
    public class CreateFadeOutWatcher : EntityEvent
    {
        public int iFadeOutEnd;
        public CreateFadeOutWatcher(NPCTypes p_enEntity, int p_iFadeOutEnd)
        {
            this.enEntityEnum = p_enEntity;
            this.iFadeOutEnd = p_iFadeOutEnd;
        }
        /// <summary>
        /// Sets the enum to NPCTypes.NULL and stores the name in sIDByString instead.
        /// </summary>
        public CreateFadeOutWatcher(string p_sEntity, int p_iFadeOutEnd)
        {
            this.sIDByString = p_sEntity;
            this.iFadeOutEnd = p_iFadeOutEnd;
            this.enEntityEnum = NPCTypes.NULL;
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
            RenderComponent xRC = null;
            // The entity-type enum is checked first, then the IEffect and StaticEnvironment
            // runtime types. The first match supplies the render component.
            if (xEntity.enEntityType == IEntity.EntityType.Enemy || xEntity.enEntityType == IEntity.EntityType.NPC)
                xRC = (xEntity as Enemy).xRenderComponent;
            else if (xEntity.enEntityType == IEntity.EntityType.Player)
                xRC = (xEntity as PlayerEntity).xRenderComponent;
            else if (xEntity is IEffect)
                xRC = (xEntity as IEffect).xRenderComponent;
            else if (xEntity is StaticEnvironment)
                xRC = (xEntity as StaticEnvironment).xRenderComponent;
            else
                return;

            // Unlike the fade-in event, the watcher here takes no fifth argument.
            Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xRC, iFadeOutEnd, 1.0f, 0.0f), true);
        }
    }
}
