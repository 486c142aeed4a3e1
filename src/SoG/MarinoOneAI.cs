using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SoG;

namespace Behaviours
{
    /// <summary>
    /// The rival's fight: walks toward the closest player and keeps the list of its living shadow
    /// clones, dropping clones that have died.
    /// </summary>
    public class MarinoOneAI : EnemyBehaviour
    {
        public List<Enemy> lxLivingShadowClones = new List<Enemy>();
        /// <summary>
        /// In the dojo the rival spars with the player it was given and never looks for another.
        /// </summary>
        public bool bDojoTrainingVersion;
        private int iNextHardUpdate;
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
                v2MoveDir = xPlayerLockedOnto == null || fDistance < 20f ? Vector2.Zero : (xPlayerLockedOnto.GetBelievedPosition() - xOwner.xTransform.v2Pos).SafeNormalized();
                xOwner.xRenderComponent.SwitchAnimation((ushort)(v2MoveDir == Vector2.Zero ? 0 : 4));
            }
            if (v2MoveDir != Vector2.Zero)
            {
                xOwner.xTransform.v2Pos += v2MoveDir * xOwner.xBaseStats.fMovementSpeed;
            }
        }
    }
}
