/*
 * Drives a cutscene in which a letter is shown as layered, typewriter-revealed text over a
 * darkening screen, while an NPC fades in and later dissolves in a white glow. The cutscene script
 * calls OnInstruction with numeric IDs to start fades, append letter pages, place the NPC or begin
 * the disappearance. Update then advances all of these every frame from shared counters, and
 * Render, registered above the sorted layer, draws the visible pages. Reaching the end of a page
 * feeds back into OnInstruction, and the cutscene master's bBreak flag is cleared once the third
 * page group has faded out or the disappearance has finished.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Bagmen;

namespace Bagmen
{
    public class StartingtonBagman:Bagman
    {
        /// <summary>
        /// Darkness fade state: positive counts up through a 100-frame fade in, negative counts
        /// down through a 60-frame fade out, and zero means idle. OnInstruction 1 and 2 start it at
        /// 1 and -1.
        /// </summary>
        public int iDarknessFadeCounter = 0;
        /// <summary>
        /// Full-screen black overlay, 640 by 360, whose alpha the counter fade moves between 0 and
        /// 0.8.
        /// </summary>
        public SoG.RectangleRenderComponent rcDarkness = new SoG.RectangleRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);


        /// <summary>
        /// One entry per letter page; each page holds four TextBatch copies of the same text,
        /// layered so the typing reveal leaves a short fading trail.
        /// </summary>
        private List<List<SoG.TextBatch>> lxxBatches = new List<List<SoG.TextBatch>>();
        /// <summary>
        /// Alpha of the page scrolling off the top, set to 1 - iScrollTransition / 20, so it
        /// reaches 0 twenty frames into a scroll.
        /// </summary>
        public float fTopAlpha = 1f;

        /// <summary>
        /// Disappearance state: 0 idle, 10 to 20 the glow stages, 1 the sink and fade, 3 a 40-frame
        /// pause, 4 a 30-frame wait before bBreak is cleared, and 2 waits for an animation to wrap.
        /// </summary>
        private int iGhostBranDiState = 0;
        private int iGhostBranDiCounter = 0;
        /// <summary>
        /// While false, a glow stage loops instead of advancing.
        /// </summary>
        private bool bNowDisappear = false;
        private int iCharlotteFadeInCounter = 0;
        /// <summary>
        /// Number of pages added. The page being typed is lxxBatches[iAtTextBatch - 1], and 0 means
        /// no text is active.
        /// </summary>
        private int iAtTextBatch = 0;
        /// <summary>
        /// Typing clock of the current page; each of its four layers shows roughly half of it.
        /// </summary>
        private int iCurrentBatchCounter = 0;
        /// <summary>
        /// Page group progress: 0 for the first group, 1 after its fade out, 2 once the second
        /// group's fade out has begun, and 3 when that fade out ends.
        /// </summary>
        private int iScrollOffset = 0;
        public Vector2 v2CurrentAnchorPosition = Vector2.Zero;
        /// <summary>
        /// 0 when no scroll is running; otherwise the frame count into the scroll. Typing pauses
        /// until it passes 30 or Render ends it.
        /// </summary>
        private int iScrollTransition = 0;
        private SoG.DelegateRenderComponent delRender;

        public SoG.NPC xCharlotte;
        public Vector2 v2TargetAnchorPosition;

        /// <summary>
        /// Set when the typed text reaches a full stop or exclamation mark; holding Action clears
        /// it.
        /// </summary>
        public bool bPauseAfterExclaimLol = false;

        public override void OnAdd()
        {
            // Pages are laid out from this screen point; a scroll moves the current anchor below
            // it for a while.
            v2TargetAnchorPosition = new Vector2(172, 190);

            rcDarkness.fAlpha = 0f; 
            rcDarkness.fVirtualHeight = 1000f;
            // The overlay gets its own transform at the origin and a new Camera object, not one
            // shared with other components.
            rcDarkness.xTransform = new SoG.TransformComponent(new Vector2(0, 0));
            rcDarkness.xCamera = new SoG.Camera();
            SoG.Program.game.xRenderMaster.RegisterSortedRenderComponent(rcDarkness);

            //render above the text box
            delRender = new SoG.DelegateRenderComponent(Render);
            SoG.Program.game.xRenderMaster.RegisterAboveSorted(delRender);
        }

        private int iDebugCounter;
        public void DebugSetup()
        {
            // A nonzero iDebugCounter makes Update run a scripted test: darkness at frame 30 and
            // the first page at frame 60. ID 4 here needs the xCharlotte field to be assigned
            // first.
            iDebugCounter = 1;
            OnInstruction(4, new float[] { });
            OnInstruction(0, new float[] { });
            v2TargetAnchorPosition.Y -= 0;
            SoG.CAS.Camera.SetAdjustment(new Vector2(0, 0), true, 2f);
        }

        public void Render(SpriteBatch spriteBatch)
        {
            int i = 0;
            var lHeights = new List<int>();
            // Draws at most the last two pages, or the last three while scrolling, the oldest
            // being the one leaving the top. With iAtTextBatch 4 and no scroll it draws indexes 2
            // and 3; with a scroll it draws 1 to 3.
            int iMax = Math.Max(0, iAtTextBatch - (iScrollTransition > 0 ? 3 : 2));
            while (iMax < iAtTextBatch)
            {
                var xx = lxxBatches[iMax];
                int iTextHeight = xx[0].iTextHeight;

                float fAlpha = 1f;
                // During the darkness fade out the text fades with it: at counter -30 the alpha is
                // 1 - 30/60 = 0.5.
                if (iDarknessFadeCounter < 0)
                {
                    fAlpha = 1f - 1f * (-iDarknessFadeCounter / 60f);
                }

                Vector2 v2 = Vector2.Zero;
                // Pages stack downward: the offset is the sum of the heights of pages already
                // drawn from the anchor. The scrolling top page adds nothing to it.
                foreach (var iii in lHeights)
                {
                    v2.Y += iii;
                }

                // The leaving page is bottom-anchored at the current anchor, so it sits above the
                // stacked pages and fades by fTopAlpha.
                if (i == 0 && iScrollTransition > 0)
                {
                    fAlpha = fTopAlpha;
                    foreach (SoG.TextBatch tb in xx)
                    {
                        tb.Render(spriteBatch, v2CurrentAnchorPosition, fAlpha,
                            SoG.TextBatch.TextAlignment.BotLeft, 1f);
                    }
                }
                else
                {
                    foreach (SoG.TextBatch tb in xx)
                    {
                        tb.Render(spriteBatch, v2CurrentAnchorPosition + v2, fAlpha,
                            SoG.TextBatch.TextAlignment.TopLeft, 1f);
                    }
                    lHeights.Add(iTextHeight);
                }


                // Ends the scroll as soon as the anchor has risen past its target, snapping it
                // back exactly. Update does the moving and Render only stops it.
                if (iScrollTransition > 0 && v2CurrentAnchorPosition.Y < v2TargetAnchorPosition.Y)
                {
                    v2CurrentAnchorPosition.Y = v2TargetAnchorPosition.Y;
                    iScrollTransition = 0;
                }

                iMax++;
                i++;
            }
        }

        public override void Update()
        {
            // Debug script steps; bNowDisappear is forced on every frame while the script runs.
            if (iDebugCounter > 0)
            {
                iDebugCounter++;
                if (iDebugCounter == 30)
                {
                    iDarknessFadeCounter = 1;
                }
                if (iDebugCounter == 60)
                {
                    OnInstruction(8, new float[] { });
                }
                bNowDisappear = true;
            }
            float fMaxAlpha = 0.8f;
            if (iDarknessFadeCounter > 0)
            {
                const float fFrames = 100f;
                iDarknessFadeCounter++;
                // Fade in: at counter 50 the alpha is 0.8 * 50 / 100 = 0.4. At 100 it stays at 0.8
                // and the counter returns to 0.
                rcDarkness.fAlpha = fMaxAlpha * (iDarknessFadeCounter / fFrames);
                if (iDarknessFadeCounter == fFrames)
                {
                    iDarknessFadeCounter = 0;
                }
            }
            else if (iDarknessFadeCounter < 0)
            {
                const float fFrames = 60f;

                iDarknessFadeCounter--;
                // Fade out from 0.8: at counter -30 the alpha is 0.4, and at -60 it reaches 0 and
                // the shown pages are dropped.
                rcDarkness.fAlpha = fMaxAlpha - fMaxAlpha * (-iDarknessFadeCounter / fFrames);
                if (iDarknessFadeCounter == -fFrames)
                {
                    iDarknessFadeCounter = 0;

                    // Only a fade out that clears actual pages counts as a finished page group;
                    // the third one clears bBreak.
                    if (lxxBatches.Count > 0)
                    {
                        iScrollOffset++;
                    }
                    lxxBatches.Clear();
                    iAtTextBatch = 0; 
                    if (iScrollOffset == 3)
                    {
                        SoG.Program.game.xCutsceneMaster.bBreak = false;
                    }
                }
            }

            if (iCharlotteFadeInCounter > 0)
            {
                iCharlotteFadeInCounter++;

                float fFade = 120f;

                // Charlotte fades in linearly over 120 frames. OnInstruction 4 starts the counter
                // at 1, so the first updated frame already shows 2/120.
                xCharlotte.xRenderComponent.fAlpha = 1f * (iCharlotteFadeInCounter / fFade);

                if (iCharlotteFadeInCounter == fFade)
                {
                    iCharlotteFadeInCounter = 0;
                }
            }

            // Runs every frame; it does nothing while iGhostBranDiState is 0.
            UpdateCharlotteDisappears();

            if (iAtTextBatch > 0)
            {
                int iFrameMove = 1;
                // The clock advances by default; the branches below subtract the frame back out to
                // freeze the typing.
                iCurrentBatchCounter += iFrameMove;

                if (SoG.Program.game.xInput_Menu.Action.bDown)
                {
                    bPauseAfterExclaimLol = false;
                }

                if (!bPauseAfterExclaimLol)
                {
                    // Typing is frozen during the first 30 frames of a scroll.
                    if ((iScrollTransition == 0 || iScrollTransition > 30))
                    {
                        // Holding Action for more than 5 frames triples the reveal speed to 3
                        // steps per frame.
                        if (SoG.Program.game.xInput_Menu.Action.iFramesDown > 5)
                        {
                            iCurrentBatchCounter += iFrameMove * 2;
                        }
                        int i;
                        for (i = 0; i < lxxBatches[iAtTextBatch - 1].Count; i++)
                        {
                            // Each layer lags one step behind the previous one and moves at half
                            // speed. With the counter at 10, layers 0 to 3 get positions 5, 4, 4
                            // and 3.
                            int iFinalCounter = Math.Max(0, iCurrentBatchCounter - i) / 2;
                            lxxBatches[iAtTextBatch - 1][i].OverridePosition(iFinalCounter);
                        }

                        // Reads the last layer, the opaque outlined one, so the pause follows the
                        // visibly typed text.
                        string last = lxxBatches[iAtTextBatch - 1][3].GetCurrentDisplayedCleanText();
                        if (last.Length > 2)
                        {


                            // Takes the second-to-last displayed character. A full stop or
                            // exclamation mark pauses typing until Action is held.
                            last = last.Substring(last.Length - 2, 1);
                            if (last == "." || last == "!")
                            {
                                bPauseAfterExclaimLol = true;
                            }
                        }
                    }
                    else
                    {
                        iCurrentBatchCounter -= iFrameMove;
                    }
                }
                else
                {
                    iCurrentBatchCounter -= iFrameMove;
                }


                // Layer 0 leads the others, so once it reaches the end, a press completes every
                // layer and moves the script on. A press during a scroll does nothing here.
                if (lxxBatches[iAtTextBatch - 1][0].IsPositionAtEnd() && SoG.Program.game.xInput_Menu.Action.bPressed && iScrollTransition == 0)
                {
                    //Super fast whenever pressed, to the end
                    foreach (SoG.TextBatch tb in lxxBatches[iAtTextBatch - 1])
                    {
                        tb.OverridePosition(10000);
                    }

                    // After the sixth page of the first group, a press only completes the layers;
                    // no page is added until the disappearance's fade out clears them.
                    if (!(iScrollOffset == 0 && lxxBatches.Count == 6))
                    {
                        // In the second group, a press at the end of a page starts the fade out
                        // and marks the group as 2. The end of that fade then raises iScrollOffset
                        // to 3.
                        if (iScrollOffset == 1)
                        {
                            iDarknessFadeCounter = -1;
                            iScrollOffset = 2;
                        }
                        else if (iScrollOffset != 2)
                        {
                            // Adds the next page; reaching three pages brings Charlotte in, and
                            // reaching six starts her disappearance.
                            OnInstruction(8, new float[] { });
                            if (lxxBatches.Count == 3)
                            {
                                //charlotte entrance
                                OnInstruction(4, new float[] { });
                            }
                            if (lxxBatches.Count == 6)
                            {
                                //ghost bran
                                OnInstruction(5, new float[] { });
                            }

                            iCurrentBatchCounter = 0;

                            // Once a third page exists, the oldest visible one must leave. The
                            // anchor drops by that page's height and the scroll lifts it back
                            // frame by frame; with pages 0 to 2 present, page 0's height is added.
                            if (iAtTextBatch > 2)
                            {
                                iScrollTransition = 1;
                                v2CurrentAnchorPosition.Y += lxxBatches[iAtTextBatch - 3][0].iTextHeight;
                            }
                        }
                    }
                }

                //for scrolling anim
                if (iScrollTransition > 0)
                {
                    // The scroll climbs 1 px per frame, or 2 while Action has been held for more
                    // than 5 frames.
                    int i = 1;
                    if (SoG.Program.game.xInput_Menu.Action.iFramesDown > 5)
                    {
                        i++;
                    }
                    iScrollTransition++;
                    fTopAlpha = 1f - (iScrollTransition / 20f);
                    v2CurrentAnchorPosition.Y -= i;
                }


            }
        }

        /// <summary>
        /// Advances the disappearance state machine by one frame. States are tested in the order 4,
        /// 3, 2, glow stages, 1, so the last glow stage falls into state 1 within the same frame,
        /// while states 3 and 4 start running on the frame after they are set.
        /// </summary>
        public void UpdateCharlotteDisappears()
        {
            // This local lookup shadows the xCharlotte field, so this method works on the level's
            // named NPC, not on the field OnInstruction uses.
            SoG.NPC xCharlotte = SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.Main_Charlotte] as SoG.NPC;
            
            if (iGhostBranDiState == 4)
            {
                iGhostBranDiCounter++;
                if (iGhostBranDiCounter == 30)
                {
                    SoG.Program.game.xCutsceneMaster.bBreak = false;
                    iGhostBranDiState = 0;
                }
            }
            if (iGhostBranDiState == 3)
            {
                iGhostBranDiCounter++;
                if (iGhostBranDiCounter == 40)
                {
                    iGhostBranDiState = 4;
                    iGhostBranDiCounter = 0;
                    // Starts the darkness fade out; its end clears the pages and counts the first
                    // page group.
                    iDarknessFadeCounter = -1;
                }
            }
            if (iGhostBranDiState == 2)
            {
                //ensure animation completion
                if (xCharlotte.xRenderComponent.GetCurrentAnimation().iRenderedFrame <= 0)
                {
                    xCharlotte.xRenderComponent.SwitchAnimation(210);
                    iGhostBranDiState = 0;
                }
            }
            if (iGhostBranDiState >= 10)
            {
                iGhostBranDiCounter++;
                int iStage = iGhostBranDiState - 10;

                // Later stages spawn particles more often and run shorter. Stage 0 uses 30 and 30
                // frames, stage 5 uses 15 and 20, and stage 10 uses 10 and 10, so stages 10 to 20
                // take 220 frames in all when bNowDisappear is set.
                int iCheck = Math.Max(10, 30 - iStage * 3);
                float fFrames = 30 - iStage * 2;
                float fVelocity = 0.3f + iStage * 0.1f;

                if (iGhostBranDiCounter % iCheck == 0)
                {
                    //add particles
                    Vector2 v2Offset = new Vector2(xCharlotte.xTransform.v2Pos.X - 10 + SoG.CAS.RandomInVisual.Next(20),
                            xCharlotte.xTransform.v2Pos.Y - 25 + SoG.CAS.RandomInVisual.Next(25));
                    for (int i = 0; i < 1; i++)
                    {
                        SoG._Effect_MovingAnimated xx = SoG.Program.game._EffectMaster_AddEffect(
                            new SoG._Effect_MovingAnimated(v2Offset,
                            SoG.SortedAnimated.SortedAnimatedEffects.Glitter_Small_Winter,
                            new Vector2(0.1f + (float)SoG.CAS.RandomInVisual.NextDouble() * 0.1f, -1f), 30, 20, new Vector2(1.07f, 0.93f)

                            , SoG.RenderMaster.SubRenderLayer.Unregistered
                            ));
                        xx.bMoveOffsetNotPosition = true;
                        xx.xRenderComponent.fAlpha = 0.5f + (float)SoG.CAS.RandomInVisual.NextDouble() * 0.3f;
                        xx.xRenderComponent.fVirtualHeight = 200f;

                        SoG.SortedAnimated xx2 = SoG.Program.game._EffectMaster_AddEffect(
                            new SoG.SortedAnimated(v2Offset,
                            SoG.SortedAnimated.SortedAnimatedEffects.Particle_GhostDisappearTrail,
                            SoG.RenderMaster.SubRenderLayer.AboveSorted, SoG.Level.WorldRegion.NotLoaded));
                    }

                    {
                        v2Offset = new Vector2(xCharlotte.xTransform.v2Pos.X - 10 + SoG.CAS.RandomInVisual.Next(20),
                            xCharlotte.xTransform.v2Pos.Y - 25 + SoG.CAS.RandomInVisual.Next(25));

                        SoG._Effect_MovingAnimated xx = SoG.Program.game._EffectMaster_AddEffect(
                            new SoG._Effect_MovingAnimated(v2Offset + new Vector2(0, -6),
                            SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall,
                            new Vector2(0f, -0.5f), 100, 0, 0.94f,
                            SoG.RenderMaster.SubRenderLayer.AboveSorted));
                        xx.xRenderComponent.fAlpha = 0.2f * xCharlotte.xRenderComponent.fAlpha;
                    }

                }


                float fMoveProgress = SoG.Utility.Percent_RealAndragrad(iGhostBranDiCounter / fFrames);
                float fBranGrade = iStage * 0.1f;
                // The white grade rises by 0.3 across each stage on top of a base of 0.1 per
                // stage: stage 4 goes from 0.4 to 0.7 as fMoveProgress goes from 0 to 1.
                float fWhiteGrade = fMoveProgress * (fVelocity - fBranGrade) + fBranGrade;

                xCharlotte.xRenderComponent.SetEffect(SoG.Program.game.dsxEffects["FlashWhite"], 2);
                // WhiteGrade is written only when FlashWhite is the effect in place after
                // SetEffect.
                if (xCharlotte.xRenderComponent.xEffectWrapper == SoG.Program.game.dsxEffects["FlashWhite"])
                {
                    xCharlotte.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fWhiteGrade;
                }

                if (iGhostBranDiCounter >= fFrames)
                {
                    // Without bNowDisappear the current stage restarts, holding the glow at that
                    // level.
                    if (!bNowDisappear)
                    {
                        
                        //hold the white effect
                        iGhostBranDiCounter = 0;
                    }
                    else
                    {
                        if (iStage >= 10)
                        {
                            iGhostBranDiState = 1;
                            iGhostBranDiCounter = 0;
                        }
                        else
                        {
                            iGhostBranDiState++;
                            iGhostBranDiCounter = 0;
                        }
                    }

                }
            }
            if (iGhostBranDiState == 1)
            {
                // Sinks and fades Charlotte over 200 frames, then hands off to the 40-frame pause
                // of state 3. The return skips this state's drawing work on that last frame.
                const float fFrames = 200f;

                iGhostBranDiCounter++;
                if (iGhostBranDiCounter >= fFrames)
                {
                    iGhostBranDiState = 3;
                    iGhostBranDiCounter = 0;
                    return;
                }
                float fMoveProgress = (iGhostBranDiCounter / fFrames);

                xCharlotte.xRenderComponent.SetEffect(SoG.Program.game.dsxEffects["FlashWhite"], 2);
                if (xCharlotte.xRenderComponent.xEffectWrapper == SoG.Program.game.dsxEffects["FlashWhite"])
                {
                    float fWhiteGrade = 1f;
                    {
                        int frames = 20;
                        int iMod = (iGhostBranDiCounter % frames);
                        // Pulses the white grade within 0.5 to 1 on a 20-frame cycle.
                        fWhiteGrade = Math.Min(1f, SoG.Utility.Percent_RealAndragrad(iMod / (float)frames)) * 0.5f + 0.5f;
                    }
                    xCharlotte.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fWhiteGrade;
                }

                xCharlotte.xRenderComponent.fAlpha = 1f - fMoveProgress;
                if (iGhostBranDiCounter % 12 == 0)
                {
                    SoG.Program.game._EffectMaster_AddEffect(
                        new SoG.SortedAnimated(xCharlotte.xTransform.v2Pos 
                            + (SoG.Utility.RandomizeVector2Direction(SoG.CAS.RandomInVisual))
                            * (float)SoG.CAS.RandomInVisual.NextDouble()
                            *16f, SoG.SortedAnimated.SortedAnimatedEffects.Particle_GhostDisappearTrail,
                        SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
                }

                // iOffset is the cell height scaled by 1 - progress, so at counter 100 it is half
                // the cell height. The animation's Y offset override and the render offset both
                // shift with it as Charlotte sinks.
                int iOffset = (int)(xCharlotte.xRenderComponent.GetCurrentAnimation().iCellHeight * (1f - fMoveProgress));
                xCharlotte.xRenderComponent.GetCurrentAnimation().iOffsetYOverride = xCharlotte.xRenderComponent.GetCurrentAnimation().iCellRenderHeight
                                                                                     - iOffset;
                xCharlotte.xRenderComponent.v2OffsetRenderPos.Y = 52 - iOffset + 4;
                // Edge particles stop once iOffset falls to 10 or below.
                if (iOffset > 10)
                {
                    // A world Y that moves down toward Charlotte's position as iOffset shrinks;
                    // the particles below spawn along it.
                    float fActualPosition = xCharlotte.xTransform.v2Pos.Y - iOffset + 11;

                    if (iGhostBranDiCounter % 12 == 0)
                    {
                        Vector2 v2Offset = new Vector2(xCharlotte.xTransform.v2Pos.X - 10 + SoG.CAS.RandomInVisual.Next(20),
                            xCharlotte.xTransform.v2Pos.Y - 25 + SoG.CAS.RandomInVisual.Next(25));
                        v2Offset = new Vector2(xCharlotte.xTransform.v2Pos.X - 10 + SoG.CAS.RandomInVisual.Next(20),
                            fActualPosition);

                        SoG._Effect_MovingAnimated xx = SoG.Program.game._EffectMaster_AddEffect(
                            new SoG._Effect_MovingAnimated(v2Offset,
                            SoG.SortedAnimated.SortedAnimatedEffects.Glitter_Small_Winter,
                            new Vector2(0.1f + (float)SoG.CAS.RandomInVisual.NextDouble() * 0.1f, -1f), 30, 20, new Vector2(1.07f, 0.93f)

                            , SoG.RenderMaster.SubRenderLayer.Unregistered
                            ));
                        xx.bMoveOffsetNotPosition = true;
                        xx.xRenderComponent.fAlpha = 0.5f + (float)SoG.CAS.RandomInVisual.NextDouble() * 0.3f;
                        xx.xRenderComponent.fVirtualHeight = 200f;


                        SoG.SortedAnimated xx2 = SoG.Program.game._EffectMaster_AddEffect(
                            new SoG.SortedAnimated(v2Offset,
                            SoG.SortedAnimated.SortedAnimatedEffects.Particle_GhostDisappearTrail,
                            SoG.RenderMaster.SubRenderLayer.AboveSorted, SoG.Level.WorldRegion.NotLoaded));

                        SoG.SortedAnimated xx3 = SoG.Program.game._EffectMaster_AddEffect(
                            new SoG.SortedAnimated(v2Offset + new Vector2(0, -6),
                            SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall,
                            SoG.RenderMaster.SubRenderLayer.AboveSorted, SoG.Level.WorldRegion.NotLoaded));
                        xx3.xRenderComponent.fAlpha = 0.2f;
                    }


                    // One faint orb particle every frame, dimmed along with Charlotte's alpha.
                    for (int i = 0; i < 1; i++)
                    {
                        Vector2 v2Offset = new Vector2(xCharlotte.xTransform.v2Pos.X - 10 + SoG.CAS.RandomInVisual.Next(20),
                            fActualPosition);

                        SoG._Effect_MovingAnimated xx = SoG.Program.game._EffectMaster_AddEffect(
                            new SoG._Effect_MovingAnimated(v2Offset + new Vector2(0, -6),
                            SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall,
                            new Vector2(0f, -0.5f), 100, 0, 0.94f,
                            SoG.RenderMaster.SubRenderLayer.AboveSorted));
                        xx.xRenderComponent.fAlpha = 0.2f * xCharlotte.xRenderComponent.fAlpha;
                    }

                }

                xCharlotte.xRenderComponent.GetCurrentAnimation().UpdateRecCurrentFrame();
            }
        }

        /// <summary>
        /// Entry point for the cutscene script. Each ID sets fields that Update or Render act on
        /// later, and an unmatched ID does nothing.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                var xC = SoG.Program.game.xGameSessionData.xMainCharacter;
                // Gives the main character the same virtual height as the darkness overlay; ID 7
                // sets it to 60.
                xC.xEntity.xRenderComponent.fVirtualHeight = 1000f;
                foreach (SoG.PlayerView xView in SoG.Program.game.dixPlayers.Values)
                {
                }
            }
            else if (byInstructionID == 1)
            {
                iDarknessFadeCounter = 1;
            }
            else if (byInstructionID == 2)
            {
                iDarknessFadeCounter = -1;
            }
            else if (byInstructionID == 3)
            {
                // Parks Charlotte at a far point at alpha 0, stops all fades, and unregisters the
                // page renderer, so pages no longer draw after this.
                xCharlotte.xTransform.SetBoth(new Vector2(-100,-1000));
                xCharlotte.xRenderComponent.fAlpha = 0f;
                iCharlotteFadeInCounter = 0;
                iDarknessFadeCounter = 0;
                delRender.Unregister();
                rcDarkness.fAlpha = 0f;
            }
            else if (byInstructionID == 4)
            {
                // Needs the public xCharlotte field assigned beforehand, as ID 3 does.
                xCharlotte.xRenderComponent.fAlpha = 0f;
                iCharlotteFadeInCounter = 1;
                xCharlotte.xTransform.SetBoth(new Vector2(969,244));
                xCharlotte.xRenderComponent.fVirtualHeight = 1000f;
            }
            else if (byInstructionID == 5)
            {
                // Starts glow stage 0 with bNowDisappear already set, so the stages run straight
                // through to the sinking phase. ID 6 sets the flag alone, releasing a held stage.
                iGhostBranDiState = 10;
                iGhostBranDiCounter = 0;
                bNowDisappear = true;
            }
            else if (byInstructionID == 6)
            {
                bNowDisappear = true;
            }
            else if (byInstructionID == 7)
            {
                var xC = SoG.Program.game.xGameSessionData.xMainCharacter;
                xC.xEntity.xRenderComponent.fVirtualHeight = 60f;


            }
            else if (byInstructionID == 8)
            {
                // The first page resets the anchor; later ones keep it, so a running scroll
                // carries on.
                if (iAtTextBatch == 0)
                {
                    v2CurrentAnchorPosition = v2TargetAnchorPosition;
                }

                iAtTextBatch++;

                int iU = 4;
                List<SoG.TextBatch> lxx = new List<SoG.TextBatch>();
                lxxBatches.Add(lxx);
                // iAtTextBatch was already incremented, so the first page reads the key ending in
                // 1, the second in 2, and so on. The text is wrapped to 300 px in the bold font.
                SpriteFont xFBold = SoG.CAS.GetAppropriateFont("DialogueSnippets", "CharlottesLetter0" + iAtTextBatch, SoG.FontManager.FontType.Bold10);
                string sd = SoG.Utility.String_CutToSize(SoG.CAS.GetLibraryText("DialogueSnippets", "CharlottesLetter0" + iAtTextBatch), 300, xFBold);
                sd = SoG.Program.game.Dialogue_ParseVariables(sd);
                // Four layers of the same text: three trailing copies at a quarter alpha, and a
                // last opaque one with a black outline. All start with nothing revealed.
                for (int i = 0; i < iU; i++)
                {
                    float fAlpha = 1f / iU;
                    if (i == iU - 1)
                    {
                        fAlpha = 1f;
                    }
                    SoG.TextBatch xx_ = new SoG.TextBatch(xFBold,
                        sd, Color.White * fAlpha, -1, new float[] { });
                    xx_.cShadow = Color.Transparent;
                    if (i == iU - 1)
                    {
                        xx_.cOutline = Color.Black;
                    }
                    xx_.OverridePosition(0);
                    lxx.Add(xx_);
                }
            }
            else if (byInstructionID == 9)
            {
                // Replaces all pages with the single page keyed 07 at the anchor; the clock starts
                // at 1 so typing begins immediately.
                v2CurrentAnchorPosition = v2TargetAnchorPosition;
                lxxBatches.Clear();
                iCurrentBatchCounter = 1;
                iAtTextBatch = 1;


                int iU = 4;
                List<SoG.TextBatch> lxx = new List<SoG.TextBatch>();
                lxxBatches.Add(lxx);
                SpriteFont xFBold = SoG.CAS.GetAppropriateFont("DialogueSnippets", "CharlottesLetter07", SoG.FontManager.FontType.Bold10);
                string sd = SoG.Utility.String_CutToSize(SoG.CAS.GetLibraryText("DialogueSnippets", "CharlottesLetter07"), 300, xFBold);
                sd = SoG.Program.game.Dialogue_ParseVariables(sd);
                for (int i = 0; i < iU; i++)
                {
                    float fAlpha = 1f / iU;
                    if (i == iU - 1)
                    {
                        fAlpha = 1f;
                    }
                    SoG.TextBatch xx_ = new SoG.TextBatch(xFBold,
                        sd, Color.White * fAlpha, -1, new float[] { });
                    xx_.cShadow = Color.Transparent;
                    if (i == iU - 1)
                    {
                        xx_.cOutline = Color.Black;
                    }
                    xx_.OverridePosition(0);
                    lxx.Add(xx_);
                }
            }
            else if (byInstructionID == 10)
            {
                Rectangle r = new Rectangle(901, 192, 241, 195);
                foreach (SoG.Enemy e in SoG.Program.game.dixEnemyList.Values)
                {
                    if (r.Contains(SoG.Utility.Vector2ToPoint(e.xTransform.v2Pos)))
                    {
                        e.xTransform.SetBoth(new Vector2(668, 318));
                    }
                }
                //also move enemies here so that they don't get stuck in some level piece
                //should be safe since the level piece should be out of sight
            }
            else if (byInstructionID == 11)
            {
                // Sets the overlay fully black, past the 0.8 cap of the counter fade.
                rcDarkness.fAlpha = 1f;
            }
            else if (byInstructionID == 12)
            {
                // Hands the overlay's alpha to a FadeInRenderComponent watcher instead of the
                // counter fade; ID 13 uses FadeOutRenderComponent the same way.
                SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(rcDarkness,
                    100, 1f, 0f), true);
            }
            else if (byInstructionID == 13)
            {
                SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(rcDarkness,
                    50, 1f, 0f), true);
            }
        }
    }
}
