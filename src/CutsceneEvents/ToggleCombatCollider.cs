/*
 * Turns the Combat collider group of the resolved entity on or off, then finishes within one
 * OnEnter. Enemy and NPC entities go through the Enemy cast and players through PlayerEntity. Any
 * other entity type is left unchanged. With no entity the event just removes itself. The event is
 * marked for destruction in every case.
 */
using Microsoft.Xna.Framework;
using SoG;
using static SoG.NPCCodex;

namespace CutsceneEvents
{
    // This class describes a cutscene event that will programmatically toggle an entity's combat collider
    // This class lets developers make things happen in the cutscene 

    public class ToggleCombatCollider : EntityEvent
    {
        /// <summary>
        /// True activates the Combat group; false deactivates it.
        /// </summary>
        public bool bToggle;
        public ToggleCombatCollider(NPCTypes p_enEntity, bool bTurnColliderOn)
        {
            enEntityEnum = p_enEntity;
            bToggle = bTurnColliderOn;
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
            // The two branches differ only in calling DeactivateGroup or ActivateGroup.
            if (!bToggle)
            {
                switch (this.xEntity.enEntityType)
                {
                    // Enemy falls through to the NPC label, so both share the Enemy cast.
                    case IEntity.EntityType.Enemy:
                    case IEntity.EntityType.NPC:
                        Enemy xE = this.xEntity as Enemy;
                        xE.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                        break;
                    case IEntity.EntityType.Player:
                        PlayerEntity xP = this.xEntity as PlayerEntity;
                        xP.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                        break;
                }
            }
            else
            {
                switch (this.xEntity.enEntityType)
                {
                    case IEntity.EntityType.Enemy:
                    case IEntity.EntityType.NPC:
                        Enemy xE = this.xEntity as Enemy;
                        xE.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
                        break;
                    case IEntity.EntityType.Player:
                        PlayerEntity xP = this.xEntity as PlayerEntity;
                        xP.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
                        break;
                }
            }
        }
    }
}
