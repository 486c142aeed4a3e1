/*
 * Builds the text of one input field from the EventInput character event, which every instance
 * subscribes to when constructed. A field accepts characters only while bIsActive is set; Enter
 * sets bInputWaiting, which blocks further typing until FetchInput or Activate clears it. Update
 * counts frames for the blinking-caret overload of RenderMarker.
 */
using EventInput;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
	public class TextInput
	{
		public uint iExistFrames;

		public string sInput = "";

		public int iMaxLength = 1000;

		public bool bIsActive = false;

		public bool bInputWaiting = false;

		public void Init()
		{
			EventInput.EventInput.CharEntered += new CharEnteredHandler(this.CharEntered);
		}

		public TextInput(int p_iMaxLength)
		{
			this.Init();
			this.iMaxLength = p_iMaxLength;
		}

		/// <summary>
		/// Hands back the text and empties the field; clearing bInputWaiting lets typing resume.
		/// </summary>
		public string FetchInput()
		{
			string result = this.sInput;
			this.sInput = "";
			this.bInputWaiting = false;
			return result;
		}

		public void Activate()
		{
			this.bIsActive = true;
			this.bInputWaiting = false;
		}

		public void RenderMarker(SpriteBatch spriteBatch, Vector2 v2PosOfTextinput, SpriteFont font)
		{
			// Places a 1-pixel caret at the end of the text, running from 10% to 90% of the line
			// height.
			v2PosOfTextinput.X += font.MeasureString(this.sInput).X;
			v2PosOfTextinput.Y += font.MeasureString("I").Y * 0.1f;
			spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle((int)v2PosOfTextinput.X, (int)v2PosOfTextinput.Y, 1, (int)(font.MeasureString("I").Y * 0.8f)), Color.White);
		}

		public void RenderMarker(SpriteBatch spriteBatch, Vector2 v2PosOfTextinput, SpriteFont font, Color col, uint iMarkerInterval)
		{
			// Hides the caret for the later part of each cycle: with an interval of 30 it shows
			// while iExistFrames % 60 is 0 to 30.
			if (this.iExistFrames % (iMarkerInterval * 2u) > iMarkerInterval)
			{
				return;
			}
			v2PosOfTextinput.X += font.MeasureString(this.sInput).X;
			v2PosOfTextinput.Y += font.MeasureString("I").Y * 0.1f;
			spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle((int)v2PosOfTextinput.X, (int)v2PosOfTextinput.Y, 1, (int)(font.MeasureString("I").Y * 0.8f)), col);
		}

		public void CharEntered(object sender, CharacterEventArgs e)
		{
			// Inactive fields, and fields holding a submitted line, ignore every character.
			if (!this.bIsActive || this.bInputWaiting)
			{
				return;
			}
			if (e.Character == '\b')
			{
				if (this.sInput.Length > 0)
				{
					this.sInput = this.sInput.Substring(0, this.sInput.Length - 1);
				}
			}
			else if (e.Character == '\r')
			{
				this.HandleInput();
			}
			else
			{
				if (e.Character == '\u001b')
				{
					return;
				}
				bool altPressed = e.AltPressed;
				if (this.sInput.Length >= this.iMaxLength)
				{
					return;
				}
				// Characters typed while left Control is held are dropped.
				if (!Program.game.xInput_Menu.KeyDown(Keys.LeftControl))
				{
					this.sInput += e.Character;
				}
			}
		}

		public void KeyDown(object sender, KeyEventArgs e)
		{
			if (!this.bIsActive)
			{
				return;
			}
		}

		private void HandleInput()
		{
			this.bInputWaiting = true;
		}

		public void Trim()
		{
			if (this.sInput == null || this.sInput == "")
			{
				return;
			}
			if (this.sInput.Length > this.iMaxLength)
			{
				this.sInput = this.sInput.Substring(0, this.iMaxLength);
			}
		}

		public void Update()
		{
			this.iExistFrames += 1u;
		}

		/// <summary>
		/// Clears the text but leaves bInputWaiting as it is, unlike FetchInput.
		/// </summary>
		public void SendChatInput()
		{
			this.sInput = "";
		}
	}
}
