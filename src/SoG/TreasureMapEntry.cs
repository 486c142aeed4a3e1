/*
 * Builds a fixed catalogue of treasure maps. Each map ID is turned, on request, into a new entry
 * holding the zone and position of its buried reward, the reward itself, a journal image path or
 * text, a display name and an optional story flag. GetTreasureMapEntry is the single factory: it
 * calls a constructor and then assigns the remaining fields, fetching names and texts from CAS
 * library lookups at call time. ItemTypeToMapID shifts an item type number into the map ID range
 * so the result can be passed to that factory. No state is shared between calls, and every lookup
 * allocates a fresh entry.
 */
using System;
using Microsoft.Xna.Framework;

using ZoneEnum = SoG.Level.ZoneEnum;
using TrophyReward = SoG.Trophies.TrophyReward;
using ItemReward = SoG.Trophies.ItemReward;
using CoinReward = SoG.Trophies.CoinReward;
using FakeItemReward = SoG.Trophies.FakeItemReward;
using FlagID = SoG.FlagCodex.FlagID;

namespace SoG
{
    /// <summary>
    /// Plain data holder whose public fields are filled partly by a constructor and partly by the
    /// factory. Fields the factory leaves alone keep their initialisers, so text maps end up with
    /// an empty sAssetPath and image maps with an empty sText.
    /// </summary>
    public class TreasureMapEntry
    {
        /// <summary>
        /// Chooses how a map is shown. In the factory, every Text entry carries sText and no asset
        /// path, while every GrayScreen or RiddleOrDrawing entry carries an image path.
        /// </summary>
        public enum TreasureMapCategory : int
        {
            GrayScreen,
            RiddleOrDrawing,
            Text,
        }

        /// <summary>
        /// Stored as ushort. The regular maps start at 1000 and count up by one, so TreasureMap08
        /// is 1007 and TreasureMap16_Salamander_34 is 1015. The special and finder maps sit at 1 to
        /// 4, well below that run, and Null is 0.
        /// </summary>
        public enum TreasureMapID : ushort
        {
            Null = 0,
            
            TreasureMap01 = 1000,
            TreasureMap02,
            TreasureMap03,
            TreasureMap04,
            TreasureMap05,
            TreasureMap06,
            TreasureMap07,
            TreasureMap08,

            TreasureMap09_Fertilizer,
            TreasureMap10_Ugras,
            TreasureMap11_PhasemanBoots_39,
            TreasureMap12_Antlers_19,
            TreasureMap13_PlantBladeSeed_22,
            TreasureMap14_Diamond_40,
            TreasureMap15_FunnyMask_41,
            TreasureMap16_Salamander_34,
            
            SpecialMap02_Tessen = 1,
            
            FinderMap01 = 2,
            FinderMap02 = 3,
            FinderMap03 = 4
        }
        
        /// <summary>
        /// Matches the sixteen members of the 1000-based run, TreasureMap01 through
        /// TreasureMap16_Salamander_34; the special and finder maps are not counted.
        /// </summary>
        public const int NumberOfTreasureMaps = 16;
        
        public ZoneEnum enZone;
        public Vector2 v2BuriedPos;
        public string sAssetPath = "";
        /// <summary>
        /// The factory sets enFlag and bySubFlag together. The three finder maps share one flag and
        /// differ only by sub-flag, while most regular maps keep FlagID.Null from the constructor.
        /// </summary>
        public FlagID enFlag;
        public Byte bySubFlag;
        public bool bRunFlagLocally;
        /// <summary>
        /// Declared as the base reward type; the factory stores ItemReward, CoinReward or
        /// FakeItemReward instances here.
        /// </summary>
        public TrophyReward xReward;
        public string sText = "";
        /// <summary>
        /// In the factory, bIsText is set for exactly the Text category entries, and
        /// bTranslatedText records whether CAS reported a translation for the same key that fills
        /// sText.
        /// </summary>
        public bool bIsText;
        public bool bTranslatedText;
        /// <summary>
        /// Default name seen only on entries built without the factory, since every factory branch
        /// overwrites sName.
        /// </summary>
        public string sName = "Treasure Mapa";
        public TreasureMapID enMapID;
        public TreasureMapCategory enCategory;
        
        /// <summary>
        /// Sets enFlag to FlagID.Null explicitly, so a map built this way has no story flag unless
        /// the caller assigns one afterwards.
        /// </summary>
        public TreasureMapEntry(TreasureMapID enMapID, ZoneEnum enZone, Vector2 v2BuriedPos, TrophyReward xReward)
        {
            this.enMapID = enMapID;
            this.enFlag = FlagID.Null;
            this.v2BuriedPos = v2BuriedPos;
            this.xReward = xReward;
            this.enZone = enZone;
        }

        /// <summary>
        /// Same as the four-argument form but takes the flag; bySubFlag still starts at 0.
        /// </summary>
        public TreasureMapEntry(TreasureMapID enMapID, ZoneEnum enZone, Vector2 v2BuriedPos, TrophyReward xReward, FlagID enFlag)
        {
            this.enMapID = enMapID;
            this.enFlag = enFlag;
            this.v2BuriedPos = v2BuriedPos;
            this.xReward = xReward;
            this.enZone = enZone;
        }

        /// <summary>
        /// Returns a newly built entry for enID, or null when no branch matches, as for
        /// TreasureMapID.Null or any value outside the twenty named maps.
        /// </summary>
        public static TreasureMapEntry GetTreasureMapEntry(TreasureMapID enID)
        {
            var MapData = (TreasureMapEntry)null;
            // Prefix joined with per-map asset names such as MapStory01 or Map17 to form
            // sAssetPath.
            var InMapsFolder = "GUI/InGameMenu/Journal/Maps/";			
            
            // This first chain handles the special and finder IDs (1 to 4), and a second, separate
            // chain below handles the regular run. Because the IDs are distinct, at most one
            // branch across both chains assigns MapData.
            if (enID == TreasureMapID.SpecialMap02_Tessen)
            {
                MapData = new TreasureMapEntry(enID, ZoneEnum.TimeTown_PuzzleCave_End, new Vector2(328f, 373f), new ItemReward(ItemCodex.ItemTypes._Special_ZhamlasCrown_Untainted));
                MapData.sAssetPath = InMapsFolder + "MapStory01"; MapData.sName = CAS.GetLibraryText("Items", "TessensMapName");
                MapData.enFlag = FlagID._MainStory_TimeTemple_Zone02PuzzleWorld_PickedUpCrown; MapData.bySubFlag = 4;
                MapData.enCategory = TreasureMapCategory.RiddleOrDrawing;
            }
            else if (enID == TreasureMapID.FinderMap01)
            {
                MapData = new TreasureMapEntry(enID, ZoneEnum.Desert_MidBot, new Vector2(584f, 772f), new ItemReward(ItemCodex.ItemTypes._KeyItem_FinderStuff_PlateShard));
                MapData.sAssetPath = InMapsFolder + "MapFinder01"; MapData.sName = CAS.GetLibraryText("Items", "FindersMapName");
                // The three finder maps share this flag, and bySubFlag 0, 1 and 2 tells them
                // apart.
                MapData.enFlag = FlagID._SideQuest_Desert_FinderDigUp; MapData.bySubFlag = 0;
                MapData.enCategory = TreasureMapCategory.GrayScreen;
            }
            else if (enID == TreasureMapID.FinderMap02)
            {
                MapData = new TreasureMapEntry(enID, ZoneEnum.Desert_MidTop, new Vector2(222f, 161f), new ItemReward(ItemCodex.ItemTypes._KeyItem_FinderStuff_Comb));
                MapData.sAssetPath = InMapsFolder + "MapFinder02"; MapData.sName = CAS.GetLibraryText("Items", "FindersMapName");
                MapData.enFlag = FlagID._SideQuest_Desert_FinderDigUp; MapData.bySubFlag = 1;
                MapData.enCategory = TreasureMapCategory.RiddleOrDrawing;
            }
            else if (enID == TreasureMapID.FinderMap03)
            {
                MapData = new TreasureMapEntry(enID, ZoneEnum.Desert_Right, new Vector2(229f, 295f), new ItemReward(ItemCodex.ItemTypes._KeyItem_FinderStuff_Fork));
                MapData.sName = CAS.GetLibraryText("Items", "FindersMapName");
                MapData.enFlag = FlagID._SideQuest_Desert_FinderDigUp; MapData.bySubFlag = 2;
                MapData.enCategory = TreasureMapCategory.Text;
                MapData.bIsText = true;
				// The translation check and the text fetch use the same library and key, so the
				// flag describes the string stored next to it.
				MapData.bTranslatedText = CAS.TranslationExists("Quests", "Maps_Finder03_Text");
                MapData.sText = CAS.GetLibraryText("Quests", "Maps_Finder03_Text");
            }
            // Starts a new if chain rather than continuing the one above. No ID from the first
            // chain matches here, so a result built there is kept.
            if (enID == TreasureMapID.TreasureMap01)
            {
                MapData = new TreasureMapEntry(enID, ZoneEnum.FirstVillage_Outside, new Vector2(508f, 561f), new ItemReward(ItemCodex.ItemTypes._Furniture_Decoration_PlantGreen));
                // The shared title string has its (number) placeholder replaced by a three-digit
                // label, so TreasureMap01 shows its title with 001.
                MapData.sAssetPath = InMapsFolder + "Map001";   MapData.sName = CAS.GetLibraryText("Quests", "Maps_TreasureMapTitle").Replace("(number)", "001");
                MapData.enCategory = TreasureMapCategory.GrayScreen;
            }
            else if (enID == TreasureMapID.TreasureMap02)
            {
                MapData = new TreasureMapEntry(enID, ZoneEnum.EvergrindFields_West, new Vector2(373f, 620f), new ItemReward(ItemCodex.ItemTypes._Hat_ChefHat));
                MapData.sName = CAS.GetLibraryText("Quests", "Maps_TreasureMapTitle").Replace("(number)", "002");
                MapData.bIsText = true;
                MapData.enCategory = TreasureMapCategory.Text;
				MapData.bTranslatedText = CAS.TranslationExists("Quests", "Maps_002_Text");
                MapData.sText =  CAS.GetLibraryText("Quests", "Maps_002_Text");
            }
            else if (enID == TreasureMapID.TreasureMap03)
            {
                MapData = new TreasureMapEntry(enID, ZoneEnum.EvergrindFields_South, new Vector2(761f, 440f), new ItemReward(ItemCodex.ItemTypes._Furniture_WallDecor_Decor_Clock));
                MapData.sAssetPath = InMapsFolder + "Map003";	MapData.sName = CAS.GetLibraryText("Quests", "Maps_TreasureMapTitle").Replace("(number)", "003");
                MapData.enCategory = TreasureMapCategory.RiddleOrDrawing;
            }
            else if (enID == TreasureMapID.TreasureMap04)
            {
                // Every CoinReward in this chain is 250, except TreasureMap08, which gives 500.
                MapData = new TreasureMapEntry(enID, ZoneEnum.FirstPillarMountainTop, new Vector2(1785f, 414f), new CoinReward(250));
                MapData.sAssetPath = InMapsFolder + "Map004";	MapData.sName = CAS.GetLibraryText("Quests", "Maps_TreasureMapTitle").Replace("(number)", "004");
                MapData.enCategory = TreasureMapCategory.GrayScreen;
            }
            else if (enID == TreasureMapID.TreasureMap05)
            {
                MapData = new TreasureMapEntry(enID, ZoneEnum.FirstPillarMountainMid, new Vector2(1345f, 549f), new ItemReward(ItemCodex.ItemTypes._Hat_Mossa));
                MapData.sName = CAS.GetLibraryText("Quests", "Maps_TreasureMapTitle").Replace("(number)", "005");
                MapData.bIsText = true;
                MapData.enCategory = TreasureMapCategory.Text;
				MapData.bTranslatedText = CAS.TranslationExists("Quests", "Maps_005_Text");
                MapData.sText =  CAS.GetLibraryText("Quests", "Maps_005_Text");
            }
            else if (enID == TreasureMapID.TreasureMap06)
            {
                MapData = new TreasureMapEntry(enID, ZoneEnum.EvergrindCity_Main, new Vector2(88f, 909f), new CoinReward(250));
                MapData.sAssetPath = InMapsFolder + "Map006";	MapData.sName = CAS.GetLibraryText("Quests", "Maps_TreasureMapTitle").Replace("(number)", "006");
                MapData.enCategory = TreasureMapCategory.RiddleOrDrawing;  
            }
            else if (enID == TreasureMapID.TreasureMap07)
            {
                MapData = new TreasureMapEntry(enID, ZoneEnum.HalloweenForestEast, new Vector2(702f, 1083f), new CoinReward(250));
                MapData.sAssetPath = InMapsFolder + "Map007";	MapData.sName = CAS.GetLibraryText("Quests", "Maps_TreasureMapTitle").Replace("(number)", "007");
                MapData.enCategory = TreasureMapCategory.RiddleOrDrawing;
            }
            else if (enID == TreasureMapID.TreasureMap08)
            {
                MapData = new TreasureMapEntry(enID, ZoneEnum.EvergrindFields_West, new Vector2(542f, 122f), new CoinReward(500));
                MapData.sAssetPath = InMapsFolder + "Map008";	MapData.sName = CAS.GetLibraryText("Quests", "Maps_TreasureMapTitle").Replace("(number)", "008");
                MapData.enCategory = TreasureMapCategory.GrayScreen;
            }
            else if (enID == TreasureMapID.TreasureMap09_Fertilizer)
            {
                MapData = new TreasureMapEntry(enID, ZoneEnum.WinterLand_Top, new Vector2(1677f, 737f), new ItemReward(ItemCodex.ItemTypes._KeyItem_Fertilizer));
                MapData.sName = CAS.GetLibraryText("Quests", "Maps_TreasureMapTitle").Replace("(number)", "009"); MapData.enCategory = TreasureMapCategory.RiddleOrDrawing;
                // From here on, image names do not follow the display label. Where the ID has a
                // numeric suffix, the image name uses that number, such as Map39 for _39 and Map22
                // for _22. TreasureMap09_Fertilizer uses Map17 and TreasureMap10_Ugras uses Map24.
                MapData.sAssetPath = InMapsFolder + "Map17";
            }
            else if (enID == TreasureMapID.TreasureMap10_Ugras)
            {
                MapData = new TreasureMapEntry(enID, ZoneEnum.MountBloom_BotLeft, new Vector2(768f, 864f), new ItemReward(ItemCodex.ItemTypes._OneHanded_UgrasScroll));
                // Uses its own item-library name instead of the numbered title, so the numbered
                // labels run one behind the enum from here on. TreasureMap11_PhasemanBoots_39
                // shows 010 and TreasureMap16_Salamander_34 shows 015.
                MapData.sName = CAS.GetLibraryText("Items", "UgrasMapName"); 
                MapData.enCategory = TreasureMapCategory.RiddleOrDrawing;
                MapData.sAssetPath = InMapsFolder + "Map24";
            }
            else if (enID == TreasureMapID.TreasureMap11_PhasemanBoots_39)
            {
                MapData = new TreasureMapEntry(enID, ZoneEnum.FlyingTempleEntrance_NoTemple, new Vector2(189f, 340f), new ItemReward(ItemCodex.ItemTypes._Shoes_PhasemanBoots));
                MapData.sName = CAS.GetLibraryText("Quests", "Maps_TreasureMapTitle").Replace("(number)", "010"); 
                MapData.enCategory = TreasureMapCategory.GrayScreen;
                MapData.sAssetPath = InMapsFolder + "Map39";
            }
            else if (enID == TreasureMapID.TreasureMap12_Antlers_19)
            {
                MapData = new TreasureMapEntry(enID, ZoneEnum.WinterLand_Top, new Vector2(88f, 731f), new ItemReward(ItemCodex.ItemTypes._Hat_Antlers));
                MapData.sName =  CAS.GetLibraryText("Quests", "Maps_TreasureMapTitle").Replace("(number)", "011"); MapData.bIsText = true;
                MapData.enCategory = TreasureMapCategory.Text;
				// The text key follows the ID suffix, with 19 becoming Maps_019_Text, not the
				// display label 011.
				MapData.bTranslatedText = CAS.TranslationExists("Quests", "Maps_019_Text");
                MapData.sText = CAS.GetLibraryText("Quests", "Maps_019_Text");
            }
            else if (enID == TreasureMapID.TreasureMap13_PlantBladeSeed_22)
            {
                MapData = new TreasureMapEntry(enID, ZoneEnum.MountBloom_BotLeft, new Vector2(937f, 258f), new ItemReward(ItemCodex.ItemTypes._Misc_OneHandedWeaponSeed));
                MapData.sName = CAS.GetLibraryText("Quests", "Maps_TreasureMapTitle").Replace("(number)", "012"); 
                MapData.enCategory = TreasureMapCategory.GrayScreen;
                MapData.sAssetPath = InMapsFolder + "Map22";
            }
            else if (enID == TreasureMapID.TreasureMap14_Diamond_40)
            {
                MapData = new TreasureMapEntry(enID, ZoneEnum.MountBloom_Poison01, new Vector2(78f, 322f), new ItemReward(ItemCodex.ItemTypes._Misc_Diamond));
                // The text key again follows the ID suffix (40 becomes Maps_040_Text) while the
                // title shows 013.
                MapData.sName = CAS.GetLibraryText("Quests", "Maps_TreasureMapTitle").Replace("(number)", "013"); MapData.bIsText = true;
                MapData.enCategory = TreasureMapCategory.Text;
				MapData.bTranslatedText = CAS.TranslationExists("Quests", "Maps_040_Text");
                MapData.sText = CAS.GetLibraryText("Quests", "Maps_040_Text");
            }
            else if (enID == TreasureMapID.TreasureMap15_FunnyMask_41)
            {
                MapData = new TreasureMapEntry(enID, ZoneEnum.Desert_PortTown, new Vector2(385f, 413f), new ItemReward(ItemCodex.ItemTypes._Facegear_FunnyMask));
                MapData.sName = CAS.GetLibraryText("Quests", "Maps_TreasureMapTitle").Replace("(number)", "014"); 
                MapData.enCategory = TreasureMapCategory.GrayScreen;
                MapData.sAssetPath = InMapsFolder + "Map41";
            }
            else if (enID == TreasureMapID.TreasureMap16_Salamander_34)
            {
                // The only FakeItemReward in the catalogue, built from two item types and a false
                // argument; its flag is assigned on the next line.
                MapData = new TreasureMapEntry(enID, ZoneEnum.Desert_Right, new Vector2(3425f, 3269f), new FakeItemReward(ItemCodex.ItemTypes._Misc_Diamond, ItemCodex.ItemTypes._Furniture_Decoration_Lizard, false));
                // No other branch assigns bRunFlagLocally, so it stays false for every other map.
                MapData.bRunFlagLocally = true; MapData.enFlag = FlagID._Event_DigUpLizard;
                MapData.sName = CAS.GetLibraryText("Quests", "Maps_TreasureMapTitle").Replace("(number)", "015"); 
                MapData.enCategory = TreasureMapCategory.RiddleOrDrawing;
                MapData.sAssetPath = InMapsFolder + "Map34";
            }
			
            // Null when enID matched none of the branches above.
            return MapData;
        }

        /// <summary>
        /// Maps an item type to a map ID by moving its value from a range starting at 201000 to the
        /// map range starting at 1000.
        /// </summary>
        public static TreasureMapEntry.TreasureMapID ItemTypeToMapID(ItemCodex.ItemTypes enItem)
        {
            // Example: an item whose value is 201003 gives I = 3, then 1003, which is
            // TreasureMap04; 201015 gives 1015, which is TreasureMap16_Salamander_34.
            Int32 I = (Int32)enItem; I -= 201000;
            // The enum cast does not check membership, so a value outside 201000 to 201015 can
            // yield an ID that matches no member, or one in the 1 to 4 range. For instance, 200001
            // gives 1, which is SpecialMap02_Tessen. GetTreasureMapEntry returns null for any
            // value it does not name.
            UInt16 U16_I = (UInt16)(I + 1000);
            return (TreasureMapEntry.TreasureMapID)U16_I;
        }
    }
}
