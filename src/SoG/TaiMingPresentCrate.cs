/*
 * Handles a breakable crate with a grass overlay drawn on top. Setup creates the overlay from the
 * crate's transform and draws it only if bSpawnGrass is true. Each hit adds one plus any breaking
 * power. At iTimesToHitBeforeDestroy, Destroy tears down colliders and grass, plays the break
 * sound and effect, scatters twigs for the OldC and OldD variants and broadcasts code 0. Below the
 * threshold a hit plays animation 1, notifies peers and may shake the crate. Peers mirror breaks
 * and shakes in OnNetworkInstruction.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class TaiMingPresentCrate : CrateArchetype
    {
        public StaticRenderComponent xGrassRC;
        public bool bSpawnGrass = true;

        public TaiMingPresentCrate(int p_iTimesToHitBeforeDestroy)
            : base(p_iTimesToHitBeforeDestroy)
        {
            this.iTimesToHitBeforeDestroy = p_iTimesToHitBeforeDestroy;
        }

        public override void Setup()
        {
            base.Setup();
            string assetName = "Sprites/Environment/Tai Ming/Present/Crate_grass";
            // The overlay follows the crate's transform, offset by (12, 1) and 4 units higher in
            // virtual height so it sorts above the crate.
            this.xGrassRC = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(assetName), this.xRenderComponent.xTransform);
            this.xGrassRC.v2Offset = new Vector2(12f, 1f);
            this.xGrassRC.fVirtualHeight = this.xRenderComponent.fVirtualHeight + 4f;
            // Creation is unconditional; only drawing depends on bSpawnGrass.
            if (!this.bSpawnGrass)
                return;
            Program.game.xRenderMaster.RegisterSortedRenderComponent(xGrassRC);
        }

        public override void Destroy()
        {
            this.xCollisionComponent.UnregisterAll();
            Game1 game = Program.GetTheGame();
            if (this.bDestroyOnHit)
                this.bToBeDestroyed = true;
            if (this.sOnDestroySound != "")
                Program.GetTheGame().xSoundSystem.PlayCue(this.sOnDestroySound, this.xTransform.v2Pos);
            if (this.enHitEffect != SortedAnimated.SortedAnimatedEffects.None)
                game._EffectMaster_AddEffect((IEffect)new SortedAnimated(this.xTransform.v2Pos, this.enHitEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            if (this.xGrassRC != null)
                this.xGrassRC.Unregister();
            // OldC throws two twigs and OldD three, each in a random direction with a speed
            // between 0.5 and 1.0.
            if (this.enType == DynamicEnvironmentCodex.ObjectTypes.Crate_TaiMing_OldC || this.enType == DynamicEnvironmentCodex.ObjectTypes.Crate_TaiMing_OldD)
            {
                Vector2 vector2 = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (0.5f + 0.5f * (float)CAS.RandomInVisual.NextDouble());
                Program.game._EffectMaster_AddEffect((IEffect)new _Effect_MovingAnimated(this.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.BambooTwig, vector2, 300, 30, new Vector2(0.94f), RenderMaster.SubRenderLayer.Unregistered));
                Vector2 direction = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (0.5f + 0.5f * (float)CAS.RandomInVisual.NextDouble());
                Program.game._EffectMaster_AddEffect((IEffect)new _Effect_MovingAnimated(this.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.BambooTwig, direction, 300, 30, new Vector2(0.94f), RenderMaster.SubRenderLayer.Unregistered));
                if (this.enType == DynamicEnvironmentCodex.ObjectTypes.Crate_TaiMing_OldD)
                {
                    direction = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (0.5f + 0.5f * (float)CAS.RandomInVisual.NextDouble());
                    Program.game._EffectMaster_AddEffect((IEffect)new _Effect_MovingAnimated(this.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.BambooTwig, direction, 300, 30, new Vector2(0.94f), RenderMaster.SubRenderLayer.Unregistered));
                }
            }
            // Code 0 in a one-element array tells peers the crate broke.
            float[] p_af = new float[1];
            this.SendNetworkInstruction(p_af);
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            // ShadowClone attacks are skipped entirely, while a hit with no phase adds exactly
            // one.
            if (xAtPhase != null && xAtPhase.xStats.sAttackHandle.Contains("ShadowClone"))
                return;
            ++this.iTimesHit;
            if (xAtPhase != null)
            {
                // Example: a threshold of 4, iBreakingPower 3 and a BreakingPower effect value of
                // 1 give 1 + 1 + 1 = 3, so one more plain hit breaks the crate. Odd iBreakingPower
                // values round down when halved.
                if (xAtPhase.xStats.denxSpecialEffects.ContainsKey(AttackStats.SpecialEffect.EffectType.BreakingPower))
                    this.iTimesHit += (int)xAtPhase.xStats.denxSpecialEffects[AttackStats.SpecialEffect.EffectType.BreakingPower].afAlterableValues[0];
                this.iTimesHit += xAtPhase.xStats.iBreakingPower / 2;
            }
            if (this.iTimesHit >= this.iTimesToHitBeforeDestroy)
            {
                this.Destroy();
            }
            else
            {
                // A surviving hit restarts animation 1 and tells peers via
                // _DynamicEnvironment_SendOnHit before the sound and the optional shake.
                this.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
                Program.GetTheGame()._DynamicEnvironment_SendOnHit(this.iID);
                if (this.sOnHitSound != "")
                    Program.GetTheGame().xSoundSystem.PlayCue(this.sOnHitSound, this.xTransform.v2Pos);
                if (!this.bShakeOnHit)
                    return;
                this.Shake();
            }
        }

        public override void OnNetworkInstruction(params float[] p_af)
        {
            // Mirrors a break on peers with the effect, the removal flag, the sound and grass
            // removal only. There is no collider removal, no twigs and no further message here.
            if (p_af[0] == 0.0)
            {
                Game1 game = Program.GetTheGame();
                if (this.enHitEffect != SortedAnimated.SortedAnimatedEffects.None)
                    game._EffectMaster_AddEffect((IEffect)new SortedAnimated(this.xTransform.v2Pos, this.enHitEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                if (this.bDestroyOnHit)
                    this.bToBeDestroyed = true;
                if (this.sOnDestroySound != "")
                    Program.GetTheGame().xSoundSystem.PlayCue(this.sOnDestroySound, this.xTransform.v2Pos);
                if (this.xGrassRC == null)
                    return;
                this.xGrassRC.Unregister();
            }
            else
            {
                // Code 1 shakes the crate; other codes do nothing.
                if (p_af[0] != 1.0)
                    return;
                this.Shake();
            }
        }
    }
}
