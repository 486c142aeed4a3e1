using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    /// <summary>
    /// A switch that fires a trigger event once it has been hit enough times.
    /// </summary>
    public class ToggleSwitch : CrateArchetype
    {
        public FlagCodex.FlagID enFlag;
        bool bTriggered;
        public bool bBasicAttacksOnly;
        public float fGatherFriends;
        public bool bServerOnly;

        /// <summary>
        /// Constructs a switch object.
        /// </summary>
        /// <param name="p_iTimesToHitBeforeDestroy">Number of hits before the trigger fires.</param>
        public ToggleSwitch(int p_iTimesToHitBeforeDestroy) : base(p_iTimesToHitBeforeDestroy) //fRotationRate
        {
        }



        /// <summary>
        /// Resets the trigger and the hit count
        /// </summary>
        public void Reset()
        {
            bTriggered = false;
            iTimesHit = 0;
        }

        /// <summary>
        /// Called when an attack collider owned by a player hits this entity
        /// </summary>
        /// <param name="xAtColData">The collision data object of the colliding attack of the owner</param>
        /// <param name="xAtPhase">The attack parent instance for more in-depth data on the attacker.</param>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            // With bBasicAttacksOnly set, only the "1HBasic" and "2HBasic" handles count.
            if (bBasicAttacksOnly && !(xAtPhase.xStats.sAttackHandle == "2HBasic" || xAtPhase.xStats.sAttackHandle == "1HBasic"))
            { return; }

            // When set, every player must stand within this distance or the hit is ignored
            // entirely.
            if (fGatherFriends > 0)
            {
                foreach (PlayerView xView in Program.game.dixPlayers.Values)
                {
                    if (Vector2.Distance(xView.xEntity.xTransform.v2Pos, xTransform.v2Pos) > fGatherFriends)
                    {
                        return;
                    }
                }
            }

            // Counts hits itself instead of calling the base handler.
            iTimesHit++;
            // The trigger fires once; further hits do nothing until Reset.
            if (!bTriggered && iTimesHit >= iTimesToHitBeforeDestroy)
            {
                bTriggered = true;
                // A server-only switch fires its event on the server or in single player, never on
                // a client.
                if (!bServerOnly || CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    Program.GetTheGame()._Trigger_HandleTriggerEvent(enFlag);
                }
            }
        }
    }
}
