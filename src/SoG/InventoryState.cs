/*
 * Holds plain inventory data with no methods: a map from item type to an integer, three item-type
 * lists, and three integer selections that callers must keep consistent.
 */
using System;
using System.Collections.Generic;

namespace SoG
{
    public class InventoryState
    {
        public Dictionary<ItemCodex.ItemTypes, int> deniSortedInventory = new Dictionary<ItemCodex.ItemTypes, int>();
        public List<ItemCodex.ItemTypes> lenHats = new List<ItemCodex.ItemTypes>();
        public List<ItemCodex.ItemTypes> lenFacegear = new List<ItemCodex.ItemTypes>();
        public List<ItemCodex.ItemTypes> lenWeapons = new List<ItemCodex.ItemTypes>();
        /// <summary>
        /// Selections start at -1, outside any list's index range.
        /// </summary>
        public Int32 iHatSelection = -1;
        public Int32 iFacegearSelection = -1;
        public Int32 iWeaponSelection = -1;
    }
}
