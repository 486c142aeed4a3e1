/*
 * Draws the shop's buy screen in one pass through spriteBatch, so it must run inside an open
 * Begin/End pair. It draws the main window and category list, the player's gold, a scroll bar, and
 * a grid of up to fifteen items. It then adds the selected item's details and preview, a quantity
 * popup, a housing preview for furniture shops, and a centred help bar. It only reads state from
 * xShopMenu, xLocalPlayer, xInGameMenu and the input helper. Whichever of the category list and
 * the content grid lacks focus, as set by xShopMenu.bInContentWindow, is tinted gray. Every tint
 * is multiplied by fAlpha, and most sprites are drawn at fScale.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace SoG
{
	public partial class Game1
	{
		public void _ShopMenu_Render_Buy(float fScale, float fAlpha)
		{
			// Both the background and the title are drawn at this one point, and each texture's
			// origin sets where it sits relative to it.
			Vector2 vMiddle = new Vector2(332, 200);
			Color col = Color.White;
			// The main window is white only while focus is in the content grid.
			if (xShopMenu.bInContentWindow == false)
			{ col = Color.Gray; }
			else
			{ col = Color.White; }
			spriteBatch.Draw(ShopMenu.txShopMenuBkg, vMiddle, null, col * fAlpha, 0f, new Vector2(176, 250 / 2), fScale, SpriteEffects.None, 0f);
			spriteBatch.Draw(ShopMenu.txShopMenuBuyTitle, vMiddle, null, col * fAlpha, 0f, new Vector2(19, 136), fScale, SpriteEffects.None, 0f);

			Vector2 vCategories = new Vector2(93, 82);
			// The middle strip is 10 pixels per category plus 4, so six categories give 64. The
			// count comes from lenAvailableCategories even when the duplicator lists a different
			// set.
			int iCurrentOffset = xShopMenu.lenAvailableCategories.Count;
			int iSubtraction = 10 * iCurrentOffset + 4; //Base is 4.

			// The category panel uses the opposite tint to the main window, so it is white while
			// it has focus.
			if (xShopMenu.bInContentWindow)
			{ col = Color.Gray; }
			else
			{ col = Color.White; }

			spriteBatch.Draw(ShopMenu.txShopMenuCategoryTop, vCategories, null, col * fAlpha, 0f, new Vector2(51, 0), fScale, SpriteEffects.None, 0f);
			// The middle strip is cut from the texture at iSubtraction pixels tall, which
			// stretches the panel. The bottom piece's origin of -14 - iSubtraction places it right
			// after the strip.
			spriteBatch.Draw(ShopMenu.txShopMenuPreviewMid, vCategories, new Rectangle(0, 0, 101, iSubtraction), col * fAlpha, 0f, new Vector2(51, -14), fScale, SpriteEffects.None, 0f);
			spriteBatch.Draw(ShopMenu.txShopMenuPreviewBot, vCategories, null, col * fAlpha, 0f, new Vector2(51, -14 - iSubtraction), fScale, SpriteEffects.None, 0f);

			//Content of Menu.
			float fYAdjust = -16;
			List<InGameMenu.InventoryView.CategorySorting> lenCurrentlySelected = xShopMenu.lenAvailableCategories; //All categories for chests and shopping.
			// The furniture duplicator lists its own smaller set of categories instead of the full
			// list.
			if (xShopMenu.enCurrentMenu == ShopMenu.ShopType.FurnitureDuplicator)
			{
				lenCurrentlySelected = xShopMenu.lenDuplicateCategories; //Limited at duplicator.
			}

			for (int i = 0; i < lenCurrentlySelected.Count; ++i)
			{
				Color colSorting = Color.DarkGray;
				if (xShopMenu.enSelectedCategory == lenCurrentlySelected[i])
				{
					//Selected Category.
					spriteBatch.Draw(InGameMenu.txCursor_Category, vCategories + new Vector2(-60, 0), null, col * fAlpha, 0f, new Vector2(0, fYAdjust - 2), fScale, SpriteEffects.None, 0f);

					// The selected category's text turns white only when the panel is active, so
					// an inactive panel stays gray.
					if (col == Color.White)
					{
						colSorting = Color.White; //Don't override "Gray" on inactive windows.
					}
				}

				string sCategory = lenCurrentlySelected[i].ToString();
				// An empty key keeps the enum name as the label. Otherwise the label comes from
				// CAS.GetLibraryText when the font manager has no "SmallTitle" category, and from
				// the English misc text when it has one.
				string sTextKey = _InGameMenu_GetCategoryMiscTextID(lenCurrentlySelected[i]);
				if (sTextKey != "")
				{
					if (FontManager.dsxCategoryFonts.ContainsKey("SmallTitle") == false)
					{ sCategory = CAS.GetLibraryText("Menus", sTextKey); }
					else
					{ sCategory = MiscTextLibrary_GetText_English("Menus", sTextKey); }
				}

				_RenderMaster_RenderTextWithOutline(FontManager.Reg7, sCategory, vCategories + new Vector2(-40, 0), new Vector2(0, fYAdjust), fScale, colSorting * fAlpha, Color.Black * 0.35f * fAlpha);
				// Lowering the origin by 10 moves the next row 10 pixels down, matching the 10
				// pixels per category counted in iSubtraction.
				fYAdjust -= 10;
			}

			//Render player's gold.
			spriteBatch.Draw(ShopMenu.txShopMenuGoldBox, vCategories, null, Color.White * fAlpha, 0f, new Vector2(51, -23 - iSubtraction - 7), fScale, SpriteEffects.None, 0f);
			_RenderMaster_RenderTextWithOutline(InGameMenu.fontItemSorting, this.xLocalPlayer.xInventory.GetMoney().ToString(), vCategories + new Vector2(-24, 0), new Vector2(0, -23 - iSubtraction - 23), fScale, Color.White * fAlpha, (Color.Black * fAlpha) * 0.7f);

			//HUD a little above here.
			if (xShopMenu.bInContentWindow == false || xShopMenu.iHowMany > 0)
			{ col = Color.Gray; }
			else
			{ col = Color.White; }
			spriteBatch.Draw(ShopMenu.txShopMenuScrollBkg, new Vector2(400 + 92, +81), null, col * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);

			// iRows is the number of item rows beyond the three visible ones. Sixteen items give
			// 15 / 5 - 2 = 1, and fifteen give 14 / 5 - 2 = 0. An empty list gives -1 / 5 - 2 =
			// -2, because integer division truncates toward zero.
			int iRows = (xShopMenu.lxCurrentDisplay.Count - 1) / 5 - 2; //- 3 for no scroll (the -2) - 1 because its rounding a number from zero.
			if (iRows <= 0)
			{
				//No scroll at all. No scrolling allowed.
				spriteBatch.Draw(InGameMenu.txMainContentScroll_Top, new Vector2(400 + 92, 89), null, col * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
				// With nothing to scroll, the thumb fills the whole 161-pixel track.
				spriteBatch.Draw(InGameMenu.txMainContentScroll_Mid, new Vector2(400 + 92, 91), new Rectangle(0, 0, 9, 161), col * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
				spriteBatch.Draw(InGameMenu.txMainContentScroll_Bottom, new Vector2(400 + 92, 252), null, col * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
			}
			else
			{
				//Scrolling.
				float fHeightPer = (float)163 / (iRows + 3);
				int iValue = (int)(fHeightPer * 3);
				int iSteps = (int)(fHeightPer * xShopMenu.iScrollOffset);
				spriteBatch.Draw(InGameMenu.txMainContentScroll_Top, new Vector2(400 + 92, 89 + iSteps), null, col * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
				spriteBatch.Draw(InGameMenu.txMainContentScroll_Mid, new Vector2(400 + 92, 91 + iSteps), new Rectangle(0, 0, 9, iValue), col * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
				// The bottom cap sits directly after the stretched middle strip, so it follows
				// both the thumb's length and its offset.
				spriteBatch.Draw(InGameMenu.txMainContentScroll_Bottom, new Vector2(400 + 92, 91 + iValue + iSteps), null, col * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
			}

			int iCount = 0;
			int iModLine = 0;
			int iDivLine = 0;
			Vector2 vPos;
			Vector2 vCenterPoint = new Vector2(114, 6 * 2);
			// colOrg keeps the scroll bar's tint. The selected slot reuses it, and every other
			// slot is drawn gray.
			Color colOrg = col;
			// Visits at most fifteen items, from index iScrollOffset * 5 through iScrollOffset * 5
			// + 14, and stops early at the end of the list.
			for (int iCounter = xShopMenu.iScrollOffset * 5; iCounter < xShopMenu.lxCurrentDisplay.Count && iCounter < 15 + 5 * xShopMenu.iScrollOffset; ++iCounter)
			{
				iCount = iCounter;
				iModLine = iCount % 5;
				// The column is the index modulo 5, and the row is counted from the top visible
				// row. For example, index 7 at offset 1 gives column 2, row 0.
				iDivLine = (iCount / 5) - xShopMenu.iScrollOffset;

				if (xShopMenu.iShopPosition == iCounter)
				{ col = colOrg; }
				else
				{ col = Color.Gray; }
				// Slots are 63 pixels apart across and 60 down. Subtracting vCenterPoint shifts
				// the whole grid, and vPos is the slot's centre.
				vPos = new Vector2(316 + 63 * iModLine, 125 + 60 * iDivLine) - vCenterPoint;

				// Each slot's background, frame and item image are drawn with their texture centre
				// as origin, so all three centre on vPos.
				spriteBatch.Draw(InGameMenu.txItemBackground, vPos, null, col * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txItemBackground.Bounds.Center), fScale, SpriteEffects.None, 0f);

				if (xShopMenu.iShopPosition == iCounter)
				{
					spriteBatch.Draw(InGameMenu.txItemFrame_Selected, vPos + new Vector2(0, -4), null, col * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txItemFrame_Selected.Bounds.Center), fScale, SpriteEffects.None, 0f);
				}
				else
				{
					spriteBatch.Draw(InGameMenu.txItemFrame_NotSelected, vPos + new Vector2(0, -4), null, col * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txItemFrame_NotSelected.Bounds.Center), fScale, SpriteEffects.None, 0f);
				}

				spriteBatch.Draw(xShopMenu.lxCurrentDisplay[iCounter].xItemDescription.txDisplayImage, vPos + new Vector2(0, -4), null, col * fAlpha, 0f, Utility.PointToVector2(xShopMenu.lxCurrentDisplay[iCounter].xItemDescription.txDisplayImage.Bounds.Center), fScale, SpriteEffects.None, 0f);

				// An E marker is added when the player has an item of this type equipped.
				if (xLocalPlayer.xEquipment.IsItemEquipped(xShopMenu.lxCurrentDisplay[iCounter].xItemDescription.enType))
				{
					//Equipped.
					spriteBatch.Draw(InGameMenu.txItem_EquippedE, vPos + new Vector2(8, 3), null, (col) * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
				}

				// iHorzLine stacks the corner indicators. If a recipe indicator is drawn, the
				// category indicator below it moves down 12 pixels.
				int iHorzLine = -22;
				if (xShopMenu.lxCurrentDisplay[iCounter].bHasRecipes)
				{
					spriteBatch.Draw(InGameMenu.txRecipeIndicator, vPos + new Vector2(17, iHorzLine), null, col * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
					iHorzLine += 12;
				}

				// At most one category indicator is drawn, checked in the order furniture,
				// one-handed, then two-handed.
				if (xShopMenu.lxCurrentDisplay[iCounter].xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Furniture))
				{
					spriteBatch.Draw(InGameMenu.txHousingIndicator, vPos + new Vector2(17, iHorzLine - 1), null, col * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
				}
				else if (xShopMenu.lxCurrentDisplay[iCounter].xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.OneHandedWeapon))
				{
					spriteBatch.Draw(InGameMenu.tx1HIndicator, vPos + new Vector2(16, iHorzLine - 1), null, col * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
				}
				else if (xShopMenu.lxCurrentDisplay[iCounter].xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.TwoHandedWeapon))
				{
					spriteBatch.Draw(InGameMenu.tx2HIndicator, vPos + new Vector2(16, iHorzLine - 1), null, col * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
				}

				//Render the item cost value.
				int iValue = xShopMenu.GetTrueBuyValue(xShopMenu.lxCurrentDisplay[iCounter].xItemDescription.iValue);
				string sStringNumber = iValue.ToString();
				Color colFont = col;
				// A price the player cannot afford turns red, or dark red when the slot is gray.
				if (xLocalPlayer.xInventory.GetMoney() < iValue)
				{
					//Can't afford this.
					if (col == Color.White)
					{
						colFont = Color.Red;
					}
					else
					{
						colFont = Color.DarkRed;
					}
				}

				// The origin is half the measured text size rounded to integers, which centres the
				// price under the slot. The text is drawn at scale 1 rather than fScale.
				_RenderMaster_RenderTextWithOutline(FontManager.Reg7, sStringNumber, vPos + new Vector2(5, 19), Utility.Vector2_ToInts(FontManager.Reg7.MeasureString(sStringNumber) / 2), 1f, colFont * fAlpha, (Color.Black * 0.35f * fAlpha));

				//Render peng next to it.
				spriteBatch.Draw(ShopMenu.txShopMenuPeng, vPos + new Vector2(-5 - FontManager.Reg7.MeasureString(sStringNumber).X / 2, 15), null, col * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
			}

			//Render a right-side frame.
			col = colOrg;
			// The item information frame and a white tint for the details are used only when
			// iHowMany is zero or more. A negative count draws the details in colOrg with no
			// frame.
			if (xShopMenu.iHowMany >= 0)
			{
				//Normal idle mode.
				col = Color.White;
				spriteBatch.Draw(InGameMenu.txWindow_ItemInformation, new Vector2(156, 266), null, Color.White * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
			}

			if (xShopMenu.xSelectedItem != null)
			{
				_ShopMenu_RenderItemDetails(fScale, fAlpha, col, xShopMenu.xSelectedItem.xItemDescription);

				if (xShopMenu.xPreviewPair != null)
				{
					// The preview is drawn 479 pixels to the right of the category anchor.
					vCategories.X += 321 + 158; //That many pixels to the right, for us. 
					_ShopMenu_Render_Preview(fScale, fAlpha, vCategories);
				}
			}

			// The quantity popup shows the item, left and right arrows, the chosen count, the unit
			// price on the left and the total on the right.
			if (xShopMenu.iHowMany > 0)
			{
				//Render how many mode.
				col = Color.White;
				Vector2 vHowMany = new Vector2(329, 173);
				spriteBatch.Draw(ShopMenu.txShopMenuHowManyPopup, vHowMany, null, Color.White * fAlpha, 0f, new Vector2(94, 28), fScale, SpriteEffects.None, 0f);

				spriteBatch.Draw(InGameMenu.txItemFrame_NotSelected, vHowMany + new Vector2(-30 * 2, -5), null, col * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txItemFrame_NotSelected.Bounds.Center), fScale, SpriteEffects.None, 0f);
				// This reads xSelectedItem without a null check, so a positive iHowMany relies on
				// an item being selected.
				spriteBatch.Draw(xShopMenu.xSelectedItem.xItemDescription.txDisplayImage, vHowMany + new Vector2(-30 * 2, -5), null, col * fAlpha, 0f, Utility.PointToVector2(xShopMenu.xSelectedItem.xItemDescription.txDisplayImage.Bounds.Center), fScale, SpriteEffects.None, 0f);

				spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowLeft, vHowMany + new Vector2(-1, -4), null, col * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
				spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowRight, vHowMany + new Vector2(26 * 2, -4), null, col * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);

				_RenderMaster_RenderTextWithOutline(FontManager.Reg7, xShopMenu.iHowMany.ToString(), vHowMany + new Vector2(15 * 2, 1), Utility.Vector2_ToInts(FontManager.Reg7.MeasureString(xShopMenu.iHowMany.ToString()) / 2), fScale, Color.White * fAlpha, Color.Black * 0.7f * fAlpha);

				//Show how much it costs / how much gold left.
				int iValue = xShopMenu.GetTrueBuyValue(xShopMenu.xSelectedItem.xItemDescription.iValue);
				string sValue = iValue.ToString();

				_RenderMaster_RenderTextWithOutline(FontManager.Reg7, sValue, vHowMany + new Vector2(-55, 17), Utility.Vector2_ToInts(FontManager.Reg7.MeasureString(sValue) / 2), 1f, col * fAlpha, (Color.Black * 0.35f * fAlpha));
				spriteBatch.Draw(ShopMenu.txShopMenuPeng, vHowMany + new Vector2(-55 - 10 - FontManager.Reg7.MeasureString(sValue).X / 2, 15 - 2), null, col * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);

				// The total is the true unit price times the count, so a price of 25 at count 4
				// shows 100.
				sValue = (iValue * xShopMenu.iHowMany).ToString();
				_RenderMaster_RenderTextWithOutline(FontManager.Reg7, sValue, vHowMany + new Vector2(33, 17), Utility.Vector2_ToInts(FontManager.Reg7.MeasureString(sValue) / 2), 1f, col * fAlpha, (Color.Black * 0.35f * fAlpha));
				spriteBatch.Draw(ShopMenu.txShopMenuPeng, vHowMany + new Vector2(23 - FontManager.Reg7.MeasureString(sValue).X / 2, 15 - 2), null, col * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
			}

			// Furniture shops also draw the housing preview's render target at (570, 145) inside a
			// transparent frame.
			if (xShopMenu.enCurrentMenu == ShopMenu.ShopType.FurnitureStore ||
				xShopMenu.enCurrentMenu == ShopMenu.ShopType.FurnitureDuplicator)
			{
				if (xShopMenu.xHousingShop.xPreviewDisplay != null)
				{
					//Otherwise I don't know WHAT I'M RENDERING!
					vCategories = new Vector2(570, 145);
					spriteBatch.Draw(xShopMenu.xHousingShop.xPreviewDisplay.rcFarsight.rt2dRenderTarget, vCategories, null, col * fAlpha, 0f, Utility.PointToVector2(xShopMenu.xHousingShop.xPreviewDisplay.rcFarsight.rt2dRenderTarget), fScale, SpriteEffects.None, 0f);

					spriteBatch.Draw(ShopMenu.txShopMenuPreviewTop_Transparent, vCategories + new Vector2(0, 0), null, col * fAlpha, 0f, new Vector2(51, 76), fScale, SpriteEffects.None, 0f);
					// The frame's middle strip is the render target's height minus 9, and the
					// bottom piece is pushed down by the same height. This lets the frame grow
					// with the preview.
					spriteBatch.Draw(ShopMenu.txShopMenuPreviewMid_Transparent, vCategories + new Vector2(0, 0), new Rectangle(0, 0, 101, xShopMenu.xHousingShop.xPreviewDisplay.rcFarsight.rt2dRenderTarget.Height - 9), col * fAlpha, 0f, new Vector2(51, 61), fScale, SpriteEffects.None, 0f);
					spriteBatch.Draw(ShopMenu.txShopMenuPreviewBot_Transparent, vCategories + new Vector2(0, 0), null, col * fAlpha, 0f, new Vector2(51, -3 - (-76 + xShopMenu.xHousingShop.xPreviewDisplay.rcFarsight.rt2dRenderTarget.Height)), fScale, SpriteEffects.None, 0f);
				}
			}


			Vector2 vHelpEntries = new Vector2(332, 338);
			spriteBatch.Draw(InGameMenu.txWindow_HelpBarBot, vHelpEntries, null, Color.White * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txWindow_HelpBarBot.Bounds.Center), fScale, SpriteEffects.None, 0f);

			// The gamepad flag picks which glyph width MeasureWidth counts for every entry.
			bool bGamepad = xInput_Game.enControlMode == LocalInputHelper.ControlMode.Gamepad360;
			SpriteFont fontMage = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
			float fMaxWidth = 0.0f;
			// This first pass adds up every entry's width with the same font choice as the drawing
			// pass, so the total matches what will be drawn.
			for (int i = 0; i < xInGameMenu.axEntriesBot.Length; ++i)
			{
				// The font is reset for each entry, as in the drawing loop.
				fontMage = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
				if (xInGameMenu.axEntriesBot[i].bIsTranslated == true)
				{ fontMage = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1); }

				fMaxWidth += xInGameMenu.axEntriesBot[i].MeasureWidth(bGamepad, fontMage); //Acounts for spacing inside.
			}

			// Half the total width, negated, is the left edge relative to the bar's centre. A
			// total of 200 therefore starts the entries 100 pixels left of x 332.
			fMaxWidth /= -2.0f;

			float fEntered = 0.0f;
			for (int i = 0; i < xInGameMenu.axEntriesBot.Length; ++i)
			{
				// Each entry starts after the widths of all earlier entries, rounded to whole
				// pixels so text is not blurred by sub-pixel placement.
				Vector2 vEntryPos = Utility.Vector2_ToInts(new Vector2(vHelpEntries.X + fMaxWidth + fEntered, vHelpEntries.Y - 7));
				if (xInput_Game.enControlMode == LocalInputHelper.ControlMode.Keyboard)
				{
					float fDiv = FontManager.Reg7.MeasureString(xInGameMenu.axEntriesBot[i].sKeyString).X;
					spriteBatch.Draw(InGameMenu.txWindow_HelpBarBot_KeyLeft, vEntryPos + new Vector2(0, 1), null, Color.White * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
					// The key cap's middle strip is stretched to the key text's width plus 2. The
					// right cap follows at 6 plus that width, and the action text starts at 13
					// plus it.
					spriteBatch.Draw(InGameMenu.txWindow_HelpBarBot_KeyMid, vEntryPos + new Vector2(4, 1), new Rectangle(0, 0, (int)fDiv + 2, 14), Color.White * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
					spriteBatch.Draw(InGameMenu.txWindow_HelpBarBot_KeyRight, vEntryPos + new Vector2(6 + fDiv, 1), null, Color.White * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
					spriteBatch.DrawString(FontManager.Reg7, xInGameMenu.axEntriesBot[i].sKeyString, vEntryPos + new Vector2(5, 0), Color.Black * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);

					fontMage = FontManager.GetFont(FontManager.FontType.Bold8Spacing1); //Translation support.
					if (xInGameMenu.axEntriesBot[i].bIsTranslated == true)
					{ fontMage = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1); }

					spriteBatch.DrawString(fontMage, xInGameMenu.axEntriesBot[i].sAction, vEntryPos + new Vector2(13 + fDiv, 0), Color.White * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
					// The action text is drawn plainly and then again with an outline at the same
					// spot.
					_RenderMaster_RenderTextWithOutline(fontMage, xInGameMenu.axEntriesBot[i].sAction, vEntryPos + new Vector2(13 + fDiv, 0), Vector2.Zero, 1f, Color.White * fAlpha, (Color.Black * fAlpha) * 0.7f);

					fEntered += xInGameMenu.axEntriesBot[i].MeasureWidth(bGamepad, fontMage);
				}
				else if (xInput_Game.enControlMode == LocalInputHelper.ControlMode.Gamepad360)
				{
					// On gamepad, the button texture replaces the key cap, and the action text
					// starts 7 pixels past the texture's width. Other control modes draw nothing
					// and do not advance fEntered.
					Texture2D txButton = Utility.GetTextureFromGamepadButton(xInGameMenu.axEntriesBot[i].xButton.Button);
					float fLenX = txButton.Width;
					spriteBatch.Draw(txButton, vEntryPos + new Vector2(0, 2), null, Color.White * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);

					fontMage = FontManager.GetFont(FontManager.FontType.Bold8Spacing1); //Translation support.
					if (xInGameMenu.axEntriesBot[i].bIsTranslated == true)
					{ fontMage = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1); }

					_RenderMaster_RenderTextWithOutline(fontMage, xInGameMenu.axEntriesBot[i].sAction, vEntryPos + new Vector2(7 + fLenX, 0), Vector2.Zero, 1f, Color.White * fAlpha, (Color.Black * fAlpha) * 0.7f);
					fEntered += xInGameMenu.axEntriesBot[i].MeasureWidth(bGamepad, fontMage);
				}
			}
		}

	}
}
