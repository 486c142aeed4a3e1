/*
 * Holds shared static lookup data for item types: an initially empty dictionary from item type to
 * its description, two fixed arrays naming the hairdo item types of the male and female haircut
 * sets, and an enum of item categories with explicit integer values. All fields are static, so
 * every caller reads and writes the same instances.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Lidgren.Network;

namespace SoG
{
    public partial class ItemCodex
    {

        /// <summary>
        /// Starts empty; as a plain Dictionary, Add with a key already present throws, the indexer
        /// overwrites instead, and reading a missing key through the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public static System.Collections.Generic.Dictionary<ItemCodex.ItemTypes, ItemDescription> denxLoadedDescriptions = new System.Collections.Generic.Dictionary<ItemCodex.ItemTypes, ItemDescription>();

        /// <summary>
        /// Eleven entries; the array is public and writable, so any code can replace elements and
        /// all readers see the change.
        /// </summary>
        public static ItemTypes[] MaleHaircuts = new ItemTypes[] 
        { 
			ItemTypes._Hairdo_Gay,
			ItemTypes._Hairdo_Ron,
			ItemTypes._Hairdo_Random,
			ItemTypes._Hairdo_Ful,
			ItemTypes._Hairdo_Trist,
			ItemTypes._Hairdo_Struts,
			ItemTypes._Hairdo_Saiya,
			ItemTypes._Hairdo_Samurai,
			ItemTypes._Hairdo_Long01,
			ItemTypes._Hairdo_Mohawk,
            ItemTypes._Hairdo_Baldie
        };

        /// <summary>
        /// Twelve entries, one more than MaleHaircuts, so index 11 is valid here but out of range
        /// there.
        /// </summary>
        public static ItemTypes[] FemaleHaircuts = new ItemTypes[]
        {
			ItemTypes._Hairdo_Sephina,
			ItemTypes._Hairdo_Ponytail,
			ItemTypes._Hairdo_Buns,
			ItemTypes._Hairdo_FemGay,
			ItemTypes._Hairdo_Quistis,
			ItemTypes._Hairdo_Short01,
			ItemTypes._Hairdo_Short02,
			ItemTypes._Hairdo_Sidetails,
			ItemTypes._Hairdo_BaldieFem,
			ItemTypes._Hairdo_Buns02,
			ItemTypes._Hairdo_Buns02Single,
			ItemTypes._Hairdo_Short03
        };


        /// <summary>
        /// Every member is given its value explicitly, so reordering members does not change any
        /// number; the values run from 0 to 55 without gaps.
        /// </summary>
        public enum ItemCategories
        {
            Misc = 0,
            Ingredient = 1,
            KeyItem = 2,
            Weapon = 3,
            OneHandedWeapon = 4,
            TwoHandedWeapon = 5,
            Bow = 6,
            Shield = 7,
            Hat = 8,
            Facegear = 9,
            Usable = 10,
            Potion = 11,
            NoQuickslot = 12,
            Armor = 13,
            Shoes = 14,
            Accessory = 15,
            TreasureMap = 16,
            Plushie = 17,
            Coin = 18,
            HealthOrb = 19,
            SpecialEvent = 20,
            Fish = 21,
            PetFood = 22,
            DontRemoveOnUse = 23,
            DontShowUsesLeft = 24,
            PetLure = 25,
            Furniture = 26,
            Furniture_WallPaper = 27,
            Furniture_Flooring = 28,
            Furniture_Surface = 29,
            Furniture_Chair = 30,
            Furniture_Bigstuff = 31,
            Furniture_Decoration = 32,
            Furniture_WallDecoration = 33,
            Furniture_Carpet = 34,
            Furniture_Special = 35,
            Furniture_SeasonChangable = 36,
            Furniture_Duplicable = 37,
            NoDropNoTrade = 38,
            NoDrop = 39,
            Equipable = 40,
            NonEquipable = 41,
            ItemGetWatcher300 = 42,
            ItemGetWatcher90 = 43,
            ItemGetNotice = 44,
            GrantToServer = 45,
            SendToRoguelike = 46,
            KeepInRoguelike = 47,
            UniqueInShop = 48,
            PetEgg = 49,
            MonkeyCardAffects = 50,
            GhostGift = 51,
            GiveOneToAllPlayers = 52,
            OnlyGrantIfUndiscovered = 53,
            ForceGravityToServer = 54,
            /// <summary>
            /// Seed holds the highest value; casting an int above 55 to this enum still compiles
            /// but gives an unnamed value.
            /// </summary>
            Seed = 55
        }

    }
}
