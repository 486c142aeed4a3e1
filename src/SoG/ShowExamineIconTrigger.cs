/*
 * Shows the same fading examine icon, without a super-trigger. The icon can also be mounted on a
 * moving transform, moved to sorted rendering, or held at its alpha with iDontFade.
 */
using Microsoft.Xna.Framework;

namespace SoG {
    public class ShowExamineIconTrigger : PlayerViewGroundTrigger {
        public Vector2 v2Position;

        public TransformComponent xMount;

        /// <summary>
        /// While positive, Update counts it down and skips all fading, so alpha is frozen; the
        /// cutscene zeroing still applies.
        /// </summary>
        public int iDontFade;

        public SortedAnimated xTheIcon;
        /// <summary>
        /// Starts at 100 so the icon begins fading out, not in.
        /// </summary>
        private int iNoTrigger = 100;

        public ShowExamineIconTrigger(Vector2 v2Position, Collider colHitbox, SortedAnimated.SortedAnimatedEffects enType = SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Examine)
            : base(colHitbox, false) {
            this.v2Position = v2Position;
            this.bRunOnClients = true;
            this.bLocalOnly = true;
            this.xTheIcon = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Position, enType, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
        }

        public void Cancel() {
            this.iNoTrigger = 100;
            this.xTheIcon.xRenderComponent.fAlpha = 0f;
        }

        /// <summary>
        /// Moves the icon from its unregistered layer into sorted rendering.
        /// </summary>
        public void MakeIconSorted() {
            this.xTheIcon.xRenderComponent.Unregister();
            SoG.Program.game.xRenderMaster.RegisterSortedRenderComponent(this.xTheIcon.xRenderComponent);
        }

        /// <summary>
        /// The icon then follows xMount plus the offset; v2Position is not updated.
        /// </summary>
        public void SetMount(TransformComponent xMount, Vector2 v2Offset) {
            this.xMount = xMount;
            this.xTheIcon.xRenderComponent.xTransform = xMount;
            this.xTheIcon.xRenderComponent.v2OffsetRenderPos = v2Offset;
        }

        public override void Update() {
            base.Update();
            if (SoG.Program.game.xCutsceneMaster.bInCutscene) {
                this.xTheIcon.xRenderComponent.fAlpha = 0f;
            }
            if (this.iDontFade > 0) {
                this.iDontFade--;
                return;
            }
            // For 5 frames after OnTrigger alpha rises by 0.04 per frame. After that it falls by
            // 0.02, reaching 0 from 1 in 50 frames and resetting the animation to index 0.
            if (this.iNoTrigger < 5) {
                this.iNoTrigger++;
                if (this.xTheIcon.xRenderComponent.fAlpha < 1f) {
                    this.xTheIcon.xRenderComponent.fAlpha += 0.04f;
                    if (this.xTheIcon.xRenderComponent.fAlpha > 1f) {
                        this.xTheIcon.xRenderComponent.fAlpha = 1f;
                        return;
                    }
                }
            } else if (this.xTheIcon.xRenderComponent.fAlpha > 0f) {
                this.xTheIcon.xRenderComponent.fAlpha -= 0.02f;
                if (this.xTheIcon.xRenderComponent.fAlpha <= 0f) {
                    this.xTheIcon.xRenderComponent.fAlpha = 0f;
                    this.xTheIcon.xRenderComponent.AsAnimated().SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
                }
            }
        }

        public override void OnTrigger() {
            this.iNoTrigger = 0;
            // The animation is restarted and alpha snapped only when the icon is back on animation
            // 0.
            if (this.xTheIcon.xRenderComponent.AsAnimated().iActiveAnimation == 0) {
                this.xTheIcon.xRenderComponent.fAlpha = 1f;
                this.xTheIcon.xRenderComponent.AsAnimated().SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
            }
        }
    }
}
