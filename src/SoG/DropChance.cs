using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SoG
{
    /// <summary>
    /// One loot table entry: the item, its chance per roll out of 100000 and the number of rolls.
    /// </summary>
    public class DropChance
    {
        public int iChance;
        public ItemCodex.ItemTypes enItemToDrop;
        public int iRolls;

        public DropChance(int iChance, ItemCodex.ItemTypes enItemToDrop, int iRolls)
        {
            this.iChance = iChance;
            this.enItemToDrop = enItemToDrop;
            this.iRolls = iRolls;
        }
    }

    /// <summary>
    /// Loot rolled ahead of time (so it can be sent to clients): item ID, type and fly direction.
    /// </summary>
    public class PreSeededLoot
    {
        public ushort iID;
        public ItemCodex.ItemTypes enItem;
        public Vector2 v2Direction;

        public PreSeededLoot(ushort iID, ItemCodex.ItemTypes enItem, Vector2 v2Direction)
        {
            this.iID = iID;
            this.enItem = enItem;
            this.v2Direction = v2Direction;
        }

        /// <summary>
        /// Rolls every entry of the table like an enemy death does, giving each hit the next item ID
        /// and a random direction; at most iMaxLoot items are produced.
        /// </summary>
        public static List<PreSeededLoot> GenerateListFromDropTable(List<DropChance> lxTable, Random xRandom, int iMaxLoot)
        {
            List<PreSeededLoot> lxLoot = new List<PreSeededLoot>();
            foreach (DropChance xDrop in lxTable)
            {
                for (int i = 0; i < xDrop.iRolls && lxLoot.Count < iMaxLoot; i++)
                {
                    if (xRandom.Next(100000) < xDrop.iChance)
                    {
                        lxLoot.Add(new PreSeededLoot(Item.iIDPool++, xDrop.enItemToDrop, new Vector2((float)(xRandom.NextDouble() * 2.0 - 1.0), (float)(xRandom.NextDouble() * 2.0 - 1.0))));
                    }
                }
            }
            return lxLoot;
        }
    }
}
