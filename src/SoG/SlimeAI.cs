using Microsoft.Xna.Framework;
using SoG;

namespace Behaviours
{
    /// <summary>
    /// Hostile slime: every 56 frames picks the closest player within fFurthestAllowedDistance and
    /// hops toward it (animation 1), otherwise sits idle (animation 0).
    /// </summary>
    public class SlimeAI : EnemyBehaviour
    {
        public float fFurthestAllowedDistance = 130;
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
            if (iNextHardUpdate <= 0)
            {
                iNextHardUpdate = 56;
                float fDistance;
                xPlayerLockedOnto = FindTarget(TargetSearchParameters.Closest, fFurthestAllowedDistance, out fDistance);
                v2MoveDir = xPlayerLockedOnto == null ? Vector2.Zero : (xPlayerLockedOnto.GetBelievedPosition() - xOwner.xTransform.v2Pos).SafeNormalized();
                xOwner.xRenderComponent.SwitchAnimation((ushort)(v2MoveDir == Vector2.Zero ? 0 : 1), Animation.CancelOptions.RestartIfPlaying);
            }
            if (v2MoveDir != Vector2.Zero && xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
            {
                xOwner.xTransform.v2Pos += v2MoveDir * xOwner.xBaseStats.fMovementSpeed;
            }
        }
    }
}
