/*
 * Plays the card flight for any entity as a purely visual effect: the card drifts out, curls, and
 * can later home in to end in glitter bursts, camera shake and ghost images, with no score, card
 * bonus or network message. The constructor always sets bFloatForever, so the homing stage never
 * starts unless a caller clears that public field afterwards; until then the card slows to a stop
 * and keeps glittering. Update follows the same tick-counter, lock and fade-out stages as the card
 * watcher, and OnRemove unregisters the render component registered in the constructor.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Lidgren.Network;

namespace SoG
{
    public class FakeCardWatcher : Watchers.Watcher
    {
        public Vector2 v2OverrideStartDir = Vector2.Zero;
        public bool bFloatForever = false;
        /// <summary>
        /// A non-zero v2OverrideStartDir replaces the away-from-target heading; either way it is
        /// normalized, so only its direction matters.
        /// </summary>
        public FakeCardWatcher(IEntity xTarget, Vector2 v2Lol, Vector2 v2OverrideStartDir)
        {
            // bFloatForever is forced true here despite its false default, and spin, speed and
            // spin side are fixed rather than random: 0.01 per tick, 3, and -1.
            fRotAdd = 0.02f;
            bFloatForever = true;
            xTransform = new TransformComponent(v2Lol);
            xTargetEntity = xTarget;
            Vector2 v2Dir = v2Lol - xTargetEntity.xTransform.v2Pos;
            if (v2OverrideStartDir != Vector2.Zero)
            {
                v2Dir = v2OverrideStartDir;
            }
            v2Dir.Normalize();
            v2CurDir = v2Dir;
            fRotAdd = 0.01f;
            fVelocity = 3;
            iRotDir = -1;
            ContentManager Content = Program.GetTheGame().Content;
            xRenderComponent = new AnimatedRenderComponent(this);
            // Unlike the card watcher, the appear animation hands off after 34 ticks to animation
            // 2, a four-frame loop.
            xRenderComponent.dixAnimations[0] = new Animation(0, 0, Content.Load<Texture2D>("Items/Card/Card"), new Vector2(7, 7), 1, 12, 15, 15, 0, 0, 30, 0, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAlwaysAfterXTicks, 20), new AnimInsEvent(AnimInsEvent.EventType.ChangeTimeWarp, 0.975f)),
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerOnceAfterXTicks, 34), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 2))
            );

            xRenderComponent.dixAnimations[1] = new Animation(1, 0, Content.Load<Texture2D>("Items/Card/Card"), new Vector2(7, 7), 8, 1, 15, 15, 0, 0, 30, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            xRenderComponent.dixAnimations[2] = new Animation(2, 0, Content.Load<Texture2D>("Items/Card/Card"), new Vector2(7, 7), 4, 12, 15, 15, 0, 0, 30, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);

            xRenderComponent.dixAnimations[1].enSpriteEffect = SpriteEffects.FlipHorizontally;

            xRenderComponent.xTransform = xTransform;
            // Targets without a render component keep the default height; it is set once here and
            // not refreshed in Update.
            if (xTargetEntity.GetRenderComponentIfAny() != null)
            {
                xRenderComponent.fVirtualHeight = xTargetEntity.GetRenderComponentIfAny().fVirtualHeight;
            }

            xRenderComponent.v2OffsetRenderPos = new Vector2(0, -15);

            Program.GetTheGame().xRenderMaster.RegisterAboveSorted(xRenderComponent);
            Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Card_Appear, RenderMaster.SubRenderLayer.Unregistered));
        }

        public float fRotAdd;

        /// <summary>
        /// Set to 1 on arrival; later ticks only count it to 20, then flag destruction.
        /// </summary>
        private int iDestroyDelay = 0;

        public int iCounter;
        public AnimatedRenderComponent xRenderComponent;

        public Vector2 v2CurDir;
        public float fVelocity = 0;

        /// <summary>
        /// This default of 1 is overwritten with -1 by the constructor.
        /// </summary>
        public int iRotDir = 1;

        public IEntity xTargetEntity;

        public bool bLock = false;

        public override void Update()
        {
            if (iDestroyDelay > 0)
            {
                iDestroyDelay++;

                if (iDestroyDelay >= 20)
                {
                    bToBeDestroyed = true;
                }

                return;
            }

            iCounter++;

            Game1 Game = Program.GetTheGame();

            // Glitter kinds A and B stop after tick 119 while kind C keeps firing every 30 ticks,
            // so a card floating forever still sparkles now and then.
            if (iCounter < 120)
            {
                if (iCounter % 50 == 35)
                {
                    Game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos + new Vector2(Game.randomInVisual.Next(16) - 8, Game.randomInVisual.Next(16) - 8), SortedAnimated.SortedAnimatedEffects.Card_GlitterA, RenderMaster.SubRenderLayer.Unregistered));
                }

                if (iCounter % 40 == 23)
                {
                    Game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos + new Vector2(Game.randomInVisual.Next(16) - 8, Game.randomInVisual.Next(16) - 8), SortedAnimated.SortedAnimatedEffects.Card_GlitterB, RenderMaster.SubRenderLayer.Unregistered));
                }
            }

            if (iCounter % 30 == 13)
            {
                Game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos + new Vector2(Game.randomInVisual.Next(16) - 8, Game.randomInVisual.Next(16) - 8), SortedAnimated.SortedAnimatedEffects.Card_GlitterC, RenderMaster.SubRenderLayer.Unregistered));
            }

            // Trail only above speed 2: the start speed of 3 decays below that after about 16
            // ticks, and the chase speed of 8 brings it back.
            if (fVelocity > 2)
            {
                Game._EffectMaster_AddEffect(new _Effect_GenericFadeOut(new SnapshotAnimatedRenderComponent(xTransform.v2Pos, xRenderComponent, xRenderComponent.GetCurrentAnimation().iRenderedFrame), 0, 0.05f, 0.5f));
            }

            Vector2 v2NewDir = Vector2.Normalize(xTargetEntity.xTransform.v2Pos - xTransform.v2Pos);

            if (!bLock)
            {
                // From speed 3 at 2.5% decay per tick the card drops below 0.5 after about 71
                // ticks and then sits at speed 0.
                if (iCounter > 0 && iCounter < 100)
                {
                    fVelocity *= 0.975f;
                    if (fVelocity < 0.5f)
                    {
                        fVelocity = 0;
                    }
                }
                else
                {
                    // The only way into the chase; while bFloatForever stays true this never fires
                    // and the card hovers indefinitely, its heading still rotating at zero speed.
                    if (iCounter > 120 && !bFloatForever)
                    {
                        fVelocity = 8;
                        bLock = true;
                        Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Card_Appear, RenderMaster.SubRenderLayer.Unregistered)).xRenderComponent.fAlpha = 0.5f;
                    }
                }
            }

            float fDeltaAngle = fRotAdd;
            fDeltaAngle *= iRotDir;
            if (!bLock)
            {
                v2CurDir = Utility.RotateVector2AroundPoint(Vector2.Zero, v2CurDir, fDeltaAngle);
            }
            else
            {
                fVelocity = 8;

                v2CurDir = v2NewDir;
            }
            // Position changes after lock handling, so the lock tick already moves 8 toward the
            // target.
            xTransform.v2Pos += v2CurDir * fVelocity;

            xRenderComponent.Update();

            // Arrival gives only effects; the early return at the top keeps them from repeating
            // during the 20-tick fade.
            if (bLock && Vector2.Distance(xTransform.v2Pos, xTargetEntity.xTransform.v2Pos) < 10)
            {
                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Card_Appear, RenderMaster.SubRenderLayer.Unregistered)).xRenderComponent.fAlpha = 0.5f;
                iDestroyDelay++;

                // Bursts are centred 15 units above the target, matching the card's own render
                // offset of -15.
                Vector2 v2RockPos = xTargetEntity.xTransform.v2Pos + new Vector2(0, -15);

                Game1 G = Program.game;
                G._EffectMaster_CreateParticleExplosion(v2RockPos, new List<SortedAnimated.SortedAnimatedEffects> { SortedAnimated.SortedAnimatedEffects.Glitter_Small_Autumn, SortedAnimated.SortedAnimatedEffects.Glitter_Small_Autumn }, 20, 0.1f, 0, 1f, 2, .95f, 70, 16, RenderMaster.SubRenderLayer.AboveSorted);
                G._EffectMaster_CreateParticleExplosion(v2RockPos, new List<SortedAnimated.SortedAnimatedEffects> { SortedAnimated.SortedAnimatedEffects.Glitter_Small_Autumn, SortedAnimated.SortedAnimatedEffects.Glitter_Small_Autumn }, 20, 0.3f, 0, 1.5f, 2, .95f, 80, 16, RenderMaster.SubRenderLayer.AboveSorted);
                G._EffectMaster_CreateParticleExplosion(v2RockPos, new List<SortedAnimated.SortedAnimatedEffects> { SortedAnimated.SortedAnimatedEffects.Glitter_Small_Autumn, SortedAnimated.SortedAnimatedEffects.Glitter_Small_Autumn }, 20, 0.3f, 0, 2f, 2.5f, .95f, 90, 16, RenderMaster.SubRenderLayer.AboveSorted);

                // Ghost images need a render component, so targets without one get only particles,
                // shake and sound.
                RenderComponent xHisttory = xTargetEntity.GetRenderComponentIfAny();
                CAS.Camera.SetShake(20);

                if (xHisttory != null)
                {
                    G._EffectMaster_AddEffect(new VFX_GenericGhostImage(xTargetEntity.xTransform.v2Pos, xHisttory, Color.White, 0.03f, 0.9f, 0.015f)).fVirtualHeightMod = 1;
                    G._EffectMaster_AddEffect(new VFX_GenericGhostImage(xTargetEntity.xTransform.v2Pos, xHisttory, Color.White, 0.015f, 0.9f, 0.015f));
                }
                Program.GetTheGame().xSoundSystem.PlayCue("Card_Achieved", xTransform.v2Pos);
            }
        }

        public override void OnAdd()
        {
            Program.GetTheGame().xSoundSystem.PlayCue("Card_Effect", xRenderComponent.xTransform);
        }

        public override void OnRemove()
        {
            // Pairs with RegisterAboveSorted in the constructor.
            Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(xRenderComponent);
        }
    }
}
