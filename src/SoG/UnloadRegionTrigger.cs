/*
 * Unloads a world region's content when the local player enters the hitbox.
 */
using System.Collections.Generic;

namespace SoG {
    public class UnloadRegionTrigger : GroundTrigger {
        public Level.WorldRegion enRegion;

        public bool bTriggered;

        /// <summary>
        /// The local player's movement collider is captured at construction as the only collider
        /// checked.
        /// </summary>
        public UnloadRegionTrigger(Level.WorldRegion enRegion, Collider p_colHitbox)
            : base(p_colHitbox, new List<Collider>
                        {
                            CAS.LocalPlayer.xEntity.xCollisionComponent.xMovementCollider
                        }
                   , false) {
            this.enRegion = enRegion;
        }

        public override void OnTrigger() {
            if (this.bTriggered) {
                return;
            }
            // Set before the lookup, so a region missing from the content table still counts as
            // done.
            this.bTriggered = true;
            if (SoG.Program.game.xLevelMaster.denxRegionContent.ContainsKey(this.enRegion)) {
                SoG.Program.game.xLevelMaster.denxRegionContent[this.enRegion].Unload();
            }
        }
    }
}
