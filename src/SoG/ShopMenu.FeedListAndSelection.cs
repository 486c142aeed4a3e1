/*
 * Builds the lists and selection state behind the shop menu's pet feeding, furniture duplication,
 * hair stylist and item preview views. SortFeedView filters the local player's inventory down to
 * held pet food of the bonus kind chosen in xPetMenu and selects the strongest entry.
 * FindDuplicatableItems gathers duplicable furniture and derives the category tabs to offer. The
 * ChangeSelectedItem overloads feed the current preview: colors and hairdos go to the hair stylist
 * preview, recipes are wrapped as display items, and display items drive the housing preview, the
 * bottom help bar and the equipment comparison pairs. xSelectedItem, xPreviewPair and
 * xPreviewPairSecondary are the shared state these methods keep in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public partial class ShopMenu
    {
        /// <summary>
        /// Rebuilds lxCurrentDisplay from the inventory and resets the selection to its first
        /// entry. Entries with iAmount of zero or less are dropped up front. iMenuSelection 0 to 4
        /// picks HP, SP, Damage, Crit or Speed food. For any other value no food filter is added,
        /// so every held item is listed, unsorted.
        /// </summary>
        public void SortFeedView()
        {
            // The queries in this method are deferred, so the inventory is only read and sorted
            // when the result is materialized into lxCurrentDisplay further down.
            var xFilteredDictionary = from entry in Program.GetTheGame().xLocalPlayer.xInventory.denxInventory
                                      where entry.Value.iAmount > 0
                                      select entry;

            // In each branch the PetFood category test comes before the denxFoodInfo lookup, and
            // && short-circuits, so items that are not pet food are never looked up there.
            if (xPetMenu.iMenuSelection == 0)
            {
                // Sorting by descending bonus puts the strongest food first. For example, HP foods
                // with bonus values 10, 30 and 20 come out in the order 30, 20, 10.
                xFilteredDictionary = from entry in xFilteredDictionary
                                      where (entry.Value.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.PetFood) == true) && (PetCodex.denxFoodInfo[entry.Value.xItemDescription.enType].enBonusType == PetInfo.PetBonus.HP)
                                      orderby PetCodex.denxFoodInfo[entry.Value.xItemDescription.enType].iBonusValue descending
                                      select entry;
            }
            else if (xPetMenu.iMenuSelection == 1)
            {
                xFilteredDictionary = from entry in xFilteredDictionary
                                      where (entry.Value.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.PetFood) == true) && (PetCodex.denxFoodInfo[entry.Value.xItemDescription.enType].enBonusType == PetInfo.PetBonus.SP)
                                      orderby PetCodex.denxFoodInfo[entry.Value.xItemDescription.enType].iBonusValue descending
                                      select entry;
            }
            else if (xPetMenu.iMenuSelection == 2)
            {
                xFilteredDictionary = from entry in xFilteredDictionary
                                      where (entry.Value.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.PetFood) == true) && (PetCodex.denxFoodInfo[entry.Value.xItemDescription.enType].enBonusType == PetInfo.PetBonus.Damage)
                                      orderby PetCodex.denxFoodInfo[entry.Value.xItemDescription.enType].iBonusValue descending
                                      select entry;
            }
            else if (xPetMenu.iMenuSelection == 3)
            {
                xFilteredDictionary = from entry in xFilteredDictionary
                                      where (entry.Value.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.PetFood) == true) && (PetCodex.denxFoodInfo[entry.Value.xItemDescription.enType].enBonusType == PetInfo.PetBonus.Crit)
                                      orderby PetCodex.denxFoodInfo[entry.Value.xItemDescription.enType].iBonusValue descending
                                      select entry;
            }
            else if (xPetMenu.iMenuSelection == 4)
            {
                xFilteredDictionary = from entry in xFilteredDictionary
                                      where (entry.Value.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.PetFood) == true) && (PetCodex.denxFoodInfo[entry.Value.xItemDescription.enType].enBonusType == PetInfo.PetBonus.Speed)
                                      orderby PetCodex.denxFoodInfo[entry.Value.xItemDescription.enType].iBonusValue descending
                                      select entry;
            }

            // Only the DisplayItem values are kept, because the list holds what the menu shows and
            // what ChangeSelectedItem takes.
            lxCurrentDisplay = (from pair in xFilteredDictionary.ToDictionary(pair => pair.Key, pair => pair.Value)
                                select pair.Value).ToList();

            // Selecting index 0 picks the highest bonus food, and going through ChangeSelectedItem
            // also sets up the preview pairs. The empty branch sets xSelectedItem directly, so the
            // preview pairs keep whatever they held before.
            if (lxCurrentDisplay.Count > 0)
                ChangeSelectedItem(lxCurrentDisplay[0]);
            else
            {
                xSelectedItem = null;
            }
        }

        /// <summary>
        /// Fills lxDuplicatableItems with every inventory entry in the Furniture_Duplicable
        /// category, with no check on iAmount, unlike SortFeedView. It then rebuilds
        /// lenDuplicateCategories, the tab list that always starts with All.
        /// </summary>
        public void FindDuplicatableItems()
        {
            //Get all the items.
            var xFilteredDictionary = from entry in Program.GetTheGame().xLocalPlayer.xInventory.denxInventory
                                      select entry;

            //Only accept things with duplicable.
            xFilteredDictionary = from entry in xFilteredDictionary
                                  where (entry.Value.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Furniture_Duplicable) == true)
                                  select entry;

            //Copy away the dictionaried things to optimize the data type.
            lxDuplicatableItems = (from pair in xFilteredDictionary.ToDictionary(pair => pair.Key,
                                                       pair => pair.Value)
                                   select pair.Value).ToList();

            //Find every existing categories in the duplicatable items.
            HashSet<InGameMenu.InventoryView.CategorySorting> denxCategories = new HashSet<InGameMenu.InventoryView.CategorySorting>();

            // The checks are independent ifs, not an else-if chain, so one item can add several
            // categories. The HashSet makes repeats from many items harmless.
            for (int i = 0; i < lxDuplicatableItems.Count; i++)
            {
                if (lxDuplicatableItems[i].xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Accessory) == true)
                    denxCategories.Add(InGameMenu.InventoryView.CategorySorting.Accessories);
                if (lxDuplicatableItems[i].xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Armor) == true)
                    denxCategories.Add(InGameMenu.InventoryView.CategorySorting.Armor);
                if (lxDuplicatableItems[i].xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Hat) == true)
                    denxCategories.Add(InGameMenu.InventoryView.CategorySorting.Hats);
                if (lxDuplicatableItems[i].xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Misc) == true)
                    denxCategories.Add(InGameMenu.InventoryView.CategorySorting.Misc);
                if (lxDuplicatableItems[i].xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.OneHandedWeapon) == true)
                    denxCategories.Add(InGameMenu.InventoryView.CategorySorting.OneHanded);
                if (lxDuplicatableItems[i].xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.TwoHandedWeapon) == true)
                    denxCategories.Add(InGameMenu.InventoryView.CategorySorting.TwoHanded);
                if (lxDuplicatableItems[i].xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Usable) == true)
                    denxCategories.Add(InGameMenu.InventoryView.CategorySorting.Consumables);
                if (lxDuplicatableItems[i].xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Shoes) == true)
                    denxCategories.Add(InGameMenu.InventoryView.CategorySorting.Shoes);
                if (lxDuplicatableItems[i].xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Shield) == true)
                    denxCategories.Add(InGameMenu.InventoryView.CategorySorting.Shields);
                if (lxDuplicatableItems[i].xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Facegear) == true)
                    denxCategories.Add(InGameMenu.InventoryView.CategorySorting.Facegear);
                if (lxDuplicatableItems[i].xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.KeyItem) == true)
                    denxCategories.Add(InGameMenu.InventoryView.CategorySorting.KeyItems);

                // Furniture categories are only collected when the shop owner is
                // Evergrind_Carpenter. For any other owner none of the furniture tabs below can
                // match, and lenDuplicateCategories ends up holding only All.
                if (enOwnerNPC == NPCCodex.NPCTypes.Evergrind_Carpenter)
                {
                    if (lxDuplicatableItems[i].xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Furniture_WallPaper) == true)
                        denxCategories.Add(InGameMenu.InventoryView.CategorySorting.Furniture_WallPapers);
                    if (lxDuplicatableItems[i].xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Furniture_WallDecoration) == true)
                        denxCategories.Add(InGameMenu.InventoryView.CategorySorting.Furniture_WallDecor);
                    if (lxDuplicatableItems[i].xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Furniture_Flooring) == true)
                        denxCategories.Add(InGameMenu.InventoryView.CategorySorting.Furniture_Floors);
                    if (lxDuplicatableItems[i].xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Furniture_Bigstuff) == true)
                        denxCategories.Add(InGameMenu.InventoryView.CategorySorting.Furniture_BigStuff);
                    if (lxDuplicatableItems[i].xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Furniture_Carpet) == true)
                        denxCategories.Add(InGameMenu.InventoryView.CategorySorting.Furniture_Carpets);
                    if (lxDuplicatableItems[i].xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Furniture_Chair) == true)
                        denxCategories.Add(InGameMenu.InventoryView.CategorySorting.Furniture_Chairs);
                    if (lxDuplicatableItems[i].xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Furniture_Decoration) == true)
                        denxCategories.Add(InGameMenu.InventoryView.CategorySorting.Furniture_Decoration);
                    if (lxDuplicatableItems[i].xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Furniture_Surface) == true)
                        denxCategories.Add(InGameMenu.InventoryView.CategorySorting.Furniture_Surfaces);
                }
            }

            // The list is cleared first so that repeated calls do not pile up tabs. All always
            // comes first.
            lenDuplicateCategories.Clear();
            lenDuplicateCategories.Add(InGameMenu.InventoryView.CategorySorting.All);

            // The order of these checks, not the order of the items, fixes the tab order:
            // BigStuff, Surfaces, Decoration, Chairs, WallDecor, Carpets, Floors, WallPapers. For
            // example, items tagged Chair and Flooring give All, Furniture_Chairs,
            // Furniture_Floors.
            if (denxCategories.Contains(InGameMenu.InventoryView.CategorySorting.Furniture_BigStuff) == true)
                lenDuplicateCategories.Add(InGameMenu.InventoryView.CategorySorting.Furniture_BigStuff);
            if (denxCategories.Contains(InGameMenu.InventoryView.CategorySorting.Furniture_Surfaces) == true)
                lenDuplicateCategories.Add(InGameMenu.InventoryView.CategorySorting.Furniture_Surfaces);
            if (denxCategories.Contains(InGameMenu.InventoryView.CategorySorting.Furniture_Decoration) == true)
                lenDuplicateCategories.Add(InGameMenu.InventoryView.CategorySorting.Furniture_Decoration);
            if (denxCategories.Contains(InGameMenu.InventoryView.CategorySorting.Furniture_Chairs) == true)
                lenDuplicateCategories.Add(InGameMenu.InventoryView.CategorySorting.Furniture_Chairs);
            if (denxCategories.Contains(InGameMenu.InventoryView.CategorySorting.Furniture_WallDecor) == true)
                lenDuplicateCategories.Add(InGameMenu.InventoryView.CategorySorting.Furniture_WallDecor);
            if (denxCategories.Contains(InGameMenu.InventoryView.CategorySorting.Furniture_Carpets) == true)
                lenDuplicateCategories.Add(InGameMenu.InventoryView.CategorySorting.Furniture_Carpets);
            if (denxCategories.Contains(InGameMenu.InventoryView.CategorySorting.Furniture_Floors) == true)
                lenDuplicateCategories.Add(InGameMenu.InventoryView.CategorySorting.Furniture_Floors);
            if (denxCategories.Contains(InGameMenu.InventoryView.CategorySorting.Furniture_WallPapers) == true)
                lenDuplicateCategories.Add(InGameMenu.InventoryView.CategorySorting.Furniture_WallPapers);
        }

        /// <summary>
        /// Applies a color to one slot of the hair stylist preview, picked by
        /// iSelectedColorCategory: 0 hair, 1 poncho, 2 shirt, 3 pants. Any other value changes
        /// nothing.
        /// </summary>
        public void ChangeSelectedItem(PlayerPalette.PonchoColors enColor)
        {
            if (xHairStylistView.iSelectedColorCategory == 0)
            {
                xHairStylistView.xPreviewDisplay.xClothingSet.enHairColor = enColor;
                // Hair uses a ready palette looked up by color and fed to its own shader input,
                // av4ShaderHairColorFeed.
                xHairStylistView.xPreviewDisplay.av4ShaderHairColorFeed = PlayerPalette.denHairPalettes[enColor].av4Palette;
            }
            else if (xHairStylistView.iSelectedColorCategory == 1)
            {
                xHairStylistView.xPreviewDisplay.xClothingSet.enPonchoColor = enColor;
                // The clothing slots share one recolor array built from the whole clothing set.
                // The color field has to be set before CreateRecolorArray runs, or the array would
                // still carry the old color.
                xHairStylistView.xPreviewDisplay.av4ShaderFeed = RenderMaster.CreateRecolorArray(xHairStylistView.xPreviewDisplay.xClothingSet);
            }
            else if (xHairStylistView.iSelectedColorCategory == 2)
            {
                xHairStylistView.xPreviewDisplay.xClothingSet.enShirtColor = enColor;
                xHairStylistView.xPreviewDisplay.av4ShaderFeed = RenderMaster.CreateRecolorArray(xHairStylistView.xPreviewDisplay.xClothingSet);
            }
            else if (xHairStylistView.iSelectedColorCategory == 3)
            {
                xHairStylistView.xPreviewDisplay.xClothingSet.enPantColor = enColor;
                xHairStylistView.xPreviewDisplay.av4ShaderFeed = RenderMaster.CreateRecolorArray(xHairStylistView.xPreviewDisplay.xClothingSet);
            }
        }
        /// <summary>
        /// Only the preview's hair changes here. xSelectedItem and the preview pairs are left
        /// untouched.
        /// </summary>
        public void ChangeSelectedItem(HairdoDisplay xHairdoDisplay)
        {
            xHairStylistView.xPreviewDisplay.ChangeHair(xHairdoDisplay.enType);
        }

        /// <summary>
        /// Wraps the recipe's result as a DisplayItem whose amount is how many of that item type
        /// the player already holds, with 0u as the second argument. Recipes then go through the
        /// same preview logic as plain items. For example, holding 3 of the crafted item gives a
        /// DisplayItem with amount 3.
        /// </summary>
        public void ChangeSelectedItem(Crafting.CraftSystem.DisplayRecipe xItem)
        {
            ChangeSelectedItem(new Inventory.DisplayItem(Program.GetTheGame().xLocalPlayer.xInventory.GetAmount(xItem.xRecipe.xItemDescription.enType), 0u, xItem.xRecipe.xItemDescription));
        }
        /// <summary>
        /// Central selection setter. Passing null clears both comparison pairs. Otherwise it
        /// updates the housing preview and help bar for furniture shops and builds equipment
        /// comparison pairs for gear.
        /// </summary>
        public void ChangeSelectedItem(Inventory.DisplayItem xItem)
        {
            xSelectedItem = xItem;

            //If this I beam is now empty, clear any stored varaibles related to it.
            if (xSelectedItem == null)
            {
                xPreviewPair = null;
                xPreviewPairSecondary = null;
            }
            else
            {
                // Checking enTransitionTo as well lets the furniture preview and help bar be
                // prepared while the menu is still moving into a furniture store or duplicator.
                if (enCurrentMenu == ShopType.FurnitureStore || enCurrentMenu == ShopType.FurnitureDuplicator ||
                    enTransitionTo == ShopType.FurnitureStore || enTransitionTo == ShopType.FurnitureDuplicator)
                {
                    //Create the bottom helpbar depending on the item being viewed.
                    List<InGameMenu.HelpBarBotEntry> denxEntries = new List<InGameMenu.HelpBarBotEntry>();
                    // Select and Back are always the first two help bar entries, at indices 0 and
                    // 1. The third argument tells whether a translation exists for the text.
                    denxEntries.Add(new InGameMenu.HelpBarBotEntry(Program.game.xInput_Menu.Action, CAS.GetLibraryText("Menus", "InGameMenu_HelpBar_Select"), CAS.TranslationExists("Menus", "InGameMenu_HelpBar_Select")));
                    denxEntries.Add(new InGameMenu.HelpBarBotEntry(Program.game.xInput_Menu.MenuBack, CAS.GetLibraryText("Menus", "InGameMenu_HelpBar_Back"), CAS.TranslationExists("Menus", "InGameMenu_HelpBar_Back")));

                    // A wallpaper preview shows the new wall with no placed item, and offers Lock
                    // on R1. The flooring branch below does the same for floors.
                    if (xItem.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Furniture_WallPaper) == true)
                    {
                        xHousingShop.xPreviewDisplay.SetNewWallpaper(xItem.xItemDescription.enType);
                        xHousingShop.xPreviewDisplay.RemoveItem();
                        denxEntries.Add(new InGameMenu.HelpBarBotEntry(Program.game.xInput_Menu.R1, CAS.GetLibraryText("Menus", "InGameMenu_HelpBar_Lock"), CAS.TranslationExists("Menus", "InGameMenu_HelpBar_Lock")));
                    }
                    else if (xItem.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Furniture_Flooring) == true)
                    {
                        xHousingShop.xPreviewDisplay.SetNewFloor(xItem.xItemDescription.enType);
                        xHousingShop.xPreviewDisplay.RemoveItem();
                        denxEntries.Add(new InGameMenu.HelpBarBotEntry(Program.game.xInput_Menu.R1, CAS.GetLibraryText("Menus", "InGameMenu_HelpBar_Lock"), CAS.TranslationExists("Menus", "InGameMenu_HelpBar_Lock")));
                    }
                    else
                    {
                        // Any other furniture becomes the previewed item. Rotate is offered only
                        // if it can rotate, and Style on R1 only if it has more than one skin.
                        xHousingShop.xPreviewDisplay.SetNewItem(xItem.xItemDescription.enType);
                        if (xHousingShop.xPreviewDisplay.xCurrentItem.bCanRotate == true)
                            denxEntries.Add(new InGameMenu.HelpBarBotEntry(Program.game.xInput_Menu.Spell01, CAS.GetLibraryText("Menus", "InGameMenu_HelpBar_Rotate"), CAS.TranslationExists("Menus", "InGameMenu_HelpBar_Rotate")));

                        if (xHousingShop.xPreviewDisplay.xCurrentItem.lsSkinListOrder.Count > 1)
                            denxEntries.Add(new InGameMenu.HelpBarBotEntry(Program.game.xInput_Menu.R1, CAS.GetLibraryText("Menus", "InGameMenu_HelpBar_Style"), CAS.TranslationExists("Menus", "InGameMenu_HelpBar_Style")));

                        // The count reaches 4 only when both Rotate and Style were added. Back at
                        // index 1 is then removed, which leaves Select, Rotate, Style.
                        if (denxEntries.Count == 4)
                            denxEntries.RemoveAt(1);
                    }

                    Program.game.xInGameMenu.ChangeBotHelpBar(denxEntries.ToArray());

                    // Any item that is not wallpaper puts back the player's own house wall, so a
                    // wallpaper previewed earlier does not linger behind a chair or a floor. The
                    // floor reset below works the same way.
                    if (xItem.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Furniture_WallPaper) == false)
                        xHousingShop.xPreviewDisplay.SetNewWallpaper(xHousingShop.xPreviewDisplay.enOwnHouseWall);

                    if (xItem.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Furniture_Flooring) == false)
                        xHousingShop.xPreviewDisplay.SetNewFloor(xHousingShop.xPreviewDisplay.enOwnHouseFloor);
                }
                //Generate a special pair for comparing characterics of equipment so that we can use that to draw the compare text in the item view.
                if (xItem.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Weapon) == true)
                {
                    // xWc stays null when no weapon is in xBufferWeapon. The pair is then built
                    // against nothing equipped.
                    ItemDescription xWc = null;
                    if (Program.GetTheGame().xLocalPlayer.xEquipment.xBufferWeapon != null)
                        xWc = Program.GetTheGame().xLocalPlayer.xEquipment.xBufferWeapon.xItemDescription;
                    // This is an else-if chain, so an item tagged with several gear categories is
                    // compared only against the first matching slot in this order: weapon, shield,
                    // hat, facegear, armor, shoes, accessory.
                    xPreviewPair = new Inventory.PreviewPair(xWc, xSelectedItem.xItemDescription, false);
                }
                else if (xItem.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Shield) == true)
                {
                    ItemDescription xWc = null;
                    if (Program.GetTheGame().xLocalPlayer.xEquipment.xShield != null)
                        xWc = Program.GetTheGame().xLocalPlayer.xEquipment.xShield.xItemDescription;
                    xPreviewPair = new Inventory.PreviewPair(xWc, xSelectedItem.xItemDescription, false);
                }
                else if (xItem.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Hat) == true)
                {
                    ItemDescription xWc = null;
                    if (Program.GetTheGame().xLocalPlayer.xEquipment.xHat != null)
                        xWc = Program.GetTheGame().xLocalPlayer.xEquipment.xHat.xItemDescription;
                    xPreviewPair = new Inventory.PreviewPair(xWc, xSelectedItem.xItemDescription, false);
                }
                else if (xItem.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Facegear) == true)
                {
                    ItemDescription xWc = null;
                    if (Program.GetTheGame().xLocalPlayer.xEquipment.xFacegear != null)
                        xWc = Program.GetTheGame().xLocalPlayer.xEquipment.xFacegear.xItemDescription;
                    xPreviewPair = new Inventory.PreviewPair(xWc, xSelectedItem.xItemDescription, false);
                }
                else if (xItem.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Armor) == true)
                {
                    ItemDescription xWc = null;
                    if (Program.GetTheGame().xLocalPlayer.xEquipment.xArmor != null)
                        xWc = Program.GetTheGame().xLocalPlayer.xEquipment.xArmor.xItemDescription;
                    xPreviewPair = new Inventory.PreviewPair(xWc, xSelectedItem.xItemDescription, false);
                }
                else if (xItem.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Shoes) == true)
                {
                    ItemDescription xWc = null;
                    if (Program.GetTheGame().xLocalPlayer.xEquipment.xShoes != null)
                        xWc = Program.GetTheGame().xLocalPlayer.xEquipment.xShoes.xItemDescription;
                    xPreviewPair = new Inventory.PreviewPair(xWc, xSelectedItem.xItemDescription, false);
                }
                else if (xItem.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Accessory) == true)
                {
                    // Accessories have two slots. The primary pair compares against slot A and the
                    // secondary pair against slot B, and each is null-safe on its own.
                    ItemDescription xWc = null;
                    if (Program.GetTheGame().xLocalPlayer.xEquipment.xAccessoryA != null)
                        xWc = Program.GetTheGame().xLocalPlayer.xEquipment.xAccessoryA.xItemDescription;
                    xPreviewPair = new Inventory.PreviewPair(xWc, xSelectedItem.xItemDescription, false);

                    xWc = null;
                    if (Program.GetTheGame().xLocalPlayer.xEquipment.xAccessoryB != null)
                        xWc = Program.GetTheGame().xLocalPlayer.xEquipment.xAccessoryB.xItemDescription;
                    xPreviewPairSecondary = new Inventory.PreviewPair(xWc, xSelectedItem.xItemDescription, false);
                }
                else
                {
                    // Items that are not gear get no primary comparison.
                    xPreviewPair = null;
                }
                // The secondary pair only means something for accessories. It is cleared
                // otherwise, so a comparison from an earlier accessory selection does not remain.
                if (xItem.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Accessory) == false)
                {
                    xPreviewPairSecondary = null;
                }
            }
        }
    }
}
