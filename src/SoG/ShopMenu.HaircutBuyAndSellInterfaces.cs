/*
 * Handles per-frame menu input for three shop screens: the haircut grid, the buy screen and the
 * sell screen. Items sit in a five-column grid. iShopPosition is the flat index into the shown
 * list, and iScrollOffset is the first visible row, which keeps the cursor inside a three-row
 * window. Buy and sell use three layers chosen by shared state: the category list while
 * bInContentWindow is false, the item grid while it is true and iHowMany is zero or less, and a
 * quantity prompt while iHowMany is positive. Confirming a quantity moves gold and items through
 * the local player's inventory. It then re-sorts lxCurrentDisplay and puts the cursor back, with
 * GetTrueBuyValue supplying each unit price for purchases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public partial class ShopMenu
    {
        // Methods
        private void HaircutInterface(LocalInputHelper xInputMenu)
        {
            // The sound system is read once per call, and every branch below plays its cues
            // through it.
            SoundSystem theCore = Program.GetTheGame().xSoundSystem;
            // The four direction checks are separate ifs, not else-ifs, so several held directions
            // can all act in the same call. Down moves one row, which is five slots.
            if (xInputMenu.Down.bPressed)
            {
                theCore.PlayInterfaceCue("Menu_Move");
                this.iShopPosition += 5;
                // Past the end there are two cases. If the new index is still in the last, partial
                // row, it clamps to the last item. Otherwise it wraps to the top row in the same
                // column. With 12 items, position 8 goes to 13, and 13/5 = 2 equals 11/5 = 2, so
                // it clamps to 11. Position 10 goes to 15, and row 3 differs from row 2, so it
                // subtracts (2+1)*5 = 15 and lands on 0.
                if (this.iShopPosition >= this.xHairStylistView.lxHaircutList.Count)
                {
                    if ((this.iShopPosition / 5) == ((this.xHairStylistView.lxHaircutList.Count - 1) / 5))
                    {
                        this.iShopPosition = this.xHairStylistView.lxHaircutList.Count - 1;
                    }
                    else
                    {
                        this.iShopPosition -= ((((this.xHairStylistView.lxHaircutList.Count - 1) / 5) + 1) * 5);
                    }
                }
                // This keeps the selected row within iScrollOffset to iScrollOffset+2, a window of
                // three rows. Reaching row 5 with offset 2 sets the offset to 3. Moving above the
                // window sets the offset to the cursor's row.
                if ((this.iShopPosition / 5) > (this.iScrollOffset + 2))
                {
                    this.iScrollOffset = (this.iShopPosition / 5) - 2;
                    if (this.iScrollOffset < 0)
                    {
                        this.iScrollOffset = 0;
                    }
                }
                else if ((this.iShopPosition / 5) < this.iScrollOffset)
                {
                    this.iScrollOffset = this.iShopPosition / 5;
                }
                // With an empty list the wrap arithmetic leaves the position at 0. This check
                // stops that value from being used as an index.
                if (this.xHairStylistView.lxHaircutList.Count > this.iShopPosition)
                {
                    this.ChangeSelectedItem(this.xHairStylistView.lxHaircutList[this.iShopPosition]);
                }
            }
            if (xInputMenu.Up.bPressed)
            {
                theCore.PlayInterfaceCue("Menu_Move");
                // Going above the top row wraps to the same column of the last row, clamped to the
                // last item if that row is short. With 12 items, position 1 goes to -4 and then
                // -4+15 = 11. Position 3 goes to -2, then 13, then clamps to 11.
                this.iShopPosition -= 5;
                if (this.iShopPosition < 0)
                {
                    this.iShopPosition += ((((this.xHairStylistView.lxHaircutList.Count - 1) / 5) + 1) * 5);
                    if (this.iShopPosition >= this.xHairStylistView.lxHaircutList.Count)
                    {
                        this.iShopPosition = this.xHairStylistView.lxHaircutList.Count - 1;
                    }
                }
                if ((this.iShopPosition / 5) > (this.iScrollOffset + 2))
                {
                    this.iScrollOffset = (this.iShopPosition / 5) - 2;
                    if (this.iScrollOffset < 0)
                    {
                        this.iScrollOffset = 0;
                    }
                }
                else if ((this.iShopPosition / 5) < this.iScrollOffset)
                {
                    this.iScrollOffset = this.iShopPosition / 5;
                }
                if (this.xHairStylistView.lxHaircutList.Count > this.iShopPosition)
                {
                    this.ChangeSelectedItem(this.xHairStylistView.lxHaircutList[this.iShopPosition]);
                }
            }
            // Right wraps inside the current row. On the last item it jumps to the start of the
            // last row: with 12 items, 11 becomes (11/5)*5 = 10. From column 4 it goes back to
            // column 0 of the same row, so 9 becomes 5.
            if (xInputMenu.Right.bPressed)
            {
                theCore.PlayInterfaceCue("Menu_Move");
                if ((this.iShopPosition + 1) >= this.xHairStylistView.lxHaircutList.Count)
                {
                    this.iShopPosition = ((this.xHairStylistView.lxHaircutList.Count - 1) / 5) * 5;
                }
                else if ((this.iShopPosition % 5) < 4)
                {
                    this.iShopPosition++;
                }
                else
                {
                    this.iShopPosition -= 4;
                }
                if (this.xHairStylistView.lxHaircutList.Count > this.iShopPosition)
                {
                    this.ChangeSelectedItem(this.xHairStylistView.lxHaircutList[this.iShopPosition]);
                }
            }
            // Left from column 0 jumps to column 4 of the same row, clamped to the last item. With
            // 12 items, 10 goes to 14, and since 15 >= 12 it becomes 11. Position 5 becomes 9
            // unchanged.
            if (xInputMenu.Left.bPressed)
            {
                theCore.PlayInterfaceCue("Menu_Move");
                if ((this.iShopPosition % 5) > 0)
                {
                    this.iShopPosition--;
                }
                else
                {
                    this.iShopPosition += 4;
                    if ((this.iShopPosition + 1) >= this.xHairStylistView.lxHaircutList.Count)
                    {
                        this.iShopPosition = this.xHairStylistView.lxHaircutList.Count - 1;
                    }
                }
                if (this.xHairStylistView.lxHaircutList.Count > this.iShopPosition)
                {
                    this.ChangeSelectedItem(this.xHairStylistView.lxHaircutList[this.iShopPosition]);
                }
            }
            // Backing out of the haircut grid returns to the shop's pre-menu.
            if (xInputMenu.MenuBack.bPressed)
            {
                this.TransitionTo(ShopType.PreMenu);
                theCore.PlayInterfaceCue("Menu_Cancel");
            }
            if (xInputMenu.Action.bPressed)
            {
                Game1 game = Program.GetTheGame();
                // The price is read from the list entry under the cursor, while the style applied
                // comes from the preview display. Nothing happens if the player can't pay or the
                // previewed style is already worn, so the same style is never charged twice.
                if ((game.xLocalPlayer.xInventory.GetMoney() >= this.xHairStylistView.lxHaircutList[this.iShopPosition].iCost) && (game.xLocalPlayer.xEquipment.xHairdo.enItemType != this.xHairStylistView.xPreviewDisplay.xHairdo.enItemType))
                {
                    // The equipped hairdo is replaced by a fresh codex lookup of the previewed
                    // type rather than the preview object itself.
                    game.xLocalPlayer.xEquipment.xHairdo = HairdoCodex.GetHairdoInfo(this.xHairStylistView.xPreviewDisplay.xHairdo.enItemType);
                    theCore.PlayInterfaceCue("Buy_item");
                    game.xLocalPlayer.xInventory.SubtractMoney(this.xHairStylistView.lxHaircutList[this.iShopPosition].iCost);
                    // In a networked session the change is broadcast on channel 3, reliable and
                    // ordered. Each message holds byte 82, byte 0 and the hairdo type as an int. A
                    // server also appends its own connection identifier. When neither role
                    // applies, nothing is sent.
                    if (game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                    {
                        OutMessage xMessage = game._Network_CreateMessage();
                        xMessage.Write((byte)82);
                        xMessage.Write((byte)0);
                        xMessage.Write((int)this.xHairStylistView.xPreviewDisplay.xHairdo.enItemType);
                        game._Network_SendMessage(xMessage, 3, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                    }
                    else if (game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        OutMessage xMessage2 = game._Network_CreateMessage();
                        xMessage2.Write((byte)82);
                        xMessage2.Write((byte)0);
                        xMessage2.Write((int)this.xHairStylistView.xPreviewDisplay.xHairdo.enItemType);
                        xMessage2.Write(game.xLocalPlayer.iConnectionIdentifier);
                        game._Network_SendMessage(xMessage2, 3, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                    }
                }
            }
        }
        /// <summary>
        /// Buy-side input for every buying shop, including the furniture duplicator. It runs the
        /// category, grid and quantity layers described above, and then a second pass that handles
        /// layer changes and purchases.
        /// </summary>
        private void BuyInterface(LocalInputHelper xInputMenu)
        {
            SoundSystem theCore = Program.GetTheGame().xSoundSystem;
            // The duplicator cycles its own category list. Every other buy shop uses
            // lenAvailableCategories.
            List<InGameMenu.InventoryView.CategorySorting> sections = this.lenAvailableCategories;
            if (this.enCurrentMenu == ShopMenu.ShopType.FurnitureDuplicator)
            {
                sections = this.lenDuplicateCategories;
            }
            // In the category layer, Down and Up step through the sections with wraparound at both
            // ends.
            if (!this.bInContentWindow)
            {
                if (xInputMenu.Down.bPressed)
                {
                    theCore.PlayInterfaceCue("Menu_Move");

                    // If the current category isn't in the list, IndexOf gives -1. Down then lands
                    // on index 0, and Up lands on the last index.
                    int iCategoryIndex = sections.IndexOf(this.enSelectedCategory);
                    iCategoryIndex++;

                    if (iCategoryIndex >= sections.Count)
                    {
                        iCategoryIndex = 0;
                    }
                    
                    this.enSelectedCategory = sections[iCategoryIndex];

                    // Re-sorting refills lxCurrentDisplay for the new category, and the duplicator
                    // uses its own sort. The cursor and scroll are reset because the old position
                    // may lie beyond the new list.
                    if (this.enCurrentMenu != ShopMenu.ShopType.FurnitureDuplicator)
                        this.SortBuyView();
                    else
                        this.SortDuplicateView();
                    this.iShopPosition = 0;
                    this.iScrollOffset = 0;
                }
                else if (xInputMenu.Up.bPressed)
                {
                    theCore.PlayInterfaceCue("Menu_Move");

                    int iCategoryIndex = sections.IndexOf(this.enSelectedCategory);
                    iCategoryIndex--;
                    if (iCategoryIndex < 0)
                    {
                        iCategoryIndex = sections.Count - 1;
                    }
                    this.enSelectedCategory = sections[iCategoryIndex];

                    if (this.enCurrentMenu != ShopMenu.ShopType.FurnitureDuplicator)
                        this.SortBuyView();
                    else
                        this.SortDuplicateView();

                    this.iShopPosition = 0;
                    this.iScrollOffset = 0;
                }
            }
            else if (this.lxCurrentDisplay.Count > 1 || this.iHowMany > 0)
            {
                // Grid navigation uses the same five-column wrap and three-row scroll rules as the
                // haircut grid.
                if (this.iHowMany <= 0)
                {
                    if (xInputMenu.Down.bPressed)
                    {
                        theCore.PlayInterfaceCue("Menu_Move");
                        this.iShopPosition += 5;
                        if (this.iShopPosition >= this.lxCurrentDisplay.Count)
                        {
                            if ((this.iShopPosition / 5) == ((this.lxCurrentDisplay.Count - 1) / 5))
                            {
                                this.iShopPosition = this.lxCurrentDisplay.Count - 1;
                            }
                            else
                            {
                                this.iShopPosition -= ((((this.lxCurrentDisplay.Count - 1) / 5) + 1) * 5);
                            }
                        }
                        // This is the same scroll clamp as above: the selected row must stay
                        // within the three rows starting at iScrollOffset.
                        if ((this.iShopPosition / 5) > (this.iScrollOffset + 2))
                        {
                            this.iScrollOffset = (this.iShopPosition / 5) - 2;
                            if (this.iScrollOffset < 0)
                            {
                                this.iScrollOffset = 0;
                            }
                        }
                        else if ((this.iShopPosition / 5) < this.iScrollOffset)
                        {
                            this.iScrollOffset = this.iShopPosition / 5;
                        }
                        if (this.lxCurrentDisplay.Count > this.iShopPosition)
                        {
                            this.ChangeSelectedItem(this.lxCurrentDisplay[this.iShopPosition]);
                        }
                    }
                    if (xInputMenu.Up.bPressed)
                    {
                        theCore.PlayInterfaceCue("Menu_Move");
                        this.iShopPosition -= 5;
                        if (this.iShopPosition < 0)
                        {
                            this.iShopPosition += ((((this.lxCurrentDisplay.Count - 1) / 5) + 1) * 5);
                            if (this.iShopPosition >= this.lxCurrentDisplay.Count)
                            {
                                this.iShopPosition = this.lxCurrentDisplay.Count - 1;
                            }
                        }
                        if ((this.iShopPosition / 5) > (this.iScrollOffset + 2))
                        {
                            this.iScrollOffset = (this.iShopPosition / 5) - 2;
                            if (this.iScrollOffset < 0)
                            {
                                this.iScrollOffset = 0;
                            }
                        }
                        else if ((this.iShopPosition / 5) < this.iScrollOffset)
                        {
                            this.iScrollOffset = this.iShopPosition / 5;
                        }
                        if (this.lxCurrentDisplay.Count > this.iShopPosition)
                        {
                            this.ChangeSelectedItem(this.lxCurrentDisplay[this.iShopPosition]);
                        }
                    }
                    // Right wraps within the row, and on the last item it returns to the first
                    // slot of the last row.
                    if (xInputMenu.Right.bPressed)
                    {
                        theCore.PlayInterfaceCue("Menu_Move");
                        if ((this.iShopPosition + 1) >= this.lxCurrentDisplay.Count)
                        {
                            this.iShopPosition = ((this.lxCurrentDisplay.Count - 1) / 5) * 5;
                        }
                        else if ((this.iShopPosition % 5) < 4)
                        {
                            this.iShopPosition++;
                        }
                        else
                        {
                            this.iShopPosition -= 4;
                        }
                        if (this.lxCurrentDisplay.Count > this.iShopPosition)
                        {
                            this.ChangeSelectedItem(this.lxCurrentDisplay[this.iShopPosition]);
                        }
                    }
                    // Left from column 0 goes to column 4 of the same row, clamped to the last
                    // item when that row is short.
                    if (xInputMenu.Left.bPressed)
                    {
                        theCore.PlayInterfaceCue("Menu_Move");
                        if ((this.iShopPosition % 5) > 0)
                        {
                            this.iShopPosition--;
                        }
                        else
                        {
                            this.iShopPosition += 4;
                            if ((this.iShopPosition + 1) >= this.lxCurrentDisplay.Count)
                            {
                                this.iShopPosition = this.lxCurrentDisplay.Count - 1;
                            }
                        }
                        if (this.lxCurrentDisplay.Count > this.iShopPosition)
                        {
                            this.ChangeSelectedItem(this.lxCurrentDisplay[this.iShopPosition]);
                        }
                    }
                }
                else
                {
                    // The Archie shop and treasure maps skip quantity changes, so their prompt
                    // stays at the 1 set when it opened.
                    if (!this.bArchieShop && !this.xSelectedItem.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.TreasureMap))
                    {
                        // The old value is kept so a cue plays only when the quantity actually
                        // changes.
                        int iOldHowMany = this.iHowMany;
                        if (xInputMenu.Down.bPressed)
                        {
                            this.iHowMany -= 10;
                            if (this.iHowMany < 1)
                            {
                                this.iHowMany = 1;
                            }
                        }
                        // Up adds 10 and then applies the caps in order. The first cap is the
                        // affordable amount. In the buy-back shop the count sold is next. For
                        // health potions the result is limited so the player ends with at most 10,
                        // and UniqueInShop items are limited to 1. Example: holding 7 potions with
                        // 20 affordable, 1 becomes 11, stays 11 after the affordable cap, then
                        // becomes min(11, 3) = 3.
                        if (xInputMenu.Up.bPressed)
                        {
                            this.iHowMany += 10;
                            this.iHowMany = (int)MathHelper.Min(iHowMany, (float)this.GetAffordedAmount(this.xSelectedItem.xItemDescription));
                            if (this.bBuyBackShop)
                            {
                                int sold = CAS.LocalPlayer.xInventory.deniSoldItems[xSelectedItem.xItemDescription.enType];
                                if (this.iHowMany > sold)
                                    this.iHowMany = sold;
                            }
                            if (this.xSelectedItem.xItemDescription.enType == ItemCodex.ItemTypes._Consumable_HealthPotion)
                            {
                                this.iHowMany = (int)MathHelper.Min(iHowMany, (float)(10 - Program.GetTheGame().xLocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._Consumable_HealthPotion)));
                            }
                            else if (this.xSelectedItem.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.UniqueInShop))
                            {
                                this.iHowMany = (int)MathHelper.Min((float)this.iHowMany, 1);
                            }
                        }
                        // Left and Right step by one, with the same floor of 1 and the same caps
                        // as the ten-step moves.
                        if (xInputMenu.Left.bPressed)
                        {
                            this.iHowMany--;
                            if (this.iHowMany < 1)
                            {
                                this.iHowMany = 1;
                            }
                        }
                        if (xInputMenu.Right.bPressed)
                        {
                            this.iHowMany++;
                            this.iHowMany = (int)MathHelper.Min(iHowMany, (float)this.GetAffordedAmount(this.xSelectedItem.xItemDescription));
                            if (this.bBuyBackShop)
                            {
                                int sold = CAS.LocalPlayer.xInventory.deniSoldItems[xSelectedItem.xItemDescription.enType];
                                if (this.iHowMany > sold)
                                    this.iHowMany = sold;
                            }
                            if (this.xSelectedItem.xItemDescription.enType == ItemCodex.ItemTypes._Consumable_HealthPotion)
                            {
                                this.iHowMany = (int)MathHelper.Min(iHowMany, (float)(10 - Program.GetTheGame().xLocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._Consumable_HealthPotion)));
                            }
                            else if (this.xSelectedItem.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.UniqueInShop))
                            {
                                this.iHowMany = (int)MathHelper.Min((float)this.iHowMany, 1);
                            }
                        }
                        // Pressing against a limit leaves the value unchanged and plays no sound.
                        if (iOldHowMany != this.iHowMany)
                        {
                            theCore.PlayInterfaceCue("Menu_Move");
                        }
                    }
                }
            }
            // Layer changes are handled after navigation, so the Right press that opens the grid
            // is not also taken as a cursor move in that same call.
            if (!this.bInContentWindow)
            {
                if (xInputMenu.MenuBack.bPressed)
                {
                    // The furniture shops tell the housing shop they are closing before returning
                    // to the pre-menu.
                    if (this.enCurrentMenu == ShopMenu.ShopType.FurnitureStore || this.enCurrentMenu == ShopType.FurnitureDuplicator)
                    {
                        this.xHousingShop.OnMenuExit();
                    }
                    this.TransitionTo(ShopMenu.ShopType.PreMenu);
                    theCore.PlayInterfaceCue("Menu_Cancel");
                }
                if (xInputMenu.Action.bPressed || xInputMenu.Right.bPressed)
                {
                    // The grid opens only when the current category shows at least one item.
                    if (this.lxCurrentDisplay.Count > 0)
                    {
                        this.bInContentWindow = true;
                        theCore.PlayInterfaceCue("Menu_Changed");
                    }
                }
            }
            else if (this.iHowMany <= 0)
            {
                if (xInputMenu.MenuBack.bPressed)
                {
                    this.bInContentWindow = false;
                    theCore.PlayInterfaceCue("Menu_Cancel");
                }
                if (xInputMenu.Action.bPressed)
                {
                    // The quantity prompt opens at 1 only if at least one unit is affordable, and
                    // for health potions only while the player holds fewer than 10.
                    if (this.GetAffordedAmount(this.xSelectedItem.xItemDescription) > 0 && (((this.xSelectedItem.xItemDescription.enType != ItemCodex.ItemTypes._Consumable_HealthPotion) || (Program.GetTheGame().xLocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._Consumable_HealthPotion) < 10))))
                    {
                        this.iHowMany = 1;
                        theCore.PlayInterfaceCue("Menu_Changed");
                    }
                }

                // Furniture preview controls work in the grid layer. R1 on a gamepad or Tab on a
                // keyboard applies flooring or wallpaper to the preview, and for other furniture
                // it cycles the preview skin. Spell01 rotates the preview.
                if (this.enCurrentMenu == ShopType.FurnitureDuplicator || this.enCurrentMenu == ShopType.FurnitureStore)
                {
                    if (this.xSelectedItem != null && ((xInputMenu.enControlMode != LocalInputHelper.ControlMode.Keyboard && xInputMenu.R1.bPressed) || (xInputMenu.enControlMode == LocalInputHelper.ControlMode.Keyboard && xInputMenu.KeyPressed(Keys.Tab))))
                    {
                        if (this.xSelectedItem.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Furniture_Flooring))
                        {
                            this.xHousingShop.xPreviewDisplay.enOwnHouseFloor = this.xSelectedItem.xItemDescription.enType;
                            Program.game.xSoundSystem.PlayInterfaceCue("EquipGear");
                        }
                        else if (this.xSelectedItem.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Furniture_WallPaper))
                        {
                            this.xHousingShop.xPreviewDisplay.enOwnHouseWall = this.xSelectedItem.xItemDescription.enType;
                            Program.game.xSoundSystem.PlayInterfaceCue("EquipGear");
                        }
                        else
                        {
                            this.xHousingShop.xPreviewDisplay.NextSkin();
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Move");
                        }
                    }
                    if (this.xSelectedItem != null)
                    {
                        if (xInputMenu.Spell01.bPressed)
                        {
                            this.xHousingShop.xPreviewDisplay.RotateIfPossible();
                        }
                    }
                }
            }
            else
            {
                // In the quantity layer, MenuBack sets iHowMany to -1, which closes the prompt and
                // returns to the grid.
                if (xInputMenu.MenuBack.bPressed)
                {
                    this.iHowMany = -1;
                    theCore.PlayInterfaceCue("Menu_Cancel");
                }
                if (xInputMenu.Action.bPressed)
                {
                    PlayerView player = Program.GetTheGame().xLocalPlayer;
                    // The unit price comes from GetTrueBuyValue on the item's base value and is
                    // multiplied by the quantity. The gold is deducted before any item is handed
                    // over. With base 100 discounted to 90 and a quantity of 3, 270 is taken.
                    int iOldPrice = this.xSelectedItem.xItemDescription.iValue;
                    int price = this.GetTrueBuyValue(iOldPrice);
                    player.xInventory.SubtractMoney(price * this.iHowMany);

                    player.xJournalInfo.xQuestLog.UpdateCheck_ItemObtained(this.xSelectedItem.xItemDescription.enType, (ushort)this.iHowMany);
                    // The shown gold is refreshed from the inventory after the deduction.
                    player.xGUIStuff.iDisplayGold = player.xInventory.GetMoney();
                    theCore.PlayInterfaceCue("Buy_item");

                    // The replay records the quantity bought and the gold change as a negative
                    // number.
                    if (CAS.RecordingReplay != null)
                    {
                        CAS.RecordingReplay.RecordItemBoughtOrSold(this.xSelectedItem.xItemDescription.enType, (short)iHowMany, -(price * iHowMany));
                    }

                    // If auto-equip does not take the item, it is queued for the new-equipment
                    // notice instead.
                    if (!Program.game._Item_AutoEquip(this.xSelectedItem.xItemDescription.enType, player, true))
                    {
                        player.xGUIStuff.AddToNewEquipQueue(this.xSelectedItem.xItemDescription.enType);
                    }

                    // Delivery depends on the kind of item. Unique and Archie items add exactly
                    // one unit and leave the stock. Buy-back restores the count bought. Ordinary
                    // items add iHowMany. Treasure maps register a map instead.
                    if (this.xSelectedItem.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.UniqueInShop))
                    {
                        if (this.xSelectedItem.xItemDescription.enType == ItemCodex.ItemTypes._KeyItem_WhiteCarrot)
                        {
                            // The white carrot is also put into quickslot index 7.
                            Program.game._Item_TryToSetItemInQuickslot(ItemCodex.ItemTypes._KeyItem_WhiteCarrot, 7, true, true);
                        }
                        this.lxItemsInShop.Remove(this.xSelectedItem);
                        player.xInventory.AddItem(this.xSelectedItem.xItemDescription.enType, 1);
                        // The slot index is saved across SortBuyView and then clamped to the
                        // shorter list. Example: with 6 items, cursor 5 and one removed, the
                        // cursor becomes 4.
                        int iOldItemSelected = this.iShopPosition;
                        this.SortBuyView();
                        this.iShopPosition = iOldItemSelected;
                        if (this.iShopPosition >= this.lxCurrentDisplay.Count)
                        {
                            this.iShopPosition = this.lxCurrentDisplay.Count - 1;
                        }
                        // When the category is emptied, the screen leaves the grid, returns to the
                        // pre-menu, removes 0 from liEntries and selects whatever entry is now
                        // first.
                        if (this.lxCurrentDisplay.Count > 0)
                        {
                            this.xSelectedItem = this.lxCurrentDisplay[this.iShopPosition];
                        }
                        else if (this.bInContentWindow)
                        {
                            this.bInContentWindow = false;
                            this.xSelectedItem = null;

                            this.TransitionTo(ShopType.PreMenu);

                            liEntries.Remove(0);
                            iPreMenuSelection = liEntries[0];
                        }
                    }
                    else if (this.bArchieShop)
                    {
                        this.lxItemsInShop.Remove(this.xSelectedItem);
                        // The persistent "archie" counter goes up after the charge.
                        // GetTrueBuyValue prices the next Archie item at 30000 + 20000 × counter,
                        // so a counter of 0 costs 30000 and the next item costs 50000.
                        float archiePrice = CAS.LocalPlayer.dsfArbitraryPersistentCharacterValues["archie"];
                        archiePrice += 1;
                        CAS.LocalPlayer.dsfArbitraryPersistentCharacterValues["archie"] = archiePrice;
                        player.xInventory.AddItem(this.xSelectedItem.xItemDescription.enType, 1);
                        int iOldItemSelected = this.iShopPosition;
                        this.SortBuyView();
                        this.iShopPosition = iOldItemSelected;
                        if (this.iShopPosition >= this.lxCurrentDisplay.Count)
                        {
                            this.iShopPosition = this.lxCurrentDisplay.Count - 1;
                        }
                        if (this.lxCurrentDisplay.Count > 0)
                        {
                            this.xSelectedItem = this.lxCurrentDisplay[this.iShopPosition];
                        }
                        else if (this.bInContentWindow)
                        {
                            // Here an emptied list closes the grid and resets the pre-menu
                            // selection, but TransitionTo is not called.
                            this.bInContentWindow = false;
                            this.xSelectedItem = null;

                            liEntries.Remove(0);
                            iPreMenuSelection = liEntries[0];
                        }
                    }
                    else if (bBuyBackShop)
                    {
                        // Buy-back returns the items and lowers the sold count. When the count
                        // reaches zero or less, the record and the stock entry are both removed.
                        player.xInventory.AddItem(this.xSelectedItem.xItemDescription.enType, iHowMany);
                        player.xInventory.RemoveFromAmountSold(this.xSelectedItem.xItemDescription.enType, iHowMany);

                        if (player.xInventory.GetAmountSold(this.xSelectedItem.xItemDescription.enType) <= 0)
                        {
                            player.xInventory.deniSoldItems.Remove(this.xSelectedItem.xItemDescription.enType);
                            this.lxItemsInShop.Remove(this.xSelectedItem);
                            int iOldItemSelected = this.iShopPosition;
                            this.SortBuyView();
                            this.iShopPosition = iOldItemSelected;
                            if (this.iShopPosition >= this.lxCurrentDisplay.Count)
                            {
                                this.iShopPosition = this.lxCurrentDisplay.Count - 1;
                            }
                            if (this.lxCurrentDisplay.Count > 0)
                            {
                                this.xSelectedItem = this.lxCurrentDisplay[this.iShopPosition];
                            }
                            else if (this.bInContentWindow)
                            {
                                this.bInContentWindow = false;
                                this.xSelectedItem = null;

                                liEntries.Remove(0);
                                iPreMenuSelection = liEntries[0];
                            }
                        }
                    }
                    else if (!this.xSelectedItem.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.TreasureMap))
                    {
                        // An ordinary purchase adds the whole chosen quantity.
                        player.xInventory.AddItem(this.xSelectedItem.xItemDescription.enType, this.iHowMany);
                    }
                    else
                    {
                        // Instead of AddItem, a treasure map registers its map ID and writes an
                        // inventory entry with amount 0 directly. The current level's local maps
                        // are then reloaded after the stock is re-sorted.
                        Program.game._TreasureMap_RegisterMap(TreasureMapEntry.ItemTypeToMapID(this.xSelectedItem.xItemDescription.enType));
                        player.xInventory.denxInventory[this.xSelectedItem.xItemDescription.enType] = new Inventory.DisplayItem(0, Inventory.DisplayItem.PickupNumberPool, this.xSelectedItem.xItemDescription);
                        this.lxItemsInShop.Remove(this.xSelectedItem);
                        int iOldItemSelected = this.iShopPosition;
                        this.SortBuyView();
                        this.iShopPosition = iOldItemSelected;
                        if (this.iShopPosition >= this.lxCurrentDisplay.Count)
                        {
                            this.iShopPosition = this.lxCurrentDisplay.Count - 1;
                        }
                        if (this.lxCurrentDisplay.Count > 0)
                        {
                            this.xSelectedItem = this.lxCurrentDisplay[this.iShopPosition];
                        }
                        else if (this.bInContentWindow)
                        {
                            this.bInContentWindow = false;
                            this.xSelectedItem = null;
                        }
                        Program.game._Level_LoadLocalMaps(Program.game.xLevelMaster.xCurrentLevel);
                    }
                    // Buying from this NPC while The Remedy is active and its first objective is
                    // open closes the whole shop.
                    if (enOwnerNPC == NPCCodex.NPCTypes.Winterland_Ent_Bark && CAS.IsQuestActive(Quests.QuestCodex.QuestID._SideQuest_TheRemedy) &&
                        !CAS.IsQuestObjectiveCompleted(Quests.QuestCodex.QuestID._SideQuest_TheRemedy, 0))
                    {
                        ExitShop();
                    }
                    // Every purchase path ends by closing the quantity prompt.
                    this.iHowMany = -1;
                }
            }
        }

        /// <summary>
        /// Returns the unit buy price derived from a base value. The card discount is applied
        /// first, then the roguelike treat discount, each step truncating to int. Archie pricing
        /// then replaces the result outright, buy-back doubles whatever came before, and the price
        /// is never below 1. If both discounts were 10 percent, base 1000 would give 900 and then
        /// 810.
        /// </summary>
        public int GetTrueBuyValue(int iBaseValue)
        {
            int trueValue = iBaseValue;

            // The store discount applies only once the player's card album holds the GiftBoxMelee
            // card.
            if (CAS.LocalPlayer.xJournalInfo.henCardAlbum.Contains(EnemyCodex.EnemyTypes.GiftBoxMelee))
                trueValue = (int)(trueValue * (1f - SpellVariable.Get(SpellVariable.Handle.Card_Gift_StoreDiscount) / 100f));

            // The treat discount applies only in roguelike mode during an active run.
            if (CAS.GameMode == StateMaster.GameModes.RogueLike && CAS.RogueLikeSession.bInRun)
            {
                if (CAS.WorldRogueLikeData.IsTreatCurseEquipped(RogueLikeMode.TreatsCurses.Treat_CheaperStores))
                    trueValue = (int)(trueValue * (1f - SpellVariable.Get(SpellVariable.Handle.Misc_Treat_Shop_CostReductionInPCT) / 100f));
            }

            if (bArchieShop)
            {
                // The Archie price ignores both the base value and any discount and depends only
                // on the persistent counter.
                trueValue = 30000 + 20000 * (int)CAS.LocalPlayer.dsfArbitraryPersistentCharacterValues["archie"];
            }
            if (bBuyBackShop)
            {
                // Buy-back doubles the value computed up to this point.
                trueValue *= 2;
            }

            // A price of zero or less from truncation or heavy discounts becomes 1, so a purchase
            // always costs something.
            if (trueValue <= 0)
            {
                trueValue = 1;
            }

            return trueValue;
        }

        /// <summary>
        /// Sell-side input uses the same three layers as buying, with lenSellCategories and
        /// SortSellView. Grid navigation here is not limited to lists of more than one item.
        /// </summary>
        private void SellInterface(LocalInputHelper xInputMenu)
        {
            SoundSystem theCore = Program.GetTheGame().xSoundSystem;
            if (!this.bInContentWindow)
            {
                if (xInputMenu.Down.bPressed)
                {
                    theCore.PlayInterfaceCue("Menu_Move");
                    // As in the buy screen, a missing category makes IndexOf give -1, so Down
                    // selects the first category and Up selects the last.
                    int iCategoryIndex = this.lenSellCategories.IndexOf(this.enSelectedCategory);
                    iCategoryIndex++;
                    if (iCategoryIndex >= this.lenSellCategories.Count)
                    {
                        iCategoryIndex = 0;
                    }
                    this.enSelectedCategory = this.lenSellCategories[iCategoryIndex];
                    this.SortSellView();
                    this.iShopPosition = 0;
                    this.iScrollOffset = 0;
                }
                else if (xInputMenu.Up.bPressed)
                {
                    theCore.PlayInterfaceCue("Menu_Move");
                    int iCategoryIndex = this.lenSellCategories.IndexOf(this.enSelectedCategory);
                    iCategoryIndex--;
                    if (iCategoryIndex < 0)
                    {
                        iCategoryIndex = this.lenSellCategories.Count - 1;
                    }
                    this.enSelectedCategory = this.lenSellCategories[iCategoryIndex];
                    this.SortSellView();
                    this.iShopPosition = 0;
                    this.iScrollOffset = 0;
                }
            }
            else if (this.iHowMany <= 0)
            {
                // The grid uses the same five-column wrap and three-row scroll rules as the other
                // screens.
                if (xInputMenu.Down.bPressed)
                {
                    theCore.PlayInterfaceCue("Menu_Move");
                    this.iShopPosition += 5;
                    if (this.iShopPosition >= this.lxCurrentDisplay.Count)
                    {
                        if ((this.iShopPosition / 5) == ((this.lxCurrentDisplay.Count - 1) / 5))
                        {
                            this.iShopPosition = this.lxCurrentDisplay.Count - 1;
                        }
                        else
                        {
                            this.iShopPosition -= ((((this.lxCurrentDisplay.Count - 1) / 5) + 1) * 5);
                        }
                    }
                    if ((this.iShopPosition / 5) > (this.iScrollOffset + 2))
                    {
                        this.iScrollOffset = (this.iShopPosition / 5) - 2;
                        if (this.iScrollOffset < 0)
                        {
                            this.iScrollOffset = 0;
                        }
                    }
                    else if ((this.iShopPosition / 5) < this.iScrollOffset)
                    {
                        this.iScrollOffset = this.iShopPosition / 5;
                    }
                    if (this.lxCurrentDisplay.Count > this.iShopPosition)
                    {
                        this.ChangeSelectedItem(this.lxCurrentDisplay[this.iShopPosition]);
                    }
                }
                if (xInputMenu.Up.bPressed)
                {
                    theCore.PlayInterfaceCue("Menu_Move");
                    this.iShopPosition -= 5;
                    if (this.iShopPosition < 0)
                    {
                        this.iShopPosition += ((((this.lxCurrentDisplay.Count - 1) / 5) + 1) * 5);
                        if (this.iShopPosition >= this.lxCurrentDisplay.Count)
                        {
                            this.iShopPosition = this.lxCurrentDisplay.Count - 1;
                        }
                    }
                    if ((this.iShopPosition / 5) > (this.iScrollOffset + 2))
                    {
                        this.iScrollOffset = (this.iShopPosition / 5) - 2;
                        if (this.iScrollOffset < 0)
                        {
                            this.iScrollOffset = 0;
                        }
                    }
                    else if ((this.iShopPosition / 5) < this.iScrollOffset)
                    {
                        this.iScrollOffset = this.iShopPosition / 5;
                    }
                    if (this.lxCurrentDisplay.Count > this.iShopPosition)
                    {
                        this.ChangeSelectedItem(this.lxCurrentDisplay[this.iShopPosition]);
                    }
                }
                // Right wraps within the row, or jumps to the start of the last row when it is on
                // the last item.
                if (xInputMenu.Right.bPressed)
                {
                    theCore.PlayInterfaceCue("Menu_Move");
                    if ((this.iShopPosition + 1) >= this.lxCurrentDisplay.Count)
                    {
                        this.iShopPosition = ((this.lxCurrentDisplay.Count - 1) / 5) * 5;
                    }
                    else if ((this.iShopPosition % 5) < 4)
                    {
                        this.iShopPosition++;
                    }
                    else
                    {
                        this.iShopPosition -= 4;
                    }
                    if (this.lxCurrentDisplay.Count > this.iShopPosition)
                    {
                        this.ChangeSelectedItem(this.lxCurrentDisplay[this.iShopPosition]);
                    }
                }
                if (xInputMenu.Left.bPressed)
                {
                    theCore.PlayInterfaceCue("Menu_Move");
                    if ((this.iShopPosition % 5) > 0)
                    {
                        this.iShopPosition--;
                    }
                    else
                    {
                        this.iShopPosition += 4;
                        if ((this.iShopPosition + 1) >= this.lxCurrentDisplay.Count)
                        {
                            this.iShopPosition = this.lxCurrentDisplay.Count - 1;
                        }
                    }
                    if (this.lxCurrentDisplay.Count > this.iShopPosition)
                    {
                        this.ChangeSelectedItem(this.lxCurrentDisplay[this.iShopPosition]);
                    }
                }
            }
            else
            {
                // The sell quantity stays between 1 and the number held, with no other caps.
                int iOldHowMany = this.iHowMany;
                if (xInputMenu.Down.bPressed)
                {
                    this.iHowMany -= 10;
                    if (this.iHowMany < 1)
                    {
                        this.iHowMany = 1;
                    }
                }
                if (xInputMenu.Up.bPressed)
                {
                    this.iHowMany += 10;
                    this.iHowMany = (int)MathHelper.Min(iHowMany, (float)Program.GetTheGame().xLocalPlayer.xInventory.GetAmount(this.xSelectedItem.xItemDescription.enType));
                }
                if (xInputMenu.Left.bPressed)
                {
                    this.iHowMany--;
                    if (this.iHowMany < 1)
                    {
                        this.iHowMany = 1;
                    }
                }
                if (xInputMenu.Right.bPressed)
                {
                    this.iHowMany++;
                    this.iHowMany = (int)MathHelper.Min(iHowMany, (float)Program.GetTheGame().xLocalPlayer.xInventory.GetAmount(this.xSelectedItem.xItemDescription.enType));
                }
                if (iOldHowMany != this.iHowMany)
                {
                    theCore.PlayInterfaceCue("Menu_Move");
                }
            }
            if (!this.bInContentWindow)
            {
                if (xInputMenu.MenuBack.bPressed)
                {
                    this.TransitionTo(ShopType.PreMenu);
                    theCore.PlayInterfaceCue("Menu_Cancel");
                }
                // Only Action opens the sell grid; Right does not, unlike the buy screen.
                if (xInputMenu.Action.bPressed)
                {
                    if (this.lxCurrentDisplay.Count > 0)
                    {
                        this.bInContentWindow = true;
                        theCore.PlayInterfaceCue("Menu_Change");
                    }
                }
            }
            else if (this.iHowMany <= 0)
            {
                if (xInputMenu.MenuBack.bPressed)
                {
                    this.bInContentWindow = false;
                    theCore.PlayInterfaceCue("Menu_Cancel");
                }
                // The sell quantity prompt always opens at 1, with no precondition.
                if (xInputMenu.Action.bPressed)
                {
                    theCore.PlayInterfaceCue("Menu_Change");
                    this.iHowMany = 1;
                }
            }
            else
            {
                if (xInputMenu.MenuBack.bPressed)
                {
                    this.iHowMany = -1;
                    theCore.PlayInterfaceCue("Menu_Cancel");
                }
                if (xInputMenu.Action.bPressed)
                {
                    PlayerView xOwner = Program.GetTheGame().xLocalPlayer;

                    // The per-unit payout is the base value times fSellPenalty, times
                    // RogueLikeEquipmentSellPenalty for equippable items in roguelike mode,
                    // truncated to int. If both factors were 0.5, a value of 200 would pay 50. A
                    // payout of 0 or less becomes 1.
                    int iGetCoin = (int)(this.xSelectedItem.xItemDescription.iValue * this.fSellPenalty * ((CAS.GameMode == StateMaster.GameModes.RogueLike && this.xSelectedItem.xItemDescription.IsEquippable()) ? ShopMenu.RogueLikeEquipmentSellPenalty : 1f));

                    if (iGetCoin <= 0)
                    {
                        iGetCoin = 1;
                    }

                    // The sold count is raised first, which is what the buy-back shop reads later.
                    // Gold is then added, the items removed and the quest log told of the loss.
                    xOwner.xInventory.AddToAmountSold(this.xSelectedItem.xItemDescription.enType, iHowMany);
                    xOwner.xInventory.AddMoney(iGetCoin * this.iHowMany);
                    xOwner.xInventory.RemoveItem(this.xSelectedItem.xItemDescription.enType, this.iHowMany);
                    xOwner.xJournalInfo.xQuestLog.UpdateCheck_ItemLost(this.xSelectedItem.xItemDescription.enType);

                    if (CAS.RecordingReplay != null)
                    {
                        // The replay records a negative quantity and a positive gold change, the
                        // reverse of a purchase.
                        CAS.RecordingReplay.RecordItemBoughtOrSold(this.xSelectedItem.xItemDescription.enType, (short)(-iHowMany), iGetCoin * iHowMany);
                    }

                    xOwner.xGUIStuff.iDisplayGold = xOwner.xInventory.GetMoney();
                    theCore.PlayInterfaceCue("Buy_item");
                    // If none of the item is left, it is unequipped from both its normal slot and
                    // its style-only slot.
                    if (xOwner.xInventory.GetAmount(this.xSelectedItem.xItemDescription.enType) < 1)
                    {
                        if (xOwner.xEquipment.IsItemEquipped_NoStyle(this.xSelectedItem.xItemDescription.enType))
                        {
                            UnequipItemByDescription(xSelectedItem.xItemDescription, false);
                        }
                        if (xOwner.xEquipment.IsItemEquipped_StyleOnly(this.xSelectedItem.xItemDescription.enType))
                        {
                            UnequipItemByDescription(xSelectedItem.xItemDescription, true);
                        }
                    }
                    else if ((this.xSelectedItem.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Accessory) &&
                        (xOwner.xInventory.GetAmount(this.xSelectedItem.xItemDescription.enType) < 2) &&
                        (xOwner.xEquipment.xAccessoryA != null) && (xOwner.xEquipment.xAccessoryA.enItemType == this.xSelectedItem.xItemDescription.enType) && (xOwner.xEquipment.xAccessoryB != null &&
                        (xOwner.xEquipment.xAccessoryB.enItemType == this.xSelectedItem.xItemDescription.enType))))
                    {
                        // If the same accessory is worn in both slots and fewer than two remain,
                        // accessory slot B is cleared. Example: holding 2 with both slots
                        // equipped, selling 1 leaves 1, so B is emptied.
                        Program.GetTheGame()._Item_Equipped(ItemCodex.ItemTypes.Null, Equipment.EquipSlot.AccessoryB, xOwner, true);
                    }
                    // The prompt closes and the list is re-sorted with the cursor restored and
                    // clamped. If the category is now empty, the grid closes and nothing stays
                    // selected.
                    this.iHowMany = -1;
                    int iOldItemSelected = this.iShopPosition;
                    this.SortSellView();
                    this.iShopPosition = iOldItemSelected;
                    if (this.iShopPosition >= this.lxCurrentDisplay.Count)
                    {
                        this.iShopPosition = this.lxCurrentDisplay.Count - 1;
                    }
                    if (this.lxCurrentDisplay.Count > 0)
                    {
                        this.ChangeSelectedItem(this.lxCurrentDisplay[this.iShopPosition]);
                    }
                    else if (this.bInContentWindow)
                    {
                        this.bInContentWindow = false;
                        this.xSelectedItem = null;
                    }
                }
            }
        }
    }
}
