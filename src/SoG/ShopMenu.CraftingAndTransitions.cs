/*
 * Handles the crafting screen's input, one call at a time, and provides the shop menu's helpers
 * for opening, transitions and the welcome message. CraftInterface works in three layers chosen by
 * shared fields: the category list when bInContentWindow is false, a five-column recipe grid when
 * it is true, and a craft popup when xCraftingView.enMenuLevel is CraftPopup. Each call also steps
 * the popup's fade and scale. Arrow navigation runs before the back and action keys, so a layer
 * change made in one call only affects arrow movement from the next call. The pet menu openers
 * reset the shared menu fields, rebuild the owned-pet list and set the welcome text through
 * ChangeWelcomeMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;


namespace SoG
{
    public partial class ShopMenu
    {
        /// <summary>
        /// Each call advances the popup animation by one fixed step and acts on the pressed flags
        /// read from xInputMenu. The recipe position is xCraftingView.iCraftPosition in rows of
        /// five. iScrollOffset is the top row kept in view, and the selected row is held within it
        /// and the two rows below it.
        /// </summary>
        private void CraftInterface(LocalInputHelper xInputMenu)
        {
            SoundSystem xSound = Program.GetTheGame().xSoundSystem;

            // A positive fPopupAppear other than 1 means the popup is growing in, and 0 means
            // idle. Starting from 0.01 it gains 0.12 per call, so scale moves from about 0.75
            // toward 1 and alpha from 0 toward 1 over nine calls (0.01 + 9 × 0.12 = 1.09).
            if (xCraftingView.fPopupAppear > 0 && xCraftingView.fPopupAppear != 1)
            {
                xCraftingView.fPopupScale = 0.75f + (xCraftingView.fPopupAppear * 0.25f);
                xCraftingView.fPopupAlpha = xCraftingView.fPopupAppear;

                xCraftingView.fPopupAppear += 0.12f;

                // Once past 1, both values are snapped to fully shown and fPopupAppear is reset to
                // 0 so this block stops running.
                if (xCraftingView.fPopupAppear > 1)
                {
                    xCraftingView.fPopupAlpha = 1;
                    xCraftingView.fPopupScale = 1;

                    xCraftingView.fPopupAppear = 0;
                }
            }

            else if (xCraftingView.fPopupAppear < 0 && xCraftingView.fPopupAppear != -1)
            {
                // Negative values run the closing animation. At -0.01 the scale is 0.75 + 0.99 ×
                // 0.25 = 0.9975 and the alpha is 0.99. Each call subtracts 0.15, so after seven
                // calls the value is -1.06 and the popup is hidden.
                xCraftingView.fPopupScale = 0.75f + ((1 + xCraftingView.fPopupAppear) * 0.25f);
                xCraftingView.fPopupAlpha = 1 + xCraftingView.fPopupAppear;

                xCraftingView.fPopupAppear -= 0.15f;

                // Only alpha is reset here; fPopupScale keeps its last value until the next
                // opening recomputes it from 0.01.
                if (xCraftingView.fPopupAppear < -1)
                {
                    xCraftingView.fPopupAlpha = 0;
                    xCraftingView.fPopupAppear = 0;
                }
            }

            // Scratch index, used for the category index and, inside the popup, for the ingredient
            // index.
            int iEntry;

            // Outside the content window, Up and Down move through the category list and wrap at
            // both ends.
            if (!bInContentWindow)
            {
                if (xInputMenu.Down.bPressed)
                {
                    xSound.PlayInterfaceCue("Menu_Move");

                    // IndexOf gives -1 when the selected category is not in the list, so Down then
                    // lands on the first category (-1 + 1 = 0).
                    iEntry = xCraftingView.lenCraftCategories.IndexOf(enSelectedCategory);
                    iEntry++;

                    if (iEntry >= xCraftingView.lenCraftCategories.Count)
                    {
                        iEntry = 0;
                    }

                    enSelectedCategory = xCraftingView.lenCraftCategories[iEntry];

                    // The sorted recipe list is rebuilt for the new category before the grid
                    // position and scroll are reset to the top, so index 0 refers to the new list.
                    SortCraftView();

                    xCraftingView.iCraftPosition = 0;
                    iScrollOffset = 0;
                }

                else if (xInputMenu.Up.bPressed)
                {
                    xSound.PlayInterfaceCue("Menu_Move");

                    iEntry = xCraftingView.lenCraftCategories.IndexOf(enSelectedCategory);
                    iEntry--;

                    // Wraps to the last category; a category missing from the list (-1 - 1 = -2)
                    // also ends up here.
                    if (iEntry < 0)
                    {
                        iEntry = xCraftingView.lenCraftCategories.Count - 1;
                    }

                    enSelectedCategory = xCraftingView.lenCraftCategories[iEntry];

                    SortCraftView();

                    xCraftingView.iCraftPosition = 0;
                    iScrollOffset = 0;
                }
            }

            else if (xCraftingView.lxSortedCraftingView.Count > 0)
            {
                // Inside the content window the arrows move over the recipe grid. When the popup
                // is open they move between its buttons and ingredient rows instead.
                if (xCraftingView.enMenuLevel != ShopMenu.CraftingView.MenuLevel.CraftPopup)
                {
                    //change item
                    if (xInputMenu.Down.bPressed)
                    {
                        xSound.PlayInterfaceCue("Menu_Move");

                        // Down moves one row, which is five entries. Past the end, it clamps to
                        // the last item when the target row is the partly filled last row;
                        // otherwise it wraps to the same column in the top row.
                        xCraftingView.iCraftPosition += 5;

                        if (xCraftingView.iCraftPosition >= xCraftingView.lxSortedCraftingView.Count)
                        {
                            // Example with 12 recipes (rows 0 to 2, last index 11): from 9, 14 / 5
                            // = 2 equals 11 / 5 = 2, so the position becomes 11. From 11, 16 / 5 =
                            // 3 does not match, so it becomes 16 - 3 × 5 = 1.
                            if (xCraftingView.iCraftPosition / 5 == (xCraftingView.lxSortedCraftingView.Count - 1) / 5)
                            {
                                xCraftingView.iCraftPosition = xCraftingView.lxSortedCraftingView.Count - 1;
                            }
                            else
                            {
                                xCraftingView.iCraftPosition -= ((xCraftingView.lxSortedCraftingView.Count - 1) / 5 + 1) * 5;
                            }
                        }

                        // Keeps the selected row within iScrollOffset and the two rows below it.
                        // Row 5 with offset 2 moves the offset to 3, and a wrap back to row 0
                        // drops it to 0 through the branch below.
                        if (xCraftingView.iCraftPosition / 5 - 2 > iScrollOffset)
                        {
                            iScrollOffset = xCraftingView.iCraftPosition / 5 - 2;

                            if (iScrollOffset < 0)
                            {
                                iScrollOffset = 0;
                            }
                        }

                        else if (xCraftingView.iCraftPosition / 5 < iScrollOffset)
                        {
                            iScrollOffset = xCraftingView.iCraftPosition / 5;
                        }

                        // ChangeSelectedItem is only called when the position indexes a real entry
                        // of the sorted list.
                        if (xCraftingView.lxSortedCraftingView.Count > xCraftingView.iCraftPosition)
                        {
                            ChangeSelectedItem(xCraftingView.lxSortedCraftingView[xCraftingView.iCraftPosition]);
                        }
                    }

                    if (xInputMenu.Up.bPressed)
                    {
                        xSound.PlayInterfaceCue("Menu_Move");

                        // Up moves back one row. Below zero it adds the full grid height to land
                        // in the same column of the last row, clamping if that cell is empty. With
                        // 12 recipes, 1 becomes -4 + 15 = 11, and 3 becomes 13, which is clamped
                        // to 11.
                        xCraftingView.iCraftPosition -= 5;

                        if (xCraftingView.iCraftPosition < 0)
                        {
                            xCraftingView.iCraftPosition += ((xCraftingView.lxSortedCraftingView.Count - 1) / 5 + 1) * 5;

                            if (xCraftingView.iCraftPosition >= xCraftingView.lxSortedCraftingView.Count)
                            {
                                xCraftingView.iCraftPosition = xCraftingView.lxSortedCraftingView.Count - 1;
                            }
                        }

                        // Same scroll adjustment as for Down, so a wrap to the bottom row scrolls
                        // down to keep that row in view.
                        if (xCraftingView.iCraftPosition / 5 - 2 > iScrollOffset)
                        {
                            iScrollOffset = xCraftingView.iCraftPosition / 5 - 2;

                            if (iScrollOffset < 0)
                            {
                                iScrollOffset = 0;
                            }
                        }

                        else if (xCraftingView.iCraftPosition / 5 < iScrollOffset)
                        {
                            iScrollOffset = xCraftingView.iCraftPosition / 5;
                        }

                        if (xCraftingView.lxSortedCraftingView.Count > xCraftingView.iCraftPosition)
                        {
                            ChangeSelectedItem(xCraftingView.lxSortedCraftingView[xCraftingView.iCraftPosition]);
                        }
                    }

                    if (xInputMenu.Right.bPressed)
                    {
                        xSound.PlayInterfaceCue("Menu_Move");

                        // Right wraps within the row: column 4 goes back four places to column 0.
                        // On the last item it jumps to the start of the last row, so with 12
                        // recipes, 11 goes to 10.
                        if (xCraftingView.iCraftPosition + 1 >= xCraftingView.lxSortedCraftingView.Count)
                        {
                            xCraftingView.iCraftPosition = ((xCraftingView.lxSortedCraftingView.Count - 1) / 5) * 5;
                        }
                        else if (xCraftingView.iCraftPosition % 5 < 4)
                        {
                            xCraftingView.iCraftPosition++;
                        }
                        else
                        {
                            xCraftingView.iCraftPosition -= 4;
                        }

                        if (xCraftingView.lxSortedCraftingView.Count > xCraftingView.iCraftPosition)
                        {
                            ChangeSelectedItem(xCraftingView.lxSortedCraftingView[xCraftingView.iCraftPosition]);
                        }
                    }

                    if (xInputMenu.Left.bPressed)
                    {
                        xSound.PlayInterfaceCue("Menu_Move");

                        // Left steps back one column. From column 0 it jumps four places to column
                        // 4, clamped to the last item when the row is short: with 12 recipes, 10
                        // goes to 14 and is clamped to 11.
                        if (xCraftingView.iCraftPosition % 5 > 0)
                        {
                            xCraftingView.iCraftPosition--;
                        }
                        else
                        {
                            xCraftingView.iCraftPosition += 4;

                            if (xCraftingView.iCraftPosition + 1 >= xCraftingView.lxSortedCraftingView.Count)
                            {
                                xCraftingView.iCraftPosition = xCraftingView.lxSortedCraftingView.Count - 1;
                            }
                        }

                        if (xCraftingView.lxSortedCraftingView.Count > xCraftingView.iCraftPosition)
                        {
                            ChangeSelectedItem(xCraftingView.lxSortedCraftingView[xCraftingView.iCraftPosition]);
                        }
                    }
                    
                }
                else
                {
                    //exit or buy button
                    if (xInputMenu.Right.bPressed)
                    {
                        // In the popup, positions 0 and 1 are the two buttons and positions 2 and
                        // up are ingredient rows; Action treats 0 as craft and 1 as close. Left
                        // and Right act the same way and toggle between the buttons, but moving
                        // onto button 0 is refused unless fFinishPercentage is exactly 1. On an
                        // ingredient row they do nothing. iCraftPopupHorizontal remembers the
                        // chosen button so vertical moves can return to it.
                        if (xCraftingView.iCraftPopupPosition == 0)
                        {
                            xCraftingView.iCraftPopupPosition = xCraftingView.iCraftPopupHorizontal = 1;
                            xSound.PlayInterfaceCue("Menu_Move");
                        }

                        else if (xCraftingView.iCraftPopupPosition == 1)
                        {
                            if (xCraftingView.lxSortedCraftingView[xCraftingView.iCraftPosition].fFinishPercentage == 1)
                            {
                                xCraftingView.iCraftPopupPosition = xCraftingView.iCraftPopupHorizontal = 0;
                                xSound.PlayInterfaceCue("Menu_Move");
                            }
                        }
                    }

                    if (xInputMenu.Left.bPressed)
                    {
                        if (xCraftingView.iCraftPopupPosition == 0)
                        {
                            xCraftingView.iCraftPopupPosition = xCraftingView.iCraftPopupHorizontal = 1;
                            xSound.PlayInterfaceCue("Menu_Move");
                        }

                        else if (xCraftingView.iCraftPopupPosition == 1)
                        {
                            if (xCraftingView.lxSortedCraftingView[xCraftingView.iCraftPosition].fFinishPercentage == 1)
                            {
                                xCraftingView.iCraftPopupPosition = xCraftingView.iCraftPopupHorizontal = 0;
                                xSound.PlayInterfaceCue("Menu_Move");
                            }
                        }
                    }

                    //vertical change
                    if(xInputMenu.Up.bPressed)
                    {
                        xSound.PlayInterfaceCue("Menu_Move");
                        // Up from either button goes to the last ingredient row (1 + ingredient
                        // count), and from the first ingredient row (2) it returns to the
                        // remembered button. Otherwise it moves up one row. With three
                        // ingredients, the rows are 2, 3 and 4.
                        if (xCraftingView.iCraftPopupPosition < 2)
                        {
                            xCraftingView.iCraftPopupPosition = 1 + xCraftingView.lxSortedCraftingView[xCraftingView.iCraftPosition].lxIngredientsAsList.Count;
                        }
                        else if (xCraftingView.iCraftPopupPosition == 2)
                        {
                            xCraftingView.iCraftPopupPosition = xCraftingView.iCraftPopupHorizontal;
                        }
                        else
                        {
                            xCraftingView.iCraftPopupPosition--;
                        }

                        // Ingredient rows start at 2, so subtracting 2 gives the index into the
                        // ingredient list; it is only used when the position is 2 or more.
                        iEntry = xCraftingView.iCraftPopupPosition - 2;

                        if (xCraftingView.iCraftPopupPosition >= 2)
                        {
                            // An ingredient row shows a display item built from that ingredient,
                            // carrying how many of its type the local player's inventory holds.
                            ChangeSelectedItem(new Inventory.DisplayItem(Program.GetTheGame().xLocalPlayer.xInventory.GetAmount(xCraftingView.lxSortedCraftingView[xCraftingView.iCraftPosition].lxIngredientsAsList[iEntry].enType), 0, xCraftingView.lxSortedCraftingView[xCraftingView.iCraftPosition].lxIngredientsAsList[iEntry]));
                        }
                        else
                        {
                            // Back on a button, the recipe itself is shown again.
                            ChangeSelectedItem(xCraftingView.lxSortedCraftingView[xCraftingView.iCraftPosition]);
                        }
                    }

                    if (xInputMenu.Down.bPressed)
                    {
                        xSound.PlayInterfaceCue("Menu_Move");
                        // Down mirrors Up. A button goes to the first ingredient row, the last
                        // ingredient row goes back to the remembered button, and any other row
                        // moves down one.
                        if (xCraftingView.iCraftPopupPosition < 2)
                        {
                            xCraftingView.iCraftPopupPosition = 2;
                        }
                        else if (xCraftingView.iCraftPopupPosition == 1 + xCraftingView.lxSortedCraftingView[xCraftingView.iCraftPosition].lxIngredientsAsList.Count)
                        {
                            xCraftingView.iCraftPopupPosition = xCraftingView.iCraftPopupHorizontal;
                        }
                        else
                        {
                            xCraftingView.iCraftPopupPosition++;
                        }

                        iEntry = xCraftingView.iCraftPopupPosition - 2;

                        if (xCraftingView.iCraftPopupPosition >= 2)
                        {
                            ChangeSelectedItem(new Inventory.DisplayItem(Program.GetTheGame().xLocalPlayer.xInventory.GetAmount(xCraftingView.lxSortedCraftingView[xCraftingView.iCraftPosition].lxIngredientsAsList[iEntry].enType), 0, xCraftingView.lxSortedCraftingView[xCraftingView.iCraftPosition].lxIngredientsAsList[iEntry]));
                        }
                        else
                        {
                            ChangeSelectedItem(xCraftingView.lxSortedCraftingView[xCraftingView.iCraftPosition]);
                        }
                    }
                }
            }

            // Back and Action are handled after navigation, so a layer entered here only receives
            // arrow input from the next call.
            if (!bInContentWindow)
            {
                // Back from the category list starts the transition to the pre-menu and plays the
                // cancel cue.
                if (xInputMenu.MenuBack.bPressed)
                {
                    this.TransitionTo(ShopType.PreMenu);
                    xSound.PlayInterfaceCue("Menu_Cancel");
                }

                //dive in
                if (xInputMenu.Action.bPressed)
                {
                    // The content window is only entered when the current category has recipes, so
                    // the grid code does not start from this branch on an empty list.
                    if (xCraftingView.lxSortedCraftingView.Count > 0)
                    {
                        bInContentWindow = true;
                        xSound.PlayInterfaceCue("Menu_Changed");
                    }

                    return;
                }
            }
            else
            {
                if (xCraftingView.enMenuLevel != ShopMenu.CraftingView.MenuLevel.CraftPopup)
                {
                    // Back in the grid returns focus to the category list and leaves
                    // iCraftPosition unchanged.
                    if (xInputMenu.MenuBack.bPressed)
                    {
                        bInContentWindow = false;
                        xSound.PlayInterfaceCue("Menu_Cancel");
                    }

                    if (xInputMenu.Action.bPressed)
                    {
                        if (xCraftingView.lxSortedCraftingView.Count > 0)
                        {
                            xSound.PlayInterfaceCue("Menu_Changed");

                            // Opening the popup starts the grow animation at 0.01. It preselects
                            // the craft button when fFinishPercentage is exactly 1 and the close
                            // button otherwise.
                            xCraftingView.enMenuLevel = ShopMenu.CraftingView.MenuLevel.CraftPopup;
                            xCraftingView.fPopupAppear = 0.01f;

                            if (xCraftingView.lxSortedCraftingView[xCraftingView.iCraftPosition].fFinishPercentage == 1)
                            {
                                xCraftingView.iCraftPopupPosition = xCraftingView.iCraftPopupHorizontal = 0;
                            }
                            else
                            {
                                xCraftingView.iCraftPopupPosition = xCraftingView.iCraftPopupHorizontal = 1;
                            }
                        }
                    }

                }
                else
                {
                    // Back in the popup drops to the Inventory level and starts the closing
                    // animation at -0.01. bInContentWindow stays true, so the grid remains active.
                    if (xInputMenu.MenuBack.bPressed)
                    {
                        xSound.PlayInterfaceCue("Menu_Cancel");

                        xCraftingView.enMenuLevel = ShopMenu.CraftingView.MenuLevel.Inventory;
                        xCraftingView.fPopupAppear = -0.01f;
                    }

                    if (xInputMenu.Action.bPressed)
                    {
                        // Action on button 1 closes the popup the same way Back does.
                        if (xCraftingView.iCraftPopupPosition == 1)
                        {
                            xSound.PlayInterfaceCue("Menu_Cancel");

                            xCraftingView.enMenuLevel = ShopMenu.CraftingView.MenuLevel.Inventory;
                            xCraftingView.fPopupAppear = -0.01f;
                        }
                        else if (xCraftingView.iCraftPopupPosition == 0 && xCraftingView.lxSortedCraftingView[xCraftingView.iCraftPosition].fFinishPercentage == 1)
                        {
                            // Crafting only runs when the craft button is selected and
                            // fFinishPercentage is exactly 1. The recipe is handed to the game's
                            // crafting call before the popup starts closing.
                            Program.GetTheGame()._Crafting_CraftThatShit(xCraftingView.lxSortedCraftingView[xCraftingView.iCraftPosition].xRecipe);

                            xSound.PlayInterfaceCue("Buy_item");

                            xCraftingView.fPopupAppear = -0.01f;
                            xCraftingView.enMenuLevel = ShopMenu.CraftingView.MenuLevel.Inventory;

                            // The crafted item's description is kept so the same recipe can be
                            // found again after SortCraftView rebuilds the list.
                            ItemDescription xItem = xCraftingView.lxSortedCraftingView[xCraftingView.iCraftPosition].xRecipe.xItemDescription;

                            SortCraftView();

                            // Looks up the same item description in the rebuilt list using == and
                            // reselects the first match. With no match, iCraftPosition keeps its
                            // old value.
                            for (int i = 0; i < xCraftingView.lxSortedCraftingView.Count; i++)
                            {
                                if (xItem == xCraftingView.lxSortedCraftingView[i].xRecipe.xItemDescription)
                                {
                                    xCraftingView.iCraftPosition = i;

                                    ChangeSelectedItem(xCraftingView.lxSortedCraftingView[xCraftingView.iCraftPosition]);

                                    break;
                                }
                            }

                            // When nothing is left to craft in this category, the selection is
                            // cleared and focus returns to the category list. The popup is hidden
                            // at once rather than animated out.
                            if (xCraftingView.lxSortedCraftingView.Count == 0)
                            {
                                ChangeSelectedItem((Inventory.DisplayItem)null);
                                bInContentWindow = false;

                                xCraftingView.fPopupAlpha = 0;
                                xCraftingView.fPopupAppear = 0;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the equipment slot for the first category found, in the order checked, by
        /// equipping ItemTypes.Null there for the local player. With bStyle the style slots are
        /// used, and only the Hat, Facegear, Weapon and Shield categories are handled; other
        /// categories change nothing. The checking order decides for items in several categories:
        /// one listed as both Hat and Weapon clears only the hat slot.
        /// </summary>
        public void UnequipItemByDescription(ItemDescription xItem, bool bStyle = false)
        {
            PlayerView xPlayer = Program.GetTheGame().xLocalPlayer;
            if (bStyle)
            {
                if (xItem.lenCategory.Contains(ItemCodex.ItemCategories.Hat))
                {
                    Program.GetTheGame()._Item_Equipped(ItemCodex.ItemTypes.Null, Equipment.EquipSlot.HatStyle, xPlayer, true);
                }
                else if (xItem.lenCategory.Contains(ItemCodex.ItemCategories.Facegear))
                {
                    Program.GetTheGame()._Item_Equipped(ItemCodex.ItemTypes.Null, Equipment.EquipSlot.FaceStyle, xPlayer, true);
                }
                else if (xItem.lenCategory.Contains(ItemCodex.ItemCategories.Weapon))
                {
                    Program.GetTheGame()._Item_Equipped(ItemCodex.ItemTypes.Null, Equipment.EquipSlot.WeaponStyle, xPlayer, true);
                }
                else if (xItem.lenCategory.Contains(ItemCodex.ItemCategories.Shield))
                {
                    Program.GetTheGame()._Item_Equipped(ItemCodex.ItemTypes.Null, Equipment.EquipSlot.ShieldStyle, xPlayer, true);
                }
            }
            else
            {
                if (xItem.lenCategory.Contains(ItemCodex.ItemCategories.Hat))
                {
                    Program.GetTheGame()._Item_Equipped(ItemCodex.ItemTypes.Null, Equipment.EquipSlot.Hat, xPlayer, true);
                }
                else if (xItem.lenCategory.Contains(ItemCodex.ItemCategories.Facegear))
                {
                    Program.GetTheGame()._Item_Equipped(ItemCodex.ItemTypes.Null, Equipment.EquipSlot.Face, xPlayer, true);
                }
                else if (xItem.lenCategory.Contains(ItemCodex.ItemCategories.Accessory))
                {
                    // Accessories are only cleared from a slot whose equipped item type equals
                    // xItem.enType. If both accessory slots hold that type, both are cleared.
                    if (xPlayer.xEquipment.xAccessoryA != null)
                    {
                        if (xPlayer.xEquipment.xAccessoryA.enItemType == xItem.enType)
                        {
                            Program.GetTheGame()._Item_Equipped(ItemCodex.ItemTypes.Null, Equipment.EquipSlot.SubA, xPlayer, true);
                        }
                    }
                    if (xPlayer.xEquipment.xAccessoryB != null)
                    {
                        if (xPlayer.xEquipment.xAccessoryB.enItemType == xItem.enType)
                        {
                            Program.GetTheGame()._Item_Equipped(ItemCodex.ItemTypes.Null, Equipment.EquipSlot.SubB, xPlayer, true);
                        }
                    }
                }
                else if (xItem.lenCategory.Contains(ItemCodex.ItemCategories.Armor))
                {
                    Program.GetTheGame()._Item_Equipped(ItemCodex.ItemTypes.Null, Equipment.EquipSlot.Body, xPlayer, true);
                }
                else if (xItem.lenCategory.Contains(ItemCodex.ItemCategories.Weapon))
                {
                    Program.GetTheGame()._Item_Equipped(ItemCodex.ItemTypes.Null, Equipment.EquipSlot.Weapon, xPlayer, true);
                }
                else if (xItem.lenCategory.Contains(ItemCodex.ItemCategories.Shoes))
                {
                    Program.GetTheGame()._Item_Equipped(ItemCodex.ItemTypes.Null, Equipment.EquipSlot.Shoes, xPlayer, true);
                }
                else if (xItem.lenCategory.Contains(ItemCodex.ItemCategories.Shield))
                {
                    Program.GetTheGame()._Item_Equipped(ItemCodex.ItemTypes.Null, Equipment.EquipSlot.Shield, xPlayer, true);
                }
            }
        }

        /// <summary>
        /// Returns how many units the player's money covers at the price given by GetTrueBuyValue,
        /// using integer division: 250 money at a price of 100 gives 2.
        /// </summary>
        private int GetAffordedAmount(ItemDescription xItem)
        {
            int iValue = GetTrueBuyValue(xItem.iValue);
            return Program.GetTheGame().xLocalPlayer.xInventory.GetMoney() / iValue;
        }

        /// <summary>
        /// Only records the target shop type and sets iOpenCloseCounter; nothing here changes
        /// enCurrentMenu.
        /// </summary>
        public void TransitionTo(ShopType enMenu)
        {
            iOpenCloseCounter = -1; //start the closing shit

            enTransitionTo = enMenu;
        }

        /// <summary>
        /// Swaps the shopkeeper dialogue when a transition leaves or enters the lumber shop.
        /// Leaving selects the carpenter dialogue, entering uses the lumber menu's price-based
        /// line, and leaving wins when both types are the lumber shop. Other pairs keep the current
        /// dialogue.
        /// </summary>
        public void TransitionInMid(ShopType enFrom, ShopType enTo)
        {
            if (enFrom == ShopType.LumberShop)
            {
                ChangeDialogue("Shop_Carpenter");
            }
            else if (enTo == ShopType.LumberShop)
            {
                ChangeDialogue(xLumberMenu.GetDialogueBasedOnPrice());
            }
        }

        /// <summary>
        /// Stores the raw message in the field, then builds the wrapped TextBatch for it.
        /// Placeholders are expanded before wrapping, so the width check measures the final text.
        /// </summary>
        private void ChangeWelcomeMessage(string sWelcomeMessage, bool bTranslated = false)
        {
            this.sWelcomeMessage = sWelcomeMessage;

            int iMaxWidth = 330;

            // sPortrait is read here, so callers must set the portrait first. The pet menus set it
            // to None beforehand and so get the 330 width.
            if (sPortrait != "" && sPortrait != "None") //portrait. make shorter
            {
                iMaxWidth = 255 - 30;
            }

            string sNewWelcomeMessage = sWelcomeMessage;

            SpriteFont xFont = FontManager.GetFont(FontManager.FontType.Bold10);

            // Translated text uses the font registered for the Dialogue category, with Bold10
            // passed as the type.
            if (bTranslated)
            {
                xFont = FontManager.GetFontByCategory("Dialogue", FontManager.FontType.Bold10);
            }

            // Library strings, variables and button codes are expanded in this order, each step
            // working on the output of the one before.
            sNewWelcomeMessage = Program.game.String_ParseLibraryStrings(sNewWelcomeMessage);
            sNewWelcomeMessage = Program.GetTheGame().Dialogue_ParseVariables(sNewWelcomeMessage);
            sNewWelcomeMessage = Program.GetTheGame().String_ParseButtons(sNewWelcomeMessage);

            // Cuts the text to iMaxWidth measured in the chosen font, which is the same font the
            // TextBatch below is built with.
            sNewWelcomeMessage = Utility.String_CutToSize(sNewWelcomeMessage, iMaxWidth, xFont);

            this.xTextBatch = new TextBatch(xFont, sNewWelcomeMessage, Color.White);
        }

        /// <summary>
        /// Opens the shop in pet mode for one of the local player's pets. enNPCType must be a key
        /// of the local player's owned pets, because the Dictionary indexer throws
        /// KeyNotFoundException otherwise.
        /// </summary>
        public void OpenPetMenu_Clients(NPCCodex.NPCTypes enNPCType, string sWelcomeMessage)
        {
            this.bInMenu = true;

            this.bIsPetMenu = true;
            this.xPetMenu.enNPCType = enNPCType;
            this.iPreMenuPosition = 0;

            this.bPauseIfPossible = true;

            this.xPetMenu.xPetInfo = Program.GetTheGame().xLocalPlayer.xJournalInfo.denxOwnedPets[enNPCType];

            // Entry ids for the pre-menu in display order; the selection starts on the first one.
            this.liEntries.Clear();
            this.liEntries.Add(6);
            this.liEntries.Add(7);
            this.liEntries.Add(10);
            this.liEntries.Add(11);
            this.liEntries.Add(19);
            this.iPreMenuSelection = liEntries[0];

            // The owned-pet list is rebuilt in this fixed order, so it does not depend on the
            // dictionary's enumeration order. Pets that are not owned are left out.
            this.xPetMenu.lenPetsAsList.Clear();
            Dictionary<NPCCodex.NPCTypes, PetInfo> denxOwnedPets = Program.GetTheGame().xLocalPlayer.xJournalInfo.denxOwnedPets;

            if (denxOwnedPets.ContainsKey(NPCCodex.NPCTypes.Pet_Slime))
            {
                this.xPetMenu.lenPetsAsList.Add(NPCCodex.NPCTypes.Pet_Slime);
            }
            if (denxOwnedPets.ContainsKey(NPCCodex.NPCTypes.Pet_Rabby))
            {
                this.xPetMenu.lenPetsAsList.Add(NPCCodex.NPCTypes.Pet_Rabby);
            }
            if (denxOwnedPets.ContainsKey(NPCCodex.NPCTypes.Pet_Jumpkin))
            {
                this.xPetMenu.lenPetsAsList.Add(NPCCodex.NPCTypes.Pet_Jumpkin);
            }
            if (denxOwnedPets.ContainsKey(NPCCodex.NPCTypes.Pet_Gift))
            {
                this.xPetMenu.lenPetsAsList.Add(NPCCodex.NPCTypes.Pet_Gift);
            }
            if (denxOwnedPets.ContainsKey(NPCCodex.NPCTypes.Pet_Bee))
            {
                this.xPetMenu.lenPetsAsList.Add(NPCCodex.NPCTypes.Pet_Bee);
            }
            if (denxOwnedPets.ContainsKey(NPCCodex.NPCTypes.Pet_Chicken))
            {
                this.xPetMenu.lenPetsAsList.Add(NPCCodex.NPCTypes.Pet_Chicken);
            }
            if (denxOwnedPets.ContainsKey(NPCCodex.NPCTypes.Pet_Vegetable))
            {
                this.xPetMenu.lenPetsAsList.Add(NPCCodex.NPCTypes.Pet_Vegetable);
            }
            if (denxOwnedPets.ContainsKey(NPCCodex.NPCTypes.Pet_Wisp))
            {
                this.xPetMenu.lenPetsAsList.Add(NPCCodex.NPCTypes.Pet_Wisp);
            }

            // The menu opens on the pre-menu with no portrait, so ChangeWelcomeMessage below uses
            // the full 330 width.
            this.enCurrentMenu = ShopType.PreMenu;
            this.bTalkOnExit = false;

            // ContentManager.Load caches assets by name, so repeated opens reuse the loaded title
            // texture.
            this.txTitleBox = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Shop/Pet Specials/title");
            this.sPortraitMood = "";
            this.sPortrait = "None";

            // The Dialogue-category font is chosen when a translation exists for the generic pet
            // interaction text.
            ChangeWelcomeMessage(sWelcomeMessage, CAS.TranslationExists("Menus", "PetMenu_GenericPetInteraction"));

            // Set to 1 only after all menu fields are prepared; TransitionTo uses -1 instead.
            this.iOpenCloseCounter = 1;

            Program.GetTheGame()._Input_StopAllMovement(); // STOP Q_Q!

            Program.GetTheGame().xSoundSystem.PlayInterfaceCue("Menu_Changed");
        }

        /// <summary>
        /// Same setup as OpenPetMenu_Clients, but the pet info comes from the main character's
        /// journal and the entry list depends on bFromMenu. enNPCType must be a key of that
        /// journal's owned pets, or the indexer throws.
        /// </summary>
        public void OpenPetMenu_MainCharacters(NPCCodex.NPCTypes enNPCType, string sWelcomeMessage, bool bFromMenu = false)
        {
            this.bInMenu = true;

            this.bIsPetMenu = true;
            this.xPetMenu.enNPCType = enNPCType;
            this.iPreMenuPosition = 0;

            this.bPauseIfPossible = true;

            this.xPetMenu.xPetInfo = Program.GetTheGame().xGameSessionData.xMainCharacter.xJournalInfo.denxOwnedPets[enNPCType];

            // Four shared entries come first. Then 8 and 9 are added when not opened from a menu,
            // or 11 when opened from one, giving six or five entries.
            this.liEntries.Clear();
            this.liEntries.Add(6);
            this.liEntries.Add(7);
            this.liEntries.Add(10);
            this.liEntries.Add(19);

            if (!bFromMenu)
            {
                this.liEntries.Add(8);
                this.liEntries.Add(9);
            }
            else
            {
                this.liEntries.Add(11);
            }
            this.iPreMenuSelection = liEntries[0];

            // The owned-pet list here is built from the local player's journal, the same source
            // OpenPetMenu_Clients uses, not from the main character's journal read above.
            this.xPetMenu.lenPetsAsList.Clear();
            Dictionary<NPCCodex.NPCTypes, PetInfo> denxOwnedPets = Program.GetTheGame().xLocalPlayer.xJournalInfo.denxOwnedPets;

            if (denxOwnedPets.ContainsKey(NPCCodex.NPCTypes.Pet_Slime))
            {
                this.xPetMenu.lenPetsAsList.Add(NPCCodex.NPCTypes.Pet_Slime);
            }
            if (denxOwnedPets.ContainsKey(NPCCodex.NPCTypes.Pet_Rabby))
            {
                this.xPetMenu.lenPetsAsList.Add(NPCCodex.NPCTypes.Pet_Rabby);
            }
            if (denxOwnedPets.ContainsKey(NPCCodex.NPCTypes.Pet_Jumpkin))
            {
                this.xPetMenu.lenPetsAsList.Add(NPCCodex.NPCTypes.Pet_Jumpkin);
            }
            if (denxOwnedPets.ContainsKey(NPCCodex.NPCTypes.Pet_Gift))
            {
                this.xPetMenu.lenPetsAsList.Add(NPCCodex.NPCTypes.Pet_Gift);
            }
            if (denxOwnedPets.ContainsKey(NPCCodex.NPCTypes.Pet_Bee))
            {
                this.xPetMenu.lenPetsAsList.Add(NPCCodex.NPCTypes.Pet_Bee);
            }
            if (denxOwnedPets.ContainsKey(NPCCodex.NPCTypes.Pet_Chicken))
            {
                this.xPetMenu.lenPetsAsList.Add(NPCCodex.NPCTypes.Pet_Chicken);
            }
            if (denxOwnedPets.ContainsKey(NPCCodex.NPCTypes.Pet_Vegetable))
            {
                this.xPetMenu.lenPetsAsList.Add(NPCCodex.NPCTypes.Pet_Vegetable);
            }
            if (denxOwnedPets.ContainsKey(NPCCodex.NPCTypes.Pet_Wisp))
            {
                this.xPetMenu.lenPetsAsList.Add(NPCCodex.NPCTypes.Pet_Wisp);
            }

            this.enCurrentMenu = ShopType.PreMenu;
            this.bTalkOnExit = false;

            this.txTitleBox = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Shop/Pet Specials/title");
            // The portrait is set before ChangeWelcomeMessage so the message is wrapped at the 330
            // width, as in OpenPetMenu_Clients.
            this.sPortrait = "None";
            this.sPortraitMood = "";

            ChangeWelcomeMessage(sWelcomeMessage, CAS.TranslationExists("Menus", "PetMenu_GenericPetInteraction"));

            this.iOpenCloseCounter = 1;

            Program.GetTheGame()._Input_StopAllMovement(); // STOP Q_Q!

            Program.GetTheGame().xSoundSystem.PlayInterfaceCue("Menu_Changed");
        }
    }
}
