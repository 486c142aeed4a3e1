/*
 * Stages a time-shifted scene. PrepareNPCsForWormBattle and KintonInTheSea move or hide named
 * NPCs, and UpdateGhostBranDi runs a per-tick state machine on iGhostBranDiState and
 * iGhostBranDiCounter. States 10 to 15 raise a white flash on xGhostBranDi in steps. State 1 then
 * fades it out and shrinks it, state 3 plays the floating rum bottle, and state 4 waits before
 * clearing the cutscene break flag. State 2 is a separate path that switches the ghost's animation
 * and idles at 0. No method here sets state 2 or 10, so the sequence only starts once one of them
 * has been assigned.
 */
using Microsoft.Xna.Framework;
using System;

namespace Bagmen
{
    public partial class TaiMing_Zone02 : Bagman
    {
        public void PrepareNPCsForWormBattle()
        {
            // Adding this offset to every position puts the whole arrangement 10000 units further
            // down in Y, away from the positions used before the battle.
            Vector2 offset = new Vector2(0f, 10000f);
            // If the entry is not an NPC, `as` yields null and the next member access throws.
            SoG.NPC npc = SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.Evergrind_Guard03] as SoG.NPC;
            npc.xTransform.SetBoth(new Vector2(967f, 748f) + offset);
            npc.ChangeColliderLayer(1);
            npc.xRenderComponent.SwitchAnimation(110);
            // These statics go next to the guard's position (967,748), shifted by the same offset
            // so they stay beside it.
            SoG.Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_Past/GuardHat", new Vector2(981f, 731f) + offset, new Vector2(5f, 8f), 0f);
            SoG.Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Zone02_Past/GuardSpear", new Vector2(991f, 744f) + offset, new Vector2(5f, 37f), 0f);
            npc = (SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.TaiMing_CollectorCKrono] as SoG.NPC);
            npc.xTransform.SetBoth(new Vector2(1112f, 532f) + offset);
            npc.xRenderComponent.SwitchAnimation(100);
            npc.ChangeColliderLayer(1);
            npc = (SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.TaiMing_CollectorBShin] as SoG.NPC);
            npc.xTransform.SetBoth(new Vector2(817f, 489f) + offset);
            npc.xRenderComponent.SwitchAnimation(100);
            npc.xRenderComponent.fVirtualHeight = 50f;
            npc.xBehaviour = new Behaviours.StaticBehaviour();
            npc = (SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.TaiMing_CollectorASaya] as SoG.NPC);
            npc.xTransform.SetBoth(new Vector2(772f, 521f) + offset);
            npc.bLookAtPlayerAtInteraction = true;
            npc.xRenderComponent.SwitchAnimation(100);
            // The five NPCs from here to the end all go to the same spot, (-817,489) plus the
            // offset.
            npc = (SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.TaiMing_AccessoryJin] as SoG.NPC);
            npc.xTransform.SetBoth(new Vector2(-817f, 489f) + offset);
            npc = (SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.TaiMing_Min] as SoG.NPC);
            npc.xTransform.SetBoth(new Vector2(-817f, 489f) + offset);
            npc = (SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.TaiMing_Fisher] as SoG.NPC);
            npc.xTransform.SetBoth(new Vector2(-817f, 489f) + offset);
            npc = (SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.TaiMing_Mundi] as SoG.NPC);
            npc.xTransform.SetBoth(new Vector2(-817f, 489f) + offset);
            npc = (SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.TaiMing_Artifact_Shield] as SoG.NPC);
            npc.xTransform.SetBoth(new Vector2(-817f, 489f) + offset);
        }

        public void KintonInTheSea()
        {
            SoG.NPC npc = SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.TaiMing_QuestMaster] as SoG.NPC;
            // The splash is spawned at the NPC's current position before it is hidden.
            SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(npc.xTransform.v2Pos, SoG.SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_QuestMasterSplash, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
            // Only the alpha changes, so the NPC keeps its position and is just made invisible.
            npc.xRenderComponent.fAlpha = 0f;
        }

        public void UpdateGhostBranDi()
        {
            // The checks below are separate ifs that run in sequence. A state set in a later block
            // runs in the same call, but a state set in an earlier block waits until the next
            // call.
            if (this.iGhostBranDiState == 4)
            {
                this.iGhostBranDiCounter++;
                // The counter keeps rising in state 4 and does not reset, so the flag is cleared
                // only once, 30 ticks after the bottle switch.
                if (this.iGhostBranDiCounter == 30)
                {
                    SoG.Program.game.xCutsceneMaster.bBreak = false;
                }
            }
            if (this.iGhostBranDiState == 3)
            {
                this.iGhostBranDiCounter++;
                // While frame 0 is showing, the passed ticks are reset to zero.
                if (this.xFloatingRumBottle.xRenderComponent.AsAnimated().GetCurrentAnimation().iRenderedFrame == 0)
                {
                    this.xFloatingRumBottle.xRenderComponent.AsAnimated().fPassedTicks = 0f;
                }
                // After 40 ticks the bottle switches to animation 1 and moves by (14,12). The
                // state-4 block has already run this call, so its 30-tick wait starts on the next
                // call.
                if (this.iGhostBranDiCounter == 40)
                {
                    this.iGhostBranDiState = 4;
                    this.iGhostBranDiCounter = 0;
                    this.xFloatingRumBottle.xRenderComponent.AsAnimated().SwitchAnimation(1);
                    SoG.SortedAnimated sortedAnimated = this.xFloatingRumBottle;
                    sortedAnimated.xTransform.v2Pos = sortedAnimated.xTransform.v2Pos + new Vector2(14f, 12f);
                }
            }
            // This state waits until the ghost's rendered frame reaches 0 or below. No block
            // handles state 0, so the machine idles there.
            if (this.iGhostBranDiState == 2 && this.xGhostBranDi.xRenderComponent.GetCurrentAnimation().iRenderedFrame <= 0)
            {
                this.xGhostBranDi.xRenderComponent.SwitchAnimation(210);
                this.iGhostBranDiState = 0;
            }
            if (this.iGhostBranDiState >= 10)
            {
                this.iGhostBranDiCounter++;
                // Each step raises the pace. Step 0 gives interval 30, duration 30 and a grade
                // from 0 to 0.3. Step 5 (state 15) gives interval 15, duration 20 and a grade from
                // 0.5 to 0.8.
                int step = this.iGhostBranDiState - 10;
                int interval = 30 - step * 3;
                float duration = 30 - step * 2;
                float maxGrade = 0.3f + step * 0.1f;
                // The counter resets when it reaches the duration. Each step's first multiple of
                // the interval comes before or at that reset, so each step fires one particle
                // burst: at tick 30 for step 0 and at tick 15 for step 5.
                if (this.iGhostBranDiCounter % interval == 0)
                {
                    // Next(20) returns 0 to 19, so X falls in the range -10 to +9 around the
                    // ghost. Y falls in the range -25 to -1 around the ghost.
                    Vector2 v2Pos = new Vector2(this.xGhostBranDi.xTransform.v2Pos.X - 10f + SoG.CAS.RandomInVisual.Next(20), this.xGhostBranDi.xTransform.v2Pos.Y - 25f + SoG.CAS.RandomInVisual.Next(25));
                    for (int i = 0; i < 1; i++)
                    {
                        SoG._Effect_MovingAnimated glitter = SoG.Program.game._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(v2Pos, SoG.SortedAnimated.SortedAnimatedEffects.Glitter_Small_Winter, new Vector2(0.1f + (float)SoG.CAS.RandomInVisual.NextDouble() * 0.1f, -1f), 30, 20, new Vector2(1.07f, 0.93f), SoG.RenderMaster.SubRenderLayer.Unregistered));
                        glitter.bMoveOffsetNotPosition = true;
                        glitter.xRenderComponent.fAlpha = 0.5f + (float)SoG.CAS.RandomInVisual.NextDouble() * 0.3f;
                        glitter.xRenderComponent.fVirtualHeight = 200f;
                        SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(v2Pos, SoG.SortedAnimated.SortedAnimatedEffects.Particle_GhostDisappearTrail, SoG.RenderMaster.SubRenderLayer.AboveSorted, SoG.Level.WorldRegion.NotLoaded));
                    }
                    v2Pos = new Vector2(this.xGhostBranDi.xTransform.v2Pos.X - 10f + SoG.CAS.RandomInVisual.Next(20), this.xGhostBranDi.xTransform.v2Pos.Y - 25f + SoG.CAS.RandomInVisual.Next(25));
                    // The orb particle's alpha follows the ghost's alpha, so it is 0.2 while the
                    // ghost is fully opaque.
                    SoG._Effect_MovingAnimated orbParticle = SoG.Program.game._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(v2Pos + new Vector2(0f, -6f), SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall, new Vector2(0f, -0.5f), 100, 0, 0.94f, SoG.RenderMaster.SubRenderLayer.AboveSorted));
                    orbParticle.xRenderComponent.fAlpha = 0.2f * this.xGhostBranDi.xRenderComponent.fAlpha;
                }
                float minGrade = step * 0.1f;
                // The ratio of counter to duration, passed through Percent_RealAndragrad, scales
                // the span from minGrade to maxGrade.
                float whiteGrade = SoG.Utility.Percent_RealAndragrad(iGhostBranDiCounter / duration) * (maxGrade - minGrade) + minGrade;
                this.xGhostBranDi.xRenderComponent.SetEffect(SoG.Program.game.dsxEffects["FlashWhite"], 2);
                // WhiteGrade is written only if FlashWhite is the current effect after SetEffect.
                if (this.xGhostBranDi.xRenderComponent.xEffectWrapper == SoG.Program.game.dsxEffects["FlashWhite"])
                {
                    this.xGhostBranDi.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = whiteGrade;
                }
                if (iGhostBranDiCounter >= duration)
                {
                    // Steps 0 to 4 advance to the next state. Step 5 hands over to the fade in
                    // state 1, which runs in this same call and takes the counter to 1 at once.
                    if (step < 5)
                    {
                        this.iGhostBranDiState++;
                        this.iGhostBranDiCounter = 0;
                    }
                    else
                    {
                        this.iGhostBranDiState = 1;
                        this.iGhostBranDiCounter = 0;
                    }
                }
            }
            if (this.iGhostBranDiState == 1)
            {
                // The fade lasts 200 ticks. At tick 100, progress is 0.5, so the ghost's alpha is
                // 0.5 and half of its cell height is still visible.
                float fadeDuration = 200f;
                this.iGhostBranDiCounter++;
                if (iGhostBranDiCounter >= fadeDuration)
                {
                    this.iGhostBranDiState = 3;
                    this.iGhostBranDiCounter = 0;
                }
                else
                {
                    float progress = iGhostBranDiCounter / fadeDuration;
                    this.xGhostBranDi.xRenderComponent.SetEffect(SoG.Program.game.dsxEffects["FlashWhite"], 2);
                    if (this.xGhostBranDi.xRenderComponent.xEffectWrapper == SoG.Program.game.dsxEffects["FlashWhite"])
                    {
                        float pulseGrade = 1f;
                        int pulseTick = this.iGhostBranDiCounter % 20;
                        // The pulse restarts every 20 ticks. The Min caps the grade at 1 before it
                        // is mapped into the upper half, so the result never exceeds 1.
                        pulseGrade = Math.Min(1f, SoG.Utility.Percent_RealAndragrad(pulseTick / 20f)) * 0.5f + 0.5f;
                        this.xGhostBranDi.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = pulseGrade;
                    }
                    this.xGhostBranDi.xRenderComponent.fAlpha = 1f - progress;
                    if (this.iGhostBranDiCounter % 12 == 0)
                    {
                        SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(this.xGhostBranDi.xTransform.v2Pos + SoG.Utility.RandomizeVector2Direction(SoG.CAS.RandomInVisual) * (float)SoG.CAS.RandomInVisual.NextDouble() * 16f, SoG.SortedAnimated.SortedAnimatedEffects.Particle_GhostDisappearTrail, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
                    }
                    // For example, a cell height of 60 at progress 0.5 gives a visible height of
                    // 30.
                    int visibleHeight = (int)(xGhostBranDi.xRenderComponent.GetCurrentAnimation().iCellHeight * (1f - progress));
                    // The Y override grows as the visible height shrinks, and the render offset on
                    // the next line moves to match. Together they keep the visible part lined up
                    // while the sprite shrinks.
                    this.xGhostBranDi.xRenderComponent.GetCurrentAnimation().iOffsetYOverride = this.xGhostBranDi.xRenderComponent.GetCurrentAnimation().iCellRenderHeight - visibleHeight;
                    this.xGhostBranDi.xRenderComponent.v2OffsetRenderPos.Y = 45 - visibleHeight + 4;
                    // Once 10 or fewer pixels remain visible, particles stop. Only the fade and
                    // the shrinking continue.
                    if (visibleHeight > 10)
                    {
                        // The particles sit along the top edge of the visible part, 11 units below
                        // the ghost's Y minus the visible height.
                        float particleY = (this.xGhostBranDi.xTransform.v2Pos.Y - visibleHeight + 11f);
                        if (this.iGhostBranDiCounter % 12 == 0)
                        {
                            Vector2 v2Pos = new Vector2(this.xGhostBranDi.xTransform.v2Pos.X - 10f + SoG.CAS.RandomInVisual.Next(20), this.xGhostBranDi.xTransform.v2Pos.Y - 25f + SoG.CAS.RandomInVisual.Next(25));
                            v2Pos = new Vector2(this.xGhostBranDi.xTransform.v2Pos.X - 10f + SoG.CAS.RandomInVisual.Next(20), particleY);
                            SoG._Effect_MovingAnimated glitter = SoG.Program.game._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(v2Pos, SoG.SortedAnimated.SortedAnimatedEffects.Glitter_Small_Winter, new Vector2(0.1f + (float)SoG.CAS.RandomInVisual.NextDouble() * 0.1f, -1f), 30, 20, new Vector2(1.07f, 0.93f), SoG.RenderMaster.SubRenderLayer.Unregistered));
                            glitter.bMoveOffsetNotPosition = true;
                            glitter.xRenderComponent.fAlpha = 0.5f + (float)SoG.CAS.RandomInVisual.NextDouble() * 0.3f;
                            glitter.xRenderComponent.fVirtualHeight = 200f;
                            SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(v2Pos, SoG.SortedAnimated.SortedAnimatedEffects.Particle_GhostDisappearTrail, SoG.RenderMaster.SubRenderLayer.AboveSorted, SoG.Level.WorldRegion.NotLoaded));
                            SoG.SortedAnimated orbHit = SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(v2Pos + new Vector2(0f, -6f), SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall, SoG.RenderMaster.SubRenderLayer.AboveSorted, SoG.Level.WorldRegion.NotLoaded));
                            orbHit.xRenderComponent.fAlpha = 0.2f;
                        }
                        for (int i = 0; i < 1; i++)
                        {
                            Vector2 v2Pos = new Vector2(this.xGhostBranDi.xTransform.v2Pos.X - 10f + SoG.CAS.RandomInVisual.Next(20), particleY);
                            // These orb particles are spawned every tick, not every 12 ticks.
                            // Their alpha follows the ghost's fading alpha.
                            SoG._Effect_MovingAnimated orbParticle = SoG.Program.game._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(v2Pos + new Vector2(0f, -6f), SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall, new Vector2(0f, -0.5f), 100, 0, 0.94f, SoG.RenderMaster.SubRenderLayer.AboveSorted));
                            orbParticle.xRenderComponent.fAlpha = 0.2f * this.xGhostBranDi.xRenderComponent.fAlpha;
                        }
                    }
                    // This is called after the override and offset change.
                    this.xGhostBranDi.xRenderComponent.GetCurrentAnimation().UpdateRecCurrentFrame();
                }
            }
        }
    }
}
