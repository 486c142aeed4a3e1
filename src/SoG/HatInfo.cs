/*
 * Holds the drawing data for a hat. A VisualSet bundles four-entry textures, offsets and layering
 * flags with flags for which parts of the hair the hat obstructs. A hat has a default set, and can
 * have alternate sets keyed by hairdo item type, along with flags for hiding the hair and for
 * taking a double slot. Update does nothing here but is virtual.
 */
using System.Collections.Generic;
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
    public class HatInfo : EquipmentInfo//Declaration
    {
        public class VisualSet
        {
            public Texture2D[] atxTextures = new Texture2D[4];
            public Vector2[] av2RenderOffsets = new Vector2[4];
            public bool[] abBehindCharacter = new bool[4];
            public bool bObstructsTop;
            public bool bObstructsSides;
            public bool bObstructsBottom;
            public bool[] abUnderHair = new bool[4];
            public bool bAnimated = false;
        }
        public VisualSet xDefaultSet = new VisualSet();
        public Dictionary<ItemCodex.ItemTypes, VisualSet> denxAlternateVisualSets = new Dictionary<ItemCodex.ItemTypes, VisualSet>();

        public bool bHideHair;

        public bool bDoubleSlot;
        public HatInfo(ItemCodex.ItemTypes p_enItemType)
            : base("", p_enItemType)
        {

        }
        public virtual void Update(float fDeltaTick)
        {
        }

        /// <summary>
        /// Returns the alternate set for the hairdo if one is registered, and otherwise the default
        /// set. A hairdo without an entry never causes an error.
        /// </summary>
        public VisualSet GetCurrentSet(ItemCodex.ItemTypes enHairdo)
        {
            if (denxAlternateVisualSets.ContainsKey(enHairdo))
            {
                return denxAlternateVisualSets[enHairdo];
            }
            return xDefaultSet;
        }
    }
}
