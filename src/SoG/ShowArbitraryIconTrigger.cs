/*
 * Shows an animated icon at a fixed position while the local player is in the hitbox, fading it in
 * and out. OnTrigger resets iNoTrigger and starts the animation. Update raises alpha while
 * iNoTrigger is below 5 and lowers it afterwards. An optional super-trigger collider forces the
 * icon on for 120 frames after entry and rearms once the player is over 800 units from the icon.
 */
using Microsoft.Xna.Framework;

namespace SoG {
    public class ShowArbitraryIconTrigger : PlayerViewGroundTrigger {
        public Vector2 v2Position;
        private int iSuperTriggerCounter;
        private bool bSuperTriggerActivated;
        public Collider colSuperTriggerCollider;

        private SortedAnimated xTheIcon;
        /// <summary>
        /// Frames since the last OnTrigger; starting at 100 puts the icon in the fade-out branch.
        /// </summary>
        private int iNoTrigger = 100;

        public ShowArbitraryIconTrigger(Vector2 v2Position, Collider colHitbox, SortedAnimated.SortedAnimatedEffects enType)
            : base(colHitbox, false) {
            this.v2Position = v2Position;
            this.bRunOnClients = true;
            this.bLocalOnly = true;
            this.xTheIcon = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Position, enType, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
        }

        public void AddSuperTriggerCollider(Collider col) {
            this.colSuperTriggerCollider = col;
            // Copies the hitbox's layer bits so both colliders test against the same layers.
            this.colSuperTriggerCollider.ibitLayers = this.colHitbox.ibitLayers;
        }

        /// <summary>
        /// Hides the icon at once; the next overlap triggers it again.
        /// </summary>
        public void Cancel() {
            this.iNoTrigger = 100;
            this.xTheIcon.xRenderComponent.fAlpha = 0f;
        }

        public override void Update() {
            base.Update();
            if (this.colSuperTriggerCollider != null) {
                if (!this.bSuperTriggerActivated) {
                    if (!Program.game.xLocalPlayer.xEntity.bInTeleportMode||this.bAllowPhaseShift) {
                        if (Program.GetTheGame().xCollisionMaster.TryCollision(this.colSuperTriggerCollider, Program.game.xLocalPlayer.xEntity.xCollisionComponent.xMovementCollider)) {
                            this.xTriggerView = Program.game.xLocalPlayer;
                            // OnTrigger is then called every frame for 120 frames, which keeps the
                            // icon faded in.
                            this.iSuperTriggerCounter = 120;
                            this.bSuperTriggerActivated = true;
                        }
                    }
                }
                if (this.iSuperTriggerCounter > 0) {
                    this.OnTrigger();
                    this.iSuperTriggerCounter--;
                }
                if (this.bSuperTriggerActivated && Vector2.Distance(this.xTheIcon.xTransform.v2Pos, CAS.LocalPlayer.xEntity.xTransform.v2Pos) > 800f) {
                    this.bSuperTriggerActivated = false;
                }
            }
            // Zeroes alpha before the fade step, so a recently triggered icon still gains 0.04 in
            // this frame.
            if (Program.game.xCutsceneMaster.bInCutscene) {
                this.xTheIcon.xRenderComponent.fAlpha = 0f;
            }
            if (this.iNoTrigger < 5) {
                this.iNoTrigger++;
                if (this.xTheIcon.xRenderComponent.fAlpha < 1f) {
                    // Fade-in adds 0.04 per frame while iNoTrigger counts from 0 up to 5.
                    this.xTheIcon.xRenderComponent.fAlpha += 0.04f;
                    if (this.xTheIcon.xRenderComponent.fAlpha > 1f) {
                        this.xTheIcon.xRenderComponent.fAlpha = 1f;
                        return;
                    }
                }
            } else if (this.xTheIcon.xRenderComponent.fAlpha > 0f) {
                // Fade-out at 0.02 per frame takes 50 frames from full alpha. At zero the
                // animation returns to index 0, so the next OnTrigger restarts it.
                this.xTheIcon.xRenderComponent.fAlpha -= 0.02f;
                if (this.xTheIcon.xRenderComponent.fAlpha <= 0f) {
                    this.xTheIcon.xRenderComponent.fAlpha = 0f;
                    this.xTheIcon.xRenderComponent.AsAnimated().SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
                }
            }
        }

        public override void OnTrigger() {
            this.iNoTrigger = 0;
            // Only an icon back on animation 0 snaps to full alpha; one still on animation 1 keeps
            // its alpha and fades in from there.
            if (this.xTheIcon.xRenderComponent.AsAnimated().iActiveAnimation == 0) {
                this.xTheIcon.xRenderComponent.fAlpha = 1f;
                this.xTheIcon.xRenderComponent.AsAnimated().SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
            }
        }
    }
}
