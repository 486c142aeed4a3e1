/*
 * Per-frame input handlers for the roguelike perk shop, the essence molding shop and the pet menus
 * (swap, skin style, rename, feed). Each handler reads one LocalInputHelper and changes menu
 * state, save data and sounds. The perk and molding handlers share xPerkMenu: iMenuSelection and
 * iScrollOffset track the row list, and xPerkMenu.xPopup holds a secondary option list. A negative
 * iPopupVariant means no popup is open, so the Up/Down, Action and MenuBack handling each branch
 * on it. The pet handlers work on xPetMenu and return to ShopType.PreMenu; the feed handler
 * instead switches between a category list and a three-column item grid through bInContentWindow.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    #region Shop Menu Class
    public partial class ShopMenu
    {
        #region Perk Menu Interface
        /// <summary>
        /// Runs one frame of the perk shop. On the list level, Action on an owned perk offers
        /// Unequip or one Equip option per unlocked slot. Action on an unowned, affordable perk
        /// offers Unlock. Inside the popup, Action applies the chosen option to
        /// xLocalRoguelikeData. Every equip change is sent over the network.
        /// </summary>
        private void PerkInterface(LocalInputHelper xInputMenu)
        {
            // Fetched once per call and used for the navigation and MenuBack cues; the Action
            // block fetches its own reference.
            SoundSystem xSound = Program.GetTheGame().xSoundSystem;

            // The popup gets its per-frame update before any input is read, so the iPopupVariant
            // tested below reflects this frame's popup state.
            xPerkMenu.xPopup.StandardUpdate();

            // A negative iPopupVariant means no popup is open, so Up/Down move the perk list.
            // Otherwise Up/Down move the popup cursor.
            if (xPerkMenu.xPopup.iPopupVariant < 0)
            {
                #region Perk Selection Menu

                #region Input Handling (Main)

                // Set by either direction so the scroll window is corrected once, after both Up
                // and Down have been applied.
                bool bChangedSelection = false;

                if (xInputMenu.Down.bPressed == true)
                {
                    bChangedSelection = true;
                    xPerkMenu.iMenuSelection++;
                    // Wraps past the last row back to the top, for example from row 9 of 10 rows
                    // to row 0.
                    if (xPerkMenu.iMenuSelection >= xPerkMenu.lxActiveViewSet.Count)
                    {
                        xPerkMenu.iMenuSelection = 0;
                    }
                    xSound.PlayInterfaceCue("Menu_Move");
                }

                if (xInputMenu.Up.bPressed == true)
                {
                    bChangedSelection = true;
                    xPerkMenu.iMenuSelection--;
                    // Wraps above the first row to the last row, Count - 1.
                    if (xPerkMenu.iMenuSelection < 0)
                    {
                        xPerkMenu.iMenuSelection = xPerkMenu.lxActiveViewSet.Count - 1;
                    }
                    xSound.PlayInterfaceCue("Menu_Move");
                }

                // The list shows five rows, iScrollOffset through iScrollOffset + 4. With 10 rows,
                // wrapping up from 0 to 9 gives 9 > 0 + 4, so the offset becomes 5. Wrapping down
                // from 9 to 0 gives 0 < 5, so the offset becomes 0.
                if (bChangedSelection == true)
                {
                    if (xPerkMenu.iMenuSelection < xPerkMenu.iScrollOffset)
                    {
                        xPerkMenu.iScrollOffset = xPerkMenu.iMenuSelection;
                    }
                    else if (xPerkMenu.iMenuSelection > xPerkMenu.iScrollOffset + 4)
                    {
                        xPerkMenu.iScrollOffset = xPerkMenu.iMenuSelection - 4;
                    }
                }

                #endregion
                #endregion
            }
            else
            {
                #region Popup Menu

                #region Input Handling (Popup)

                if (xInputMenu.Up.bPressed == true)
                {
                    xSound.PlayInterfaceCue("Menu_Move");
                    // The popup cursor wraps around lxOptionsToShow in both directions, the same
                    // way the list cursor does.
                    xPerkMenu.xPopup.iPopupPosition--;
                    if (xPerkMenu.xPopup.iPopupPosition < 0)
                    {
                        xPerkMenu.xPopup.iPopupPosition = xPerkMenu.xPopup.lxOptionsToShow.Count - 1;
                    }
                }

                if (xInputMenu.Down.bPressed == true)
                {
                    xSound.PlayInterfaceCue("Menu_Move");
                    xPerkMenu.xPopup.iPopupPosition++;
                    if (xPerkMenu.xPopup.iPopupPosition > xPerkMenu.xPopup.lxOptionsToShow.Count - 1)
                    {
                        xPerkMenu.xPopup.iPopupPosition = 0;
                    }
                }

                #endregion

                #endregion
            }

            // Action is checked after navigation, so it acts on the row or option chosen in this
            // same frame.
            if (xInputMenu.Action.bPressed == true)
            {

                SoundSystem xSoundSys = Program.GetTheGame().xSoundSystem;

                // The popup state is read again here. Opening a popup in this branch does not
                // reach the popup branch until the next frame.
                if (xPerkMenu.xPopup.iPopupVariant < 0)
                {
                    #region Perk Selection Menu


                    // The selected row supplies the perk; lxActiveViewSet is indexed directly by
                    // iMenuSelection.
                    RogueLikeMode.Perks enPerk = xPerkMenu.lxActiveViewSet[xPerkMenu.iMenuSelection].enPerk;
                    // The option list is cleared before any branch runs, even one that opens no
                    // popup, so stale options never carry into the next EnterPopup.
                    xPerkMenu.xPopup.lxOptionsToShow.Clear();

                    if (Program.game.xGlobalData.xLocalRoguelikeData.lenPerksOwned.Contains(enPerk) == true)
                    {
                        // Owned PerkSlot02 and PerkSlot03 entries are slot upgrades, not
                        // equippable perks. Choosing them again opens nothing and plays no cue.
                        if (enPerk != RogueLikeMode.Perks.PerkSlot02 &&
                            enPerk != RogueLikeMode.Perks.PerkSlot03)
                        {
                            // An equipped perk only offers Unequip. Otherwise one Equip option is
                            // listed per unlocked slot, so with iPerkSlots == 2 the popup shows
                            // Equip01 and Equip02.
                            if (Program.game.xGlobalData.xLocalRoguelikeData.IsPerkEquipped(enPerk) == true)
                            {
                                xPerkMenu.xPopup.lxOptionsToShow.Add(InGameMenu.PopupA.Options.Perk_Unequip);
                            }
                            else if (enPerk != RogueLikeMode.Perks.PerkSlot02 &&
                                     enPerk != RogueLikeMode.Perks.PerkSlot03)
                            {
                                xPerkMenu.xPopup.lxOptionsToShow.Add(InGameMenu.PopupA.Options.Perk_Equip01);
                                if (Program.game.xGlobalData.xLocalRoguelikeData.iPerkSlots >= 2)
                                {
                                    xPerkMenu.xPopup.lxOptionsToShow.Add(InGameMenu.PopupA.Options.Perk_Equip02);
                                }
                                if (Program.game.xGlobalData.xLocalRoguelikeData.iPerkSlots >= 3)
                                {
                                    xPerkMenu.xPopup.lxOptionsToShow.Add(InGameMenu.PopupA.Options.Perk_Equip03);
                                }
                            }
                            // Both the Unequip and the Equip lists open the popup with the same
                            // variant, 0.
                            xPerkMenu.xPopup.EnterPopup(0);
                            xSoundSys.PlayInterfaceCue("Menu_Changed");
                        }
                    }
                    else
                    {
                        // Unlock is offered only when the current iEssence covers the cost.
                        // Affordability is checked here, not again when Unlock is confirmed.
                        if (xPerkMenu.lxActiveViewSet[xPerkMenu.iMenuSelection].iEssenceCost <= Program.game.xGlobalData.xLocalRoguelikeData.iEssence)
                        {
                            xPerkMenu.xPopup.lxOptionsToShow.Add(InGameMenu.PopupA.Options.Perk_Unlock);
                            xPerkMenu.xPopup.EnterPopup(0);
                            xSoundSys.PlayInterfaceCue("Menu_Changed");
                        }
                    }



                    #endregion
                }
                else
                {
                    #region Popup Menu

                    RogueLikeMode.Perks enPerk = xPerkMenu.lxActiveViewSet[xPerkMenu.iMenuSelection].enPerk;
                    // iPopupPosition indexes the option list built when the popup opened. The
                    // navigation above keeps it inside 0..Count-1.
                    InGameMenu.PopupA.Options enOption = xPerkMenu.xPopup.lxOptionsToShow[xPerkMenu.xPopup.iPopupPosition];
                    Game1 xGame = Program.GetTheGame();
                    // Set by each branch that changes an equip slot, so one message carries the
                    // final slot contents after the change.
                    bool bSendEquipMessage = false;

                    if (enOption == InGameMenu.PopupA.Options.Perk_Unlock)
                    {
                        #region Unlocking Perk

                        // Unlocking a slot perk raises iPerkSlots by one and closes the popup.
                        // Buying PerkSlot02 with iPerkSlots == 1 gives 2 slots.
                        if (enPerk == RogueLikeMode.Perks.PerkSlot02 || enPerk == RogueLikeMode.Perks.PerkSlot03)
                        {
                            Program.game.xGlobalData.xLocalRoguelikeData.iPerkSlots += 1;
                            xPerkMenu.xPopup.ExitPopup();
                            xSoundSys.PlayInterfaceCue("Buy_item");
                        }
                        else
                        {
                            // Unlocking an ordinary perk keeps the popup open and swaps its
                            // content for the Equip options, so the player can equip the new perk
                            // at once. There is one option per slot, using the same iPerkSlots
                            // thresholds as the list-level branch.
                            xPerkMenu.xPopup.lxOptionsToShow.Clear();
                            xPerkMenu.xPopup.lxOptionsToShow.Add(InGameMenu.PopupA.Options.Perk_Equip01);
                            if (Program.game.xGlobalData.xLocalRoguelikeData.iPerkSlots >= 2)
                            {
                                xPerkMenu.xPopup.lxOptionsToShow.Add(InGameMenu.PopupA.Options.Perk_Equip02);
                            }
                            if (Program.game.xGlobalData.xLocalRoguelikeData.iPerkSlots >= 3)
                            {
                                xPerkMenu.xPopup.lxOptionsToShow.Add(InGameMenu.PopupA.Options.Perk_Equip03);
                            }
                            xSoundSys.PlayInterfaceCue("Buy_item");
                        }
                        // Runs for both unlock kinds: the perk is recorded as owned and its
                        // iEssenceCost is subtracted from iEssence.
                        Program.game.xGlobalData.xLocalRoguelikeData.lenPerksOwned.Add(xPerkMenu.lxActiveViewSet[xPerkMenu.iMenuSelection].enPerk);
                        Program.game.xGlobalData.xLocalRoguelikeData.iEssence -= xPerkMenu.lxActiveViewSet[xPerkMenu.iMenuSelection].iEssenceCost;
                        xSoundSys.PlayInterfaceCue("Menu_Changed");

                        #endregion
                    }
                    else if (enOption == InGameMenu.PopupA.Options.Perk_Unequip)
                    {
                        #region Dequipping Perk
                        // Unequipping goes through UnequipPerk on the roguelike data. The Equip
                        // options below write the slot fields directly.
                        Program.game.xGlobalData.xLocalRoguelikeData.UnequipPerk(xPerkMenu.lxActiveViewSet[xPerkMenu.iMenuSelection].enPerk);
                        xSoundSys.PlayInterfaceCue("EquipGear");
                        xPerkMenu.xPopup.ExitPopup();
                        bSendEquipMessage = true;
                        #endregion
                    }
                    else if (enOption == InGameMenu.PopupA.Options.Perk_Equip01)
                    {
                        #region Perk Option #01
                        // Equip01 overwrites enPerkSlot01 with the selected perk, replacing
                        // whatever was there. Equip02 and Equip03 do the same for their slots.
                        Program.game.xGlobalData.xLocalRoguelikeData.enPerkSlot01 = xPerkMenu.lxActiveViewSet[xPerkMenu.iMenuSelection].enPerk;
                        xSoundSys.PlayInterfaceCue("EquipGear");
                        xPerkMenu.xPopup.ExitPopup();
                        bSendEquipMessage = true;
                        #endregion
                    }
                    else if (enOption == InGameMenu.PopupA.Options.Perk_Equip02)
                    {
                        #region Perk Option #02
                        Program.game.xGlobalData.xLocalRoguelikeData.enPerkSlot02 = xPerkMenu.lxActiveViewSet[xPerkMenu.iMenuSelection].enPerk;
                        xSoundSys.PlayInterfaceCue("EquipGear");
                        xPerkMenu.xPopup.ExitPopup();
                        bSendEquipMessage = true;
                        #endregion
                    }
                    else if (enOption == InGameMenu.PopupA.Options.Perk_Equip03)
                    {
                        #region Perk Option #03
                        Program.game.xGlobalData.xLocalRoguelikeData.enPerkSlot03 = xPerkMenu.lxActiveViewSet[xPerkMenu.iMenuSelection].enPerk;
                        xSoundSys.PlayInterfaceCue("EquipGear");
                        xPerkMenu.xPopup.ExitPopup();
                        bSendEquipMessage = true;
                        #endregion
                    }

                    // Only equip changes are sent. Unlocking alone sends nothing. When neither the
                    // Server nor the Client role is active, no message is built.
                    if (bSendEquipMessage == true)
                    {
                        #region Network Messages
                        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                        {
                            OutMessage xMessage = xGame._Network_CreateMessage();
                            // The server message is byte 98, then the local player's
                            // iConnectionIdentifier, then the three slots as ushort values. The
                            // receiver can tell whose perks changed from the identifier.
                            xMessage.Write((byte)98);
                            xMessage.Write(Program.game.xLocalPlayer.iConnectionIdentifier);
                            xMessage.Write((ushort)Program.game.xGlobalData.xLocalRoguelikeData.enPerkSlot01);
                            xMessage.Write((ushort)Program.game.xGlobalData.xLocalRoguelikeData.enPerkSlot02);
                            xMessage.Write((ushort)Program.game.xGlobalData.xLocalRoguelikeData.enPerkSlot03);
                            // Sent on channel 7 with ReliableOrdered delivery, so slot updates
                            // arrive and apply in the order they were made.
                            xGame._Network_SendMessage(xMessage, 7, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                        }
                        else if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                        {
                            OutMessage xMessage = xGame._Network_CreateMessage();
                            // The client message has the same layout without the connection
                            // identifier: byte 98 followed by the three slots as ushort values.
                            xMessage.Write((byte)98);
                            xMessage.Write((ushort)Program.game.xGlobalData.xLocalRoguelikeData.enPerkSlot01);
                            xMessage.Write((ushort)Program.game.xGlobalData.xLocalRoguelikeData.enPerkSlot02);
                            xMessage.Write((ushort)Program.game.xGlobalData.xLocalRoguelikeData.enPerkSlot03);
                            xGame._Network_SendMessage(xMessage, 7, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                        }
                        #endregion
                    }

                    #endregion
                }


            }

            // MenuBack on the list level leaves for the PreMenu and returns at once. Inside a
            // popup it only closes the popup.
            if (xInputMenu.MenuBack.bPressed)
            {
                #region Menu Back

                if (xPerkMenu.xPopup.iPopupVariant < 0)
                {
                    TransitionTo(ShopType.PreMenu);
                    xSound.PlayInterfaceCue("Menu_Cancel");
                    return;
                }
                xPerkMenu.xPopup.ExitPopup();

                #endregion

            }



        }
        #endregion
        #region Toolkit Molding Interface
        /// <summary>
        /// Runs one frame of the molding shop. It uses the same xPerkMenu selection, scroll offset
        /// and popup as the perk shop, but over lxAvailableMoldings. Buying an item records it as
        /// acquired, gives the local player one copy and subtracts its essence cost.
        /// </summary>
        private void MoldEssenceInterface(LocalInputHelper xInputMenu)
        {
            SoundSystem xSound = Program.GetTheGame().xSoundSystem;

            // As in the perk handler, the popup updates before input so the iPopupVariant checks
            // below see its current state.
            xPerkMenu.xPopup.StandardUpdate();

            if (xPerkMenu.xPopup.iPopupVariant < 0)
            {
                #region Essence Menu

                #region Input Handling (Main)

                bool bChangedSelection = false;

                if (xInputMenu.Down.bPressed == true)
                {
                    bChangedSelection = true;
                    xPerkMenu.iMenuSelection++;
                    // The wrap and five-row scroll rules match the perk list, but bounds come from
                    // lxAvailableMoldings.Count.
                    if (xPerkMenu.iMenuSelection >= xPerkMenu.lxAvailableMoldings.Count)
                    {
                        xPerkMenu.iMenuSelection = 0;
                    }
                    xSound.PlayInterfaceCue("Menu_Move");
                }

                if (xInputMenu.Up.bPressed == true)
                {
                    bChangedSelection = true;
                    xPerkMenu.iMenuSelection--;
                    if (xPerkMenu.iMenuSelection < 0)
                    {
                        xPerkMenu.iMenuSelection = xPerkMenu.lxAvailableMoldings.Count - 1;
                    }
                    xSound.PlayInterfaceCue("Menu_Move");
                }

                // The selection is kept within iScrollOffset..iScrollOffset + 4. Moving from row 5
                // to row 6 with offset 1 makes the offset 2.
                if (bChangedSelection == true)
                {
                    if (xPerkMenu.iMenuSelection < xPerkMenu.iScrollOffset)
                    {
                        xPerkMenu.iScrollOffset = xPerkMenu.iMenuSelection;
                    }
                    else if (xPerkMenu.iMenuSelection > xPerkMenu.iScrollOffset + 4)
                    {
                        xPerkMenu.iScrollOffset = xPerkMenu.iMenuSelection - 4;
                    }
                }

                #endregion
                #endregion
            }
            else
            {
                #region Popup Menu

                #region Input Handling (Popup)

                // Popup navigation is identical to the perk shop's and wraps over lxOptionsToShow.
                if (xInputMenu.Up.bPressed == true)
                {
                    xSound.PlayInterfaceCue("Menu_Move");
                    xPerkMenu.xPopup.iPopupPosition--;
                    if (xPerkMenu.xPopup.iPopupPosition < 0)
                    {
                        xPerkMenu.xPopup.iPopupPosition = xPerkMenu.xPopup.lxOptionsToShow.Count - 1;
                    }
                }

                if (xInputMenu.Down.bPressed == true)
                {
                    xSound.PlayInterfaceCue("Menu_Move");
                    xPerkMenu.xPopup.iPopupPosition++;
                    if (xPerkMenu.xPopup.iPopupPosition > xPerkMenu.xPopup.lxOptionsToShow.Count - 1)
                    {
                        xPerkMenu.xPopup.iPopupPosition = 0;
                    }
                }

                #endregion

                #endregion
            }

            if (xInputMenu.Action.bPressed == true)
            {

                SoundSystem xSoundSys = Program.GetTheGame().xSoundSystem;

                if (xPerkMenu.xPopup.iPopupVariant < 0)
                {
                    #region Toolkit Molding Menu


                    // Items already in lenAquiredTransferrableItems open nothing. Each molding can
                    // be bought once this way.
                    if (Program.game.xGlobalData.xLocalRoguelikeData.lenAquiredTransferrableItems.Contains(xPerkMenu.lxAvailableMoldings[xPerkMenu.iMenuSelection].enItem) == false)
                    {
                        // The Perk_Unlock option is reused as the buy option. It appears only when
                        // iEssenceCost is no more than iEssence at this moment.
                        xPerkMenu.xPopup.lxOptionsToShow.Clear();
                        if (xPerkMenu.lxAvailableMoldings[xPerkMenu.iMenuSelection].iEssenceCost <= Program.game.xGlobalData.xLocalRoguelikeData.iEssence)
                        {
                            xPerkMenu.xPopup.lxOptionsToShow.Add(InGameMenu.PopupA.Options.Perk_Unlock);
                            xPerkMenu.xPopup.EnterPopup(0);
                            xSoundSys.PlayInterfaceCue("Menu_Changed");
                        }
                    }



                    #endregion
                }
                else
                {
                    #region Popup Menu

                    // The item is read from the selected row again on confirm, so the row chosen
                    // when the popup opened must still be selected.
                    ItemCodex.ItemTypes enItem = xPerkMenu.lxAvailableMoldings[xPerkMenu.iMenuSelection].enItem;
                    InGameMenu.PopupA.Options enOption = xPerkMenu.xPopup.lxOptionsToShow[xPerkMenu.xPopup.iPopupPosition];

                    if (enOption == InGameMenu.PopupA.Options.Perk_Unlock)
                    {
                        #region Unlocking Item
                    
                        // The item is recorded as acquired before the pickup, and the cost is
                        // subtracted after it. The cost is not checked against iEssence again
                        // here.
                        Program.game.xGlobalData.xLocalRoguelikeData.lenAquiredTransferrableItems.Add(enItem);
                        // One copy of the item goes to CAS.LocalPlayer through the game's pickup
                        // routine.
                        Program.game._Item_PickUp(enItem, CAS.LocalPlayer, 1, false);
                        Program.game.xGlobalData.xLocalRoguelikeData.iEssence -= xPerkMenu.lxAvailableMoldings[xPerkMenu.iMenuSelection].iEssenceCost;

                        xSoundSys.PlayInterfaceCue("Buy_item");
                        xPerkMenu.xPopup.ExitPopup();

                        #endregion
                    }

                    #endregion
                }


            }

            // MenuBack leaves to the PreMenu from the list, or only closes the popup when one is
            // open.
            if (xInputMenu.MenuBack.bPressed)
            {
                #region Menu Back

                if (xPerkMenu.xPopup.iPopupVariant < 0)
                {
                    TransitionTo(ShopType.PreMenu);
                    xSound.PlayInterfaceCue("Menu_Cancel");
                    return;
                }
                xPerkMenu.xPopup.ExitPopup();

                #endregion

            }



        }
        #endregion

        #region Pet Menu Functions
        #region Main Interfaces
        /// <summary>
        /// Pet swap list: Up/Down move over lenPetsAsList with a four-row scroll window. Action
        /// equips the chosen pet unless it is already the current one, then returns to the PreMenu
        /// either way.
        /// </summary>
        private void PetSwapInterface(LocalInputHelper xInputMenu)
        {
            SoundSystem xSound = Program.GetTheGame().xSoundSystem;

            if (xInputMenu.Down.bPressed == true)
            {
                xPetMenu.iMenuSelection += 1;
                // Wraps to the top past the end. Then the selection is kept in
                // iScrollOffset..iScrollOffset + 3. From 4 with offset 0, 4 > 3 so the offset
                // becomes 1.
                if (xPetMenu.iMenuSelection >= xPetMenu.lenPetsAsList.Count)
                {
                    xPetMenu.iMenuSelection = 0;
                }
                xSound.PlayInterfaceCue("Menu_Move");

                // These checks matter after wrapping: going from the last row to row 0 makes 0 <
                // offset, which resets the offset to 0.
                if (xPetMenu.iMenuSelection < xPetMenu.iScrollOffset)
                {
                    xPetMenu.iScrollOffset = xPetMenu.iMenuSelection;
                }
                if (xPetMenu.iMenuSelection > xPetMenu.iScrollOffset + 3)
                {
                    xPetMenu.iScrollOffset = xPetMenu.iMenuSelection - 3;
                }
            }

            if (xInputMenu.Up.bPressed == true)
            {
                xPetMenu.iMenuSelection -= 1;
                if (xPetMenu.iMenuSelection < 0)
                {
                    // Wrapping up from row 0 selects Count - 1. With 8 pets that is 7, and 7 > 0 +
                    // 3 moves the offset to 4.
                    xPetMenu.iMenuSelection = xPetMenu.lenPetsAsList.Count - 1;
                }
                xSound.PlayInterfaceCue("Menu_Move");
                if (xPetMenu.iMenuSelection < xPetMenu.iScrollOffset)
                {
                    xPetMenu.iScrollOffset = xPetMenu.iMenuSelection;
                }
                if (xPetMenu.iMenuSelection > xPetMenu.iScrollOffset + 3)
                {
                    xPetMenu.iScrollOffset = xPetMenu.iMenuSelection - 3;
                }
            }

            if (xInputMenu.Action.bPressed == true)
            {
                Game1 xGame = Program.GetTheGame();
                NPCCodex.NPCTypes enPetType = xPetMenu.lenPetsAsList[xPetMenu.iMenuSelection];
                // Choosing the pet that is already active skips the swap and just returns to the
                // PreMenu with the confirm cue.
                if (enPetType != xPetMenu.xPetInfo.enNPCType)
                {
                    // The current pet's name is captured before the swap so it can be replaced in
                    // the welcome text afterwards.
                    string sOldPetName = Program.GetTheGame().xLocalPlayer.xJournalInfo.denxOwnedPets[xPetMenu.enNPCType].sName;

                    // A client equips the pet locally, switches its client-side pet and tells the
                    // host. Other roles use the main-character switch and send nothing from here.
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    {
                        xGame._Player_EquipPet(xGame.xLocalPlayer, xGame.xLocalPlayer.xJournalInfo.denxOwnedPets[enPetType], false);
                        xGame._Pet_SwitchClientPet(xGame.xLocalPlayer);
                        // After either path, xPetMenu is refreshed from the player's now-active
                        // pet, so enNPCType and xPetInfo describe the new pet.
                        xPetMenu.enNPCType = xGame.xLocalPlayer.xEquipment.xActivePet.enNPCType;
                        xPetMenu.xPetInfo = xGame.xLocalPlayer.xEquipment.xActivePet;
                        OutMessage xMessage = xGame._Network_CreateMessage();
                        // The client message is byte 91, then byte 2, then the pet type as int,
                        // then the pet info as written by WriteTo. It is sent on channel 6 with
                        // ReliableOrdered delivery.
                        xMessage.Write((byte)91);
                        xMessage.Write((byte)2);
                        xMessage.Write((int)xPetMenu.xPetInfo.enNPCType);
                        xPetMenu.xPetInfo.WriteTo(xMessage);
                        xGame._Network_SendMessage(xMessage, 6, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                    }
                    else
                    {
                        xGame._Pet_SwitchMainCharacterPet_FromMenu(enPetType);
                        xPetMenu.enNPCType = xGame.xLocalPlayer.xEquipment.xActivePet.enNPCType;
                        xPetMenu.xPetInfo = xGame.xLocalPlayer.xEquipment.xActivePet;
                    }

                    // The old pet's name in sWelcomeMessage is replaced with the new pet's name.
                    // The second argument is whether the generic pet-interaction translation
                    // exists.
                    ChangeWelcomeMessage(sWelcomeMessage.Replace(sOldPetName, Program.GetTheGame().xLocalPlayer.xJournalInfo.denxOwnedPets[xPetMenu.enNPCType].sName),
                        CAS.TranslationExists("Menus", "PetMenu_GenericPetInteraction"));
                }
                TransitionTo(ShopType.PreMenu);
                xGame.xSoundSystem.PlayInterfaceCue("Menu_Confirmed");
            }

            if (xInputMenu.MenuBack.bPressed == true)
            {
                TransitionTo(ShopType.PreMenu);
                xSound.PlayInterfaceCue("Menu_Cancel");
            }
        }
        /// <summary>
        /// Skin picker laid out as a 2x2 grid of indices 0..3. Up/Down move by a row of 2, and
        /// Left/Right switch column. Action writes the index into bySkin and reskins the pet.
        /// </summary>
        private void PetStyleInterface(LocalInputHelper xInputMenu)
        {
            SoundSystem xSound = Program.GetTheGame().xSoundSystem;

            if (xInputMenu.Down.bPressed == true)
            {
                // Down wraps within the grid: 2 + 2 = 4 becomes 0, and 3 + 2 = 5 becomes 1, so the
                // column is kept.
                xPetMenu.iMenuSelection += 2;
                xSound.PlayInterfaceCue("Menu_Move");
                if (xPetMenu.iMenuSelection > 3)
                {
                    xPetMenu.iMenuSelection -= 4;
                }
            }

            if (xInputMenu.Up.bPressed == true)
            {
                // Up wraps the same way: 0 - 2 = -2 becomes 2, and 1 - 2 = -1 becomes 3.
                xPetMenu.iMenuSelection -= 2;
                if (xPetMenu.iMenuSelection < 0)
                {
                    xPetMenu.iMenuSelection += 4;
                }
                xSound.PlayInterfaceCue("Menu_Move");
            }
            // Even indices are the left column and odd the right, so either key toggles 0<->1 or
            // 2<->3.
            if (xInputMenu.Left.bPressed == true || xInputMenu.Right.bPressed == true)
            {
                if (xPetMenu.iMenuSelection % 2 == 0)
                {
                    xPetMenu.iMenuSelection += 1;
                }
                else
                {
                    xPetMenu.iMenuSelection -= 1;
                }
                xSound.PlayInterfaceCue("Menu_Move");
            }

            if (xInputMenu.Action.bPressed == true)
            {
                Game1 xGame = Program.GetTheGame();
                // The grid index is the skin number itself; the cast is safe because the index
                // stays within 0..3.
                xPetMenu.xPetInfo.bySkin = (byte)xPetMenu.iMenuSelection;
                // Outside the Client role, the local instance of this pet type owned by the local
                // player is reskinned. A Server also sends byte 91, byte 2, the skin byte and the
                // pet type so other machines can find the right pet.
                if (xGame.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    xGame._Pet_ReSkin(xGame._Pet_FindPetInstanceOfTypeAndOwner(xPetMenu.enNPCType, xGame.xLocalPlayer), xPetMenu.xPetInfo.bySkin);
                    if (xGame.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        OutMessage xMessage = xGame._Network_CreateMessage();
                        xMessage.Write((byte)91);
                        xMessage.Write((byte)2);
                        xMessage.Write(xPetMenu.xPetInfo.bySkin);
                        xMessage.Write((int)xPetMenu.xPetInfo.enNPCType); // To Find The Right Pet!
                        xGame._Network_SendMessage(xMessage, 6, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                    }
                }
                else
                {
                    // A client reskins its own pet found by owner alone. Its message omits the pet
                    // type.
                    xGame._Pet_ReSkin(xGame._Pet_FindPetInstanceOfOwner(xGame.xLocalPlayer), xPetMenu.xPetInfo.bySkin);
                    OutMessage xMessage = xGame._Network_CreateMessage();
                    xMessage.Write((byte)91);
                    xMessage.Write((byte)1); // Just Skin.
                    xMessage.Write(xPetMenu.xPetInfo.bySkin);
                    xGame._Network_SendMessage(xMessage, 6, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                }
                TransitionTo(ShopType.PreMenu);
                xGame.xSoundSystem.PlayInterfaceCue("Menu_Confirmed");
            }

            if (xInputMenu.MenuBack.bPressed == true)
            {
                TransitionTo(ShopType.PreMenu);
                xSound.PlayInterfaceCue("Menu_Cancel");
            }
        }
        /// <summary>
        /// Pet rename screen with three positions: 0 is the "EnterName" text field, 1 confirms and
        /// 2 cancels. Confirming requires a non-empty name and replaces it in the welcome message.
        /// </summary>
        private void PetRenameInterface(LocalInputHelper xInputMenu)
        {
            SoundSystem xSound = Program.GetTheGame().xSoundSystem;

            // The text input is updated every frame before navigation, so text typed this frame is
            // in sInput when Enter or Action is checked.
            Program.GetTheGame().xTextInputMaster.lxActiveInputs["EnterName"].Update();

            // Up or Down from the field moves to position 1 and deactivates text entry, unless
            // movement is ignored during text input. From 1 or 2 they return to the field and
            // reactivate it.
            if (xInputMenu.Down.bPressed == true || xInputMenu.Up.bPressed == true)
            {
                if (xPetMenu.iMenuSelection == 0)
                {
                    if (Program.game.xInput_Menu.IgnoreMovementDuringTextInput == false)
                    {
                        xPetMenu.iMenuSelection += 1;
                        Program.GetTheGame().xTextInputMaster.lxActiveInputs["EnterName"].bIsActive = false;
                    }
                }
                else
                {
                    xPetMenu.iMenuSelection = 0;
                    Program.GetTheGame().xTextInputMaster.lxActiveInputs["EnterName"].bIsActive = true;
                }
                xSound.PlayInterfaceCue("Menu_Move");
            }
            // Left/Right swap between the two buttons (1 and 2) and do nothing while the text
            // field is selected.
            if (xInputMenu.Left.bPressed == true ||
                xInputMenu.Right.bPressed == true)
            {
                if (xPetMenu.iMenuSelection == 1)
                {
                    xPetMenu.iMenuSelection = 2;
                    xSound.PlayInterfaceCue("Menu_Move");
                }
                else if (xPetMenu.iMenuSelection == 2)
                {
                    xPetMenu.iMenuSelection = 1;
                    xSound.PlayInterfaceCue("Menu_Move");
                }
            }

            // Enter confirms while typing in the field, but only with a non-empty name. Like the
            // confirm button, it stores the name on the owned pet entry and swaps the old name for
            // the new one in the welcome message.
            if (xInputMenu.KeyPressed(Microsoft.Xna.Framework.Input.Keys.Enter) == true &&
                xPetMenu.iMenuSelection == 0 &&
                Program.GetTheGame().xTextInputMaster.lxActiveInputs["EnterName"].sInput != "")
            {
                TransitionTo(ShopType.PreMenu);
                xSound.PlayInterfaceCue("Menu_Confirmed");
                // The old name is read before the assignment on the next line; after it, the
                // Replace could not find the previous name.
                string sOldPetName = Program.GetTheGame().xLocalPlayer.xJournalInfo.denxOwnedPets[xPetMenu.enNPCType].sName;
                Program.GetTheGame().xLocalPlayer.xJournalInfo.denxOwnedPets[xPetMenu.enNPCType].sName = Program.GetTheGame().xTextInputMaster.lxActiveInputs["EnterName"].sInput;
                ChangeWelcomeMessage(sWelcomeMessage.Replace(sOldPetName, Program.GetTheGame().xLocalPlayer.xJournalInfo.denxOwnedPets[xPetMenu.enNPCType].sName), 
                    CAS.TranslationExists("Menus", "PetMenu_GenericPetInteraction"));
            }

            if (xInputMenu.Action.bPressed == true)
            {
                // Action on the confirm button also needs a non-empty name; with an empty name it
                // does nothing. Action on position 2 cancels without changes.
                if (Program.GetTheGame().xTextInputMaster.lxActiveInputs["EnterName"].sInput != "" && xPetMenu.iMenuSelection == 1)
                {
                    TransitionTo(ShopType.PreMenu);
                    xSound.PlayInterfaceCue("Menu_Confirmed");
                    string sOldPetName = Program.GetTheGame().xLocalPlayer.xJournalInfo.denxOwnedPets[xPetMenu.enNPCType].sName;
                    Program.GetTheGame().xLocalPlayer.xJournalInfo.denxOwnedPets[xPetMenu.enNPCType].sName = Program.GetTheGame().xTextInputMaster.lxActiveInputs["EnterName"].sInput;
                    ChangeWelcomeMessage(sWelcomeMessage.Replace(sOldPetName, Program.GetTheGame().xLocalPlayer.xJournalInfo.denxOwnedPets[xPetMenu.enNPCType].sName),
                        CAS.TranslationExists("Menus", "PetMenu_GenericPetInteraction"));
                }
                else if (xPetMenu.iMenuSelection == 2)
                {
                    TransitionTo(ShopType.PreMenu);
                    xSound.PlayInterfaceCue("Menu_Cancel");
                }
            }

            // MenuBack is ignored while the text field is selected, so it does not leave the
            // screen while typing. From either button it cancels.
            if (xInputMenu.MenuBack.bPressed == true && xPetMenu.iMenuSelection != 0)
            {
                TransitionTo(ShopType.PreMenu);
                xSound.PlayInterfaceCue("Menu_Cancel");
            }

        }
        /// <summary>
        /// Pet feeding screen in two levels. With bInContentWindow false, Up/Down pick one of five
        /// categories and rebuild lxCurrentDisplay. Inside the content window a three-column grid
        /// over lxCurrentDisplay is navigated, and Action feeds the selected item, with auto-repeat
        /// while held.
        /// </summary>
        private void PetFeedInterface(LocalInputHelper xInputMenu)
        {
            SoundSystem xSound = Program.GetTheGame().xSoundSystem;

            if (bInContentWindow == false)
            {
                bool bChanged = false;
                if (xInputMenu.Down.bPressed == true)
                {
                    xPetMenu.iMenuSelection += 1;

                    // The category index wraps within 0..4.
                    if (xPetMenu.iMenuSelection > 4)
                    {
                        xPetMenu.iMenuSelection = 0;
                    }
                    bChanged = true;
                }
                if (xInputMenu.Up.bPressed == true)
                {
                    xPetMenu.iMenuSelection -= 1;

                    if (xPetMenu.iMenuSelection < 0)
                    {
                        xPetMenu.iMenuSelection = 4;
                    }
                    bChanged = true;

                }
                // A category change re-sorts the displayed items through SortFeedView and moves
                // the grid cursor to the first item.
                if (bChanged == true)
                {
                    SortFeedView();
                    iShopPosition = 0;
                }
            }
            else
            {
                if (xInputMenu.Down.bPressed == true)
                {
                    xSound.PlayInterfaceCue("Menu_Move");

                    // Down moves one row of 3. Position p sits in row p / 3 and column p % 3.
                    iShopPosition += 3;
                    if (iShopPosition >= lxCurrentDisplay.Count)
                    {
                        // Past the end, the result is clamped to the last item when it still falls
                        // in the last row. Otherwise it wraps to the same column in row 0. With 7
                        // items, 4 -> 7 is in row 2 like item 6, so it becomes 6; 6 -> 9 is row 3,
                        // so 9 - 3 * 3 = 0.
                        if ((iShopPosition / 3) == ((lxCurrentDisplay.Count - 1) / 3))
                        {
                            iShopPosition = lxCurrentDisplay.Count - 1;
                        }
                        else
                        {
                            iShopPosition -= ((lxCurrentDisplay.Count - 1) / 3 + 1) * 3;
                        }
                    }

                    // Three rows are visible, iScrollOffset through iScrollOffset + 2. Reaching
                    // row 3 with offset 0 gives 3 - 2 = 1 > 0, so the offset becomes 1.
                    if (iShopPosition / 3 - 2 > iScrollOffset)
                    {
                        iScrollOffset = iShopPosition / 3 - 2;
                        if (iScrollOffset < 0)
                        {
                            iScrollOffset = 0;
                        }
                    }
                    else if (iShopPosition / 3 < iScrollOffset)
                    {
                        iScrollOffset = iShopPosition / 3;
                    }

                    // The guard keeps an empty list from indexing lxCurrentDisplay.
                    if (lxCurrentDisplay.Count > iShopPosition)
                    {
                        ChangeSelectedItem(lxCurrentDisplay[iShopPosition]);
                    }

                }
                if (xInputMenu.Up.bPressed == true)
                {
                    xSound.PlayInterfaceCue("Menu_Move");

                    // Up wraps to the same column in the last row, clamped to the last item. With
                    // 7 items (3 rows), 1 -> -2 + 9 = 7, which is clamped to 6; 0 -> 6.
                    iShopPosition -= 3;
                    if (iShopPosition < 0)
                    {
                        iShopPosition += ((lxCurrentDisplay.Count - 1) / 3 + 1) * 3;
                        if (iShopPosition >= lxCurrentDisplay.Count)
                        {
                            iShopPosition = lxCurrentDisplay.Count - 1;
                        }
                    }

                    if (iShopPosition / 3 - 2 > iScrollOffset)
                    {
                        iScrollOffset = iShopPosition / 3 - 2;
                        if (iScrollOffset < 0)
                        {
                            iScrollOffset = 0;
                        }
                    }
                    else if (iShopPosition / 3 < iScrollOffset)
                    {
                        iScrollOffset = iShopPosition / 3;
                    }

                    if (lxCurrentDisplay.Count > iShopPosition)
                    {
                        ChangeSelectedItem(lxCurrentDisplay[iShopPosition]);
                    }
                }
                if (xInputMenu.Right.bPressed == true)
                {
                    xSound.PlayInterfaceCue("Menu_Move");
                    // Right on the last item jumps to the first column of the last row. With 8
                    // items, 7 becomes ((8 - 1) / 3) * 3 = 6.
                    if (iShopPosition + 1 >= lxCurrentDisplay.Count)
                    {
                        iShopPosition = ((lxCurrentDisplay.Count - 1) / 3) * 3;
                    }
                    else if (iShopPosition % 3 < 2)
                    {
                        // In columns 0 and 1 Right steps right; in column 2 it wraps back to
                        // column 0 of the same row.
                        iShopPosition++;
                    }
                    else
                    {
                        iShopPosition -= 2;
                    }

                    if (lxCurrentDisplay.Count > iShopPosition)
                    {
                        ChangeSelectedItem(lxCurrentDisplay[iShopPosition]);
                    }
                }
                if (xInputMenu.Left.bPressed == true)
                {
                    xSound.PlayInterfaceCue("Menu_Move");
                    // Left steps left, or from column 0 wraps to column 2 of the same row. If that
                    // goes past the last item, it is clamped to Count - 1. With 7 items, 6 -> 8 is
                    // clamped to 6.
                    if (iShopPosition % 3 > 0)
                    {
                        iShopPosition -= 1;
                    }
                    else
                    {
                        iShopPosition += 2;
                        if (iShopPosition + 1 >= lxCurrentDisplay.Count)
                        {
                            iShopPosition = lxCurrentDisplay.Count - 1;
                        }
                    }
                    if (lxCurrentDisplay.Count > iShopPosition)
                    {
                        ChangeSelectedItem(lxCurrentDisplay[iShopPosition]);
                    }
                }
            }

            if (bInContentWindow == false)
            {
                // The item grid opens only when the current category has items to show.
                if (xInputMenu.Action.bPressed == true && lxCurrentDisplay.Count > 0)
                {
                    bInContentWindow = true;
                    xSound.PlayInterfaceCue("Menu_Changed");
                }
                // MenuBack from the category level leaves the feed screen entirely and skips the
                // rest of this frame.
                if (xInputMenu.MenuBack.bPressed == true)
                {
                    TransitionTo(ShopType.PreMenu);
                    xSound.PlayInterfaceCue("Menu_Cancel");
                    return;
                }
            }
            else
            {                
                // The first flag marks a frame where holding Action repeats the feed. The second
                // marks repeat frames that also play the cue, so fast repeats do not play a sound
                // every time.
                bool bBehaveLikeAButtonWasntActuallyJustPressed = false;
                bool bAllSoundsBeingPlayedCooIt = false;

                // iActionDownCounter counts consecutive frames with Action held and resets to 0 on
                // release.
                if (xInputMenu.Action.bDown == true)
                {
                    xPetMenu.iActionDownCounter++;

                    // Nothing repeats for the first 29 held frames. From frames 30 to 59 a feed
                    // repeats every 5th frame with a sound every 20th. For example, frame 40 both
                    // feeds and plays.
                    if (xPetMenu.iActionDownCounter >= 30)
                    {
                        if (xPetMenu.iActionDownCounter < (30 + (1 * 30)))
                        {
                            if (xPetMenu.iActionDownCounter % 5 == 0)
                            {
                                bBehaveLikeAButtonWasntActuallyJustPressed = true;
                            }
                            if (xPetMenu.iActionDownCounter % 20 == 0)
                            {
                                bAllSoundsBeingPlayedCooIt = true;
                            }
                        }
                        else if (xPetMenu.iActionDownCounter < (30 + (3 * 30)))
                        {
                            if (xPetMenu.iActionDownCounter % 3 == 0)
                            {
                                bBehaveLikeAButtonWasntActuallyJustPressed = true;
                            }
                            if (xPetMenu.iActionDownCounter % 15 == 0)
                            {
                                bAllSoundsBeingPlayedCooIt = true;
                            }
                        }
                        else
                        {
                            // From frame 120 on, every held frame feeds, and every 10th plays the
                            // cue.
                            bBehaveLikeAButtonWasntActuallyJustPressed = true;
                            if (xPetMenu.iActionDownCounter % 10 == 0)
                            {
                                bAllSoundsBeingPlayedCooIt = true;
                            }
                        }
                    }
                }
                else
                {
                    xPetMenu.iActionDownCounter = 0;
                }

                // A real press or a repeat frame feeds once. The food info is looked up by the
                // selected item's type, and one unit is removed from the inventory after feeding.
                if (bBehaveLikeAButtonWasntActuallyJustPressed == true || xInputMenu.Action.bPressed == true)
                {
                    PetCodex.FoodInfo xFoodInfo = PetCodex.denxFoodInfo[xSelectedItem.xItemDescription.enType];
                    Game1 xGame = Program.GetTheGame();
                    xGame._Pet_Feed(xFoodInfo, xGame.xLocalPlayer.xJournalInfo.denxOwnedPets[xPetMenu.enNPCType]);
                    xGame.xLocalPlayer.xInventory.RemoveItem(xSelectedItem.xItemDescription.enType, 1);
                    // When the last unit is used, the view is re-sorted so the item drops out. The
                    // hold counter is reset so a held button must wait out the delay again before
                    // feeding the next item.
                    if (xGame.xLocalPlayer.xInventory.GetAmount(xSelectedItem.xItemDescription.enType) <= 0)
                    {
                        int iOldpos = iShopPosition;
                        SortFeedView();

                        xPetMenu.iActionDownCounter = 0;
                        if (lxCurrentDisplay.Count > 0)
                        {
                            // The cursor keeps its old index, clamped to the shrunken list. With 5
                            // items left and the old position 5, it becomes 4.
                            iShopPosition = iOldpos;
                            if (iShopPosition >= lxCurrentDisplay.Count)
                            {
                                iShopPosition = lxCurrentDisplay.Count - 1;
                            }
                            ChangeSelectedItem(lxCurrentDisplay[iShopPosition]);
                        }
                        else
                        {
                            // An emptied category closes the grid and returns input to the
                            // category list.
                            bInContentWindow = false;
                        }
                    }
                    // Real presses always play the cue; auto-repeat frames play it only when the
                    // sound flag was set above.
                    if (bBehaveLikeAButtonWasntActuallyJustPressed == false || bAllSoundsBeingPlayedCooIt == true)
                    {
                        xSound.PlayInterfaceCue("Menu_Changed");
                    }
                }
                // MenuBack inside the grid only closes it and returns to the category list.
                if (xInputMenu.MenuBack.bPressed == true)
                {
                    bInContentWindow = false;
                    xSound.PlayInterfaceCue("Menu_Cancel");
                }
            }
        }
        #endregion
        #endregion
    }
    #endregion
}
