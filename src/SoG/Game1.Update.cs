/*
 * Runs once per XNA frame and drives the whole program. It reads the mouse, keyboard and gamepad,
 * switches both input helpers between keyboard and gamepad, and can throttle itself against a
 * stopwatch. It then either advances the startup splash and preload state machines in xInitLoad or
 * runs the per-state game logic. The preload stage and the splash stage advance side by side: even
 * preload values start the next startup step through _InitiateStartupThread, and the splash waits
 * on those values. Once preload reaches 100, each call dispatches on xStateMaster.enGameState,
 * possibly several times, and any exception there is stored and passed to Crash.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// In stopwatch mode this method calls itself to catch up on lost frames, with
        /// iNestedUpdates limiting how deep that goes, so everything below can run more than once
        /// per XNA tick.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            #region Setup
            // All three devices are read once at the top. The pad is the one at
            // xInput_Game.enPlayerIndex, and the same snapshot feeds both control-mode detection
            // and the splash skip check further down.
            MouseState mouse = Mouse.GetState();
            KeyboardState ks = Keyboard.GetState();
            GamePadState pad = GamePad.GetState(xInput_Game.enPlayerIndex);

            // This is the real frame time. In stopwatch mode it is overwritten below with a fixed
            // 1/60 second, so logic there always steps by the same amount.
            StateMaster.fDeltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            StateMaster.iGlobalUpdateTicks++;
            // The cooldown drops by one per call and stops at zero, so it never goes negative.
            if (iCrashReportCooldown > 0)
                iCrashReportCooldown--;
            // The list is emptied at the start of every call, nested catch-up calls included.
            lsDebugMafosoMaster.Clear();

            // Both flags are cleared every frame, so they read true only on the frame in which the
            // control mode actually switched.
            xInput_Game.bControlModeChangedThisFrame = xInput_Menu.bControlModeChangedThisFrame = false;
            // Automatic switching happens only when iDedicatedInputDevice is -1. Any other value
            // keeps whatever control mode the helpers already have.
            if (xOptions.iDedicatedInputDevice == -1)
            {
                // Gamepad override auto-detect configuration settings
                bool bCurrentGamepad = false ||
                    pad.ThumbSticks.Left.Length() > 0.7f ||
                    pad.IsButtonDown(Buttons.DPadUp) ||
                    pad.IsButtonDown(Buttons.DPadRight) ||
                    pad.IsButtonDown(Buttons.DPadLeft) ||
                    pad.IsButtonDown(Buttons.DPadDown) ||
                    xInput_Game.AnyGameFnassDown() ||
                    xInput_Menu.AnyGameFnassDown();
                // When not yet in gamepad mode, activity on the current pad switches to gamepad.
                // Otherwise, pressing Start on any connected pad does. A stick counts only when
                // pushed past 0.7 of its range, so a fully pushed stick (length 1.0) switches but
                // a resting drift of 0.2 does not.
                if (xInput_Game.enControlMode != LocalInputHelper.ControlMode.Gamepad360)
                {
                    if (bCurrentGamepad)
                    {
                        xInput_Game.enControlMode = LocalInputHelper.ControlMode.Gamepad360;
                        xInput_Menu.enControlMode = LocalInputHelper.ControlMode.Gamepad360;
                        xInput_Game.bControlModeChangedThisFrame = xInput_Menu.bControlModeChangedThisFrame = true;
                        // Switching while a replay is being recorded writes the new input method
                        // into the recording.
                        if (CAS.RecordingReplay != null)
                            CAS.RecordingReplay.RecordInputmethodChanged(xInput_Menu.enControlMode);
                    }
                    else
                    {
                        // All four player indices are scanned, and the first pad with Start held
                        // becomes the active pad for both helpers. The break keeps the lowest
                        // index: if pads at indices 1 and 3 both hold Start, PlayerIndex.Two wins.
                        for (int i = 0; i < 4; ++i)
                        {
                            PlayerIndex pi = (PlayerIndex)i;
                            GamePadState pad_n = GamePad.GetState(pi);
                            if (pad_n.IsButtonDown(Buttons.Start))
                            {
                                xInput_Game.enControlMode = LocalInputHelper.ControlMode.Gamepad360;
                                xInput_Game.enPlayerIndex = pi;
                                xInput_Menu.enControlMode = LocalInputHelper.ControlMode.Gamepad360;
                                xInput_Menu.enPlayerIndex = pi;
                                xInput_Game.bControlModeChangedThisFrame = xInput_Menu.bControlModeChangedThisFrame = true;
                                break;
                            }
                        }
                    }
                }
                else if (xInput_Game.enControlMode != LocalInputHelper.ControlMode.Keyboard && !bCurrentGamepad)
                {
                    // Only the main keys of the four direction bindings count as keyboard
                    // activity. Other game keys do not pull control back from the gamepad, apart
                    // from Escape below. This check runs only while the pad itself shows no
                    // activity.
                    bool bCurrentKeyboard = false ||
                        xInput_Game.Down.xModifiedKey.xMainKey.IsDown(ks, mouse) ||
                        xInput_Game.Left.xModifiedKey.xMainKey.IsDown(ks, mouse) ||
                        xInput_Game.Up.xModifiedKey.xMainKey.IsDown(ks, mouse) ||
                        xInput_Game.Right.xModifiedKey.xMainKey.IsDown(ks, mouse);
                    if (bCurrentKeyboard)
                    {
                        xInput_Game.enControlMode = LocalInputHelper.ControlMode.Keyboard;
                        xInput_Menu.enControlMode = LocalInputHelper.ControlMode.Keyboard;
                        // NOTE: Event if time running, do not change bindings, since it breaks replays!!!
                        if (CAS.PlayingReplay == null)
                        {
                            xInput_Game.RecheckAll();
                            xInput_Menu.RecheckAll();
                        }
                        xInput_Game.bControlModeChangedThisFrame = xInput_Menu.bControlModeChangedThisFrame = true;
                        if (CAS.RecordingReplay != null)
                            CAS.RecordingReplay.RecordInputmethodChanged(xInput_Menu.enControlMode);
                    }
                    else
                    {
                        // Escape also returns control to the keyboard, with the same
                        // replay-guarded recheck and recording as the direction keys.
                        bool bCurrectKeyboardNonPrime = false ||
                        ks.IsKeyDown(Keys.Escape);
                        if (bCurrectKeyboardNonPrime)
                        {
                            xInput_Game.enControlMode = LocalInputHelper.ControlMode.Keyboard;
                            xInput_Menu.enControlMode = LocalInputHelper.ControlMode.Keyboard;
                            // Both helpers' rechecks are guarded by the replay check.
                            if (CAS.PlayingReplay == null)
                            {
                                xInput_Game.RecheckAll();
                                xInput_Menu.RecheckAll();
                            }
                            xInput_Game.bControlModeChangedThisFrame = xInput_Menu.bControlModeChangedThisFrame = true;
                            if (CAS.RecordingReplay != null)
                                CAS.RecordingReplay.RecordInputmethodChanged(xInput_Menu.enControlMode);
                        }
                    }
                }

                // While in gamepad mode, pressing Start on another pad hands control to that pad.
                // Unlike the switches above, this sets no changed flag.
                if (xInput_Game.enControlMode == LocalInputHelper.ControlMode.Gamepad360)
                {
                    for (int i = 0; i < 4; ++i)
                    {
                        PlayerIndex pi = (PlayerIndex)i;
                        GamePadState pad_n = GamePad.GetState(pi);
                        if (pad_n.IsButtonDown(Buttons.Start))
                        {
                            xInput_Game.enControlMode = LocalInputHelper.ControlMode.Gamepad360;
                            xInput_Game.enPlayerIndex = pi;
                            xInput_Menu.enControlMode = LocalInputHelper.ControlMode.Gamepad360;
                            xInput_Menu.enPlayerIndex = pi;
                            break;
                        }
                    }
                }
            }
            #endregion

            #region Frame Updates
            // The stopwatch throttle applies only after the splash has reached state 8. Before
            // that, the load logic below runs on XNA's own timing.
            if (bStopWatchTimed && xInitLoad.iSplashState >= 8)
            {
                double slowFrameLimit = 16.667;
                // Elapsed stopwatch time plus the carried-over remainder decides whether a frame
                // is due. For example, 10 ms elapsed plus 3 ms carried gives 13 ms, below 16.667,
                // so the call returns without doing anything. With 20 ms elapsed plus 15 ms
                // carried, the total is 35: the frame runs and 18.333 ms is carried forward.
                double updateTimeout = frameUpdateTimer.Elapsed.TotalMilliseconds + remainingFrameUpdateTime.TotalMilliseconds;
                if (frameUpdateTimer.IsRunning == false)
                    frameUpdateTimer.Start();
                if (updateTimeout >= slowFrameLimit)
                {
                    remainingFrameUpdateTime = TimeSpan.FromMilliseconds(updateTimeout - slowFrameLimit);

                    bUpdateRan = true;
                    // The timer is restarted before any nested call. In the 35 ms example, the
                    // nested call therefore sees about 0 ms elapsed plus 18.333 ms carried, runs
                    // once more, and leaves about 1.666 ms carried.
                    frameUpdateTimer.Restart();
                    StateMaster.fDeltaTime = (float)slowFrameLimit / 1000.0f;

                    // A nested catch-up call happens only while at least one more whole frame is
                    // owed and fewer than 5 are already nested. Any larger backlog stays in
                    // remainingFrameUpdateTime for later calls.
                    if ((remainingFrameUpdateTime.TotalMilliseconds >= slowFrameLimit) && (iNestedUpdates < 5))
                    {
                        iNestedUpdates++;
                        Update(gameTime);
                        CAS.AddChatMessage("Double update! " + (CAS.RandomInVisual.Next(100)) + " N:" + iNestedUpdates);
                        iNestedUpdates--;
                    }
                    else
                        CAS.AddChatMessage("Updates caught up!");
                }
                else
                {
                    // A frame that is not yet due skips everything, including the load logic and
                    // base.Update.
                    return;
                }
            }
            // This is set when loading finishes while stopwatch timing is already on. The check at
            // the very end then starts frameUpdateTimer instead of turning on fixed time steps.
            bool bStopWatchAfterCrash = false;
            #endregion

            #region Load Logic
            // The whole load section runs only until iPreLoadState reaches 100. From then on, none
            // of it runs again.
            if (xInitLoad.iPreLoadState < 100)
            {
                // Skipping is edge-triggered: it is possible only when more keys are held than on
                // the last frame. Going from 0 to 1 keys allows a skip, while holding that key (1
                // then 1) does not skip again.
                int iNewNumOfKeys = Keyboard.GetState().GetPressedKeys().Length;
                bool bSkippingPossible = iNewNumOfKeys > xInitLoad.iPrevNumOfkeys;
                xInitLoad.iPrevNumOfkeys = iNewNumOfKeys;

                // The same rising-count test applies to five gamepad buttons on the active pad.
                // Either source alone is enough to allow a skip.
                int iNewNumOfGPButtons = 0;
                iNewNumOfGPButtons += pad.IsButtonDown(Buttons.A) ? 1 : 0;
                iNewNumOfGPButtons += pad.IsButtonDown(Buttons.X) ? 1 : 0;
                iNewNumOfGPButtons += pad.IsButtonDown(Buttons.Y) ? 1 : 0;
                iNewNumOfGPButtons += pad.IsButtonDown(Buttons.B) ? 1 : 0;
                iNewNumOfGPButtons += pad.IsButtonDown(Buttons.Start) ? 1 : 0;
                if (iNewNumOfGPButtons > xInitLoad.iPrevGamepadButtons)
                    bSkippingPossible = true;
                xInitLoad.iPrevGamepadButtons = iNewNumOfGPButtons;

                // bDebugSlow keeps the splash from jumping straight to state 8 in states 5 and 6.
                // In state 7 it delays the finish until the counter passes 200.
                bool bDebugSlow = CAS.DebugAssert(false);

                // The counter increases before any state test. A state that resets it to 0
                // therefore sees 1 on its next frame.
                xInitLoad.iSplashCounter++;
                if (xInitLoad.iSplashState == 0)
                {
                    // wait for preload to finish loading its stuff, then, if finished, advance the splash states
                    if (xInitLoad.iPreLoadState == 8 || (xInitLoad.iPreLoadState >= 2 && (xInitLoad.iPreLoadState % 2) == 0 && xInitLoad.iSplashCounter >= 180))
                    {
                        // Starting at -22 makes state 1, which waits for 10, last 32 frames. The
                        // splash leaves state 0 once preload reaches 8, or once preload sits at
                        // any even stage of 2 or more after 180 frames.
                        xInitLoad.iSplashCounter = -22;
                        xInitLoad.iSplashState = 1;

                        // A sound system is created if none exists or the current one is inactive.
                        // The same guard is repeated before later uses.
                        if (xSoundSystem == null || xSoundSystem.bSystemActive == false)
                            xSoundSystem = new SoundSystem(Content);

                        // The graphics mode from options is applied only here. Windowed fullscreen
                        // goes through its own helper, and every other mode tries to give the
                        // WinForms form behind the window a fixed border.
                        graphics.PreferredBackBufferWidth = xOptions.iBackBufferWidth;
                        graphics.PreferredBackBufferHeight = xOptions.iBackBufferHeight;
                        graphics.IsFullScreen = xOptions.enFullScreen == Options.FullScreenOption.Yes;
                        if (xOptions.enFullScreen == Options.FullScreenOption.WindowedFullScreen)
                            _Options_EnterWindowFullscreen(false);
                        else
                        {
                            // Any failure while finding the form or setting its border is
                            // swallowed, leaving the window as it is.
                            try
                            {
                                IntPtr handle = Window.Handle;
                                System.Windows.Forms.Control control = System.Windows.Forms.Control.FromHandle(handle);
                                System.Windows.Forms.Form form = control.FindForm();
                                form.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
                            }
                            catch { }
                        }
                        // State 0 is left for good on this same frame, so these device handlers
                        // are attached only once.
                        graphics.ApplyChanges();
                        graphics.DeviceReset += new EventHandler<EventArgs>(graphics_DeviceReset);
                        graphics.DeviceDisposing += new EventHandler<EventArgs>(graphics_DeviceDisposing);

                        // TRY to load language settings!
                        if (xOptions.sAutoLoadLanguage != "")
                        {
                            // A saved language is loaded only if its folder exists. Otherwise the
                            // splash simply goes on with the current language.
                            bool bLanguageFolderExists = false;
                            bLanguageFolderExists = System.IO.Directory.Exists(xOptions.sAutoLoadLanguage);

                            if (bLanguageFolderExists)
                            {
                                try
                                {
                                    // After the switch, the crafting system, enemy codex and
                                    // trophies are initialised again in this order.
                                    _Menu_Options_Localization_ChangeLanguage(xOptions.sAutoLoadLanguage);
                                    Crafting.CraftSystem.InitCraftSystem();
                                    EnemyCodex.Init();
                                    Trophies.Init(Content);
                                }
                                catch
                                {
                                    // If the language load throws, the font overrides are cleared.
                                    // If a dialogue override had been set, everything reverts to
                                    // english fonts, derived textures are remade, and the three
                                    // systems are initialised again. Otherwise the call returns
                                    // early; the splash is already in state 1, so only the rest of
                                    // this frame is lost.
                                    FontManager.henOverriden.Clear();
                                    FontManager.dsxCategoryFonts.Clear();
                                    if (xDialogueGod_Override != null)
                                    {
                                        FontManager.LoadNewFonts("english", Content);
                                        xDialogueGod_Override = null;
                                        xMiscTextGod_Override = null;
                                        // Outside handled stuff
                                        foreach (DerivedTexture dxTex in xRenderMaster.lxRemakeOnAdapterReset)
                                            dxTex.Remake();
                                        LanguageSwitch();
                                        Crafting.CraftSystem.InitCraftSystem();
                                        EnemyCodex.Init();
                                        Trophies.Init(Content);
                                    }
                                    else
                                        return;
                                }
                            }
                        }
                    }
                }
                else if (xInitLoad.iSplashState == 1)
                {
                    // State 1 holds until the counter reaches exactly 10, then plays two interface
                    // cues together on the way into state 2.
                    if (xInitLoad.iSplashCounter == 10)
                    {
                        xInitLoad.iSplashState = 2;
                        xInitLoad.iSplashCounter = 0;
                        xSoundSystem.PlayInterfaceCue("Itempickup");
                        xSoundSystem.PlayInterfaceCue("Itemdrop");
                    }
                }
                else if (xInitLoad.iSplashState == 2)
                {
                    // In state 2, a skip on counter frames 5 to 89 jumps the counter to 90. That
                    // leaves 10 frames before state 3 starts at 100.
                    if (xInitLoad.iSplashCounter > 4 && 
                        xInitLoad.iSplashCounter < 90)
                    {
                        if (bSkippingPossible)
                            xInitLoad.iSplashCounter = 90;
                    }
                    if (xInitLoad.iSplashCounter == 100)
                    {
                        xInitLoad.iSplashState = 3;
                        xInitLoad.iSplashCounter = 0;
                    }
                }
                else if (xInitLoad.iSplashState == 3)
                {
                    // wait for 20 frames before starting
                    if (xInitLoad.iSplashCounter == 20)
                    {
                        // After 20 frames in state 3, state 4 begins and the cloud list is filled.
                        // The list is not cleared first, so this relies on state 3 being reached
                        // only once.
                        xInitLoad.iSplashState = 4;
                        xInitLoad.iSplashCounter = 0;

                        xInitLoad.lrcClouds.Add(new StaticRenderComponent(RenderMaster.LoadingScreenAssets.txCloudA, new TransformComponent(new Vector2(10, 129))));
                        xInitLoad.lrcClouds.Add(new StaticRenderComponent(RenderMaster.LoadingScreenAssets.txCloudA, new TransformComponent(new Vector2(264, 9))));
                        xInitLoad.lrcClouds.Add(new StaticRenderComponent(RenderMaster.LoadingScreenAssets.txCloudA, new TransformComponent(new Vector2(151, -102))));

                        xInitLoad.lrcClouds.Add(new StaticRenderComponent(RenderMaster.LoadingScreenAssets.txCloudB, new TransformComponent(new Vector2(211, 225))));
                        xInitLoad.lrcClouds.Add(new StaticRenderComponent(RenderMaster.LoadingScreenAssets.txCloudB, new TransformComponent(new Vector2(-34, 67))));

                        xInitLoad.lrcClouds.Add(new StaticRenderComponent(RenderMaster.LoadingScreenAssets.txCloudC, new TransformComponent(new Vector2(433, 223))));
                        xInitLoad.lrcClouds.Add(new StaticRenderComponent(RenderMaster.LoadingScreenAssets.txCloudC, new TransformComponent(new Vector2(385, 104))));
                        xInitLoad.lrcClouds.Add(new StaticRenderComponent(RenderMaster.LoadingScreenAssets.txCloudC, new TransformComponent(new Vector2(-146, 14))));

                        xInitLoad.lrcClouds.Add(new StaticRenderComponent(RenderMaster.LoadingScreenAssets.txCloudD, new TransformComponent(new Vector2(-49, 210))));
                        xInitLoad.lrcClouds.Add(new StaticRenderComponent(RenderMaster.LoadingScreenAssets.txCloudD, new TransformComponent(new Vector2(521, 58))));
                        xInitLoad.lrcClouds.Add(new StaticRenderComponent(RenderMaster.LoadingScreenAssets.txCloudD, new TransformComponent(new Vector2(130, 12))));
                        xInitLoad.lrcClouds.Add(new StaticRenderComponent(RenderMaster.LoadingScreenAssets.txCloudD, new TransformComponent(new Vector2(495, -5))));

                        xInitLoad.lrcClouds.Add(new StaticRenderComponent(RenderMaster.LoadingScreenAssets.txCloudE, new TransformComponent(new Vector2(230, 147))));
                        xInitLoad.lrcClouds.Add(new StaticRenderComponent(RenderMaster.LoadingScreenAssets.txCloudE, new TransformComponent(new Vector2(-24, -39))));
                        xInitLoad.lrcClouds.Add(new StaticRenderComponent(RenderMaster.LoadingScreenAssets.txCloudF, new TransformComponent(new Vector2(169, 77))));
                        xInitLoad.lrcClouds.Add(new StaticRenderComponent(RenderMaster.LoadingScreenAssets.txCloudG, new TransformComponent(new Vector2(424, 213))));
                        xInitLoad.lrcClouds.Add(new StaticRenderComponent(RenderMaster.LoadingScreenAssets.txCloudD, new TransformComponent(new Vector2(151, 76))));

                        // Each cloud's own offset is added to its position once here. State 8
                        // later pushes the clouds outward from these positions.
                        foreach (StaticRenderComponent srcTemp in xInitLoad.lrcClouds)
                            srcTemp.xTransform.v2Pos += srcTemp.v2Offset;
                    }
                }
                else if (xInitLoad.iSplashState == 4)
                {
                    // If supposed to quickly skip this, get all soundcues to play
                    int iCounts = 60;
                    // A skip press in state 4 jumps the counter to the next boundary: 60, 120, 180
                    // and then 270. For example, a press at 35 sets 60, and the next frame at 61
                    // plays the second cue.
                    if(bSkippingPossible)
                    {
                        if (xInitLoad.iSplashCounter < iCounts)
                            xInitLoad.iSplashCounter = iCounts;
                        else if (xInitLoad.iSplashCounter < iCounts * 2)
                            xInitLoad.iSplashCounter = iCounts * 2;
                        else if (xInitLoad.iSplashCounter < iCounts * 3)
                            xInitLoad.iSplashCounter = iCounts * 3;
                        else if (xInitLoad.iSplashCounter < iCounts * 3 + 90)
                            xInitLoad.iSplashCounter = iCounts * 3 + 90;
                    }

                    // The three cues play at counter values 1, 61 and 121. A skip that jumps past
                    // a boundary still lands just before the next cue.
                    if (xInitLoad.iSplashCounter == 1)
                    {
                        if (xSoundSystem == null || xSoundSystem.bSystemActive == false)
                            xSoundSystem = new SoundSystem(Content);
                        xSoundSystem.PlayInterfaceCue("ContractorAppearA");
                    }
                    else if (xInitLoad.iSplashCounter == iCounts + 1)
                    {
                        xSoundSystem.PlayInterfaceCue("ContractorAppearB");
                    }
                    else if (xInitLoad.iSplashCounter == iCounts * 2 + 1)
                    {
                        xSoundSystem.PlayInterfaceCue("ContractorAppearC");
                    }

                    // State 4 ends at 280 (60 * 3 + 100). After the last skip to 270, that is ten
                    // more frames.
                    if (xInitLoad.iSplashCounter >= iCounts * 3 + 100)
                    {
                        xInitLoad.iSplashState = 5;
                        xInitLoad.iSplashCounter = 0;
                    }
                }
                else if (xInitLoad.iSplashState == 5)
                {
                    // wait for 48 frames before starting additional post-load wait
                    if (xInitLoad.iSplashCounter == 48)
                    {
                        // After 48 frames in state 5, the splash moves to state 6, or straight to
                        // 8 if preload is already done.
                        xInitLoad.iSplashState = 6;
                        xInitLoad.iSplashCounter = 0;

                        // and don't do it at all if preload breezed on through
                        // or if debugging is on...
                        if (xInitLoad.iPreLoadState >= 10 && bDebugSlow == false)
                        {
                            // When preload has reached 10 or more and bDebugSlow is false, states
                            // 6 and 7 are skipped. The flag records that loading finished before
                            // the opening, and the main theme is queued.
                            xInitLoad.iSplashState = 8;
                            xInitLoad.iSplashCounter = 0;
                            xInitLoad.bLoadCompleteBeforeOpen = true;
                            // Without stopwatch timing, fixed time steps are turned back on. With
                            // it, the flag makes the end of this call start frameUpdateTimer
                            // instead. States 6 and 7 use the same choice.
                            if (!bStopWatchTimed)
                                IsFixedTimeStep = true;
                            else
                                bStopWatchAfterCrash = true;
                            xSoundSystem.QueueSong("MainTheme");
                        }
                        else
                        {
                            // The wind cue is kept so states 6 and 7 can stop it when the clouds
                            // part.
                            xInitLoad.cueWind = xSoundSystem.PlayTrackableInterfaceCue("Wind_Preload");
                        }
                    }
                }
                else if (xInitLoad.iSplashState == 6)
                {
                    // wait for a longer amount after first clouds set in
                    int iDelay = 60;
                    // State 6 waits 60 frames. It then finishes the splash if preload is done, or
                    // else moves to the looping state 7.
                    if (xInitLoad.iSplashCounter >= iDelay)
                    {
                        // load is compeletely done, latest it can be is 5 seconds late
                        if (xInitLoad.iPreLoadState >= 10 && bDebugSlow == false)
                        {
                            if (xInitLoad.cueWind != null)
                                xInitLoad.cueWind.Stop();
                            xInitLoad.iSplashState = 8;
                            xInitLoad.iSplashCounter = 0;
                            xInitLoad.bLoadCompleteDuringOpen = true;
                            if (!bStopWatchTimed)
                                IsFixedTimeStep = true;
                            else
                                bStopWatchAfterCrash = true;
                            xSoundSystem.QueueSong("MainTheme");
                        }
                        else
                        {
                            xInitLoad.iSplashState = 7;
                            xInitLoad.iSplashCounter = 0;
                        }
                    }
                }
                else if (xInitLoad.iSplashState == 7)
                {
                    int iDelay = 150;

                    // State 7 runs in 150-frame cycles. The preload test fires at counter 19, 169,
                    // 319 and so on. It needs preload to be exactly 10, and with bDebugSlow it
                    // needs the counter above 200, so 319 is the first chance. On success,
                    // iBeforePartingClouds becomes 1 and the next frame (20, 170, ...) ends the
                    // state.
                    if ((xInitLoad.iSplashCounter + iDelay - 19) % iDelay == 0)
                    {
                        if (xInitLoad.iPreLoadState == 10 && (bDebugSlow == false || xInitLoad.iSplashCounter > 200))
                        {
                            xInitLoad.iBeforePartingClouds++;
                            if (!bStopWatchTimed)
                                IsFixedTimeStep = true;
                            else
                                bStopWatchAfterCrash = true;
                            xSoundSystem.QueueSong("MainTheme");
                        }
                    }
                    else if (xInitLoad.iBeforePartingClouds == 1 && (xInitLoad.iSplashCounter + iDelay - 20) % iDelay == 0)
                    {
                        if (xInitLoad.cueWind != null)
                            xInitLoad.cueWind.Stop();
                        xInitLoad.iSplashState = 8;
                        xInitLoad.iSplashCounter = 0;
                    }
                    else if (xInitLoad.iSplashCounter % iDelay == 0)
                    {
                        // On each multiple of 150 that is not a finishing frame, the credit index
                        // moves on by one.
                        xInitLoad.iCreditIndex++;
                    }
                }
                else if (xInitLoad.iSplashState == 8)
                {
                    int iMult = 1;
                    // During character select, the counter gains 3 per frame instead of 1. Once
                    // iCloudPreFade has started, it keeps counting even after leaving that menu.
                    if (xGlobalData.xMainMenuData.enMenuLevel == GlobalData.MainMenu.MenuLevel.CharacterSelect)
                    {
                        xInitLoad.iCloudPreFade++;
                        xInitLoad.iSplashCounter += 2;
                    }
                    else if (xInitLoad.iCloudPreFade > 0)
                        xInitLoad.iCloudPreFade++;

                    // The clouds stay still for the first 30 counter values; with iMult at 0, the
                    // movement loop does not run.
                    if (xInitLoad.iSplashCounter < 30)
                        iMult = 0;
                    for (int k = 0; k < iMult; ++k)
                    {
                        // Speed grows with the counter: at 30 it is about 1.83, and at 120 about
                        // 2.83, pushing each cloud straight away from (320, 180).
                        float fSpeed =  1.5f + xInitLoad.iSplashCounter / 90.0f;
                        for (int i = 0; i < xInitLoad.lrcClouds.Count; ++i)
                        {
                            xInitLoad.lrcClouds[i].xTransform.v2Pos += Utility.Normalize(xInitLoad.lrcClouds[i].xTransform.v2Pos - new Vector2(320, 180)) * fSpeed;
                        }

                        // bird flocks
                        for (int i = 0; i < xInitLoad.lrcBirds.Count; ++i)
                        {
                            // Each bird moves up and to the right with a small per-index
                            // variation. For example, index 0 moves (2.2, -2), index 1 moves (2.4,
                            // -2.2), index 2 moves (2.4, -2.4) and index 3 moves (2.2, -2.6).
                            xInitLoad.lrcBirds[i].Update();
                            float fVarieX = i * 0.1f;
                            float fVarieY = i * 0.1f;
                            if (i % 3 == 0)
                                fVarieX = 0.1f;
                            else if (i % 3 == 1)
                                fVarieX = 0.2f;
                            if (i % 3 == 1)
                                fVarieY = 0.1f;
                            else if (i % 3 == 2)
                                fVarieY = 0.2f;
                            xInitLoad.lrcBirds[i].xTransform.v2Pos += new Vector2(1 + fVarieX, -1 - fVarieY) * 2;
                        }
                    }
                    // State 20 is the signal the preload stage 10 waits for before loading can
                    // end.
                    if (xInitLoad.iSplashCounter >= 210)
                    {
                        xInitLoad.iSplashState = 20;
                    }
                }

                // Stage 0 starts the debug stopwatch and the first startup step. Each even stage
                // from 2 to 8 moves to the next odd value and starts another step. Odd stages are
                // not changed here.
                if (xInitLoad.iPreLoadState == 0)
                {
                    DebugKing.StartWatch();
                    xInitLoad.iPreLoadState = 1;
                    _InitiateStartupThread();
                }
                else if (xInitLoad.iPreLoadState == 2)
                {
                    xInitLoad.iPreLoadState = 3;
                    _InitiateStartupThread();
                }
                else if (xInitLoad.iPreLoadState == 4)
                {
                    xInitLoad.iPreLoadState = 5;
                    _InitiateStartupThread();
                }
                else if (xInitLoad.iPreLoadState == 6)
                {
                    xInitLoad.iPreLoadState = 7;
                    _InitiateStartupThread();
                }
                else if (xInitLoad.iPreLoadState == 8)
                {
                    xInitLoad.iPreLoadState = 9;
                    _InitiateStartupThread();
                }
                else if (xInitLoad.iPreLoadState == 10)
                {
                    // The debug stopwatch is stopped on every frame spent at stage 10, not just
                    // the first.
                    DebugKing.StopWatch();
                    // wait until _splashscreenupdate is at the end of its short tick
                    if (xInitLoad.iSplashState >= 20)
                    {
                        // Stage 100 ends the load logic for good. It needs the splash to have
                        // reached state 20, so the clouds always finish parting first.
                        xInitLoad.iPreLoadState = 100;
                        if (xSoundSystem == null || xSoundSystem.bSystemActive == false)
                            xSoundSystem = new SoundSystem(Content);
                    }
                }

                if (xInitLoad.iPreLoadState < 100)
                {
                    // Sound is updated here only from stage 2 onward; after loading, the state
                    // loop below updates it instead.
                    if (xInitLoad.iPreLoadState >= 2)
                        xSoundSystem.Update();

                    xInitLoad.iPreLoadCounter++;
                    // Before splash state 8, the frame ends here. It sleeps so that each frame
                    // takes about 32 ms: with 16 ms elapsed it sleeps 16 ms, and with 31 ms
                    // elapsed the sleep of 1 is skipped. From state 8 on, the game logic below
                    // also runs while the splash finishes.
                    if (xInitLoad.iSplashState < 8)
                    {
                        base.Update(gameTime);

                        // Artificial framerate control
                        int iSleepTime = 32 - gameTime.ElapsedGameTime.Milliseconds;
                        if (iSleepTime > 1)
                            System.Threading.Thread.Sleep(iSleepTime);
                        return;
                    }
                }
            }
            #endregion

            // The frame's GameTime is stored before the network update and the per-state logic.
            time = gameTime;

            // The network is updated once per call, even when the state logic below runs several
            // times.
            _Network_Update();

            if (SteamworksMan.bUsingSteam)
                SteamworksMan.Update();

            #region Per-logic Loop (If there is any)
            try
            {
                // While the replay menu is open, only menu input and that menu run. ProcessInput
                // runs only if xReplayMenu is still set after its Update.
                if (xReplayMenu != null)
                {
                    xInput_Menu.Update();
                    xReplayMenu.Update();
                    if (xReplayMenu != null)
                        xReplayMenu.ProcessInput(xInput_Game, xInput_Menu);
                    // Returning here skips everything below, including the timer start at the end
                    // of the method.
                    return;
                }
                else
                {
                    // iFrameMult sets how many times the state logic runs this call. A replay's
                    // speed overrides the debug speed-up and is truncated: 2.5 gives 2 runs, and
                    // 0.5 gives 0, so nothing below runs that frame.
                    int iFrameMult = 1;
                    if(bUseDebugInRelease)
                    {
                        if(xInput_Menu.KeyDown(Keys.F9) || CAS.IsDebugFlagSet("fast"))
                            iFrameMult = (int)DebugKing.GetDebugFloat(DebugKing.DebugValueKeys.SpeedUpF9);
                    }
                    if (CAS.PlayingReplay != null)
                        iFrameMult = (int)CAS.PlayingReplay.fReplaySpeedMultiplier;
                    for (int j = 0; j < iFrameMult; ++j)
                    {
                        if (xStateMaster.enGameState == StateMaster.GameStates.MainMenu)
                        {
                            _Menu_Update();
                        }
                        else if (xStateMaster.enGameState == StateMaster.GameStates.EnterName)
                        {
                            // The entered name is taken only when input is waiting. An empty name
                            // leaves the input active and keeps the game in EnterName.
                            if (xTextInputMaster.lxActiveInputs["EnterName"].bInputWaiting)
                            {
                                string sName = xTextInputMaster.lxActiveInputs["EnterName"].FetchInput();
                                if (sName != "")
                                {
                                    xTextInputMaster.lxActiveInputs.Remove("EnterName");
                                    xLocalPlayer.sNetworkNickname = sName;
                                    xStateMaster.enGameState = StateMaster.GameStates.MainMenu;
                                }
                            }
                        }
                        else if (xStateMaster.enGameState == StateMaster.GameStates.InGame)
                        {

                            #region Time Played Tracking
                            // Play time is counted in logic frames, one per loop run, so sped-up
                            // replays add more than one per call.
                            if (xLocalPlayer != null)
                                ++xLocalPlayer.iTimePlayed;

                            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                            {
                                // Roguelike statistics do not count time while a replay is playing
                                // back.
                                if (CAS.PlayingReplay == null)
                                    ++xGlobalData.xLocalRoguelikeData.xStats.iTimePlayed;
                            }

                            // track time spent playing with translations
                            if (xOptions.sLanguagePath != "" && xGlobalData.dsiTimeSpentPlayingWithTranslations.ContainsKey(xOptions.sLanguagePath))
                                xGlobalData.dsiTimeSpentPlayingWithTranslations[xOptions.sLanguagePath] += 1;
                            #endregion

                            // Game-over and zoning updates run before _State_ShouldUpdateLogic is
                            // checked, so they advance even when other logic is held.
                            if (xStateMaster.enPlayingState == StateMaster.GameplayStates.GameOverScreen)
                            {
                                _GameOver_Update();
                            }
                            if (xLevelMaster.xZoningHelper.iZoningStateProgress != 0)
                            {
                                _Level_UpdateZoning();
                            }

                            // The shared NPC interaction cooldown counts down by one per frame and
                            // stops at zero.
                            if (NPC.GlobalNPCInteractionCooldown > 0)
                                --NPC.GlobalNPCInteractionCooldown;
                            // In-game input is handled on every frame. Everything in the next
                            // block needs _State_ShouldUpdateLogic, while the camera and
                            // _State_Update further down do not.
                            _IngameInput_Handling();
                            if (_State_ShouldUpdateLogic())
                            {
                                if (xCutsceneMaster.bInCutscene == false)
                                {
                                    // INPUT CHECK FIRST
                                    if (xLocalPlayer.xEntity.iPhasing <= 0)
                                    {
                                        // The local player's input animation runs only when not
                                        // phasing and the input helper asks for it.
                                        if(xInput_Game.bRunInputAnimationUpdate)
                                            _IngameInput_AnimationHandling(xLocalPlayer);
                                    }
                                    #region Recast Track
                                    // The recast delay fires on the frame it reaches zero; a value
                                    // of 1 fires this frame. A non-client recasts spells for every
                                    // player, while a client only clears its own record of spells
                                    // active at death.
                                    if (xGameSessionData.iTrySpellRecastIn > 0)
                                    {
                                        if (--xGameSessionData.iTrySpellRecastIn == 0)
                                        {
                                            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                                            {
                                                foreach (PlayerView pvTemp in dixPlayers.Values)
                                                    _Player_RecastSpellsAfterRevive(pvTemp);
                                            }
                                            else
                                                CAS.LocalPlayer.xEntity.deniSpellsActiveOnDeath.Clear();
                                        }
                                    }
                                    #endregion
                                    if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
                                    {
                                        // The host runs each client's input as the client sent it (a frame's
                                        // presses and releases count once), then its animation.
                                        foreach (PlayerView pvTemp in dixPlayers.Values)
                                        {
                                            if (pvTemp == xLocalPlayer)
                                                continue;
                                            // Each remote player's input is handled with its
                                            // connection identifier before the soft reset. The
                                            // local player is skipped because its input was
                                            // handled above.
                                            _IngameInput_HandleInput(pvTemp.iConnectionIdentifier, pvTemp.xInputHelper);
                                            pvTemp.xInputHelper.SoftReset();
                                            if (pvTemp.xEntity.iPhasing <= 0)
                                                _IngameInput_AnimationHandling(pvTemp);
                                        }
                                    }
                                }

                                // RenderMaster updates
                                xRenderMaster.xCoolZoomControls.Update();
                                // Zoom controls are updated even while entities are frozen by a
                                // screen fade.
                                xRenderMaster.xZoomControls.Update();

                                // NetworkChat updates
                                xNetworkInfo.xChatWindow.Update();

                                // Chat is updated before the entities so new messages are seen on
                                // the same frame.
                                _Chat_Update();

                                // Let the server send positions first!
                                if (xLocalPlayer.bInitializedToServer)
                                {
                                    // Entities are frozen while a game-locking fade holds the game, from its
                                    // fade-out through its black pause (the phasing fade, which never pauses
                                    // at black, unlocks itself): a fired teleport field starts no second zone
                                    // switch, and a new room comes alive only once the zoning has ended for all.
                                    // The fade still runs on its own further down.
                                    if (xRenderMaster.xCurrentScreenFade == null || xRenderMaster.xCurrentScreenFade.bLockGame == false || xRenderMaster.xCurrentScreenFade.enState >= ScreenFade.FadeState.FadingIn)
                                        _EntityMaster_Update();
                                }

                                // Effects and background components keep updating even when the
                                // entity update above was skipped.
                                _EffectMaster_UpdateEffects();
                                foreach (RenderComponent rcTemp in xLevelMaster.xCurrentLevel.lxBackgroundRenderComponents)
                                    rcTemp.Update();

                                // Destruction is checked after entities and effects have updated,
                                // so anything marked this frame is handled before triggers and
                                // collisions.
                                _EntityMaster_CheckForDestruction();
                                if (xCutsceneMaster.bInCutscene == false)
                                {
                                    // Triggers and pressure plates do not update during a
                                    // cutscene. Only the local player is checked against plates
                                    // here.
                                    _Trigger_UpdateTriggers();
                                    _Interaction_CheckPlates(xLocalPlayer);
                                }

                                // Twilight mode is updated only while the local player's entity is
                                // in it.
                                if (xLocalPlayer.xEntity.bInTwilightMode == true)
                                    UpdateTwilightMode();

                                // Collisions are resolved after triggers and before zoning checks,
                                // so a collision that starts a zone change is seen this frame.
                                _CollisionMaster_HandleCollisions();

                                // just in case a network object writes this flag(u), we want it to have run a cycle
                                _Level_CheckZoningAndPhasing();
                                // Dialogue and cutscenes update after zoning checks on each logic
                                // frame.
                                _Dialogue_Update();

                                // Cutscenes
                                _Cutscene_Update();

                                // XTUT_UPDATE
                                xStateMaster.xTutorialMaster.Update();

                                // Monolith-wise spell handling stuff
                                xSpellAssetLibrary.Update();
                                // Both asset libraries update after entities and collisions.
                                xWeaponAssetLibrary.Update();

                                // PlayfieldPast sections
                                if (xRenderMaster.xPlayfieldPassTransition != null)
                                {
                                    // The pass transition is dropped once its Update returns true.
                                    if (xRenderMaster.xPlayfieldPassTransition.Update() == true)
                                        xRenderMaster.xPlayfieldPassTransition = null;
                                }

                                // MUST HAVE, Gather flags
                                _EntityMaster_FinalUpdates();

                                // DEBUG ONLY CODE
                                ReleaseDebugUpdate();


                                // track frame update AFTER update has finished sucessfully
                                ++xStateMaster.iInGameFrameUpdates;

                                // Time in the current zone counts only frames where logic actually
                                // updated.
                                xLevelMaster.iTimeInCurrentZone++;
                            }

                            // The camera and the state master update on every in-game frame, even
                            // when logic is held.
                            if (xCamera != null)
                                xCamera.Update();

                            _State_Update();
                            // The D9 debug key clears the local player's jump and climb state and
                            // leaves light shift.
                            if (xInput_Menu.KeyPressed(Keys.D9) && CAS.DebugAssert(true))
                            {
                                xLocalPlayer.xEntity.xJumpDown = null;
                                xLocalPlayer.xEntity.iJumpOrClimbProgress = 0;
                                xLocalPlayer.xEntity.ExitLightShift(false);
                            }
                        }
                        else if (xStateMaster.enGameState == StateMaster.GameStates.DebugZone)
                        {
                            DebugZone_Update();
                        }
                        else if (xStateMaster.enGameState == StateMaster.GameStates.AnimationTestScreen)
                        {
                            _EntityMaster_Update();
                            // This screen reads dixPlayers at key 1. If that key is missing the
                            // indexer throws, which the catch below turns into a crash.
                            dixPlayers[1].xEntity.xRenderComponent.SwitchAnimation(11, Animation.CancelOptions.IgnoreIfPlaying);
                            xLocalPlayer.xEntity.byAnimationDirection = 3;
                        }

                        // The screen fade advances after the state logic in every game state, and
                        // is dropped once it reports Complete.
                        if (xRenderMaster.xCurrentScreenFade != null)
                        {
                            xRenderMaster.xCurrentScreenFade.Update();
                            if (xRenderMaster.xCurrentScreenFade.enState == ScreenFade.FadeState.Complete)
                                xRenderMaster.xCurrentScreenFade = null;
                        }

                        // The boss presentation is updated the same way and cleared once it
                        // reaches its end.
                        if (xRenderMaster.xBossPresentation != null)
                        {
                            xRenderMaster.xBossPresentation.Update();
                            if (xRenderMaster.xBossPresentation.bAtEnd)
                                xRenderMaster.xBossPresentation = null;
                        }

                        // Sound, base.Update and the true frame count run once per loop run, so a
                        // speed-up repeats them too.
                        xSoundSystem.Update();
                        base.Update(gameTime);
                        ++iTrueFrameUpdates;

                        // Done last, just as a precaution
                        if (enNetworkType == NetworkType.Steam && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.LocalOnly)
                        {
                            // Only the server sends the heartbeat, but any networked Steam role
                            // flushes its used channels.
                            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                                _Network_SteamServerHeartbeat();
                            _Network_SteamFlushUsedChannels();
                        }

                        #region FPS Calcs
                        // counting up frames
                        elapsedTime += gameTime.ElapsedGameTime;
                        // Two frame rates are kept: frameRate per second of XNA game time, and
                        // frameRateX per second of real stopwatch time. XNA reporting 60 while the
                        // stopwatch counts 50 is the mismatch tested below.
                        if (elapsedTime > TimeSpan.FromSeconds(1))
                        {
                            elapsedTime -= TimeSpan.FromSeconds(1);
                            frameRate = frameCounter;
                            frameCounter = 0;
                        }
                        if (globalTimer.ElapsedMilliseconds >= 1000)
                        {
                            globalTimer.Restart();
                            frameRateX = frameCounterX;
                            frameCounterX = 0;

                            // Stopwatch vs XNA
                            if (bStopWatchTimed == false)
                            {
                                // Each mismatched second adds to the tracker and resets the clean
                                // count. The tracker resets only on the fourth clean second in a
                                // row. At 15 mismatches, stopwatch timing turns on for the rest of
                                // the run, since nothing here sets it back to false.
                                if (frameRate >= 58 && frameRateX < 58)
                                {
                                    ++iFPSDifTracker;
                                    iCleanFrames = 0;
                                    if (iFPSDifTracker >= 15)
                                    {
                                        // The timer starts and the carried time is cleared. Fixed
                                        // time steps are turned off so XNA calls Update freely and
                                        // the throttle at the top paces the logic.
                                        bStopWatchTimed = true;
                                        frameUpdateTimer.Start();
                                        remainingFrameUpdateTime = new TimeSpan();
                                        IsFixedTimeStep = false;
                                        if (bUseDebugInRelease)
                                            xNetworkInfo.xChatWindow.AddMessage(new ChatMessage("Now using alternate timing model"), false);
                                    }
                                }
                                else
                                {
                                    ++iCleanFrames;
                                    if (iCleanFrames > 3)
                                        iFPSDifTracker = 0;
                                }
                            }
                        }
                        // The counters go up after the per-second check, so each snapshot covers
                        // the frames up to the previous one.
                        ++frameCounter;
                        ++frameCounterX;
                        #endregion

                        // Peform exclusive render global flag
                        if (xRenderMaster.xSequenceOutput.bSave)
                            xRenderMaster.xSequenceOutput.SaveAll();
                    }


                }
            }
            catch (Exception e)
            {
                // Any exception stops the remaining loop runs. The exception is kept in
                // exceptionFatalError before Crash is called.
                exceptionFatalError = e;
                Crash();
            }
            // This runs after the catch as well, so the timer still starts if loading finished in
            // stopwatch mode on a frame that crashed.
            if (bStopWatchAfterCrash)
                frameUpdateTimer.Start();
            #endregion
        }
    }
}
