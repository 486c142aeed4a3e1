/*
 * Turns a set of item categories into one display label by checking the categories in a fixed
 * order and taking the first that matches. For most matches it fetches menu text under a key in
 * the "Menus" library and reports whether a translation exists for that same key. Coin, an empty
 * set and sets with no listed category get fixed English strings instead.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
	public partial class ItemCodex
	{
		/// <summary>
		/// henCategory must not be null, since Contains is called on it directly; bShorten changes
		/// only the one- and two-handed weapon branches.
		/// </summary>
		public static string ItemCategoryToString(HashSet<ItemCodex.ItemCategories> henCategory, out bool bWasTranslated, bool bShorten = false)
		{
			string result = "";
			// An out parameter has to be assigned on every path, and the Coin and fallback
			// branches never touch it, so it starts as false here.
			bWasTranslated = false;
			// The order of these checks sets the priority: a set holding both Shield and
			// OneHandedWeapon gets the weapon label, because OneHandedWeapon is tested before
			// Shield.
			if (henCategory.Contains(ItemCodex.ItemCategories.Accessory))
			{
				result = CAS.GetLibraryText("Menus", "InGameMenu_LeftInfo_AccessoryTitle");
				// The flag is set only when TranslationExists returns true for the same key used
				// to fetch the text just above.
				if (CAS.TranslationExists("Menus", "InGameMenu_LeftInfo_AccessoryTitle"))
				{
					bWasTranslated = true;
				}
			}
			else if (henCategory.Contains(ItemCodex.ItemCategories.Armor))
			{
				result = CAS.GetLibraryText("Menus", "InGameMenu_LeftInfo_ArmorTitle");
				if (CAS.TranslationExists("Menus", "InGameMenu_LeftInfo_ArmorTitle"))
				{
					bWasTranslated = true;
				}
			}
			else if (henCategory.Contains(ItemCodex.ItemCategories.Bow))
			{
				result = CAS.GetLibraryText("Menus", "InGameMenu_Inventory_Bow");
				if (CAS.TranslationExists("Menus", "InGameMenu_Inventory_Bow"))
				{
					bWasTranslated = true;
				}
			}
			else if (henCategory.Contains(ItemCodex.ItemCategories.Coin))
			{
				// This label is a literal with no library lookup, so bWasTranslated stays false.
				result = "Coin";
			}
			else if (henCategory.Contains(ItemCodex.ItemCategories.Facegear))
			{
				result = CAS.GetLibraryText("Menus", "InGameMenu_Inventory_CategoryFacegear");
				if (CAS.TranslationExists("Menus", "InGameMenu_Inventory_CategoryFacegear"))
				{
					bWasTranslated = true;
				}
			}
			else if (henCategory.Contains(ItemCodex.ItemCategories.Hat))
			{
				result = CAS.GetLibraryText("Menus", "InGameMenu_Inventory_Headgear");
				if (CAS.TranslationExists("Menus", "InGameMenu_Inventory_Headgear"))
				{
					bWasTranslated = true;
				}
			}
			else if (henCategory.Contains(ItemCodex.ItemCategories.Ingredient))
			{
				result = CAS.GetLibraryText("Menus", "InGameMenu_Inventory_Ingredient");
				if (CAS.TranslationExists("Menus", "InGameMenu_Inventory_Ingredient"))
				{
					bWasTranslated = true;
				}
			}
			else if (henCategory.Contains(ItemCodex.ItemCategories.OneHandedWeapon))
			{
				// With bShorten set, one-handed and two-handed weapons both use the key
				// "InGameMenu_LeftInfo_WeaponTitle", so both show the same label.
				result = CAS.GetLibraryText("Menus", bShorten ? "InGameMenu_LeftInfo_WeaponTitle" : "InGameMenu_Inventory_OneHandedWeapon");
				if (CAS.TranslationExists("Menus", bShorten ? "InGameMenu_LeftInfo_WeaponTitle" : "InGameMenu_Inventory_OneHandedWeapon"))
				{
					bWasTranslated = true;
				}
			}
			else if (henCategory.Contains(ItemCodex.ItemCategories.Shield))
			{
				result = CAS.GetLibraryText("Menus", "InGameMenu_LeftInfo_ShieldTitle");
				if (CAS.TranslationExists("Menus", "InGameMenu_LeftInfo_ShieldTitle"))
				{
					bWasTranslated = true;
				}
			}
			else if (henCategory.Contains(ItemCodex.ItemCategories.Shoes))
			{
				result = CAS.GetLibraryText("Menus", "InGameMenu_Inventory_CategoryShoes");
				if (CAS.TranslationExists("Menus", "InGameMenu_Inventory_CategoryShoes"))
				{
					bWasTranslated = true;
				}
			}
			else if (henCategory.Contains(ItemCodex.ItemCategories.TwoHandedWeapon))
			{
				result = CAS.GetLibraryText("Menus", bShorten ? "InGameMenu_LeftInfo_WeaponTitle" : "InGameMenu_Inventory_TwoHandedWeapon");
				if (CAS.TranslationExists("Menus", bShorten ? "InGameMenu_LeftInfo_WeaponTitle" : "InGameMenu_Inventory_TwoHandedWeapon"))
				{
					bWasTranslated = true;
				}
			}
			else if (henCategory.Contains(ItemCodex.ItemCategories.Usable))
			{
				result = CAS.GetLibraryText("Menus", "InGameMenu_Inventory_ConsumableItem");
				if (CAS.TranslationExists("Menus", "InGameMenu_Inventory_ConsumableItem"))
				{
					bWasTranslated = true;
				}
			}
			else if (henCategory.Contains(ItemCodex.ItemCategories.Furniture))
			{
				result = CAS.GetLibraryText("Menus", "InGameMenu_Inventory_Category_FurnitureBase");
				if (CAS.TranslationExists("Menus", "InGameMenu_Inventory_Category_FurnitureBase"))
				{
					bWasTranslated = true;
				}
			}
			else if (henCategory.Contains(ItemCodex.ItemCategories.KeyItem))
			{
				result = CAS.GetLibraryText("Menus", "InGameMenu_Inventory_KeyItem");
				if (CAS.TranslationExists("Menus", "InGameMenu_Inventory_KeyItem"))
				{
					bWasTranslated = true;
				}
			}
			else
			{
				// An empty set, or a set holding only categories not tested above, ends here with
				// a literal and bWasTranslated left false.
				result = "loot of some kind";
			}
			return result;
		}
	}
}
