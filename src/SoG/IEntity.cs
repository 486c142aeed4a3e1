/*
 * Base class for game objects: it holds an entity type tag, a transform, a text tag, update
 * counters and a destruction flag. It supplies empty virtual hooks that subclasses override to
 * react to attacks, collisions, animation callbacks, per-frame updates, state interrupts and
 * twilight shifts. Two helpers reach a render or collision component from an IEntity reference by
 * testing the runtime type against known subclasses and casting.
 */
using System;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class IEntity
    {
        /// <summary>
        /// Stored as a byte, and members without explicit values count up from 0 (Other = 0, Player
        /// = 1, CreateHitEffectOnHit = 10). Inserting a member shifts every later number, while
        /// NULL stays fixed at 250.
        /// </summary>
        public enum EntityType : byte
        {
            Other,

            Player,
            Enemy,
            NPC,
            Item,
            Spell,
            DynamicEnvironment,
            DynamicLight,
            Effect,
            EntityShell,

            CreateHitEffectOnHit,

            NULL = 250,
        }

        #region Fields

        public EntityType enEntityType;
        public TransformComponent xTransform = new TransformComponent(new Vector2(-1200, -2200));

        public string sTag = "";

        public uint iLatestUpdate;
        public uint iTimeSinceLatestNetworkUpdate;
        public bool bToBeDestroyed;

        #endregion
        #region Functions
        /// <summary>
        /// Tests the runtime type in a fixed order and returns the render component of the first
        /// match. Any type not listed yields null, so callers must check for null.
        /// </summary>
        public RenderComponent GetRenderComponentIfAny()
        {
            RenderComponent xRV = null;
            if (this is Enemy) xRV = ((Enemy)this).xRenderComponent;
            else if (this is PlayerEntity) xRV = ((PlayerEntity)this).xRenderComponent;
            else if (this is DynamicEnvironment) xRV = ((DynamicEnvironment)this).xRenderComponent;
            else if (this is IEffect) xRV = ((IEffect)this).xRenderComponent;
            else if (this is StaticEnvironment) xRV = ((StaticEnvironment)this).xRenderComponent;
            else if (this is ISpellInstance) xRV = ((ISpellInstance)this).xRenderComponent;
            return xRV;
        }
        /// <summary>
        /// Only four types are checked here, so effects and spell instances return null even though
        /// GetRenderComponentIfAny finds a render component for them.
        /// </summary>
        public CollisionComponent GetCollisionComponentIfAny()
        {
            CollisionComponent xRV = null;
            if (this is Enemy) xRV = ((Enemy)this).xCollisionComponent;
            else if (this is PlayerEntity) xRV = ((PlayerEntity)this).xCollisionComponent;
            else if (this is DynamicEnvironment) xRV = ((DynamicEnvironment)this).xCollisionComponent;
            else if (this is StaticEnvironment) xRV = ((StaticEnvironment)this).xCollisionComponent;
            return xRV;
        }

        public virtual void ParseGenericInstruction(String p_sInstruction)
        {

        }
        public virtual void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {

        }
        public virtual void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            
        }
        public virtual void OnMovementCollision(CollisionData xCollisionData)
        {

        }
        public virtual void OnAnimationCallback(AnimationInstruction xIns)
        {
            
        }
        public virtual void Update()
        {
            
        }

        public virtual void OnGameStateInterrupt(StateMaster.StateInterruptReason byInterruptType)
        {
        }

        public virtual void Recall()
        {
            
        }

        public virtual void OnTwilightShift(bool bIntoTwilight) { }

        /// <summary>
        /// By default the entity is its own owner; overrides can return a different entity.
        /// </summary>
        public virtual IEntity GetTrueOwner()
        {
            return this;
        }

        #endregion
    }
}
