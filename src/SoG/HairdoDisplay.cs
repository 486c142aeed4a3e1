/*
 * Holds the data a store entry shows for a hairdo: the item type, an icon texture and a cost. The
 * only constructor assigns all three, so the initializer value of 100 for iCost is always
 * overwritten by the argument passed in.
 */
using System.Windows;
using System.Windows.Media.Animation;

using System.IO.Compression;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Xact;
using Microsoft.Xna.Framework.Media;


using Lidgren.Network;

namespace SoG
{
    /// <summary>
    /// A class used by the store for clarifying information
    /// </summary>
    public class HairdoDisplay//Declaration
    {
        public HairdoDisplay(ItemCodex.ItemTypes enType, Texture2D txDisplayIcon, int iCost)
        {
            this.enType = enType;
            this.txDisplayImage = txDisplayIcon;
            this.iCost = iCost;
        }

        public ItemCodex.ItemTypes enType;
        public Texture2D txDisplayImage;
        public int iCost = 100;
    }
}
