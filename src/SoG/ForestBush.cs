/*
 * Bush object whose hit handling passes straight through to DynamicEnvironment's own.
 */
using Microsoft.Xna.Framework;

namespace SoG
{ 
    public class ForestBush : DynamicEnvironment
    {
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);
        }
    }
}
