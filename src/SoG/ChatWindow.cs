/*
 * Keeps the chat log, per-player speech bubbles and the shared bubble textures, and draws the log
 * above a text-entry line. New messages go to the front of lxChatMessages, so index 0 is the
 * newest, and the list is capped at iMaxMessages by dropping the tail. Update is meant to run once
 * per game update: it ages messages into a fade during the last unit of fChatMessageFadetime and
 * counts bubbles down until they are removed. The three render methods share one layout and differ
 * in which messages they show; each reads the input registered as "ChatWindow" in TextInputMaster
 * for the entry line and to decide whether the log fades.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using EventInput;

namespace SoG
{
	public class ChatWindow
	{
		public enum Emotes : byte
		{
			Laugh,
			Cry,
			Exclamation,
			QuestionMark,
			Angry,
			Upset,
			Love,
			SweatDrop,
			Dots,
			Fish,
			Examine,
			Cute,
			Annoyed
		}

		/// <summary>
		/// Speech bubble tied to a PlayerView; iDisplayTimer drops by one on each ChatWindow.Update
		/// call, while iStartTime keeps the value it started from.
		/// </summary>
		public class PlayerChatBubble
		{
			public PlayerView xView;

			public string sMessage;

			public int iDisplayTimer;

			public int iStartTime;

			public PlayerChatBubble(PlayerView p_xView, string p_sMessage)
			{
				this.xView = p_xView;
				this.sMessage = p_sMessage;
				// Longer text stays up longer: a 5-character message gets 260 + 5 * 3 = 275
				// updates.
				this.iStartTime = (this.iDisplayTimer = 260 + p_sMessage.Length * 3);
			}
		}

		public bool bAutoPostMessage;

		public SpriteFont font;

		/// <summary>
		/// Newest first; both AddMessage overloads insert at index 0 and trim the tail.
		/// </summary>
		public List<ChatMessage> lxChatMessages = new List<ChatMessage>();

		/// <summary>
		/// Age at which a message is fully faded; the fade itself covers only the last unit before
		/// it, as Update shows.
		/// </summary>
		public float fChatMessageFadetime = 5f;

		/// <summary>
		/// Each insert removes at most one entry, so lowering this value shrinks the list by one
		/// per new message rather than all at once.
		/// </summary>
		public int iMaxMessages = 12;

		public int iTrackBack;

		public List<PlayerChatBubble> lxChatBubbles = new List<PlayerChatBubble>();

		public static float fVirtualHeightAdd = 1E-06f;

		public static Texture2D txCBBotLeft_Shiidu;

		public static Texture2D txCBBotLeft_Trunk;

		public static Texture2D txCBBotLeft_Trunk2;

		public static Texture2D txCBBotLeft_Bag;

		public static Texture2D txCBBotLeft;

		public static Texture2D txCBTopLeft;

		public static Texture2D txCBLeft;

		public static Texture2D txCBTop;

		public static Texture2D txCBBot;

		public static Texture2D txCBRight;

		public static Texture2D txCBTopRight;

		public static Texture2D txCBBotRight;

		public static Texture2D txCBSignBotLeft;

		public static Texture2D txCBSignTopLeft;

		public static Texture2D txCBSignLeft;

		public static Texture2D txCBSignTop;

		public static Texture2D txCBSignBot;

		public static Texture2D txCBSignRight;

		public static Texture2D txCBSignTopRight;

		public static Texture2D txCBSignBotRight;

		public static Texture2D txCBFFSignBotLeft;

		public static Texture2D txCBFFSignTopLeft;

		public static Texture2D txCBFFSignLeft;

		public static Texture2D txCBFFSignTop;

		public static Texture2D txCBFFSignBot;

		public static Texture2D txCBFFSignRight;

		public static Texture2D txCBFFSignTopRight;

		public static Texture2D txCBFFSignBotRight;

		public List<string> lsMessageHistory = new List<string>();

		public string sLastMessage = "";

		public Dictionary<PlayerView, IEffect> dxxPlayerEmoteEffects = new Dictionary<PlayerView, IEffect>();

		public ChatWindow(SpriteFont p_font)
		{
			this.font = p_font;
		}

		public void ChangeFont(SpriteFont p_font)
		{
			this.font = p_font;
		}

		/// <summary>
		/// Maps an emote to its animated effect, with Heart as the fallback; Laugh and Cry have no
		/// case, so they also get the heart effect.
		/// </summary>
		public static SortedAnimated.SortedAnimatedEffects GetEmoteEffect(Emotes enEmote)
		{
			SortedAnimated.SortedAnimatedEffects enEffect = SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Heart;
			switch (enEmote)
			{
			case Emotes.Exclamation:
				enEffect = SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation;
				break;
			case Emotes.QuestionMark:
				enEffect = SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Question;
				break;
			case Emotes.Love:
				enEffect = SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Heart;
				break;
			case Emotes.Upset:
				enEffect = SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Upset;
				break;
			case Emotes.Angry:
				enEffect = SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Angry;
				break;
			case Emotes.Annoyed:
				enEffect = SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Annoyed;
				break;
			case Emotes.Dots:
				enEffect = SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Dots;
				break;
			case Emotes.SweatDrop:
				enEffect = SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_SweatDrop;
				break;
			case Emotes.Fish:
				enEffect = SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_FishAuto;
				break;
			case Emotes.Examine:
				enEffect = SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_ExamineAuto;
				break;
			case Emotes.Cute:
				enEffect = SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Cute;
				break;
			}
			return enEffect;
		}

		/// <summary>
		/// Loads every bubble border piece into static fields shared by all instances, which stay
		/// null until this runs. The plain set has four bottom-left variants besides its eight
		/// frame pieces, while the Skylt and FFSkylt sets each supply just the eight pieces of a
		/// frame.
		/// </summary>
		public static void Init(ContentManager Content)
		{
			ChatWindow.txCBBot = Content.Load<Texture2D>("GUI/ChattBubbl0n/Bot");
			ChatWindow.txCBTop = Content.Load<Texture2D>("GUI/ChattBubbl0n/Top");
			ChatWindow.txCBTopLeft = Content.Load<Texture2D>("GUI/ChattBubbl0n/TopLeft");
			ChatWindow.txCBTopRight = Content.Load<Texture2D>("GUI/ChattBubbl0n/TopRight");
			ChatWindow.txCBLeft = Content.Load<Texture2D>("GUI/ChattBubbl0n/Left");
			ChatWindow.txCBRight = Content.Load<Texture2D>("GUI/ChattBubbl0n/Right");
			ChatWindow.txCBBotLeft = Content.Load<Texture2D>("GUI/ChattBubbl0n/BotLeft");
			ChatWindow.txCBBotRight = Content.Load<Texture2D>("GUI/ChattBubbl0n/BotRight");
			ChatWindow.txCBBotLeft_Shiidu = Content.Load<Texture2D>("GUI/ChattBubbl0n/BotLeft_Shiidu");
			ChatWindow.txCBBotLeft_Trunk = Content.Load<Texture2D>("GUI/ChattBubbl0n/BotLeft_Trunk");
			ChatWindow.txCBBotLeft_Trunk2 = Content.Load<Texture2D>("GUI/ChattBubbl0n/BotLeft_Trunk2");
			ChatWindow.txCBBotLeft_Bag = Content.Load<Texture2D>("GUI/ChattBubbl0n/BotLeft_Bag");
			ChatWindow.txCBSignBot = Content.Load<Texture2D>("GUI/ChattBubbl0n/Skylt/Bot");
			ChatWindow.txCBSignTop = Content.Load<Texture2D>("GUI/ChattBubbl0n/Skylt/Top");
			ChatWindow.txCBSignTopLeft = Content.Load<Texture2D>("GUI/ChattBubbl0n/Skylt/TopLeft");
			ChatWindow.txCBSignTopRight = Content.Load<Texture2D>("GUI/ChattBubbl0n/Skylt/TopRight");
			ChatWindow.txCBSignLeft = Content.Load<Texture2D>("GUI/ChattBubbl0n/Skylt/Left");
			ChatWindow.txCBSignRight = Content.Load<Texture2D>("GUI/ChattBubbl0n/Skylt/Right");
			ChatWindow.txCBSignBotLeft = Content.Load<Texture2D>("GUI/ChattBubbl0n/Skylt/BotLeft");
			ChatWindow.txCBSignBotRight = Content.Load<Texture2D>("GUI/ChattBubbl0n/Skylt/BotRight");
			ChatWindow.txCBFFSignBot = Content.Load<Texture2D>("GUI/ChattBubbl0n/FFSkylt/Bot");
			ChatWindow.txCBFFSignRight = Content.Load<Texture2D>("GUI/ChattBubbl0n/FFSkylt/Right");
			ChatWindow.txCBFFSignTopRight = Content.Load<Texture2D>("GUI/ChattBubbl0n/FFSkylt/TopRight");
			ChatWindow.txCBFFSignBotRight = Content.Load<Texture2D>("GUI/ChattBubbl0n/FFSkylt/BotRight");
			ChatWindow.txCBFFSignBotLeft = Content.Load<Texture2D>("GUI/ChattBubbl0n/FFSkylt/BotLeft");
			ChatWindow.txCBFFSignTopLeft = Content.Load<Texture2D>("GUI/ChattBubbl0n/FFSkylt/TopLeft");
			ChatWindow.txCBFFSignLeft = Content.Load<Texture2D>("GUI/ChattBubbl0n/FFSkylt/Left");
			ChatWindow.txCBFFSignTop = Content.Load<Texture2D>("GUI/ChattBubbl0n/FFSkylt/Top");
		}

		/// <summary>
		/// Keeps at most one bubble per PlayerView: an existing bubble for the same view is removed
		/// first, and the new one is appended at the end rather than taking the old one's place.
		/// </summary>
		public void AddChatBubble(PlayerChatBubble xBub)
		{
			for (int i = 0; i < this.lxChatBubbles.Count; i++)
			{
				if (this.lxChatBubbles[i].xView == xBub.xView)
				{
					this.lxChatBubbles.RemoveAt(i);
					break;
				}
			}
			this.lxChatBubbles.Add(xBub);
		}

		public void AddMessage(string p_sMessage)
		{
			// Stored in white, the ChatMessage default; with 12 messages already present the count
			// briefly reaches 13, and the oldest one, at the end, is dropped.
			this.lxChatMessages.Insert(0, new ChatMessage(p_sMessage));
			if (this.lxChatMessages.Count > this.iMaxMessages)
			{
				this.lxChatMessages.RemoveAt(this.lxChatMessages.Count - 1);
			}
		}

		/// <summary>
		/// With bNoSpam a message is discarded if the log already holds identical text whose
		/// fTimeExisted is still under 10; otherwise it is inserted and trimmed like the string
		/// overload.
		/// </summary>
		public void AddMessage(ChatMessage p_xMessage, bool bNoSpam = false)
		{
			if (bNoSpam)
			{
				for (int i = 0; i < this.lxChatMessages.Count; i++)
				{
					// Only the text is compared, so the same words in a different colour still
					// count as a repeat.
					if (this.lxChatMessages[i].fTimeExisted < 10f && this.lxChatMessages[i].sMessage == p_xMessage.sMessage)
					{
						return;
					}
				}
			}
			this.lxChatMessages.Insert(0, p_xMessage);
			if (this.lxChatMessages.Count > this.iMaxMessages)
			{
				this.lxChatMessages.RemoveAt(this.lxChatMessages.Count - 1);
			}
		}

		public void Close()
		{
		}

		/// <summary>
		/// Adds StateMaster.fDeltaTime to each message's age, sets the fade alpha, and ticks each
		/// bubble down once per call.
		/// </summary>
		public void Update()
		{
			for (int i = 0; i < this.lxChatMessages.Count; i++)
			{
				this.lxChatMessages[i].fTimeExisted += StateMaster.fDeltaTime;
				// Alpha stays at its initial 1 until the age passes the fade time minus one; with
				// the default 5, an age of 4.5 gives 5 - 4.5 = 0.5, and any age past 5 gives 0.
				if (this.lxChatMessages[i].fTimeExisted > this.fChatMessageFadetime - 1f)
				{
					if (this.lxChatMessages[i].fTimeExisted > this.fChatMessageFadetime)
					{
						this.lxChatMessages[i].fRenderAlpha = 0f;
					}
					else
					{
						this.lxChatMessages[i].fRenderAlpha = this.fChatMessageFadetime - this.lxChatMessages[i].fTimeExisted;
					}
				}
			}
			for (int j = 0; j < this.lxChatBubbles.Count; j++)
			{
				this.lxChatBubbles[j].iDisplayTimer--;
				if (this.lxChatBubbles[j].iDisplayTimer <= 0)
				{
					// Decrementing j after RemoveAt keeps the loop on the element that slid into
					// the freed slot, so no bubble skips its tick.
					this.lxChatBubbles.RemoveAt(j--);
				}
			}
		}

		/// <summary>
		/// Draws only the newest message above the entry line; with an empty log it returns before
		/// drawing anything, the entry line included.
		/// </summary>
		public void RenderChatWindow_Last2(SpriteBatch spriteBatch, Vector2 v2LowerLeft)
		{
			float fBoxHeight = 0f;
			int iLeft = (int)v2LowerLeft.X;
			int iBottom = (int)v2LowerLeft.Y;
			TextInputMaster xTextInputMaster = Program.GetTheGame().xTextInputMaster;
			if (this.lxChatMessages.Count == 0)
			{
				return;
			}
			ChatMessage chatMessage = this.lxChatMessages[0];
			// Box height is the newest message's measured height plus one line height, the extra
			// line covering the entry row.
			fBoxHeight += this.font.MeasureString(Utility.String_CutToSize(chatMessage.sMessage, 250, this.font, false)).Y;
			fBoxHeight += this.font.MeasureString("I").Y;
			float fAlpha = 1f;
			// While the chat input is inactive, the box and the text take the newest message's
			// fade alpha; while it is active, everything stays fully visible.
			if (this.lxChatMessages.Count > 0 && !xTextInputMaster.lxActiveInputs["ChatWindow"].bIsActive)
			{
				fAlpha = chatMessage.fRenderAlpha;
			}
			float fInputShift = 0f;
			// Shifts the entry text left once it is wider than the 250-pixel box so its end stays
			// in view; text 300 pixels wide is drawn 50 pixels left of iLeft.
			fInputShift = this.font.MeasureString(xTextInputMaster.lxActiveInputs["ChatWindow"].sInput).X - 250f;
			if (fInputShift < 0f)
			{
				fInputShift = 0f;
			}
			// The box top sits fBoxHeight minus one line above iBottom - 25, so the box spans the
			// messages and the entry row beneath them, at half opacity scaled by the fade.
			spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(iLeft, iBottom - 25 - (int)(fBoxHeight - this.font.MeasureString("I").Y), 250, (int)fBoxHeight), Color.Black * fAlpha * 0.5f);
			int iLine = 0;
			float fLineOffset = 0f;
			spriteBatch.DrawString(this.font, xTextInputMaster.lxActiveInputs["ChatWindow"].sInput, new Vector2(iLeft - fInputShift, iBottom - 25), Color.White);
			// Blinks the caret on a 40-frame cycle: it shows only on frames whose remainder is 21
			// to 39.
			if (xTextInputMaster.lxActiveInputs["ChatWindow"].bIsActive && Program.GetTheGame().xStateMaster.iInGameFrameUpdates % 40u > 20u)
			{
				xTextInputMaster.lxActiveInputs["ChatWindow"].RenderMarker(spriteBatch, new Vector2(iLeft - fInputShift, iBottom - 25), this.font);
			}
			string sMessage = Utility.String_CutToSize(chatMessage.sMessage, 250, this.font, false);
			fLineOffset += this.font.MeasureString(sMessage).Y;
			// The line is drawn one measured height above the entry row, so its bottom meets the
			// row.
			spriteBatch.DrawString(this.font, sMessage, new Vector2(iLeft, iBottom - 25 - fLineOffset), chatMessage.cColor * fAlpha);
			iLine++;
		}

		/// <summary>
		/// Draws every message whose alpha is above zero, with the newest just above the entry line
		/// and older ones stacked higher.
		/// </summary>
		public void RenderChatWindow_Last(SpriteBatch spriteBatch, Vector2 v2LowerLeft)
		{
			float fBoxHeight = 0f;
			int iLeft = (int)v2LowerLeft.X;
			int iBottom = (int)v2LowerLeft.Y;
			TextInputMaster xTextInputMaster = Program.GetTheGame().xTextInputMaster;
			for (int i = 0; i < this.lxChatMessages.Count; i++)
			{
				ChatMessage chatMessage = this.lxChatMessages[i];
				// Uses the same alpha test as the drawing loop below, so the box height matches
				// the lines actually drawn.
				if (chatMessage.fRenderAlpha > 0f)
				{
					fBoxHeight += this.font.MeasureString(Utility.String_CutToSize(chatMessage.sMessage, 250, this.font, false)).Y;
				}
			}
			fBoxHeight += this.font.MeasureString("I").Y;
			float fAlpha = 1f;
			if (this.lxChatMessages.Count > 0 && !xTextInputMaster.lxActiveInputs["ChatWindow"].bIsActive)
			{
				// Only the newest message's alpha is used, so all visible lines fade together with
				// it.
				fAlpha = this.lxChatMessages[0].fRenderAlpha;
			}
			float fInputShift = 0f;
			fInputShift = this.font.MeasureString(xTextInputMaster.lxActiveInputs["ChatWindow"].sInput).X - 250f;
			if (fInputShift < 0f)
			{
				fInputShift = 0f;
			}
			spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(iLeft, iBottom - 25 - (int)(fBoxHeight - this.font.MeasureString("I").Y), 250, (int)fBoxHeight), Color.Black * fAlpha * 0.5f);
			int iLine = 0;
			float fLineOffset = 0f;
			spriteBatch.DrawString(this.font, xTextInputMaster.lxActiveInputs["ChatWindow"].sInput, new Vector2(iLeft - fInputShift, iBottom - 25), Color.White);
			if (xTextInputMaster.lxActiveInputs["ChatWindow"].bIsActive && Program.GetTheGame().xStateMaster.iInGameFrameUpdates % 40u > 20u)
			{
				xTextInputMaster.lxActiveInputs["ChatWindow"].RenderMarker(spriteBatch, new Vector2(iLeft - fInputShift, iBottom - 25), this.font);
			}
			for (int j = 0; j < this.lxChatMessages.Count; j++)
			{
				ChatMessage chatMessage2 = this.lxChatMessages[j];
				if (!(chatMessage2.fRenderAlpha <= 0f))
				{
					string sMessage = Utility.String_CutToSize(chatMessage2.sMessage, 250, this.font, false);
					// fLineOffset grows by each drawn line's height, moving the next, older
					// message up.
					fLineOffset += this.font.MeasureString(sMessage).Y;
					spriteBatch.DrawString(this.font, sMessage, new Vector2(iLeft, iBottom - 25 - fLineOffset), chatMessage2.cColor * fAlpha);
					iLine++;
				}
			}
		}

		/// <summary>
		/// Works like RenderChatWindow_Last but sizes and draws every stored message whatever its
		/// own alpha, still tinted by the newest message's fade while the input is inactive.
		/// </summary>
		public void RenderChatWindow_Full(SpriteBatch spriteBatch, Vector2 v2LowerLeft)
		{
			float fBoxHeight = 0f;
			int iLeft = (int)v2LowerLeft.X;
			int iBottom = (int)v2LowerLeft.Y;
			TextInputMaster xTextInputMaster = Program.GetTheGame().xTextInputMaster;
			foreach (ChatMessage xMess in this.lxChatMessages)
			{
				fBoxHeight += this.font.MeasureString(Utility.String_CutToSize(xMess.sMessage, 250, this.font, false)).Y;
			}
			fBoxHeight += this.font.MeasureString("I").Y;
			float fAlpha = 1f;
			if (this.lxChatMessages.Count > 0 && !xTextInputMaster.lxActiveInputs["ChatWindow"].bIsActive)
			{
				fAlpha = this.lxChatMessages[0].fRenderAlpha;
			}
			float fInputShift = 0f;
			fInputShift = this.font.MeasureString(xTextInputMaster.lxActiveInputs["ChatWindow"].sInput).X - 250f;
			if (fInputShift < 0f)
			{
				fInputShift = 0f;
			}
			spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(iLeft, iBottom - 25 - (int)(fBoxHeight - this.font.MeasureString("I").Y), 250, (int)fBoxHeight), Color.Black * fAlpha * 0.5f);
			int iLine = 0;
			float fLineOffset = 0f;
			spriteBatch.DrawString(this.font, xTextInputMaster.lxActiveInputs["ChatWindow"].sInput, new Vector2(iLeft - fInputShift, iBottom - 25), Color.White);
			if (xTextInputMaster.lxActiveInputs["ChatWindow"].bIsActive && Program.GetTheGame().xStateMaster.iInGameFrameUpdates % 40u > 20u)
			{
				xTextInputMaster.lxActiveInputs["ChatWindow"].RenderMarker(spriteBatch, new Vector2(iLeft - fInputShift, iBottom - 25), this.font);
			}
			foreach (ChatMessage current in this.lxChatMessages)
			{
				string sMessage = Utility.String_CutToSize(current.sMessage, 250, this.font, false);
				fLineOffset += this.font.MeasureString(sMessage).Y;
				spriteBatch.DrawString(this.font, sMessage, new Vector2(iLeft, iBottom - 25 - fLineOffset), current.cColor * fAlpha);
				iLine++;
			}
		}

		/// <summary>
		/// Empties messages and bubbles; lsMessageHistory, sLastMessage and dxxPlayerEmoteEffects
		/// are left unchanged.
		/// </summary>
		internal void Clear()
		{
			this.lxChatBubbles.Clear();
			this.lxChatMessages.Clear();
		}
	}
}
