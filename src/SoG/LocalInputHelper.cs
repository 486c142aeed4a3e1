/*
 * Turns keyboard, mouse and gamepad state into per-action GameButton flags once per frame, and can
 * also drive those buttons from replay data. Update moves each device's current snapshot into the
 * last-state fields and polls fresh ones. It then either hands the frame to replay playback or
 * runs the branch for enControlMode, where each GameButton compares the current state against the
 * last one. Afterwards it clears guarded buttons and records the frame if a recording replay is
 * set. The reset, release and recheck methods clear button state between updates, and RecheckAll
 * makes the next Update compare against empty previous states. The static Shift and Control lists
 * are shared by every instance and are rebuilt from lxAllButtons by RecheckModifiers, which has to
 * run before the GetConflicting lookups reflect the current bindings.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SoG
{
    // Handle Input!

    public class LocalInputHelper
    {
        public bool bRunInputAnimationUpdate = true;

        #region Gotta Keep 'em seperated
        /// <summary>
        /// Static, so every LocalInputHelper instance shares these lists; calling RecheckModifiers
        /// on any instance replaces their contents with that instance's buttons.
        /// </summary>
        public static List<GameButton> lxBoundWithShift = new List<GameButton>();
        public static List<GameButton> lxBoundWithControl = new List<GameButton>();

        /// <summary>
        /// A linear scan that returns the first Shift-bound button whose main key equals key, or
        /// null when none matches; on an empty list it returns null at once.
        /// </summary>
        public static GameButton GetConflictingShift(Keys key)
        {
            for (int i = 0; i < lxBoundWithShift.Count; i++)
                if (lxBoundWithShift[i].xModifiedKey.xMainKey.key == key)
                    return lxBoundWithShift[i];

            return null;
        }

        /// <summary>
        /// The same scan over the Control list; when two buttons match, the one added first in
        /// lxAllButtons order wins.
        /// </summary>
        public static GameButton GetConflictingControl(Keys key)
        {
            for (int i = 0; i < lxBoundWithControl.Count; i++)
                if (lxBoundWithControl[i].xModifiedKey.xMainKey.key == key)
                    return lxBoundWithControl[i];

            return null;
        }

        /// <summary>
        /// Matches on the mouse field only, and a key-based KeyOrMouse stores MouseButton.None
        /// there, so a query for None can match a keyboard binding.
        /// </summary>
        public static GameButton GetConflictingShift(MouseButton button)
        {
            for (int i = 0; i < lxBoundWithShift.Count; i++)
                if (lxBoundWithShift[i].xModifiedKey.xMainKey.mouse == button)
                    return lxBoundWithShift[i];

            return null;
        }

        public static GameButton GetConflictingControl(MouseButton button)
        {
            for (int i = 0; i < lxBoundWithControl.Count; i++)
                if (lxBoundWithControl[i].xModifiedKey.xMainKey.mouse == button)
                    return lxBoundWithControl[i];

            return null;
        }

        /// <summary>
        /// Rebuilds both static lists from this instance's lxAllButtons, sorting by each button's
        /// Modifier. Only LeftControl and LeftShift are sorted, so a button with any other
        /// modifier, including the right-hand keys, lands in neither list. Clearing first stops a
        /// rebound button from staying in its old list.
        /// </summary>
        public void RecheckModifiers()
        {
            lxBoundWithShift.Clear();
            lxBoundWithControl.Clear();

            for (int i = 0; i < lxAllButtons.Count; i++)
            {
                Keys check = lxAllButtons[i].Modifier;

                if (check == Keys.LeftControl)
                    lxBoundWithControl.Add(lxAllButtons[i]);

                if (check == Keys.LeftShift)
                    lxBoundWithShift.Add(lxAllButtons[i]);
            }
        }

        /// <summary>
        /// Pairs an optional modifier key with a main key or mouse button.
        /// </summary>
        public class ModifiedKey
        {
            public Keys enModifier;
            public KeyOrMouse xMainKey;

            /// <summary>
            /// The one-argument constructors leave enModifier at its default of zero, which is
            /// Keys.None.
            /// </summary>
            public ModifiedKey(Keys enMainKey)
            {
                this.xMainKey = new KeyOrMouse(enMainKey);
            }

            public ModifiedKey(Keys enModifier, Keys enMainKey)
            {
                this.xMainKey = new KeyOrMouse(enMainKey);
                this.enModifier = enModifier;
            }

            public ModifiedKey(MouseButton enMouseButton)
            {
                this.xMainKey = new KeyOrMouse(enMouseButton);
            }

            public ModifiedKey(Keys enModifier, MouseButton enMouseButton)
            {
                this.xMainKey = new KeyOrMouse(enMouseButton);
                this.enModifier = enModifier;
            }
        }

        /// <summary>
        /// Holds either a key or a mouse button, and bIsMouseButton decides which field counts;
        /// each constructor sets the other field to a neutral value (0 or MouseButton.None).
        /// </summary>
        public class KeyOrMouse
        {
            public Keys key;
            public MouseButton mouse;
            public bool bIsMouseButton;

            public KeyOrMouse(MouseButton mousebutton)
            {
                bIsMouseButton = true;
                this.mouse = mousebutton;
                this.key = 0;
            }

            /// <summary>
            /// bIsMouseButton keeps its default of false here, which marks the value as a key.
            /// </summary>
            public KeyOrMouse(Keys key)
            {
                this.key = key;
                this.mouse = MouseButton.None;
            }

            public override string ToString()
            {
                if (bIsMouseButton)
                    return mouse.ToString();
                else
                    return key.ToString();
            }

            /// <summary>
            /// Compares the kind first and then only the active field. For example, key Z and
            /// Left_Mouse differ at the kind check, and the unused fields are never compared. Any
            /// object that is not a KeyOrMouse, including null, gives false.
            /// </summary>
            public bool Compare(object obj)
            {
                KeyOrMouse xCompare = obj as KeyOrMouse;

                if (xCompare == null)
                    return false;

                if (xCompare.bIsMouseButton != bIsMouseButton)
                    return false;

                if (xCompare.bIsMouseButton)
                    return xCompare.mouse == mouse;
                else
                    return xCompare.key == key;
            }

            /// <summary>
            /// Checks only the current frame's state, not a transition; MouseButton.None matches
            /// none of the branches and falls through to false.
            /// </summary>
            public bool IsDown(KeyboardState ks, MouseState ms)
            {
                if (bIsMouseButton)
                {
                    if (this.mouse == MouseButton.Left_Mouse)
                    {
                        if (ms.LeftButton == ButtonState.Pressed)
                            return true;
                    }
                    else if (this.mouse == MouseButton.Middle_Mouse)
                    {
                        if (ms.MiddleButton == ButtonState.Pressed)
                            return true;
                    }
                    else if (this.mouse == MouseButton.Right_Mouse)
                    {
                        if (ms.RightButton == ButtonState.Pressed)
                            return true;
                    }
                    else if (this.mouse == MouseButton.MouseXB1)
                    {
                        if (ms.XButton1 == ButtonState.Pressed)
                            return true;
                    }
                    else if (this.mouse == MouseButton.MouseXB2 && ms.XButton2 == ButtonState.Pressed)
                    {
                        return true;
                    }
                }
                else
                {
                    if (ks.IsKeyDown(this.key))
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// None is the zero value and is what the key-based KeyOrMouse constructor stores.
        /// </summary>
        public enum MouseButton
        {
            None,
            Left_Mouse,
            Middle_Mouse,
            Right_Mouse,
            MouseXB1,
            MouseXB2,
        }


        #endregion

        /// <summary>
        /// At the end of the next Update, after polling, each button listed here has bPressed and
        /// bDown cleared and the list is emptied, so the guard lasts exactly one frame.
        /// </summary>
        public List<GameButton> lxGuardPressNextFrame = new List<GameButton>();

        /// <summary>
        /// The direction buttons are passed to TestSpam only while this is above zero; the default
        /// of -1 skips that step.
        /// </summary>
        public int iSpamDelay = -1;

        // Misc
        public Replay xRecordingReplay = null;
        /// <summary>
        /// While xPlayingReplay is set, Update hands the frame to SimulatedUpdate. While
        /// xRecordingReplay is set, Update, DoReset and RecheckAll write into it.
        /// </summary>
        public Replay xPlayingReplay = null;
        public Replay xWaitingReplay = null;
        public bool bDoAdditionalRecording = false;

        // Stats
        public int iFramesWithoutInput = 0;

        /// <summary>
        /// Set when any polled gameplay button reports a change; Update uses it to either reset
        /// iFramesWithoutInput or count it up.
        /// </summary>
        public bool bChangedThisFrame = false;
        /// <summary>
        /// Set by RecheckAll and consumed by the next Update in Keyboard or Gamepad360 mode, where
        /// it replaces the previous states with empty ones.
        /// </summary>
        bool bRecheckThisFrame = false;

        public bool bControlModeChangedThisFrame = false;

        /// <summary>
        /// Update polls keyboard and mouse only in Keyboard mode and the pad only in Gamepad360
        /// mode; Non360Gamepad matches neither branch there.
        /// </summary>
        public enum ControlMode { Keyboard, Gamepad360, Non360Gamepad }
        public ControlMode enControlMode = ControlMode.Keyboard;

        /// <summary>
        /// Written only in Gamepad360 mode. It is 0 for stick up, 1 for right, 2 for down and 3 for
        /// left, taken from the larger stick axis, and 4 when the stick stayed inside the deadzone
        /// on both frames.
        /// </summary>
        public byte byLastDirectionPressedGamepad = 4;

        /// <summary>
        /// The pad that GamePad.GetState reads in the constructor, RecheckAll and Update.
        /// </summary>
        public PlayerIndex enPlayerIndex = PlayerIndex.One;

        // Mouse
        public MouseState msLastState = new MouseState();
        public MouseState msCurrentState = new MouseState();

        // Keyboard
        public KeyboardState ksLastState = new KeyboardState();
        public KeyboardState ksCurrentState = new KeyboardState();

        // GamepadController
        public GamePadState gsLastState = new GamePadState();
        public GamePadState gsCurrentState = new GamePadState();

        /// <summary>
        /// The constructor fills this with 24 buttons. SpecialAcceptButton, ModifierShift and
        /// ModifierCtrl are left out, so RecheckModifiers and SimulatedUpdate never touch them.
        /// </summary>
        public List<GameButton> lxAllButtons = new List<GameButton>();

        public GameButton xGamepadSpellSet = null;

        /// <summary>
        /// Finds which of Attack, Shield, Spell01 and Spell02 sits on a pad button, checking in
        /// that order so the first match wins. With the defaults, Buttons.A returns Shield and
        /// Buttons.Start matches none of them.
        /// </summary>
        public GameButton GetButtonOnThisGamepadSlot(Buttons enButton)
        {
            List<GameButton> lOrder = new List<GameButton>()
            {
                Attack, Shield, Spell01, Spell02
            };

            for (int i = 0; i < lOrder.Count; i++)
            {
                if (lOrder[i].Button == enButton)
                    return lOrder[i];
            }

            // On the menu instance, a miss is resolved through the game instance's bindings. Its
            // match is mapped to the menu sister, and that sister's Button is overwritten with the
            // game one, so this call also changes the menu binding.
            if (this == Program.game.xInput_Menu)
            {
                LocalInputHelper gameInput = Program.game.xInput_Game;

                GameButton matching = gameInput.GetButtonOnThisGamepadSlot(enButton);

                GameButton sister = Program.game._Options_GetButtonMenuSister(matching);
                sister.Button = matching.Button;

                return sister;
            }

            // Fallback when nothing matches on the game instance, for example Buttons.Start with
            // the defaults.
            return Attack;
        }

        /// <summary>
        /// Default bindings, some of which share an input: Attack and Action both use Z, Shield and
        /// Action both use pad A, and Spell03 to Spell10 all use the right stick click.
        /// </summary>
        public GameButton Up = new GameButton(Keys.Up, Buttons.DPadUp);
        public GameButton Left = new GameButton(Keys.Left, Buttons.DPadLeft);
        public GameButton Down = new GameButton(Keys.Down, Buttons.DPadDown);
        public GameButton Right = new GameButton(Keys.Right, Buttons.DPadRight);

        public GameButton Attack = new GameButton(Keys.Z, Buttons.X);
        public GameButton Action = new GameButton(Keys.Z, Buttons.A);
        public GameButton Shield = new GameButton(Keys.X, Buttons.A);

        public GameButton Spell01 = new GameButton(Keys.C, Buttons.Y);
        public GameButton Spell02 = new GameButton(Keys.A, Buttons.B);
        public GameButton SpecialAcceptButton = new GameButton(Keys.Enter, Buttons.Start);

        public GameButton Spell03 = new GameButton(Keys.S, Buttons.RightStick);
        public GameButton Spell04 = new GameButton(Keys.D, Buttons.RightStick);
        public GameButton Spell05 = new GameButton(Keys.V, Buttons.RightStick);

        public GameButton Spell06 = new GameButton(Keys.F, Buttons.RightStick);
        public GameButton Spell07 = new GameButton(Keys.Q, Buttons.RightStick);
        public GameButton Spell08 = new GameButton(Keys.W, Buttons.RightStick);

        public GameButton Spell09 = new GameButton(Keys.E, Buttons.RightStick);
        public GameButton Spell10 = new GameButton(Keys.R, Buttons.RightStick);

        /// <summary>
        /// These two are not in lxAllButtons, so neither Update nor the reset methods handle them.
        /// </summary>
        public GameButton ModifierShift = new GameButton(Keys.LeftShift, Buttons.A);
        public GameButton ModifierCtrl = new GameButton(Keys.LeftControl, Buttons.A);

        public GameButton MenuButton = new GameButton(Keys.Escape, Buttons.Start);
        public GameButton MenuBack = new GameButton(Keys.X, Buttons.B);

        /// <summary>
        /// L2 and R2 default to the same keys as ModifierShift and ModifierCtrl, and L1 shares D
        /// with Spell04.
        /// </summary>
        public GameButton L2 = new GameButton(Keys.LeftShift, Buttons.LeftTrigger);
        public GameButton L1 = new GameButton(Keys.D, Buttons.LeftShoulder);
        public GameButton R2 = new GameButton(Keys.LeftControl, Buttons.RightTrigger);
        public GameButton R1 = new GameButton(Keys.Tab, Buttons.RightShoulder);

        public GameButton MapButton = new GameButton(Keys.M, Buttons.Back);

        /// <summary>
        /// Takes an initial snapshot of each device so that the first Update has a real previous
        /// state to move into the last-state fields.
        /// </summary>
        public LocalInputHelper()
        {
            msCurrentState = Mouse.GetState();
            ksCurrentState = Keyboard.GetState();
            gsCurrentState = GamePad.GetState(enPlayerIndex);

            // This order sets the order of RecheckModifiers' lists, and so decides which button
            // GetConflictingShift and GetConflictingControl return first.
            lxAllButtons.Add(Spell01);
            lxAllButtons.Add(Spell02);
            lxAllButtons.Add(Spell03);
            lxAllButtons.Add(Spell04);
            lxAllButtons.Add(Spell05);
            lxAllButtons.Add(Spell06);
            lxAllButtons.Add(Spell07);
            lxAllButtons.Add(Spell08);
            lxAllButtons.Add(Spell09);
            lxAllButtons.Add(Spell10);
            lxAllButtons.Add(Up);
            lxAllButtons.Add(Left);
            lxAllButtons.Add(Down);
            lxAllButtons.Add(Right);
            lxAllButtons.Add(Attack);
            lxAllButtons.Add(Action);
            lxAllButtons.Add(Shield);
            lxAllButtons.Add(MenuButton);
            lxAllButtons.Add(MenuBack);
            lxAllButtons.Add(L2);
            lxAllButtons.Add(L1);
            lxAllButtons.Add(R2);
            lxAllButtons.Add(R1);
            lxAllButtons.Add(MapButton);
        }

        /// <summary>
        /// True only in Keyboard mode when the name of Down's key is not "Down"; the gamepad modes
        /// always give false.
        /// </summary>
        public bool IgnoreMovementDuringTextInput
        {
            get
            {
                if (enControlMode == ControlMode.Keyboard)
                {
                    if (Down.Key.ToString() != "Down")
                        return true;
                }
                
                return false;
            }
        }

        /// <summary>
        /// Reads the mouse directly rather than the stored states, and reports one button by fixed
        /// priority. With left and right both held it returns Left_Mouse; with nothing held it
        /// returns None.
        /// </summary>
        public static MouseButton PollMouseButton()
        {
            MouseButton enPolled = MouseButton.None;
            MouseState ms = Mouse.GetState();

            if (ms.LeftButton == ButtonState.Pressed)
                enPolled = MouseButton.Left_Mouse;
            else if (ms.MiddleButton == ButtonState.Pressed)
                enPolled = MouseButton.Middle_Mouse;
            else if (ms.RightButton == ButtonState.Pressed)
                enPolled = MouseButton.Right_Mouse;
            else if (ms.XButton1 == ButtonState.Pressed)
                enPolled = MouseButton.MouseXB1;
            else if (ms.XButton2 == ButtonState.Pressed)
                enPolled = MouseButton.MouseXB2;

            return enPolled;
        }

        /// <summary>
        /// In Keyboard mode, a conflict means A matches B's main key together with B's modifier. In
        /// the gamepad modes it means both share the same pad Button, and modifiers are ignored.
        /// </summary>
        public bool CheckConflict(GameButton A, GameButton B)
        {
            if (enControlMode == ControlMode.Keyboard)
            {
                if (A.Compare(B.xModifiedKey.xMainKey, B.xModifiedKey.enModifier))
                    return true;
            }
            else if (A.Button == B.Button)
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Reads only the current keyboard snapshot, so it stays true on every frame the key is
        /// held.
        /// </summary>
        public bool KeyDown(Keys key)
        {
            if (ksCurrentState.IsKeyDown(key))
                return true;

            return false;
        }

        /// <summary>
        /// True only on the Update where the key went from up to down; holding the key gives false
        /// on every later frame.
        /// </summary>
        public bool KeyPressed(Keys key)
        {
            if (ksCurrentState.IsKeyDown(key) && ksLastState.IsKeyUp(key))
                return true;

            return false;
        }


        /// <summary>
        /// Looks at the four face buttons plus Start and Back on the current pad snapshot; the
        /// d-pad, sticks, shoulders and triggers are not counted.
        /// </summary>
        public bool AnyGameFnassDown()
        {
            if (gsCurrentState.IsButtonDown(Buttons.A) ||
                gsCurrentState.IsButtonDown(Buttons.B) ||
                gsCurrentState.IsButtonDown(Buttons.X) ||
                gsCurrentState.IsButtonDown(Buttons.Y) ||
                gsCurrentState.IsButtonDown(Buttons.Start) || 
                gsCurrentState.IsButtonDown(Buttons.Back))
                return true;

            return false;
        }

        /// <summary>
        /// An empty array and an array holding only Keys.None both count as nothing pressed.
        /// </summary>
        public bool AnyKeyDown()
        {
            Keys[] keys = ksCurrentState.GetPressedKeys();

            if (keys.Length == 1 && keys[0] == Keys.None)
                return false;

            if (keys.Length > 0)
                return true;

            return false;
        }

        /// <summary>
        /// Covers the 21 movement, combat, spell and shoulder buttons; MenuButton, MenuBack,
        /// MapButton and the accept and modifier buttons keep their state.
        /// </summary>
        public void SoftReset()
        {
            Up.SoftReset();
            Down.SoftReset();
            Left.SoftReset();
            Right.SoftReset();

            Attack.SoftReset();
            Shield.SoftReset();
            Action.SoftReset();

            Spell01.SoftReset();
            Spell02.SoftReset();
            Spell03.SoftReset();
            Spell04.SoftReset();
            Spell05.SoftReset();
            Spell06.SoftReset();
            Spell07.SoftReset();
            Spell08.SoftReset();
            Spell09.SoftReset();
            Spell10.SoftReset();

            L1.SoftReset();
            L2.SoftReset();
            R1.SoftReset();
            R2.SoftReset();
        }


        /// <summary>
        /// Resets the same 21 buttons as SoftReset, through Reset. When recording, it also marks
        /// the current recorded frame by passing byInputC and 5 to Utility.AddByteToMask, then
        /// forces that frame to be recorded.
        /// </summary>
        public void DoReset()
        {
            Up.Reset();
            Down.Reset();
            Left.Reset();
            Right.Reset();

            Attack.Reset();
            Shield.Reset();
            Action.Reset();

            Spell01.Reset();
            Spell02.Reset();
            Spell03.Reset();
            Spell04.Reset();
            Spell05.Reset();
            Spell06.Reset();
            Spell07.Reset();
            Spell08.Reset();
            Spell09.Reset();
            Spell10.Reset();

            L1.Reset();
            L2.Reset();
            R1.Reset();
            R2.Reset();

            if (xRecordingReplay != null)
            {
                xRecordingReplay.xCurrentFrameRecording.byInputC = Utility.AddByteToMask(xRecordingReplay.xCurrentFrameRecording.byInputC, 5);
                xRecordingReplay.ForceRecord();
            }
        }

        /// <summary>
        /// Runs DoReset first, so a recording gets its reset mark. It then sets the same 21 buttons
        /// to released and not down, whatever Reset left in those fields.
        /// </summary>
        public void DoRelease()
        {
            // Logs only when the "Own" debug flag is set and this is the menu instance.
            if (CAS.IsDebugFlagSet_Release("Own") && this == Program.game.xInput_Menu)
                Log.AddLine("DoRelease in MenuInput");

            DoReset();

            Up.bReleased = true;
            Down.bReleased = true;
            Left.bReleased = true;
            Right.bReleased = true;
            Attack.bReleased = true;
            Shield.bReleased = true;
            Action.bReleased = true;
            Spell01.bReleased = true;
            Spell02.bReleased = true;
            Spell03.bReleased = true;
            Spell04.bReleased = true;
            Spell05.bReleased = true;
            Spell06.bReleased = true;
            Spell07.bReleased = true;
            Spell08.bReleased = true;
            Spell09.bReleased = true;
            Spell10.bReleased = true;
            L1.bReleased = true;
            L2.bReleased = true;
            R1.bReleased = true;
            R2.bReleased = true;

            Up.bDown = false;
            Down.bDown = false;
            Left.bDown = false;
            Right.bDown = false;
            Attack.bDown = false;
            Shield.bDown = false;
            Action.bDown = false;
            Spell01.bDown = false;
            Spell02.bDown = false;
            Spell03.bDown = false;
            Spell04.bDown = false;
            Spell05.bDown = false;
            Spell06.bDown = false;
            Spell07.bDown = false;
            Spell08.bDown = false;
            Spell09.bDown = false;
            Spell10.bDown = false;
            L1.bDown = false;
            L2.bDown = false;
            R1.bDown = false;
            R2.bDown = false;
        }


        /// <summary>
        /// With a recording running, ForceRecord is called here and again inside DoReset, so it
        /// runs twice per recheck.
        /// </summary>
        public void RecheckAll()
        {
            if (xRecordingReplay != null)
                xRecordingReplay.ForceRecord();

            DoReset();

            // Overwrites the current snapshots without moving them into the last-state fields. The
            // next Update moves them there and then, through bRecheckThisFrame, replaces the
            // previous keyboard and mouse state, or the pad state, with an empty one.
            msCurrentState = Mouse.GetState();
            ksCurrentState = Keyboard.GetState();
            gsCurrentState = GamePad.GetState(enPlayerIndex);

            Program.game._Player_OnInputRecheck();

            bRecheckThisFrame = true;
        }

        /// <summary>
        /// Clears bPressed and bReleased on all 24 buttons in lxAllButtons, so only what the replay
        /// sets this frame remains, then lets the replay fill them. Update calls this only while
        /// xPlayingReplay is set.
        /// </summary>
        public void SimulatedUpdate()
        {
            foreach (GameButton xButton in lxAllButtons)
                xButton.bPressed = xButton.bReleased = false;

            xPlayingReplay.UpdatePlayback(this, false);

            // Drops the replay once it reports bIsExiting, so the next Update returns to live
            // input.
            if (xPlayingReplay != null && xPlayingReplay.bIsExiting)
                xPlayingReplay = null;
        }

        /// <summary>
        /// The last states have to be taken before the new poll, so that each Try sees this frame
        /// against the previous one.
        /// </summary>
        public void Update()
        {
            // Updated First Last states, then the neu(e) states
            msLastState = msCurrentState;
            msCurrentState = Mouse.GetState();

            ksLastState = ksCurrentState;
            ksCurrentState = Keyboard.GetState();

            gsLastState = gsCurrentState;
            gsCurrentState = GamePad.GetState(enPlayerIndex);

            #region Playback
            // Playback returns early, which skips the overlay blanking, both mode branches, the
            // guard list and recording while a replay plays. Device states are still polled and
            // moved into the last-state fields.
            if (xPlayingReplay != null)
            {
                SimulatedUpdate();
                return;
            }
            #endregion

            // While the Steam overlay is up, the current snapshots are replaced by empty ones, so
            // every button is compared against a blank state until it closes.
            if (Program.game.xGlobalData.xMainMenuData.bSteamOverlayUp)
            {
                ksCurrentState = new KeyboardState();
                gsCurrentState = new GamePadState();
                msCurrentState = new MouseState();
            }

            if (enControlMode == ControlMode.Keyboard)
            {
                // After RecheckAll the previous keyboard and mouse states are emptied, so any
                // input still held is compared against nothing.
                if (bRecheckThisFrame)
                {
                    bRecheckThisFrame = false;
                    bChangedThisFrame = true;
                    ksLastState = new KeyboardState();
                    msLastState = new MouseState();
                }
                bChangedThisFrame = false;

                // The |= keeps bChangedThisFrame true once any button reports a change, and every
                // Try still runs because |= does not short-circuit.
                bChangedThisFrame |= Up.Try(ksCurrentState, ksLastState, msCurrentState, msLastState);
                bChangedThisFrame |= Left.Try(ksCurrentState, ksLastState, msCurrentState, msLastState);
                bChangedThisFrame |= Down.Try(ksCurrentState, ksLastState, msCurrentState, msLastState);
                bChangedThisFrame |= Right.Try(ksCurrentState, ksLastState, msCurrentState, msLastState);

                bChangedThisFrame |= Attack.Try(ksCurrentState, ksLastState, msCurrentState, msLastState);
                bChangedThisFrame |= Shield.Try(ksCurrentState, ksLastState, msCurrentState, msLastState);
                bChangedThisFrame |= Action.Try(ksCurrentState, ksLastState, msCurrentState, msLastState);

                bChangedThisFrame |= Spell01.Try(ksCurrentState, ksLastState, msCurrentState, msLastState);
                bChangedThisFrame |= Spell02.Try(ksCurrentState, ksLastState, msCurrentState, msLastState);
                bChangedThisFrame |= Spell03.Try(ksCurrentState, ksLastState, msCurrentState, msLastState);
                bChangedThisFrame |= Spell04.Try(ksCurrentState, ksLastState, msCurrentState, msLastState);
                bChangedThisFrame |= Spell05.Try(ksCurrentState, ksLastState, msCurrentState, msLastState);
                bChangedThisFrame |= Spell06.Try(ksCurrentState, ksLastState, msCurrentState, msLastState);
                bChangedThisFrame |= Spell07.Try(ksCurrentState, ksLastState, msCurrentState, msLastState);
                bChangedThisFrame |= Spell08.Try(ksCurrentState, ksLastState, msCurrentState, msLastState);
                bChangedThisFrame |= Spell09.Try(ksCurrentState, ksLastState, msCurrentState, msLastState);
                bChangedThisFrame |= Spell10.Try(ksCurrentState, ksLastState, msCurrentState, msLastState);

                bChangedThisFrame |= L1.Try(ksCurrentState, ksLastState, msCurrentState, msLastState);
                bChangedThisFrame |= L2.Try(ksCurrentState, ksLastState, msCurrentState, msLastState);
                bChangedThisFrame |= R1.Try(ksCurrentState, ksLastState, msCurrentState, msLastState);
                bChangedThisFrame |= R2.Try(ksCurrentState, ksLastState, msCurrentState, msLastState);

                // The menu and map buttons are polled, but their results are not folded into
                // bChangedThisFrame, so they never reset iFramesWithoutInput.
                bool bMenuButton = MenuButton.Try(ksCurrentState, ksLastState, msCurrentState, msLastState);
                bool bMenuBack = MenuBack.Try(ksCurrentState, ksLastState, msCurrentState, msLastState);

                if (CAS.IsDebugFlagSet_Release("Own"))
                {
                    if (MenuButton.bPressed)
                        Log.AddLine("Menu Button Press Detected in " + (this == Program.game.xInput_Menu ? "MenuInput" : "GameInput"));

                    if (MenuButton.bReleased)
                        Log.AddLine("Menu Button Release Detected in " + (this == Program.game.xInput_Menu ? "MenuInput" : "GameInput"));
                }

                bool bMapButton = MapButton.Try(ksCurrentState, ksLastState, msCurrentState, msLastState);

                if (iSpamDelay > 0)
                {
                    Up.TestSpam(iSpamDelay);
                    Down.TestSpam(iSpamDelay);
                    Left.TestSpam(iSpamDelay);
                    Right.TestSpam(iSpamDelay);
                }

                // Counts consecutive Updates with no gameplay change; any change resets it to
                // zero.
                if (bChangedThisFrame)
                    iFramesWithoutInput = 0;
                else
                    iFramesWithoutInput++;
            }
            else if (enControlMode == ControlMode.Gamepad360)
            {
                // Only the pad's previous state is emptied here; the keyboard and mouse states are
                // left as they are.
                if (bRecheckThisFrame)
                {
                    bRecheckThisFrame = false;
                    bChangedThisFrame = true;
                    gsLastState = new GamePadState();
                }

                bChangedThisFrame = false;

                // Threshold on the left stick's length, tested against both this frame and the
                // last one.
                float deadzone = 0.15f;
                bool lastSpecial = gsLastState.ThumbSticks.Left.Length() >= deadzone;
                bool special = gsCurrentState.ThumbSticks.Left.Length() >= deadzone;

                // The d-pad drives the directions only when the stick was inside the deadzone on
                // both frames. A stick that has just returned to centre still takes the stick
                // branch once, where every direction gets Try(false).
                if (special == false && lastSpecial == false)
                {
                    bChangedThisFrame |= Right.Try(gsCurrentState, gsLastState);
                    bChangedThisFrame |= Left.Try(gsCurrentState, gsLastState);
                    bChangedThisFrame |= Down.Try(gsCurrentState, gsLastState);
                    bChangedThisFrame |= Up.Try(gsCurrentState, gsLastState);

                    byLastDirectionPressedGamepad = 4;
                }
                else
                {
                    // Worked example: a stick at (0.5, 0.1) has length about 0.51, so special is
                    // true. X of 0.5 is above 0.15, giving Right.Try(true), while Left, Down and
                    // Up get Try(false) because 0.1 lies inside plus or minus 0.15.
                    Vector2 joyRaw = gsCurrentState.ThumbSticks.Left;
                    Vector2 joyLast = gsLastState.ThumbSticks.Left;

                    if ((special && joyRaw.X > deadzone)) { bChangedThisFrame |= Right.Try(true); }
                    else if ((!special || joyRaw.X < deadzone)) { bChangedThisFrame |= Right.Try(false); }

                    if (joyRaw.X < -deadzone && special != false) { bChangedThisFrame |= Left.Try(true); }
                    else if ((!special || joyRaw.X > -deadzone)) { bChangedThisFrame |= Left.Try(false); }

                    if ((special && joyRaw.Y < -deadzone)) { bChangedThisFrame |= Down.Try(true); }
                    else if ((!special || joyRaw.Y > -deadzone)) { bChangedThisFrame |= Down.Try(false); }

                    if ((special && joyRaw.Y > deadzone)) { bChangedThisFrame |= Up.Try(true); }
                    else if ((!special || joyRaw.Y < deadzone)) { bChangedThisFrame |= Up.Try(false); }

                    // The larger axis picks the direction. For (0.5, 0.1), absX wins and X is
                    // positive, giving 1; for (-0.2, 0.6), absY wins and Y is positive, giving 0.
                    // Ties go to the horizontal axis.
                    float absX = Math.Abs(joyRaw.X);
                    float absY = Math.Abs(joyRaw.Y);
                    byLastDirectionPressedGamepad = 0;

                    if (absX >= absY)
                    {
                        // left-right
                        if ((joyRaw.X < 0))
                        {
                            byLastDirectionPressedGamepad = 3;
                        }
                        else
                        {
                            byLastDirectionPressedGamepad = 1;
                        }
                    }
                    else
                    {
                        // up-down 
                        if (joyRaw.Y < 0)
                        {
                            byLastDirectionPressedGamepad = 2;
                        }
                        else
                        {
                            byLastDirectionPressedGamepad = 0;
                        }
                    }
                }

                if (iSpamDelay > 0)
                {
                    Up.TestSpam(iSpamDelay);
                    Down.TestSpam(iSpamDelay);
                    Left.TestSpam(iSpamDelay);
                    Right.TestSpam(iSpamDelay);
                }

                // Spell01 and Spell02 are the only spells polled from the pad in this mode.
                bChangedThisFrame |= Attack.Try(gsCurrentState, gsLastState);
                bChangedThisFrame |= Shield.Try(gsCurrentState, gsLastState);
                bChangedThisFrame |= Action.Try(gsCurrentState, gsLastState);

                bChangedThisFrame |= Spell01.Try(gsCurrentState, gsLastState);
                bChangedThisFrame |= Spell02.Try(gsCurrentState, gsLastState);

                bChangedThisFrame |= L1.Try(gsCurrentState, gsLastState);
                bChangedThisFrame |= L2.Try(gsCurrentState, gsLastState);
                bChangedThisFrame |= R1.Try(gsCurrentState, gsLastState);
                bChangedThisFrame |= R2.Try(gsCurrentState, gsLastState);


                bool bMenuButton = MenuButton.Try(gsCurrentState, gsLastState);
                bool bMenuBack = MenuBack.Try(gsCurrentState, gsLastState);

                bool bMapButton = MapButton.Try(gsCurrentState, gsLastState);

                if (bChangedThisFrame)
                    iFramesWithoutInput = 0;
                else
                    iFramesWithoutInput++;
            }

            // Runs after polling in both modes, so it overrides whatever Try just set on these
            // buttons this frame.
            foreach (GameButton xButton in lxGuardPressNextFrame)
            {
                xButton.bPressed = false;
                xButton.bDown = false;
            }
            lxGuardPressNextFrame.Clear();

            // Recording runs after the guard list is applied, so the recorder reads guarded
            // buttons as not pressed and not down.
            if (xRecordingReplay != null)
            {
                xRecordingReplay.RecordInput(this);
                bDoAdditionalRecording = true;
            }
        }

        /// <summary>
        /// Applies one frame of replayed flags. ab holds pressed and released pairs for Up, Down,
        /// Left and Right, and ab2 holds them for Attack, Shield, Action and Spell02, at indices 0
        /// to 7. Both arrays need at least eight entries, and a false entry leaves that button
        /// unchanged.
        /// </summary>
        public void Fill(bool[] ab, bool[] ab2)
        {
            if (ab[0])
                Up.Pressed();
            if (ab[1])
                Up.Released();
            if (ab[2])
                Down.Pressed();
            if (ab[3])
                Down.Released();
            if (ab[4])
                Left.Pressed();
            if (ab[5])
                Left.Released();
            if (ab[6])
                Right.Pressed();
            if (ab[7])
                Right.Released();

            if (ab2[0])
                Attack.Pressed();
            if (ab2[1])
                Attack.Released();
            if (ab2[2])
                Shield.Pressed();
            if (ab2[3])
                Shield.Released();
            if (ab2[4])
                Action.Pressed();
            if (ab2[5])
                Action.Released();
            if (ab2[6])
                Spell02.Pressed();
            if (ab2[7])
                Spell02.Released();
        }
    }
}
