/*
 * Shows a cost indicator effect that follows a player's entity while the entity has subsequent
 * blink casts pending. OnAdd reads the count once to choose the first animation, and each Update
 * then raises the animation stage as the count grows. When the count returns to zero, the effect
 * fades out and the watcher ends. Only one indicator exists per view, because a newly added
 * duplicate for the same view is discarded in favour of the one already running.
 */
namespace Watchers
{
    using Microsoft.Xna.Framework;
    using SoG;

    public class BlinkCooldownIndicatorControl : Watcher
    {
        SortedAnimated xEffect;
        public PlayerView xView;
        int iCurrentEffect = 0;

        public BlinkCooldownIndicatorControl(PlayerView xView)
        {
            this.xView = xView;
            // Opts this watcher into conflict checks, so a second indicator for the same view can
            // be rejected through CheckConflict.
            this.bCheckConflicts = true;
        }

        public override void CheckConflict(Watcher xWatcherToAdd)
        {
            // Only the incoming watcher is marked for destruction, so the indicator already
            // tracking this view keeps its effect and stage.
            if (xWatcherToAdd is BlinkCooldownIndicatorControl && (xWatcherToAdd as BlinkCooldownIndicatorControl).xView == this.xView)
            {
                xWatcherToAdd.bToBeDestroyed = true;
            }
        }

        public override void OnAdd()
        {
            // iCurrentEffect holds the stage now on display: 1 for the first animation, 2 and 3
            // for animations 1 and 2.
            this.iCurrentEffect = this.xView.xEntity.iSubsequentBlinkCasts;

            if (this.iCurrentEffect == 0)
            {
                // With no pending casts there is nothing to show, so the watcher removes itself
                // before any effect is created.
                this.bToBeDestroyed = true;
            }
            else
            {
                if (this.iCurrentEffect == 1)
                {
                    this.xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._SpellEffects_Support_BlinkCostIndicator, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                }
                else
                {
                    this.xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._SpellEffects_Support_BlinkCostIndicator, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    this.xEffect.xRenderComponent.AsAnimated().SwitchAnimation(1);
                    // Any count of 2 or more starts at stage 2; a count of 3 is only promoted to
                    // stage 3 by the next Update.
                    this.iCurrentEffect = 2;
                }

                this.xEffect.xRenderComponent.fAlpha = 0.7f;

                // Both the effect and its render component share the entity's transform object, so
                // the indicator moves with the entity without per-update copying.
                this.xEffect.xRenderComponent.xTransform = this.xEffect.xTransform = this.xView.xEntity.xTransform;
            }
        }

        public override void Update()
        {
            if (this.xView.xEntity.iSubsequentBlinkCasts == 0)
            {
                // The effect is handed to a fade-out watcher for 10 steps at full starting alpha
                // rather than being removed abruptly.
                Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(this.xEffect.xRenderComponent, 10, this.xEffect, 1f, 0), true);
                this.bToBeDestroyed = true;
            }
            else
            {
                // The else-if moves up at most one stage per update: a count jumping from 1 to 3
                // shows stage 2 on one update and stage 3 on the next.
                if (this.xView.xEntity.iSubsequentBlinkCasts > 1 && this.iCurrentEffect < 2)
                {
                    this.iCurrentEffect = 2;
                    this.xEffect.xRenderComponent.AsAnimated().SwitchAnimation(1);
                }
                else
                {
                    if (this.xView.xEntity.iSubsequentBlinkCasts > 2 && this.iCurrentEffect < 3)
                    {
                        this.iCurrentEffect = 3;
                        this.xEffect.xRenderComponent.AsAnimated().SwitchAnimation(2);
                    }
                }
            }
        }
    }
}
