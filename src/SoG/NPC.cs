/*
 * NPC entity built on Enemy that sets up its own render component, a transform at the origin and
 * base stats, and is tagged with the NPC entity type. UpdatePosition moves the local position
 * toward the server position, applies any push and counts down the red hit flash. Hits, attack
 * results and animation callbacks are passed straight to xBehaviour, which must be set before they
 * occur. GetTrueOwner can report another entity as this NPC's owner.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Lidgren.Network;

namespace SoG
{
    public class NPC : Enemy
    {
        public static ushort iIDPool;
        
        public static int GlobalNPCInteractionCooldown;

        /// <summary>
        /// When set, GetTrueOwner returns this entity instead of the NPC.
        /// </summary>
        public IEntity xReturnThisAsTrueOwner;

        /// <summary>
        /// Hides the enType inherited from Enemy, so code holding an NPC through an Enemy reference
        /// reads the inherited member, not this one.
        /// </summary>
        public NPCCodex.NPCTypes enType;

        public Quests.QuestCodex.QuestID enQuestAvailable = Quests.QuestCodex.QuestID.None;
        public Quests.QuestCodex.QuestID enQuestUpdate = Quests.QuestCodex.QuestID.None;
        public Quests.QuestCodex.QuestID enQuestGiven = Quests.QuestCodex.QuestID.None;
        public Vector2 v2QuestIndicatorOffset = Vector2.Zero;

        public bool bPriorityTarget;
        public bool bIsInteractable;
        public bool bLookAtPlayerAtInteraction;

        public ushort iIdleStandAnimationQuadStart;

        public Collider colInteractCollider;

        public bool bIsTwilightGhost;

        public NPC()
            : base()
        {
            xRenderComponent = new NPCRenderComponent(this);
            xTransform = new TransformComponent(Vector2.Zero);
            // The render component reads the transform, so it is given the same instance created
            // just above.
            xRenderComponent.xTransform = xTransform;

            enEntityType = IEntity.EntityType.NPC;

            xBaseStats = new BaseStats(this);
        }

        public void UpdatePosition()
        {
            // Position is corrected only when the server position differs, no smooth push is
            // active, sync is on and no attack-phase animation is playing.
            if (xTransform.v2ServerPos != xTransform.v2Pos && xTransform.v2SmoothPush == Vector2.Zero && bSyncNetworkPosition && !liAnimationsWithAttackphase.Contains(xRenderComponent.iActiveAnimation))
            {
                float f = Vector2.Distance(xTransform.v2ServerPos, xTransform.v2Pos);

                // A gap smaller than one movement step snaps to the server position. A larger gap
                // below the allowed limit moves one step: speed 2 with distance 10 lerps by 0.2,
                // which covers exactly 2 units. Beyond the limit the NPC snaps.
                if (f < xBaseStats.fMovementSpeed)
                 {
                    xTransform.v2Pos = xTransform.v2ServerPos;
                 }
                else if (f < fMaximumAllowedLocalDistance)
                {
                    xTransform.v2Pos = Vector2.Lerp(xTransform.v2Pos, xTransform.v2ServerPos, xBaseStats.fMovementSpeed / f);
                }
                else
                {
                    xTransform.v2Pos = xTransform.v2ServerPos;
                }
            }

            xTransform.DoPush(xBaseStats.fCurrentMoveSpeedMod);

            // Tints red for iHitEffect calls and restores white when it reaches zero.
            if (iHitEffect > 0)
            {
                xRenderComponent.cColor = Color.Red;
                iHitEffect--;

                if (iHitEffect == 0) xRenderComponent.cColor = Color.White;
            }
        }

        public void ChangeColliderLayer(int ibitNewLayers)
        {
            xCollisionComponent.ChangeColliderLayer(ibitNewLayers);

            // Keeps the interaction collider on the same layers as the body collider.
            if (colInteractCollider != null) colInteractCollider.ibitLayers = ibitNewLayers;
        }

        public override IEntity GetTrueOwner()
        {
            if (xReturnThisAsTrueOwner != null)
            {
                return xReturnThisAsTrueOwner;
            }

            return this;
        }
            
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            xBehaviour.OnAttackHit(xAtColData, xBaseStats);
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            xBehaviour.OnHitByAttack(xAtColData, xAtPhase);
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            xBehaviour.OnAnimationCallback(xIns);
        }
    }
}
