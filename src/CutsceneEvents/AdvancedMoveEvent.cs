/*
 * Moves the entity picked by EntityEvent toward v2TargetPos by a fixed step on each Update,
 * snapping onto the target once it is within one step, or giving up after a tick budget. OnEnter
 * must run before Update. It ends the event at once if there is no entity, computes the first
 * direction, and can start a direction-based animation and switch off the movement collider.
 * OnDone finishes the move: it marks the event for destruction, can play the end animation, and
 * can switch the movement collider back on. Collider changes reach Enemy and NPC entities through
 * an Enemy cast and players through PlayerEntity; other entity types are left alone.
 */
using System;
using Microsoft.Xna.Framework;
using SoG;
using Microsoft.Xna.Framework.Graphics;

namespace CutsceneEvents
{
    // This class describes a cutscene event that will programmatically move an npc based on a target point, and optional animation
    // This class lets developers make things happen in the cutscene 

    public class AdvancedMoveEvent : EntityEvent
    {
        public bool bInactivateOnStart;
        public bool bActivateOnEnd;
        /// <summary>
        /// Target in the same coordinate space as xEntity.xTransform.v2Pos.
        /// </summary>
        public Vector2 v2TargetPos;
        /// <summary>
        /// Unit vector toward the target, recomputed from the current position on every Update.
        /// </summary>
        public Vector2 v2MoveDir;
        /// <summary>
        /// Distance moved per Update; it is also the snap distance at which the move ends.
        /// </summary>
        public float fMoveSpeed;
        /// <summary>
        /// Base animation id; OnEnter adds the closest direction value from
        /// Utility.ConvertV2DirectionToClosestAnimationDirection to it.
        /// </summary>
        public ushort iStartAnimation;
        /// <summary>
        /// Played as-is with no direction offset when the move ends.
        /// </summary>
        public ushort iEndAnimation;
        /// <summary>
        /// Set to true only by the first constructor; the second constructor leaves it false so
        /// both animations are used.
        /// </summary>
        public bool bIgnoreAnimation;
        /// <summary>
        /// Upper bound on movement steps; OnDone is forced when it reaches zero, even if the target
        /// was not reached.
        /// </summary>
        public int iTicksLeft;

        /// <summary>
        /// Overload with no animations; only position and collider state are changed.
        /// </summary>
        public AdvancedMoveEvent(SoG.NPCCodex.NPCTypes p_enEntity, Vector2 p_v2TargetPos, float p_fMoveSpeed, bool p_bInactivateColliderAtStart, bool p_bActivateColliderAtEnd)
            : base()
        {
            this.enEntityEnum = p_enEntity;
            this.v2TargetPos = p_v2TargetPos;
            this.fMoveSpeed = p_fMoveSpeed;
            this.iTicksLeft = 600;
            this.bIgnoreAnimation = true;
            this.bInactivateOnStart = p_bInactivateColliderAtStart;
            this.bActivateOnEnd = p_bActivateColliderAtEnd;
        }

        // you can also use the following overload
        public AdvancedMoveEvent(SoG.NPCCodex.NPCTypes p_enEntity, Vector2 p_v2TargetPos, float p_fMoveSpeed, ushort p_iStartAnimQuad, ushort p_iEndAnim, bool p_bInactivateColliderAtStart, bool p_bActivateColliderAtEnd)
            : base()
        {
            this.enEntityEnum = p_enEntity;
            this.v2TargetPos = p_v2TargetPos;
            this.fMoveSpeed = p_fMoveSpeed;
            this.iStartAnimation = p_iStartAnimQuad;
            this.iEndAnimation = p_iEndAnim;
            this.iTicksLeft = 600;
            this.bInactivateOnStart = p_bInactivateColliderAtStart;
            this.bActivateOnEnd = p_bActivateColliderAtEnd;
        }

        /// <summary>
        /// Worked example with position (0,0), target (10,0) and speed 4: the first tick moves to
        /// (4,0), the second to (8,0), and on the third the remaining distance of 2 is at most 4,
        /// so it snaps to (10,0) and calls OnDone.
        /// </summary>
        public override void Update()
        {
            base.Update();
            // Stops further movement once the tick budget has been used up.
            if (iTicksLeft <= 0)
                return;

            // If the entity already sits on the target, the distance check below returns before
            // this direction is applied.
            v2MoveDir = Vector2.Normalize(this.v2TargetPos - this.xEntity.xTransform.v2Pos);
            // A step of fMoveSpeed would reach or pass the target, so the position is set exactly
            // instead of overshooting.
            if (Vector2.Distance(this.xEntity.xTransform.v2Pos, this.v2TargetPos) <= this.fMoveSpeed)
            {
                this.xEntity.xTransform.v2Pos = v2TargetPos;
                this.OnDone();
                return;
            }

            this.xEntity.xTransform.v2Pos += this.v2MoveDir * this.fMoveSpeed;

            // Only counted for steps that did not arrive. A timeout leaves the entity wherever its
            // last step put it.
            this.iTicksLeft--;
            if (this.iTicksLeft <= 0)
                this.OnDone();
        }

        /// <summary>
        /// Reached from Update on arrival or on timeout. Marking the event for destruction comes
        /// first so the event is removed however the rest turns out.
        /// </summary>
        public void OnDone()
        {
            this.bToBeDestroyed = true;
            if (!bIgnoreAnimation)
                Program.GetTheGame()._Entity_SwitchAnimationInUnknown(this.iEndAnimation, this.xEntity);

            if (this.bActivateOnEnd)
            {
                // NPC-typed entities are handled as Enemy instances here, the same as enemies.
                if (this.xEntity.enEntityType == IEntity.EntityType.Enemy || this.xEntity.enEntityType == IEntity.EntityType.NPC)
                    (this.xEntity as Enemy).xCollisionComponent.xMovementCollider.bIsActive = true;
                else if (this.xEntity.enEntityType == IEntity.EntityType.Player)
                    (this.xEntity as PlayerEntity).xCollisionComponent.xMovementCollider.bIsActive = true;
            }
        }

        public override void OnEnter()
        {
            base.OnEnter();

            // With no entity there is nothing to move, so the event removes itself and skips all
            // setup.
            if (xEntity == null)
            {
                this.bToBeDestroyed = true;
                return;
            }

            this.v2MoveDir = Vector2.Normalize(this.v2TargetPos - this.xEntity.xTransform.v2Pos);

            if (!bIgnoreAnimation)
            {
                // The chosen animation id is the base id plus the direction value; the sum is cast
                // back to ushort.
                ushort a = (ushort)(Utility.ConvertV2DirectionToClosestAnimationDirection(v2MoveDir) + this.iStartAnimation);
                Program.GetTheGame()._Entity_SwitchAnimationInUnknown(a, this.xEntity);
            }

            if (bInactivateOnStart)
            {
                if (this.xEntity.enEntityType == IEntity.EntityType.Enemy || this.xEntity.enEntityType == IEntity.EntityType.NPC)
                    (this.xEntity as Enemy).xCollisionComponent.xMovementCollider.bIsActive = false;
                else if (this.xEntity.enEntityType == IEntity.EntityType.Player)
                    (this.xEntity as PlayerEntity).xCollisionComponent.xMovementCollider.bIsActive = false;
            }
        }
    }
}
