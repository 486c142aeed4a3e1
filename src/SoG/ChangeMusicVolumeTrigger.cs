/*
 * Fades the music to one volume while the local player stands in a hitbox and to another after
 * they leave. Update keeps the inside or outside state in bTriggered and calls the sound system
 * only on the frame that state flips, so each crossing requests one fade. OnTrigger does nothing.
 */
namespace SoG {
    public class ChangeMusicVolumeTrigger : ITrigger {
        private float fVolumeInside;

        private float fVolumeOutside;

        private float fFadeSpeed;

        private Collider colHitbox;

        /// <summary>
        /// Starts false, so a player who begins outside causes no call until they first enter.
        /// </summary>
        private bool bTriggered;

        public ChangeMusicVolumeTrigger(float fVolumeInside, float fVolumeOutside, float fFadeSpeed, Collider colHitbox) {
            this.fVolumeInside = fVolumeInside;
            this.fVolumeOutside = fVolumeOutside;
            this.fFadeSpeed = fFadeSpeed;
            this.colHitbox = colHitbox;
            this.bRunOnClients = true;
        }

        public override void Update() {
            if (Program.GetTheGame().xCollisionMaster.TryCollision(this.colHitbox, SoG.Program.game.xLocalPlayer.xEntity.xCollisionComponent.xMovementCollider)) {
                if (!this.bTriggered) {
                    this.bTriggered = true;
                    SoG.Program.game.xSoundSystem.AdjustMusicToSpecificVolumeMod(this.fVolumeInside, this.fFadeSpeed);
                    return;
                }
            } else if (this.bTriggered) {
                this.bTriggered = false;
                SoG.Program.game.xSoundSystem.AdjustMusicToSpecificVolumeMod(this.fVolumeOutside, this.fFadeSpeed);
            }
        }

        public override void OnTrigger() {
        }
    }
}
