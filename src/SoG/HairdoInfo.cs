/*
 * Holds the drawing data for a hairdo item: four-entry arrays of textures and render offsets, plus
 * two four-entry sets of alternate textures for the bottom and for the top and sides. The bNoTop
 * flag is stored alongside them. Like the other equipment info types, it passes an empty first
 * argument to EquipmentInfo.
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
    public class HairdoInfo : EquipmentInfo//Declaration
    {
        public bool bNoTop;

        public Microsoft.Xna.Framework.Graphics.Texture2D[] atxObstructedAlternatesBot = new Texture2D[4];
        public Microsoft.Xna.Framework.Graphics.Texture2D[] atxObstructedAlternatesTopSides = new Texture2D[4];
        public Microsoft.Xna.Framework.Graphics.Texture2D[] atxTextures = new Texture2D[4];//Graphic Management
        public Vector2[] av2RenderOffsets = new Vector2[4];//Render Management

        public HairdoInfo(ItemCodex.ItemTypes p_enItemType)
            : base("", p_enItemType)
        {

        }
    }
}
