using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SoG;

namespace Behaviours
{
    /// <summary>
    /// The rival's fight: walks toward the closest player until it is in reach, swipes at it there
    /// (16 to 19, up, right, down, left, the Marino attack phases) and, out of the dojo, sends his
    /// shadow dash at it now and then; keeps the list of its living shadow clones, dropping clones
    /// that have died. Picks (no file gives them): a reach of 40 (his swipe's box spans 11 to 45
    /// ahead, so a guard facing him meets it), 60 ticks between swipes, a shadow dash every 300
    /// ticks, out of his place, that spins 20 ticks in and dashes 30 later (the path shows 30
    /// before), 40 past the player's line.
    /// </summary>
    public class MarinoOneAI : EnemyBehaviour
    {
        public List<Enemy> lxLivingShadowClones = new List<Enemy>();
        /// <summary>
        /// In the dojo the rival spars with the player it was given and never looks for another;
        /// he only swipes there.
        /// </summary>
        public bool bDojoTrainingVersion;
        private int iNextHardUpdate;
        private int iNextSwipe;
        private int iNextDash = 300;
        private Vector2 v2MoveDir = Vector2.Zero;

        public MarinoOneAI(Enemy xEnemy)
        {
            xOwner = xEnemy;
        }

        public override void OnUpdate()
        {
            lxLivingShadowClones.RemoveAll(xClone => xClone.xBaseStats.iHP <= 0 || xClone.bToBeDestroyed);
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }
            iNextSwipe--;
            iNextDash--;
            if (xOwner.xRenderComponent.iActiveAnimation >= 16 && xOwner.xRenderComponent.iActiveAnimation <= 19)
            {
                return;
            }
            iNextHardUpdate--;
            if (iNextHardUpdate <= 0)
            {
                iNextHardUpdate = 30;
                float fDistance;
                if (bDojoTrainingVersion && xPlayerLockedOnto != null)
                {
                    fDistance = Vector2.Distance(xPlayerLockedOnto.xTransform.v2Pos, xOwner.xTransform.v2Pos);
                }
                else
                {
                    xPlayerLockedOnto = FindTarget(TargetSearchParameters.Closest, 1000f, out fDistance);
                }
                v2MoveDir = xPlayerLockedOnto == null || fDistance < 40f ? Vector2.Zero : (xPlayerLockedOnto.GetBelievedPosition() - xOwner.xTransform.v2Pos).SafeNormalized();
                xOwner.xRenderComponent.SwitchAnimation((ushort)(v2MoveDir == Vector2.Zero ? 0 : 4));
            }
            if (xPlayerLockedOnto != null && iNextSwipe <= 0 && Vector2.Distance(xPlayerLockedOnto.xTransform.v2Pos, xOwner.xTransform.v2Pos) < 40f)
            {
                iNextSwipe = 60;
                iNextHardUpdate = 0;
                Program.game._Enemy_EnterAttackAnimation(xOwner, (ushort)(16 + Utility.ConvertV2DirectionToClosestAnimationDirection(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos)));
                return;
            }
            if (xPlayerLockedOnto != null && iNextDash <= 0 && !bDojoTrainingVersion)
            {
                iNextDash = 300;
                Vector2 v2Origin = xOwner.xTransform.v2Pos;
                Vector2 v2Dir = Utility.AnimationDirectionToVector2(Utility.ConvertV2DirectionToClosestAnimationDirection(xPlayerLockedOnto.xTransform.v2Pos - v2Origin));
                _EnemySpells_MarinoShadowDash xDash = (_EnemySpells_MarinoShadowDash)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySkill_MarinoShadowDash, xOwner, v2Origin, false);
                xDash.v2Origin = v2Origin;
                xDash.v2Target = v2Origin + v2Dir * (Vector2.Dot(xPlayerLockedOnto.xTransform.v2Pos - v2Origin, v2Dir) + 40f);
                xDash.iSpinAt = 20;
                xDash.iDashAt = 50;
                xDash.iDamage = xOwner.xBaseStats.iATK;
                xDash.Setup();
            }
            if (v2MoveDir != Vector2.Zero)
            {
                xOwner.xTransform.v2Pos += v2MoveDir * xOwner.xBaseStats.fMovementSpeed;
            }
        }
    }
}
