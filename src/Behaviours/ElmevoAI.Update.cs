using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SoG;

namespace Behaviours
{
    public partial class ElmevoAI : EnemyBehaviour
    {
        /// <summary>
        /// Per-frame driver: attack-phase timers, the waiting states, running to the queued action,
        /// and (on the host) taking the next meta action from the queue whenever the boss idles.
        /// The queue is refilled with the actions of a group picked from the current phase's pool.
        /// </summary>
        public override void OnUpdate()
        {
            if (iRemoveAPIn > 0 && --iRemoveAPIn == 0)
            {
                xOwner.xAttackPhase.UnregisterCurrent();
            }
            if (iRegisterAPIn > 0 && --iRegisterAPIn == 0)
            {
                xOwner.xAttackPhase.RegisterCurrent();
            }
            if (!bActive || bGonnaDie || xVariables.ContainsKey("Phase3Done"))
            {
                return;
            }
            bool bHost = CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client;
            if (xPlayerLockedOnto == null)
            {
                if (!bHost)
                {
                    return;
                }
                UpdateTarget();
            }

            iCounter++;

            if (enCurrentAction == Action.Meta_Global_WaitUntil_SpawnedAddsAreDead && NumberOfAddsLeft == 0
                || enCurrentAction == Action.Meta_Global_WaitUntil_AllHandsAreIdling && AreAllHandsIdling())
            {
                enCurrentAction = Action.Chillin;
                iCounter = 0;
            }
            else if ((enCurrentAction == Action.Small_AttackA || enCurrentAction == Action.Small_AttackB || enCurrentAction == Action.Small_AttackC) && xOwner.xRenderComponent.GetCurrentAnimation().bAtEnd)
            {
                enCurrentAction = Action.Chillin;
                iCounter = 0;
            }
            else if (enCurrentAction == Action.Small_Run || enCurrentAction == Action.Small_RunFast)
            {
                UpdateRun();
                return;
            }

            if (enCurrentAction == Action.Chillin && iCounter >= 0 && bHost)
            {
                if (lenMetaActionQueue.Count == 0)
                {
                    FillMetaActionQueue();
                }
                if (lenMetaActionQueue.Count > 0)
                {
                    Action enNext = lenMetaActionQueue[0];
                    lenMetaActionQueue.RemoveAt(0);
                    enCurrentMetaAction = enNext;
                    EnterAction(enNext);
                }
            }
        }

        /// <summary>
        /// Takes the next action group (a fresh shuffle of the phase pool when none is queued) and
        /// queues its actions.
        /// </summary>
        private void FillMetaActionQueue()
        {
            if (lenActionGroupQueue.Count == 0)
            {
                List<ActionGroup> lenPool = iCurrentPhase == 1 ? lenPhase1ActionGroupPool : iCurrentPhase == 2 ? lenPhase2ActionGroupPool : lenPhase3ActionGroupPool;
                List<ActionGroup> lenLeft = new List<ActionGroup>(lenPool);
                while (lenLeft.Count > 0)
                {
                    int i = CAS.RandomInLogic.Next(lenLeft.Count);
                    lenActionGroupQueue.Add(lenLeft[i]);
                    lenLeft.RemoveAt(i);
                }
            }
            if (lenActionGroupQueue.Count > 0)
            {
                lenMetaActionQueue.AddRange(denlenActionGroupCodex[lenActionGroupQueue[0]]);
                lenActionGroupQueue.RemoveAt(0);
            }
        }

        /// <summary>
        /// Runs to v2RunTarget (the locked-on player when zero) and starts the queued action on
        /// arrival, when the forced timer runs out or inside fForceActionAtDistance.
        /// </summary>
        private void UpdateRun()
        {
            if (iForceActionIn > 0 && --iForceActionIn == 0)
            {
                EnterQueuedActionFromRun();
                return;
            }
            float fSpeed = enCurrentAction == Action.Small_RunFast ? 6f : 3f;
            float fStopAt = fSpeed;
            Vector2 v2Target = v2RunTarget;
            if (v2Target == Vector2.Zero)
            {
                v2Target = xPlayerLockedOnto.xTransform.v2Pos;
                fStopAt = 30f;
            }
            float fDistance = Vector2.Distance(v2Target, xOwner.xTransform.v2Pos);
            if (fDistance < fForceActionAtDistance || fDistance <= fStopAt)
            {
                if (v2RunTarget != Vector2.Zero)
                {
                    xOwner.xTransform.v2Pos = v2Target;
                }
                EnterQueuedActionFromRun();
                return;
            }
            v2RandMoveDir = Utility.Normalize(v2Target - xOwner.xTransform.v2Pos);
            xOwner.xTransform.v2Pos += v2RandMoveDir * fSpeed;
        }
    }
}
