/*
 * Lets callers give an entity attack and collision reactions by adding delegates to public lists
 * instead of subclassing; each overridden callback runs every delegate in its matching list, in
 * list order, passing on its own arguments.
 */
using System.Collections.Generic;
namespace SoG
{
    /// <summary>
    /// For clients that wish to attach internal delegate behaviors without creating a new entity class
    /// See regular IEntity for available delegates to implement.
    /// </summary>
    public class DelegateEntity : IEntity
    {
        public delegate void OnAttackHitDelegate(AttackCollisionData xAtColData, BaseStats xBaseStats);
        public delegate void OnHitByAttackDelegate(AttackCollisionData xAtColData, AttackPhase xAtPhase);
        public delegate void OnMovementCollisionDelegate(CollisionData xCollisionData);
        public CollisionComponent xCollisionComponent = new CollisionComponent();
        /// <summary>
        /// Handlers run in insertion order; an empty list makes the matching callback do nothing,
        /// and a delegate added twice runs twice.
        /// </summary>
        public List<OnAttackHitDelegate> lxOnAttackHitDelegates = new List<OnAttackHitDelegate>();
        public List<OnHitByAttackDelegate> lxOnHitByAttackDelegates = new List<OnHitByAttackDelegate>();
        public List<OnMovementCollisionDelegate> lxOnMovementCollisionDelegates = new List<OnMovementCollisionDelegate>();
        public DelegateEntity() : base()
        {
        }
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // A handler that adds or removes entries in this list while it runs changes the list
            // mid-enumeration, and List<T> then throws.
            foreach (OnAttackHitDelegate ohd2 in lxOnAttackHitDelegates)
            {
                // A null entry in the list throws here and skips the handlers after it.
                ohd2(xAtColData, xBaseStats);
            }
        }
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            foreach (OnHitByAttackDelegate ohd2 in lxOnHitByAttackDelegates)
            {
                ohd2(xAtColData, xAtPhase);
            }
        }
        public override void OnMovementCollision(CollisionData xCollisionData)
        {
            foreach (OnMovementCollisionDelegate ohd2 in lxOnMovementCollisionDelegates)
            {
                ohd2(xCollisionData);
            }
        }
    }
}
