/*
 * Handles one frame of input for the shop menu, which is a partial class. Any open or close
 * animation counter runs first, and the close phase swaps enCurrentMenu for the pending
 * enTransitionTo or closes the shop. After that, the menu button leaves the shop, and input on the
 * pre-menu list either moves the cursor or opens a sub-menu. Opening a sub-menu means calling
 * TransitionTo and resetting that sub-menu's cursor, scroll and data. In every other menu, the
 * input is forwarded to the matching handler for enCurrentMenu. The shared fields iShopPosition,
 * iScrollOffset and bInContentWindow are reused by many sub-menus, so each branch sets the values
 * it needs on entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;

using SoG.Localization;

namespace SoG
{
    public partial class ShopMenu
    {
        /// <summary>
        /// Meant to be called once per frame with the menu's input state. The open and close phases
        /// are timed in calls, not in seconds. Every path ends in a return or falls off the end, so
        /// at most one action happens per call.
        /// </summary>
        public void Interface(LocalInputHelper xInputMenu)
        {
            // A positive counter is the opening phase. It counts 1, 2, … 10, and on the call where
            // it reaches 11 it resets to 0. Input is not blocked here: with no return in this
            // branch, the rest of the method still runs during the opening frames.
            if (iOpenCloseCounter > 0)
            {
                iOpenCloseCounter++;
                if (iOpenCloseCounter > 10)
                {
                    iOpenCloseCounter = 0;
                }
            }
            else if (iOpenCloseCounter < 0)
            {
                // A negative counter is the closing phase. Starting from -1, ten calls bring it to
                // -11, and that call performs the swap. Every call in this phase returns before
                // any input is read, so presses during the close are ignored.
                iOpenCloseCounter--;
                if (iOpenCloseCounter < -10)
                {
                    // Exit as the pending target ends the close by closing the shop, with no
                    // opening phase afterwards.
                    if (enTransitionTo == ShopType.Exit)
                    {
                        ExitShop();
                        return;
                    }
                    // TransitionInMid receives both the old and the new menu before enCurrentMenu
                    // is overwritten. This order lets it see where the swap comes from.
                    TransitionInMid(enCurrentMenu, enTransitionTo);
                    enCurrentMenu = enTransitionTo;
                    // Setting the counter to 1 starts the opening phase of the new menu right
                    // away. Resetting enTransitionTo to Exit means that a later close started
                    // without a new target ends the shop.
                    iOpenCloseCounter = 1;
                    enTransitionTo = ShopType.Exit;
                }
                return;
            }
            // The menu button is checked before any per-menu input, so in every menu except the
            // guarded ones it starts the exit transition.
            if (xInputMenu.MenuButton.bPressed)
            {
                // In Story mode, the potion assignment menu cannot be left with the menu button
                // until the player has the _Archi_OakalurioBuff flag. Other game modes are not
                // held by this check.
                if (!CAS.Flags.Contains(FlagCodex.FlagID._Archi_OakalurioBuff) && enCurrentMenu == ShopType.PotionAssignMenu && CAS.GameMode == StateMaster.GameModes.Story)
                {
                    return;
                }
                // The pet lure buy menu ignores the menu button completely. Leaving it is left to
                // its own handler.
                if (enCurrentMenu == ShopType.BuyPetLure)
                {
                    return;
                }
                // The furniture menus call OnMenuOpen when they are entered from the pre-menu.
                // This OnMenuExit call is the matching half on the menu-button exit path.
                if (enCurrentMenu == ShopType.FurnitureStore || enCurrentMenu == ShopType.FurnitureDuplicator)
                {
                    this.xHousingShop.OnMenuExit();
                }
                if (enCurrentMenu == ShopType.CatalystMenu)
                {
                    // The catalyst menu calls EnterCatalystMenu on the Arcadia bagman when it
                    // opens. The matching exit call is made here, and only when such a bagman is
                    // currently found.
                    Bagmen.ArcadiaBagman arcadiaBagman = Program.game._EntityMaster_GetBagmanOfType<Bagmen.ArcadiaBagman>();
                    if (arcadiaBagman != null)
                    {
                        arcadiaBagman.ExitCatalystMenu();
                    }
                }
                // This starts the close transition with Exit as its target. The shop itself closes
                // later, when the close phase runs out.
                this.TransitionTo(ShopType.Exit);
                return;
            }
            else
            {
                // In the pre-menu, liEntries holds selection codes in display order.
                // iPreMenuPosition is an index into that list, and iPreMenuSelection is the code
                // found at that index.
                if (enCurrentMenu == ShopType.PreMenu)
                {
                    // Down and Up are exclusive within a frame. The MenuBack and Action checks
                    // below run regardless, in the same call.
                    if (xInputMenu.Down.bPressed)
                    {
                        this.iPreMenuPosition++;
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Move");
                        // The cursor wraps from the end back to the top. With 4 entries and the
                        // cursor at 3, Down gives 4, which becomes 0. liEntries must not be empty,
                        // because the index lookup below would throw.
                        if (this.iPreMenuPosition >= this.liEntries.Count)
                        {
                            this.iPreMenuPosition = 0;
                        }
                        // The code is copied from the list at each move. Action therefore tests
                        // the code, not the cursor position, and entries can be listed in any
                        // order.
                        this.iPreMenuSelection = this.liEntries[this.iPreMenuPosition];
                    }
                    else if (xInputMenu.Up.bPressed)
                    {
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Move");
                        this.iPreMenuPosition--;
                        if (this.iPreMenuPosition < 0)
                        {
                            // Moving up from the top wraps to the last entry. With 4 entries and
                            // the cursor at 0, Up gives -1, which becomes 3.
                            this.iPreMenuPosition = this.liEntries.Count - 1;
                        }
                        this.iPreMenuSelection = this.liEntries[this.iPreMenuPosition];
                    }
                    // Back sets the counter directly instead of calling TransitionTo, so
                    // enTransitionTo keeps its current value. After a completed swap that value is
                    // Exit, so backing out of the pre-menu closes the shop once the countdown
                    // ends.
                    if (xInputMenu.MenuBack.bPressed)
                    {
                        iOpenCloseCounter = -1;
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                    }
                    // Each selection code opens one destination. The branches run in code order,
                    // and each ends by returning, except the pet visibility toggle when playing
                    // offline.
                    if (xInputMenu.Action.bPressed)
                    {
                        // bTalkOnExit is set alongside the exit transition. It marks that this
                        // close came from this pre-menu entry rather than from the menu button.
                        if (this.iPreMenuSelection == 3)
                        {
                            this.TransitionTo(ShopType.Exit);
                            this.bTalkOnExit = true;
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                            return;
                        }
                        // Buy view setup: the category filter is reset to All, the list is rebuilt
                        // by SortBuyView, and the cursor and scroll are set back to the top.
                        if (this.iPreMenuSelection == 0)
                        {
                            this.TransitionTo(ShopType.Buy);
                            this.enSelectedCategory = InGameMenu.InventoryView.CategorySorting.All;
                            this.SortBuyView();
                            // Focus starts in the content window only when exactly two categories
                            // are available after sorting. With 2 it opens inside the list; with 3
                            // or more it opens on the category selector.
                            this.bInContentWindow = (this.lenAvailableCategories.Count == 2);
                            this.iShopPosition = 0;
                            this.iScrollOffset = 0;
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                            return;
                        }
                        // The sell view gets the same reset as the buy view. bInContentWindow is
                        // left at whatever value it already had.
                        if (this.iPreMenuSelection == 1)
                        {
                            this.TransitionTo(ShopType.Sell);
                            this.enSelectedCategory = InGameMenu.InventoryView.CategorySorting.All;
                            this.SortSellView();
                            this.iShopPosition = 0;
                            this.iScrollOffset = 0;
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                            return;
                        }
                        // The crafting view keeps its own cursor in xCraftingView.iCraftPosition,
                        // which is reset here instead of iShopPosition.
                        if (this.iPreMenuSelection == 2)
                        {
                            this.TransitionTo(ShopType.Craft);
                            this.enSelectedCategory = InGameMenu.InventoryView.CategorySorting.All;
                            this.SortCraftView();
                            this.xCraftingView.iCraftPosition = 0;
                            this.iScrollOffset = 0;
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                            return;
                        }
                        if (this.iPreMenuSelection == 4)
                        {
                            this.TransitionTo(ShopType.HairStyle);
                            this.bInContentWindow = true;
                            this.iShopPosition = 0;
                            this.iScrollOffset = 0;
                            // This linear search puts the cursor on the haircut the player
                            // currently wears. If that hairdo is not in lxHaircutList, the cursor
                            // stays at 0.
                            for (int i = 0; i < this.xHairStylistView.lxHaircutList.Count; i++)
                            {
                                if (this.xHairStylistView.lxHaircutList[i].enType == Program.game.xLocalPlayer.xEquipment.xHairdo.enItemType)
                                {
                                    this.iShopPosition = i;
                                    break;
                                }
                            }
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                            // The preview starts from the current hairdo, so the stylist shows the
                            // player unchanged until the selection moves.
                            this.xHairStylistView.xPreviewDisplay.xHairdo = HairdoCodex.GetHairdoInfo(Program.game.xLocalPlayer.xEquipment.xHairdo.enItemType);
                            return;
                        }
                        if (this.iPreMenuSelection == 5)
                        {
                            this.TransitionTo(ShopType.Color);
                            this.bInContentWindow = false;
                            // The hair color enum value is used directly as the cursor index. The
                            // color list must therefore follow the enum order, so that value n
                            // matches row n.
                            this.iShopPosition = (int)Program.game.xLocalPlayer.xEquipment.xClothingSet.enHairColor;
                            this.iScrollOffset = 0;
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                            this.xHairStylistView.xPreviewDisplay.xHairdo = HairdoCodex.GetHairdoInfo(Program.game.xLocalPlayer.xEquipment.xHairdo.enItemType);
                            return;
                        }
                        // The feed menu resets both pet sub-menu cursors and rebuilds its item
                        // list with SortFeedView.
                        if (this.iPreMenuSelection == 6)
                        {
                            this.TransitionTo(ShopType.Feed);
                            this.bInContentWindow = false;
                            this.xPetMenu.iMenuSelection = 0;
                            this.xPetMenu.iItemSelection = 0;
                            this.SortFeedView();
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                            return;
                        }
                        if (this.iPreMenuSelection == 7)
                        {
                            this.TransitionTo(ShopType.ChangeName);
                            // The indexer replaces any earlier "EnterName" input with a fresh one
                            // built with 10. It is then activated so typing reaches it.
                            Program.game.xTextInputMaster.lxActiveInputs["EnterName"] = new TextInput(10);
                            Program.game.xTextInputMaster.lxActiveInputs["EnterName"].bIsActive = true;
                            // The field is pre-filled with the pet's current name. This requires
                            // xPetMenu.enNPCType to be a key in denxOwnedPets, otherwise the
                            // dictionary lookup throws.
                            Program.game.xTextInputMaster.lxActiveInputs["EnterName"].sInput = Program.game.xLocalPlayer.xJournalInfo.denxOwnedPets[this.xPetMenu.enNPCType].sName;
                            this.bInContentWindow = false;
                            this.xPetMenu.iMenuSelection = 0;
                            this.xPetMenu.iItemSelection = 0;
                            this.SortFeedView();
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                            return;
                        }
                        if (this.iPreMenuSelection == 8)
                        {
                            // The pet instance of the selected type owned by the main character is
                            // made the active pet. The shop then closes.
                            Program.game._Pet_SwitchMainCharacterPet_FromFarm(Program.game._Pet_FindPetInstanceOfTypeAndOwner(this.xPetMenu.enNPCType, Program.game.xGameSessionData.xMainCharacter));
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                            this.TransitionTo(ShopType.Exit);
                            return;
                        }
                        if (this.iPreMenuSelection == 9)
                        {
                            // The pet is unequipped only when the active pet is the one this menu
                            // is about. Otherwise the entry just closes the shop.
                            if (Program.game.xLocalPlayer.xEquipment.xActivePet != null && Program.game.xLocalPlayer.xEquipment.xActivePet.enNPCType == this.xPetMenu.enNPCType)
                            {
                                Program.game._Pet_UnEquipMainCharacterPet_OnFarm();
                            }
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                            this.TransitionTo(ShopType.Exit);
                            return;
                        }
                        if (this.iPreMenuSelection == 10)
                        {
                            // The style cursor starts on the pet's current skin index.
                            this.xPetMenu.iMenuSelection = xPetMenu.xPetInfo.bySkin;
                            this.TransitionTo(ShopType.PetStyle);
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                            return;
                        }
                        if (this.iPreMenuSelection == 11)
                        {
                            this.TransitionTo(ShopType.PetSwap);
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                            // The swap cursor starts on the current pet's position in
                            // lenPetsAsList. IndexOf returns -1 when the pet is absent, and that
                            // is replaced by 0 below.
                            this.xPetMenu.iMenuSelection = this.xPetMenu.lenPetsAsList.IndexOf(this.xPetMenu.xPetInfo.enNPCType);
                            if (this.xPetMenu.iMenuSelection >= 0)
                            {
                                return;
                            }
                            this.xPetMenu.iMenuSelection = 0;
                            return;
                        }
                        else if (this.iPreMenuSelection == 12)
                        {
                            // This entry and the next both open the Perks menu. bInMoldMenu
                            // decides which handler receives input later. Only this entry calls
                            // PerkInfo.Init before the menu is used.
                            this.TransitionTo(ShopType.Perks);
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                            RogueLikeMode.PerkInfo.Init();
                            this.xPerkMenu.bInMoldMenu = false;
                            this.xPerkMenu.iMenuSelection = 0;
                            this.xPerkMenu.iScrollOffset = 0;
                            this.xPerkMenu.xPopup.iPopupVariant = -1;
                            return;
                        }
                        else if (this.iPreMenuSelection == 13)
                        {
                            this.TransitionTo(ShopType.Perks);
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                            // The mold variant shares the perk menu state, so cursor, scroll and
                            // popup are reset the same way. PerkInfo.Init is not called for it.
                            this.xPerkMenu.bInMoldMenu = true;
                            this.xPerkMenu.iMenuSelection = 0;
                            this.xPerkMenu.iScrollOffset = 0;
                            this.xPerkMenu.xPopup.iPopupVariant = -1;
                            return;
                        }
                        else if (this.iPreMenuSelection == 14)
                        {
                            // The stats board reuses the bulletin board, so only its scroll is
                            // reset.
                            this.TransitionTo(ShopType.RogueLike_Stats);
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                            this.xBulletinBoard.iScrollOffset = 0;
                            return;
                        }
                        else if (this.iPreMenuSelection == 15)
                        {
                            // The trophy board resets its scroll together with both selection
                            // levels.
                            this.TransitionTo(ShopType.RogueLike_Trophies);
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                            this.xBulletinBoard.iScrollOffset = 0;
                            this.xBulletinBoard.iSubSelection = 0;
                            this.xBulletinBoard.iSelection = 0;
                            return;
                        }
                        else if (this.iPreMenuSelection == 17)
                        {
                            // The high score view is entered with no state reset.
                            this.TransitionTo(ShopType.RogueLike_HighScore);
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                            return;
                        }
                        else if (this.iPreMenuSelection == 18)
                        {
                            // Selling the miscellaneous items is left entirely to SellMisc. No
                            // transition or sound is started here.
                            this.SellMisc();
                            return;
                        }
                        else if (this.iPreMenuSelection == 19)
                        {
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                            // The hide flag is flipped first, so the checks and messages below use
                            // the new value.
                            Program.game.xLocalPlayer.xEquipment.bHidePet = !Program.game.xLocalPlayer.xEquipment.bHidePet;
                            if (!Program.game.xLocalPlayer.xEquipment.bHidePet)
                            {
                                NPC npc = Program.game._Pet_FindPetInstanceOfOwner(CAS.LocalPlayer);
                                // When the pet becomes visible again, its instance in the world is
                                // told to show itself. The cast assumes the behaviour is PetAI;
                                // any other behaviour would leave a null reference for the call.
                                if (npc != null)
                                {
                                    (npc.xBehaviour as Behaviours.PetAI).TurnVisible();
                                }
                            }
                            // In networked play the new flag is sent reliably and in order on the
                            // pet channel. Offline play sends nothing and falls through to the end
                            // of the method.
                            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                            {
                                // The server's message writes the two leading bytes, then the
                                // local player's connection identifier, then the flag.
                                OutMessage outMessage = Program.game._Network_CreateMessage();
                                outMessage.Write((byte)91);
                                outMessage.Write((byte)7);
                                outMessage.Write(CAS.LocalPlayer.iConnectionIdentifier);
                                outMessage.Write(CAS.LocalPlayer.xEquipment.bHidePet);
                                Program.game._Network_SendMessage(outMessage, SequenceChannel.Pets_10, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                                return;
                            }
                            // The client's message has the same leading bytes and flag but no
                            // connection identifier.
                            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                            {
                                OutMessage outMessage2 = Program.game._Network_CreateMessage();
                                outMessage2.Write((byte)91);
                                outMessage2.Write((byte)7);
                                outMessage2.Write(CAS.LocalPlayer.xEquipment.bHidePet);
                                Program.game._Network_SendMessage(outMessage2, SequenceChannel.Pets_10, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                                return;
                            }
                        }
                        else
                        {
                            if (this.iPreMenuSelection == 20)
                            {
                                // OnMenuOpen is called before the transition and pairs with the
                                // OnMenuExit call on the menu-button exit path. The furniture
                                // store then reuses the buy view setup and the two-category focus
                                // rule.
                                this.xHousingShop.OnMenuOpen();
                                this.TransitionTo(ShopType.FurnitureStore);
                                this.enSelectedCategory = InGameMenu.InventoryView.CategorySorting.All;
                                this.SortBuyView();
                                this.bInContentWindow = (this.lenAvailableCategories.Count == 2);
                                this.iShopPosition = 0;
                                this.iScrollOffset = 0;
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                                return;
                            }
                            if (this.iPreMenuSelection == 21)
                            {
                                this.xHousingShop.OnMenuOpen();
                                this.TransitionTo(ShopType.FurnitureDuplicator);
                                this.enSelectedCategory = InGameMenu.InventoryView.CategorySorting.All;
                                // The duplicator builds its list with SortDuplicateView and
                                // applies the two-category focus rule to lenDuplicateCategories
                                // instead.
                                this.SortDuplicateView();
                                this.bInContentWindow = (this.lenDuplicateCategories.Count == 2);
                                this.iShopPosition = 0;
                                this.iScrollOffset = 0;
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                                return;
                            }
                            if (this.iPreMenuSelection == 22)
                            {
                                // The lumber menu starts with iSelectedLumber at 1 and both click
                                // counters cleared.
                                this.TransitionTo(ShopType.LumberShop);
                                this.xLumberMenu.iSelectedLumber = 1;
                                this.xLumberMenu.iLeftClickCounter = 0;
                                this.xLumberMenu.iRightClickCounter = 0;
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                                return;
                            }
                            if (this.iPreMenuSelection == 23)
                            {
                                // Once the remedy quest is done or the gilded flasks are held, the
                                // _PotionType_UNKNOWN entry is swapped for lightning. The Contains
                                // check makes this happen only once, because later visits find no
                                // UNKNOWN entry to remove.
                                if (CAS.IsQuestCompleted(Quests.QuestCodex.QuestID._SideQuest_TheRemedy) || CAS.LocalPlayer.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._KeyItem_GildedFlasks))
                                {
                                    if (this.xPotionAssignMenu.lenPotionsAvailable.Contains(ItemCodex.ItemTypes._PotionType_UNKNOWN))
                                    {
                                        this.xPotionAssignMenu.lenPotionsAvailable.Remove(ItemCodex.ItemTypes._PotionType_UNKNOWN);
                                        this.xPotionAssignMenu.lenPotionsAvailable.Add(ItemCodex.ItemTypes._PotionType_Lightning);
                                    }
                                }
                                this.TransitionTo(ShopType.PotionAssignMenu);
                                this.xPotionAssignMenu.iSelectedPotionSlot = 1;
                                this.iShopPosition = 0;
                                // Slot 0 of the available list is overwritten on each visit, with
                                // the normal health potion in Story mode and the disabled variant
                                // otherwise. The list must have at least one entry.
                                if (CAS.GameMode == StateMaster.GameModes.Story)
                                {
                                    this.xPotionAssignMenu.lenPotionsAvailable[0] = ItemCodex.ItemTypes._PotionType_Health;
                                }
                                else
                                {
                                    this.xPotionAssignMenu.lenPotionsAvailable[0] = ItemCodex.ItemTypes._PotionType_HealthDISABLED;
                                }
                                // If the first equipped potion slot holds a potion, the cursor
                                // moves to that type in the available list. IndexOf gives -1 when
                                // that type is not listed.
                                if (CAS.LocalPlayer.xInventory.lxEquippedPotions[0].enType != ItemCodex.ItemTypes.Null)
                                {
                                    this.iShopPosition = this.xPotionAssignMenu.lenPotionsAvailable.IndexOf(CAS.LocalPlayer.xInventory.lxEquippedPotions[0].enType);
                                }
                                // With a single potion slot, focus goes straight to the content
                                // window. Otherwise bInContentWindow keeps its previous value.
                                if (CAS.LocalPlayer.xInventory.iMaxPotions == 1)
                                {
                                    this.bInContentWindow = true;
                                }
                                // The bottom help bar is replaced with Action for select and
                                // MenuBack for back. Each label is paired with a check that its
                                // translation exists.
                                Program.game.xInGameMenu.ChangeBotHelpBar(new InGameMenu.HelpBarBotEntry[]
                                {
                                    new InGameMenu.HelpBarBotEntry(Program.game.xInput_Menu.Action, Program.game.MiscTextLibrary_GetText("Menus", "InGameMenu_HelpBar_Select"), CAS.TranslationExists("Menus", "InGameMenu_HelpBar_Select")),
                                    new InGameMenu.HelpBarBotEntry(Program.game.xInput_Menu.MenuBack, Program.game.MiscTextLibrary_GetText("Menus", "InGameMenu_HelpBar_Back"), CAS.TranslationExists("Menus", "InGameMenu_HelpBar_Back"))
                                });
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                                return;
                            }
                            else if (this.iPreMenuSelection == 24)
                            {
                                this.TransitionTo(ShopType.TreatMenu);
                                this.iShopPosition = 0;
                                this.xTreatCurseMenu.iSlotSelection = 1;
                                // A snapshot of the currently equipped treats and curses is stored
                                // on entry, before the list is filled, so the menu can compare
                                // later changes against it.
                                this.xTreatCurseMenu.lenSetupOnMenuEnter = Program.game.xGlobalData.WorldRelevantData.GetTreatsAndCursesAsList();
                                this.xTreatCurseMenu.FillTreatList();
                                this.xTreatCurseMenu.bInSlotSelect = false;
                                // In the treat menu, an equipped no-health-orbs curse is recorded
                                // as the conflict. If it is not equipped, enConflict is not
                                // written and keeps its earlier value.
                                if (CAS.WorldRogueLikeData.IsTreatCurseEquipped(RogueLikeMode.TreatsCurses.Curse_NoHealthOrbs))
                                {
                                    this.xTreatCurseMenu.enConflict = RogueLikeMode.TreatsCurses.Curse_NoHealthOrbs;
                                }
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                                return;
                            }
                            else if (this.iPreMenuSelection == 25)
                            {
                                // The curse menu mirrors the treat menu setup, but fills the curse
                                // list instead.
                                this.TransitionTo(ShopType.CurseMenu);
                                this.iShopPosition = 0;
                                this.xTreatCurseMenu.iSlotSelection = 1;
                                this.xTreatCurseMenu.lenSetupOnMenuEnter = Program.game.xGlobalData.WorldRelevantData.GetTreatsAndCursesAsList();
                                this.xTreatCurseMenu.FillCurseList();
                                this.xTreatCurseMenu.bInSlotSelect = false;
                                // Here the conflicting item checked is the better-healing treat,
                                // the opposite pairing from the treat menu.
                                if (CAS.WorldRogueLikeData.IsTreatCurseEquipped(RogueLikeMode.TreatsCurses.Treat_BetterHealing))
                                {
                                    this.xTreatCurseMenu.enConflict = RogueLikeMode.TreatsCurses.Treat_BetterHealing;
                                }
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                                return;
                            }
                            else if (this.iPreMenuSelection == 26)
                            {
                                // The dojo menu resets its star counter and rebuilds its list on
                                // every entry.
                                this.TransitionTo(ShopType.DojoMenu);
                                this.iShopPosition = 0;
                                this.iScrollOffset = 0;
                                this.xDojoMenu.iStarCounter = 0;
                                this.xDojoMenu.FillList();
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                                return;
                            }
                            else if (this.iPreMenuSelection == 27)
                            {
                                // The bishop challenge menu rebuilds its list on every entry.
                                this.TransitionTo(ShopType.BishopChallengeMenu);
                                this.iShopPosition = 0;
                                this.iScrollOffset = 0;
                                this.xBishopChallengeMenu.FillList();
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                                return;
                            }
                            else if (this.iPreMenuSelection == 28)
                            {
                                this.TransitionTo(ShopType.BankMenu);
                                // Buying opens the bank with 1 preselected only when the saved
                                // gold covers BuyPrice, and with 0 otherwise. For example, if
                                // saved gold is below BuyPrice the selection starts at 0.
                                if (CAS.LocalRogueLikeData.iSavedGold >= ShopMenu.BankMenu.BuyPrice)
                                {
                                    this.xBankMenu.iSelectedEssence = 1;
                                }
                                else
                                {
                                    this.xBankMenu.iSelectedEssence = 0;
                                }
                                this.xBankMenu.bIsSelling = false;
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                                return;
                            }
                            else if (this.iPreMenuSelection == 29)
                            {
                                this.TransitionTo(ShopType.BankMenu);
                                // Selling opens the same bank menu with bIsSelling set. It
                                // preselects 1 only when the player holds at least one essence.
                                if (CAS.LocalRogueLikeData.iEssence > 0)
                                {
                                    this.xBankMenu.iSelectedEssence = 1;
                                }
                                else
                                {
                                    this.xBankMenu.iSelectedEssence = 0;
                                }
                                this.xBankMenu.bIsSelling = true;
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                                return;
                            }
                            else if (this.iPreMenuSelection == 30)
                            {
                                // This entry closes the shop immediately with ExitShop, without
                                // the close countdown, and hands over to a world dialogue.
                                // iFadeCount is zeroed after entering the dialogue.
                                this.ExitShop();
                                Program.game._Dialogue_EnterWorldDialogue("Oak_BuyPetItem01", false, "");
                                Program.game.xDialogueSystem.iFadeCount = 0;
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                                this.iShopPosition = 0;
                                this.iScrollOffset = 0;
                                return;
                            }
                            else if (this.iPreMenuSelection == 31)
                            {
                                // The lure menu is opened in swap mode (bWillBuy false) and filled
                                // with taming items before input reaches it.
                                this.TransitionTo(ShopType.SwapPetLure);
                                this.xArcadiaPetLureBuyAndSwitchMenu.bWillBuy = false;
                                this.xArcadiaPetLureBuyAndSwitchMenu.FillListWithTamingItems();
                                this.iShopPosition = 0;
                                this.iScrollOffset = 0;
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                                return;
                            }
                            else if (this.iPreMenuSelection == 32)
                            {
                                // The Arcadia pet list is refilled on entry, and focus starts
                                // outside the content window.
                                this.TransitionTo(ShopType.ArcadiaPetSwap);
                                this.xArcadiaPetIncreaseDecreaseMenu.FillPetList();
                                this.bInContentWindow = false;
                                this.iShopPosition = 0;
                                this.iScrollOffset = 0;
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                                return;
                            }
                            else if (this.iPreMenuSelection == 33)
                            {
                                this.ExitShop();
                                Program.game._Dialogue_EnterWorldDialogue("Oak_BuyPetMaxSizeIncrease01", false, "");
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                                Program.game.xDialogueSystem.iFadeCount = 0;
                                return;
                            }
                            else if (this.iPreMenuSelection == 34)
                            {
                                // The cinema menus reset cursor and scroll, fill their list, and
                                // switch menus. They also queue the cinema pre-render delegate
                                // with the render master.
                                this.iShopPosition = 0;
                                this.iScrollOffset = 0;
                                this.xCinemaMenu.FillFromRecent();
                                this.TransitionTo(ShopType.Cinema_Recent);
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                                // The delegate is taken from the shop menu held by Program.game,
                                // not from this, so it assumes that instance is this menu.
                                Program.game.xRenderMaster.AddToPrerenderQueue(Program.game.xShopMenu.xCinemaMenu.delPreRender);
                                return;
                            }
                            else if (this.iPreMenuSelection == 35)
                            {
                                this.iShopPosition = 0;
                                this.iScrollOffset = 0;
                                this.xCinemaMenu.FillFromHighScore();
                                this.TransitionTo(ShopType.Cinema_HighScore);
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                                Program.game.xRenderMaster.AddToPrerenderQueue(Program.game.xShopMenu.xCinemaMenu.delPreRender);
                                return;
                            }
                            else if (this.iPreMenuSelection == 36)
                            {
                                this.iShopPosition = 0;
                                this.iScrollOffset = 0;
                                this.TransitionTo(ShopType.Cinema_Favorites);
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                                Program.game.xRenderMaster.AddToPrerenderQueue(Program.game.xShopMenu.xCinemaMenu.delPreRender);
                                return;
                            }
                            else if (this.iPreMenuSelection == 37)
                            {
                                // The public and friends lists restart paging at 1 with the
                                // end-of-leaderboard flag cleared. The old list is then emptied
                                // before the first batch is requested.
                                this.iShopPosition = 0;
                                this.iScrollOffset = 0;
                                this.xCinemaMenu.iLowestSteamSearchResult = 1;
                                this.xCinemaMenu.bEndOfLeaderboardReached = false;
                                this.xCinemaMenu.ClearList(this.xCinemaMenu.lxPublic);
                                // The first download is requested before the transition, so the
                                // request is made as the close phase begins.
                                Cinema_DownloadMoreEntries(ShopType.Cinema_Public);
                                this.TransitionTo(ShopType.Cinema_Public);
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                                Program.game.xRenderMaster.AddToPrerenderQueue(Program.game.xShopMenu.xCinemaMenu.delPreRender);
                                return;
                            }
                            else if (this.iPreMenuSelection == 38)
                            {
                                this.iShopPosition = 0;
                                this.iScrollOffset = 0;
                                this.xCinemaMenu.iLowestSteamSearchResult = 1;
                                this.xCinemaMenu.bEndOfLeaderboardReached = false;
                                this.xCinemaMenu.ClearList(this.xCinemaMenu.lxFriends);
                                Cinema_DownloadMoreEntries(ShopType.Cinema_Friends);
                                this.TransitionTo(ShopType.Cinema_Friends);
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                                Program.game.xRenderMaster.AddToPrerenderQueue(Program.game.xShopMenu.xCinemaMenu.delPreRender);
                                return;
                            }
                            else if (this.iPreMenuSelection == 39)
                            {
                                // The privacy entry closes the shop at once and starts a world
                                // dialogue, as the other dialogue entries do.
                                this.ExitShop();
                                Program.game._Dialogue_EnterWorldDialogue("Cinema_ChangePrivacy01", false, "");
                                Program.game.xDialogueSystem.iFadeCount = 0;
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                                this.iShopPosition = 0;
                                this.iScrollOffset = 0;
                                return;
                            }
                            else if (this.iPreMenuSelection == 40)
                            {
                                // InitAndRefresh runs after TransitionTo here. The shared cursor
                                // and scroll are then reset.
                                this.TransitionTo(ShopType.PinMenu);
                                this.xPinMenu.InitAndRefresh();
                                this.iShopPosition = 0;
                                this.iScrollOffset = 0;
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                                return;
                            }
                            else if (this.iPreMenuSelection == 41)
                            {
                                // The catalyst menu opens only for a host or offline player. A
                                // client closes the shop and gets a dialogue instead.
                                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                                {
                                    this.TransitionTo(ShopType.CatalystMenu);
                                    // The cursor starts at the number of catalysts equipped in the
                                    // world data.
                                    this.iShopPosition = CAS.WorldRogueLikeData.byCatalystsEquipped;
                                    this.iScrollOffset = 0;
                                    // The bagman is told the catalyst menu is open. The
                                    // menu-button exit path makes the matching ExitCatalystMenu
                                    // call.
                                    Bagmen.ArcadiaBagman arcadiaBagman = Program.game._EntityMaster_GetBagmanOfType<Bagmen.ArcadiaBagman>();
                                    if (arcadiaBagman != null)
                                    {
                                        arcadiaBagman.EnterCatalystMenu();
                                    }
                                }
                                else
                                {
                                    // On a client, the shared cursor and scroll are reset after
                                    // the exit. The sound below plays on both paths.
                                    this.ExitShop();
                                    Program.game._Dialogue_EnterWorldDialogue("PerksAndPrayers_ClientCatalyst", false, "");
                                    Program.game.xDialogueSystem.iFadeCount = 0;
                                    this.iShopPosition = 0;
                                    this.iScrollOffset = 0;
                                }
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                                return;
                            }
                            else if (this.iPreMenuSelection == 42)
                            {
                                // The transmute menu is refreshed before the transition, so its
                                // data is ready when input is forwarded to it.
                                this.xTransmuteMenu.InitAndRefresh();
                                this.TransitionTo(ShopType.SkillTransmuteMenu);
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                                return;
                            }
                            else if (this.iPreMenuSelection == 43)
                            {
                                // The seed menu is refreshed first, because its display list
                                // decides whether the menu opens at all.
                                this.xSeedMenu.InitAndRefresh();
                                this.iScrollOffset = 0;
                                // With no seeds to show, the shop closes immediately and a world
                                // dialogue explains why.
                                if (this.xSeedMenu.lxDisplayList.Count == 0)
                                {
                                    this.ExitShop();
                                    Program.game._Dialogue_EnterWorldDialogue("Bark_NoSeeds01", false, "");
                                    Program.game.xDialogueSystem.iFadeCount = 0;
                                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                                    this.iShopPosition = 0;
                                    this.iScrollOffset = 0;
                                    return;
                                }
                                this.TransitionTo(ShopType.SeedPlantMenu);
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                                return;
                            }
                            else
                            {
                                // Any code without a branch sends the transition back to the
                                // pre-menu, with no sound and no state reset.
                                this.TransitionTo(ShopType.PreMenu);
                                return;
                            }
                        }
                    }
                }
                else
                {
                    // Outside the pre-menu, input goes to the handler for enCurrentMenu. The buy
                    // screen and both furniture screens share BuyInterface.
                    if (enCurrentMenu == ShopType.Buy || enCurrentMenu == ShopType.FurnitureStore || enCurrentMenu == ShopType.FurnitureDuplicator)
                    {
                        this.BuyInterface(xInputMenu);
                        return;
                    }
                    if (enCurrentMenu == ShopType.Sell)
                    {
                        this.SellInterface(xInputMenu);
                        return;
                    }
                    if (enCurrentMenu == ShopType.Craft)
                    {
                        this.CraftInterface(xInputMenu);
                        return;
                    }
                    if (enCurrentMenu == ShopType.HairStyle)
                    {
                        this.HaircutInterface(xInputMenu);
                        return;
                    }
                    if (enCurrentMenu == ShopType.Color)
                    {
                        this.ColorSwapInterface(xInputMenu);
                        return;
                    }
                    if (enCurrentMenu == ShopType.Feed)
                    {
                        this.PetFeedInterface(xInputMenu);
                        return;
                    }
                    if (enCurrentMenu == ShopType.ChangeName)
                    {
                        this.PetRenameInterface(xInputMenu);
                        return;
                    }
                    if (enCurrentMenu == ShopType.PetStyle)
                    {
                        this.PetStyleInterface(xInputMenu);
                        return;
                    }
                    if (enCurrentMenu == ShopType.PetSwap)
                    {
                        this.PetSwapInterface(xInputMenu);
                        return;
                    }
                    // Both perk entries share ShopType.Perks, so the bInMoldMenu flag set on entry
                    // picks the handler.
                    if (enCurrentMenu == ShopType.Perks)
                    {
                        if (this.xPerkMenu.bInMoldMenu)
                        {
                            this.MoldEssenceInterface(xInputMenu);
                            return;
                        }
                        this.PerkInterface(xInputMenu);
                        return;
                    }
                    else
                    {
                        if (enCurrentMenu == ShopType.RogueLike_HighScore)
                        {
                            this.HighscoreInterface(xInputMenu);
                            return;
                        }
                        if (enCurrentMenu == ShopType.RogueLike_Stats)
                        {
                            this.ArcadeModeStatsInterface(xInputMenu);
                            return;
                        }
                        if (enCurrentMenu == ShopType.RogueLike_Trophies)
                        {
                            this.ArcadeModeTrophiesInterface(xInputMenu);
                            return;
                        }
                        if (enCurrentMenu == ShopType.NurseHeal)
                        {
                            this.NurseInterface(xInputMenu);
                            return;
                        }
                        if (enCurrentMenu == ShopType.QuickLevel)
                        {
                            this.QuickLevelInterface(xInputMenu);
                            return;
                        }
                        if (enCurrentMenu == ShopType.LumberShop)
                        {
                            this.LumberInterface(xInputMenu);
                            return;
                        }
                        if (enCurrentMenu == ShopType.PotionAssignMenu)
                        {
                            this.PotionAssignInterface(xInputMenu);
                            return;
                        }
                        // The treat and curse menus share one handler. The list filled on entry
                        // tells them apart.
                        if (enCurrentMenu == ShopType.TreatMenu || enCurrentMenu == ShopType.CurseMenu)
                        {
                            this.TreatCurseAssignInterface(xInputMenu);
                            return;
                        }
                        if (enCurrentMenu == ShopType.DojoMenu)
                        {
                            this.DojoTrainingSelectionInterface(xInputMenu);
                            return;
                        }
                        if (enCurrentMenu == ShopType.BishopChallengeMenu)
                        {
                            this.BishopChallengerunInterface(xInputMenu);
                            return;
                        }
                        if (enCurrentMenu == ShopType.BankMenu)
                        {
                            this.BankInterface(xInputMenu);
                            return;
                        }
                        // Buying and swapping pet lures share one handler, which can tell them
                        // apart through bWillBuy.
                        if (enCurrentMenu == ShopType.BuyPetLure || enCurrentMenu == ShopType.SwapPetLure)
                        {
                            this.BuySwapPetLureInterface(xInputMenu);
                            return;
                        }
                        if (enCurrentMenu == ShopType.ArcadiaPetSwap)
                        {
                            this.ArcadiaPetSwap(xInputMenu);
                            return;
                        }
                        if (enCurrentMenu == ShopType.EggPlacement)
                        {
                            this.ArcadiaEggPlacement(xInputMenu);
                            return;
                        }
                        else if (enCurrentMenu == ShopType.Cinema_Recent || enCurrentMenu == ShopType.Cinema_Public || enCurrentMenu == ShopType.Cinema_HighScore || enCurrentMenu == ShopType.Cinema_Friends || enCurrentMenu == ShopType.Cinema_Favorites)
                        {
                            // All five cinema lists share one handler. A menu type with no
                            // matching branch gets no input handling in this method.
                            this.CinemaInterface(xInputMenu);
                            return;
                        }
                        else if (enCurrentMenu == ShopType.PinMenu)
                        {
                            this.PinInterface(xInputMenu);
                            return;
                        }
                        else if (enCurrentMenu == ShopType.CatalystMenu)
                        {
                            this.CatalystInterface(xInputMenu);
                            return;
                        }
                        else if (enCurrentMenu == ShopType.SkillTransmuteMenu)
                        {
                            this.TransmuteInterface(xInputMenu);
                            return;
                        }
                        else if (enCurrentMenu == ShopType.SeedPlantMenu)
                        {
                            this.SeedMenuInterface(xInputMenu);
                            return;
                        }
                    }
                }
            }
        }
    }
}
