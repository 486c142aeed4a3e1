/*
 * Drives a water area's scenery in two time periods: ambient sounds, props switched on a time
 * swap, a one-time intro cutscene, and a staged raise or lower of the water. ChangeWaterState
 * refuses to start while a change is running, registers colTrollDamTransferBlock and hands off to
 * RaiseWater or LowerWater. From then on, each UpdateWater call advances one tick of shared
 * counters. iPrepareWaterChange runs a preparation phase whose sign picks the direction, then sets
 * iInWaterChange to 1 or -1, which shifts the water pieces by 0.34 per tick for 94 ticks before
 * WaterChangeComplete unregisters the collider. SpawnFoam, fed by GetRandomWaterEffect, scatters
 * splash effects along the moving edges, and iPostSpawnFoam adds a short trail of drops after a
 * rise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;
using Quests;

namespace Bagmen
{
    public partial class TaiMing_Zone02 : Bagman
    {
        public void StartWaterfallSound()
        {
            // The null check makes this run once; later calls keep the existing cues instead of
            // stacking a second waterfall loop.
            if (cueWaterFallNoise == null)
            {
                cueWaterFallNoise = Program.game.xSoundSystem.PlayCue("WaterfallLoop", new Vector2(1306, 10921), 1.4f);
                // Duplicates are allowed only around the two Sprinkler cues, so the second one
                // plays even though it shares the cue name; the flag is reset at once so later
                // PlayCue calls keep the default.
                SoundSystem.AllowDuplicateCues = true;
                cueSprinklerLeft = Program.game.xSoundSystem.PlayCue("Sprinkler", new Vector2(226, 10653));
                cueSprinklerRight = Program.game.xSoundSystem.PlayCue("Sprinkler", new Vector2(314, 10653));
                SoundSystem.AllowDuplicateCues = false;
            }
        }

        /// <summary>
        /// Shows either the present or the past version of the keg spot, depending on where the keg
        /// stands, and sets the hotspot flag to match.
        /// </summary>
        public void OnTimeSwapInBasement()
        {
            // The keg's position picks the period: X below 10360 and Y above 222 counts as the
            // present, anything else as the past. For example, a keg at (10000, 300) takes the
            // present branch, and one at (10400, 300) takes the past branch.
            if (xPresentKeg.xTransform.v2Pos.X < 10360f && xPresentKeg.xTransform.v2Pos.Y > 222f)
            {
                // === PRESENT
                CAS.Flags.Add(FlagCodex.FlagID._TaiMing_Zone02_DocksDustyHotspot_Taken);
                // Wine stain and keg are mutually exclusive: each branch sets one to full alpha
                // and the other to zero.
                xWineStain.xRenderComponent.fAlpha = 0f;
                xPresentKeg.xRenderComponent.fAlpha = 1f;

                Quest TheThousandYearAle = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._MainQuest_TaiMing_TheThousandYearAle);
                // The marker shows only while that quest is active, still on objective group 0,
                // and the "al2" session string flag is absent; otherwise it keeps whatever alpha
                // it had.
                if (TheThousandYearAle != null && TheThousandYearAle.byCurrentObjectiveGroup == 0 && !Program.game.xGameSessionData.hsActiveStringFlags.Contains("al2"))
                {
                    xBeerKegQuestUpdate.xRenderComponent.fAlpha = 1f;
                }
            }
            else
            {
                // === PAST
                CAS.Flags.Remove(FlagCodex.FlagID._TaiMing_Zone02_DocksDustyHotspot_Taken);
                xPresentKeg.xRenderComponent.fAlpha = 0f;
                xWineStain.xRenderComponent.fAlpha = 1f;
                // In the past branch the marker is hidden only if it exists.
                if (xBeerKegQuestUpdate != null)
                {
                    xBeerKegQuestUpdate.xRenderComponent.fAlpha = 0f;
                }
            }
        }

        /// <summary>
        /// Plays the intro cutscene on the first swap only, tracked by the _MTZ2_Start flag in
        /// session data.
        /// </summary>
        public void OnFirstTimeSwap()
        {
            // First time here
            if (!Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MTZ2_Start))
            {
                // The flag is added before the cutscene loads, so every later swap finds it and
                // skips the intro.
                Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._MTZ2_Start);
                Program.game.xCutsceneMaster.LoadCutscene(SoG.CutsceneLibrary.CutsceneID._MainStory_TaiMing_FirstBackZone02_TessenIntro);
            }
        }

        /// <summary>
        /// Picks an effect in two steps: Next(4) gives a 1-in-4 chance of a drop and 3-in-4 of a
        /// foam particle, then Next(5) picks one of five variants A to E. Each drop thus has a 1/20
        /// chance and each foam particle 3/20.
        /// </summary>
        public SortedAnimated.SortedAnimatedEffects GetRandomWaterEffect()
        {
            int i = CAS.RandomInVisual.Next(4);
            // DropA is only a fallback; both switches cover every value Next(5) can return, so the
            // default cases never change it.
            SortedAnimated.SortedAnimatedEffects saeChosen = SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_Waterfall_DropA;
            if(i == 0)
            {
                // Water drop
                int j = CAS.RandomInVisual.Next(5);
                switch (j)
                {
                    case 0:
                        saeChosen = SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_Waterfall_DropA;
                        break;
                    case 1:
                        saeChosen = SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_Waterfall_DropB;
                        break;
                    case 2:
                        saeChosen = SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_Waterfall_DropC;
                        break;
                    case 3:
                        saeChosen = SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_Waterfall_DropD;
                        break;
                    case 4:
                        saeChosen = SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_Waterfall_DropE;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // Particle
                int j = CAS.RandomInVisual.Next(5);
                switch (j)
                {
                    case 0:
                        saeChosen = SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_Waterfall_ParticleFoamA;
                        break;
                    case 1:
                        saeChosen = SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_Waterfall_ParticleFoamB;
                        break;
                    case 2:
                        saeChosen = SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_Waterfall_ParticleFoamC;
                        break;
                    case 3:
                        saeChosen = SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_Waterfall_ParticleFoamD;
                        break;
                    case 4:
                        saeChosen = SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_Waterfall_ParticleFoamE;
                        break;
                    default:
                        break;
                }
            }
            return saeChosen;
        }

        /// <summary>
        /// Spawns splash effects along the edges of lxWaterParts entries 0, 1 and 2, which must
        /// exist. Each point spawns independently. v2Move is the drift that lets effects follow the
        /// water, fAlpha sets every effect's opacity, and when bAllowDrop is false, foam particles
        /// are skipped and only drop effects spawn.
        /// </summary>
        public void SpawnFoam(Vector2 v2Move, float fAlpha = 1f, bool bAllowDrop = true)
        {
            List<Vector2> lv2Points = new List<Vector2>();

            // Points are offsets from the piece's rendered corner, so adding v2OffsetRenderPos
            // makes them follow the piece's current shifted position.
            Vector2 v2WaterCorner = lxWaterParts[0].xTransform.v2Pos + lxWaterParts[0].xRenderComponent.v2OffsetRenderPos;

            // Fifty offsets trace this edge from X 4 to 177; the ones at Y 6 sit five units below
            // the rest.
            lv2Points.Add(new Vector2(4, 1) + v2WaterCorner);
            lv2Points.Add(new Vector2(6, 6) + v2WaterCorner);
            lv2Points.Add(new Vector2(10, 6) + v2WaterCorner);
            lv2Points.Add(new Vector2(14, 6) + v2WaterCorner);
            lv2Points.Add(new Vector2(16, 1) + v2WaterCorner);
            lv2Points.Add(new Vector2(20, 1) + v2WaterCorner);
            lv2Points.Add(new Vector2(25, 1) + v2WaterCorner);
            lv2Points.Add(new Vector2(26, 6) + v2WaterCorner);
            lv2Points.Add(new Vector2(30, 6) + v2WaterCorner);
            lv2Points.Add(new Vector2(33, 6) + v2WaterCorner);
            lv2Points.Add(new Vector2(36, 6) + v2WaterCorner);
            lv2Points.Add(new Vector2(39, 1) + v2WaterCorner);
            lv2Points.Add(new Vector2(44, 1) + v2WaterCorner);
            lv2Points.Add(new Vector2(49, 1) + v2WaterCorner);
            lv2Points.Add(new Vector2(54, 1) + v2WaterCorner);
            lv2Points.Add(new Vector2(59, 1) + v2WaterCorner);
            lv2Points.Add(new Vector2(62, 1) + v2WaterCorner);
            lv2Points.Add(new Vector2(67, 1) + v2WaterCorner);
            lv2Points.Add(new Vector2(71, 1) + v2WaterCorner);
            lv2Points.Add(new Vector2(75, 1) + v2WaterCorner);
            lv2Points.Add(new Vector2(79, 1) + v2WaterCorner);
            lv2Points.Add(new Vector2(82, 1) + v2WaterCorner);
            lv2Points.Add(new Vector2(85, 1) + v2WaterCorner);
            lv2Points.Add(new Vector2(89, 1) + v2WaterCorner);
            lv2Points.Add(new Vector2(93, 1) + v2WaterCorner);
            lv2Points.Add(new Vector2(96, 1) + v2WaterCorner);
            lv2Points.Add(new Vector2(100, 1) + v2WaterCorner);
            lv2Points.Add(new Vector2(104, 1) + v2WaterCorner);
            lv2Points.Add(new Vector2(107, 1) + v2WaterCorner);
            lv2Points.Add(new Vector2(110, 1) + v2WaterCorner);
            lv2Points.Add(new Vector2(114, 1) + v2WaterCorner);
            lv2Points.Add(new Vector2(118, 1) + v2WaterCorner);
            lv2Points.Add(new Vector2(123, 1) + v2WaterCorner);
            lv2Points.Add(new Vector2(127, 1) + v2WaterCorner);
            lv2Points.Add(new Vector2(131, 1) + v2WaterCorner);
            lv2Points.Add(new Vector2(135, 1) + v2WaterCorner);
            lv2Points.Add(new Vector2(139, 1) + v2WaterCorner);
            lv2Points.Add(new Vector2(142, 1) + v2WaterCorner);
            lv2Points.Add(new Vector2(146, 1) + v2WaterCorner);
            lv2Points.Add(new Vector2(149, 1) + v2WaterCorner);
            lv2Points.Add(new Vector2(152, 1) + v2WaterCorner);
            lv2Points.Add(new Vector2(155, 1) + v2WaterCorner);
            lv2Points.Add(new Vector2(156, 6) + v2WaterCorner);
            lv2Points.Add(new Vector2(160, 6) + v2WaterCorner);
            lv2Points.Add(new Vector2(163, 6) + v2WaterCorner);
            lv2Points.Add(new Vector2(166, 6) + v2WaterCorner);
            lv2Points.Add(new Vector2(168, 1) + v2WaterCorner);
            lv2Points.Add(new Vector2(171, 1) + v2WaterCorner);
            lv2Points.Add(new Vector2(174, 1) + v2WaterCorner);
            lv2Points.Add(new Vector2(177, 6) + v2WaterCorner);

            foreach (Vector2 v2Pos in lv2Points)
            {
                // Next(3) is 0 one time in three, so about two thirds of the points spawn an
                // effect on each call.
                if (CAS.RandomInVisual.Next(3) != 0)
                {
                    SortedAnimated.SortedAnimatedEffects saeEffect = GetRandomWaterEffect();
                    Vector2 v2Direction = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                    // Adding 1 to Y biases the random direction toward positive Y, which is down
                    // the screen.
                    v2Direction.Y = v2Direction.Y + 1;
                    // Effects ordered before ParticleFoamA in the enum are treated as drops: they
                    // get no random motion and move only by v2Move. Foam particles keep the random
                    // direction, or are skipped entirely when bAllowDrop is false.
                    if ((int)saeEffect < (int)SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_Waterfall_ParticleFoamA)
                    {
                        v2Direction = Vector2.Zero;
                    }
                    else if(!bAllowDrop)
                    {
                        continue;
                    }
                    // Velocity is 0.2 of the random direction plus v2Move, with v2Move's sign set
                    // by the change direction. While iInWaterChange is zero or positive, v2Move is
                    // negated, so (0, 0.34) becomes (0, -0.34) and matches the water pieces'
                    // upward shift of 0.34 per tick. While lowering, it stays positive.
                    _Effect_MovingAnimated xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                        v2Pos + new Vector2(0, 2) + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 1,
                        saeEffect,
                        (v2Direction * 0.2f) + v2Move * (iInWaterChange < 0 ? 1 : -1),
                        100,
                        0,
                        1f,
                        RenderMaster.SubRenderLayer.Sorted));
                    // Each edge uses its own virtual height: -50 here, then 40 and 100 for the
                    // later two.
                    xEffect.xRenderComponent.fVirtualHeight = -50f;
                    xEffect.xRenderComponent.fAlpha = fAlpha;
                }
            }

            lv2Points.Clear();
            // This piece's corner uses its position alone; its render offset is instead copied
            // onto each effect below, which lands on the same on-screen point.
            v2WaterCorner = lxWaterParts[1].xTransform.v2Pos;
            lv2Points.Add(new Vector2(174, 2) + v2WaterCorner);
            lv2Points.Add(new Vector2(176, 4) + v2WaterCorner);
            lv2Points.Add(new Vector2(179, 6) + v2WaterCorner);
            lv2Points.Add(new Vector2(181, 8) + v2WaterCorner);
            lv2Points.Add(new Vector2(183, 11) + v2WaterCorner);
            lv2Points.Add(new Vector2(184, 13) + v2WaterCorner);
            lv2Points.Add(new Vector2(186, 14) + v2WaterCorner);
            lv2Points.Add(new Vector2(188, 15) + v2WaterCorner);
            lv2Points.Add(new Vector2(191, 17) + v2WaterCorner);
            lv2Points.Add(new Vector2(195, 19) + v2WaterCorner);
            lv2Points.Add(new Vector2(198, 20) + v2WaterCorner);
            lv2Points.Add(new Vector2(200, 21) + v2WaterCorner);
            foreach (Vector2 v2Pos in lv2Points)
            {
                if (CAS.RandomInVisual.Next(3) != 0)
                {
                    SortedAnimated.SortedAnimatedEffects saeEffect = GetRandomWaterEffect();
                    Vector2 v2Direction = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                    v2Direction.Y = v2Direction.Y + 1;
                    // Flipping a positive X keeps foam on this sloped edge drifting toward
                    // negative X only.
                    if (v2Direction.X > 0)
                    {
                        v2Direction.X = v2Direction.X * -1;
                    }
                    if ((int)saeEffect < (int)SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_Waterfall_ParticleFoamA)
                    {
                        v2Direction = Vector2.Zero;
                    }
                    else if (!bAllowDrop)
                    {
                        continue;
                    }
                    _Effect_MovingAnimated xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                        v2Pos,
                        saeEffect,
                        (v2Direction * 0.2f) + v2Move * (iInWaterChange < 0 ? 1 : -1),
                        100,
                        0,
                        1f,
                        RenderMaster.SubRenderLayer.Sorted));
                    xEffect.xRenderComponent.fVirtualHeight = 40f;
                    xEffect.xRenderComponent.fAlpha = fAlpha;
                    // Vector2 is a struct, so this copies the piece's offset at spawn time; the
                    // effect follows later shifts of the piece only through its velocity.
                    xEffect.xRenderComponent.v2OffsetRenderPos = lxWaterParts[1].xRenderComponent.v2OffsetRenderPos;
                }
            }

            lv2Points.Clear();
            // As on the first edge, this corner includes the render offset.
            v2WaterCorner = lxWaterParts[2].xTransform.v2Pos + lxWaterParts[2].xRenderComponent.v2OffsetRenderPos;
            // Twenty-seven points step down a slope from (198, 2) to (276, 23).
            lv2Points.Add(new Vector2(198, 2) + v2WaterCorner);
            lv2Points.Add(new Vector2(200, 4) + v2WaterCorner);
            lv2Points.Add(new Vector2(202, 4) + v2WaterCorner);
            lv2Points.Add(new Vector2(204, 5) + v2WaterCorner);
            lv2Points.Add(new Vector2(207, 6) + v2WaterCorner);
            lv2Points.Add(new Vector2(210, 8) + v2WaterCorner);
            lv2Points.Add(new Vector2(213, 8) + v2WaterCorner);
            lv2Points.Add(new Vector2(216, 8) + v2WaterCorner);
            lv2Points.Add(new Vector2(218, 10) + v2WaterCorner);
            lv2Points.Add(new Vector2(220, 12) + v2WaterCorner);
            lv2Points.Add(new Vector2(224, 12) + v2WaterCorner);
            lv2Points.Add(new Vector2(228, 12) + v2WaterCorner);
            lv2Points.Add(new Vector2(231, 11) + v2WaterCorner);
            lv2Points.Add(new Vector2(235, 11) + v2WaterCorner);
            lv2Points.Add(new Vector2(237, 12) + v2WaterCorner);
            lv2Points.Add(new Vector2(240, 13) + v2WaterCorner);
            lv2Points.Add(new Vector2(242, 15) + v2WaterCorner);
            lv2Points.Add(new Vector2(245, 17) + v2WaterCorner);
            lv2Points.Add(new Vector2(248, 19) + v2WaterCorner);
            lv2Points.Add(new Vector2(252, 19) + v2WaterCorner);
            lv2Points.Add(new Vector2(255, 20) + v2WaterCorner);
            lv2Points.Add(new Vector2(258, 20) + v2WaterCorner);
            lv2Points.Add(new Vector2(262, 21) + v2WaterCorner);
            lv2Points.Add(new Vector2(266, 21) + v2WaterCorner);
            lv2Points.Add(new Vector2(269, 22) + v2WaterCorner);
            lv2Points.Add(new Vector2(271, 22) + v2WaterCorner);
            lv2Points.Add(new Vector2(276, 23) + v2WaterCorner);
            foreach (Vector2 v2Pos in lv2Points)
            {
                if (CAS.RandomInVisual.Next(3) != 0)
                {
                    SortedAnimated.SortedAnimatedEffects saeEffect = GetRandomWaterEffect();
                    Vector2 v2Direction = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                    v2Direction.Y = v2Direction.Y + 1;
                    if (v2Direction.X > 0)
                    {
                        v2Direction.X = v2Direction.X * -1;
                    }
                    if ((int)saeEffect < (int)SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_Waterfall_ParticleFoamA)
                    {
                        v2Direction = Vector2.Zero;
                    }
                    else if (!bAllowDrop)
                    {
                        continue;
                    }
                    _Effect_MovingAnimated xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                        v2Pos,
                        saeEffect,
                        (v2Direction * 0.2f) + v2Move * (iInWaterChange < 0 ? 1 : -1),
                        100,
                        0,
                        1f,
                        RenderMaster.SubRenderLayer.Sorted));
                    xEffect.xRenderComponent.fVirtualHeight = 100f;
                    xEffect.xRenderComponent.fAlpha = fAlpha;
                }
            }
        }

        /// <summary>
        /// Advances every running water animation by one tick per call, so it must be called
        /// repeatedly for a raise or lower to finish. Three counters are handled in order: the
        /// trailing foam, the preparation phase, then the moving phase.
        /// </summary>
        public void UpdateWater()
        {
            if(iPostSpawnFoam > 0)
            {
                // The gap between foam bursts widens as the counter grows. Traced through, bursts
                // fire at counts 1, 5, 11 and 13 (intervals 3, 4, 5 and 6) with alphas 0.95, 0.75,
                // 0.45 and 0.35; no count from 14 to 29 leaves remainder 1.
                int iFoamWaitInterval = (iPostSpawnFoam / 4) + 3;
                if(iPostSpawnFoam % iFoamWaitInterval == 1)
                {
                    // Zero drift and bAllowDrop false, so this trail is drops only, fading as the
                    // count grows.
                    SpawnFoam(Vector2.Zero, 1f - (iPostSpawnFoam/20f), false);
                }
                iPostSpawnFoam++;
                // The counter runs 1 through 29 and stops on reaching 30.
                if(iPostSpawnFoam == 30)
                {
                    iPostSpawnFoam = 0;
                }
            }

            #region Preparation
            // A positive value is a raise in preparation: it counts up each call, shows the past
            // waterfall at 29 and starts the rise at 38.
            if (iPrepareWaterChange > 0)
            {
                iPrepareWaterChange++;
                if(iPrepareWaterChange == 29)
                {
                    foreach (SortedAnimated sa in lxWaterfallParts_Past)
                    {
                        sa.xRenderComponent.fAlpha = 1f;
                    }
                    xWaterfallEndFoam.xRenderComponent.fAlpha = 1f;
                    xWaterfallRings.xRenderComponent.fAlpha = 1f;
                    rcWaterfallBlock.fAlpha = 1f;

                    // Offsets are reset to 0 because the rise subtracts from them every tick, and
                    // the render-height code below reads the rings' offset as the water level.
                    xWaterfallRings.xRenderComponent.v2OffsetRenderPos.Y = 0;
                    xWaterfallEndFoam.xRenderComponent.v2OffsetRenderPos.Y = 0;
                    rcWaterfallBlock.v2OffsetRenderPos.Y = 0;
                }
                if(iPrepareWaterChange == 38)
                {
                    iPrepareWaterChange = 0;
                    // Setting 1 here lets the moving block below run its first tick in this same
                    // call.
                    iInWaterChange = 1;
                }
            }
            // A negative value is a lower in preparation, counting down. At -17 the end foam
            // vanishes and the rings fade over 20. At -32, lxVattenkanter fade over 15 and the
            // lowering starts at -1.
            if(iPrepareWaterChange < 0)
            {
                iPrepareWaterChange--;
                if(-iPrepareWaterChange == 17)
                {
                    xWaterfallEndFoam.xRenderComponent.fAlpha = 0f;
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xWaterfallRings.xRenderComponent, 20, 1f, 0f));
                }
                if(-iPrepareWaterChange == 32)
                {
                    for (int i = 0; i < lxVattenkanter.Count; i++)
                    {
                        Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(lxVattenkanter[i].xRenderComponent, 15, 1f, 0f), false);
                    }
                    iPrepareWaterChange = 0;
                    iInWaterChange = -1;
                }
            }
            #endregion
            // Zero means no change is running.
            if (iInWaterChange == 0)
            {
                return;
            }

            #region Water Moving

            // 34/100 gives 0.34 per tick. (int)(32 / 0.34) truncates 94.1 to 94 ticks, so a full
            // change shifts the pieces by 94 × 0.34 = 31.96, just under 32.
            float fPerChange = 34 / 100f;
            int iTicksPerWave = (int)(32f / fPerChange);
            int iWait = Math.Abs(iInWaterChange);
            //spawn foam
            if (iWait % 3 == 1)
            {
                // Foam spawns on every third tick (iWait 1, 4, 7 and so on): during a rise only
                // after tick 15, and during a lower only while iWait is below 70.
                if (iInWaterChange > 15 || (iInWaterChange < 0 && iInWaterChange > -10 * 7))
                {
                    Vector2 v2Move = new Vector2(0f, fPerChange);
                    // During the last ticks of a rise (above 82), the foam no longer drifts with
                    // the water.
                    if (iInWaterChange > iTicksPerWave - 12)
                    {
                        v2Move = Vector2.Zero;
                    }
                    float fAlpha = 1f;
                    // While lowering, foam fades over its last stretch with alpha = 1 - (iWait -
                    // 55)/15, so the spawning ticks 58, 61, 64 and 67 get 0.8, 0.6, 0.4 and 0.2.
                    if (iInWaterChange < 0 && iInWaterChange > (-10 * 7) && iWait > 55)
                    {
                        fAlpha = 1f - ((iWait - 55f)/15f);
                    }
                    // The last argument is true for every lowering tick and for rising ticks below
                    // 74; after that, only drops spawn.
                    SpawnFoam(v2Move, fAlpha, (iInWaterChange < iTicksPerWave - 20));
                }
            }

            float fAlphaStepSize = 1f;
            if(iInWaterChange > 0)
            {
                // Alpha ramps three times faster than the tick count and is capped at 1: tick 10
                // gives 10/94 × 3 ≈ 0.32, and from tick 32 (≈1.02) on it stays at 1.
                float fAlphaLevel = iInWaterChange / (float)iTicksPerWave;
                fAlphaLevel = fAlphaStepSize * fAlphaLevel;
                fAlphaLevel *= 3;
                if(fAlphaLevel > fAlphaStepSize)
                {
                    fAlphaLevel = fAlphaStepSize;
                }
                foreach (StaticEnvironment se in lxWaterParts)
                {
                    // Subtracting from Y moves the pieces up the screen by 0.34 per tick.
                    se.xRenderComponent.v2OffsetRenderPos.Y -= fPerChange;
                    se.xRenderComponent.fAlpha = fAlphaLevel;
                }
                foreach (SortedAnimated sa in lxWaterDetailsNearDam)
                {
                    // Details near the dam stay at 70% of the water's alpha.
                    sa.xRenderComponent.fAlpha = fAlphaLevel * 0.7f;
                }
                xWaterfallRings.xRenderComponent.v2OffsetRenderPos.Y -= fPerChange;
                xWaterfallEndFoam.xRenderComponent.v2OffsetRenderPos.Y -= fPerChange;
                rcWaterfallBlock.v2OffsetRenderPos.Y -= fPerChange;
                rcPastDamWaterShadows.v2OffsetRenderPos.Y -= fPerChange;
                rcPastDamWaterShadowsMid.v2OffsetRenderPos.Y -= fPerChange;
                rcPastDamWaterShadowsBot.v2OffsetRenderPos.Y -= fPerChange;
                foreach (SortedAnimated sa in lxWaterDetailsNearDam)
                {
                    sa.xRenderComponent.v2OffsetRenderPos.Y -= fPerChange;
                }
                // Midway through the rise (tick 48), the three dam shadows begin fading in over 40
                // and get new virtual heights.
                if(iInWaterChange == 48)
                {
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(rcPastDamWaterShadows, 40, 1f, 0f, 0));
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(rcPastDamWaterShadowsMid, 40, 1f, 0f, 0));
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(rcPastDamWaterShadowsBot, 40, 1f, 0f, 0));
                    rcPastDamWaterShadows.fVirtualHeight = -60;
                    rcPastDamWaterShadowsMid.fVirtualHeight = 60;
                    rcPastDamWaterShadowsBot.fVirtualHeight = 30;
                }

                #region Waterfall render heights
                // The rings' offset serves as the water level: it was zeroed at preparation step
                // 29 and drops by 0.34 per rising tick. At tick 40 it is about -13.6, so iWaterY
                // is 13 + 2 = 15.
                int iWaterY = (int)(-xWaterfallRings.xRenderComponent.v2OffsetRenderPos.Y) + 2;
                // Waterfall part 2 covers the first 11 levels and part 1 the next 21, and each
                // cell height shrinks to 0 as the level passes it. With iWaterY at 15, part 2 is 0
                // and part 1 is 21 - 4 = 17; from iWaterY 32 on, both are 0.
                if (iWaterY >= 11)
                {
                    lxWaterfallParts_Past[2].xRenderComponent.AsAnimated().dixAnimations[0].iCellRenderHeight = 0;
                }
                else
                {
                    lxWaterfallParts_Past[2].xRenderComponent.AsAnimated().dixAnimations[0].iCellRenderHeight = 11 - iWaterY;
                }
                if(iWaterY >= 32)
                {
                    lxWaterfallParts_Past[1].xRenderComponent.AsAnimated().dixAnimations[0].iCellRenderHeight = 0;
                }
                else
                {
                    lxWaterfallParts_Past[1].xRenderComponent.AsAnimated().dixAnimations[0].iCellRenderHeight = 21 - (iWaterY - 11);
                }
                #endregion

                // The increment follows the tick's work, so the call that works tick 93 raises the
                // counter to 94 and completes the change.
                iInWaterChange++;
                if(iInWaterChange >= iTicksPerWave)
                {
                    iInWaterChange = 0;
                    // Completion swaps the separate wall and water pieces for the two backgrounds.
                    // It hides every past waterfall part except index 0 and restores the cell
                    // heights to their full 21 and 11, so the next change starts from them.
                    xBkgWithWater_Past.fAlpha = 1;
                    xBkgWithWater_Present.fAlpha = 1;
                    HideWaterStuff();
                    for (int i = 1; i < lxWaterfallParts_Past.Count; i++)
                    {
                        lxWaterfallParts_Past[i].xRenderComponent.fAlpha = 0f;
                    }
                    lxWaterfallParts_Past[1].xRenderComponent.AsAnimated().dixAnimations[0].iCellRenderHeight = 21;
                    lxWaterfallParts_Past[2].xRenderComponent.AsAnimated().dixAnimations[0].iCellRenderHeight = 11;
                    rcWaterfallBlock.fAlpha = 0f;
                    // Starts the trailing foam handled at the top of the next calls.
                    iPostSpawnFoam = 1;
                    WaterChangeComplete();

                    // lxVattenkanter fade back in, mirroring the fade-out done when a lower
                    // begins.
                    for (int i = 0; i < lxVattenkanter.Count; i++)
                    {
                        Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(lxVattenkanter[i].xRenderComponent, 20, 1f, 0f, 0), false);
                        lxVattenkanter[i].xRenderComponent.fVirtualHeight = -50;
                    }

                    rcPastDamWaterShadows.fVirtualHeight = -60;
                    rcPastDamWaterShadowsMid.fVirtualHeight = -60;
                    rcPastDamWaterShadowsBot.fVirtualHeight = -190;
                    foreach (SortedAnimated sa in lxWaterDetailsNearDam)
                    {
                        sa.xRenderComponent.fVirtualHeight = 0;
                    }
                }
            }
            else if(iInWaterChange < 0)
            {
                // While lowering, alpha stays at 1 for the first 47 ticks, then falls linearly
                // toward 0: iWait 70 gives 1 - 23/47 ≈ 0.51.
                float fAlphaLevel = fAlphaStepSize;
                int iLength = iTicksPerWave / 2;
                if(iWait > (iTicksPerWave - iLength))
                {
                    fAlphaLevel = 1f - ((iWait - (iTicksPerWave - iLength)) / (float)iLength);
                    fAlphaLevel = fAlphaStepSize * fAlphaLevel;
                }
                foreach (StaticEnvironment se in lxWaterParts)
                {
                    se.xRenderComponent.v2OffsetRenderPos.Y += fPerChange;
                    se.xRenderComponent.fAlpha = fAlphaLevel;
                }
                foreach (SortedAnimated sa in lxWaterDetailsNearDam)
                {
                    sa.xRenderComponent.fAlpha = fAlphaLevel * 0.7f;
                }
                // At tick -20, the three dam shadows fade out over 40.
                if(-iInWaterChange == 20)
                {
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(rcPastDamWaterShadows, 40, 1, 0));
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(rcPastDamWaterShadowsMid, 40, 1, 0));
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(rcPastDamWaterShadowsBot, 40, 1, 0));
                }

                //== Regular
                lxVattenkanter[0].xRenderComponent.v2OffsetRenderPos.Y += fPerChange;
                // Entries 0 and 1 of lxVattenkanter move down with the water, so the list must
                // hold at least two; any further entries stay put.
                lxVattenkanter[1].xRenderComponent.v2OffsetRenderPos.Y += fPerChange;
                rcPastDamWaterShadows.v2OffsetRenderPos.Y += fPerChange;
                rcPastDamWaterShadowsMid.v2OffsetRenderPos.Y += fPerChange;
                rcPastDamWaterShadowsBot.v2OffsetRenderPos.Y += fPerChange;
                foreach (SortedAnimated sa in lxWaterDetailsNearDam)
                {
                    sa.xRenderComponent.v2OffsetRenderPos.Y += fPerChange;
                }
                // The decrement follows the tick's work; completion runs once the magnitude
                // reaches 94.
                iInWaterChange--;
                if ((-iInWaterChange) >= iTicksPerWave)
                {
                    iInWaterChange = 0;
                    // Unlike a rise, a lower ends without touching the backgrounds, waterfall
                    // parts or trailing foam.
                    HideWaterStuff();
                    WaterChangeComplete();   
                }
            }
            #endregion
        }

        /// <summary>
        /// Runs at the end of each raise or lower. It resets xDamSwitchPast and removes the
        /// blocking collider that ChangeWaterState registered, then opens the dam once, guarded by
        /// the _MTZ2_DamSolvedOnce flag, which it sets before acting.
        /// </summary>
        public void WaterChangeComplete()
        {
            xDamSwitchPast.Reset();
            Program.game.xCollisionMaster.UnregisterStaticCollider(colTrollDamTransferBlock);

            if (!Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._MTZ2_DamSolvedOnce))
            {
                Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._MTZ2_DamSolvedOnce);

                xDamGate.Open();
                xDamGate.xRenderComponent.fVirtualHeight = -3f;

                // The present gate is moved to a fixed spot and its collider removed, so it no
                // longer blocks.
                xDamGatePresent.xTransform.SetBoth(new Vector2(1134,802));
                Program.game.xCollisionMaster.UnregisterCollider(colDamGatePresent);
                xDamGatePresent.xRenderComponent.fVirtualHeight = -3f;
                Program.game.xSoundSystem.PlayCue("GateClose", xDamGate.xTransform);
            }
        }

        /// <summary>
        /// Hides every past and present waterfall part, plus the present rings and end foam, by
        /// zeroing their alpha.
        /// </summary>
        public void HideWaterfall()
        {
            foreach (SortedAnimated sa in lxWaterfallParts_Past)
            {
                sa.xRenderComponent.fAlpha = 0f;
            }
            foreach (SortedAnimated sa in lxWaterfallParts_Present)
            {
                sa.xRenderComponent.fAlpha = 0f;
            }
            xWaterfallRings_Present.xRenderComponent.fAlpha = 0f;
            xWaterfallEndFoam_Present.xRenderComponent.fAlpha = 0f;
        }

        /// <summary>
        /// Makes the wall and water pieces fully opaque and sets the grass overlay's virtual height
        /// to 1000; HideWaterStuff is its inverse, with alpha 0 and height 0.
        /// </summary>
        public void ShowWaterStuff()
        {
            foreach (StaticEnvironment se in lxWallParts)
            {
                se.xRenderComponent.fAlpha = 1f;
            }
            foreach (StaticEnvironment se in lxWaterParts)
            {
                se.xRenderComponent.fAlpha = 1f;
            }
            xTemporaryGrassOverlay.xRenderComponent.fVirtualHeight = 1000f;
        }

        public void HideWaterStuff()
        {
            foreach (StaticEnvironment se in lxWallParts)
            {
                se.xRenderComponent.fAlpha = 0f;
            }
            foreach (StaticEnvironment se in lxWaterParts)
            {
                se.xRenderComponent.fAlpha = 0f;
            }
            xTemporaryGrassOverlay.xRenderComponent.fVirtualHeight = 0;
        }

        /// <summary>
        /// Entry point for toggling the water. Calls made while either counter is non-zero return
        /// without effect, so a change cannot restart mid-animation. The collider registered here
        /// stays until WaterChangeComplete unregisters it at the end.
        /// </summary>
        public void ChangeWaterState()
        {
            if (iPrepareWaterChange != 0 || iInWaterChange != 0)
            {
                return;
            }
            Program.game.xCollisionMaster.RegisterStaticCollider(colTrollDamTransferBlock);
            // bWaterRaised picks the direction; this method does not change it.
            if (!bWaterRaised)
            {
                RaiseWater();
            }
            else
            {
                LowerWater();
            }
        }
    }
}
