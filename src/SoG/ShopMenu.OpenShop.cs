/*
 * Sets up and tears down an NPC shop menu: OpenShop copies the caller's stock, recipes, portrait
 * and welcome text into the menu's fields, tells the network peer that the shop is open, and works
 * out which pre-menu entries and sorting categories to show. It ends by calling OnOpenShop, which
 * clears the local player's new-equipment notice state. ChangeDialogue swaps the welcome text
 * while the shop is open, using the same parse-and-wrap steps as OpenShop. ExitShop sends the
 * matching "closed" message, resets sub-views and either starts the stored talk dialogue or
 * rechecks game input. SortDuplicateView filters and orders lxDuplicatableItems, which OpenShop
 * fills for the carpenter, into lxCurrentDisplay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
	public partial class ShopMenu
	{
		/// <summary>
		/// Rebuilds all per-visit shop state from its arguments, so each call fully replaces the
		/// previous shop's stock, recipes, text and categories. Both lists are read with Count and
		/// indexed, so callers pass empty lists rather than null when a shop has no stock or no
		/// recipes.
		/// </summary>
		public void OpenShop(List<ItemDescription> lxItemsToConvert, List<Crafting.CraftSystem.DisplayRecipe> lxCraftInShop, bool bSellAllowed, NPCCodex.NPCTypes enOwnerNPC, string sPortrait, string sPortraitMood, string sWelcomeMessage, string sTalkDialogue, string sTitleBox, bool bWelcomeMessageTranslated = false)
		{
			// Resets the pre-menu cursor and the special-shop flags, so a shop opened after a pet,
			// buy-back or other special menu does not keep that mode.
			this.bInMenu = true;
			this.iHowMany = -1;
			this.iPreMenuPosition = 0;
			this.bIsPetMenu = false;
			this.bArchieShop = false;
			this.bBuyBackShop = false;
			// Only a server or client sends this; in any other network role nothing goes out. Open
			// and close use the same two leading bytes and channel 7, so the receiver can tell
			// them apart only by the trailing bool, which is true here.
			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
			{
				OutMessage outMessage = Program.game._Network_CreateMessage();
				outMessage.Write((byte)255);
				outMessage.Write((byte)17);
				// Only the server writes its own connection identifier ahead of the flag. The
				// client message carries only the flag, so the two payloads differ in length.
				outMessage.Write(Program.game.xLocalPlayer.iConnectionIdentifier);
				outMessage.Write(true);
				Program.game._Network_SendMessage(outMessage, 7, NetDeliveryMethod.ReliableOrdered);
			}
			else if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
			{
				OutMessage outMessage2 = Program.game._Network_CreateMessage();
				outMessage2.Write((byte)255);
				outMessage2.Write((byte)17);
				outMessage2.Write(true);
				Program.game._Network_SendMessage(outMessage2, 7, NetDeliveryMethod.ReliableOrdered);
			}
			// A new list is built on every open, rather than clearing the old one, so DisplayItem
			// objects from an earlier shop are not reused.
			this.lxItemsInShop = new List<Inventory.DisplayItem>();
			this.lxCraftInShop = lxCraftInShop;
			this.enOwnerNPC = enOwnerNPC;
			this.sPortrait = sPortrait;
			this.sPortraitMood = sPortraitMood;
			this.bWelcomeMessageTranslated = bWelcomeMessageTranslated;
			this.sWelcomeMessage = sWelcomeMessage;
			this.sTalkDialogue = sTalkDialogue;
			this.bCanSell = bSellAllowed;
			this.enCurrentMenu = ShopMenu.ShopType.PreMenu;
			this.bTalkOnExit = false;
			// The title texture is loaded from the shop GUI folder by the sTitleBox name.
			// CAS.GetTranslatedTextureIfAny gets both the name and the loaded texture, so a
			// texture with that name has to exist even when a translation is used.
			this.txTitleBox = CAS.GetTranslatedTextureIfAny(sTitleBox, Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Shop/" + sTitleBox));
			// Entries are added in a fixed order, whatever order the caller supplied data in.
			// Example: no stock, selling allowed, no recipes, a non-stylist owner and a portrait
			// other than "None" give [1, 3], so the cursor starts on 1.
			this.liEntries.Clear();
			if (lxItemsToConvert.Count > 0)
			{
				this.liEntries.Add(0);
			}
			if (this.bCanSell)
			{
				this.liEntries.Add(1);
			}
			if (lxCraftInShop.Count > 0)
			{
				this.liEntries.Add(2);
			}
			// For the stylist, the preview display gets a new ClothingSet built from the local
			// player's current one. Preview changes then go to that set rather than straight to
			// the equipped clothing, and its shader values are refreshed to match.
			if (enOwnerNPC == NPCCodex.NPCTypes.Evergrind_Stylist)
			{
				this.liEntries.Add(4);
				this.liEntries.Add(5);
				this.xHairStylistView.xPreviewDisplay.xClothingSet = new PlayerPalette.ClothingSet(Program.GetTheGame().xLocalPlayer.xEquipment.xClothingSet);
				this.xHairStylistView.xPreviewDisplay.RefreshShaderValues();
			}
			if (sPortrait != "None")
			{
				this.liEntries.Add(3);
			}
			// If no entry was added, iPreMenuSelection is left as it was from an earlier shop.
			if (this.liEntries.Count > 0)
			{
				this.iPreMenuSelection = this.liEntries[0];
			}
			// Character data is looked up by the same portrait string that decides whether entry 3
			// is added, and is fetched even when that string is "None".
			this.xCharData = DialogueCharacterLoading.GetCharacterData(sPortrait, Level.WorldRegion.NotLoaded);
			string text = sWelcomeMessage;
			SpriteFont spriteFont = FontManager.GetFont(FontManager.FontType.Bold10);
			// A translated welcome message switches to the Dialogue category font. Wrapping widths
			// are then measured in that font, so the font has to be picked before String_CutToSize
			// runs.
			if (bWelcomeMessageTranslated)
			{
				spriteFont = FontManager.GetFontByCategory("Dialogue", FontManager.FontType.Bold10);
			}
			// Library strings are expanded first, then dialogue variables, then button tokens.
			// Wrapping comes last, so the line breaks are based on the final text that is drawn,
			// not on the raw placeholders.
			text = Program.game.String_ParseLibraryStrings(text);
			text = Program.GetTheGame().Dialogue_ParseVariables(text);
			text = Program.GetTheGame().String_ParseButtons(text);
			// When a portrait mood is given, the text wraps at 225 instead of 330. An empty mood
			// string uses the wider limit.
			if (sPortraitMood != "")
			{
				text = Utility.String_CutToSize(text, 225, spriteFont);
			}
			else
			{
				text = Utility.String_CutToSize(text, 330, spriteFont);
			}
			this.xTextBatch = new TextBatch(spriteFont, text, Color.White, -1, new float[0]);
			// Two separate sets collect the sorting categories that are present: hashSet for items
			// sold, hashSet2 for craftable recipes. Sets are used so that many items in one
			// category add it only once.
			HashSet<InGameMenu.InventoryView.CategorySorting> hashSet = new HashSet<InGameMenu.InventoryView.CategorySorting>();
			HashSet<InGameMenu.InventoryView.CategorySorting> hashSet2 = new HashSet<InGameMenu.InventoryView.CategorySorting>();
			for (int i = 0; i < lxItemsToConvert.Count; i++)
			{
				// Each ItemDescription is wrapped in a new DisplayItem in the same order as the
				// input, so lxItemsInShop lines up index for index with lxItemsToConvert.
				this.lxItemsInShop.Add(new Inventory.DisplayItem(1, 1u, lxItemsToConvert[i]));
				// An item with several categories adds every one of them. The checks are
				// independent ifs, not else-ifs.
				if (lxItemsToConvert[i].lenCategory.Contains(ItemCodex.ItemCategories.Accessory))
				{
					hashSet.Add(InGameMenu.InventoryView.CategorySorting.Accessories);
				}
				if (lxItemsToConvert[i].lenCategory.Contains(ItemCodex.ItemCategories.Armor))
				{
					hashSet.Add(InGameMenu.InventoryView.CategorySorting.Armor);
				}
				if (lxItemsToConvert[i].lenCategory.Contains(ItemCodex.ItemCategories.Hat))
				{
					hashSet.Add(InGameMenu.InventoryView.CategorySorting.Hats);
				}
				if (lxItemsToConvert[i].lenCategory.Contains(ItemCodex.ItemCategories.Misc))
				{
					hashSet.Add(InGameMenu.InventoryView.CategorySorting.Misc);
				}
				if (lxItemsToConvert[i].lenCategory.Contains(ItemCodex.ItemCategories.OneHandedWeapon))
				{
					hashSet.Add(InGameMenu.InventoryView.CategorySorting.OneHanded);
				}
				if (lxItemsToConvert[i].lenCategory.Contains(ItemCodex.ItemCategories.TwoHandedWeapon))
				{
					hashSet.Add(InGameMenu.InventoryView.CategorySorting.TwoHanded);
				}
				if (lxItemsToConvert[i].lenCategory.Contains(ItemCodex.ItemCategories.Usable))
				{
					hashSet.Add(InGameMenu.InventoryView.CategorySorting.Consumables);
				}
				if (lxItemsToConvert[i].lenCategory.Contains(ItemCodex.ItemCategories.Shoes))
				{
					hashSet.Add(InGameMenu.InventoryView.CategorySorting.Shoes);
				}
				if (lxItemsToConvert[i].lenCategory.Contains(ItemCodex.ItemCategories.Shield))
				{
					hashSet.Add(InGameMenu.InventoryView.CategorySorting.Shields);
				}
				if (lxItemsToConvert[i].lenCategory.Contains(ItemCodex.ItemCategories.Facegear))
				{
					hashSet.Add(InGameMenu.InventoryView.CategorySorting.Facegear);
				}
				if (lxItemsToConvert[i].lenCategory.Contains(ItemCodex.ItemCategories.KeyItem))
				{
					hashSet.Add(InGameMenu.InventoryView.CategorySorting.KeyItems);
				}
				// Furniture categories are collected only when the owner is the carpenter. For any
				// other owner, furniture in the stock adds no sorting category.
				if (enOwnerNPC == NPCCodex.NPCTypes.Evergrind_Carpenter)
				{
					if (lxItemsToConvert[i].lenCategory.Contains(ItemCodex.ItemCategories.Furniture_WallPaper))
					{
						hashSet.Add(InGameMenu.InventoryView.CategorySorting.Furniture_WallPapers);
					}
					if (lxItemsToConvert[i].lenCategory.Contains(ItemCodex.ItemCategories.Furniture_WallDecoration))
					{
						hashSet.Add(InGameMenu.InventoryView.CategorySorting.Furniture_WallDecor);
					}
					if (lxItemsToConvert[i].lenCategory.Contains(ItemCodex.ItemCategories.Furniture_Flooring))
					{
						hashSet.Add(InGameMenu.InventoryView.CategorySorting.Furniture_Floors);
					}
					if (lxItemsToConvert[i].lenCategory.Contains(ItemCodex.ItemCategories.Furniture_Bigstuff))
					{
						hashSet.Add(InGameMenu.InventoryView.CategorySorting.Furniture_BigStuff);
					}
					if (lxItemsToConvert[i].lenCategory.Contains(ItemCodex.ItemCategories.Furniture_Carpet))
					{
						hashSet.Add(InGameMenu.InventoryView.CategorySorting.Furniture_Carpets);
					}
					if (lxItemsToConvert[i].lenCategory.Contains(ItemCodex.ItemCategories.Furniture_Chair))
					{
						hashSet.Add(InGameMenu.InventoryView.CategorySorting.Furniture_Chairs);
					}
					if (lxItemsToConvert[i].lenCategory.Contains(ItemCodex.ItemCategories.Furniture_Decoration))
					{
						hashSet.Add(InGameMenu.InventoryView.CategorySorting.Furniture_Decoration);
					}
					if (lxItemsToConvert[i].lenCategory.Contains(ItemCodex.ItemCategories.Furniture_Surface))
					{
						hashSet.Add(InGameMenu.InventoryView.CategorySorting.Furniture_Surfaces);
					}
				}
			}
			// FindDuplicatableItems runs after the stock loop, so lxItemsInShop is already fully
			// built whatever that method reads from it.
			if (enOwnerNPC == NPCCodex.NPCTypes.Evergrind_Carpenter)
			{
				this.FindDuplicatableItems();
			}
			// Recipe categories come from each recipe's result ItemDescription, and only the
			// non-furniture categories are checked here.
			for (int j = 0; j < lxCraftInShop.Count; j++)
			{
				if (lxCraftInShop[j].xRecipe.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Accessory))
				{
					hashSet2.Add(InGameMenu.InventoryView.CategorySorting.Accessories);
				}
				if (lxCraftInShop[j].xRecipe.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Armor))
				{
					hashSet2.Add(InGameMenu.InventoryView.CategorySorting.Armor);
				}
				if (lxCraftInShop[j].xRecipe.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Hat))
				{
					hashSet2.Add(InGameMenu.InventoryView.CategorySorting.Hats);
				}
				if (lxCraftInShop[j].xRecipe.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Misc))
				{
					hashSet2.Add(InGameMenu.InventoryView.CategorySorting.Misc);
				}
				if (lxCraftInShop[j].xRecipe.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.OneHandedWeapon))
				{
					hashSet2.Add(InGameMenu.InventoryView.CategorySorting.OneHanded);
				}
				if (lxCraftInShop[j].xRecipe.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.TwoHandedWeapon))
				{
					hashSet2.Add(InGameMenu.InventoryView.CategorySorting.TwoHanded);
				}
				if (lxCraftInShop[j].xRecipe.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Usable))
				{
					hashSet2.Add(InGameMenu.InventoryView.CategorySorting.Consumables);
				}
				if (lxCraftInShop[j].xRecipe.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Shoes))
				{
					hashSet2.Add(InGameMenu.InventoryView.CategorySorting.Shoes);
				}
				if (lxCraftInShop[j].xRecipe.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Shield))
				{
					hashSet2.Add(InGameMenu.InventoryView.CategorySorting.Shields);
				}
				if (lxCraftInShop[j].xRecipe.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Facegear))
				{
					hashSet2.Add(InGameMenu.InventoryView.CategorySorting.Facegear);
				}
				if (lxCraftInShop[j].xRecipe.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.KeyItem))
				{
					hashSet2.Add(InGameMenu.InventoryView.CategorySorting.KeyItems);
				}
			}
			// The tab order is fixed by this chain of checks, not by the order the items came in.
			// "All" is always first. Example: stock holding only Misc and Hat items gives [All,
			// Hats, Misc].
			this.lenAvailableCategories.Clear();
			this.lenAvailableCategories.Add(InGameMenu.InventoryView.CategorySorting.All);
			if (hashSet.Contains(InGameMenu.InventoryView.CategorySorting.Consumables))
			{
				this.lenAvailableCategories.Add(InGameMenu.InventoryView.CategorySorting.Consumables);
			}
			if (hashSet.Contains(InGameMenu.InventoryView.CategorySorting.Hats))
			{
				this.lenAvailableCategories.Add(InGameMenu.InventoryView.CategorySorting.Hats);
			}
			if (hashSet.Contains(InGameMenu.InventoryView.CategorySorting.Facegear))
			{
				this.lenAvailableCategories.Add(InGameMenu.InventoryView.CategorySorting.Facegear);
			}
			// One-handed comes before two-handed when both are present. Either one appears on its
			// own if only that one is present.
			if (hashSet.Contains(InGameMenu.InventoryView.CategorySorting.OneHanded) || hashSet.Contains(InGameMenu.InventoryView.CategorySorting.TwoHanded))
			{
				if (hashSet.Contains(InGameMenu.InventoryView.CategorySorting.OneHanded))
				{
					this.lenAvailableCategories.Add(InGameMenu.InventoryView.CategorySorting.OneHanded);
				}
				if (hashSet.Contains(InGameMenu.InventoryView.CategorySorting.TwoHanded))
				{
					this.lenAvailableCategories.Add(InGameMenu.InventoryView.CategorySorting.TwoHanded);
				}
			}
			if (hashSet.Contains(InGameMenu.InventoryView.CategorySorting.Shields))
			{
				this.lenAvailableCategories.Add(InGameMenu.InventoryView.CategorySorting.Shields);
			}
			if (hashSet.Contains(InGameMenu.InventoryView.CategorySorting.Armor))
			{
				this.lenAvailableCategories.Add(InGameMenu.InventoryView.CategorySorting.Armor);
			}
			if (hashSet.Contains(InGameMenu.InventoryView.CategorySorting.Shoes))
			{
				this.lenAvailableCategories.Add(InGameMenu.InventoryView.CategorySorting.Shoes);
			}
			if (hashSet.Contains(InGameMenu.InventoryView.CategorySorting.Accessories))
			{
				this.lenAvailableCategories.Add(InGameMenu.InventoryView.CategorySorting.Accessories);
			}
			if (hashSet.Contains(InGameMenu.InventoryView.CategorySorting.KeyItems))
			{
				this.lenAvailableCategories.Add(InGameMenu.InventoryView.CategorySorting.KeyItems);
			}
			if (hashSet.Contains(InGameMenu.InventoryView.CategorySorting.Misc))
			{
				this.lenAvailableCategories.Add(InGameMenu.InventoryView.CategorySorting.Misc);
			}
			// Furniture tabs can only appear for the carpenter, since only that owner adds
			// furniture entries to hashSet. They are listed after Misc.
			if (hashSet.Contains(InGameMenu.InventoryView.CategorySorting.Furniture_BigStuff))
			{
				this.lenAvailableCategories.Add(InGameMenu.InventoryView.CategorySorting.Furniture_BigStuff);
			}
			if (hashSet.Contains(InGameMenu.InventoryView.CategorySorting.Furniture_Surfaces))
			{
				this.lenAvailableCategories.Add(InGameMenu.InventoryView.CategorySorting.Furniture_Surfaces);
			}
			if (hashSet.Contains(InGameMenu.InventoryView.CategorySorting.Furniture_Decoration))
			{
				this.lenAvailableCategories.Add(InGameMenu.InventoryView.CategorySorting.Furniture_Decoration);
			}
			if (hashSet.Contains(InGameMenu.InventoryView.CategorySorting.Furniture_Chairs))
			{
				this.lenAvailableCategories.Add(InGameMenu.InventoryView.CategorySorting.Furniture_Chairs);
			}
			if (hashSet.Contains(InGameMenu.InventoryView.CategorySorting.Furniture_WallDecor))
			{
				this.lenAvailableCategories.Add(InGameMenu.InventoryView.CategorySorting.Furniture_WallDecor);
			}
			if (hashSet.Contains(InGameMenu.InventoryView.CategorySorting.Furniture_Carpets))
			{
				this.lenAvailableCategories.Add(InGameMenu.InventoryView.CategorySorting.Furniture_Carpets);
			}
			if (hashSet.Contains(InGameMenu.InventoryView.CategorySorting.Furniture_Floors))
			{
				this.lenAvailableCategories.Add(InGameMenu.InventoryView.CategorySorting.Furniture_Floors);
			}
			if (hashSet.Contains(InGameMenu.InventoryView.CategorySorting.Furniture_WallPapers))
			{
				this.lenAvailableCategories.Add(InGameMenu.InventoryView.CategorySorting.Furniture_WallPapers);
			}
			// The crafting view gets its own list, built from hashSet2 in the same fixed order and
			// also always starting with "All".
			this.xCraftingView.lenCraftCategories.Clear();
			this.xCraftingView.lenCraftCategories.Add(InGameMenu.InventoryView.CategorySorting.All);
			if (hashSet2.Contains(InGameMenu.InventoryView.CategorySorting.Consumables))
			{
				this.xCraftingView.lenCraftCategories.Add(InGameMenu.InventoryView.CategorySorting.Consumables);
			}
			if (hashSet2.Contains(InGameMenu.InventoryView.CategorySorting.Hats))
			{
				this.xCraftingView.lenCraftCategories.Add(InGameMenu.InventoryView.CategorySorting.Hats);
			}
			if (hashSet2.Contains(InGameMenu.InventoryView.CategorySorting.Facegear))
			{
				this.xCraftingView.lenCraftCategories.Add(InGameMenu.InventoryView.CategorySorting.Facegear);
			}
			if (hashSet2.Contains(InGameMenu.InventoryView.CategorySorting.OneHanded) || hashSet2.Contains(InGameMenu.InventoryView.CategorySorting.TwoHanded))
			{
				if (hashSet2.Contains(InGameMenu.InventoryView.CategorySorting.OneHanded))
				{
					this.xCraftingView.lenCraftCategories.Add(InGameMenu.InventoryView.CategorySorting.OneHanded);
				}
				if (hashSet2.Contains(InGameMenu.InventoryView.CategorySorting.TwoHanded))
				{
					this.xCraftingView.lenCraftCategories.Add(InGameMenu.InventoryView.CategorySorting.TwoHanded);
				}
			}
			if (hashSet2.Contains(InGameMenu.InventoryView.CategorySorting.Shields))
			{
				this.xCraftingView.lenCraftCategories.Add(InGameMenu.InventoryView.CategorySorting.Shields);
			}
			if (hashSet2.Contains(InGameMenu.InventoryView.CategorySorting.Armor))
			{
				this.xCraftingView.lenCraftCategories.Add(InGameMenu.InventoryView.CategorySorting.Armor);
			}
			if (hashSet2.Contains(InGameMenu.InventoryView.CategorySorting.Shoes))
			{
				this.xCraftingView.lenCraftCategories.Add(InGameMenu.InventoryView.CategorySorting.Shoes);
			}
			if (hashSet2.Contains(InGameMenu.InventoryView.CategorySorting.Accessories))
			{
				this.xCraftingView.lenCraftCategories.Add(InGameMenu.InventoryView.CategorySorting.Accessories);
			}
			if (hashSet2.Contains(InGameMenu.InventoryView.CategorySorting.KeyItems))
			{
				this.xCraftingView.lenCraftCategories.Add(InGameMenu.InventoryView.CategorySorting.KeyItems);
			}
			if (hashSet2.Contains(InGameMenu.InventoryView.CategorySorting.Misc))
			{
				this.xCraftingView.lenCraftCategories.Add(InGameMenu.InventoryView.CategorySorting.Misc);
			}
			// The open/close counter restarts at 1 on every open.
			this.iOpenCloseCounter = 1;
			// Player movement is stopped before the menu takes over, so the character does not
			// keep walking while the shop is open.
			Program.GetTheGame()._Input_StopAllMovement();
			Program.GetTheGame().xSoundSystem.PlayInterfaceCue("Menu_Changed");
			// OnOpenShop is called last, after all shop state has been set.
			this.OnOpenShop();
		}

		/// <summary>
		/// Clears the local player's new-equipment list and resets its counters and the auto-equip
		/// flag.
		/// </summary>
		public void OnOpenShop()
		{
			CAS.LocalPlayer.xGUIStuff.lenNewEquips.Clear();
			CAS.LocalPlayer.xGUIStuff.iNewEquipmentCounter = 0;
			CAS.LocalPlayer.xGUIStuff.iNewEquipmentEquippedNotice = 0;
			CAS.LocalPlayer.xGUIStuff.bNewEquipmentWasAutoEquipped = false;
		}

		/// <summary>
		/// Reloads the welcome text from the DialogueSnippets library by ID. The font is chosen by
		/// whether a translation exists for that ID, not by a flag from the caller, and that result
		/// is stored in bWelcomeMessageTranslated.
		/// </summary>
		public void ChangeDialogue(string sNewDialogueID)
		{
			string text = CAS.GetLibraryText("DialogueSnippets", sNewDialogueID);
			this.bWelcomeMessageTranslated = CAS.TranslationExists("DialogueSnippets", sNewDialogueID);
			SpriteFont spriteFont = FontManager.GetFont(FontManager.FontType.Bold10);
			if (this.bWelcomeMessageTranslated)
			{
				spriteFont = FontManager.GetFontByCategory("Dialogue", FontManager.FontType.Bold10);
			}
			text = Program.game.String_ParseLibraryStrings(text);
			text = Program.GetTheGame().Dialogue_ParseVariables(text);
			text = Program.GetTheGame().String_ParseButtons(text);
			// Uses the portrait mood stored by OpenShop, so the wrap width matches the one used
			// when the shop opened: 225 with a mood, 330 without.
			if (this.sPortraitMood != "")
			{
				text = Utility.String_CutToSize(text, 225, spriteFont);
			}
			else
			{
				text = Utility.String_CutToSize(text, 330, spriteFont);
			}
			this.xTextBatch = new TextBatch(spriteFont, text, Color.White, -1, new float[0]);
		}

		/// <summary>
		/// Closes the shop and resets the sub-views, so the next OpenShop starts them from their
		/// first state.
		/// </summary>
		public void ExitShop()
		{
			// Menu and game buttons get a delay of 20, so the press that closed the shop is not
			// also read as game input.
			Program.game._Input_AddDelayToButtons(Program.game.xInput_Menu, Program.game.xInput_Game, 20);
			this.bInMenu = false;
			// The crafting view goes back to its Inventory level with its popup alpha and appear
			// values at 0, so no half-faded popup shows when a shop is opened again.
			this.xCraftingView.enMenuLevel = ShopMenu.CraftingView.MenuLevel.Inventory;
			this.xCraftingView.fPopupAlpha = 0f;
			this.xCraftingView.fPopupAppear = 0f;
			this.xCinemaMenu.bFetchingOnlineReplays = false;
			this.xCinemaMenu.bWaitingForEntryDownload = false;
			this.iShopPosition = 0;
			this.bInContentWindow = false;
			// The nurse and lumber sub-menus are replaced with new instances, which drops any
			// state left from this visit.
			this.xNurseMenu = new ShopMenu.NurseMenu();
			this.xLumberMenu = new ShopMenu.LumberMenu();
			this.bPauseIfPossible = false;
			// Sends the same message as OpenShop, but with the flag set to false. The server again
			// adds its connection identifier and the client does not.
			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
			{
				OutMessage outMessage = Program.game._Network_CreateMessage();
				outMessage.Write((byte)255);
				outMessage.Write((byte)17);
				outMessage.Write(Program.game.xLocalPlayer.iConnectionIdentifier);
				outMessage.Write(false);
				Program.game._Network_SendMessage(outMessage, 7, NetDeliveryMethod.ReliableOrdered);
			}
			else if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
			{
				OutMessage outMessage2 = Program.game._Network_CreateMessage();
				outMessage2.Write((byte)255);
				outMessage2.Write((byte)17);
				outMessage2.Write(false);
				Program.game._Network_SendMessage(outMessage2, 7, NetDeliveryMethod.ReliableOrdered);
			}
			// The treat/curse check runs only when the rogue-like session's bTreatsChanged flag is
			// set.
			if (CAS.RogueLikeSession.bTreatsChanged)
			{
				Program.game._RogueLike_DoTreatCurseChangeCheck();
			}
			// bTalkOnExit is cleared before the dialogue starts, so a later exit does not start
			// the talk again. The early return skips RecheckAll, so when talk follows, input is
			// rechecked only by whatever the dialogue system does.
			if (this.bTalkOnExit)
			{
				this.bTalkOnExit = false;
				Program.GetTheGame().xDialogueSystem.SetDialogue(this.sTalkDialogue, "");
				// The fade count is set to 0 straight after SetDialogue, so this value replaces
				// whatever SetDialogue set.
				Program.GetTheGame().xDialogueSystem.iFadeCount = 0;
				return;
			}
			Program.GetTheGame().xInput_Game.RecheckAll();
		}

		/// <summary>
		/// Fills lxCurrentDisplay from lxDuplicatableItems according to enSelectedCategory, then
		/// selects its first entry.
		/// </summary>
		public void SortDuplicateView()
		{
			// This starts as a deferred query over the list. The filters below only stack more
			// query steps, and nothing runs until ToList is called.
			IEnumerable<Inventory.DisplayItem> enumerable = from entry in this.lxDuplicatableItems
			select entry;
			// Only the eight furniture categories filter here. Any other selection, "All"
			// included, keeps every duplicatable item.
			if (this.enSelectedCategory == InGameMenu.InventoryView.CategorySorting.Furniture_BigStuff)
			{
				enumerable = from entry in enumerable
				where entry.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Furniture_Bigstuff)
				select entry;
			}
			else if (this.enSelectedCategory == InGameMenu.InventoryView.CategorySorting.Furniture_Carpets)
			{
				enumerable = from entry in enumerable
				where entry.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Furniture_Carpet)
				select entry;
			}
			else if (this.enSelectedCategory == InGameMenu.InventoryView.CategorySorting.Furniture_Chairs)
			{
				enumerable = from entry in enumerable
				where entry.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Furniture_Chair)
				select entry;
			}
			else if (this.enSelectedCategory == InGameMenu.InventoryView.CategorySorting.Furniture_Decoration)
			{
				enumerable = from entry in enumerable
				where entry.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Furniture_Decoration)
				select entry;
			}
			else if (this.enSelectedCategory == InGameMenu.InventoryView.CategorySorting.Furniture_Floors)
			{
				enumerable = from entry in enumerable
				where entry.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Furniture_Flooring)
				select entry;
			}
			else if (this.enSelectedCategory == InGameMenu.InventoryView.CategorySorting.Furniture_Surfaces)
			{
				enumerable = from entry in enumerable
				where entry.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Furniture_Surface)
				select entry;
			}
			else if (this.enSelectedCategory == InGameMenu.InventoryView.CategorySorting.Furniture_WallDecor)
			{
				enumerable = from entry in enumerable
				where entry.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Furniture_WallDecoration)
				select entry;
			}
			else if (this.enSelectedCategory == InGameMenu.InventoryView.CategorySorting.Furniture_WallPapers)
			{
				enumerable = from entry in enumerable
				where entry.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Furniture_WallPaper)
				select entry;
			}
			// Items are sorted by iValue from highest to lowest. Example: items worth 50, 200 and
			// 120 display as 200, 120, 50. OrderByDescending is a stable sort, so items with equal
			// value keep their list order.
			enumerable = from entry in enumerable
			orderby entry.xItemDescription.iValue descending
			select entry;
			// ToList copies the result into a new list, so later changes to lxDuplicatableItems do
			// not change what is on screen until this method runs again.
			this.lxCurrentDisplay = enumerable.ToList<Inventory.DisplayItem>();
			if (this.lxCurrentDisplay.Count > 0)
			{
				this.ChangeSelectedItem(this.lxCurrentDisplay[0]);
				return;
			}
			// When the filter leaves nothing, ChangeSelectedItem is called with null, so no item
			// from the previous category stays selected.
			this.ChangeSelectedItem((Inventory.DisplayItem)null);
		}
	}
}
