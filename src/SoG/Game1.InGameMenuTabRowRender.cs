/*
 * Draws the in-game menu's shared frame every frame and then hands off to the renderer for the
 * open tab. It lays out the row of category tabs along the top, the left info panel with its help
 * title and text, the centred action-button help bar, the player preview, the name and coin
 * plates, and the level-up reminders. All of it shares one size and alpha taken from the menu's
 * appear animation, so the whole menu grows and fades in together. At the end exactly one tab
 * renderer is called with that same size and alpha; the override flags decide which one wins
 * before the selected tab does.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using System.Security;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
		/// <summary>
		/// Reads menu, player, input and game-mode state and draws with spriteBatch. It writes only
		/// the on-screen cursor position, the help text batch cache and the preview's alpha.
		/// </summary>
		public void _InGameMenu_RenderTopStuff()
		{
			// Centre of the first tab slot. The loop shifts X after each drawn slot, so this value
			// moves across the row.
			Vector2 v2Postion = new Vector2(232.0f, 38.0f);
            float fSize = 1.0f;
            float fAlpha = 1.0f;

            // While the menu is still appearing, the scale runs from 0.75 up to 1.0 and alpha
            // follows the same factor. For example, 0.4 gives a size of 0.85 and an alpha of 0.4.
            // At exactly 1 both stay at 1.
            if (xInGameMenu.xTopView.fEntireMenuAppear != 1.0f)
            {
                fSize = 0.75f + xInGameMenu.xTopView.fEntireMenuAppear * 0.25f;
                fAlpha = xInGameMenu.xTopView.fEntireMenuAppear;
            }

			// Walks eight slot indexes and compares each one to the integer value of the BaseView
			// entries. A slot's position in the row therefore follows the enum order of those
			// views, not the order of the switch.
			for ( int i = 0; i < 8; i++)
			{
				bool bIsSelected = (int)(xInGameMenu.xTopView.enSelectedMainView) == i;


                // In RogueLike mode the Pins view has no slot of its own in this loop, so the
                // Crafting slot is lit while Pins is selected. The Crafting slot shows the Pins
                // icon there.
                if (CAS.GameMode == StateMaster.GameModes.RogueLike &&
                    xInGameMenu.xTopView.enSelectedMainView == InGameMenu.BaseView.Pins &&
                    i == (int)InGameMenu.BaseView.Crafting)
                {
                    bIsSelected = true;
                }
				

				// Character icon is the fallback for any index the switch does not name.
				Texture2D txIcon = InGameMenu.txCategoryIcon_Character;
				switch (i)
				{
					case (int)InGameMenu.BaseView.Equip:
						txIcon = InGameMenu.txCategoryIcon_Equip;
						break;
					case (int)InGameMenu.BaseView.Inventory:
                        // RogueLike mode reuses the Inventory slot but shows the trunk icon
                        // instead of the items icon.
                        if (CAS.GameMode != StateMaster.GameModes.RogueLike)
                            txIcon = InGameMenu.txCategoryIcon_Items;
                        else
                            txIcon = InGameMenu.txCategoryIcon_Trunk;
						break;
					case (int)InGameMenu.BaseView.Crafting:
                        // Story mode shows Crafting. Any other mode shows Pins once the PinsKnown
                        // flag is set. Otherwise continue skips the slot entirely, including the X
                        // advance below, so the remaining tabs close up with no gap.
                        if (CAS.GameMode == StateMaster.GameModes.Story)
                            txIcon = InGameMenu.txCategoryIcon_Crafting;
                        else if (CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID.PinsKnown))
                            txIcon = InGameMenu.txCategoryIcon_Pins;
                        else
                            continue;
						break;                    
					case (int)InGameMenu.BaseView.Skills:
						txIcon = InGameMenu.txCategoryIcon_Skills;
						break;
                    case (int)InGameMenu.BaseView.Journal:
                        txIcon = InGameMenu.txCategoryIcon_Journal;
                        break;
                    case (int)InGameMenu.BaseView.Map:
                        txIcon = InGameMenu.txCategoryIcon_Map;
                        break;					
                    case (int)InGameMenu.BaseView.System:
						txIcon = InGameMenu.txCategoryIcon_System;
						break;
				}
				
                // An unselected tab is drawn in full white while the player is on the tab row
                // (Main view). Once a sub-view has focus it is tinted grey, which dims the row.
                if (!bIsSelected)
				{
					if (xInGameMenu.enCurrentView == InGameMenu.BaseView.Main)
					{
                        // Frame and icon are both centred on the slot position through their own
                        // bounds centre, so icons of different sizes stay centred on the same
                        // point.
                        spriteBatch.Draw(
                                InGameMenu.txCategory_NotSelected,
                                v2Postion,
                                null,
                                Color.White * fAlpha,
                                0.0f,
                                Utility.PointToVector2(InGameMenu.txCategory_NotSelected.Bounds.Center),
                                fSize,
                                SpriteEffects.None,
                                0.0f);
                        spriteBatch.Draw(
                                txIcon,
                                v2Postion,
                                null,
                                Color.White * fAlpha,
                                0.0f,
                                Utility.PointToVector2(txIcon.Bounds.Center),
                                fSize,
                                SpriteEffects.None,
                                0.0f);
					}
					else
					{
                        spriteBatch.Draw(
                            InGameMenu.txCategory_NotSelected,
                            v2Postion,
                            null,
                            Color.Gray * fAlpha,
                            0.0f,
                            Utility.PointToVector2(InGameMenu.txCategory_NotSelected.Bounds.Center),
                            fSize,
                            SpriteEffects.None,
                            0.0f);
                        spriteBatch.Draw(
                            txIcon,
                            v2Postion,
                            null,
                            Color.Gray * fAlpha,
                            0.0f,
                            Utility.PointToVector2(txIcon.Bounds.Center),
                            fSize,
                            SpriteEffects.None,
                            0.0f);
					}
				}
				else
				{
                    // The selected tab uses the highlighted frame in white whether or not focus is
                    // on the row.
                    spriteBatch.Draw(
                            InGameMenu.txCategory_Selected,
                            v2Postion,
                            null,
                            Color.White * fAlpha,
                            0.0f,
                            Utility.PointToVector2(InGameMenu.txCategory_Selected.Bounds.Center),
                            fSize,
                            SpriteEffects.None,
                            0.0f);
                    spriteBatch.Draw(
                         txIcon,
                         v2Postion,
                         null,
                         Color.White * fAlpha,
                         0.0f,
                         Utility.PointToVector2(txIcon.Bounds.Center),
                         fSize,
                         SpriteEffects.None,
                         0.0f);

                    // The cursor follows the selected tab only while focus is on the row. Inside a
                    // sub-view this field keeps whatever the sub-view set.
                    if (xInGameMenu.enCurrentView == InGameMenu.BaseView.Main)
                    {
                        xInGameMenu.v2CurrentOnScreenCursorPos = v2Postion;
                    }
					
					if ( xInGameMenu.enCurrentView == InGameMenu.BaseView.Main)
					{
                        // The shine overlay pulses with the menu's pulse alpha scaled to 35% and
                        // appears only while the row has focus. Its origin is the Selected frame's
                        // centre, so it lines up with that frame.
                        spriteBatch.Draw(
                                InGameMenu.txCategory_SelectedShine,
                                v2Postion,
                                null,
                                Color.White * fAlpha * xInGameMenu.fPulseAlpha * 0.35f,
                                0.0f,
                                Utility.PointToVector2(InGameMenu.txCategory_Selected.Bounds.Center),
                                fSize,
                                SpriteEffects.None,
                                0.0f);
					}                    
				}

				// Tabs are 52 px apart. For example, the first four sit at X 232, 284, 336 and
				// 388.
				v2Postion.X = v2Postion.X + 52.0f;

				// In RogueLike mode without PinsKnown one slot was skipped above. Each remaining
				// step widens to 59 px so the shorter row spreads further: 232, 291, 350 and so
				// on.
				if ( CAS.GameMode == StateMaster.GameModes.RogueLike &&
						CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID.PinsKnown) == false )
				{
					v2Postion.X = v2Postion.X + 7.0f;
				}
			}

            // Backgrounds for the character box and for the help-text box on the left side, both
            // centred and scaled with the menu.
            spriteBatch.Draw(
            InGameMenu.txWindow_LeftInfo_CharBkg,
            new Vector2(132.0f, 153.0f),
            null,
            Color.White * fAlpha,
            0.0f,
            Utility.PointToVector2(InGameMenu.txWindow_LeftInfo_CharBkg.Bounds.Center),
            fSize,
            SpriteEffects.None,
            0.0f);

            spriteBatch.Draw(
                InGameMenu.txWindow_LeftInfo_InfoBkg,
                new Vector2(132.0f, 267.0f),
                null,
                Color.White * fAlpha,
                0.0f,
                Utility.PointToVector2(InGameMenu.txWindow_LeftInfo_InfoBkg.Bounds.Center),
                fSize,
                SpriteEffects.None,
                0.0f);

            // Looks up the help title and text by ID in the "Menus" library. The empty-ID checks
            // below replace the lookup result with an empty string, so an empty ID always shows
            // nothing.
            string sTitle = CAS.GetLibraryText("Menus", xInGameMenu.sLeftInfoTitleID);
            string sText = CAS.GetLibraryText("Menus", xInGameMenu.sLeftInfoTextID);

            if (xInGameMenu.sLeftInfoTextID == "")
            {
                sText = "";
            }
            if (xInGameMenu.sLeftInfoTitleID == "")
            {
                sTitle = "";
            }
            else
            {
                // A non-empty title is framed with dashes, for example "Sword" becomes "-Sword-".
                sTitle = "-" + sTitle + "-";
            }

            // Override text, when set, replaces the library text completely, even when the text ID
            // is empty.
            if (xInGameMenu.sLeftInfoTextOverride != "")
            {
                sText = xInGameMenu.sLeftInfoTextOverride;
            }

            // Button tokens are parsed before the "(0)" substitution below, so that placeholder
            // passes through this call.
            sText = String_ParseButtons(sText);

            // Inside the weapons group, "(0)" becomes the 1-based cursor slot. Cursor position 0
            // prints "1" and position 1 prints "2".
            if (xInGameMenu.xEquipmentView.iSelectedGroup == (int)InGameMenu.EquipmentView.EquipGroups.Weapons && xInGameMenu.xEquipmentView.bInGroup)
            {
                sText = sText.Replace("(0)", (xInGameMenu.xEquipmentView.iCursorPosition + 1).ToString());
            }

            //This is the Title
            SpriteFont xTitleFont = FontManager.Reg7;
            // Both fonts default to Reg7 and switch to the language-specific "InMenuDescription"
            // font only when a translation exists for the ID. The text font also needs the
            // override to be empty, because override text is not a library entry.
            SpriteFont xTextFont = FontManager.Reg7;
            if (CAS.TranslationExists("Menus", xInGameMenu.sLeftInfoTitleID))
            {
                xTitleFont = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);
            }
            if (CAS.TranslationExists("Menus", xInGameMenu.sLeftInfoTextID) 
                && xInGameMenu.sLeftInfoTextOverride == "")
            {
                xTextFont = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);
            }

            // The title is hidden when an equipment preview pair is showing on the Equip view,
            // unless the inventory equip override is active. The same condition gates the text
            // below, because the preview uses that space.
            if (xInGameMenu.xPreviewPair == null ||
                xInGameMenu.enCurrentView != InGameMenu.BaseView.Equip ||
                xInGameMenu.xInventoryView.enEquipOverride != InGameMenu.InventoryView.EquipOverride.None)
            {
                // The title is centred on X 132 by using half its measured size, whole-pixel, as
                // the origin. The outline is black at half opacity and does not fade with fAlpha.
                _RenderMaster_RenderTextWithOutline(
                    xTitleFont,
                    sTitle,
                    new Vector2(132.0f, 218.0f),
                    Utility.Vector2_ToInts(xTitleFont.MeasureString(sTitle) / 2.0f),
                    fSize,
                    Color.White * fAlpha,
                    Color.Black * 0.5f,
                    false);
            }

            //This is the Text
            sText = Utility.String_CutToSize(sText, 110, xTextFont);

            // After cutting the text to 110 px width, the TextBatch is rebuilt only when that text
            // differs from its source. Unchanged text reuses the cached batch on every frame.
            if (!xInGameMenu.xHelpWindowTextBatch.IsSourceText(sText))
                xInGameMenu.xHelpWindowTextBatch = new TextBatch(xTextFont, sText, Color.White, -1);
            if (xInGameMenu.xPreviewPair == null ||
                xInGameMenu.enCurrentView != InGameMenu.BaseView.Equip ||
                xInGameMenu.xInventoryView.enEquipOverride != InGameMenu.InventoryView.EquipOverride.None)
            {
                // Help text is drawn top-left at (80, 226) with the menu alpha and scale, under
                // the same visibility condition as the title.
                xInGameMenu.xHelpWindowTextBatch.Render(
                    spriteBatch,
                    new Vector2(80.0f, 226.0f),
                    fAlpha, TextBatch.TextAlignment.TopLeft, fSize);
            }

            //This is the Action Buttons line
            spriteBatch.Draw(
					InGameMenu.txWindow_HelpBarBot,
					new Vector2(413.0f, 347.0f),
					null,
					Color.White * fAlpha,
					0.0f,
					Utility.PointToVector2(InGameMenu.txWindow_HelpBarBot.Bounds.Center),
					fSize,
					SpriteEffects.None,
					0.0f);

			// Both passes over the bottom entries pass this flag to MeasureWidth, so measuring and
			// placing agree on which button glyphs count toward the width.
			bool bIs360Controller = xInput_Game.enControlMode == LocalInputHelper.ControlMode.Gamepad360;

            // First pass sums the width of every entry using the same font choice the drawing pass
            // makes. The row can then be centred on X 413 before anything is drawn.
            SpriteFont xEntryFont = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
			float fWidth = 0;
			for( int i = 0; i < xInGameMenu.axEntriesBot.Length; i++)
			{
                xEntryFont = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
                if (xInGameMenu.axEntriesBot[i].bIsTranslated)
                {
                    xEntryFont = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
                }
				fWidth += xInGameMenu.axEntriesBot[i].MeasureWidth(bIs360Controller, xEntryFont);
			}
			float fOffsetX = 0;
			for (int i = 0; i < xInGameMenu.axEntriesBot.Length; i++)
			{
				// Each entry starts at 413 minus half the total width plus the width of the
				// earlier entries. With a total of 200 and a first entry 80 wide, the entries
				// start at X 313 and 393.
				Vector2 v2Pos = Utility.Vector2_ToInts(new Vector2(413.0f - (fWidth / 2.0f) + fOffsetX, 340.0f));
				if (xInput_Game.enControlMode == LocalInputHelper.ControlMode.Keyboard)
				{
					// Keyboard entries draw a key cap in three pieces sized to the key label. The
					// label's Reg7 width sets the stretch of the middle piece.
					float fKeyWidth = FontManager.Reg7.MeasureString(xInGameMenu.axEntriesBot[i].sKeyString).X;
					spriteBatch.Draw(
						InGameMenu.txWindow_HelpBarBot_KeyLeft,
						v2Pos + new Vector2(0, 1),
						null,
                        Color.White * fAlpha,
						0.0f,
						Vector2.Zero,
						fSize,
						SpriteEffects.None,
						0.0f);
					// The middle piece is taken from a source rectangle fKeyWidth + 2 px wide. It
					// starts 4 px in, and the right cap follows at 6 + fKeyWidth, so a 10 px label
					// gives a 12 px middle and a right cap at +16.
					spriteBatch.Draw(
						InGameMenu.txWindow_HelpBarBot_KeyMid,
						v2Pos + new Vector2(0 + 4, 1),
						new Rectangle(0, 0, (int)fKeyWidth + 2, 14),
                        Color.White * fAlpha,
						0.0f,
						Vector2.Zero,
						fSize,
						SpriteEffects.None,
						0.0f);
					spriteBatch.Draw(
						InGameMenu.txWindow_HelpBarBot_KeyRight,
						v2Pos + new Vector2(0 + 6 + fKeyWidth, 1),
						null,
                        Color.White * fAlpha,
						0.0f,
						Vector2.Zero,
						fSize,
						SpriteEffects.None,
						0.0f);
					// Key label in black, 5 px in from the cap's left edge.
					spriteBatch.DrawString(
						FontManager.Reg7,
						xInGameMenu.axEntriesBot[i].sKeyString,
						v2Pos + new Vector2(5, 0),
                        Color.Black * fAlpha,
						0.0f,
						Vector2.Zero,
						fSize,
						SpriteEffects.None,
						0.0f);

                    // Font is chosen again per entry, translated entries taking the "SmallTitle"
                    // font, so this matches the font used in the measuring pass.
                    xEntryFont = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
                    if (xInGameMenu.axEntriesBot[i].bIsTranslated)
                    {
                        xEntryFont = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
                    }

					// The action text starts 13 px past the key label width. It is drawn once
					// plainly and then again at the same spot with a 70% black outline.
					spriteBatch.DrawString(
						xEntryFont,
						xInGameMenu.axEntriesBot[i].sAction,
						v2Pos + new Vector2(13 + fKeyWidth, 0),
                        Color.White * fAlpha,
						0.0f,
						Vector2.Zero,
						fSize,
						SpriteEffects.None,
						0.0f);
                    _RenderMaster_RenderTextWithOutline(
                        xEntryFont,
                        xInGameMenu.axEntriesBot[i].sAction,
                        v2Pos + new Vector2(13 + fKeyWidth, 0),
                        Vector2.Zero,
                        1.0f,
                        Color.White * fAlpha,
                        Color.Black * fAlpha * 0.7f, false);
					// Advances by the same MeasureWidth the first pass summed, which keeps the row
					// centred. A control mode other than Keyboard or Gamepad360 draws nothing and
					// adds no offset.
					fOffsetX += xInGameMenu.axEntriesBot[i].MeasureWidth(bIs360Controller, xEntryFont);
				}
				else if (xInput_Game.enControlMode == LocalInputHelper.ControlMode.Gamepad360)
				{
					// Gamepad entries draw the button's texture, 2 px lower. The texture's pixel
					// width takes the place of the key label width when placing the action text.
					Texture2D tx = Utility.GetTextureFromGamepadButton(xInGameMenu.axEntriesBot[i].xButton.Button);
					float fKeyWidth = tx.Width;
					spriteBatch.Draw(
						tx,
						v2Pos + new Vector2(0, 2),
						null,
                        Color.White * fAlpha,
						0.0f,
						Vector2.Zero,
						fSize,
						SpriteEffects.None,
						0.0f);

                    xEntryFont = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
                    if (xInGameMenu.axEntriesBot[i].bIsTranslated)
                    {
                        xEntryFont = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
                    }
                    // Action text sits 7 px past the button texture and uses the same outline as
                    // the keyboard branch.
                    _RenderMaster_RenderTextWithOutline(
                        xEntryFont,
						xInGameMenu.axEntriesBot[i].sAction,
						v2Pos + new Vector2(7 + fKeyWidth, 0),
						Vector2.Zero,
                        1.0f,
                        Color.White * fAlpha,
                        Color.Black * fAlpha * 0.7f, false);
					fOffsetX += xInGameMenu.axEntriesBot[i].MeasureWidth(bIs360Controller, xEntryFont);
				}
			}


            //Preview the selected player's appearance.
            if ( xInGameMenu.xPlayerPreview != null )
            {
                // The preview is given this frame's menu alpha before its Render call, so it fades
                // with the rest. Its background is drawn first so the preview lands on top.
                xInGameMenu.xPlayerPreview.fAlpha = fAlpha;
                spriteBatch.Draw(xInGameMenu.txCharBackground, new Vector2(132.0f, 162.0f), null, Color.White * fAlpha, 0, Utility.PointToVector2(xInGameMenu.txCharBackground.Bounds.Center), fSize, SpriteEffects.None, 0);
                xInGameMenu.xPlayerPreview.Render(spriteBatch);                
            }

            // The name plate is 78 px wide at minimum and widens to fit the nickname. The width
            // comes from half the measured size rounded to whole pixels and then doubled.
            int iPlayerBkgWidth = 78;
            SpriteFont xSpriteFont = FontManager.Bold8Spacing1;
            string sPlayerName = xLocalPlayer.sNetworkNickname;
            Vector2 sNicknameSize = Utility.Vector2_ToInts(xSpriteFont.MeasureString(sPlayerName) / 2.0f);
            if (sNicknameSize.X * 2.0f > iPlayerBkgWidth)
            {
                iPlayerBkgWidth = (int)(sNicknameSize.X * 2.0f);
            }

            int iPlayerBkgPosX = 122;

            // Three-piece plate centred on X 122: left cap 7 px before the middle, middle
            // stretched to the plate width, right cap at the far edge and 2 px higher. A 100 px
            // name gives a middle from 72 to 172.
            spriteBatch.Draw(
                            InGameMenu.txWindow_LeftInfo_NameBkgLeft,
                            new Vector2(iPlayerBkgPosX - iPlayerBkgWidth / 2 - 7, 117.0f),
                            null,
                            Color.White * fAlpha,
                            0.0f,
                            Vector2.Zero,
                            1.0f,
                            SpriteEffects.None,
                            0.0f);
            spriteBatch.Draw(
                            InGameMenu.txWindow_LeftInfo_NameBkgMid,
                            new Vector2(iPlayerBkgPosX - iPlayerBkgWidth / 2, 117.0f),
                            new Rectangle(0, 0, iPlayerBkgWidth, 20),
                            Color.White * fAlpha,
                            0.0f,
                            Vector2.Zero,
                            1.0f,
                            SpriteEffects.None,
                            0.0f);
            spriteBatch.Draw(
                            InGameMenu.txWindow_LeftInfo_NameBkgRight,
                            new Vector2(iPlayerBkgPosX + iPlayerBkgWidth / 2, 115.0f),
                            null,
                            Color.White * fAlpha,
                            0.0f,
                            Vector2.Zero,
                            1.0f,
                            SpriteEffects.None,
                            0.0f);

            int iLevelOffset = 0;
            // Names narrower than 63 px move the name texture 10 px right.
            if (sNicknameSize.X * 2.0f < 63.0f)
            {
                iLevelOffset = 10;
            }

            spriteBatch.Draw(
                            xInGameMenu.txNameTextTexture,
                            new Vector2(iPlayerBkgPosX + iLevelOffset, 128.0f),
                            null,
                            Color.White * fAlpha,
                            0.0f,
                            Utility.PointToVector2(xInGameMenu.txNameTextTexture),
                            fSize,
                            SpriteEffects.None,
                            0.0f);
            // Level text sits 15 px past the right edge of the name plate, so it moves outward as
            // long names widen the plate.
            spriteBatch.Draw(
                            xInGameMenu.txLevelTextTexture,
                            new Vector2(iPlayerBkgPosX + iPlayerBkgWidth / 2 + 15, 128.0f),
                            null,
                            Color.White * fAlpha,
                            0.0f,
                            Utility.PointToVector2(xInGameMenu.txLevelTextTexture),
                            fSize,
                            SpriteEffects.None,
                            0.0f);

            // Coin plate follows the name plate's method with a 17 px minimum width, centred on X
            // 138, with a 16 px left cap.
            int iCoinBkgWidth = 17;
            SpriteFont xCoinSpriteFont = FontManager.Reg7;
            // Money is turned into text by string concatenation, and its measured width sizes the
            // plate.
            string sCoin = "" + xLocalPlayer.xInventory.GetMoney();
            Vector2 v2CoinSize = Utility.Vector2_ToInts(xCoinSpriteFont.MeasureString(sCoin) / 2.0f);
            if (v2CoinSize.X * 2.0f > iCoinBkgWidth)
            {
                iCoinBkgWidth = (int)(v2CoinSize.X * 2.0f);
            }


            int iCoinBkgPosX = 138;
            spriteBatch.Draw(
                            InGameMenu.txWindow_LeftInfo_CoinBkgLeft,
                            new Vector2(iCoinBkgPosX - iCoinBkgWidth / 2 - 16, 184.0f),
                            null,
                            Color.White * fAlpha,
                            0.0f,
                            Vector2.Zero,
                            1.0f,
                            SpriteEffects.None,
                            0.0f);
            spriteBatch.Draw(
                            InGameMenu.txWindow_LeftInfo_CoinBkgMid,
                            new Vector2(iCoinBkgPosX - iCoinBkgWidth / 2, 185.0f),
                            new Rectangle(0, 0, iCoinBkgWidth, 13),
                            Color.White * fAlpha,
                            0.0f,
                            Vector2.Zero,
                            1.0f,
                            SpriteEffects.None,
                            0.0f);
            spriteBatch.Draw(
                            InGameMenu.txWindow_LeftInfo_CoinBkgRight,
                            new Vector2(iCoinBkgPosX + iCoinBkgWidth / 2, 186.0f),
                            null,
                            Color.White * fAlpha,
                            0.0f,
                            Vector2.Zero,
                            1.0f,
                            SpriteEffects.None,
                            0.0f);

            // Coin amount is centred on the plate using half its measured size as origin. It is
            // drawn in a gold tint with a 75% black outline.
            _RenderMaster_RenderTextWithOutline(xCoinSpriteFont, sCoin, new Vector2(iCoinBkgPosX, 192.0f), Utility.Vector2_ToInts(xCoinSpriteFont.MeasureString(sCoin) / 2.0f), 1.0f, new Color(255, 239, 132) * fAlpha, Color.Black * fAlpha * 0.75f, false);

            //Level Up Indicator
            int iNormalOffset = 0;
            // Both level-up reminders move 30 px left when the RogueLike tab row is missing its
            // Pins slot.
            if (CAS.GameMode == StateMaster.GameModes.RogueLike && !CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID.PinsKnown))
                iNormalOffset = -30;

            // The bouncing plus appears while any talent, silver skill or gold skill point is
            // unspent.
            if (xLocalPlayer.xViewStats.iTalentPoints > 0 || 
                xLocalPlayer.xViewStats.iSkillPointsSilver > 0 ||
                xLocalPlayer.xViewStats.iSkillPointsGold > 0)
            {
                // Steps one frame every 4 updates over a 30-step cycle. Only steps 0 to 7 animate
                // and steps 8 to 29 hold frame 0. For example, 20 updates gives frame 5 (source X
                // 65), and 100 updates gives step 25, shown as frame 0.
                int iBounceFrame = this.iTrueFrameUpdates / 4;
                iBounceFrame %= 30;
                if (iBounceFrame > 7)
                {
                    iBounceFrame = 0;
                }
                spriteBatch.Draw(
                            InGameMenu.txSkills_LevelUpReminder_Plus,
                            new Vector2(440.0f + iNormalOffset, 38.0f),
                            new Rectangle(iBounceFrame * 13, 0, 13, 13),
                            Color.White * fAlpha,
                            0.0f,
                            Vector2.Zero,
                            fSize,
                            SpriteEffects.None,
                            0.0f);
            }

            if (xInGameMenu.bHasLeveled)
            {
                // Alpha pulse over a 60-update cycle: iFrame/30 rises from 0 toward 2 and is
                // folded back above 1 into a triangle. It is then mapped into 0.8 to 1.0, so frame
                // 45 gives 1.5, then 0.5, then 0.9.
                int iFrame = iTrueFrameUpdates % 60;
                float fAlphaPulse = iFrame / 30.0f;
                if (fAlphaPulse > 1.0f)
                {
                    fAlphaPulse = 1.0f - (fAlphaPulse - 1.0f);
                }
                fAlphaPulse = 0.8f + 0.2f * fAlphaPulse;

                float fDip = 0.0f;
                // On a 120-update cycle the text makes two hops, one over updates 61 to 79 and one
                // over 81 to 99. It rests during the rest of the cycle.
                int iJumpFrame = (iTrueFrameUpdates % (60 * 2));
                float fDipPower = 2.0f;
                if (iJumpFrame > 60 && iJumpFrame < 80)
                {
                    // Each hop rises linearly to the peak of fDipPower (2) at its midpoint and
                    // falls back. Update 65 gives 1.0, 70 gives 2.0, and 75 gives 3 folded to 1.0.
                    fDip = fDipPower * 2 * ((iJumpFrame - 60) / 20.0f);
                    if (fDip > fDipPower)
                    {
                        fDip = fDipPower - (fDip - fDipPower);
                    }
                }
                if (iJumpFrame > 80 && iJumpFrame < 100)
                {
                    fDip = fDipPower * 2 * ((iJumpFrame - 80) / 20.0f);
                    if (fDip > fDipPower)
                    {
                        fDip = fDipPower - (fDip - fDipPower);
                    }
                }

                // The dip is cut to whole pixels before it raises the text, so a dip of 1.5 moves
                // it up only 1 px.
                spriteBatch.Draw(
                            InGameMenu.txSkills_LevelUpReminder_Text,
                            new Vector2(415.0f + iNormalOffset, 12.0f - (int)fDip), null,
                                Color.White * fAlpha * fAlphaPulse,
                                0.0f,
                                Vector2.Zero,
                            fSize,
                                SpriteEffects.None,
                                0.0f);
            }

            //This is the stuff on the top.
            if (xInGameMenu.xTopView.enSelectedMainView == InGameMenu.BaseView.Inventory)
            {
                // Header box over the left panel for the selected tab, all centred at (132, 106).
                // RogueLike mode uses its own inventory header.
                spriteBatch.Draw(
                    CAS.GameMode != StateMaster.GameModes.RogueLike ? InGameMenu.txWindow_TitleBox_Inventory : InGameMenu.txWindow_TitleBox_Inventory_ArcadeMode,
                    new Vector2(132.0f, 106.0f),
                    null,
                    Color.White * fAlpha,
                    0.0f,
                    Utility.PointToVector2(InGameMenu.txWindow_TitleBox_Inventory.Bounds.Center),
                    fSize,
                    SpriteEffects.None,
                    0.0f);
            }
            else if (xInGameMenu.xTopView.enSelectedMainView == InGameMenu.BaseView.Equip)
            {
                // This and the following headers take their origin from the Inventory header's
                // centre. The System and Map headers further down use the Character header's
                // centre instead.
                spriteBatch.Draw(
                    InGameMenu.txWindow_TitleBox_Equipment,
                    new Vector2(132.0f, 106.0f),
                    null,
                    Color.White * fAlpha,
                    0.0f,
                    Utility.PointToVector2(InGameMenu.txWindow_TitleBox_Inventory.Bounds.Center),
                    fSize,
                    SpriteEffects.None,
                    0.0f);
            }
            else if (xInGameMenu.xTopView.enSelectedMainView == InGameMenu.BaseView.Skills)
            {
                spriteBatch.Draw(
                    InGameMenu.txWindow_TitleBox_Skills,
                    new Vector2(132.0f, 106.0f),
                    null,
                    Color.White * fAlpha,
                    0.0f,
                    Utility.PointToVector2(InGameMenu.txWindow_TitleBox_Inventory.Bounds.Center),
                    fSize,
                    SpriteEffects.None,
                    0.0f);
            }
            else if (xInGameMenu.xTopView.enSelectedMainView == InGameMenu.BaseView.Crafting)
            {
                spriteBatch.Draw(
                    InGameMenu.txWindow_TitleBox_Crafting,
                    new Vector2(132.0f, 106.0f),
                    null,
                    Color.White * fAlpha,
                    0.0f,
                    Utility.PointToVector2(InGameMenu.txWindow_TitleBox_Inventory.Bounds.Center),
                    fSize,
                    SpriteEffects.None,
                    0.0f);
            }
            else if (xInGameMenu.xTopView.enSelectedMainView == InGameMenu.BaseView.Pins)
            {
                spriteBatch.Draw(
                    InGameMenu.txWindow_TitleBox_Pins,
                    new Vector2(132.0f, 106.0f),
                    null,
                    Color.White * fAlpha,
                    0.0f,
                    Utility.PointToVector2(InGameMenu.txWindow_TitleBox_Inventory.Bounds.Center),
                    fSize,
                    SpriteEffects.None,
                    0.0f);
            }
            else if (xInGameMenu.xTopView.enSelectedMainView == InGameMenu.BaseView.Journal)
            {
                spriteBatch.Draw(
                    InGameMenu.txWindow_TitleBox_Journal,
                    new Vector2(132.0f, 106.0f),
                    null,
                    Color.White * fAlpha,
                    0.0f,
                    Utility.PointToVector2(InGameMenu.txWindow_TitleBox_Inventory.Bounds.Center),
                    fSize,
                    SpriteEffects.None,
                    0.0f);
            }
            else if (xInGameMenu.xTopView.enSelectedMainView == InGameMenu.BaseView.Character)
            {
                spriteBatch.Draw(
                    InGameMenu.txCharacter_Header,
                    new Vector2(132.0f, 106.0f),
                    null,
                    Color.White * fAlpha,
                    0.0f,
                    Utility.PointToVector2(InGameMenu.txCharacter_Header.Bounds.Center),
                    fSize,
                    SpriteEffects.None,
                    0.0f);
            }
            else if (xInGameMenu.xTopView.enSelectedMainView == InGameMenu.BaseView.System)
            {
                spriteBatch.Draw(
                    InGameMenu.txWindow_TitleBox_System,
                    new Vector2(132.0f, 106.0f),
                    null,
                    Color.White * fAlpha,
                    0.0f,
                    Utility.PointToVector2(InGameMenu.txCharacter_Header.Bounds.Center),
                    fSize,
                    SpriteEffects.None,
                    0.0f);
            }
            else if (xInGameMenu.xTopView.enSelectedMainView == InGameMenu.BaseView.Map)
            {
                spriteBatch.Draw(
                    InGameMenu.txWindow_TitleBox_Map,
                    new Vector2(132.0f, 106.0f),
                    null,
                    Color.White * fAlpha,
                    0.0f,
                    Utility.PointToVector2(InGameMenu.txCharacter_Header.Bounds.Center),
                    fSize,
                    SpriteEffects.None,
                    0.0f);
            }

            // The && binds tighter than ||. Inventory is drawn when it is selected without a
            // quick-slot equip override, or whenever the inventory equip override is active. Each
            // branch returns, so exactly one tab renderer runs per frame.
            if (xInGameMenu.xTopView.enSelectedMainView == InGameMenu.BaseView.Inventory &&
                xInGameMenu.xEquipmentView.enEquipOverride != InGameMenu.EquipmentView.EquipOverride.QuickSlotItem ||
                xInGameMenu.xInventoryView.enEquipOverride != InGameMenu.InventoryView.EquipOverride.None)
            {
				// Size and alpha are passed on so the tab content scales and fades with the frame
				// drawn above.
				_InGameMenu_RenderInventory( fSize, fAlpha );
				return;
            }
			else if ( xInGameMenu.xTopView.enSelectedMainView == InGameMenu.BaseView.Equip &&
                         xInGameMenu.xSkillView.enEquipOverride == InGameMenu.SkillView.EquipOverride.None ||
             xInGameMenu.xEquipmentView.enEquipOverride != InGameMenu.EquipmentView.EquipOverride.None)
			{
				_InGameMenu_RenderEquipment( fSize, fAlpha );
				return;
			}
			else if ( xInGameMenu.xTopView.enSelectedMainView == InGameMenu.BaseView.Skills	||
						xInGameMenu.xSkillView.enEquipOverride != InGameMenu.SkillView.EquipOverride.None)
			{
				_InGameMenu_RenderSkills( fSize, fAlpha );
				return;
			}
			else if ( xInGameMenu.xTopView.enSelectedMainView == InGameMenu.BaseView.Crafting )
			{
				_InGameMenu_RenderCrafting( fSize, fAlpha );
				return;
			}
			else if ( xInGameMenu.xTopView.enSelectedMainView == InGameMenu.BaseView.Journal )
			{
				_InGameMenu_RenderJournal( fSize, fAlpha );
				return;
			}
			else if ( xInGameMenu.xTopView.enSelectedMainView == InGameMenu.BaseView.Map )
			{
				_InGameMenu_RenderMap( fSize, fAlpha );
				return;
			}
			else if ( xInGameMenu.xTopView.enSelectedMainView == InGameMenu.BaseView.Character )
			{
				_InGameMenu_RenderCharacter( fSize, fAlpha );
				return;
			}
			else if ( xInGameMenu.xTopView.enSelectedMainView == InGameMenu.BaseView.System )
			{
				_InGameMenu_RenderSystem( fSize, fAlpha );
				return;
			}
			else if ( xInGameMenu.xTopView.enSelectedMainView == InGameMenu.BaseView.Pins )
			{
				_InGameMenu_RenderPins( fSize, fAlpha );
			}
		}        
    }
}
