/*
 * Draws two multiplayer menu screens: the host's root and password box, and the client's address
 * or password entry box. Both methods only read shared main-menu state in
 * xGlobalData.xMainMenuData (fade alpha, level enums, selection indices) and the typed text held
 * in xTextInputMaster under the keys "HostPassword" and "ClientInput", which they expect to be
 * present. In each of them the highlighted choice is drawn white and the others gray at 0.8, and
 * every colour is multiplied by the menu alpha. On the client screen, under Lidgren, the box
 * height and button row depend on the number of saved addresses.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
	public partial class Game1 : Game
	{
		/// <summary>
		/// Draws the multiplayer root box. At the Root level (the input's Top) it shows Host, Join
		/// and Back. At the HostEnterPass level it shows the password field with Start and Back.
		/// </summary>
		public void _Menu_MultiplayerRoot_Render(SpriteBatch spriteBatch)
		{
			// Every colour below is multiplied by this value, so the whole box fades as one.
			float fCurrentMenuAlpha = xGlobalData.xMainMenuData.fCurrentMenuAlpha;
			_Menu_RenderContentBox(spriteBatch, fCurrentMenuAlpha, new Rectangle(235, 189, 173, 138));
			Color cUnselected = Color.Gray * 0.8f;
			if (xGlobalData.xMainMenuData.enMultiplayerLevel == GlobalData.MainMenu.MultiplayerLevel.Root)
			{
				if (xGlobalData.xMainMenuData.iMultiplayerRootSelection == 0)
				{
					// The draw position is a base point plus an offset, here 274+48, 217+7 = (322,
					// 224), and the origin comes from Utility.PointToVector2 of the same texture.
					spriteBatch.Draw((Texture2D)RenderMaster.xLocalizedTextures.txMainMenu_Multiplayer_HostGame, new Vector2(274f, 217f) + new Vector2(48f, 7f), null, Color.White * fCurrentMenuAlpha, 0f, Utility.PointToVector2((Texture2D)RenderMaster.xLocalizedTextures.txMainMenu_Multiplayer_HostGame), 1f, SpriteEffects.None, 0f);
				}
				else
				{
					spriteBatch.Draw((Texture2D)RenderMaster.xLocalizedTextures.txMainMenu_Multiplayer_HostGame, new Vector2(274f, 217f) + new Vector2(48f, 7f), null, cUnselected * fCurrentMenuAlpha, 0f, Utility.PointToVector2((Texture2D)RenderMaster.xLocalizedTextures.txMainMenu_Multiplayer_HostGame), 1f, SpriteEffects.None, 0f);
				}
				if (xGlobalData.xMainMenuData.iMultiplayerRootSelection == 1)
				{
					spriteBatch.Draw((Texture2D)RenderMaster.xLocalizedTextures.txMainMenu_Multiplayer_JoinGame, new Vector2(276f, 242f) + new Vector2(45f, 7f), null, Color.White * fCurrentMenuAlpha, 0f, Utility.PointToVector2((Texture2D)RenderMaster.xLocalizedTextures.txMainMenu_Multiplayer_JoinGame), 1f, SpriteEffects.None, 0f);
				}
				else
				{
					spriteBatch.Draw((Texture2D)RenderMaster.xLocalizedTextures.txMainMenu_Multiplayer_JoinGame, new Vector2(276f, 242f) + new Vector2(45f, 7f), null, cUnselected * fCurrentMenuAlpha, 0f, Utility.PointToVector2((Texture2D)RenderMaster.xLocalizedTextures.txMainMenu_Multiplayer_JoinGame), 1f, SpriteEffects.None, 0f);
				}
				if (xGlobalData.xMainMenuData.iMultiplayerRootSelection == 2)
				{
					_Menu_RenderButton(spriteBatch, new Vector2(291f, 274f) + new Vector2(30f, 14f), Color.White * fCurrentMenuAlpha, (Texture2D)RenderMaster.xLocalizedTextures.txMainMenu_Back);
					// Back is the last item at the Root level, so returning here ends the method;
					// the non-selected branch below returns for the same reason.
					return;
				}
				_Menu_RenderButton(spriteBatch, new Vector2(291f, 274f) + new Vector2(30f, 14f), cUnselected * fCurrentMenuAlpha, (Texture2D)RenderMaster.xLocalizedTextures.txMainMenu_Back);
				return;
			}
			else if (xGlobalData.xMainMenuData.enMultiplayerLevel == GlobalData.MainMenu.MultiplayerLevel.HostEnterPass)
			{
				// At this level iMultiplayerSetPasswordSelection 0 is the text field, 1 is Start
				// and 2 is Back; any level other than Root or HostEnterPass draws only the empty
				// box.
				spriteBatch.Draw((Texture2D)RenderMaster.xLocalizedTextures.txMainMenu_Multiplayer_SetPassword, new Vector2(260f, 211f) + new Vector2(60f, 7f), null, Color.White * fCurrentMenuAlpha, 0f, Utility.PointToVector2((Texture2D)RenderMaster.xLocalizedTextures.txMainMenu_Multiplayer_SetPassword), 1f, SpriteEffects.None, 0f);
				SpriteFont fontBase = this.fontBase;
				string sInput = xTextInputMaster.lxActiveInputs["HostPassword"].sInput;
				Vector2 v2InputCenter = new Vector2(323f, 252f);
				if (xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection == 0)
				{
					// The marker goes at the top-left of the centred text: the centre minus half
					// the measured size, rounded to ints. Text measuring 40x12 gives a marker at
					// (303, 246).
					Vector2 v2Marker = v2InputCenter - Utility.Vector2_ToInts(fontBase.MeasureString(sInput) / 2f);
					if (sInput == "")
					{
						// An empty string measures no height, so the marker would sit on the
						// centre line; moving it up by half the height of "I" puts it where a line
						// of text would start.
						v2Marker.Y -= (int)(fontBase.MeasureString("I").Y / 2f);
					}
					spriteBatch.Draw(xGlobalData.xMainMenuData.txMP_PasswordBox, new Vector2(250f, 243f), null, Color.White * fCurrentMenuAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
					// Using the same rounded half-size as the origin keeps the text and the marker
					// aligned to the same pixel.
					spriteBatch.DrawString(fontBase, sInput, v2InputCenter, Color.White * fCurrentMenuAlpha, 0f, Utility.Vector2_ToInts(fontBase.MeasureString(sInput) / 2f), 1f, SpriteEffects.None, 0f);
					xTextInputMaster.lxActiveInputs["HostPassword"].RenderMarker(spriteBatch, v2Marker, fontBase, Color.White * fCurrentMenuAlpha, 30U);
					// The "press Enter" hint is only shown while menu input ignores movement for
					// text entry.
					if (xInput_Menu.IgnoreMovementDuringTextInput)
					{
						string sPressEnter = MiscTextLibrary_GetText("Menus", "MainMenu_PressEnter");
						SpriteFont spriteFont = FontManager.Bold8Spacing1;
						if (CAS.TranslationExists("Menus", "MainMenu_PressEnter"))
						{
							spriteFont = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
						}
						// The hint is cut to 200 px in the chosen font before it is measured, so
						// the notice box fits the text that is actually drawn.
						sPressEnter = Utility.String_CutToSize(sPressEnter, 200, spriteFont);
						Vector2 v2NoticeSize = spriteFont.MeasureString(sPressEnter);
						// The notice sits at x = 424, vertically centred on y = 248, padded 10 px
						// wide and 3 px tall; its box uses a fixed alpha of 1 while the text fades
						// with the menu.
						_Menu_RenderNotice(spriteBatch, 1f, new Rectangle(424, 248 - (int)v2NoticeSize.Y / 2, (int)v2NoticeSize.X + 10, (int)v2NoticeSize.Y + 3), true);
						_RenderMaster_RenderTextWithOutline(spriteFont, sPressEnter, new Vector2(429f, 251 - (int)v2NoticeSize.Y / 2), Vector2.Zero, 1f, Color.White * fCurrentMenuAlpha, GlobalData.MainMenu.MainMenuOutlineBlue * 0.8f, false);
					}
				}
				else
				{
					spriteBatch.Draw(xGlobalData.xMainMenuData.txMP_PasswordBox, new Vector2(250f, 243f), null, cUnselected * fCurrentMenuAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
					spriteBatch.DrawString(fontBase, sInput, v2InputCenter, cUnselected * fCurrentMenuAlpha, 0f, Utility.Vector2_ToInts(fontBase.MeasureString(sInput) / 2f), 1f, SpriteEffects.None, 0f);
				}
				// This initial value is overwritten before each button is drawn.
				Color cButton = Color.White;
				Texture2D texture2D = (Texture2D)RenderMaster.xLocalizedTextures.txMainMenu_Back;
				Texture2D texture2D2 = (Texture2D)RenderMaster.xLocalizedTextures.txMainMenu_Start;
				int iBackWidth = texture2D.Width + 16;
				int iStartWidth = texture2D2.Width + 16;
				if (xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection == 1)
				{
					cButton = Color.White;
				}
				else
				{
					cButton = cUnselected;
				}
				// Start goes left of x = 320 by half its padded width plus 4: a 40 px wide texture
				// gives a width of 56 and x = 320 - 28 - 4 = 288. Back is placed to the right by
				// its own padded width.
				_Menu_RenderButton(spriteBatch, new Vector2(320 - iStartWidth / 2 - 4, 288f), cButton * fCurrentMenuAlpha, (Texture2D)RenderMaster.xLocalizedTextures.txMainMenu_Start);
				if (xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection == 2)
				{
					cButton = Color.White;
				}
				else
				{
					cButton = cUnselected;
				}
				_Menu_RenderButton(spriteBatch, new Vector2(320 + iBackWidth / 2 + 4, 288f), cButton * fCurrentMenuAlpha, (Texture2D)RenderMaster.xLocalizedTextures.txMainMenu_Back);
			}
		}

		/// <summary>
		/// Draws the client join box: the enter-address or enter-password title, the list of saved
		/// addresses under Lidgren, the "ClientInput" field, Start and Back, and the connection
		/// message or loading spinner. iMultiplayerSetPasswordSelection 0 is the field, 1 is Start,
		/// 2 is Back, and 3 + i is saved address i.
		/// </summary>
		public void _Menu_MultiplayerClientEnterIP_Render(SpriteBatch spriteBatch)
		{
			float fCurrentMenuAlpha = xGlobalData.xMainMenuData.fCurrentMenuAlpha;
			int iBoxHeight = 134;
			if (enNetworkType == NetworkType.Lidgren && xGlobalData.lxSavedIPs.Count > 0)
			{
				// Each saved address adds 15 px, plus 38 px for the heading; three addresses give
				// 134 + 38 + 45 = 217.
				iBoxHeight += 38 + 15 * xGlobalData.lxSavedIPs.Count;
			}
			// The box is centred on y = 180 with integer halving: at height 134 it runs from 113
			// to 247, and at height 217 it runs from 72 to 289.
			Rectangle recBox = new Rectangle(235, 180 - iBoxHeight / 2, 174, iBoxHeight);
			_Menu_RenderContentBox(spriteBatch, fCurrentMenuAlpha, recBox);
			// The origin is tied to the box bottom, 157 px above it, so the fields keep their
			// place at the bottom while the address list grows upward: y = 90 with no list and y =
			// 132 with three addresses.
			Vector2 v2Origin = new Vector2(recBox.Left + 10, recBox.Bottom - 157);
			Color cUnselected = Color.Gray * 0.8f;
			if (xGlobalData.xMainMenuData.enClientJoinLevel == GlobalData.MainMenu.ClientJoinLevel.EnterIP)
			{
				spriteBatch.Draw((Texture2D)RenderMaster.xLocalizedTextures.txMainMenu_Multiplayer_EnterIP, v2Origin + new Vector2(39f, 42f) + new Vector2(36f, 7f), null, Color.White * fCurrentMenuAlpha, 0f, Utility.PointToVector2((Texture2D)RenderMaster.xLocalizedTextures.txMainMenu_Multiplayer_EnterIP), 1f, SpriteEffects.None, 0f);
			}
			else
			{
				spriteBatch.Draw((Texture2D)RenderMaster.xLocalizedTextures.txMainMenu_Multiplayer_EnterPassword, v2Origin + new Vector2(7f, 42f) + new Vector2(70f, 7f), null, Color.White * fCurrentMenuAlpha, 0f, Utility.PointToVector2((Texture2D)RenderMaster.xLocalizedTextures.txMainMenu_Multiplayer_EnterPassword), 1f, SpriteEffects.None, 0f);
			}
			if (enNetworkType == NetworkType.Lidgren)
			{
				if (xGlobalData.lxSavedIPs.Count > 0)
				{
					// The heading's y offset of 10 - 15 × count keeps it just above the topmost
					// entry, which lies at 25 - 15 × (count - 1).
					spriteBatch.Draw((Texture2D)RenderMaster.xLocalizedTextures.txMainMenu_Multiplayer_PreviousServers, v2Origin + new Vector2(2f, 10 - 15 * xGlobalData.lxSavedIPs.Count) + new Vector2(74f, 7f), null, Color.White * fCurrentMenuAlpha, 0f, Utility.PointToVector2((Texture2D)RenderMaster.xLocalizedTextures.txMainMenu_Multiplayer_PreviousServers), 1f, SpriteEffects.None, 0f);
				}
				SpriteFont fontItemSorting = InGameMenu.fontItemSorting;
				// Entry i is centred 25 - 15i px below the origin, so later entries stack upward.
				// Each entry is drawn twice: a shadow offset by (1, 1) at 0.35 alpha, then the
				// main text.
				for (int i = 0; i < xGlobalData.lxSavedIPs.Count; i++)
				{
					if (xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection == 3 + i)
					{
						spriteBatch.DrawString(fontItemSorting, xGlobalData.lxSavedIPs[i].sAdress, v2Origin + new Vector2(81f, -15 * i + 25 + 1), Color.White * fCurrentMenuAlpha * 0.35f, 0f, Utility.Vector2_ToInts(fontItemSorting.MeasureString(xGlobalData.lxSavedIPs[i].sAdress) / 2f), 1f, SpriteEffects.None, 0f);
						spriteBatch.DrawString(fontItemSorting, xGlobalData.lxSavedIPs[i].sAdress, v2Origin + new Vector2(80f, -15 * i + 25), Color.White * fCurrentMenuAlpha, 0f, Utility.Vector2_ToInts(fontItemSorting.MeasureString(xGlobalData.lxSavedIPs[i].sAdress) / 2f), 1f, SpriteEffects.None, 0f);
					}
					else
					{
						spriteBatch.DrawString(fontItemSorting, xGlobalData.lxSavedIPs[i].sAdress, v2Origin + new Vector2(81f, -15 * i + 25 + 1), cUnselected * fCurrentMenuAlpha * 0.35f, 0f, Utility.Vector2_ToInts(fontItemSorting.MeasureString(xGlobalData.lxSavedIPs[i].sAdress) / 2f), 1f, SpriteEffects.None, 0f);
						spriteBatch.DrawString(fontItemSorting, xGlobalData.lxSavedIPs[i].sAdress, v2Origin + new Vector2(80f, -15 * i + 25), cUnselected * fCurrentMenuAlpha, 0f, Utility.Vector2_ToInts(fontItemSorting.MeasureString(xGlobalData.lxSavedIPs[i].sAdress) / 2f), 1f, SpriteEffects.None, 0f);
					}
				}
			}
			SpriteFont fontBase = this.fontBase;
			string sInput = xTextInputMaster.lxActiveInputs["ClientInput"].sInput;
			Vector2 v2InputBoxPos = v2Origin + new Vector2(5f, 73f);
			// The input box sits at origin + (5, 73) and its text is centred a further (73, 9) in;
			// the marker follows the same rules as the host password field.
			Vector2 v2InputCenter = v2InputBoxPos + new Vector2(73f, 9f);
			if (xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection == 0)
			{
				Vector2 v2Marker = v2InputCenter - Utility.Vector2_ToInts(fontBase.MeasureString(sInput) / 2f);
				if (sInput == "")
				{
					v2Marker.Y -= (int)(fontBase.MeasureString("I").Y / 2f);
				}
				spriteBatch.Draw(xGlobalData.xMainMenuData.txMP_PasswordBox, v2InputBoxPos, null, Color.White * fCurrentMenuAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
				spriteBatch.DrawString(fontBase, sInput, v2InputCenter, Color.White * fCurrentMenuAlpha, 0f, Utility.Vector2_ToInts(fontBase.MeasureString(sInput) / 2f), 1f, SpriteEffects.None, 0f);
				xTextInputMaster.lxActiveInputs["ClientInput"].RenderMarker(spriteBatch, v2Marker, fontBase, Color.White * fCurrentMenuAlpha, 30U);
			}
			else
			{
				spriteBatch.Draw(xGlobalData.xMainMenuData.txMP_PasswordBox, v2InputBoxPos, null, cUnselected * fCurrentMenuAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
				spriteBatch.DrawString(fontBase, sInput, v2InputCenter, cUnselected * fCurrentMenuAlpha, 0f, Utility.Vector2_ToInts(fontBase.MeasureString(sInput) / 2f), 1f, SpriteEffects.None, 0f);
			}
			Color cButton = Color.White;
			Texture2D texture2D = (Texture2D)RenderMaster.xLocalizedTextures.txMainMenu_Back;
			Texture2D texture2D2 = (Texture2D)RenderMaster.xLocalizedTextures.txMainMenu_Start;
			int iBackWidth = texture2D.Width + 16;
			int iStartWidth = texture2D2.Width + 16;
			// With no saved list, the buttons sit at y = 208. With a list, they keep the same
			// distance from the box bottom, which is 39 px below them.
			float fButtonY = 74 + iBoxHeight;
			// With three saved addresses the bottom is 289, so the buttons sit at y = 250. Without
			// a list the height is always 134, so both formulas give 208.
			if (enNetworkType == NetworkType.Lidgren && xGlobalData.lxSavedIPs.Count > 0)
			{
				fButtonY = recBox.Bottom - 39;
			}
			if (xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection == 1)
			{
				cButton = Color.White;
			}
			else
			{
				cButton = cUnselected;
			}
			// The buttons are laid out around x = 322 here, not 320, using the same
			// half-width-plus-4 spacing as the host screen.
			_Menu_RenderButton(spriteBatch, new Vector2(322 - iStartWidth / 2 - 4, fButtonY), cButton * fCurrentMenuAlpha, (Texture2D)RenderMaster.xLocalizedTextures.txMainMenu_Start);
			if (xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection == 2)
			{
				cButton = Color.White;
			}
			else
			{
				cButton = cUnselected;
			}
			_Menu_RenderButton(spriteBatch, new Vector2(322 + iBackWidth / 2 + 4, fButtonY), cButton * fCurrentMenuAlpha, (Texture2D)RenderMaster.xLocalizedTextures.txMainMenu_Back);
			// An empty message draws nothing. iClientConnectLevel 0 shows the message as a notice,
			// 1 shows a spinner with the message below it, and any other value draws nothing.
			if (xGlobalData.xMainMenuData.sClientConnectMessage != "")
			{
				// An x offset of 170 from the origin (x = 245) puts the message at x = 415, just
				// right of the box, whose right edge is at 409.
				Vector2 v2MessagePos = v2Origin + new Vector2(170f, 82f);
				if (xGlobalData.xMainMenuData.iClientConnectLevel == 0)
				{
					string sMessage = xGlobalData.xMainMenuData.sClientConnectMessage;
					sMessage = Utility.String_CutToSize(sMessage, 200, fontBase);
					// The message is cut to 200 px, then padded 10 px in height and 16 px in width
					// for its notice box.
					int iMessageHeight = (int)fontBase.MeasureString(sMessage).Y + 10;
					int iMessageWidth = (int)fontBase.MeasureString(sMessage).X + 16;
					// While text is being typed, the "press Enter" hint takes the message's place,
					// vertically centred on the message's y, and the return skips the message
					// itself.
					if (xInput_Menu.IgnoreMovementDuringTextInput)
					{
						string sPressEnter = MiscTextLibrary_GetText("Menus", "MainMenu_PressEnter");
						SpriteFont spriteFont = FontManager.Bold8Spacing1;
						if (CAS.TranslationExists("Menus", "MainMenu_PressEnter"))
						{
							spriteFont = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
						}
						sPressEnter = Utility.String_CutToSize(sPressEnter, 200, spriteFont);
						Vector2 v2NoticeSize = spriteFont.MeasureString(sPressEnter);
						_Menu_RenderNotice(spriteBatch, 1f, new Rectangle(424, (int)v2MessagePos.Y - (int)v2NoticeSize.Y / 2, (int)v2NoticeSize.X + 10, (int)v2NoticeSize.Y + 3), true);
						_RenderMaster_RenderTextWithOutline(spriteFont, sPressEnter, new Vector2(429f, (int)v2MessagePos.Y + 3 - (int)v2NoticeSize.Y / 2), Vector2.Zero, 1f, Color.White * fCurrentMenuAlpha, GlobalData.MainMenu.MainMenuOutlineBlue * 0.8f, false);
						return;
					}
					// The notice starts at the message x and is centred vertically on it; the text
					// is drawn 8 px in, with an origin of half its height so it sits on the same
					// centre line.
					_Menu_RenderNotice(spriteBatch, fCurrentMenuAlpha, new Rectangle((int)v2MessagePos.X, (int)v2MessagePos.Y - iMessageHeight / 2, iMessageWidth, iMessageHeight), true);
					spriteBatch.DrawString(fontBase, sMessage, v2MessagePos + new Vector2(8f, 0f), Color.White * fCurrentMenuAlpha, 0f, Utility.Vector2_ToInts(new Vector2(0f, fontBase.MeasureString(sMessage).Y / 2f)), 1f, SpriteEffects.None, 0f);
					return;
				}
				else if (xGlobalData.xMainMenuData.iClientConnectLevel == 1)
				{
					// Connecting uses a fixed 100 x 50 notice, whatever the length of the message.
					int iLoadingHeight = 50;
					int iLoadingWidth = 100;
					_Menu_RenderNotice(spriteBatch, fCurrentMenuAlpha, new Rectangle((int)v2MessagePos.X, (int)v2MessagePos.Y - iLoadingHeight / 2, iLoadingWidth, iLoadingHeight), true);
					// The rotation is (ticks mod 60) / 60 of a full turn, one revolution every 60
					// update ticks: tick 75 gives 15/60, a quarter turn. The spinner pivots on
					// (20, 20) of its texture.
					spriteBatch.Draw(xGlobalData.xMainMenuData.txLoadingCircle, v2MessagePos + new Vector2(53f, -8f), null, cUnselected * fCurrentMenuAlpha, StateMaster.iGlobalUpdateTicks % 60U / 60f * 2f * 3.14159274f, new Vector2(20f, 20f), 1f, SpriteEffects.None, 0f);
					// The message is centred 24 px below the spinner's centre.
					spriteBatch.DrawString(fontBase, xGlobalData.xMainMenuData.sClientConnectMessage, v2MessagePos + new Vector2(53f, 16f), Color.White * fCurrentMenuAlpha, 0f, Utility.Vector2_ToInts(fontBase.MeasureString(xGlobalData.xMainMenuData.sClientConnectMessage) / 2f), 1f, SpriteEffects.None, 0f);
				}
			}
		}
	}
}
