/*
 * Raises a game flag when the hitbox meets a tracked collider or player. Detection comes from
 * GroundTrigger; only the trigger action is replaced. On clients the flag can be forwarded to the
 * server or ignored; otherwise the local handler runs.
 */
using System.Collections.Generic;

namespace SoG {
    public class GroundFlagTrigger : GroundTrigger {
        public FlagCodex.FlagID enFlagToTrigger;

        public byte byFlagSubTrigger;

        public bool bForwardFlagAsClient;

        public bool bDisregardFlagOnClients;

        public GroundFlagTrigger(FlagCodex.FlagID p_enFlagToTrigger, byte p_byFlagSubTrigger, Collider p_colHitbox, List<Collider> p_lcolCollidersToCheckAgainst = null, bool p_bBroadcast = false)
            : base(p_colHitbox, p_lcolCollidersToCheckAgainst, p_bBroadcast) {
            this.enFlagToTrigger = p_enFlagToTrigger;
            this.byFlagSubTrigger = p_byFlagSubTrigger;
        }

        /// <summary>
        /// This overload leaves byFlagSubTrigger at 0.
        /// </summary>
        public GroundFlagTrigger(FlagCodex.FlagID p_enFlagToTrigger, Collider p_colHitbox, List<Collider> p_lcolCollidersToCheckAgainst = null, bool p_bBroadcast = false)
            : base(p_colHitbox, p_lcolCollidersToCheckAgainst, p_bBroadcast) {
            this.enFlagToTrigger = p_enFlagToTrigger;
        }

        public override void OnTrigger() {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client) {
                // Forwarding disables the trigger at once, without waiting for the server.
                if (this.bForwardFlagAsClient) {
                    this.bHasTriggered = true;
                    SoG.Program.game._Trigger_SendFlagToServer(this.enFlagToTrigger, this.byFlagSubTrigger);
                    return;
                }
                if (this.bDisregardFlagOnClients) {
                    return;
                }
            }
            if (Program.GetTheGame()._Trigger_HandleTriggerEvent(this.enFlagToTrigger, this.byFlagSubTrigger)) {
                // With bDisableOnTrigger false the trigger stays live and can fire again; a
                // refused event also leaves it live.
                this.bHasTriggered = this.bDisableOnTrigger;
            }
        }
    }
}
