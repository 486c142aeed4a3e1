/*
 * Carries one collision as seen from one side: the other entity, the collider on this side, the
 * other side's collider and, optionally, the collision normal.
 */
using Microsoft.Xna.Framework;

namespace SoG
{
    public class CollisionData
    {
        public IEntity xOtherEntity;
        public Collider colYourCollider;
        public Collider colOtherCollider;
        public Vector2 v2CollisionNormal;

        /// <summary>
        /// Leaves v2CollisionNormal at Vector2.Zero.
        /// </summary>
        public CollisionData(IEntity xOtherEntity, Collider colYourCollider, Collider colOtherCollider)
        {
            this.xOtherEntity = xOtherEntity;
            this.colYourCollider = colYourCollider;
            this.colOtherCollider = colOtherCollider;
        }
        public CollisionData(IEntity xOtherEntity, Collider colYourCollider, Collider colOtherCollider, Vector2 v2CollisionNormal)
        {
            this.xOtherEntity = xOtherEntity;
            this.colYourCollider = colYourCollider;
            this.colOtherCollider = colOtherCollider;
            this.v2CollisionNormal = v2CollisionNormal;
        }
    }
}
