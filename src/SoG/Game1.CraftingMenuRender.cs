/*
 * Draws the crafting page of the in-game menu each frame, and maps an inventory category value to
 * the text ID of its label. The render method dims or brightens each panel by the crafting view's
 * menu level. It draws scroll bars sized from the list lengths, then up to four recipe rows
 * starting at the recipe scroll offset, each with its result icon, name, and ingredients plus
 * needed amounts. It then chooses the left info text, draws the category selector, and draws any
 * popup anchored to the selected row. Items the player lacks are drawn as silhouettes by ending
 * and restarting spriteBatch with the "RenderAsBlack" effect, so spriteBatch must already be begun
 * when this is called.
 */
using System;
using System.Linq;
using System.ComponentModel;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Game
    {
        #region InGameMenu

        /// <summary>
        /// Renders the whole crafting page from the shared xInGameMenu, xLocalPlayer and xHUD
        /// state. fScale is passed to every sprite draw as its scale, and fAlpha multiplies every
        /// colour so the page can fade in and out. It also writes sLeftInfoTitleID and
        /// sLeftInfoTextID, so the left info panel text depends on this method having run.
        /// </summary>
        public void _InGameMenu_RenderCrafting(float fScale, float fAlpha)
        {
            // colGrey is the dimmed tint for inactive panels, and colWhite is reassigned many
            // times below as the current tint.
            Color colGrey = Color.Gray;
            Color colWhite = Color.White;

            // The ">=" relies on the MenuLevel enum order: any level from Inventory onward draws
            // the main window at full brightness, and earlier levels draw it grey.
            if (xInGameMenu.xCraftingView.enMenuLevel >= InGameMenu.CraftingView.MenuLevel.Inventory)
            {
                colWhite = Color.White;
            }
            else
            {
                colWhite = colGrey;
            }

            // These are the default info texts for this page; the info box block further down may
            // replace them in the same frame.
            xInGameMenu.sLeftInfoTitleID = "InGameMenu_LeftInfo_CraftingTitle";
            xInGameMenu.sLeftInfoTextID = "InGameMenu_LeftInfo_CraftingInfo";

            // The origin is the texture's centre, so (413, 203) is where the window's centre lands
            // rather than its top-left corner.
            spriteBatch.Draw(InGameMenu.txWindow_MainContent, new Vector2(413, 203),
                null, colWhite * fAlpha, 0, Utility.PointToVector2(InGameMenu.txWindow_MainContent.Bounds.Center), fScale, SpriteEffects.None, 0f);

            // Scroll track background for the first bar; the bar pieces drawn next sit over it.
            spriteBatch.Draw(InGameMenu.txMainContentScroll_Background, new Vector2(571, 79), null, colWhite * fAlpha, 0, Vector2.Zero, fScale, SpriteEffects.None, 0f);

            // Counts hidden rows of a five-wide grid beyond three visible rows. For example, 20
            // entries give (19 / 5) - 2 = 1 extra row, and 10 entries give (9 / 5) - 2 = -1. An
            // empty list gives -1 / 5 = 0 in C# integer division, so -2, which still takes the
            // full-bar branch.
            int iExtraSpace = (xInGameMenu.xInventoryView.lxSortedInventoryView.Count - 1) / 5 - 2;

            // With nothing to scroll, the bar fills the whole track.
            if (iExtraSpace <= 0)
            {
                spriteBatch.Draw(InGameMenu.txMainContentScroll_Top, new Vector2(571, 79 + 8), null, colWhite * fAlpha, 0, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                spriteBatch.Draw(InGameMenu.txMainContentScroll_Mid, new Vector2(571, 79 + 10), new Rectangle(0, 0, 9, 172), colWhite * fAlpha, 0, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                // 261 is 79 + 10 + 172, the y just below a full 172-pixel middle strip.
                spriteBatch.Draw(InGameMenu.txMainContentScroll_Bottom, new Vector2(571, 261), null, colWhite * fAlpha, 0, Vector2.Zero, fScale, SpriteEffects.None, 0f);
            }
            else
            {
                // The 172-pixel track is split into one step per row position. With 1 extra row,
                // 172 / 4 = 43 per step, the bar is 129 pixels tall, and it moves 43 pixels for
                // each step of the crafting view's iScrollOffset.
                int iScrollHeight = 172 / (iExtraSpace + 3);
                int iScrollScrollHeight = iScrollHeight * 3;
                int iScrollBarOffset = iScrollHeight * xInGameMenu.xCraftingView.iScrollOffset;

                spriteBatch.Draw(InGameMenu.txMainContentScroll_Top, new Vector2(571, 79 + 8 + iScrollBarOffset), null, colWhite * fAlpha, 0, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                spriteBatch.Draw(InGameMenu.txMainContentScroll_Mid, new Vector2(571, 79 + 10 + iScrollBarOffset), new Rectangle(0, 0, 9, iScrollScrollHeight), colWhite * fAlpha, 0, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                // The bottom cap goes right under the middle strip, wherever the offset has moved
                // it.
                spriteBatch.Draw(InGameMenu.txMainContentScroll_Bottom, new Vector2(571, 79 + 10 + iScrollScrollHeight + iScrollBarOffset), null, colWhite * fAlpha, 0, Vector2.Zero, fScale, SpriteEffects.None, 0f);
            }

            // In the craft popup the item information window is drawn white. At other levels it
            // keeps the tint chosen at the top of the method.
            if (xInGameMenu.xCraftingView.enMenuLevel == InGameMenu.CraftingView.MenuLevel.CraftPopup)
            {
                colWhite = Color.White;
            }

            // Centred on (413, 306) like the main window.
            spriteBatch.Draw(InGameMenu.txWindow_ItemInformation, new Vector2(413, 306),
                null, colWhite * fAlpha, 0, Utility.PointToVector2(InGameMenu.txWindow_ItemInformation.Bounds.Center), fScale, SpriteEffects.None, 0f);

            // Set when the selected ingredient cell holds an item the player does not have; it
            // switches the info box to the undiscovered text.
            bool bUndiscoveredRecipeHasAppeared = false;

            // The recipe list's track and bar are drawn at the same (571, 79) spot after the first
            // bar, so they appear on top of it.
            spriteBatch.Draw(InGameMenu.txMainContentScroll_Background, new Vector2(571, 79), null, colWhite * fAlpha, 0, Vector2.Zero, fScale, SpriteEffects.None, 0f);

            // Four recipe rows are visible. For example, 6 recipes give 6 - 1 - 3 = 2.
            iExtraSpace = xInGameMenu.xCraftingView.lxSortedCraftingView.Count - 1 - 3;

            if (iExtraSpace <= 0)
            {
                spriteBatch.Draw(InGameMenu.txMainContentScroll_Top, new Vector2(571, 79 + 8), null, colWhite * fAlpha, 0, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                spriteBatch.Draw(InGameMenu.txMainContentScroll_Mid, new Vector2(571, 79 + 10), new Rectangle(0, 0, 9, 172), colWhite * fAlpha, 0, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                spriteBatch.Draw(InGameMenu.txMainContentScroll_Bottom, new Vector2(571, 261), null, colWhite * fAlpha, 0, Vector2.Zero, fScale, SpriteEffects.None, 0f);
            }
            else
            {
                // Float maths keeps the step from being truncated early. With 2 extra, 174 / 5 =
                // 34.8, the bar is (int)104.4 = 104 pixels, and at scroll offset 1 the bar moves
                // down (int)34.8 = 34 pixels.
                float fScrollHeight = 3.0f * 58 / (iExtraSpace + 3);
                int iScrollScrollHeight = (int)(fScrollHeight * 3);
                int iScrollBarOffset = (int)(fScrollHeight * xInGameMenu.xInventoryView.iRecipeScrollOffset);

                spriteBatch.Draw(InGameMenu.txMainContentScroll_Top, new Vector2(571, 79 + 8 + iScrollBarOffset), null, colWhite * fAlpha, 0, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                spriteBatch.Draw(InGameMenu.txMainContentScroll_Mid, new Vector2(571, 79 + 10 + iScrollBarOffset), new Rectangle(0, 0, 9, iScrollScrollHeight), colWhite * fAlpha, 0, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                spriteBatch.Draw(InGameMenu.txMainContentScroll_Bottom, new Vector2(571, 79 + 10 + iScrollScrollHeight + iScrollBarOffset), null, colWhite * fAlpha, 0, Vector2.Zero, fScale, SpriteEffects.None, 0f);
            }

            // Header strip above the recipe rows.
            spriteBatch.Draw(InGameMenu.txCrafting_Namebar, new Vector2(283, 79), null, colWhite * fAlpha, 0, Vector2.Zero, fScale, SpriteEffects.None, 0f);

            // The first row's top-left corner; each row moves it down 44 pixels at the end of the
            // loop.
            Vector2 v2CurPos = new Vector2(283, 101);
            // Stays at zero when the selected recipe is scrolled out of view, and the popup anchor
            // below is then computed from zero.
            Vector2 v2SelectedPos = Vector2.Zero;

            // Visits at most four recipes, from iRecipeScrollOffset up to the end of the sorted
            // list. Note that the scroll and selection indexes live on xInventoryView, not on
            // xCraftingView.
            for (int i = xInGameMenu.xInventoryView.iRecipeScrollOffset; i < xInGameMenu.xCraftingView.lxSortedCraftingView.Count &&
                                                        i < 4 + xInGameMenu.xInventoryView.iRecipeScrollOffset; i++)
            {
                Crafting.CraftSystem.DisplayRecipe xCurDispRecipe = xInGameMenu.xCraftingView.lxSortedCraftingView[i];

                // True only when the result item's type is a key in the player's inventory
                // dictionary. It decides silhouette versus full icon and category name versus item
                // name for the result, not whether ingredients suffice.
                bool RecipeCanBeCrafted = xLocalPlayer.xInventory.denxInventory.ContainsKey(xCurDispRecipe.xRecipe.xItemDescription.enType);

                // Records the selected row's position even at menu levels where no highlight is
                // drawn, so the popup anchor is still available.
                if (i == xInGameMenu.xInventoryView.iInRecipePosition)
                {
                    v2SelectedPos = v2CurPos;
                }

                // The highlight needs both the selected index and a level of Inventory or deeper.
                // This branch also sets the row tint that every later draw of the row uses; all
                // other rows are grey.
                if (i == xInGameMenu.xInventoryView.iInRecipePosition && xInGameMenu.xCraftingView.enMenuLevel >= InGameMenu.CraftingView.MenuLevel.Inventory)
                {
                    v2SelectedPos = v2CurPos;
                    colWhite = Color.White;

                    spriteBatch.Draw(InGameMenu.txCrafting_Infobar_Selected, v2CurPos, null, colWhite * fAlpha, 0, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                }
                else
                {
                    colWhite = colGrey;
                    spriteBatch.Draw(InGameMenu.txCrafting_Infobar, v2CurPos, null, colWhite * fAlpha, 0, Vector2.Zero, fScale, SpriteEffects.None, 0f);

                }

                // Horizontal position 0 is the result item cell, and positions 1 and up are
                // ingredient cells (ingredient j is position j + 1). The details call passes
                // whether the recipe's fFinishPercentage has reached 1.
                if (i == xInGameMenu.xInventoryView.iInRecipePosition && xInGameMenu.xInventoryView.iInRecipeHorizontalPosition == 0)
                {
                    spriteBatch.Draw(InGameMenu.txItemFrame_Selected, v2CurPos + new Vector2(21, 20), null, colWhite * fAlpha, 0, Utility.PointToVector2(InGameMenu.txItemFrame_Selected.Bounds.Center), fScale, SpriteEffects.None, 0f);
                    // Details for the result item use the row tint and the true flag; ingredient
                    // details below pass white and false, false.
                    _InGameMenu_RenderCraftingItemDetails(fScale, fAlpha, colWhite, xCurDispRecipe.xRecipe.xItemDescription, true, xInGameMenu.xCraftingView.lxSortedCraftingView[i].fFinishPercentage >= 1f);
                }
                else
                {
                    spriteBatch.Draw(InGameMenu.txItemFrame_NotSelected, v2CurPos + new Vector2(21, 20), null, colWhite * fAlpha, 0, Utility.PointToVector2(InGameMenu.txItemFrame_NotSelected.Bounds.Center), fScale, SpriteEffects.None, 0f);
                }

                // Effects apply to a whole batch, so spriteBatch is flushed and restarted with the
                // "RenderAsBlack" effect for this one draw.
                if (RecipeCanBeCrafted == false)
                {
                    spriteBatch.End();
                    // The effect comes from the game's dsxEffects dictionary by key; a missing key
                    // would throw here.
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, Program.GetTheGame().dsxEffects["RenderAsBlack"].xEffect);

                    // The icon is centred on the same point as its frame, 21 by 20 pixels into the
                    // row.
                    spriteBatch.Draw(xInGameMenu.xCraftingView.lxSortedCraftingView[i].xRecipe.xItemDescription.txDisplayImage, v2CurPos + new Vector2(21, 20), null, colWhite * fAlpha, 0, Utility.PointToVector2(xInGameMenu.xCraftingView.lxSortedCraftingView[i].xRecipe.xItemDescription.txDisplayImage.Bounds.Center), fScale, SpriteEffects.None, 0f);

                    // Restarts with the same states and no effect, so later draws render normally.
                    // Any settings the caller began with are replaced by these from here on.
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone);
                }
                else
                {
                    spriteBatch.Draw(xInGameMenu.xCraftingView.lxSortedCraftingView[i].xRecipe.xItemDescription.txDisplayImage, v2CurPos + new Vector2(21, 20), null, colWhite * fAlpha, 0, Utility.PointToVector2(xInGameMenu.xCraftingView.lxSortedCraftingView[i].xRecipe.xItemDescription.txDisplayImage.Bounds.Center), fScale, SpriteEffects.None, 0f);
                }

                // The full item name is shown only when the result item is in the inventory.
                string sCurText = xCurDispRecipe.xRecipe.xItemDescription.sFullName;

                bool bWasCategory = false;

                if (RecipeCanBeCrafted == false)
                {
                    // Unknown results show their category name instead; bWasCategory reports
                    // whether a category name was produced and picks the font below.
                    sCurText = ItemCodex.ItemCategoryToString(xCurDispRecipe.xRecipe.xItemDescription.lenCategory, out bWasCategory, false);
                }

                //Check if Recipe is tracked
                if (xHUD.xTrackedRecipe != null && xHUD.xTrackedRecipe.xRecipe.xItemDescription.enType == xCurDispRecipe.xRecipe.xItemDescription.enType)
                {
                    // Marker in the row's top-left corner for the recipe the HUD is tracking,
                    // matched by item type.
                    spriteBatch.Draw(InGameMenu.txJournal_Quests_Tracked, v2CurPos + new Vector2(5, 5), null, colWhite * fAlpha, 0, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                }
                
                // Reg7 is the default; the category font for "InMenuDescription" is used when the
                // shown text is a translated item name or a category name.
                SpriteFont fCurFont = FontManager.GetFont(FontManager.FontType.Reg7);

                if (((RecipeCanBeCrafted == true && CAS.TranslationExists("Items", xCurDispRecipe.xRecipe.xItemDescription.sNameLibraryHandle)) ||
                     (RecipeCanBeCrafted == false && bWasCategory != false)))
                {
                    fCurFont = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);
                }

                // Text is trimmed to 85 pixels measured with Reg7, even when the category font was
                // chosen above.
                sCurText = Utility.String_CutToSize(sCurText, 85, FontManager.Reg7);

                // The origin is half the text height, so the name is vertically centred on the
                // icon line at y + 20, starting 44 pixels in.
                _RenderMaster_RenderTextWithOutline(fCurFont, sCurText, v2CurPos + new Vector2(21 + 23, 20), Utility.Vector2_ToInts(new Vector2(0, FontManager.Reg7.MeasureString(sCurText).Y / 2)), fScale, colWhite * fAlpha, Color.Black * 0.6f * fAlpha, false);

                // Ingredient cells are 33 pixels apart from x = 163, so the third ingredient (j =
                // 2) is centred at x = 229 within the row.
                for (int j = 0; j < xCurDispRecipe.lxIngredientsAsList.Count; j++)
                {
                    ItemDescription xCurIng = xCurDispRecipe.lxIngredientsAsList[j];

                    // Selected when this is the selected row and the horizontal position minus one
                    // equals this ingredient's index.
                    if (i == xInGameMenu.xInventoryView.iInRecipePosition && xInGameMenu.xInventoryView.iInRecipeHorizontalPosition - 1 == j)
                    {
                        spriteBatch.Draw(InGameMenu.txItemFrame_Selected, v2CurPos + new Vector2(163 + 33 * j, 20), null, colWhite * fAlpha, 0, Utility.PointToVector2(InGameMenu.txItemFrame_Selected.Bounds.Center), fScale, SpriteEffects.None, 0f);
                        _InGameMenu_RenderCraftingItemDetails(fScale, fAlpha, Color.White, xCurIng, false, false);

                        // Only the selected ingredient can raise the undiscovered flag, and only
                        // when its type is missing from the inventory.
                        if (!xLocalPlayer.xInventory.denxInventory.ContainsKey(xCurIng.enType)) 
                        {
                            bUndiscoveredRecipeHasAppeared = true;
                        }
                    }
                    else
                    {
                        spriteBatch.Draw(InGameMenu.txItemFrame_NotSelected, v2CurPos + new Vector2(163 + 33 * j, 20), null, colWhite * fAlpha, 0, Utility.PointToVector2(InGameMenu.txItemFrame_NotSelected.Bounds.Center), fScale, SpriteEffects.None, 0f);
                    }

                    // Missing ingredients use the same flush, silhouette and restart sequence as
                    // the result icon.
                    if (!xLocalPlayer.xInventory.denxInventory.ContainsKey(xCurIng.enType))
                    {
                        spriteBatch.End();
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, Program.GetTheGame().dsxEffects["RenderAsBlack"].xEffect);
                        spriteBatch.Draw(xCurIng.txDisplayImage, v2CurPos + new Vector2(163 + 33 * j, 20), null, colWhite * fAlpha, 0, Utility.PointToVector2(xCurIng.txDisplayImage.Bounds.Center), fScale, SpriteEffects.None, 0f);

                        spriteBatch.End();
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone);
                    }
                    else
                    {
                        spriteBatch.Draw(xCurIng.txDisplayImage, v2CurPos + new Vector2(163 + 33 * j, 20), null, colWhite * fAlpha, 0, Utility.PointToVector2(xCurIng.txDisplayImage.Bounds.Center), fScale, SpriteEffects.None, 0f);
                    }

                    // Green means the player holds enough; it turns red below when the amount held
                    // falls short.
                    Color colIng = Color.LightGreen;

                    // The needed count is looked up by the ingredient's ItemDescription key, while
                    // lxIngredientsAsList fixes the column order.
                    UInt16 iAmountRecipeNeeds = xCurDispRecipe.xRecipe.dxiIngredientList[xCurDispRecipe.lxIngredientsAsList[j]];

                    // For example, a recipe needing 3 with 2 held gives 3 > 2, so the count is
                    // drawn in PaleVioletRed.
                    if (iAmountRecipeNeeds > xLocalPlayer.xInventory.GetAmount(xCurIng.enType))
                    {
                        colIng = Color.PaleVioletRed;
                    }

                    // Uses the same test as the row highlight: counts on unhighlighted rows fade
                    // to 60 percent.
                    if (!(i == xInGameMenu.xInventoryView.iInRecipePosition && xInGameMenu.xCraftingView.enMenuLevel >= InGameMenu.CraftingView.MenuLevel.Inventory))
                    {
                        colIng *= 0.6f;
                    }

                    // The label is "x" followed by the needed amount, such as "x3".
                    string sAmountText = "x" + iAmountRecipeNeeds;

                    // Centred 12 pixels below the icon centre using half the measured size, and
                    // drawn at scale 1 rather than fScale.
                    _RenderMaster_RenderTextWithOutline(FontManager.Reg7, sAmountText, v2CurPos + new Vector2(163 + 33 * j, 20+12),
                                                            Utility.Vector2_ToInts(FontManager.Reg7.MeasureString(sAmountText)/2), 1f, colIng * fAlpha, Color.Black * 0.65f * fAlpha, false);
                }

                // Moves the cursor one 44-pixel row down for the next recipe.
                v2CurPos.Y += 44;
            }

            //Render InfoBox
            if (xInGameMenu.xCraftingView.enMenuLevel >= InGameMenu.CraftingView.MenuLevel.Inventory && xInGameMenu.xCraftingView.lxSortedCraftingView.Count != 0)
            {
                // Order of priority: an undiscovered selected ingredient, then a preview pair,
                // then the non-equippable text. It runs only at Inventory level or deeper with a
                // non-empty list; otherwise the defaults set earlier stay.
                if (bUndiscoveredRecipeHasAppeared)
                {
                    xInGameMenu.sLeftInfoTitleID = "InGameMenu_LeftInfo_UndiscoveredTitle";
                    xInGameMenu.sLeftInfoTextID = "InGameMenu_LeftInfo_UndiscoveredInfo";
                }
                else
                    if (xInGameMenu.xPreviewPair != null)
                    {
                        // Preview at (132, 204); when drawn, the info text IDs stay as set earlier
                        // in the method.
                        _InGameMenu_RenderPreview(fScale, fAlpha, new Vector2(132, 204), false);
                    }
                    else
                    {
                        xInGameMenu.sLeftInfoTitleID = "InGameMenu_LeftInfo_NonEquippableTitle";
                        xInGameMenu.sLeftInfoTextID = "InGameMenu_LeftInfo_NonEquippableInfo";
                    }
            }

            // The category window is bright only while the category level itself is active.
            if (xInGameMenu.xCraftingView.enMenuLevel == InGameMenu.CraftingView.MenuLevel.Category)
            {
                colWhite = Color.White;
            }
            else
            {
                colWhite = colGrey;
            }

            spriteBatch.Draw(InGameMenu.txWindow_CategorySelect, new Vector2(242, 175),
                null, colWhite * fAlpha, 0, Utility.PointToVector2(InGameMenu.txWindow_CategorySelect.Bounds.Center), fScale, SpriteEffects.None, 0f);


            // True when a "SmallTitle" category font is registered; the flag is passed to each
            // text lookup below.
            bool bHasEnglishVersion = FontManager.dsxCategoryFonts.ContainsKey("SmallTitle");
            // Each call draws one category entry at the given y. Entries in a group are 9 pixels
            // apart and groups are separated by 18, as in 116, 125 and 134 followed by 152.
            _InGameMenu_RenderCraftCategorySelect(fScale, fAlpha, 98, MiscTextLibrary_GetText("Menus", "InGameMenu_Inventory_AllItems", bHasEnglishVersion), InGameMenu.CraftingView.CategorySorting.All, colWhite);
            _InGameMenu_RenderCraftCategorySelect(fScale, fAlpha, 116, MiscTextLibrary_GetText("Menus", "InGameMenu_Inventory_Usable", bHasEnglishVersion), InGameMenu.CraftingView.CategorySorting.Consumables, colWhite);
            _InGameMenu_RenderCraftCategorySelect(fScale, fAlpha, 125, MiscTextLibrary_GetText("Menus", "InGameMenu_Inventory_CategoryHats", bHasEnglishVersion), InGameMenu.CraftingView.CategorySorting.Hats, colWhite);
            _InGameMenu_RenderCraftCategorySelect(fScale, fAlpha, 134, MiscTextLibrary_GetText("Menus", "InGameMenu_Inventory_CategoryFacegear", bHasEnglishVersion), InGameMenu.CraftingView.CategorySorting.Facegear, colWhite);
            _InGameMenu_RenderCraftCategorySelect(fScale, fAlpha, 152, MiscTextLibrary_GetText("Menus", "InGameMenu_Inventory_Category1hWeapons", bHasEnglishVersion), InGameMenu.CraftingView.CategorySorting.OneHanded, colWhite);
            _InGameMenu_RenderCraftCategorySelect(fScale, fAlpha, 161, MiscTextLibrary_GetText("Menus", "InGameMenu_Inventory_Category2hWeapons", bHasEnglishVersion), InGameMenu.CraftingView.CategorySorting.TwoHanded, colWhite);
            _InGameMenu_RenderCraftCategorySelect(fScale, fAlpha, 179, MiscTextLibrary_GetText("Menus", "InGameMenu_Inventory_CategoryAllWeapons", bHasEnglishVersion), InGameMenu.CraftingView.CategorySorting.AllWeapons, colWhite);
            _InGameMenu_RenderCraftCategorySelect(fScale, fAlpha, 197, MiscTextLibrary_GetText("Menus", "InGameMenu_Inventory_CategoryShields", bHasEnglishVersion), InGameMenu.CraftingView.CategorySorting.Shields, colWhite);
            _InGameMenu_RenderCraftCategorySelect(fScale, fAlpha, 206, MiscTextLibrary_GetText("Menus", "InGameMenu_Inventory_CategoryArmor", bHasEnglishVersion), InGameMenu.CraftingView.CategorySorting.Armor, colWhite);
            _InGameMenu_RenderCraftCategorySelect(fScale, fAlpha, 215, MiscTextLibrary_GetText("Menus", "InGameMenu_Inventory_CategoryShoes", bHasEnglishVersion), InGameMenu.CraftingView.CategorySorting.Shoes, colWhite);
            _InGameMenu_RenderCraftCategorySelect(fScale, fAlpha, 224, MiscTextLibrary_GetText("Menus", "InGameMenu_Inventory_CategoryAccessories", bHasEnglishVersion), InGameMenu.CraftingView.CategorySorting.Accessories, colWhite);
            _InGameMenu_RenderCraftCategorySelect(fScale, fAlpha, 242, MiscTextLibrary_GetText("Menus", "InGameMenu_Inventory_Category_FurnitureBase", bHasEnglishVersion), InGameMenu.CraftingView.CategorySorting.Furniture, colWhite); //All Furniture
            _InGameMenu_RenderCraftCategorySelect(fScale, fAlpha, 251, MiscTextLibrary_GetText("Menus", "InGameMenu_Inventory_CategoryMisc", bHasEnglishVersion), InGameMenu.CraftingView.CategorySorting.Misc, colWhite);

            // The popup anchor sits 51 pixels left of and 20 below the selected row's corner.
            Vector2 v2PopupPos = v2SelectedPos + new Vector2(-51, 20);

            // A negative iPopupVariant means no popup is open. The options list is copied to an
            // array for the call.
            if (xInGameMenu.xCraftingView.xPopup.iPopupVariant >= 0)
            {
                Vector2 v2Zero = v2PopupPos;
                _InGameMenu_RenderPopupA(v2Zero, fScale, fAlpha, xInGameMenu.xCraftingView.xPopup.iPopupFade, xInGameMenu.xCraftingView.xPopup.iPopupPosition, xInGameMenu.xCraftingView.xPopup.lxOptionsToShow.ToArray());
            }

            // The equip cycle popup is drawn last so it sits above the rest of the page.
            if (xInGameMenu.iEquippedCycle > 0)
            {
                _InGameMenu_RenderPopupCycle(fScale);
            }
        }

        /// <summary>
        /// Returns the text ID for an inventory category through a chain of checks where the first
        /// match wins. Any value not listed, including furniture categories other than the eight
        /// sub-kinds checked here, returns the empty string.
        /// </summary>
        public string _InGameMenu_GetCategoryMiscTextID(InGameMenu.InventoryView.CategorySorting enCategory)
        {
            // The empty string is what the caller gets when no branch matches.
            string sTextID = "";

            if (enCategory == InGameMenu.InventoryView.CategorySorting.All)
            {
                sTextID = "InGameMenu_Inventory_AllItems";
            }
            else
                if (enCategory == InGameMenu.InventoryView.CategorySorting.Consumables)
                {
                    sTextID = "InGameMenu_Inventory_Usable";
                }
                else
                    if (enCategory == InGameMenu.InventoryView.CategorySorting.Hats)
                    {
                        sTextID = "InGameMenu_Inventory_CategoryHats";
                    }
                    else
                        if (enCategory == InGameMenu.InventoryView.CategorySorting.Facegear)
                        {
                            sTextID = "InGameMenu_Inventory_CategoryFacegear";
                        }
                        else
                            if (enCategory == InGameMenu.InventoryView.CategorySorting.OneHanded)
                            {
                                sTextID = "InGameMenu_Inventory_Category1hWeapons";
                            }
                            else
                                if (enCategory == InGameMenu.InventoryView.CategorySorting.TwoHanded)
                                {
                                    sTextID = "InGameMenu_Inventory_Category2hWeapons";
                                }
                                else
                                    if (enCategory == InGameMenu.InventoryView.CategorySorting.AllWeapons)
                                    {
                                        sTextID = "InGameMenu_Inventory_CategoryAllWeapons";
                                    }
                                    else
                                        if (enCategory == InGameMenu.InventoryView.CategorySorting.Shields)
                                        {
                                            sTextID = "InGameMenu_Inventory_CategoryShields";
                                        }
                                        else
                                            if (enCategory == InGameMenu.InventoryView.CategorySorting.Armor)
                                            {
                                                sTextID = "InGameMenu_Inventory_CategoryArmor";
                                            }
                                            else
                                                if (enCategory == InGameMenu.InventoryView.CategorySorting.Shoes)
                                                {
                                                    sTextID = "InGameMenu_Inventory_CategoryShoes";
                                                }
                                                else
                                                    if (enCategory == InGameMenu.InventoryView.CategorySorting.Accessories)
                                                    {
                                                        sTextID = "InGameMenu_Inventory_CategoryAccessories";
                                                    }
                                                    else
                                                        if (enCategory == InGameMenu.InventoryView.CategorySorting.Misc)
                                                        {
                                                            sTextID = "InGameMenu_Inventory_CategoryMisc";
                                                        }
                                                        else
                                                            if (enCategory == InGameMenu.InventoryView.CategorySorting.Furniture_BigStuff)
                                                            {
                                                                // The furniture sub-kinds each have their own text
                                                                // ID, separate from the crafting selector's single
                                                                // furniture entry.
                                                                sTextID = "InGameMenu_Inventory_Category_FurnitureBigStuff";
                                                            }
                                                            else
                                                                if (enCategory == InGameMenu.InventoryView.CategorySorting.Furniture_Carpets)
                                                                {
                                                                    sTextID = "InGameMenu_Inventory_Category_FurnitureCarpets";
                                                                }
                                                                else
                                                                    if (enCategory == InGameMenu.InventoryView.CategorySorting.Furniture_Chairs)
                                                                    {
                                                                        sTextID = "InGameMenu_Inventory_Category_FurnitureChairs";
                                                                    }
                                                                    else
                                                                        if (enCategory == InGameMenu.InventoryView.CategorySorting.Furniture_Decoration)
                                                                        {
                                                                            sTextID = "InGameMenu_Inventory_Category_FurnitureDecoration";
                                                                        }
                                                                        else
                                                                            if (enCategory == InGameMenu.InventoryView.CategorySorting.Furniture_Floors)
                                                                            {
                                                                                sTextID = "InGameMenu_Inventory_Category_FurnitureFloors";
                                                                            }
                                                                            else
                                                                                if (enCategory == InGameMenu.InventoryView.CategorySorting.Furniture_Surfaces)
                                                                                {
                                                                                    sTextID = "InGameMenu_Inventory_Category_FurnitureSurfaces";
                                                                                }
                                                                                else
                                                                                    if (enCategory == InGameMenu.InventoryView.CategorySorting.Furniture_WallDecor)
                                                                                    {
                                                                                        sTextID = "InGameMenu_Inventory_Category_FurnitureWallDecor"; 
                                                                                    }
                                                                                    else
                                                                                        if (enCategory == InGameMenu.InventoryView.CategorySorting.Furniture_WallPapers)
                                                                                        {
                                                                                            sTextID = "InGameMenu_Inventory_Category_FurnitureWallpapers";
                                                                                        }

            // One of the listed IDs, or the empty string.
            return sTextID;
        }

        #endregion
    }
}
