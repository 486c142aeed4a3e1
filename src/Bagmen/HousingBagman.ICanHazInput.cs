/*
 * Handles one call's worth of housing-editor input as a state machine keyed on enMenuLevel and,
 * for the hand tool, on enMenuCategory: one branch of the top-level if/else chain runs per call,
 * reads pressed buttons from the menu input helper, changes the editor's shared fields and
 * switches enMenuLevel. Cursor fields (iTopMenuSelection, v2GridPosition, v2WallPosition,
 * v2AddNewRoomSelection), the placement ghost, the selected item group and snapshot fields
 * (lbyOriginalWallPush*, dxv2LastSavedValidPosition, dxenLastSavedValidAttributes,
 * enTrueWallpaper, enTrueFlooring) are written on entering a mode and read back on confirm or
 * cancel. Leaving the top menu saves and sends the house, notifies the network peer and hands
 * control back to gameplay.
 */
namespace Bagmen
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;
    using SoG;
    using Watchers;
    using static SoG.HousingItem;
    using Microsoft.Xna.Framework.Graphics;
    using System.Collections.Generic;
    using System.Linq;
    using static SoG.GenericNoticeRenderComponent;
    using static SoG.ItemCodex;

    public partial class HousingBagman : Bagman, ICanHazInput
    {
        /// <summary>
        /// Reads pressed and held states only from xMenuInput. xGameInput is written, never read,
        /// and only when the top menu closes, to clear R1 and set exit locks. Branches that return
        /// early skip every later check in the same call, so a refused placement also ignores a
        /// cancel or grab pressed in the same call.
        /// </summary>
        public void ProcessInput(LocalInputHelper xGameInput, LocalInputHelper xMenuInput)
        {
            // Default keyboard bindings: Spell02 is the grab button (remove or take back into
            // inventory) and Spell01 the rotate button. Both locals are read by the placement,
            // selector and movement branches further down, so changing the binding here changes
            // them all.
            GameButton grabbyInput = xMenuInput.Spell02;
            GameButton rotateyInput = xMenuInput.Spell01;

            //If playing with a controller, use different desired stuff
            if (xMenuInput.enControlMode != LocalInputHelper.ControlMode.Keyboard)
            {
                // Any control mode other than keyboard remaps grab to Spell01 and rotate to
                // Attack, so on a controller Spell01 changes meaning from rotate to grab.
                grabbyInput = xMenuInput.Spell01;
                rotateyInput = xMenuInput.Attack;
            }

            bool bMouseDebug = false;
            // Debug shortcut: only when the game's bUseDebugInRelease flag is set and the top menu
            // is showing, pressing L adds 100 lumber to the local player's inventory. It runs
            // before the state chain, so the same call still processes the top menu normally.
            if (Program.game.bUseDebugInRelease && enMenuLevel == MenuLevel.TopMenu && xMenuInput.KeyPressed(Keys.L))
            {
                CAS.LocalPlayer.xInventory.AddItem(ItemTypes._KeyItem_Lumber, 100);
            }
            #region MenuLevel == TopMenu
            // The top menu is a grid of slots 0–9 in two rows of five: 0–4 on the first row, 5–9
            // on the second. All four arrow checks are plain ifs, so several arrows pressed in one
            // call all apply, in the order down, up, right, left.
            if (enMenuLevel == MenuLevel.TopMenu)
            {
                bool bSelectionChanged = false;
                if (xMenuInput.Down.bPressed)
                {
                    bSelectionChanged = true;

                    // Down moves to the other row by adding 5 and wrapping past 9, e.g. 7 + 5 = 12
                    // becomes 2, while 2 + 5 = 7 needs no wrap.
                    iTopMenuSelection += 5;

                    if (iTopMenuSelection > 9)
                    {
                        iTopMenuSelection -= 10;
                    }
                }
                if (xMenuInput.Up.bPressed)
                {
                    bSelectionChanged = true;
                    // Up is the mirror: subtract 5 and add 10 when the result is negative, e.g. 2
                    // − 5 = −3 becomes 7.
                    iTopMenuSelection -= 5;
                    if (iTopMenuSelection < 0)
                    {
                        iTopMenuSelection += 10;
                    }
                }
                if (xMenuInput.Right.bPressed)
                {
                    bSelectionChanged = true;
                    // Right wraps inside the current row, so 4 goes to 0 and 9 goes to 5 instead
                    // of crossing into the other row.
                    if (iTopMenuSelection == 4)
                    {
                        iTopMenuSelection = 0;
                    }
                    else if (iTopMenuSelection == 9)
                    {
                        iTopMenuSelection = 5;
                    }
                    else
                    {
                        iTopMenuSelection++;
                    }
                }
                if (xMenuInput.Left.bPressed)
                {
                    bSelectionChanged = true;
                    // Left wraps the other way within the row: 0 goes to 4 and 5 goes to 9.
                    if (iTopMenuSelection == 0)
                    {
                        iTopMenuSelection = 4;
                    }
                    else if (iTopMenuSelection == 5)
                    {
                        iTopMenuSelection = 9;
                    }
                    else
                    {
                        iTopMenuSelection--;
                    }
                }

                // Any move resets the content cursor and its scroll, plays the move cue and maps
                // the slot to a category: 0 hand tool, 1 wallpapers, 2 floors, 3 surfaces, 4
                // chairs, 5 big stuff, 6 carpets, 7 wall decorations, 8 decorations, 9 settings.
                if (bSelectionChanged)
                {
                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Move");
                    iContentSelection = 0;
                    iScrollOffset = 0;

                    if (iTopMenuSelection == 0)
                    {
                        enMenuCategory = MenuCategory.HandTool;
                    }
                    else if (iTopMenuSelection == 1)
                    {
                        enMenuCategory = MenuCategory.WallPapers;
                        // The category is assigned before SortCurrentFurnitureList is called, and
                        // the loop right after reads lenCurrentList, so the list has to be rebuilt
                        // for the new category before it is searched.
                        SortCurrentFurnitureList();

                        // Preselects the wallpaper recorded as committed. If it is not in the list
                        // the cursor stays at 0; if it appears more than once the last matching
                        // index wins because the loop does not stop early.
                        for (int n = 0; n < lenCurrentList.Count; ++n)
                        {
                            if (lenCurrentList[n] == enTrueWallpaper)
                                iContentSelection = n;
                        }
                    }
                    else if (iTopMenuSelection == 2)
                    {
                        enMenuCategory = MenuCategory.Floors;
                        SortCurrentFurnitureList();


                        // Same preselection as for wallpapers, using the committed floor type
                        // enTrueFlooring.
                        for (int n = 0; n < lenCurrentList.Count; n++)
                        {
                            if (lenCurrentList[n] == enTrueFlooring)
                                iContentSelection = n;
                        }
                    }
                    else if (iTopMenuSelection == 3)
                    {
                        enMenuCategory = MenuCategory.Surfaces;
                        SortCurrentFurnitureList();
                    }
                    else if (iTopMenuSelection == 4)
                    {
                        enMenuCategory = MenuCategory.Chairs;
                        SortCurrentFurnitureList();
                    }
                    else if (iTopMenuSelection == 5)
                    {
                        enMenuCategory = MenuCategory.Bigstuff;
                        SortCurrentFurnitureList();
                    }
                    else if (iTopMenuSelection == 6)
                    {
                        enMenuCategory = MenuCategory.Carpets;
                        SortCurrentFurnitureList();
                    }
                    else if (iTopMenuSelection == 7)
                    {
                        enMenuCategory = MenuCategory.WallDecorations;
                        SortCurrentFurnitureList();
                    }
                    else if (iTopMenuSelection == 8)
                    {
                        enMenuCategory = MenuCategory.Decorations;
                        SortCurrentFurnitureList();
                    }
                    else if (iTopMenuSelection == 9)
                    {
                        enMenuCategory = MenuCategory.Settings;
                        SortCurrentFurnitureList();
                        // The settings page keeps its own scroll offset, which the settings branch
                        // eases up or down; it is reset here so the page opens at the top.
                        iOptionsScrollOffset = 0;

                    }

                }
                // Confirming a slot: 0 enters the hand tool, 9 opens settings, and the content
                // slots 1–8 open only when the current list has entries, because they index
                // lenCurrentList with iContentSelection.
                if (xMenuInput.Action.bPressed)
                {
                    ShowGlimmer();
                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                    if (iTopMenuSelection == 0)
                    {
                        enMenuCategory = MenuCategory.HandTool;
                        // The hand tool starts in floor furniture mode with the selector hand
                        // fully opaque and the hand indicator set for the floor.
                        enMenuLevel = MenuLevel.HandToolSelector;
                        enSelectorMode = Category.Furniture;
                        xSelectorHand.xRenderComponent.fAlpha = 1.0f;
                        if (bMouseDebug) v2GridPosition = Utility.Vector2_ToInts(new Vector2(xActiveHouse.byHouseWidth, xActiveHouse.byHouseHeight) / 2.0f);
                        SetHandIndicator_Floor();
                    }
                    else if (iTopMenuSelection == 9)
                    {
                        // Entering settings sets the options flag, drops any pending screenshot,
                        // queues the background render component for prerendering and forgets the
                        // screenshot of a house loaded earlier, so the save/load preview starts
                        // empty.
                        enMenuLevel = MenuLevel.Settings;
                        iContentSelection = 0;
                        bInOptions = true;
                        bScreenshotWaiting = false;
                        Program.game.xRenderMaster.AddToPrerenderQueue(xRCBackground);
                        txScreenshotOfAHouseJustLoaded = null;
                    }
                    else if (lenCurrentList.Count != 0)
                    {
                        if (iTopMenuSelection == 1)
                        {
                            enMenuLevel = MenuLevel.ContentSelection;
                            // Records the house's current wallpaper as the value to restore on
                            // cancel, because moving through the wallpaper list applies each entry
                            // to the house live.
                            enTrueWallpaper = xActiveHouse.enWallType;
                        }
                        else if (iTopMenuSelection == 2)
                        {
                            enMenuLevel = MenuLevel.ContentSelection;
                            // Same snapshot for flooring, restored by the floors branch on cancel.
                            enTrueFlooring = xActiveHouse.enFloorType;
                        }
                        else if (iTopMenuSelection == 3)
                        {
                            enMenuLevel = MenuLevel.ContentSelection;
                            // For furniture categories SetItem builds the placement ghost for the
                            // highlighted entry. The content branches below dereference
                            // xPlacementGhost, so this call must happen before the level switches
                            // to ContentSelection.
                            SetItem(lenCurrentList[iContentSelection]);
                        }
                        else if (iTopMenuSelection == 4)
                        {
                            enMenuLevel = MenuLevel.ContentSelection;
                            SetItem(lenCurrentList[iContentSelection]);
                        }
                        else if (iTopMenuSelection == 5)
                        {
                            enMenuLevel = MenuLevel.ContentSelection;
                            SetItem(lenCurrentList[iContentSelection]);
                        }
                        else if (iTopMenuSelection == 6)
                        {
                            enMenuLevel = MenuLevel.ContentSelection;
                            SetItem(lenCurrentList[iContentSelection]);
                        }
                        else if (iTopMenuSelection == 7)
                        {
                            enMenuLevel = MenuLevel.ContentSelection;
                            SetItem(lenCurrentList[iContentSelection]);
                        }
                        else if (iTopMenuSelection == 8)
                        {
                            enMenuLevel = MenuLevel.ContentSelection;
                            SetItem(lenCurrentList[iContentSelection]);
                        }
                    }

                }

                // Leaving the editor: back, the menu button, or bExitingMenu raised elsewhere. The
                // flag is cleared below so the exit runs once per request, and R1 on the game
                // input is marked unpressed so the same press does not also act in gameplay this
                // frame.
                if (xMenuInput.MenuBack.bPressed || bExitingMenu || xMenuInput.MenuButton.bPressed)
                {
                    // Releasing xStolenInput hands input back to the game; the menu state then
                    // goes to its closed defaults (no level, hand tool category, slot 0) before
                    // saving.
                    Program.game.xStolenInput = null;
                    enMenuLevel = MenuLevel.None;
                    enMenuCategory = MenuCategory.HandTool;
                    iTopMenuSelection = 0;
                    // The house is saved and sent first, then colliders are rebuilt so the edited
                    // layout is what blocks movement once play resumes.
                    SaveAndSendHouse();
                    RefreshColliders();
                    bExitingMenu = false;
                    xGameInput.R1.bPressed = false;

                    Program.game._Saving_DoTheAutoSaveBoom(); // mostly for the summoning circle room.
                    // After the autosave, roguelike mode also writes its own save file;
                    // _RogueLike_TakeFurnitureOutOfBox runs in every mode, not only roguelike.
                    if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                    {
                        Program.game._Saving_SaveRogueToFile();
                    }
                    Program.game._RogueLike_TakeFurnitureOutOfBox();
                    // Every loaded item in every sub-house of the parent house has its
                    // delOnGUIExited callback invoked when one is set; items without a callback
                    // are skipped.
                    foreach (var x in xParentHouse.lxSubHouses)
                    {
                        foreach (var House in x.dixLoadedHousingItems.Values)
                        {
                            if (House.delOnGUIExited != null)
                            {
                                House.delOnGUIExited();
                            }
                        }
                    }

                    //Lock all of them.
                    xGameInput.Attack.iMenuExitLock = 30;
                    xGameInput.Shield.iMenuExitLock = 30;
                    xGameInput.Spell02.iMenuExitLock = 30;
                    xGameInput.Spell01.iMenuExitLock = 30;
                    // The pet is made visible again unless the player's equipment hides it; a
                    // missing pet instance is skipped. The behaviour is cast to PetAI to reach
                    // TurnVisible.
                    if (!CAS.LocalPlayer.xEquipment.bHidePet)
                    {
                        NPC pet = Program.game._Pet_FindPetInstanceOfOwner(CAS.LocalPlayer);
                        if (pet != null)
                        {
                            (pet.xBehaviour as Behaviours.PetAI).TurnVisible();
                        }
                    }

                    // Network notice that the housing GUI closed. The server drops its "housegui"
                    // temporary connect guard and sends HousesGUIAction with a zero byte; a client
                    // sends the same action carrying its own player number on the server. Both use
                    // reliable ordered delivery on the same sequence channel.
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        Program.game.xNetworkInfo.xServerHelper.lsTemporaryConnectGuards.Remove("housegui");
                        OutMessage xMessage = Program.game._Network_CreateMessage(NetworkMessageType.MiscellaneousObjectiveMessage, true);
                        xMessage.Write((byte)MiscObjectiveMessageType.HousesGUIAction);
                        xMessage.Write((byte)0);
                        Program.game._Network_SendMessage(xMessage, SequenceChannel.RandomAndUncommon_12, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                    }
                    else if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    {
                        OutMessage xMessage = Program.game._Network_CreateMessage(NetworkMessageType.MiscellaneousObjectiveMessage, true);
                        xMessage.Write((byte)MiscObjectiveMessageType.HousesGUIAction);
                        xMessage.Write(CAS.LocalPlayer.xEntity.byPlayerNumberOnServer);
                        Program.game._Network_SendMessage(xMessage, SequenceChannel.RandomAndUncommon_12, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                    }
                    // Last step: the local player is placed at the active room's entrance point,
                    // after the save and network notices.
                    CAS.LocalPlayer.xEntity.xTransform.SetBoth(xActiveHouse.GetRoomEntrancePoint());
                }
            }
            #endregion
            #region MenuLevel == ContentSelection && MenuCategory = 0
            else if (enMenuLevel == MenuLevel.ContentSelection && enMenuCategory == MenuCategory.WallPapers)
            {
                // Wallpaper browsing is a live preview: whenever ProcessMovementInput reports that
                // the cursor moved, the highlighted wallpaper is applied to the house at once, and
                // only enTrueWallpaper decides what survives a cancel.
                if (ProcessMovementInput(xMenuInput, lenCurrentList))
                {
                    xActiveHouse.SetWallpaper(lenCurrentList[iContentSelection]);
                }
                // Confirm commits the highlighted wallpaper as the new restore point and returns
                // to the top menu; an empty list is ignored because there is nothing to index.
                if (xMenuInput.Action.bPressed && lenCurrentList.Count > 0)
                {
                    enMenuLevel = MenuLevel.TopMenu;
                    enTrueWallpaper = lenCurrentList[iContentSelection];
                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                }
                // Cancel puts the cursor back on the committed wallpaper and reapplies it, undoing
                // any previewed one. If confirm and cancel arrive in the same call, confirm runs
                // first and its value is the one reapplied.
                if (xMenuInput.MenuBack.bPressed || xMenuInput.MenuButton.bPressed || bExitingMenu)
                {
                    for (int n = 0; n < lenCurrentList.Count; ++n)
                    {
                        if (lenCurrentList[n] == enTrueWallpaper)
                            iContentSelection = n;
                    }
                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Cancel");

                    xActiveHouse.SetWallpaper(enTrueWallpaper);
                    enMenuLevel = MenuLevel.TopMenu;
                }
            }
            #endregion
            #region MenuLevel == ContentSelection && MenuCategory = 1
            else if (enMenuLevel == MenuLevel.ContentSelection && enMenuCategory == MenuCategory.Floors)
            {
                // Floors mirror the wallpaper flow: a cursor move previews the floor, confirm
                // commits enTrueFlooring, cancel restores it.
                if (ProcessMovementInput(xMenuInput, lenCurrentList))
                {
                    xActiveHouse.SetFlooring(lenCurrentList[iContentSelection]);
                }
                if (xMenuInput.Action.bPressed && lenCurrentList.Count > 0)
                {
                    enMenuLevel = MenuLevel.TopMenu;
                    enTrueFlooring = lenCurrentList[iContentSelection];
                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                }
                if (xMenuInput.MenuBack.bPressed || xMenuInput.MenuButton.bPressed || bExitingMenu)
                {
                    for (int n = 0; n < lenCurrentList.Count; n++)
                    {
                        if (lenCurrentList[n] == enTrueFlooring)
                            iContentSelection = n;
                    }
                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Cancel");

                    xActiveHouse.SetFlooring(enTrueFlooring);
                    enMenuLevel = MenuLevel.TopMenu;
                }
            }
            #endregion
            #region MenuLevel == ContentSelection && MenuCategory = 2
            else if (enMenuLevel == MenuLevel.ContentSelection && enMenuCategory == MenuCategory.Surfaces)
            {
                // For surfaces, each cursor move replaces the placement ghost with one for the
                // newly highlighted item through SetItem.
                if (ProcessMovementInput(xMenuInput, lenCurrentList))
                {
                    SetItem(lenCurrentList[iContentSelection]);
                }
                // Entering placement needs at least one of the ghost's item type in inventory. The
                // ghost is then drawn white at 0.9 opacity, brighter than the 0.6 it is given when
                // placement is cancelled back to this list.
                if (xMenuInput.Action.bPressed && lenCurrentList.Count > 0 && CAS.LocalPlayer.xInventory.GetAmount(xPlacementGhost.enType) > 0)
                {
                    enMenuLevel = MenuLevel.FurniturePlacement;
                    if (xPlacementGhost != null)
                    {
                        xPlacementGhost.xRenderComponent.cColor = Color.White * 0.9f;
                    }
                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                    ShowGlimmer();
                }
                // Cancel discards the ghost through OnSuccessfulRemove(false), drops the
                // reference, clears the hand indicator and returns to the top menu.
                if (xMenuInput.MenuBack.bPressed || xMenuInput.MenuButton.bPressed || bExitingMenu)
                {
                    if (xPlacementGhost != null)
                    {
                        xPlacementGhost.OnSuccessfulRemove(false);
                    }
                    xPlacementGhost = null;
                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                    ShowGlimmer();
                    enMenuLevel = MenuLevel.TopMenu;
                    ClearHandIndicator();
                    if (bMouseDebug) v2GridPosition = Utility.Vector2_ToInts(new Vector2(xActiveHouse.byHouseWidth, xActiveHouse.byHouseHeight) / 2.0f);
                }
            }
            #endregion
            #region MenuLevel == ContentSelection && MenuCategory = 4
            else if (enMenuLevel == MenuLevel.ContentSelection && enMenuCategory == MenuCategory.Bigstuff)
            {
                // Big stuff follows the same ghost lifecycle as surfaces: replace on move,
                // placement on confirm with stock, discard on cancel.
                if (ProcessMovementInput(xMenuInput, lenCurrentList))
                {
                    SetItem(lenCurrentList[iContentSelection]);
                }
                if (xMenuInput.Action.bPressed && lenCurrentList.Count > 0 && CAS.LocalPlayer.xInventory.GetAmount(xPlacementGhost.enType) > 0)
                {
                    enMenuLevel = MenuLevel.FurniturePlacement;
                    if (xPlacementGhost != null)
                    {
                        xPlacementGhost.xRenderComponent.cColor = Color.White * 0.9f;
                    }
                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                    ShowGlimmer();
                }
                if (xMenuInput.MenuBack.bPressed || xMenuInput.MenuButton.bPressed || bExitingMenu)
                {
                    if (xPlacementGhost != null)
                    {
                        xPlacementGhost.OnSuccessfulRemove(false);
                    }
                    xPlacementGhost = null;
                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                    ShowGlimmer();
                    enMenuLevel = MenuLevel.TopMenu;
                    ClearHandIndicator();
                    if (bMouseDebug) v2GridPosition = Utility.Vector2_ToInts(new Vector2(xActiveHouse.byHouseWidth, xActiveHouse.byHouseHeight) / 2.0f);
                }
            }
            #endregion
            #region MenuLevel == ContentSelection && MenuCategory = 5
            else if (enMenuLevel == MenuLevel.ContentSelection && enMenuCategory == MenuCategory.Chairs)
            {
                // Chairs use the same ghost lifecycle as surfaces and big stuff, ending in
                // FurniturePlacement.
                if (ProcessMovementInput(xMenuInput, lenCurrentList))
                {
                    SetItem(lenCurrentList[iContentSelection]);
                }
                if (xMenuInput.Action.bPressed && lenCurrentList.Count > 0 && CAS.LocalPlayer.xInventory.GetAmount(xPlacementGhost.enType) > 0)
                {
                    enMenuLevel = MenuLevel.FurniturePlacement;
                    if (xPlacementGhost != null)
                    {
                        xPlacementGhost.xRenderComponent.cColor = Color.White * 0.9f;
                    }
                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                    ShowGlimmer();
                }
                if (xMenuInput.MenuBack.bPressed || xMenuInput.MenuButton.bPressed || bExitingMenu)
                {
                    if (xPlacementGhost != null)
                    {
                        xPlacementGhost.OnSuccessfulRemove(false);
                    }
                    xPlacementGhost = null;
                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                    ShowGlimmer();
                    enMenuLevel = MenuLevel.TopMenu;
                    ClearHandIndicator();
                    if (bMouseDebug) v2GridPosition = Utility.Vector2_ToInts(new Vector2(xActiveHouse.byHouseWidth, xActiveHouse.byHouseHeight) / 2.0f);
                }
            }
            #endregion
            #region MenuLevel == ContentSelection && MenuCategory = 6
            else if (enMenuLevel == MenuLevel.ContentSelection && enMenuCategory == MenuCategory.Carpets)
            {
                // Carpets share the ghost lifecycle, but confirm leads to CarpetPlacement, which
                // has whole-cell movement and resize rules of its own.
                if (ProcessMovementInput(xMenuInput, lenCurrentList))
                {
                    SetItem(lenCurrentList[iContentSelection]);
                }
                if (xMenuInput.Action.bPressed && lenCurrentList.Count > 0 && CAS.LocalPlayer.xInventory.GetAmount(xPlacementGhost.enType) > 0)
                {
                    enMenuLevel = MenuLevel.CarpetPlacement;
                    if (xPlacementGhost != null)
                    {
                        xPlacementGhost.xRenderComponent.cColor = Color.White * 0.9f;
                    }
                    ShowGlimmer();
                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                }
                if (xMenuInput.MenuBack.bPressed || xMenuInput.MenuButton.bPressed || bExitingMenu)
                {
                    if (xPlacementGhost != null)
                    {
                        xPlacementGhost.OnSuccessfulRemove(false);
                    }
                    xPlacementGhost = null;
                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                    ShowGlimmer();
                    enMenuLevel = MenuLevel.TopMenu;
                    ClearHandIndicator();
                    // Unlike the other content branches, carpets always re-centre the floor cursor
                    // on cancel: half the house width and height, made integral by
                    // Utility.Vector2_ToInts.
                    v2GridPosition = Utility.Vector2_ToInts(new Vector2(xActiveHouse.byHouseWidth, xActiveHouse.byHouseHeight) / 2.0f);
                }
            }
            #endregion
            #region MenuLevel == ContentSelection && MenuCategory = 7
            else if (enMenuLevel == MenuLevel.ContentSelection && enMenuCategory == MenuCategory.Decorations)
            {
                // Decorations reuse the floor furniture placement mode, with the same stock check
                // and ghost tint.
                if (ProcessMovementInput(xMenuInput, lenCurrentList))
                {
                    SetItem(lenCurrentList[iContentSelection]);
                }
                if (xMenuInput.Action.bPressed && lenCurrentList.Count > 0 && CAS.LocalPlayer.xInventory.GetAmount(xPlacementGhost.enType) > 0)
                {
                    enMenuLevel = MenuLevel.FurniturePlacement;
                    if (xPlacementGhost != null)
                    {
                        xPlacementGhost.xRenderComponent.cColor = Color.White * 0.9f;
                    }
                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                    ShowGlimmer();
                }
                if (xMenuInput.MenuBack.bPressed || xMenuInput.MenuButton.bPressed || bExitingMenu)
                {
                    if (xPlacementGhost != null)
                    {
                        xPlacementGhost.OnSuccessfulRemove(false);
                    }
                    xPlacementGhost = null;
                    ShowGlimmer();
                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                    enMenuLevel = MenuLevel.TopMenu;
                    ClearHandIndicator();
                    if (bMouseDebug) v2GridPosition = Utility.Vector2_ToInts(new Vector2(xActiveHouse.byHouseWidth, xActiveHouse.byHouseHeight) / 2.0f);
                }
            }
            #endregion
            #region MenuLevel == ContentSelection && MenuCategory = 8
            else if (enMenuLevel == MenuLevel.ContentSelection && enMenuCategory == MenuCategory.WallDecorations)
            {
                // Wall decorations confirm into WallDecorationPlacement, which moves on the wall
                // grid v2WallPosition instead of the floor grid v2GridPosition.
                if (ProcessMovementInput(xMenuInput, lenCurrentList))
                {
                    SetItem(lenCurrentList[iContentSelection]);
                }
                if (xMenuInput.Action.bPressed && lenCurrentList.Count > 0 && CAS.LocalPlayer.xInventory.GetAmount(xPlacementGhost.enType) > 0)
                {
                    enMenuLevel = MenuLevel.WallDecorationPlacement;
                    if (xPlacementGhost != null)
                    {
                        xPlacementGhost.xRenderComponent.cColor = Color.White * 0.9f;
                    }
                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                    ShowGlimmer();
                }
                if (xMenuInput.MenuBack.bPressed || xMenuInput.MenuButton.bPressed || bExitingMenu)
                {
                    if (xPlacementGhost != null)
                    {
                        xPlacementGhost.OnSuccessfulRemove(false);
                    }
                    xPlacementGhost = null;
                    ShowGlimmer();
                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                    enMenuLevel = MenuLevel.TopMenu;
                    ClearHandIndicator();
                    if (bMouseDebug) v2WallPosition = Utility.Vector2_ToInts(new Vector2(xActiveHouse.byHouseWallWidth, xActiveHouse.byHouseWallHeight) / 2.0f);
                }
            }
            #endregion
            #region MenuLevel == FurniturePlacement
            else if (enMenuLevel == MenuLevel.FurniturePlacement)
            {
                // Placement movement works in half cells when abSubPixelMovePossible allows it for
                // a direction, indexed as used below: 0 up, 1 right, 2 down, 3 left. Otherwise it
                // steps whole cells and stays inside the house bounds.
                if (!bInAddonSelect)
                {
                    if (xMenuInput.Left.bPressed)
                    {
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                        // Left with half steps allowed: a ghost already carrying SubPositionX has
                        // enSpecialAttributes decremented and loses one cell of width while X
                        // stays; an unflagged ghost moves one cell left (only if X > 0), gains
                        // SubPositionX and one extra cell of width.
                        if (!abSubPixelMovePossible[3])
                        {
                            // Whole-cell Left stops at column 0.
                            if (v2GridPosition.X > 0) v2GridPosition.X--;
                        }
                        else if (xPlacementGhost.enSpecialAttributes.HasFlag(SpecialAttributes.SubPositionX))
                        {
                            xPlacementGhost.enSpecialAttributes--;
                            xPlacementGhost.iItemWidth -= 1;
                        }
                        else if (v2GridPosition.X > 0)
                        {
                            v2GridPosition.X--;
                            xPlacementGhost.enSpecialAttributes |= SpecialAttributes.SubPositionX;
                            xPlacementGhost.iItemWidth += 1;
                        }
                        // Any horizontal press makes the ghost fully opaque again, undoing the
                        // alpha 0 it gets when a freshly spawned ghost cannot be placed at the
                        // cursor.
                        xPlacementGhost.xRenderComponent.fAlpha = 1f;
                        UpdatePosition();
                    }
                    else if (xMenuInput.Right.bPressed)
                    {
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                        // Right with half steps: an unflagged ghost gains SubPositionX and one
                        // cell of width in place; a flagged one steps X by one and gives both
                        // back. From X = 2, width 2: the first press gives X = 2, width 3,
                        // flagged; the second gives X = 3, width 2, unflagged. The bound uses
                        // width − 1 because the flagged width counts the extra cell.
                        if (!abSubPixelMovePossible[1])
                        {
                            // Whole-cell Right only while the far edge stays inside: X + width <
                            // house width, e.g. in a house 10 wide a 3-wide ghost stops at X = 7.
                            if (v2GridPosition.X + xPlacementGhost.iItemWidth < xActiveHouse.byHouseWidth) v2GridPosition.X++;
                        }
                        else if (!xPlacementGhost.enSpecialAttributes.HasFlag(SpecialAttributes.SubPositionX))
                        {
                            xPlacementGhost.enSpecialAttributes |= SpecialAttributes.SubPositionX;
                            xPlacementGhost.iItemWidth += 1;
                        }
                        else if (v2GridPosition.X + xPlacementGhost.iItemWidth - 1 < xActiveHouse.byHouseWidth)
                        {
                            v2GridPosition.X++;
                            xPlacementGhost.iItemWidth -= 1;
                            xPlacementGhost.enSpecialAttributes -= SpecialAttributes.SubPositionX;
                        }
                        xPlacementGhost.xRenderComponent.fAlpha = 1f;
                        UpdatePosition();
                    }
                    // Vertical moves mirror the horizontal ones using SubPositionY and
                    // iItemHeight. Up or Down can combine with Left or Right in the same call, but
                    // Left excludes Right and Up excludes Down.
                    if (xMenuInput.Up.bPressed)
                    {
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                        if (!abSubPixelMovePossible[0])
                        {
                            if (v2GridPosition.Y > 0) v2GridPosition.Y--;
                        }
                        else if (xPlacementGhost.enSpecialAttributes.HasFlag(SpecialAttributes.SubPositionY))
                        {
                            xPlacementGhost.enSpecialAttributes -= 2;
                            xPlacementGhost.iItemHeight -= 1;
                        }
                        else if (v2GridPosition.Y > 0)
                        {
                            v2GridPosition.Y--;
                            xPlacementGhost.enSpecialAttributes |= SpecialAttributes.SubPositionY;
                            xPlacementGhost.iItemHeight += 1;
                        }
                        xPlacementGhost.xRenderComponent.fAlpha = 1f;
                        UpdatePosition();
                    }
                    else if (xMenuInput.Down.bPressed)
                    {
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                        // Down checks Y + height < house height for a whole-cell move, and Y +
                        // height − 1 in the flagged case where the height includes the extra
                        // half-cell row.
                        if (!abSubPixelMovePossible[2])
                        {
                            if (v2GridPosition.Y + xPlacementGhost.iItemHeight < xActiveHouse.byHouseHeight) v2GridPosition.Y++;
                        }
                        else if (!xPlacementGhost.enSpecialAttributes.HasFlag(SpecialAttributes.SubPositionY))
                        {
                            xPlacementGhost.enSpecialAttributes |= SpecialAttributes.SubPositionY;
                            xPlacementGhost.iItemHeight += 1;
                        }
                        else if (v2GridPosition.Y + xPlacementGhost.iItemHeight - 1 < xActiveHouse.byHouseHeight)
                        {
                            v2GridPosition.Y++;
                            xPlacementGhost.iItemHeight -= 1;
                            xPlacementGhost.enSpecialAttributes -= 2;

                        }
                        xPlacementGhost.xRenderComponent.fAlpha = 1f;
                        UpdatePosition();
                    }
                    // Placement is refused with the NoMana cue when stock is zero (which also
                    // starts the 30-count out-of-stock warning) or when the house rejects the
                    // ghost at the cursor. The early return skips the cancel, rotate and grab
                    // checks for this call.
                    if (xMenuInput.Action.bPressed)
                    {
                        if ((CAS.LocalPlayer.xInventory.GetAmount(xPlacementGhost.enType) == 0) || !xActiveHouse.CanAddItem(new Point((int)v2GridPosition.X, (int)v2GridPosition.Y), xPlacementGhost))
                        {
                            if (CAS.LocalPlayer.xInventory.GetAmount(xPlacementGhost.enType) == 0)
                            {
                                iOutOfStockWarning = 30;
                            }
                            Program.game.xSoundSystem.PlayInterfaceCue("NoMana");
                            return;
                        }
                        else
                        {
                            // Items with skins go through add-on selection first. The last skin
                            // chosen for the type is remembered in densRecentAddons, seeded with
                            // the ghost's current skin on first use, and the add-on cursor starts
                            // on its index in lsSkinListOrder, which IndexOf gives as −1 if the
                            // skin is not listed.
                            if (xPlacementGhost.dsxFurnitureSkins.Count > 0)
                            {
                                bInAddonSelect = true;
                                if (!densRecentAddons.ContainsKey(xPlacementGhost.enType))
                                {
                                    densRecentAddons[xPlacementGhost.enType] = xPlacementGhost.sCurrentSkin;
                                }
                                iAddonSelection = xPlacementGhost.lsSkinListOrder.IndexOf(densRecentAddons[xPlacementGhost.enType]);
                                iAddonAppearCounter = 0;
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                            }
                            else
                            {
                                // Skinless items are placed directly, and the ghost itself becomes
                                // the placed item: its ghost render is unregistered, made opaque
                                // and created for real.
                                Point v2NewPosition = new Point((int)v2GridPosition.X, (int)v2GridPosition.Y);

                                xPlacementGhost.SetBasicInfo(xPlacementGhost.xOwnerHouse, v2NewPosition);
                                if (xActiveHouse.AddItem(v2NewPosition, xPlacementGhost))
                                {
                                    xPlacementGhost.xRenderComponent.Unregister(); //clear render to draw the normal one below
                                    xPlacementGhost.xRenderComponent.cColor = Color.White; //remove transparency
                                    xPlacementGhost.Create(true);
                                    // Rotation and type are saved before the ghost reference is
                                    // dropped, because SetItem builds a fresh ghost in its default
                                    // rotation; rotating it until byRotation matches lets several
                                    // copies be placed in the same orientation.
                                    byte byRotation = xPlacementGhost.byRotation;
                                    ItemTypes enType = xPlacementGhost.enType;
                                    xPlacementGhost = null;
                                    SetItem(enType);
                                    while (byRotation != xPlacementGhost.byRotation)
                                    {
                                        xPlacementGhost.Rotate();
                                    }
                                    // The new ghost usually overlaps the item just placed, so if
                                    // it cannot be added at the cursor it is hidden with alpha 0
                                    // until the next move makes it opaque again.
                                    if (!xActiveHouse.CanAddItem(new Point((int)v2GridPosition.X, (int)v2GridPosition.Y), xPlacementGhost))
                                    {
                                        xPlacementGhost.xRenderComponent.fAlpha = 0f;
                                    }
                                    // One item leaves the inventory only after AddItem succeeded;
                                    // the type is read from the new ghost, which has the same type
                                    // as the placed one.
                                    CAS.LocalPlayer.xInventory.RemoveItem(xPlacementGhost.enType, 1);
                                    Program.game.xSoundSystem.PlayInterfaceCue("EquipGear");
                                }
                            }
                        }
                        // UpdatePosition runs after every confirm that was not refused, whether
                        // the item went into add-on selection or was placed.
                        UpdatePosition();
                    }
                    // Cancel returns to the content list and keeps the ghost, dimmed to 0.6
                    // opacity, so re-entering placement reuses it without rebuilding.
                    if (xMenuInput.MenuBack.bPressed || xMenuInput.MenuButton.bPressed || bExitingMenu)
                    {
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                        xPlacementGhost.xRenderComponent.cColor = Color.White * 0.6f;
                        enMenuLevel = MenuLevel.ContentSelection;
                        ShowGlimmer();
                    }
                    // Rotation swaps the footprint's width and height, so the cursor is clamped
                    // first using the current height on the X axis and the current width on the Y
                    // axis. Example: house width 10, ghost 1 wide and 3 tall at X = 8: 8 + 3 ≥ 10,
                    // so X becomes 7. At an exact fit the clamp fires but leaves X unchanged.
                    if (rotateyInput.bPressed)
                    {
                        if (xPlacementGhost != null && xPlacementGhost.bCanRotate)
                        {
                            if (v2GridPosition.X + xPlacementGhost.iItemHeight >= xActiveHouse.byHouseWidth)
                            {
                                v2GridPosition.X = xActiveHouse.byHouseWidth - xPlacementGhost.iItemHeight;
                            }
                            if (v2GridPosition.Y + xPlacementGhost.iItemWidth >= xActiveHouse.byHouseHeight)
                            {
                                v2GridPosition.Y = xActiveHouse.byHouseHeight - xPlacementGhost.iItemWidth;
                            }
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                            xPlacementGhost.Rotate();
                            UpdatePosition();
                        }
                    }
                    // Grab removes whichever floor item CanRemove accepts at the cursor.
                    // RemoveItem(…, true) returns it for the sound position and removal effect,
                    // and the ghost is made opaque because the cell may now be free.
                    if (grabbyInput.bPressed)
                    {
                        Point v2NewPosition = new Point((int)v2GridPosition.X, (int)v2GridPosition.Y);
                        if (xActiveHouse.CanRemove(v2NewPosition))
                        {
                            HousingItem hiTemp = xActiveHouse.RemoveItem(v2NewPosition, true);
                            Program.game.xSoundSystem.PlayCue("Plate_StepOff", hiTemp.xRenderComponent.xTransform.v2Pos);
                            CreateRemovalEffect(hiTemp);
                            UpdatePosition();
                            xPlacementGhost.xRenderComponent.fAlpha = 1f;
                        }
                        else
                        {
                            // A cell with nothing removable answers with the NoMana cue and
                            // changes nothing.
                            Program.game.xSoundSystem.PlayInterfaceCue("NoMana");
                        }
                    }
                }
                else
                {
                    // In add-on selection AddonSelectInput browses skins on the ghost; confirm
                    // places it with the chosen skin and repeats the direct placement steps,
                    // including respawning a ghost with the same rotation.
                    AddonSelectInput(xMenuInput, xPlacementGhost);
                    if (xMenuInput.Action.bPressed)
                    {
                        Point v2NewPosition = new Point((int)v2GridPosition.X, (int)v2GridPosition.Y);

                        xPlacementGhost.SetBasicInfo(xPlacementGhost.xOwnerHouse, v2NewPosition);
                        if (xActiveHouse.AddItem(v2NewPosition, xPlacementGhost))
                        {
                            // The chosen skin becomes the remembered one for this item type, so
                            // the next placement of the same type opens on it.
                            densRecentAddons[xPlacementGhost.enType] = xPlacementGhost.sCurrentSkin;
                            xPlacementGhost.xRenderComponent.Unregister(); //clear render to draw the normal one below
                            xPlacementGhost.xRenderComponent.cColor = Color.White; //remove transparency
                            xPlacementGhost.Create(true);
                            byte byRotation = xPlacementGhost.byRotation;
                            ItemTypes enType = xPlacementGhost.enType;
                            xPlacementGhost = null;
                            SetItem(enType);
                            while (byRotation != xPlacementGhost.byRotation)
                            {
                                xPlacementGhost.Rotate();
                            }
                            if (!xActiveHouse.CanAddItem(new Point((int)v2GridPosition.X, (int)v2GridPosition.Y), xPlacementGhost))
                            {
                                xPlacementGhost.xRenderComponent.fAlpha = 0f;
                            }
                            CAS.LocalPlayer.xInventory.RemoveItem(xPlacementGhost.enType, 1);
                            // Add-on selection ends only after AddItem succeeded; a refused spot
                            // keeps the player in skin selection.
                            bInAddonSelect = false;
                            Program.game.xSoundSystem.PlayInterfaceCue("EquipGear");
                        }
                        UpdatePosition();
                    }
                }
            }
            #endregion
            #region MenuLevel == CarpetPlacement
            else if (enMenuLevel == MenuLevel.CarpetPlacement)
            {
                // Carpet placement moves whole cells only; Left and Up clamp at 0 and call
                // UpdatePosition whether or not the cursor moved.
                if (xMenuInput.Left.bPressed)
                {
                    if (v2GridPosition.X > 0)
                    {
                        v2GridPosition.X--;
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                    }
                    UpdatePosition();
                }
                else if (xMenuInput.Right.bPressed)
                {
                    // Right moves normally while the carpet fits; at the right wall a resizable
                    // carpet keeps moving by shrinking one column, down to a width of 2. Example:
                    // house width 10, carpet 4 wide at X = 6: 6 + 4 is not < 10, but 6 + 2 < 10,
                    // so X becomes 7 and width 3; at X = 8, 8 + 2 < 10 fails and the carpet stays
                    // 2 wide.
                    if (v2GridPosition.X + xPlacementGhost.iItemWidth < xActiveHouse.byHouseWidth)
                    {
                        v2GridPosition.X++;
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                    }
                    else if (xPlacementGhost.bIsRezisable && v2GridPosition.X + 2 < xActiveHouse.byHouseWidth)
                    {
                        v2GridPosition.X++;
                        (xPlacementGhost as CarpetHousingItem).ChangeSize(xPlacementGhost.iItemWidth - 1, xPlacementGhost.iItemHeight);
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                    }
                    UpdatePosition();
                }
                if (xMenuInput.Up.bPressed)
                {
                    if (v2GridPosition.Y > 0)
                    {
                        v2GridPosition.Y--;
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                    }
                    UpdatePosition();
                }
                else if (xMenuInput.Down.bPressed)
                {
                    // Down applies the same shrink-at-the-wall rule to rows, using the carpet
                    // height.
                    if (v2GridPosition.Y + xPlacementGhost.iItemHeight < xActiveHouse.byHouseHeight)
                    {
                        v2GridPosition.Y++;
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                    }
                    else if (xPlacementGhost.bIsRezisable && v2GridPosition.Y + 2 < xActiveHouse.byHouseHeight)
                    {
                        v2GridPosition.Y++;
                        (xPlacementGhost as CarpetHousingItem).ChangeSize(xPlacementGhost.iItemWidth, xPlacementGhost.iItemHeight - 1);
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                    }
                    UpdatePosition();
                }
                // Resizable carpets open the size editor before they are placed; fixed-size
                // carpets are placed at once if stock remains and AddCarpet accepts the spot.
                if (xMenuInput.Action.bPressed)
                {
                    if (xPlacementGhost.bIsRezisable)
                    {
                        enMenuLevel = MenuLevel.CarpetSizeThingy;
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                    }
                    else
                    {
                        // A successful placement turns the ghost into the placed carpet and spawns
                        // a new ghost of the same type, rotated to match, then takes one from
                        // inventory.
                        Point v2NewPosition = new Point((int)v2GridPosition.X, (int)v2GridPosition.Y);
                        xPlacementGhost.SetBasicInfo(xPlacementGhost.xOwnerHouse, v2NewPosition);
                        if (CAS.LocalPlayer.xInventory.GetAmount(xPlacementGhost.enType) > 0 && xActiveHouse.AddCarpet(v2NewPosition, xPlacementGhost))
                        {
                            xPlacementGhost.xRenderComponent.Unregister(); //clear render to draw the normal one below
                            xPlacementGhost.xRenderComponent.cColor = Color.White; //remove transparency
                            xPlacementGhost.Create(true);
                            byte byRotation = xPlacementGhost.byRotation;
                            ItemTypes enType = xPlacementGhost.enType;
                            xPlacementGhost = null;
                            SetItem(enType);
                            while (byRotation != xPlacementGhost.byRotation)
                            {
                                xPlacementGhost.Rotate();
                            }
                            CAS.LocalPlayer.xInventory.RemoveItem(xPlacementGhost.enType, 1);
                            bInAddonSelect = false;
                            Program.game.xSoundSystem.PlayInterfaceCue("EquipGear");
                        }
                        else
                        {
                            // On a refusal the out-of-stock warning starts only when stock is
                            // zero; a blocked spot just plays NoMana.
                            if (CAS.LocalPlayer.xInventory.GetAmount(xPlacementGhost.enType) == 0)
                            {
                                iOutOfStockWarning = 30;
                            }
                            Program.game.xSoundSystem.PlayInterfaceCue("NoMana");
                        }
                        UpdatePosition();
                    }
                }
                // Carpet placement cancel returns to the content list with the ghost dimmed; it
                // does not react to bExitingMenu, unlike the content lists.
                if (xMenuInput.MenuBack.bPressed || xMenuInput.MenuButton.bPressed)
                {
                    xPlacementGhost.xRenderComponent.cColor = Color.White * 0.6f;
                    enMenuLevel = MenuLevel.ContentSelection;
                    ShowGlimmer();
                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                }
                // Grab asks the house to remove a carpet at the cursor cell and refreshes the
                // cursor; no inventory or result check happens here.
                if (grabbyInput.bPressed)
                {
                    Point v2NewPosition = new Point((int)v2GridPosition.X, (int)v2GridPosition.Y);
                    xActiveHouse.RemoveCarpet(v2NewPosition);
                    UpdatePosition();
                }
            }
            #endregion
            #region MenuLevel = 6 or 8
            else if (enMenuLevel == MenuLevel.CarpetSizeThingy || enMenuLevel == MenuLevel.CarpetSizeThingy_FromSelect)
            {
                // The size editor works on the ghost when opened from placement (CarpetSizeThingy)
                // or on the picked-up carpet when opened from movement
                // (CarpetSizeThingy_FromSelect). The top-left stays at v2GridPosition; only width
                // and height change.
                CarpetHousingItem chi;
                if (enMenuLevel == MenuLevel.CarpetSizeThingy) chi = xPlacementGhost as CarpetHousingItem;
                else chi = xSelectedItem as CarpetHousingItem;

                // The render component is taken before any change so the FromSelect path can
                // unregister the old carpet's renderer after its replacement is added.
                HousingCarpetsRC hcRenderComponent = chi.xRenderComponent as HousingCarpetsRC;
                if (xMenuInput.Left.bPressed)
                {
                    // Shrinking stops at 2 cells on each axis, the same minimum the
                    // shrink-at-the-wall movement keeps.
                    if (chi.iItemWidth > 2)
                    {
                        chi.ChangeSize(chi.iItemWidth - 1, chi.iItemHeight);
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                    }
                }
                else if (xMenuInput.Right.bPressed)
                {
                    // Growing right adds the column at X + width, allowed only inside the house
                    // and when no cell of that column is wall. Example: a carpet at (2,3) sized
                    // 4×3 checks cells (6,3), (6,4) and (6,5).
                    if ((chi.iItemWidth + v2GridPosition.X) < xActiveHouse.byHouseWidth)
                    {
                        bool bNotFail = true;
                        for (int m = 0; m < chi.iItemHeight; ++m)
                        {
                            if (xActiveHouse.IsOnWall(new Point((int)(v2GridPosition.X + chi.iItemWidth), (int)(v2GridPosition.Y + m))))
                            {
                                bNotFail = false;
                            }
                        }
                        if (bNotFail)
                        {
                            chi.ChangeSize(chi.iItemWidth + 1, chi.iItemHeight);
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                        }
                    }
                }

                if (xMenuInput.Up.bPressed)
                {
                    if (chi.iItemHeight > 2)
                    {
                        chi.ChangeSize(chi.iItemWidth, chi.iItemHeight - 1);
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                    }
                }
                else if (xMenuInput.Down.bPressed)
                {
                    // Growing down checks the new row at Y + height across the carpet's width in
                    // the same way.
                    if ((chi.iItemHeight + v2GridPosition.Y) < xActiveHouse.byHouseHeight)
                    {
                        bool bNotFail = true;
                        for (int m = 0; m < chi.iItemWidth; ++m)
                        {
                            if (xActiveHouse.IsOnWall(new Point((int)(v2GridPosition.X + m), (int)(v2GridPosition.Y + chi.iItemHeight))))
                            {
                                bNotFail = false;
                            }
                        }
                        if (bNotFail)
                        {
                            chi.ChangeSize(chi.iItemWidth, chi.iItemHeight + 1);
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                        }
                    }
                }

                // Confirm builds a fresh carpet from HousingItemCodex with the edited size instead
                // of adding the ghost or the picked-up carpet itself; the fresh one gets the house
                // and cursor cell through SetBasicInfo before ChangeSize.
                if (xMenuInput.Action.bPressed)
                {
                    if (xActiveHouse.CanAddCarpet(new Point((int)(v2GridPosition.X), (int)(v2GridPosition.Y)), chi.iItemWidth, chi.iItemHeight))
                    {
                        HousingItem hi = HousingItemCodex.GetBasicInstance(chi.enType);
                        hi.SetBasicInfo(xActiveHouse,
                            new Point((int)v2GridPosition.X, (int)v2GridPosition.Y));
                        CarpetHousingItem chiT = hi as CarpetHousingItem;
                        chiT.ChangeSize(chi.iItemWidth, chi.iItemHeight);
                        if (xActiveHouse.AddCarpet(new Point((int)v2GridPosition.X, (int)v2GridPosition.Y), hi))
                        {
                            // In the FromSelect case the old carpet's render component is
                            // unregistered once the new carpet is in the house, so only one carpet
                            // draws.
                            if (enMenuLevel == MenuLevel.CarpetSizeThingy_FromSelect)
                            {
                                hcRenderComponent.Unregister();
                            }
                            Program.game.xSoundSystem.PlayInterfaceCue("EquipGear");
                            hi.Create(true);
                            // Only a new placement costs inventory; when the last one is used up,
                            // the editor drops back to the content list with a dimmed ghost and
                            // returns.
                            if (enMenuLevel == MenuLevel.CarpetSizeThingy)
                            {
                                CAS.LocalPlayer.xInventory.RemoveItem(hi.enType, 1);
                                if (CAS.LocalPlayer.xInventory.GetAmount(hi.enType) == 0)
                                {
                                    enMenuLevel = MenuLevel.ContentSelection;
                                    xPlacementGhost.xRenderComponent.cColor = Color.White * 0.6f;
                                    ShowGlimmer();
                                    return;
                                }
                            }
                        }
                        // Reached whenever CanAddCarpet passed: the cursor refreshes and the
                        // editor returns to carpet placement for a new carpet, or to the hand
                        // selector with a visible hand for a moved one.
                        UpdatePosition();
                        if (enMenuLevel == MenuLevel.CarpetSizeThingy)
                        {
                            enMenuLevel = MenuLevel.CarpetPlacement;
                        }
                        else
                        {
                            enMenuLevel = MenuLevel.HandToolSelector;
                            xSelectorHand.xRenderComponent.fAlpha = 1f;
                        }
                        return;
                    }
                    else
                    {
                        // A size or spot that CanAddCarpet rejects keeps the editor open with the
                        // NoMana cue.
                        Program.game.xSoundSystem.PlayInterfaceCue("NoMana");
                    }
                }
                // Cancel keeps the edited size on the carpet and returns to the mode that opened
                // the editor: placement for a new carpet, carpet movement for a picked-up one.
                if (xMenuInput.MenuBack.bPressed || xMenuInput.MenuButton.bPressed)
                {
                    if (enMenuLevel == MenuLevel.CarpetSizeThingy)
                    {
                        enMenuLevel = MenuLevel.CarpetPlacement;
                    }
                    else
                    {
                        enMenuLevel = MenuLevel.CarpetMovement;
                    }
                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                }
            }
            #endregion

            #region MenuLevel == WallDecorationPLacement
            else if (enMenuLevel == MenuLevel.WallDecorationPlacement)
            {
                // Wall decoration placement moves on the wall grid. Horizontal moves skip
                // positions where IsWallitemOnSkarv holds for the item width; if no free position
                // is reached, X goes back to where it started.
                if (!bInAddonSelect)
                {
                    if (xMenuInput.Left.bPressed)
                    {
                        // Left: step once, keep stepping while IsWallitemOnSkarv is true and X >
                        // 0, and fall back to the starting X if the last position is still
                        // flagged, so the cursor either lands on an unflagged position or does not
                        // move.
                        if (v2WallPosition.X > 0)
                        {
                            float fNewX = v2WallPosition.X;
                            v2WallPosition.X--;
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                            while (IsWallitemOnSkarv((int)v2WallPosition.X, xPlacementGhost.iItemWidth) && v2WallPosition.X > 0)
                            {
                                v2WallPosition.X--;
                            }
                            if (IsWallitemOnSkarv((int)v2WallPosition.X, xPlacementGhost.iItemWidth))
                            {
                                v2WallPosition.X = fNewX;
                            }
                            UpdatePosition();
                        }
                    }
                    else if (xMenuInput.Right.bPressed)
                    {
                        // Right mirrors Left; the loop bound X + (width − 1) < wall width − 1 is
                        // the same as X + width < wall width. Example: width 2, wall width 12, X =
                        // 5 with positions 6 and 7 flagged: X goes 6, 7, 8 and stops at 8.
                        if (v2WallPosition.X + xPlacementGhost.iItemWidth < xActiveHouse.byHouseWallWidth)
                        {
                            float fNewX = v2WallPosition.X;
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                            v2WallPosition.X++;
                            while (IsWallitemOnSkarv((int)v2WallPosition.X, xPlacementGhost.iItemWidth) && v2WallPosition.X + (xPlacementGhost.iItemWidth - 1)  < xActiveHouse.byHouseWallWidth-1)
                            {
                                v2WallPosition.X++;
                            }
                            if (IsWallitemOnSkarv((int)v2WallPosition.X, xPlacementGhost.iItemWidth))
                            {
                                v2WallPosition.X = fNewX;
                            }
                            UpdatePosition();
                        }
                    }
                    if (xMenuInput.Up.bPressed)
                    {
                        // Moving up or down recomputes draw depth from the row: fVirtualHeight =
                        // fOffsetVirtualHeight + (wall height − Y) × (wall cell height + 0.1) + 6.
                        // With wall height 6, Y = 2 and a wall cell height of 10 this is the
                        // offset + 4 × 10.1 + 6 = offset + 46.4; higher rows get larger values.
                        if (v2WallPosition.Y > 0)
                        {
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                            v2WallPosition.Y--;
                            UpdatePosition();
                            // UpdatePosition runs before the depth is set, so the depth written
                            // here is the one left on the ghost.
                            xPlacementGhost.xRenderComponent.fVirtualHeight = xPlacementGhost.fOffsetVirtualHeight;
                            xPlacementGhost.xRenderComponent.fVirtualHeight += (xActiveHouse.byHouseWallHeight - v2WallPosition.Y) *
                               (xActiveHouse.v2WallCellSize.Y + 0.1f) + 6f;
                        }
                    }
                    else if (xMenuInput.Down.bPressed)
                    {
                        // Down stops when the item's bottom would pass the wall height, using the
                        // ghost height.
                        if (v2WallPosition.Y + xPlacementGhost.iItemHeight < xActiveHouse.byHouseWallHeight)
                        {
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                            v2WallPosition.Y++;
                            UpdatePosition();
                            xPlacementGhost.xRenderComponent.fVirtualHeight = xPlacementGhost.fOffsetVirtualHeight;
                            xPlacementGhost.xRenderComponent.fVirtualHeight += (xActiveHouse.byHouseWallHeight - v2WallPosition.Y) *
                               (xActiveHouse.v2WallCellSize.Y + 0.1f) + 6f;
                        }
                    }
                    // Same stock and fit checks as floor placement, using CanAddWallDecoration
                    // with the ghost's size; a refusal returns early.
                    if (xMenuInput.Action.bPressed)
                    {
                        if ((CAS.LocalPlayer.xInventory.GetAmount(xPlacementGhost.enType) == 0) || !xActiveHouse.CanAddWallDecoration(Utility.Vector2ToPoint(v2WallPosition), xPlacementGhost.iItemWidth, xPlacementGhost.iItemHeight))
                        {
                            if (CAS.LocalPlayer.xInventory.GetAmount(xPlacementGhost.enType) == 0)
                            {
                                iOutOfStockWarning = 30;
                            }
                            Program.game.xSoundSystem.PlayInterfaceCue("NoMana");
                            return;
                        }
                        else
                        {
                            // Skinned wall items enter add-on selection with the same
                            // remembered-skin seeding as floor items.
                            if (xPlacementGhost.dsxFurnitureSkins.Count > 0)
                            {
                                bInAddonSelect = true;
                                if (!densRecentAddons.ContainsKey(xPlacementGhost.enType))
                                {
                                    densRecentAddons[xPlacementGhost.enType] = xPlacementGhost.sCurrentSkin;
                                }
                                iAddonSelection = xPlacementGhost.lsSkinListOrder.IndexOf(densRecentAddons[xPlacementGhost.enType]);
                                iAddonAppearCounter = 0;
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                            }
                            else
                            {
                                // Unlike floor items, a skinless wall decoration is placed as a
                                // new instance from HousingItemCodex, so the ghost stays where it
                                // is for the next placement and no respawn is needed.
                                HousingItem hiTemp = HousingItemCodex.GetBasicInstance(xPlacementGhost.enType);
                                hiTemp.SetBasicInfo(xActiveHouse, Utility.Vector2ToPoint(v2WallPosition));
                                if (xActiveHouse.AddWallDecoration(Utility.Vector2ToPoint(v2WallPosition), hiTemp))
                                {
                                    hiTemp.Create(true);
                                    CAS.LocalPlayer.xInventory.RemoveItem(hiTemp.enType, 1);
                                    Program.game.xSoundSystem.PlayInterfaceCue("EquipGear");
                                }
                            }
                        }
                        UpdatePosition();
                    }
                    // Cancel returns to the content list with the ghost dimmed; bExitingMenu is
                    // not checked here.
                    if (xMenuInput.MenuBack.bPressed || xMenuInput.MenuButton.bPressed)
                    {
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                        xPlacementGhost.xRenderComponent.cColor = Color.White * 0.6f;
                        enMenuLevel = MenuLevel.ContentSelection;
                        ShowGlimmer();
                    }
                    // Grab takes the first id listed in the wall cell under the cursor, looks it
                    // up in dixLoadedHousingItems for the removal effect and sound, then removes
                    // the decoration at that wall position. An empty cell does nothing.
                    if (grabbyInput.bPressed)
                    {
                        List<ushort> lxTempList = xActiveHouse.axWallDecorations[(int)v2WallPosition.X, (int)v2WallPosition.Y].liFurniture;
                        if (lxTempList.Count > 0)
                        {
                            ushort ui = lxTempList[0];
                            HousingItem hiTemp = xActiveHouse.dixLoadedHousingItems[ui];
                            CreateRemovalEffect(hiTemp);
                            Program.game.xSoundSystem.PlayCue("Plate_StepOff", hiTemp.xRenderComponent.xTransform.v2Pos);
                            xActiveHouse.RemoveWallDecoration(Utility.Vector2ToPoint(v2WallPosition));
                            UpdatePosition();
                        }
                    }
                }
                else
                {
                    // Skin selection converts the ghost itself into the placed decoration and
                    // spawns a fresh ghost with SetItem; rotation is not carried over for wall
                    // items.
                    AddonSelectInput(xMenuInput, xPlacementGhost);
                    if (xMenuInput.Action.bPressed)
                    {
                        xPlacementGhost.SetBasicInfo(xActiveHouse, Utility.Vector2ToPoint(v2WallPosition));
                        if (xActiveHouse.AddWallDecoration(Utility.Vector2ToPoint(v2WallPosition), xPlacementGhost))
                        {
                            densRecentAddons[xPlacementGhost.enType] = xPlacementGhost.sCurrentSkin;
                            xPlacementGhost.xRenderComponent.Unregister(); //clear render to draw the normal one below
                            xPlacementGhost.xRenderComponent.cColor = Color.White; //remove transparency
                            xPlacementGhost.Create(true);
                            ItemTypes enType = xPlacementGhost.enType;
                            xPlacementGhost = null;
                            SetItem(enType);

                            // The inventory type is read from the new ghost, which SetItem built
                            // from the same type.
                            CAS.LocalPlayer.xInventory.RemoveItem(xPlacementGhost.enType, 1);
                            bInAddonSelect = false;
                            Program.game.xSoundSystem.PlayInterfaceCue("EquipGear");
                        }
                        UpdatePosition();
                    }
                }
            }
            #endregion
            #region MenuLevel == HandToolSelector
            else if (enMenuCategory == MenuCategory.HandTool)
            {
                // The hand tool covers the selector and the movement levels. The selector has two
                // cursors: v2GridPosition on the floor for Furniture and Carpet modes and
                // v2WallPosition for WallDecoration mode. Doorways are picked into
                // xSelectedDoorway with iDoorwaySelectedDirection 0 up, 1 right, 2 down, 3 left.
                if (enMenuLevel == MenuLevel.HandToolSelector)
                {
                    if (enSelectorMode != Category.WallDecoration)
                    {
                        if (xMenuInput.Left.bPressed)
                        {
                            // With a doorway selected, Left releases a right-side doorway (back
                            // into the room) or hops to the next bottom doorway further left; a
                            // selected left-side doorway ignores Left.
                            if (xSelectedDoorway != null)
                            {
                                if (iDoorwaySelectedDirection == 1)
                                {
                                    xSelectedDoorway = null;
                                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                                }
                                else if (iDoorwaySelectedDirection == 2)
                                {
                                    // Scans positions below the current one down to 1, since the
                                    // loop stops before 0, and moves the cursor to the first
                                    // bottom doorway found; none found leaves the selection as it
                                    // was.
                                    byte byStart = xSelectedDoorway.byPosition;
                                    while (--byStart > 0)
                                    {
                                        if (xActiveHouse.GetDoorwayAtPosition(xActiveHouse.lxDoorPlacementsDown, byStart) != null)
                                        {
                                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                                            xSelectedDoorway = xActiveHouse.GetDoorwayAtPosition(xActiveHouse.lxDoorPlacementsDown, byStart);
                                            v2GridPosition.X = xSelectedDoorway.byPosition;
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Floor movement left looks at column X − 1: bypD is how far its
                                // top wall is pushed down and bypU how far its bottom wall is
                                // pushed up. Nothing happens unless the cursor row is above that
                                // column's bottom wall.
                                if (v2GridPosition.X > 0)
                                {
                                    int bypD = xActiveHouse.lbyWallPushDown[(int)v2GridPosition.X - 1];
                                    int bypU = xActiveHouse.lbyWallPushUp[(int)v2GridPosition.X - 1];
                                    if (v2GridPosition.Y < (xActiveHouse.byHouseHeight - bypU))
                                    {


                                        // If the neighbour's top wall ends at or above the cursor
                                        // row the cursor steps left; if it ends up to 4 rows
                                        // lower, the cursor climbs onto that wall and switches to
                                        // WallDecoration mode.
                                        if (bypD <= v2GridPosition.Y)
                                        {
                                            v2GridPosition.X--;
                                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                                        }
                                        else if (bypD <= v2GridPosition.Y + 4)
                                        {
                                            enSelectorMode = Category.WallDecoration;
                                            // Wall row from floor row: fWallY = (Y − bypD) × cell
                                            // height + cell height / 2 + 60, then divided by the
                                            // wall cell height. Each floor column spans two wall
                                            // cells, so column X − 1 maps to wall X (X − 1) × 2 +
                                            // 1, its right half; with X = 3 that is wall X 5, and
                                            // 5 / 2 = 2 is the column.
                                            float fWallY = (v2GridPosition.Y * v2CellSize.Y) - ((bypD) * v2CellSize.Y) + v2CellSize.Y / 2f + 60f;
                                            v2WallPosition = new Vector2((int)((v2GridPosition.X - 1) * 2 + 1), (int)(fWallY / v2WallCellSize.Y));
                                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                                        }
                                    }
                                }
                                else if (enSelectorMode == Category.Furniture)
                                {
                                    // At the left edge in Furniture mode the cursor can select a
                                    // left doorway when the cursor row lies in the range
                                    // byPosition − 4 to byPosition + 1 as Utility.IsWithinRange
                                    // judges it; the first match is taken.
                                    foreach (House.DoorWay xDoorway in xActiveHouse.lxDoorPlacementsLeft)
                                    {
                                        if (Utility.IsWithinRange(v2GridPosition.Y, xDoorway.byPosition - 4, xDoorway.byPosition + 1))
                                        {
                                            xSelectedDoorway = xDoorway;
                                            iDoorwaySelectedDirection = 3; // left
                                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                                            break;
                                        }
                                    }
                                }
                            }
                            // UpdatePosition follows every Left press, whatever branch ran.
                            UpdatePosition();
                        }
                        else if (xMenuInput.Right.bPressed)
                        {
                            // Right mirrors Left: a selected left-side doorway is released, a
                            // bottom doorway hops to the next one to the right, scanning positions
                            // up to house width − 2.
                            if (xSelectedDoorway != null)
                            {
                                if (iDoorwaySelectedDirection == 3)
                                {
                                    xSelectedDoorway = null;
                                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                                }
                                else if (iDoorwaySelectedDirection == 2)
                                {
                                    byte byStart = xSelectedDoorway.byPosition;
                                    while (++byStart < xActiveHouse.byHouseWidth - 1)
                                    {
                                        if (xActiveHouse.GetDoorwayAtPosition(xActiveHouse.lxDoorPlacementsDown, byStart) != null)
                                        {
                                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                                            xSelectedDoorway = xActiveHouse.GetDoorwayAtPosition(xActiveHouse.lxDoorPlacementsDown, byStart);
                                            v2GridPosition.X = xSelectedDoorway.byPosition;
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Floor movement right reads column X + 1's wall pushes; climbing
                                // onto its wall maps to wall X (X + 1) × 2, that column's left
                                // half.
                                if (v2GridPosition.X < xActiveHouse.byHouseWidth - 1)
                                {
                                    int bypD = xActiveHouse.lbyWallPushDown[(int)v2GridPosition.X + 1];
                                    int bypU = xActiveHouse.lbyWallPushUp[(int)v2GridPosition.X + 1];
                                    if (v2GridPosition.Y < (xActiveHouse.byHouseHeight - bypU))
                                    {


                                        if (bypD <= v2GridPosition.Y)
                                        {
                                            ++v2GridPosition.X;
                                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                                        }
                                        else if (bypD <= v2GridPosition.Y + 4)
                                        {
                                            enSelectorMode = Category.WallDecoration;
                                            float fWallY = (v2GridPosition.Y * v2CellSize.Y) - ((bypD) * v2CellSize.Y) + v2CellSize.Y / 2f + 60f;
                                            v2WallPosition = new Vector2((int)((v2GridPosition.X + 1) * 2), (int)(fWallY / v2WallCellSize.Y));
                                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                                        }
                                    }
                                }
                                else if (enSelectorMode == Category.Furniture)
                                {
                                    // At the right edge in Furniture mode a right-side doorway
                                    // near the cursor row becomes selected, with the same range
                                    // test as the left edge.
                                    foreach (House.DoorWay xDoorway in xActiveHouse.lxDoorPlacementsRight)
                                    {
                                        if (Utility.IsWithinRange(v2GridPosition.Y, xDoorway.byPosition - 4, xDoorway.byPosition + 1))
                                        {
                                            xSelectedDoorway = xDoorway;
                                            iDoorwaySelectedDirection = 1; // right
                                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                                            break;
                                        }
                                    }
                                }
                            }
                            UpdatePosition();
                        }

                        // Up plays the move cue before anything is checked. A selected bottom
                        // doorway is released and rcSelection marked allowed; side doorways hop to
                        // the next doorway above on the same side, scanning positions down to 2.
                        if (xMenuInput.Up.bPressed)
                        {
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                            if (xSelectedDoorway != null)
                            {
                                if (iDoorwaySelectedDirection == 2)
                                {
                                    xSelectedDoorway = null;
                                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                                    rcSelection.bAllowedPosition = true;
                                }
                                else if (iDoorwaySelectedDirection == 1 || iDoorwaySelectedDirection == 3)
                                {
                                    List<House.DoorWay> lxDir = iDoorwaySelectedDirection == 1 ? xActiveHouse.lxDoorPlacementsRight : xActiveHouse.lxDoorPlacementsLeft;
                                    byte byStart = xSelectedDoorway.byPosition;
                                    while (--byStart > 1)
                                    {
                                        if (xActiveHouse.GetDoorwayAtPosition(lxDir, byStart) != null)
                                        {
                                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                                            xSelectedDoorway = xActiveHouse.GetDoorwayAtPosition(lxDir, byStart);
                                            v2GridPosition.Y = xSelectedDoorway.byPosition;
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Without a doorway, Up moves while the cursor is below the
                                // column's first floor row (its top push); from that row, or from
                                // row 0, the cursor climbs onto the wall at the column's left wall
                                // cell (X × 2) on the bottom wall row.
                                if (v2GridPosition.Y > 0)
                                {
                                    if (v2GridPosition.Y > xActiveHouse.lbyWallPushDown[(int)v2GridPosition.X])
                                        v2GridPosition.Y--;
                                    else
                                    {
                                        enSelectorMode = Category.WallDecoration;
                                        v2WallPosition = new Vector2((int)v2GridPosition.X * 2, xActiveHouse.byHouseWallHeight - 1);
                                    }
                                }
                                else
                                {
                                    enSelectorMode = Category.WallDecoration;
                                    v2WallPosition = new Vector2((int)v2GridPosition.X * 2, xActiveHouse.byHouseWallHeight - 1);
                                }
                            }
                            UpdatePosition();

                        }
                        else if (xMenuInput.Down.bPressed)
                        {
                            // Down with a side doorway hops to the next one below on the same
                            // side, up to position height − 2; top and bottom doorways are not
                            // moved by Down.
                            if (xSelectedDoorway != null)
                            {
                                if (iDoorwaySelectedDirection == 1 || iDoorwaySelectedDirection == 3)
                                {
                                    List<House.DoorWay> lxDir = iDoorwaySelectedDirection == 1 ? xActiveHouse.lxDoorPlacementsRight : xActiveHouse.lxDoorPlacementsLeft;
                                    byte byStart = xSelectedDoorway.byPosition;
                                    while (++byStart < xActiveHouse.byHouseHeight - 1)
                                    {
                                        if (xActiveHouse.GetDoorwayAtPosition(lxDir, byStart) != null)
                                        {
                                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                                            xSelectedDoorway = xActiveHouse.GetDoorwayAtPosition(lxDir, byStart);
                                            v2GridPosition.Y = xSelectedDoorway.byPosition;
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Down moves while above the column's last floor row, height −
                                // pushUp − 1; at that row Furniture mode can select a bottom
                                // doorway covering this column, i.e. with X from byPosition to
                                // byPosition + 1, since these doorways are two columns wide.
                                if ((v2GridPosition.Y) < (xActiveHouse.byHouseHeight - xActiveHouse.lbyWallPushUp[(int)v2GridPosition.X] - 1))
                                {
                                    v2GridPosition.Y++;
                                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                                }
                                else if (enSelectorMode == Category.Furniture)
                                {
                                    foreach (House.DoorWay xDoorway in xActiveHouse.lxDoorPlacementsDown)
                                    {
                                        if (Utility.IsWithinRange(v2GridPosition.X, xDoorway.byPosition, (float)xDoorway.byPosition + 1))
                                        {
                                            xSelectedDoorway = xDoorway;
                                            iDoorwaySelectedDirection = 2; // down
                                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                                            break;
                                        }
                                    }
                                }
                            }
                            // When the complete selection is a single non-surface item, the cursor
                            // also skips down by its height − 1 rows if that stays inside the
                            // house, e.g. a 3-tall item adds 2 rows.
                            if (lxCompleteSelection.Count == 1 && !lxCompleteSelection[0].bIsSurface)
                            {
                                int iY = lxCompleteSelection[0].iItemHeight - 1;
                                if (v2GridPosition.Y + iY < xActiveHouse.byHouseHeight)
                                {
                                    v2GridPosition.Y += iY;
                                }
                            }
                            UpdatePosition();
                        }
                    }
                    else
                    {
                        // WallDecoration mode: horizontal moves within one floor column's two wall
                        // cells are free; crossing into a neighbouring column compares their top
                        // wall pushes.
                        if (xMenuInput.Left.bPressed)
                        {
                            if (v2WallPosition.X > 0)
                            {
                                // iPushDifference is the neighbour's push minus the current one.
                                // Wall X 4 and 3 sit in columns 2 and 1, so moving left from 4
                                // compares them; wall X 5 and 4 are both column 2, giving 0 and a
                                // plain step.
                                int iPushDifference = xActiveHouse.lbyWallPushDown[((int)v2WallPosition.X - 1) / 2] - xActiveHouse.lbyWallPushDown[(int)v2WallPosition.X / 2];
                                if (iPushDifference == 0)
                                {
                                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                                    --v2WallPosition.X;
                                }
                                else
                                {
                                    // iHeightDifference sets the push difference, in floor cell
                                    // heights, against the cursor's height on the wall. The move
                                    // happens only when it is at most 0; a positive value leaves
                                    // the cursor where it is.
                                    int iHeightDifference = (int)(iPushDifference * v2CellSize.Y + -v2WallPosition.Y * v2WallCellSize.Y);
                                    if (iHeightDifference <= 0)
                                    {
                                        if (iHeightDifference > -60)
                                        {
                                            // When iHeightDifference lies above −60, the cursor
                                            // steps onto the neighbour's wall with its row
                                            // recomputed from that offset and capped at 5.
                                            int iTempUp = (int)(-iPushDifference * v2CellSize.Y + v2WallPosition.Y * v2WallCellSize.Y + v2WallCellSize.Y / 2f) / 9;
                                            v2WallPosition.Y = Math.Min(5, iTempUp);
                                            --v2WallPosition.X;
                                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                                        }
                                        else
                                        {
                                            //rare, might be stolen
                                            float fWallY = v2WallPosition.Y * v2WallCellSize.Y + xActiveHouse.lbyWallPushDown[(int)v2WallPosition.X / 2] * v2CellSize.Y - 60 + v2WallCellSize.Y / 2f;
                                            // Otherwise the cursor drops from the wall onto the
                                            // floor of the neighbour column, X / 2 − 1, at a row
                                            // computed from fWallY, and the selector returns to
                                            // Furniture mode.
                                            int iTempUp = (int)(fWallY / 15f);
                                            enSelectorMode = Category.Furniture;
                                            v2GridPosition = new Vector2((int)(v2WallPosition.X / 2f) - 1, iTempUp);
                                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                                        }
                                    }
                                }
                                UpdatePosition();
                            }
                        }
                        else if (xMenuInput.Right.bPressed)
                        {
                            // Right mirrors Left with the neighbour at wall X + 1; dropping to the
                            // floor lands in column X / 2 + 1.
                            if (v2WallPosition.X < xActiveHouse.byHouseWallWidth - 1)
                            {
                                int iPushDifference = xActiveHouse.lbyWallPushDown[((int)v2WallPosition.X + 1) / 2] - xActiveHouse.lbyWallPushDown[(int)v2WallPosition.X / 2];
                                if (iPushDifference == 0)
                                {
                                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                                    ++v2WallPosition.X;
                                }
                                else
                                {
                                    int iHeightDifference = (int)(iPushDifference * v2CellSize.Y + -v2WallPosition.Y * v2WallCellSize.Y);
                                    if (iHeightDifference <= 0)
                                    {
                                        if (iHeightDifference > -60)
                                        {
                                            int iTempUp = (int)(-iPushDifference * v2CellSize.Y + v2WallPosition.Y * v2WallCellSize.Y + v2WallCellSize.Y / 2f) / 9;
                                            v2WallPosition.Y = Math.Min(5, iTempUp);
                                            ++v2WallPosition.X;
                                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                                        }
                                        else
                                        {
                                            //rare, might be stolen
                                            float fWallY = v2WallPosition.Y * v2WallCellSize.Y + xActiveHouse.lbyWallPushDown[(int)v2WallPosition.X / 2] * v2CellSize.Y - 60 + v2WallCellSize.Y / 2f;
                                            int iTempUp = (int)(fWallY / 15f);
                                            enSelectorMode = Category.Furniture;
                                            v2GridPosition = new Vector2((int)(v2WallPosition.X / 2f) + 1, iTempUp);
                                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                                        }
                                    }
                                }
                                UpdatePosition();
                            }
                        }
                        else if (xMenuInput.Up.bPressed)
                        {
                            // Up on the wall only moves while above row 0; there is no transition
                            // off the top of the wall.
                            if (v2WallPosition.Y > 0)
                            {
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                                --v2WallPosition.Y;

                                UpdatePosition();

                            }
                        }
                        else if (xMenuInput.Down.bPressed)
                        {
                            // Down on the wall plays its cue unconditionally, moves until the last
                            // wall row, then drops onto the floor at column X / 2 on that column's
                            // first floor row (its top push) and clears any doorway selection.
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                            if (v2WallPosition.Y < xActiveHouse.byHouseWallHeight - 1)
                            {
                                ++v2WallPosition.Y;
                            }
                            else
                            {
                                enSelectorMode = Category.Furniture;
                                v2GridPosition = new Vector2((int)(v2WallPosition.X / 2f), xActiveHouse.lbyWallPushDown[(int)(v2WallPosition.X / 2f)]);
                                xSelectedDoorway = null;
                            }
                            UpdatePosition();
                        }
                    }
                    #region Hoard!
                    // Action in the selector picks something up. Furniture mode records the cursor
                    // in v2BaseSelectionPosition, which the movement cancel returns to, and copies
                    // the furniture stack at the cursor into lxBaseSelectionStack.
                    if (xMenuInput.Action.bPressed)
                    {
                        if (enSelectorMode == Category.Furniture)
                        {
                            v2BaseSelectionPosition = v2GridPosition;
                            lxBaseSelectionStack.Clear();
                            List<HousingItem> lxStack = xActiveHouse.GetFurnitureStack(Utility.Vector2ToPoint(v2GridPosition));
                            lxBaseSelectionStack = lxStack.ToList();

                            // A selected doorway that has a partner starts DoorwayMovement under
                            // the Settings category; the doorway and its partner are taken out of
                            // both rooms so that cancel or commit can put a doorway back.
                            if (xSelectedDoorway != null && xSelectedDoorway.xConnectedDoorway != null)
                            {
                                enMenuCategory = MenuCategory.Settings;
                                enMenuLevel = MenuLevel.DoorwayMovement;
                                xSelectorHand.xRenderComponent.fAlpha = 0;
                                ClearHandIndicator();
                                // ToArray().ToList() makes independent copies, so later edits to
                                // the house's push lists leave the snapshot untouched for cancel.
                                lbyOriginalWallPushDown = xActiveHouse.lbyWallPushDown.ToArray().ToList();
                                lbyOriginalWallPushUp = xActiveHouse.lbyWallPushUp.ToArray().ToList();
                                xActiveHouse.RemoveDoorway(xSelectedDoorway);
                                xSelectedDoorway.xConnectedDoorway.xOwnerHouse.RemoveDoorway(xSelectedDoorway.xConnectedDoorway);

                                // v2AddNewRoomSelection is the doorway's spot just outside the
                                // room edge: (position, house height) for a bottom doorway, (house
                                // width, position) for a right one, (−1, position) for a left one.
                                if (iDoorwaySelectedDirection == 2)
                                {
                                    v2AddNewRoomSelection = new Vector2(xSelectedDoorway.byPosition, xActiveHouse.byHouseHeight);

                                }
                                else if (iDoorwaySelectedDirection == 1)
                                {
                                    v2AddNewRoomSelection = new Vector2(xActiveHouse.byHouseWidth, xSelectedDoorway.byPosition);
                                }
                                else if (iDoorwaySelectedDirection == 3)
                                {
                                    v2AddNewRoomSelection = new Vector2(-1, xSelectedDoorway.byPosition);
                                }
                                // CheckIfCan_RoomConnect_Connecting evaluates that spot before
                                // AttachDoorway places temporary doors in both rooms, whose
                                // references land in xFakeDoor and xConnectingHouse_FakeDoor.
                                CheckIfCan_RoomConnect_Connecting();

                                AttachDoorway(xConnectingHouse, v2AddNewRoomSelection, out xFakeDoor, out xConnectingHouse_FakeDoor);
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                            }
                            else
                            {
                                // A single-item stack is picked up together with everything
                                // GetConnectedItems links to it; the item's rotation is kept so
                                // cancel can turn it back.
                                if (lxStack.Count == 1)
                                {
                                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                                    xSelectedItem = lxStack[0];

                                    byOriginalRotationOfSelected = xSelectedItem.byRotation;
                                    List<HousingItem> lxConnectedItems = GetConnectedItems(new List<HousingItem>() { xSelectedItem });
                                    lxSelectedGroup = lxConnectedItems;
                                    // lxCurrentMovementStack is the same list object as
                                    // lxSelectedGroup here, not a copy, so clearing one also
                                    // clears the other.
                                    lxCurrentMovementStack = lxSelectedGroup;

                                    // Bounding rectangle of the group in cells: smallest owner X
                                    // and Y, largest X + width and Y + height. Example: items at
                                    // (2,3) sized 2×1 and (3,3) sized 1×2 give start (2,3), end
                                    // (4,5), rectangle (2,3,2,2). The 1000 and −1 seeds are
                                    // replaced by the first item.
                                    int iStartX = 1000, iStartY = 1000, iEndX = -1, iEndY = -1;
                                    for (int n = 0; n < lxConnectedItems.Count; ++n)
                                    {
                                        if (lxConnectedItems[n].pOwnerCell.X < iStartX)
                                        {
                                            iStartX = lxConnectedItems[n].pOwnerCell.X;
                                        }
                                        if (lxConnectedItems[n].pOwnerCell.X + lxConnectedItems[n].iItemWidth > iEndX)
                                        {
                                            iEndX = lxConnectedItems[n].pOwnerCell.X + lxConnectedItems[n].iItemWidth;
                                        }
                                        if (lxConnectedItems[n].pOwnerCell.Y < iStartY)
                                        {
                                            iStartY = lxConnectedItems[n].pOwnerCell.Y;
                                        }
                                        if (lxConnectedItems[n].pOwnerCell.Y + lxConnectedItems[n].iItemHeight > iEndY)
                                        {
                                            iEndY = lxConnectedItems[n].pOwnerCell.Y + lxConnectedItems[n].iItemHeight;
                                        }
                                    }
                                    recSelectionSize = new Rectangle(iStartX, iStartY, iEndX - iStartX, iEndY - iStartY);

                                    // Each item's cell and special attributes are saved so cancel
                                    // can put the group back exactly, including half-cell flags.
                                    foreach (var item in lxCurrentMovementStack)
                                    {
                                        dxv2LastSavedValidPosition[item] = Utility.PointToVector2(item.pOwnerCell);
                                        dxenLastSavedValidAttributes[item] = item.enSpecialAttributes;
                                    }
                                    // lxOriginalSelection is a copy, so it survives the group list
                                    // being cleared on drop or cancel.
                                    lxOriginalSelection = lxSelectedGroup.ToList();

                                    v2GridPosition = Utility.PointToVector2(xSelectedItem.pOwnerCell);
                                    enMenuLevel = MenuLevel.FurnitureMovement;

                                    // TurnIntoSelection receives the group and the focused item
                                    // after the cursor has moved to that item's cell;
                                    // UpdatePosition and CheckRotationForSelection then refresh
                                    // the view and whether rotation is allowed.
                                    xActiveHouse.TurnIntoSelection(lxSelectedGroup, xSelectedItem);

                                    xSelectorHand.xRenderComponent.fAlpha = 0;
                                    UpdatePosition();
                                    CheckRotationForSelection();
                                }
                                else if (lxStack.Count > 1)
                                {
                                    // A stack of more than one item first asks which layer to
                                    // take; the return skips the rest of this call.
                                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                                    enMenuLevel = MenuLevel.SelectStackPart;
                                    xSelectorHand.xRenderComponent.fAlpha = 0;
                                    iBaseStackVerticalPosition = 0;
                                    return;
                                }
                            }
                        }
                        else if (enSelectorMode == Category.Carpet)
                        {
                            // Carpet mode picks the first carpet id in the carpet grid cell,
                            // resets the saved-position map to just this carpet and enters
                            // CarpetMovement; an empty cell does nothing.
                            v2BaseSelectionPosition = v2GridPosition;
                            Point pTemp = Utility.Vector2ToPoint(v2GridPosition);
                            List<ushort> lusTemp = xActiveHouse.axCarpetGrid[pTemp.X, pTemp.Y].liFurniture;
                            if (lusTemp.Count > 0)
                            {
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                                ushort us = lusTemp[0];
                                xSelectedItem = xActiveHouse.dixLoadedHousingItems[us];
                                dxv2LastSavedValidPosition.Clear();
                                dxv2LastSavedValidPosition[xSelectedItem] = Utility.PointToVector2(xSelectedItem.pOwnerCell);
                                v2GridPosition = Utility.PointToVector2(xSelectedItem.pOwnerCell);
                                enMenuLevel = MenuLevel.CarpetMovement;

                                xActiveHouse.TurnIntoSelection(new List<HousingItem>() { xSelectedItem }, xSelectedItem);

                                xSelectorHand.xRenderComponent.fAlpha = 0;
                            }
                        }
                        else if (enSelectorMode == Category.WallDecoration)
                        {
                            // WallDecoration mode picks the first decoration in the wall cell;
                            // v2WallPosition is set to its owner cell, which the movement branch
                            // compares against.
                            List<ushort> lxTempList = xActiveHouse.axWallDecorations[(int)v2WallPosition.X, (int)v2WallPosition.Y].liFurniture;
                            if (lxTempList.Count > 0)
                            {
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                                ushort ui = lxTempList[0];
                                xSelectedItem = xActiveHouse.dixLoadedHousingItems[ui];
                                dxv2LastSavedValidPosition.Clear();
                                dxv2LastSavedValidPosition[xSelectedItem] = Utility.PointToVector2(xSelectedItem.pOwnerCell);
                                v2WallPosition = Utility.PointToVector2(xSelectedItem.pOwnerCell);
                                enMenuLevel = MenuLevel.WallDecorationMovement;

                                xActiveHouse.TurnIntoSelection(new List<HousingItem>() { xSelectedItem }, xSelectedItem);

                                xSelectorHand.xRenderComponent.fAlpha = 0;

                                UpdatePosition();
                            }
                            else if (xSelectedDoorway != null)
                            {
                                // With no decoration there but a doorway selected, the wall cursor
                                // starts moving a top doorway: direction 0, placed outside the top
                                // edge at (position, −1), with the same snapshot and removal steps
                                // as the floor case.
                                iDoorwaySelectedDirection = 0;
                                enMenuCategory = MenuCategory.Settings;
                                enMenuLevel = MenuLevel.DoorwayMovement;
                                xSelectorHand.xRenderComponent.fAlpha = 0;
                                ClearHandIndicator();
                                lbyOriginalWallPushDown = xActiveHouse.lbyWallPushDown.ToArray().ToList();
                                lbyOriginalWallPushUp = xActiveHouse.lbyWallPushUp.ToArray().ToList();
                                xActiveHouse.RemoveDoorway(xSelectedDoorway);
                                xSelectedDoorway.xConnectedDoorway.xOwnerHouse.RemoveDoorway(xSelectedDoorway.xConnectedDoorway);

                                v2AddNewRoomSelection = new Vector2(xSelectedDoorway.byPosition, -1f);

                                CheckIfCan_RoomConnect_Connecting();

                                AttachDoorway(xConnectingHouse, v2AddNewRoomSelection, out xFakeDoor, out xConnectingHouse_FakeDoor);
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                            }
                        }
                    }
                    #endregion
                    // Grab in the selector deletes. A doorway is deleted only when it has a
                    // partner and both rooms stay reachable from the entrance; otherwise the
                    // removed pair is added back to their side lists.
                    if (grabbyInput.bPressed)
                    {
                        if (xSelectedDoorway != null)
                        {
                            if (xSelectedDoorway.xConnectedDoorway == null)
                            {
                                Program.game.xSoundSystem.PlayInterfaceCue("NoMana");
                            }
                            else
                            {
                                xActiveHouse.RemoveDoorway(xSelectedDoorway);
                                xSelectedDoorway.xConnectedDoorway.xOwnerHouse.RemoveDoorway(xSelectedDoorway.xConnectedDoorway);
                                if (!(xActiveHouse.CanBeReachedFromEntrance() && xSelectedDoorway.xConnectedDoorway.xOwnerHouse.CanBeReachedFromEntrance()))
                                {
                                    Program.game.xSoundSystem.PlayInterfaceCue("NoMana");
                                    // The partner goes back into the opposite list of its own
                                    // room: an up doorway pairs with a down one, right with left.
                                    if (iDoorwaySelectedDirection == 0)
                                    {
                                        xActiveHouse.lxDoorPlacementsUp.Add(xSelectedDoorway);
                                        xSelectedDoorway.xConnectedDoorway.xOwnerHouse.lxDoorPlacementsDown.Add(xSelectedDoorway.xConnectedDoorway);
                                    }
                                    else if (iDoorwaySelectedDirection == 1)
                                    {
                                        xActiveHouse.lxDoorPlacementsRight.Add(xSelectedDoorway);
                                        xSelectedDoorway.xConnectedDoorway.xOwnerHouse.lxDoorPlacementsLeft.Add(xSelectedDoorway.xConnectedDoorway);
                                    }
                                    else if (iDoorwaySelectedDirection == 2)
                                    {
                                        xActiveHouse.lxDoorPlacementsDown.Add(xSelectedDoorway);
                                        xSelectedDoorway.xConnectedDoorway.xOwnerHouse.lxDoorPlacementsUp.Add(xSelectedDoorway.xConnectedDoorway);
                                    }

                                    else if (iDoorwaySelectedDirection == 3)
                                    {
                                        xActiveHouse.lxDoorPlacementsLeft.Add(xSelectedDoorway);
                                        xSelectedDoorway.xConnectedDoorway.xOwnerHouse.lxDoorPlacementsRight.Add(xSelectedDoorway.xConnectedDoorway);
                                    }
                                }
                                else
                                {
                                    // A successful doorway removal plays its cue at the camera
                                    // viewport, deselects and recomputes doorways for the whole
                                    // parent house.
                                    Program.game.xSoundSystem.PlayCue("Plate_StepOff", CAS.Camera.v2ViewPort);
                                    xSelectedDoorway = null;
                                    xParentHouse.RecalculateDoorways();
                                }
                            }
                        }
                        else if (enSelectorMode == Category.Furniture)
                        {
                            // Furniture and carpet deletion act at the floor cursor; a cell
                            // CanRemove refuses plays NoMana.
                            Point v2NewPosition = new Point((int)v2GridPosition.X, (int)v2GridPosition.Y);
                            if (xActiveHouse.CanRemove(v2NewPosition))
                            {
                                HousingItem hiTemp = xActiveHouse.RemoveItem(v2NewPosition, true);
                                Program.game.xSoundSystem.PlayCue("Plate_StepOff", hiTemp.xRenderComponent.xTransform.v2Pos);
                                CreateRemovalEffect(hiTemp);
                                UpdatePosition();
                            }
                            else
                            {
                                Program.game.xSoundSystem.PlayInterfaceCue("NoMana");
                            }
                        }
                        else if (enSelectorMode == Category.Carpet)
                        {
                            Point v2NewPosition = new Point((int)v2GridPosition.X, (int)v2GridPosition.Y);
                            xActiveHouse.RemoveCarpet(v2NewPosition);
                            UpdatePosition();
                        }
                        else if (enSelectorMode == Category.WallDecoration)
                        {
                            List<ushort> lxTempList = xActiveHouse.axWallDecorations[(int)v2WallPosition.X, (int)v2WallPosition.Y].liFurniture;
                            if (lxTempList.Count > 0)
                            {
                                ushort ui = lxTempList[0];
                                HousingItem hiTemp = xActiveHouse.dixLoadedHousingItems[ui];
                                CreateRemovalEffect(hiTemp);
                                Program.game.xSoundSystem.PlayCue("Plate_StepOff", hiTemp.xRenderComponent.xTransform.v2Pos);
                                xActiveHouse.RemoveWallDecoration(Utility.Vector2ToPoint(v2WallPosition));
                                UpdatePosition();
                            }
                        }
                    }
                    // R1 toggles Furniture and Carpet modes; switching to Carpet is refused while
                    // a doorway is selected, and WallDecoration mode ignores R1.
                    if (xMenuInput.R1.bPressed)
                    {
                        if (enSelectorMode == Category.Furniture && xSelectedDoorway == null)
                        {
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                            enSelectorMode = Category.Carpet;
                        }
                        else if (enSelectorMode == Category.Carpet)
                        {
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                            enSelectorMode = Category.Furniture;
                        }
                    }

                    // Leaving the hand tool resets the doorway and item selection, hides the hand
                    // and restores full opacity on every item of the active house.
                    if (xMenuInput.MenuBack.bPressed || xMenuInput.MenuButton.bPressed)
                    {
                        enMenuLevel = MenuLevel.TopMenu;
                        xSelectorHand.xRenderComponent.fAlpha = 0;
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                        iDoorwaySelectedDirection = -1;
                        xSelectedDoorway = null;

                        xSelectedItem = null;
                        ClearHandIndicator();
                        foreach (var item in xActiveHouse.dixLoadedHousingItems.Values)
                        {
                            item.xRenderComponent.fAlpha = 1f;
                        }
                    }
                }
                else if (enMenuLevel == MenuLevel.SelectStackPart)
                {
                    // SelectStackPart: the index counts layers from the end of
                    // lxBaseSelectionStack and is kept between 0 and Count − 1.
                    if (xMenuInput.Down.bPressed)
                    {
                        if (iBaseStackVerticalPosition < lxBaseSelectionStack.Count - 1)
                        {
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                            ++iBaseStackVerticalPosition;
                        }
                    }
                    else if (xMenuInput.Up.bPressed)
                    {
                        if (iBaseStackVerticalPosition > 0)
                        {
                            --iBaseStackVerticalPosition;
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                        }
                    }
                    if (xMenuInput.Action.bPressed)
                    {
                        List<HousingItem> lxTempList = new List<HousingItem>();
                        // The pick takes the last 1 + index entries of the stack list: with 3
                        // entries and index 1, entries 1 and 2.
                        for (int n = lxBaseSelectionStack.Count - 1 - iBaseStackVerticalPosition; n < lxBaseSelectionStack.Count; ++n)
                        {
                            lxTempList.Add(lxBaseSelectionStack[n]);
                        }
                        // Connected items are added and the bounding rectangle is computed as in
                        // the single-item pickup; here rcSelection is also sized in pixels from
                        // it.
                        List<HousingItem> lxConnectedItems = GetConnectedItems(lxTempList);
                        int iStartX = 1000, iStartY = 1000, iEndX = -1, iEndY = -1;
                        for (int n = 0; n < lxConnectedItems.Count; ++n)
                        {
                            if (lxConnectedItems[n].pOwnerCell.X < iStartX)
                            {
                                iStartX = lxConnectedItems[n].pOwnerCell.X;
                            }
                            if (lxConnectedItems[n].pOwnerCell.X + lxConnectedItems[n].iItemWidth > iEndX)
                            {
                                iEndX = lxConnectedItems[n].pOwnerCell.X + lxConnectedItems[n].iItemWidth;
                            }
                            if (lxConnectedItems[n].pOwnerCell.Y < iStartY)
                            {
                                iStartY = lxConnectedItems[n].pOwnerCell.Y;
                            }
                            if (lxConnectedItems[n].pOwnerCell.Y + lxConnectedItems[n].iItemHeight > iEndY)
                            {
                                iEndY = lxConnectedItems[n].pOwnerCell.Y + lxConnectedItems[n].iItemHeight;
                            }
                        }
                        recSelectionSize = new Rectangle(iStartX, iStartY, iEndX - iStartX, iEndY - iStartY);
                        rcSelection.v2Size = new Vector2(recSelectionSize.Width, recSelectionSize.Height) * v2CellSize;
                        xSelectedItem = lxConnectedItems[0];

                        lxSelectedGroup = lxConnectedItems;
                        // Unlike the single-item path, the movement stack is a separate copy of
                        // the group list.
                        lxCurrentMovementStack = lxSelectedGroup.ToList();
                        foreach (var item in lxCurrentMovementStack)
                        {
                            dxv2LastSavedValidPosition[item] = Utility.PointToVector2(item.pOwnerCell);
                            dxenLastSavedValidAttributes[item] = item.enSpecialAttributes;
                        }
                        lxOriginalSelection = lxSelectedGroup.ToList();
                        // The original rotation is recorded only for a one-item pick, matching
                        // cancel, which only turns back one-item stacks.
                        if (lxOriginalSelection.Count == 1)
                        {
                            byOriginalRotationOfSelected = lxOriginalSelection[0].byRotation;
                        }
                        v2GridPosition = Utility.PointToVector2(xSelectedItem.pOwnerCell);
                        enMenuLevel = MenuLevel.FurnitureMovement;

                        xActiveHouse.TurnIntoSelection(lxSelectedGroup, xSelectedItem);




                        xSelectorHand.xRenderComponent.fAlpha = 0;
                        UpdatePosition();
                        CheckRotationForSelection();
                        SetHandIndicator_SingleItem(xSelectedItem);
                        // The selection rectangle starts at the item's render position, lifted by
                        // its vertical render offset so it follows stacked height.
                        rcSelection.v2TopLeftPosition = xSelectedItem.xRenderComponent.xTransform.v2Pos;
                        rcSelection.v2TopLeftPosition.Y += xSelectedItem.xRenderComponent.v2OffsetRenderPos.Y;

                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                    }
                    if (xMenuInput.MenuBack.bPressed || xMenuInput.MenuButton.bPressed)
                    {
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                        enMenuLevel = MenuLevel.HandToolSelector;
                        xSelectorHand.xRenderComponent.fAlpha = 1.0f;
                    }
                }
                else if (enMenuLevel == MenuLevel.FurnitureMovement)
                {
                    // FurnitureMovement after a skinned item was confirmed: skin browsing on the
                    // selected item, then confirm re-adds every moved item at its current cell and
                    // clears all selection state.
                    if (bInAddonSelect)
                    {
                        AddonSelectInput(xMenuInput, xSelectedItem);
                        if (xMenuInput.Action.bPressed)
                        {
                            for (int n = 0; n < lxCurrentMovementStack.Count; ++n)
                                xActiveHouse.AddItem(lxCurrentMovementStack[n].pOwnerCell, lxCurrentMovementStack[n]);
                            lxCurrentMovementStack.Clear();
                            dxv2LastSavedValidPosition.Clear();
                            dxenLastSavedValidAttributes.Clear();
                            lxSelectedGroup.Clear();
                            xSelectedItem = null;
                            Program.game.xSoundSystem.PlayInterfaceCue("EquipGear");
                            enMenuLevel = MenuLevel.HandToolSelector;
                            xSelectorHand.xRenderComponent.fAlpha = 1f;
                            SetHandIndicator_Floor();
                            bInAddonSelect = false;
                        }

                    }
                    else
                    {
                        #region 50 line long sub pixel movement—ish input stuff
                        // Group movement uses the same half-cell scheme as placement, but bounds
                        // come from recSelectionSize, the group's rectangle, and the SubPosition
                        // flags change only on xSelectedItem. The cursor change against
                        // v2LastFrame is applied to the whole group afterwards.
                        Vector2 v2LastFrame = v2GridPosition;
                        Vector2 v2Diff = new Vector2(xSelectedItem.iItemWidth, xSelectedItem.iItemHeight);
                        if (xMenuInput.Left.bPressed)
                        {
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                            if (!abSubPixelMovePossible[3])
                            {
                                if (recSelectionSize.Left > 0)
                                    v2GridPosition.X--;
                            }
                            else if (xSelectedItem.enSpecialAttributes.HasFlag(SpecialAttributes.SubPositionX))
                            {
                                xSelectedItem.enSpecialAttributes--;
                                xSelectedItem.iItemWidth -= 1;
                                // A flag change without a cell move still changes how the stack
                                // draws, so bUpdateStackSorting is raised.
                                bUpdateStackSorting = true;
                            }
                            else if (recSelectionSize.Left > 0)
                            {
                                v2GridPosition.X--;
                                xSelectedItem.enSpecialAttributes |= SpecialAttributes.SubPositionX;
                                xSelectedItem.iItemWidth += 1;
                            }
                            UpdatePosition();
                        }
                        else if (xMenuInput.Right.bPressed)
                        {
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                            if (!abSubPixelMovePossible[1])
                            {
                                if (recSelectionSize.Right < xActiveHouse.byHouseWidth) v2GridPosition.X++;
                            }
                            else if (!xSelectedItem.enSpecialAttributes.HasFlag(SpecialAttributes.SubPositionX))
                            {
                                xSelectedItem.enSpecialAttributes |= SpecialAttributes.SubPositionX;
                                xSelectedItem.iItemWidth += 1;
                                bUpdateStackSorting = true;
                            }
                            else if (recSelectionSize.Right < xActiveHouse.byHouseWidth)
                            {
                                v2GridPosition.X++;
                                xSelectedItem.iItemWidth -= 1;
                                xSelectedItem.enSpecialAttributes -= SpecialAttributes.SubPositionX;
                            }
                            UpdatePosition();
                        }
                        if (xMenuInput.Up.bPressed)
                        {
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                            if (!abSubPixelMovePossible[0])
                            {
                                if (recSelectionSize.Top > 0) v2GridPosition.Y--;
                            }
                            else if (xSelectedItem.enSpecialAttributes.HasFlag(SpecialAttributes.SubPositionY))
                            {
                                xSelectedItem.enSpecialAttributes -= 2;
                                xSelectedItem.iItemHeight -= 1;
                                bUpdateStackSorting = true;
                            }
                            else if (recSelectionSize.Top > 0)
                            {
                                v2GridPosition.Y--;
                                xSelectedItem.enSpecialAttributes |= SpecialAttributes.SubPositionY;
                                xSelectedItem.iItemHeight += 1;
                            }
                            UpdatePosition();
                        }
                        else if (xMenuInput.Down.bPressed)
                        {
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                            if (!abSubPixelMovePossible[2])
                            {
                                if (recSelectionSize.Bottom < xActiveHouse.byHouseHeight) v2GridPosition.Y++;
                            }
                            else if (!xSelectedItem.enSpecialAttributes.HasFlag(SpecialAttributes.SubPositionY))
                            {
                                xSelectedItem.enSpecialAttributes |= SpecialAttributes.SubPositionY;
                                xSelectedItem.iItemHeight += 1;
                                bUpdateStackSorting = true;
                            }
                            else if (recSelectionSize.Bottom < xActiveHouse.byHouseHeight)
                            {
                                v2GridPosition.Y++;
                                xSelectedItem.iItemHeight -= 1;
                                xSelectedItem.enSpecialAttributes -= 2;
                            }
                            UpdatePosition();
                        }
                        // Applies the cursor delta to every item in the movement stack and to the
                        // rectangle. Example: rectangle (2,3,2,2) and a whole-cell Left give delta
                        // −1, each owner cell moves one left and the rectangle X becomes 1.
                        Vector2 v2Delta = v2GridPosition - v2LastFrame;
                        if (v2Delta != Vector2.Zero)
                        {
                            bUpdateStackSorting = true;
                            foreach (var item in lxCurrentMovementStack)
                            {
                                item.pOwnerCell = new Point(item.pOwnerCell.X + (int)(v2Delta.X), item.pOwnerCell.Y + (int)(v2Delta.Y));
                            }
                            recSelectionSize.X += (int)v2Delta.X;
                            recSelectionSize.Y += (int)v2Delta.Y;
                        }
                        #endregion
                        #region (un)hoard
                        // Dropping the group: the items closest to the floor are those with the
                        // largest v2OffsetRenderPos.Y, since the cancel path sets that offset to
                        // minus the stack height. Only those bottom items are checked for
                        // obstruction, and surface placement is allowed only if all of them allow
                        // it.
                        if (xMenuInput.Action.bPressed)
                        {
                            HashSet<Point> dxTempDict = new HashSet<Microsoft.Xna.Framework.Point>();
                            foreach (var item in lxSelectedGroup)
                            {
                                dxTempDict.Add(item.pOwnerCell);
                            }
                            float fHG = -1000f;
                            foreach (var item in lxSelectedGroup)
                            {
                                if (item.xRenderComponent.v2OffsetRenderPos.Y > fHG)
                                {
                                    fHG = item.xRenderComponent.v2OffsetRenderPos.Y;
                                }
                            }
                            List<HousingItem> lxTempList = new List<HousingItem>();
                            bool bCanPlaceOnSurface = true;
                            foreach (var item in lxSelectedGroup)
                            {
                                if (item.xRenderComponent.v2OffsetRenderPos.Y == fHG)
                                {
                                    lxTempList.Add(item);
                                    bCanPlaceOnSurface &= item.bCanBePlacedOnOtherSurface;
                                }
                            }

                            List<HousingItem> lxConflicts = GetObstructingItems(lxTempList, bCanPlaceOnSurface);
                            foreach (var item in lxTempList)
                            {
                                // Bottom items that would stand on a wall count as conflicts too;
                                // any conflict refuses the drop with NoMana.
                                if (xActiveHouse.IsOnWall(item.pOwnerCell, item))
                                {
                                    lxConflicts.Add(item);
                                }
                            }

                            if (lxConflicts.Count == 0)
                            {
                                SortStackByHeight(lxSelectedGroup);
                                // A single skinned item switches to skin selection before being
                                // added: every skin's render offset is set to the current one's,
                                // or the item's own when sCurrentSkin is empty, so browsing keeps
                                // the item at the same height.
                                if (xSelectedItem.dsxFurnitureSkins.Count > 0 && lxCurrentMovementStack.Count == 1)
                                {
                                    bInAddonSelect = true;
                                    densRecentAddons[xSelectedItem.enType] = xSelectedItem.sCurrentSkin;
                                    Vector2 v2HighesSkinOffset = xSelectedItem.xRenderComponent.v2OffsetRenderPos;
                                    if (xSelectedItem.sCurrentSkin != "")
                                        v2HighesSkinOffset = xSelectedItem.dsxFurnitureSkins[xSelectedItem.sCurrentSkin].v2OffsetRenderPos;
                                    foreach (RenderComponent rc in xSelectedItem.dsxFurnitureSkins.Values)
                                    {
                                        rc.v2OffsetRenderPos = v2HighesSkinOffset;
                                    }
                                    iAddonSelection = xSelectedItem.lsSkinListOrder.IndexOf(xSelectedItem.sCurrentSkin);
                                    iAddonAppearCounter = 0;
                                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                                }
                                else
                                {
                                    // Otherwise every group item is re-added at its cell,
                                    // selection state is cleared and the selector resumes at the
                                    // drop position; the return ends the call.
                                    for (int n = 0; n < lxSelectedGroup.Count; ++n)
                                        xActiveHouse.AddItem(lxSelectedGroup[n].pOwnerCell, lxSelectedGroup[n]);
                                    lxCurrentMovementStack.Clear();
                                    dxv2LastSavedValidPosition.Clear();
                                    dxenLastSavedValidAttributes.Clear();
                                    lxSelectedGroup.Clear();
                                    xSelectedItem = null;
                                    Program.game.xSoundSystem.PlayInterfaceCue("EquipGear");
                                    enMenuLevel = MenuLevel.HandToolSelector;
                                    xSelectorHand.xRenderComponent.fAlpha = 1f;
                                    SetHandIndicator_Floor();
                                    return;
                                }
                            }
                            else
                            {
                                Program.game.xSoundSystem.PlayInterfaceCue("NoMana");
                            }
                        }
                        // Cancel restores the original selection: the group, also used as the
                        // movement stack, becomes lxOriginalSelection, each item's cell and
                        // attributes come back from the saved maps, and width or height changes by
                        // one where a SubPosition flag differs, since a flagged footprint has one
                        // extra cell.
                        if (xMenuInput.MenuBack.bPressed || xMenuInput.MenuButton.bPressed)
                        {
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                            xActiveHouse.TurnIntoSelection(lxOriginalSelection, lxOriginalSelection[0]);
                            lxSelectedGroup = lxOriginalSelection;
                            lxCurrentMovementStack = lxSelectedGroup;
                            SortStackByHeight(lxSelectedGroup);

                            for (int x = 0; x < lxSelectedGroup.Count; x++)
                            {
                                lxSelectedGroup[x].pOwnerCell = Utility.Vector2ToPoint(dxv2LastSavedValidPosition[lxSelectedGroup[x]]);

                                var enOriginal = lxSelectedGroup[x].enSpecialAttributes;
                                lxSelectedGroup[x].enSpecialAttributes = dxenLastSavedValidAttributes[lxSelectedGroup[x]];

                                // Example: saved without SubPositionX and currently flagged with
                                // width 3: after the attributes are restored the flag is gone, so
                                // width goes back to 2.
                                if (!enOriginal.HasFlag(SpecialAttributes.SubPositionX))
                                {
                                    if (lxSelectedGroup[x].enSpecialAttributes.HasFlag(SpecialAttributes.SubPositionX))
                                        lxSelectedGroup[x].iItemWidth += 1;
                                }
                                else
                                {
                                    if (!lxSelectedGroup[x].enSpecialAttributes.HasFlag(SpecialAttributes.SubPositionX))
                                        lxSelectedGroup[x].iItemWidth -= 1;
                                }
                                if (!enOriginal.HasFlag(SpecialAttributes.SubPositionY))
                                {
                                    if (lxSelectedGroup[x].enSpecialAttributes.HasFlag(SpecialAttributes.SubPositionY))
                                        lxSelectedGroup[x].iItemHeight += 1;
                                }
                                else
                                {
                                    if (!lxSelectedGroup[x].enSpecialAttributes.HasFlag(SpecialAttributes.SubPositionY))
                                        lxSelectedGroup[x].iItemHeight -= 1;
                                }
                            }

                            for (int x = 0; x < lxCurrentMovementStack.Count; x++)
                            {
                                HousingItem xTemp = lxCurrentMovementStack[x];

                                Vector2 v2LastFrameOfMovement = Utility.PointToVector2(lxCurrentMovementStack[x].pOwnerCell);
                                // For a one-item stack whose rotation changed, a chat message
                                // shows the rotation and the item is turned until it matches; the
                                // loop breaks once more than 10 turns were tried and
                                // CAS.DebugAssert(true) returns true.
                                if (lxCurrentMovementStack.Count == 1 && byOriginalRotationOfSelected != lxCurrentMovementStack[x].byRotation)
                                {
                                    CAS.AddChatMessage("Item rotation: " + lxCurrentMovementStack[x].byRotation);
                                    int iCount = 0;
                                    while (byOriginalRotationOfSelected != lxCurrentMovementStack[x].byRotation)
                                    {
                                        lxCurrentMovementStack[x].Rotate();

                                        ++iCount;
                                        if (CAS.DebugAssert(true) && iCount > 10)
                                        {
                                            CAS.AddChatMessage("Housing Item stuck rotating");
                                            break;
                                        }
                                    }
                                }
                                // Entity position from the saved cell: grid offset, plus half a
                                // cell when bPlacementOffset is set, plus cell × cell size;
                                // flagged axes add another half cell to the render transform.
                                xTemp.xEntity.xTransform.v2Pos = v2GridOffset + (xTemp.bPlacementOffset ? v2CellSize / 2 : Vector2.Zero) + v2LastFrameOfMovement * v2CellSize;
                                if (xTemp.enSpecialAttributes.HasFlag(SpecialAttributes.SubPositionX))
                                    xTemp.xRenderComponent.xTransform.v2Pos.X += v2CellSize.X / 2;
                                if (xTemp.enSpecialAttributes.HasFlag(SpecialAttributes.SubPositionY))
                                    xTemp.xRenderComponent.xTransform.v2Pos.Y += v2CellSize.Y / 2;

                                // Height and draw order from the floor under the item: for each
                                // covered cell GetHeight gives the stack height; the tallest sets
                                // fHighestStack and a virtual Z of that cell's furniture count +
                                // 1, raised to the item below's virtual height + 1 when larger.
                                // Example: 2 items in the cell, the top at virtual height 5.3: Z =
                                // 3, and 5.3 > 4 gives 6.
                                float fHighestStack = 0;
                                int iNewVirtualZ = 0;
                                for (int m = 0; m < xTemp.iItemWidth; m++)
                                {
                                    for (int n = 0; n < xTemp.iItemHeight; n++)
                                    {
                                        float itemHeight = xActiveHouse.GetHeight(Utility.Vector2ToPoint(v2LastFrameOfMovement + new Vector2(m, n)));
                                        if (itemHeight > fHighestStack)
                                        {
                                            int iHogger = xActiveHouse.axHousingGrid[(int)v2LastFrameOfMovement.X + m, (int)v2LastFrameOfMovement.Y + n].liFurniture.Count;
                                            fHighestStack = itemHeight;
                                            iNewVirtualZ = iHogger + 1;
                                            if (iHogger > 0)
                                            {
                                                ushort usItemUnder = xActiveHouse.axHousingGrid[(int)v2LastFrameOfMovement.X + m, (int)v2LastFrameOfMovement.Y + n].liFurniture[iHogger - 1];
                                                // An id in the cell that is not loaded is reported
                                                // in chat, removed from the cell, and the method
                                                // returns at once.
                                                if (!xActiveHouse.dixLoadedHousingItems.ContainsKey(usItemUnder))
                                                {
                                                    CAS.AddChatMessage("Selection error!");
                                                    xActiveHouse.axHousingGrid[(int)v2LastFrameOfMovement.X + m, (int)v2LastFrameOfMovement.Y + n].liFurniture.RemoveAt(iHogger - 1);
                                                    return;
                                                }
                                                float fitemUnderHeight = xActiveHouse.dixLoadedHousingItems[usItemUnder].xRenderComponent.fVirtualHeight;
                                                if (fitemUnderHeight > iNewVirtualZ + 1)
                                                {
                                                    iNewVirtualZ = (int)fitemUnderHeight + 1;
                                                }
                                            }
                                        }
                                    }
                                }
                                // The render offset lifts the item by the stack height; items
                                // standing on the floor add their own fOffsetVirtualHeight.
                                xTemp.xRenderComponent.v2OffsetRenderPos.Y = -fHighestStack;
                                xTemp.xRenderComponent.fVirtualHeight = iNewVirtualZ;
                                if (fHighestStack == 0)
                                {
                                    xTemp.xRenderComponent.fVirtualHeight += xTemp.fOffsetVirtualHeight;
                                }
                                xActiveHouse.AddItem(lxCurrentMovementStack[x].pOwnerCell, lxCurrentMovementStack[x]);
                            }
                            // After the items are back, the cursor returns to where the pickup
                            // started, selection state is cleared and the house is re-sorted.
                            v2GridPosition = v2BaseSelectionPosition;
                            lxCurrentMovementStack.Clear();
                            dxv2LastSavedValidPosition.Clear();
                            dxenLastSavedValidAttributes.Clear();
                            lxSelectedGroup.Clear();
                            xSelectedItem = null;
                            enMenuLevel = MenuLevel.HandToolSelector;
                            xSelectorHand.xRenderComponent.fAlpha = 1f;
                            SetHandIndicator_Floor();
                            ReSortEverything(xActiveHouse);
                        }
                        else if (rotateyInput.bPressed && bCanRotateSelection)
                        {
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                            HousingItem xTemp = lxSelectedGroup[0];

                            if (v2GridPosition.X + xTemp.iItemHeight >= xActiveHouse.byHouseWidth)
                            {
                                v2GridPosition.X = xActiveHouse.byHouseWidth - xTemp.iItemHeight;
                            }
                            if (v2GridPosition.Y + xTemp.iItemWidth >= xActiveHouse.byHouseHeight)
                            {
                                v2GridPosition.Y = xActiveHouse.byHouseHeight - xTemp.iItemWidth;
                            }
                            xTemp.Rotate();
                            xTemp.pOwnerCell = new Point((int)(v2GridPosition.X), (int)(v2GridPosition.Y));
                            recSelectionSize.X = (int)v2GridPosition.X;
                            recSelectionSize.Y = (int)v2GridPosition.Y;
                            recSelectionSize.Width = xTemp.iItemWidth;
                            recSelectionSize.Height = xTemp.iItemHeight;
                            rcSelection.v2TopLeftPosition = v2GridOffset + (v2GridPosition) * xActiveHouse.v2CellSize;
                            rcSelection.v2Size = new Vector2(xTemp.iItemWidth, xTemp.iItemHeight) * xActiveHouse.v2CellSize;
                            rcSelection.v2TopLeftPosition.Y += xTemp.xRenderComponent.v2OffsetRenderPos.Y;
                            UpdatePosition();
                            ReSortEverything(xActiveHouse);
                        }
                        // Grab during movement returns every moved item to inventory, one each,
                        // removing them through OnSuccessfulRemove(false); the sound plays at the
                        // first item, and the selection lists are set to null rather than cleared.
                        if (grabbyInput.bPressed)
                        {
                            Program.game.xSoundSystem.PlayCue("Plate_StepOff", lxCurrentMovementStack[0].xRenderComponent.xTransform.v2Pos);
                            for (int n = 0; n < lxCurrentMovementStack.Count; ++n)
                            {
                                lxCurrentMovementStack[n].OnSuccessfulRemove(false);
                                CAS.LocalPlayer.xInventory.AddItem(lxCurrentMovementStack[n].enType, 1);
                                CreateRemovalEffect(lxCurrentMovementStack[n]);
                            }
                            dxenLastSavedValidAttributes.Clear();
                            dxv2LastSavedValidPosition.Clear();
                            xSelectedItem = null;
                            lxSelectedGroup = null;
                            lxCurrentMovementStack = null;
                            enMenuLevel = MenuLevel.HandToolSelector;
                            xSelectorHand.xRenderComponent.fAlpha = 1.0f;
                            ReSortEverything();

                        }
                        #endregion
                    }
                }
                else if (enMenuLevel == MenuLevel.WallDecorationMovement)
                {
                    // Wall decoration move after a skinned confirm: confirm adds it only if the
                    // spot still fits; either way skin selection ends.
                    if (bInAddonSelect)
                    {
                        AddonSelectInput(xMenuInput, xSelectedItem);
                        if (xMenuInput.Action.bPressed)
                        {
                            if (xActiveHouse.CanAddWallDecoration(Utility.Vector2ToPoint(v2WallPosition), xSelectedItem.iItemWidth, xSelectedItem.iItemHeight))
                            {
                                xActiveHouse.AddWallDecoration(Utility.Vector2ToPoint(v2WallPosition), xSelectedItem);
                                enMenuLevel = MenuLevel.HandToolSelector;
                                xSelectorHand.xRenderComponent.fAlpha = 1.0f;
                                dxv2LastSavedValidPosition.Clear();
                                Program.game.xSoundSystem.PlayInterfaceCue("EquipGear");
                                xSelectedItem = null;
                            }
                            bInAddonSelect = false;
                        }
                    }
                    else
                    {
                        // Wall movement uses the same skip rule as placement; v2Difference holds
                        // the item size used for the bounds.
                        Vector2 v2LastFrame = v2WallPosition;
                        Vector2 v2Difference = new Vector2(xSelectedItem.iItemWidth, xSelectedItem.iItemHeight);
                        if (xMenuInput.Left.bPressed)
                        {
                            if (v2WallPosition.X > 0)
                            {
                                float fNewX = v2WallPosition.X;
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                                --v2WallPosition.X;
                                while (IsWallitemOnSkarv((int)v2WallPosition.X, xSelectedItem.iItemWidth) && v2WallPosition.X > 0)
                                {
                                    --v2WallPosition.X;
                                }
                                if (IsWallitemOnSkarv((int)v2WallPosition.X, xSelectedItem.iItemWidth))
                                {
                                    v2WallPosition.X = fNewX;
                                }
                            }
                        }
                        else if (xMenuInput.Right.bPressed)
                        {
                            if (v2WallPosition.X + v2Difference.X< xActiveHouse.byHouseWallWidth)
                            {
                                float fNewX = v2WallPosition.X;
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                                ++v2WallPosition.X;
                                while (IsWallitemOnSkarv((int)v2WallPosition.X, xSelectedItem.iItemWidth) && v2WallPosition.X + (xSelectedItem.iItemWidth - 1) < xActiveHouse.byHouseWallWidth - 1)
                                {
                                    ++v2WallPosition.X;
                                }
                                if (IsWallitemOnSkarv((int)v2WallPosition.X, xSelectedItem.iItemWidth))
                                {
                                    v2WallPosition.X = fNewX;
                                }
                            }
                        }

                        if (xMenuInput.Up.bPressed)
                        {
                            if (v2WallPosition.Y > 0)
                            {
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                                --v2WallPosition.Y;
                            }
                        }
                        else if (xMenuInput.Down.bPressed)
                        {
                            if (v2WallPosition.Y + v2Difference.Y < xActiveHouse.byHouseWallHeight)
                            {
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                                ++v2WallPosition.Y;
                            }
                        }
                        // pOwnerCell follows the wall cursor by the same delta. Pickup set the
                        // cursor to the owner cell, so comparing with v2LastFrame detects a real
                        // move, after which position and depth are recomputed with the placement
                        // formula.
                        Vector2 v2difference = v2WallPosition - v2LastFrame;
                        xSelectedItem.pOwnerCell = new Point((int)(xSelectedItem.pOwnerCell.X + v2difference.X), (int)(xSelectedItem.pOwnerCell.Y + v2difference.Y));
                        if (Utility.PointToVector2(xSelectedItem.pOwnerCell) != v2LastFrame)
                        {
                            UpdatePosition();
                            xSelectedItem.xRenderComponent.fVirtualHeight = xSelectedItem.fOffsetVirtualHeight;
                            xSelectedItem.xRenderComponent.fVirtualHeight += (xActiveHouse.byHouseWallHeight - xSelectedItem.pOwnerCell.Y) * (xActiveHouse.v2WallCellSize.Y + 0.1f) + 6f;

                        }
                        // Confirm checks the fit at the cursor; skinned items go to skin
                        // selection, others are added, the selector resumes and the call returns.
                        if (xMenuInput.Action.bPressed)
                        {

                            if (xActiveHouse.CanAddWallDecoration(Utility.Vector2ToPoint(v2WallPosition), xSelectedItem.iItemWidth, xSelectedItem.iItemHeight))
                            {
                                if (xSelectedItem.dsxFurnitureSkins.Count > 0)
                                {
                                    bInAddonSelect = true;
                                    densRecentAddons[xSelectedItem.enType] = xSelectedItem.sCurrentSkin;
                                    iAddonSelection = xSelectedItem.lsSkinListOrder.IndexOf(densRecentAddons[xSelectedItem.enType]);
                                    iAddonAppearCounter = 0;
                                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                                }
                                else
                                {
                                    xActiveHouse.AddWallDecoration(Utility.Vector2ToPoint(v2WallPosition), xSelectedItem);
                                    enMenuLevel = MenuLevel.HandToolSelector;
                                    xSelectorHand.xRenderComponent.fAlpha = 1.0f;
                                    dxv2LastSavedValidPosition.Clear();
                                    Program.game.xSoundSystem.PlayInterfaceCue("EquipGear");
                                    xSelectedItem = null;
                                    return;
                                }
                            }
                        }
                        // Cancel moves the decoration back to its saved cell, re-adds it and sets
                        // its transform directly: wall start + cell × wall cell size, lowered by
                        // its column's top wall push in floor cells, then recomputes its depth.
                        if (xMenuInput.MenuBack.bPressed || xMenuInput.MenuButton.bPressed)
                        {
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                            v2WallPosition = dxv2LastSavedValidPosition[xSelectedItem];
                            xSelectedItem.pOwnerCell = Utility.Vector2ToPoint(v2WallPosition);
                            xActiveHouse.AddWallDecoration(xSelectedItem.pOwnerCell, xSelectedItem);
                            xSelectedItem.xEntity.xTransform.v2Pos = xActiveHouse.v2WallStart + (v2WallPosition) * v2WallCellSize
                                + new Vector2(0, xActiveHouse.lbyWallPushDown[(int)v2WallPosition.X / 2] * xActiveHouse.v2CellSize.Y);
                            xSelectedItem.xRenderComponent.fVirtualHeight = xSelectedItem.fOffsetVirtualHeight;
                            xSelectedItem.xRenderComponent.fVirtualHeight += (xActiveHouse.byHouseWallHeight - xSelectedItem.pOwnerCell.Y) * (xActiveHouse.v2WallCellSize.Y + 0.1f) + 6f;
                            enMenuLevel = MenuLevel.HandToolSelector;
                            xSelectorHand.xRenderComponent.fAlpha = 1.0f;
                            dxv2LastSavedValidPosition.Clear();
                            xSelectedItem = null;
                            return;
                        }
                        // Grab or the Delete key returns the decoration to inventory and hands
                        // control back to the selector.
                        if (grabbyInput.bPressed || xMenuInput.KeyPressed(Keys.Delete))
                        {
                            xSelectedItem.OnSuccessfulRemove(false);
                            CAS.LocalPlayer.xInventory.AddItem(xSelectedItem.enType, 1);
                            Program.game.xSoundSystem.PlayCue("Plate_StepOff", xSelectedItem.xRenderComponent.xTransform.v2Pos);
                            CreateRemovalEffect(xSelectedItem);
                            dxv2LastSavedValidPosition.Clear();
                            xSelectedItem = null;
                            lxSelectedGroup = null;
                            lxCurrentMovementStack = null;
                            enMenuLevel = MenuLevel.HandToolSelector;
                            xSelectorHand.xRenderComponent.fAlpha = 1.0f;
                        }
                    }
                }
                else if (enMenuLevel == MenuLevel.CarpetMovement)
                {
                    #region 50 line long sub pixel movement—ish input stuff
                    // Carpet movement uses the carpet placement moves and the shrink-at-the-wall
                    // rule on the picked-up carpet, then shifts its owner cell by the cursor
                    // delta.
                    Vector2 v2LastFrame = v2GridPosition;
                    Vector2 v2Diff = new Vector2(xSelectedItem.iItemWidth, xSelectedItem.iItemHeight);
                    if (xMenuInput.Left.bPressed)
                    {
                        if (v2GridPosition.X > 0)
                        {
                            v2GridPosition.X--;
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                        }
                        UpdatePosition();
                    }
                    else if (xMenuInput.Right.bPressed)
                    {
                        if (v2GridPosition.X + xSelectedItem.iItemWidth < xActiveHouse.byHouseWidth)
                        {
                            v2GridPosition.X++;
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                        }
                        else if (xSelectedItem.bIsRezisable && v2GridPosition.X + 2 < xActiveHouse.byHouseWidth)
                        {
                            v2GridPosition.X++;
                            (xSelectedItem as CarpetHousingItem).ChangeSize(xSelectedItem.iItemWidth - 1, xSelectedItem.iItemHeight);
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                        }
                        UpdatePosition();
                    }
                    if (xMenuInput.Up.bPressed)
                    {
                        if (v2GridPosition.Y > 0) 
                        {
                            v2GridPosition.Y--;
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                        }
                        UpdatePosition();
                    }
                    else if (xMenuInput.Down.bPressed)
                    {
                        if (v2GridPosition.Y + xSelectedItem.iItemHeight < xActiveHouse.byHouseHeight)
                        {
                            v2GridPosition.Y++;
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                        }
                        else if (xSelectedItem.bIsRezisable && v2GridPosition.Y + 2 < xActiveHouse.byHouseHeight)
                        {
                            v2GridPosition.Y++;
                            (xSelectedItem as CarpetHousingItem).ChangeSize(xSelectedItem.iItemWidth, xSelectedItem.iItemHeight - 1);
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                        }
                        UpdatePosition();
                    }
                    Vector2 v2Delta = v2GridPosition - v2LastFrame;
                    if (v2Delta != Vector2.Zero)
                    {
                        xSelectedItem.pOwnerCell = new Point(xSelectedItem.pOwnerCell.X + (int)(v2Delta.X), xSelectedItem.pOwnerCell.Y + (int)(v2Delta.Y));
                    }
                    #endregion
                    #region (un)hoard
                    // Resizable carpets confirm into the size editor in its FromSelect form; fixed
                    // ones drop only where CanAddCarpet agrees and stay in movement otherwise.
                    if (xMenuInput.Action.bPressed)
                    {
                        if (xSelectedItem.bIsRezisable)
                        {
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                            enMenuLevel = MenuLevel.CarpetSizeThingy_FromSelect;
                        }
                        else
                        {
                            if (xActiveHouse.CanAddCarpet(xSelectedItem.pOwnerCell, xSelectedItem.iItemWidth, xSelectedItem.iItemHeight))
                            {
                                Program.game.xSoundSystem.PlayInterfaceCue("EquipGear");
                                xActiveHouse.AddCarpet(xSelectedItem.pOwnerCell, xSelectedItem);
                                enMenuLevel = MenuLevel.HandToolSelector;
                                xSelectorHand.xRenderComponent.fAlpha = 1f;
                            }
                        }
                    }
                    // Cancel restores the saved cell and re-adds the carpet; the transform adds
                    // half a cell when bPlacementOffset is set.
                    if (xMenuInput.MenuBack.bPressed || xMenuInput.MenuButton.bPressed)
                    {
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                        v2GridPosition = dxv2LastSavedValidPosition[xSelectedItem];
                        xSelectedItem.pOwnerCell = Utility.Vector2ToPoint(v2GridPosition);
                        xActiveHouse.AddCarpet(xSelectedItem.pOwnerCell, xSelectedItem);
                        xSelectedItem.xEntity.xTransform.v2Pos = v2GridOffset + (xSelectedItem.bPlacementOffset ? v2CellSize / 2 : Vector2.Zero) + v2GridPosition * v2CellSize;
                        enMenuLevel = MenuLevel.HandToolSelector;
                        xSelectorHand.xRenderComponent.fAlpha = 1f;
                        dxv2LastSavedValidPosition.Clear();
                    }
                    // Grab or Delete returns the carpet to inventory and resumes the selector.
                    if (grabbyInput.bPressed || xMenuInput.KeyPressed(Keys.Delete))
                    {
                        xSelectedItem.OnSuccessfulRemove(false);
                        CAS.LocalPlayer.xInventory.AddItem(xSelectedItem.enType, 1);
                        Program.game.xSoundSystem.PlayCue("Plate_StepOff", xSelectedItem.xRenderComponent.xTransform.v2Pos);
                        dxv2LastSavedValidPosition.Clear();
                        xSelectedItem = null;
                        lxSelectedGroup = null;
                        lxCurrentMovementStack = null;
                        enMenuLevel = MenuLevel.HandToolSelector;
                        xSelectorHand.xRenderComponent.fAlpha = 1.0f;
                    }
                    #endregion
                }
            }
            else if (enMenuLevel == MenuLevel.Settings)
            {
                // In light options Left and Right are read as held (bDown), so the level changes
                // by one per call while held, kept within 0–100; darkness is refreshed only on
                // change.
                if (bInLightOptions)
                {
                    bool bUpdate = false;
                    if (xMenuInput.Left.bDown)
                    {
                        if (iLightLevel > 0)
                        {
                            iLightLevel--;
                            bUpdate = true;
                        }
                    }
                    if (xMenuInput.Right.bDown)
                    {
                        if (iLightLevel < 100)
                        {
                            iLightLevel++;
                            bUpdate = true;
                        }
                    }
                    if (bUpdate)
                    {
                        UpdateDarknessAll();
                    }
                }

                bool bRefreshScreenshot = false;
                // In the save or load submenu Left and Right move through slots 1–10 and request a
                // screenshot refresh for the new slot.
                if (xMenuInput.Left.bPressed && (bInSave || bInLoad))
                {
                    if (iSaveLoadSlotSelected > 1)
                    {
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                        iSaveLoadSlotSelected--;
                        bRefreshScreenshot = true;
                    }
                }
                else if (xMenuInput.Right.bPressed && (bInSave || bInLoad))
                {
                    if (iSaveLoadSlotSelected < 10)
                    {
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                        iSaveLoadSlotSelected++;
                        bRefreshScreenshot = true;
                    }
                }
                else if (xMenuInput.Left.bPressed)
                {
                    // Outside the submenus Left and Right flip an open popup between its two
                    // options, only while it is not closing.
                    if (xWarningPopup != null && xWarningPopup.iCloseCounter == 0)
                    {
                        xWarningPopup.iSelectedOption = (xWarningPopup.iSelectedOption + 1) % 2;
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Move");
                    }
                }
                else if (xMenuInput.Right.bPressed)
                {
                    if (xWarningPopup != null && xWarningPopup.iCloseCounter == 0)
                    {
                        xWarningPopup.iSelectedOption = (xWarningPopup.iSelectedOption + 1) % 2;
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Move");
                    }
                }
                // Up and Down cycle the nine settings rows 0–8 with wrap-around, only with no
                // submenu or popup open; the slot and screenshot are reset.
                if (xMenuInput.Up.bPressed)
                {
                    if (xWarningPopup == null && !bInSave && !bInLoad && !bInLightOptions)
                    {
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Move");
                        --iContentSelection;
                        iSaveLoadSlotSelected = 0;
                        txScreenShot = null;
                        if (iContentSelection < 0)
                            iContentSelection = 8;
                    }
                }
                else if (xMenuInput.Down.bPressed)
                {
                    if (!bInSave && !bInLoad && !bInLightOptions && xWarningPopup == null)
                    {
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Move");
                        ++iContentSelection;
                        iSaveLoadSlotSelected = 0;
                        txScreenShot = null;
                        if (iContentSelection > 8)
                            iContentSelection = 0;
                    }
                }
                // The amount of carpets and wallpapers in the game makes them not fit the menu anymore. Part of a bigger effort to fix and allow our menus to scroll really.
                if (iContentSelection >= 7)
                {
                    // The offset eases by 4 per call: from 0 it reaches 76 after 19 calls while
                    // row 7 or 8 is selected, and eases back to 0 otherwise.
                    if (iOptionsScrollOffset < 76)
                    {
                        iOptionsScrollOffset += 4;
                    }
                }
                else
                {
                    if (iOptionsScrollOffset > 0)
                    {
                        iOptionsScrollOffset -= 4;
                    }
                }

                // A popup that finished closing is unregistered and dropped here, before Action is
                // read, so the next confirm on its row opens a new one.
                if (xWarningPopup != null)
                    if (xWarningPopup.bReadyForDeregister == true)
                    {
                        xWarningPopup.Unregister();
                        xWarningPopup = null;
                    }
                if (xMenuInput.Action.bPressed)
                {
                    // Rows: 0 add room, 1 resize, 2 reshape, 3 connect rooms, 4 light, 5 clear, 6
                    // delete room, 7 save, 8 load. Save and load open the slot picker on the first
                    // confirm and act on the second.
                    if (iContentSelection == 7)
                    {
                        if (bInSave)
                        {
                            // Saving stores the house in the slot, shows its mini screenshot and
                            // then runs the same autosave sequence as leaving the editor.
                            SaveHouseTo((byte)iSaveLoadSlotSelected);
                            iSaveScreenShot = iSaveLoadSlotSelected;
                            iScreenShotSaved = 1;
                            txScreenShot = rt2dHouseMiniScreenshot;
                            Program.game.xSoundSystem.PlayInterfaceCue("EquipGear");
                            Program.game._Saving_DoTheAutoSaveBoom(); // mostly for the summoning circle room.
                            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                            {
                                Program.game._Saving_SaveRogueToFile();
                            }
                            Program.game._RogueLike_TakeFurnitureOutOfBox();
                        }
                        else
                        {
                            bRefreshScreenshot = true;
                            bInSave = true;
                            iSaveLoadSlotSelected = 1;
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                        }
                    }
                    else if (iContentSelection == 8)
                    {
                        if (bInLoad)
                        {
                            // The current slot's screenshot is kept before loading, and
                            // ChangeActiveHouse moves the editor to the parent house.
                            txScreenshotOfAHouseJustLoaded = txScreenShot;
                            LoadHouseFrom((byte)iSaveLoadSlotSelected);
                            Program.game.xSoundSystem.PlayInterfaceCue("EquipGear");
                            ChangeActiveHouse(xParentHouse);
                        }
                        else
                        {
                            bRefreshScreenshot = true;
                            bInLoad = true;
                            iSaveLoadSlotSelected = 1;
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                        }
                    }
                    else if (iContentSelection == 0)
                    {
                        // Adding a room: wall pushes are snapshotted, then candidate spots are
                        // tried in order top middle, bottom middle, left at row 1 and right at row
                        // 1, keeping the first where CanPlaceRoomAt succeeds.
                        enMenuLevel = MenuLevel.AddNewRoom;
                        lbyOriginalWallPushDown = xActiveHouse.lbyWallPushDown.ToArray().ToList();
                        lbyOriginalWallPushUp = xActiveHouse.lbyWallPushUp.ToArray().ToList();
                        // Middle X is width / 2 rounded down to an even number: width 10 gives 5,
                        // which is odd, so 4; width 8 gives 4.
                        v2AddNewRoomSelection = new Vector2(xActiveHouse.byHouseWidth / 2 - (xActiveHouse.byHouseWidth / 2 % 2 == 1 ? 1 : 0), -1);
                        Vector2 v2TargetPosition = xActiveHouse.v2HousingGridOffset + new Vector2(-2f * xActiveHouse.v2CellSize.X + v2AddNewRoomSelection.X * xActiveHouse.v2CellSize.X, -60 - 135f);
                        bAddNewRoomLatestCheckFailed = !CanPlaceRoomAt(v2TargetPosition);
                        if (bAddNewRoomLatestCheckFailed)
                        {
                            v2AddNewRoomSelection = new Vector2(xActiveHouse.byHouseWidth / 2 - (xActiveHouse.byHouseWidth / 2 % 2 == 1 ? 1 : 0), xActiveHouse.byHouseHeight);
                            v2TargetPosition = xActiveHouse.v2HousingGridOffset + new Vector2(-2f * xActiveHouse.v2CellSize.X + v2AddNewRoomSelection.X * xActiveHouse.v2CellSize.X, xActiveHouse.byHouseHeight * xActiveHouse.v2CellSize.Y + 15);
                            bAddNewRoomLatestCheckFailed = !CanPlaceRoomAt(v2TargetPosition);
                        }
                        if (bAddNewRoomLatestCheckFailed)
                        {
                            v2AddNewRoomSelection = new Vector2(-1, 1);
                            v2TargetPosition = xActiveHouse.v2HousingGridOffset + new Vector2(-180, -60 + (v2AddNewRoomSelection.Y - 1) * xActiveHouse.v2CellSize.Y);
                            bAddNewRoomLatestCheckFailed = !CanPlaceRoomAt(v2TargetPosition);
                        }
                        if (bAddNewRoomLatestCheckFailed)
                        {
                            v2AddNewRoomSelection = new Vector2(xActiveHouse.byHouseWidth, 1);
                            v2TargetPosition = xActiveHouse.v2HousingGridOffset + new Vector2(60 + (xActiveHouse.byHouseWidth) * xActiveHouse.v2CellSize.X, -60 + (v2AddNewRoomSelection.Y - 1) * xActiveHouse.v2CellSize.Y);
                            bAddNewRoomLatestCheckFailed = !CanPlaceRoomAt(v2TargetPosition);
                        }
                        // When a spot was found, a temporary doorway goes on that side and the
                        // walls around it are opened; with no spot the level still changes and the
                        // check stays marked failed.
                        if (!bAddNewRoomLatestCheckFailed)
                        {
                            if (v2AddNewRoomSelection.X == -1)
                            {
                                xFakeDoor = new House.DoorWay((byte)v2AddNewRoomSelection.Y, xActiveHouse);
                                xActiveHouse.lxDoorPlacementsLeft.Add(xFakeDoor);
                            }
                            else if (v2AddNewRoomSelection.X == xActiveHouse.byHouseWidth)
                            {
                                xFakeDoor = new House.DoorWay((byte)v2AddNewRoomSelection.Y, xActiveHouse);
                                xActiveHouse.lxDoorPlacementsRight.Add(xFakeDoor);
                            }
                            else if (v2AddNewRoomSelection.Y == xActiveHouse.byHouseHeight)
                            {
                                xFakeDoor = new House.DoorWay((byte)v2AddNewRoomSelection.X, xActiveHouse);
                                xActiveHouse.lxDoorPlacementsDown.Add(xFakeDoor);
                            }
                            else if (v2AddNewRoomSelection.Y == -1)
                            {
                                xFakeDoor = new House.DoorWay((byte)v2AddNewRoomSelection.X, xActiveHouse);
                                xActiveHouse.lxDoorPlacementsUp.Add(xFakeDoor);
                            }


                            // Top and bottom doorways are two columns wide, so both columns' wall
                            // pushes are cleared.
                            if (v2AddNewRoomSelection.Y == -1)
                            {
                                xActiveHouse.lbyWallPushDown[(int)v2AddNewRoomSelection.X] = 0;
                                xActiveHouse.lbyWallPushDown[(int)v2AddNewRoomSelection.X + 1] = 0;
                            }
                            else if (v2AddNewRoomSelection.Y == xActiveHouse.byHouseHeight)
                            {
                                xActiveHouse.lbyWallPushUp[(int)v2AddNewRoomSelection.X] = 0;
                                xActiveHouse.lbyWallPushUp[(int)v2AddNewRoomSelection.X + 1] = 0;
                            }
                            else if (v2AddNewRoomSelection.X == -1)
                            {
                                // A side doorway at row Y keeps rows Y − 1 to Y + 2 of the edge
                                // column open by capping the pushes: top push at Y − 1, bottom
                                // push at height − (Y + 3). Example: height 8, Y = 3: both caps
                                // are 2, leaving rows 2–5 as floor.
                                if (xActiveHouse.lbyWallPushDown[0] > v2AddNewRoomSelection.Y - 1)
                                {
                                    xActiveHouse.lbyWallPushDown[0] = (byte)(v2AddNewRoomSelection.Y - 1);
                                }
                                if (xActiveHouse.lbyWallPushUp[0] > xActiveHouse.byHouseHeight - (v2AddNewRoomSelection.Y + 3))
                                {
                                    xActiveHouse.lbyWallPushUp[0] = (byte)(xActiveHouse.byHouseHeight - (v2AddNewRoomSelection.Y + 3));
                                }
                            }
                            else
                            {
                                if (xActiveHouse.lbyWallPushDown[xActiveHouse.byHouseWidth - 1] > v2AddNewRoomSelection.Y - 1)
                                {
                                    xActiveHouse.lbyWallPushDown[xActiveHouse.byHouseWidth - 1] = (byte)(v2AddNewRoomSelection.Y - 1);
                                }
                                if (xActiveHouse.lbyWallPushUp[xActiveHouse.byHouseWidth - 1] > xActiveHouse.byHouseHeight - (v2AddNewRoomSelection.Y + 3))
                                {
                                    xActiveHouse.lbyWallPushUp[xActiveHouse.byHouseWidth - 1] = (byte)(xActiveHouse.byHouseHeight - (v2AddNewRoomSelection.Y + 3));
                                }
                            }
                        }
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                    }
                    else if (iContentSelection == 1)
                    {
                        // Resize opens on side 1 when the exit lies on side 0, else on side 0,
                        // since the exit side cannot be picked in the resize selector.
                        enMenuLevel = MenuLevel.ResizeRoom_SelectWall;
                        int iDirToExit = xActiveHouse.GetDirectionToHouseExit();
                        iResizeRoomSelection = iDirToExit == 0 ? 1 : 0; //hax
                        xSelectorHand.xRenderComponent.AsAnimated().SwitchAnimation(0);
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                    }
                    else if (iContentSelection == 2)
                    {
                        // Reshape snapshots the wall pushes so cancel can restore them, starts on
                        // column 0 of the top wall and puts the selector hand above that column.
                        enMenuLevel = MenuLevel.ReshapeRoom_SelectWall;
                        lbyOriginalWallPushDown = xActiveHouse.lbyWallPushDown.ToArray().ToList();
                        lbyOriginalWallPushUp = xActiveHouse.lbyWallPushUp.ToArray().ToList();
                        iReshapeRoomSelectionSpan = 0;
                        v2ReshapeRoomSelectionOrigin = new Vector2(0, 0);
                        xSelectorHand.xRenderComponent.fAlpha = 1f;
                        CheckIfCan_RoomReshape_SelectSingleWall();
                        xSelectorHand.xTransform.v2Pos = xActiveHouse.v2HousingGridOffset + new Vector2(xActiveHouse.v2CellSize.X / 2, -65) + new Vector2(xActiveHouse.v2CellSize.X * v2ReshapeRoomSelectionOrigin.X, 0);
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                    }

                    else if (iContentSelection == 3)
                    {
                        // Connecting rooms starts at top middle. A valid connection gets doors in
                        // both rooms with both walls opened; otherwise a temporary door marked
                        // bTemporaryAndInvalid shows the spot.
                        enMenuLevel = MenuLevel.ConnectRooms;
                        lbyOriginalWallPushDown = xActiveHouse.lbyWallPushDown.ToArray().ToList();
                        lbyOriginalWallPushUp = xActiveHouse.lbyWallPushUp.ToArray().ToList();
                        v2AddNewRoomSelection = new Vector2(xActiveHouse.byHouseWidth / 2 - (xActiveHouse.byHouseWidth / 2 % 2 == 1 ? 1 : 0), -1);
                        CheckIfCan_RoomConnect_Connecting();
                        if (CheckPossibility("canconnect"))
                        {
                            AttachDoorway(xConnectingHouse, v2AddNewRoomSelection, out xFakeDoor, out xConnectingHouse_FakeDoor);

                            xActiveHouse.lbyWallPushDown[(int)v2AddNewRoomSelection.X] = 0;
                            xActiveHouse.lbyWallPushDown[(int)v2AddNewRoomSelection.X + 1] = 0;


                            // The connecting room's facing side is its bottom wall, opened at its
                            // door's two columns.
                            xConnectingHouse.lbyWallPushUp[xConnectingHouse_FakeDoor.byPosition] = 0;
                            xConnectingHouse.lbyWallPushUp[xConnectingHouse_FakeDoor.byPosition + 1] = 0;
                        }
                        else
                        {
                            xFakeDoor = new House.DoorWay((byte)v2AddNewRoomSelection.X, xActiveHouse);
                            xActiveHouse.lxDoorPlacementsUp.Add(xFakeDoor);
                            xFakeDoor.bTemporaryAndInvalid = true;

                            xActiveHouse.lbyWallPushDown[(int)v2AddNewRoomSelection.X] = 0;
                            xActiveHouse.lbyWallPushDown[(int)v2AddNewRoomSelection.X + 1] = 0;
                        }
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                    }
                    else if (iContentSelection == 4)
                    {
                        // The light toggle: entering remembers iOriginalLight for cancel;
                        // confirming again keeps the new level.
                        if (bInLightOptions)
                        {
                            bInLightOptions = false;
                            Program.game.xSoundSystem.PlayInterfaceCue("EquipGear");
                        }
                        else
                        {
                            iOriginalLight = iLightLevel;
                            bInLightOptions = true;
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                        }
                    }
                    else if (iContentSelection == 5)
                    {
                        // Clearing asks first: the first confirm shows a yes/no popup, using
                        // category fonts only when translations exist; a later confirm, once the
                        // popup is idle, closes it and clears the room on option 0.
                        if (xWarningPopup == null)
                        {
                            string sWarningMessage = CAS.GetLibraryText("Menus", "Housing_Options_ClearConfirm");
                            SpriteFont font3 = FontManager.Reg7;
                            SpriteFont font2 = FontManager.Bold8Spacing1;
                            if (CAS.TranslationExists("Menus", "Housing_Options_ClearConfirm"))
                            {
                                font3 = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);
                            }
                            if (CAS.TranslationExists("Menus", "MainMenu_Options_Yes"))
                            {
                                font2 = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
                            }
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                            xWarningPopup = new GenericNoticeRenderComponent(BoxType.A, new Vector2(540, 254), 190, font3, sWarningMessage, font2, 1,
                                        CAS.GetLibraryText("Menus", "MainMenu_Options_Yes"),
                                        CAS.GetLibraryText("Menus", "MainMenu_Options_No"));
                            xWarningPopup.txTopTexture = GUI.txWarningNotice;
                            xWarningPopup.Show();
                        }
                        else if (xWarningPopup.iCloseCounter == 0)
                        {
                            xWarningPopup.Close();
                            if (xWarningPopup.iSelectedOption == 0)
                            {
                                Program.game.xSoundSystem.PlayInterfaceCue("EquipGear");
                                ClearActiveHouse();

                                // The clear is followed by a white flash effect over the room, and
                                // lxHousesDeletedThisFrame is emptied.
                                IEffect xDeletionFlash = new HousingRoomFlashEffect(Color.White, 30, cDarknessColor, xActiveHouse);
                                Program.game._EffectMaster_AddEffect(xDeletionFlash);
                                lxHousesDeletedThisFrame.Clear();
                            }
                            else
                            {
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                            }
                        }
                    }
                    else if (iContentSelection == 6)
                    {
                        if (xWarningPopup == null)
                        {
                            // Deletion is refused for the parent house. The refund is the active
                            // room's value plus that of every other room not returned by
                            // RecalculateDoorways_SimulateRemovedRoom; RemoveAt(n--) keeps the
                            // loop index on the element that slid into the removed slot.
                            if (xActiveHouse != xParentHouse)
                            {
                                List<House> lxCandidates = xParentHouse.RecalculateDoorways_SimulateRemovedRoom(xParentHouse.lxSubHouses, xActiveHouse);
                                List<House> lxAllOtherRooms = xParentHouse.lxSubHouses.ToList();
                                lxAllOtherRooms.Remove(xActiveHouse);
                                for (int n = 0; n < lxAllOtherRooms.Count; ++n)
                                {
                                    if (lxCandidates.Contains(lxAllOtherRooms[n]))
                                    {
                                        lxAllOtherRooms.RemoveAt(n--);
                                    }
                                }
                                int iCalc = CalculateRoomValue(xActiveHouse);
                                foreach (var item in lxAllOtherRooms)
                                {
                                    iCalc += CalculateRoomValue(item);
                                }
                                iDeleteLumberRefund = iCalc;

                                string sWarningMessage = CAS.GetLibraryText("Menus", "Housing_Options_DeleteConfirm");
                                SpriteFont font3 = FontManager.Reg7;
                                SpriteFont font2 = FontManager.Bold8Spacing1;
                                if (CAS.TranslationExists("Menus", "Housing_Options_DeleteConfirm"))
                                {
                                    font3 = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);
                                }
                                // The [LUMBER] placeholder in the localized message is replaced
                                // with the refund amount.
                                sWarningMessage = sWarningMessage.Replace("[LUMBER]", iDeleteLumberRefund.ToString());
                                if (CAS.TranslationExists("Menus", "MainMenu_Options_Yes"))
                                {
                                    font2 = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
                                }
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                                xWarningPopup = new GenericNoticeRenderComponent(BoxType.A, new Vector2(540, 254), 190, font3, sWarningMessage, font2, 1,
                                           CAS.GetLibraryText("Menus", "MainMenu_Options_Yes"),
                                           CAS.GetLibraryText("Menus", "MainMenu_Options_No"));
                                xWarningPopup.txTopTexture = GUI.txWarningNotice;
                                xWarningPopup.Show();
                            }
                            else
                            {
                                Program.game.xSoundSystem.PlayInterfaceCue("NoMana");
                            }
                        }
                        else if (xWarningPopup.iCloseCounter == 0)
                        {
                            xWarningPopup.Close();
                            if (xWarningPopup.iSelectedOption == 0)
                            {
                                Program.game.xSoundSystem.PlayInterfaceCue("EquipGear");
                                // Confirmed deletion removes the active room and recomputes
                                // doorways for the parent house.
                                DeleteHouse(xActiveHouse, true); 
                                xParentHouse.RecalculateDoorways();
                            }
                            else
                            {
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                            }
                        }
                    }
                }
                // Back closes the innermost layer first: the save/load submenu, then light options
                // with the level reverted, then a popup, and only then the settings page itself.
                if (xMenuInput.MenuBack.bPressed || xMenuInput.MenuButton.bPressed)
                {
                    if (bInLoad || bInSave)
                    {
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                        bInLoad = bInSave = false;
                    }
                    else if (bInLightOptions)
                    {
                        iLightLevel = iOriginalLight;
                        UpdateDarknessAll();
                        bInLightOptions = false;
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                    }
                    else if (xWarningPopup != null)
                    {
                        xWarningPopup.Close();
                    }
                    else
                    {
                        bInOptions = false;
                        enMenuLevel = MenuLevel.TopMenu;
                        xSelectorHand.xRenderComponent.fAlpha = 0;
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                    }
                }
                // A refresh loads the slot's screenshot only when the slot exists in the session's
                // housing configuration and is above 0.
                if (bRefreshScreenshot)
                {
                    txScreenShot = null;
                    if (Program.game.xGameSessionData.dbyxLocalHousingConfiguration.ContainsKey((byte)iSaveLoadSlotSelected))
                    {
                        if (iSaveLoadSlotSelected > 0)
                            _LoadScreenShot();
                    }
                }
            }
            #endregion
            #region MenuLevel == 7
            else if (enMenuLevel == MenuLevel.AddNewRoom)
            {
                // Add-room cursor: v2AddNewRoomSelection walks the outside of the room, X −1 or
                // width on the side edges with Y in 1 to height − 3, and Y −1 or height on the top
                // and bottom with X in 1 to width − 3. Any arrow press regenerates the preview,
                // even when the cursor did not move.
                bool bRegenerate = false;
                if (xMenuInput.Up.bPressed)
                {
                    if (v2AddNewRoomSelection.Y != -1)
                    {
                        // Up from the bottom edge jumps to a side at row height − 3, left if X is
                        // in the left half and right otherwise; up along a side goes down to row 1
                        // and then onto the top edge at X = 1 or width − 3. Example: width 10,
                        // height 8, bottom at X = 3 goes to (−1, 5).
                        if (v2AddNewRoomSelection.Y == xActiveHouse.byHouseHeight)
                        {
                            v2AddNewRoomSelection.Y = xActiveHouse.byHouseHeight - 3;
                            if (v2AddNewRoomSelection.X < xActiveHouse.byHouseWidth / 2)
                            {
                                v2AddNewRoomSelection.X = -1;
                            }
                            else
                            {
                                v2AddNewRoomSelection.X = xActiveHouse.byHouseWidth;
                            }
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                        }
                        else if (v2AddNewRoomSelection.Y > 1)
                        {
                            --v2AddNewRoomSelection.Y;
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                        }
                        else if (v2AddNewRoomSelection.Y == 1)
                        {
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                            if (v2AddNewRoomSelection.X == -1)
                            {
                                v2AddNewRoomSelection = new Vector2(1, -1);
                            }
                            else
                            {
                                v2AddNewRoomSelection = new Vector2(xActiveHouse.byHouseWidth - 3, -1);
                            }
                        }
                    }
                    bRegenerate = true;
                }
                if (xMenuInput.Down.bPressed)
                {
                    // Down from the top edge enters the nearer side at row 1; down along a side
                    // passes row height − 3 onto the bottom edge.
                    if (v2AddNewRoomSelection.Y == -1)
                    {
                        v2AddNewRoomSelection.Y = 1;
                        if (v2AddNewRoomSelection.X < xActiveHouse.byHouseWidth / 2)
                        {
                            v2AddNewRoomSelection.X = -1;
                        }
                        else
                        {
                            v2AddNewRoomSelection.X = xActiveHouse.byHouseWidth;
                        }
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                    }
                    else if (v2AddNewRoomSelection.Y != xActiveHouse.byHouseHeight)
                    {
                        if (v2AddNewRoomSelection.Y < xActiveHouse.byHouseHeight - 3)
                        {
                            ++v2AddNewRoomSelection.Y;
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                        }
                        else if (v2AddNewRoomSelection.Y == xActiveHouse.byHouseHeight - 3)
                        {
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                            if (v2AddNewRoomSelection.X == -1)
                            {
                                v2AddNewRoomSelection = new Vector2(1, xActiveHouse.byHouseHeight);
                            }
                            else
                            {
                                v2AddNewRoomSelection = new Vector2(xActiveHouse.byHouseWidth - 3, xActiveHouse.byHouseHeight);
                            }
                        }
                    }
                    bRegenerate = true;
                }
                if (xMenuInput.Right.bPressed)
                {
                    // Right and Left walk the same loop horizontally, with the corner jumps at X =
                    // 1 and width − 3.
                    if (v2AddNewRoomSelection.X == -1)
                    {
                        v2AddNewRoomSelection.X = 1;
                        if (v2AddNewRoomSelection.Y < xActiveHouse.byHouseHeight / 2)
                        {
                            v2AddNewRoomSelection.Y = -1;
                        }
                        else
                        {
                            v2AddNewRoomSelection.Y = xActiveHouse.byHouseHeight;
                        }
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                    }
                    else if (v2AddNewRoomSelection.X != xActiveHouse.byHouseWidth)
                    {
                        if (v2AddNewRoomSelection.X < xActiveHouse.byHouseWidth - 3)
                        {
                            ++v2AddNewRoomSelection.X;
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                        }
                        else if (v2AddNewRoomSelection.X == xActiveHouse.byHouseWidth - 3)
                        {
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                            if (v2AddNewRoomSelection.Y == -1)
                            {
                                v2AddNewRoomSelection = new Vector2(xActiveHouse.byHouseWidth, 1);
                            }
                            else
                            {
                                v2AddNewRoomSelection = new Vector2(xActiveHouse.byHouseWidth, xActiveHouse.byHouseHeight - 3);
                            }
                        }
                    }
                    bRegenerate = true;
                }
                if (xMenuInput.Left.bPressed)
                {
                    if (v2AddNewRoomSelection.X != -1)
                    {
                        if (v2AddNewRoomSelection.X == xActiveHouse.byHouseWidth)
                        {
                            v2AddNewRoomSelection.X = xActiveHouse.byHouseWidth - 3;
                            if (v2AddNewRoomSelection.Y < xActiveHouse.byHouseHeight / 2)
                            {
                                v2AddNewRoomSelection.Y = -1;
                            }
                            else
                            {
                                v2AddNewRoomSelection.Y = xActiveHouse.byHouseHeight;
                            }
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                        }
                        else if (v2AddNewRoomSelection.X > 1)
                        {
                            --v2AddNewRoomSelection.X;
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                        }
                        else if (v2AddNewRoomSelection.X == 1)
                        {
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                            if (v2AddNewRoomSelection.Y == -1)
                            {
                                v2AddNewRoomSelection = new Vector2(-1, 1);
                            }
                            else
                            {
                                v2AddNewRoomSelection = new Vector2(-1, xActiveHouse.byHouseHeight - 3);
                            }
                        }
                    }
                    bRegenerate = true;
                }
                if (bRegenerate)
                {
                    // Regeneration restores the snapshot walls, computes the pixel spot for the
                    // room on the selected side, checks it and removes the previous temporary
                    // door; when the spot is valid a new one is added and the walls opened as when
                    // the mode started.
                    xActiveHouse.lbyWallPushDown = lbyOriginalWallPushDown.ToArray().ToList();
                    xActiveHouse.lbyWallPushUp = lbyOriginalWallPushUp.ToArray().ToList();

                    Vector2 v2TargetPosition;
                    if (v2AddNewRoomSelection.X == -1)
                    {
                        v2TargetPosition = xActiveHouse.v2HousingGridOffset + new Vector2(-180, -60 + (v2AddNewRoomSelection.Y - 1) * xActiveHouse.v2CellSize.Y);
                    }
                    else if (v2AddNewRoomSelection.X == xActiveHouse.byHouseWidth)
                    {
                        v2TargetPosition = xActiveHouse.v2HousingGridOffset + new Vector2(60 + (xActiveHouse.byHouseWidth) * xActiveHouse.v2CellSize.X, -60 + (v2AddNewRoomSelection.Y - 1) * xActiveHouse.v2CellSize.Y);
                    }
                    else if (v2AddNewRoomSelection.Y == -1)
                    {

                        v2TargetPosition = xActiveHouse.v2HousingGridOffset + new Vector2(-2f * xActiveHouse.v2CellSize.X + v2AddNewRoomSelection.X * xActiveHouse.v2CellSize.X, -60 - 135f);
                    }
                    else
                    {

                        v2TargetPosition = xActiveHouse.v2HousingGridOffset + new Vector2(-2f * xActiveHouse.v2CellSize.X + v2AddNewRoomSelection.X * xActiveHouse.v2CellSize.X, xActiveHouse.byHouseHeight * xActiveHouse.v2CellSize.Y + 15);
                    }
                    bAddNewRoomLatestCheckFailed = !CanPlaceRoomAt(v2TargetPosition);
                    xActiveHouse.RemoveDoorway(xFakeDoor);
                    if (!bAddNewRoomLatestCheckFailed)
                    {
                        if (v2AddNewRoomSelection.X == -1)
                        {
                            xFakeDoor = new House.DoorWay((byte)v2AddNewRoomSelection.Y, xActiveHouse);
                            xActiveHouse.lxDoorPlacementsLeft.Add(xFakeDoor);
                        }
                        else if (v2AddNewRoomSelection.X == xActiveHouse.byHouseWidth)
                        {
                            xFakeDoor = new House.DoorWay((byte)v2AddNewRoomSelection.Y, xActiveHouse);
                            xActiveHouse.lxDoorPlacementsRight.Add(xFakeDoor);
                        }
                        else if (v2AddNewRoomSelection.Y == xActiveHouse.byHouseHeight)
                        {
                            xFakeDoor = new House.DoorWay((byte)v2AddNewRoomSelection.X, xActiveHouse);
                            xActiveHouse.lxDoorPlacementsDown.Add(xFakeDoor);
                        }
                        else if (v2AddNewRoomSelection.Y == -1)
                        {
                            xFakeDoor = new House.DoorWay((byte)v2AddNewRoomSelection.X, xActiveHouse);
                            xActiveHouse.lxDoorPlacementsUp.Add(xFakeDoor);
                        }

                        if (v2AddNewRoomSelection.Y == -1)
                        {
                            xActiveHouse.lbyWallPushDown[(int)v2AddNewRoomSelection.X] = 0;
                            xActiveHouse.lbyWallPushDown[(int)v2AddNewRoomSelection.X + 1] = 0;
                        }
                        else if (v2AddNewRoomSelection.Y == xActiveHouse.byHouseHeight)
                        {
                            xActiveHouse.lbyWallPushUp[(int)v2AddNewRoomSelection.X] = 0;
                            xActiveHouse.lbyWallPushUp[(int)v2AddNewRoomSelection.X + 1] = 0;
                        }
                        else if (v2AddNewRoomSelection.X == -1)
                        {
                            if (xActiveHouse.lbyWallPushDown[0] > v2AddNewRoomSelection.Y - 1)
                            {
                                xActiveHouse.lbyWallPushDown[0] = (byte)(v2AddNewRoomSelection.Y - 1);
                            }
                            if (xActiveHouse.lbyWallPushUp[0] > xActiveHouse.byHouseHeight - (v2AddNewRoomSelection.Y + 3))
                            {
                                xActiveHouse.lbyWallPushUp[0] = (byte)(xActiveHouse.byHouseHeight - (v2AddNewRoomSelection.Y + 3));
                            }
                        }
                        else
                        {
                            if (xActiveHouse.lbyWallPushDown[xActiveHouse.byHouseWidth - 1] > v2AddNewRoomSelection.Y - 1)
                            {
                                xActiveHouse.lbyWallPushDown[xActiveHouse.byHouseWidth - 1] = (byte)(v2AddNewRoomSelection.Y - 1);
                            }
                            if (xActiveHouse.lbyWallPushUp[xActiveHouse.byHouseWidth - 1] > xActiveHouse.byHouseHeight - (v2AddNewRoomSelection.Y + 3))
                            {
                                xActiveHouse.lbyWallPushUp[xActiveHouse.byHouseWidth - 1] = (byte)(xActiveHouse.byHouseHeight - (v2AddNewRoomSelection.Y + 3));
                            }
                        }
                    }
                }
                if (xMenuInput.Action.bPressed)
                {
                    // Building needs a passing check and at least the base lumber cost from
                    // SpellVariable. The temporary door is removed before AttachHouse builds the
                    // room at the clamped selection.
                    if (!bAddNewRoomLatestCheckFailed && CAS.LocalPlayer.xInventory.GetAmount(ItemTypes._KeyItem_Lumber) >= SpellVariable.GetInt(SpellVariable.Handle.Misc_HouseNewRoomBaseLumberCost))
                    {
                        xActiveHouse.RemoveDoorway(xFakeDoor);
                        xFakeDoor = null;
                        Vector2 v2TargetPosition;
                        if (v2AddNewRoomSelection.X == -1)
                        {
                            v2TargetPosition = xActiveHouse.v2HousingGridOffset + new Vector2(-180, -60 + (v2AddNewRoomSelection.Y - 1) * xActiveHouse.v2CellSize.Y);
                        }
                        else if (v2AddNewRoomSelection.X == xActiveHouse.byHouseWidth)
                        {
                            v2TargetPosition = xActiveHouse.v2HousingGridOffset + new Vector2(60 + (xActiveHouse.byHouseWidth) * xActiveHouse.v2CellSize.X, -60 + (v2AddNewRoomSelection.Y - 1) * xActiveHouse.v2CellSize.Y);
                        }
                        else if (v2AddNewRoomSelection.Y == -1)
                        {

                            v2TargetPosition = xActiveHouse.v2HousingGridOffset + new Vector2(-2f * xActiveHouse.v2CellSize.X + v2AddNewRoomSelection.X * xActiveHouse.v2CellSize.X, -60 - 135f);
                        }
                        else
                        {

                            v2TargetPosition = xActiveHouse.v2HousingGridOffset + new Vector2(-2f * xActiveHouse.v2CellSize.X + v2AddNewRoomSelection.X * xActiveHouse.v2CellSize.X, xActiveHouse.byHouseHeight * xActiveHouse.v2CellSize.Y + 15);
                        }
                        Program.game.xSoundSystem.PlayInterfaceCue("EquipGear");
                        Program.game.xSoundSystem.PlayInterfaceCue("FallingRock");
                        Program.game.xSoundSystem.PlayInterfaceCue("PlaceEmblems_Single");
                        House xNewRoom = AttachHouse(6, 4, v2TargetPosition + new Vector2(0, 60), xActiveHouse, new Vector2(MathHelper.Clamp(v2AddNewRoomSelection.X,-1,xActiveHouse.byHouseWidth), MathHelper.Clamp(v2AddNewRoomSelection.Y, -1, xActiveHouse.byHouseHeight)));
                        // Glitter burst: a grid of points every 5 pixels over 130 × 130, wider by
                        // 25 for side rooms and taller by 10 for top rooms, each moving away from
                        // v2TargetPosition + (60, 60) and upward. A top room spawns 26 × 28 = 728
                        // effects.
                        int h1 = ((v2AddNewRoomSelection.X == -1 || v2AddNewRoomSelection.X == xActiveHouse.byHouseWidth) ? 25 : 0);
                        int h2 = v2AddNewRoomSelection.Y == -1 ? 10 : 0;
                        for (int v = 0; v < 130 + h1; v+=5)
                        {
                            for (int h = 0; h < 130 + h2; h+=5)
                            {
                                Vector2 v2Start = new Vector2((v - (v2AddNewRoomSelection.X == xActiveHouse.byHouseWidth ? 25 : 0)),h) + v2TargetPosition + new Vector2(4,4)* (float)CAS.RandomInVisual.NextDouble();
                                Vector2 v2Velocity = Utility.Normalize(v2Start - (v2TargetPosition + new Vector2(60, 60)));
                                Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Start, SortedAnimated.SortedAnimatedEffects.Death_PlayerDeathGlitterA, new Vector2(0, -2 - CAS.RandomInVisual.Next(2)) + v2Velocity, 30, 10, 0.97f, RenderMaster.SubRenderLayer.AboveSorted));
                            }
                        }
                        // The editor moves to the new room at full light with the cursor at (0,0)
                        // and returns to settings; the lumber is taken after the switch.
                        ChangeActiveHouse(xNewRoom);
                        iLightLevel = 100;
                        v2GridPosition = new Vector2(0, 0);
                        enMenuLevel = MenuLevel.Settings;
                        CAS.LocalPlayer.xInventory.RemoveItem(ItemTypes._KeyItem_Lumber, SpellVariable.GetInt(SpellVariable.Handle.Misc_HouseNewRoomBaseLumberCost));
                        UpdateDarknessAll();
                    }
                    else
                    {
                        Program.game.xSoundSystem.PlayInterfaceCue("NoMana");
                    }
                }
                if (xMenuInput.MenuBack.bPressed || xMenuInput.MenuButton.bPressed)
                {
                    // Cancel removes the temporary door and restores the snapshot walls before
                    // returning to settings.
                    xActiveHouse.RemoveDoorway(xFakeDoor);
                    xActiveHouse.lbyWallPushDown = lbyOriginalWallPushDown.ToArray().ToList();
                    xActiveHouse.lbyWallPushUp = lbyOriginalWallPushUp.ToArray().ToList();
                    enMenuLevel = MenuLevel.Settings;
                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                }
            }
            #endregion
            #region MenuLevel == 9
            else if (enMenuLevel == MenuLevel.ReshapeRoom_SelectWall)
            {
                // Reshape selection: origin Y 0 is the top wall and 1 the bottom wall, X picks a
                // column. Each move reruns CheckIfCan_RoomReshape_SelectSingleWall, whose result
                // CheckPossibility("allowed") reads on confirm.
                if (xMenuInput.Up.bPressed)
                {
                    if (v2ReshapeRoomSelectionOrigin.Y > 0)
                    {
                        v2ReshapeRoomSelectionOrigin.Y = 0;
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                        CheckIfCan_RoomReshape_SelectSingleWall();
                    }
                }
                if (xMenuInput.Down.bPressed)
                {
                    if (v2ReshapeRoomSelectionOrigin.Y == 0)
                    {
                        v2ReshapeRoomSelectionOrigin.Y = 1;
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                        CheckIfCan_RoomReshape_SelectSingleWall();
                    }
                }
                if (xMenuInput.Left.bPressed)
                {
                    if (v2ReshapeRoomSelectionOrigin.X > 0)
                    {
                        --v2ReshapeRoomSelectionOrigin.X;
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                        CheckIfCan_RoomReshape_SelectSingleWall();
                    }
                }
                if (xMenuInput.Right.bPressed)
                {
                    if (v2ReshapeRoomSelectionOrigin.X < xActiveHouse.byHouseWidth - 1)
                    {
                        ++v2ReshapeRoomSelectionOrigin.X;
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                        CheckIfCan_RoomReshape_SelectSingleWall();
                    }
                }
                if (xMenuInput.Action.bPressed)
                {
                    bool bPossible = CheckPossibility("allowed");
                    if (bPossible)
                    {
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                        enMenuLevel = MenuLevel.ReshapeRoom_SelectSpan;
                        xSelectorHand.xRenderComponent.fAlpha = 0;
                        iReshapeRoomSelectionSpan = 0;
                        CheckIfCan_RoomReshape_SelectSpan();
                    }
                    else
                    {
                        Program.game.xSoundSystem.PlayInterfaceCue("NoMana");
                    }
                }
                // Back returns to settings, hides the hand and resets its sprite flip.
                if (xMenuInput.MenuBack.bPressed || xMenuInput.MenuButton.bPressed)
                {
                    enMenuLevel = MenuLevel.Settings;
                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                    xSelectorHand.xRenderComponent.fAlpha = 0.0f;
                    xSelectorHand.xRenderComponent.enSpriteEffect = SpriteEffects.None;
                }

            }
            #endregion
            #region MenuLevel == 13
            else if (enMenuLevel == MenuLevel.ReshapeRoom_SelectSpan)
            {

                // The span is a signed column offset from the origin kept inside the room: origin
                // 3 in a room 8 wide allows −3 to 4.
                if (xMenuInput.Left.bPressed)
                {
                    if (v2ReshapeRoomSelectionOrigin.X + iReshapeRoomSelectionSpan > 0)
                    {
                        --iReshapeRoomSelectionSpan;
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Move");
                        CheckIfCan_RoomReshape_SelectSpan();
                    }
                }
                if (xMenuInput.Right.bPressed)
                {
                    if (v2ReshapeRoomSelectionOrigin.X + iReshapeRoomSelectionSpan < xActiveHouse.byHouseWidth - 1 )
                    {
                        ++iReshapeRoomSelectionSpan;
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Move");
                        CheckIfCan_RoomReshape_SelectSpan();
                    }
                }
                // An accepted span starts reshaping at difference 0; a refused span clears
                // lxItemsOnMovingWall, the decorations the reshaping step moves along with the top
                // wall.
                if (xMenuInput.Action.bPressed)
                {
                    bool bPossible = CheckPossibility("allowed");
                    if (bPossible)
                    {
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                        enMenuLevel = MenuLevel.ReshapeRoom_Reshaping;
                        iReshapeRoomDifference = 0;
                        CheckIfCan_RoomReshape_MoveUpAndDown();
                    }
                    else
                    {
                        lxItemsOnMovingWall.Clear();
                        Program.game.xSoundSystem.PlayInterfaceCue("NoMana");
                    }
                }
                // Back returns to single-wall selection with the span reset and the hand shown
                // again.
                if (xMenuInput.MenuBack.bPressed || xMenuInput.MenuButton.bPressed)
                {
                    enMenuLevel = MenuLevel.ReshapeRoom_SelectWall;
                    CheckIfCan_RoomReshape_SelectSingleWall();
                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                    xSelectorHand.xRenderComponent.fAlpha = 1.0f;
                    iReshapeRoomSelectionSpan = 0;
                }
            }
            #endregion
            #region MenuLevel == 14
            else if (enMenuLevel == MenuLevel.ReshapeRoom_Reshaping)
            {
                if (xMenuInput.Up.bPressed)
                {
                    bool bPossible = false;
                    // The affected columns run from the smaller to the larger of origin and origin
                    // + span: origin 5 with span −2 covers columns 3–5.
                    int iRealX = Math.Min((int)v2ReshapeRoomSelectionOrigin.X, (int)v2ReshapeRoomSelectionOrigin.X + iReshapeRoomSelectionSpan);
                    int iRealEndX = Math.Max((int)v2ReshapeRoomSelectionOrigin.X, (int)v2ReshapeRoomSelectionOrigin.X + iReshapeRoomSelectionSpan);
                    if (v2ReshapeRoomSelectionOrigin.Y == 0)
                    {
                        bPossible = CheckPossibility("moveupperwallup");
                        if (bPossible)
                        {
                            // Each press changes iReshapeRoomDifference and recomputes the pushes
                            // from the snapshot, not from the current values, clamped at 0:
                            // original 2 with difference −3 gives 0.
                            iReshapeRoomDifference--;
                            for (int n = iRealX; n <= iRealEndX; ++n)
                            {
                                xActiveHouse.lbyWallPushDown[n] = (byte)Math.Max(0, lbyOriginalWallPushDown[n] + iReshapeRoomDifference);
                            }
                            // Decorations on the moving top wall are repositioned from their cells
                            // and their column's new top push.
                            foreach (var item in lxItemsOnMovingWall)
                            {
                                item.xRenderComponent.xTransform.v2Pos = xActiveHouse.v2WallStart + new Vector2(xActiveHouse.v2WallCellSize.X * item.pOwnerCell.X, xActiveHouse.v2WallCellSize.Y * item.pOwnerCell.Y + (xActiveHouse.lbyWallPushDown[item.pOwnerCell.X / 2]) * xActiveHouse.v2CellSize.Y);
                            }
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Move");
                            CheckIfCan_RoomReshape_MoveUpAndDown();
                        }
                    }
                    else
                    {
                        bPossible = CheckPossibility("movelowerwallup");
                        if (bPossible)
                        {
                            // For the bottom wall, Up raises the bottom push so the wall moves up
                            // into the room; Down lowers it.
                            iReshapeRoomDifference++;
                            for (int n = iRealX; n <= iRealEndX; ++n)
                            {
                                xActiveHouse.lbyWallPushUp[n] = (byte)Math.Max(0, lbyOriginalWallPushUp[n] + iReshapeRoomDifference);
                            }
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Move");
                            CheckIfCan_RoomReshape_MoveUpAndDown();
                        }
                    }
                }
                if (xMenuInput.Down.bPressed)
                {
                    bool bPossible = false;
                    int iRealX = Math.Min((int)v2ReshapeRoomSelectionOrigin.X, (int)v2ReshapeRoomSelectionOrigin.X + iReshapeRoomSelectionSpan);
                    int iRealEndX = Math.Max((int)v2ReshapeRoomSelectionOrigin.X, (int)v2ReshapeRoomSelectionOrigin.X + iReshapeRoomSelectionSpan);
                    if (v2ReshapeRoomSelectionOrigin.Y > 0)
                    {
                        bPossible = CheckPossibility("movelowerwalldown");
                        if (bPossible)
                        {
                            iReshapeRoomDifference--;
                            for (int n = iRealX; n <= iRealEndX; ++n)
                            {
                                xActiveHouse.lbyWallPushUp[n] = (byte)Math.Max(0, lbyOriginalWallPushUp[n] + iReshapeRoomDifference);
                            }
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Move");
                            CheckIfCan_RoomReshape_MoveUpAndDown();
                        }
                    }
                    else
                    {
                        bPossible = CheckPossibility("moveupperwalldown");
                        if (bPossible)
                        {
                            iReshapeRoomDifference++;
                            for (int n = iRealX; n <= iRealEndX; ++n)
                            {
                                xActiveHouse.lbyWallPushDown[n] = (byte)Math.Max(0, lbyOriginalWallPushDown[n] + iReshapeRoomDifference);
                            }
                            foreach (var item in lxItemsOnMovingWall)
                            {
                                item.xRenderComponent.xTransform.v2Pos = xActiveHouse.v2WallStart + new Vector2(xActiveHouse.v2WallCellSize.X * item.pOwnerCell.X, xActiveHouse.v2WallCellSize.Y * item.pOwnerCell.Y + (xActiveHouse.lbyWallPushDown[item.pOwnerCell.X / 2]) * xActiveHouse.v2CellSize.Y);
                            }
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Move");
                            CheckIfCan_RoomReshape_MoveUpAndDown();
                        }
                    }
                }
                // Confirm commits by re-snapshotting the current pushes, so later edits and
                // cancels start from here, and returns to single-wall selection.
                if (xMenuInput.Action.bPressed)
                {
                    lbyOriginalWallPushDown = xActiveHouse.lbyWallPushDown.ToArray().ToList();
                    lbyOriginalWallPushUp = xActiveHouse.lbyWallPushUp.ToArray().ToList();
                    Program.game.xSoundSystem.PlayInterfaceCue("EquipGear");
                    enMenuLevel = MenuLevel.ReshapeRoom_SelectWall;
                    xSelectorHand.xRenderComponent.fAlpha = 1.0f;
                    iReshapeRoomSelectionSpan = 0;
                    lxItemsOnMovingWall.Clear();
                    CheckIfCan_RoomReshape_SelectSingleWall();
                }
                if (xMenuInput.MenuBack.bPressed || xMenuInput.MenuButton.bPressed)
                {
                    // Cancel copies the snapshot back element by element into the same lists,
                    // moves the decorations back and returns to span selection.
                    for (int n = 0; n < xActiveHouse.lbyWallPushUp.Count; ++n)
                    {
                        xActiveHouse.lbyWallPushUp[n] = lbyOriginalWallPushUp[n];
                    }
                    for (int n = 0; n < xActiveHouse.lbyWallPushDown.Count; ++n)
                    {
                        xActiveHouse.lbyWallPushDown[n] = lbyOriginalWallPushDown[n];
                    }
                    foreach (var item in lxItemsOnMovingWall)
                    {
                        item.xRenderComponent.xTransform.v2Pos = xActiveHouse.v2WallStart + new Vector2(xActiveHouse.v2WallCellSize.X * item.pOwnerCell.X, xActiveHouse.v2WallCellSize.Y * item.pOwnerCell.Y + (xActiveHouse.lbyWallPushDown[item.pOwnerCell.X / 2]) * xActiveHouse.v2CellSize.Y);
                    }
                    lxItemsOnMovingWall.Clear();
                    CheckIfCan_RoomReshape_SelectSpan();
                    enMenuLevel = MenuLevel.ReshapeRoom_SelectSpan;
                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                }
            }
            #endregion
            #region MenuLevel == 15
            else if (enMenuLevel == MenuLevel.ResizeRoom_SelectWall)
            {
                // Resize side selector: 0 up, 1 right, 2 down, 3 left; the side leading to the
                // exit is never selectable.
                int iDirToExit = xActiveHouse.GetDirectionToHouseExit();

                if (xMenuInput.Up.bPressed && iDirToExit != 0 && iResizeRoomSelection != 0)
                {
                    iResizeRoomSelection = 0;
                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                }
                if (xMenuInput.Down.bPressed && iDirToExit != 2 && iResizeRoomSelection != 2)
                {
                    iResizeRoomSelection = 2;
                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                }
                if (xMenuInput.Left.bPressed && iDirToExit != 3 && iResizeRoomSelection != 3)
                {
                    iResizeRoomSelection = 3;
                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                }
                if (xMenuInput.Right.bPressed && iDirToExit != 1 && iResizeRoomSelection != 1)
                {
                    iResizeRoomSelection = 1;
                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                }

                // Starting a resize captures the rooms lying beyond that side, fixes the camera on
                // the current target viewport and snapshots the walls.
                if (xMenuInput.Action.bPressed)
                {
                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                    enMenuLevel = MenuLevel.ResizeRoom_Resizing;
                    iResizeRoomDifference = 0;
                    iLumberBalance = 0;
                    lxAttachedRoomsInSelection = xActiveHouse.GetAllRemainingHousesInDirection(iResizeRoomSelection);
                    CheckIfCan_RoomResize_Resizing();
                    v2RoomCenterOverride = v2TargetViewport;
                    lbyOriginalWallPushDown = xActiveHouse.lbyWallPushDown.ToArray().ToList();
                    lbyOriginalWallPushUp = xActiveHouse.lbyWallPushUp.ToArray().ToList();
                }
                if (xMenuInput.MenuBack.bPressed || xMenuInput.MenuButton.bPressed)
                {
                    enMenuLevel = MenuLevel.Settings;
                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                }
            }
            #endregion
            #region MenuLevel == 16
            else if (enMenuLevel == MenuLevel.ResizeRoom_Resizing)
            {
                // One direction per call. Pressing the selected side grows the room when allowed,
                // the opposite side shrinks it; anything else, including no press (−1), does
                // nothing.
                Vector2 v2DirResult = Vector2.Zero;
                int iResult = -1;
                if (xMenuInput.Up.bPressed)
                {
                    iResult = 0;
                }
                else if (xMenuInput.Right.bPressed)
                {
                    iResult = 1;
                }
                else if (xMenuInput.Down.bPressed)
                {
                    iResult = 2;
                }
                else if (xMenuInput.Left.bPressed)
                {
                    iResult = 3;
                }

                if (CheckPossibility("cangrow") && iResult == iResizeRoomSelection)
                {
                    v2DirResult = Utility.AnimationDirectionToVector2(iResult);
                    iResizeRoomDifference += 1;
                    // Lumber balance: a new row costs the house width and a new column the height,
                    // measured before the resize. Example: width 8 with side 0 grown twice gives
                    // 16; one shrink brings it back to 8.
                    iLumberBalance += iResult == 0 || iResult == 2 ? xActiveHouse.byHouseWidth : xActiveHouse.byHouseHeight;
                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Move");
                }
                if (CheckPossibility("canshrink") && iResult == (iResizeRoomSelection + 2) % 4)
                {
                    v2DirResult = Utility.AnimationDirectionToVector2(iResult);
                    iResizeRoomDifference -= 1;
                    iLumberBalance -= iResult == 0 || iResult == 2 ? xActiveHouse.byHouseWidth : xActiveHouse.byHouseHeight;
                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Move");
                }
                if (v2DirResult != Vector2.Zero)
                {
                    // The room is resized by one step and refreshed, and every captured room
                    // beyond that side moves one cell the same way.
                    xActiveHouse.Resize(iResizeRoomSelection, v2DirResult);
                    RefreshAll(xActiveHouse);
                    foreach (var item in lxAttachedRoomsInSelection)
                    {
                        MoveRoom(item, item.v2HousingGridOffset + v2DirResult * item.v2CellSize);
                    }
                    CheckIfCan_RoomResize_Resizing();
                    v2GridOffset = xActiveHouse.v2HousingGridOffset;

                }
                if (xMenuInput.Action.bPressed)
                {
                    // Paying needs lumber at least equal to the balance; when the player has no
                    // lumber entry, an empty one is created before RemoveItem takes the balance.
                    if (iLumberBalance <= CAS.LocalPlayer.xInventory.GetAmount(ItemTypes._KeyItem_Lumber))
                    {
                        Program.game.xSoundSystem.PlayInterfaceCue("EquipGear");
                        enMenuLevel = MenuLevel.ResizeRoom_SelectWall;
                        if (!CAS.LocalPlayer.xInventory.denxInventory.ContainsKey(ItemTypes._KeyItem_Lumber))
                            CAS.LocalPlayer.xInventory.denxInventory[ItemTypes._KeyItem_Lumber] =
                                new Inventory.DisplayItem(0, Inventory.DisplayItem.PickupNumberPool++, ItemCodex.GetItemDescription(ItemTypes._KeyItem_Lumber));
                        CAS.LocalPlayer.xInventory.RemoveItem(ItemTypes._KeyItem_Lumber, iLumberBalance);
                        iResizeRoomDifference = 0;
                        iLumberBalance = 0;
                        lxAttachedRoomsInSelection = xActiveHouse.GetAllRemainingHousesInDirection(iResizeRoomSelection);
                        CheckIfCan_RoomResize_Resizing();
                        v2RoomCenterOverride = Vector2.Zero;
                        // After paying, the cursors re-centre: the floor cursor on half the house
                        // size and the wall cursor on half the wall width at row 2.
                        v2GridPosition = Utility.Vector2_ToInts(new Vector2(xActiveHouse.byHouseWidth, xActiveHouse.byHouseHeight) / 2.0f);
                        v2WallPosition = Utility.Vector2_ToInts(new Vector2(xActiveHouse.byHouseWallWidth / 2, 2));

                    }
                    else
                    {
                        Program.game.xSoundSystem.PlayInterfaceCue("NoMana");
                    }
                }
                if (xMenuInput.MenuBack.bPressed || xMenuInput.MenuButton.bPressed)
                {
                    // Cancel replays the net difference backwards one step at a time: a positive
                    // difference shrinks using the opposite direction, a negative one grows using
                    // the selected direction. Example: +2 on side 1 applies direction 3 twice.
                    while (iResizeRoomDifference != 0)
                    {
                        int iOppositeDirResult = iResizeRoomSelection;
                        if (iResizeRoomDifference > 0)
                        {
                            iOppositeDirResult = (iOppositeDirResult + 2) % 4;
                        }
                        Vector2 v2OppositeDir = Utility.AnimationDirectionToVector2(iOppositeDirResult);
                        xActiveHouse.Resize(iResizeRoomSelection,v2OppositeDir);
                        RefreshAll(xActiveHouse);
                        foreach (var item in lxAttachedRoomsInSelection)
                        {
                            MoveRoom(item, item.v2HousingGridOffset + v2OppositeDir * item.v2CellSize);
                        }
                        iResizeRoomDifference += iResizeRoomDifference > 0 ? -1 : 1;
                    }
                    iResizeRoomDifference = 0;
                    enMenuLevel = MenuLevel.ResizeRoom_SelectWall;
                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                    v2RoomCenterOverride = Vector2.Zero;
                }
            }
            #endregion
            #region MenuLevel == 17 || 19
            else if (enMenuLevel == MenuLevel.ConnectRooms || enMenuLevel == MenuLevel.DoorwayMovement)
            {
                // Shared by connecting rooms and moving a doorway. Moving keeps the cursor on the
                // doorway's edge: top and bottom doorways (0, 2) ignore Up and Down, side ones (1,
                // 3) ignore Left and Right, and corner jumps are disabled.
                bool bRegenerate = false;
                bool bCheckDoorTypes = enMenuLevel == MenuLevel.DoorwayMovement;
                if (xMenuInput.Up.bPressed)
                {
                    if (!bCheckDoorTypes || (iDoorwaySelectedDirection != 0 && iDoorwaySelectedDirection != 2))
                    {
                        if (v2AddNewRoomSelection.Y != -1)
                        {
                            if (v2AddNewRoomSelection.Y == xActiveHouse.byHouseHeight)
                            {
                                v2AddNewRoomSelection.Y = xActiveHouse.byHouseHeight - 3;
                                if (v2AddNewRoomSelection.X < xActiveHouse.byHouseWidth / 2)
                                {
                                    v2AddNewRoomSelection.X = -1;
                                }
                                else
                                {
                                    v2AddNewRoomSelection.X = xActiveHouse.byHouseWidth;
                                }
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                            }
                            else if (v2AddNewRoomSelection.Y > 1)
                            {
                                --v2AddNewRoomSelection.Y;
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                            }
                            else if (v2AddNewRoomSelection.Y == 1 && !bCheckDoorTypes)
                            {
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                                if (v2AddNewRoomSelection.X == -1)
                                {
                                    v2AddNewRoomSelection = new Vector2(1, -1);
                                }
                                else
                                {
                                    v2AddNewRoomSelection = new Vector2(xActiveHouse.byHouseWidth - 3, -1);
                                }
                            }
                        }
                    }
                    bRegenerate = true;
                }
                if (xMenuInput.Down.bPressed)
                {
                    if (!bCheckDoorTypes || (iDoorwaySelectedDirection != 0 && iDoorwaySelectedDirection != 2))
                    {
                        if (v2AddNewRoomSelection.Y == -1)
                        {
                            v2AddNewRoomSelection.Y = 1;
                            if (v2AddNewRoomSelection.X < xActiveHouse.byHouseWidth / 2)
                            {
                                v2AddNewRoomSelection.X = -1;
                            }
                            else
                            {
                                v2AddNewRoomSelection.X = xActiveHouse.byHouseWidth;
                            }
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                        }
                        else if (v2AddNewRoomSelection.Y != xActiveHouse.byHouseHeight)
                        {
                            if (v2AddNewRoomSelection.Y < xActiveHouse.byHouseHeight - 3)
                            {
                                ++v2AddNewRoomSelection.Y;
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                            }
                            else if (v2AddNewRoomSelection.Y == xActiveHouse.byHouseHeight - 3 && !bCheckDoorTypes)
                            {
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                                if (v2AddNewRoomSelection.X == -1)
                                {
                                    v2AddNewRoomSelection = new Vector2(1, xActiveHouse.byHouseHeight);
                                }
                                else
                                {
                                    v2AddNewRoomSelection = new Vector2(xActiveHouse.byHouseWidth - 3, xActiveHouse.byHouseHeight);
                                }
                            }
                        }
                    }
                    bRegenerate = true;
                }
                if (xMenuInput.Right.bPressed)
                {
                    if (!bCheckDoorTypes || (iDoorwaySelectedDirection != 1 && iDoorwaySelectedDirection != 3))
                    {
                        if (v2AddNewRoomSelection.X == -1)
                        {
                            v2AddNewRoomSelection.X = 1;
                            if (v2AddNewRoomSelection.Y < xActiveHouse.byHouseHeight / 2)
                            {
                                v2AddNewRoomSelection.Y = -1;
                            }
                            else
                            {
                                v2AddNewRoomSelection.Y = xActiveHouse.byHouseHeight;
                            }
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                        }
                        else if (v2AddNewRoomSelection.X != xActiveHouse.byHouseWidth)
                        {
                            if (v2AddNewRoomSelection.X < xActiveHouse.byHouseWidth - 3)
                            {
                                ++v2AddNewRoomSelection.X;
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                            }
                            else if (v2AddNewRoomSelection.X == xActiveHouse.byHouseWidth - 3 && !bCheckDoorTypes)
                            {
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                                if (v2AddNewRoomSelection.Y == -1)
                                {
                                    v2AddNewRoomSelection = new Vector2(xActiveHouse.byHouseWidth, 1);
                                }
                                else
                                {
                                    v2AddNewRoomSelection = new Vector2(xActiveHouse.byHouseWidth, xActiveHouse.byHouseHeight - 3);
                                }
                            }
                        }
                    }
                    bRegenerate = true;
                }
                if (xMenuInput.Left.bPressed)
                {
                    if (!bCheckDoorTypes || (iDoorwaySelectedDirection != 1 && iDoorwaySelectedDirection != 3))
                    {
                        if (v2AddNewRoomSelection.X != -1)
                        {
                            if (v2AddNewRoomSelection.X == xActiveHouse.byHouseWidth)
                            {
                                v2AddNewRoomSelection.X = xActiveHouse.byHouseWidth - 3;
                                if (v2AddNewRoomSelection.Y < xActiveHouse.byHouseHeight / 2)
                                {
                                    v2AddNewRoomSelection.Y = -1;
                                }
                                else
                                {
                                    v2AddNewRoomSelection.Y = xActiveHouse.byHouseHeight;
                                }
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                            }
                            else if (v2AddNewRoomSelection.X > 1)
                            {
                                --v2AddNewRoomSelection.X;
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                            }
                            else if (v2AddNewRoomSelection.X == 1 && !bCheckDoorTypes)
                            {
                                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Change");
                                if (v2AddNewRoomSelection.Y == -1)
                                {
                                    v2AddNewRoomSelection = new Vector2(-1, 1);
                                }
                                else
                                {
                                    v2AddNewRoomSelection = new Vector2(-1, xActiveHouse.byHouseHeight - 3);
                                }
                            }
                        }
                    }
                    bRegenerate = true;
                }
                // Regeneration restores both rooms' walls from their snapshots, removes both
                // temporary doors and forgets the connecting room, then re-evaluates the spot;
                // without a valid connection a door marked bTemporaryAndInvalid is still placed on
                // the matching side.
                if (bRegenerate)
                {
                    xActiveHouse.lbyWallPushDown = lbyOriginalWallPushDown.ToArray().ToList();
                    xActiveHouse.lbyWallPushUp = lbyOriginalWallPushUp.ToArray().ToList();
                    xActiveHouse.RemoveDoorway(xFakeDoor);
                    if (xConnectingHouse != null)
                    {
                        xConnectingHouse.lbyWallPushDown = lbyConnectingHouse_OriginalWallPushDown.ToArray().ToList();
                        xConnectingHouse.lbyWallPushUp = lbyConnectingHouse_OriginalWallPushUp.ToArray().ToList();
                        xConnectingHouse.RemoveDoorway(xConnectingHouse_FakeDoor);
                        xConnectingHouse = null;
                    }
                    CheckIfCan_RoomConnect_Connecting();
                    if (CheckPossibility("canconnect"))
                    {
                        AttachDoorway(xConnectingHouse, v2AddNewRoomSelection, out xFakeDoor, out xConnectingHouse_FakeDoor);
                    }
                    else
                    {
                        if (v2AddNewRoomSelection.X == -1)
                        {
                            xFakeDoor = new House.DoorWay((byte)v2AddNewRoomSelection.Y, xActiveHouse);
                            xActiveHouse.lxDoorPlacementsLeft.Add(xFakeDoor);
                            xFakeDoor.bTemporaryAndInvalid = true;
                        }
                        else if (v2AddNewRoomSelection.X == xActiveHouse.byHouseWidth)
                        {
                            xFakeDoor = new House.DoorWay((byte)v2AddNewRoomSelection.Y, xActiveHouse);
                            xActiveHouse.lxDoorPlacementsRight.Add(xFakeDoor);
                        }
                        else if (v2AddNewRoomSelection.Y == xActiveHouse.byHouseHeight)
                        {
                            xFakeDoor = new House.DoorWay((byte)v2AddNewRoomSelection.X, xActiveHouse);
                            xActiveHouse.lxDoorPlacementsDown.Add(xFakeDoor);
                        }
                        else if (v2AddNewRoomSelection.Y == -1)
                        {
                            xFakeDoor = new House.DoorWay((byte)v2AddNewRoomSelection.X, xActiveHouse);
                            xActiveHouse.lxDoorPlacementsUp.Add(xFakeDoor);
                        }
                        if (xFakeDoor != null)
                        {
                            xFakeDoor.bTemporaryAndInvalid = true;
                        }
                    }

                    // Walls are opened as in add-room mode; with a connection the other room's
                    // facing wall opens too: its bottom for a top door, its top for a bottom door,
                    // its right column for a left door and its left column for a right door.
                    if (v2AddNewRoomSelection.Y == -1)
                    {
                        xActiveHouse.lbyWallPushDown[(int)v2AddNewRoomSelection.X] = 0;
                        xActiveHouse.lbyWallPushDown[(int)v2AddNewRoomSelection.X + 1] = 0;
                        if (CheckPossibility("canconnect"))
                        {
                            xConnectingHouse.lbyWallPushUp[xConnectingHouse_FakeDoor.byPosition] = 0;
                            xConnectingHouse.lbyWallPushUp[xConnectingHouse_FakeDoor.byPosition + 1] = 0;
                        }
                    }
                    else if (v2AddNewRoomSelection.Y == xActiveHouse.byHouseHeight)
                    {
                        xActiveHouse.lbyWallPushUp[(int)v2AddNewRoomSelection.X] = 0;
                        xActiveHouse.lbyWallPushUp[(int)v2AddNewRoomSelection.X + 1] = 0;
                        if (CheckPossibility("canconnect"))
                        {
                            xConnectingHouse.lbyWallPushDown[xConnectingHouse_FakeDoor.byPosition] = 0;
                            xConnectingHouse.lbyWallPushDown[xConnectingHouse_FakeDoor.byPosition + 1] = 0;
                        }
                    }
                    else if (v2AddNewRoomSelection.X == -1)
                    {
                        if (xActiveHouse.lbyWallPushDown[0] > v2AddNewRoomSelection.Y - 1)
                        {
                            xActiveHouse.lbyWallPushDown[0] = (byte)(v2AddNewRoomSelection.Y - 1);
                        }
                        if (xActiveHouse.lbyWallPushUp[0] > xActiveHouse.byHouseHeight - (v2AddNewRoomSelection.Y + 3))
                        {
                            xActiveHouse.lbyWallPushUp[0] = (byte)(xActiveHouse.byHouseHeight - (v2AddNewRoomSelection.Y + 3));
                        }
                        if (CheckPossibility("canconnect"))
                        {
                            if (xConnectingHouse.lbyWallPushDown[xConnectingHouse.byHouseWidth - 1] > xConnectingHouse_FakeDoor.byPosition - 1)
                            {
                                xConnectingHouse.lbyWallPushDown[xConnectingHouse.byHouseWidth - 1] = (byte)(xConnectingHouse_FakeDoor.byPosition - 1);
                            }
                            if (xConnectingHouse.lbyWallPushUp[xConnectingHouse.byHouseWidth - 1] > xConnectingHouse.byHouseHeight - (xConnectingHouse_FakeDoor.byPosition + 3))
                            {
                                xConnectingHouse.lbyWallPushUp[xConnectingHouse.byHouseWidth - 1] = (byte)(xConnectingHouse.byHouseHeight - (xConnectingHouse_FakeDoor.byPosition + 3));
                            }
                        }
                    }
                    else
                    {
                        if (xActiveHouse.lbyWallPushDown[xActiveHouse.byHouseWidth - 1] > v2AddNewRoomSelection.Y - 1)
                        {
                            xActiveHouse.lbyWallPushDown[xActiveHouse.byHouseWidth - 1] = (byte)(v2AddNewRoomSelection.Y - 1);
                        }
                        if (xActiveHouse.lbyWallPushUp[xActiveHouse.byHouseWidth - 1] > xActiveHouse.byHouseHeight - (v2AddNewRoomSelection.Y + 3))
                        {
                            xActiveHouse.lbyWallPushUp[xActiveHouse.byHouseWidth - 1] = (byte)(xActiveHouse.byHouseHeight - (v2AddNewRoomSelection.Y + 3));
                        }
                        if (CheckPossibility("canconnect"))
                        {
                            if (xConnectingHouse.lbyWallPushDown[0] > xConnectingHouse_FakeDoor.byPosition - 1)
                            {
                                xConnectingHouse.lbyWallPushDown[0] = (byte)(xConnectingHouse_FakeDoor.byPosition - 1);
                            }
                            if (xConnectingHouse.lbyWallPushUp[0] > xConnectingHouse.byHouseHeight - (xConnectingHouse_FakeDoor.byPosition + 3))
                            {
                                xConnectingHouse.lbyWallPushUp[0] = (byte)(xConnectingHouse.byHouseHeight - (xConnectingHouse_FakeDoor.byPosition + 3));
                            }
                        }
                    }
                }
                // Grab while moving a doorway deletes it: both temporary doors are removed, and
                // the reachability check decides whether that stands or the doors go back on their
                // sides.
                if (grabbyInput.bPressed && enMenuLevel == MenuLevel.DoorwayMovement)
                {
                    xActiveHouse.RemoveDoorway(xFakeDoor);
                    if (xConnectingHouse_FakeDoor != null)
                    {
                        xConnectingHouse_FakeDoor.xOwnerHouse.RemoveDoorway(xConnectingHouse_FakeDoor);
                    }
                    if (!(xActiveHouse.CanBeReachedFromEntrance() && xSelectedDoorway.xConnectedDoorway.xOwnerHouse.CanBeReachedFromEntrance()))
                    {
                        Program.game.xSoundSystem.PlayInterfaceCue("NoMana");
                        if (iDoorwaySelectedDirection == 0)
                        {
                            xActiveHouse.lxDoorPlacementsUp.Add(xFakeDoor);
                            if (xConnectingHouse_FakeDoor != null)
                                xConnectingHouse.lxDoorPlacementsDown.Add(xConnectingHouse_FakeDoor);
                        }
                        else if (iDoorwaySelectedDirection == 1)
                        {
                            xActiveHouse.lxDoorPlacementsRight.Add(xFakeDoor);
                            if (xConnectingHouse_FakeDoor != null)
                                xConnectingHouse.lxDoorPlacementsLeft.Add(xConnectingHouse_FakeDoor);
                        }
                        else if (iDoorwaySelectedDirection == 2)
                        {
                            xActiveHouse.lxDoorPlacementsDown.Add(xFakeDoor);
                            if (xConnectingHouse_FakeDoor != null)
                                xConnectingHouse.lxDoorPlacementsUp.Add(xConnectingHouse_FakeDoor);
                        }
                        else if (iDoorwaySelectedDirection == 3)
                        {
                            xActiveHouse.lxDoorPlacementsLeft.Add(xFakeDoor);
                            if (xConnectingHouse_FakeDoor != null)
                                xConnectingHouse.lxDoorPlacementsRight.Add(xConnectingHouse_FakeDoor);
                        }
                    }
                    else
                    {
                        Program.game.xSoundSystem.PlayCue("Plate_StepOff", CAS.Camera.v2ViewPort);
                        enMenuCategory = MenuCategory.HandTool;
                        enMenuLevel = MenuLevel.HandToolSelector;
                        xSelectedDoorway = null;
                        xParentHouse.RecalculateDoorways();
                        xSelectorHand.xRenderComponent.fAlpha = 1f;
                        SetHandIndicator_Floor();
                    }
                }
                // Committing plays a flash over the new door with the ShieldFlash effect, faded
                // out over 20 by a FadeOutRenderComponent watcher; a bottom door's flash uses the
                // connecting room's top door texture and position.
                if (xMenuInput.Action.bPressed)
                {
                    if (CheckPossibility("canconnect"))
                    {
                        if (v2AddNewRoomSelection.Y == -1)
                        {
                            StaticEffect s = Program.game._EffectMaster_AddEffect(new StaticEffect(xActiveHouse.txTopDoorTexture, xActiveHouse.v2HousingGridOffset + (xActiveHouse.v2CellSize * new Vector2(v2AddNewRoomSelection.X + 1, 0)), new Vector2(20, xActiveHouse.txTopDoorTexture.Height)));
                            s.xRenderComponent.SetEffect(Program.game.dsxEffects["ShieldFlash"], 10);
                            Program.game.xRenderMaster.RegisterAboveSorted(s.xRenderComponent);
                            Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(s.xRenderComponent, 20, s, 1, 0), true);

                        }
                        else if (v2AddNewRoomSelection.Y == xActiveHouse.byHouseHeight)
                        {
                            StaticEffect s = Program.game._EffectMaster_AddEffect(new StaticEffect(xConnectingHouse.txTopDoorTexture, xConnectingHouse.v2HousingGridOffset + (xConnectingHouse.v2CellSize * new Vector2((xConnectingHouse_FakeDoor.byPosition + 1), 0)), new Vector2(20, xConnectingHouse.txTopDoorTexture.Height)));
                            s.xRenderComponent.SetEffect(Program.game.dsxEffects["ShieldFlash"], 10);
                            Program.game.xRenderMaster.RegisterAboveSorted(s.xRenderComponent);
                            Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(s.xRenderComponent, 20, s, 1, 0), true);
                        }
                        else if (v2AddNewRoomSelection.X == -1)
                        {
                            StaticEffect s = Program.game._EffectMaster_AddEffect(new StaticEffect(xActiveHouse.txSideDoorTexture, xActiveHouse.v2HousingGridOffset + (xActiveHouse.v2CellSize * new Vector2(0, v2AddNewRoomSelection.Y)), new Vector2(xActiveHouse.txSideDoorTexture.Width, 64)));
                            s.xRenderComponent.SetEffect(Program.game.dsxEffects["ShieldFlash"], 10);
                            s.xRenderComponent.enSpriteEffect = SpriteEffects.FlipHorizontally;
                            Program.game.xRenderMaster.RegisterAboveSorted(s.xRenderComponent);
                            Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(s.xRenderComponent, 20, s, 1, 0), true);
                        }
                        else
                        {
                            StaticEffect s = Program.game._EffectMaster_AddEffect(new StaticEffect(xActiveHouse.txSideDoorTexture, xActiveHouse.v2HousingGridOffset + (xActiveHouse.v2CellSize * new Vector2(xActiveHouse.byHouseWidth, v2AddNewRoomSelection.Y)), new Vector2(0, 64)));
                            s.xRenderComponent.SetEffect(Program.game.dsxEffects["ShieldFlash"], 10);
                            Program.game.xRenderMaster.RegisterAboveSorted(s.xRenderComponent);
                            Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(s.xRenderComponent, 20, s, 1, 0), true);
                        }
                        // The temporary door becomes the selected doorway, the wall snapshot is
                        // refreshed and doorways are recomputed. Connecting stays in its mode for
                        // another connection; a moved doorway returns to the hand selector with
                        // the cursor on it.
                        lbyOriginalWallPushDown = xActiveHouse.lbyWallPushDown.ToArray().ToList();
                        lbyOriginalWallPushUp = xActiveHouse.lbyWallPushUp.ToArray().ToList();
                        int iDoorWayLocation = xFakeDoor.byPosition;
                        xSelectedDoorway = xFakeDoor;
                        xFakeDoor = null;
                        xConnectingHouse_FakeDoor = null;
                        xConnectingHouse = null;
                        xParentHouse.RecalculateDoorways();
                        Program.game.xSoundSystem.PlayInterfaceCue("EquipGear");
                        if (enMenuLevel == MenuLevel.ConnectRooms)
                        {
                            xSelectedDoorway = null;
                            CheckIfCan_RoomConnect_Connecting();
                        }
                        else
                        {
                            if (iDoorwaySelectedDirection == 0)
                            {
                                // A top doorway at position p puts the wall cursor at wall X 2p,
                                // the left half of its first column, and is deselected.
                                v2WallPosition.X = iDoorWayLocation * 2;
                                xSelectedDoorway = null;
                            }
                            else if (iDoorwaySelectedDirection == 2)
                            {
                                v2GridPosition.X = xSelectedDoorway.byPosition;
                            }
                            else
                            {
                                v2GridPosition.Y = xSelectedDoorway.byPosition;
                            }
                            enMenuLevel = MenuLevel.HandToolSelector;
                            enMenuCategory = MenuCategory.HandTool;
                            xSelectorHand.xRenderComponent.fAlpha = 1.0f;
                            SetHandIndicator_Floor();
                        }
                    }
                    else
                    {
                        Program.game.xSoundSystem.PlayInterfaceCue("NoMana");
                    }
                }
                // Cancel removes the temporary doors and restores both rooms' walls; a doorway
                // being moved was taken out on entry, so the original pair is added back to its
                // side lists before doorways are recomputed.
                if (xMenuInput.MenuBack.bPressed || xMenuInput.MenuButton.bPressed)
                {
                    xActiveHouse.RemoveDoorway(xFakeDoor);
                    xActiveHouse.lbyWallPushDown = lbyOriginalWallPushDown.ToArray().ToList();
                    xActiveHouse.lbyWallPushUp = lbyOriginalWallPushUp.ToArray().ToList();
                    if (xConnectingHouse != null)
                        xConnectingHouse.RemoveDoorway(xConnectingHouse_FakeDoor);
                    if (xConnectingHouse != null)
                    {
                        xConnectingHouse.lbyWallPushDown = lbyConnectingHouse_OriginalWallPushDown.ToArray().ToList();
                        xConnectingHouse.lbyWallPushUp = lbyConnectingHouse_OriginalWallPushUp.ToArray().ToList();
                    }
                    if (enMenuLevel == MenuLevel.DoorwayMovement)
                    {
                        if (iDoorwaySelectedDirection == 0)
                        {
                            xActiveHouse.lxDoorPlacementsUp.Add(xSelectedDoorway);
                            xSelectedDoorway.xConnectedDoorway.xOwnerHouse.lxDoorPlacementsDown.Add(xSelectedDoorway.xConnectedDoorway);
                        }
                        else if (iDoorwaySelectedDirection == 1)
                        {
                            xActiveHouse.lxDoorPlacementsRight.Add(xSelectedDoorway);
                            xSelectedDoorway.xConnectedDoorway.xOwnerHouse.lxDoorPlacementsLeft.Add(xSelectedDoorway.xConnectedDoorway);
                        }
                        else if (iDoorwaySelectedDirection == 2)
                        {
                            xActiveHouse.lxDoorPlacementsDown.Add(xSelectedDoorway);
                            xSelectedDoorway.xConnectedDoorway.xOwnerHouse.lxDoorPlacementsUp.Add(xSelectedDoorway.xConnectedDoorway);
                        }
                        else if (iDoorwaySelectedDirection == 3)
                        {
                            xActiveHouse.lxDoorPlacementsLeft.Add(xSelectedDoorway);
                            xSelectedDoorway.xConnectedDoorway.xOwnerHouse.lxDoorPlacementsRight.Add(xSelectedDoorway.xConnectedDoorway);
                        }
                    }
                    xParentHouse.RecalculateDoorways();
                    if (enMenuLevel == MenuLevel.ConnectRooms)
                    {
                        enMenuLevel = MenuLevel.Settings;
                    }
                    else
                    {
                        enMenuLevel = MenuLevel.HandToolSelector;
                        enMenuCategory = MenuCategory.HandTool;
                        xSelectorHand.xRenderComponent.fAlpha = 1.0f;
                        SetHandIndicator_Floor();
                    }
                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                }
            }
            #endregion
        }
    }
}
