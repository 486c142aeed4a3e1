/*
 * Tracks one bindable input, a keyboard key or mouse button with an optional modifier key plus a
 * gamepad button, and turns the input state sampled each frame into edge flags. Each Try overload
 * is meant to run once per frame. It counts held frames in iFramesDown, calls Pressed on the frame
 * the input goes down and Released on the frame it comes up, and returns true only on those
 * frames. On every other frame it clears bPressed and bReleased, so each flag lasts a single
 * frame. iMenuExitLock holds the input off, while TestSpam, Recheck and the two resets adjust the
 * same flags from outside.
 */
namespace SoG
{
	public class GameButton
	{
		public LocalInputHelper.ModifiedKey xModifiedKey;
		public Microsoft.Xna.Framework.Input.Buttons Button;

		public bool bPressed;

		public bool bReleased;

		public bool bDown;

		/// <summary>
		/// Frames left during which the keyboard and gamepad Try overloads ignore this input; it
		/// drops to 0 early as soon as the input is seen up.
		/// </summary>
		public int iMenuExitLock;

		/// <summary>
		/// Frames the input has been held: 1 on the press frame, raised by one per further held
		/// frame, and 0 after release.
		/// </summary>
		public int iFramesDown;

		/// <summary>
		/// Setting either MouseButton or Key replaces the main binding with a new KeyOrMouse of
		/// that kind; the modifier is kept.
		/// </summary>
		public LocalInputHelper.MouseButton MouseButton
		{
			get
			{
				return this.xModifiedKey.xMainKey.mouse;
			}
			set
			{
				this.xModifiedKey.xMainKey = new LocalInputHelper.KeyOrMouse(value);
			}
		}

		public Microsoft.Xna.Framework.Input.Keys Key
		{
			get
			{
				return this.xModifiedKey.xMainKey.key;
			}
			set
			{
				this.xModifiedKey.xMainKey = new LocalInputHelper.KeyOrMouse(value);
			}
		}

		public Microsoft.Xna.Framework.Input.Keys Modifier
		{
			get
			{
				return this.xModifiedKey.enModifier;
			}
			set
			{
				this.xModifiedKey.enModifier = value;
			}
		}

		/// <summary>
		/// A bound modifier adds a one-letter prefix: "c" for LeftControl and "s" for any other
		/// modifier.
		/// </summary>
		public override string ToString()
		{
			if (this.xModifiedKey.enModifier == Microsoft.Xna.Framework.Input.Keys.None)
			{
				return Utility.String_ConvertFromKeyEnum(this.xModifiedKey.xMainKey, 3);
			}
			string result = "s";
			if (this.Modifier == Microsoft.Xna.Framework.Input.Keys.LeftControl)
			{
				result = "c";
			}
			return result + Utility.String_ConvertFromKeyEnum(this.xModifiedKey.xMainKey, 3);
		}

		/// <summary>
		/// Both parts must match, so a key bound with LeftShift does not compare equal to the same
		/// key with no modifier.
		/// </summary>
		public bool Compare(LocalInputHelper.KeyOrMouse xKeyOrMouse, Microsoft.Xna.Framework.Input.Keys enModifier)
		{
			bool result;
			if (this.xModifiedKey.xMainKey.Compare(xKeyOrMouse) && this.Modifier == enModifier)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Starts a hold: iFramesDown restarts at 1 and the frame reads as pressed and down.
		/// </summary>
		public void Pressed()
		{
			this.iFramesDown = 1;
			this.bPressed = true;
			this.bDown = true;
			this.bReleased = false;
		}

		public void Released()
		{
			this.iFramesDown = 0;
			this.bReleased = true;
			this.bDown = false;
			this.bPressed = false;
		}

		public GameButton(Microsoft.Xna.Framework.Input.Keys key)
		{
			this.xModifiedKey = new LocalInputHelper.ModifiedKey(key);
		}

		public GameButton(Microsoft.Xna.Framework.Input.Keys key, Microsoft.Xna.Framework.Input.Buttons button)
		{
			this.xModifiedKey = new LocalInputHelper.ModifiedKey(key);
			this.Button = button;
		}

		public GameButton(LocalInputHelper.ModifiedKey xModifiedKey, Microsoft.Xna.Framework.Input.Buttons button)
		{
			this.xModifiedKey = xModifiedKey;
			this.Button = button;
		}

		/// <summary>
		/// Counts as down only while both the main input and the modifier key are held, in either
		/// order, since only the current state is checked. Letting go of either, or losing focus
		/// with no dedicated input device, releases it.
		/// </summary>
		public bool TryModified(Microsoft.Xna.Framework.Input.KeyboardState ks, Microsoft.Xna.Framework.Input.KeyboardState ksLastState, Microsoft.Xna.Framework.Input.MouseState ms, Microsoft.Xna.Framework.Input.MouseState msLastState)
		{
			// A dedicated input device (iDedicatedInputDevice of 0 or more) keeps input live even
			// while the game window is inactive.
			bool view_IsActive = Program.GetTheGame().IsActive || Program.game.xOptions.iDedicatedInputDevice > -1;
			bool down = this.xModifiedKey.xMainKey.IsDown(ks, ms);
			if (down && this.bDown)
			{
				this.iFramesDown++;
			}
			if ((!down || ks.IsKeyUp(this.xModifiedKey.enModifier) || !view_IsActive) && this.bDown)
			{
				this.Released();
				return true;
			}
			if (down && ks.IsKeyDown(this.xModifiedKey.enModifier))
			{
				if (view_IsActive && !this.bDown)
				{
					this.Pressed();
					return true;
				}
			}
			// No transition this frame: the one-frame edge flags are cleared while bDown and
			// iFramesDown carry over.
			this.bReleased = (this.bPressed = false);
			return false;
		}

		/// <summary>
		/// With bUseModifierKeys on, buttons that have a modifier go through TryModified instead of
		/// the plain path below.
		/// </summary>
		public bool Try(Microsoft.Xna.Framework.Input.KeyboardState ks, Microsoft.Xna.Framework.Input.KeyboardState ksLastState, Microsoft.Xna.Framework.Input.MouseState ms, Microsoft.Xna.Framework.Input.MouseState msLastState)
		{
			bool down = this.xModifiedKey.xMainKey.IsDown(ks, ms);
			// The lock skips state updates, so bDown and iFramesDown stay frozen until it ends; a
			// locked button gives no press, so the press that set the lock does not carry on.
			if (this.iMenuExitLock > 0)
			{
				this.iMenuExitLock--;
				this.bPressed = false;
				if (!down)
				{
					this.iMenuExitLock = 0;
				}
				return false;
			}
			bool view_IsActive = Program.game.IsActive || Program.game.xOptions.iDedicatedInputDevice > -1;
			if (Program.GetTheGame().xOptions.bUseModifierKeys)
			{
				if (this.xModifiedKey.enModifier != Microsoft.Xna.Framework.Input.Keys.None)
				{
					return this.TryModified(ks, ksLastState, ms, msLastState);
				}
				// An unmodified binding is blocked while LeftShift or LeftControl is held and
				// GetConflictingShift or GetConflictingControl returns non-null for its key or
				// mouse button. Blocking works through view_IsActive, so a held button is released
				// and an up one cannot be pressed.
				if (view_IsActive)
				{
					if (this.xModifiedKey.xMainKey.bIsMouseButton)
					{
						view_IsActive = ((ks.IsKeyUp(Microsoft.Xna.Framework.Input.Keys.LeftShift) || LocalInputHelper.GetConflictingShift(this.MouseButton) == null) && (ks.IsKeyUp(Microsoft.Xna.Framework.Input.Keys.LeftControl) || LocalInputHelper.GetConflictingControl(this.MouseButton) == null));
					}
					else
					{
						view_IsActive = ((ks.IsKeyUp(Microsoft.Xna.Framework.Input.Keys.LeftShift) || LocalInputHelper.GetConflictingShift(this.Key) == null) && (ks.IsKeyUp(Microsoft.Xna.Framework.Input.Keys.LeftControl) || LocalInputHelper.GetConflictingControl(this.Key) == null));
					}
				}
			}
			if (down && this.bDown)
			{
				this.iFramesDown++;
			}
			// Trace: up then down gives Pressed, true and iFramesDown 1; held the next frame gives
			// iFramesDown 2 and false with bPressed cleared; let go gives Released, true and
			// iFramesDown 0.
			if ((!down || !view_IsActive) && this.bDown)
			{
				this.Released();
				return true;
			}
			if (down)
			{
				if (view_IsActive && !this.bDown)
				{
					this.Pressed();
					return true;
				}
			}
			this.bReleased = (this.bPressed = false);
			return false;
		}

		/// <summary>
		/// Gamepad version: the same transitions driven by Button, with no modifier handling.
		/// </summary>
		public bool Try(Microsoft.Xna.Framework.Input.GamePadState ks, Microsoft.Xna.Framework.Input.GamePadState ksLastState)
		{
			if (this.iMenuExitLock > 0)
			{
				this.iMenuExitLock--;
				this.bPressed = false;
				if (!ks.IsButtonDown(this.Button))
				{
					this.iMenuExitLock = 0;
				}
				return false;
			}
			bool view_IsActive = Program.GetTheGame().IsActive || Program.game.xOptions.iDedicatedInputDevice > -1;
			if (ks.IsButtonDown(this.Button) && this.bDown)
			{
				this.iFramesDown++;
			}
			if ((ks.IsButtonUp(this.Button) || !view_IsActive) && this.bDown)
			{
				this.Released();
				this.iMenuExitLock = 0;
				return true;
			}
			if (ks.IsButtonDown(this.Button))
			{
				if (view_IsActive && !this.bDown)
				{
					this.Pressed();
					return true;
				}
			}
			this.bReleased = (this.bPressed = false);
			return false;
		}

		/// <summary>
		/// Drives the same transitions from a flag the caller supplies in place of a device
		/// reading; the focus rule still applies.
		/// </summary>
		public bool Try(bool bHandleAsPressed)
		{
			bool view_IsActive = Program.GetTheGame().IsActive || Program.game.xOptions.iDedicatedInputDevice > -1;
			if (bHandleAsPressed && this.bDown)
			{
				this.iFramesDown++;
			}
			if ((!bHandleAsPressed || !view_IsActive) && this.bDown)
			{
				this.Released();
				return true;
			}
			if (bHandleAsPressed)
			{
				if (view_IsActive && !this.bDown)
				{
					this.Pressed();
					return true;
				}
			}
			this.bReleased = (this.bPressed = false);
			return false;
		}

		/// <summary>
		/// Turns a long hold into repeats: once iFramesDown passes iSpamCounter, bPressed is set on
		/// every fifth frame, so with 30 that is frames 35, 40, 45 and so on. It must run after
		/// that frame's Try, which clears bPressed on held frames.
		/// </summary>
		public void TestSpam(int iSpamCounter)
		{
			if (this.iFramesDown > iSpamCounter && this.iFramesDown % 5 == 0)
			{
				this.bPressed = true;
			}
		}

		/// <summary>
		/// Sets the state straight from the snapshot without comparing with bDown, so a held input
		/// gets a fresh Pressed and an up one a Released.
		/// </summary>
		public bool Recheck(Microsoft.Xna.Framework.Input.KeyboardState ks, Microsoft.Xna.Framework.Input.MouseState ms)
		{
			bool result;
			if (this.xModifiedKey.xMainKey.IsDown(ks, ms))
			{
				this.Pressed();
				result = true;
			}
			else
			{
				this.Released();
				result = false;
			}
			return result;
		}

		public bool Recheck(Microsoft.Xna.Framework.Input.GamePadState ks)
		{
			bool result;
			if (ks.IsButtonDown(this.Button))
			{
				this.Pressed();
				result = true;
			}
			else
			{
				this.Released();
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Clears only the edge flags; bDown and iFramesDown stay, so a still-held input continues
		/// without a new press.
		/// </summary>
		public void SoftReset()
		{
			this.bPressed = (this.bReleased = false);
		}

		/// <summary>
		/// Also clears bDown, so if the input is still held the next Try reports a fresh press.
		/// </summary>
		public void Reset()
		{
			this.bDown = (this.bPressed = (this.bReleased = false));
		}
	}
}
