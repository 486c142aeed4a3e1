using Microsoft.Xna.Framework;
using SoG;

namespace Behaviours
{
    /// <summary>
    /// Hostile slime: every 56 frames picks the closest player within fFurthestAllowedDistance and
    /// hops toward it (animation 1), otherwise sits idle (animation 0); a target within
    /// fAttackDistance is struck at (animations 4 to 7, up, right, down, left), as the ally slime does.
    /// </summary>
    public class SlimeAI : EnemyBehaviour
    {
        public float fFurthestAllowedDistance = 130;
        private float fAttackDistance = 30;
        private int iNextHardUpdate;
        private Vector2 v2MoveDir = Vector2.Zero;

        public SlimeAI(Enemy xEnemy)
        {
            xOwner = xEnemy;
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                fFurthestAllowedDistance = 600;
            }
        }

        public override void MakeAgressive()
        {
            fFurthestAllowedDistance = 1000;
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);
            fFurthestAllowedDistance = 500;
        }

        public override void OnUpdate()
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }
            iNextHardUpdate--;
            bool bInReach = xPlayerLockedOnto != null && Vector2.Distance(xPlayerLockedOnto.xTransform.v2Pos, xOwner.xTransform.v2Pos) <= fAttackDistance;
            if ((iNextHardUpdate <= 0 || bInReach) && xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
            {
                iNextHardUpdate = 56;
                float fDistance;
                xPlayerLockedOnto = FindTarget(TargetSearchParameters.Closest, fFurthestAllowedDistance, out fDistance);
                v2MoveDir = xPlayerLockedOnto == null ? Vector2.Zero : (xPlayerLockedOnto.GetBelievedPosition() - xOwner.xTransform.v2Pos).SafeNormalized();
                if (xPlayerLockedOnto != null && fDistance <= fAttackDistance)
                {
                    Program.game._Enemy_EnterAttackAnimation(xOwner, (ushort)(4 + Utility.ConvertV2DirectionToClosestAnimationDirection(v2MoveDir)));
                    v2MoveDir = Vector2.Zero;
                }
                else
                {
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(v2MoveDir == Vector2.Zero ? 0 : 1), Animation.CancelOptions.RestartIfPlaying);
                }
            }
            if (v2MoveDir != Vector2.Zero && xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
            {
                xOwner.xTransform.v2Pos += v2MoveDir * xOwner.xBaseStats.fMovementSpeed;
            }
        }
    }
}
