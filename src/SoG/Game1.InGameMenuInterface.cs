using System;
using System.Collections.Generic;
using SpellTypes = SoG.SpellCodex.SpellTypes;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// The in-game menu's frame: runs the open and close animation (TrueExit when it has faded
        /// out) and hands the menu input to the tab row or the open page.
        /// </summary>
        public void _InGameMenu_Interface()
        {
            InGameMenu xMenu = xInGameMenu;
            LocalInputHelper xInput = xInput_Menu;
            if (xMenu.xTopView.bIsExiting)
            {
                xMenu.xTopView.fEntireMenuAppear = Math.Max(0f, xMenu.xTopView.fEntireMenuAppear - 0.2f);
                if (xMenu.xTopView.fEntireMenuAppear == 0f)
                    xMenu.TrueExit();
                return;
            }
            if (xMenu.xTopView.bIsEntering)
            {
                xMenu.xTopView.fEntireMenuAppear = Math.Min(1f, xMenu.xTopView.fEntireMenuAppear + 0.2f);
                xMenu.xTopView.bIsEntering = xMenu.xTopView.fEntireMenuAppear < 1f;
            }
            if (xMenu.bJustChangedState)
            {
                xMenu.bJustChangedState = false;
                return;
            }
            if (xInput.MenuButton.bPressed)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                // The game input saw the same press; Exit's button lock would keep it pressed
                // until the menu has faded out, and it would open the menu again.
                xInput_Game.MenuButton.Reset();
                xMenu.Exit();
                return;
            }

            if (xMenu.enCurrentView == InGameMenu.BaseView.Main)
            {
                int iView = (int)xMenu.xTopView.enSelectedMainView;
                if (xInput.Left.bPressed || xInput.Right.bPressed)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Move");
                    xMenu.xTopView.enSelectedMainView = (InGameMenu.BaseView)((iView + (xInput.Right.bPressed ? 1 : 7)) % 8);
                }
                else if (xInput.Action.bPressed)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Changed");
                    xMenu.enCurrentView = xMenu.xTopView.enSelectedMainView;
                    xMenu.xInventoryView.enMenuLevel = InGameMenu.InventoryView.MenuLevel.Category;
                    xMenu.xSystemView.enMenuLevel = InGameMenu.SystemView.MenuLevel.Category;
                    xMenu.xSkillView.enMenuLevel = InGameMenu.SkillView.MenuLevel.Category;
                    xMenu.xCraftingView.enMenuLevel = InGameMenu.CraftingView.MenuLevel.Category;
                    xMenu.xJournalView.enMenuLevel = InGameMenu.JournalView.MenuLevel.Category;
                    xMenu.xMapView.enMenuLevel = InGameMenu.MapView.MenuLevel.Content;
                    if (xMenu.enCurrentView == InGameMenu.BaseView.Crafting)
                        _InGameMenu_SortCraftingView();
                }
                else if (xInput.MenuBack.bPressed)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                    xMenu.Exit();
                }
            }
            else if (xMenu.enCurrentView == InGameMenu.BaseView.Inventory)
                _InGameMenu_Inventory_Interface(xInput);
            else if (xMenu.enCurrentView == InGameMenu.BaseView.System)
                _InGameMenu_System_Interface(xInput);
            else if (xMenu.enCurrentView == InGameMenu.BaseView.Skills)
                _InGameMenu_Skills_Interface(xInput);
            else if (xMenu.enCurrentView == InGameMenu.BaseView.Equip)
                _InGameMenu_Equipment_Interface(xInput);
            else if (xMenu.enCurrentView == InGameMenu.BaseView.Crafting)
                _InGameMenu_Crafting_Interface(xInput);
            else if (xMenu.enCurrentView == InGameMenu.BaseView.Journal)
                _InGameMenu_Journal_Interface(xInput);
            else if (xMenu.enCurrentView == InGameMenu.BaseView.Map)
                _InGameMenu_Map_Interface(xInput);
            else if (xMenu.enCurrentView == InGameMenu.BaseView.Character)
                _InGameMenu_Character_Interface(xInput);
            else if (xInput.MenuBack.bPressed)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                xMenu.enCurrentView = InGameMenu.BaseView.Main;
            }
        }

        /// <summary>
        /// The character page: the arrows choose among its boxes as they are drawn (0 the card
        /// above, 1 the stats below left, 2 the pet below right); the action button on the pet box
        /// opens the active pet's menu, from the menu (ShopMenu.OpenPetMenu_MainCharacters).
        /// </summary>
        public void _InGameMenu_Character_Interface(LocalInputHelper xInput)
        {
            InGameMenu.CharacterView xView = xInGameMenu.xCharacterView;
            int iBox = xView.iSelectedBox;
            if (xInput.Up.bPressed)
                iBox = 0;
            else if (xInput.Down.bPressed && iBox == 0)
                iBox = 1;
            else if (xInput.Right.bPressed && iBox == 1)
                iBox = 2;
            else if (xInput.Left.bPressed && iBox == 2)
                iBox = 1;
            else if (xInput.Action.bPressed && xView.bPetSelected && xLocalPlayer.xEquipment.xActivePet != null)
                xShopMenu.OpenPetMenu_MainCharacters(xLocalPlayer.xEquipment.xActivePet.enNPCType, MiscTextLibrary_GetText("Menus", "PetMenu_GenericPetInteraction"), true);
            else if (xInput.MenuBack.bPressed)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                xView.iSelectedBox = 0;
                xInGameMenu.enCurrentView = InGameMenu.BaseView.Main;
            }
            if (iBox != xView.iSelectedBox)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Move");
                xView.iSelectedBox = iBox;
            }
        }

        /// <summary>
        /// The inventory page: a category is picked from the list (Up/Down), then an item from the
        /// grid of five a row; the action button puts on a piece of equipment, or the item picked for
        /// the equip page's slot (its equip override) there, or opens a usable item's popup (ItemContext).
        /// </summary>
        public void _InGameMenu_Inventory_Interface(LocalInputHelper xInput)
        {
            InGameMenu.InventoryView xView = xInGameMenu.xInventoryView;
            xView.xPopup.StandardUpdate();
            if (xView.enMenuLevel == InGameMenu.InventoryView.MenuLevel.ItemContext)
            {
                if (xView.xPopup.iPopupFade >= 0)
                    _InGameMenu_Inventory_Popup(xInput, xView);
                return;
            }
            if (xView.enMenuLevel == InGameMenu.InventoryView.MenuLevel.Category)
            {
                int iCategory = (int)xView.enSelectedCategory;
                if (xInput.Up.bPressed || xInput.Down.bPressed)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Move");
                    xView.enSelectedCategory = (InGameMenu.InventoryView.CategorySorting)((iCategory + (xInput.Down.bPressed ? 1 : 12)) % 13);
                    _InGameMenu_SortInventoryView();
                }
                else if (xInput.Action.bPressed && xView.lxSortedInventoryView.Count > 0)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Changed");
                    xView.enMenuLevel = InGameMenu.InventoryView.MenuLevel.Inventory;
                    xView.iInventoryPosition = 0;
                    xView.iScrollOffset = 0;
                }
                else if (xInput.MenuBack.bPressed)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                    xView.enMenuLevel = InGameMenu.InventoryView.MenuLevel.Top;
                    xInGameMenu.enCurrentView = InGameMenu.BaseView.Main;
                    if (xView.enEquipOverride != InGameMenu.InventoryView.EquipOverride.None)
                        _InGameMenu_Inventory_BackToEquipment();
                }
                return;
            }

            int iCount = xView.lxSortedInventoryView.Count;
            int iPos = xView.iInventoryPosition;
            if (xInput.Right.bPressed)
                iPos++;
            else if (xInput.Left.bPressed)
                iPos--;
            else if (xInput.Down.bPressed)
                iPos += 5;
            else if (xInput.Up.bPressed)
                iPos -= 5;
            if (iPos != xView.iInventoryPosition && iPos >= 0 && iPos < iCount)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Move");
                xView.iInventoryPosition = iPos;
                xView.iScrollOffset = Math.Min(Math.Max(xView.iScrollOffset, iPos / 5 - 2), iPos / 5);
            }
            else if (xInput.Action.bPressed && xView.iInventoryPosition < iCount)
            {
                ItemDescription xItem = xView.lxSortedInventoryView[xView.iInventoryPosition].xItemDescription;
                if (xView.enEquipOverride != InGameMenu.InventoryView.EquipOverride.None)
                {
                    // Picked for the equip page's slot (its EquipItem option): put there if it fits; a
                    // quick slot takes a usable item or a bow (which _Item_Use readies).
                    int iGear = xInGameMenu.xEquipmentView.iCursorPosition;
                    bool bQuickSlot = xView.enEquipOverride == InGameMenu.InventoryView.EquipOverride.QuickSlot;
                    if (_InGameMenu_IsInCategory(xItem, bQuickSlot ? "Consumables" : aenEquipPageCategories[iGear].ToString()) || bQuickSlot && xItem.lenCategory.Contains(ItemCodex.ItemCategories.Bow))
                    {
                        xSoundSystem.PlayInterfaceCue("Menu_Confirmed");
                        _Item_Equipped(xItem.enType, _InGameMenu_Equipment_SelectedSlot(), xLocalPlayer, true);
                        _InGameMenu_Inventory_BackToEquipment();
                    }
                }
                else if (xItem.IsEquippable())
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Confirmed");
                    _Item_Equipped(xItem.enType, xLocalPlayer, true);
                }
                else if (_InGameMenu_IsInCategory(xItem, "Consumables"))
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Changed");
                    xView.xPopup.lxOptionsToShow.Clear();
                    xView.xPopup.lxOptionsToShow.Add(InGameMenu.PopupA.Options.Use);
                    if (!xItem.lenCategory.Contains(ItemCodex.ItemCategories.NoQuickslot))
                        xView.xPopup.lxOptionsToShow.Add(InGameMenu.PopupA.Options.Quickslot);
                    xView.xPopup.EnterPopup(0);
                    xView.enMenuLevel = InGameMenu.InventoryView.MenuLevel.ItemContext;
                }
            }
            else if (xInput.MenuBack.bPressed)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                xView.enMenuLevel = InGameMenu.InventoryView.MenuLevel.Category;
            }
        }

        /// <summary>
        /// The inventory page's usable item popup: Use uses the item (a used-up item leaves the
        /// list), Quickslot goes to the equip page's quick slots to pick one (QuickSlotItem).
        /// </summary>
        private void _InGameMenu_Inventory_Popup(LocalInputHelper xInput, InGameMenu.InventoryView xView)
        {
            InGameMenu.PopupA xPopup = xView.xPopup;
            int iCount = xPopup.lxOptionsToShow.Count;
            if (xInput.Up.bPressed || xInput.Down.bPressed)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Move");
                xPopup.iPopupPosition = (xPopup.iPopupPosition + (xInput.Down.bPressed ? 1 : iCount - 1)) % iCount;
            }
            else if (xInput.Action.bPressed)
            {
                xPopup.ExitPopup();
                xView.enMenuLevel = InGameMenu.InventoryView.MenuLevel.Inventory;
                if (xPopup.lxOptionsToShow[xPopup.iPopupPosition] == InGameMenu.PopupA.Options.Use)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Confirmed");
                    _Item_Use(xView.lxSortedInventoryView[xView.iInventoryPosition].xItemDescription.enType, xLocalPlayer, true);
                    _InGameMenu_SortInventoryView();
                }
                else
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Changed");
                    InGameMenu.EquipmentView xEquip = xInGameMenu.xEquipmentView;
                    xEquip.enEquipOverride = InGameMenu.EquipmentView.EquipOverride.QuickSlotItem;
                    xEquip.iSelectedGroup = (int)InGameMenu.EquipmentView.EquipGroups.QuickSlots;
                    xEquip.bInGroup = true;
                    xEquip.iCursorPosition = 0;
                    xInGameMenu.enCurrentView = InGameMenu.BaseView.Equip;
                }
            }
            else if (xInput.MenuBack.bPressed)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                xPopup.ExitPopup();
                xView.enMenuLevel = InGameMenu.InventoryView.MenuLevel.Inventory;
            }
        }

        /// <summary>
        /// The system page's category list; Save and Quit saves the session, closes the menu and
        /// fades out to the main menu; End Run (in its place while a host is in an arcade run) ends
        /// the run as a death through the menu; the others open their options page (Content).
        /// </summary>
        public void _InGameMenu_System_Interface(LocalInputHelper xInput)
        {
            InGameMenu.SystemView xView = xInGameMenu.xSystemView;
            int iCategory = (int)xView.enSelectedCategory;
            if (xView.enMenuLevel == InGameMenu.SystemView.MenuLevel.Content)
            {
                // A key to rebind waits for the next key pressed, as the main menu's key config does.
                if (xGlobalData.xMainMenuData.xButtonToRebind != null)
                {
                    _Options_RebindToPressedKey();
                    return;
                }
                // An open options page picks its line as _InGameMenu_RenderSystem draws them (full
                // screen, zoom, preload; sounds, music; the six game lines; the keys to rebind).
                int iLines = new int[] { 3, 2, 6, xGlobalData.xMainMenuData.lxKeyboardButtonsToRebind.Count }[iCategory];
                int iDelta = xInput.Right.bPressed ? 1 : (xInput.Left.bPressed ? -1 : 0);
                if (xInput.Up.bPressed || xInput.Down.bPressed)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Move");
                    xView.iInContentPosition = (xView.iInContentPosition + (xInput.Down.bPressed ? 1 : iLines - 1)) % iLines;
                }
                else if (iDelta != 0 && xView.enSelectedCategory != InGameMenu.SystemView.Categories.Controls)
                {
                    // The game page's lines 0-2 and 4 are the main menu's game lines 0-3; line 3
                    // (buff notices) is drawn as no or yes; line 5 shows the session's difficulty,
                    // which no options page sets.
                    GlobalData.MainMenu.OptionsLevel enLevel = new GlobalData.MainMenu.OptionsLevel[] { GlobalData.MainMenu.OptionsLevel.Video, GlobalData.MainMenu.OptionsLevel.Audio, GlobalData.MainMenu.OptionsLevel.Game }[iCategory];
                    int iRow = enLevel == GlobalData.MainMenu.OptionsLevel.Game ? new int[] { 0, 1, 2, -1, 3, -1 }[xView.iInContentPosition] : xView.iInContentPosition;
                    if (enLevel == GlobalData.MainMenu.OptionsLevel.Game && xView.iInContentPosition == 3)
                        xOptions.iShowBuffIcons = (xOptions.iShowBuffIcons + iDelta + 2) % 2;
                    else if (iRow >= 0)
                        _Options_ChangeValue(enLevel, iRow, iDelta, ref xView.enSelectedFullScreen, ref xView.iSelectedZoomLevel);
                    if (xView.iInContentPosition != 5 || enLevel != GlobalData.MainMenu.OptionsLevel.Game)
                        xSoundSystem.PlayInterfaceCue("Menu_Move");
                }
                else if (xInput.Action.bPressed && xView.enSelectedCategory == InGameMenu.SystemView.Categories.Controls)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Changed");
                    xGlobalData.xMainMenuData.iRebindError = 0;
                    xGlobalData.xMainMenuData.xButtonToRebind = xGlobalData.xMainMenuData.lxKeyboardButtonsToRebind[xView.iInContentPosition];
                }
                else if (xInput.MenuBack.bPressed)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                    _InGameMenu_System_LeaveOptions();
                }
                return;
            }
            if (xInput.Up.bPressed || xInput.Down.bPressed)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Move");
                // The fifth entry is End Run where _InGameMenu_RenderSystem draws it instead of Save and Quit.
                xView.enSelectedCategory = (InGameMenu.SystemView.Categories)((Math.Min(iCategory, 4) + (xInput.Down.bPressed ? 1 : 4)) % 5);
                if (xView.enSelectedCategory == InGameMenu.SystemView.Categories.SaveAndQuit && CAS.GameMode == StateMaster.GameModes.RogueLike
                    && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && (CAS.RogueLikeSession.bInRun || CAS.RogueLikeSession.bInArenaPractice))
                    xView.enSelectedCategory = InGameMenu.SystemView.Categories.EndRun;
            }
            else if (xInput.Action.bPressed && xView.enSelectedCategory == InGameMenu.SystemView.Categories.EndRun)
            {
                // Every player dies through the menu (which the arrival in Arcadia reads back) and
                // the game over returns them; clients are told (message 42).
                xSoundSystem.PlayInterfaceCue("Menu_Confirmed");
                CAS.RogueLikeSession.bDiedThroughMenu = true;
                foreach (PlayerView xPlayer in new List<PlayerView>(dixPlayers.Values))
                    _Player_KillPlayer(xPlayer);
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    OutMessage xOut = _Network_CreateMessage(255);
                    xOut.Write((byte)42);
                    _Network_SendMessage(xOut, SequenceChannel.StateStuff_4);
                }
            }
            else if (xInput.Action.bPressed && xView.enSelectedCategory == InGameMenu.SystemView.Categories.SaveAndQuit)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Confirmed");
                if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                    _Saving_SaveRogueToFile();
                else
                    _Saving_DoTheAutoSaveBoom();
                xInGameMenu.Exit();
                _State_QuitSession(20);
            }
            else if (xInput.Action.bPressed)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Changed");
                xView.enMenuLevel = InGameMenu.SystemView.MenuLevel.Content;
                xView.iInContentPosition = 0;
                xGlobalData.xMainMenuData.xButtonToRebind = null;
            }
            else if (xInput.MenuBack.bPressed)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                xView.enMenuLevel = InGameMenu.SystemView.MenuLevel.Top;
                xInGameMenu.enCurrentView = InGameMenu.BaseView.Main;
            }
        }

        /// <summary>
        /// Leaves an open options page of the system tab for its category list: the picked full
        /// screen and zoom are set and the settings written, as the main menu's options do.
        /// </summary>
        public void _InGameMenu_System_LeaveOptions()
        {
            InGameMenu.SystemView xView = xInGameMenu.xSystemView;
            if (xView.enSelectedCategory == InGameMenu.SystemView.Categories.OptionsVideo)
                _Options_ApplyVideo(xView.enSelectedFullScreen, xView.iSelectedZoomLevel);
            xOptions.SaveText();
            xGlobalData.xMainMenuData.xButtonToRebind = null;
            xView.enMenuLevel = InGameMenu.SystemView.MenuLevel.Category;
        }

        /// <summary>
        /// The cursor moved by the arrows over iCount cells lying in rows of iColumns; at an edge it
        /// stays.
        /// </summary>
        private static int _InGameMenu_MoveInGrid(LocalInputHelper xInput, int iPos, int iCount, int iColumns)
        {
            int iNew = iPos;
            if (xInput.Right.bPressed && iPos % iColumns < iColumns - 1)
                iNew++;
            else if (xInput.Left.bPressed && iPos % iColumns > 0)
                iNew--;
            else if (xInput.Down.bPressed)
                iNew += iColumns;
            else if (xInput.Up.bPressed)
                iNew -= iColumns;
            return iNew >= 0 && iNew < iCount ? iNew : iPos;
        }

        /// <summary>
        /// The skill trees of the skills page's melee, magic and support categories, each tree's
        /// skills from left to right, as _InGameMenu_RenderSkills draws them: one- and two-handed
        /// above each other; fire, ice, earth and wind two by two; offensive, defensive and buffs
        /// above each other.
        /// </summary>
        static readonly SpellTypes[][][] aaaenSkillTrees = new SpellTypes[][][]
        {
            new SpellTypes[][]
            {
                new SpellTypes[] { SpellTypes._Skill_OneHanded_Stinger, SpellTypes._Skill_OneHanded_MillionStabs, SpellTypes._Skill_OneHanded_SpiritSlash, SpellTypes._Skill_OneHanded_ShadowClone, SpellTypes._Skill_OneHanded_QuickCounter },
                new SpellTypes[] { SpellTypes._Skill_TwoHanded_Overhead, SpellTypes._Skill_TwoHanded_Spin, SpellTypes._Skill_TwoHanded_Throw, SpellTypes._Skill_TwoHanded_Smash, SpellTypes._Skill_TwoHanded_BerserkMode },
            },
            new SpellTypes[][]
            {
                new SpellTypes[] { SpellTypes._Magic_Fire_Fireball, SpellTypes._Magic_Fire_Meteor, SpellTypes._Magic_Fire_Flamethrower },
                new SpellTypes[] { SpellTypes._Magic_Ice_IceSpikes, SpellTypes._Magic_Ice_IceNova, SpellTypes._Magic_Ice_FrostyFriend },
                new SpellTypes[] { SpellTypes._Magic_Earth_EarthSpike, SpellTypes._Magic_Earth_SummonPlant, SpellTypes._Magic_Earth_InsectSwarm },
                new SpellTypes[] { SpellTypes._Magic_Wind_ChainLightning, SpellTypes._Magic_Wind_SummonCloud, SpellTypes._Magic_Wind_StaticTouch },
            },
            new SpellTypes[][]
            {
                new SpellTypes[] { SpellTypes._Magic_Support_DeathMark, SpellTypes._Magic_Support_Stasis, SpellTypes._Magic_Support_Taunt },
                new SpellTypes[] { SpellTypes._Magic_Support_Blink, SpellTypes._Magic_Support_Focus, SpellTypes._Magic_Support_Barrier },
                new SpellTypes[] { SpellTypes._Magic_Support_BuffATK, SpellTypes._Magic_Support_BuffSPD, SpellTypes._Magic_Support_BuffDEF },
            },
        };

        /// <summary>
        /// The tree under the skills page's cursor: a skill tree, or a talent category's talents in
        /// their display order.
        /// </summary>
        private IList<SpellTypes> _InGameMenu_Skills_CurrentTree()
        {
            InGameMenu.SkillView xView = xInGameMenu.xSkillView;
            if (xView.enSelectedCategory == InGameMenu.SkillView.CategorySorting.GeneralTalents)
                return xView.lenGeneralTalentDisplayOrder;
            if (xView.enSelectedCategory == InGameMenu.SkillView.CategorySorting.MeleeTalents)
                return xView.lenMeleeTalentDisplayOrder;
            if (xView.enSelectedCategory == InGameMenu.SkillView.CategorySorting.MagicTalents)
                return xView.lenMagicTalentDisplayOrder;
            return aaaenSkillTrees[(int)xView.enSelectedCategory][xView.iSelectedTree];
        }

        /// <summary>
        /// The skills page: a category (Up/Down), then for skills a tree (the arrows; the magic
        /// trees lie two by two), then a skill or talent (the arrows; talents lie in rows of seven,
        /// general, or five). The action button offers to upgrade it with a point and, once learnt,
        /// to put it on a quick slot, picked on the equip page. A skill learnt for the first time
        /// also goes to the first empty quick slot, as a replay repeats it
        /// (Replay.PlaybackSpellLeveled).
        /// </summary>
        public void _InGameMenu_Skills_Interface(LocalInputHelper xInput)
        {
            InGameMenu.SkillView xView = xInGameMenu.xSkillView;
            xView.xPopup.StandardUpdate();
            bool bTalents = xView.enSelectedCategory >= InGameMenu.SkillView.CategorySorting.GeneralTalents;
            if (xView.enMenuLevel == InGameMenu.SkillView.MenuLevel.Category)
            {
                if (xInput.Up.bPressed || xInput.Down.bPressed)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Move");
                    xView.enSelectedCategory = (InGameMenu.SkillView.CategorySorting)(((int)xView.enSelectedCategory + (xInput.Down.bPressed ? 1 : 5)) % 6);
                }
                else if (xInput.Action.bPressed)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Changed");
                    xView.iSelectedTree = 0;
                    xView.iInTreePosition = 0;
                    xView.enMenuLevel = bTalents ? InGameMenu.SkillView.MenuLevel.InTree : InGameMenu.SkillView.MenuLevel.Tree;
                    xView.xSelectedSpell = SpellCodex.GetSpellDescription(_InGameMenu_Skills_CurrentTree()[0]);
                }
                else if (xInput.MenuBack.bPressed)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                    xView.enMenuLevel = InGameMenu.SkillView.MenuLevel.Top;
                    xInGameMenu.enCurrentView = InGameMenu.BaseView.Main;
                }
                return;
            }
            if (xView.enMenuLevel == InGameMenu.SkillView.MenuLevel.Tree)
            {
                int iTree = _InGameMenu_MoveInGrid(xInput, xView.iSelectedTree, aaaenSkillTrees[(int)xView.enSelectedCategory].Length,
                    xView.enSelectedCategory == InGameMenu.SkillView.CategorySorting.MagicSkills ? 2 : 1);
                if (iTree != xView.iSelectedTree)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Move");
                    xView.iSelectedTree = iTree;
                }
                else if (xInput.Action.bPressed)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Changed");
                    xView.iInTreePosition = 0;
                    xView.enMenuLevel = InGameMenu.SkillView.MenuLevel.InTree;
                    xView.xSelectedSpell = SpellCodex.GetSpellDescription(_InGameMenu_Skills_CurrentTree()[0]);
                }
                else if (xInput.MenuBack.bPressed)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                    xView.enMenuLevel = InGameMenu.SkillView.MenuLevel.Category;
                }
                return;
            }

            if (xView.xPopup.iPopupVariant >= 0)
            {
                // A closing popup takes no input.
                if (xView.xPopup.iPopupFade >= 0)
                    _InGameMenu_Skills_Popup(xInput, xView);
                return;
            }
            IList<SpellTypes> lenTree = _InGameMenu_Skills_CurrentTree();
            int iRow = !bTalents ? lenTree.Count : (xView.enSelectedCategory == InGameMenu.SkillView.CategorySorting.GeneralTalents ? 7 : 5);
            int iPos = _InGameMenu_MoveInGrid(xInput, xView.iInTreePosition, lenTree.Count, iRow);
            if (iPos != xView.iInTreePosition)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Move");
                xView.iInTreePosition = iPos;
                xView.xSelectedSpell = SpellCodex.GetSpellDescription(lenTree[iPos]);
            }
            else if (xInput.Action.bPressed)
            {
                SpellDescription xSpell = xView.xSelectedSpell;
                List<InGameMenu.PopupA.Options> lenOptions = xView.xPopup.lxOptionsToShow;
                lenOptions.Clear();
                if (xLocalPlayer.xViewStats.CanLevelSkill(xSpell) && !xSpell.IsMaxed(xLocalPlayer))
                    lenOptions.Add(InGameMenu.PopupA.Options.Upgrade);
                if (xSpell.bEquippable && xLocalPlayer.xViewStats.GetSkillLevel(xSpell.enSpellType) > 0)
                    lenOptions.Add(InGameMenu.PopupA.Options.EquipSkill);
                if (lenOptions.Count > 0)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Changed");
                    xView.xPopup.EnterPopup(0);
                }
            }
            else if (xInput.MenuBack.bPressed)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                xView.enMenuLevel = bTalents ? InGameMenu.SkillView.MenuLevel.Category : InGameMenu.SkillView.MenuLevel.Tree;
            }
        }

        /// <summary>
        /// The skills page's open popup: Upgrade spends a point on the skill, EquipSkill goes to
        /// the equip page's quick slots to pick one.
        /// </summary>
        private void _InGameMenu_Skills_Popup(LocalInputHelper xInput, InGameMenu.SkillView xView)
        {
            InGameMenu.PopupA xPopup = xView.xPopup;
            int iCount = xPopup.lxOptionsToShow.Count;
            if (xInput.Up.bPressed || xInput.Down.bPressed)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Move");
                xPopup.iPopupPosition = (xPopup.iPopupPosition + (xInput.Down.bPressed ? 1 : iCount - 1)) % iCount;
            }
            else if (xInput.Action.bPressed)
            {
                SpellTypes enSpell = xView.xSelectedSpell.enSpellType;
                if (xPopup.lxOptionsToShow[xPopup.iPopupPosition] == InGameMenu.PopupA.Options.Upgrade)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Confirmed");
                    bool bFirstLevel = xView.xSelectedSpell.bEquippable && xLocalPlayer.xViewStats.GetSkillLevel(enSpell) == 0;
                    _Skill_LevelUp(xLocalPlayer, enSpell);
                    Equipment.EquipSlot enSlot = bFirstLevel ? _Skill_LevelUp_TryFindEmptyQuickSlot() : Equipment.EquipSlot.Auto;
                    if (enSlot != Equipment.EquipSlot.Auto)
                        _Spell_Equipped(enSpell, enSlot, xLocalPlayer);
                }
                else
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Changed");
                    InGameMenu.EquipmentView xEquip = xInGameMenu.xEquipmentView;
                    xEquip.enEquipOverride = InGameMenu.EquipmentView.EquipOverride.QuickSlotSpell;
                    xEquip.iSelectedGroup = (int)InGameMenu.EquipmentView.EquipGroups.QuickSlots;
                    xEquip.bInGroup = true;
                    xEquip.iCursorPosition = 0;
                    xInGameMenu.enCurrentView = InGameMenu.BaseView.Equip;
                }
                xPopup.ExitPopup();
            }
            else if (xInput.MenuBack.bPressed)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                xPopup.ExitPopup();
            }
        }

        /// <summary>
        /// The equip page's gear slots by cursor, as _InGameMenu_RenderEquipment draws them in two
        /// rows of six: weapon, shield, armour, hat, weapon style, shield style; accessories A and
        /// B, shoes, facegear, hat style, facegear style.
        /// </summary>
        static readonly Equipment.EquipSlot[] aenEquipPageSlots = new Equipment.EquipSlot[]
        {
            Equipment.EquipSlot.Weapon, Equipment.EquipSlot.Shield, Equipment.EquipSlot.Armor, Equipment.EquipSlot.Hat, Equipment.EquipSlot.WeaponStyle, Equipment.EquipSlot.ShieldStyle,
            Equipment.EquipSlot.AccessoryA, Equipment.EquipSlot.AccessoryB, Equipment.EquipSlot.Shoes, Equipment.EquipSlot.Facegear, Equipment.EquipSlot.HatStyle, Equipment.EquipSlot.FacegearStyle,
        };

        /// <summary> The inventory category holding each of those slots' gear. </summary>
        static readonly InGameMenu.InventoryView.CategorySorting[] aenEquipPageCategories = new InGameMenu.InventoryView.CategorySorting[]
        {
            InGameMenu.InventoryView.CategorySorting.AllWeapons, InGameMenu.InventoryView.CategorySorting.Shields, InGameMenu.InventoryView.CategorySorting.Armor,
            InGameMenu.InventoryView.CategorySorting.Hats, InGameMenu.InventoryView.CategorySorting.AllWeapons, InGameMenu.InventoryView.CategorySorting.Shields,
            InGameMenu.InventoryView.CategorySorting.Accessories, InGameMenu.InventoryView.CategorySorting.Accessories, InGameMenu.InventoryView.CategorySorting.Shoes,
            InGameMenu.InventoryView.CategorySorting.Facegear, InGameMenu.InventoryView.CategorySorting.Hats, InGameMenu.InventoryView.CategorySorting.Facegear,
        };

        /// <summary> What the inventory page picks for (its equip override) for each of those slots. </summary>
        static readonly InGameMenu.InventoryView.EquipOverride[] aenEquipPageOverrides = new InGameMenu.InventoryView.EquipOverride[]
        {
            InGameMenu.InventoryView.EquipOverride.Weapons, InGameMenu.InventoryView.EquipOverride.Shield, InGameMenu.InventoryView.EquipOverride.Armor,
            InGameMenu.InventoryView.EquipOverride.Hat, InGameMenu.InventoryView.EquipOverride.WeaponsStyle, InGameMenu.InventoryView.EquipOverride.ShieldStyle,
            InGameMenu.InventoryView.EquipOverride.AccessoryA, InGameMenu.InventoryView.EquipOverride.AccessoryB, InGameMenu.InventoryView.EquipOverride.Shoes,
            InGameMenu.InventoryView.EquipOverride.Facegear, InGameMenu.InventoryView.EquipOverride.HatStyle, InGameMenu.InventoryView.EquipOverride.FacegearStyle,
        };

        /// <summary>
        /// The equip page: the gear or the quick slots (Up/Down), then a slot (the arrows). On gear
        /// the action button opens its options (the hat and facegear slots also list hide or show,
        /// not acted on here): EquipItem picks the piece on the inventory page, Remove takes it
        /// off, so it is only in the inventory again and its bonuses leave. While the skills or the inventory page puts a skill or
        /// an item on a quick slot (QuickSlotSpell, QuickSlotItem), the action button puts it on the slot under the cursor and back
        /// returns there; else on a quick slot it opens the slot's options, whose EquipItem picks a
        /// usable item on the inventory page.
        /// </summary>
        public void _InGameMenu_Equipment_Interface(LocalInputHelper xInput)
        {
            InGameMenu.EquipmentView xView = xInGameMenu.xEquipmentView;
            xView.xPopup.StandardUpdate();
            bool bPickForSkill = xView.enEquipOverride == InGameMenu.EquipmentView.EquipOverride.QuickSlotSpell;
            bool bPickForItem = xView.enEquipOverride == InGameMenu.EquipmentView.EquipOverride.QuickSlotItem;
            if (xView.xPopup.iPopupVariant >= 0)
            {
                if (xView.xPopup.iPopupFade >= 0)
                    _InGameMenu_Equipment_Popup(xInput, xView);
                return;
            }
            if (!xView.bInGroup)
            {
                if (xInput.Up.bPressed || xInput.Down.bPressed)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Move");
                    xView.iSelectedGroup = 1 - xView.iSelectedGroup;
                }
                else if (xInput.Action.bPressed)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Changed");
                    xView.bInGroup = true;
                    xView.iCursorPosition = 0;
                }
                else if (xInput.MenuBack.bPressed)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                    xInGameMenu.enCurrentView = InGameMenu.BaseView.Main;
                }
                return;
            }

            bool bGamepad = xInput_Game.enControlMode == LocalInputHelper.ControlMode.Gamepad360;
            int iPos = xView.iSelectedGroup == (int)InGameMenu.EquipmentView.EquipGroups.Weapons
                ? _InGameMenu_MoveInGrid(xInput, xView.iCursorPosition, 12, 6)
                : _InGameMenu_MoveInGrid(xInput, xView.iCursorPosition, bGamepad ? 12 : 10, bGamepad ? 4 : 5);
            if (iPos != xView.iCursorPosition)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Move");
                xView.iCursorPosition = iPos;
            }
            else if (xInput.Action.bPressed && xView.iSelectedGroup == (int)InGameMenu.EquipmentView.EquipGroups.Weapons)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Changed");
                bool bHeadgear = xView.iCursorPosition == 3 || xView.iCursorPosition >= 9;
                xView.xPopup.lxOptionsToShow.Clear();
                xView.xPopup.lxOptionsToShow.Add(InGameMenu.PopupA.Options.EquipItem);
                if (bHeadgear)
                    xView.xPopup.lxOptionsToShow.Add(InGameMenu.PopupA.Options.Hide);
                xView.xPopup.lxOptionsToShow.Add(InGameMenu.PopupA.Options.Remove);
                xView.xPopup.EnterPopup(bHeadgear ? 1 : 0);
            }
            else if (xInput.Action.bPressed && bPickForSkill && _InGameMenu_Equipment_GetAdjustedQuickslotSelection(xView.iCursorPosition) >= 0)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Confirmed");
                int iSlot = _InGameMenu_Equipment_GetAdjustedQuickslotSelection(xView.iCursorPosition);
                _Spell_Equipped(xInGameMenu.xSkillView.xSelectedSpell.enSpellType, Equipment.GetEquipSlotByNumber(iSlot + 1), xLocalPlayer);
                _InGameMenu_Equipment_BackToPicker();
            }
            else if (xInput.Action.bPressed && bPickForItem && _InGameMenu_Equipment_GetAdjustedQuickslotSelection(xView.iCursorPosition) >= 0)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Confirmed");
                InGameMenu.InventoryView xInventory = xInGameMenu.xInventoryView;
                _Item_Equipped(xInventory.lxSortedInventoryView[xInventory.iInventoryPosition].xItemDescription.enType, _InGameMenu_Equipment_SelectedSlot(), xLocalPlayer, true);
                _InGameMenu_Equipment_BackToPicker();
            }
            else if (xInput.Action.bPressed && !bPickForSkill && !bPickForItem && _InGameMenu_Equipment_GetAdjustedQuickslotSelection(xView.iCursorPosition) >= 0)
            {
                // A quick slot's options as _InGameMenu_RenderEquipment draws them (popup variant 2,
                // Rebind with the keyboard only).
                xSoundSystem.PlayInterfaceCue("Menu_Changed");
                xView.xPopup.lxOptionsToShow.Clear();
                xView.xPopup.lxOptionsToShow.AddRange(new InGameMenu.PopupA.Options[] { InGameMenu.PopupA.Options.EquipSkill, InGameMenu.PopupA.Options.EquipItem, InGameMenu.PopupA.Options.Move });
                if (xInput_Game.enControlMode == LocalInputHelper.ControlMode.Keyboard)
                    xView.xPopup.lxOptionsToShow.Add(InGameMenu.PopupA.Options.Rebind);
                xView.xPopup.lxOptionsToShow.Add(InGameMenu.PopupA.Options.Remove);
                xView.xPopup.EnterPopup(2);
            }
            else if (xInput.MenuBack.bPressed)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                xView.bInGroup = false;
                if (bPickForSkill || bPickForItem)
                    _InGameMenu_Equipment_BackToPicker();
            }
        }

        /// <summary>
        /// The equip page's open gear or quick slot popup: EquipItem opens the inventory page on
        /// the slot's category (a quick slot's: the usable items) to pick the piece, Remove empties
        /// the slot; a quick slot's other options are not acted on here.
        /// </summary>
        private void _InGameMenu_Equipment_Popup(LocalInputHelper xInput, InGameMenu.EquipmentView xView)
        {
            InGameMenu.PopupA xPopup = xView.xPopup;
            int iCount = xPopup.lxOptionsToShow.Count;
            int iGear = xView.iCursorPosition;
            if (xInput.Up.bPressed || xInput.Down.bPressed)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Move");
                xPopup.iPopupPosition = (xPopup.iPopupPosition + (xInput.Down.bPressed ? 1 : iCount - 1)) % iCount;
            }
            else if (xInput.Action.bPressed)
            {
                InGameMenu.PopupA.Options enOption = xPopup.lxOptionsToShow[xPopup.iPopupPosition];
                if (enOption == InGameMenu.PopupA.Options.Remove)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Confirmed");
                    _Item_Equipped(ItemCodex.ItemTypes.Null, _InGameMenu_Equipment_SelectedSlot(), xLocalPlayer, true);
                }
                else if (enOption == InGameMenu.PopupA.Options.EquipItem)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Changed");
                    InGameMenu.InventoryView xInventory = xInGameMenu.xInventoryView;
                    bool bQuickSlot = xView.iSelectedGroup == (int)InGameMenu.EquipmentView.EquipGroups.QuickSlots;
                    xInventory.enEquipOverride = bQuickSlot ? InGameMenu.InventoryView.EquipOverride.QuickSlot : aenEquipPageOverrides[iGear];
                    xInventory.enSelectedCategory = bQuickSlot ? InGameMenu.InventoryView.CategorySorting.Consumables : aenEquipPageCategories[iGear];
                    xInventory.enMenuLevel = InGameMenu.InventoryView.MenuLevel.Category;
                    _InGameMenu_SortInventoryView();
                    xInGameMenu.enCurrentView = InGameMenu.BaseView.Inventory;
                }
                xPopup.ExitPopup();
            }
            else if (xInput.MenuBack.bPressed)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                xPopup.ExitPopup();
            }
        }

        /// <summary>
        /// The crafting page: a category is picked from the list (Up/Down), then a recipe from the
        /// rows (Up/Down) and its result or an ingredient (Left/Right), as _InGameMenu_RenderCrafting
        /// draws them from the inventory view's recipe cursor; the action button opens the recipe's
        /// popup (CraftPopup).
        /// </summary>
        public void _InGameMenu_Crafting_Interface(LocalInputHelper xInput)
        {
            InGameMenu.CraftingView xView = xInGameMenu.xCraftingView;
            InGameMenu.InventoryView xCursor = xInGameMenu.xInventoryView;
            xView.xPopup.StandardUpdate();
            if (xView.enMenuLevel == InGameMenu.CraftingView.MenuLevel.Category)
            {
                int iCategory = (int)xView.enSelectedCategory;
                if (xInput.Up.bPressed || xInput.Down.bPressed)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Move");
                    xView.enSelectedCategory = (InGameMenu.CraftingView.CategorySorting)((iCategory + (xInput.Down.bPressed ? 1 : 12)) % 13);
                    _InGameMenu_SortCraftingView();
                }
                else if (xInput.Action.bPressed && xView.lxSortedCraftingView.Count > 0)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Changed");
                    xView.enMenuLevel = InGameMenu.CraftingView.MenuLevel.Inventory;
                    xCursor.iInRecipePosition = 0;
                    xCursor.iRecipeScrollOffset = 0;
                    xCursor.iInRecipeHorizontalPosition = 0;
                }
                else if (xInput.MenuBack.bPressed)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                    xView.enMenuLevel = InGameMenu.CraftingView.MenuLevel.Top;
                    xInGameMenu.enCurrentView = InGameMenu.BaseView.Main;
                }
                return;
            }
            if (xView.enMenuLevel == InGameMenu.CraftingView.MenuLevel.CraftPopup)
            {
                if (xView.xPopup.iPopupFade >= 0)
                    _InGameMenu_Crafting_Popup(xInput, xView);
                return;
            }

            List<Crafting.CraftSystem.DisplayRecipe> lxRecipes = xView.lxSortedCraftingView;
            int iPos = xCursor.iInRecipePosition + (xInput.Down.bPressed ? 1 : 0) - (xInput.Up.bPressed ? 1 : 0);
            int iHorizontal = xCursor.iInRecipeHorizontalPosition + (xInput.Right.bPressed ? 1 : 0) - (xInput.Left.bPressed ? 1 : 0);
            if (iPos != xCursor.iInRecipePosition && iPos >= 0 && iPos < lxRecipes.Count)
            {
                // Four rows show; the cursor keeps the column it had where the new recipe has it.
                xSoundSystem.PlayInterfaceCue("Menu_Move");
                xCursor.iInRecipePosition = iPos;
                xCursor.iRecipeScrollOffset = Math.Min(Math.Max(xCursor.iRecipeScrollOffset, iPos - 3), iPos);
                xCursor.iInRecipeHorizontalPosition = Math.Min(xCursor.iInRecipeHorizontalPosition, lxRecipes[iPos].lxIngredientsAsList.Count);
            }
            else if (iHorizontal != xCursor.iInRecipeHorizontalPosition && iHorizontal >= 0 && iHorizontal <= lxRecipes[xCursor.iInRecipePosition].lxIngredientsAsList.Count)
            {
                // Column 0 is the result, 1 onward the ingredients.
                xSoundSystem.PlayInterfaceCue("Menu_Move");
                xCursor.iInRecipeHorizontalPosition = iHorizontal;
            }
            else if (xInput.Action.bPressed)
            {
                Crafting.CraftSystem.DisplayRecipe xRecipe = lxRecipes[xCursor.iInRecipePosition];
                List<InGameMenu.PopupA.Options> lenOptions = xView.xPopup.lxOptionsToShow;
                lenOptions.Clear();
                if (xRecipe.fFinishPercentage >= 1f)
                    lenOptions.Add(InGameMenu.PopupA.Options.Craft);
                bool bTracked = xHUD.xTrackedRecipe != null && xHUD.xTrackedRecipe.xRecipe.xItemDescription.enType == xRecipe.xRecipe.xItemDescription.enType;
                lenOptions.Add(bTracked ? InGameMenu.PopupA.Options.UnTrack : InGameMenu.PopupA.Options.Track);
                xSoundSystem.PlayInterfaceCue("Menu_Changed");
                xView.xPopup.EnterPopup(0);
                xView.enMenuLevel = InGameMenu.CraftingView.MenuLevel.CraftPopup;
            }
            else if (xInput.MenuBack.bPressed)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                xView.enMenuLevel = InGameMenu.CraftingView.MenuLevel.Category;
            }
        }

        /// <summary>
        /// The crafting page's recipe popup: Craft makes the recipe (all its ingredients owned)
        /// and lists the recipes again with the cursor kept on it, Track or UnTrack puts the
        /// recipe on the HUD or takes it off.
        /// </summary>
        private void _InGameMenu_Crafting_Popup(LocalInputHelper xInput, InGameMenu.CraftingView xView)
        {
            InGameMenu.PopupA xPopup = xView.xPopup;
            InGameMenu.InventoryView xCursor = xInGameMenu.xInventoryView;
            int iCount = xPopup.lxOptionsToShow.Count;
            if (xInput.Up.bPressed || xInput.Down.bPressed)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Move");
                xPopup.iPopupPosition = (xPopup.iPopupPosition + (xInput.Down.bPressed ? 1 : iCount - 1)) % iCount;
            }
            else if (xInput.Action.bPressed)
            {
                Crafting.CraftSystem.DisplayRecipe xRecipe = xView.lxSortedCraftingView[xCursor.iInRecipePosition];
                InGameMenu.PopupA.Options enOption = xPopup.lxOptionsToShow[xPopup.iPopupPosition];
                if (enOption == InGameMenu.PopupA.Options.Craft)
                {
                    xSoundSystem.PlayInterfaceCue("Buy_item");
                    _Crafting_CraftThatShit(xRecipe.xRecipe);
                    _InGameMenu_SortCraftingView();
                    int iNewPos = xView.lxSortedCraftingView.FindIndex(x => x.xRecipe == xRecipe.xRecipe);
                    xCursor.iInRecipePosition = iNewPos >= 0 ? iNewPos : Math.Max(0, Math.Min(xCursor.iInRecipePosition, xView.lxSortedCraftingView.Count - 1));
                    xCursor.iRecipeScrollOffset = Math.Min(Math.Max(xCursor.iRecipeScrollOffset, xCursor.iInRecipePosition - 3), xCursor.iInRecipePosition);
                    xCursor.iInRecipeHorizontalPosition = 0;
                }
                else
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Confirmed");
                    bool bTrack = enOption == InGameMenu.PopupA.Options.Track;
                    xHUD.xTrackedRecipe = bTrack ? xRecipe : null;
                    xHUD.bRecipeTracked = bTrack;
                }
                xPopup.ExitPopup();
                xView.enMenuLevel = xView.lxSortedCraftingView.Count > 0 ? InGameMenu.CraftingView.MenuLevel.Inventory : InGameMenu.CraftingView.MenuLevel.Category;
            }
            else if (xInput.MenuBack.bPressed)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                xPopup.ExitPopup();
                xView.enMenuLevel = InGameMenu.CraftingView.MenuLevel.Inventory;
            }
        }

        /// <summary>
        /// The number of entries the journal lists for its selected category, as
        /// _InGameMenu_RenderJournal draws them.
        /// </summary>
        private int _InGameMenu_Journal_ContentCount()
        {
            InGameMenu.JournalView.Categories enCategory = xInGameMenu.xJournalView.enSelectedCategory;
            if (enCategory == InGameMenu.JournalView.Categories.ActiveQuests)
                return xLocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Count;
            if (enCategory == InGameMenu.JournalView.Categories.CompletedQuests)
                return xLocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Count;
            if (enCategory == InGameMenu.JournalView.Categories.Maps)
                return xLocalPlayer.xJournalInfo.lxTreasureMaps.Count;
            if (enCategory == InGameMenu.JournalView.Categories.CodexAchievements)
                return (CAS.GameMode == StateMaster.GameModes.RogueLike ? Trophies.lxSortedTrophies_ArcadeMode : Trophies.lxSortedTrophies).Count;
            if (enCategory == InGameMenu.JournalView.Categories.CodexEnemies)
                return EnemyCodex.lxSortedDescriptions.Count;
            return EnemyCodex.lxSortedCardEntries.Count;
        }

        /// <summary>
        /// The journal page: a category is picked from the list (Up/Down), then an entry of it: a
        /// quest, map, trophy or enemy from the rows, a card from the album's two columns; on an
        /// enemy, trophy or map Left/Right pick its loot slots or its reward. The action button
        /// opens the details of a quest, a map, a known enemy or a card; on a map's details it reads
        /// the map.
        /// </summary>
        public void _InGameMenu_Journal_Interface(LocalInputHelper xInput)
        {
            InGameMenu.JournalView xView = xInGameMenu.xJournalView;
            InGameMenu.JournalView.Categories enCategory = xView.enSelectedCategory;
            if (xView.enMenuLevel == InGameMenu.JournalView.MenuLevel.Category)
            {
                if (xInput.Up.bPressed || xInput.Down.bPressed)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Move");
                    xView.enSelectedCategory = (InGameMenu.JournalView.Categories)(((int)enCategory + (xInput.Down.bPressed ? 1 : 5)) % 6);
                }
                else if (xInput.Action.bPressed && _InGameMenu_Journal_ContentCount() > 0)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Changed");
                    xView.enMenuLevel = InGameMenu.JournalView.MenuLevel.Content;
                    xView.iInContentPosition = 0;
                    xView.iInContentSubPosition = 0;
                    xView.iScrollOffsetTopContent = 0;
                }
                else if (xInput.MenuBack.bPressed)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                    xView.enMenuLevel = InGameMenu.JournalView.MenuLevel.Top;
                    xInGameMenu.enCurrentView = InGameMenu.BaseView.Main;
                }
                return;
            }
            if (xView.enMenuLevel == InGameMenu.JournalView.MenuLevel.Details)
            {
                // A quest's or an enemy's details scroll while Up/Down is held, 3 px a frame as the
                // lobby chat does (picked); their render keeps the offset within the content.
                if (enCategory != InGameMenu.JournalView.Categories.Maps && enCategory != InGameMenu.JournalView.Categories.CardAlbum && (xInput.Up.bDown || xInput.Down.bDown))
                {
                    xView.iScrollOffsetDetailContent += xInput.Down.bDown ? 3 : -3;
                }
                if (xInput.MenuBack.bPressed)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                    xView.enMenuLevel = InGameMenu.JournalView.MenuLevel.Content;
                    xView.iScrollOffsetDetailContent = 0;
                }
                else if (xInput.Action.bPressed && enCategory == InGameMenu.JournalView.Categories.Maps)
                {
                    // A shown map is read: the menu closes and the player takes the reading pose
                    // (69), whose callback digs; a client's host shows the pose (message 63, 0).
                    xInGameMenu.Exit();
                    xLocalPlayer.xEntity.xRenderComponent.SwitchAnimation(69, Animation.CancelOptions.IgnoreIfPlaying);
                    if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                    {
                        OutMessage xMessage = _Network_CreateMessage();
                        xMessage.Write(NetworkMessage.MessageTypes.PlayerReadingTreasureMap);
                        xMessage.Write((byte)0);
                        _Network_SendMessage(xMessage, SequenceChannel.RandomAndUncommon_12);
                    }
                }
                return;
            }

            // Four rows show; the album shows them two cards a row.
            int iColumns = enCategory == InGameMenu.JournalView.Categories.CardAlbum ? 2 : 1;
            int iPos = _InGameMenu_MoveInGrid(xInput, xView.iInContentPosition, _InGameMenu_Journal_ContentCount(), iColumns);
            // An enemy's row has up to four loot slots after it, a trophy or map its reward button.
            int iSubPositions = 0;
            if (enCategory == InGameMenu.JournalView.Categories.CodexEnemies)
                iSubPositions = Math.Min(4, EnemyCodex.lxSortedDescriptions[xView.iInContentPosition].lxLootTable.Count);
            else if (enCategory == InGameMenu.JournalView.Categories.CodexAchievements)
                iSubPositions = (CAS.GameMode == StateMaster.GameModes.RogueLike ? Trophies.lxSortedTrophies_ArcadeMode : Trophies.lxSortedTrophies)[xView.iInContentPosition].xReward != null ? 1 : 0;
            else if (enCategory == InGameMenu.JournalView.Categories.Maps)
                iSubPositions = xLocalPlayer.xJournalInfo.lxTreasureMaps[xView.iInContentPosition].xReward != null ? 1 : 0;
            int iSub = xView.iInContentSubPosition + (xInput.Right.bPressed ? 1 : 0) - (xInput.Left.bPressed ? 1 : 0);
            bool bKnownEnemy = enCategory == InGameMenu.JournalView.Categories.CodexEnemies
                && xLocalPlayer.xJournalInfo.henKnownEnemies.Contains(EnemyCodex.lxSortedDescriptions[xView.iInContentPosition].enType);
            if (iPos != xView.iInContentPosition)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Move");
                xView.iInContentPosition = iPos;
                xView.iInContentSubPosition = 0;
                xView.iScrollOffsetTopContent = Math.Min(Math.Max(xView.iScrollOffsetTopContent, iPos / iColumns - 3), iPos / iColumns);
            }
            else if (iColumns == 1 && iSub != xView.iInContentSubPosition && iSub >= 0 && iSub <= iSubPositions)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Move");
                xView.iInContentSubPosition = iSub;
            }
            else if (xInput.Action.bPressed && enCategory != InGameMenu.JournalView.Categories.CodexAchievements
                && (enCategory != InGameMenu.JournalView.Categories.CodexEnemies || bKnownEnemy))
            {
                xSoundSystem.PlayInterfaceCue("Menu_Changed");
                xView.enMenuLevel = InGameMenu.JournalView.MenuLevel.Details;
                xView.iScrollOffsetDetailContent = 0;
                if (bKnownEnemy)
                {
                    // The details' sprite header: the enemy's sheet as one still animation, the
                    // way EnemyCodex.GetEnemyInstance first shows it, on the codex frame.
                    EnemyDescription xDesc = EnemyCodex.lxSortedDescriptions[xView.iInContentPosition];
                    Microsoft.Xna.Framework.Graphics.Texture2D txSprite = InGameMenu.contTempAssetManager.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/" + xDesc.enType.ToString());
                    int iCell = (int)xDesc.v2ApproximateSize.X * 2;
                    xView.xEnemyCharSprite.dixAnimations[0] = new Animation(0, AnimationDirection.Down, txSprite, new Microsoft.Xna.Framework.Vector2(iCell / 2, iCell - 4), 6, 1, iCell, iCell);
                    xView.xEnemyCharSprite.iActiveAnimation = 0;
                    xView.xEnemyCharBackground = InGameMenu.txJournal_Enemycontent_BGFrame;
                }
            }
            else if (xInput.MenuBack.bPressed)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                xView.enMenuLevel = InGameMenu.JournalView.MenuLevel.Category;
            }
        }

        /// <summary>
        /// The map page: the arrows move between its locations (Right and Down to the next, Left
        /// and Up to the one before).
        /// </summary>
        public void _InGameMenu_Map_Interface(LocalInputHelper xInput)
        {
            InGameMenu.MapView xView = xInGameMenu.xMapView;
            int iLocations = Enum.GetValues(typeof(InGameMenu.MapView.Locations)).Length;
            if (xInput.Right.bPressed || xInput.Down.bPressed || xInput.Left.bPressed || xInput.Up.bPressed)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Move");
                bool bNext = xInput.Right.bPressed || xInput.Down.bPressed;
                xView.enSelectedLocation = (InGameMenu.MapView.Locations)(((int)xView.enSelectedLocation + (bNext ? 1 : iLocations - 1)) % iLocations);
            }
            else if (xInput.MenuBack.bPressed)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                xView.enMenuLevel = InGameMenu.MapView.MenuLevel.Top;
                xInGameMenu.enCurrentView = InGameMenu.BaseView.Main;
            }
        }

        /// <summary> The equip page's slot under the cursor: its gear slot, or in the quick slots the quick slot. </summary>
        private Equipment.EquipSlot _InGameMenu_Equipment_SelectedSlot()
        {
            InGameMenu.EquipmentView xView = xInGameMenu.xEquipmentView;
            if (xView.iSelectedGroup == (int)InGameMenu.EquipmentView.EquipGroups.QuickSlots)
                return Equipment.GetEquipSlotByNumber(_InGameMenu_Equipment_GetAdjustedQuickslotSelection(xView.iCursorPosition) + 1);
            return aenEquipPageSlots[xView.iCursorPosition];
        }

        /// <summary> Ends the equip page's quick slot pick for the skills or the inventory page and returns there. </summary>
        private void _InGameMenu_Equipment_BackToPicker()
        {
            InGameMenu.EquipmentView xView = xInGameMenu.xEquipmentView;
            xInGameMenu.enCurrentView = xView.enEquipOverride == InGameMenu.EquipmentView.EquipOverride.QuickSlotItem ? InGameMenu.BaseView.Inventory : InGameMenu.BaseView.Skills;
            xView.enEquipOverride = InGameMenu.EquipmentView.EquipOverride.None;
            xView.bInGroup = false;
            xView.iSelectedGroup = (int)InGameMenu.EquipmentView.EquipGroups.Weapons;
            xView.iCursorPosition = 0;
        }

        /// <summary> Ends the inventory page's pick for an equip page slot and returns there. </summary>
        private void _InGameMenu_Inventory_BackToEquipment()
        {
            xInGameMenu.xInventoryView.enEquipOverride = InGameMenu.InventoryView.EquipOverride.None;
            xInGameMenu.xInventoryView.enMenuLevel = InGameMenu.InventoryView.MenuLevel.Top;
            xInGameMenu.enCurrentView = InGameMenu.BaseView.Equip;
        }
    }
}
