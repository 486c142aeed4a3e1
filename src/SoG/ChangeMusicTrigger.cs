/*
 * Plays a song when the local player overlaps the hitbox; nothing here sets bHasTriggered, so
 * PlaySong is called on every overlapping frame.
 */
namespace SoG {
    public class ChangeMusicTrigger : PlayerViewGroundTrigger {
        private string sMusicToPlay;
        public ChangeMusicTrigger(string sSong, Collider colHitbox) : base(colHitbox, false) {
            sMusicToPlay = sSong;
            bRunOnClients = true;
            bLocalOnly = true;
        }

        public override void Update() {
            base.Update();
        }

        public override void OnTrigger() {
            Program.game.xSoundSystem.PlaySong(sMusicToPlay,true);
        }
    }
}
