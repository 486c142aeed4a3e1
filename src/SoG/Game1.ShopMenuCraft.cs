/*
 * Draws the crafting tab of the shop menu in one pass: the background and title, the category list
 * with the player's money, a scrollbar, a grid of recipes, the selected item's details and
 * preview, the ingredient confirmation popup and the how-many selector. Each layer is drawn after
 * the one it covers, so later draws sit on top. It only reads state from xShopMenu and the local
 * player's inventory and equipment and changes none of it. It needs a SpriteBatch already begun on
 * entry. Whenever a silhouette is drawn, it ends the batch and begins a new one with its own fixed
 * settings.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Screen = Microsoft.Xna.Framework.Graphics.Viewport;
using Rectangle = Microsoft.Xna.Framework.Rectangle;
using Steamworks;

namespace SoG
{
    public partial class Game1 : Game
    {
        /// <summary>
        /// Renders the crafting view of the shop menu.
        /// </summary>
        /// <param name="fScale">The current render scale.</param>
        /// <param name="fAlpha">The current render alpha.</param>
        public void _ShopMenu_Render_Craft(float fScale, float fAlpha)
        {
            // Anchor for the background and title; each texture's origin argument picks which of
            // its pixels lands on this point, and scaling by fScale happens around that origin.
            Vector2 ptMenuCenter = new Vector2(332.0f, 200.0f);
            Color clrUIAdjust = Color.White;
            // The frame dims to gray while focus is outside the content window or while the craft
            // popup has focus.
            if (!xShopMenu.bInContentWindow || xShopMenu.xCraftingView.enMenuLevel == ShopMenu.CraftingView.MenuLevel.CraftPopup)
            {
                clrUIAdjust = Color.Gray;
            }
            else
            {
                clrUIAdjust = Color.White;
            }
            spriteBatch.Draw(ShopMenu.txShopMenuBkg, ptMenuCenter, null, clrUIAdjust * fAlpha, 0.0f, new Vector2(176.0f, 125.0f), fScale, SpriteEffects.None, 0.0f);
            spriteBatch.Draw(ShopMenu.txShopMenuCraftTitle, ptMenuCenter, null, clrUIAdjust * fAlpha, 0.0f, new Vector2(19, 136.0f), fScale, SpriteEffects.None, 0.0f);

            // Anchor for the left category pane; the pane's top, middle, bottom, gold box and
            // money text are all offset from it.
            Vector2 ptMainPoint = new Vector2(93.0f, 82.0f);
            int iNumCategories = xShopMenu.xCraftingView.lenCraftCategories.Count;
            // Each category row is 10 px tall, plus 4 px of padding, so 3 categories give a 34 px
            // middle strip. The middle texture is cropped to this height through its source
            // rectangle, and the bottom piece is pushed down by the same amount so the pane
            // stretches with the list.
            int iPaneHeight = (10 * iNumCategories) + 4;
            // This is the reverse of the frame rule: the category pane is white while it has focus
            // and gray while the content window has focus.
            if (xShopMenu.bInContentWindow)
            {
                clrUIAdjust = Color.Gray;
            }
            else
            {
                clrUIAdjust = Color.White;
            }

            //Top
            spriteBatch.Draw(ShopMenu.txShopMenuCategoryTop, ptMainPoint, null, clrUIAdjust * fAlpha, 0.0f, new Vector2(51.0f, 0.0f), fScale, SpriteEffects.None, 0.0f);

            //Middle
            spriteBatch.Draw(ShopMenu.txShopMenuPreviewMid, ptMainPoint, new Rectangle(0, 0, 101, iPaneHeight), clrUIAdjust * fAlpha, 0.0f, new Vector2(51.0f, -14.0f), fScale, SpriteEffects.None, 0.0f);

            //Bottom
            spriteBatch.Draw(ShopMenu.txShopMenuPreviewBot, ptMainPoint, null, clrUIAdjust * fAlpha, 0.0f, new Vector2(51.0f, -14.0f - iPaneHeight), fScale, SpriteEffects.None, 0.0f);


            // A negative origin Y moves the text down. Starting at -16 and subtracting 10 per row
            // puts row c at 16 + 10c px below ptMainPoint, so row 2 is 36 px down.
            float fShopCategoryCounter = -16.0f;
            //Categories
            for (int c = 0; c < xShopMenu.xCraftingView.lenCraftCategories.Count; c++)
            {
                Color clrThisColor = Color.DarkGray;
                // The cursor for the selected category sits 60 px left of the anchor and 2 px
                // below its text row.
                if (xShopMenu.enSelectedCategory == xShopMenu.xCraftingView.lenCraftCategories[c])
                {
                    spriteBatch.Draw(InGameMenu.txCursor_Category, ptMainPoint + new Vector2(-60.0f, 0.0f), null, clrUIAdjust * fAlpha, 0.0f, new Vector2(0, fShopCategoryCounter - 2.0f), fScale, SpriteEffects.None, 0.0f);

                    // Selected text turns white only while the pane has focus; otherwise it stays
                    // dark gray like the other rows.
                    if (clrUIAdjust == Color.White)
                    {
                        clrThisColor = Color.White;
                    }
                }

                // The label is the category enum's name as given by ToString.
                String sShopType = xShopMenu.xCraftingView.lenCraftCategories[c].ToString();
                _RenderMaster_RenderTextWithOutline(FontManager.Reg7, sShopType, ptMainPoint + new Vector2(-40.0f, 0.0f), new Vector2(0.0f, fShopCategoryCounter), fScale, clrThisColor * fAlpha, Color.Black * 0.35f * fAlpha, false);

                fShopCategoryCounter -= 10.0f;
            }

            //Gold Box
            spriteBatch.Draw(ShopMenu.txShopMenuGoldBox, ptMainPoint, null, Color.White * fAlpha, 0.0f, new Vector2(51.0f, -23.0f - iPaneHeight - 7.0f), fScale, SpriteEffects.None, 0.0f);

            // The money total is drawn white whatever the focus, like the gold box, and sits 23 px
            // further down than the box's offset.
            this._RenderMaster_RenderTextWithOutline(InGameMenu.fontItemSorting, xLocalPlayer.xInventory.GetMoney().ToString(), ptMainPoint + new Vector2(-24.0f, 0.0f), new Vector2(0.0f, -23.0f - iPaneHeight - 23.0f), fScale, Color.White * fAlpha, Color.Black * fAlpha * 0.7f, false);


            // The grid and scrollbar dim when focus is outside the content window, while the
            // how-many selector is open, or while the craft popup has focus.
            if (!xShopMenu.bInContentWindow || xShopMenu.iHowMany > 0 || xShopMenu.xCraftingView.enMenuLevel == ShopMenu.CraftingView.MenuLevel.CraftPopup)
            {
                clrUIAdjust = Color.Gray;
            }
            else
            {
                clrUIAdjust = Color.White;
            }

            //New Scrollbar Back
            spriteBatch.Draw(ShopMenu.txShopMenuScrollBkg, new Vector2(492.0f, 81.0f), null, clrUIAdjust * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0.0f);


            // Calculate how big and where our scroll bar should be based on our scroll state
            int numItemsInScrollRegion = xShopMenu.xCraftingView.lxSortedCraftingView.Count - 1;
            // Rows beyond the three visible ones. With 20 recipes, 19 / 5 = 3 and 3 - 2 = 1 extra
            // row. With 15 recipes, 14 / 5 = 2 gives 0, so no scrolling. With an empty list, -1 /
            // 5 truncates to 0, giving -2, which also takes the no-scroll path.
            int totalNumRows = (numItemsInScrollRegion / 5) - 2;

            if (totalNumRows <= 0)
            { // our content fits on the screen already, so don't draw the scroll bar (draw the no-scroll variant)
                // The full-length bar is a 2 px top cap at 89, a 161 px middle from 91, and a
                // bottom cap at 252 = 91 + 161.
                spriteBatch.Draw(InGameMenu.txMainContentScroll_Top, new Vector2(492, 89), null, clrUIAdjust * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0.0f);
                spriteBatch.Draw(InGameMenu.txMainContentScroll_Mid, new Vector2(492, 91), new Rectangle(0, 0, 9, 161), clrUIAdjust * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0.0f);
                spriteBatch.Draw(InGameMenu.txMainContentScroll_Bottom, new Vector2(492, 252), null, clrUIAdjust * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0.0f);
            }
            else
            { // our content extends beyond the stop of the screen, so show the correct size scroll bar
                // The 163 px track is split into one unit per row, counting the three visible
                // ones. The slider is 3 units tall and moves one unit per scrolled row. With 1
                // extra row, a unit is 163 / 4 = 40.75, so the slider is 122 px and sits 40 px
                // down at scroll offset 1.
                float scrollItemSize = 163.0f / (totalNumRows + 3);
                int scrollBarSliderSize = (int)(scrollItemSize * 3);
                int scrollOffset = (int)(scrollItemSize * xShopMenu.iScrollOffset);
                spriteBatch.Draw(InGameMenu.txMainContentScroll_Top, new Vector2(492, 89 + scrollOffset), null, clrUIAdjust * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0.0f);
                spriteBatch.Draw(InGameMenu.txMainContentScroll_Mid, new Vector2(492, 91 + scrollOffset), new Rectangle(0, 0, 9, scrollBarSliderSize), clrUIAdjust * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0.0f);
                // The bottom cap goes right after the cropped middle segment, so it follows both
                // the slider's size and its offset.
                spriteBatch.Draw(InGameMenu.txMainContentScroll_Bottom, new Vector2(492, 91 + scrollBarSliderSize + scrollOffset), null, clrUIAdjust * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0.0f);
            }

            // The cell counters are declared outside the loop and fully reassigned on each pass.
            int ix = 0;
            int jx = 0;
            int jy = 0;
            // Cells start at the base position and step 63 px right and 60 px down.
            // texItemRenderCenter is subtracted from every cell position.
            Vector2 vec2ScrollItemBasePos = new Vector2(316.0f, 125.0f);
            Vector2 vec2ScrollItemOffsetPos = new Vector2(63.0f, 60.0f);
            Vector2 texItemRenderCenter = new Vector2(114.0f, 12.0f);
            Vector2 itemPosition;
            // Holds the grid's focus color, because the loop below overwrites clrUIAdjust for each
            // cell.
            Color defaultColor = clrUIAdjust;
            // Only the visible window is walked: from the first item of the scrolled-to row, for
            // at most 15 entries (3 rows of 5), stopping early at the end of the list.
            for (int index = this.xShopMenu.iScrollOffset * 5; index < this.xShopMenu.xCraftingView.lxSortedCraftingView.Count && index < 15 + 5 * this.xShopMenu.iScrollOffset; ++index)
            {
                ix = index;
                // Column within the row and row within the visible window. At scroll offset 1,
                // index 12 gives column 2 and visible row 1.
                jx = ix % 5;
                jy = ix / 5 - this.xShopMenu.iScrollOffset;
                // Only the cell under the craft cursor keeps the grid color, which is itself gray
                // when the grid lacks focus. Every other cell is gray.
                if (xShopMenu.xCraftingView.iCraftPosition == index)
                {
                    clrUIAdjust = defaultColor;
                }
                else
                {
                    clrUIAdjust = Color.Gray;
                }

                // For column 2, row 1: (316 + 126 - 114, 125 + 60 - 12) = (328, 173) before the
                // Utility.Vector2_ToInts call.
                itemPosition = Utility.Vector2_ToInts(new Vector2(vec2ScrollItemBasePos.X + vec2ScrollItemOffsetPos.X * jx, vec2ScrollItemBasePos.Y + vec2ScrollItemOffsetPos.Y * jy) - texItemRenderCenter);
                // The frame, icon, equipped marker and progress bar are all placed 8 px above the
                // background's center.
                Vector2 vec2ItemFrameRenderCenter = new Vector2(0.0f, -8.0f);

                // Render the item frame around the item
                spriteBatch.Draw(InGameMenu.txItemBackground, itemPosition, null, clrUIAdjust * fAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txItemBackground.Bounds.Center), fScale, SpriteEffects.None, 0.0f);
                // The cell under the craft cursor gets the selected frame; all others get the
                // plain frame.
                if (xShopMenu.xCraftingView.iCraftPosition == index)
                {
                    spriteBatch.Draw(InGameMenu.txItemFrame_Selected, itemPosition + vec2ItemFrameRenderCenter, null, clrUIAdjust * fAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txItemFrame_Selected.Bounds.Center), fScale, SpriteEffects.None, 0.0f);
                }
                else
                {
                    spriteBatch.Draw(InGameMenu.txItemFrame_NotSelected, itemPosition + vec2ItemFrameRenderCenter, null, clrUIAdjust * fAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txItemFrame_NotSelected.Bounds.Center), fScale, SpriteEffects.None, 0.0f);
                }

                // Render the item image, in black if this is something we can't see yet
                if (xShopMenu.xCraftingView.lxSortedCraftingView[index].fFinishPercentage < 1.0f && !xLocalPlayer.xInventory.denxInventory.ContainsKey(xShopMenu.xCraftingView.lxSortedCraftingView[index].xRecipe.xItemDescription.enType))
                {
                    // The silhouette is used when the recipe is under 100% and the inventory
                    // dictionary has no entry for the item's type. The effect can only be set in
                    // Begin, so the batch is flushed, restarted with the effect for this one draw,
                    // then flushed and restarted without it. The caller's batch settings are not
                    // restored; the fixed settings below are used instead.
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, Program.GetTheGame().dsxEffects["RenderAsBlack"].xEffect);
                    spriteBatch.Draw(xShopMenu.xCraftingView.lxSortedCraftingView[index].xRecipe.xItemDescription.txDisplayImage, itemPosition + vec2ItemFrameRenderCenter, null, clrUIAdjust * fAlpha, 0.0f, Utility.PointToVector2(xShopMenu.xCraftingView.lxSortedCraftingView[index].xRecipe.xItemDescription.txDisplayImage.Bounds.Center), fScale, SpriteEffects.None, 0.0f);
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone);
                }
                else
                {
                    // Known or finished items are drawn normally within the current batch.
                    spriteBatch.Draw(xShopMenu.xCraftingView.lxSortedCraftingView[index].xRecipe.xItemDescription.txDisplayImage, itemPosition + vec2ItemFrameRenderCenter, null, clrUIAdjust * fAlpha, 0.0f, Utility.PointToVector2(xShopMenu.xCraftingView.lxSortedCraftingView[index].xRecipe.xItemDescription.txDisplayImage.Bounds.Center), fScale, SpriteEffects.None, 0.0f);
                }

                // An item that is currently equipped gets the E marker at (8, 3) from its icon
                // center.
                if (xLocalPlayer.xEquipment.IsItemEquipped(xShopMenu.xCraftingView.lxSortedCraftingView[index].xRecipe.xItemDescription.enType))
                {
                    spriteBatch.Draw(InGameMenu.txItem_EquippedE, itemPosition + new Vector2(8, 3) + vec2ItemFrameRenderCenter, null, clrUIAdjust * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0.0f);
                }

                // The bar's width in pixels is the completion fraction times 31, truncated. 0.40
                // gives 12 px (red), 0.50 gives 15 px (yellow) and 1.0 gives 31 px (green). The
                // red threshold of 14 px falls between 0.45, which gives 13, and 0.46, which gives
                // 14.
                int iBarSize = (int)(xShopMenu.xCraftingView.lxSortedCraftingView[index].fFinishPercentage * 31);
                Texture2D txBar = InGameMenu.txCrafting_ConfirmBox_ProgressBar1px_Green;
                if (iBarSize < 14)
                {
                    txBar = InGameMenu.txCrafting_ConfirmBox_ProgressBar1px_Red;
                }
                else if (xShopMenu.xCraftingView.lxSortedCraftingView[index].fFinishPercentage != 1.0f)
                {
                    txBar = InGameMenu.txCrafting_ConfirmBox_ProgressBar1px_Yellow;
                }
                // The source rectangle's width sets how much bar is visible. The bar starts 15 px
                // left of the cell's center line and grows rightward under the frame drawn next.
                spriteBatch.Draw(txBar, itemPosition + vec2ItemFrameRenderCenter + new Vector2(-15.0f, 24.0f), new Rectangle(0, 0, iBarSize, 7), clrUIAdjust * fAlpha, 0.0f, new Vector2(0.0f, 3.0f + 1.0f), fScale, SpriteEffects.None, 0.0f);
                spriteBatch.Draw(InGameMenu.txCrafting_ConfirmBox_ProgressBarFrame, itemPosition + vec2ItemFrameRenderCenter + new Vector2(0.0f, 24.0f), null, clrUIAdjust * fAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txCrafting_ConfirmBox_ProgressBarFrame.Bounds.Center), fScale, SpriteEffects.None, 0.0f);
            }

            // Restores the grid color so the item details below use the grid's focus color rather
            // than the last cell's.
            clrUIAdjust = defaultColor;

            // With the popup focused, the item information window is drawn and the detail text
            // switches to white.
            if (xShopMenu.xCraftingView.enMenuLevel == ShopMenu.CraftingView.MenuLevel.CraftPopup)
            {
                clrUIAdjust = Color.White;
                spriteBatch.Draw(InGameMenu.txWindow_ItemInformation, new Vector2(156.0f, 266.0f), null, Color.White * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0.0f);
            }

            // Render the text for the item info box
            if (xShopMenu.xSelectedItem != null)
            {
                // Render selected item information
                _ShopMenu_RenderItemDetails(fScale, fAlpha, clrUIAdjust, xShopMenu.xSelectedItem.xItemDescription);

                // The preview is placed 479 px right of the category anchor, at X = 93 + 479 =
                // 572.
                if (xShopMenu.xPreviewPair != null)
                {
                    ptMainPoint.X += 479.0f;
                    _ShopMenu_Render_Preview(fScale, fAlpha, ptMainPoint);
                }
            }

            // The popup draws while its alpha is above zero, even after focus has left it, so it
            // can fade. The index check keeps the lookup below within the sorted list.
            if (xShopMenu.xCraftingView.fPopupAlpha > 0.0f && xShopMenu.xCraftingView.iCraftPosition < xShopMenu.xCraftingView.lxSortedCraftingView.Count)
            {
                Color clrUnselectedColor1 = Color.Gray;
                Color clrSelectedColor = Color.White;

                // While the popup is only fading, its highlighted parts are drawn in the same gray
                // as the rest.
                if (xShopMenu.xCraftingView.enMenuLevel != ShopMenu.CraftingView.MenuLevel.CraftPopup)
                {
                    clrSelectedColor = clrUnselectedColor1;
                }

                Crafting.CraftSystem.DisplayRecipe xDisplayRecipe = xShopMenu.xCraftingView.lxSortedCraftingView[xShopMenu.xCraftingView.iCraftPosition];

                int iNumIngredients = xDisplayRecipe.xRecipe.dxiIngredientList.Count;
                // The box moves up 16 px per ingredient. Two ingredients give 135 - 32 - 5 = 98.
                // Four give 66, and the extra shift below takes that to 36.
                int iNumBoxYOffset = 135 - 16 * iNumIngredients - 5;

                // Move the popup box further up when it holds four ingredients
                if (iNumIngredients == 4) iNumBoxYOffset -= 30;

                // Each missing ingredient removes 32 px, matching the 32 px row step below. Four
                // ingredients give 210 px; two give 146.
                int iBackgroundHeight = 210 - 32 * (4 - iNumIngredients);
                // The bottom piece is placed so it ends at the box's full height. The middle fills
                // the gap between the top and bottom pieces. The top is drawn last so it overlaps
                // the others.
                int iOverallHeight = InGameMenu.txCrafting_ConfirmBox_Top.Height + InGameMenu.txCrafting_ConfirmBox_Bot.Height;
                spriteBatch.Draw(InGameMenu.txCrafting_ConfirmBox_Bot, new Vector2(271, iNumBoxYOffset + iBackgroundHeight - InGameMenu.txCrafting_ConfirmBox_Bot.Height), null, clrSelectedColor * fAlpha * xShopMenu.xCraftingView.fPopupAlpha, 0.0f, Vector2.Zero, fUniversalScale, SpriteEffects.None, 0.0f);
                spriteBatch.Draw(InGameMenu.txCrafting_ConfirmBox_Mid, new Vector2(271, iNumBoxYOffset + InGameMenu.txCrafting_ConfirmBox_Top.Height), new Rectangle(0, 0, InGameMenu.txCrafting_ConfirmBox_Mid.Width, iBackgroundHeight - iOverallHeight), clrSelectedColor * fAlpha * xShopMenu.xCraftingView.fPopupAlpha, 0.0f, Vector2.Zero, fUniversalScale, SpriteEffects.None, 0.0f);
                spriteBatch.Draw(InGameMenu.txCrafting_ConfirmBox_Top, new Vector2(271, iNumBoxYOffset), null, clrSelectedColor * fAlpha * xShopMenu.xCraftingView.fPopupAlpha, 0.0f, Vector2.Zero, fUniversalScale, SpriteEffects.None, 0.0f);

                // The first ingredient row sits 51 px below the box top, at X = 300.
                Vector2 vec2ItemPosition = new Vector2(300.0f, iNumBoxYOffset + 51);
                // Row count comes from lxIngredientsAsList, while the box height above used
                // dxiIngredientList.Count.
                for (int index = 0; index < xDisplayRecipe.lxIngredientsAsList.Count; index++)
                {
                    // Popup cursor positions 0 and 1 are the Yes and No buttons, so ingredient i
                    // is selected at position i + 2.
                    if (xShopMenu.xCraftingView.iCraftPopupPosition == index + 2)
                    {
                        spriteBatch.Draw(InGameMenu.txItemFrame_Selected, vec2ItemPosition, null, clrSelectedColor * fAlpha * xShopMenu.xCraftingView.fPopupAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txItemFrame_Selected.Bounds.Center), fScale, SpriteEffects.None, 0.0f);
                    }
                    else
                    {
                        spriteBatch.Draw(InGameMenu.txItemFrame_NotSelected, vec2ItemPosition, null, clrSelectedColor * fAlpha * xShopMenu.xCraftingView.fPopupAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txItemFrame_NotSelected.Bounds.Center), fScale, SpriteEffects.None, 0.0f);
                    }

                    if (xLocalPlayer.xEquipment.IsItemEquipped(xDisplayRecipe.lxIngredientsAsList[index].enType))
                    {
                        spriteBatch.Draw(InGameMenu.txItem_EquippedE, vec2ItemPosition + new Vector2(8, 3), null, clrUIAdjust * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0.0f);
                    }

                    // The full name shown here is replaced below when the ingredient's type has no
                    // entry in the inventory dictionary.
                    String sName = xDisplayRecipe.lxIngredientsAsList[index].sFullName;

                    // If this isn't something we've seen yet, modify the UI a little to obscure some things
                    bool bIsKnown = xLocalPlayer.xInventory.denxInventory.ContainsKey(xDisplayRecipe.lxIngredientsAsList[index].enType);

                    // Unknown ingredients get a masked name and a silhouette, using the same end
                    // and restart pattern as the grid.
                    if (!bIsKnown)
                    {
                        sName = "??????";
                        spriteBatch.End();
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, Program.GetTheGame().dsxEffects["RenderAsBlack"].xEffect);
                        spriteBatch.Draw(xDisplayRecipe.lxIngredientsAsList[index].txDisplayImage, vec2ItemPosition, null, clrSelectedColor * fAlpha * xShopMenu.xCraftingView.fPopupAlpha, 0.0f, Utility.PointToVector2(xDisplayRecipe.lxIngredientsAsList[index].txDisplayImage.Bounds.Center), fScale, SpriteEffects.None, 0.0f);
                        spriteBatch.End();
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone);
                    }
                    else
                    {
                        spriteBatch.Draw(xDisplayRecipe.lxIngredientsAsList[index].txDisplayImage, vec2ItemPosition, null, clrSelectedColor * fAlpha * xShopMenu.xCraftingView.fPopupAlpha, 0.0f, Utility.PointToVector2(xDisplayRecipe.lxIngredientsAsList[index].txDisplayImage.Bounds.Center), fScale, SpriteEffects.None, 0.0f);
                    }

                    // The name sits 21 px right of the icon's center and 11 px above it, with the
                    // counts on the line beneath.
                    _RenderMaster_RenderTextWithOutline(InGameMenu.fontItemDescription, sName, vec2ItemPosition + new Vector2(21, -11), Vector2.Zero, 1.0f, clrSelectedColor * fAlpha * xShopMenu.xCraftingView.fPopupAlpha, Color.Black * xShopMenu.xCraftingView.fPopupAlpha * 0.3f, false);

                    Color clrXColor = Color.LightGreen;
                    // The required count is looked up by the ingredient itself and turns red when
                    // it exceeds the amount held. Needing 3 and holding 2 shows a red "3".
                    if (xDisplayRecipe.xRecipe.dxiIngredientList[xDisplayRecipe.lxIngredientsAsList[index]] > xLocalPlayer.xInventory.GetAmount(xDisplayRecipe.lxIngredientsAsList[index].enType))
                    {
                        clrXColor = Color.PaleVioletRed;
                    }
                    _RenderMaster_RenderTextWithOutline(InGameMenu.fontItemDescription, "" + xDisplayRecipe.xRecipe.dxiIngredientList[xDisplayRecipe.lxIngredientsAsList[index]], vec2ItemPosition + new Vector2(21, -1), Vector2.Zero, 1.0f, clrXColor * fAlpha * xShopMenu.xCraftingView.fPopupAlpha, Color.Black * xShopMenu.xCraftingView.fPopupAlpha * 0.3f, false);

                    // The held amount is appended in parentheses right after the measured width of
                    // the required count, giving "3 (2)".
                    _RenderMaster_RenderTextWithOutline(InGameMenu.fontItemDescription, " (" + xLocalPlayer.xInventory.GetAmount(xDisplayRecipe.lxIngredientsAsList[index].enType) + ")", Utility.Vector2_ToInts(vec2ItemPosition + new Vector2(21 + InGameMenu.fontItemDescription.MeasureString("" + xDisplayRecipe.xRecipe.dxiIngredientList[xDisplayRecipe.lxIngredientsAsList[index]]).X, -1)), Vector2.Zero, 1.0f, clrSelectedColor * fAlpha * xShopMenu.xCraftingView.fPopupAlpha, Color.Black * xShopMenu.xCraftingView.fPopupAlpha * 0.3f, false);

                    // Rows are 32 px apart, matching the 32 px per ingredient in the background
                    // height.
                    vec2ItemPosition.Y += 32;
                } // finished rendering inventory items

                // Completion decides whether the unselected Yes button is bright or gray.
                float fProgressPercent = xDisplayRecipe.fFinishPercentage;

                // Move down for buttons
                vec2ItemPosition += new Vector2(7, 13);
                // When selected, Yes is drawn bright with white text whatever the recipe's
                // progress.
                if (xShopMenu.xCraftingView.iCraftPopupPosition == 0)
                {  // Render the confirm button selected
                    spriteBatch.Draw(InGameMenu.txCrafting_ConfirmButton_Selected, vec2ItemPosition, null, clrSelectedColor * fAlpha * xShopMenu.xCraftingView.fPopupAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txCrafting_ConfirmButton_Selected.Bounds.Center), fScale, SpriteEffects.None, 0.0f);
                    _RenderMaster_RenderTextWithOutline(InGameMenu.fontBoldLabel, "Yes", vec2ItemPosition, Utility.Vector2_ToInts(InGameMenu.fontBoldLabel.MeasureString("Yes") / 2), 1.0f, Color.White * fAlpha * xShopMenu.xCraftingView.fPopupAlpha, Color.Black * xShopMenu.xCraftingView.fPopupAlpha * 0.3f, false);
                }
                else
                {  // Render the confirm button not selected
                    // Only an exact 1.0 counts as complete here, the same test the grid uses for
                    // its green bar.
                    if (fProgressPercent == 1.0f)
                    {
                        spriteBatch.Draw(InGameMenu.txCrafting_ConfirmButton_NotSelected, vec2ItemPosition, null, clrSelectedColor * fAlpha * xShopMenu.xCraftingView.fPopupAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txCrafting_ConfirmButton_NotSelected.Bounds.Center), fScale, SpriteEffects.None, 0.0f);
                    }
                    else
                    {
                        spriteBatch.Draw(InGameMenu.txCrafting_ConfirmButton_NotSelected, vec2ItemPosition, null, clrUnselectedColor1 * fAlpha * xShopMenu.xCraftingView.fPopupAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txCrafting_ConfirmButton_NotSelected.Bounds.Center), fScale, SpriteEffects.None, 0.0f);
                    }
                    // The unselected Yes label is gray in both cases; only the button behind it
                    // changes.
                    _RenderMaster_RenderTextWithOutline(InGameMenu.fontBoldLabel, "Yes", vec2ItemPosition, Utility.Vector2_ToInts(InGameMenu.fontBoldLabel.MeasureString("Yes") / 2), 1.0f, clrUnselectedColor1 * fAlpha * xShopMenu.xCraftingView.fPopupAlpha, Color.Black * xShopMenu.xCraftingView.fPopupAlpha * 0.3f, false);
                }

                // Move over for No option
                vec2ItemPosition += new Vector2(47, 0);
                // No sits 47 px right of Yes and follows the same selected and unselected pattern,
                // without the progress check.
                if (xShopMenu.xCraftingView.iCraftPopupPosition == 1)
                {  // Render the cancel button selected
                    spriteBatch.Draw(InGameMenu.txCrafting_ConfirmButton_Selected, vec2ItemPosition, null, clrSelectedColor * fAlpha * xShopMenu.xCraftingView.fPopupAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txCrafting_ConfirmButton_Selected.Bounds.Center), fScale, SpriteEffects.None, 0.0f);
                    // The label is nudged 2 px right of the button's center.
                    _RenderMaster_RenderTextWithOutline(InGameMenu.fontBoldLabel, "No", vec2ItemPosition + new Vector2(2, 0), Utility.Vector2_ToInts(InGameMenu.fontBoldLabel.MeasureString("No") / 2), 1.0f, Color.White * fAlpha * xShopMenu.xCraftingView.fPopupAlpha, Color.Black * xShopMenu.xCraftingView.fPopupAlpha * 0.3f, false);
                }
                else
                {  // Render the cancel button not selected
                    spriteBatch.Draw(InGameMenu.txCrafting_ConfirmButton_NotSelected, vec2ItemPosition, null, clrSelectedColor * fAlpha * xShopMenu.xCraftingView.fPopupAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txCrafting_ConfirmButton_NotSelected.Bounds.Center), fScale, SpriteEffects.None, 0.0f);
                    _RenderMaster_RenderTextWithOutline(InGameMenu.fontBoldLabel, "No", vec2ItemPosition + new Vector2(2, 0), Utility.Vector2_ToInts(InGameMenu.fontBoldLabel.MeasureString("No") / 2), 1.0f, clrUnselectedColor1 * fAlpha * xShopMenu.xCraftingView.fPopupAlpha, Color.Black * xShopMenu.xCraftingView.fPopupAlpha * 0.3f, false);
                }
            } // End Prompt Popup Window


            //How Many Selector Stuff
            if (xShopMenu.iHowMany > 0)
            {
                // The selector is drawn last, over everything else. It reads xSelectedItem, so it
                // requires that field to be set whenever iHowMany is above zero.
                clrUIAdjust = Color.White;
                Vector2 vecPos = new Vector2(329.0f, 173.0f);

                spriteBatch.Draw(ShopMenu.txShopMenuHowManyPopup, vecPos, null, Color.White * fAlpha, 0.0f, new Vector2(94.0f, 28.0f), fScale, SpriteEffects.None, 0.0f);
                spriteBatch.Draw(InGameMenu.txItemFrame_NotSelected, vecPos + new Vector2(-60, -5), null, clrUIAdjust * fAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txItemFrame_NotSelected.Bounds.Center), fScale, SpriteEffects.None, 0.0f);
                spriteBatch.Draw(xShopMenu.xSelectedItem.xItemDescription.txDisplayImage, vecPos + new Vector2(-60, -5), null, clrUIAdjust * fAlpha, 0.0f, Utility.PointToVector2(xShopMenu.xSelectedItem.xItemDescription.txDisplayImage.Bounds.Center), fScale, SpriteEffects.None, 0.0f);

                // The arrows sit either side of the count, which is centered 30 px right of the
                // popup anchor.
                spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowLeft, vecPos + new Vector2(-1, -4), null, clrUIAdjust * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0.0f);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowRight, vecPos + new Vector2(60 - 8, -4), null, clrUIAdjust * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0.0f);

                _RenderMaster_RenderTextWithOutline(FontManager.Reg7, xShopMenu.iHowMany.ToString(), vecPos + new Vector2(30.0f, 1.0f), Utility.Vector2_ToInts(FontManager.Reg7.MeasureString(xShopMenu.iHowMany.ToString()) / 2.0f), fScale, Color.White * fAlpha, Color.Black * 0.7f * fAlpha, false);

                // The unit price is the item value scaled by fSellPenalty and truncated. A value
                // of 100 with a penalty of 0.25 gives 25.
                String sPriceString = ((int)(xShopMenu.xSelectedItem.xItemDescription.iValue * xShopMenu.fSellPenalty)).ToString();

                // Each
                _RenderMaster_RenderTextWithOutline(FontManager.Reg7, sPriceString, vecPos + new Vector2(-60.0f + 5.0f, 17.0f), Utility.Vector2_ToInts(FontManager.Reg7.MeasureString(sPriceString) / 2.0f), 1.0f, clrUIAdjust * fAlpha, Color.Black * 0.35f * fAlpha, false);
                // The currency icon is placed left of the centered price text by half the text's
                // measured width.
                spriteBatch.Draw(ShopMenu.txShopMenuPeng, vecPos + new Vector2(-65.0f - FontManager.Reg7.MeasureString(sPriceString).X / 2.0f, 13.0f), null, clrUIAdjust * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0.0f);

                // Total
                sPriceString = (((int)(xShopMenu.xSelectedItem.xItemDescription.iValue * xShopMenu.fSellPenalty)) * xShopMenu.iHowMany).ToString();

                // The total is centered 33 px right of the anchor, with its icon placed half its
                // text width to the left, as for the unit price.
                _RenderMaster_RenderTextWithOutline(FontManager.Reg7, sPriceString, vecPos + new Vector2(33.0f, 17.0f), Utility.Vector2_ToInts(FontManager.Reg7.MeasureString(sPriceString) / 2.0f), 1.0f, clrUIAdjust * fAlpha, Color.Black * 0.35f * fAlpha, false);
                spriteBatch.Draw(ShopMenu.txShopMenuPeng, vecPos + new Vector2(23.0f - FontManager.Reg7.MeasureString(sPriceString).X / 2.0f, 13.0f), null, clrUIAdjust * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0.0f);
            }
        }
    }
}
