/*
 * Drives a scripted end-game sequence one frame per call. Each call advances shared frame counters
 * and ticks the catalysts. It then maintains background clouds and steps a set of independent
 * effect timers: cracks, window blow-out, rockfall, sarcophagus bobbing, screen distortion,
 * heartbeat and rift particles. Last, it runs the one branch selected by iState. Most branches
 * fire actions when iCounter reaches exact frame values, then hand off by setting iState to the
 * next value and resetting iCounter, usually to 0 and sometimes to -30 for a lead-in. Later states
 * find the effects made by earlier ones through names stored in dsxNamedEntities, so the states
 * must run in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Bagmen
{
    public partial class EndGame_ZhamlaTombBagman : Bagman
    {

        #region Update

        /// <summary>
        /// Runs once per frame. The effect timers run first, in the same order on every call, and
        /// the iState branch runs last. So when a state starts a timer (rockfall, window blow-out,
        /// cracks, heartbeat), that timer takes its first step on the following call, not on the
        /// frame it was set.
        /// </summary>
        public override void Update()
        {

            #region CommonUpdate
            
            // iCounter is raised before any branch reads it. A state that resets it to 0 therefore
            // sees 1 on its next call, and every frame number tested below counts from 1. A reset
            // to -30 pushes that state's frame 1 back by 30 calls.
            this.iCounter++;
            // iHQWindowCounter runs beside iCounter but is reset only by the HQ-window steps below
            // and by states 101 and 102 when they change iHQWindowState. Its frame numbers are
            // therefore relative to the last HQ-window change, not to the current iState.
            this.iHQWindowCounter++;

            #region Catalysts Update

            int iCatalystIndex;
            // Catalysts are updated on every frame whatever iState is. The catalyst states further
            // down call Appear, Fill, Fail, FlameOn and similar members on these same objects, and
            // this loop keeps calling Update on each of them afterwards.
            for (iCatalystIndex = 0; iCatalystIndex < this.lxCatalysts.Count; iCatalystIndex++)
            {
                this.lxCatalysts[iCatalystIndex].Update();
            }
            
            #endregion

            #region Dad Clouds

            // Background clouds are maintained only while iCloudSpawnState is 1 and regular entity
            // updates are not halted. While bHaltRegularUpdates is set, the spawn countdown, the
            // seeding and the pruning below all pause together.
            if (this.iCloudSpawnState == 1 &&
                !Program.game.xEntityMaster.bHaltRegularUpdates)
            {
                // The countdown runs before the empty check. When the list is empty, three clouds
                // are seeded at once, so the list holds three clouds from the first active frame
                // instead of waiting 500 or more frames for the timed spawn.
                this.iCloudSpawnCounter--;

                if (this.lxDadClouds.Count == 0)
                {
                    int iCloud;
                    int iIndex;
                    Texture2D xCloudTexture;
                    Vector2 v2Pos;
                    float fSpeed;
                    Animation xAnimation;
                    _Effect_MovingAnimated xMovingAnimatedEffect;
                    for (iCloud = 0; iCloud < 3; iCloud++)
                    {
                        iIndex = CAS.RandomInVisual.Next(this.lxCloudTexturesFar_Red.Count);
                        xCloudTexture = this.lxCloudTexturesFar[iIndex];
                        // This is integer arithmetic: 636 * iCloud / 3 gives x = 0, 212 and 424
                        // for the three seeded clouds. Y is 170 plus a random 0 to 179, so seeds
                        // sit between 170 and 349.
                        v2Pos = new Vector2(0.0f + 636 * iCloud / 3, 170.0f) + new Vector2(0.0f, CAS.RandomInVisual.Next(180));
                        fSpeed = 0.35f;

                        xAnimation = new Animation(0, 0, xCloudTexture, new Vector2(0.0f, xCloudTexture.Height));
                        // Velocity is -0.35 px per frame, straight left. At that speed a cloud
                        // needs about 1817 frames to travel from x = 636 to x = 0, so a cloud
                        // lasts a long time compared with the 500 to 1099 frame spawn gap.
                        xMovingAnimatedEffect = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(v2Pos, xAnimation, new Vector2(-fSpeed, 0.0f), 2000, 0, new Vector2(1.0f, 1.0f), RenderMaster.SubRenderLayer.BelowSorted));
                        // The render component is taken off the BelowSorted list it was given at
                        // creation, so the effect is not drawn through that list. lxDadClouds
                        // keeps the reference to each cloud.
                        xMovingAnimatedEffect.xRenderComponent.Unregister();
                        // bDestroyAtEnd is cleared on every cloud. The list below is pruned only
                        // by bToBeDestroyed, so a cloud stays in lxDadClouds until that flag is
                        // set.
                        xMovingAnimatedEffect.bDestroyAtEnd = false;
                        this.lxDadClouds.Add(xMovingAnimatedEffect);
                    }
                }
                if (this.iCloudSpawnCounter <= 0)
                {
                    // Next(600) yields 0 to 599, so the next timed cloud comes 500 to 1099 frames
                    // later. The countdown is reloaded before the cloud is built.
                    this.iCloudSpawnCounter = 500 + CAS.RandomInVisual.Next(600);

                    int iIndex = CAS.RandomInVisual.Next(this.lxCloudTexturesFar_Red.Count);
                    Texture2D xCloudTexture = this.lxCloudTexturesFar[iIndex];
                    // Timed clouds enter at x = 636, the right end of the seeded span, at a random
                    // height of 170 to 349. They drift left at the same 0.35 px per frame as the
                    // seeded ones.
                    Vector2 v2Pos = new Vector2(636 * 1.0f, 170.0f) + new Vector2(0.0f, CAS.RandomInVisual.Next(180));
                    float fSpeed = 0.35f;
                    
                    Animation xAnimation = new Animation(0, 0, xCloudTexture, new Vector2(0.0f, xCloudTexture.Height));
                    _Effect_MovingAnimated xMovingAnimatedEffect = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(v2Pos, xAnimation, new Vector2(-fSpeed, 0.0f), 2000, 0, new Vector2(1.0f, 1.0f), RenderMaster.SubRenderLayer.BelowSorted));
                    xMovingAnimatedEffect.xRenderComponent.Unregister();
                    xMovingAnimatedEffect.bDestroyAtEnd = false;
                    this.lxDadClouds.Add(xMovingAnimatedEffect);
                }

                int iDadCloud;
                // This is a forward removal loop. After RemoveAt, the next element shifts into the
                // current slot, so the index is stepped back and that element is checked too.
                // Without the step back, two adjacent destroyed clouds would leave one of them in
                // the list.
                for (iDadCloud = 0; iDadCloud < this.lxDadClouds.Count;  iDadCloud++)
                {
                    if (this.lxDadClouds[iDadCloud].bToBeDestroyed)
                    {
                        this.lxDadClouds.RemoveAt(iDadCloud);
                        iDadCloud--;
                    }
                }
            }
            #endregion

            #region Counters and States

            #region CounterDouts
            // Cracks A and B stay at 0 until states 114 and 115 set them to 1. From then on they
            // grow by one every frame, and nothing in this method resets them.
            if (this.iZhamlaCracksA > 0)
            {
                this.iZhamlaCracksA++;
            }
            if (this.iZhamlaCracksB > 0)
            {
                this.iZhamlaCracksB++;
            }
            // Rotating beams only count from 2 upward. State 35 sets the value to 1, which this
            // block leaves unchanged, so this counter moves only once it is raised to 2 or more.
            if (this.iElmevoRotatingBeams >= 2)
            {
                this.iElmevoRotatingBeams++;
            }
            // Glow growth is started at 1 by state 99 and stops at 20. The last step goes from 19
            // to 20, which is 19 frames after it was set.
            if(this.iElmevoGlowSizeIncrease > 0 &&
                this.iElmevoGlowSizeIncrease < 20)
            {
                this.iElmevoGlowSizeIncrease++;
            }
            // The luminosity counter advances whenever iElmevoLuminosityState is positive. States
            // 35 and 102 set the state to 1 and 3 and reset this counter to 0 in the same step.
            if (this.iElmevoLuminosityState > 0)
            {
                this.iElmevoLuminosityCounter++;
            }
            #endregion

            // This is the window blow-out timeline, started at 1 by state 114. The counter is
            // incremented at the end of each pass, so the checks see 1, 2, 3 and so on. At 1,
            // windows 1 and 2 switch to animation 1; at 5, windows 0 and 3 do; at 8, windows 1 and
            // 2 blow out; at 12, windows 0 and 3 blow out. The counter keeps rising afterwards and
            // no later value matches.
            if(this.iWindowBlowOutCounter > 0)
            {
                int iCandleStart = 1;
                // iCandleStart2 is 5, so the outer pair lags the inner pair by four frames. Each
                // pair blows out seven frames after it switches animation (start + 8 - 1: 8 for
                // the inner pair, 12 for the outer).
                int iCandleStart2 = iCandleStart + 4;

                // lxSmallWindows must hold at least four entries, since indices 0 to 3 are used by
                // this timeline.
                if(this.iWindowBlowOutCounter == iCandleStart)
                {
                    this.lxSmallWindows[1].xRenderComponent.AsAnimated().SwitchAnimation(1);
                    this.lxSmallWindows[2].xRenderComponent.AsAnimated().SwitchAnimation(1);
                }
                else if(this.iWindowBlowOutCounter == iCandleStart + 8 - 1)
                {
                    this.BlowOutWindow(this.lxSmallWindows[1]);
                    this.BlowOutWindow(this.lxSmallWindows[2]);
                }
                if (this.iWindowBlowOutCounter == iCandleStart2)
                {
                    this.lxSmallWindows[0].xRenderComponent.AsAnimated().SwitchAnimation(1);
                    this.lxSmallWindows[3].xRenderComponent.AsAnimated().SwitchAnimation(1);
                }
                else if (this.iWindowBlowOutCounter == iCandleStart2 + 8 - 1)
                {
                    this.BlowOutWindow(this.lxSmallWindows[0]);
                    this.BlowOutWindow(this.lxSmallWindows[3]);
                }

                this.iWindowBlowOutCounter++;
            }

            #region RockFall
            // Rockfall is started at 1 by state 114, two frames before the fake Zhamla flies. The
            // counter is raised before the checks, so the first value checked is 2.
            if (this.iRocksFallCounter > 0)
            {
                this.iRocksFallCounter++;

                int iStart = 12;
                int iEnd = 200;
                int iFast = 100;

                // Mini rocks fall on every multiple of 12 above 8 and below 200, which is 12, 24
                // and so on up to 192: sixteen rocks in all. Each spawns at x 85 to 534, 28 px
                // above the camera's top edge. It falls at (4 + 2.4r) × 1.3, which is between 5.2
                // and 8.32 px per frame.
                if(this.iRocksFallCounter > 8 && this.iRocksFallCounter < iEnd && this.iRocksFallCounter % iStart == 0)
                {
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(new Vector2(85 + CAS.RandomInVisual.Next(450), CAS.Camera.v2TopLeft.Y - 28),
                        SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RoofRockMini, new Vector2(0.0f, (4.0f + 2.4f * (float)CAS.RandomInVisual.NextDouble()) * 1.3f),
                        80 + CAS.RandomInVisual.Next(10), 20));
                }

                // Three larger rocks start at fixed positions on frames 100 (small), 120 (medium)
                // and 150 (large). The three blocks differ only in sprite, position and frame.
                if(this.iRocksFallCounter == iFast)
                {
                    float fBaseSpeed = 0.01f;
                    float fSpeedMult = 1.05f;
                    byte byCount = 1;
                    FallingThing xLittleRock = new FallingThing(SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RoofRockSmall,
                        new Vector2(202, 324), 240, 2, fBaseSpeed, fSpeedMult, byCount);
                    // Each larger rock is kept past its animation end and given two watchers on
                    // its render component: one fading it in over 20, one fading it out. The
                    // fade-out watcher also receives the rock itself.
                    xLittleRock.bDestroyAtEnd = false;
                    Program.game._EffectMaster_AddEffect(xLittleRock);
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xLittleRock.xRenderComponent, 20, 1.0f, 0.0f, 0));
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xLittleRock.xRenderComponent, 60, 180, xLittleRock, 1.0f, 0.0f), false);
                }
                if(this.iRocksFallCounter == iFast + 20)
                {
                    float fBaseSpeed = 0.01f;
                    float fSpeedMult = 1.05f;
                    byte byCount = 1;
                    FallingThing xMidRock = new FallingThing(SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RoofRockMedium,
                        new Vector2(490, 339), 240, 2, fBaseSpeed, fSpeedMult, byCount);
                    xMidRock.bDestroyAtEnd = false;
                    Program.game._EffectMaster_AddEffect(xMidRock);
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xMidRock.xRenderComponent, 20, 1.0f, 0.0f, 0));
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xMidRock.xRenderComponent, 60, 180, xMidRock, 1.0f, 0.0f), false);
                }
                if (this.iRocksFallCounter == iFast + 50)
                {
                    float fBaseSpeed = 0.01f;
                    float fSpeedMult = 1.05f;
                    byte byCount = 1;
                    FallingThing xBigRock = new FallingThing(SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RoofRockLarge,
                        new Vector2(413, 414), 240, 2, fBaseSpeed, fSpeedMult, byCount);
                    xBigRock.bDestroyAtEnd = false;
                    Program.game._EffectMaster_AddEffect(xBigRock);
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xBigRock.xRenderComponent, 20, 1.0f, 0.0f, 0));
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xBigRock.xRenderComponent, 60, 180, xBigRock, 1.0f, 0.0f), false);
                }
            }
            #endregion

            #region Sarkofag
            // This is the sarcophagus bob. It runs while iSarkofagGupp is at least 1 and entity
            // updates are not halted. The counter feeds a sine with a period of 140 frames and an
            // amplitude of 2 px.
            if (this.iSarkofagGupp >= 1 &&
                !Program.game.xEntityMaster.bHaltRegularUpdates)
            {
                this.iSarkofagGupp++;

                    float gup_increase = 2.0f;
                    int gup_time = 140;
                    // Example: at iSarkofagGupp 35, sin(35/140 × 2π) = sin(π/2) = 1, so add_gup is
                    // 2. At 105 the sine is -1 and add_gup is -2.
                    float var = (float)Math.Sin((iSarkofagGupp / (float)gup_time) * (MathHelper.Pi * 2.0f));
                    float add_gup = (float)(var * gup_increase);

                    // The offset is centred on -1, so the sarcophagus moves between 1 and -3 px.
                    // The summon-charge effect from state 104, when present, copies the same
                    // offset so the two move as one.
                    xSarkofag.xRenderComponent.v2OffsetRenderPos.Y = -1.0f + add_gup;
                    if (this.xSarkofagSummonCharge != null)
                    {
                        this.xSarkofagSummonCharge.xRenderComponent.v2OffsetRenderPos.Y = this.xSarkofag.xRenderComponent.v2OffsetRenderPos.Y;
                    }
                    // The shadow's horizontal scale follows the same sine, from 0.7 to 0.9, while
                    // its vertical scale stays 1.
                    this.rcSarkoShadow.v2Scale = new Vector2(0.8f + 0.1f * var, 1.0f);

                    // In states 111 to 115 the bob stops near a zero of the sine. |2 sin| ≤ 0.25
                    // means |sin| ≤ 0.125, which holds within about 2.8 frames of each zero
                    // crossing. Offsets then become 0 and iSarkofagGupp becomes 0, which also
                    // stops this block until something sets it to 1 again.
                    if (this.iState >= 111 && this.iState <= 115 &&
                        MathHelper.Distance(add_gup, 0) <= 0.25f)
                    {
                        this.xSarkofag.xRenderComponent.v2OffsetRenderPos.Y = 0;
                        if (this.xSarkofagSummonCharge != null)
                        {
                            this.xSarkofagSummonCharge.xRenderComponent.v2OffsetRenderPos.Y = 0;
                        }
                        this.iSarkofagGupp = 0;
                    }
            }
            #endregion

            #region HQWindow TimeDistortion

            // While the HQ window is in any nonzero state, the distortion offset creeps up by
            // 0.001 per frame, if a controller exists. Any pending picture-in-picture camera move
            // is also played out here.
            if (this.iHQWindowState != 0)
            {
                if (Program.game.xRenderMaster.xDistortions != null)
                {
                    Program.game.xRenderMaster.xDistortions.fDistortionOffset += 0.001f;
                }

                //Scroll Camera
                if (this.v2PIPWindowCameraMoveDistance != Vector2.Zero)
                {
                    // The move is spent in steps of fPIPWindowCameraMoveSpeed. The last step
                    // passes exactly what remains, so the stored distance ends at zero with no
                    // overshoot. Example: remaining (10, 0) at speed 4 moves 4, then 4, then 2.
                    Vector2 v2MoveDirection = Utility.Normalize(this.v2PIPWindowCameraMoveDistance);
                    float fRemainingDistance = this.v2PIPWindowCameraMoveDistance.Length();
                    if (fRemainingDistance > this.fPIPWindowCameraMoveSpeed)
                    {
                        Vector2 v2Move = v2MoveDirection * this.fPIPWindowCameraMoveSpeed;
                        MovePictureInPictureCamera(v2Move);
                        this.v2PIPWindowCameraMoveDistance -= v2Move;
                    }
                    else
                    {
                        MovePictureInPictureCamera(this.v2PIPWindowCameraMoveDistance);
                        this.v2PIPWindowCameraMoveDistance = Vector2.Zero;
                    }
                }
            }
            // This opens the HQ window. The distortion controller is built five frames after the
            // state was set, and the window moves to state 2 with its counter reset at frame 10.
            if(this.iHQWindowState == 1)
            {
                if(this.iHQWindowCounter == 5)
                {
                    // 640 - 156 is 484, so the haze mask's transform sits at (484, 215).
                    Vector2 v2DistortPos = new Vector2(640-156, 215);
                    // This replaces any distortion controller the render master already holds.
                    // Later steps test xDistortions for null before using it, and state -1 clears
                    // it.
                    Program.game.xRenderMaster.xDistortions = new RenderMaster.DistortionControl(Program.game.GraphicsDevice, "distortiontest");
                    Program.game.xRenderMaster.xDistortions.fDistortGrade = 0.045f;
                    Program.game.xRenderMaster.xDistortions.bEffectOn = true;

                    Program.game.xRenderMaster.xDistortions.bAutoMoveOffset = false;
                    StaticRenderComponent rcDistortMask = new StaticRenderComponent(Program.game.xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/HQSubSpace_DistortionMask"), new TransformComponent(v2DistortPos));
                    Program.game.xRenderMaster.xDistortions.lxAreasOfHaze.Add(rcDistortMask);
                }

                if(this.iHQWindowCounter == 10)
                {
                    this.iHQWindowState = 2;
                    this.iHQWindowCounter = 0;
                }
            }
            else if(this.iHQWindowState == 3)
            {
                // This is shake state 3, set by state 101. On frames 1, 5, 9 and so on, the window
                // scale is re-rolled between 0.95 and 1.05 and its rotation between -0.3 and 0.3.
                // At frame 30 it returns to state 2 with scale 1 and rotation 0; the counter is
                // not reset there.
                if (iHQWindowCounter % 4 == 1)
                {
                    fHQShakeScale = 0.95f + 0.1f * (float)CAS.RandomInVisual.NextDouble();
                    fHQWindowRot = -0.3f + 0.6f * (float)CAS.RandomInVisual.NextDouble();
                }
                if (iHQWindowCounter == 30)
                {
                    this.iHQWindowState = 2;
                    this.fHQShakeScale = 1f;
                    this.fHQWindowRot = 0;
                }
            }
            else if (this.iHQWindowState == -1)
            {
                // This is closing state -1, set by state 102. The distortion grade is multiplied
                // by 0.8 on each of ten frames, ending at 0.8^10 ≈ 0.107 of its start. Frame 10
                // then drops the controller, returns to state 0 with the counter reset and shakes
                // the camera at 40.
                if (Program.game.xRenderMaster.xDistortions != null)
                {
                    Program.game.xRenderMaster.xDistortions.fDistortGrade *= 0.8f;
                }
                if(iHQWindowCounter == 10)
                {
                    if (Program.game.xRenderMaster.xDistortions != null)
                    {
                        Program.game.xRenderMaster.xDistortions = null;
                    }
                    this.iHQWindowState = 0;
                    this.iHQWindowCounter = 0;
                    CAS.Camera.SetShake(40);
                }
            }


            // The rift flicker is armed when state 35 sets iRiftState to 1. It runs only while the
            // HQ window is idle in state 0, so an HQ-window sequence pauses it.
            if (this.iHQWindowState == 0 && 
                this.iRiftState == 1)
            {
                this.iRiftCounter++;

                if (Program.game.xRenderMaster.xDistortions != null)
                {
                    // The stored fDistortGrade is pushed to the controller each frame and then
                    // decays by 10%, snapping to 0 below 0.001. Example: 0.03 falls under 0.001
                    // after 33 frames (0.03 × 0.9^33 ≈ 0.00093).
                    Program.game.xRenderMaster.xDistortions.fDistortGrade = this.fDistortGrade;
                    if (this.fDistortGrade > 0)
                    {
                        this.fDistortGrade *= 0.9f;
                        if (this.fDistortGrade < 0.001f)
                        {
                            this.fDistortGrade = 0;
                        }
                    }

                    // Together with the increment above, iRiftCounter grows by two per frame while
                    // a controller exists. Starting from 0 with the controller present, the value
                    // is even at the switch, and all four case labels are even.
                    this.iRiftCounter++;
                    // The pulse period lengthens over time. The counter is taken modulo 600 up to
                    // 1200, modulo 900 from 1201 to 1800, and modulo 1100 after that. Each period
                    // holds four pulses, at residues 10, 40, 130 and 150.
                    int iModValue = this.iRiftCounter % 600;
                    if (iRiftCounter > 1800)
                    {
                        iModValue =this.iRiftCounter % 1100;
                    }
                    else
                    {
                        if (iRiftCounter > 1200)
                        {
                            iModValue = this.iRiftCounter % 900;
                        }
                    }
                    switch (iModValue)
                    {
                        case 10:
                        case 40:
                        case 130:
                        case 150:
                        {
                            float fDistStrength = 0.02f;

                            // After counter 200, the fixed part of the pulse fades linearly and
                            // reaches 0 at 400. Example: at 300, fLerp is 0.5 and the fixed part
                            // is 0.01.
                            if (this.iRiftCounter > 200)
                            {
                                float fLerp = (iRiftCounter - 200) / 200.0f;
                                if (fLerp > 1)
                                {
                                    fLerp = 1;
                                }
                                fDistStrength *= (1 - fLerp);
                            }

                            // A pulse therefore sets the grade to between 0.02 and 0.04 early on,
                            // and to between 0 and 0.02 once the counter passes 400. The decay
                            // above then shrinks it frame by frame until the next pulse.
                            this.fDistortGrade = (float)CAS.RandomInVisual.NextDouble() * 0.02f
                                + fDistStrength;
                            // Each pulse also jumps the distortion offset to a random value from 0
                            // to 1 and plays the subtle screen-rip cue.
                            Program.game.xRenderMaster.xDistortions.fDistortionOffset = (float)CAS.RandomInVisual.NextDouble();
                            Program.game.xSoundSystem.PlayInterfaceCue("Time_ScreenRip_Subtle");
                            break;
                        }
                    }
                }
            }
            #endregion
            #endregion
            #region HeartBeat
            // Heartbeat cycle of 180 frames: sound on 1, shockwaves on 10 and 30, 12 px above
            // Elmevo.
            if (this.iElmevoHeartBeatCounter > 0)
            {
                // State 36 sets this counter to 1 and state 99 sets it to 0. Because it is raised
                // before the modulo, the first beat sound plays at value 181, which is 180 frames
                // after it was set.
                this.iElmevoHeartBeatCounter++;

                int iState = this.iElmevoHeartBeatCounter % 180;
                if (iState == 1)
                {
                    CAS.SoundSystem.PlayInterfaceCue("ElmevoHeartbeat");
                }
                if (iState == 10)
                {
                    Program.game._EntityMaster_AddWatcher(new Watchers.CreateVisualShockwave(this.xElmevo.xTransform.v2Pos + new Vector2(0, -12), 20));
                }
                else
                {
                    if (iState == 30)
                    {
                        Program.game._EntityMaster_AddWatcher(new Watchers.CreateVisualShockwave(this.xElmevo.xTransform.v2Pos + new Vector2(0, -12), 20));
                    }
                }
            }
            #endregion
            #region Rift Particles
            // Everything below, up to the state branches, is skipped in the boss-refight zone: the
            // good-ending ground particles and the manual watcher pass during a halt.
            if (CAS.CurrentZone != Level.ZoneEnum.ArenaBossRefightBaseLevel)
            {
                if (bGoodEnding)
                {
                    // Particles need Elmevo at a positive X and its AI in the Chillin action.
                    // xElmevo's behaviour must be an NPCElmevoAI here, or the cast throws.
                    if (this.xElmevo.xTransform.v2Pos.X > 0 &&
                        ((Behaviours.NPCElmevoAI)this.xElmevo.xBehaviour).enCurrentAction == Behaviours.NPCElmevoAI.Action.Chillin)
                    {
                        // 180 is a multiple of 20, so taking the frame modulo 180 and then testing
                        // modulo 20 picks exactly every 20th in-game frame.
                        int iState = (int)(Program.game.xStateMaster.iInGameFrameUpdates % 180);
                        
                        if (iState % 20 == 0)
                        {
                            Vector2 v2Above = this.xElmevo.xTransform.v2Pos;
                            Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                            // One big rift ground particle is added every 20 frames, placed 10 to
                            // 40 px from Elmevo in a random direction.
                            float fLength =  (10.0f + (float)CAS.RandomInVisual.NextDouble()*30.0f);

                            SortedAnimated xSA = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Above + v2Dir * fLength, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_RiftGroundParticleBig));
                            // While regular updates are halted, the particle's component is taken
                            // off its default list and registered as an absolute GUI component
                            // instead.
                            if (Program.game.xEntityMaster.bHaltRegularUpdates)
                            {
                                xSA.xRenderComponent.Unregister();
                                Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(xSA.xRenderComponent, true);
                            }
                        }
                    }
                }

                // While regular updates are halted, watchers are stepped here by hand. Each
                // watcher marked for destruction gets OnRemove and is dropped from both the
                // conflict list and lxWatchers. Each live watcher gets Update.
                if (Program.game.xEntityMaster.bHaltRegularUpdates)
                {
                    EntityMaster xEntityMaster = Program.game.xEntityMaster;
                    int iWatcher;
                    for (iWatcher = 0; iWatcher < xEntityMaster.lxWatchers.Count; iWatcher++)
                    {
                        if (xEntityMaster.lxWatchers[iWatcher].bToBeDestroyed)
                        {
                            xEntityMaster.lxWatchers[iWatcher].OnRemove();
                            xEntityMaster.lxWatchersToCheckForConflicts.Remove(xEntityMaster.lxWatchers[iWatcher]);
                            // RemoveAt(iWatcher--) removes the current entry and steps the index
                            // back, so the loop's ++ lands on the element that shifted into this
                            // slot.
                            xEntityMaster.lxWatchers.RemoveAt(iWatcher--);
                        }
                        else
                        {
                            xEntityMaster.lxWatchers[iWatcher].Update();
                        }
                    }
                }
            }
        
            #endregion
            #endregion

            #region SummoningSub
            // State -1 is the summon strike. Frame 1 plays the cue, frame 16 switches Dad's
            // animation, and frame 32 does the blast and hands over to state 1.
            if (this.iState == -1)
            {
                if (this.iCounter == 1)
                {
                    CAS.SoundSystem.PlayInterfaceCue("Dad_HadEnough");
                }

                if (this.iCounter == 16)
                {
                    this.xDad.xRenderComponent.SwitchAnimation(21);
                }

                if (this.iCounter == 32)
                {
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xDad.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.ExplosionBombA));
                    ((Behaviours.DadBossAI)this.xDad.xBehaviour).CreateSpellCastEffect(1);
                    this.xDad.xRenderComponent.SwitchAnimation(2);

                    CAS.Camera.SetShake(40);
                    // The zoom centre is given in screen space: Dad's world position minus the
                    // camera's top-left corner.
                    Program.game.xRenderMaster.xCoolZoomControls.Enter(this.xDad.xTransform.v2Pos - CAS.Camera.v2TopLeft, 30, 5, 50, 2, 0.3f, 0.1f, 0);

                    // Players within 50 px of Dad are appended to lxToKnockBack, which state 1
                    // pushes away. They also switch to animation 12 plus their facing direction,
                    // unless it is already playing.
                    float fRadius = 50;
                    foreach (PlayerView Player in Program.game.dixPlayers.Values)
                    {
                        if (Vector2.Distance(Player.xEntity.xTransform.v2Pos, this.xDad.xTransform.v2Pos) <= fRadius)
                        {
                            this.lxToKnockBack.Add(
                            Player.xEntity);
                            Player.xEntity.xRenderComponent.SwitchAnimation((ushort)(12 + Player.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                        }
                    }

                    this.iState = 1;
                    this.iCounter = 0;                    
                }
            }
            else if (this.iState == -2)
            {
                // State -2 releases the summon effects from the front of lxPapaSummonEffects. From
                // frame 30, one is scaled out over 30 frames every 10 frames. With four effects
                // they go at 30, 40, 50 and 60; an empty list makes the step do nothing.
                if(this.iCounter >= 30 && this.iCounter % 10 == 0)
                {
                    if(this.lxPapaSummonEffects.Count > 0)
                    {
                        Program.game._EntityMaster_AddWatcher(new Watchers.ScaleOutRenderComponent(this.lxPapaSummonEffects[0].xRenderComponent, 30, 1.0f, false, 0));
                        this.lxPapaSummonEffects.RemoveAt(0);
                    }
                }

                // At frame 150 the flying artifacts' offsets from Dad are set: three go to their
                // defaults, the crown to (0, 0) and the amulet to (-17, 0). All five then start
                // bobbing. State -2 has no exit of its own.
                if(this.iCounter == 150)
                {
                    ((Behaviours.DadBossAI)this.xDad.xBehaviour).xBraazletFlyW.v2CurrentOffsetFromDad = ((Behaviours.DadBossAI)this.xDad.xBehaviour).xBraazletFlyW.v2DefaultOffset;
                    ((Behaviours.DadBossAI)this.xDad.xBehaviour).xBrandFlyW.v2CurrentOffsetFromDad = ((Behaviours.DadBossAI)this.xDad.xBehaviour).xBrandFlyW.v2DefaultOffset;
                    ((Behaviours.DadBossAI)this.xDad.xBehaviour).xCrownFlyW.v2CurrentOffsetFromDad = new Vector2(0, 0);
                    ((Behaviours.DadBossAI)this.xDad.xBehaviour).xGaantletFlyW.v2CurrentOffsetFromDad = ((Behaviours.DadBossAI)this.xDad.xBehaviour).xGaantletFlyW.v2DefaultOffset;
                    ((Behaviours.DadBossAI)this.xDad.xBehaviour).xAmaletFlyW.v2CurrentOffsetFromDad = new Vector2(-17, 0);


                    ((Behaviours.DadBossAI)this.xDad.xBehaviour).xBraazletFlyW.bBobbing = true;
                    ((Behaviours.DadBossAI)this.xDad.xBehaviour).xBrandFlyW.bBobbing = true;
                    ((Behaviours.DadBossAI)this.xDad.xBehaviour).xCrownFlyW.bBobbing = true;
                    ((Behaviours.DadBossAI)this.xDad.xBehaviour).xGaantletFlyW.bBobbing = true;
                    ((Behaviours.DadBossAI)this.xDad.xBehaviour).xAmaletFlyW.bBobbing = true;
                                        
                }
            }
            else if(this.iState == -3)
            {
                // State -3 sends one glitter particle per frame to (320, 218). The source rotates
                // by iCounter modulo 5 through xBraazletFlyW, xAmaletFlyW, xGaantletFlyW,
                // xCrownFlyW and, for 4, xBrandFlyW.
                int iCalibrators = this.iCounter % 5;
                Vector2 v2Pap = new Vector2(320, 218);
                Vector2 v2From;
                if (iCalibrators == 0)
                {
                    v2From = ((Behaviours.DadBossAI)this.xDad.xBehaviour).xBraazletFlyW.RenderedPosition;
                }
                else
                {
                    if (iCalibrators == 1)
                    {
                        v2From = ((Behaviours.DadBossAI)this.xDad.xBehaviour).xAmaletFlyW.RenderedPosition;
                    }
                    else
                    {
                        if (iCalibrators == 2)
                        {
                            v2From = ((Behaviours.DadBossAI)this.xDad.xBehaviour).xGaantletFlyW.RenderedPosition;
                        }
                        else
                        {
                            if (iCalibrators == 3)
                            {
                                v2From = ((Behaviours.DadBossAI)this.xDad.xBehaviour).xCrownFlyW.RenderedPosition;
                            }
                            else
                            {
                                v2From = ((Behaviours.DadBossAI)this.xDad.xBehaviour).xBrandFlyW.RenderedPosition;
                            }
                        }
                    }
                }

                float ticks = 50;
                // Velocity is the normalized direction times distance / 50, so each particle
                // covers its full distance in 50 frames, the same 50 passed to the effect.
                // Example: a source 100 px away gives 2 px per frame.
                Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2From, SortedAnimated.SortedAnimatedEffects.Glitter_Small_Naniva, Utility.Normalize(v2Pap - v2From) * (Vector2.Distance(v2From, v2Pap) / ticks), (int)ticks, 2)).xRenderComponent.fVirtualHeight = -20;
            }
            #endregion
            #region Distorion + SwordSlash

            // State 1 pushes each collected player straight away from Dad.
            if (this.iState == 1)
            {
                // The push per frame is max(0, 4 - iCounter/10): 3.9 at frame 1, 2 at frame 20,
                // and none from frame 40. Over frames 1 to 39 that sums to 156 - 78 = 78 px.
                float fMaxBackoff = System.Math.Max(0, 4 - this.iCounter / 10f);
                foreach (PlayerEntity xVictim in this.lxToKnockBack)
                {
                    Vector2 v2Dir = Utility.Normalize(xVictim.xTransform.v2Pos - this.xDad.xTransform.v2Pos);
                    xVictim.xTransform.v2Pos += v2Dir * fMaxBackoff;
                }

                // Frame 20 raises the trigger flag with value 1, and frame 60 returns to state 0
                // with the counter reset.
                if (this.iCounter == 20)
                {
                    Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID.Zhmala_Sword_StartingEve_Irritation, 1);
                }
                if (this.iCounter == 60)
                {
                    this.iState = 0;
                    this.iCounter = 0;
                }
            }

            #endregion
            #region Dad Intro
            else if (this.iState == 2)
            {
                // State 2 is the Dad intro. A question emote appears over Dad at frame 40, a
                // trackable cue starts at 102, and at 120 it moves to state 3 with a viewport
                // override at (320, 322). The cue check stands apart from the 40 and 120 chain.
                if(this.iCounter == 102)
                {
                    // The cue is listed in lxCuesToStopAtSkip, so skipping the cutscene can stop
                    // it.
                    Program.game.xCutsceneMaster.lxCuesToStopAtSkip.Add(CAS.SoundSystem.PlayTrackableInterfaceCue("Dad_Intro_MarinoSequencePt2"));
                }

                if (this.iCounter == 40)
                {
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xDad.xTransform.v2Pos + new Vector2(4, -40), SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Question, RenderMaster.SubRenderLayer.AboveSorted));
                }

                else if (this.iCounter == 120)
                {
                    this.iState = 3;
                    this.iCounter = 0;
                    CAS.Camera.OverrideViewPort(new Vector2(320, 322));
                }
            }
            else if (this.iState == 3)
            {
                // State 3 spawns a clone dash every 6 frames (6, 12 and so on up to 180) until 30
                // exist. A hit slot comes 3 frames after each spawn slot. The first hit slot,
                // frame 3, finds no queued direction, so it only shakes the camera and animates
                // Dad.
                int iSummonMarinoCounter = 30;
                int iSummonMarinoWaitTime = 6;
                if (this.iMarinosSummoned < iSummonMarinoCounter && this.iCounter % iSummonMarinoWaitTime == 0)
                {
                    this.iMarinosSummoned++;

                    // Next(3) + 1 gives 1, 2 or 3, and 2 becomes 0. So the direction is 0, 1 or 3,
                    // each with chance 1/3. Direction 0 uses the Dash/Up sheet, 1 uses Dash/Right,
                    // and 3 uses Dash/Right flipped.
                    byte byDir = (byte)(CAS.RandomInVisual.Next(3) + 1);
                    if (byDir == 2)
                    {
                        byDir = 0;
                    }
                    // Directions are queued so that the hit three frames later can pick the
                    // matching stab effect.
                    this.lbyMarinoDirs.Add(byDir);

                    // Half of the clones draw their sheets from the Clone/ subfolder.
                    string sAnimDir = "Sprites/NPC/Main/Rival/";
                    if (CAS.RandomInVisual.Next(2) == 0)
                    {
                        sAnimDir += "Clone/";
                    }
                    // iFactorFrames is 0, 4, 8 or 12. It pushes the start farther out (4 px per
                    // unit) and speeds the dash (1 px per frame per unit) together. Example for
                    // direction 0 with 8: the clone starts 72 to 76 px below Dad and moves up at
                    // 18 px per frame.
                    int iFactorFrames = CAS.RandomInVisual.Next(4) * 4;

                    if (byDir == 0)
                    {
                        Animation xAnim = new Animation(
                            0, 0, CAS.RegionContent.Load<Texture2D>(sAnimDir + "Dash/Up"), new Vector2(15, 44),
                            2, 6, 28, 53, 0, 0, 20,
                            Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying,
                            true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                                new AnimInsEvent(AnimInsEvent.EventType.PlaySingleSound, 4))
                            );
                        _Effect_MovingAnimated xEffect = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(this.xDad.xTransform.v2Pos + new Vector2(-4 + CAS.RandomInVisual.Next(9), 40 + iFactorFrames * 4 + CAS.RandomInVisual.Next(5)), xAnim, new Vector2(0, -10 - iFactorFrames), 8, 2));
                        xEffect.bDestroyAtEnd = false;

                    }
                    else
                    {
                        if(byDir == 1)
                        {
                            Animation xAnim = new Animation(
                            0, 0, CAS.RegionContent.Load<Texture2D>(sAnimDir + "Dash/Right"), new Vector2(22, 32),
                            4, 6, 68, 38, 0, 0, 20,
                            Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying,
                            true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                                new AnimInsEvent(AnimInsEvent.EventType.PlaySingleSound, 4))
                            );
                            _Effect_MovingAnimated xEffect = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(this.xDad.xTransform.v2Pos +
                                new Vector2(-40 - iFactorFrames * 4 + CAS.RandomInVisual.Next(5), -4 + CAS.RandomInVisual.Next(9)), xAnim, new Vector2(10 + iFactorFrames, 0), 8, 2));
                            xEffect.bDestroyAtEnd = false;
                        }
                        else
                        {
                            if (byDir == 2)
                            {
                                Animation xAnim = new Animation(
                                0, 0, CAS.RegionContent.Load<Texture2D>(sAnimDir + "Dash/Down"), new Vector2(14, 38),
                                4, 6, 26, 69, 0, 0, 20,
                                Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying,
                                true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                                    new AnimInsEvent(AnimInsEvent.EventType.PlaySingleSound, 4))
                                );
                                _Effect_MovingAnimated xEffect = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(this.xDad.xTransform.v2Pos +
                                    new Vector2(-4 + CAS.RandomInVisual.Next(9), -40 - iFactorFrames * 4 - CAS.RandomInVisual.Next(5)), xAnim, new Vector2(0, 10 + iFactorFrames), 8, 2));
                                xEffect.bDestroyAtEnd = false;
                            }
                            else
                            {
                                if (byDir == 3)
                                {
                                    Animation xAnim = new Animation(
                                    0, 0, CAS.RegionContent.Load<Texture2D>(sAnimDir + "Dash/Right"), new Vector2(46, 32),
                                    4, 6, 68, 38, 0, 0, 20,
                                    Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying,
                                    true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                                        new AnimInsEvent(AnimInsEvent.EventType.PlaySingleSound, 4))
                                    );
                                    xAnim.enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
                                    _Effect_MovingAnimated xEffect = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(this.xDad.xTransform.v2Pos +
                                        new Vector2(40 + iFactorFrames * 4 + CAS.RandomInVisual.Next(5), -4 + CAS.RandomInVisual.Next(9)), xAnim, new Vector2(-10 - iFactorFrames, 0), 8, 2));
                                    xEffect.bDestroyAtEnd = false;
                                }
                            }
                        }
                    }                    
                }
                else if (this.iCounter % iSummonMarinoWaitTime == 3)
                {
                    // On each hit slot the camera shakes and Dad plays animation 1000, whether or
                    // not a direction is queued.
                    CAS.Camera.SetShake(30);
                    this.xDad.xRenderComponent.SwitchAnimation(1000, Animation.CancelOptions.IgnoreIfPlaying);

                    if (this.lbyMarinoDirs.Count > 0)
                    {
                        // Directions leave the queue in spawn order, so each hit matches the
                        // oldest clone still unmatched.
                        byte byDir = this.lbyMarinoDirs[0];
                        this.lbyMarinoDirs.RemoveAt(0);

                        // Damage is 101 to 199 per hit, since Next(99) yields 0 to 98. Thirty
                        // hits, on frames 9 to 183, deal 3030 to 5970 in total.
                        int iDmg = 101 + CAS.RandomInVisual.Next(99);
                        Program.game._Enemy_TakeArbitraryDamage(this.xDad, iDmg);

                        // Direction 0 uses the upward stab effect and 3 the leftward one. Anything
                        // else keeps the rightward default.
                        SortedAnimated.SortedAnimatedEffects enHitEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_MillionStab_Right;
                        if(byDir == 0)
                        {
                            enHitEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_MillionStab_Up;
                        }
                        else
                        {
                            if(byDir == 3)
                            {
                                enHitEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_MillionStab_Left;
                            }
                        }
                        SortedAnimated xEff = Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xDad.xTransform.v2Pos, enHitEffect, RenderMaster.SubRenderLayer.AboveSorted));
                        // Half of the stab effects are tinted light gray.
                        if (CAS.RandomInVisual.Next(2) == 0)
                        {
                            xEff.xRenderComponent.cColor = Color.LightGray;
                        }
                    }

                    // iMarinosSummoned reaches 30 at frame 180. The hit slot at 183 therefore both
                    // lands the last hit and moves to state 4.
                    if (iSummonMarinoCounter <= this.iMarinosSummoned)
                    {
                        this.iState = 4;
                        this.iCounter = 0;
                    }                    
                }

                // Frame 4 moves the bracelet's offset 22 px down and slows it to speed factor
                // 0.01. Frame 8 switches each player to animation 5019 or 5021, depending on which
                // side of x = 320 they stand, and puts an exclamation over the local player.
                if (this.iCounter == 4)
                {
                    ((Behaviours.DadBossAI)this.xDad.xBehaviour).xBraazletFlyW.v2CurrentOffsetFromDad += new Vector2(0, 22);
                    ((Behaviours.DadBossAI)this.xDad.xBehaviour).xBraazletFlyW.fSpeedFactor = 0.01f;
                }
                if(this.iCounter == 8)
                {
                    foreach (PlayerView Player in Program.game.dixPlayers.Values)
                    {
                        Player.xEntity.xRenderComponent.SwitchAnimation((ushort)(Player.xEntity.xTransform.v2Pos.X < 320 ? 5019 : 5021), Animation.CancelOptions.IgnoreIfPlaying);
                    }

                    Program.game._EffectMaster_AddEffect(new SortedAnimated(
                        CAS.LocalPlayer.xEntity.xTransform.v2Pos + new Vector2(4, -26), 
                        SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation, RenderMaster.SubRenderLayer.AboveSorted));
                }
            }
            else if (this.iState == 4)
            {
                // State 4 timeline, from the three constants: reappear at 30, chat at 58,
                // animation swap at 170, turn effect at 190, wind-up at 250, charge lines at 266,
                // lightning at 290, brand move at 291, and slash plus state 5 at 301.
                int iReappear = 30;
                int iSpawnBraazlet = iReappear + 140;
                int iFlysAway = iSpawnBraazlet + 80;
                if (this.iCounter == iReappear)
                {
                    this.xMarino.xTransform.v2Pos = new Vector2(322, 421);

                    // Marino reappears at (322, 421) with a white fade-in.
                    Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(this.xMarino.xRenderComponent, 4, 0));
                    this.xMarino.xRenderComponent.SwitchAnimation(5050);
                }
                else if (this.iCounter == iReappear + 8)
                {
                    this.xMarino.xRenderComponent.SwitchAnimation(5051);

                    foreach (PlayerView Player in Program.game.dixPlayers.Values)
                    {
                        Player.xEntity.xRenderComponent.SwitchAnimation((ushort)(Player.xEntity.xTransform.v2Pos.X < 320 ? 5020 : 5022), Animation.CancelOptions.IgnoreIfPlaying);
                    }

                    // The dim rectangle goes on the above-sorted list and fades in to alpha 0.7
                    // over 40 frames. Marino, Dad and the artifacts are then moved onto the same
                    // list after it, so they are registered later than the rectangle.
                    Program.game.xRenderMaster.RegisterAboveSorted(this.rcRec);
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(this.rcRec, 40, 0.7f, 0, 0));

                    // Here, as throughout this method, a component is moved between render lists
                    // by calling Unregister and then a Register call for the target list.
                    this.xMarino.xRenderComponent.Unregister();
                    Program.game.xRenderMaster.RegisterAboveSorted(this.xMarino.xRenderComponent);
                    this.xDad.xRenderComponent.Unregister();
                    Program.game.xRenderMaster.RegisterAboveSorted(this.xDad.xRenderComponent);

                    ((Behaviours.DadBossAI)this.xDad.xBehaviour).RegisterArtifactsAsAboveSorted();
                }
                else if (this.iCounter == iReappear + 8 + 20)
                {
                    Program.game._EntityMaster_AddWatcher(new Watchers.ArbitraryChatBubble(this.xMarino.xTransform.v2Pos, "FinalTower_MarinoSequence02", true, 120, -1, false, true));
                }
                else if (this.iCounter == iSpawnBraazlet)
                {
                    this.xDad.xRenderComponent.SwitchAnimation(52);
                    this.xMarino.xRenderComponent.SwitchAnimation(5055);

                    Program.game._EntityMaster_AddWatcher(new Watchers.ArbitraryChatBubble(this.xMarino.xTransform.v2Pos, "FinalTower_MarinoSequence03", true, 120, -1, false, true));
                }
                else if (this.iCounter == iSpawnBraazlet + 20)
                {
                    string sAnimDir = "Sprites/NPC/Main/Rival/";
                    Animation xAnim = new Animation(
                    0, 0, 
                    CAS.RegionContent.Load<Texture2D>(sAnimDir + "Flavor/FinalScene/Ultimate Skill/TurnEffect"),
                    new Vector2(53, 48),
                    4, 8, 105, 89, 0, 0, 10,
                    Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying,
                    true, true);

                    // The turn effect is moved from its default list to above-sorted and ordered
                    // against Marino's component there.
                    IEffect xEfft = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xMarino.xRenderComponent.xTransform.v2Pos + new Vector2(0, 0), xAnim));
                    xEfft.xRenderComponent.Unregister();
                    Program.game.xRenderMaster.RegisterAboveSorted(xEfft.xRenderComponent);
                    Program.game.xRenderMaster.MoveAboveSortedInFrontOf(this.xMarino.xRenderComponent, xEfft.xRenderComponent);

                    
                }
                else if (this.iCounter == iFlysAway)
                {
                    this.xMarino.xRenderComponent.SwitchAnimation(5056);
                }
                else if (this.iCounter == iFlysAway + 16)
                {
                    string sAnimDir = "Sprites/NPC/Main/Rival/";
                    Animation xAnim = new Animation(
                    0, 0,
                    CAS.RegionContent.Load<Texture2D>(sAnimDir + "Flavor/FinalScene/Ultimate Skill/ChargeLines"),
                    new Vector2(34, 37),
                    2, 19, 68, 75, 0, 0, 10,
                    Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying,
                    true, true);
                    IEffect xEfft = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xMarino.xRenderComponent.xTransform.v2Pos + new Vector2(0, -10), xAnim));
                    xEfft.xRenderComponent.Unregister();
                    Program.game.xRenderMaster.RegisterAboveSorted(xEfft.xRenderComponent);
                                        
                }
                else if (this.iCounter == iFlysAway + 40)
                {
                    this.xMarino.xRenderComponent.SwitchAnimation(5057);

                    string sAnimDir = "Sprites/NPC/Main/Rival/";
                    int iCounter1;
                    for (iCounter1 = 0; iCounter1 < 3; iCounter1++)
                    {
                        Animation xAnim = new Animation(
                        0, 0,
                        CAS.RegionContent.Load<Texture2D>(sAnimDir + "Flavor/FinalScene/Ultimate Skill/Lightning"),
                        new Vector2(0, 0),
                        1, 15, 223, 98, 0, 0, 5,
                        Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying,
                        true, true);

                        // Three lightning strips 223 px wide sit at x = 0, 223 and 446, covering
                        // 669 px across at y = 357.
                        Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(new Vector2(223 * iCounter1, 357), xAnim, new Vector2(0,0), 100, 0, new Vector2(1, 1), RenderMaster.SubRenderLayer.AboveSorted));
                    }
                }
                else if (this.iCounter == iFlysAway +41)
                {
                    ((Behaviours.DadBossAI)this.xDad.xBehaviour).xBrandFlyW.v2CurrentOffsetFromDad += new Vector2(10,0);
                    // Frame 291 shifts the brand 10 px further from Dad and switches both Dad's
                    // animation and the brand's arc.
                    this.xDad.xRenderComponent.SwitchAnimation(1006);
                    ((Behaviours.DadBossAI)this.xDad.xBehaviour).xBrandFlyW.xArc.SwitchAnimation(10);
                }
                else if (this.iCounter == iFlysAway + 51)
                {
                    ((Behaviours.DadBossAI)this.xDad.xBehaviour).DoSlashInCutscene();

                    string sAnimDir = "Sprites/NPC/Main/Rival/";
                    Animation xAnim = new Animation(
                    0, 0,
                    CAS.RegionContent.Load<Texture2D>(sAnimDir + "Flavor/FinalScene/Ultimate Skill/DashEffect"),
                    new Vector2(12, 106),
                    4, 7, 25, 145, 0, 0, 10,
                    Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying,
                    true, true);

                    IEffect xEfft = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xMarino.xRenderComponent.xTransform.v2Pos + new Vector2(0, -10), xAnim));
                    Program.game.xRenderMaster.RegisterAboveSorted(xEfft.xRenderComponent);
                    Program.game.xRenderMaster.MoveAboveSortedInFrontOf(this.xMarino.xRenderComponent, xEfft.xRenderComponent);

                    // State 5 begins on the frame the slash and dash effect are created.
                    this.iState = 5;
                    this.iCounter = 0;
                }               
            }
            else if (this.iState == 5)
            {
                // In state 5 Marino rises 10 px each frame. By the exit at frame 10 he has moved
                // 100 px.
                this.xMarino.xTransform.v2Pos.Y -= 10;

                if (this.iCounter == 4)
                {
                    Program.game._EntityMaster_AddWatcher(new Watchers.ArbitraryChatBubble(this.xDad.xTransform.v2Pos, "FinalTower_MarinoSequence04", true, 120, 110, false, true));
                }
                else if (this.iCounter == 10)
                {
                    // Frame 10 ends the rise. Marino switches animation, a vertically flipped dash
                    // effect is placed 10 px below him, the camera shakes at 60, and the viewport
                    // is overridden with 6f as its second argument.
                    this.xMarino.xRenderComponent.SwitchAnimation(5040);

                    string sAnimDir = "Sprites/NPC/Main/Rival/";
                    Animation xAnim = new Animation(
                    0, 0,
                    CAS.RegionContent.Load<Texture2D>(sAnimDir + "Flavor/FinalScene/Ultimate Skill/DashEffect"),
                    new Vector2(12, 40),
                    4, 7, 25, 145, 0, 0, 10,
                    Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying,
                    true, true);
                    xAnim.enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipVertically;

                    IEffect xEfft = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xMarino.xRenderComponent.xTransform.v2Pos + new Vector2(0, 10), xAnim));
                    Program.game.xRenderMaster.RegisterAboveSorted(xEfft.xRenderComponent);
                    Program.game.xRenderMaster.MoveAboveSortedInFrontOf(this.xMarino.xRenderComponent, xEfft.xRenderComponent);

                    CAS.Camera.SetShake(60);

                    this.iState = 6;
                    this.iCounter = 0;
                    CAS.Camera.OverrideViewPort(new Vector2(320, 362), 6f);

                    foreach (PlayerView Player in Program.game.dixPlayers.Values)
                    {
                        // Players play animation 12 plus their facing, the same knockback pattern
                        // as state -1, and the bracelet artifact is hidden.
                        Player.xEntity.xRenderComponent.SwitchAnimation((ushort)(12 + Player.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    ((Behaviours.DadBossAI)this.xDad.xBehaviour).xArtifact_Bracelet.xRenderComponent.fAlpha = 0f;
                }
            }
            else if (this.iState == 6)
            {
                // State 6 uses the same decaying push as state 1, but on every player instead of
                // the collected list.
                float fMaxBackoff = System.Math.Max(0, 4 - this.iCounter / 10f);
                foreach (PlayerView Player in Program.game.dixPlayers.Values)
                {
                    Vector2 v2Dir = Utility.Normalize(Player.xEntity.xTransform.v2Pos - this.xDad.xTransform.v2Pos);
                    Player.xEntity.xTransform.v2Pos += v2Dir * fMaxBackoff;
                }

                // Marino falls 20 px per frame until his Y reaches 498. If he is still at 321
                // after states 4 and 5, that takes 9 frames (321 + 180 = 501).
                this.xMarino.xTransform.v2Pos.Y += 20;
                if (this.xMarino.xTransform.v2Pos.Y >= 498)
                {
                    this.iState = 7;
                    this.iCounter = 0;
                    this.xMarino.xRenderComponent.SwitchAnimation(5042);
                }
            }
            else if (this.iState == 7)
            {
                // State 7 eases Marino upward by 4 × (1 - iCounter/46) per frame: about 3.9 at
                // frame 1, shrinking toward 0. Frames 1 to 45 add up to 90 px, and frame 46 ends
                // the state.
                float fRate = this.iCounter / 46.0f;
                if (fRate >= 1)
                {
                    this.iState = 8;
                    this.iCounter = 0;
                    Program.game.xCutsceneMaster.bBreak = false;
                    // The dim rectangle fades out from whatever alpha it has reached. The brand is
                    // parked at offset (20, 0) with speed factor 0.02.
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(this.rcRec, 40, this.rcRec.fAlpha, 0.0f));
                    ((Behaviours.DadBossAI)this.xDad.xBehaviour).xBrandFlyW.v2CurrentOffsetFromDad = new Vector2(20, 0);
                    ((Behaviours.DadBossAI)this.xDad.xBehaviour).xBrandFlyW.fSpeedFactor = 0.02f;
                }
                else
                {
                    this.xMarino.xTransform.v2Pos.Y -= 4 * (1.0f - fRate);
                }
            }
            else if (this.iState == 8)
            {
                // State 8 switches Dad's animation at frame 20 and puts the artifacts back into
                // sorted drawing. It has no exit of its own.
                if (this.iCounter == 20)
                {
                    this.xDad.xRenderComponent.SwitchAnimation(52);

                    ((Behaviours.DadBossAI)this.xDad.xBehaviour).RegisterArtifactsAsSorted();
                }
            }
            #endregion
            #region Healing

            else if (this.iState == 10)
            {
                // State 10 plays the heal cue at frame 4. From frame 20, every 8 frames it adds an
                // orb particle 20 direction-lengths from the bracelet's rendered position, with
                // v2Dir as its velocity, so the particle moves toward the bracelet.
                if (this.iCounter == 4)
                {
                    CAS.SoundSystem.PlayInterfaceCue("Dad_Intro_HealPart1");
                }

                if (this.iCounter >= 20 && this.iCounter % 8 == 0)
                {
                    Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);

                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(((Behaviours.DadBossAI)this.xDad.xBehaviour).xBraazletFlyW.RenderedPosition - v2Dir * 20,
                    SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleSmall, v2Dir, 16, 2, 1.0f, RenderMaster.SubRenderLayer.AboveSorted));
                }
            }
            else if (this.iState == 11)
            {
                if(this.iCounter == 48)
                {
                    // At frame 48 state 11 heals Dad by max(9999, iMaxHP - iHP). With 50000 max
                    // and 10000 left that is 40000; with 12000 max and 11000 left it is 9999.
                    Program.game._Enemy_Heal(this.xDad, System.Math.Max(9999, xDad.xBaseStats.iMaxHP - xDad.xBaseStats.iHP));
                }

                if(this.iCounter == 108)
                {
                    this.xDad.xRenderComponent.SwitchAnimation(1071);
                }
            }
            #endregion

            #region BlackFlower
            else if (this.iState == 20)
            {
                // State 20 shakes the brand. Every 4 frames below 40, its X offset flips: +1 when
                // iCounter % 8 < 4 and -1 otherwise. Frame 36, the last flip, leaves it at -1
                // until state 1320 clears it.
                int iBeforeFly = 40;
                int iAfterFly = 50;
                SortedAnimated xBrand = (SortedAnimated)CAS.GetNamedEntity(NPCCodex.NPCTypes.EndGame_Brand);
                if (this.iCounter == 1)
                {
                    CAS.SoundSystem.PlayInterfaceCue("GlassCageShaking");
                }

                if(this.iCounter < iBeforeFly && this.iCounter % 4 == 0)
                {
                    xBrand.xRenderComponent.v2OffsetRenderPos.X = ((this.iCounter % 8) < 4 ? 1 : -1);
                }

                // Frame 50 adds an exclamation over the brand, clears bBreak and parks in state
                // -1337 with the counter reset. No branch of this method handles -1337.
                if(this.iCounter == iAfterFly)
                {
                    SortedAnimated xSAExcl = Program.game._EffectMaster_AddEffect(new SortedAnimated(
                        xBrand.xTransform.v2Pos + new Vector2(3, -11), SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation));
                    xSAExcl.xRenderComponent.fVirtualHeight = 30;

                    
                    Program.game.xCutsceneMaster.bBreak = false;
                    this.iState = -1337;
                    this.iCounter = 0;
                }
            }
            else if (this.iState == 1320)
            {
                // In state 1320 the brand vanishes at frame 4 and reappears at 30. The reactions,
                // music and Dad's animations hang off those two frames, and frame 98 moves to
                // state 21.
                int iFlyAway = 4;
                int iBrandSuddenlyFlys = iFlyAway + 26;
                SortedAnimated xBrand = (SortedAnimated)CAS.GetNamedEntity(NPCCodex.NPCTypes.EndGame_Brand);
                if (this.iCounter == iFlyAway)
                {
                    // The brand fades out over 4 frames while seven sword particles burst from it.
                    // Their scales run 1.0, 0.85 and so on down to 0.1 (1 - 6 × 0.15).
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xBrand.xRenderComponent, 4, 1,0));
                    for (int iIndex = 0; iIndex < 7; iIndex++)
                    {
                        Vector2 v2Size = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                        Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xBrand.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_DragonCutscene_SwordParticle, v2Size, 20, 4)).xRenderComponent.fScale = 1.0f - iIndex * 0.15f;
                    }
                }
                else if (this.iCounter == iBrandSuddenlyFlys)
                {
                    CAS.Camera.SetShake(35);

                    this.xDad.xRenderComponent.SwitchAnimation(1035);
                    xBrand.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
                    // At frame 30 the brand is reset to (259, 352) with no render offset,
                    // animation 65 and virtual height 5, and it fades in from white.
                    xBrand.xTransform.v2Pos = new Vector2(259, 352);
                    xBrand.xRenderComponent.AsAnimated().SwitchAnimation(65);
                    xBrand.xRenderComponent.fVirtualHeight = 5;

                    Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xBrand.xRenderComponent, 4, 0));
                    for (int iIndex = 0; iIndex < 7; iIndex++)
                    {
                        Vector2 v2Size = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                        Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xBrand.xTransform.v2Pos + new Vector2(0,-8), SortedAnimated.SortedAnimatedEffects._Unique_DragonCutscene_SwordParticle, v2Size, 20, 4)).xRenderComponent.fScale = 1.0f - iIndex * 0.15f;
                    }
                }
                List<SortedAnimated.SortedAnimatedEffects> lEmotes = new List<SortedAnimated.SortedAnimatedEffects>(){SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Upset, SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Angry, SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Angry};
                int iForeignHeroCounter;
                // Player numbers 1 to 3 react at frames 46, 50 and 54 (30 + 16 + 4i), each turning
                // toward the brand. Numbers 1 and 2 also get an emote, upset then angry, which a
                // fade-out watcher removes.
                for (iForeignHeroCounter = 0; iForeignHeroCounter < 3; iForeignHeroCounter++)
                {
                    if (this.iCounter == iBrandSuddenlyFlys + 8 + 8 + iForeignHeroCounter * 4)
                    {
                        // A missing player view is skipped, so the same timeline runs with fewer
                        // players.
                        PlayerView xView = Program.game._Player_GetPlayerViewByNumber((byte)(iForeignHeroCounter + 1));
                        if (xView != null)
                        {
                            PlayerEntity xReplacePlayer = xView.xEntity;
                            if (iForeignHeroCounter < 2)
                            {
                                SortedAnimated xEmote = Program.game._EffectMaster_AddEffect(new SortedAnimated(xReplacePlayer.xTransform.v2Pos + new Vector2(2, -33), lEmotes[iForeignHeroCounter]));
                                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xEmote.xRenderComponent, 8, 74 + 4 * iForeignHeroCounter, xEmote, 1.0f, 0.0f));
                            }
                            xReplacePlayer.xRenderComponent.SwitchAnimation(Utility.ConvertV2DirectionToClosestAnimationDirection(xBrand.xTransform.v2Pos - xReplacePlayer.xTransform.v2Pos), Animation.CancelOptions.IgnoreIfPlaying);
                        }
                    }
                }
                // Frame 38 shows the brand's chat bubble. With no catalyst at all, the no-catalyst
                // cue also starts then; it is listed to stop on skip only when the sound system
                // returns a cue.
                if (this.iCounter == iBrandSuddenlyFlys + 8)
                {
                    Program.game._EntityMaster_AddWatcher(new Watchers.ArbitraryChatBubble(xBrand.xTransform.v2Pos, "FinalTower_Brand_Never", true, 120));
                }
                if (this.iCounter == iBrandSuddenlyFlys + 8 && !this.bHasAnyCatalyst)
                {
                    SoundSystem.CueWrapper xCue = CAS.SoundSystem.PlayTrackableInterfaceCue("SwordKillsDad_NoCatalysts");
                    if (xCue != null)
                    {
                        Program.game.xCutsceneMaster.lxCuesToStopAtSkip.Add(xCue);
                    }
                }
                // At frame 50 the music switches only in the normal ending: auto-loop is disabled
                // and a follow-up song is queued, then NormalEndingP1 starts.
                if(this.iCounter == iBrandSuddenlyFlys + 20)
                {
                    if(!this.bGoodEnding)
                    {
                        CAS.SoundSystem.DisableAutoLoopForNext();
                        CAS.SoundSystem.PlayThisSongAfterNext("Sorrow");
                        CAS.SoundSystem.PlaySong("NormalEndingP1", false);
                    }
                }
                // Frame 70 switches the brand to animation 66, looking it up by name again.
                if(this.iCounter == iBrandSuddenlyFlys + 40)
                {
                    ((SortedAnimated)CAS.GetNamedEntity(NPCCodex.NPCTypes.EndGame_Brand)).xRenderComponent.AsAnimated().SwitchAnimation(66);
                }
                // Frame 78 switches Dad and hangs a short exclamation 29 px above him. Its
                // animation is sped up by 1.25 and a watcher fades it out; the watcher is also
                // handed the bubble.
                if(this.iCounter == iBrandSuddenlyFlys + 48)
                {
                    this.xDad.xRenderComponent.SwitchAnimation(1036);
                    this.xDadQuickExclamationBubble = Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xDad.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation));
                    this.xDadQuickExclamationBubble.xRenderComponent.v2OffsetRenderPos = new Vector2(-2, -29);
                    this.xDadQuickExclamationBubble.xRenderComponent.AsAnimated().fAnimationTimeWarp = 1.25f;
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(this.xDadQuickExclamationBubble.xRenderComponent, 8, 56, this.xDadQuickExclamationBubble, 1.0f, 0.0f));
                }

                // Frame 98 (30 + 68) moves to state 21 with the counter reset.
                if(this.iCounter == iBrandSuddenlyFlys + 68)
                {
                    this.iState = 21;
                    this.iCounter = 0;
                }
            }
            else if (this.iState == 21)
            {
                // State 21 timeline, from iSarkoAppears = 70: players back away from 46, Dad
                // animates at 44, the main character reacts at 72, Dad slides left from 72, the
                // main character rises from 75, the brand flies from 70, and frame 78 branches on
                // catalysts.
                SortedAnimated xBrand = (SortedAnimated)CAS.GetNamedEntity(NPCCodex.NPCTypes.EndGame_Brand);

                // The brand drifts left 1 px per frame over frames 1 to 19.
                if(this.iCounter < 20)
                {
                    xBrand.xTransform.v2Pos.X -= 1;
                }

                int iSarkoAppears = 70;

                int iFirstJumpBack = iSarkoAppears - 18;
                int iSecondJumpBack = iFirstJumpBack - 6;
                int iCounter1;
                for (iCounter1 = 0; iCounter1 < 3; iCounter1++)
                {
                    PlayerView xView = Program.game._Player_GetPlayerViewByNumber((byte)(iCounter1 + 1));
                    if (xView != null)
                    {
                        // Players 1, 2 and 3 start stepping at 46, 54 and 62 and keep stepping
                        // every frame until the state ends. Each moves along the normalized
                        // direction toward a point 16 px left of the Player01 entity and plays its
                        // directional animation offset by 4.
                        int iTime = iSecondJumpBack + (8 * iCounter1);
                        if (this.iCounter >= iTime)
                        {
                            PlayerEntity xReplacePlayer = xView.xEntity;

                            Vector2 v2Dir = Utility.Normalize(CAS.GetNamedEntity(NPCCodex.NPCTypes.Player01).xTransform.v2Pos - new Vector2(16, 0) - xReplacePlayer.xTransform.v2Pos);
                            xReplacePlayer.xRenderComponent.SwitchAnimation(
                                (ushort)(Utility.ConvertV2DirectionToClosestAnimationDirection(v2Dir) + 4), Animation.CancelOptions.IgnoreIfPlaying);
                            xReplacePlayer.xTransform.v2Pos += v2Dir;
                        }
                    }
                }

                if (this.iCounter == iFirstJumpBack - 8)
                {
                    this.xDad.xRenderComponent.SwitchAnimation(1037);
                }
                else
                {
                    if(this.iCounter == iFirstJumpBack + 20)
                    {
                        Program.game.xGameSessionData.xMainCharacter.xEntity.xRenderComponent.SwitchAnimation(14, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                }

                // From frame 72 Dad slides left 1.5 px per frame, and from 75 the main character
                // rises 2 px per frame. Both continue until the state changes at 78.
                if(this.iCounter >= iFirstJumpBack + 20)
                {
                    this.xDad.xTransform.v2Pos.X -= 1.5f;
                }
                if(this.iCounter >= iFirstJumpBack + 23)
                {
                    Program.game.xGameSessionData.xMainCharacter.xEntity.xTransform.v2Pos.Y -= 2;
                }
                // From frame 70 the brand moves right 6 px per frame, or 8 px with no catalyst.
                if (this.iCounter >= iSarkoAppears)
                {
                    xBrand.xTransform.v2Pos.X += 6;
                    if (!this.bHasAnyCatalyst)
                    {
                        xBrand.xTransform.v2Pos.X += 2;
                    }
                }

                // Frame 78 (70 + 8) resets the counter and picks the path. With no catalyst it
                // goes straight to the stab in state 34. With at least one, it freezes time and
                // shows the catalysts in state 30.
                if (this.iCounter == iSarkoAppears + 8)
                {
                    this.iCounter = 0;
                    if (!this.bHasAnyCatalyst)
                    {
                        this.iState = 34;
                        
                        this.xDad.xRenderComponent.SwitchAnimation(1041, Animation.CancelOptions.IgnoreIfPlaying);
                        // The LineStart effect at (185, 342) and Dad both go on the forced-update
                        // list. The effect is stored under "LineS", which state 34 reads at its
                        // frame 4, so that entry must be in place before state 34 runs.
                        SortedAnimated sa = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(640 - 455, 342), new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/FinalBattle/BadEnding/LineStart"), new Vector2(0, 0), 4, 4, 271, 1, 0, 0, 8, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, false, false)));
                        Program.game.xEntityMaster.lxForcedUpdateList.Add(sa);
                        Program.game.xEntityMaster.lxForcedUpdateList.Add(this.xDad);
                        Program.game.xLevelMaster.dsxNamedEntities["LineS"] = sa;
                    }
                    else
                    {
                        // The catalyst path sets time freeze, sky type 1 over 30, a camera shake,
                        // two sounds and a shockwave at the brand. iZhamlaSummonCutsceneProgress
                        // is only written in this method, rising 5, 10, 15, 20, 25, 30, 31, 32, 33
                        // as the sequence advances.
                        this.iZhamlaSummonCutsceneProgress = 5;
                        this.StartTimeFreeze();
                        this.ChangeSkyType(1, 30);

                        CAS.Camera.SetShake(30);
                        Program.game.xSoundSystem.PlayInterfaceCue("TimeFreeze");
                        Program.game.xSoundSystem.PlayCue("MimicMedium_EatHourglass", xBrand.xTransform.v2Pos);
                        Program.game._EntityMaster_AddWatcher(new Watchers.CreateVisualShockwave(xBrand.xTransform.v2Pos, 60));

                        this.iState = 30; 
                        // The white-screen component is recoloured black and registered above
                        // everything at alpha 0.9, and cue and music playback pause. State 30
                        // drops its alpha to 0 on its first frame, so the dark frame lasts one
                        // update.
                        this.rcWhiteScreen.cColor = Color.Black;
                        CAS.SoundSystem.PauseCues();
                        CAS.SoundSystem.PauseMusic();

                        Program.game.xRenderMaster.RegisterAboveAllRenderComponent(rcWhiteScreen);
                        rcWhiteScreen.fAlpha = 0.9f;
                        Program.game.xRenderMaster.fDesaturatePostProcess = 0;
                    }
                }
            }
            else if (this.iState == 22)
            {
                // State 22 only moves the brand right 6 px per frame. It has no exit here.
                SortedAnimated xBrand = (SortedAnimated)CAS.GetNamedEntity(NPCCodex.NPCTypes.EndGame_Brand);
                xBrand.xTransform.v2Pos.X += 6;
            }
            else if (this.iState == 23)
            {
                
                if(this.iCounter == 25)
                {
                    return;
                }
            }

            else if (this.iState == 30)
            {
                // State 30 shows the three catalysts at 55, 67 and 79, with a shake 32 frames
                // after each (87, 99, 111). It plays the appear cue at 67 and moves to state 31 at
                // 119.
                if (this.iCounter == 1)
                {
                    this.rcWhiteScreen.fAlpha = 0.0f;
                }

                int iShowFirstC = 55;
                int iShowSecondC = iShowFirstC + 12;
                int iShowThirdC = iShowSecondC + 12;

                if (this.iCounter == iShowFirstC + 12)
                {
                    CAS.SoundSystem.PlayInterfaceCue("CatalystsAppear");
                }

                // Entries 0 to 2 of lxCatalysts are used, so the list must hold at least three.
                if (this.iCounter == iShowFirstC)
                {
                    this.lxCatalysts[0].Appear();
                }
                if(this.iCounter == iShowSecondC)
                {
                    this.lxCatalysts[1].Appear();
                }
                if (this.iCounter == iShowThirdC)
                {
                    this.lxCatalysts[2].Appear();
                }

                if(this.iCounter == iShowFirstC + 32)
                {
                    CAS.Camera.SetShake(15);
                }
                if(this.iCounter == iShowSecondC + 32)
                {
                    CAS.Camera.SetShake(15);
                }
                if(this.iCounter == iShowThirdC + 32)
                {
                    CAS.Camera.SetShake(15);
                }
                if(this.iCounter == iShowThirdC + 40)
                {
                    this.iCounter = 0;
                    this.iState = 31;
                }
            }
            else if (this.iState == 31)
            {
                // State 31 fills one obtained catalyst every 40 frames. iInt = iCounter/40 - 1 is
                // 0 at 40, 1 at 80 and 2 at 120. liObtainedCatalystsPerIndex maps fill order to
                // catalyst index and must be non-empty when this state is entered.
                int iPer = 40;
                int iInt = this.iCounter / iPer - 1;
                if (iInt >= 0 && this.iCounter % iPer == 0)
                {
                    this.lxCatalysts[this.liObtainedCatalystsPerIndex[iInt]].Fill();

                    // The success cue depends on fill order, not on which catalyst is being
                    // filled.
                    if(iInt == 0)
                    {
                        CAS.SoundSystem.PlayInterfaceCue("CatalystSuccess_First");
                    }
                    else
                    {
                        if (iInt == 1)
                        {
                            CAS.SoundSystem.PlayInterfaceCue("CatalystSuccess_Second");
                        }
                        else
                        {
                            CAS.SoundSystem.PlayInterfaceCue("CatalystSuccess_Third");
                        }
                    }

                    // Each fill flashes the white screen. It is moved to the absolute GUI list,
                    // handed to a fade-out watcher, and then tinted by catalyst index: 0, 1 or any
                    // other.
                    this.rcWhiteScreen.Unregister();
                    Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(this.rcWhiteScreen, false);
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(this.rcWhiteScreen, 12, 8, null, 0.2f, 0.0f));


                    if(this.liObtainedCatalystsPerIndex[iInt] == 0)
                    {
                        this.rcWhiteScreen.cColor = new Color(246, 120, 150);
                    }
                    else
                    {
                        if(this.liObtainedCatalystsPerIndex[iInt] == 1)
                        {
                            this.rcWhiteScreen.cColor = new Color(25, 253, 255);
                        }
                        else
                        {
                            this.rcWhiteScreen.cColor = new Color(93, 236, 107);
                        }
                    }
                    // After the last obtained entry, it moves to state 32 if any catalyst was
                    // missed, or to state 33 otherwise. On that second path, a good ending first
                    // lights flames on catalysts 0 and 1.
                    if(iInt >= this.liObtainedCatalystsPerIndex.Count - 1)
                    {
                        if (this.liUnobtainedCatalystsPerIndex.Count > 0)
                        {
                            this.iState = 32;
                        }
                        else
                        {
                            this.iState = 33;
                            if(this.bGoodEnding)
                            {
                                this.lxCatalysts[0].FlameOn();
                                this.lxCatalysts[1].FlameOn();
                            }
                        }
                        this.iCounter = 0;
                    }
                }
            }
            else if (this.iState == 32)
            {
                // State 32 fails the missed catalysts the same way, one every 40 frames from frame
                // 40. The counter is raised before this check, so 0 never comes up and iInt starts
                // at 0.
                int iPer = 40;
                int iInt = this.iCounter / iPer - 1;
                if (this.iCounter % iPer == 0)
                {
                    this.lxCatalysts[this.liUnobtainedCatalystsPerIndex[iInt]].Fail();
                    CAS.SoundSystem.PlayInterfaceCue("CatalystFail");

                    // After the last missed entry it moves to state 33 with the counter reset.
                    if(iInt >= this.liUnobtainedCatalystsPerIndex.Count - 1)
                    {
                        this.iState = 33;
                        this.iCounter = 0;
                    }
                }
            }
            else if(this.iState == 33)
            {
                // State 33, good ending: cue at 46, Elmevo colouring at 52, wings at 60, colour
                // flash at 72, catalysts vanish at 80, Dad fades in on the GUI at 84, wings
                // animate at 100, fly-away wings at 116, camera pan at 146, and state 35 at 176.
                if (this.bGoodEnding)
                {
                    if (this.iCounter == 52)
                    {
                        foreach (CatalystVisuals xCata in this.lxCatalysts)
                        {
                            xCata.TurnElmevoColored();
                        }
                    }
                    if (this.iCounter == 46)
                    {
                        CAS.SoundSystem.PlayInterfaceCue("CatalystsDadSaved");
                    }

                    if (this.iCounter == 60)
                    {
                        // Wings animation 10 plays 8 cells. Animation 11 plays 20 cells, with a
                        // sound instruction at its start and an animation switch at its end.
                        Dictionary<ushort, Animation> dict = new Dictionary<ushort, Animation>();
                        dict.Add(10, new Animation(10, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/Wings"), new Vector2(0, 0), 4, 8, 174, 138, 0, 0, 5, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true));
                        dict.Add(11, new Animation(11, 2, 
                            CAS.RegionContent.Load<Texture2D>("Sprites/Monster/"+
                            "Bosses/Elmevo/EndingScene/SummonElmevo/Wings"), new Vector2(0, 0), 4, 20, 174, 138, 0, 0, 5, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlaySingleSound, 9)), new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.SwitchAnimation, 1))));
                        this.xCatalystWings = SortedAnimated.CreateChameleon(new Vector2(235, 259), 10, dict);
                        this.xCatalystWings.bDestroyAtEnd = false;
                        Program.game._EffectMaster_AddEffect(this.xCatalystWings);
                        this.xCatalystWings.xRenderComponent.Unregister();
                        // The wings are registered on the absolute GUI list relative to the first
                        // catalyst's pulse component, so lxCatalysts[0].xPulse must exist here.
                        Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(this.xCatalystWings.xRenderComponent, this.lxCatalysts[0].xPulse.xRenderComponent, 0);
                    }
                    if (this.iCounter == 72)
                    {
                        this.rcWhiteScreen.Unregister();
                        Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(this.rcWhiteScreen, false);
                        Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(this.rcWhiteScreen, 12, 8, null, 0.2f, 0.0f));
                        this.rcWhiteScreen.cColor = new Color(178, 250, 246);
                    }
                    if (this.iCounter == 80)
                    {
                        foreach (CatalystVisuals xCata in this.lxCatalysts)
                        {
                            xCata.SuccessDisappear();
                        }
                    }
                    if(this.iCounter == 84)
                    {
                        this.xDad.xRenderComponent.Unregister();
                        Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(this.xDad.xRenderComponent, false);
                        Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(this.xDad.xRenderComponent, 20));
                    }
                    int iStateMod = 100;
                    if (this.iCounter == iStateMod)
                    {
                        this.xCatalystWings.xRenderComponent.AsAnimated().SwitchAnimation(11);

                    }
                    else
                    {
                        if(this.iCounter == iStateMod + 16)
                        {
                            foreach (CatalystVisuals xCata in this.lxCatalysts)
                            {
                                xCata.RemoveFlames();
                            }
                            // Frame 116 removes the flames and replaces xCatalystWings with a
                            // fly-away sheet at (288, 12) on the GUI list. It also returns Dad to
                            // sorted drawing.
                            Dictionary<ushort, Animation> dict = new Dictionary<ushort, Animation>();
                            dict.Add(10, new Animation(10, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/FlyAway"), new Vector2(0, 0), 4, 7, 68, 374, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true));

                            SortedAnimated xWings = SortedAnimated.CreateChameleon(new Vector2(288,12), 10, dict);
                            Program.game._EffectMaster_AddEffect(xWings);
                            xWings.xRenderComponent.Unregister();
                            Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(xWings.xRenderComponent, false);
                            this.xCatalystWings = xWings;
                            this.xDad.xRenderComponent.Unregister();
                            Program.game.xRenderMaster.RegisterSortedRenderComponent(this.xDad.xRenderComponent);
                        }
                        if(this.iCounter == iStateMod + 16 + 30)
                        {
                            // Frame 146 pans the camera to x = 282 at its current height.
                            Program.game._EntityMaster_AddWatcher(new Watchers.MoveCameraToPositionV2(new Vector2(282, CAS.Camera.v2ViewPort.Y), 0.5f));
                        }
                        if (this.iCounter == iStateMod + 16 + 60)
                        {
                            
                            this.iState = 35;
                            // Frame 176 moves to state 35 with the counter at -30, so state 35's
                            // frame 1 comes 31 updates later. The ElmevoAppear cue is scheduled
                            // through a delay watcher.
                            this.iCounter = -30;

                            Program.game._EntityMaster_AddWatcher(new Watchers.PlaySoundCueAfterDelay("ElmevoAppear", 8));
                        }
                    }
                }
                else
                {
                    // State 33, normal ending: assets for the next area are preloaded at 10, the
                    // catalyst pulses fade at 64, and the catalysts fizzle into pixel smoke at 66.
                    // A scare sequence runs from 120 to 230, and frame 240 ends the freeze and
                    // goes to state 34.
                    if (this.iCounter == 10)
                    {
                        Program.game._LevelLoading_PrePreLoadAssets(Level.ZoneEnum.FirstVillage_Outside, Level.WorldRegion.PillarMountains);
                    }
                    int iStateMod = 60;
                    
                    if(this.iCounter == iStateMod + 4)
                    {
                        foreach(CatalystVisuals xCat in this.lxCatalysts)
                        {
                            if(xCat.xPulse != null)
                            {
                                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xCat.xPulse.xRenderComponent, 30, 1f, 0f));
                            }
                        }
                    }
                    else
                    {
                        if(this.iCounter == iStateMod + 6)
                        {
                            CAS.SoundSystem.PlayInterfaceCue("CatalystsFizzleAway");
                            foreach (CatalystVisuals xCat in this.lxCatalysts)
                            {
                                Program.game._EntityMaster_AddWatcher(new Watchers.FadeAwayInPixelSmoke(xCat.xEffect, 0));
                            }
                        }
                        else
                        {
                            // Frame 240 sets up the stab the same way as the no-catalyst path of
                            // state 21, but places LineStart at y = 336 instead of 342.
                            if(this.iCounter == iStateMod + 180)
                            {
                                CAS.Camera.StopShake();
                                this.FinishTimeFreeze();
                                this.ChangeSkyType(0, 30);

                                this.iState = 34;
                                this.iCounter = 0;
                                this.xDad.xRenderComponent.SwitchAnimation(1041, Animation.CancelOptions.IgnoreIfPlaying);
                                SortedAnimated sa = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(640 - 455, 336), new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/FinalBattle/BadEnding/LineStart"), new Vector2(0, 0), 4, 4, 271, 1, 0, 0, 8, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, false, false)));
                                Program.game.xEntityMaster.lxForcedUpdateList.Add(sa);
                                Program.game.xEntityMaster.lxForcedUpdateList.Add(this.xDad);
                                Program.game.xLevelMaster.dsxNamedEntities["LineS"] = sa;
                            }
                        }
                    }

                    // bSpook is set to true and not changed, so both marks below are pulled 60
                    // frames earlier: iSkipMimicAt becomes 120 and iSkipMimicSpook becomes 180.
                    bool bSpook = true;

                    int iSkipMimicAt = iStateMod + 120;
                    int iSkipMimicSpook = iStateMod + 180;
                    if (bSpook)
                    {
                        iSkipMimicAt -= 60;
                        iSkipMimicSpook -= 60;
                        // Frame 170 starts the some-catalysts cue, listed to stop on skip when one
                        // is returned.
                        if (this.iCounter == iSkipMimicSpook - 10)
                        {
                            SoundSystem.CueWrapper xCue = CAS.SoundSystem.PlayTrackableInterfaceCue("SwordKillsDad_SomeCatalysts");
                            if (xCue != null)
                            {
                                Program.game.xCutsceneMaster.lxCuesToStopAtSkip.Add(xCue);
                            }
                        }
                        // At frame 180 desaturation goes to full. The white screen moves above
                        // sorted at alpha 1 with a fully transparent colour, and the sword and Dad
                        // are moved onto the above-sorted list after it.
                        if(this.iCounter == iSkipMimicSpook)
                        {
                            Program.game.xRenderMaster.fDesaturatePostProcess = 1.0f;

                            this.rcWhiteScreen.Unregister();
                            Program.game.xRenderMaster.RegisterAboveSorted(this.rcWhiteScreen);
                            this.rcWhiteScreen.fAlpha = 1.0f;
                            this.rcWhiteScreen.cColor = Color.White*0;

                            ((Behaviours.DadBossAI)this.xDad.xBehaviour).xArtifact_Sword.xRenderComponent.Unregister();
                            Program.game.xRenderMaster.RegisterAboveSorted(((Behaviours.DadBossAI)this.xDad.xBehaviour).xArtifact_Sword.xRenderComponent);
                            this.xDad.xRenderComponent.Unregister();
                            Program.game.xRenderMaster.RegisterAboveSorted(this.xDad.xRenderComponent);
                        }

                        // Keyframes every 4 frames from 184 to 220 set the screen's colour,
                        // alternating white, black and red at varying strength. Frame 230 hides
                        // the screen and restores plain white. The table is rebuilt each frame,
                        // and at most one key matches.
                        Dictionary<int, Color> dColorTimes = new Dictionary<int, Color>();
                        dColorTimes.Add(iSkipMimicSpook + 4, Color.White * 0.4f);
                        dColorTimes.Add(iSkipMimicSpook + 8, Color.White * 0.7f);
                        dColorTimes.Add(iSkipMimicSpook + 12, Color.Black * 0.8f);
                        dColorTimes.Add(iSkipMimicSpook + 16, Color.Black * 0.5f);

                        dColorTimes.Add(iSkipMimicSpook + 20, Color.Red * 0.3f);
                        dColorTimes.Add(iSkipMimicSpook + 24, Color.Red * 0.7f);
                        dColorTimes.Add(iSkipMimicSpook + 28, Color.White * 0.7f);
                        dColorTimes.Add(iSkipMimicSpook + 32, Color.White * 0.6f);
                        dColorTimes.Add(iSkipMimicSpook + 36, Color.Black * 0.4f);
                        dColorTimes.Add(iSkipMimicSpook + 40, Color.Black * 0f);

                        foreach (KeyValuePair<int, Color> val in dColorTimes)
                        {

                            if (this.iCounter == val.Key)
                            {
                                this.rcWhiteScreen.cColor = val.Value;
                            }
                        }
                        if(this.iCounter == iSkipMimicSpook + 50)
                        {
                            this.rcWhiteScreen.fAlpha = 0;
                            this.rcWhiteScreen.cColor = Color.White;
                        }
                    }

                    // From 120 to 179 the shake grows as 20 + (iCounter - 120)/4 in integer steps:
                    // 20 at 120, up to 34 at 179. At 180 the shake stops.
                    if (this.iCounter >= iSkipMimicAt && this.iCounter < iSkipMimicSpook)
                    {
                        CAS.Camera.SetShake(20 + (this.iCounter - iSkipMimicAt) / 4);
                    }
                    else
                    {
                        if(this.iCounter == iSkipMimicSpook)
                        {
                            CAS.Camera.StopShake();
                            return;
                        }
                    }
                }
            }
            else if(this.iState == 34)
            {
                // State 34 is the stab. It nudges things at 2 and 4, shuffles players until 12,
                // freezes at 8, releases at 66, starts the hit shake at 74, stabs at 80 and hands
                // off at 110.
                int iStateMod = 12;
                if (this.iCounter == 2)
                {
                    ((Behaviours.DadBossAI)this.xDad.xBehaviour).xArtifact_Sword.xTransform.v2Pos += new Vector2(4, 1);
                    CAS.SoundSystem.ResumeMusic();
                }
                // Frame 4 hides Dad's float shadow, the sword and the brand shadow, and sets LineS
                // to normal speed. The "BrandSW" and "LineS" entries must exist in
                // dsxNamedEntities by then.
                if (this.iCounter == 4)
                {
                    ((Behaviours.DadBossAI)this.xDad.xBehaviour).xDadFloatW.rcShadow.Unregister();
                    ((Behaviours.DadBossAI)this.xDad.xBehaviour).xArtifact_Sword.xRenderComponent.fAlpha = 0;
                    ((Behaviours.DadBossAI)this.xDad.xBehaviour).rcBrandShadow.fAlpha = 0;
                    ((Watchers.AttachedShadow)Program.game.xLevelMaster.dsxNamedEntities["BrandSW"]).xShadow.Unregister();
                    ((SortedAnimated)Program.game.xLevelMaster.dsxNamedEntities["LineS"]).xRenderComponent.AsAnimated().fAnimationTimeWarp = 1f;
                }
                // The main character rises 1 px per frame for frames 1 to 7.
                if (this.iCounter < 8)
                {
                    Program.game.xGameSessionData.xMainCharacter.xEntity.xTransform.v2Pos.Y -= 1;
                }
                int iCounter2;
                // Players 1, 2 and 3 step toward a point 13 px left of Player01 until frames 12, 8
                // and 4. On exactly that frame each switches to animation 8 plus its facing.
                // Player 3 therefore steps only on frames 1 to 3.
                for (iCounter2 = 0; iCounter2 < 3; iCounter2++)
                {
                    PlayerView xView = Program.game._Player_GetPlayerViewByNumber((byte)(iCounter2 + 1));
                    if (xView != null)
                    {
                        PlayerEntity xReplacePlayer = xView.xEntity;
                        if (this.iCounter < 12 - 4 * iCounter2)
                        {
                            Vector2 v2Dir = Utility.Normalize(CAS.GetNamedEntity(NPCCodex.NPCTypes.Player01).xTransform.v2Pos - new Vector2(13, 0) - xReplacePlayer.xTransform.v2Pos);
                            xReplacePlayer.xRenderComponent.SwitchAnimation(
                                (ushort)(Utility.ConvertV2DirectionToClosestAnimationDirection(v2Dir) + 4), Animation.CancelOptions.IgnoreIfPlaying);
                            xReplacePlayer.xTransform.v2Pos += v2Dir;
                        }
                        else
                        {
                            if (this.iCounter == 12 - 4 * iCounter2)
                            {
                                xReplacePlayer.xRenderComponent.SwitchAnimation((ushort)(8 + xReplacePlayer.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                            }
                        }
                    }
                }

                int iBackScreenAppears = 8;
                // At frame 8: camera shake, time freeze with Dad's time warp held at 1, the screen
                // at white 0.4 above sorted, six effect strips, and Dad moved onto the list after
                // them. Frame 9 turns the screen black at the same alpha.
                if (this.iCounter == iBackScreenAppears)
                {
                    CAS.Camera.SetShake(40);
                    this.StartTimeFreeze();
                    this.xDad.xRenderComponent.fAnimationTimeWarp = 1.0f;
                    this.rcWhiteScreen.Unregister();
                    Program.game.xRenderMaster.RegisterAboveSorted(this.rcWhiteScreen);
                    this.rcWhiteScreen.cColor = Color.White;
                    this.rcWhiteScreen.fAlpha = 0.4f;

                    int iCounta;
                    for (iCounta = 0; iCounta < 6; iCounta++)
                    {
                        // The six strips are 134 px apart, at x = -13, 121 and so on up to 657,
                        // along y = 317, and are flipped horizontally. Their sound instruction is
                        // passed iStateMod, 12, as its value.
                        Vector2 v2Pos = new Vector2(134 * iCounta - 13, 317);
                        Animation xBackAnim = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/FinalBattle/BadEnding/Effect"), new Vector2(0, 0), 4, 20, 147, 45, 0, 0, 5, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, false, false, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.JustBeforeOrAt, 11), new AnimInsEvent(AnimInsEvent.EventType.PlaySound, iStateMod)));
                        xBackAnim.enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
                        SortedAnimated xBack = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Pos, xBackAnim));
                        xBack.xRenderComponent.Unregister();
                        Program.game.xRenderMaster.RegisterAboveSorted(xBack.xRenderComponent);
                    }

                    this.xDad.xRenderComponent.Unregister();
                    Program.game.xRenderMaster.RegisterAboveSorted(this.xDad.xRenderComponent);
                }
                else
                {
                    if (this.iCounter == iBackScreenAppears + 1)
                    {                        
                        this.rcWhiteScreen.cColor = Color.Black;
                        this.rcWhiteScreen.fAlpha = 0.4f;
                    }
                }

                // iStab is 80 and iDadRetracts is 66. At 66 Dad retracts, the freeze ends and cues
                // resume. The screen alpha then steps 0.4, 0.25 at 70, 0.1 at 74, and back to
                // white 0.4 at 78, where a watcher fades it out.
                int iStab = 68 + iStateMod;
                int iDadRetracts = iStab - 14;
                if (this.iCounter == iDadRetracts)
                {
                    this.xDad.xRenderComponent.SwitchAnimation(1043);
                    this.FinishTimeFreeze();

                    this.rcWhiteScreen.fAlpha = 0.4f;
                    CAS.SoundSystem.ResumeCues();
                }
                if(this.iCounter == iDadRetracts + 4)
                {
                    this.rcWhiteScreen.fAlpha = 0.25f;
                }
                if(this.iCounter == iDadRetracts + 8)
                {
                    this.rcWhiteScreen.fAlpha = 0.1f;
                }
                if(this.iCounter == iDadRetracts + 12)
                {
                    this.rcWhiteScreen.fAlpha = 0.4f;
                    this.rcWhiteScreen.cColor = Color.White;
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(this.rcWhiteScreen, 12, this.rcWhiteScreen.fAlpha, 0));
                } 

                // iHitshake is 74. For 32 frames Dad slides right by 1 - (iCounter - 74)/32 px,
                // from 1 down to 1/32, about 16.5 px in all.
                int iHitshake = iDadRetracts + 8;

                if(this.iCounter >= iHitshake && this.iCounter < iHitshake + 32)
                {
                    float half = 1f * (1.0f - (this.iCounter - iHitshake) / (float)32);
                    this.xDad.xTransform.v2Pos.X += half;
                }

                // Frame 80 places the LineEnd effect at (273, 339) above sorted and moves Dad onto
                // that list after it.
                if(this.iCounter == iStab)
                {

                    SortedAnimated xBlood = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(640 - 367, 339), new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/FinalBattle/BadEnding/LineEnd"), new Vector2(0, 0), 4, 3, 65, 1, 0, 0, 8, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, false, false)));
                    xBlood.xRenderComponent.Unregister();
                    Program.game.xRenderMaster.RegisterAboveSorted(xBlood.xRenderComponent);
                    this.xDad.xRenderComponent.Unregister();
                    Program.game.xRenderMaster.RegisterAboveSorted(this.xDad.xRenderComponent);
                }
                // Frame 92 sends the crown below sorted and Dad back to sorted drawing.
                if (this.iCounter == iStab + 12)
                {
                   
                    ((Behaviours.DadBossAI)this.xDad.xBehaviour).xArtifact_Crown.xRenderComponent.Unregister();
                    Program.game.xRenderMaster.RegisterBelowSorted(((Behaviours.DadBossAI)this.xDad.xBehaviour).xArtifact_Crown.xRenderComponent);
                    this.xDad.xRenderComponent.Unregister();
                    Program.game.xRenderMaster.RegisterSortedRenderComponent(this.xDad.xRenderComponent);
                }
                // Frame 110 switches the main character's animation and clears bBreak.
                if (this.iCounter == iStab + 30)
                {
                    
                    Program.game.xGameSessionData.xMainCharacter.xEntity.xRenderComponent.SwitchAnimation(5019, Animation.CancelOptions.IgnoreIfPlaying);
                    Program.game.xCutsceneMaster.bBreak = false;
                    return;
                }
            }

            else if(this.iState == 35)
            {
                // State 35 is entered with the counter at -30 from state 33. Frame 1 places the
                // beam, 7 brings Elmevo in, and 20 adds ground cracks. Elmevo's animations then
                // run from 105 to 330, the shake builds from 380, and frame 430 hands over to
                // state 36.
                if (this.iCounter == 1)
                {
                    SortedAnimated xBeam = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(261, 360), new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/ElmevoAppear/Beam"), new Vector2(17, 360), 4, 5, 35, 330, 0, 0, 8, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, false, false)));
                    xBeam.xRenderComponent.Unregister();
                    Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(xBeam.xRenderComponent, false);

                }
                // At frame 7 Elmevo is placed at the beam's spot (261, 360) on the GUI list. The
                // ambience cue is kept in cueElmevoAmbienceLoop, which state 99 stops.
                if (this.iCounter == 7)
                {
                    this.iZhamlaSummonCutsceneProgress = 10;

                    this.cueElmevoAmbienceLoop = CAS.SoundSystem.PlayTrackableInterfaceCue("ElmevoAmbience");

                    // iElmevoRotatingBeams is set to 1, a value the counter block above does not
                    // advance.
                    this.iElmevoRotatingBeams = 1;

                    this.xElmevo.xTransform.v2Pos = new Vector2(261, 360);
                    this.xElmevo.xRenderComponent.Unregister();
                    Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(this.xElmevo.xRenderComponent, false);
                    this.xElmevo.xRenderComponent.SwitchAnimation(130);
                    // The Elmevo distortion delegate is added to both the post-playfield queue and
                    // the GUI list.
                    Program.game.xRenderMaster.lxPostPlayfieldRenderQueue.Add(this.delRCElmevoDistort);
                    Program.game.xRenderMaster.RegisterGUIRenderComponent(this.delRCElmevoDistort, true);
                    CAS.Camera.SetShake(50);
                }
                if (this.iCounter == 20)
                {
                    ((Behaviours.DadBossAI)this.xDad.xBehaviour).xBrandFlyW.xArc.Unregister();
                    Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(((Behaviours.DadBossAI)this.xDad.xBehaviour).xBrandFlyW.xArc, true);

                    SortedAnimated xCracks = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(261, 360), new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/ElmevoAppear/Cracks"), new Vector2(40, 12), 4, 7, 72, 34, 0, 0, 8, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, false, false)));
                    xCracks.bDestroyAtEnd = false;
                    // The cracks are kept past their animation end, stored as "GCracks", and
                    // handed to a fade-out watcher along with the effect itself.
                    Program.game.xLevelMaster.dsxNamedEntities["GCracks"] = xCracks;
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xCracks.xRenderComponent, 30, 300, xCracks, 1.0f, 0.0f));
                }
                int iStateMod = 80;
                if(this.iCounter == iStateMod + 25)
                {
                    this.xElmevo.xRenderComponent.SwitchAnimation(99);
                }
                if(this.iCounter == iStateMod + 26)
                {
                    SortedAnimated xBrand = (SortedAnimated)CAS.GetNamedEntity(NPCCodex.NPCTypes.EndGame_Brand);
                    xBrand.xRenderComponent.fAlpha = 0;
                }
                // Frame 140 starts the sword-grab cue and switches Elmevo to animation 100, in two
                // separate checks on the same frame.
                if(this.iCounter == iStateMod + 60)
                {
                    SoundSystem.CueWrapper xCue = CAS.SoundSystem.PlayTrackableInterfaceCue("ElmevoFlipsAndGrabsSword");
                    if (xCue != null)
                    {
                        Program.game.xCutsceneMaster.lxCuesToStopAtSkip.Add(xCue);
                    }
                }

                if(this.iCounter == iStateMod + 60)
                {
                    this.xElmevo.xRenderComponent.SwitchAnimation(100);
                }

                if(this.iCounter == iStateMod + 110)
                {
                    this.xElmevo.xRenderComponent.SwitchAnimation(101);
                }

                if(this.iCounter == iStateMod + 190)
                {
                    this.xElmevo.xRenderComponent.SwitchAnimation(102);
                }

                if (this.iCounter == iStateMod + 250)
                {
                    this.xElmevo.xRenderComponent.SwitchAnimation(105);
                }
                if (this.iCounter >= iStateMod + 300)
                {
                    CAS.Camera.SetShake(20 + (this.iCounter - 300) / 4);
                }
                // At frame 430 the freeze ends and Elmevo and Dad switch animations. Luminosity
                // state 1 starts, sound resumes, Elmevo's persistent time warp becomes 0.9, and
                // the brand shadow is hidden.
                if (this.iCounter == iStateMod + 350)
                {
                    this.iZhamlaSummonCutsceneProgress = 15;
                    CAS.Camera.StopShake();
                    this.FinishTimeFreeze();
                    this.iCounter = 0;
                    this.iState = 36;
                    this.xElmevo.xRenderComponent.SwitchAnimation(110);
                    this.xDad.xRenderComponent.SwitchAnimation(1050);

                    this.iElmevoLuminosityState = 1;
                    this.iElmevoLuminosityCounter = 0;
                    CAS.SoundSystem.ResumeCues();

                    CAS.SoundSystem.ResumeMusic();
                    this.xElmevo.xRenderComponent.fPersistentTimeWarp = 0.9f;

                    ((Behaviours.DadBossAI)this.xDad.xBehaviour).rcBrandShadow.fAlpha = 0;
                    ((Watchers.AttachedShadow)Program.game.xLevelMaster.dsxNamedEntities["BrandSW"]).xShadow.Unregister();

                    // The rift flicker needs iRiftState 1, a zeroed counter and a controller. A
                    // new controller is built at grade 0 with auto offset off and a 640 × 360
                    // black overlay as its haze area.
                    this.iRiftState = 1;
                    this.iRiftCounter = 0;
                    Program.game.xRenderMaster.xDistortions = new RenderMaster.DistortionControl(Program.game.GraphicsDevice, "distortiontest5");
                    Program.game.xRenderMaster.xDistortions.fDistortGrade = 0.0f;
                    Program.game.xRenderMaster.xDistortions.bAutoMoveOffset = false;
                    Program.game.xRenderMaster.xDistortions.bEffectOn = true;
                    OverlayRenderComponent xMask = new OverlayRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);
                    Program.game.xRenderMaster.xDistortions.lxAreasOfHaze.Add(xMask);
                }
            }
            else if (this.iState == 36)
            {
                if (this.iCounter < 20)
                {
                    // In state 36 the main character rises by 1 - iCounter/20 px per frame for
                    // frames 1 to 19, 9.5 px in all. Players shuffle toward Player01 as in state
                    // 34.
                    float fLerpFactor = 1.0f * (1 - this.iCounter / 20.0f);
                    Program.game.xGameSessionData.xMainCharacter.xEntity.xTransform.v2Pos.Y -= 1 * fLerpFactor;
                    int iCounter1;
                    for (iCounter1 = 0; iCounter1 < 3; iCounter1++)
                    {
                        PlayerView xView = Program.game._Player_GetPlayerViewByNumber((byte)(iCounter1 + 1));
                        if (xView != null)
                        {
                            PlayerEntity xReplacePlayer = xView.xEntity;
                            if (this.iCounter < 7 - 2 * iCounter1)
                            {
                                Vector2 v2Dir = Utility.Normalize(CAS.GetNamedEntity(NPCCodex.NPCTypes.Player01).xTransform.v2Pos - new Vector2(10, 0) - xReplacePlayer.xTransform.v2Pos);
                                xReplacePlayer.xRenderComponent.SwitchAnimation(
                                    (ushort)(Utility.ConvertV2DirectionToClosestAnimationDirection(v2Dir) + 4), Animation.CancelOptions.IgnoreIfPlaying);
                                xReplacePlayer.xTransform.v2Pos += v2Dir;
                            }
                            else
                            {
                                if (this.iCounter == 7 - 2 * iCounter1)
                                {
                                    xReplacePlayer.xRenderComponent.SwitchAnimation((ushort)(8 + xReplacePlayer.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                                }
                            }
                        }
                    }
                }
                int iCounter;
                for (iCounter = 0; iCounter < 3; iCounter++)
                {
                    PlayerView xView = Program.game._Player_GetPlayerViewByNumber((byte)(iCounter + 1));
                    if (xView != null)
                    {
                        PlayerEntity xReplacePlayer = xView.xEntity;
                        if (this.iCounter < 12 - 4 * iCounter)
                        {
                            Vector2 v2Dir = Utility.Normalize(CAS.GetNamedEntity(NPCCodex.NPCTypes.Player01).xTransform.v2Pos - new Vector2(13, 0) - xReplacePlayer.xTransform.v2Pos);
                            xReplacePlayer.xRenderComponent.SwitchAnimation(
                                (ushort)(Utility.ConvertV2DirectionToClosestAnimationDirection(v2Dir) + 4), Animation.CancelOptions.IgnoreIfPlaying);
                            xReplacePlayer.xTransform.v2Pos += v2Dir;
                        }
                        else
                        {
                            if (this.iCounter == 12 - 4 * iCounter)
                            {
                                xReplacePlayer.xRenderComponent.SwitchAnimation((ushort)(8 + xReplacePlayer.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                            }
                        }
                    }
                }

                if (this.iCounter == 4)
                {
                    List<SortedAnimated.SortedAnimatedEffects> pos = new List<SortedAnimated.SortedAnimatedEffects>();
                    pos.Add(SortedAnimated.SortedAnimatedEffects._EnemyEffects_WinterProjectile_SmallParticle);
                    pos.Add(SortedAnimated.SortedAnimatedEffects._EnemyEffects_WinterProjectile_BigParticle);
                    pos.Add(SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleMedium);

                    // Ten particles spawn in a 12×33 box to Elmevo's upper left and drift left 5
                    // px per frame.
                    Rectangle r1 = new Rectangle((int)(this.xElmevo.xTransform.v2Pos.X) - 12, (int)(this.xElmevo.xTransform.v2Pos.Y) - 33, 12, 33);
                    int s;
                    for (s = 0; s < 10; s++)
                    {
                        Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(Utility.RandomizePositionInsideRectangle(r1, CAS.RandomInVisual), pos[CAS.RandomInVisual.Next(pos.Count)], new Vector2(-5, 0), 8, 4, 0.91f));
                    }
                }

                // Frame 30 starts the heartbeat cycle and clears bBreak.
                if (this.iCounter == 30)
                {     
                    this.iElmevoHeartBeatCounter = 1;
                    Program.game.xCutsceneMaster.bBreak = false;
                    return;
                }
            }
            #endregion
            else if (this.iState == 40 ||
                this.iState == 45 ||
                this.iState == 50)
            {
                // States 40, 45 and 50 pull the gauntlet, amulet and crown away from Dad toward
                // bishops A, B and C. The state value picks both the artifact and the bishop.
                RenderComponent xArt;
                if(this.iState == 40)
                {
                    xArt = ((Behaviours.DadBossAI)this.xDad.xBehaviour).xArtifact_Gauntlet.xRenderComponent;
                }
                else
                {
                    if(this.iState == 45)
                    {
                        xArt = ((Behaviours.DadBossAI)this.xDad.xBehaviour).xArtifact_Amulet.xRenderComponent;
                    }
                    else
                    {
                        if(this.iState == 50)
                        {
                            xArt = ((Behaviours.DadBossAI)this.xDad.xBehaviour).xArtifact_Crown.xRenderComponent;
                        }
                        else
                        {
                            xArt = ((Behaviours.DadBossAI)this.xDad.xBehaviour).xArtifact_Sword.xRenderComponent;
                        }
                    }
                }
                // Frame 30 switches the chosen bishop to animation 3.
                if (this.iCounter == 30)
                {
                    NPC xBishop;
                    if(this.iState == 40)
                    {
                        xBishop = this.xBishopA;
                    }
                    else
                    {
                        if(this.iState == 45)
                        {
                            xBishop = this.xBishopB;
                        }
                        else
                        {
                            if(this.iState == 50)
                            {
                                xBishop = this.xBishopC;
                            }
                            else
                            {
                                xBishop = this.xBishopD;
                            }
                        }
                    }
                    xBishop.xRenderComponent.SwitchAnimation(3);
                }
                int iStateSwitch = 60;
                // Frames 71 to 119 shake the artifact by 1 px: -1 when iCounter % 8 < 4 and +1
                // otherwise.
                if (this.iCounter > iStateSwitch + 10 && this.iCounter < iStateSwitch + 60)
                {
                    xArt.v2OffsetRenderPos.X = this.iCounter % 8 < 4 ? -1 : 1;
                }

                // Frame 64 creates the red charge ball 9 px above the bishop at scale 0.25. It is
                // stored under "Bishop" + letter + "BKBall", kept on the forced-update list and
                // scaled in by a watcher.
                if (this.iCounter == iStateSwitch + 4)
                {
                    string sIdentity = "";
                    NPC xBishop;
                    if (this.iState == 40)
                    {
                        sIdentity = "A";
                        xBishop = this.xBishopA;
                    }
                    else
                    {
                        if (this.iState == 45)
                        {
                            sIdentity = "B";
                            xBishop = this.xBishopB;
                        }
                        else
                        {
                            if (this.iState == 50)
                            {
                                sIdentity = "C";
                                xBishop = this.xBishopC;
                            }
                            else
                            {
                                sIdentity = "D";
                                xBishop = this.xBishopD;
                            }
                        }
                    }
                    SortedAnimated xEff = Program.game._EffectMaster_AddEffect(new SortedAnimated(xBishop.xTransform.v2Pos + new Vector2(0, -9), SortedAnimated.SortedAnimatedEffects._Random_ArbitraryCharge01_Red, RenderMaster.SubRenderLayer.Sorted));
                    xEff.xRenderComponent.fScale = 0.25f;
                    Program.game.xLevelMaster.dsxNamedEntities["Bishop" + sIdentity + "BKBall"] = xEff;
                    Program.game.xEntityMaster.lxForcedUpdateList.Add(xEff);
                    xEff.xRenderComponent.fVirtualHeight = 10;
                    Program.game._EntityMaster_AddWatcher(new Watchers.ScaleInRenderComponent(xEff.xRenderComponent, 28, 0, 0, Watchers.ScaleInRenderComponent.DimensionToScale.Both, 0.25f));

                }
                // Frame 120 plays the pull cue, centres the artifact, lifts it to virtual height
                // 20, and gives it the DiscardAlphaLessThan effect with discardAlpha set to 0.95.
                if (this.iCounter == iStateSwitch + 60)
                {
                    CAS.SoundSystem.PlayCue("BishopPullArtifact", xArt.xTransform);
                    xArt.v2OffsetRenderPos.X = 0;
                    xArt.fVirtualHeight = 20;

                    xArt.SetEffect(Program.game.dsxEffects["DiscardAlphaLessThan"], 10);
                    xArt.dsfFloatShaderParameters["discardAlpha"] = 0.95f;

                    // iState++ turns 40, 45 and 50 into 41, 46 and 51, whose branch picks the same
                    // artifact and letter. The two mappings must stay in step.
                    this.iState++;
                    this.iCounter = 0;
                }
            }
            else if (this.iState == 41 ||
                this.iState == 46 ||
                this.iState == 51)
            {
                string sID = "";
                SortedAnimated xArt;
                if (this.iState == 41)
                {
                    xArt = ((Behaviours.DadBossAI)this.xDad.xBehaviour).xArtifact_Gauntlet;
                    sID = "A";
                }
                else
                {
                    if (this.iState == 46)
                    {
                        xArt = ((Behaviours.DadBossAI)this.xDad.xBehaviour).xArtifact_Amulet;
                    sID = "B";
                    }
                    else
                    {
                        if (this.iState == 51)
                        {
                            xArt = ((Behaviours.DadBossAI)this.xDad.xBehaviour).xArtifact_Crown;
                            sID = "C";
                        }
                        else
                        {
                            xArt = ((Behaviours.DadBossAI)this.xDad.xBehaviour).xArtifact_Sword;
                            sID = "D";
                        }
                    }
                }
                // The artifact eases toward a point 3 px below the named ball, covering 5% of the
                // remaining distance per frame, and snaps into place once under 1 px. From 100 px
                // away that takes about 90 frames (0.95^90 ≈ 0.0099).
                Vector2 v2Pos = ((SortedAnimated)Program.game.xLevelMaster.dsxNamedEntities["Bishop" + sID + "BKBall"]).xTransform.v2Pos + new Vector2(0,3);
                xArt.xTransform.v2Pos = Vector2.Lerp(xArt.xTransform.v2Pos, v2Pos, 0.05f);
                if (Vector2.Distance(xArt.xTransform.v2Pos, v2Pos) < 1)
                {
                    xArt.xTransform.v2Pos = v2Pos;
                    // It then parks in state -1337 with the counter reset and clears bBreak.
                    this.iState = -1337;
                    this.iCounter = 0;
                    Program.game.xCutsceneMaster.bBreak = false;
                    return;
                }
            }
            else if (this.iState == 60)
            {
                if (this.iCounter == 100)
                {
                    return;
                }
            }
            else if (this.iState == 97)
            {
                // State 97 does the same for the sword and bishop D in one state: the ball at 64,
                // Elmevo's animation at 116, and at 140 the sword appears 10 px right of Elmevo
                // and state 98 starts.
                if (this.iCounter == 30)
                {
                    this.xBishopD.xRenderComponent.SwitchAnimation(3);
                }
                int iAncholACharge = 60;
                int iAnchorACounter = iAncholACharge + 80;
                if (this.iCounter == iAncholACharge + 4)
                {
                    SortedAnimated xEff = Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xBishopD.xTransform.v2Pos + new Vector2(0, -9), SortedAnimated.SortedAnimatedEffects._Random_ArbitraryCharge01_Red, RenderMaster.SubRenderLayer.Sorted));
                    xEff.xRenderComponent.fScale = 0.25f;
                    // "BishopDBKBall" is created here. State 113 later marks it destroyed, so this
                    // state must run before that one.
                    Program.game.xLevelMaster.dsxNamedEntities["BishopDBKBall"] = xEff;
                    Program.game.xEntityMaster.lxForcedUpdateList.Add(xEff);
                    xEff.xRenderComponent.fVirtualHeight = 10;
                    Program.game._EntityMaster_AddWatcher(new Watchers.ScaleInRenderComponent(xEff.xRenderComponent, 28, 0, 0, Watchers.ScaleInRenderComponent.DimensionToScale.Both, 0.25f));

                }

                if(this.iCounter == iAnchorACounter - 24)
                {
                    this.xElmevo.xRenderComponent.SwitchAnimation(117);
                }

                if (this.iCounter == iAnchorACounter)
                {
                    CAS.SoundSystem.PlayCue("BishopPullArtifact", ((Behaviours.DadBossAI)this.xDad.xBehaviour).xArtifact_Sword.xTransform);
                    ((Behaviours.DadBossAI)this.xDad.xBehaviour).xArtifact_Sword.xTransform.v2Pos = this.xElmevo.xTransform.v2Pos + new Vector2(10, 0);
                    ((Behaviours.DadBossAI)this.xDad.xBehaviour).xArtifact_Sword.xRenderComponent.fAlpha = 1;
                    ((Behaviours.DadBossAI)this.xDad.xBehaviour).xArtifact_Sword.xRenderComponent.AsAnimated().SwitchAnimation(70);
                    this.iState = 98;
                    this.iCounter = 0;
                }
            }
            else if (this.iState == 98)
            {
                // State 98 eases the sword onto the ball itself, without the 3 px drop, using the
                // same 5% rule and the same exit.
                SortedAnimated xArt = ((Behaviours.DadBossAI)xDad.xBehaviour).xArtifact_Sword;
                Vector2 v2Pos = ((SortedAnimated)Program.game.xLevelMaster.dsxNamedEntities["BishopDBKBall"]).xTransform.v2Pos;
                xArt.xTransform.v2Pos = Vector2.Lerp(xArt.xTransform.v2Pos, v2Pos, 0.05f);
                if (Vector2.Distance(xArt.xTransform.v2Pos, v2Pos) < 1)
                {
                    xArt.xTransform.v2Pos = v2Pos;
                    this.iState = -1337;
                    this.iCounter = 0;
                    Program.game.xCutsceneMaster.bBreak = false;
                    return;
                }
            }
            
            else if (this.iState == 99)
            {
                // State 99 timeline from the constants: 163 first artifact show, 297 strike, 367
                // explosion, 407 camera pan, 481 portal. iDadResurrect is 80 and iMarinoPray is
                // 289.
                int iArt1Show = 163;
                int iArt1Strike = iArt1Show + 134;
                int iArt1Explode = iArt1Strike + 70;
                int iRestoResAndSaveGrind = iArt1Explode + 40;
                int iArt2Show = iRestoResAndSaveGrind + 74;

                int iDadResurrect = 80;
                int iMarinoPray = iArt1Strike - 8;
                // Players are staggered by server player number n: animation 3 at 80 + 5n, and
                // animation 0 at 289 + 4n.
                foreach (PlayerView Player in Program.game.dixPlayers.Values)
                {
                    if (this.iCounter == iDadResurrect + Player.xEntity.byPlayerNumberOnServer*5)
                    {
                        Player.xEntity.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    if (this.iCounter == iMarinoPray + Player.xEntity.byPlayerNumberOnServer*4)
                    {
                        Player.xEntity.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                }
                // Frame 292 (367 - 75) starts the rift-open cue, listed to stop on skip when one
                // is returned.
                if (this.iCounter == iArt1Explode - 75)
                {
                    SoundSystem.CueWrapper xCue = CAS.SoundSystem.PlayTrackableInterfaceCue("ElmevoRiftOpen");
                    if (xCue != null)
                    {
                        Program.game.xCutsceneMaster.lxCuesToStopAtSkip.Add(xCue);
                    }
                }
                // Frame 1 starts the transform cue and the tension riser. The riser is kept in
                // cueTensionRiser and listed to stop on skip.
                if (this.iCounter == 1)
                {
                    CAS.SoundSystem.PlayInterfaceCue("ElmevoTransforms");
                    cueTensionRiser = CAS.SoundSystem.PlayTrackableInterfaceCue("ElmevoTensionRiser");
                    if (cueTensionRiser != null)
                    {
                        Program.game.xCutsceneMaster.lxCuesToStopAtSkip.Add(cueTensionRiser);
                    }
                }
                // The rest of the timeline is one if/else chain, so when two marks fall on the
                // same frame only the first one listed runs. Frame 10 moves the sword above
                // sorted, switches Elmevo to 200 and stops the heartbeat.
                if (this.iCounter == 10)
                {
                    SortedAnimated xArt = ((Behaviours.DadBossAI)xDad.xBehaviour).xArtifact_Sword;
                    xArt.xRenderComponent.Unregister();
                    Program.game.xRenderMaster.RegisterAboveSorted(xArt.xRenderComponent);
                    
                    this.xElmevo.xRenderComponent.SwitchAnimation(200);
                    this.iElmevoHeartBeatCounter = 0;
                }
                else
                {
                    // Frame 70 switches Elmevo, stops the ambience cue started in state 35, and
                    // clears the field.
                    if (this.iCounter == 70)
                    {
                        this.xElmevo.xRenderComponent.SwitchAnimation(201);
                        if (cueElmevoAmbienceLoop != null)
                        {
                            cueElmevoAmbienceLoop.Stop();
                            cueElmevoAmbienceLoop = null;
                        }
                    }
                    else
                    {
                        if (this.iCounter == 88)
                        {
                            this.xDad.xRenderComponent.SwitchAnimation(1103);
                        }
                        else
                        {
                            if (this.iCounter == 140)
                            {
                                this.xElmevo.xRenderComponent.SwitchAnimation(202);
                            }
                            else
                            {
                                // Frame 163 puts Elmevo into flight, pans the camera to (320, 213)
                                // and starts the 19-frame glow growth.
                                if (this.iCounter == iArt1Show)
                                {
                                    ((Behaviours.NPCElmevoAI)this.xElmevo.xBehaviour).EnterFlight();

                                    Program.game._EntityMaster_AddWatcher(new Watchers.MoveCameraToPositionV2(new Vector2(320, 213), 0.5f));
                                    this.iElmevoGlowSizeIncrease = 1;
                                }
                                else
                                {
                                    if (this.iCounter == iArt1Strike - 8)
                                    {
                                        foreach (PlayerView Player in Program.game.dixPlayers.Values)
                                        {
                                            Player.xEntity.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
                                        }
                                    }
                                    else
                                    {
                                        if (this.iCounter == iArt1Strike - 12)
                                        {
                                            this.xDad.xRenderComponent.SwitchAnimation(1100);
                                        }
                                        else
                                        {
                                            if (this.iCounter == iArt1Strike)
                                            {
                                                this.xElmevo.xRenderComponent.SwitchAnimation(1200);
                                            }
                                            else
                                            {
                                                // Frame 305 moves the screen overlay to the GUI
                                                // list, colours it black and hands it to a fade-in
                                                // watcher.
                                                if (this.iCounter == iArt1Strike + 8)
                                                {
                                                    this.rcWhiteScreen.Unregister();
                                                    Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(this.rcWhiteScreen, true);
                                                    this.rcWhiteScreen.cColor = Color.Black;
                                                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(rcWhiteScreen, 30, 0.4f, 0, 0));
                                                }
                                                else
                                                {
                                                    if (this.iCounter == iArt1Explode)
                                                    {
                                                        this.xElmevo.xRenderComponent.SwitchAnimation(1201);
                                                    }
                                                    else
                                                    {

                                                        // On frames 333 to 382, every 4 frames, a white orb
                                                        // particle converges on (267, 105). The size pick is
                                                        // small, medium or big, each with chance 1/3.
                                                        if (this.iCounter >= iRestoResAndSaveGrind - 74 && this.iCounter < iRestoResAndSaveGrind - 24)
                                                        {
                                                            Vector2 v2From = new Vector2(640 / 2 - 53, 105);
                                                            if (this.iCounter % 4 == 0)
                                                            {
                                                                SortedAnimated.SortedAnimatedEffects sae = SortedAnimated.SortedAnimatedEffects._HitEffect_GenericOrbParticleSmall_White;
                                                                int index = CAS.RandomInVisual.Next(3);
                                                                if (index == 1)
                                                                {
                                                                    sae = SortedAnimated.SortedAnimatedEffects._HitEffect_GenericOrbParticleMedium_White;
                                                                }
                                                                else
                                                                {
                                                                    if (index == 2)
                                                                    {
                                                                        sae = SortedAnimated.SortedAnimatedEffects._HitEffect_GenericOrbParticleBig_White;
                                                                    }
                                                                }
                                                                float fSpeed = 0.75f + 1.2f * (float)CAS.RandomInVisual.NextDouble();
                                                                Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                                                                int iLife = 24;
                                                                // Each particle starts 1.15 × 24 = 27.6
                                                                // speed-lengths away on the far side of the target
                                                                // and moves back toward it. With speed 0.75 to 1.95,
                                                                // that start is 20.7 to 53.8 px out.
                                                                _Effect_MovingAnimated x = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2From - v2Dir * fSpeed * 1.15f * iLife, sae, v2Dir * fSpeed, iLife, iLife - 2, 0.965f));
                                                                x.xRenderComponent.Unregister();
                                                                x.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.7f;
                                                                x.xRenderComponent.cColor = new Color(82, 240, 238);
                                                                Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(x.xRenderComponent, false);
                                                                x.xRenderComponent.fAlpha = 0.65f+0.25f*(float)CAS.RandomInVisual.NextDouble();
                                                                x.xRenderComponent.fScale = 0.7f+0.2f*(float)CAS.RandomInVisual.NextDouble();
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Frame 407 pans the camera to x = 354 at its
                                                            // current height.
                                                            if (this.iCounter == iRestoResAndSaveGrind)
                                                            {
                                                                Program.game._EntityMaster_AddWatcher(new Watchers.MoveCameraToPositionV2(new Vector2(354, CAS.Camera.v2ViewPort.Y), 0.5f));
                                                            }
                                                            else
                                                            {
                                                                // Frames 401 to 480, except 407 (taken by the pan
                                                                // above), send faster particles every 3 frames at
                                                                // speed 1 to 3 toward (485, 132), the portal's spot.
                                                                // They start 27.6 to 82.8 px away.
                                                                if(this.iCounter >= iArt2Show - 80 && this.iCounter < iArt2Show)
                                                                {
                                                                    Vector2 v2From = new Vector2(640 / 2 + 165, 132);
                                                                    if (this.iCounter % 3 == 0)
                                                                    {
                                                                        SortedAnimated.SortedAnimatedEffects sae = SortedAnimated.SortedAnimatedEffects._HitEffect_GenericOrbParticleSmall_White;
                                                                        int index = CAS.RandomInVisual.Next(3);
                                                                        if (index == 1)
                                                                        {
                                                                            sae = SortedAnimated.SortedAnimatedEffects._HitEffect_GenericOrbParticleMedium_White;
                                                                        }
                                                                        else
                                                                        {
                                                                            if (index == 2)
                                                                            {
                                                                                sae = SortedAnimated.SortedAnimatedEffects._HitEffect_GenericOrbParticleBig_White;
                                                                            }
                                                                        }
                                                                        float fSpeed = 1.0f + 2f * (float)CAS.RandomInVisual.NextDouble();
                                                                        Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                                                                        int iLife = 24;
                                                                        _Effect_MovingAnimated x = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2From - v2Dir * fSpeed * 1.15f * iLife, sae, v2Dir * fSpeed, iLife, iLife - 2, 0.965f));
                                                                        x.xRenderComponent.Unregister();
                                                                        x.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.7f;
                                                                        x.xRenderComponent.cColor = new Color(82, 240, 238);
                                                                        Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(x.xRenderComponent, false);
                                                                        x.xRenderComponent.fAlpha = 0.45f + 0.2f * (float)CAS.RandomInVisual.NextDouble();
                                                                        x.xRenderComponent.fScale = 0.7f + 0.2f * (float)CAS.RandomInVisual.NextDouble();
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // Frame 481 places the pre-portal, 517 switches
                                                                    // Elmevo, and 521 opens the portal. Both portal
                                                                    // effects sit at (485, 132) on the GUI list.
                                                                    if (this.iCounter == iArt2Show)
                                                                    {

                                                                        Dictionary<ushort, Animation> dict = new Dictionary<ushort, Animation>();
                                                                        dict.Add(10, new Animation(10, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/RealitySplit/PrePortal"), new Vector2(31, 7), 4, 9, 62, 14, 0, 0, 18, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true));
                                                                        SortedAnimated xSA = SortedAnimated.CreateChameleon(new Vector2(640 / 2 + 165, 132), 10, dict);
                                                                        Program.game._EffectMaster_AddEffect(xSA);
                                                                        xSA.xRenderComponent.Unregister();
                                                                        Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(xSA.xRenderComponent, false);
                                                                    }
                                                                    else
                                                                    {
                                                                        if (this.iCounter == iArt2Show + 40)
                                                                        {
                                                                            Dictionary<ushort, Animation> dict = new Dictionary<ushort, Animation>();
                                                                            dict.Add(10, new Animation(10, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/RealitySplit/PortalOpen"), new Vector2(30, 7), 4, 7, 62, 168, 0, 0, 18, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true));
                                                                            SortedAnimated xSA = SortedAnimated.CreateChameleon(new Vector2(640 / 2 + 165, 132), 10, dict);
                                                                            Program.game._EffectMaster_AddEffect(xSA);
                                                                            xSA.xRenderComponent.Unregister();
                                                                            Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(xSA.xRenderComponent, false);
                                                                        }
                                                                        else
                                                                        {
                                                                            if (this.iCounter == iArt2Show + 36)
                                                                            {
                                                                                this.xElmevo.xRenderComponent.SwitchAnimation(1202);
                                                                            }
                                                                            else
                                                                            {
                                                                                // Frame 547 shakes the camera, records progress 20,
                                                                                // opens the window, turns the players, shows an
                                                                                // exclamation over the main character and clears
                                                                                // bBreak.
                                                                                if(this.iCounter == iArt2Show + 66)
                                                                                {
                                                                                    CAS.Camera.SetShake(40);
                                                                                    this.iZhamlaSummonCutsceneProgress = 20;
                                                                                    this.OpenWindow();

                                                                                    foreach (PlayerView Player in Program.game.dixPlayers.Values)
                                                                                    {
                                                                                        Player.xEntity.xRenderComponent.SwitchAnimation(5019, Animation.CancelOptions.IgnoreIfPlaying);
                                                                                    }

                                                                                    Program.game._EffectMaster_AddEffect(new SortedAnimated(Program.game.xGameSessionData.xMainCharacter.xEntity.xTransform.v2Pos + new Vector2(6, -24), 
                                                                                        SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation));

                                                                                    Program.game.xCutsceneMaster.bBreak = false;
                                                                                    return;
                                                                                }
                                                                            } 
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            #region DaggerDidSomething
            else if(this.iState == 100)
            {
                // In state 100, bishop E's ball appears at 10. Marino reacts at 60, 90, 170, 220
                // and 320, the children react at 180 and 184, and a particle stream runs from
                // Marino to the ball between 60 and 320.
                if(this.iCounter == 10)
                {
                    SortedAnimated xBishopEBall = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(309, 146), SortedAnimated.SortedAnimatedEffects._Random_ArbitraryCharge01_Red, RenderMaster.SubRenderLayer.Sorted));
                    xBishopEBall.xRenderComponent.fScale = 0.25f;
                    // "BishopEBKBall" is created here and is read by states 100 to 103 and 113.
                    Program.game.xLevelMaster.dsxNamedEntities["BishopEBKBall"] = xBishopEBall;
                    Program.game.xEntityMaster.lxForcedUpdateList.Add(xBishopEBall);
                    xBishopEBall.xRenderComponent.fVirtualHeight = 10;
                    Program.game._EntityMaster_AddWatcher(new Watchers.ScaleInRenderComponent(xBishopEBall.xRenderComponent, 20, 0, 0, Watchers.ScaleInRenderComponent.DimensionToScale.Both, 0.25f));

                    xBishopEBall.xRenderComponent.Unregister();
                    Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(xBishopEBall.xRenderComponent, false);
                }
                int iBishopEStart = 60;
                int iBishopEThrowPrepped = 90;
                int iBishopEThrowDagger = 170;
                int iMarinoShaking = 220;
                int iMarinoDefend = 320;
                if(this.iCounter == iBishopEStart)
                {
                    this.xMarino.xRenderComponent.SwitchAnimation(5080);
                    this.xElmevo.xRenderComponent.SwitchAnimation(1206);
                }
                else
                {
                    if (this.iCounter == iBishopEThrowPrepped)
                    {
                        this.xMarino.xRenderComponent.SwitchAnimation(5082);

                        SortedAnimated Exclamation = Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xMarino.xTransform.v2Pos + new Vector2(4, -27), SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation));
                        Exclamation.xRenderComponent.Unregister();
                        Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(Exclamation.xRenderComponent, 20, 60, Exclamation));

                        Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(Exclamation.xRenderComponent, false);
                    }
                    else
                    {
                        if(this.iCounter == iBishopEThrowDagger)
                        {
                            this.xMarino.xRenderComponent.SwitchAnimation(5084);
                        }
                        else
                        {
                            if (this.iCounter == iBishopEThrowDagger + 10)
                            {
                                Program.game._EntityMaster_AddWatcher(new Watchers.MoveCameraToPositionV2(new Vector2(340, CAS.Camera.v2ViewPort.Y), 0.25f));
                                this.xChildGirl.xRenderComponent.SwitchAnimation(3);

                                SortedAnimated Bubble = Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xChildGirl.xTransform.v2Pos + new Vector2(4, -20), SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Upset));
                                Bubble.xRenderComponent.Unregister();
                                Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(Bubble.xRenderComponent, false);
                            }
                            else
                            {
                                if (this.iCounter == iBishopEThrowDagger + 14)
                                {
                                    this.xChildBoy.xRenderComponent.SwitchAnimation(3);
                                }
                                else
                                {
                                    if (this.iCounter == iMarinoShaking)
                                    {
                                        this.xMarino.xRenderComponent.SwitchAnimation(5086);
                                    }
                                    else
                                    {
                                        if(this.iCounter == iMarinoDefend)
                                        {
                                            this.xMarino.xRenderComponent.SwitchAnimation(5088);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Marino slides left 0.25 px per frame over frames 170 to 219 (12.5 px), then 0.4
                // px per frame over 220 to 279 (24 px).
                if (this.iCounter >= iBishopEThrowDagger && this.iCounter < iMarinoShaking)
                {
                    this.xMarino.xTransform.v2Pos.X -= 0.25f;
                }
                else
                {
                    if (this.iCounter >= iMarinoShaking && this.iCounter < iMarinoDefend - 40)
                    {
                        this.xMarino.xTransform.v2Pos.X -= 0.4f;
                    }
                }

                // The stream speeds up in three bands of the 260-frame span: frames 60 to 144
                // every 3 frames at speed 2.5, 145 to 230 every 2 frames at speed 4, and 231 to
                // 320 every frame at 5.5. Alpha and scale grow with each band.
                if (this.iCounter >= iBishopEStart && this.iCounter <= iMarinoDefend)
                {
                    int iResTime = 3;
                    float fSpeed = 2.5f;
                    float fAlpha = 0.35f;
                    float fScale = 0.82f;
                    if (this.iCounter >= iBishopEStart + (int)((iMarinoDefend - iBishopEStart) * (0.66f)))
                    {
                        iResTime = 1;
                        fSpeed = 5.5f;
                        fAlpha = 0.42f;
                        fScale = 0.88f;
                    }
                    else
                    {
                        if(this.iCounter >= iBishopEStart + (int)((iMarinoDefend - iBishopEStart) * (0.33f)))
                        {
                            iResTime = 2;
                            fSpeed = 4f;
                            fAlpha = 0.4f;
                            fScale = 0.86f;
                        }
                    }
                    Vector2 v2From = ((SortedAnimated)Program.game.xLevelMaster.dsxNamedEntities["BishopEBKBall"]).xTransform.v2Pos;
                    // Each particle starts 8 px left of and 24 px above Marino's position,
                    // jittered by up to 3 px, and moves along the direction to the ball.
                    Vector2 v2MarPos = this.xMarino.xTransform.v2Pos + new Vector2(-8, -24) + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * 3;

                    Vector2 v2dif = v2From - v2MarPos;
                    Vector2 v2Dir = Utility.Normalize(v2dif);

                    if (this.iCounter % iResTime == 0)
                    {
                        _Effect_MovingAnimated xEff = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2MarPos, SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleSmall, v2Dir * fSpeed, 100));
                        xEff.xRenderComponent.Unregister();
                        xEff.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.7f;
                        Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(xEff.xRenderComponent, false);

                        xEff.xRenderComponent.fVirtualHeight = 1000;
                        xEff.xRenderComponent.fAlpha = fAlpha;
                        xEff.xRenderComponent.fScale = fScale;
                    }
                                        
                }

                

                // Frame 320 hands over to state 101. The camera returns to x = 320, and Marino's
                // bracelet is shown at the stream's start point on the GUI list at animation 1.
                if (this.iCounter == iMarinoDefend)
                {
                    this.iState = 101;
                    this.iCounter = 0;

                    Program.game._EntityMaster_AddWatcher(new Watchers.MoveCameraToPositionV2(new Vector2(320, CAS.Camera.v2ViewPort.Y), 1f));

                    SortedAnimated xBraaz = this.xMarinoBraazlet;
                    xBraaz.xRenderComponent.fAlpha = 1;
                    xBraaz.xTransform.v2Pos = this.xMarino.xTransform.v2Pos + new Vector2(-8, -24);
                    xBraaz.xRenderComponent.Unregister();
                    xBraaz.xRenderComponent.AsAnimated().SwitchAnimation(1);
                    xBraaz.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
                    Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(xBraaz.xRenderComponent, false);
                }
            }
            else if (this.iState == 101)
            {
                // State 101 flies the bracelet toward the ball at 6.5 px per frame, leaving a
                // ghost image every second frame.
                SortedAnimated xBraaz = this.xMarinoBraazlet;
                float fSpeed = 6.5f;

                Vector2 v2From = ((SortedAnimated)Program.game.xLevelMaster.dsxNamedEntities["BishopEBKBall"]).xTransform.v2Pos;
                Vector2 v2To = v2From;
                Vector2 v2Dir = Utility.Normalize(v2To - xBraaz.xTransform.v2Pos);

                // Marino recoils 1 px per frame for frames 1 to 12 and 0.5 px per frame for 13 to
                // 20, 16 px in all.
                if (this.iCounter <= 12)
                {
                    this.xMarino.xTransform.v2Pos.X += 1;
                }
                else
                {
                    if(this.iCounter <= 20)
                    {
                        this.xMarino.xTransform.v2Pos.X += 0.50f;
                    }
                }
                
                // Once the bracelet is at or left of x = 408 (640 - 232), a one-time burst fires.
                // sTag, empty until then, is set to a non-empty value that blocks a second run, so
                // sTag must be empty on entry.
                if(xBraaz.xTransform.v2Pos.X <= 640-232)
                {
                    if (this.sTag == "")
                    {
                        this.sTag = "asd";
                        // The burst also shakes the HQ window (state 3) and the camera. It sprays
                        // 7 small, 5 medium and 3 big tinted orbs around the direction of flight,
                        // each turned by a random -1 to 1 and moving at speed 1 to 4.
                        this.iHQWindowState = 3;
                        this.iHQWindowCounter = 0;
                        CAS.Camera.SetShake(30);
                        int iCounter;
                        for (iCounter = 0; iCounter < 7; iCounter++)
                        {
                            float height = 1 + 3 * (float)CAS.RandomInVisual.NextDouble();
                            Vector2 v2Dir1 = Utility.RotateDirectionVector(v2Dir, -1 + 2 * (float)CAS.RandomInVisual.NextDouble());
                            _Effect_MovingAnimated xEf = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xBraaz.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * 4, SortedAnimated.SortedAnimatedEffects._HitEffect_GenericOrbParticleSmall_White, v2Dir1 * height, 100, 0, 0.94f));
                            xEf.xRenderComponent.Unregister();
                            xEf.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.7f;
                            xEf.xRenderComponent.cColor = new Color(82, 240, 238);
                            Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(xEf.xRenderComponent, false);
                            xEf.xRenderComponent.fAlpha = 0.45f + 0.2f * (float)CAS.RandomInVisual.NextDouble();
                            xEf.xRenderComponent.fScale = 0.7f + 0.2f * (float)CAS.RandomInVisual.NextDouble();
                        }
                        int iCounter1;
                        for (iCounter1 = 0; iCounter1 < 5; iCounter1++)
                        {
                            float height = 1 + 3 * (float)CAS.RandomInVisual.NextDouble();
                            Vector2 v2Dir1 = Utility.RotateDirectionVector(v2Dir, -1 + 2 * (float)CAS.RandomInVisual.NextDouble());
                            _Effect_MovingAnimated xEf = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xBraaz.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * 4, SortedAnimated.SortedAnimatedEffects._HitEffect_GenericOrbParticleMedium_White, v2Dir1 * height, 100, 0, 0.94f));
                            xEf.xRenderComponent.Unregister();
                            xEf.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.7f;
                            xEf.xRenderComponent.cColor = new Color(82, 240, 238);
                            Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(xEf.xRenderComponent, false);
                            xEf.xRenderComponent.fAlpha = 0.45f + 0.2f * (float)CAS.RandomInVisual.NextDouble();
                            xEf.xRenderComponent.fScale = 0.7f + 0.2f * (float)CAS.RandomInVisual.NextDouble();
                        }
                        int iCounter2;
                        for (iCounter2 = 0; iCounter2 < 3; iCounter2++)
                        {
                            float height = 1 + 3 * (float)CAS.RandomInVisual.NextDouble();
                            Vector2 v2Dir1 = Utility.RotateDirectionVector(v2Dir, -1 + 2 * (float)CAS.RandomInVisual.NextDouble());
                            _Effect_MovingAnimated xEf = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xBraaz.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * 4, SortedAnimated.SortedAnimatedEffects._HitEffect_GenericOrbParticleBig_White, v2Dir1 * height, 100, 0, 0.94f));
                            xEf.xRenderComponent.Unregister();
                            xEf.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.7f;
                            xEf.xRenderComponent.cColor = new Color(82, 240, 238);
                            Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(xEf.xRenderComponent, false);
                            xEf.xRenderComponent.fAlpha = 0.45f + 0.2f * (float)CAS.RandomInVisual.NextDouble();
                            xEf.xRenderComponent.fScale = 0.7f + 0.2f * (float)CAS.RandomInVisual.NextDouble();
                        }
                    }
                }

                if (this.iCounter % 2 == 0)
                {
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xBraaz.xTransform.v2Pos, xBraaz.xRenderComponent));
                }

                // When the bracelet is within one step of the ball it snaps onto it, and state 102
                // starts with the counter at -30. Both ball and bracelet move to the GUI list.
                if (Vector2.Distance(v2To, xBraaz.xTransform.v2Pos) > fSpeed)
                {
                    xBraaz.xTransform.v2Pos += v2Dir * fSpeed;
                }
                else
                {
                    xBraaz.xTransform.v2Pos = v2To;

                    this.iState = 102;
                    this.iCounter = -30;

                    SortedAnimated xRemBall = (SortedAnimated)Program.game.xLevelMaster.dsxNamedEntities["BishopEBKBall"];
                    xRemBall.xRenderComponent.Unregister();
                    Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(xRemBall.xRenderComponent, false);
                    xBraaz.xRenderComponent.Unregister();
                    Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(xBraaz.xRenderComponent, false);
                }
            }
            else if (this.iState == 102)
            {
                // State 102 is entered at -30. Elmevo switches at 30. At 50 the screen fades, the
                // HQ window starts closing (state -1), luminosity state 3 begins and progress
                // becomes 25. From 38 the ball and bracelet glide to (285, 130), and frame 150
                // leads to state 103.
                Vector2 v2To = new Vector2(640 / 2 - 35, 218 - 88);
                if(this.iCounter == 30)
                {
                    this.xElmevo.xRenderComponent.SwitchAnimation(1208);
                }
                else
                {
                    if(this.iCounter == 50)
                    {
                        Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(this.rcWhiteScreen, 30, this.rcWhiteScreen.fAlpha, 0));
                        this.iHQWindowState = -1;
                        this.iHQWindowCounter = 0;
                        this.iElmevoLuminosityState = 3;
                        this.iElmevoLuminosityCounter = 0;
                        this.iZhamlaSummonCutsceneProgress = 25;
                    }
                }
                if(this.iCounter >= 38)
                {
                    SortedAnimated xBraaz = (SortedAnimated)Program.game.xLevelMaster.dsxNamedEntities["BishopEBKBall"];
                    Vector2 v2MPos = xBraaz.xTransform.v2Pos;

                    float fDist = Vector2.Distance(v2MPos, v2To);
                    // Each step is max(0.25, 2.5% of the distance): fast while far, then a steady
                    // 0.25 px near the end, snapping when the remaining gap is at most one step.
                    // The bracelet copies the ball's position.
                    float fMoveBack = System.Math.Max(0.25f, fDist * 0.025f);
                    if (fDist > fMoveBack)
                    {
                        v2MPos += Utility.Normalize(v2To - v2MPos) * fMoveBack;
                    }
                    else
                    {
                        v2MPos = v2To;
                    }
                    xBraaz.xTransform.v2Pos = v2MPos;
                    xMarinoBraazlet.xTransform.v2Pos = v2MPos;
                }
                if(this.iCounter == 150)
                {
                    this.iState = 103;
                    this.iCounter = 0;

                    this.xElmevo.xRenderComponent.SwitchAnimation(1209);
                }
            }
            else if (this.iState == 103)
            {
                // State 103 glides both to (321, 156) from frame 8 with the same rule. Frame 100
                // moves to state 104 and clears bBreak.
                Vector2 v2From = new Vector2(640 / 2 + 1, 218 - 62);
                if (this.iCounter >= 8)
                {
                    SortedAnimated xBraaz = (SortedAnimated)Program.game.xLevelMaster.dsxNamedEntities["BishopEBKBall"];
                    Vector2 v2MPos = xBraaz.xTransform.v2Pos;

                    float fDist = Vector2.Distance(v2MPos, v2From);
                    float fMoveDist = System.Math.Max(0.25f, fDist * 0.025f);
                    if (fDist > fMoveDist)
                    {
                        v2MPos += Utility.Normalize(v2From - v2MPos) * fMoveDist;
                    }
                    else
                    {
                        v2MPos = v2From;
                    }
                    xBraaz.xTransform.v2Pos = v2MPos;
                    xMarinoBraazlet.xTransform.v2Pos = v2MPos;
                }
                if (this.iCounter == 100)
                {
                    this.iState = 104;
                    this.iCounter = 0;
                    Program.game.xCutsceneMaster.bBreak = false;
                }
            }
            else if (this.iState == 104)
            {
                // From frame 60, state 104 sends a 50-frame glitter particle to (320, 218) every
                // frame. The source rotates by iCounter modulo 5 through Marino's bracelet and
                // Dad's other four flying artifacts, the same rotation as state -3 with the
                // bracelet source swapped.
                int iStartShowingCracks = 60;
                int iCounter;
                if (this.iCounter == iStartShowingCracks)
                {
                    CAS.SoundSystem.PlayInterfaceCue("BishopsBeamingAtCoffin");
                    foreach (PlayerView Player in Program.game.dixPlayers.Values)
                    {
                        Player.xEntity.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    this.xDad.xRenderComponent.SwitchAnimation(1100);
                }
                if (this.iCounter >= iStartShowingCracks)
                {
                    iCounter = this.iCounter % 5;
                    Vector2 v2Pap = new Vector2(320, 218);
                    Vector2 v2From;
                    if (iCounter == 0)
                    {
                        v2From = this.xMarinoBraazlet.xTransform.v2Pos;
                    }
                    else
                    {
                        if (iCounter == 1)
                        {
                            v2From = ((Behaviours.DadBossAI)this.xDad.xBehaviour).xAmaletFlyW.RenderedPosition;
                        }
                        else
                        {
                            if (iCounter == 2)
                            {
                                v2From = ((Behaviours.DadBossAI)this.xDad.xBehaviour).xGaantletFlyW.RenderedPosition;
                            }
                            else
                            {
                                if (iCounter == 3)
                                {
                                    v2From = ((Behaviours.DadBossAI)this.xDad.xBehaviour).xCrownFlyW.RenderedPosition;
                                }
                                else
                                {
                                    v2From = ((Behaviours.DadBossAI)this.xDad.xBehaviour).xBrandFlyW.RenderedPosition;
                                }
                            }
                        }
                    }

                    float ticks = 50;
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2From, SortedAnimated.SortedAnimatedEffects.Glitter_Small_Naniva, Utility.Normalize(v2Pap - v2From) * (Vector2.Distance(v2From, v2Pap) / ticks), (int)ticks, 2)).xRenderComponent.fVirtualHeight = -20;
                    
                    // Frame 70 adds the summon charge at the sarcophagus: animation 0 loops 3
                    // cells, and animation 1 plays 8 cells once with a sound at its start. State
                    // 113 switches it to 1, and the bob code copies the sarcophagus offset onto
                    // it.
                    if(this.iCounter == iStartShowingCracks + 10)
                    {
                        Dictionary<ushort, Animation> dict = new Dictionary<ushort, Animation>();
                        dict[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/FinalBattle/Resurrection/SarkofagOrb"), new Vector2(24, 73), 4, 3, 49, 73, 0, 0, 12, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying);
                        dict[1] = new Animation(1, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/FinalBattle/Resurrection/SarkofagOrb"), new Vector2(24, 73), 4, 8, 49, 73, 0, 0, 12, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlaySingleSound, 4)));
                        this.xSarkofagSummonCharge = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xSarkofag.xTransform.v2Pos, 0, dict));
                        this.xSarkofagSummonCharge.xRenderComponent.fAlpha = 0.5f;
                        this.xSarkofagSummonCharge.xRenderComponent.fVirtualHeight = -1;

                        Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xSarkofagSummonCharge.xRenderComponent, 12, 0.5f, 0, 0));
                    }
                }
                else
                {
                    if(this.iCounter == 120)
                    {
                        return;
                    }
                }
            }
            else if(this.iState == 110)
            {
                // State 110 tints Dad to black at 16 and back to white at 52. Frame 60 switches
                // his animation, ends the freeze and clears bBreak.
                if(this.iCounter == 16)
                {
                    Program.game._EntityMaster_AddWatcher(new Watchers.LerpToColor(this.xDad.xRenderComponent, Color.Black, 12, -1, false));
                }
                if (this.iCounter == 52)
                {
                    Program.game._EntityMaster_AddWatcher(new Watchers.LerpToColor(this.xDad.xRenderComponent, Color.White, 8, -1, false));
                }
                if (this.iCounter == 60)
                {
                    this.xDad.xRenderComponent.SwitchAnimation(1052);
                    FinishTimeFreeze();
                    Program.game.xCutsceneMaster.bBreak = false;
                }
            }
            else if(this.iState == 111)
            {
                // State 111 stops the bishop ambience at frame 1. It then gathers the artifacts
                // into a column above (320, 157): entry i heads for 26 × (4 - i) px above that
                // point, so entry 0 goes highest, 104 px up, and entry 4 sits on the point.
                if (this.iCounter == 1)
                {
                    if (cueBishopAmbienceLoop != null)
                    {
                        cueBishopAmbienceLoop.Stop();
                        cueBishopAmbienceLoop = null;
                    }

                    this.xElmevo.xRenderComponent.SwitchAnimation(1215);
                }

                int iArtFlyBack = 26;
                Vector2 v2DadPos = new Vector2(640 / 2, 218 - 61);
                for (int iIndex = 0; iIndex < this.lxArtifactsAsList.Count; iIndex++)
                {
                    int iWay = 4 - iIndex;
                    Vector2 v2From = v2DadPos + new Vector2(0, -iArtFlyBack * iWay);

                    float fDist = Vector2.Distance(this.lxArtifactsAsList[iIndex].xTransform.v2Pos, v2From);
                    // Each step is max(0.5, 5% of the distance), snapping when within one step.
                    float fMoveDist = System.Math.Max(0.5f, fDist * 0.05f);
                    if (fDist > fMoveDist)
                    {
                        this.lxArtifactsAsList[iIndex].xTransform.v2Pos += Utility.Normalize(v2From - this.lxArtifactsAsList[iIndex].xTransform.v2Pos) * fMoveDist;
                    }
                    else
                    {
                        this.lxArtifactsAsList[iIndex].xTransform.v2Pos = v2From;
                    }
                }
                
                // Bishops B and C switch at 70 and A and D at 90. Frame 100 moves to state 112 and
                // puts entry 0 on the GUI list at animation 71.
                if(this.iCounter == 70)
                {
                    this.xBishopB.xRenderComponent.SwitchAnimation(110);
                    this.xBishopC.xRenderComponent.SwitchAnimation(100);
                }
                if (this.iCounter == 90)
                {
                    this.xBishopA.xRenderComponent.SwitchAnimation(110);
                    this.xBishopD.xRenderComponent.SwitchAnimation(100);
                }
                if (this.iCounter == 100)
                {
                    this.iState = 112;
                    this.iCounter = 0;

                    this.lxArtifactsAsList[0].xRenderComponent.Unregister();
                    Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(this.lxArtifactsAsList[0].xRenderComponent, false);
                    this.lxArtifactsAsList[0].xRenderComponent.AsAnimated().SwitchAnimation(71);
                }
            }
            else if (this.iState == 112)
            {
                int iStartFalling = 30;
                int iArtSlamming = iStartFalling + 20;
                int iArtTimeOffset = 6;
                // In state 112, iSwordSlams = 30 + 50 + 6 × count + 10, which is 120 with five
                // artifacts. Frame 1 plays the slam cue.
                int iSwordSlams = iStartFalling + iArtSlamming + iArtTimeOffset * this.lxArtifactsAsList.Count + 10;

                
                if (this.iCounter == 1)
                {
                    CAS.SoundSystem.PlayInterfaceCue("ArtifactsSlamIntoCoffin");
                }
                // Before frame 30, entry 0 lifts 0.5 px per frame: through its render offset on
                // frames 1 to 8 (4 px), then through its transform on 9 to 29 (10.5 px). It also
                // drifts 0.25 px left on frames 12 to 19 (2 px).
                if (this.iCounter < iStartFalling)
                {
                    if (this.iCounter < 9)
                    {
                        this.lxArtifactsAsList[0].xRenderComponent.v2OffsetRenderPos.Y -= 0.5f;
                    }
                    else
                    {
                        this.lxArtifactsAsList[0].xRenderComponent.xTransform.v2Pos.Y -= 0.5f;
                    }
                    if(this.iCounter >= 12 && this.iCounter <= 19)
                    {
                        this.lxArtifactsAsList[0].xRenderComponent.v2OffsetRenderPos.X -= 0.25f;
                    }
                }
                int iCounter;
                for (iCounter = 0; iCounter < this.lxArtifactsAsList.Count; iCounter++)
                {
                    // Entry i rises 1 px per frame over frames 30 + 6i to 80 + 6i inclusive, 51
                    // px, so each entry starts 6 frames after the one before.
                    if(this.iCounter >= iStartFalling + iArtTimeOffset*iCounter && this.iCounter <= iStartFalling + iArtSlamming + iArtTimeOffset*iCounter)
                    {
                        this.lxArtifactsAsList[iCounter].xTransform.v2Pos.Y -= 1;
                    }
                }
                
                

                // Elmevo switches 12 frames before the slam. At the slam, state 113 starts and the
                // viewport centres on (320, 240).
                if (this.iCounter == iSwordSlams - 12)
                {
                    this.xElmevo.xRenderComponent.SwitchAnimation(1202);
                }
                if(this.iCounter == iSwordSlams)
                {
                    this.iState = 113;
                    this.iCounter = 0;
                    CAS.Camera.OverrideViewPort(new Vector2(320, 240));
                }
            }
            else if(this.iState == 113)
            {
                // State 113 drops every artifact 12 px per frame, and each one handles its own
                // arrival at Y ≥ 200.
                float fHeight = 12;
                for (int iIndex = 0; iIndex < this.lxArtifactsAsList.Count; iIndex++)
                {
                    this.lxArtifactsAsList[iIndex].xTransform.v2Pos.Y += fHeight;
                    if (this.lxArtifactsAsList[iIndex].xTransform.v2Pos.Y >= 200)
                    {
                        // Entry 0 settles at Y 198 on arrival. It shakes the camera, zooms on
                        // (320, 200) in screen space, trims its current animation cell to 21 px
                        // high and refreshes the frame rectangle, starts the charge's second
                        // animation and sets state 114. It stays in the list, which state 114
                        // relies on.
                        if (iIndex == 0)
                        {                            

                            SortedAnimated xBall = (SortedAnimated)Program.game.xLevelMaster.dsxNamedEntities["BishopDBKBall"];
                            xBall.bToBeDestroyed = true;

                            this.lxArtifactsAsList[0].xTransform.v2Pos.Y = 200 - 2;
                            this.lxArtifactsAsList[0].xRenderComponent.v2OffsetRenderPos.X = 0;
                            this.lxArtifactsAsList[0].xTransform.v2Pos.X -= 1;
                            CAS.Camera.SetShake(45);
                            Program.game.xRenderMaster.xCoolZoomControls.Enter(new Vector2(320,200)-CAS.Camera.v2TopLeft, 30, 5, 50, 2, 0.3f, 0.1f, 0);
                            this.lxArtifactsAsList[0].xRenderComponent.AsAnimated().GetCurrentAnimation().iCellRenderHeight = 21;
                            this.lxArtifactsAsList[0].xRenderComponent.AsAnimated().GetCurrentAnimation().UpdateRecCurrentFrame();
                            this.xSarkofagSummonCharge.xRenderComponent.AsAnimated().SwitchAnimation(1);
                            this.iState = 114;
                            this.iCounter = 0;
                        }

                        // Every other entry, on arrival, shakes the camera, hides itself, sprays
                        // 12 winter particles upward from (320, 200), marks its bishop's ball
                        // destroyed and is removed from the list.
                        if (iIndex != 0)
                        {
                            CAS.Camera.SetShake(30);
                            this.lxArtifactsAsList[iIndex].xRenderComponent.fAlpha = 0;
                            Vector2 ArtPos = new Vector2(640 / 2, 200);
                            int iCounter;
                            for (iCounter = 0; iCounter < 12; iCounter++)
                            {
                                Vector2 v2Dir = Utility.RotateDirectionVector(new Vector2(0, -1), -1 + 2 * (float)CAS.RandomInVisual.NextDouble());
                                Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(ArtPos, SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall, v2Dir * (1 + 2.5f * (float)CAS.RandomInVisual.NextDouble()), 60, 0, 0.96f, RenderMaster.SubRenderLayer.AboveSorted));
                            }

                            // Index maps to ball letter as 1 to C, 2 to B, 3 to E, and higher to
                            // A. Entry 0's ball, D, is handled above. The matching named balls
                            // must exist.
                            string sName1 = "";
                            if (iIndex == 0)
                            {
                                sName1 = "D";
                            }
                            else
                            {
                                if (iIndex == 1)
                                {
                                    sName1 = "C";
                                }
                                else
                                {
                                    if (iIndex == 2)
                                    {
                                        sName1 = "B";
                                    }
                                    else
                                    {
                                        if (iIndex == 3)
                                        {
                                            sName1 = "E";
                                        }
                                        else
                                        {
                                            sName1 = "A";
                                        }
                                    }
                                }
                            }

                            SortedAnimated xBall = (SortedAnimated)Program.game.xLevelMaster.dsxNamedEntities["Bishop" + sName1 + "BKBall"];
                            xBall.bToBeDestroyed = true;

                            // RemoveAt(iIndex--) steps back so the loop does not skip the entry
                            // that moves into this slot.
                            this.lxArtifactsAsList.RemoveAt(iIndex--);
                        }
                    }
                }
            }
            else if(this.iState == 114)
            {
                // State 114 timeline: sky change at 80, bishops switch at 100 and 112, bishop E
                // appears at 116 and grabs at 153. Bishops A to D vanish from 200 to 212, E and
                // Dad vanish at 218, and the sarcophagus shakes from 260 to 311. Then come the cue
                // at 261, white fade at 328, portal at 332, shadow fade at 352, rocks at 370,
                // fly-away at 372, windows at 431 and state 115 at 432.
                int iBackToSleep = 120;
                int iPrepareFlight = 140+iBackToSleep;
                int iSkyChanger = 80;
                int iCracksSoundCounter = 72 + iPrepareFlight;
                int iFlyAwayTime = 40 + iCracksSoundCounter;

                if (this.iCounter == iSkyChanger)
                {
                    PoofElmevo();
                    CAS.SoundSystem.PlayInterfaceCue("Bishop_Disappear");
                    ChangeSkyType(0, 30);
                }
                bool bDissapearPlease = true;
                // Frame 116 puts bishop E at Dad's position, 18 px left and 1 px up, and moves Dad
                // to (-100, 0), the off-screen spot this state uses for removed actors.
                if (this.iCounter == 116)
                {
                    Vector2 v2DadAboveAt = this.xDad.xTransform.v2Pos + new Vector2(-18, -1);
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(v2DadAboveAt, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Bishop_AppearSmokeA, RenderMaster.SubRenderLayer.AboveSorted));
                    this.xBishopE.xTransform.v2Pos = v2DadAboveAt;
                    this.xBishopE.xRenderComponent.SwitchAnimation(150, Animation.CancelOptions.IgnoreIfPlaying);
                    this.xDad.xTransform.v2Pos = new Vector2(-100, 0);
                }else
                {
                    if(this.iCounter == 150)
                    {
                        this.xBishopE.xRenderComponent.SwitchAnimation(151, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                }

                if (this.iCounter == 100)
                {
                    this.xBishopB.xRenderComponent.SwitchAnimation(111);
                    this.xBishopC.xRenderComponent.SwitchAnimation(101);
                }
                if (this.iCounter == 112 )
                {
                    this.xBishopA.xRenderComponent.SwitchAnimation(111);
                    this.xBishopD.xRenderComponent.SwitchAnimation(101);
                }

                if(this.iCounter == iCracksSoundCounter - 71)
                {
                    SoundSystem.CueWrapper xCue = CAS.SoundSystem.PlayTrackableInterfaceCue("ZhamlaResurrection");
                    if (xCue != null)
                    {
                        Program.game.xCutsceneMaster.lxCuesToStopAtSkip.Add(xCue);
                    }
                }
                else
                {
                    // Bishops A, B, C and D vanish four frames apart, at 200, 204, 208 and 212.
                    // Each gets a pixel explosion, smoke and a disappear cue, and is moved to
                    // (-100, 0).
                    if(this.iCounter == (80 + iBackToSleep))
                    {
                        Program.game._EntityMaster_AddWatcher(new Watchers.FadeAwayInPixelExplosion(this.xBishopA.xRenderComponent, 0, 1*2, 0.95f, 5, 15, false));
                        if (bDissapearPlease)
                        {
                            Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xBishopA.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Bishop_AppearSmokeA, RenderMaster.SubRenderLayer.AboveSorted));
                        }
                        CAS.SoundSystem.PlayCue("Bishop_Disappear", this.xBishopA.xTransform.v2Pos);

                        this.xBishopA.xTransform.v2Pos = new Vector2(-100, 0);
                    }
                    else
                    {
                        if (this.iCounter == (84 + iBackToSleep))
                        {
                            Program.game._EntityMaster_AddWatcher(new Watchers.FadeAwayInPixelExplosion(this.xBishopB.xRenderComponent, 0, 1 * 2, 0.95f, 5, 15, false));
                            if (bDissapearPlease)
                            {
                                Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xBishopB.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Bishop_AppearSmokeA, RenderMaster.SubRenderLayer.AboveSorted));
                            }
                            this.xBishopB.xTransform.v2Pos = new Vector2(-100, 0);
                            CAS.SoundSystem.PlayCue("Bishop_Disappear", this.xBishopB.xTransform.v2Pos);
                        }
                        else
                        {
                            if (this.iCounter == (88 + iBackToSleep))
                            {
                                Program.game._EntityMaster_AddWatcher(new Watchers.FadeAwayInPixelExplosion(this.xBishopC.xRenderComponent, 0, 1 * 2, 0.95f, 5, 15, false));
                                if (bDissapearPlease)
                                {
                                    Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xBishopC.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Bishop_AppearSmokeA, RenderMaster.SubRenderLayer.AboveSorted));
                                }
                                this.xBishopC.xTransform.v2Pos = new Vector2(-100, 0);
                                CAS.SoundSystem.PlayCue("Bishop_Disappear", this.xBishopC.xTransform.v2Pos);
                            }
                            else
                            {
                                if (this.iCounter == (92 + iBackToSleep))
                                {
                                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeAwayInPixelExplosion(this.xBishopD.xRenderComponent, 0, 1 * 2, 0.95f, 5, 15, false));
                                    if (bDissapearPlease)
                                    {
                                        Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xBishopD.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Bishop_AppearSmokeA, RenderMaster.SubRenderLayer.AboveSorted));
                                    }
                                    this.xBishopD.xTransform.v2Pos = new Vector2(-100, 0);
                                    CAS.SoundSystem.PlayCue("Bishop_Disappear", this.xBishopD.xTransform.v2Pos);
                                }
                            }
                        }
                    }
                }

                // Frame 153 plays the grab. Frame 218 turns the main character and removes bishop
                // E and Dad with smoke and pixel explosions, moving both to (-150, 0).
                if(this.iCounter == (98+iBackToSleep - 65))
                {
                    CAS.SoundSystem.PlayInterfaceCue("BishopGrabsDad");
                    this.xBishopE.xRenderComponent.SwitchAnimation(152, Animation.CancelOptions.IgnoreIfPlaying);
                }
                else
                {
                    if (this.iCounter == (98 + iBackToSleep))
                    {
                        Program.game.xGameSessionData.xMainCharacter.xEntity.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);

                        if (bDissapearPlease)
                        {
                            Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xBishopE.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Bishop_AppearSmokeA, RenderMaster.SubRenderLayer.AboveSorted));
                            Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xDad.xTransform.v2Pos + new Vector2(-36, 0), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Bishop_AppearSmokeA, RenderMaster.SubRenderLayer.AboveSorted));
                        }

                        Program.game._EntityMaster_AddWatcher(new Watchers.FadeAwayInPixelExplosion(this.xBishopE.xRenderComponent, 0, 1 * 2, 0.95f, 5, 15, false));
                        Program.game._EntityMaster_AddWatcher(new Watchers.FadeAwayInPixelExplosion(this.xDad.xRenderComponent, 0, 1 * 2, 0.95f, 5, 15, false));
                        this.xDad.xTransform.v2Pos = new Vector2(-150, 0);
                        this.xBishopE.xTransform.v2Pos = new Vector2(-150, 0);
                        CAS.SoundSystem.PlayCue("Bishop_Disappear", this.xBishopE.xTransform.v2Pos);
                    }
                    else
                    {
                        // Frames 260 to 311 shake the sarcophagus and entry 0 of the artifact list
                        // together by 1 px.
                        if (this.iCounter >= iPrepareFlight && this.iCounter < iCracksSoundCounter - 20)
                        {
                            this.xSarkofag.xRenderComponent.v2OffsetRenderPos.X = ((this.iCounter % 8) < 4 ? 1 : -1);
                            this.lxArtifactsAsList[0].xRenderComponent.v2OffsetRenderPos.X = ((this.iCounter % 8) < 4 ? 1 : -1);
                        }
                        else
                        {
                            if(this.iCounter == iCracksSoundCounter - 4)
                            {
                                Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(this.xSarkofag.xRenderComponent, 4, 0));
                            }
                            else
                            {
                                if(this.iCounter == iCracksSoundCounter)
                                {
                                    SortedAnimated portal = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(640 / 2, 220), new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/SarkofagEffect"), new Vector2(32 * 2, 86 / 2), 4, 9, 129, 87, 0, 0, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault)));
                                    portal.xRenderComponent.fVirtualHeight = 100;
                                }
                                else
                                {
                                    if(this.iCounter == iFlyAwayTime - 20)
                                    {
                                        this.xSarkofag.xRenderComponent.AsAnimated().SwitchAnimation(1);
                                        Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(this.rcSarkoShadow, 40, 1f, 0f));
                                    }
                                    else
                                    {
                                        // Frame 372 records progress 30 and drops the HQ window
                                        // component below sorted. It starts cracks A, shakes the
                                        // camera, zooms to (320, 210) with 2f, and sends a
                                        // shockwave at (322, 230). The fake Zhamla appears at the
                                        // sarcophagus, and Dad's behaviour drops all artifacts.
                                        if(this.iCounter == iFlyAwayTime)
                                        {
                                            this.iZhamlaSummonCutsceneProgress = 30;
                                            this.delRCHQWindow.Unregister();
                                            Program.game.xRenderMaster.RegisterBelowSorted(this.delRCHQWindow);
                                            this.iZhamlaCracksA = 1;
                                            Program.game.xGameSessionData.xMainCharacter.xEntity.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
                                            CAS.Camera.SetShake(50);
                                            Program.game._EntityMaster_AddWatcher(new Watchers.CreateVisualShockwave(new Vector2(640/2+2, 230), 20));
                                            CAS.Camera.OverrideViewPort(new Vector2(320,210), 2f);
                                            this.xFakeZhamla.xRenderComponent.fVirtualHeight = 40;
                                            this.xFakeZhamla.xTransform.v2Pos = this.xSarkofag.xTransform.v2Pos;
                                            this.xFakeZhamla.xRenderComponent.AsAnimated().SwitchAnimation(10);
                                            ((Behaviours.DadBossAI)this.xDad.xBehaviour).RemoveAllArtifacts();
                                        }
                                    }
                                }
                            }
                        }
                    }


                    // From 372 on, the fake Zhamla climbs 16 px per frame, leaving a tinted ghost
                    // image every 4 frames.
                    if(this.iCounter >= iFlyAwayTime)
                    {
                        if (this.iCounter % 4 == 0)
                        {
                            Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(this.xFakeZhamla.xRenderComponent.xTransform.v2Pos, this.xFakeZhamla.xRenderComponent, new Color(59,35,57), 0.03f, 0.45f));
                        }
                        this.xFakeZhamla.xTransform.v2Pos.Y -= 16;
                    }

                    // Rockfall starts two frames before the fly-away, and the window blow-out 59
                    // frames after it. The counter blocks at the top run them from the next frame.
                    if(this.iCounter == iFlyAwayTime - 2)
                    {
                        this.iRocksFallCounter = 1;
                    }

                    if(this.iCounter == iFlyAwayTime+59)
                    {
                        this.iWindowBlowOutCounter = 1;
                    }
                    // Frame 432 moves to state 115, re-centres the viewport and places a beam at
                    // (323, 292) on the GUI list.
                    if(this.iCounter == iFlyAwayTime + 60)
                    {
                        this.iState = 115;
                        this.iCounter = 0;
                        CAS.Camera.OverrideViewPort(new Vector2(320, 250), 2f);
                        SortedAnimated magic = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2((640 / 2) + 3, 292), new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/ElmevoAppear/Beam"), new Vector2(17, 360), 4, 5, 35, 330, 0, 0, 8, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, false, false)));
                        magic.xRenderComponent.Unregister();
                        Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(magic.xRenderComponent, false);
                    }
                }
            }
            else if(this.iState == 115)
            {
                // At frame 8 of state 115: progress 31, cracks B start, and the banner switches
                // animation and moves above sorted. The fake Zhamla drops to the beam spot at
                // animation 20, and every candle blows out away from the centre line x = 320 (-1
                // left of it, +1 otherwise).
                if (this.iCounter == 8)
                {
                    this.iZhamlaSummonCutsceneProgress = 31;
                    this.iZhamlaCracksB = 1;
                    this.xBanderoll.xRenderComponent.AsAnimated().SwitchAnimation(1);
                    this.xBanderoll.xRenderComponent.Unregister();
                    Program.game.xRenderMaster.RegisterAboveSorted(this.xBanderoll.xRenderComponent);
                    this.xFakeZhamla.xTransform.v2Pos = new Vector2(640/2+3, 292);
                    this.xFakeZhamla.xRenderComponent.AsAnimated().SwitchAnimation(20);
                    CAS.Camera.SetShake(45);
                    CAS.Camera.SetShake(100);
                    int iCounter1;
                    for (iCounter1 = 0; iCounter1 < this.lxCandles.Count; iCounter1++)
                    {
                        this.lxCandles[iCounter1].BlowOut(this.lxCandles[iCounter1].xHolder.xTransform.v2Pos.X < 640 / 2 ? -1 : 1);
                    }
                    // Candle 1 also falls, so lxCandles needs at least two entries.
                    this.lxCandles[1].Fall();
                    return;
                }
                else
                {
                    // Frame 120 clears bBreak. The state has no exit of its own.
                    if(this.iCounter == 120)
                    {
                        Program.game.xCutsceneMaster.bBreak = false;
                    }
                    else
                    {
                        if(this.iCounter == 200)
                        {
                            return;
                        }
                    }
                }
                
            }
            else if(this.iState == 120)
            {
                // State 120 starts the wall destruction on its first frame and moves straight to
                // state 121.
                if(this.iCounter == 1)
                {
                    this.iState = 121;
                    this.iCounter = 0;
                    this.DestroyBackWall();
                    this.iZhamlaSummonCutsceneProgress = 32;
                }
            }
            else if (this.iState == 121)
            {
                // State 121 timeline: the overlay goes from white to black over frames 1 to 6, the
                // slash sweeps right from 6, the wall breaks at 40, the overlay fades out from 40
                // to 100, and frame 100 ends the sequence in state 122.
                int iFadeAwayDelay = 6;
                int iStartFlyThrow = 6;

                float fPow = 200+50;
                int iCrackStart = 40;
                int iCrackEnd = 60;
                if(this.iCounter <= iFadeAwayDelay)
                {
                    // The colour lerp uses iCounter / 6: one sixth of the way at frame 1, full
                    // black at 6.
                    this.rcRecZhamlaTransitionOverlay.cColor = Color.Lerp(Color.White, Color.Black, iCounter / ((float)iFadeAwayDelay));
                }

                if (this.iCounter >= iStartFlyThrow)
                {
                    // The slash moves 250 px per frame, so it crosses 640 px in three frames.
                    this.rcZhamlaDestructionSlash.xTransform.v2Pos.X += fPow;
                }

                // Frame 40 destroys the banner and drops six wall pieces, loaded by letter for the
                // numbers 1 to 6, at the listed positions shifted by Utility.PointToVector2 of
                // each texture.
                if (this.iCounter == iCrackStart)
                {
                    this.xBanderoll.bToBeDestroyed = true;

                    

                    List<Vector2> lTaskIDsPositions = new List<Vector2>();
                    lTaskIDsPositions.Add(new Vector2(103, 97));
                    lTaskIDsPositions.Add(new Vector2(164, 97));
                    lTaskIDsPositions.Add(new Vector2(249, 97));
                    lTaskIDsPositions.Add(new Vector2(321, 97));
                    lTaskIDsPositions.Add(new Vector2(351, 97));
                    lTaskIDsPositions.Add(new Vector2(448, 97));
                    int iPiece;
                    for (iPiece = 0; iPiece < lTaskIDsPositions.Count; iPiece++)
                    {
                        string sLetter = Utility.NumberToLetter(iPiece + 1);
                        Texture2D xPiece = CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/BackWallParts/" + sLetter);
                        Vector2 v2PiecePos = lTaskIDsPositions[iPiece] + Utility.PointToVector2(xPiece);

                        _Effect_MovingAnimated xFly = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(v2PiecePos, new Animation(0, 0, xPiece, Utility.PointToVector2(xPiece)), new Vector2(0.0f, 0.25f), 2 * 90, 0));
                        xFly.xRenderComponent.Unregister();
                        // Each piece drifts down at 0.25 px per frame with iSlowFallVersion 5 and
                        // spins at a random rate of magnitude under 0.005, either way. It is
                        // registered below sorted with 1 as the second argument.
                        xFly.iSlowFallVersion = 10 / 2;
                        
                        xFly.fRotationMod = (CAS.RandomInVisual.Next(2) == 0? 0.1f: -0.1f) * (float)CAS.RandomInVisual.NextDouble() * 0.05f;
                        Program.game.xRenderMaster.RegisterBelowSorted(xFly.xRenderComponent, 1);
                    }                    
                    // Sky type 2 is set with 0 as its second argument.
                    this.ChangeSkyType(2, 0);
                }

                // From frame 40 the camera shakes at 34 every frame, and the overlay's alpha falls
                // from 1 to 0 over 60 frames: 0.5 at 70, 0 at 100.
                if (this.iCounter >= iCrackStart)
                {
                    CAS.Camera.SetShake(17 * 2);
                    this.rcRecZhamlaTransitionOverlay.fAlpha = 1 - ((this.iCounter - iCrackStart) / (float)iCrackEnd);
                }
                // Frame 100 removes the overlay and the slash, moves to state 122, clears bBreak,
                // returns every player to sorted drawing and records progress 33.
                if(this.iCounter == iCrackStart + iCrackEnd)
                {
                    this.rcRecZhamlaTransitionOverlay.Unregister();
                    this.rcZhamlaDestructionSlash.Unregister();
                    
                    this.iState = 122;
                    this.iCounter = 0;
                    Program.game.xCutsceneMaster.bBreak = false;
                    foreach (PlayerView Player in Program.game.dixPlayers.Values)
                    {
                        Player.xEntity.xRenderComponent.Unregister();
                        Program.game.xRenderMaster.RegisterSortedRenderComponent(Player.xEntity.xRenderComponent);
                    }
                    this.iZhamlaSummonCutsceneProgress = 33;
                }
            }
            #endregion
        }
        #endregion
    }
}
