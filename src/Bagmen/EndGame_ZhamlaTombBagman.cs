/*
 * Holds the state of an endgame scene and draws several of its layers, with most fields being
 * counters, actors, sounds and render components that other members of the class drive.
 * CreateCandle builds a candle from a holder sprite and one animated flame per wick, hands every
 * sprite to the effect master and records them as a CandlePrefab in lxCandles.
 * CleanUpAfterSceneShift flags part of that scenery, the small windows and the banderoll for
 * destruction and zeroes the crack counters. Render draws a stencil-masked picture-in-picture
 * window and then the crack shader passes. RenderDadBkg cross-fades between sky versions. Several
 * counters (iSkyTransitionCounter, iDadCrownTransition) advance inside the render methods
 * themselves, so their speed is one step per render call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using SoG;

namespace Bagmen
{
    public partial class EndGame_ZhamlaTombBagman : Bagman
    {
        public Enemy xDad;
        public NPC xMarino;

        public int iState;
        public int iCounter;
        public int iInfernoCounter;

        int iMarinosSummoned;

        SortedAnimated xBraazletChargeEffect;
        public SortedAnimated xPapaSummonCharge;
        public SortedAnimated xSarkofagSummonCharge;
        public StaticRenderComponent rcSarkoShadow;
        RectangleRenderComponent rcRec;

        public SortedAnimated xSarkofag;

        public SoundSystem.CueWrapper cueDadChargeArtifactLoop;
        public SoundSystem.CueWrapper cueElmevoAmbienceLoop;
        public SoundSystem.CueWrapper cueBishopAmbienceLoop;
        public SoundSystem.CueWrapper cueTensionRiser;

        //Master
        public NPC xElmevo;
        public NPC xBishopA;
        public NPC xBishopB;
        public NPC xBishopC;
        public NPC xBishopD;
        public NPC xBishopE;

        //Extra
        public StaticRenderComponent rcBkgDadBattle;
        public StaticRenderComponent rcBkgZhamlaBattle;
        public StaticRenderComponent rcBkgSpace;
        public StaticRenderComponent rcBkgZhamlaSpace;
        public StaticRenderComponent rcBkgFrostySpace;

        public DelegateRenderComponent delRCHQWindow;
        Texture2D txHQFrame;
        Texture2D txHQStencil;
        Texture2D txHQBkg;
        NPC xChica;
        NPC xChildBoy;
        NPC xChildGirl;
        NPC xChickA;
        NPC xChickB;
        NPC xChickC;

        /// <summary>
        /// Render reads this as: 0 hides the window, -1 shrinks its width from 1 to 0 as
        /// iHQWindowCounter goes 0 to 10, 2 and 3 show it at full width, and any other nonzero
        /// value grows the width as counter/10.
        /// </summary>
        int iHQWindowState;
        int iHQWindowCounter;
        Vector2 v2PIPBkgOffset;
        SortedAnimated xDadQuickExclamationBubble;

        public DelegateRenderComponent delRCElmevoDistort;
        SortedAnimated xCatalystWings;
        public bool bGoodEnding;
        public bool bHasAnyCatalyst;
        int iElmevoHeartBeatCounter;
        int iElmevoGlowSizeIncrease;
        int iElmevoLuminosityState;
        int iElmevoLuminosityCounter;
        public int iElmevoRotatingBeams;
        public int iSarkofagGupp;
        SortedAnimated xMarinoBraazlet;

        SortedAnimated xFakeZhamla;
        /// <summary>
        /// Frame counters for the two crack shader passes in Render; zero means that pass is not
        /// drawn at all.
        /// </summary>
        int iZhamlaCracksA;
        int iZhamlaCracksB;
        public SortedAnimated xBanderoll;

        int iWindowBlowOutCounter;

        int iRocksFallCounter;

        float fHQWindowRot;

        Vector2 v2PIPWindowCameraMoveDistance;
        float fPIPWindowCameraMoveSpeed;

        RenderTarget2D rt2dElmevoCompositeP1;
        RenderTarget2D rt2dElmevoCompositeP2;

        /// <summary>
        /// Sign sets the fade direction in _RenderDadBkg: positive values count up toward the hot
        /// colour and hold it from 60 on, negative values count down toward cool and snap back to
        /// 0, and 0 means cool.
        /// </summary>
        public int iDadCrownTransition;
        public DelegateRenderComponent rcDadBkgDelegate;

        int iCloudSpawnCounter;
        RectangleRenderComponent rcRecZhamlaTransitionOverlay;
        StaticRenderComponent rcZhamlaDestructionSlash;
        /// <summary>
        /// Selects the sky drawn by _RenderDadBkg: 0 is the coloured backdrop with clouds, 1 to 3
        /// are the space backgrounds, and any other value draws nothing.
        /// </summary>
        int iSkyVersion;
        int iPreviousSkyVersion;
        int iSkyTransitionCounter;

        int iZhamlaSummonCutsceneProgress;

        float fEdgeEffectAlpha;

        int iRiftState;
        int iRiftCounter;

        float fDistortGrade;

        /// <summary>
        /// iVersion 0 gives a single-wick candle and 1 a three-wick one; other values give a holder
        /// with no animations and no flames. Animation 1 (the fall) is added only for fall version
        /// 0, or for fall version 1 on a single candle; otherwise the holder has no fall animation.
        /// </summary>
        private void CreateCandle(Vector2 v2Position, int iVersion, int iFallVersion)
        {
            CandlePrefab cp = new CandlePrefab();

            Dictionary<ushort, Animation> dsxA = new Dictionary<ushort, Animation>();
            if (iVersion == 0)
            {
                dsxA.Add(0, new Animation(0, 2, CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/Candle/Single"), new Vector2(6, 35), 4, 1, 12, 42, 0, 0, 18, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true));
                if(iFallVersion == 0)
                    dsxA.Add(1, new Animation(1, 2, CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/Candle/Fall"), new Vector2(39, 29), 4, 12, 45, 49, 0, 0, 18, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true));
                else if(iFallVersion == 1)
                {
                    dsxA.Add(1, new Animation(1, 2, CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/Candle/Fall"), new Vector2(6, 29), 4, 12, 45, 49, 0, 0, 18, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true));
                    // Because the fall frames are mirrored, the origin x of 39 in the
                    // 45-pixel-wide frame becomes 45 - 39 = 6.
                    dsxA[1].enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
                }
            }
            else if (iVersion == 1)
            {
                dsxA.Add(0, new Animation(0, 2, CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/Candle/Trio"), new Vector2(16, 46), 4, 1, 32, 53, 0, 0, 18, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true));
                if (iFallVersion == 0)
                    dsxA.Add(1, new Animation(1, 2, CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/Candle/Fall"), new Vector2(39, 29), 4, 12, 45, 49, 0, 0, 18, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true));
            }

            SortedAnimated sa = SortedAnimated.CreateChameleon(v2Position, 0, dsxA);
            // Keeps the holder alive once its clamped animation ends. Trio holders are flagged for
            // destruction explicitly in CleanUpAfterSceneShift.
            sa.bDestroyAtEnd = false;
            Program.game._EffectMaster_AddEffect(sa);

            cp.xHolder = sa;
            cp.iVersion = iVersion;

            // Wick offsets are relative to the candle position: the single flame sits 26 pixels
            // up, and the trio's three sit 37 pixels up, 12 pixels apart.
            List<Vector2> lv2FlamePositions = new List<Vector2>();
            if (iVersion == 0)
            {
                lv2FlamePositions.Add(new Vector2(0, -26));
            }
            else if (iVersion == 1)
            {
                lv2FlamePositions.Add(new Vector2(-12, -37));
                lv2FlamePositions.Add(new Vector2( 0, -37));
                lv2FlamePositions.Add(new Vector2( 12, -37));
            }

            for (int i = 0; i < lv2FlamePositions.Count; i++)
            {
                // Each flame independently picks smoke set A or B. Either way, animation 1 and a
                // mirrored copy as animation 2 both carry a ToBeDestroyed instruction at their
                // end, while animation 0 is the looping fire.
                int iSmokeRand = CAS.RandomInVisual.Next(2);

                // Reuses the holder's dictionary, so it is emptied first to give each flame only
                // fire and smoke entries.
                dsxA.Clear();

                dsxA.Add(0, new Animation(0, 2, CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/Candle/Fire"), new Vector2(1, 9), 4, 6, 3, 9, 0, 0, 18, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true));

                if (iSmokeRand == 0)
                {
                    dsxA.Add(1, new Animation(1, 2, CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/Candle/SmokeA"), new Vector2(17, 15), 4, 11, 19, 14, 0, 0, 18, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.ToBeDestroyed, 1))));
                    dsxA.Add(2, new Animation(2, 2, CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/Candle/SmokeA"), new Vector2(2, 15), 4, 11, 19, 14, 0, 0, 18, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.ToBeDestroyed, 1))));
                    dsxA[2].enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
                }
                else if(iSmokeRand == 1)
                {
                    dsxA.Add(1, new Animation(1, 2, CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/Candle/SmokeB"), new Vector2(17, 15), 4, 12, 19, 14, 0, 0, 18, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.ToBeDestroyed, 1))));
                    dsxA.Add(2, new Animation(2, 2, CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/Candle/SmokeB"), new Vector2(2, 15), 4, 12, 19, 14, 0, 0, 18, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.ToBeDestroyed, 1))));
                    dsxA[2].enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
                }

                sa = SortedAnimated.CreateChameleon(v2Position, 0, dsxA);
                // A random time warp between 0.9 and 1.1 keeps the flames of one candle from
                // flickering in step.
                sa.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.9f + (float)CAS.RandomInVisual.NextDouble() * 0.2f;
                sa.bDestroyAtEnd = false;
                sa.xRenderComponent.fVirtualHeight = 1f;

                // The flame effect is created at the candle position, and this render offset
                // shifts its drawn image onto its wick.
                sa.xRenderComponent.v2OffsetRenderPos = lv2FlamePositions[i];
                Program.game._EffectMaster_AddEffect(sa);
                cp.lxFlames.Add(sa);
            }

            lxCandles.Add(cp);
        }

        /// <summary>
        /// Only trio candles (version 1) and their flames are flagged; single candles stay. The
        /// entries are flagged but not removed from lxCandles or lxSmallWindows. Zeroing the crack
        /// counters stops Render from drawing the cracks, and xBanderoll must be set before this
        /// runs.
        /// </summary>
        public void CleanUpAfterSceneShift()
        {
            for(int i = 0; i < lxCandles.Count; i++)
            {
                if(lxCandles[i].iVersion == 1)
                {
                    lxCandles[i].xHolder.bToBeDestroyed = true;
                    foreach(SortedAnimated sa in lxCandles[i].lxFlames)
                    {
                        sa.bToBeDestroyed = true;
                    }
                }
            }

            for(int i = 0; i < lxSmallWindows.Count; i++)
            {
                lxSmallWindows[i].bToBeDestroyed = true;
            }

            iZhamlaCracksA = 0;
            iZhamlaCracksB = 0;
            xBanderoll.bToBeDestroyed = true;

        }

        /// <summary>
        /// Ends and restarts the sprite batch for each crack pass. After any crack is drawn, the
        /// caller's batch continues as Immediate with PointClamp and no effect.
        /// </summary>
        private void Render(SpriteBatch spriteBatch)
        {
            Vector2 v2HQWindowCenter = new Vector2(484, 215);

            if (iHQWindowState != 0)
            {
                float fShakeScale = fHQShakeScale;
                float fRot = fHQWindowRot;
                // The window scales horizontally only, then by the shake factor. For example,
                // counter 5 gives width 0.5 when opening, and counter 10 gives width 0 in state
                // -1.
                float fScaleX_0_to_1 = iHQWindowCounter / 10f;
                if (iHQWindowState == -1)
                    fScaleX_0_to_1 = 1f - fScaleX_0_to_1;
                else if (iHQWindowState == 2)
                    fScaleX_0_to_1 = 1f;
                else if (iHQWindowState == 3)
                    fScaleX_0_to_1 = 1f;

                // Whatever is drawn between part A and part B forms the mask, which is the rotated
                // and scaled stencil texture. Everything drawn after part B and before EndStencil
                // is clipped to it, so the order of these calls cannot change.
                Program.game._RenderMaster_BeginStencil_CustomPartA();
                

                spriteBatch.Draw(txHQStencil, Utility.Vector2_ToInts(v2HQWindowCenter - CAS.Camera.v2TopLeft), null, Color.White, fRot, new Vector2(80f, 80), new Vector2(fScaleX_0_to_1, 1f) * fShakeScale, SpriteEffects.None, 0f);
                Program.game._RenderMaster_BeginStencil_CustomPartB();
                // The background sits at the window's top-left minus v2PIPBkgOffset, so changing
                // that offset pans the scene inside the window.
                spriteBatch.Draw(txHQBkg, Utility.Vector2_ToInts(v2TLOfPIPWindow - CAS.Camera.v2TopLeft - v2PIPBkgOffset), null, Color.White, 0f, Vector2.Zero, new Vector2(1f, 1f), SpriteEffects.None, 0f);

                xMarino.xRenderComponent.Render(spriteBatch);
                xChildGirl.xRenderComponent.Render(spriteBatch);
                xChildBoy.xRenderComponent.Render(spriteBatch);

                Program.game._RenderMaster_EndStencil();//just end

                // In state 2 the frame flashes pale for counters 0 to 3 and darker blue for 4 to
                // 7, stays cyan from 8 to 30, and after 30 pulses with a 60-frame period. At
                // counter 45, sin(π/2) gives 1 (cyan); at 60 it gives 0.5 (halfway); at 75 it
                // gives 0 (white).
                Color cFrameColor = new Color(82, 240, 238);
                if(iHQWindowState == 2)
                {
                    if (iHQWindowCounter < 4)
                        cFrameColor = new Color(220, 254, 250);
                    else if(iHQWindowCounter < 8)
                        cFrameColor = new Color(58, 165, 221);
                    else if(iHQWindowCounter > 30)
                    {
                        float fLightUpProgress = ((float)Math.Sin(((iHQWindowCounter - 30) / 60f) * MathHelper.TwoPi) + 1f) / 2f;
                        cFrameColor = Color.Lerp(Color.White, new Color(82, 240, 238), fLightUpProgress);
                    }
                }
                // Drawn after the stencil ends, with the same centre, rotation and scale as the
                // mask, so the frame lines up with the clipped content.
                spriteBatch.Draw(txHQFrame, Utility.Vector2_ToInts(v2HQWindowCenter - CAS.Camera.v2TopLeft), null, cFrameColor, fRot, new Vector2(80f, 80), new Vector2(fScaleX_0_to_1, 1f) * fShakeScale, SpriteEffects.None, 0f);
            }

            if(iZhamlaCracksA > 0)
            {
                // The crack shader must be set when the batch begins, so the current batch is
                // ended, an Immediate batch with CracksAppear is run, and a plain batch is begun
                // again.
                spriteBatch.End();
                Effect cracksEffect = Program.game.dsxEffects["CracksAppear"].xEffect;

                spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp, null, null, cracksEffect);

                float fCracksEffectSpeed = 30f;//in frames
                // Progress is counter/30, capped at 2: counter 15 gives 0.5, and counter 90 or
                // more gives 2.
                float fCracksProgress = Math.Min(2f, (iZhamlaCracksA / fCracksEffectSpeed));

                // The shader centre is a fraction of (251, 159): (110/251, 130/159) ≈ (0.44,
                // 0.82).
                cracksEffect.Parameters["center"].SetValue(new Vector2(110,130) / new Vector2(251, 159));
                cracksEffect.Parameters["effectProgress"].SetValue(fCracksProgress);
                spriteBatch.Draw(CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/Cracks"), Utility.Vector2_ToInts(new Vector2(212, 97) - CAS.Camera.v2TopLeft), null, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                
                spriteBatch.End();

                spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp, null, null, null);
            }

            if(iZhamlaCracksB > 0)
            {
                spriteBatch.End();
                Effect cracksEffect = Program.game.dsxEffects["CracksAppear"].xEffect;

                spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp, null, null, cracksEffect);

                float fCracksEffectSpeed = 20f;//in frames
                // This pass runs faster at 20 frames per unit of progress: counter 10 gives 0.5,
                // and its centre (15/31, 0) ≈ (0.48, 0) lies at the top middle.
                float fCracksProgress = Math.Min(2f, (iZhamlaCracksB / fCracksEffectSpeed));

                cracksEffect.Parameters["center"].SetValue(new Vector2(15,0) / new Vector2(31, 76));
                cracksEffect.Parameters["effectProgress"].SetValue(fCracksProgress);
                spriteBatch.Draw(CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/CrackMid"), Utility.Vector2_ToInts(new Vector2(304, 97) - CAS.Camera.v2TopLeft), null, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);

                spriteBatch.End();

                spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp, null, null, null);
            }


        }

        /// <summary>
        /// Counter 0 means no transition. Otherwise the current sky is drawn fully and the previous
        /// one is drawn over it at 1 - counter/target, so with a target of 60, counter 15 draws the
        /// old sky at 0.75. The counter is read before it increments and resets to 0 on reaching
        /// iSkyTransitionTargetTime, so a transition starts by setting it to a nonzero value.
        /// </summary>
        private void RenderDadBkg(SpriteBatch spriteBatch)
        {
            if (iSkyTransitionCounter == 0)
            {
                _RenderDadBkg(spriteBatch, iSkyVersion);
            }
            else
            {
                float fSkyAlpha = iSkyTransitionCounter / (float)iSkyTransitionTargetTime;
                iSkyTransitionCounter++;
                _RenderDadBkg(spriteBatch, iSkyVersion);
                _RenderDadBkg(spriteBatch, iPreviousSkyVersion, 1f - fSkyAlpha);
                if (iSkyTransitionCounter == iSkyTransitionTargetTime)
                    iSkyTransitionCounter = 0;
            }
        }

        /// <summary>
        /// fAlpha fades the whole version. Version 0 also advances iDadCrownTransition once per
        /// call, so the colour fade depends on how often this runs.
        /// </summary>
        private void _RenderDadBkg(SpriteBatch spriteBatch, int iVersion, float fAlpha = 1f)
        {
            if (iVersion == 0)
            {
                Color cCool = new Color(140, 229, 232);
                Color cHot = new Color(123, 28, 18);

                Color cBG = cCool;
                float fProgress = 0f;
                int iTransitionTime = 60;
                if (iDadCrownTransition == 0)
                {
                    cBG = cCool;
                }
                else if (iDadCrownTransition > 0 && iDadCrownTransition < iTransitionTime)
                {
                    // Post-increment: a value of 1 yields progress 1/60 and becomes 2. Once it
                    // reaches 60, the final branch holds the hot colour.
                    fProgress = iDadCrownTransition++ / (float)iTransitionTime;
                    cBG = Color.Lerp(cCool, cHot, fProgress);
                }
                else if (iDadCrownTransition < 0 && -iDadCrownTransition < iTransitionTime)
                {
                    // Counting down from -1 starts at progress 59/60, nearly hot. At -59 the
                    // progress is 1/60, and the value then resets to 0, which is cool.
                    int iPos = -iDadCrownTransition;

                    --iDadCrownTransition;

                    fProgress = 1f - iPos / (float)iTransitionTime;
                    cBG = Color.Lerp(cCool, cHot, fProgress);

                    if (iPos == iTransitionTime - 1)
                        iDadCrownTransition = 0;
                }
                else
                {
                    cBG = cHot;
                    fProgress = 1f;
                }

                //This is the background for the raiser of dad.
                spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(17 - (int)CAS.Camera.v2TopLeft.X, 26 - (int)CAS.Camera.v2TopLeft.Y, 596, 296), cBG * fAlpha);

                foreach (_Effect_MovingAnimated ea in lxDadClouds)
                {
                    // The clouds share the backdrop's progress, tinting from white toward pale
                    // pink as the sky heats.
                    ea.xRenderComponent.cColor = Color.Lerp(Color.White, new Color(255, 220, 220), fProgress);

                    ea.xRenderComponent.fAlpha = fAlpha;
                    ea.xRenderComponent.Render(spriteBatch);
                }
            }
            else if (iVersion == 1)
            {
                // Versions 1 to 3 only set alpha on a prepared component and render it, and that
                // alpha stays on the component after the call.
                rcBkgSpace.fAlpha = fAlpha;
                rcBkgSpace.Render(spriteBatch);

            }
            else if (iVersion == 2)
            {
                rcBkgZhamlaSpace.fAlpha = fAlpha;
                rcBkgZhamlaSpace.Render(spriteBatch);
            }
            else if (iVersion == 3)
            {
                rcBkgFrostySpace.fAlpha = fAlpha;
                rcBkgFrostySpace.Render(spriteBatch);
            }
        }
    }
}
