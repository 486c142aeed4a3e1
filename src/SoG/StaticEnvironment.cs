/*
 * Entity data holding an enemy type, a ready collision component and an unset render component.
 */
using Microsoft.Xna.Framework;

namespace SoG
{
    public class StaticEnvironment : IEntity
    {
        public EnemyCodex.EnemyTypes enType;
        public CollisionComponent xCollisionComponent = new CollisionComponent();
        public StaticRenderComponent xRenderComponent=null;
    }
}
