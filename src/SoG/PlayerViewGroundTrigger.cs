/*
 * Calls OnTrigger for players whose movement collider overlaps the hitbox, storing that player in
 * xTriggerView first so the subclass knows who caused it. In local-only mode only the local player
 * is tested. Otherwise every player is tested, and OnTrigger can run once per overlapping player
 * in the same frame. This class never sets bHasTriggered, so the trigger repeats every frame while
 * overlapped.
 */
using Microsoft.Xna.Framework;

namespace SoG {
    public class PlayerViewGroundTrigger : ITrigger {
        public Collider colHitbox;

        public bool bHasTriggered;

        public bool bLocalOnly;

        public bool bDisableOnTrigger = true;

        public bool bAllowPhaseShift;

        protected PlayerView xTriggerView;

        public PlayerViewGroundTrigger(Collider p_colHitbox, bool p_bBroadcast) {
            this.colHitbox = p_colHitbox;
            this.bBroadcastTrigger = p_bBroadcast;
        }

        public override void Update() {
            if (this.bHasTriggered) {
                return;
            }
            if (!this.bLocalOnly) {
                foreach (PlayerView current in Program.GetTheGame().dixPlayers.Values) {
                    if (!current.xEntity.bInTeleportMode && Program.GetTheGame().xCollisionMaster.TryCollision(this.colHitbox, current.xEntity.xCollisionComponent.xMovementCollider)) {
                        this.xTriggerView = current;
                        this.OnTrigger();
                    }
                }
                return;
            }
            // bAllowPhaseShift lifts the teleport-mode skip only here; the all-players path always
            // skips teleporting players.
            if (Program.game.xLocalPlayer.xEntity.bInTeleportMode && !this.bAllowPhaseShift) {
                return;
            }
            if (!Program.GetTheGame().xCollisionMaster.TryCollision(
                this.colHitbox,
                Program.game.xLocalPlayer.xEntity.xCollisionComponent.xMovementCollider)) {
                    return;
            }
            this.xTriggerView = Program.game.xLocalPlayer;
            this.OnTrigger();
        }

        public override void OnTrigger() {
        }
    }
}
