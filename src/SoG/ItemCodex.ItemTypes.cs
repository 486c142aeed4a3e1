/*
 * Declares ItemTypes, the int-backed enumeration nested in the partial ItemCodex class that gives
 * every kind of item a fixed number. The numbers are laid out in category blocks whose ranges the
 * section comments give, so a category can usually be read from where a number falls, with the
 * exceptions noted at the members. Some names are aliases that share another member's number
 * instead of adding an item. Item keeps one of these values in enType, and its collision handler
 * passes that value on to _Item_PickUp, so the number is what links a world item to the pickup
 * code.
 */
using SoG.Lighting;
using SoG.Ambience;
using SoG.Crops;
using SoG.Abilities;
using SoG.Bugs;
using SoG.QuestManagers;
using SoG.Homes;
using SoG;

namespace SoG
{
    //This class is a compilation of every item template in the game
    #region item_database


    public partial class ItemCodex
    {
        /// <summary>
        /// Each value here is an item's fixed identifier, stored in saved games and used by other
        /// code. Never renumber or reuse a value: a stored number would then load as a different
        /// item. Add new entries with unused numbers inside their category's range.
        /// </summary>
        public enum ItemTypes
        {
            //invalid
            Null = -1,
            /// <summary>
            /// None here and _NoArmor on the next line are aliases of Null, so all three are the
            /// same value, -1, and compare equal. Enum.ToString on -1 may return any of the three
            /// names, so code should compare values, not names. A switch can list only one of them
            /// as a case label, because C# rejects two case labels with the same value.
            /// </summary>
            None = Null,
            /// <summary>
            /// The -1 group is the only negative value in the enumeration, so a test such as value
            /// &gt;= 0 rejects Null, None and _NoArmor together. Enum.GetValues sorts members by
            /// the unsigned magnitude of their bits, so these three come last in that array, after
            /// 300018, not first.
            /// </summary>
            _NoArmor = Null,

            // Consumables                  ID's 0 - 299.
            Apple = 0,
            /// <summary>
            /// The consumable block counts up from Apple at 0 without a gap through 23 and then
            /// jumps to the potion types at 250. Numbers 24 to 249 carry no member, so a new
            /// consumable can take 24 without moving any existing value.
            /// </summary>
            Carrot = 1,
            VegetableJuice = 2,
            _Consumable_Berries = 3,
            /// <summary>
            /// This value, 4, is a separate member from _PotionType_Health at 250. Neither is an
            /// alias of the other, so converting between an item and its potion type needs an
            /// explicit mapping, not a cast or an offset.
            /// </summary>
            _Consumable_HealthPotion = 4,

            /// <summary>
            /// These pet foods sit in the consumable range even though they carry the _Misc prefix.
            /// The crit food is stored far away, at 10082.
            /// </summary>
            _Misc_SpeedPetFood = 5,
            _Misc_ManaPetFood = 6,
            _Misc_DefensePetFood = 7,
            /// <summary>
            /// The four pet foods fill 5 to 8 with _Usable_ButterflySummoner directly after them at
            /// 9, so a fifth pet food cannot join this run without taking a number that is already
            /// used.
            /// </summary>
            _Misc_DamagePetFood = 8,


            /// <summary>
            /// Every member from 9 to 21 carries the _Usable_ prefix, including the potion slots
            /// and their DISPLAY entry at 16 to 19. A range check of 9 to 21 therefore picks up the
            /// DISPLAY value along with the items that can be used.
            /// </summary>
            _Usable_ButterflySummoner = 9,
            _Usable_SpringCharm = 10,
            _Usable_SnowflakeCharm = 11,
            _Usable_FaeCharm = 12,
            _Usable_GhostCharm = 13,
            _Usable_CardAlbum = 14,
            /// <summary>
            /// The three parts at 10062 to 10064 spell their name with a lower-case s,
            /// PhaseResequencer, while this member uses ReSequencer. Enum.Parse is case-sensitive
            /// by default, so a name built from one spelling will not parse as the other.
            /// </summary>
            _Usable_PhaseReSequencer = 15,


            /// <summary>
            /// The potion items 16 to 18 appear to go with the single, duo and trio slots. The
            /// DISPLAY value, 19, is a separate entry.
            /// </summary>
            _Usable_PotionSingle = 16,
            _Usable_PotionDuo = 17,
            _Usable_PotionTrio = 18,
            _Usable_PotionSingleDISPLAY = 19,

            _Usable_SpiderCharm = 20,
            _Usable_ButterflyPheromones = 21,
            /// <summary>
            /// 22 and 23 end the low consumable run. The next member above them is
            /// _PotionType_Health at 250, so values in this run are unaffected by anything added to
            /// the potion types.
            /// </summary>
            _Wood_Sardine = 22,
            _Sardine_3 = 23,

            //potions
            _PotionType_Health = 250,
            /// <summary>
            /// The potion types count up by one from 250 to 263, so a type's position in the block
            /// is value - 250. For example, _PotionType_Speed at 255 gives 5, and
            /// _PotionType_Lightning at 263 gives 13.
            /// </summary>
            _PotionType_Crit = 251,
            _PotionType_Damage = 252,
            _PotionType_Spirit = 253,
            _PotionType_Arrow = 254,
            _PotionType_Speed = 255,
            _PotionType_Chicken = 256,
            /// <summary>
            /// The upper-case entries _PotionType_LOCKED, _PotionType_EMPTY, _PotionType_UNKNOWN
            /// and _PotionType_HealthDISABLED sit at 257, 260, 261 and 262, among the ordinary
            /// potion types. A loop over 250 to 263 meets these four as well as the named potions,
            /// so it has to skip them by value if only ordinary potions are wanted.
            /// </summary>
            _PotionType_LOCKED = 257,

            _PotionType_Wealth = 258,
            _PotionType_Loot = 259,
            _PotionType_EMPTY = 260,
            _PotionType_UNKNOWN = 261,

            _PotionType_HealthDISABLED = 262,

            /// <summary>
            /// 263 is the highest potion type. A new one would take 264, which still lies inside
            /// the 0 to 299 consumable range, leaving room up to 299 before the block runs into
            /// _Consumable_FirstItem at 300.
            /// </summary>
            _PotionType_Lightning = 263,

            //fixed consumables
            _Consumable_FirstItem = 300,
            /// <summary>
            /// 10000 falls outside the 0 to 299 consumable range named above, and it sits just
            /// below the crafting materials that start at 10001. The number is fixed, so leave it
            /// as it is.
            /// </summary>
            StickyMucus = 10000,

            /*
             * MISCELLANOUS (for non card construction material)
             */

            _Misc_Branch = 10001,
            /// <summary>
            /// The materials block counts up by one with no gap from 10001 to _Misc_Diamond at
            /// 10120. Region names in the member names, such as MtBloom, TaiMing, Desert and
            /// GhostShip, do not get sub-blocks of their own but interleave in this single run.
            /// </summary>
            _Misc_Trunk = 10002,
            _Misc_Steel = 10003,
            _Misc_MickySucus = 10004,       // I'm really sorry, I was expecting a different key sound in English
            _Misc_Honey = 10005,
            _Misc_Fur = 10006,
            _Misc_Stinger = 10007,
            _Misc_Stick = 10008,
            _Misc_Button = 10009,
            _Misc_Ectoplasm = 10010,
            _Misc_Fabric = 10011,
            _Misc_Hay = 10012,
            _Misc_Lantern = 10013,
            _Misc_PetalBlue = 10014,
            _Misc_PetalPurple = 10015,
            _Misc_Pollen = 10016,
            _Misc_PumpkinMeat = 10017,
            _Misc_PumpkinSeeds = 10018,
            _Misc_Root = 10019,
            _Misc_Sheet = 10020,
            _Misc_BagLol = 10021,
            _Misc_Tusk = 10022,
            _Misc_ToughSkin = 10023,
            _Misc_CrystalCrumbs = 10024,
            _Misc_PowerCore = 10025,
            _Misc_MetalPiece = 10026,
            _Misc_Turkey = 10027,
            _Misc_PeckoDoll = 10028,
            _Misc_PeckoFeather = 10029,
            _Misc_GuardianCrystal = 10030,
            _Misc_ChickenPlushie = 10031,
            _Misc_BasicJarShard = 10032,
            _Misc_CyberJarShard = 10033,
            _Misc_EmitterMatrix = 10034,
            _Misc_SlimeCube = 10035,
            /// <summary>
            /// Despite the _Consumable part of its name, this value is 10036, inside the materials
            /// block and not in the 0 to 299 consumable range. A category test by number and a test
            /// by name suffix give different answers for this member.
            /// </summary>
            _Misc_GiftBox_Consumable = 10036,
            _Misc_Icicle = 10037,
            /// <summary>
            /// A second orange, _Misc_Desert_Orange, is a separate member at 10088. The two are not
            /// aliases and compare unequal, so code that handles oranges has to list both values.
            /// </summary>
            _Misc_Orange = 10038,
            _Misc_Pinecone = 10039,
            /// <summary>
            /// _KeyItem_CandyCane at 180003 is a different value from this material at 10040. The
            /// shared word in the names links nothing in the enumeration itself.
            /// </summary>
            _Misc_CandyCane = 10040,
            _Misc_IcyGoo = 10041,
            _Misc_YetiDoll = 10042,
            _Misc_YetiFur = 10043,
            /// <summary>
            /// The _Misc_Season_ members take 10044 to 10051 in a row. _Misc_HeartOfSeasons,
            /// further on at 10105, lies outside that run, so a 10044 to 10051 range test does not
            /// include it.
            /// </summary>
            _Misc_Season_ArmorScrap = 10044,
            _Misc_Season_BrokenGreave = 10045,
            _Misc_Season_ShieldPiece = 10046,
            _Misc_Season_EmblemAutumn = 10047,
            _Misc_Season_EmblemSummer = 10048,
            _Misc_Season_EmblemWinter = 10049,
            _Misc_Season_MagicalSeasoning = 10050,
            _Misc_Season_SeasonShard = 10051,
            _Misc_MtBloom_LargeCrystal = 10052,
            _Misc_MtBloom_LarvaBall = 10053,
            _Misc_MtBloom_LarvaAcid = 10054,
            _Misc_MtBloom_CaveMoss = 10055,
            _Misc_MtBloom_SmallMushroom = 10056,
            _Misc_MtBloom_Silk = 10057,
            _Misc_MtBloom_SpinsectLeg = 10058,
            _Misc_MtBloom_SpinsectCarapacePart = 10059,
            _Misc_MtBloom_MushroomSpores = 10060,
            /// <summary>
            /// _Misc_RedEmitterMatrix at 10061 and _Misc_EmitterMatrix at 10034 are unrelated
            /// numbers. The same is true of _Misc_RedSlimeCube at 10103 and _Misc_SlimeCube at
            /// 10035, so no offset turns a plain material into its red form.
            /// </summary>
            _Misc_RedEmitterMatrix = 10061,
            /// <summary>
            /// The three parts are consecutive, so part n is 10061 + n. For example,
            /// _Misc_PhaseResequencer_Part2 is 10063 and Part3 is 10064.
            /// </summary>
            _Misc_PhaseResequencer_Part1 = 10062,
            _Misc_PhaseResequencer_Part2 = 10063,
            _Misc_PhaseResequencer_Part3 = 10064,
            _Misc_TaiMing_AncientRocks = 10065,
            _Misc_Bamboo = 10066,
            _Misc_UNUSED = 10067,
            /// <summary>
            /// The _Misc_TaiMing_ materials are 10065 and then 10068 to 10081. The two numbers
            /// between them belong to members without the TaiMing prefix, so a TaiMing range test
            /// of 10065 to 10081 also catches those two.
            /// </summary>
            _Misc_TaiMing_Dandelion = 10068,
            _Misc_TaiMing_Dirt = 10069,
            _Misc_TaiMing_FabricOfTime = 10070,
            _Misc_TaiMing_MossFlower = 10071,
            _Misc_TaiMing_Lettuce = 10072,
            _Misc_TaiMing_MagicalCore = 10073,
            _Misc_TaiMing_MonkeyFur = 10074,
            _Misc_TaiMing_WormTeeth = 10075,
            _Misc_TaiMing_WormThorn = 10076,
            _Misc_TaiMing_PorcelainShard = 10077,
            _Misc_TaiMing_WornSoldierDoll = 10078,
            _Misc_TaiMing_SwordPiece = 10079,
            _Misc_TaiMing_MikiPlushie = 10080,
            /// <summary>
            /// 10081 ends the TaiMing run. The next number, 10082, goes to _Misc_CritPetFood, so
            /// that pet food sits between TaiMing and the MtBloom spore at 10083.
            /// </summary>
            _Misc_TaiMing_Banana = 10081,

            /// <summary>
            /// This pet food uses 10082, among the materials, instead of joining the other pet
            /// foods at 5 to 8.
            /// </summary>
            _Misc_CritPetFood = 10082,
            /// <summary>
            /// The _Misc_MtBloom_ members fill 10052 to 10060, but this one was placed at 10083.
            /// The MtBloom materials therefore do not form a single range, and a check for them
            /// must list 10083 on its own.
            /// </summary>
            _Misc_MtBloom_MagmaSpore = 10083,

            /// <summary>
            /// The _Misc_Desert_ members cover 10084 to 10095 without a break. The blank lines in
            /// the source split them into three groups, but blank lines have no effect on the
            /// numbers.
            /// </summary>
            _Misc_Desert_Beak = 10084,
            _Misc_Desert_CactusFlesh = 10085,
            _Misc_Desert_CactusFlower = 10086,
            _Misc_Desert_CactusNeedle = 10087,
            _Misc_Desert_Orange = 10088,
            _Misc_Desert_OrangeGoo = 10089,
            _Misc_Desert_Quill = 10090,

            _Misc_Desert_FineSand = 10091,
            _Misc_Desert_CoarseSand = 10092,

            _Misc_Desert_Onion = 10093,
            _Misc_Desert_Tomato = 10094,
            _Misc_Desert_RecipePage = 10095,

            /// <summary>
            /// The _Misc_GhostShip_ members fill 10096 to 10102 in one run. The red slime materials
            /// and _Misc_HeartOfSeasons follow at 10103 to 10105, before the seeds begin.
            /// </summary>
            _Misc_GhostShip_Bone = 10096,
            _Misc_GhostShip_WarriorCloth = 10097,
            _Misc_GhostShip_WizardCloth = 10098,
            _Misc_GhostShip_HauntiePurpleEctoplasm = 10099,
            _Misc_GhostShip_HauntieFabric = 10100,
            _Misc_GhostShip_HauntieTwilightCore = 10101,
            _Misc_GhostShip_CrabbyShellPiece = 10102,

            _Misc_RedSlimeCube = 10103,
            _Misc_RedGoo = 10104,


            _Misc_HeartOfSeasons = 10105,

            /// <summary>
            /// Seeds run from 10106 to 10119 inside the materials block. The matching plants for
            /// the later seeds are in the 5200 furniture blocks.
            /// </summary>
            _Misc_PowerFlowerSeed = 10106,
            /// <summary>
            /// _Special_BloomoSeed at 170011 is a separate member in the special block. It does not
            /// alias this seed at 10107, so both numbers exist and compare unequal.
            /// </summary>
            _Misc_BloomoSeed = 10107,
            _Misc_HalloweedSeed = 10108,
            _Misc_MossSeed = 10109,
            _Misc_PoisonFlowerSeed = 10110,
            /// <summary>
            /// From this seed on, seed and ungrown plant differ by a fixed 4906: MotherPlant is
            /// 10111 and 5205, Cactus is 10112 and 5206, and Jumpkin is 10118 and 5212. The first
            /// five seeds are ordered differently from the plants: the PowerFlower seed is 10106
            /// while its plant is 5204. No single offset maps every seed to its plant.
            /// </summary>
            _Misc_MotherPlantSeed = 10111,
            _Misc_CactusSeed = 10112,
            _Misc_SuperSaladSeed = 10113,
            _Misc_TomatoSeed = 10114,
            _Misc_LettuceSeed = 10115,
            _Misc_CarrotSeed = 10116,
            _Misc_OnionSeed = 10117,
            _Misc_JumpkinSeed = 10118,

            /// <summary>
            /// The plant members spell this name as OneHandWeaponPlant, without "ed". Matching seed
            /// to plant by name fails here, even though the numbers keep the 4906 offset (10119 and
            /// 5213).
            /// </summary>
            _Misc_OneHandedWeaponSeed = 10119,

            /// <summary>
            /// 10120 is the last material. Numbers 10121 to 10498 carry no member, which leaves
            /// room for new materials before INVISIBLE at 10499.
            /// </summary>
            _Misc_Diamond = 10120,

            //INVISIBLE ITEMS: 
            INVISIBLE = 10499,

            //deprecated furniture.
            _Furniture_FlyingFortressPainting_OBSOLETE = 10500,
            /// <summary>
            /// The _OBSOLETE furniture runs from 10500 to 10516, outside the 1000 to 7399 furniture
            /// ranges listed further down, so a furniture test by those ranges does not see these
            /// values. Several names here have counterparts in the main blocks, for example
            /// _Furniture_BigStuff_Fireplace at 5005. Those are separate numbers, not aliases.
            /// </summary>
            _Furniture_LampCrystal_OBSOLETE = 10501,
            _Furniture_LampLantern_OBSOLETE = 10502,
            _Furniture_LampGreenSlime_OBSOLETE = 10503,
            _Furniture_GigaSlimeBeanbag_OBSOLETE = 10504,
            _Furniture_Fireplace_OBSOLETE = 10505,
            _Furniture_Clock01_OBSOLETE = 10506,
            _Furniture_Plant01_OBSOLETE = 10507,
            _Furniture_SlimeCarpet_OBSOLETE = 10508,
            _Furniture_BeerBarrel_OBSOLETE = 10509,
            _Furniture_FishDisplay_OBSOLETE = 10510,
            _Furniture_ChristmasTree_OBSOLETE = 10511,
            /// <summary>
            /// Source order does not decide the numbers. This block at 10500 is written before the
            /// carpets at 1000, yet Enum.GetValues still lists the carpets first, because it sorts
            /// by value.
            /// </summary>
            _Furniture_SeasonTemplePainting_OBSOLETE = 10512,
            /// <summary>
            /// This member has no _OBSOLETE suffix, unlike the other values in the 10500 block.
            /// Code that matches on that suffix will treat it differently.
            /// </summary>
            _Furniture_CatScreen = 10513,
            /// <summary>
            /// _Furniture_Decoration_Bonsai at 3000 and this member at 10514 are distinct values.
            /// Code that turns one into the other has to map them explicitly.
            /// </summary>
            _Furniture_Bonsai_OBSOLETE = 10514,
            _Furniture_TaiMingLantern_OBSOLETE = 10515,
            /// <summary>
            /// 10516 is the last value of the obsolete block. Nothing uses 10517 to 10999 before
            /// the fish begin at 11000.
            /// </summary>
            _Furniture_WallPlanks_OBSOLETE = 10516,

            /* FURNITURE!
             *  Carpets             ID's  1000-1499
             *  Tables              ID's  1500-1999
             *  Chairs              ID's  2000-2249
             *  Decorations         ID's  3000-3999
             *  WallDecor           ID's  4000-4999
             *  Bigstuff            ID's  5000-6999
             *  Walltypes           ID's  7000-7199
             *  Floortypes          ID's  7200-7399
             */
            _Furniture_Carpet_MasterHQBlue = 1000,
            /// <summary>
            /// Carpets count from 1000 to 1017 without a gap. The red, green, orange and purple
            /// sets of the two desert carpet styles take four numbers each, 1010 to 1013 and 1014
            /// to 1017, in the same colour order.
            /// </summary>
            _Furniture_Carpet_MasterHQRed = 1001,
            _Furniture_Carpet_MasterHQGreen = 1002,
            _Furniture_Carpet_FlyingFortressHoleWithGlass = 1003,
            _Furniture_Carpet_HalloweenModular = 1004,
            _Furniture_Carpet_HalloweenBig = 1005,
            _Furniture_Carpet_Seasonne = 1006,
            _Furniture_Carpet_MtBloom = 1007,
            _Furniture_Carpet_TaiMing = 1008,
            _Furniture_Carpet_RedGigaSlimeCarpet = 1009,
            _Furniture_Carpet_DesertunoRed = 1010,
            _Furniture_Carpet_DesertunoGreen = 1011,
            _Furniture_Carpet_DesertunoOrange = 1012,
            _Furniture_Carpet_DesertunoPurple = 1013,
            _Furniture_Carpet_DesertidosRed = 1014,
            _Furniture_Carpet_DesertidosGreen = 1015,
            _Furniture_Carpet_DesertidosOrange = 1016,
            _Furniture_Carpet_DesertidosPurple = 1017,
            /// <summary>
            /// Tables begin at 1500, straight after the last carpet at 1017 in the source. Because
            /// 1018 to 1499 carry no member, a new carpet can be added at 1018 inside the carpet
            /// range.
            /// </summary>
            _Furniture_Table_BasicLongBlack = 1500,
            _Furniture_Table_BasicLongWhite = 1501,
            _Furniture_Table_BasicLongWood = 1502,
            _Furniture_Table_BasicShortWood = 1503,
            _Furniture_Table_BasicShortBlack = 1504,
            /// <summary>
            /// The _OBSOLETE tables stay at 1505 to 1507 and 1517 to 1519, among the live ones.
            /// Skipping obsolete tables therefore needs a list or a name test, not a number range.
            /// </summary>
            _Furniture_Table_BasicRoundDark_OBSOLETE = 1505,
            _Furniture_Table_BasicRoundWhite_OBSOLETE = 1506,
            _Furniture_Table_BasicRoundWood_OBSOLETE = 1507,
            _Furniture_Table_BasicBigWood = 1508,
            _Furniture_Table_BedsideHalloween = 1509,
            _Furniture_Table_BedsideFlyingFortress = 1510,
            _Furniture_Table_BedsideTempleOfSeasons = 1511,
            _Furniture_Table_BedsideWhite = 1512,
            _Furniture_Table_BedsideSeasonne = 1513,
            _Furniture_Table_LongTempleOfSeasons = 1514,
            _Furniture_Table_BigTempleOfSeasons = 1515,
            _Furniture_Table_BigFlyingFortress = 1516,
            _Furniture_Table_BigWhite_OBSOLETE = 1517,
            _Furniture_Table_LongWhite_OBSOLETE = 1518,
            _Furniture_Table_RoundWhite_OBSOLETE = 1519,
            _Furniture_Table_LongFlyingFortress = 1520,
            _Furniture_Table_BigSeasonne = 1521,
            _Furniture_Table_LongSeasonne = 1522,
            _Furniture_Table_LongHalloween = 1523,
            _Furniture_Table_BigHalloween = 1524,
            _Furniture_Table_BedsideTaiMing = 1525,
            _Furniture_Table_BedsideMtBloom = 1526,
            _Furniture_Table_LongTaiMing = 1527,
            _Furniture_Table_LongMtBloom = 1528,
            _Furniture_Table_BigTaiMing = 1529,
            _Furniture_Table_BigMtBloom = 1530,
            _Furniture_Table_BasicBigBlack = 1531,
            _Furniture_Table_BasicBigWhite = 1532,
            _Furniture_Table_BedsideDesert = 1533,
            _Furniture_Table_BigDesert = 1534,
            _Furniture_Table_LongDesert = 1535,
            _Furniture_Table_LongShip = 1536,
            _Furniture_Table_BedsideShip = 1537,
            _Furniture_Table_BigShip = 1538,
            /// <summary>
            /// 1970 and 1971 are at the top of the 1500 to 1999 table range, far from the other
            /// tables, which end at 1538. New tables should continue from 1539.
            /// </summary>
            _Furniture_Table_Funstack_Gold_OBSOLETE = 1970,
            _Furniture_Table_Funstack_Silver_OBSOLETE = 1971,
            /// <summary>
            /// Chairs use 2000 to 2030 in one unbroken run, well inside the 2000 to 2249 chair
            /// range. The header assigns 2250 to 2999 to no category, so that span lies between the
            /// chairs and the decorations.
            /// </summary>
            _Furniture_Chair_BasicDark = 2000,
            _Furniture_Chair_BasicWhite = 2001,
            _Furniture_Chair_BasicWood = 2002,
            _Furniture_Chair_BenchDark = 2003,
            _Furniture_Chair_BenchWhite = 2004,
            _Furniture_Chair_BenchWood = 2005,
            _Furniture_Chair_CouchRed = 2006,
            _Furniture_Chair_CouchGreen = 2007,
            _Furniture_Chair_CouchBlue = 2008,
            _Furniture_Chair_CouchDark = 2009,
            _Furniture_Chair_CouchWhite = 2010,
            _Furniture_Chair_StoolDark = 2011,
            _Furniture_Chair_StoolWhite = 2012,
            _Furniture_Chair_StoolWood = 2013,
            _Furniture_Chair_BasicHalloween = 2014,
            _Furniture_Chair_BenchHalloween = 2015,
            _Furniture_Chair_StoolSeasonne = 2016,
            _Furniture_Chair_BenchSeasonne = 2017,
            _Furniture_Chair_StoolFlyingFortress = 2018,
            _Furniture_Chair_BenchFlyingFortress = 2019,
            _Furniture_Chair_StoolTempleOfSeasons = 2020,
            _Furniture_Chair_BenchTempleOfSeasons = 2021,
            _Furniture_Chair_StoolMtBloom = 2022,
            _Furniture_Chair_BenchMtBloom = 2023,
            _Furniture_Chair_StoolTaiMing = 2024,
            _Furniture_Chair_BenchTaiMing = 2025,
            /// <summary>
            /// _Furniture_GigaSlimeBeanbag_OBSOLETE at 10504 is a different value and spells
            /// Beanbag with a lower-case b. The two members neither alias each other nor parse from
            /// the same name.
            /// </summary>
            _Furniture_Chair_SlimeBeanBag = 2026,
            _Furniture_Chair_StoolDesert = 2027,
            _Furniture_Chair_BenchDesert = 2028,
            _Furniture_Chair_ChairShip = 2029,
            _Furniture_Chair_BenchShip = 2030,
            _Furniture_Decoration_Bonsai = 3000,
            _Furniture_Decoration_CandleStick = 3001,
            _Furniture_Decoration_Papers = 3002,
            _Furniture_Decoration_BookGreen = 3003,
            _Furniture_Decoration_BookRed = 3004,
            /// <summary>
            /// The obsolete decorations at 3005, 3007 and 3014 keep their numbers inside the
            /// general decoration run, so the numbers 3000 to 3026 mix live and obsolete pieces.
            /// </summary>
            _Furniture_Decoration_BookPile_OBSOLETE = 3005,
            _Furniture_Decoration_SakuraBonsai = 3006,
            _Furniture_Decoration_ClothSmallSeasonne_OBSOLETE = 3007,
            _Furniture_Decoration_PresentPile = 3008,
            _Furniture_Decoration_CavePick = 3009,
            _Furniture_Decoration_CaveFigurine = 3010,
            _Furniture_Decoration_TaiMingBottle = 3011,
            _Furniture_Decoration_SwordStand = 3012,
            _Furniture_Decoration_Knife = 3013,
            _Furniture_Decoration_ClothSmallTaiMing_OBSOLETE = 3014,
            _Furniture_Decoration_JarTaiMing = 3015,
            _Furniture_Decoration_CardInGlass = 3016,
            _Furniture_Decoration_FlyingFortressFloorDetails = 3017,
            _Furniture_Decoration_PhasePlate = 3018,
            _Furniture_Decoration_CatFoodBowl = 3019,
            _Furniture_Decoration_FakeCardAlbum = 3020,
            _Furniture_Decoration_SkullAndBones = 3021,
            _Furniture_Decoration_SmallBone = 3022,
            _Furniture_Decoration_BigBone = 3023,
            _Furniture_Decoration_HauntedBucket = 3024,
            _Furniture_Decoration_Spider = 3025,
            /// <summary>
            /// 3026 is the last general decoration. The next sub-block starts at 3500, so 3027 to
            /// 3499 are free for new general pieces.
            /// </summary>
            _Furniture_Decoration_Lizard = 3026,
            /// <summary>
            /// Decorations are split into sub-blocks inside 3000 to 3999: general pieces from 3000,
            /// lamps from 3500, and from 3600 a mixed run of plants, displays and balloons. A new
            /// item should go at the end of its sub-block.
            /// </summary>
            _Furniture_Decoration_LampCrystal = 3500,
            /// <summary>
            /// Lamps fill 3500 to 3504. The obsolete lamps at 10501 and 10502 share the words
            /// Crystal and Lantern with 3500 and 3501, but they are separate values in another
            /// block.
            /// </summary>
            _Furniture_Decoration_LampLantern = 3501,
            _Furniture_Decoration_LampLava = 3502,
            _Furniture_Decoration_LampCandles = 3503,
            _Furniture_Decoration_LampFlyingFortressCrystal = 3504,
            _Furniture_Decoration_PlantGreen = 3600,
            _Furniture_Decoration_PlantPurple = 3601,
            _Furniture_Decoration_PlantPurpleSmall = 3602,
            _Furniture_Decoration_PlantSeasonneFlowers = 3603,
            _Furniture_Decoration_WeaponDisplayStanding1H = 3604,
            _Furniture_Decoration_WeaponDisplayStanding2H = 3605,
            _Furniture_Decoration_DesertCarrots = 3606,
            _Furniture_Decoration_DesertBag = 3607,
            _Furniture_Decoration_DesertLamp = 3608,
            _Furniture_Decoration_DesertElmevoFigurine = 3609,
            _Furniture_Decoration_DesertModelship = 3610,
            _Furniture_Decoration_DecorativeSkull = 3611,
            /// <summary>
            /// The balloons take 3612 to 3616 in a row inside the mixed 3600 run. They are followed
            /// by _Furniture_Decoration_AmbienceBox at 3617, so balloons are not the last entries
            /// of that run.
            /// </summary>
            _Furniture_Decoration_Balloon_ClassicSingle = 3612,
            _Furniture_Decoration_Balloon_ClassicCluster = 3613,
            _Furniture_Decoration_Balloon_Slime = 3614,
            _Furniture_Decoration_Balloon_Rabby = 3615,
            _Furniture_Decoration_Balloon_Promotional = 3616,
            _Furniture_Decoration_AmbienceBox = 3617,
            /// <summary>
            /// This empty completed plant sits among the decorations at 3618, apart from the other
            /// completed plants in the 5230 block.
            /// </summary>
            _Furniture_Decoration_CompletedPlant_OneHandWeaponPlant_Empty = 3618,
            _Furniture_WallDecor_Painting_Flowers = 4000,
            _Furniture_WallDecor_Painting_FlyingFortress = 4001,
            _Furniture_WallDecor_Painting_Sky = 4002,
            _Furniture_WallDecor_Painting_TempleOfSeasons = 4003,
            _Furniture_WallDecor_Painting_LostShip = 4004,
            /// <summary>
            /// Wall decor uses sub-blocks inside 4000 to 4999: paintings from 4000, windows from
            /// 4200, banners from 4260 and other decor from 4300.
            /// </summary>
            _Furniture_WallDecor_Window_ShortBlue = 4200,
            /// <summary>
            /// Windows fill 4200 to 4209. The next sub-block starts at 4260, so 4210 to 4259 are
            /// free for new windows.
            /// </summary>
            _Furniture_WallDecor_Window_ShortGreen = 4201,
            _Furniture_WallDecor_Window_ShortRed = 4202,
            _Furniture_WallDecor_Window_TempleOfSeasons = 4203,
            _Furniture_WallDecor_Window_Halloween = 4204,
            _Furniture_WallDecor_Window_FlyingFortress = 4205,
            _Furniture_WallDecor_Window_Seasonne = 4206,
            _Furniture_WallDecor_Window_MtBloom = 4207,
            _Furniture_WallDecor_Window_TaiMing = 4208,
            _Furniture_WallDecor_Window_Desert = 4209,
            /// <summary>
            /// Banners take 4260 to 4267. Other wall decor begins at 4300, leaving 4268 to 4299
            /// free.
            /// </summary>
            _Furniture_WallDecor_Banner_Blue = 4260,
            _Furniture_WallDecor_Banner_BlueThin = 4261,
            _Furniture_WallDecor_Banner_Green = 4262,
            _Furniture_WallDecor_Banner_GreenThin = 4263,
            _Furniture_WallDecor_Banner_Red = 4264,
            _Furniture_WallDecor_Banner_RedThin = 4265,
            _Furniture_WallDecor_Banner_Collector = 4266,
            _Furniture_WallDecor_Banner_DesertStyle = 4267,
            /// <summary>
            /// Other wall decor runs from 4300 to 4345 without a gap. It also holds some paintings,
            /// such as the TaiMing paintings at 4320 to 4329, so not every painting is in the 4000
            /// sub-block.
            /// </summary>
            _Furniture_WallDecor_Decor_Clock = 4300,
            _Furniture_WallDecor_Decor_RedFish = 4301,
            _Furniture_WallDecor_Decor_LampCandle = 4302,
            _Furniture_WallDecor_Decor_LampOil = 4303,
            _Furniture_WallDecor_Decor_LampTorch = 4304,
            _Furniture_WallDecor_Decor_CollectorEmblem = 4305,
            _Furniture_WallDecor_Decor_CollectorEmblem_Dark = 4306,
            _Furniture_WallDecor_Decor_SeasonEmblem = 4307,
            _Furniture_WallDecor_Decor_FlyingFortressLamps = 4308,
            _Furniture_WallDecor_Decor_FlyingFortressGiantScreen = 4309,
            _Furniture_WallDecor_Decor_FlyingFortressSmallScreen = 4310,
            _Furniture_WallDecor_Decor_FlyingFortressMediumScreen = 4311,
            _Furniture_WallDecor_Decor_SeasonneSock = 4312,
            _Furniture_WallDecor_Decor_TempleOfSeasonsVines = 4313,
            _Furniture_WallDecor_Decor_SeasonneGarland = 4314,
            _Furniture_WallDecor_Decor_CaveCrystalSmall = 4315,
            _Furniture_WallDecor_Decor_CaveCrystalBig = 4316,
            _Furniture_WallDecor_Decor_CaveVines = 4317,
            _Furniture_WallDecor_Decor_Mirror = 4318,
            _Furniture_WallDecor_Decor_TaiMing_Spears = 4319,
            _Furniture_WallDecor_Decor_TaiMing_SkyPainting = 4320,
            _Furniture_WallDecor_Decor_TaiMing_FlowerPaintingSmall = 4321,
            _Furniture_WallDecor_Decor_TaiMing_MoonPainting = 4322,
            _Furniture_WallDecor_Decor_TaiMing_WallDecor = 4323,
            _Furniture_WallDecor_Decor_TaiMing_Lantern = 4324,
            _Furniture_WallDecor_Decor_TaiMing_SwordBig = 4325,
            _Furniture_WallDecor_Decor_TaiMing_SwordMedium = 4326,
            _Furniture_WallDecor_Decor_TaiMing_FlowerPaintingSquare = 4327,
            _Furniture_WallDecor_Decor_TaiMing_FlowerPaintingMedium = 4328,
            _Furniture_WallDecor_Decor_TaiMing_MountainPainting = 4329,
            _Furniture_WallDecor_Decor_TaiMing_Wallflower = 4330,
            _Furniture_WallDecor_Decor_WeaponDisplayHanging = 4331,
            _Furniture_WallDecor_Decor_ToyTrain = 4332,
            _Furniture_WallDecor_Decor_PhotoPainting_SmashingGiga = 4333,
            _Furniture_WallDecor_Decor_PhotoPainting_BoarKillWhiteRabby = 4334,
            _Furniture_WallDecor_Decor_PhotoPainting_PumpkinMixer = 4335,
            _Furniture_WallDecor_Decor_DesertPoster = 4336,
            _Furniture_WallDecor_Decor_PuzzleCounter = 4337,
            /// <summary>
            /// This wall decor value, 4338, is a different member from _Misc_Fish_DeadFish at
            /// 11004. Neither converts to the other by any offset.
            /// </summary>
            _Furniture_WallDecor_Decor_DeadFish = 4338,
            _Furniture_WallDecor_Decor_HauntedBag = 4339,
            _Furniture_WallDecor_Decor_WallSpider = 4340,
            _Furniture_WallDecor_Decor_HauntedVines = 4341,
            _Furniture_WallDecor_Decor_SmallShipShelf = 4342,
            _Furniture_WallDecor_Decor_BigShipShelf = 4343,
            _Furniture_WallDecor_Decor_ShipWindow = 4344,
            _Furniture_WallDecor_Decor_HauntedPainting = 4345,
            /// <summary>
            /// BigStuff starts at 5000 and counts to 5045 without a gap. It then continues in
            /// sub-blocks at 5200, 5230, 5260 and 5300, leaving 5046 to 5199 free.
            /// </summary>
            _Furniture_BigStuff_BeerBarrel = 5000,
            _Furniture_BigStuff_BookCaseDark = 5001,
            _Furniture_BigStuff_BookCaseWhite = 5002,
            _Furniture_BigStuff_BookCaseWood = 5003,
            _Furniture_BigStuff_CandleStick = 5004,
            _Furniture_BigStuff_Fireplace = 5005,
            _Furniture_BigStuff_PlantBig = 5006,
            _Furniture_BigStuff_PlantSmall = 5007,
            _Furniture_BigStuff_ShelfDark_OBSOLETE = 5008,
            _Furniture_BigStuff_ShelfWhite_OBSOLETE = 5009,
            _Furniture_BigStuff_ShelfWood_OBSOLETE = 5010,
            _Furniture_BigStuff_WaterThingyTempleOfSeasons = 5011,
            _Furniture_BigStuff_BushTempleOfSeasons = 5012,
            _Furniture_BigStuff_TripleBushTempleOfSeasons = 5013,
            _Furniture_BigStuff_FaeStatue = 5014,
            _Furniture_BigStuff_Pumpkin = 5015,
            _Furniture_BigStuff_FlyingBroom = 5016,
            _Furniture_BigStuff_Cauldron = 5017,
            _Furniture_BigStuff_BigCrystalFlyingFortress = 5018,
            _Furniture_BigStuff_CrystalPillarFlyingFortress = 5019,
            /// <summary>
            /// The obsolete _Furniture_ChristmasTree_OBSOLETE at 10511 is a separate value from
            /// this member at 5020. A save holding either number loads as that member only.
            /// </summary>
            _Furniture_BigStuff_ChristmasTree = 5020,
            _Furniture_BigStuff_SeasonOrb = 5021,
            _Furniture_BigStuff_FlyingFortressWisp = 5022,
            _Furniture_BigStuff_HugeMushroomBlue = 5023,
            _Furniture_BigStuff_HugeMushroomPurple = 5024,
            _Furniture_BigStuff_MediumMushroomBlue = 5025,
            _Furniture_BigStuff_MediumMushroomPurple = 5026,
            _Furniture_BigStuff_SmallMushroomBlue_OBSOLETE = 5027,
            _Furniture_BigStuff_SmallMushroomPurple_OBSOLETE = 5028,
            _Furniture_BigStuff_CavePlantSmall = 5029,
            _Furniture_BigStuff_CavePlantBig = 5030,
            _Furniture_BigStuff_CavePlantThin = 5031,
            _Furniture_BigStuff_FluffyFeathers = 5032,
            _Furniture_BigStuff_CaveSpear = 5033,
            _Furniture_BigStuff_CaveBag = 5034,
            _Furniture_BigStuff_CaveHugeCrystal = 5035,
            _Furniture_BigStuff_CaveRock = 5036,
            _Furniture_BigStuff_CaveStatue = 5037,
            _Furniture_BigStuff_TaiMingBoxes = 5038,
            _Furniture_BigStuff_TaiMingBoxThin = 5039,
            _Furniture_BigStuff_TaiMingBookCase = 5040,
            _Furniture_BigStuff_TaiMingBottleShelf = 5041,
            _Furniture_BigStuff_TaiMingFlowerBox = 5042,
            _Furniture_BigStuff_TaiMingFlowerCrate = 5043,
            _Furniture_BigStuff_TaiMingWeaponStand = 5044,
            /// <summary>
            /// _Furniture_Carpet_FlyingFortressHoleWithGlass at 1003 is a carpet and a different
            /// value from this BigStuff member at 5045.
            /// </summary>
            _Furniture_BigStuff_FlyingFortressHole = 5045,
            /// <summary>
            /// Plant stages use matching offsets. An ungrown plant at 5200 + n pairs with its
            /// completed form at 5230 + n; for example, Bloomo is 5200 and 5230, and Jumpkin is
            /// 5212 and 5242. Keep the 30 gap when adding a plant.
            /// </summary>
            _Furniture_BigStuff_UnGrownPlant_Bloomo = 5200,
            _Furniture_BigStuff_UnGrownPlant_Halloweed = 5201,
            _Furniture_BigStuff_UnGrownPlant_Moss = 5202,
            _Furniture_BigStuff_UnGrownPlant_PoisonFlower = 5203,
            _Furniture_BigStuff_UnGrownPlant_PowerFlower = 5204,
            _Furniture_BigStuff_UnGrownPlant_MotherPlant = 5205,
            /// <summary>
            /// From this value on, the ungrown plants use the SmallStuff prefix. They still keep
            /// the 5200 numbering, which continues without a break.
            /// </summary>
            _Furniture_SmallStuff_UnGrownPlant_Cactus = 5206,
            /// <summary>
            /// Because the prefix changes at 5206, a test for names beginning with
            /// _Furniture_BigStuff_ covers only six of the fourteen ungrown plants. All fourteen
            /// still lie in 5200 to 5213.
            /// </summary>
            _Furniture_SmallStuff_UnGrownPlant_SuperSalad = 5207,
            _Furniture_SmallStuff_UnGrownPlant_Tomato = 5208,
            _Furniture_SmallStuff_UnGrownPlant_Lettuce = 5209,
            _Furniture_SmallStuff_UnGrownPlant_Carrot = 5210,
            _Furniture_SmallStuff_UnGrownPlant_Onion = 5211,
            _Furniture_SmallStuff_UnGrownPlant_Jumpkin = 5212,
            /// <summary>
            /// The empty form of this plant sits among the decorations at 3618. The completed plant
            /// is 5243, keeping the 30 gap, so the plant has three numbers in two blocks.
            /// </summary>
            _Furniture_SmallStuff_UnGrownPlant_OneHandWeaponPlant = 5213,
            /// <summary>
            /// The completed plants at 5230 to 5243 mirror the ungrown list entry for entry. That
            /// includes the prefix switch to SmallStuff at 5236 (Cactus), which is 5206 + 30.
            /// </summary>
            _Furniture_BigStuff_CompletedPlant_Bloomo = 5230,
            _Furniture_BigStuff_CompletedPlant_Halloweed = 5231,
            _Furniture_BigStuff_CompletedPlant_Moss = 5232,
            _Furniture_BigStuff_CompletedPlant_PoisonFlower = 5233,
            _Furniture_BigStuff_CompletedPlant_PowerFlower = 5234,
            _Furniture_BigStuff_CompletedPlant_MotherPlant = 5235,
            _Furniture_SmallStuff_CompletedPlant_Cactus = 5236,
            _Furniture_SmallStuff_CompletedPlant_SuperSalad = 5237,
            _Furniture_SmallStuff_CompletedPlant_Tomato = 5238,
            _Furniture_SmallStuff_CompletedPlant_Lettuce = 5239,
            _Furniture_SmallStuff_CompletedPlant_Carrot = 5240,
            _Furniture_SmallStuff_CompletedPlant_Onion = 5241,
            _Furniture_SmallStuff_CompletedPlant_Jumpkin = 5242,
            /// <summary>
            /// 5243 is the last completed plant. With the ungrown plants at 5200 to 5213, a
            /// fifteenth plant would take 5214 and 5244, and 5244 is still below the trees at 5260.
            /// </summary>
            _Furniture_SmallStuff_CompletedPlant_OneHandWeaponPlant = 5243,
            /// <summary>
            /// Trees start at 5260, the next block after the completed plants (5230 to 5243).
            /// </summary>
            _Furniture_BigStuff_Tree_MossyElm = 5260,
            /// <summary>
            /// Trees take 5260 to 5267 in a row. The next sub-block starts at 5300, so 5268 to 5299
            /// are free for new trees.
            /// </summary>
            _Furniture_BigStuff_Tree_AutumnOak = 5261,
            _Furniture_BigStuff_Tree_SummerOak = 5262,
            _Furniture_BigStuff_Tree_ScaryOak = 5263,
            _Furniture_BigStuff_Tree_CherryTree = 5264,
            _Furniture_BigStuff_Tree_SeasonTree = 5265,
            _Furniture_BigStuff_Tree_BigBirch = 5266,
            _Furniture_BigStuff_Tree_DryTree = 5267,
            /// <summary>
            /// From 5300, the BigStuff members mix beds, jars and other pieces up to 5331. Beds sit
            /// at 5300 to 5308 and again at 5315, 5325, 5330 and 5331, so beds do not form a range
            /// of their own.
            /// </summary>
            _Furniture_BigStuff_BedWhite = 5300,
            _Furniture_BigStuff_BedBlack = 5301,
            _Furniture_BigStuff_BedWood = 5302,
            _Furniture_BigStuff_BedHalloween = 5303,
            _Furniture_BigStuff_BedSeasonne = 5304,
            _Furniture_BigStuff_BedFlyingFortress = 5305,
            _Furniture_BigStuff_BedTaiMing = 5306,
            _Furniture_BigStuff_BedCave = 5307,
            _Furniture_BigStuff_BedTempleOfSeasons = 5308,
            _Furniture_BigStuff_AncientStatue = 5309,
            _Furniture_BigStuff_Palm = 5310,
            _Furniture_BigStuff_ExquisitePlant = 5311,
            _Furniture_BigStuff_DeadPlant = 5312,
            _Furniture_BigStuff_CrateOfDirt = 5313,
            _Furniture_BigStuff_WateringCan = 5314,
            _Furniture_BigStuff_DesertBed = 5315,
            _Furniture_BigStuff_DesertBookcase = 5316,
            _Furniture_BigStuff_LargeGrayJar = 5317,
            _Furniture_BigStuff_LargeBlueJar = 5318,
            _Furniture_BigStuff_LargeBeigeJar = 5319,
            _Furniture_BigStuff_LargeBrownJar = 5320,
            _Furniture_BigStuff_LargeGreenJar = 5321,
            _Furniture_BigStuff_Cutout_Chicken = 5322,
            _Furniture_BigStuff_Cutout_WeddingPair = 5323,
            _Furniture_BigStuff_Cutout_Snowbacca = 5324,
            _Furniture_BigStuff_GhostBed = 5325,
            _Furniture_BigStuff_Cannon = 5326,
            _Furniture_BigStuff_CannonBallPile = 5327,
            _Furniture_BigStuff_HauntedBookcase = 5328,
            _Furniture_BigStuff_HauntedGhostBag = 5329,
            _Furniture_BigStuff_Bed_DesertReg = 5330,
            /// <summary>
            /// 5331 is the highest BigStuff value. The header gives BigStuff up to 6999, so many
            /// numbers remain before the wall types at 7000.
            /// </summary>
            _Furniture_BigStuff_Bed_DesertBou = 5331,
            /// <summary>
            /// Wall types run from 7000 to 7199 and floor types from 7200 to 7399. The numbers
            /// after the prefixes are indexes within each block, for example FloorType05 is 7205.
            /// </summary>
            _Furniture_WallType00 = 7000, //plain wall
            _Furniture_WallType01 = 7001,
            _Furniture_WallType02 = 7002,
            _Furniture_WallType03_Halloween = 7003,
            _Furniture_WallType04_FlyingFortress = 7004,
            _Furniture_WallType05_Seasonne = 7005,
            _Furniture_WallType06_TempleOfSeasons_Autumn = 7006,
            _Furniture_WallType07_MtBloom = 7007,
            _Furniture_WallType08_TaiMing = 7008,
            _Furniture_WallType09_TempleOfSeasons_Summer = 7009,
            _Furniture_WallType10_TempleOfSeasons_Winter = 7010,
            _Furniture_WallType11_GreenFlowers = 7011,
            _Furniture_WallType12_Desert = 7012,
            /// <summary>
            /// 7013 is the last wall type, and the numbers above it up to 7199 are free in the wall
            /// range.
            /// </summary>
            _Furniture_WallType13_LostShip = 7013,
            /// <summary>
            /// Floor and wall indexes match up to 10, after which they differ: WallType11 is
            /// GreenFlowers, while FloorType11 is Desert. Do not assume wall 70xx and floor 72xx
            /// share a theme.
            /// </summary>
            _Furniture_FloorType00 = 7200,
            _Furniture_FloorType01 = 7201,
            _Furniture_FloorType02 = 7202,
            _Furniture_FloorType03_Halloween = 7203,
            _Furniture_FloorType04_FlyingFortress = 7204,
            _Furniture_FloorType05_Seasonne = 7205,
            _Furniture_FloorType06_TempleOfSeasons_Autumn = 7206,
            _Furniture_FloorType07_MtBloom = 7207,
            _Furniture_FloorType08_TaiMing = 7208,
            _Furniture_FloorType09_TempleOfSeasons_Summer = 7209,
            _Furniture_FloorType10_TempleOfSeasons_Winter = 7210,
            _Furniture_FloorType11_Desert = 7211,
            /// <summary>
            /// LostShip is wall type 13 at 7013 but floor type 12 at 7212, so the same theme has a
            /// different index in each block. A conversion from wall to floor by subtracting 7000
            /// and adding 7200 pairs mismatched themes from index 11 upward.
            /// </summary>
            _Furniture_FloorType12_LostShip = 7212,

            /*
             * FISH ID's 11000 - 11999
             */
            _Misc_Fish_Fishie = 11000,
            /// <summary>
            /// Fish run from 11000 to 11045 without a gap, with the Display and token entries
            /// inside the run. Counting the values in this range counts those entries as well as
            /// the plain fish.
            /// </summary>
            _Misc_Fish_FishieGreen = 11001,
            _Misc_Fish_Clam = 11002,
            _Misc_Fish_Crabby = 11003,
            _Misc_Fish_DeadFish = 11004,
            _Misc_Fish_Eel = 11005,
            /// <summary>
            /// Several fish have a matching Display value with the next number, for example Eel at
            /// 11005 and EelDisplay at 11006. A new fish inserted in between would break that
            /// pattern.
            /// </summary>
            _Misc_Fish_EelDisplay = 11006,
            _Misc_Fish_Fatty = 11007,
            _Misc_Fish_FattyDisplay = 11008,
            /// <summary>
            /// Only some fish have a Display entry. Mes, Salmon, SeaHorse and the others without
            /// one are followed directly by the next fish, so value + 1 is a Display entry only for
            /// the fish that have one.
            /// </summary>
            _Misc_Fish_Mes = 11009,
            _Misc_Fish_Moray = 11010,
            _Misc_Fish_MorayDisplay = 11011,
            _Misc_Fish_Octopus = 11012,
            _Misc_Fish_OctopusDisplay = 11013,
            _Misc_Fish_Salmon = 11014,
            _Misc_Fish_SeaHorse = 11015,
            _Misc_Fish_Shrimp = 11016,
            _Misc_Fish_Squid = 11017,
            _Misc_Fish_Starfish = 11018,
            _Misc_Fish_Stingray = 11019,
            _Misc_Fish_StingrayDisplay = 11020,
            _Misc_Fish_Ghostfish = 11021,
            _Misc_Fish_Zombiefish = 11022,
            _Misc_Fish_Vampirefish = 11023,
            _Misc_Fish_FrankenFish = 11024,
            _Misc_Fish_FrankenFishDisplay = 11025,
            /// <summary>
            /// The token comes before the fish here, 11026 then 11027, with the display following
            /// at 11028.
            /// </summary>
            _Misc_Fish_RedFatty_Token = 11026,
            _Misc_Fish_RedFatty = 11027,
            _Misc_Fish_RedFattyDisplay = 11028,
            _Misc_Fish_Fishstick = 11029,
            _Misc_Fish_Icefish = 11030,
            _Misc_Fish_Penguish = 11031,
            _Misc_Fish_PenguishDisplay = 11032,
            _Misc_Fish_SnowFish = 11033,
            _Misc_Fish_Yetish = 11034,
            _Misc_Fish_YetishDisplay = 11035,
            _Misc_Fish_Rockfish = 11036,
            _Misc_Fish_Anglerfish = 11037,
            _Misc_Fish_AnglerfishDisplay = 11038,
            _Misc_Fish_Crystalfish = 11039,
            _Misc_Fish_Goldfish = 11040,
            _Misc_Fish_Mossfish = 11041,
            _Misc_Fish_Bottle = 11042,
            _Misc_Fish_SandShark = 11043,
            _Misc_Fish_Cactish = 11044,
            /// <summary>
            /// This is the highest fish value, 11045. A new fish placed after it makes this member
            /// no longer the last, so check what the value is compared against before adding one.
            /// </summary>
            _Misc_Fish_LASTFISH = 11045,

            /*
             * CARD ID's
             */

            Card = 18000,


            /*
             * COIN ID's
             */

            _Coin_SmallSilver = 19000,
            /// <summary>
            /// The four value coins take 19000 to 19003, with small before big and silver before
            /// gold in each pair.
            /// </summary>
            _Coin_BigSilver = 19001,
            _Coin_SmallGold = 19002,
            _Coin_BigGold = 19003,
            /// <summary>
            /// _Coin_Copper is an alias of _Coin_SmallSilver at 19000. A copper coin and a small
            /// silver coin are therefore the same value, and Enum.ToString may show either name.
            /// </summary>
            _Coin_Copper = _Coin_SmallSilver,
            /// <summary>
            /// __ValueCoins_First is a third name for 19000. It and _Coin_Copper add names to
            /// Enum.GetNames without adding coins.
            /// </summary>
            __ValueCoins_First = _Coin_SmallSilver,
            /// <summary>
            /// 19004 is one above the highest coin, _Coin_BigGold at 19003, and no other member has
            /// this number. A test of value &gt;= __ValueCoins_First and value &lt;
            /// __ValueCoins_Last selects exactly the four coins. A test using &lt;= also accepts
            /// 19004, which names no coin.
            /// </summary>
            __ValueCoins_Last = 19004,
            /// <summary>
            /// 19100 starts an orb group inside the 19000 block, apart from the coins at 19000 to
            /// 19003.
            /// </summary>
            _Orb_Health_Medium = 19100,

            /* OFFHANDED ID's 20000 - 29999 */

            _Shield_WoodenShield = 20000,
            /// <summary>
            /// Shields count from 20000 to 20022 without a gap, with the Promo pair inside the run.
            /// The next shield would be 20023.
            /// </summary>
            _Shield_TestShield = 20001,
            _Shield_Barrel = 20002,
            _Shield_Crystal = 20003,
            _Shield_Iron = 20004,
            _Shield_Wisp = 20005,
            _Shield_WintersGuard = 20006,
            _Shield_GiftBoxShield = 20007,
            _Shield_MushroomShield = 20008,
            _Shield_Polished = 20009,
            _Shield_Shiidu = 20010,
            _Shield_ThornWormShield = 20011,
            _Shield_SuperCrystal = 20012,
            _Shield_CameraShield = 20013,
            _Shield_SolemShield = 20014,
            _Shield_CalculatorShield = 20015,
            _Shield_RobustShield = 20016,
            _Shield_CrabShield = 20017,
            /// <summary>
            /// Several gear blocks have a Promo and a PromoLocked pair. The numbers are not always
            /// adjacent: for two-handed gear they are 60022 and 60024, with RedSlimeHammer between
            /// them.
            /// </summary>
            _Shield_Promo = 20018,
            /// <summary>
            /// In the shield, hat (30095, 30096), facegear (40019, 40020) and one-handed (50027,
            /// 50028) blocks, each PromoLocked directly follows its Promo. This does not hold in
            /// the two-handed block.
            /// </summary>
            _Shield_PromoLocked = 20019,
            _Shield_CogShield = 20020,
            _Shield_BookShield = 20021,
            _Shield_SunShield = 20022,

            //HATS ID's 30000 - 39999
            _Hat_Strawboater = 30000,
            /// <summary>
            /// Hats fill 30000 to 30099 without a gap, exactly one hundred members. The next hat
            /// would be 30100, still inside the hat range.
            /// </summary>
            _Hat_BabyDevilHorns = 30001,
            _Hat_Halo = 30002,
            _Hat_SlimeHat = 30003,
            _Hat_AppleHat = 30004,
            _Hat_PumpkinMask = 30005,
            _Hat_Bandana = 30006,
            _Hat_Can = 30007,
            _Hat_GuardHat = 30008,
            _Hat_Keps = 30009,
            _Hat_Mossa = 30010,
            _Hat_Rosett_Blue = 30011,
            _Hat_Rosett_Green = 30012,
            _Hat_Rosett_Pink = 30013,
            _Hat_Rosett_Red = 30014,
            _Hat_Garland_BluePetals = 30015,
            _Hat_Garland_PurplePetals = 30016,
            _Hat_Ushanka = 30017,
            _Hat_ChickenHat = 30018,
            _Hat_Chimney = 30019,
            _Hat_ArchersApple = 30020,
            _Hat_Crown = 30021,
            _Hat_Eggshell = 30022,
            _Hat_Fish = 30023,
            _Hat_PopeHat = 30024,
            _Hat_WitchHat = 30025,
            _Hat_Phaseface = 30026,
            _Hat_LeatherCap = 30027,
            _Hat_IronCap = 30028,
            _Hat_BrawlerHelmet = 30029,
            _Hat_GoblinHat = 30030,
            /// <summary>
            /// The slime hat colours are spread out: the plain one is 30003, with blue at 30031,
            /// red at 30038 and orange at 30083. No offset gets from one colour to another.
            /// </summary>
            _Hat_SlimeHat_Blue = 30031,
            _Hat_Paperbag = 30032,
            _Hat_Earmuffs = 30033,
            _Hat_CatEars = 30034,
            _Hat_Turban = 30035,
            _Hat_ChefHat = 30036,
            _Hat_ValkyrieHat_Neutral = 30037,
            _Hat_SlimeHat_Red = 30038,
            /// <summary>
            /// The knight and mage hats each take three numbers, 30039 to 30041 and 30042 to 30044.
            /// Both use the same season order, summer, winter then autumn, so the mage hat is the
            /// knight hat + 3.
            /// </summary>
            _Hat_SeasonKnight_Summer = 30039,
            _Hat_SeasonKnight_Winter = 30040,
            _Hat_SeasonKnight_Autumn = 30041,
            _Hat_SeasonMage_Summer = 30042,
            _Hat_SeasonMage_Winter = 30043,
            _Hat_SeasonMage_Autumn = 30044,
            _Hat_SantaHat = 30045,
            _Hat_RedSlimeKingHat = 30046,
            _Hat_BoarHat = 30047,
            _Hat_PeckoHat = 30048,
            _Hat_SnowbaccaHat = 30049,
            _Hat_HoodOfDarkness = 30050,
            _Hat_BunnyEars = 30051,
            _Hat_Beret = 30052,
            _Hat_HornedCap = 30053,
            _Hat_Crystal = 30054,
            _Hat_CrystalMulti = 30055,
            _Hat_Mushroom = 30056,
            _Hat_MushroomMulti = 30057,
            _Hat_AnglerFish = 30058,
            _Hat_Helmet = 30059,
            _Hat_OrnateHelmet = 30060,
            _Hat_StatueMask = 30061,
            _Hat_BananaHat = 30062,
            _Hat_SideBow_Red = 30063,
            _Hat_SideBow_Green = 30064,
            _Hat_SideBow_Purple = 30065,
            _Hat_SideBow_Blue = 30066,
            _Hat_FancyHat = 30067,
            _Hat_BigBandana = 30068,
            _Hat_PowerFlower = 30069,
            _Hat_Wormy = 30070,
            /// <summary>
            /// The seven headbelt colours take 30071 to 30077 in the order the names list them.
            /// This is a fixed sequence a new colour cannot join in the middle.
            /// </summary>
            _Hat_DojoHeadbelt_White = 30071,
            _Hat_DojoHeadbelt_Yellow = 30072,
            _Hat_DojoHeadbelt_Blue = 30073,
            _Hat_DojoHeadbelt_Purple = 30074,
            _Hat_DojoHeadbelt_Brown = 30075,
            _Hat_DojoHeadbelt_Black = 30076,
            _Hat_DojoHeadbelt_Red = 30077,
            /// <summary>
            /// The fae wings at 30078 to 30081 order their seasons summer, autumn, spring, winter.
            /// This differs from the knight and mage order, so a season index cannot be shared
            /// between those hats and the wings.
            /// </summary>
            _Hat_FaeWings_Summer = 30078,
            _Hat_FaeWings_Autumn = 30079,
            _Hat_FaeWings_Spring = 30080,
            _Hat_FaeWings_Winter = 30081,
            _Hat_SailorHat = 30082,
            _Hat_SlimeHat_Orange = 30083,
            _Hat_BarrelHat = 30084,
            _Hat_Fez = 30085,
            _Hat_JesterHat = 30086,
            _Hat_Pan = 30087,
            _Hat_Pyramid = 30088,
            _Hat_Partyhat_Blue = 30089,
            _Hat_Partyhat_Red = 30090,
            _Hat_Partyhat_Green = 30091,
            _Hat_CrabHelm = 30092,
            _Hat_PirateHat = 30093,
            _Hat_RoboticEars = 30094,
            _Hat_Promo = 30095,
            _Hat_PromoLocked = 30096,
            _Hat_ArenaHat = 30097,
            _Hat_ThornMane = 30098,
            _Hat_Antlers = 30099,


            //FACEGEAR ID's 40000 - 49999
            _Facegear_Blindfold = 40000,
            /// <summary>
            /// Facegear runs from 40000 to 40022 without a gap. _Facegear_BlindfoldWhite at 40016
            /// is a separate value from _Facegear_Blindfold at 40000.
            /// </summary>
            _Facegear_Glasses = 40001,
            _Facegear_Beard = 40002,
            _Facegear_Cigarr = 40003,
            _Facegear_Masque = 40004,
            _Facegear_ScreamMask = 40005,
            _Facegear_Scar = 40006,
            _Facegear_EyebrowsAngry = 40007,
            _Facegear_FancyBeard = 40008,
            _Facegear_SkiGoggles = 40009,
            _Facegear_SantaBeard = 40010,
            _Facegear_SpinsectFeelers = 40011,
            _Facegear_GasMask = 40012,
            _Facegear_NohMask = 40013,
            _Facegear_OniMask = 40014,
            _Facegear_MonkeyEars = 40015,
            _Facegear_BlindfoldWhite = 40016,
            _Facegear_HybridGlasses = 40017,
            _Facegear_SpectralBlindfold = 40018,
            _Facegear_Promo = 40019,
            _Facegear_PromoLocked = 40020,
            _Facegear_EyeMask = 40021,
            _Facegear_FunnyMask = 40022,

            //ONE HANDED WEAPONS ID's 50000 - 59999
            _OneHanded_WoodenSword = 50000,
            /// <summary>
            /// One-handed weapons run from 50000 to 50030 without a gap. _TwoHanded_WoodenSword
            /// also resolves to 50000, the first value here.
            /// </summary>
            _OneHanded_CarrotSword = 50001,
            _OneHanded_Morningstar = 50002,
            _OneHanded_IronSword = 50003,
            _OneHanded_Stinger = 50004,
            _OneHanded_Rod = 50005,
            _OneHanded_RubyRod = 50006,
            _OneHanded_SteelSword = 50007,
            _OneHanded_LaserSword = 50008,
            _OneHanded_RedFlowerWhip = 50009,
            _OneHanded_ToyWand = 50010,
            _OneHanded_AutumnSword = 50011,
            _OneHanded_Pickaxe = 50012,
            _OneHanded_RedLaserSword = 50013,
            _OneHanded_Scimitar = 50014,
            _OneHanded_AncientFan = 50015,
            _OneHanded_BambooSword = 50016,
            _OneHanded_MarinoRapier = 50017,
            _OneHanded_EggstraDeliciousRecipes = 50018,
            _OneHanded_TheQuill = 50019,
            _OneHanded_Mace = 50020,
            _OneHanded_WarlockRod = 50021,
            _OneHanded_BestOfEggstraDeliciousRecipes = 50022,
            _OneHanded_CrabClaw = 50023,
            _OneHanded_SkeletonHand = 50024,
            _OneHanded_WoodenLeg = 50025,
            _OneHanded_EmptyBottle = 50026,
            _OneHanded_Promo = 50027,
            _OneHanded_PromoLocked = 50028,
            _OneHanded_UgrasScroll = 50029,
            _OneHanded_PlantBlade = 50030,

            //TWO-HANDED ID's 60000 - 69999
            _TwoHanded_Claymore = 60000,
            /// <summary>
            /// Two-handed weapons run from 60000 to 60025 without a gap. This includes the
            /// deprecated 60007 and the Promo pair split by RedSlimeHammer.
            /// </summary>
            _TwoHanded_Stick = 60001,
            _TwoHanded_Lantern = 60002,
            _TwoHanded_Club = 60003,
            _TwoHanded_SpikedClub = 60004,
            _TwoHanded_GreatAxe = 60005,
            _TwoHanded_LumberAxe = 60006,
            /// <summary>
            /// This value remains in the list even though it is marked deprecated, so stored items
            /// that use 60007 still resolve.
            /// </summary>
            _TwoHanded_SlimeHammer = 60007, //DEPRECATED
            _TwoHanded_WinterSpear = 60008,
            _TwoHanded_SummerHammer = 60009,
            _TwoHanded_BirchBranch = 60010,
            _TwoHanded_Icicle = 60011,
            _TwoHanded_Staff = 60012,
            _TwoHanded_Mushroom = 60013,
            _TwoHanded_Broadsword = 60014,
            _TwoHanded_AngelsThirst = 60015,
            _TwoHanded_BladeOfEchoes = 60016,
            _TwoHanded_CactusClub = 60017,
            _TwoHanded_CurvedSpear = 60018,
            _TwoHanded_GiantScimitar = 60019,
            _TwoHanded_LaserClaymore = 60020,
            _TwoHanded_BugNet = 60021,
            _TwoHanded_Promo = 60022,
            _TwoHanded_RedSlimeHammer = 60023,
            _TwoHanded_PromoLocked = 60024,
            _TwoHanded_SlimeStaff = 60025,
            /// <summary>
            /// _TwoHanded_WoodenSword equals _OneHanded_WoodenSword, 50000, which lies in the
            /// one-handed range. A category test by number puts this name with the one-handed
            /// weapons. The two names cannot both be case labels in one switch.
            /// </summary>
            _TwoHanded_WoodenSword = _OneHanded_WoodenSword,

            //PROJETILE WEAPON ID's  70000-70199
            _Bow_WoodenBow = 70000,
            /// <summary>
            /// Bows take 70000 to 70005. The Level names start at 2 on 70001, so _Bow_LevelN is
            /// 70000 + N - 1; for example, _Bow_Level6 is 70005.
            /// </summary>
            _Bow_Level2 = 70001,
            _Bow_Level3 = 70002,
            _Bow_Level4 = 70003,
            _Bow_Level5 = 70004,
            _Bow_Level6 = 70005,

            //ID's 70200 - 70299 are ARROWS
            _Bow_Arrows = 70200,

            //ACCESSORY ID's 80000 - 89999
            _Accessory_RabbitsFoot = 80000,
            /// <summary>
            /// Accessories run from 80000 to 80036 without a gap. _Accessory_SlimeRing at 80009 is
            /// a different value from _Special_SlimeRing at 170003.
            /// </summary>
            _Accessory_Scarf = 80001,
            _Accessory_VoodooDoll = 80002,
            /// <summary>
            /// The colour order differs between sets. Amulet01 goes blue, red, yellow (80003 to
            /// 80005), while Ring01 and Ring02 go yellow, blue, red (80006 to 80008 and 80017 to
            /// 80019). A colour index valid for rings does not fit amulets.
            /// </summary>
            _Accessory_Amulet01Blue = 80003,
            _Accessory_Amulet01Red = 80004,
            _Accessory_Amulet01Yellow = 80005,
            _Accessory_Ring01Yellow = 80006,
            _Accessory_Ring01Blue = 80007,
            _Accessory_Ring01Red = 80008,
            _Accessory_SlimeRing = 80009,
            _Accessory_PlasmaBracelet = 80010,
            _Accessory_MissileControlUnit = 80011,
            _Accessory_Gloves = 80012,
            _Accessory_EarringsOfBalance = 80013,
            _Accessory_IceCrystalPendant = 80014,
            _Accessory_LarvaArmband = 80015,
            _Accessory_LightningGlove = 80016,
            _Accessory_Ring02Yellow = 80017,
            _Accessory_Ring02Blue = 80018,
            _Accessory_Ring02Red = 80019,
            _Accessory_ButterflyBrooch = 80020,
            _Accessory_RibbonBroochRed = 80021,
            _Accessory_RibbonBroochGreen = 80022,
            _Accessory_RibbonBroochBlue = 80023,
            _Accessory_AncientPendant = 80024,
            _Accessory_MagicBattery = 80025,
            _Accessory_CameraLens = 80026,
            _Accessory_LuckyNumberSeven = 80027,
            _Accessory_GoldenEarrings = 80028,
            _Accessory_CaptainBonesHead = 80029,
            _Accessory_SkullRing = 80030,
            _Accessory_RestlessSpirit = 80031,
            _Accessory_KobesTag = 80032,
            _Accessory_EndasilsMysteryCube = 80033,
            _Accessory_GoldenThree = 80034,
            _Accessory_Triskele = 80035,
            _Accessory_EazsunsRing = 80036,


            //ARMOR ID's 90000 - 99999
            _Armor_Shawl = 90000,
            /// <summary>
            /// Armor runs from 90000 to 90026 without a gap. The -1 alias _NoArmor lies outside
            /// this range.
            /// </summary>
            _Armor_AdventureShirt = 90001,
            _Armor_Vest = 90002,
            _Armor_Shirt = 90003,
            _Armor_KnittedShirt = 90004,
            _Armor_BrawlerPlate = 90005,
            _Armor_SlimeArmor = 90006,
            _Armor_AdventureVest = 90007,
            _Armor_ChainMail = 90008,
            _Armor_GoblinJacket = 90009,
            _Armor_ArmorOfAutumn = 90010,
            _Armor_ApprenticeRobe = 90011,
            _Armor_RobeOfEnergy = 90012,
            _Armor_RobeOfFocus = 90013,
            _Armor_SpinsectArmor = 90014,
            _Armor_LabCoat = 90015,
            _Armor_PurpleKimono = 90016,
            _Armor_RedKimono = 90017,
            _Armor_Breastplate = 90018,
            _Armor_WornCropTop = 90019,
            _Armor_BarbarianStrap = 90020,
            _Armor_FightingVest = 90021,
            _Armor_WizardArmor = 90022,
            _Armor_WarriorArmor = 90023,
            _Armor_CrabbyArmor = 90024,
            _Armor_DaisyArmor = 90025,
            _Armor_NinjaSuit = 90026,


            //SHOES ID's 100000 - 109999
            _Shoes_MountainBoots = 100000,
            /// <summary>
            /// Shoes run from 100000 to 100015 without a gap. Like every block from 70000 up, these
            /// numbers exceed 65535, so they need the full int range of the enumeration.
            /// </summary>
            _Shoes_Sandals = 100001,
            _Shoes_BirdFeet = 100002,
            _Shoes_Socks = 100003,
            _Shoes_GoblinShoes = 100004,
            _Shoes_PhasemanBoots = 100005,
            _Shoes_SummerGreaves = 100006,
            _Shoes_Rollerblades = 100007,
            _Shoes_CrystalPumps = 100008,
            _Shoes_SturdyBoots = 100009,
            _Shoes_Geta = 100010,
            _Shoes_TaiMingShoes = 100011,
            _Shoes_FancySandals = 100012,
            _Shoes_VeryOrdinaryShoes = 100013,
            _Shoes_BootsOfBloodthirst = 100014,
            _Shoes_MushroomSlippers = 100015,

            //CLOTHING ID's 110000 - 119999
            Jacket_PC_Green = 110000,
            /// <summary>
            /// These six members have neither the leading underscore nor a category prefix. A
            /// name-prefix test will not find them; only their numbers, 110000 to 110005, mark them
            /// as clothing.
            /// </summary>
            Shorts_Camo = 110001,
            Shirt_PC_Green = 110002,
            ShortSleeve_White = 110003,
            RetroJacket_Orange = 110004,
            RetroSnapback_Blue = 110005,


            //HAIR ID's: 160000 - 169999
            _Hairdo_Gay = 160000,
            /// <summary>
            /// The first hairstyle sub-block runs from 160000 to 160011 without a gap. The second
            /// sub-block repeats that layout from 160500 to 160511.
            /// </summary>
            _Hairdo_Ron = 160001,
            _Hairdo_Random = 160002,
            _Hairdo_Ful = 160003,
            _Hairdo_Trist = 160004,
            _Hairdo_Struts = 160005,
            _Hairdo_Saiya = 160006,
            _Hairdo_Afro = 160007,
            _Hairdo_Samurai = 160008,
            _Hairdo_Long01 = 160009,
            _Hairdo_Mohawk = 160010,
            _Hairdo_Baldie = 160011,
            /// <summary>
            /// This alias takes the value of the first hairstyle, 160000, and adds no new
            /// hairstyle. Enum.GetNames therefore lists one more name than there are hairstyles in
            /// this sub-block.
            /// </summary>
            _Hair_Male_Intro_Starter = _Hairdo_Gay,

            /// <summary>
            /// Hairstyles are split into two sub-blocks of 500: 160000 onward and 160500 onward.
            /// Add a new style at the end of the matching sub-block.
            /// </summary>
            _Hairdo_Sephina = 160500,
            _Hairdo_Ponytail = 160501,
            _Hairdo_Buns = 160502,
            _Hairdo_FemGay = 160503,
            _Hairdo_Quistis = 160504,
            _Hairdo_Short01 = 160505,
            _Hairdo_Short02 = 160506,
            _Hairdo_Sidetails = 160507,
            _Hairdo_Buns02 = 160508,
            _Hairdo_Buns02Single = 160509,
            _Hairdo_Short03 = 160510,
            _Hairdo_BaldieFem = 160511,
            /// <summary>
            /// This alias is 160500, the first entry of the second sub-block. Like the other
            /// starter alias, it is a second name for an existing hairstyle, not a thirteenth one.
            /// </summary>
            _Hair_Female_Intro_Starter = _Hairdo_Sephina,


            //SPECIAL ID's 170000 - 179999
            _SpecialPickup_DiggingToken = 170000,
            /// <summary>
            /// Special items run from 170000 to 170050 without a gap. Several of them share words
            /// with members in other blocks, for example _Special_SlimeStaffDisplay at 170046 and
            /// _TwoHanded_SlimeStaff at 60025, but these are separate values.
            /// </summary>
            _Special_TeleportDevice = 170001, //scroll
            _Special_TeleportPlate = 170002,
            _Special_SlimeRing = 170003,
            _Special_CarrotSwordPickup = 170004,
            _Special_CoinPurseA = 170005,
            _Special_OneArrow = 170006,
            _Special_SomeArrows = 170007,
            _Special_CarpenterHammer = 170008,
            _Special_StonecutterMaterials = 170009,
            _Special_GiantSlimeEssence = 170010,
            _Special_BloomoSeed = 170011,
            _Special_FatfishToken = 170012,
            _Special_EternalFlame = 170013,
            _Special_GhastlyVeil = 170014,
            _Special_LastStraw = 170015,
            _Special_RootOfEvil = 170016,
            _Special_SeedOfDoubt = 170017,
            /// <summary>
            /// The four presents lettered A to D take 170018 to 170021 in letter order. The
            /// letter's position is value - 170018, so D gives 3.
            /// </summary>
            _Special_GrinchPresentA = 170018,
            _Special_GrinchPresentB = 170019,
            _Special_GrinchPresentC = 170020,
            _Special_GrinchPresentD = 170021,
            _Special_RoyalJelly = 170022,
            _Special_BakingSoda = 170023,
            /// <summary>
            /// The relic and reward sets each take three consecutive numbers, 170024 to 170026 and
            /// 170027 to 170029. The suffix 01 maps to the first number of each set.
            /// </summary>
            _Special_CavelingRelic01 = 170024,
            _Special_CavelingRelic02 = 170025,
            _Special_CavelingRelic03 = 170026,
            _Special_LurifixReward01 = 170027,
            _Special_LurifixReward02 = 170028,
            _Special_LurifixReward03 = 170029,
            _Special_TimekeeperCrown = 170030,
            _Special_Chicken = 170031,
            _Special_ThousandYearAle = 170032,
            _Special_TaiMingBottle = 170033,
            _Special_EmblemOfValor = 170034,
            _Special_EmblemOfLoyalty = 170035,
            _Special_EmblemOfFaith = 170036,
            _Special_ZhamlasCrown_Untainted = 170037,
            _Special_AngelsThirstPickup = 170038,
            _Special_RabbyDisplay = 170039,
            _Special_TalentOrbPickup = 170040,
            _Special_ChestIcon_FlyingFortress = 170041,
            _Special_SilverSkillPointPickup = 170042,
            _Special_GoldSkillPointPickup = 170043,
            _Special_SpawnPin = 170044,
            _Special_RedSlimeCubeToken = 170045,
            _Special_SlimeStaffDisplay = 170046,
            _Special_EssenceInFinalChest = 170047,
            /// <summary>
            /// The three casino displays take 170048 to 170050 and close the special block. The
            /// next free number is 170051.
            /// </summary>
            _Special_GoodWeaponCasinoDisplay = 170048,
            _Special_GoodArmorCasinoDisplay = 170049,
            _Special_GoodAccessoryCasinoDisplay = 170050,



            /*
             * ARCADIA BLESSINGS ID's 171000 - 171999
             */
            _ArcadiaBlessings_ThreeTalents = 171000,
            /// <summary>
            /// The blessings take 171000 to 171005. The range named above runs to 171999, so there
            /// is room for many more.
            /// </summary>
            _ArcadiaBlessings_GoldSkillPoint = 171001,
            _ArcadiaBlessings_Level = 171002,
            _ArcadiaBlessings_TonsOfGold = 171003,
            _ArcadiaBlessings_Heal = 171004,
            _ArcadiaBlessings_LoodGold = 171005,

            /*
             * CHAOS MODE UPGRADES ID's 172000 - 172999
             */
            _ChaosModeUpgrade_HPUp = 172000,
            /// <summary>
            /// The generic upgrades run from 172000 to 172006 without a gap. The last of them has
            /// its own name, and that name marks the end of the group.
            /// </summary>
            _ChaosModeUpgrade_ATKUp = 172001,
            _ChaosModeUpgrade_CSPDUp = 172002,
            _ChaosModeUpgrade_EPRegUp = 172003,
            _ChaosModeUpgrade_MaxEPUp = 172004,
            _ChaosModeUpgrade_TalentPoints = 172005,
            /// <summary>
            /// This is the highest value in the generic upgrade group, which starts at 172000. A
            /// new generic upgrade would take 172007 or later, and then this member is no longer
            /// the last one.
            /// </summary>
            _ChaosModeUpgrade_LastDroppableGeneric = 172006,

            /// <summary>
            /// This value and _ChaosModeUpgrade_SpellEnd mark the ends of a 3000-wide block, 173000
            /// to 175999, with no named members between them. Anything placed in that span falls
            /// inside these bounds, so keep other items out of it.
            /// </summary>
            _ChaosModeUpgrade_SpellStart = 173000,
            /// <summary>
            /// _ChaosModeUpgrade_Spell and _ChaosModeUpgrade_SpellStart are both 173000, so the
            /// start bound is itself a usable item name. A test against the block written as value
            /// &gt; SpellStart, not &gt;=, leaves out 173000 and with it _ChaosModeUpgrade_Spell.
            /// </summary>
            _ChaosModeUpgrade_Spell = _ChaosModeUpgrade_SpellStart,
            /// <summary>
            /// This is the upper bound of the spell block that opens at
            /// _ChaosModeUpgrade_SpellStart. It sits below 180000, where the key items begin, so
            /// the block cannot grow past this value.
            /// </summary>
            _ChaosModeUpgrade_SpellEnd = 175999,

            /* KEY ITEMS: 180000 - 189999 */
            _KeyItem_FishingRod = 180000,

            /// <summary>
            /// Key items run from 180000 to 180091 without a gap. The blank lines between the
            /// groups are layout only and do not affect the numbers.
            /// </summary>
            _KeyItem_GoldenCarrot = 180001,
            _KeyItem_JuicyApple = 180002,
            _KeyItem_CandyCane = 180003,

            _KeyItem_Quiver = 180004,

            _KeyItem_Key = 180005,

            _KeyItem_FFAmulet = 180006,
            _KeyItem_RoguelikeEssence = 180007,
            _KeyItem_STGauntlet = 180008,

            _KeyItem_SantaCookie = 180009,
            _KeyItem_MiniSantaTruffles = 180010,
            _KeyItem_GiftBand = 180011,
            _KeyItem_FriedEel = 180012,
            /// <summary>
            /// The Display entry at 180013 does not follow its item at 180011, because
            /// _KeyItem_FriedEel sits between them. The fish-style rule of Display = item + 1 does
            /// not apply here.
            /// </summary>
            _KeyItem_GiftBand_Display = 180013,

            _KeyItem_BeeTamingFlower = 180014,
            _KeyItem_LotsOfHoney = 180015,

            _KeyItem_CavelingKey = 180016,
            _KeyItem_CavelingFlute = 180017,
            _KeyItem_StevesFathersPickaxe = 180018,
            _KeyItem_CrystalChisel = 180019,

            _KeyItem_TaiMingResidenceKey = 180020,
            _KeyItem_MikiBall = 180021,
            _KeyItem_MikiBall_Cursed = 180022,

            _KeyItem_PuzzleWorldMonkeyKey = 180023,

            _KeyItem_ZhamlaCrown = 180024,
            _KeyItem_ZhamlaBraazlet = 180025,
            _KeyItem_ZhamlaSword = 180026,

            _KeyItem_PlayerHomeKey = 180027,

            _KeyItem_Lumber = 180028,
            _KeyItem_TimeshiftCrystal = 180029,

            _KeyItem_CursedRedApple = 180030,
            _KeyItem_WhiteCarrot = 180031,

            /// <summary>
            /// The four steps are consecutive, so StepN is 180031 + N; for example, Step1 is 180032
            /// and Step4 is 180035.
            /// </summary>
            _KeyItem_LifeInsuranceStep1 = 180032,
            _KeyItem_LifeInsuranceStep2 = 180033,
            _KeyItem_LifeInsuranceStep3 = 180034,
            _KeyItem_LifeInsuranceStep4 = 180035,

            _KeyItem_Camera = 180036,

            _KeyItem_BirdFeedSack = 180037,
            _KeyItem_TranslationTome = 180038,

            _KeyItem_RedSunRuby = 180039,

            _KeyItem_PennAutograph = 180040,

            _KeyItem_VegetableTamingItem = 180041,

            _KeyItem_KnotsHat = 180042,

            _KeyItem_KingweedRoot = 180043,

            _KeyItem_StatueHairOrnament = 180044,

            _KeyItem_KatarinaSunscreen = 180045,

            _KeyItem_MalletIceCream = 180046,

            _KeyItem_CatLocket = 180047,

            _KeyItem_FinderStuff_PlateShard = 180048,
            _KeyItem_FinderStuff_Comb = 180049,
            _KeyItem_FinderStuff_Fork = 180050,

            _KeyItem_GhostShipKey = 180051,
            _KeyItem_Gunpowder = 180052,
            _KeyItem_SheetMusic = 180053,
            _KeyItem_BouncerTShirt = 180054,
            _KeyItem_BarbackCleaningRag = 180055,

            _KeyItem_Psychosis_Obsession = 180056,
            _KeyItem_Psychosis_Expectations = 180057,
            _KeyItem_Psychosis_Deceit = 180058,

            _KeyItem_TwiSight = 180059,
            _KeyItem_DrBorisBook = 180060,
            _KeyItem_DivaMirror = 180061,
            _KeyItem_TanniesTicket = 180062,
            _KeyItem_BrulesHead = 180063,

            _KeyItem_AgedRum = 180064,
            _KeyItem_Fertilizer = 180065,

            /// <summary>
            /// The eight butterfly colours take 180066 to 180073 in the listed order. Their
            /// positions are value - 180066, so Teal gives 7.
            /// </summary>
            _KeyItem_BigButterfly_Blue = 180066,
            _KeyItem_BigButterfly_Red = 180067,
            _KeyItem_BigButterfly_Green = 180068,
            _KeyItem_BigButterfly_Pink = 180069,
            _KeyItem_BigButterfly_Magenta = 180070,
            _KeyItem_BigButterfly_Purple = 180071,
            _KeyItem_BigButterfly_Yellow = 180072,
            _KeyItem_BigButterfly_Teal = 180073,

            _KeyItem_GildedFlasks = 180074,

            _KeyItem_Eacorn = 180075,

            _KeyItem_SuperSaladLeaf = 180076,

            _KeyItem_DesertRose = 180077,

            _KeyItem_GenericIceCream = 180078,

            _KeyItem_DeviousToaster = 180079,
            _KeyItem_Leafcifer = 180080,

            _KeyItem_GhostTrap = 180081,
            _KeyItem_GhostTrapPine = 180082,

            _KeyItem_CharlottesLetter = 180083,
            _KeyItem_CharlottesPendant = 180084,

            _KeyItem_CatalystOfMortality = 180085,
            _KeyItem_CatalystOfPower = 180086,
            _KeyItem_CatalystOfAwakening = 180087,


            _KeyItem_PennWryteFinale_Love = 180088,
            _KeyItem_PennWryteFinale_Power = 180089,
            _KeyItem_PennWryteFinale_Duty = 180090,
            /// <summary>
            /// 180091 is the last key item. New key items would start at 180092, below the eggs at
            /// 181000.
            /// </summary>
            _KeyItem_CasinoChestKey = 180091,

            //eggs  ID's 181000-181999
            _Egg_Chicken = 181000,
            /// <summary>
            /// Eggs use 181000 to 181007, which lies inside the key item range of 180000 to 189999
            /// named above, not in a block of their own. A test of that range therefore also
            /// returns true for every egg.
            /// </summary>
            _Egg_MiniChicken = 181001,

            _Egg_FluffyFeathers = 181002,

            _Egg_HealthLood = 181003,
            _Egg_TalentLood = 181004,
            _Egg_GoldenLood = 181005,
            _Egg_TreasureLood = 181006,
            _Egg_PinLood = 181007,

            //key item phase icons  190000-190999
            _Icon_PhaseShape_Orb = 190000,
            /// <summary>
            /// The four phase icons take 190000 to 190003. They sit outside the key item range even
            /// though the section comment links them to key items.
            /// </summary>
            _Icon_PhaseShape_Cube = 190001,
            _Icon_PhaseShape_Heart = 190002,
            _Icon_PhaseShape_Star = 190003,

            //maps, ID's 200000 onwards
            _TreasureMap_Special_TrialPlayer01 = 200000,
            /// <summary>
            /// Map_RedCrownsMineSummit is another name for 200000, not a separate map. It lacks the
            /// _TreasureMap_ prefix, so a name-prefix test sees only one of the two names for this
            /// value.
            /// </summary>
            Map_RedCrownsMineSummit = _TreasureMap_Special_TrialPlayer01,
            _TreasureMap_TaiMing_TessensMap = 200001,

            /// <summary>
            /// Numbered maps follow _TreasureMap_N = 201000 + N - 1; for example,
            /// _TreasureMap_010_Ugras is 201009. Some members add a suffix after the number, which
            /// does not change the rule.
            /// </summary>
            _TreasureMap_001 = 201000,
            _TreasureMap_002 = 201001,
            _TreasureMap_003 = 201002,
            _TreasureMap_004 = 201003,
            _TreasureMap_005 = 201004,
            _TreasureMap_006 = 201005,
            _TreasureMap_007 = 201006,
            _TreasureMap_008 = 201007,
            _TreasureMap_009_Fertilizer = 201008,
            _TreasureMap_010_Ugras = 201009,
            _TreasureMap_011 = 201010,
            _TreasureMap_012 = 201011,
            _TreasureMap_013 = 201012,
            _TreasureMap_014 = 201013,
            _TreasureMap_015 = 201014,
            /// <summary>
            /// 201015 is the highest numbered map. The next one would be _TreasureMap_017 at
            /// 201016.
            /// </summary>
            _TreasureMap_016 = 201015,
            /// <summary>
            /// 209999 is the top of the 200000 to 209999 map block. Numbered maps run from 201000
            /// upward, so there is room for new maps below this bound.
            /// </summary>
            _TreasureMap_Last = 209999,


            //Special Roguelike Rewards 300000 onwards
            //New rewards can be added w/o compatibility problems since there's enough space between ItemID points to expand at least another 10,000 items per group
            _RogueLikeArcadiaReward_TavernTent = 300000,
            /// <summary>
            /// The rewards take 300000 to 300018 without a gap. 300018 is the largest value in the
            /// enumeration, far below int.MaxValue, so every member fits the default int underlying
            /// type.
            /// </summary>
            _RogueLikeArcadiaReward_Roads = 300001,
            _RogueLikeArcadiaReward_Well = 300002,
            _RogueLikeArcadiaReward_FarmField = 300003,
            _RogueLikeArcadiaReward_NoticeBoard = 300004,
            _RogueLikeArcadiaReward_StartingtonHouses = 300005,
            _RogueLikeArcadiaReward_ChickenCoop = 300006,
            _RogueLikeArcadiaReward_ElmevoRenewed = 300007,
            _RogueLikeArcadiaReward_PavedRoads = 300008,
            _RogueLikeArcadiaReward_BetterFarmsAndFlowers = 300009,
            _RogueLikeArcadiaReward_StreetLights = 300010,
            _RogueLikeArcadiaReward_Fountain = 300011,
            _RogueLikeArcadiaReward_EvergrindHouses = 300012,
            _RogueLikeArcadiaReward_StatueObtained = 300013,
            _RogueLikeArcadiaReward_IntroCutsceneWatched = 300014,
            _RogueLikeArcadiaReward_BloomoFound = 300015,
            _RogueLikeArcadiaReward_NPC_RobinHood = 300016,
            _RogueLikeArcadiaReward_NPC_PapaGuard = 300017,

            /// <summary>
            /// This is the last reward and the highest number in the enumeration. A new reward
            /// would take 300019.
            /// </summary>
            _RogueLikeArcadiaReward_PidgysBirds = 300018,



        }
    }
    #endregion item_database
}
