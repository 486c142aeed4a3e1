/*
 * Animates one glass shard thrown out when a mirror is defeated, and ends it with a small particle
 * burst. The constructor picks a random shard sprite, a random playback speed and a random
 * particle type for the ending, then registers the renderer. Each Update moves the shard along its
 * direction with decaying speed and bends that direction toward (0,-1). It also lowers the
 * animation time warp by a step that starts growing after 12 updates. When the time warp reaches
 * zero, the effect flags itself for destruction and calls DisappearEffect.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class Effect_MirrorDefeatEffect : IEffect
    {
        /// <summary>
        /// iCounter counts Update calls; from the 12th call on, Update starts bending the direction
        /// and growing the slowdown step.
        /// </summary>
        public int iState = 0, iCounter = 0;
        public Vector2 v2CurrentDir;
        public float fBaseVelocity;
        /// <summary>
        /// The amount taken off fAnimationTimeWarp on each Update, which also makes it the shard's
        /// lifetime. Worked example: a start warp of 1.25 loses 0.12 over the first 12 updates.
        /// After that the step grows by 1% per update, so the remaining 1.13 is used up after about
        /// 76 more updates, roughly 88 in all.
        /// </summary>
        public float fAnimationSlowdownSpeed = 0.01f;
        public SortedAnimated.SortedAnimatedEffects enEffectOnDisappear = SortedAnimated.SortedAnimatedEffects.None;
        /// <summary>
        /// Velocity is in units per Update, because Update adds v2CurrentDir times fBaseVelocity to
        /// the position each call.
        /// </summary>
        public Effect_MirrorDefeatEffect(Vector2 v2Pos, Vector2 v2InitialDirection, float fStartVelocity, RenderMaster.SubRenderLayer enRenderLayer = RenderMaster.SubRenderLayer.Sorted)
        {
            this.v2CurrentDir = v2InitialDirection;
            this.fBaseVelocity = fStartVelocity;
            AnimatedRenderComponent arc = new AnimatedRenderComponent(this);
            base.xRenderComponent = arc;
            // The effect and its renderer share one TransformComponent, so moving xTransform in
            // Update also moves what is drawn.
            this.xTransform = xRenderComponent.xTransform = new TransformComponent(v2Pos);

            // Picks which particle type DisappearEffect will spawn; the roll is made once here and
            // stored.
            int iRand = CAS.RandomInVisual.Next(1);
            if (iRand == 0)
                enEffectOnDisappear = SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall;
            else if (iRand == 1)
                enEffectOnDisappear = SortedAnimated.SortedAnimatedEffects.Particle_PhaseGlitterA;
            else if (iRand == 2)
                enEffectOnDisappear = SortedAnimated.SortedAnimatedEffects._HitEffect_SummerOrbParticleSmall;
            else
                enEffectOnDisappear = SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleSmall;

            // Next(3) + 1 selects one of the three shard textures; animation slots 0 and 1 are
            // filled from the same sheet in each case.
            int iTypeA = CAS.RandomInVisual.Next(3) + 1;
            if (iTypeA == 1)
            {
                arc.dixAnimations[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Bosses/Shadow Slime/MirrorSpawn/Particle/ShardA"), new Vector2(5, 6), 3 + CAS.RandomInVisual.Next(2), 8, 11, 13, 0, 0, 8, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true);
                arc.dixAnimations[1] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Bosses/Shadow Slime/MirrorSpawn/Particle/ShardA"), new Vector2(5, 6), 3 + CAS.RandomInVisual.Next(2), 1, 11, 13, 0, 0, 8, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true);
                
            }
            else if (iTypeA == 2)
            {
                arc.dixAnimations[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Bosses/Shadow Slime/MirrorSpawn/Particle/ShardANoShine"), new Vector2(5, 6), 3 + CAS.RandomInVisual.Next(2), 8, 11, 13, 0, 0, 8, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true);
                arc.dixAnimations[1] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Bosses/Shadow Slime/MirrorSpawn/Particle/ShardANoShine"), new Vector2(5, 6), 3 + CAS.RandomInVisual.Next(2), 1, 11, 13, 0, 0, 8, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true);
                
            }
            else if (iTypeA == 3)
            {
                arc.dixAnimations[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Bosses/Shadow Slime/MirrorSpawn/Particle/ShardB"), new Vector2(5, 6), 3 + CAS.RandomInVisual.Next(2), 8, 11, 13, 0, 0, 8, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true);
                arc.dixAnimations[1] = new Animation(1, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Bosses/Shadow Slime/MirrorSpawn/Particle/ShardB"), new Vector2(5, 6), 3 + CAS.RandomInVisual.Next(2), 1, 11, 13, 0, 0, 8, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true);

            }
            // Slot 0 is the animation that plays; nothing in this class switches to slot 1.
            arc.SwitchAnimation(0);
            // The start value is between 1.25 and 1.65, so each shard plays at a different speed
            // and also lives for a different number of updates.
            arc.fAnimationTimeWarp = 1.25f + ((float)CAS.RandomInVisual.NextDouble() * 0.4f);

            Program.game.xRenderMaster.RegisterComponent(enRenderLayer, arc);
        }
        public override void Update()
        {
            // The slowdown is applied before the renderer advances, so the animation visibly slows
            // as the warp drops toward zero.
            xRenderComponent.AsAnimated().fAnimationTimeWarp -= this.fAnimationSlowdownSpeed;

            xRenderComponent.Update();
            // The position moves by direction times speed. The direction is not renormalised after
            // the Lerp below, so its length also scales the step.
            xTransform.v2Pos = xTransform.v2Pos + (this.v2CurrentDir * this.fBaseVelocity);
            // Speed decays by 3% per update; for example, a start of 4 falls to about 2.95 after
            // 10 updates and to about 1.6 after 30.
            this.fBaseVelocity = this.fBaseVelocity * 0.97f;
            iCounter++;
            if (iCounter >= 12)
            {
                this.fAnimationSlowdownSpeed = this.fAnimationSlowdownSpeed * 1.01f;
                // Blends 5.6% of the way toward (0,-1) on each update, so the shard's path
                // gradually curves onto that axis.
                this.v2CurrentDir = Vector2.Lerp(this.v2CurrentDir, new Vector2(0, -1), 0.056f);
            }
            // The time warp doubles as the lifetime counter, so reaching zero both ends the
            // animation and ends the effect.
            if (xRenderComponent.AsAnimated().fAnimationTimeWarp <= 0)
            {
                bToBeDestroyed = true;
                DisappearEffect();
            }
        }
        /// <summary>
        /// Spawns 14 particles of the type chosen in the constructor at the shard's current
        /// position, on the Unregistered sub-layer.
        /// </summary>
        public void DisappearEffect()
        {
            //Make particles!
            Program.game._EffectMaster_CreateParticleExplosion(this.xTransform.v2Pos, new List<SortedAnimated.SortedAnimatedEffects>() { enEffectOnDisappear}, 14, 0f, 0.1f, 1f, 2f, 0.95f, 45, 8, RenderMaster.SubRenderLayer.Unregistered);
        }
    }
}
