using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public partial class Game1 : Game
    {
        /// The method "_ShopMenu_Render_Sell" is, like many other rendering methods of this same type, a linear representation of all the rendering that is necessary for a particular menu.  In this case it renders the "Sell" version of the shop menu from the shopMenu class.  This represents the state in which the player is selling items to the shop keeper.
        /// <param name="fScale"> All of the rendering here is scale-shifted by a 3x factor or similar based on the overall size of the window, and any such considerations are applied via this variable.</param>
        /// <param name="fAlpha"> This variable can be used to make the text being rendered more or less transparent, which will allow for some of the more smooth transition effects from one menu to the next.</param>
        public void _ShopMenu_Render_Sell(float fScale, float fAlpha)
        {
            //this segment draws the barebones with its respective title - Draws the Shop menu first.

            Vector2 vMainOffsetPosition = new Vector2(332, 200);

            Color cContentColor = Color.White;

            // Check if Player has selected a purchase category already or not, and color appropriately.

            if (xShopMenu.bInContentWindow == false)
            {
                cContentColor = Color.Gray;
            }
            else
            {
                cContentColor = Color.White;
            }

            spriteBatch.Draw(ShopMenu.txShopMenuBkg, vMainOffsetPosition, null, (cContentColor * fAlpha), 0.0f, new Vector2(176, 125), fScale, 0, 0.0f);

            spriteBatch.Draw(ShopMenu.txShopMenuSellTitle, vMainOffsetPosition, null, (cContentColor * fAlpha), 0.0f, new Vector2(19, 136), fScale, 0, 0.0f);
            //begin drawing the list of categories.  This loop is very simple and nothing is really first/last,so we can enclose everything in it.


            //These physical renderings go here:
            Vector2 vMainPosition = new Vector2(93, 82);

            int iCategoryMidPieces = xShopMenu.lenSellCategories.Count;
            // The panel grows by 10 pixels per category. For example, 6 categories give 60 + 4 +
            // 50 = 114, and the bottom piece and gold box are placed from this height.
            int iCategoryHeight = (10 * iCategoryMidPieces) + 4 + 50;

            // Check if Player has selected a purchase category already or not, and color appropriately.

            if (xShopMenu.bInContentWindow == true)
            {
                cContentColor = Color.Gray;
            }
            else
            {
                cContentColor = Color.White;
            }

            spriteBatch.Draw(ShopMenu.txShopMenuCategoryTop, vMainPosition, null, (cContentColor * fAlpha), 0.0f, new Vector2(51, 0), fScale, 0, 0.0f);

            spriteBatch.Draw(ShopMenu.txShopMenuPreviewMid, vMainPosition, new Rectangle(0, 0, 101, iCategoryHeight), (cContentColor * fAlpha), 0.0f, new Vector2(51, -14), fScale, 0, 0.0f);

            spriteBatch.Draw(ShopMenu.txShopMenuPreviewBot, vMainPosition, null, (cContentColor * fAlpha), 0.0f, new Vector2(51, -14 - iCategoryHeight), fScale, 0, 0.0f);

            // The first category row starts 16 pixels down. Each row then moves the origin by 10,
            // because the origin is subtracted from the draw position.
            float fHeight = -16;

            for (int i = 0; i < xShopMenu.lenSellCategories.Count; i++)
            {
                // These indices get an extra 10-pixel gap before them, splitting the list into
                // visual groups. The gap is tied to a position in the list, not to which category
                // sits there.
                switch (i)
                {
                    case (1):
                    case (4):
                    case (6):
                    case (7):
                    case (11):
                        fHeight -= 10;
                        break;
                }

                Color cColor = Color.DarkGray;

                if (xShopMenu.enSelectedCategory == xShopMenu.lenSellCategories[i])
                {
                    spriteBatch.Draw(InGameMenu.txCursor_Category, vMainPosition + new Vector2(-60, 0), null, (cContentColor * fAlpha), 0.0f, new Vector2(0, fHeight - 2), fScale, 0, 0.0f);

                    // The selected category is drawn bright only when the category panel has
                    // focus. Otherwise it stays dark grey like the others.
                    if (cContentColor == Color.White)
                    {
                        cColor = Color.White;
                    }
                }

                string strText = xShopMenu.lenSellCategories[i].ToString();
                string strQueryValue = _InGameMenu_GetCategoryMiscTextID(xShopMenu.lenSellCategories[i]);

                // The category text comes from the library text only when a misc text ID exists
                // and no "SmallTitle" category font is registered. Otherwise the enum name is
                // shown.
                if (strQueryValue != "" && FontManager.dsxCategoryFonts.ContainsKey("SmallTitle") == false)
                {
                    strText = CAS.GetLibraryText("Menus", strQueryValue);
                }

                _RenderMaster_RenderTextWithOutline(FontManager.Reg7, strText, vMainPosition + new Vector2(-40, 0), new Vector2(0, fHeight), fScale, cColor * fAlpha, (Color.Black * 0.35f * fAlpha));

                fHeight -= 10;
            }

            // The gold box sits just below the category panel, so it moves with iCategoryHeight.
            spriteBatch.Draw(ShopMenu.txShopMenuGoldBox, vMainPosition, null, (Color.White * fAlpha), 0.0f, new Vector2(51, -23 - iCategoryHeight - 7), fScale, 0, 0.0f);

            _RenderMaster_RenderTextWithOutline(InGameMenu.fontItemSorting, xLocalPlayer.xInventory.GetMoney().ToString(), vMainPosition + new Vector2(-24, 0), new Vector2(0, -23 - iCategoryHeight - 23), fScale, (Color.White * fAlpha), (Color.Black * fAlpha * 0.7f));

            // Above we continue to draw the font keys and category buttons, below the "content" menu and TextArray

            // Check if Player has selected a purchase category already or not, and color appropriately.

            if (xShopMenu.bInContentWindow == false || xShopMenu.iHowMany > 0)
            {
                cContentColor = Color.Gray;
            }
            else
            {
                cContentColor = Color.White;
            }

            spriteBatch.Draw(ShopMenu.txShopMenuScrollBkg, new Vector2(492, 81), null, (cContentColor * fAlpha), 0.0f, Vector2.Zero, fScale, 0, 0.0f);

            //declare vars which we'll use to figure out how much to scroll the scroll bar.
            int iTempOffset = (xShopMenu.lxCurrentDisplay.Count - 1) / 5 - 2;

            if (iTempOffset <= 0)
            {
                spriteBatch.Draw(InGameMenu.txMainContentScroll_Top, new Vector2(492, 89), null, (cContentColor * fAlpha), 0.0f, Vector2.Zero, fScale, 0, 0.0f);

                spriteBatch.Draw(InGameMenu.txMainContentScroll_Mid, new Vector2(492, 91), new Rectangle(0, 0, 9, 161), (cContentColor * fAlpha), 0.0f, Vector2.Zero, fScale, 0, 0.0f);

                spriteBatch.Draw(InGameMenu.txMainContentScroll_Bottom, new Vector2(492, 252), null, (cContentColor * fAlpha), 0.0f, Vector2.Zero, fScale, 0, 0.0f);
            }
            else // if (iTempOffset > 0) - meaning that we do have to draw a scroll bar, and need to figure out its offset.
            {
                // The 163-pixel track is split into one step per row, visible or hidden. The bar
                // spans three steps and moves one step per scrolled row. For example, 2 hidden
                // rows give 163 / 5 = 32.6, a bar height of 97 and an offset of 32 per row.
                float fIncrement = 163f / (iTempOffset + 3);

                int iBarHeight = (int)(fIncrement * 3);
                int iBarOffset = (int)(fIncrement * xShopMenu.iScrollOffset);

                spriteBatch.Draw(InGameMenu.txMainContentScroll_Top, new Vector2(492, 89 + iBarOffset), null, (cContentColor * fAlpha), 0.0f, Vector2.Zero, fScale, 0, 0.0f);

                spriteBatch.Draw(InGameMenu.txMainContentScroll_Mid, new Vector2(492, 91 + iBarOffset), new Rectangle(0, 0, 9, iBarHeight), (cContentColor * fAlpha), 0.0f, Vector2.Zero, fScale, 0, 0.0f);

                spriteBatch.Draw(InGameMenu.txMainContentScroll_Bottom, new Vector2(492, 91 + iBarHeight + iBarOffset), null, (cContentColor * fAlpha), 0.0f, Vector2.Zero, fScale, 0, 0.0f);
            }


            int iThisIsFirstIndex = 0;
            int iThisIsSecondIndex = 0;
            int iThisIsMyRowFromTopOfCount = 0;

            Vector2 vIconOffset;

            Vector2 vItemCenter = new Vector2(114, 12);

            Color cFirstColor = cContentColor;

            // Only three rows of five slots are visible, starting at the scrolled row. For
            // example, iScrollOffset 2 draws indices 10 to 24, or fewer if the list ends sooner.
            for (int i = xShopMenu.iScrollOffset * 5; i < xShopMenu.lxCurrentDisplay.Count && i < 15 + 5 * xShopMenu.iScrollOffset; i++)
            {
                iThisIsFirstIndex = i;
                iThisIsSecondIndex = iThisIsFirstIndex % 5;
                iThisIsMyRowFromTopOfCount = iThisIsFirstIndex / 5 - xShopMenu.iScrollOffset;

                // Only the slot under iShopPosition keeps the grid's base color, so when the grid
                // itself is greyed, every slot is grey.
                if (xShopMenu.iShopPosition == iThisIsFirstIndex)
                {
                    cContentColor = cFirstColor;
                }
                else
                {
                    cContentColor = Color.Gray;
                }

                // Each slot is 63 wide and 60 tall. For example, index 7 at scroll 0 is column 2,
                // row 1: (316 + 126, 125 + 60) - (114, 12) = (328, 173).
                vIconOffset = new Vector2(316 + 63 * iThisIsSecondIndex, 125 + 60 * iThisIsMyRowFromTopOfCount) - vItemCenter;

                // Item Background
                spriteBatch.Draw(InGameMenu.txItemBackground, vIconOffset, null, (cContentColor * fAlpha), 0.0f, Utility.PointToVector2(InGameMenu.txItemBackground.Bounds.Center), fScale, 0, 0.0f);

                if (xShopMenu.iShopPosition == iThisIsFirstIndex)
                {
                    // Item Highlight when Shop Position is on it..
                    spriteBatch.Draw(InGameMenu.txItemFrame_Selected, vIconOffset + new Vector2(0, -4), null, (cContentColor * fAlpha), 0.0f, Utility.PointToVector2(InGameMenu.txItemFrame_Selected.Bounds.Center), fScale, 0, 0.0f);
                }
                else
                {
                    // Default Item Background
                    spriteBatch.Draw(InGameMenu.txItemFrame_NotSelected, vIconOffset + new Vector2(0, -4), null, (cContentColor * fAlpha), 0.0f, Utility.PointToVector2(InGameMenu.txItemFrame_NotSelected.Bounds.Center), fScale, 0, 0.0f);
                }

                // Item Icon
                spriteBatch.Draw(xShopMenu.lxCurrentDisplay[i].xItemDescription.txDisplayImage, vIconOffset + new Vector2(0, -4), null, (cContentColor * fAlpha), 0.0f, Utility.PointToVector2(xShopMenu.lxCurrentDisplay[i].xItemDescription.txDisplayImage.Bounds.Center), fScale, 0, 0.0f);

                if (xLocalPlayer.xEquipment.IsItemEquipped(xShopMenu.lxCurrentDisplay[i].xItemDescription.enType))
                {
                    // Equipped Icon
                    spriteBatch.Draw(InGameMenu.txItem_EquippedE, vIconOffset + new Vector2(8, 3), null, (cContentColor * fAlpha), 0.0f, Vector2.Zero, fScale, 0, 0.0f);
                }

                // iMessyOffset is the vertical position of the next indicator icon; it moves down one row for each icon drawn.
                int iMessyOffset = -22;

                if (xShopMenu.lxCurrentDisplay[i].bHasRecipes == true)
                {
                    spriteBatch.Draw(InGameMenu.txRecipeIndicator, vIconOffset + new Vector2(17, iMessyOffset), null, (cContentColor * fAlpha), 0.0f, Vector2.Zero, fScale, 0, 0.0f);

                    // Increments position of rest of icons by one row
                    iMessyOffset += 12;
                }

                // Furniture Icon
                if (xShopMenu.lxCurrentDisplay[i].xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Furniture))
                {
                    spriteBatch.Draw(InGameMenu.txHousingIndicator, vIconOffset + new Vector2(17, iMessyOffset - 1), null, (cContentColor * fAlpha), 0.0f, Vector2.Zero, fScale, 0, 0.0f);
                }
                else if (xShopMenu.lxCurrentDisplay[i].xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.OneHandedWeapon))
                {
                    spriteBatch.Draw(InGameMenu.tx1HIndicator, vIconOffset + new Vector2(16, iMessyOffset - 1), null, (cContentColor * fAlpha), 0.0f, Vector2.Zero, fScale, 0, 0.0f);
                }
                else if (xShopMenu.lxCurrentDisplay[i].xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.TwoHandedWeapon))
                {
                    spriteBatch.Draw(InGameMenu.tx2HIndicator, vIconOffset + new Vector2(16, iMessyOffset - 1), null, (cContentColor * fAlpha), 0.0f, Vector2.Zero, fScale, 0, 0.0f);
                }
                //Render the sell price
                int iCost = (int)(xShopMenu.lxCurrentDisplay[i].xItemDescription.iValue * xShopMenu.fSellPenalty * ((CAS.GameMode == StateMaster.GameModes.RogueLike && xShopMenu.lxCurrentDisplay[i].xItemDescription.IsEquippable()) ? ShopMenu.RogueLikeEquipmentSellPenalty : 1));
                // Any price that truncates to zero or below is shown as 1.
                if (iCost <= 0){ iCost = 1; }

                string strQuantity = iCost.ToString();

                _RenderMaster_RenderTextWithOutline(FontManager.Reg7, strQuantity, vIconOffset + new Vector2(5, 19), Utility.Vector2_ToInts(FontManager.Reg7.MeasureString(strQuantity) / 2), 1.0f, cContentColor * fAlpha, Color.Black * 0.35f * fAlpha, false);
                spriteBatch.Draw(ShopMenu.txShopMenuPeng, vIconOffset + new Vector2(-5 - FontManager.Reg7.MeasureString(strQuantity).X / 2, 15), null, cContentColor * fAlpha, 0.0f, Vector2.Zero, fScale, 0, 0.0f);
            }

            // The slot loop overwrote cContentColor, so the base color is restored before the
            // details are drawn.
            cContentColor = cFirstColor;

            // This item must appear above the InventoryMenu item descriptions

            if (xShopMenu.iHowMany >= 0)
            {
                cContentColor = Color.White;
                spriteBatch.Draw(InGameMenu.txWindow_ItemInformation, new Vector2(156, 266), null, (Color.White * fAlpha), 0.0f, Vector2.Zero, fScale, 0, 0.0f);
            }

            if (xShopMenu.xSelectedItem != null)
            {
                _ShopMenu_RenderItemDetails(fScale, fAlpha, cContentColor, xShopMenu.xSelectedItem.xItemDescription);

                // Render the Preview
                if (xShopMenu.xPreviewPair != null)
                {
                    // have to add these two to the back end of the render function for vMainPosition to get pushed forwards to render the thang
                    vMainPosition.X += 479;

                    _ShopMenu_Render_Preview(fScale, fAlpha, vMainPosition);
                }
            }

            //Render the confirm popup

            if (xShopMenu.iHowMany > 0)
            {
                cContentColor = Color.White;
                Vector2 vDrawPosition = new Vector2(329, 173);

                spriteBatch.Draw(ShopMenu.txShopMenuHowManyPopup, vDrawPosition, null, (Color.White * fAlpha), 0.0f, new Vector2(94, 28), fScale, 0, 0.0f);

                spriteBatch.Draw(InGameMenu.txItemFrame_NotSelected, vDrawPosition + new Vector2(-60, -5), null, (cContentColor * fAlpha), 0.0f, Utility.PointToVector2(InGameMenu.txItemFrame_NotSelected.Bounds.Center), fScale, 0, 0.0f);

                spriteBatch.Draw(xShopMenu.xSelectedItem.xItemDescription.txDisplayImage, vDrawPosition + new Vector2(-60, -5), null, (cContentColor * fAlpha), 0.0f, Utility.PointToVector2(xShopMenu.xSelectedItem.xItemDescription.txDisplayImage.Bounds.Center), fScale, 0, 0.0f);

                // The arrows at either side of the count show that the quantity can be changed.
                spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowLeft, vDrawPosition + new Vector2(-1, -4), null, cContentColor * fAlpha, 0.0f, Vector2.Zero, fScale, 0, 0.0f);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowRight, vDrawPosition + new Vector2(52, -4), null, cContentColor * fAlpha, 0.0f, Vector2.Zero, fScale, 0, 0.0f);

                _RenderMaster_RenderTextWithOutline(FontManager.Reg7, xShopMenu.iHowMany.ToString(), vDrawPosition + new Vector2(30, 1), Utility.Vector2_ToInts(FontManager.Reg7.MeasureString(xShopMenu.iHowMany.ToString()) / 2), fScale, Color.White * fAlpha, Color.Black * 0.7f * fAlpha, false);

                // The unit price in the popup uses the same formula as the grid.
                int iCost = (int)(xShopMenu.xSelectedItem.xItemDescription.iValue * xShopMenu.fSellPenalty * ((CAS.GameMode == StateMaster.GameModes.RogueLike && xShopMenu.xSelectedItem.xItemDescription.IsEquippable()) ? ShopMenu.RogueLikeEquipmentSellPenalty : 1));
                if (iCost <= 0){ iCost = 1; }
                string strQuantity = iCost.ToString();
                _RenderMaster_RenderTextWithOutline(FontManager.Reg7, strQuantity, vDrawPosition + new Vector2(-55, 17), Utility.Vector2_ToInts(FontManager.Reg7.MeasureString(strQuantity) / 2), 1.0f, cContentColor * fAlpha, Color.Black * 0.35f * fAlpha, false);
                spriteBatch.Draw(ShopMenu.txShopMenuPeng, vDrawPosition + new Vector2(-65 - FontManager.Reg7.MeasureString(strQuantity).X / 2, 13), null, cContentColor * fAlpha, 0.0f, Vector2.Zero, fScale, 0, 0.0f);

                // The total is the unit price times iHowMany. For example, 12 * 3 shows 36.
                strQuantity = (iCost * xShopMenu.iHowMany).ToString();
                _RenderMaster_RenderTextWithOutline(FontManager.Reg7, strQuantity, vDrawPosition + new Vector2(33, 17), Utility.Vector2_ToInts(FontManager.Reg7.MeasureString(strQuantity) / 2), 1.0f, cContentColor * fAlpha, Color.Black * 0.35f * fAlpha, false);
                spriteBatch.Draw(ShopMenu.txShopMenuPeng, vDrawPosition + new Vector2(23 - FontManager.Reg7.MeasureString(strQuantity).X / 2, 13), null, cContentColor * fAlpha, 0.0f, Vector2.Zero, fScale, 0, 0.0f);

            }
        }// ****End of _ShopMenu_Render_Sell****
    }
}
