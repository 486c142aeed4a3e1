/*
 * Holds the drawing data for a face-gear item: flags that control layering over the hat, over the
 * hair or behind the character, plus textures and render offsets. Every array has four entries,
 * and the class sits on EquipmentInfo with an empty first base argument.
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
    public class FacegearInfo : EquipmentInfo//Declaration
    {
        public bool[] abOverHat = new bool[4];
        public bool[] abOverHair = new bool[4];
        public bool[] abBehindCharacter = new bool[4];

        public Microsoft.Xna.Framework.Graphics.Texture2D[] atxTextures = new Texture2D[4];//Textures
        public Vector2[] av2RenderOffsets = new Vector2[4];//Render Management

        public FacegearInfo(ItemCodex.ItemTypes p_enItemType)
            : base("", p_enItemType)
        {

        }
    }
}
