/*
 * Models a breakable crystal that adds a backing sprite layer, counts hits from attacks, and
 * bursts into colored particles once the hit count reaches its threshold. Setup builds the backing
 * texture's name from the crystal type. OnHitByAttack either calls Destroy or plays hit feedback,
 * and Destroy sends an instruction that OnNetworkInstruction replays on other peers. A hit that
 * does not break the crystal only restarts the hit reaction animation; no damage stage is kept or
 * sent. Spawned particles all take iColor as their animation index.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public class MtBloomCrystal : CrateArchetype
    {
        /// <summary>
        /// Animation index set on every particle this crystal spawns, so the shards match its
        /// color.
        /// </summary>
        private ushort iColor;
        /// <summary>
        /// Number of particles spawned on destruction. The first two are always crystal shards.
        /// </summary>
        public int iDeathParticles = 10;
        /// <summary>
        /// Number of shard particles spawned by each hit that does not break the crystal.
        /// </summary>
        public int iHitParticles = 3;

        /// <summary>
        /// Stores the hit threshold and the particle color index; the threshold is set again after
        /// the base constructor.
        /// </summary>
        public MtBloomCrystal(int p_iTimesToHitBeforeDestroy, ushort iColor)
            : base(p_iTimesToHitBeforeDestroy)
        {
            this.iTimesToHitBeforeDestroy = p_iTimesToHitBeforeDestroy;
            this.iColor = iColor;
        }

        public override void Setup()
        {
            base.Setup();

            String sTextureName = "Sprites/Environment/Mount Bloom/crystal";
            // Each of the five crystal types adds a two-digit number. Any other type returns early
            // and gets no backing layer.
            if (this.enType == DynamicEnvironmentCodex.ObjectTypes.MtBloomCrystal01)
            {
                sTextureName += "01";
            }
            else if (this.enType == DynamicEnvironmentCodex.ObjectTypes.MtBloomCrystal02)
            {
                sTextureName += "02";
            }
            else if (this.enType == DynamicEnvironmentCodex.ObjectTypes.MtBloomCrystal03)
            {
                sTextureName += "03";
            }
            else if (this.enType == DynamicEnvironmentCodex.ObjectTypes.MtBloomCrystal04)
            {
                sTextureName += "04";
            }
            else if (this.enType == DynamicEnvironmentCodex.ObjectTypes.MtBloomCrystal05)
            {
                sTextureName += "05";
            }
            else
            {
                return;
            }

            // The B suffix selects the backing image; for example, MtBloomCrystal03 loads
            // crystal03B from the Mount Bloom folder.
            sTextureName += "B";
            // The layer shares the crystal's transform and copies the current animation's offset.
            // It sits one unit lower in virtual height, so it draws beneath the crystal.
            StaticRenderComponent xNewRender = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(sTextureName), this.xRenderComponent.xTransform);
            xNewRender.v2Offset = this.xRenderComponent.GetCurrentAnimation().v2PositionOffset;
            xNewRender.fVirtualHeight = this.xRenderComponent.fVirtualHeight-1;
            Program.game.xRenderMaster.RegisterBelowSorted(xNewRender);
        }



        public override void Destroy()
        {
            // Unregistering colliders first stops the crystal from taking more hits while it
            // breaks.
            this.xCollisionComponent.UnregisterAll();
            Game1 game = Program.GetTheGame();
            for (int i = 0; i < iDeathParticles; i++)
            {
                // Picks one of four consecutive enum members, starting at
                // _HitEffect_GrimLibraryChair_Mini.
                int iRand = CAS.RandomInVisual.Next(4);
                SortedAnimated.SortedAnimatedEffects enEffect = (SortedAnimated.SortedAnimatedEffects)((int)SortedAnimated.SortedAnimatedEffects._HitEffect_GrimLibraryChair_Mini + iRand);

                // The first two particles are always shards; with the default of 10, the other
                // eight are random.
                if (i < 2)
                {
                    enEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_MtBloomCrystalParticle_Mini;
                }

                // The launch factor is 0.25 plus a random value in [0, 1), so speeds vary by up to
                // five times.
                _Effect_MovingAnimatedWithCollision xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimatedWithCollision(this.xTransform.v2Pos, enEffect, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (.25f + (float)CAS.RandomInVisual.NextDouble()), 1000, 0, .94f));
                // Each particle gets a radius-4 ghost collider so it collides as it moves.
                xEffect.xCollisionComponent.xMovementCollider = new SphereCollider(4, Vector2.Zero, xEffect.xTransform, 0, xEffect);
                Program.game.xCollisionMaster.RegisterGhostCollider(xEffect.xCollisionComponent.xMovementCollider);
                xEffect.xRenderComponent.AsAnimated().SwitchAnimation(iColor);
            }

            // The crystal is flagged for removal only when bDestroyOnHit is set.
            if (this.bDestroyOnHit)
            {
                bToBeDestroyed = true;
            }

            // Loot drops here only; the peer replay does not repeat it.
            game._DynamicEnvironment_DropLoot(this);

            if (this.sOnDestroySound != "")
            {
                Program.GetTheGame().xSoundSystem.PlayCue(this.sOnDestroySound, this.xTransform.v2Pos);
            }

            // Sends instruction 0 so that peers run the destruction branch of
            // OnNetworkInstruction.
            this.SendNetworkInstruction(new float[1]);
        }

        /// <summary>
        /// Spawns iHitParticles shards, set up like the death burst but never chosen at random.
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
            //HACK:Shadow Clone
            if (xAtPhase != null)
            {
                // A hit from an attack whose handle contains ShadowClone returns before anything
                // is counted.
                if (xAtPhase.xStats.sAttackHandle.Contains("ShadowClone"))
                {
                    return;
                }
            }

            // Each hit counts as 1, plus the truncated BreakingPower effect value, plus
            // iBreakingPower / 2 rounded down; for example, iBreakingPower 5 adds 2 more.
            this.iTimesHit++;

            if (xAtPhase != null)
            {
                if (xAtPhase.xStats.denxSpecialEffects.ContainsKey(AttackStats.SpecialEffect.EffectType.BreakingPower))
                {
                    iTimesHit += (int)xAtPhase.xStats.denxSpecialEffects[AttackStats.SpecialEffect.EffectType.BreakingPower].afAlterableValues[0];
                }
                iTimesHit += xAtPhase.xStats.iBreakingPower / 2;
            }

            // Reaching or passing the threshold breaks the crystal; a threshold of 0 or less
            // breaks on the first counted hit.
            if (iTimesHit >= iTimesToHitBeforeDestroy)
            {
                this.Destroy();
            }
            else
            {
                // Restarts animation 1 as the hit reaction and reports the hit by object ID.
                // Unlike destruction, no network instruction is sent here.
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
            }
        }

        /// <summary>
        /// Reads the action from the first element: 0 replays destruction and 1 replays a hit. Any
        /// other value is ignored, and an empty array throws.
        /// </summary>
        public override void OnNetworkInstruction(params float[] p_af)
        {
            if (p_af[0] == 0)
            {
                Game1 game = Program.GetTheGame();

                if (enHitEffect != SortedAnimated.SortedAnimatedEffects.None)
                {
                    // Peers show enHitEffect when it is set, which the local Destroy path does not
                    // do.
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

                // Repeats the Destroy burst, but leaves colliders registered and drops no loot.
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
                // Peers shake and spawn shards without checking bShakeOnHit or playing the hit
                // sound.
                this.Shake();
                this.HitEffect();
            }
        }
    }
}
