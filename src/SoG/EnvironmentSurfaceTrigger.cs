/*
 * Sets each player's current surface type when that player's position lies inside any of the given
 * colliders.
 */
namespace SoG {
    public class EnvironmentSurfaceTrigger : ITrigger {
        public PlayerEntity.EnvironmentSurface enSurfaceType;

        private Collider[] Colliders;

        /// <summary>
        /// A radius-1 probe reused for every player by remounting it on that player's transform
        /// before each test.
        /// </summary>
        private SphereCollider colPoint = new SphereCollider(1f, Microsoft.Xna.Framework.Vector2.Zero, 0f, new EntityShell(Microsoft.Xna.Framework.Vector2.Zero));

        public EnvironmentSurfaceTrigger(PlayerEntity.EnvironmentSurface enSurfaceType, params Collider[] Colliders) {
            this.Colliders = Colliders;
            this.enSurfaceType = enSurfaceType;
            this.bRunOnClients = true;
            this.bBroadcastTrigger = false;
        }

        public override void Update() {
            foreach (SoG.PlayerView current in SoG.Program.GetTheGame().dixPlayers.Values) {
                this.colPoint.xMountTransform = current.xEntity.xTransform;
                for (int i = 0; i < this.Colliders.Length; i++) {
                    if (SoG.Program.GetTheGame().xCollisionMaster.TryCollision(this.Colliders[i], this.colPoint)) {
                        // The first matching collider wins; a player outside every collider keeps
                        // whatever surface it had, because nothing here resets it.
                        current.xEntity.enCurrentSurface = this.enSurfaceType;
                        break;
                    }
                }
            }
        }

        public override void OnTrigger() {
        }
    }
}
