using Microsoft.Xna.Framework;
using SoG;

namespace Behaviours
{
    /// <summary>
    /// Hostile slime: every 56 frames picks the closest player within fFurthestAllowedDistance and
    /// hops toward it (animation 1), otherwise sits idle (animation 0); a target within
    /// fAttackDistance is struck at (animations 4 to 7, up, right, down, left) once the slime stands
    /// less than 4 off one of its straight lines, and until then the slime hops sideways onto the
    /// closest of them, as the ally slime does. 4 is a pick: a strike's small circle meets the
    /// player's hitbox only that near the line (at 8, the ally's, it strikes past the player).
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
            fFurthestAllowedDistance = System.Math.Max(fFurthestAllowedDistance, 500);
        }

        public override void OnUpdate()
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }
            iNextHardUpdate--;
            // A baited slime skips its AI: it hops to 30 beside the player and starts the catch's
            // mini-game within 5, as the first commit's other lured enemies do (OrangeSlime_OLD_AI).
            if (xCatchMode != null)
            {
                if (xCatchMode.enPhase == CatchMode.Phase.WaitingForBaitedEnemy)
                {
                    Vector2 v2Player = xCatchMode.xView.xEntity.xTransform.v2Pos;
                    Vector2 v2Target = v2Player + new Vector2(v2Player.X >= xOwner.xTransform.v2Pos.X ? -30 : 30, 0);
                    float fDist = Vector2.Distance(v2Target, xOwner.xTransform.v2Pos);
                    if (fDist < 5)
                    {
                        xCatchMode.EnterMiniGame();
                        xOwner.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.UseAnimationDefault);
                    }
                    else
                    {
                        // Within 18 the step shrinks with the distance, so it does not hop past the mark.
                        xOwner.xTransform.v2Pos += (v2Target - xOwner.xTransform.v2Pos).SafeNormalized() * xOwner.xBaseStats.fMovementSpeed * System.Math.Min(1f, fDist / 18);
                        xOwner.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                }
                v2MoveDir = Vector2.Zero;
                return;
            }
            bool bInReach = xPlayerLockedOnto != null && Vector2.Distance(xPlayerLockedOnto.xTransform.v2Pos, xOwner.xTransform.v2Pos) <= fAttackDistance;
            if ((iNextHardUpdate <= 0 || bInReach) && xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
            {
                iNextHardUpdate = 56;
                float fDistance;
                xPlayerLockedOnto = FindTarget(TargetSearchParameters.Closest, fFurthestAllowedDistance, out fDistance);
                v2MoveDir = xPlayerLockedOnto == null ? Vector2.Zero : (xPlayerLockedOnto.GetBelievedPosition() - xOwner.xTransform.v2Pos).SafeNormalized();
                float fOffLine = 0f;
                Vector2 v2ToLine = xPlayerLockedOnto == null ? Vector2.Zero : Utility.FindClosestStraightLine(xOwner.xTransform.v2Pos, xPlayerLockedOnto.xTransform.v2Pos, out fOffLine);
                if (xPlayerLockedOnto != null && fDistance <= fAttackDistance && fOffLine < 4)
                {
                    Program.game._Enemy_EnterAttackAnimation(xOwner, (ushort)(4 + Utility.ConvertV2DirectionToClosestAnimationDirection(v2MoveDir)));
                    v2MoveDir = Vector2.Zero;
                }
                else if (xPlayerLockedOnto != null && fDistance <= fAttackDistance)
                {
                    v2MoveDir = v2ToLine.SafeNormalized();
                    xOwner.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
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
