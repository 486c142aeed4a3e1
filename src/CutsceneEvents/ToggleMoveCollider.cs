/*
 * Turns the Movement collider group of the resolved entity on or off, then finishes within one
 * OnEnter. It works through CollisionComponent group calls, not by setting a single collider's
 * bIsActive flag. Enemy and NPC entities go through the Enemy cast and players through
 * PlayerEntity. Other types are unchanged. With no entity, the event only removes itself.
 */
using Microsoft.Xna.Framework;
using SoG;
using static SoG.NPCCodex;

namespace CutsceneEvents
{
    // This class describes a cutscene event that will programmatically toggle an entity's movement collider
    // This class lets developers make things happen in the cutscene 

    public class ToggleMoveCollider : EntityEvent
    {
        /// <summary>
        /// True activates the Movement group; false deactivates it.
        /// </summary>
        public bool bToggle;
        public ToggleMoveCollider(NPCTypes p_enEntity, bool bTurnColliderOn)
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
            if (!bToggle)
            {
                switch (this.xEntity.enEntityType)
                {
                    // Enemy falls through to the NPC label, so both share the Enemy cast.
                    case IEntity.EntityType.Enemy:
                    case IEntity.EntityType.NPC:
                        Enemy xE = this.xEntity as Enemy;
                        xE.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                        break;
                    case IEntity.EntityType.Player:
                        PlayerEntity xP = this.xEntity as PlayerEntity;
                        xP.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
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
                        xE.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
                        break;
                    case IEntity.EntityType.Player:
                        PlayerEntity xP = this.xEntity as PlayerEntity;
                        xP.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
                        break;
                }
            }
        }
    }
}
