/*
 * Turns the entity callbacks for landing an attack, being hit and movement collision into public
 * lists of delegates. Code elsewhere attaches behaviour by adding entries. Each override then
 * calls every entry in list order with the same arguments, and an empty list makes the callback do
 * nothing.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SoG
{
	public class DeligateEntity : IEntity
	{
		public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
		{
			// The list is enumerated directly, so a delegate that adds to or removes from this
			// same list while it runs makes List<T> throw on the next step; the same holds for the
			// other two loops.
			foreach (DeligateEntity.OnAttackHitDelegate xDeligate in this.lxOnAttackHitDelegates)
			{
				xDeligate(xAtColData, xBaseStats);
			}
		}

		public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
		{
			foreach (DeligateEntity.OnHitByAttackDelegate xDeligate in this.lxOnHitByAttackDelegates)
			{
				xDeligate(xAtColData, xAtPhase);
			}
		}

		public override void OnMovementCollision(CollisionData xCollisionData)
		{
			foreach (DeligateEntity.OnMovementCollisionDelegate xDeligate in this.lxOnMovementCollisionDelegates)
			{
				xDeligate(xCollisionData);
			}
		}

		public CollisionComponent xCollisionComponent = new CollisionComponent();

		public List<DeligateEntity.OnAttackHitDelegate> lxOnAttackHitDelegates = new List<DeligateEntity.OnAttackHitDelegate>();

		public List<DeligateEntity.OnHitByAttackDelegate> lxOnHitByAttackDelegates = new List<DeligateEntity.OnHitByAttackDelegate>();

		public List<DeligateEntity.OnMovementCollisionDelegate> lxOnMovementCollisionDelegates = new List<DeligateEntity.OnMovementCollisionDelegate>();

		public delegate void OnAttackHitDelegate(AttackCollisionData xAtColData, BaseStats xBaseStats);

		public delegate void OnHitByAttackDelegate(AttackCollisionData xAtColData, AttackPhase xAtPhase);

		public delegate void OnMovementCollisionDelegate(CollisionData xCollisionData);
	}
}
