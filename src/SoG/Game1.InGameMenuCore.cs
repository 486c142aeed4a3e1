using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Fills xInGameMenu.xPreviewPair with the local player's comparison for this item; Auto
        /// lets the pair pick the slot from the item's category.
        /// </summary>
        public void _InGameMenu_Inventory_NewItemToPreview(ItemDescription xItem, Equipment.EquipSlot enSlot = Equipment.EquipSlot.Auto)
        {
            xInGameMenu.xPreviewPair = new Inventory.PreviewPair(xLocalPlayer, xItem, enSlot);
        }

        /// <summary>
        /// The money one refunded skill point costs; it grows with the player's level.
        /// </summary>
        public int _InGameMenu_Skills_GetRefundCost()
        {
            return xLocalPlayer.xViewStats.iLevel * 10;
        }

        /// <summary>
        /// Turns an equipment-view cursor cell into a zero-based quick slot, or -1 for the attack
        /// cell and -2 for the shield cell. The keyboard grid is the slots in order; the gamepad
        /// has its face-button cluster (cells 0-3, X A Y B) followed by slots 3-10 in cells 4-11.
        /// </summary>
        public int _InGameMenu_Equipment_GetAdjustedQuickslotSelection(int iCursorPosition)
        {
            if (xInput_Game.enControlMode != LocalInputHelper.ControlMode.Gamepad360)
                return iCursorPosition;
            if (iCursorPosition >= 4)
                return iCursorPosition - 2;
            Func<GameButton, int> GetCell = xButton => xButton.Button == Buttons.A ? 1 : xButton.Button == Buttons.Y ? 2 : xButton.Button == Buttons.B ? 3 : 0;
            if (GetCell(xInput_Game.Attack) == iCursorPosition)
                return -1;
            if (GetCell(xInput_Game.Shield) == iCursorPosition)
                return -2;
            if (GetCell(xInput_Game.Spell01) == iCursorPosition)
                return 0;
            if (GetCell(xInput_Game.Spell02) == iCursorPosition)
                return 1;
            return -1;
        }

        /// <summary>
        /// The menu input's button that stands where the given game input button stands.
        /// </summary>
        public GameButton _Options_GetButtonMenuSister(GameButton xGameButton)
        {
            return xInput_Menu.lxAllButtons[xInput_Game.lxAllButtons.IndexOf(xGameButton)];
        }

        /// <summary>
        /// Uses up the recipe's ingredients from the local player's inventory and gives the
        /// crafted item, which counts toward the crafting trophy.
        /// </summary>
        public void _Crafting_CraftThatShit(Crafting.CraftSystem.CraftingRecipe xRecipe)
        {
            foreach (KeyValuePair<ItemDescription, ushort> kvp in xRecipe.dxiIngredientList)
                xLocalPlayer.xInventory.RemoveItem(kvp.Key.enType, kvp.Value);
            _Item_PickUp(xRecipe.xItemDescription.enType, xLocalPlayer, 1, false);
            xLocalPlayer.xJournalInfo.henUniqueCraftedItems.Add(xRecipe.xItemDescription.enType);
            _Trophies_CheckTrophy(Trophies.TrophyTypes.Crafting01);
        }

        /// <summary>
        /// Puts an item in the local player's quick slot iSlot (1-10). With bOnlyIfEmpty a taken
        /// slot is left alone, and then with bElseFirstEmpty the first empty slot is used.
        /// </summary>
        public bool _Item_TryToSetItemInQuickslot(ItemCodex.ItemTypes enItem, int iSlot, bool bOnlyIfEmpty, bool bElseFirstEmpty)
        {
            Equipment xEquipment = xLocalPlayer.xEquipment;
            if (bOnlyIfEmpty && xEquipment.GetQuickSlotByNumber(iSlot).enType != Equipment.QuickSlot.Type.Null)
            {
                if (!bElseFirstEmpty)
                    return false;
                iSlot = Enumerable.Range(1, 10).FirstOrDefault(i => xEquipment.GetQuickSlotByNumber(i).enType == Equipment.QuickSlot.Type.Null);
                if (iSlot == 0)
                    return false;
            }
            _Item_QuickItemEquip(enItem, Equipment.GetEquipSlotByNumber(iSlot), xLocalPlayer);
            return true;
        }

        /// <summary>
        /// After the items moved this frame: a spewed coin that has come down makes its sound once.
        /// </summary>
        public void _Item_UpdatePostFall()
        {
            foreach (Item xItem in dixItemList.Values.Concat(dixLocalItemList.Values))
            {
                if (xItem.bMakeCoinSound && xItem.iFrameCount >= Item.iFlightFrames)
                {
                    xItem.bMakeCoinSound = false;
                    xSoundSystem.PlayCue("coinpickup01", xItem.xTransform.v2Pos);
                }
            }
        }
    }
}
