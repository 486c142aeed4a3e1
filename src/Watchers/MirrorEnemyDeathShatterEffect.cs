/*
 * Plays a crystal-shatter death for a sprite. A lit, frozen copy of the sprite's current frame is
 * shown for iShatterAt updates, then struck in timed hits that throw shard particles, and the copy
 * is removed in a final burst. The constructor builds the frozen copy, a ghost image, the particle
 * rectangle and, for shatter effects 1 and 2, a two-animation crack overlay that stays on its
 * first animation until the shatter starts. Update runs a two-state timer on iCounter: state 0
 * waits, and state 1 fires the hits and the burst, then cleans up 60 updates later. Cancel ends
 * the effect at any point instead.
 */
using System; 
using System.Collections.Generic; 
using System.Linq; 
using Microsoft.Xna.Framework; 
using Microsoft.Xna.Framework.Graphics; 
using Microsoft.Xna.Framework.Input; 
using SoG;

namespace Watchers
{
    public class MirrorEnemyDeathShatterEffect : Watcher
    {
        /// <summary>
        /// On enemy death, start a thing that shatters you.
        /// </summary>
        /// <param name="iShatterEffect">Place your original animation with this argument saying which effect you will play after it.</param>
        public MirrorEnemyDeathShatterEffect(AnimatedRenderComponent rcSource, int iShatterEffect = 0, float fParticleSizeFactor = 1, int iShatterAt = 60, float fDiscardAlphaLessThan = 0)
        {
            this.fParticleSizeFactor = fParticleSizeFactor;
            bScreenShake = true;
            bCoolZoom = true;
            liEffectSpread = new List<int> { 5, 2, 3, 5 };
            iAmountOfSparklyDeathEffects = 30;
            this.iShatterAt = iShatterAt;

            // The frozen copy keeps showing the source's current frame while the source itself is
            // free to change.
            rcFreeze = new FreezeRenderComponent(rcSource.xTransform.v2Pos, rcSource, rcSource.GetCurrentAnimation().iRenderedFrame);
            Program.game.xRenderMaster.RegisterSortedRenderComponent(rcFreeze);
            // Raised one step of virtual height above the source so the two do not tie when
            // sorted.
            rcFreeze.fVirtualHeight = rcFreeze.fVirtualHeight + 1;

            Rectangle recBounds = rcSource.GetBounds();
            recParticlesAppearWithin = recBounds;
            // Both insets use the width, so the rectangle shrinks by 23% of the width on every
            // side. For example, 100x80 bounds inset by 23 give a 54x34 rectangle with the same
            // center. Shards and sparkles spawn inside this rectangle.
            recParticlesAppearWithin.Inflate(-(int)(recBounds.Width * 0.23f), -(int)(recBounds.Width * 0.23f));

            // The step vector is the reciprocal of the bounds' width and height, so the glow is
            // scaled to the sprite's size.
            rcFreeze.xGlowParams = new GlowParameters(Color.White, new Vector2(1.0f / recBounds.Width, 1.0f / recBounds.Height), 0, 2, new float[] { 1.0f, 0.5f, 0.25f });
            rcFreeze.xGlowParams.SetExtraInfo(1.0f, 30, 30, 0.3f, 0.6f, 80);
            rcFreeze.xGlowParams.fIntensity = 1.0f;

            if (fDiscardAlphaLessThan > 0)
                rcFreeze.fDiscardAlphaLessThan = fDiscardAlphaLessThan;

            Game1 game = Program.game;
            IEffect xEffect = game._EffectMaster_AddEffect(new VFX_GenericGhostImage(rcSource.xTransform.v2Pos, rcSource, Color.White, 0.1f, 1f, 0.02f));
            xEffect.xRenderComponent.fVirtualHeight -= 5;

            // Stops the source from switching animations while the frozen copy is shown.
            rcSource.bBlockAnimationSwitches = true;

            // The sound plays for any nonzero effect value, but only 1 and 2 build a crack
            // overlay. Any other value gets no overlay.
            if (iShatterEffect != 0)
            {
                CAS.SoundSystem.PlayInterfaceCue("CrystalDestroyed");
            }

            #region Shatter Efeect
            if (iShatterEffect == 1)
            {
                Dictionary<ushort, Animation> dixShatter = new Dictionary<ushort, Animation>();
                // Animation 0 is the crack that plays before the shatter. It clamps on its last
                // frame, and bDestroyAtEnd is false, so the overlay waits there until Update
                // switches it to animation 10.
                dixShatter[0] = new Animation(0, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Shadow Slime/MirrorBreak/Shatter"), new Vector2(46, 41), 4, 11, 92, 87, 0, 0, 8, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, true,
                                                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFramesXtoY, new float[] { 1.0f, 3.0f }), new AnimInsEvent(AnimInsEvent.EventType.SkipFrameFractions, new float[] { 2.0f })),
                                                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[] { 4.0f }), new AnimInsEvent(AnimInsEvent.EventType.SkipFrameFractions, new float[] { 1.0f }))
                                                        );

                // Animation 10 starts at frame 12 and destroys the overlay when it ends, so the
                // normal path never has to remove the overlay itself.
                dixShatter[10] = new Animation(10, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Shadow Slime/MirrorBreak/Shatter"), new Vector2(46, 41), 4, 32, 92, 87, 0, 0, 8, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                                                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] { 12 })),
                                                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.ToBeDestroyed, new float[] { 1.0f })));

                xShatteredEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(Vector2.Zero, 0, dixShatter));
                xShatteredEffect.bDestroyAtEnd = false;
                xShatteredEffect.xRenderComponent.fVirtualHeight = rcFreeze.fVirtualHeight + 2;
                // The overlay shares the source's transform object, so it follows the source. The
                // offset then moves it to the particle rectangle's center.
                xShatteredEffect.xRenderComponent.xTransform = rcSource.xTransform;

                xShatteredEffect.xRenderComponent.v2OffsetRenderPos = Utility.PointToVector2(recParticlesAppearWithin.Center) - xShatteredEffect.xRenderComponent.xTransform.v2Pos;
            }
            else if (iShatterEffect == 2)
            {
                Dictionary<ushort, Animation> dixShatter = new Dictionary<ushort, Animation>();
                // Same layout as effect 1, using the smaller sheet, frame size and timing.
                dixShatter[0] = new Animation(0, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Shadow Slime/MirrorBreak/ShatterSmall"), new Vector2(36, 28), 4, 11, 67, 58, 0, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, true,
                                                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFramesXtoY, new float[] { 1.0f, 3.0f }), new AnimInsEvent(AnimInsEvent.EventType.SkipFrameFractions, new float[] { 2.0f })),
                                                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[] { 4.0f }), new AnimInsEvent(AnimInsEvent.EventType.SkipFrameFractions, new float[] { 1.0f }))
                                                        );

                dixShatter[10] = new Animation(10, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Shadow Slime/MirrorBreak/ShatterSmall"), new Vector2(36, 28), 4, 30, 67, 58, 0, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                                                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] { 12 })),
                                                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.ToBeDestroyed, new float[] { 1.0f })));

                xShatteredEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(Vector2.Zero, 0, dixShatter));
                xShatteredEffect.bDestroyAtEnd = false;
                xShatteredEffect.xRenderComponent.fVirtualHeight = rcFreeze.fVirtualHeight + 2;
                xShatteredEffect.xRenderComponent.xTransform = rcSource.xTransform;

                xShatteredEffect.xRenderComponent.v2OffsetRenderPos = Utility.PointToVector2(recParticlesAppearWithin.Center) - xShatteredEffect.xRenderComponent.xTransform.v2Pos;
            }
            #endregion
        }
        #region Variables
        /// <summary>
        /// Crack overlay, or null when the shatter effect is 0 or any value other than 1 and 2.
        /// </summary>
        public SortedAnimated xShatteredEffect;
        public FreezeRenderComponent rcFreeze;
        private Rectangle recParticlesAppearWithin;
        public int iCounter;
        public int iShatterAt;
        /// <summary>
        /// 0 means waiting for iShatterAt; 1 means the hits and the burst are running. iCounter is
        /// reset to 0 when the state changes.
        /// </summary>
        public int iState;
        public bool bInstaShatter;
        public float fParticleSizeFactor;
        public bool bScreenShake;
        public bool bCoolZoom;
        /// <summary>
        /// When nonzero, replaces the frozen copy's Y as the floor that shards start from.
        /// </summary>
        public float fYFloorOverride;

        /// <summary>
        /// Default counts are 5, 2, 3 and 5 for types 0 to 3. A zero skips that type.
        /// </summary>
        public List<int> liEffectSpread; // How big of a surface area should each particle type occupy? (Index uses type byte)
        public int iAmountOfSparklyDeathEffects;
        #endregion
        public void SetParticleAppearBounds(Rectangle rec)
        {
            recParticlesAppearWithin = rec;
            // The overlay's offset is derived from the rectangle's center, so it has to be
            // recomputed whenever the rectangle changes.
            if (xShatteredEffect != null)
                xShatteredEffect.xRenderComponent.v2OffsetRenderPos = Utility.PointToVector2(recParticlesAppearWithin.Center) - xShatteredEffect.xRenderComponent.xTransform.v2Pos;
        }
        public override void Update()
        {
            // Nothing runs after the effect is finished or cancelled, so cleanup happens only
            // once.
            if (bToBeDestroyed)
                return;

            iCounter++;

            rcFreeze.xGlowParams.Update();
            rcFreeze.iGleamCounter++;

            // Rebuilds the frozen image whenever the source's animation or frame no longer matches
            // what was prerendered.
            if (rcFreeze.xARC.iActiveAnimation != rcFreeze.iPrerenderedAnimation || rcFreeze.recPrerenderedFrame != rcFreeze.xARC.GetCurrentAnimation().recCurrentFrame)
                rcFreeze.AnimationChanged();

            if (iState == 0)
            {
                if (iCounter >= iShatterAt)
                {
                    iState = 1;
                    iCounter = 0;

                    if (xShatteredEffect != null)
                        xShatteredEffect.xRenderComponent.AsAnimated().SwitchAnimation(10);
                }
            }
            else if (iState == 1)
            {
                // The counter values at which hits land. The last value is the final burst, and
                // the middle one marks when the glow starts to fade. With the defaults these are
                // 24 and 44; with bInstaShatter they are 8 and 8.
                List<int> liTimes = new List<int> { 4, 14, 24, 34, 44 };
                if (bInstaShatter) liTimes = new List<int> { 4, 8 };

                int iGlowLingersUntil = liTimes[liTimes.Count / 2];
                int iEndAt = liTimes[liTimes.Count - 1];

                // This is else-if with the hit branch, so the last time value triggers only the
                // burst and never an ordinary hit as well.
                if (iCounter == iEndAt)
                {
                    CAS.SoundSystem.PlayInterfaceCue("CrystalBigDestroyed");

                    for (int iType = 0; iType < liEffectSpread.Count; iType++)
                    {
                        if (liEffectSpread[iType] != 0)
                        {
                            byte byType = (byte)iType;
                            // The divisor is 1, so the burst spawns each type's full spread count,
                            // with a minimum of 1.
                            for (int iCount = Math.Max(1, liEffectSpread[iType] / Math.Max(1, 1)), i = 0; i < iCount; i++)
                            {
                                Vector2 v2Pos = recParticlesAppearWithin.RandomizePositionInsideRectangle(CAS.RandomInVisual);
                                CreateMirrorDeathParticle(v2Pos, byType); 
                            }
                        }
                    }

                    // Each call may spawn nothing (see CreateMirrorDefeatEffect), so fewer than
                    // iAmountOfSparklyDeathEffects sparkles can appear.
                    for (int i = 0; i < iAmountOfSparklyDeathEffects; i++)
                    {
                        CreateMirrorDefeatEffect();
                    }

                    if (bScreenShake)
                        CAS.Camera.SetShake(42);

                    if (bCoolZoom)
                        Program.game.xRenderMaster.xCoolZoomControls.Enter(
                                (Utility.PointToVector2(recParticlesAppearWithin.Center) - CAS.Camera.v2TopLeft).Vector2_ToInts(),
                                30, 5, 50, 2, 0.3f, 0.1f);

                    // Go away, glow.
                    Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(rcFreeze, 8));
                }
                else if (liTimes.Contains(iCounter))
                {
                    CAS.SoundSystem.PlayInterfaceCue("CrystalHammering");

                    for (int iType = 0; iType < liEffectSpread.Count; iType++)
                    {
                        if (liEffectSpread[iType] != 0)
                        {
                            byte byType = (byte)iType;
                            // A hit spawns a quarter of the spread count, rounded down but at
                            // least 1. With the defaults, every type gets exactly 1 shard per hit.
                            int iCount = Math.Max(1, liEffectSpread[iType] / 4);
                            int iThisIndex = liTimes.IndexOf(iCounter);
                            // Shards grow with each hit. With the default five times, the hits at
                            // index 0 to 3 get 0.75, 0.80, 0.85 and 0.90. The burst at index 4
                            // takes the other branch and uses size 1.
                            float fSizeGrade = 0.75f + 0.25f / liTimes.Count * iThisIndex;
                            for (int i = 0; i < iCount; i++)
                            {
                                Vector2 v2Pos = recParticlesAppearWithin.RandomizePositionInsideRectangle(CAS.RandomInVisual);
                                CreateMirrorDeathParticle(v2Pos, byType, 1, fSizeGrade);
                            }
                        }
                    }

                    if (bScreenShake)
                        CAS.Camera.SetShake(22);

                    // With the defaults, the hits at 24 and 34 each add a 12-long fade on the
                    // frozen copy. In instant mode the only hit, at 4, comes before 8, so the glow
                    // fades only in the burst.
                    if (iCounter >= iGlowLingersUntil)
                    {
                        Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(rcFreeze, 12));
                    }
                }


                // Cleanup comes 60 updates after the burst, at 104 by default or 68 in instant
                // mode. The crack overlay is not touched here because its own animation 10
                // destroys it.
                if (iCounter == iEndAt + 60)
                {
                    bToBeDestroyed = true;
                    rcFreeze.CleanUp();
                    rcFreeze.Unregister();
                }
            }
        }
        /// <summary>
        /// Removes the frozen copy at once. It also lets the overlay destroy itself when its
        /// current animation ends, since otherwise animation 0 would clamp and stay on screen.
        /// </summary>
        public void Cancel()
        {
            rcFreeze.CleanUp();
            rcFreeze.Unregister();
            if (xShatteredEffect != null)
                xShatteredEffect.bDestroyAtEnd = true;
            bToBeDestroyed = true;
        }
        public void CreateMirrorDeathParticle(Vector2 v2Pos, byte byType = 1, int iSize = 1, float fSizeGrade = 1)
        {
            Vector2 v2Origin = Utility.PointToVector2(recParticlesAppearWithin.Center);
            // The shard's vertical distance above the floor. The shard starts on the floor line
            // and is drawn raised by this amount, so it appears at v2Pos and can fall back down.
            float fYFix = v2Pos.Y - (fYFloorOverride != 0 ? fYFloorOverride : rcFreeze.xTransform.v2Pos.Y);

            Vector2 v2Dir = Utility.Normalize(v2Pos - v2Origin);
            // Y is replaced by 1 - |X|, so shards near the center's column move mostly down and
            // shards at the sides move mostly sideways. For example, a normalized (0.6, -0.8)
            // becomes (0.6, 0.4).
            v2Dir.Y = 1 - Math.Abs(v2Dir.X);

            if (byType == 0)
            {
                // Speed is the direction times a random 0.3 to 0.9.
                _Effect_MovingAnimated xShard = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(new Vector2(v2Pos.X, rcFreeze.xTransform.v2Pos.Y), SortedAnimated.SortedAnimatedEffects._HitEffect_IceParticle, v2Dir * (0.3f + 0.6f * (float)CAS.RandomInVisual.NextDouble()), 100));
                xShard.xRenderComponent.fVirtualHeight = rcFreeze.fVirtualHeight + 1;
                if (v2Dir.X < 0)
                    xShard.xRenderComponent.enSpriteEffect = SpriteEffects.FlipHorizontally;

                // Each shard animates at a random 0.8 to 1.1 of normal speed so the shards do not
                // animate in step.
                xShard.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.8f + 0.3f * (float)CAS.RandomInVisual.NextDouble();

                if (v2Dir.Y < 0)
                    xShard.xTransform.v2Pos.Y -= 1;

                xShard.xRenderComponent.v2OffsetRenderPos.Y = fYFix;

                string sArmPath = "Effects/Freeze/Particles/ShardCShadow";

                // Each shard gets a knockup watcher with a random first value between -1 and -2,
                // using the shadow sprite path.
                ArbitraryRenderComponentKnockup rcShardsShadow = new ArbitraryRenderComponentKnockup(xShard.xRenderComponent, -1 - (float)CAS.RandomInVisual.NextDouble() * 1.0f, 0.1f, 0, 0, sArmPath);
                rcShardsShadow.iAnimationOnLanding = 1; rcShardsShadow.bSpawnTrails = false;
                Program.game._EntityMaster_AddWatcher(rcShardsShadow);
                // Type 0 ignores fSizeGrade and uses only the size factor.
                xShard.xRenderComponent.fScale = fParticleSizeFactor;
            }
            else
            {
                string sRegionContentAddition = "A"; // Suffix for the Shard files in region content

                // Size 1 or less picks one of three thin variants at random; 2 or more picks one
                // of two fat variants.
                if (iSize <= 1)
                {
                    int iVariant = Program.GetTheGame().randomInVisual.Next(3);
                    if (iVariant == 1) sRegionContentAddition = "B";
                    else if (iVariant == 2) sRegionContentAddition = "C";
                }
                else if (iSize >= 2)
                {
                    int iVariant = Program.GetTheGame().randomInVisual.Next(2);
                    if (iVariant == 0) sRegionContentAddition = "FatA";
                    else if (iVariant == 1) sRegionContentAddition = "FatB";
                }

                Dictionary<ushort, Animation> dixShards = new Dictionary<ushort, Animation>();
                dixShards[0] = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Shadow Slime/MirrorBreak/Shard" + sRegionContentAddition), new Vector2(14, 19), 4, 8, 29, 39, 0, 0, 8, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true);

                // Animation 1 clamps and destroys the shard at its end. The knockup's
                // iAnimationOnLanding is set to 1, and bDestroyAtEnd is false so the looping
                // animation 0 never ends the shard.
                dixShards[1] = new Animation(1, 1, CAS.RegionContent.Load<Texture2D>("Effects/Freeze/Particles/ShardA"), new Vector2(12, 3), 4, 5, 23, 16, 115, 0, 11, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, false, false,
                                                         new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.ToBeDestroyed, new float[] { 1.0f })));

                _Effect_MovingAnimated xShard = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(new Vector2(v2Pos.X, rcFreeze.xTransform.v2Pos.Y), 0, dixShards, v2Dir * (0.3f + 0.6f * (float)CAS.RandomInVisual.NextDouble()), 100));
                xShard.bDestroyAtEnd = false;
                xShard.xRenderComponent.fVirtualHeight = rcFreeze.fVirtualHeight + 1;
                if (v2Dir.X < 0)
                    xShard.xRenderComponent.enSpriteEffect = SpriteEffects.FlipHorizontally;

                xShard.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.8f + 0.3f * (float)CAS.RandomInVisual.NextDouble();

                if (v2Dir.Y < 0)
                    xShard.xTransform.v2Pos.Y -= 1;

                xShard.xRenderComponent.v2OffsetRenderPos.Y = fYFix;

                string sArmPath = "Effects/Freeze/Particles/ShardCShadow";

                ArbitraryRenderComponentKnockup rcShardsShadow = new ArbitraryRenderComponentKnockup(xShard.xRenderComponent, -1 - (float)CAS.RandomInVisual.NextDouble() * 1.0f, 0.1f, 0, 0, sArmPath);
                rcShardsShadow.iAnimationOnLanding = 1; rcShardsShadow.bSpawnTrails = false;
                Program.game._EntityMaster_AddWatcher(rcShardsShadow);
                xShard.xRenderComponent.fScale = fParticleSizeFactor * fSizeGrade;

                // Types 2 and 3 are scaled down further, to 0.72 and 0.5 of type 1's size.
                if (byType == 2)
                    xShard.xRenderComponent.fScale *= 0.72f;
                else if (byType == 3)
                    xShard.xRenderComponent.fScale *= 0.5f;
            }
        }
        public void CreateMirrorDefeatEffect()
        {
            Vector2 v2Origin = Utility.PointToVector2(recParticlesAppearWithin.Center);
            Vector2 v2Pos = recParticlesAppearWithin.RandomizePositionInsideRectangle(CAS.RandomInVisual);

            // Positions more than 14 pixels below the rectangle's center are dropped without a
            // replacement, so sparkles come from the upper part.
            if (v2Pos.Y > v2Origin.Y + 14) return;

            Vector2 v2Dir = Utility.Normalize(v2Pos - v2Origin);

            Effect_MirrorDefeatEffect mdg = Program.game._EffectMaster_AddEffect(new Effect_MirrorDefeatEffect(v2Pos, v2Dir, 1.0f + (float)CAS.RandomInVisual.NextDouble() * 1.5f,
                                                                                                               RenderMaster.SubRenderLayer.Sorted));
            // Speed grows with distance from the center. For example, a sparkle 20 pixels out gets
            // 0.8 + 0.2 = 1.0 times its base velocity.
            mdg.fBaseVelocity *= 0.8f + Vector2.Distance(v2Pos, v2Origin) / 100f;
        }
    }
}
