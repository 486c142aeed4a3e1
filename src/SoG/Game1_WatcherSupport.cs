namespace SoG
{
    public partial class Game1
    {
        /// <summary>
        /// Fills xInGameMenu.xPreviewPair with the local player's comparison against the item, for
        /// the given slot (Auto picks it from the item's category).
        /// </summary>
        public void _InGameMenu_Inventory_NewItemToPreview(ItemDescription xItem, Equipment.EquipSlot enSlot = Equipment.EquipSlot.Auto)
        {
            xInGameMenu.xPreviewPair = new Inventory.PreviewPair(xLocalPlayer, xItem, enSlot);
        }

        /// <summary>The local player holds up the fish caught for Haddock (the item-get display).</summary>
        public void _Fishing_ShowFishToHaddock(ItemCodex.ItemTypes enFish)
        {
            _Item_CreateItemGetWatcher(xLocalPlayer, enFish);
        }
    }
}
