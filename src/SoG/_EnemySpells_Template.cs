/*
 * Skeleton for an enemy spell. Init is empty and Update stops once destruction is flagged.
 * UpdatePosition pushes the transform only on clients, a hit on anything with stats sets
 * bDidHitMonster, and OnDestroy defers to the base class.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class _EnemySpells_Template : ISpellInstance
    {
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
        }

        public override void ClientUpdate()
        {
            Update();
        }
        public override void Update()
        {
            if (bToBeDestroyed)
                return;
        }

        public override void UpdatePosition()
        {
            // Non-client roles return here, so only clients apply the push.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                return;

            xTransform.DoPush(1f);
        }
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xBaseStats != null)
                bDidHitMonster = true;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
