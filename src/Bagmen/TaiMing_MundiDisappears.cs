/*
 * Drives a frame-by-frame cutscene effect in which the TaiMing_Mundi NPC flickers white and then
 * fades out. OnInstruction is the outside entry point: instruction 0 starts the flicker in state
 * 10, instruction 1 lets it escalate, and instruction 2 moves that NPC and the one named "mundi"
 * to (0, -1000). Update runs UpdateMundiDisappears only once the twilight-shift story flag is set.
 * That method advances a state machine held in iGhostBranDiState and iGhostBranDiCounter: states
 * 10 to 15 flicker, state 1 fades and shrinks the sprite, states 3 and 4 wait, and state 4 ends by
 * clearing the cutscene master's bBreak.
 */
using System;
using Microsoft.Xna.Framework;
using SoG;

namespace Bagmen
{
    public class TaiMing_MundiDisappears : Bagman
    {
        /// <summary>
        /// Current phase: 0 is idle, 1 is the fade-out, 2 to 4 are waits, and 10 and above flicker
        /// with the value minus 10 as the intensity.
        /// </summary>
        int iGhostBranDiState;
        /// <summary>
        /// Ticks spent in the current phase; every transition below resets it to 0.
        /// </summary>
        int iGhostBranDiCounter;
        /// <summary>
        /// While false, the flicker repeats at its current intensity instead of stepping up.
        /// </summary>
        bool bNowDisappear = false;

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            // Restarts the flicker from intensity 0, replacing whatever phase was running.
            if (byInstructionID == 0)
            {
                iGhostBranDiState = 10;
                iGhostBranDiCounter = 0;
            }
            else if (byInstructionID == 1)
            {
                bNowDisappear = true;
            }
            else if (byInstructionID == 2)
            {
                // Both NPCs are moved to (0, -1000) through SetBoth rather than being removed.
                NPC npcTaiMing = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Mundi] as NPC;
                npcTaiMing.xTransform.SetBoth(new Vector2(0, -1000));

                NPC npcMundi = Program.game.xLevelMaster.dsxNamedEntities["mundi"] as NPC;
                npcMundi.xTransform.SetBoth(new Vector2(0, -1000));
            }
        }

        public override void Update()
        {
            // Nothing advances until the flag is present, so phase and counter stay frozen while
            // it is absent.
            if (CAS.Flags.Contains(FlagCodex.FlagID._MainStory_GhostShip_GotTwilightShift))
                UpdateMundiDisappears();
        }

        public void UpdateMundiDisappears()
        {
            NPC npcTaiMing = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Mundi] as NPC;
            // Phases are tested in the order 4, 3, 2, flicker, 1 within one call. A flicker phase
            // that hands over to state 1 therefore also runs its first fade tick in the same
            // frame, while state 3 reaching 4 waits for the next call.
            if (iGhostBranDiState == 4)
            {
                iGhostBranDiCounter++;

                // After 30 ticks in state 4 the cutscene master's bBreak is cleared and the
                // machine goes idle.
                if (iGhostBranDiCounter == 30)
                {
                    Program.game.xCutsceneMaster.bBreak = false;
                    iGhostBranDiState = 0;
                }
            }

            if (iGhostBranDiState == 3)
            {
                iGhostBranDiCounter++;

                // State 3 is a 40-tick pause between the end of the fade and state 4.
                if (iGhostBranDiCounter == 40)
                {
                    iGhostBranDiState = 4;
                    iGhostBranDiCounter = 0;
                }
            }

            // Switches to animation 210 once the current animation's rendered frame is 0 or below,
            // then goes idle.
            if (iGhostBranDiState == 2 &&
                npcTaiMing.xRenderComponent.GetCurrentAnimation().iRenderedFrame <= 0)
            {
                npcTaiMing.xRenderComponent.SwitchAnimation(210);
                iGhostBranDiState = 0;
            }

            if (iGhostBranDiState >= 10)
            {
                iGhostBranDiCounter++;

                // Intensity runs 0 to 5 for states 10 to 15, and higher intensity bursts more
                // often over a shorter cycle. For example, intensity 0 gives a burst every 30
                // ticks over a 30-tick cycle, and intensity 5 one every 15 ticks over 20.
                int iIntensity = iGhostBranDiState - 10;
                int iMaxBlikkerTimer = 30 - iIntensity * 3;

                float fDuration = 30 - iIntensity * 2;
                float fFadeIn = 0.3f + iIntensity * 0.1f;

                if (iGhostBranDiCounter % iMaxBlikkerTimer == 0)
                {
                    // Next(20) and Next(25) give X in pos.X-10 to pos.X+9 and Y in pos.Y-25 to
                    // pos.Y-1.
                    Vector2 v2Pos = new Vector2(npcTaiMing.xTransform.v2Pos.X - 10 + CAS.RandomInVisual.Next(20), npcTaiMing.xTransform.v2Pos.Y - 25 + CAS.RandomInVisual.Next(25));
                    for (int i = 0; i < 1; i++)
                    {
                        _Effect_MovingAnimated xGlitterEffect = Program.game._EffectMaster_AddEffect(
							new _Effect_MovingAnimated(
								v2Pos,
								SortedAnimated.SortedAnimatedEffects.Glitter_Small_Winter,
								new Vector2(0.1f + (float)CAS.RandomInVisual.NextDouble() * 0.1f, -1),
								30, 20,
								new Vector2(1.07f, 0.93f),
								RenderMaster.SubRenderLayer.Unregistered)
							);

                        xGlitterEffect.bMoveOffsetNotPosition = true;
                        // Glitter alpha is random between 0.5 and 0.8.
                        xGlitterEffect.xRenderComponent.fAlpha = 0.5f + (float)CAS.RandomInVisual.NextDouble() * 0.3f;
                        xGlitterEffect.xRenderComponent.fVirtualHeight = 200f;

                        Program.game._EffectMaster_AddEffect(
							new SortedAnimated(
								v2Pos,
								SortedAnimated.SortedAnimatedEffects.Particle_GhostDisappearTrail, 
								RenderMaster.SubRenderLayer.AboveSorted, 
								Level.WorldRegion.NotLoaded)
							);
                    }

                    v2Pos = new Vector2(npcTaiMing.xTransform.v2Pos.X - 10 + CAS.RandomInVisual.Next(20), npcTaiMing.xTransform.v2Pos.Y - 25 + CAS.RandomInVisual.Next(25));
                    _Effect_MovingAnimated xParticle = Program.game._EffectMaster_AddEffect(
						new _Effect_MovingAnimated(
							v2Pos + new Vector2(0, -6),
							SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall,
							new Vector2(0, -0.5f),
							100,
							0, 0.94f,
							RenderMaster.SubRenderLayer.AboveSorted)
						);

                    // Scaled by the NPC's current alpha so these particles dim along with it.
                    xParticle.xRenderComponent.fAlpha = 0.2f * npcTaiMing.xRenderComponent.fAlpha;
                }

                // fFadeIn minus fCurrentFade is 0.3 at every intensity, so WhiteGrade is a floor
                // of 0.1 per level plus 0.3 times Percent_RealAndragrad of counter/fDuration. At
                // intensity 2 that is 0.2 plus 0.3 times the curve.
                float fCurrentFade = iIntensity * 0.1f;
                float fCurrentWhiteness = Utility.Percent_RealAndragrad(iGhostBranDiCounter / fDuration) * (fFadeIn - fCurrentFade) + fCurrentFade;

                npcTaiMing.xRenderComponent.SetEffect(Program.game.dsxEffects["FlashWhite"], 2);
                // WhiteGrade is written only if FlashWhite is the effect on the render component
                // after the SetEffect call.
                if (npcTaiMing.xRenderComponent.xEffectWrapper == Program.game.dsxEffects["FlashWhite"])
                    npcTaiMing.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fCurrentWhiteness;

                // At the end of a cycle without bNowDisappear the counter restarts at the same
                // intensity. With it, the state steps from 10 up to 15 and then jumps to the
                // fade-out state 1.
                if (iGhostBranDiCounter >= fDuration)
                {
                    if (!bNowDisappear)
                    {
                        iGhostBranDiCounter = 0;
                        return;
                    }

                    if (iIntensity < 5)
                    {
                        iGhostBranDiState = iGhostBranDiState + 1;
                        iGhostBranDiCounter = 0;
                    }
                    else
                    {
                        iGhostBranDiState = 1;
                        iGhostBranDiCounter = 0;
                    }
                }
            }

            if (iGhostBranDiState == 1)
            {
                // The fade lasts 200 ticks; per runs from 0 to just under 1 and drives both alpha
                // and the visible height.
                float fCounterMax = 200;
                iGhostBranDiCounter++;
                if (iGhostBranDiCounter >= fCounterMax)
                {
                    iGhostBranDiState = 3;
                    iGhostBranDiCounter = 0;
                    return;
                }

                float per = iGhostBranDiCounter / fCounterMax;

                npcTaiMing.xRenderComponent.SetEffect(Program.game.dsxEffects["FlashWhite"], 2);
                if (npcTaiMing.xRenderComponent.xEffectWrapper == Program.game.dsxEffects["FlashWhite"])
                {
                    float fWhiteness = 1;

                    // WhiteGrade pulses on a 20-tick period, capped at 1 before being mapped to
                    // 0.5 plus half of it, so it never exceeds 1.
                    int i = iGhostBranDiCounter % 20;
                    fWhiteness = Math.Min(1, Utility.Percent_RealAndragrad(i / 20f)) * 0.5f + 0.5f;

                    npcTaiMing.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fWhiteness;
                }

                npcTaiMing.xRenderComponent.fAlpha = 1f - per;

                if (iGhostBranDiCounter % 12 == 0)
                {
                    // Every 12 ticks a trail particle appears up to 16 units from the NPC in a
                    // random direction.
                    Program.game._EffectMaster_AddEffect(
						new SortedAnimated(
                            npcTaiMing.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * 16,
                            SortedAnimated.SortedAnimatedEffects.Particle_GhostDisappearTrail, 
							RenderMaster.SubRenderLayer.Unregistered,
							Level.WorldRegion.NotLoaded)
						);
                }

                // middle shrinks with per, and both offsets are recomputed from it each tick. If
                // iCellHeight were 60, tick 100 gives per 0.5 and middle 30, so
                // v2OffsetRenderPos.Y becomes 48 - 30 + 4 = 22.
                int middle = (int)(npcTaiMing.xRenderComponent.GetCurrentAnimation().iCellHeight * (1f - per));
                npcTaiMing.xRenderComponent.GetCurrentAnimation().iOffsetYOverride = npcTaiMing.xRenderComponent.GetCurrentAnimation().iCellRenderHeight - middle;
                npcTaiMing.xRenderComponent.v2OffsetRenderPos.Y = 48 - middle + 4;

                // Once middle is 10 or less the edge effects stop, while alpha keeps falling.
                if (middle > 10)
                {
                    // Effects here spawn along this line, which is the NPC's Y minus middle plus
                    // 11 and so moves as middle shrinks.
                    float middlepos = npcTaiMing.xTransform.v2Pos.Y - middle + 11;

                    if (iGhostBranDiCounter % 12 == 0)
                    {
                        Vector2 v2Pos = new Vector2(npcTaiMing.xTransform.v2Pos.X - 10 + CAS.RandomInVisual.Next(20), npcTaiMing.xTransform.v2Pos.Y - 25 + CAS.RandomInVisual.Next(25));
                        v2Pos = new Vector2(npcTaiMing.xTransform.v2Pos.X - 10 + CAS.RandomInVisual.Next(20), middlepos);

                        _Effect_MovingAnimated xGlitterEffect = Program.game._EffectMaster_AddEffect(
							new _Effect_MovingAnimated(
								v2Pos,
								SortedAnimated.SortedAnimatedEffects.Glitter_Small_Winter,
								new Vector2(0.1f + (float)CAS.RandomInVisual.NextDouble() * 0.1f, -1), 
								30,
								20,
								new Vector2(1.07f, 0.93f),
								RenderMaster.SubRenderLayer.Unregistered)
							);

                        xGlitterEffect.bMoveOffsetNotPosition = true;
                        xGlitterEffect.xRenderComponent.fAlpha = 0.5f + (float)CAS.RandomInVisual.NextDouble() * 0.3f;
                        xGlitterEffect.xRenderComponent.fVirtualHeight = 200f;

                        Program.game._EffectMaster_AddEffect(
							new SortedAnimated(v2Pos,
							SortedAnimated.SortedAnimatedEffects.Particle_GhostDisappearTrail, 
							RenderMaster.SubRenderLayer.AboveSorted,
							Level.WorldRegion.NotLoaded));

                        SortedAnimated xParticle = Program.game._EffectMaster_AddEffect(
							new SortedAnimated(
								v2Pos + new Vector2(0, -6),
								SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall,
								RenderMaster.SubRenderLayer.AboveSorted,
								Level.WorldRegion.NotLoaded)
							);

                        // Unlike the moving particles, this one keeps a fixed alpha of 0.2
                        // whatever the NPC's fade.
                        xParticle.xRenderComponent.fAlpha = 0.2f;
                    }

                    for (int i = 0; i < 1; i++)
                    {
                        // One rising particle is spawned per tick along the edge line.
                        Vector2 v2Pos = new Vector2(npcTaiMing.xTransform.v2Pos.X - 10 + CAS.RandomInVisual.Next(20), middlepos);
                        _Effect_MovingAnimated xParticle = Program.game._EffectMaster_AddEffect(
							new _Effect_MovingAnimated(
								v2Pos + new Vector2(0, -6),
								SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall,
								new Vector2(0, -0.5f),
								100,
								0, 0.94f,
								RenderMaster.SubRenderLayer.AboveSorted)
							);

                        xParticle.xRenderComponent.fAlpha = 0.2f * npcTaiMing.xRenderComponent.fAlpha;
                    }
                }

                npcTaiMing.xRenderComponent.GetCurrentAnimation().UpdateRecCurrentFrame();
            }
        }
    }
}
