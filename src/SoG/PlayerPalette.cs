/*
 * Loads palette textures from content and turns each into a Vector4 color array, keyed by enum
 * value in static tables, and stores preset ClothingSets that record one color choice per body
 * part. Init must run before GetSet or GetSetCount, since the set table and list stay empty until
 * then. Running Init a second time throws, because Dictionary.Add rejects the duplicate keys.
 * ClothingSet writes and reads itself as six bytes, and GetSet hands out copies of the stored
 * presets.
 */
using Steamworks;
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Resources;
using System.IO;

namespace SoG
{
    public class PlayerPalette
    {
        /// <summary>
        /// ClothingSet serializes these byte values 0..5, so the order of the members is part of
        /// the stored data.
        /// </summary>
        public enum SkinColors : byte
        {
            c01,
            c02,
            c03,
            c04,
            c05,
            c06,
        }

        /// <summary>
        /// This enum also keys the shirt, pants and hair palettes. Init loads one texture per
        /// member, by the member's name, for each of the four parts, so each of the 30 members
        /// needs a matching asset in all four folders.
        /// </summary>
        public enum PonchoColors : byte
        {
            black01,
            black02,
            black03,
            white01,
            white02,
            white03,
            red01,
            red02,
            red03,
            brown01,
            brown02,
            brown03,
            yellow01,
            yellow02,
            yellow03,
            green01,
            green02,
            green03,
            teal01,
            teal02,
            teal03,
            blue01,
            blue02,
            blue03,
            purple01,
            purple02,
            purple03,
            pink01,
            pink02,
            pink03,
        }

        public enum ShoeColors : byte
        {
            Brown
        }

        /// <summary>
        /// These static tables are filled by Init, and each key appears only once because
        /// Dictionary.Add throws on a duplicate.
        /// </summary>
        public static Dictionary<SkinColors, PaletteData> denSkinPalettes = new Dictionary<SkinColors, PaletteData>();

        public static Dictionary<PonchoColors, PaletteData> denPonchoPalettes = new Dictionary<PonchoColors, PaletteData>();
        public static Dictionary<PonchoColors, PaletteData> denShirtPalettes = new Dictionary<PonchoColors, PaletteData>();
        public static Dictionary<PonchoColors, PaletteData> denPantPalettes = new Dictionary<PonchoColors, PaletteData>();

        public static Dictionary<ShoeColors, PaletteData> denShoePalettes = new Dictionary<ShoeColors, PaletteData>();

        public static Dictionary<PonchoColors, PaletteData> denHairPalettes = new Dictionary<PonchoColors, PaletteData>();

        /// <summary>
        /// These lists hold the dictionary keys in index order, so an integer index can map back to
        /// an enum value, as GetSet(int) does with lenSetsAsList.
        /// </summary>
        public static List<SkinColors> lenSkinsAsList = new List<SkinColors>();
        public static List<PonchoColors> lenPonchosAsList = new List<PonchoColors>();
        public static List<PonchoColors> lenShirtsAsList = new List<PonchoColors>();
        public static List<PonchoColors> lenPantsAsList = new List<PonchoColors>();
        public static List<PonchoColors> lenHairsAsList = new List<PonchoColors>();
        public static List<ShoeColors> lenShoesAsList = new List<ShoeColors>();

        private static List<ClothingSet.SetNames> lenSetsAsList = new List<ClothingSet.SetNames>();
        private static Dictionary<ClothingSet.SetNames, ClothingSet> denxClothingSets = new Dictionary<ClothingSet.SetNames, ClothingSet>();

        public class PaletteData
        {
            public string sName;
            public Vector4[] av4Palette;
            public PaletteData(string p_sName, Vector4[] p_av4Palette)
            {
                this.sName = p_sName;
                this.av4Palette = p_av4Palette;
            }
            /// <summary>
            /// Copies the first Width texels into Vector4s using Color.ToVector4, which scales each
            /// byte channel to the range 0..1. For example, Color(255, 128, 0, 255) becomes (1,
            /// about 0.502, 0, 1). The texture itself is not kept, so it can be unloaded
            /// afterwards.
            /// </summary>
            public PaletteData(string p_sName, Texture2D p_txPalette)
            {
                this.sName = p_sName;
                Color[] aColors = new Color[p_txPalette.Width];
                p_txPalette.GetData<Color>(aColors);
                av4Palette = new Vector4[aColors.Length];
                for (int i = 0; i < aColors.Length; i++)
                {
                    av4Palette[i] = aColors[i].ToVector4();
                }
            }
        }

        public class ClothingSet
        {
            public enum SetNames : byte
            {
                TypeA = 0,
                TypeB,
                TypeC,
            }

            /// <summary>
            /// Defaults are skin c02 and hair black02; poncho, shirt, pants and shoes start at
            /// their enum's first member (black01, Brown) unless a constructor sets them.
            /// </summary>
            public SkinColors enSkinColor = SkinColors.c02;
            public PonchoColors enPonchoColor, enShirtColor, enPantColor;
            public PonchoColors enHairColor = PonchoColors.black02;
            public ShoeColors enShoeColor;

            /// <summary>
            /// Writes six bytes in a fixed order, and the BinaryReader constructor reads them back
            /// in the same order. Changing one side without the other misaligns every later field.
            /// </summary>
            public void Write(BinaryWriter bw)
            {
                bw.Write((byte)enSkinColor);
                bw.Write((byte)enPonchoColor);
                bw.Write((byte)enShirtColor);
                bw.Write((byte)enPantColor);
                bw.Write((byte)enHairColor);
                bw.Write((byte)enShoeColor);
            }

            public ClothingSet(BinaryReader br)
            {
                // Each byte is cast straight to its enum with no range check, so a byte with no
                // named member becomes an unnamed enum value.
                enSkinColor = (SkinColors)br.ReadByte();
                enPonchoColor = (PonchoColors)br.ReadByte();
                enShirtColor = (PonchoColors)br.ReadByte();
                enPantColor = (PonchoColors)br.ReadByte();
                enHairColor = (PonchoColors)br.ReadByte();
                enShoeColor = (ShoeColors)br.ReadByte();
            }
            public ClothingSet(PonchoColors enPonchoColor, PonchoColors enShirtColor, PonchoColors enPantColor)
            {
                this.enPonchoColor = enPonchoColor;
                this.enShirtColor = enShirtColor;
                this.enPantColor = enPantColor;
            }
            public ClothingSet(SkinColors enSkinColor, PonchoColors enPonchoColor, PonchoColors enShirtColor, PonchoColors enPantColor)
            {
                this.enSkinColor = enSkinColor;
                this.enPonchoColor = enPonchoColor;
                this.enShirtColor = enShirtColor;
                this.enPantColor = enPantColor;
            }
            public ClothingSet(PonchoColors enHairColor, SkinColors enSkinColor, PonchoColors enPonchoColor, PonchoColors enShirtColor, PonchoColors enPantColor)
            {
                this.enHairColor = enHairColor;
                this.enSkinColor = enSkinColor;
                this.enPonchoColor = enPonchoColor;
                this.enShirtColor = enShirtColor;
                this.enPantColor = enPantColor;
            }
            /// <summary>
            /// Skin comes from the argument, while poncho, shirt, pants and shoes come from set.
            /// Hair is not copied and stays at the black02 default.
            /// </summary>
            public ClothingSet(SkinColors enSkinColor, ClothingSet set)
            {
                this.enSkinColor = enSkinColor;
                this.enPonchoColor = set.enPonchoColor;
                this.enShirtColor = set.enShirtColor;
                this.enPantColor = set.enPantColor;
                this.enShoeColor = set.enShoeColor;
            }
            public ClothingSet(ClothingSet set)
            {
                this.enHairColor = set.enHairColor;
                this.enSkinColor = set.enSkinColor;
                this.enPonchoColor = set.enPonchoColor;
                this.enShirtColor = set.enShirtColor;
                this.enPantColor = set.enPantColor;
                this.enShoeColor = set.enShoeColor;
            }
        }

        /// <summary>
        /// The index is into lenSetsAsList and is valid from 0 to GetSetCount() - 1; outside that
        /// range the List throws ArgumentOutOfRangeException.
        /// </summary>
        public static ClothingSet GetSet(int iListIndex)
        {
            return GetSet(PlayerPalette.lenSetsAsList[iListIndex]);
        }
        public static ClothingSet GetSet(ClothingSet.SetNames en)
        {
            // Returns a new ClothingSet rather than the stored one, so callers can change it
            // without altering the preset. Hair is not copied by this constructor and always comes
            // back as black02.
            return new ClothingSet(PlayerPalette.denxClothingSets[en].enSkinColor, PlayerPalette.denxClothingSets[en]);
        }
        public static int GetSetCount()
        {
            return PlayerPalette.lenSetsAsList.Count;
        }

        #region Functions

        public static void Init(ContentManager cont)
        {
            // A separate content manager on the same services and root directory, so the Unload
            // call below releases only the assets this method loaded.
            ContentManager lContent = new Placeholders.BlankContentManager(cont.ServiceProvider, cont.RootDirectory);

            denSkinPalettes.Add(SkinColors.c01, new PaletteData("Pale", lContent.Load<Texture2D>("Shaders/Palettes/Skin/01")));
            denSkinPalettes.Add(SkinColors.c02, new PaletteData("White", lContent.Load<Texture2D>("Shaders/Palettes/Skin/02")));
            denSkinPalettes.Add(SkinColors.c03, new PaletteData("Yellow", lContent.Load<Texture2D>("Shaders/Palettes/Skin/03")));
            denSkinPalettes.Add(SkinColors.c04, new PaletteData("Tanned", lContent.Load<Texture2D>("Shaders/Palettes/Skin/04")));
            denSkinPalettes.Add(SkinColors.c05, new PaletteData("Dark", lContent.Load<Texture2D>("Shaders/Palettes/Skin/05")));
            denSkinPalettes.Add(SkinColors.c06, new PaletteData("Darkest", lContent.Load<Texture2D>("Shaders/Palettes/Skin/06")));

            // For example, red02 loads Poncho/red02, Shirt/red02, Hair/red02 and Pants/red02 under
            // Shaders/Palettes, and each palette is named after its enum member.
            foreach (PonchoColors en in (PonchoColors[])Enum.GetValues(typeof(PonchoColors)))
            {
                denPonchoPalettes.Add(en, new PaletteData(en.ToString(), lContent.Load<Texture2D>("Shaders/Palettes/Poncho/" + en.ToString())));
                denShirtPalettes.Add(en, new PaletteData(en.ToString(), lContent.Load<Texture2D>("Shaders/Palettes/Shirt/" + en.ToString())));
                denHairPalettes.Add(en, new PaletteData(en.ToString(), lContent.Load<Texture2D>("Shaders/Palettes/Hair/" + en.ToString())));
                denPantPalettes.Add(en, new PaletteData(en.ToString(), lContent.Load<Texture2D>("Shaders/Palettes/Pants/" + en.ToString())));
            }

            denShoePalettes.Add(ShoeColors.Brown, new PaletteData("Brown", lContent.Load<Texture2D>("Shaders/Palettes/Shoes/brown")));

            // The presets use the four-argument constructor, so their hair is black02 and their
            // shoes are Brown.
            denxClothingSets.Add(ClothingSet.SetNames.TypeA, new ClothingSet(SkinColors.c02, PonchoColors.red01, PonchoColors.black01, PonchoColors.teal01));
            denxClothingSets.Add(ClothingSet.SetNames.TypeB, new ClothingSet(SkinColors.c05, PonchoColors.blue01, PonchoColors.green01, PonchoColors.red01));
            denxClothingSets.Add(ClothingSet.SetNames.TypeC, new ClothingSet(SkinColors.c06, PonchoColors.purple01, PonchoColors.black01, PonchoColors.teal01));

            // Unloading works at this point because every PaletteData has already copied its
            // colors into its own array.
            lContent.Unload();

            // Builds the index lists from the tables filled above, so these loops must come after
            // the Add calls.
            foreach (PlayerPalette.SkinColors en in denSkinPalettes.Keys)
                lenSkinsAsList.Add(en);
            foreach (PlayerPalette.PonchoColors en in denPonchoPalettes.Keys)
                lenPonchosAsList.Add(en);
            foreach (PlayerPalette.ShoeColors en in denShoePalettes.Keys)
                lenShoesAsList.Add(en);
            foreach (ClothingSet.SetNames en in denxClothingSets.Keys)
                lenSetsAsList.Add(en);
        }

        #endregion
    }
}
