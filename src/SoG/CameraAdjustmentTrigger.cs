/*
 * Shifts the camera by a fixed offset while the local player overlaps a hitbox. The inherited
 * local-only overlap check calls OnTrigger, which passes the offset and the speed cap to the
 * camera.
 */
using Microsoft.Xna.Framework;
namespace SoG {
    public class CameraAdjustmentTrigger : PlayerViewGroundTrigger {
        public Vector2 v2Adjustment;

        public float fMaxSpeed = 2f;

        public CameraAdjustmentTrigger(Vector2 v2Adjustment, Collider colHitbox)
            : base(colHitbox, false) {
            this.v2Adjustment = v2Adjustment;
            // Runs on every machine but reacts only to that machine's own player, so each player's
            // camera is adjusted separately.
            this.bRunOnClients = true;
            this.bLocalOnly = true;
        }

        public CameraAdjustmentTrigger(Vector2 v2Adjustment, Collider colHitbox, float fMaxSpeed)
            : base(colHitbox, false) {
            this.fMaxSpeed = fMaxSpeed;
            this.v2Adjustment = v2Adjustment;
            this.bRunOnClients = true;
            this.bLocalOnly = true;
        }

        public override void OnTrigger() {
            Program.GetTheGame().xCamera.SetAdjustment(this.v2Adjustment, false, this.fMaxSpeed);
        }
    }
}
