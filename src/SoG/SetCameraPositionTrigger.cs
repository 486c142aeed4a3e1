/*
 * When the local player enters, points the camera at a fixed position or releases it, then sets
 * the camera's bBeABanana flag and its edge mode.
 */
using Microsoft.Xna.Framework;

namespace SoG {
    public class SetCameraPositionTrigger : PlayerViewGroundTrigger {
        public Vector2 v2NewCameraPos;

        public bool bInstantMove;

        public int iEdgeMode;

        public float fMoveSpeed;

        /// <summary>
        /// Defaults are a move speed of 3 and edge mode 0, which disables edge mode.
        /// </summary>
        public SetCameraPositionTrigger(Vector2 v2NewCameraPos, bool bInstantMove, Collider colHitbox, int iEdgeMode = 0, float fMoveSpeed = 3f)
            : base(colHitbox, false) {
            this.v2NewCameraPos = v2NewCameraPos;
            this.bInstantMove = bInstantMove;
            this.iEdgeMode = iEdgeMode;
            this.bRunOnClients = true;
            this.bLocalOnly = true;
            this.fMoveSpeed = fMoveSpeed;
        }

        public override void OnTrigger() {
            // A zero position ends the viewport override instead of moving the camera to the
            // origin.
            if (this.v2NewCameraPos != Vector2.Zero) {
                Program.GetTheGame().xCamera.OverrideViewPort(this.v2NewCameraPos, this.fMoveSpeed);
            } else {
                Program.GetTheGame().xCamera.EndViewportOverride();
            }
            Program.GetTheGame().xCamera.bBeABanana = !this.bInstantMove;
            // Zero or a negative iEdgeMode turns edge mode off.
            if (this.iEdgeMode > 0) {
                SoG.Program.game.xCamera.SetEdgeMode(this.iEdgeMode);
                return;
            }
            SoG.Program.game.xCamera.DisableEdgeMode();
        }
    }
}
