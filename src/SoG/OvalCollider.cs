/*
 * Defines an oval collider on top of SphereCollider, adding a per-axis warp vector and setting
 * radius, mount, local transform, weight and owner again after the base constructor has run. An
 * owner passes its attack phase and base stats on the same way as for boxes.
 */
#region Using Statements
using Microsoft.Xna.Framework;
#endregion

namespace SoG
{
    public class OvalCollider : SphereCollider
    {
        /// <summary>
        /// The default Y scale of 0.5625 is 9/16; X stays at 1.
        /// </summary>
        public Vector2 v2Warp = new Vector2(1.0f, 0.5625f); //16:9 default (reciprocal).

        public OvalCollider(float p_fRadius,
            Vector2 p_v2LocalPosition,
            TransformComponent p_xMount, float p_fWeight,
            IEntity p_xOwner)
            : base(p_fRadius, p_v2LocalPosition, p_xMount, p_fWeight, p_xOwner)
        {
            enColliderType = Collider.ColliderType.Oval;

            this.fRadius = p_fRadius;
            // Unlike BoxCollider, the mount is stored and followed even when p_xMount is null.
            this.xMountTransform = p_xMount;
            this.bFollowMount = true;
            this.xLocalTransform = new TransformComponent(p_v2LocalPosition);
            this.fWeight = p_fWeight;
            this.xOwnerObject = p_xOwner;
            // NPC owners are cast to Enemy, and DynamicEnvironment owners supply base stats only.
            if (p_xOwner != null)
            {
                if (p_xOwner.enEntityType == IEntity.EntityType.Player)
                {
                    PlayerEntity xLink = (PlayerEntity)p_xOwner;
                    this.xAttackPhase = xLink.xAttackPhase;
                    this.xBaseStats = xLink.xBaseStats;
                }
                else if (p_xOwner.enEntityType == IEntity.EntityType.Enemy)
                {
                    Enemy xEnemy = (Enemy)p_xOwner;
                    this.xAttackPhase = xEnemy.xAttackPhase;
                    this.xBaseStats = xEnemy.xBaseStats;
                }
                else if (p_xOwner.enEntityType == IEntity.EntityType.NPC)
                {
                    Enemy xEnemy = (Enemy)p_xOwner;
                    this.xAttackPhase = xEnemy.xAttackPhase;
                    this.xBaseStats = xEnemy.xBaseStats;
                }
                else if (p_xOwner.enEntityType == IEntity.EntityType.DynamicEnvironment)
                {
                    DynamicEnvironment xDynEnviron = (DynamicEnvironment)p_xOwner;
                    this.xBaseStats = xDynEnviron.xBaseStats;
                }
            }
        }
    }
}
