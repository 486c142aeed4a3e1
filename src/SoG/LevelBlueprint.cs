/*
 * Describes a game level as plain data and picks which loader fills that description for a
 * requested zone. A LevelBlueprint instance holds public lists, strings, arrays and bounds and has
 * no logic of its own. Placed props are LevelObjectBlueprint values keyed by the StaticObject
 * enum, and backdrop images are BackgroundSpriteBP entries. GetBlueprint is the one method: it
 * first turns a roguelike transfer request into a concrete zone by the session's current floor,
 * then switches to one LevelLoading.Loader call per zone. Some roguelike cases change the shared
 * game session before loading, and zones matched nowhere go through a numeric range check and
 * otherwise throw.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SoG
{
	/// <summary>
	/// Holds what a loader sets for one zone. Every field is public and most collections start
	/// empty, so a loader adds only what its zone needs. Instances are returned by GetBlueprint
	/// from whichever loader method the zone selects.
	/// </summary>
	public class LevelBlueprint
	{
		#region Enums

		/// <summary>
		/// Gives each placeable prop a fixed integer. Values sit in separate blocks (0–19, 100–146,
		/// 500–512, 600–634, 700–742, 2000–2011, 15000–15002, 17000–17027, 18000–18802,
		/// 19000–19013, 100000–100072), with gaps between and inside them. Code must therefore not
		/// index arrays by these values or walk them by adding one. An integer cast to StaticObject
		/// that falls in a gap is still a legal value but has no name.
		/// </summary>
		public enum StaticObject
		{
			/// <summary>
			/// The first block starts at zero, so default(StaticObject) equals _Forest_Tree01. An
			/// enObject field that was never set therefore reads as this prop, not as "no object".
			/// </summary>
			_Forest_Tree01 = 0,
			_Forest_Tree02 = 1,
			_Forest_Tree03 = 2,
			_Forest_Tree04 = 3,
			_Forest_Tree05 = 4,
			_Forest_TreeBirch01 = 5,
			_Forest_TreeBirch02 = 6,
			_Forest_TreeBirch03 = 7,
			_Forest_TreeBirch04 = 8,
			_Forest_Stone01 = 9,
			_Forest_Stone02 = 10,
			_Forest_Stone03 = 11,
			_Forest_Stone04 = 12,
			_Forest_Stone05 = 13,
			_Forest_Sign = 14,
			_Forest_Bush = 15,
			_Forest_BushWhacked = 16,
			_Forest_BushWhackedOrange = 17,
			_Forest_TreeStump01 = 18,
			_Forest_TreeStumpBirch01 = 19,

			/// <summary>
			/// The 100-block mixes name prefixes. Halloween entries run 100–134, and forest and
			/// cave entries continue straight on at 135–146, so the block number alone does not
			/// tell which prefix a value has.
			/// </summary>
			_Halloween_BigBush = 100,
			_Halloween_TinyCandle = 101,
			_Halloween_NormalCandle = 102,
			_Halloween_LargeCandle = 103,
			_Halloween_Well = 104,
			_Halloween_SmallSign = 105,
			_Halloween_DoubleSign = 106,
			_Halloween_GhostTree01 = 107,
			_Halloween_GhostTree02 = 108,
			_Halloween_GhostTree03 = 109,
			_Halloween_GhostTree04 = 110,
			_Halloween_GhostTree05 = 111,
			_Halloween_Lantern = 112,
			_Halloween_TempleRuin01 = 113,
			_Halloween_TempleRuin02 = 114,
			_Halloween_TempleRuin03 = 115,
			_Halloween_TempleRuin04 = 116,
			_Halloween_TempleRuin05 = 117,
			_Halloween_TempleRuin05_Mirrored = 118,
			_Halloween_TemplePillar01 = 119,
			_Halloween_TemplePillar02 = 120,
			_Halloween_TemplePillar03 = 121,
			_Halloween_TemplePillar04 = 122,
			_Halloween_TemplePillar05 = 123,
			_Halloween_TemplePillar06 = 124,
			_Halloween_TempleTree01a = 125,
			_Halloween_TempleTree03b_Mirrored = 126,
			_Halloween_Candle_SmallA = 127,
			_Halloween_Candle_SmallB = 128,
			_Halloween_Candle_MediumA = 129,
			_Halloween_Candle_MediumB = 130,
			_Halloween_Candle_MediumC = 131,
			_Halloween_Candle_BigA = 132,
			_Halloween_WitchHouse_Godisbord = 133,
			_Halloween_WitchHouse_Bedimedi = 134,

			/// <summary>
			/// These forest values continue the 100-block after the last Halloween value; they do
			/// not extend the 0–19 block that holds the other forest entries.
			/// </summary>
			_Forest_BigStone01 = 135,
			_Forest_BigStone02 = 136,
			_Forest_BigStone03 = 137,
			_Forest_BigStone04 = 138,
			_Forest_BigBush01 = 139,
			_Forest_BigBush02 = 140,
			_Forest_BigBush03 = 141,
			_Forest_BiggerBush01 = 142,
			_Forest_BiggerBush02 = 143,
			_Forest_BiggerBush03 = 144,

			_Forest_DoubleSign = 145,

			_Cave_Sign = 146,

			/// <summary>
			/// A new block begins at 500, which leaves 147–499 unassigned.
			/// </summary>
			_Village_Logs_FiveStapleBranch = 500,
			_Village_Logs_OneLonely = 501,
			_Village_Flowerbed_Horizontal01 = 502,
			_Village_Flowerbed_Horizontal02 = 503,
			_Village_Flowerbed_Horizontal03 = 504,
			_Village_Flowerbed_Horizontal04 = 505,
			_Village_Flowerpot01 = 506,
			_Village_Well01 = 507,
			_Village_FenceHorizontal4PieceLightBrown = 508,
			_Village_FenceHorizontal8PieceLightBrown = 509,
			_Village_FenceHorizontal8PieceDarkBrown = 510,
			_Village_Bucket_Water = 511,
			_Village_Misc_Campfire = 512,

			/// <summary>
			/// City entries 600–634 are consecutive, and the next city entries restart at 700, so
			/// 635–699 are unassigned.
			/// </summary>
			_City_Lamppost = 600,
			_City_Bush_Shield = 601,
			_City_Bush_Sword = 602,
			_City_Cafe_Chair01Down = 603,
			_City_Cafe_Chair01Left = 604,
			_City_Cafe_Chair01Right = 605,
			_City_Cafe_Chair02Down = 606,
			_City_Cafe_Chair02Left = 607,
			_City_Cafe_Chair02Right = 608,
			_City_Cafe_Table01 = 609,
			_City_Cafe_Table02 = 610,
			_City_Cafe_Table03 = 611,
			_City_Decorative_Flowers01 = 612,
			_City_Decorative_Flowers02 = 613,
			_City_Bigprops_Librarysign = 614,
			_City_Bigprops_Lina = 615,
			_City_Bigprops_Schoolbell = 616,
			_City_Market_Fish = 617,
			_City_Market_Hag = 618,
			_City_Market_Hair = 619,
			_City_Market_Maps = 620,
			_City_Misc_Dummy01 = 621,
			_City_Misc_Dummy02 = 622,
			_City_Misc_Dummy02b = 623,
			_City_Misc_Practicetarget = 624,
			_City_Misc_Weaponbucket = 625,
			_City_Misc_Watertank = 626,
			_City_Misc_Parkbush = 627,
			_City_Misc_Parkbench = 628,
			_City_Misc_StatueRight = 629,
			_City_Misc_StatueLeft = 630,
			_City_Misc_PottedPalmWhiteRight = 631,
			_City_Misc_PottedPalmWhiteLeft = 632,
			_City_Misc_PottedPalmRight = 633,
			_City_Misc_PottedPalmLeft = 634,
			_City_Smithy_DeskA = 700,
			_City_Smithy_DeskB = 701,
			_City_Smithy_Thingamajing = 702,
			_City_Smithy_Armorstand01 = 703,
			_City_Smithy_Armorstand02 = 704,
			_City_Smithy_Armorstand03 = 705,
			_City_Smithy_Armorstand04 = 706,
			_City_Smithy_Armorstand05 = 707,
			_City_Smithy_DisplayTop = 708,
			_City_Smithy_DisplayMid = 709,
			_City_Smithy_DisplayBot = 710,
			_City_Smithy_PipesBot = 711,
			_City_Smithy_Anvil = 712,
			_City_HatStore_DisplayCase01 = 713,
			_City_HatStore_DisplayCase02 = 714,
			_City_HatStore_DisplayCase03 = 715,
			_City_HatStore_DisplayCase04 = 716,
			_City_HatStore_DisplayCase05 = 717,
			_City_HatStore_DisplayCase06 = 718,
			_City_Alchemist_Display01 = 719,
			_City_Alchemist_Display02 = 720,
			_City_Alchemist_Krukor = 721,
			_City_Alchemist_Pryl = 722,
			_City_Alchemist_Counter = 723,
			_City_Dojo_BrazierSmall = 724,
			_City_Dojo_BrazierBig = 725,
			_City_Dojo_DummyRight = 726,
			_City_Dojo_DummyLeft = 727,
			_City_Dojo_FenceThingy = 728,
			_City_School_Schoolbench = 729,
			_City_School_Kateder = 730,
			_City_School_Jordglob = 731,
			_City_Bostad_Hus01Wall = 732,
			_City_Bostad_Joxbord = 733,
			_City_Bostad_KaninPawBord = 734,
			_City_HQ_RailTopLeft = 735,
			_City_HQ_RailBotLeft = 736,
			_City_HQ_RailBotRight = 737,
			_City_HQ_RailTopRight = 738,
			_City_HQ_RailMid = 739,
			_City_HQ_CandleStand = 740,
			_City_Arena_WeaponStand1H_Nallad = 741,
			_City_Arena_WeaponStand2H = 742,

			/// <summary>
			/// The 2000-block runs 2000–2011 without gaps and sits well away from the blocks around
			/// it.
			/// </summary>
			_Dynamic_Bush = 2000,
			_Dynamic_Jar = 2001,
			_Dynamic_Crate = 2002,
			_Dynamic_Barrel = 2003,
			_Dynamic_BushOrange = 2004,
			_Dynamic_Emitter_ChimneySmoke = 2005,
			_Dynamic_PumpkinA = 2006,
			_Dynamic_PumpkinB = 2007,
			_Dynamic_PumpkinC = 2008,
			_Dynamic_PumpkinD = 2009,
			_Dynamic_PumpkinE = 2010,
			_Dynamic_PumpkinBig = 2011,

			_Walls_WoodFenceHorizontalMid = 15000,
			_Walls_WoodFenceHorizontalLEnd = 15001,
			_Walls_WoodFenceHorizontalREnd = 15002,

			/// <summary>
			/// Building values run 17000–17027 consecutively across both name prefixes in this
			/// group.
			/// </summary>
			_Buildings_VillageBuildingFront01 = 17000,
			_Buildings_VillageBuildingFront02 = 17001,
			_Buildings_VillageBuildingFront03 = 17002,
			_Buildings_VillageBuildingFront04 = 17003,
			_Buildings_VillageBuildingFront05 = 17004,
			_Buildings_VillageBuildingFrontGrass01 = 17005,
			_Buildings_VillageBuildingFrontGrass02 = 17006,
			_Buildings_VillageBuildingFrontGrass03 = 17007,
			_Buildings_VillageBuildingFrontGrass04 = 17008,
			_Buildings_VillageBuildingFrontGrass05 = 17009,
			_Buildings_VillageBuildingSide01 = 17010,
			_Buildings_VillageBuildingSideGrass01 = 17011,
			_Buildings_VillageBuildingChickenhouse01 = 17012,
			_Buildings_VillageBuildingSideThingy01_Right = 17013,
			_Buildings_VillageBuildingTent01 = 17014,

			_Buildings_EvergrindCity_Dojo = 17015,
			_Buildings_EvergrindCity_School = 17016,
			_Buildings_EvergrindCity_Library = 17017,
			_Buildings_EvergrindCity_Cafe = 17018,
			_Buildings_EvergrindCity_CafeTop = 17019,
			_Buildings_EvergrindCity_Hatstore = 17020,
			_Buildings_EvergrindCity_Blacksmith = 17021,
			_Buildings_EvergrindCity_Alchemist = 17022,
			_Buildings_EvergrindCity_Home01 = 17023,
			_Buildings_EvergrindCity_Home02 = 17024,
			_Buildings_EvergrindCity_Home03 = 17025,
			_Buildings_EvergrindCity_Home04 = 17026,
			_Buildings_EvergrindCity_Home05 = 17027,

			/// <summary>
			/// Inside the indoor block, sub-groups start at 18000, 18200, 18400, 18600 and 18800
			/// and leave room between them; for example, 18004–18199 are unassigned.
			/// </summary>
			_Indoors_Bed_small01 = 18000,
			_Indoors_Bed_small02 = 18001,
			_Indoors_Bed_small02_left = 18002,
			_Indoors_Bed_big01 = 18003,
			_Indoors_TDD_DeskL01 = 18200,
			_Indoors_TDD_DeskA01_Left = 18201,
			_Indoors_TDD_DeskA01_Right = 18202,
			_Indoors_TDD_DeskC01_Right = 18203,
			_Indoors_TDD_DeskC01_Left = 18204,
			_Indoors_TDD_DeskD01_Right = 18205,
			_Indoors_TDD_Workdesk = 18206,
			_Indoors_TDD_Workdesk_small = 18207,
			_Indoors_TDD_Table_Round01 = 18208,
			_Indoors_TDD_Table_Round02 = 18209,
			_Indoors_TDD_Table_small = 18210,
			_Indoors_TDD_Table01 = 18211,
			_Indoors_TDD_Drawer_small = 18212,
			_Indoors_TDD_Drawer_large = 18213,
			_Indoors_TDD_Chess = 18214,
			_Indoors_SitStuff_Bench01 = 18400,
			_Indoors_SitStuff_Pall = 18401,
			_Indoors_SitStuff_WoodenChairRight = 18402,
			_Indoors_SitStuff_WoodenChairDown = 18403,
			_Indoors_SitStuff_WoodenChairLeft = 18404,
			_Indoors_Bordsdeko_Candle01 = 18600,
			_Indoors_Bordsdeko_Candle02 = 18601,
			_Indoors_Bordsdeko_Duk01 = 18602,
			_Indoors_Bordsdeko_Duk02 = 18603,
			_Indoors_Bordsdeko_Pen01 = 18604,
			_Indoors_Bordsdeko_Papper01 = 18605,
			_Indoors_Bordsdeko_Papper02 = 18606,
			_Indoors_Bordsdeko_Map01 = 18607,
			_Indoors_Bordsdeko_Book01 = 18608,
			_Indoors_Bordsdeko_Book02 = 18609,
			_Indoors_Bordsdeko_Book03 = 18610,
			_Indoors_Bordsdeko_BookPile01 = 18611,
			_Indoors_Bordsdeko_BookPile02 = 18612,
			_Indoors_Bordsdeko_Flower01 = 18613,
			_Indoors_Bordsdeko_Flower02 = 18614,
			_Indoors_Bordsdeko_Dukning01_Right = 18615,
			_Indoors_Bordsdeko_Dukning01_Left = 18616,
			_Indoors_Bordsdeko_Plates_stacked = 18617,
			_Indoors_Bordsdeko_PileOfCrap01 = 18618,
			_Indoors_Bordsdeko_Scroll01 = 18619,
			_Indoors_Misc_Vedthingy = 18800,
			_Indoors_Misc_Spis = 18801,
			_Indoors_Misc_ScrollPile01 = 18802,

			/// <summary>
			/// Effects run 19000–19013 with no gaps.
			/// </summary>
			_Effects_BurningFire01 = 19000,
			_Effects_Clock01 = 19001,
			_Effects_WaterDetail01 = 19002,
			_Effects_WaterDetail01_Variant = 19003,
			_Effects_WaterDetail02 = 19004,
			_Effects_WaterDetail02_Variant = 19005,
			_Effects_WaterDetail03 = 19006,
			_Effects_WaterDetail03_Variant = 19007,
			_Effects_WaterDetailRockSmall = 19008,
			_Effects_WaterDetailRock = 19009,
			_Effects_WaterFallStart = 19010,
			_Effects_WaterFallMid = 19011,
			_Effects_WaterFallEnd = 19012,
			_Effects_WaterFallEndRings = 19013,

			/// <summary>
			/// The 100000-block numbers entries consecutively from 100000 to 100072, even though
			/// the name prefix changes along the way, so the prefix does not split the numbering.
			/// </summary>
			_UniqueShit_Zone002_LeftRockWall = 100000,
			_UniqueShit_Zone002_BottomRockWall = 100001,
			_UniqueShit_Zone002_PuzzleUnderlay = 100002,
			_UniqueShit_GeometryTestZone_Kukbro = 100003,

			_UniqueShit_FirstVillage_House01_Innerwall01 = 100004,
			_UniqueShit_FirstVillage_House02_Innerwall01 = 100005,

			_UniqueShit_FirstVillage_House03_Skituppe = 100006,
			_UniqueShit_FirstVillage_Storage_Skitnere = 100007,

			_UniqueShit_PillarMountain_WaterLeft = 100008,
			_UniqueShit_PillarMountain_WaterRight = 100009,
			_UniqueShit_PillarMountain_WaterFall = 100010,
			_UniqueShit_PillarMountain_CaveWater = 100011,
			_UniqueShit_PillarMountain_WaterfallRocks = 100012,
			_UniqueShit_PillarMountain_Mid_RightPond = 100013,
			_UniqueShit_PillarMountain_Mid_RightPondEdge = 100014,
			_UniqueShit_PillarMountain_Mid_LeftPond = 100015,
			_UniqueShit_PillarMountain_Mid_LeftPondEdge01 = 100016,
			_UniqueShit_PillarMountain_Mid_LeftPondEdge02 = 100017,
			_UniqueShit_PillarMountain_Mid_CaveBotWall = 100018,
			_UniqueShit_PillarMountain_Mid_CaveLeftWall = 100019,
			_UniqueShit_PillarMountain_Mid_CaveRightWall = 100020,
			_UniqueShit_PillarMountain_Bot_WaterEdge01 = 100021,
			_UniqueShit_PillarMountain_Bot_Trees01 = 100022,
			_UniqueShit_PillarMountain_Bot_Trees01b = 100023,
			_UniqueShit_PillarMountain_Bot_Trees02 = 100024,
			_UniqueShit_PillarMountain_Bot_Trees03 = 100025,
			_UniqueShit_PillarMountain_Bot_WaterLeft = 100026,
			_UniqueShit_PillarMountain_Bot_WaterRight = 100027,
			_UniqueShit_PillarMountain_Bot_WaterBridge = 100028,
			_UniqueShit_PillarMountain_Bot_WaterBridgeUnder = 100029,
			_UniqueShit_PillarMountain_TopMid_BridgeRope = 100030,

			_UniqueShit_Evergrind_Dojofence = 100031,
			_UniqueShit_Evergrind_Parkfence = 100032,
			_UniqueShit_Evergrind_Alchemygarden = 100033,
			_UniqueShit_Evergrind_Fountain = 100034,
			_UniqueShit_Evergrind_ParkFlowers_TopLeft = 100035,
			_UniqueShit_Evergrind_ParkFlowers_TopRight = 100036,
			_UniqueShit_Evergrind_ParkFlowers_Bottom = 100037,
			_UniqueShit_Evergrind_Trees = 100038,
			_UniqueShit_EverelmeVost_MurTop = 100039,
			_UniqueShit_EverelmeVost_MurBot = 100040,
			_Unique_EvergrindCity_BalloonSingle_Blue = 100041,
			_Unique_EvergrindCity_BalloonSingle_Red = 100042,
			_Unique_EvergrindCity_BalloonSingle_Yellow = 100043,
			_Unique_EvergrindCity_BalloonSingle_Green = 100044,
			_Unique_EvergrindCity_BalloonCluster_A = 100045,
			_Unique_EvergrindCity_BalloonCluster_B = 100046,
			_Unique_EvergrindCity_BalloonCluster_C = 100047,
			_Unique_EvergrindCity_BalloonCluster_D = 100048,
			_Unique_EvergrindCity_MurbitA = 100049,
			_Unique_EvergrindCity_MurbitB = 100050,
			_Unique_EvergrindCity_OutsideHQStaketbit = 100051,
			_Unique_EvergrindCity_OutsideHQPillar = 100052,
			_Unique_EvergrindCity_OutsideHQMurbit = 100053,
			_Unique_EvergrindCityArena_BottomWall = 100054,

			/// <summary>
			/// These Halloween-prefixed entries continue the 100000 sequence at 100055 rather than
			/// taking numbers from the 100–134 Halloween block.
			/// </summary>
			_Unique_Halloween_Map01Tree = 100055,
			_Unique_Halloween_Map02Tree = 100056,
			_Unique_Halloween_GiantLog = 100057,
			_Unique_Halloween_ShrineFenceBot = 100058,
			_Unique_Halloween_ShrineGravesBot = 100059,
			_Unique_Halloween_ShrineGravesTop = 100060,
			_Unique_Halloween_WitchFenceBot = 100061,
			_Unique_Halloween_PondWater = 100062,
			_Unique_Halloween_CaveWater = 100063,
			_Unique_Halloween_FirstCaveBot = 100064,
			_Unique_Halloween_SecondCaveBot = 100065,
			_Unique_Halloween_FlyingTempleOutside_Trees = 100066,

			/// <summary>
			/// The last six values, 100067–100072, close the sequence, and no value after 100072 is
			/// defined.
			/// </summary>
			_Unique_Generic_WaterSparkles01 = 100067,
			_Unique_Generic_WaterSparkles02 = 100068,
			_Unique_Generic_WaterSparkles03 = 100069,

			_Unique_Generic_WaterSparkles_Halloween01 = 100070,
			_Unique_Generic_WaterSparkles_Halloween02 = 100071,
			_Unique_Generic_WaterSparkles_Halloween03 = 100072
		}

		#endregion Enums

		#region Structs

		// Just a little holder for Sprite BlueprintingN_N
		public struct LevelObjectBlueprint
		{
			/// <summary>
			/// Which prop to place. Every constructor takes it as its first argument, so a
			/// blueprint built through a constructor always names a prop explicitly.
			/// </summary>
			public StaticObject enObject;
			public Vector2 v2Position;
			/// <summary>
			/// Set to true by the two-argument constructor; the other overloads take it as a
			/// required argument.
			/// </summary>
			public bool bCreateCollider;
			/// <summary>
			/// Height above the floor, copied from p_fHeightFromFloor. It is 0 when the
			/// two-argument constructor is used.
			/// </summary>
			public float fHeight;
			/// <summary>
			/// Both shorter constructors store int.MaxValue here, a value with every bit but the
			/// sign bit set (0x7FFFFFFF).
			/// </summary>
			public int iColliderLayers; // what collider layers this object should spawn with

			/// <summary>
			/// Each constructor assigns all five fields because a struct constructor must assign
			/// every field before it returns. This overload sets height 0 and the int.MaxValue
			/// layer value. For example, new LevelObjectBlueprint(StaticObject._Forest_Sign, new
			/// Vector2(10, 20)) gives a sign at (10, 20) with bCreateCollider true, height 0 and
			/// layers 0x7FFFFFFF.
			/// </summary>
			public LevelObjectBlueprint(StaticObject p_enObject, Vector2 p_v2Position, bool p_bCreateCollider = true)
			{
				this.enObject = p_enObject;
				this.v2Position = p_v2Position;
				this.bCreateCollider = p_bCreateCollider;
				this.fHeight = 0f;
				this.iColliderLayers = int.MaxValue;
			}

			/// <summary>
			/// Same as above but with a height from the caller. Here the collider flag has no
			/// default, so a call with three arguments resolves to the first overload.
			/// </summary>
			public LevelObjectBlueprint(StaticObject p_enObject, Vector2 p_v2Position, bool p_bCreateCollider, float p_fHeightFromFloor)
			{
				this.enObject = p_enObject;
				this.v2Position = p_v2Position;
				this.bCreateCollider = p_bCreateCollider;
				this.fHeight = p_fHeightFromFloor;
				this.iColliderLayers = int.MaxValue;
			}

			/// <summary>
			/// The only overload that lets the caller choose the collider layers; every field is
			/// copied straight from the arguments.
			/// </summary>
			public LevelObjectBlueprint(StaticObject p_enObject, Vector2 p_v2Position, bool p_bCreateCollider, float p_fHeightFromFloor, int p_iColliderLayers)
			{
				this.enObject = p_enObject;
				this.v2Position = p_v2Position;
				this.bCreateCollider = p_bCreateCollider;
				this.fHeight = p_fHeightFromFloor;
				this.iColliderLayers = p_iColliderLayers;
			}
		}

		/// <summary>
		/// A class, not a struct, so list entries are shared references: changing v2Pos on an entry
		/// changes it for every holder of that object.
		/// </summary>
		public class BackgroundSpriteBP
		{
			/// <summary>
			/// Stored exactly as passed; the constructors neither check it nor load it.
			/// </summary>
			public string sAssetToLoad;
			public Vector2 v2Pos;

			/// <summary>
			/// Starts as (1, 1) through new Vector2(1), which sets both components to one value.
			/// Only the three-argument constructor sets other factors.
			/// </summary>
			public Vector2 v2Parallax;

			public BackgroundSpriteBP(string p_sAsset, Vector2 p_v2Pos)
			{
				this.sAssetToLoad = p_sAsset;
				this.v2Pos = p_v2Pos;
				this.v2Parallax = new Vector2(1);
			}

			/// <summary>
			/// Use this overload when the sprite needs a parallax other than (1, 1). X and Y are
			/// stored separately, so new Vector2(0.5f, 1f) gives different factors per axis.
			/// </summary>
			public BackgroundSpriteBP(string p_sAsset, Vector2 p_v2Pos, Vector2 p_v2Parallax)
			{
				this.sAssetToLoad = p_sAsset;
				this.v2Pos = p_v2Pos;
				this.v2Parallax = p_v2Parallax;
			}
		}

		#endregion Structs

		#region Variables

		/// <summary>
		/// LevelObjectBlueprint is a struct, so reading an entry returns a copy. To change a field
		/// of lxStaticLevelObjects[i], modify a copy and assign the whole value back, because
		/// assigning to a field through the list indexer does not compile.
		/// </summary>
		public List<LevelObjectBlueprint> lxStaticLevelObjects = new List<LevelObjectBlueprint>();
		/// <summary>
		/// Same element type as the static list; here the two are told apart only by which list an
		/// entry is added to.
		/// </summary>
		public List<LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelObjectBlueprint>();
		/// <summary>
		/// Holds Collider instances directly, not blueprint values like the two lists above.
		/// </summary>
		public List<Collider> lxInvisibleWalls = new List<Collider>();

		/// <summary>
		/// Unlike most lists here, this one has no initializer, so it is null until assigned.
		/// Calling Add on it in a new blueprint throws NullReferenceException.
		/// </summary>
		public List<BackgroundSpriteBP> lxBackgroundSprites;

		/// <summary>
		/// Both field lists use types nested in Level and start empty, so a zone without such
		/// fields can leave them untouched.
		/// </summary>
		public List<Level.ZoningField> lxZoningFields = new List<Level.ZoningField>();
		public List<Level.PhasingField> lxPhasingFields = new List<Level.PhasingField>();

		public List<DescriptionSquare> lxDescriptionSquares = new List<DescriptionSquare>();
		/// <summary>
		/// Rectangle is a value type, so each entry is a copy of what was added; changing the
		/// original afterwards does not affect the list.
		/// </summary>
		public List<Rectangle> lrecBattleBoxes = new List<Rectangle>();

		public string sDialogueFiles = "";
		public string sMenuBackground = "";
		public bool bUseDarknessMaps;

		public string sZoneName = "";
		public string sZoneNameTranslationHandle = "";

		/// <summary>
		/// Has no initializer, unlike sZoneName, so it stays null until someone sets it.
		/// </summary>
		public string sDefaultMusic;

		/// <summary>
		/// Defaults to the zero value of ZoneEnum, which is the same value GetBlueprint routes
		/// through its default(Level.ZoneEnum) case.
		/// </summary>
		public Level.ZoneEnum enZone;
		public Level.WorldRegion enRegion;

		/// <summary>
		/// Null until assigned, as are the two int arrays that follow; their lengths are whatever
		/// the code that creates them chooses.
		/// </summary>
		public Microsoft.Xna.Framework.Vector2[] av2SpawnPoint;

		public int[] aiSpawnColliderLayer;
		public int[] aiLayerDefaultHeight;

		/// <summary>
		/// Maps strings to positions. Adding a key that is already present with Add throws
		/// ArgumentException, while assigning through the indexer replaces the old position.
		/// </summary>
		public Dictionary<string, Vector2> dsv2ElmevoSpriteFiles = new Dictionary<string, Vector2>();
		public Dictionary<string, Vector2> dsv2ElmevoWaypointFiles = new Dictionary<string, Vector2>();

		/// <summary>
		/// Reuses BackgroundSpriteBP, so each entry carries an asset string, a position and a
		/// parallax factor, and defaults to a (1, 1) factor when built with two arguments.
		/// </summary>
		public List<BackgroundSpriteBP> lxDarknessMaps = new List<BackgroundSpriteBP>();

		/// <summary>
		/// Rectangle is a value type, so this field is all zeros until it is set.
		/// </summary>
		public Rectangle recLevelBounds;

		/// <summary>
		/// A plain List, so the same PuzzleID can appear more than once; nothing here removes
		/// duplicates.
		/// </summary>
		public List<IPuzzle.PuzzleID> lenPuzzles = new List<IPuzzle.PuzzleID>();
		public List<Level.LevelPartition> lxLevelPartitions = new List<Level.LevelPartition>();

		/// <summary>
		/// Static, so one flag is shared by every blueprint and every caller. It starts false, and
		/// nothing in this class changes it.
		/// </summary>
		public static bool BadSpawnInDemo = false;

		#endregion Variables

		#region Methods

		/// <summary>
		/// Returns the blueprint from exactly one loader method per call; it does not build
		/// anything itself. It may first rewrite the requested zone, and for some roguelike zones
		/// it changes the current roguelike session before loading. It never falls off the end:
		/// anything unmatched ends in an exception.
		/// </summary>
		public static LevelBlueprint GetBlueprint(Level.ZoneEnum enZoneToGet)
		{
			// A transfer request becomes a concrete path zone, chosen by the session's current
			// floor, before the switch runs. Floors 1, 2 and 3 each pick their own zone, and every
			// floor of 4 or higher shares RogueLike_MidPathFlyingToFlying, so floor 7 loads the
			// same zone as floor 4.
			if (enZoneToGet == Level.ZoneEnum.RogueLike_Transfer)
			{
				int iFloor = Program.game.xGameSessionData.xRogueLikeSession.iCurrentFloor;
				// A floor below 1 matches no branch and leaves enZoneToGet as RogueLike_Transfer.
				// The switch has no case for that zone, so it goes on to the numeric range check
				// after the switch.
				if (iFloor == 1)
					enZoneToGet = Level.ZoneEnum.RogueLike_MidPathPillarToEGF;
				else if (iFloor == 2)
					enZoneToGet = Level.ZoneEnum.RogueLike_MidPathEGFToPumpkin;
				else if (iFloor == 3)
					enZoneToGet = Level.ZoneEnum.RogueLike_MidPathPumpkinToPumpkin;
				else if (iFloor >= 4)
					enZoneToGet = Level.ZoneEnum.RogueLike_MidPathFlyingToFlying;
			}

			// Every case returns at once, so no case falls through and the order of cases does not
			// change the result. C# also rejects two cases with the same constant, so each zone
			// value maps to at most one loader.
			switch (enZoneToGet)
			{
				// Zone names and loader names do not always match, as here and in several cases
				// below; the switch, not the names, defines the pairing.
				case Level.ZoneEnum.FirstVillageHouse01: return LevelLoading.Loader.GetTestLevel04();
				case Level.ZoneEnum.TestAdvancedGeometry: return LevelLoading.Loader.GetGeometryTestZone();
				case Level.ZoneEnum.TheDebugZone: return LevelLoading.Loader.GetTheDebugZoneLOL();
				// default(Level.ZoneEnum) is the enum's zero value. Any ZoneEnum member equal to
				// 0, and an enZone field that was never set, select GetMapTest here.
				case default(Level.ZoneEnum): return LevelLoading.Loader.GetMapTest();
				case Level.ZoneEnum.TestZone02: return LevelLoading.Loader.GetMapTest2();
				case Level.ZoneEnum.TestZone03: return LevelLoading.Loader.GetMapTest3();
				case Level.ZoneEnum.AutoLoadZone: return LevelLoading.Loader.GetAutoMapTest();
				case Level.ZoneEnum.FirstVillage_Outside: return LevelLoading.Loader.GetZone_FirstVillageOutside();
				case Level.ZoneEnum.FirstVillage_Cave: return LevelLoading.Loader.GetZone_FirstVillage_Cave();
				case Level.ZoneEnum.FirstPillarMountainTop: return LevelLoading.Loader.GetZone_PillarMountainZone01();
				case Level.ZoneEnum.FirstPillarMountainMid: return LevelLoading.Loader.GetZone_PillarMountainZone02();
				case Level.ZoneEnum.FirstPillarMountainBot: return LevelLoading.Loader.GetZone_PillarMountainZone03();
				case Level.ZoneEnum.PillarMountains_BonusPillarTopHalf: return LevelLoading.Loader.GetZone_BonusPillarTopHalf();
				case Level.ZoneEnum.PillarMountains_BonusPillarJumpdown: return LevelLoading.Loader.GetZone_BonusPillarJumpDown();
				case Level.ZoneEnum.EvergrindFields_East: return LevelLoading.Loader.GetZone_EvergrindFields_East();
				case Level.ZoneEnum.EvergrindFields_South: return LevelLoading.Loader.GetZone_EvergrindFields_South();
				case Level.ZoneEnum.MarinoMansion_Main: return LevelLoading.Loader.GetZone_MarinoMansion_Main();
				case Level.ZoneEnum.EvergrindFields_West: return LevelLoading.Loader.GetZone_EvergrindFields_West();
				case Level.ZoneEnum.EvergrindFields_Ruins: return LevelLoading.Loader.GetZone_EvergrindFields_Ruins();
				case Level.ZoneEnum.EvergrindFields_Barn: return LevelLoading.Loader.GetZone_EvergrindFields_Barn();
				case Level.ZoneEnum.EvergrindCity_Main: return LevelLoading.Loader.GetZone_EvergrindCity_Main();
				case Level.ZoneEnum.EvergrindCity_Festival: return LevelLoading.Loader.GetZone_EvergrindCity_Festival();
				case Level.ZoneEnum.EvergrindArena01: return LevelLoading.Loader.GetZone_EvergrindCity_Arena();
				case Level.ZoneEnum.EvergrindArenaWaitingRoom: return LevelLoading.Loader.GetZone_EvergrindCityArenaWaitingRoom();
				case Level.ZoneEnum.EvergrindArenaReception: return LevelLoading.Loader.GetZone_EvergrindCityArenaReception();
				case Level.ZoneEnum.HalloweenForestWest: return LevelLoading.Loader.GetZone_HalloweenForest01();
				case Level.ZoneEnum.HalloweenForestEast: return LevelLoading.Loader.GetZone_HalloweenForest02();
				case Level.ZoneEnum.HalloweenForestCellar01: return LevelLoading.Loader.GetZone_HalloweenForestGhostCellar01();
				case Level.ZoneEnum.HalloweenForest_WailingWoods: return LevelLoading.Loader.GetZone_HalloweenForest_WailingWoods();
				case Level.ZoneEnum.FlyingTempleEntrance: return LevelLoading.Loader.GetZone_FlyingTemple_Entrance();
				case Level.ZoneEnum.FlyingTempleEntrance_NoTemple: return LevelLoading.Loader.GetZone_FlyingTemple_Entrance_NoTemple();
				case Level.ZoneEnum.CollectorsHQ_MainHall: return LevelLoading.Loader.GetZone_HQ_MainHall();
				case Level.ZoneEnum.MemoryRoom_Phaseman: return LevelLoading.Loader.GetZone_MemoryRoom_Phaseman();
				case Level.ZoneEnum.MemoryRoom_Gund4m: return LevelLoading.Loader.GetZone_MemoryRoom_Gund4m();
				case Level.ZoneEnum.ArenaBossRefightBaseLevel: return LevelLoading.Loader.GetZone_MemoryRoom_MasterAmorphousArena();
				case Level.ZoneEnum.ChickenMadnessArena: return LevelLoading.Loader.GetZone_ChickenMadnessArena();
				case Level.ZoneEnum.TrickAndTreatBossRoom: return LevelLoading.Loader.GetZone_TrickAndTreatBossRoom();
				case Level.ZoneEnum.FlyingTemple_TeleporterTest: return LevelLoading.Loader.GetZone_FlyingTemple_TeleporterTest();
				case Level.ZoneEnum.FlyingTemple_Lobby: return LevelLoading.Loader.GetZone_FlyingTemple_Lobby();
				case Level.ZoneEnum.FlyingTemple_MainGenerator: return LevelLoading.Loader.GetZone_FlyingTemple_MainGenerator();
				case Level.ZoneEnum.FlyingTemple_RightHub_GeneratorRoom: return LevelLoading.Loader.GetZone_FlyingTemple_RightHub_GeneratorRoom();
				case Level.ZoneEnum.FlyingTemple_LeftHub_BulletHellRoom: return LevelLoading.Loader.GetZone_FlyingTemple_LeftHub_BulletHellRoom();
				case Level.ZoneEnum.FlyingTemple_LeftHub_OutsideBridge: return LevelLoading.Loader.GetZone_FlyingTemple_LeftBridge();
				case Level.ZoneEnum.FlyingTemple_OutsideEntrance: return LevelLoading.Loader.GetZone_FlyingTemple_OutsideEntrance();
				case Level.ZoneEnum.FlyingTemple_LeftHub_Lobby: return LevelLoading.Loader.GetZone_FlyingTemple_LeftHub_Lobby();
				case Level.ZoneEnum.FlyingTemple_LeftHub_PuzzleRoom: return LevelLoading.Loader.GetZone_FlyingTemple_LeftHub_PuzzleRoom();
				case Level.ZoneEnum.FlyingTemple_LeftHub_TreasureRoom: return LevelLoading.Loader.GetZone_FlyingTemple_LeftHub_TreasureRoom();
				case Level.ZoneEnum.FlyingTemple_LeftHub_ControlRoom: return LevelLoading.Loader.GetZone_FlyingTemple_LeftHub_ControlRoom();
				case Level.ZoneEnum.FlyingTemple_LeftHub_CrystalChallenge: return LevelLoading.Loader.GetZone_FlyingTemple_LeftHub_CrystalChallenge();
				case Level.ZoneEnum.FlyingTemple_PineOffice: return LevelLoading.Loader.GetZone_FlyingTemple_PineOffice();
				case Level.ZoneEnum.FlyingTemple_TanniesCourse: return LevelLoading.Loader.GetZone_FlyingTemple_TanniesCourse();
				case Level.ZoneEnum.FlyingTemple_RightHub_Lobby: return LevelLoading.Loader.GetZone_FlyingTemple_RightHub_Lobby();
				case Level.ZoneEnum.FlyingTemple_RightHub_MinibossZone: return LevelLoading.Loader.GetZone_FlyingTemple_RightHub_MinibossZone();
				case Level.ZoneEnum.FlyingTemple_RightHub_OutsideBridge: return LevelLoading.Loader.GetZone_FlyingTemple_RightBridge();
				case Level.ZoneEnum.FlyingTemple_BossRoom: return LevelLoading.Loader.GetZone_FlyingTemple_BossRoom();
				case Level.ZoneEnum.WinterLand_Right: return LevelLoading.Loader.GetZone_Winterland_Right();
				case Level.ZoneEnum.WinterLand_Top: return LevelLoading.Loader.GetZone_Winterland_Top();
				case Level.ZoneEnum.WinterLand_Left: return LevelLoading.Loader.GetZone_Winterland_Left();
				case Level.ZoneEnum.WinterLand_FaeVillage: return LevelLoading.Loader.GetZone_Winterland_FaeVillage();
				case Level.ZoneEnum.WinterLand_IceCaveBot: return LevelLoading.Loader.GetZone_Winterland_IceCaveBot();
				case Level.ZoneEnum.WinterLand_IceCaveTop: return LevelLoading.Loader.GetZone_Winterland_IceCaveTop();
				case Level.ZoneEnum.WinterLand_ToyFactory_Entrance: return LevelLoading.Loader.GetZone_Winterland_ToyFactory_Entrance();
				case Level.ZoneEnum.WinterLand_ToyFactory_BattleRoom: return LevelLoading.Loader.GetZone_Winterland_ToyFactory_GiftBoxBattleRoom();
				case Level.ZoneEnum.WinterLand_ToyFactory_DangerRoom: return LevelLoading.Loader.GetZone_Winterland_ToyFactory_DangerRoom();
				case Level.ZoneEnum.WinterLand_ToyFactory_PuzzleRoom: return LevelLoading.Loader.GetZone_Winterland_ToyFactory_PuzzleRoom();
				case Level.ZoneEnum.WinterLand_ToyFactory_BossRoom: return LevelLoading.Loader.GetZone_Winterland_ToyFactory_BossRoom();
				case Level.ZoneEnum.SeasonChange_F1_Entrance: return LevelLoading.Loader.GetZone_SeasonTemple_F1_Entrance();
				case Level.ZoneEnum.SeasonChange_F1_Lobby: return LevelLoading.Loader.GetZone_SeasonTemple_F1_Lobby();
				case Level.ZoneEnum.SeasonChange_F1_SpringRoom: return LevelLoading.Loader.GetZone_SeasonTemple_F1_SpringRoom();
				case Level.ZoneEnum.SeasonChange_F1_FightRoom: return LevelLoading.Loader.GetZone_SeasonTemple_F1_Fightroom();
				case Level.ZoneEnum.SeasonChange_F1_Chestroom: return LevelLoading.Loader.GetZone_SeasonTemple_F1_Chestroom();
				case Level.ZoneEnum.SeasonChange_F1_FaeMiniBoss: return LevelLoading.Loader.GetZone_SeasonTemple_F1_FaeMiniBoss();
				case Level.ZoneEnum.SeasonChange_F2_Battle: return LevelLoading.Loader.GetZone_SeasonTemple_F2_BattleRoom();
				case Level.ZoneEnum.SeasonChange_F2_Puzzle01: return LevelLoading.Loader.GetZone_SeasonTemple_F2_Puzzle01();
				case Level.ZoneEnum.SeasonChange_F2_Puzzle02: return LevelLoading.Loader.GetZone_SeasonTemple_F2_Puzzle02();
				case Level.ZoneEnum.SeasonChange_F3_RootCorridor: return LevelLoading.Loader.GetZone_SeasonTemple_F3_RootCorridor();
				case Level.ZoneEnum.SeasonChange_F3_Puzzle01: return LevelLoading.Loader.GetZone_SeasonTemple_F3_Puzzle01();
				case Level.ZoneEnum.SeasonChange_F3_Puzzle02: return LevelLoading.Loader.GetZone_SeasonTemple_F3_Puzzle02();
				case Level.ZoneEnum.SeasonChange_F3_Puzzle03: return LevelLoading.Loader.GetZone_SeasonTemple_F3_Puzzle03();
				case Level.ZoneEnum.SeasonChange_F3_Puzzle04: return LevelLoading.Loader.GetZone_SeasonTemple_F3_Puzzle04();
				case Level.ZoneEnum.SeasonChange_F3_Battle01: return LevelLoading.Loader.GetZone_SeasonTemple_F3_Battle01();
				case Level.ZoneEnum.SeasonChange_F3_Battle02: return LevelLoading.Loader.GetZone_SeasonTemple_F3_Battle02();
				case Level.ZoneEnum.SeasonChange_F3_WaterPuzzle: return LevelLoading.Loader.GetZone_SeasonTemple_F3_WaterPuzzle();
				case Level.ZoneEnum.SeasonChange_F3_ObstacleChallenge: return LevelLoading.Loader.GetZone_SeasonTemple_F3_ObstacleChallenge();
				case Level.ZoneEnum.SeasonChange_F3_PortraitCorridor: return LevelLoading.Loader.GetZone_SeasonTemple_F3_PortraitCorridor();
				case Level.ZoneEnum.SeasonChange_F4_BossRoom: return LevelLoading.Loader.GetZone_SeasonTemple_F4_BossRoom();
				case Level.ZoneEnum.MountBloom_BotLeft: return LevelLoading.Loader.GetZone_MountBloom_BotLeft();
				case Level.ZoneEnum.MountBloom_BotRight: return LevelLoading.Loader.GetZone_MountBloom_BotRight();
				case Level.ZoneEnum.MountBloom_TopRight: return LevelLoading.Loader.GetZone_MountBloom_TopRight();
				case Level.ZoneEnum.MountBloom_OutsideRight: return LevelLoading.Loader.GetZone_MountBloom_OutsideRight();
				case Level.ZoneEnum.MountBloom_OutsideLeft: return LevelLoading.Loader.GetZone_MountBloom_OutsideLeft();
				case Level.ZoneEnum.MountBloom_SpinsectChallenge: return LevelLoading.Loader.GetZone_MountBloom_SpinsectChallenge();
				case Level.ZoneEnum.MountBloom_FlowerChallenge: return LevelLoading.Loader.GetZone_MountBloom_FlowerDebuffChallenge();
				case Level.ZoneEnum.MountBloom_FlowerChallenge_ExplodingShrooms: return LevelLoading.Loader.GetZone_MountBloom_FlowerDebuffChallenge_ChestRoom();
				case Level.ZoneEnum.MountBloom_PoisonChallenge_OLDProto: return LevelLoading.Loader.GetZone_MountBloom_PoisonChallengeOldProto();
				case Level.ZoneEnum.MountBloom_Poison01: return LevelLoading.Loader.GetZone_MountBloom_Poison01();
				case Level.ZoneEnum.MountBloom_Poison02: return LevelLoading.Loader.GetZone_MountBloom_Poison02();
				case Level.ZoneEnum.MountBloom_Poison03: return LevelLoading.Loader.GetZone_MountBloom_Poison03();
				case Level.ZoneEnum.MountBloom_PhasingChallenge_Intro01: return LevelLoading.Loader.GetZone_MountBloom_PhasingChallenge_Intro01();
				case Level.ZoneEnum.MountBloom_PhasingChallenge_Intro02: return LevelLoading.Loader.GetZone_MountBloom_PhasingChallenge_Intro02();
				case Level.ZoneEnum.MountBloom_PhasingChallenge_Room2: return LevelLoading.Loader.GetZone_MountBloom_PhasingChallengeTestRoom2();
				case Level.ZoneEnum.MountBloom_PhasingChallenge_Donkey01: return LevelLoading.Loader.GetZone_MountBloom_PhasingChallenge_Donkey01();
				case Level.ZoneEnum.MountBloom_PhasingChallenge_Donkey02: return LevelLoading.Loader.GetZone_MountBloom_PhasingChallenge_Donkey02();
				case Level.ZoneEnum.MountBloom_PhasingControlRoom: return LevelLoading.Loader.GetZone_MountBloom_PhasingControlRoom();
				case Level.ZoneEnum.MountBloom_DecorativeRoom: return LevelLoading.Loader.GetZone_MountBloom_DecorativeRoom();
				case Level.ZoneEnum.MountBloom_BonusPhasing_SparkFiesta: return LevelLoading.Loader.GetZone_MountBloom_BonusPhasing_SparkFiesta();
				case Level.ZoneEnum.MountBloom_BonusPhasing_SparkFiestaMK2: return LevelLoading.Loader.GetZone_MountBloom_BonusPhasing_SparkFiestaMK2();
				case Level.ZoneEnum.MountBloom_BonusPhasing_MainRoom: return LevelLoading.Loader.GetZone_MountBloom_BonusPhasing_MainRoom();
				case Level.ZoneEnum.MountBloom_PrePoisonRoom: return LevelLoading.Loader.GetZone_MountBloom_PrePoisonRoom();
				case Level.ZoneEnum.MountBloom_BonusPhasing_Lobby: return LevelLoading.Loader.GetZone_MountBloom_BonusPhasing_Lobby();
				case Level.ZoneEnum.MountBloom_CardRoom: return LevelLoading.Loader.GetZone_MountBloom_CardRoom();
				case Level.ZoneEnum.TimeTown_Map01: return LevelLoading.Loader.GetZone_TimeTown_Map01();
				case Level.ZoneEnum.TimeTown_Map02: return LevelLoading.Loader.GetZone_TimeTown_Map02();
				case Level.ZoneEnum.TimeTown_PuzzleCave_Entrance: return LevelLoading.Loader.GetZone_TimeTown_PuzzleCave_Entrance();
				case Level.ZoneEnum.TimeTown_PuzzleCave_StatueRoom: return LevelLoading.Loader.GetZone_TimeTown_PuzzleCave_StatueRoom();
				case Level.ZoneEnum.TimeTown_PuzzleCave_BattleRoom: return LevelLoading.Loader.GetZone_TimeTown_PuzzleCave_BattleRoom();
				case Level.ZoneEnum.TimeTown_PuzzleCave_PhaseShift: return LevelLoading.Loader.GetZone_TimeTown_PuzzleCave_PhaseShift();
				case Level.ZoneEnum.TimeTown_PuzzleCave_FallingPuzzle: return LevelLoading.Loader.GetZone_TimeTown_PuzzleCave_FallingPuzzle();
				case Level.ZoneEnum.TimeTown_PuzzleCave_Apfest: return LevelLoading.Loader.GetZone_TimeTown_PuzzleCave_Apfest();
				case Level.ZoneEnum.TimeTown_PuzzleCave_End: return LevelLoading.Loader.GetZone_TimeTown_PuzzleCave_End();
				case Level.ZoneEnum.TimeTown_Map03: return LevelLoading.Loader.GetZone_TimeTown_Map03();
				case Level.ZoneEnum.TimeTown_Map03_Shrine01: return LevelLoading.Loader.GetZone_TimeTown_Map03_Shrine01();
				case Level.ZoneEnum.TimeTown_Map03_Shrine02: return LevelLoading.Loader.GetZone_TimeTown_Map03_Shrine02();
				case Level.ZoneEnum.TimeTown_Map03_Shrine03: return LevelLoading.Loader.GetZone_TimeTown_Map03_Shrine03();
				case Level.ZoneEnum.TimeTown_Map03_Shrine04: return LevelLoading.Loader.GetZone_TimeTown_Map03_Shrine04();
				case Level.ZoneEnum.TimeTown_Map03_Courtyard: return LevelLoading.Loader.GetZone_TimeTown_Map03_Courtyard();
				case Level.ZoneEnum.TimeTown_Map03_MimicCave: return LevelLoading.Loader.GetZone_TimeTown_Map03_MimicCave();
				case Level.ZoneEnum.Desert_Right: return LevelLoading.Loader.GetZone_Desert_Right();
				case Level.ZoneEnum.Desert_MidTop: return LevelLoading.Loader.GetZone_Desert_MidTop();
				case Level.ZoneEnum.Desert_MidBot: return LevelLoading.Loader.GetZone_Desert_MidBot();
				case Level.ZoneEnum.Desert_Left: return LevelLoading.Loader.GetZone_Desert_Left();
				case Level.ZoneEnum.Desert_PortTown: return LevelLoading.Loader.GetZone_Desert_PortTown();
				case Level.ZoneEnum.Desert_MagicNumberCaveMain: return LevelLoading.Loader.GetZone_Desert_MagicNumberCaveMain();
				case Level.ZoneEnum.Desert_MainRuins01: return LevelLoading.Loader.GetZone_Desert_MainRuins01();
				case Level.ZoneEnum.Desert_MainRuins02: return LevelLoading.Loader.GetZone_Desert_MainRuins02();
				case Level.ZoneEnum.Desert_MathOptional01: return LevelLoading.Loader.GetZone_Desert_MathOptional01();
				case Level.ZoneEnum.Desert_MathOptional02: return LevelLoading.Loader.GetZone_Desert_MathOptional02();
				case Level.ZoneEnum.GhostShip_F0OpenSea: return LevelLoading.Loader.GetZone_GhostShip_F0OpenSea();
				case Level.ZoneEnum.GhostShip_F1InsideEntrance: return LevelLoading.Loader.GetZone_GhostShip_F1InsideEntrance();
				case Level.ZoneEnum.GhostShip_F1PuzzleRoom: return LevelLoading.Loader.GetZone_GhostShip_F1PuzzleRoom();
				case Level.ZoneEnum.GhostShip_F1HiddenRoom: return LevelLoading.Loader.GetZone_GhostShip_F1HiddenRoom();
				case Level.ZoneEnum.GhostShip_F1BossRoom: return LevelLoading.Loader.GetZone_GhostShip_F1BossRoom();
				case Level.ZoneEnum.GhostShip_F1BattleRoom: return LevelLoading.Loader.GetZone_GhostShip_F1BattleRoom();
				case Level.ZoneEnum.GhostShip_F2Entrance: return LevelLoading.Loader.GetZone_GhostShip_F2Entrance();
				case Level.ZoneEnum.GhostShip_F2Bunkroom: return LevelLoading.Loader.GetZone_GhostShip_F2Bunkroom();
				case Level.ZoneEnum.GhostShip_F2Corridor: return LevelLoading.Loader.GetZone_GhostShip_F2Corridor();
				case Level.ZoneEnum.GhostShip_F2SmallRoomRight: return LevelLoading.Loader.GetZone_GhostShip_F2SmallRoomRight();
				case Level.ZoneEnum.GhostShip_F2SmallRoomLeft: return LevelLoading.Loader.GetZone_GhostShip_F2SmallRoomLeft();
				case Level.ZoneEnum.GhostShip_F2Kitchen: return LevelLoading.Loader.GetZone_GhostShip_F2Kitchen();
				case Level.ZoneEnum.GhostShip_F2MessHall: return LevelLoading.Loader.GetZone_GhostShip_F2MessHall();
				case Level.ZoneEnum.GhostShip_F2ExitRoom: return LevelLoading.Loader.GetZone_GhostShip_F2ExitRoom();
				case Level.ZoneEnum.GhostShip_F3EntranceHub: return LevelLoading.Loader.GetZone_GhostShip_F3EntranceHub();
				case Level.ZoneEnum.GhostShip_F3Corridor: return LevelLoading.Loader.GetZone_GhostShip_F3Corridor();
				case Level.ZoneEnum.GhostShip_F3Cabin01: return LevelLoading.Loader.GetZone_GhostShip_F3Cabin01();
				case Level.ZoneEnum.GhostShip_F3Cabin02: return LevelLoading.Loader.GetZone_GhostShip_F3Cabin02();
				case Level.ZoneEnum.GhostShip_F3Cabin03: return LevelLoading.Loader.GetZone_GhostShip_F3Cabin03();
				case Level.ZoneEnum.GhostShip_F3Cabin04: return LevelLoading.Loader.GetZone_GhostShip_F3Cabin04();
				case Level.ZoneEnum.GhostShip_F3Cabin05: return LevelLoading.Loader.GetZone_GhostShip_F3Cabin05();
				case Level.ZoneEnum.GhostShip_F3Cabin06: return LevelLoading.Loader.GetZone_GhostShip_F3Cabin06();
				case Level.ZoneEnum.GhostShip_F3RightPuzzle: return LevelLoading.Loader.GetZone_GhostShip_F3RightPuzzle();
				case Level.ZoneEnum.GhostShip_F3Boss: return LevelLoading.Loader.GetZone_GhostShip_F3Boss();
				case Level.ZoneEnum.GhostShip_F3LockedRoom: return LevelLoading.Loader.GetZone_GhostShip_F3LockedRoom();
				case Level.ZoneEnum.GhostShip_F3LockedRoomMirrored: return LevelLoading.Loader.GetZone_GhostShip_F3LockedRoomMirrored();
				case Level.ZoneEnum.GhostShip_FXPsychadelicBridge: return LevelLoading.Loader.GetZone_GhostShip_FXPsychadelicBridge();
				case Level.ZoneEnum.GhostShip_FXStartingtonOutside: return LevelLoading.Loader.GetZone_GhostShip_FXStartingtonOutside();
				case Level.ZoneEnum.GhostShip_FXCave: return LevelLoading.Loader.GetZone_GhostShip_FXCave();
				case Level.ZoneEnum.GhostShip_FXTopLeftHouse: return LevelLoading.Loader.GetZone_GhostShip_FXTopLeftHouse();
				case Level.ZoneEnum.GhostShip_FXBotLeftHouse: return LevelLoading.Loader.GetZone_GhostShip_FXBotLeftHouse();
				case Level.ZoneEnum.GhostShip_FXBotRightHouse: return LevelLoading.Loader.GetZone_GhostShip_FXBotRightHouse();
				case Level.ZoneEnum.GhostShip_F3StairsUp: return LevelLoading.Loader.GetZone_GhostShip_F3StairsUp();
				case Level.ZoneEnum.GhostShip_F4CaptainQuarters: return LevelLoading.Loader.GetZone_GhostShip_F4CaptainQuarters();
				case Level.ZoneEnum.GhostShip_F4OutOnDeck: return LevelLoading.Loader.GetZone_GhostShip_F4OutOnDeck();
				case Level.ZoneEnum.Endgame_BishopBattleArena: return LevelLoading.Loader.GetZone_Endgame_BishopBattleArena();
				case Level.ZoneEnum.RogueLike_OldArcadia: return LevelLoading.Loader.GetZone_RogueLike_OLDArcadia();
				case Level.ZoneEnum.RogueLike_NewArcadia: return LevelLoading.Loader.GetZone_RogueLike_Arcadia();
				// The five roguelike cases below also call GetZone_RogueLike_Test, but each first
				// changes the session; this case calls it with the session untouched.
				case Level.ZoneEnum.RogueLike_TestMoset: return LevelLoading.Loader.GetZone_RogueLike_Test();
				case Level.ZoneEnum.RogueLike_TryoutZone: return LevelLoading.Loader.GetZone_RogueLike_TestingPlace();
				// The current room is replaced by the room in its xNorth field before the loader
				// runs. Each request moves one room, so asking for this zone twice moves two
				// steps. The move stays in place even if the loader then throws.
				case Level.ZoneEnum.RogueLike_ZoneNorth:
					Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom = Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.xNorth;
					return LevelLoading.Loader.GetZone_RogueLike_Test();
				// Same pattern as the case above, stepping through xEast.
				case Level.ZoneEnum.RogueLike_ZoneEast:
					Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom = Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.xEast;
					return LevelLoading.Loader.GetZone_RogueLike_Test();
				// Same pattern, stepping through xSouth.
				case Level.ZoneEnum.RogueLike_ZoneSouth:
					Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom = Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.xSouth;
					return LevelLoading.Loader.GetZone_RogueLike_Test();
				// Same pattern, stepping through xWest.
				case Level.ZoneEnum.RogueLike_ZoneWest:
					Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom = Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.xWest;
					return LevelLoading.Loader.GetZone_RogueLike_Test();
				// Calls NextFloor on the session before loading the same test loader. As with the
				// room moves, the session has already changed if the loader throws.
				case Level.ZoneEnum.RogueLike_NewFloor:
					Program.game.xGameSessionData.xRogueLikeSession.NextFloor();
					return LevelLoading.Loader.GetZone_RogueLike_Test();
			}

			// Zones with no case are cast to int and checked against the inclusive range
			// 1010–1026. A zone with value 1010 or 1026 loads GetZone_RogueLike_Transfer, while
			// 1009 or 1027 goes on to the throw. This also catches RogueLike_Transfer itself when
			// the floor was below 1, as long as its value lies in that range.
			int iZone = (int)enZoneToGet;
			if (iZone >= 1010 && iZone <= 1026)
			{
				return LevelLoading.Loader.GetZone_RogueLike_Transfer();
			}

			// Reached by every zone that has no case and lies outside 1010–1026. Callers get a
			// plain System.Exception, not a more specific type, so handling it means catching
			// Exception.
			throw new Exception("FAK YO TRY LOADING NO LEVEL LOL");
		}

		#endregion Methods
	}
}
