/*
 * Removes the resolved entity: it flags both the entity and this event for destruction, then asks
 * the entity master to destroy it by its Enemy iID. With no entity, the event only removes itself.
 */
using Microsoft.Xna.Framework;
using SoG;
using static SoG.NPCCodex;

namespace CutsceneEvents
{
    public class KillEnemyEvent : EntityEvent
    {
        public KillEnemyEvent(NPCTypes p_enEntity)
        {
            enEntityEnum = p_enEntity;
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

            this.xEntity.bToBeDestroyed = true;
            // The entity is cast to Enemy to read iID, so the resolved entity is expected to be an
            // Enemy.
            Program.game._EntityMaster_DestroyEnemy((this.xEntity as Enemy).iID, true, false);

        }
    }
}
