/*
 * Models a large breakable crystal that sits on a stump layer, counts hits from attacks, and
 * bursts into colored particles once the hit count reaches its threshold. Setup adds a static
 * stump sprite below the crystal for five crystal types. OnHitByAttack adds to iTimesHit and then
 * either calls Destroy or plays hit feedback and moves to the next damage animation. Both paths
 * send network instructions, which OnNetworkInstruction replays on other peers. Destroy, HitEffect
 * and the replay all use iColor as the animation index of every particle they spawn.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public class MtBloomBigCrystal : CrateArchetype
    {
        /// <summary>
        /// Animation index set on each spawned particle, so the shards take the crystal's color.
        /// </summary>
        private ushort iColor;
        /// <summary>
        /// Number of particles spawned when the crystal breaks. The first two are always crystal
        /// shards and the rest are chosen at random.
        /// </summary>
        public int iDeathParticles = 10;
        /// <summary>
        /// Number of shard particles HitEffect spawns for each hit that does not break the crystal.
        /// </summary>
        public int iHitParticles = 3;

        /// <summary>
        /// Stores the hit threshold and the particle color index. The threshold is assigned again
        /// after the base constructor has run.
        /// </summary>
        public MtBloomBigCrystal(int p_iTimesToHitBeforeDestroy, ushort iColor)
            : base(p_iTimesToHitBeforeDestroy)
        {
            this.iTimesToHitBeforeDestroy = p_iTimesToHitBeforeDestroy;
            this.iColor = iColor;
        }

        public override void Setup()
        {
            base.Setup();

            String sTextureName = "Sprites/Environment/Containers/BigCrystal/";
            // Each of the five types maps to one stump texture; for example, MtBloomBigCrystal04
            // loads PinkStump. Any other type returns here and gets no stump layer.
            if (this.enType == DynamicEnvironmentCodex.ObjectTypes.MtBloomBigCrystal01)
            {
                sTextureName += "BlueStump";
            }
            else if (this.enType == DynamicEnvironmentCodex.ObjectTypes.MtBloomBigCrystal02)
            {
                sTextureName += "Combo1Stump";
            }
            else if (this.enType == DynamicEnvironmentCodex.ObjectTypes.MtBloomBigCrystal03)
            {
                sTextureName += "Combo2Stump";
            }
            else if (this.enType == DynamicEnvironmentCodex.ObjectTypes.MtBloomBigCrystal04)
            {
                sTextureName += "PinkStump";
            }
            else if (this.enType == DynamicEnvironmentCodex.ObjectTypes.MtBloomBigCrystal05)
            {
                sTextureName += "PurpleStump";
            }
            else
            {
                return;
            }

            // The stump shares the crystal's transform, so it moves with it. It copies the current
            // animation's offset so the two images line up, and its virtual height is one lower so
            // it sorts below the crystal.
            StaticRenderComponent xNewRender = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(sTextureName), this.xRenderComponent.xTransform);
            xNewRender.v2Offset = this.xRenderComponent.GetCurrentAnimation().v2PositionOffset;
            xNewRender.fVirtualHeight = this.xRenderComponent.fVirtualHeight-1;
            Program.game.xRenderMaster.RegisterBelowSorted(xNewRender);
        }



        public override void Destroy()
        {
            // Colliders are removed first, so the breaking crystal takes no more hits while its
            // particles spawn.
            this.xCollisionComponent.UnregisterAll();
            Game1 game = Program.GetTheGame();
            for (int i = 0; i < iDeathParticles; i++)
            {
                // Next(4) returns 0 to 3. Adding it to _HitEffect_GrimLibraryChair_Mini picks that
                // effect or one of the three enum members after it.
                int iRand = CAS.RandomInVisual.Next(4);
                SortedAnimated.SortedAnimatedEffects enEffect = (SortedAnimated.SortedAnimatedEffects)((int)SortedAnimated.SortedAnimatedEffects._HitEffect_GrimLibraryChair_Mini + iRand);

                // Indices 0 and 1 are forced to the crystal shard effect. With the default count
                // of 10, that gives two shards and eight random pieces; a count below 2 gives only
                // shards.
                if (i < 2)
                {
                    enEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_MtBloomCrystalParticle_Mini;
                }

                // Launches the particle in a random direction, scaled by 0.25 plus a value in [0,
                // 1). The speed factor therefore runs from 0.25 to just under 1.25.
                _Effect_MovingAnimatedWithCollision xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimatedWithCollision(this.xTransform.v2Pos, enEffect, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (.25f + (float)CAS.RandomInVisual.NextDouble()), 1000, 0, .94f));
                // A radius-4 sphere, registered as a ghost collider, gives the particle its own
                // movement collision.
                xEffect.xCollisionComponent.xMovementCollider = new SphereCollider(4, Vector2.Zero, xEffect.xTransform, 0, xEffect);
                Program.game.xCollisionMaster.RegisterGhostCollider(xEffect.xCollisionComponent.xMovementCollider);
                xEffect.xRenderComponent.AsAnimated().SwitchAnimation(iColor);
            }

            // Only objects with bDestroyOnHit set are marked for removal; any other crystal stays
            // in place after breaking.
            if (this.bDestroyOnHit)
            {
                bToBeDestroyed = true;
            }

            // Loot drops only on this local path. The network replay in OnNetworkInstruction does
            // not drop loot.
            game._DynamicEnvironment_DropLoot(this);

            if (this.sOnDestroySound != "")
            {
                Program.GetTheGame().xSoundSystem.PlayCue(this.sOnDestroySound, this.xTransform.v2Pos);
            }

            // The one-element array holds 0, which peers handle as the destruction branch of
            // OnNetworkInstruction.
            this.SendNetworkInstruction(new float[1]);
        }

        /// <summary>
        /// Spawns iHitParticles shard particles, using the same launch, collider and color setup as
        /// the death burst.
        /// </summary>
        public void HitEffect()
        {
            for (int i = 0; i < iHitParticles; i++)
            {
                SortedAnimated.SortedAnimatedEffects enEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_MtBloomCrystalParticle_Mini;

                _Effect_MovingAnimatedWithCollision xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimatedWithCollision(this.xTransform.v2Pos, enEffect, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (.25f + (float)CAS.RandomInVisual.NextDouble()), 1000, 0, .94f));
                
                xEffect.xCollisionComponent.xMovementCollider = new SphereCollider(4, Vector2.Zero, xEffect.xTransform, 0, xEffect);
                Program.game.xCollisionMaster.RegisterGhostCollider(xEffect.xCollisionComponent.xMovementCollider);
                xEffect.xRenderComponent.AsAnimated().SwitchAnimation(iColor);
            }
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            // Attacks whose handle contains ShadowClone are ignored completely and do not count as
            // hits.
            if (xAtPhase != null)
            {
                if (xAtPhase.xStats.sAttackHandle.Contains("ShadowClone"))
                {
                    return;
                }
            }

            // Each hit adds 1, plus the BreakingPower effect value truncated to an int, plus half
            // of iBreakingPower using integer division. For example, an effect value of 2.7 and an
            // iBreakingPower of 3 add 1 + 2 + 1 = 4.
            this.iTimesHit++;

            if (xAtPhase != null)
            {
                if (xAtPhase.xStats.denxSpecialEffects.ContainsKey(AttackStats.SpecialEffect.EffectType.BreakingPower))
                {
                    iTimesHit += (int)xAtPhase.xStats.denxSpecialEffects[AttackStats.SpecialEffect.EffectType.BreakingPower].afAlterableValues[0];
                }
                iTimesHit += xAtPhase.xStats.iBreakingPower / 2;
            }

            // A threshold of 0 or less breaks the crystal on the first hit that counts.
            if (iTimesHit >= iTimesToHitBeforeDestroy)
            {
                this.Destroy();
            }
            else
            {
                // Restarts animation 1 as the hit reaction, then tells the game about the hit by
                // object ID.
                this.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
                Program.GetTheGame()._DynamicEnvironment_SendOnHit(this.iID);

                if (this.sOnHitSound != "")
                {
                    Program.GetTheGame().xSoundSystem.PlayCue(this.sOnHitSound, this.xTransform.v2Pos);
                }

                this.HitEffect();
                if (this.bShakeOnHit)
                {
                    this.Shake();
                }

                // The damage stage is the share of hits taken times 3, truncated. Because
                // iTimesHit is below the threshold here, the result is 0, 1 or 2; for example, 4
                // hits out of 6 gives 2. This call switches away from the animation started above.
                ushort iAnim = (ushort)( (iTimesHit / (float)iTimesToHitBeforeDestroy) * 3);
                this.xRenderComponent.SwitchAnimation(iAnim);

                // Instruction 2 carries the stage, so peers show the same damage animation.
                this.SendNetworkInstruction(new float[] { 2, iAnim });
            }
        }

        /// <summary>
        /// The first element picks the action: 0 replays destruction, 1 replays a hit, and 2 sets
        /// the damage animation from the second element. Other values do nothing, and an empty
        /// array throws.
        /// </summary>
        public override void OnNetworkInstruction(params float[] p_af)
        {
            if (p_af[0] == 0)
            {
                Game1 game = Program.GetTheGame();

                if (enHitEffect != SortedAnimated.SortedAnimatedEffects.None)
                {
                    // Peers also show the object's enHitEffect, which the local Destroy path does
                    // not spawn.
                    SortedAnimated sae = new SortedAnimated(xTransform.v2Pos, enHitEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded);
                    game._EffectMaster_AddEffect(sae);
                }

                if (bDestroyOnHit)
                {
                    this.bToBeDestroyed = true;
                }

                if (this.sOnDestroySound != "")
                {
                    Program.GetTheGame().xSoundSystem.PlayCue(this.sOnDestroySound, this.xTransform.v2Pos);
                }

                // Spawns the same burst as Destroy, but does not unregister colliders or drop
                // loot.
                for (int i = 0; i < iDeathParticles; i++)
                {
                    int iRand = CAS.RandomInVisual.Next(4);
                    SortedAnimated.SortedAnimatedEffects enEffect = (SortedAnimated.SortedAnimatedEffects)((int)SortedAnimated.SortedAnimatedEffects._HitEffect_GrimLibraryChair_Mini + iRand);

                    if (i < 2)
                    {
                        enEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_MtBloomCrystalParticle_Mini;
                    }

                    _Effect_MovingAnimatedWithCollision xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimatedWithCollision(this.xTransform.v2Pos, enEffect, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (.25f + (float)CAS.RandomInVisual.NextDouble()), 1000, 0, .94f));
                    xEffect.xCollisionComponent.xMovementCollider = new SphereCollider(4, Vector2.Zero, xEffect.xTransform, 0, xEffect);
                    Program.game.xCollisionMaster.RegisterGhostCollider(xEffect.xCollisionComponent.xMovementCollider);
                    xEffect.xRenderComponent.AsAnimated().SwitchAnimation(iColor);
                }
            }
            else if (p_af[0] == 1)//On Hit
            {
                this.Shake();
                this.HitEffect();
            }
            else if (p_af[0] == 2)
            {
                // Casts the float back to the animation index that OnHitByAttack sent.
                xRenderComponent.SwitchAnimation((ushort)p_af[1]);
            }
        }
    }
}
