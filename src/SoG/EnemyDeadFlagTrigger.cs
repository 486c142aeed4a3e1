/*
 * Raises a flag once every listed enemy has zero or less HP. Update scans the list each frame and
 * stops at the first living enemy. OnTrigger latches bHasTriggered only when the game accepts the
 * flag event, so a refused event is retried on later frames.
 */
using System.Collections.Generic;

namespace SoG {
    public class EnemyDeadFlagTrigger : ITrigger {
        public List<Enemy> lxEnemiesToCheck;

        public bool bHasTriggered;

        public FlagCodex.FlagID enFlagToTrigger;

        public byte byFlagSubTrigger;

        public EnemyDeadFlagTrigger(bool p_bBroadcast, FlagCodex.FlagID p_enFlagToTrigger, byte p_byFlagSubTrigger, params Enemy[] axEnemiesToCheck) {
            this.byFlagSubTrigger = p_byFlagSubTrigger;
            this.enFlagToTrigger = p_enFlagToTrigger;
            this.lxEnemiesToCheck = new List<Enemy>();
            for (int i = 0; i < axEnemiesToCheck.Length; i++) {
                this.lxEnemiesToCheck.Add(axEnemiesToCheck[i]);
            }
            this.bBroadcastTrigger = p_bBroadcast;
        }

        public override void Update() {
            if (this.bHasTriggered) {
                return;
            }
            // With an empty enemy list the loop never returns, so the flag fires on the first
            // Update.
            for (int i = 0; i < this.lxEnemiesToCheck.Count; i++) {
                if (this.lxEnemiesToCheck[i].xBaseStats.iHP > 0) {
                    return;
                }
            }
            this.OnTrigger();
        }

        public override void OnTrigger() {
            if (Program.GetTheGame()._Trigger_HandleTriggerEvent(this.enFlagToTrigger, this.byFlagSubTrigger)) {
                this.bHasTriggered = true;
            }
        }
    }
}
