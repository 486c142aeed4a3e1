/*
 * Preloads a zone's assets, and a music bank if one is named, when the local player walks into the
 * hitbox.
 */
using System.Collections.Generic;

namespace SoG {
    public class PreLoadZoneTrigger : GroundTrigger {
        public Level.ZoneEnum enZone;

        public Level.WorldRegion enRegion;

        public string sMusic;

        public bool bTriggered;

        /// <summary>
        /// The local player's movement collider is captured once at construction and is the only
        /// collider checked.
        /// </summary>
        public PreLoadZoneTrigger(Level.ZoneEnum enZone, Level.WorldRegion enRegion, string sMusic, Collider p_colHitbox)
            : base(p_colHitbox, new List<Collider>
                        {
                            CAS.LocalPlayer.xEntity.xCollisionComponent.xMovementCollider
                        }
                   , false) {
            this.enZone = enZone;
            this.enRegion = enRegion;
            this.sMusic = sMusic;
        }

        public override void OnTrigger() {
            // bTriggered limits this to one load, because bHasTriggered stays false and OnTrigger
            // is reached on every overlapping frame.
            if (this.bTriggered) {
                return;
            }
            this.bTriggered = true;
            if (this.sMusic != "") {
                SoG.Program.game.xSoundSystem.LoadStandbyBank(this.sMusic);
            }
            Program.game._LevelLoading_PrePreLoadAssets(this.enZone, this.enRegion);
        }
    }
}
