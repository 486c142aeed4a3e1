/*
 * Moves a point along a straight line and, on every update, drops a randomly chosen frost-spike
 * animation plus a burst of ice particles at that point, so a trail of spikes forms along its
 * path. Update drives everything: it counts ticks, calls GetRandomSpike at the current position,
 * then advances the position by the per-tick offset and copies it into the watcher's transform.
 * SetCollider mounts a collider on that same transform, so the collider travels along the spike
 * line. The watcher flags itself for destruction once its tick count reaches the survive time,
 * which also sets how many spikes are spawned.
 */
using System.Collections.Generic;
using SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Watchers
{
    public class FakeIceSpikesWatcher : Watcher
    {
        /// <summary>
        /// Spawn point of the next spike; Update adds v2DirectionSpeed only after spawning, so the
        /// first spike appears at the value passed to the constructor.
        /// </summary>
        public Vector2 v2Position;
        /// <summary>
        /// Offset added to v2Position once per Update call; with (2, 0) and ten ticks the line ends
        /// 20 units to the right of where it started.
        /// </summary>
        public Vector2 v2DirectionSpeed;
        /// <summary>
        /// Number of Update calls before the watcher flags itself for destruction, and so the
        /// number of spikes spawned; a value of 0 or below still yields one spike, because the
        /// check runs after the first spawn.
        /// </summary>
        public int iSurviveTime;

        private int iCounter = 0;
        /// <summary>
        /// Running spike count behind the every-second sound and every-third launch spike; it is
        /// incremented before the modulo checks, so the first spike is number 1.
        /// </summary>
        private int iSpikesSpawned = 0;

        /// <summary>
        /// Only stores the values; the transform is not positioned until SetCollider or the first
        /// Update runs.
        /// </summary>
        public FakeIceSpikesWatcher(Vector2 v2Position, Vector2 v2DirectionSpeed, int iSurviveTime)
        {
            this.v2Position = v2Position;
            this.v2DirectionSpeed = v2DirectionSpeed;
            this.iSurviveTime = iSurviveTime;
        }

        /// <summary>
        /// Mounts the collider on the head of the spike line, so it follows the spikes.
        /// </summary>
        public void SetCollider(Collider xCollider)
        {
            // Syncing the transform first makes the collider start at the current spawn point even
            // before any Update has moved it.
            this.xTransform.v2Pos = v2Position;
            xCollider.xMountTransform = this.xTransform;
        }

        public override void Update()
        {
            iCounter++;
            // Spawns at the position from before this tick's move; the returned effect is
            // discarded here.
            GetRandomSpike();
            v2Position += v2DirectionSpeed;
            // The transform is set after the move, so a mounted collider sits one step ahead of
            // the latest spike.
            this.xTransform.v2Pos = v2Position;
            // With iSurviveTime 10, ticks 1 to 10 each spawn a spike and the tenth sets the
            // destroy flag.
            if (iCounter >= iSurviveTime)
            {
                this.bToBeDestroyed = true;
            }
        }

        /// <summary>
        /// Builds one spike effect at the current position and registers it, together with four ice
        /// particles and their shadows, with the game's effect and entity masters. All randomness
        /// comes from CAS.RandomInVisual.
        /// </summary>
        public SortedAnimated GetRandomSpike()
        {
            // Default pick is 0 or 1, since Next(2) never returns 2; launch spikes replace it
            // below.
            int spikeType = CAS.RandomInVisual.Next(2);
            iSpikesSpawned++;

            Dictionary<ushort, Animation> dAnimations = new Dictionary<ushort, Animation>();

            bool bIsLaunchSpike = false;
            // Every third spike (3, 6, 9, ...) is a launch spike; over ten spikes that makes
            // three.
            if (iSpikesSpawned % 3 == 0)
                bIsLaunchSpike = true;

            // The cue plays on even counts only, so ten spikes give five sounds.
            if (iSpikesSpawned % 2 == 0)
            {
                CAS.SoundSystem.PlayCue("IceSpikeSingle", this.v2Position);
            }

            // Launch spikes redraw to 2 or 3, selecting the Level 4 TypeA or TypeD art; the
            // earlier draw is thrown away but has still advanced the random generator.
            if (bIsLaunchSpike)
                spikeType = CAS.RandomInVisual.Next(2) + 2;

            #region Sprite loading
            // The large particle starts at the spawn point plus this direction times 6 times a
            // random fraction in [0, 1), and moves off along that same direction.
            Vector2 startTo = SoG.Utility.RandomizeVector2Direction(CAS.RandomInVisual);

            _Effect_MovingAnimated e_Effect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                        this.v2Position + startTo * 6f * (float)(CAS.RandomInVisual.NextDouble()),
                        SortedAnimated.SortedAnimatedEffects._HitEffect_IceParticle, startTo,
                        70, 8, 1f, RenderMaster.SubRenderLayer.Unregistered));

            string shadowPath = "Effects/Freeze/Particles/ShardCShadow";
            // A shadow watcher is attached to the particle's render component; its second argument
            // is drawn from (-2, -1], so each particle gets a slightly different value.
            var shadow_effect = new ArbitraryRenderComponentKnockup(e_Effect.xRenderComponent, -1f - (float)(CAS.RandomInVisual.NextDouble()) * 1f,
                .1f, 0f, 0f, shadowPath);
            shadow_effect.iAnimationOnLanding = 1; shadow_effect.bSpawnTrails = false;
            Program.game._EntityMaster_AddWatcher(shadow_effect, true);

            // Three small particles follow, each with its own direction, offset and shadow, set up
            // the same way as the large one.
            for (int i = 0; i < 3; i++)
            {
                startTo = SoG.Utility.RandomizeVector2Direction(CAS.RandomInVisual);

                e_Effect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                        this.v2Position + startTo * 6f * (float)(CAS.RandomInVisual.NextDouble()),
                        SortedAnimated.SortedAnimatedEffects._HitEffect_IceParticle_Small, startTo,
                        70, 8, 1f, RenderMaster.SubRenderLayer.Unregistered));

                shadowPath = "Effects/Freeze/Particles/ShardCShadow";
                shadow_effect = new ArbitraryRenderComponentKnockup(e_Effect.xRenderComponent, -1f - (float)(CAS.RandomInVisual.NextDouble()) * 1f,
                    .1f, 0f, 0f, shadowPath);
                shadow_effect.iAnimationOnLanding = 1; shadow_effect.bSpawnTrails = false;
                Program.game._EntityMaster_AddWatcher(shadow_effect, true);
            }

            // Each branch fills the same four animation keys: 1 and 5 are the Start and End
            // sprites of one facing, 3 and 7 of the other. Start animations clamp, fire a
            // bump-with-spin event at a set frame and at their end play the matching End animation
            // (1 to 5, 3 to 7).
            if (spikeType == 0)
            {
                // The trigger frame (7) equals the number passed right after 4 to this
                // constructor; that holds for every Start animation in every branch.
                dAnimations[1] = new Animation(1, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Spells/Frost Spike/Level 3/TypeA/Start/Right"),
                    new Vector2(15, 38), 4, 7, 35, 39, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, false, false,
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 7),
                    new AnimInsEvent(AnimInsEvent.EventType.CreateSpriteBumpWithSpin, 30, 0)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                    new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 5)));

                // End animations are built without instructions, so nothing is chained after them
                // here.
                dAnimations[5] = new Animation(5, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Spells/Frost Spike/Level 3/TypeA/End/Right"),
                    new Vector2(15, 38), 4, 6, 35, 39, 0);

                // The second facing reuses the Right texture flipped horizontally, with a mirrored
                // anchor x: 15 + 20 = 35, the third number after the anchor.
                dAnimations[3] = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Spells/Frost Spike/Level 3/TypeA/Start/Right"),
                    new Vector2(20, 38), 4, 7, 35, 39, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, false, false,
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 7),
                    new AnimInsEvent(AnimInsEvent.EventType.CreateSpriteBumpWithSpin, 30, 0)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                    new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 7)));
                dAnimations[3].enSpriteEffect = SpriteEffects.FlipHorizontally;

                dAnimations[7] = new Animation(7, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Spells/Frost Spike/Level 3/TypeA/End/Right"),
                    new Vector2(20, 38), 4, 6, 35, 39, 0);
                dAnimations[7].enSpriteEffect = SpriteEffects.FlipHorizontally;
            }
            if (spikeType == 1)
            {
                dAnimations[1] = new Animation(1, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Spells/Frost Spike/Level 3/TypeB/Start/Right"),
                    new Vector2(8, 33), 4, 7, 46, 34, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, false, false,
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 7),
                    new AnimInsEvent(AnimInsEvent.EventType.CreateSpriteBumpWithSpin, 30, 0)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                    new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 5)));
                dAnimations[5] = new Animation(5, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Spells/Frost Spike/Level 3/TypeB/End/Right"),
                    new Vector2(8, 33), 4, 6, 46, 34, 0);

                // Mirrored anchor again: 8 + 38 = 46.
                dAnimations[3] = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Spells/Frost Spike/Level 3/TypeB/Start/Right"),
                    new Vector2(38, 33), 4, 7, 46, 34, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, false, false,
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 7),
                        new AnimInsEvent(AnimInsEvent.EventType.CreateSpriteBumpWithSpin, 30, 0)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                    new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 7)));
                dAnimations[3].enSpriteEffect = SpriteEffects.FlipHorizontally;

                dAnimations[7] = new Animation(7, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Spells/Frost Spike/Level 3/TypeB/End/Right"),
                    new Vector2(38, 33), 4, 6, 46, 34, 0);
                dAnimations[7].enSpriteEffect = SpriteEffects.FlipHorizontally;
            }
            if (spikeType == 2)
            {
                dAnimations[1] = new Animation(1, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Spells/Frost Spike/Level 4/TypeA/Start/Right"),
                    new Vector2(22f, 51), 4, 8, 53, 56, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, false, false,
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 8),
                    new AnimInsEvent(AnimInsEvent.EventType.CreateSpriteBumpWithSpin, 30, 0)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                    new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 5)));
                dAnimations[5] = new Animation(5, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Spells/Frost Spike/Level 4/TypeA/End/Right"),
                    new Vector2(22, 51), 4, 7, 53, 56, 0);

                // Mirrored anchor: 22 + 31 = 53.
                dAnimations[3] = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Spells/Frost Spike/Level 4/TypeA/Start/Right"),
                    new Vector2(31f, 51f), 4, 8, 53, 56, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, false, false,
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 8),
                   new AnimInsEvent(AnimInsEvent.EventType.CreateSpriteBumpWithSpin, 30, 0)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                    new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 7)));
                dAnimations[3].enSpriteEffect = SpriteEffects.FlipHorizontally;

                dAnimations[7] = new Animation(7, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Spells/Frost Spike/Level 4/TypeA/End/Right"),
                    new Vector2(31, 51), 4, 7, 53, 56, 0);
                dAnimations[7].enSpriteEffect = SpriteEffects.FlipHorizontally;
            }
            if (spikeType == 3)
            {
                dAnimations[1] = new Animation(1, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Spells/Frost Spike/TypeD/Start/Right"),
                    new Vector2(19f, 26), 4, 6, 50, 27, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, false, false,
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 6),
                    new AnimInsEvent(AnimInsEvent.EventType.CreateSpriteBumpWithSpin, 30, 0)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                    new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 5)));
                dAnimations[5] = new Animation(5, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Spells/Frost Spike/TypeD/End/Right"),
                    new Vector2(19, 26), 4, 5, 50, 27, 0);

                // TypeD has its own Left textures, so keys 3 and 7 load those and are not flipped;
                // the anchors still add up, 19 + 31 = 50.
                dAnimations[3] = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Spells/Frost Spike/TypeD/Start/Left"),
                    new Vector2(31f, 26), 4, 6, 50, 27, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, false, false,
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 6),
                                        new AnimInsEvent(AnimInsEvent.EventType.CreateSpriteBumpWithSpin, 30, 0)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                    new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 7)));
                // Ending on the Left texture as well keeps both TypeD facings unflipped.
                dAnimations[7] = new Animation(7, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Spells/Frost Spike/TypeD/End/Left"),
                    new Vector2(31, 26), 4, 5, 50, 27, 0);
            }
            if (spikeType == 4)
            {
                dAnimations[1] = new Animation(1, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Spells/Frost Spike/Level 4/TypeB/Start/Right"),
                    new Vector2(70, 64), 4, 8, 119, 67, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, false, false,
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 8),
                    new AnimInsEvent(AnimInsEvent.EventType.CreateSpriteBumpWithSpin, 30, 0)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                    new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 5)));
                dAnimations[5] = new Animation(5, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Spells/Frost Spike/Level 4/TypeB/End/Right"),
                    new Vector2(70, 64), 4, 7, 119, 67, 0);

                dAnimations[3] = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Spells/Frost Spike/Level 4/TypeB/Start/Right"),
                    new Vector2(49, 64), 4, 8, 119, 67, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, false, false,
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 8),
                    new AnimInsEvent(AnimInsEvent.EventType.CreateSpriteBumpWithSpin, 30, 0)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                    new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 7)));
                dAnimations[3].enSpriteEffect = SpriteEffects.FlipHorizontally;

                dAnimations[7] = new Animation(7, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Spells/Frost Spike/Level 4/TypeB/End/Right"),
                    new Vector2(49, 64), 4, 7, 119, 67, 0);
                dAnimations[7].enSpriteEffect = SpriteEffects.FlipHorizontally;
            }
            #endregion

            // The spike is offset from the spawn point by a random direction times 3 times a
            // fraction in [0, 1), a smaller spread than the particles' 6, and the added effect is
            // returned.
            return Program.game._EffectMaster_AddEffect(
                SortedAnimated.CreateChameleon(this.v2Position + SoG.Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3f * (float)(CAS.RandomInVisual.NextDouble()),
                1, dAnimations));
        }
    }
}
