/*
 * A breakable barrel with a separate grass overlay sprite. Setup builds the overlay on the
 * barrel's transform and registers it for drawing only when bSpawnGrass is set. OnHitByAttack adds
 * weighted hits and calls Destroy at the threshold. Destroy removes colliders and the overlay,
 * plays the destroy sound and effect, throws twigs for the OldC variant and sends instruction 0.
 * OnNetworkInstruction replays those visuals on peers for code 0 and shakes the barrel for code 1.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class TaiMingPresentBarrel : CrateArchetype
    {
        public StaticRenderComponent xGrassRC;
        public bool bSpawnGrass = true;

        public TaiMingPresentBarrel(int p_iTimesToHitBeforeDestroy)
            : base(p_iTimesToHitBeforeDestroy)
        {
            this.iTimesToHitBeforeDestroy = p_iTimesToHitBeforeDestroy;
        }

        public override void Setup()
        {
            base.Setup();
            string assetName = "Sprites/Environment/Tai Ming/Present/Barrel_grass";
            // Sharing the barrel's transform keeps the grass in place if the barrel moves, and 4
            // units of extra virtual height place it above the barrel.
            this.xGrassRC = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(assetName), this.xRenderComponent.xTransform);
            this.xGrassRC.v2Offset = new Vector2(12f, 4f);
            this.xGrassRC.fVirtualHeight = this.xRenderComponent.fVirtualHeight + 4f;
            // The overlay is always created, so Destroy's Unregister call runs even when the grass
            // was never registered.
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
            if (this.enType == DynamicEnvironmentCodex.ObjectTypes.Barrel_TaiMing_OldC)
            {
                // Each of the two twigs gets a random direction and a speed between 0.5 and 1.0.
                Vector2 vector2 = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (0.5f + 0.5f * (float)CAS.RandomInVisual.NextDouble());
                Program.game._EffectMaster_AddEffect((IEffect)new _Effect_MovingAnimated(this.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.BambooTwig, vector2, 300, 30, new Vector2(0.94f), RenderMaster.SubRenderLayer.Unregistered));
                Vector2 direction = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (0.5f + 0.5f * (float)CAS.RandomInVisual.NextDouble());
                Program.game._EffectMaster_AddEffect((IEffect)new _Effect_MovingAnimated(this.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.BambooTwig, direction, 300, 30, new Vector2(0.94f), RenderMaster.SubRenderLayer.Unregistered));
            }
            // A one-element array holds 0, the destroy code that peers handle in
            // OnNetworkInstruction.
            float[] p_af = new float[1];
            this.SendNetworkInstruction(p_af);
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            // Attacks whose handle contains ShadowClone neither count nor shake the barrel. A null
            // phase still counts as one hit.
            if (xAtPhase != null && xAtPhase.xStats.sAttackHandle.Contains("ShadowClone"))
                return;
            ++this.iTimesHit;
            if (xAtPhase != null)
            {
                // Breaking power adds to the hit count: the special effect's first value, plus
                // half of iBreakingPower rounded down. With a threshold of 3, a hit with
                // iBreakingPower 4 counts 1 + 2 = 3 and breaks the barrel at once, while
                // iBreakingPower 1 adds nothing.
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
            // Peer-side destroy: shows the effect, flags removal, plays the sound and removes the
            // grass. It does no collider removal, throws no twigs and sends no further message.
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
                // Code 1 shakes the barrel; any other code is ignored.
                if (p_af[0] != 1.0)
                    return;
                this.Shake();
            }
        }
    }
}
