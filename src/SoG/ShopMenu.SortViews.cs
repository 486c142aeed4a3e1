/*
 * Builds the item lists that the shop menu shows in its buy, sell and craft modes. Each method
 * starts from its own source collection and filters it by the shared enSelectedCategory. It then
 * orders the result by a descending value and stores it as a new list. Finally it selects the
 * first entry through ChangeSelectedItem, or passes null when the list is empty. The stored lists
 * are snapshots built with ToList, so they only reflect changes to the shop, the inventory or the
 * category after the matching method runs again. The craft view also works out, for each recipe,
 * what share of its ingredients the player owns, and keeps two lists on xCraftingView in step with
 * each other.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SoG
{
    public partial class ShopMenu
    {
        /// <summary>
        /// Fills lxCurrentDisplay from lxItemsInShop. The query chain is deferred, so no filtering
        /// or sorting runs until the ToList call below. A value of enSelectedCategory that matches
        /// no branch leaves every entry with a positive amount in the list.
        /// </summary>
        public void SortBuyView()
        {
            //filter out invalid entries, usually 0 amount
            var xQuery5 = from entry in lxItemsInShop
                          select entry;
            // Entries with an amount of zero or less never appear, whatever category is selected.
            xQuery5 = from entry in xQuery5
                      where entry.iAmount > 0
                      select entry;

            // Each branch keeps entries whose category list contains one tag. An item carrying
            // several tags therefore shows up under each matching category.
            if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.Consumables)
            {
                xQuery5 = from entry in xQuery5
                          where entry.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Usable)
                          select entry;
            }
            else if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.Hats)
            {
                xQuery5 = from entry in xQuery5
                          where entry.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Hat)
                          select entry;
            }
            else if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.Facegear)
            {
                xQuery5 = from entry in xQuery5
                          where entry.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Facegear)
                          select entry;
            }
            else if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.OneHanded)
            {
                xQuery5 = from entry in xQuery5
                          where entry.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.OneHandedWeapon)
                          select entry;
            }
            else if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.TwoHanded)
            {
                xQuery5 = from entry in xQuery5
                          where entry.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.TwoHandedWeapon)
                          select entry;
            }
            else if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.AllWeapons)
            {
                // AllWeapons keeps only items tagged with the general Weapon category. It is not
                // built from the one-handed and two-handed branches, so an item appears here only
                // if that tag is in its own list.
                xQuery5 = from entry in xQuery5
                          where entry.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Weapon)
                          select entry;

            }
            else if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.Shields)
            {
                xQuery5 = from entry in xQuery5
                          where entry.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Shield)
                          select entry;
            }
            else if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.Armor)
            {
                xQuery5 = from entry in xQuery5
                          where entry.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Armor)
                          select entry;
            }
            else if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.Shoes)
            {
                xQuery5 = from entry in xQuery5
                          where entry.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Shoes)
                          select entry;
            }
            else if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.Accessories)
            {
                xQuery5 = from entry in xQuery5
                          where entry.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Accessory)
                          select entry;
            }
            else if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.KeyItems)
            {
                xQuery5 = from entry in xQuery5
                          where entry.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.KeyItem)
                          select entry;
            }
            else if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.Misc)
            {
                xQuery5 = from entry in xQuery5
                          where entry.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Misc)
                          select entry;
            }
            else if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.Furniture_BigStuff)
            {
                // The furniture branches exist only in the buy view. In the sell and craft views
                // these categories match no branch and leave the list unfiltered by category.
                xQuery5 = from entry in xQuery5
                          where entry.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Furniture_Bigstuff)
                          select entry;
            }
            else if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.Furniture_Carpets)
            {
                xQuery5 = from entry in xQuery5
                          where entry.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Furniture_Carpet)
                          select entry;
            }
            else if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.Furniture_Chairs)
            {
                xQuery5 = from entry in xQuery5
                          where entry.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Furniture_Chair)
                          select entry;
            }
            else if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.Furniture_Decoration)
            {
                xQuery5 = from entry in xQuery5
                          where entry.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Furniture_Decoration)
                          select entry;
            }
            else if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.Furniture_Floors)
            {
                xQuery5 = from entry in xQuery5
                          where entry.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Furniture_Flooring)
                          select entry;
            }
            else if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.Furniture_Surfaces)
            {
                xQuery5 = from entry in xQuery5
                          where entry.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Furniture_Surface)
                          select entry;
            }
            else if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.Furniture_WallDecor)
            {
                xQuery5 = from entry in xQuery5
                          where entry.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Furniture_WallDecoration)
                          select entry;
            }
            else if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.Furniture_WallPapers)
            {
                xQuery5 = from entry in xQuery5
                          where entry.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Furniture_WallPaper)
                          select entry;
            }
            // Sorts highest internal level first. LINQ ordering is stable, so items with equal
            // levels keep their order from lxItemsInShop; for example, levels 3, 7, 7 become 7, 7,
            // 3 with the two 7s unchanged relative to each other.
            xQuery5 = from entry in xQuery5
                      orderby entry.xItemDescription.iInternalLevel descending
                      select entry;

            // Runs the whole deferred query once. It replaces lxCurrentDisplay with a new list
            // whose first element is the highest-level item that passed the filters.
            lxCurrentDisplay = xQuery5.ToList<Inventory.DisplayItem>();
            // When the list is empty the selection is cleared with null.
            if (lxCurrentDisplay.Count > 0)
                ChangeSelectedItem(lxCurrentDisplay[0]);
            else
                ChangeSelectedItem((Inventory.DisplayItem)null);
        }

        /// <summary>
        /// Fills lxCurrentDisplay from the local player's inventory dictionary rather than from the
        /// shop. The entries are key/value pairs, so every filter and the sort go through
        /// entry.Value.
        /// </summary>
        public void SortSellView()
        {
            // The inventory is read fresh on each call, so the sell list reflects any purchases or
            // sales made since the last sort.
            var xQuery5 = from entry in Program.GetTheGame().xLocalPlayer.xInventory.denxInventory
                          select entry;
            // Drops entries with a zero or negative amount. Such entries can stay in the
            // dictionary, as the craft view's key check relies on.
            xQuery5 = from entry in xQuery5
                      where entry.Value.iAmount > 0
                      select entry;

            if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.Consumables)
            {
                xQuery5 = from entry in xQuery5
                          where entry.Value.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Usable)
                          select entry;
            }
            else if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.Hats)
            {
                xQuery5 = from entry in xQuery5
                          where entry.Value.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Hat)
                          select entry;
            }
            else if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.Facegear)
            {
                xQuery5 = from entry in xQuery5
                          where entry.Value.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Facegear)
                          select entry;
            }
            else if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.OneHanded)
            {
                xQuery5 = from entry in xQuery5
                          where entry.Value.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.OneHandedWeapon)
                          select entry;
            }
            else if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.TwoHanded)
            {
                xQuery5 = from entry in xQuery5
                          where entry.Value.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.TwoHandedWeapon)
                          select entry;
            }
            else if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.AllWeapons)
            {
                // As in the buy view, this keeps only items whose own category list includes the
                // general Weapon tag.
                xQuery5 = from entry in xQuery5
                          where entry.Value.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Weapon)
                          select entry;

            }
            else if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.Shields)
            {
                xQuery5 = from entry in xQuery5
                          where entry.Value.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Shield)
                          select entry;
            }
            else if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.Armor)
            {
                xQuery5 = from entry in xQuery5
                          where entry.Value.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Armor)
                          select entry;
            }
            else if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.Shoes)
            {
                xQuery5 = from entry in xQuery5
                          where entry.Value.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Shoes)
                          select entry;
            }
            else if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.Accessories)
            {
                xQuery5 = from entry in xQuery5
                          where entry.Value.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Accessory)
                          select entry;
            }
            else if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.KeyItems)
            {
                xQuery5 = from entry in xQuery5
                          where entry.Value.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.KeyItem)
                          select entry;
            }
            else if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.Misc)
            {
                // Misc is the last category branch here. Any other value, including the furniture
                // categories, leaves the inventory unfiltered by category.
                xQuery5 = from entry in xQuery5
                          where entry.Value.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Misc)
                          select entry;
            }
            // Sorts by item value, highest first. Ties keep the order in which the dictionary
            // enumerates its entries, because ordering is stable.
            xQuery5 = from entry in xQuery5
                      orderby entry.Value.xItemDescription.iValue descending
                      select entry;
            
            //convert dictionary view into a list again to allow reordering
            lxCurrentDisplay = xQuery5.ToDictionary(pair => pair.Key, pair => pair.Value).Values.ToList();


            //filter out key items and quest items
            for (int i = 0; i < lxCurrentDisplay.Count; i++)
            {
                // RemoveAt(i--) steps the index back, so the element that shifts into slot i is
                // tested on the next pass. Without the decrement, two adjacent removable items
                // would leave the second one in place. For example, with [key A, key B, C], A is
                // removed at i=0 and i returns to 0 to test B. Because every KeyItem entry is
                // removed here, selecting the KeyItems category always gives an empty sell list.
                if (lxCurrentDisplay[i].xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.KeyItem) ||
                    lxCurrentDisplay[i].xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.NoDropNoTrade))
                {
                    //if so, remove them
                    lxCurrentDisplay.RemoveAt(i--);
                }
            }

            // The first entry is the most valuable sellable item. An empty list clears the
            // selection.
            if (lxCurrentDisplay.Count > 0)
                ChangeSelectedItem(lxCurrentDisplay[0]);
            else
                ChangeSelectedItem((Inventory.DisplayItem)null);

        }

        /// <summary>
        /// Rebuilds the craft lists on xCraftingView from lxCraftInShop. Recipes are filtered by
        /// the category of the item they produce, then sorted by that item's value. Recipes are not
        /// filtered by amount; instead a recipe is kept only if the player knows or owns at least
        /// one of its ingredients.
        /// </summary>
        public void SortCraftView()
        {
            var byCategory = from entry in lxCraftInShop
                             select entry;

            if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.Consumables)
            {
                byCategory = from entry in byCategory
                             where entry.xRecipe.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Usable)
                             select entry;
            }
            else if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.Hats)
            {
                byCategory = from entry in byCategory
                             where entry.xRecipe.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Hat)
                             select entry;
            }
            else if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.Facegear)
            {
                byCategory = from entry in byCategory
                             where entry.xRecipe.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Facegear)
                             select entry;
            }
            else if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.OneHanded)
            {
                byCategory = from entry in byCategory
                             where entry.xRecipe.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.OneHandedWeapon)
                             select entry;
            }
            else if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.TwoHanded)
            {
                byCategory = from entry in byCategory
                             where entry.xRecipe.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.TwoHandedWeapon)
                             select entry;
            }
            else if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.AllWeapons)
            {
                byCategory = from entry in byCategory
                             where entry.xRecipe.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Weapon)
                             select entry;

            }
            else if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.Shields)
            {
                byCategory = from entry in byCategory
                             where entry.xRecipe.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Shield)
                             select entry;
            }
            else if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.Armor)
            {
                byCategory = from entry in byCategory
                             where entry.xRecipe.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Armor)
                             select entry;
            }
            else if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.Shoes)
            {
                byCategory = from entry in byCategory
                             where entry.xRecipe.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Shoes)
                             select entry;
            }
            else if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.Accessories)
            {
                byCategory = from entry in byCategory
                             where entry.xRecipe.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Accessory)
                             select entry;
            }
            else if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.KeyItems)
            {
                byCategory = from entry in byCategory
                             where entry.xRecipe.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.KeyItem)
                             select entry;
            }
            else if (enSelectedCategory == SoG.InGameMenu.InventoryView.CategorySorting.Misc)
            {
                byCategory = from entry in byCategory
                             where entry.xRecipe.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Misc)
                             select entry;
            }
            // Sorts recipes by the value of their output item, highest first. Equal values keep
            // their order from lxCraftInShop.
            byCategory = from entry in byCategory
                         orderby entry.xRecipe.xItemDescription.iValue descending
                         select entry;

            // Runs the deferred query once, so the loop below walks a fixed, already sorted list.
            List<Crafting.CraftSystem.DisplayRecipe> sortedcategoryView = byCategory.ToList<Crafting.CraftSystem.DisplayRecipe>();


            //init
            xCraftingView.lxSortedCraftingView.Clear();
            // Both lists are cleared here and appended together below, so index i in
            // lxSortedCraftingView always matches index i in lxSortedCraftingViewDisplayItems. The
            // selection at the end relies on that pairing.
            xCraftingView.lxSortedCraftingViewDisplayItems.Clear();
            // The local player's inventory supplies both the ingredient amounts and the amount
            // owned of each output item.
            PlayerView player = Program.GetTheGame().xLocalPlayer;

            Crafting.CraftSystem.DisplayRecipe loopRecipe;
            // Goes through the recipes in sorted order. The two output lists therefore stay
            // ordered by value, with only the rejected recipes left out.
            for (int l = 0; l < sortedcategoryView.Count; l++)
            {
                loopRecipe = sortedcategoryView[l];

                float ratio;
                int needed = 0;//how much the player should have for all ingredients to craft the thing
                int hasAmount = 0;//how much player has of the necessary ingredients
                bool anyIngredientKnown = false;//do we know at least one of the ingredients?
                bool allIngredientsKnown = true; //do we know all of the ingredients?
                int temp;
                // Adds up the required count and the owned count across all ingredients. With an
                // empty ingredient list, needed stays 0 and the ratio becomes NaN. NaN > 0 is
                // false and anyIngredientKnown stays false, so that recipe is skipped.
                foreach (KeyValuePair<ItemDescription, ushort> ingredient in loopRecipe.xRecipe.dxiIngredientList)
                {
                    needed += ingredient.Value;
                    // Reads how many of this ingredient type the player holds, looked up by item
                    // type.
                    temp = player.xInventory.GetAmount(ingredient.Key.enType);//how much of this ingredient the player has
                    // Caps the owned count at the required count, so a surplus of one ingredient
                    // cannot make up for a shortage of another. For example, a recipe needing 2
                    // wood and 3 iron, with 5 wood and 1 iron owned, gives needed 5 and hasAmount
                    // 2 + 1 = 3, a ratio of 0.6.
                    if (temp > ingredient.Value)//clamp to needed inventory
                        temp = ingredient.Value;
                    hasAmount += temp;
                    // An ingredient counts as unknown only when the player owns none of it and its
                    // type is not a key in the inventory dictionary at all. A key held at amount
                    // zero still counts as known.
                    if (temp == 0 && !player.xInventory.denxInventory.ContainsKey(ingredient.Key.enType))
                    {
                        // A single unknown ingredient clears this flag for the whole recipe, and
                        // it stays cleared for the rest of the loop.
                        allIngredientsKnown = false;
                    }
                    else
                    {
                        // Set once any ingredient is owned or present as a key. This lets the
                        // recipe pass the check below even when the ratio is 0.
                        anyIngredientKnown = true;
                    }
                }

                //ratio is how many percent of the current ingredients we have available
                ratio = hasAmount / ((float)needed);
                
                //only add recipes with at least one known ingredient or ingredients the player has art least a millionth of a percent of... just to be safe
                if (anyIngredientKnown || ratio > 0.0f)
                {
                    //add valid recipe to sorted crafting array
                    Crafting.CraftSystem.DisplayRecipe toBeAdded = new Crafting.CraftSystem.DisplayRecipe(loopRecipe.xRecipe, ratio);
                    // Records whether every ingredient is known, separately from the ratio. A
                    // recipe can be listed with some ingredients still unknown.
                    toBeAdded.bAllIngredientsKnown = allIngredientsKnown;
                    //fill the ingredient array with all ingredients this recipe contains
                    foreach (ItemDescription loopIngredient in loopRecipe.xRecipe.dxiIngredientList.Keys)
                    {
                        // Copies the ingredient keys in the order the dictionary enumerates them.
                        // The counts stay only in the recipe's own dictionary.
                        toBeAdded.lxIngredientsAsList.Add(loopIngredient);
                    }

                    // The new DisplayRecipe carries the computed ratio next to the shared recipe
                    // object. The original entry in lxCraftInShop is left unchanged.
                    xCraftingView.lxSortedCraftingView.Add(toBeAdded);


                    // Adds the matching display entry at the same index. Its amount is how many of
                    // the crafted item the player already owns.
                    xCraftingView.lxSortedCraftingViewDisplayItems.Add(
                        new Inventory.DisplayItem(player.xInventory.GetAmount(toBeAdded.xRecipe.xItemDescription.enType), 0, toBeAdded.xRecipe.xItemDescription));
                }
            }

            // Checks the count of the recipe list but selects from the display-item list, which
            // works because both lists always have the same length. With no listed recipes, the
            // selection is cleared.
            if (xCraftingView.lxSortedCraftingView.Count > 0)
                ChangeSelectedItem(xCraftingView.lxSortedCraftingViewDisplayItems[0]);
            else
                ChangeSelectedItem((Inventory.DisplayItem)null);

        }
    }
}
