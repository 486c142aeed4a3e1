using System;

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
            else if (xInput.MenuBack.bPressed)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                xMenu.enCurrentView = InGameMenu.BaseView.Main;
            }
        }

        /// <summary>
        /// The inventory page: a category is picked from the list (Up/Down), then an item from the
        /// grid of five a row; the action button puts on a piece of equipment.
        /// </summary>
        public void _InGameMenu_Inventory_Interface(LocalInputHelper xInput)
        {
            InGameMenu.InventoryView xView = xInGameMenu.xInventoryView;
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
                if (xItem.IsEquippable())
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Confirmed");
                    _Item_Equipped(xItem.enType, xLocalPlayer, true);
                }
            }
            else if (xInput.MenuBack.bPressed)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                xView.enMenuLevel = InGameMenu.InventoryView.MenuLevel.Category;
            }
        }

        /// <summary>
        /// The system page's category list; Save and Quit saves the session, closes the menu and
        /// fades out to the main menu.
        /// </summary>
        public void _InGameMenu_System_Interface(LocalInputHelper xInput)
        {
            InGameMenu.SystemView xView = xInGameMenu.xSystemView;
            int iCategory = (int)xView.enSelectedCategory;
            if (xInput.Up.bPressed || xInput.Down.bPressed)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Move");
                xView.enSelectedCategory = (InGameMenu.SystemView.Categories)((iCategory + (xInput.Down.bPressed ? 1 : 4)) % 5);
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
            else if (xInput.MenuBack.bPressed)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                xView.enMenuLevel = InGameMenu.SystemView.MenuLevel.Top;
                xInGameMenu.enCurrentView = InGameMenu.BaseView.Main;
            }
        }
    }
}
