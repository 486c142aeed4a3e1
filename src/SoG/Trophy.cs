/*
 * Builds a static, in-memory catalogue of trophies and draws each trophy's reward in a menu row.
 * Init loads each icon through the ContentManager and resolves name and description text while
 * building each Trophy. It stores the trophies in a dictionary keyed by TrophyTypes, then copies
 * references into two ordered lists, one for the base trophies and one for the Roguelike-folder
 * trophies. Each Trophy owns one TrophyReward subclass instance. A caller with an open SpriteBatch
 * invokes its Render to draw the reward at a fixed offset from the row's top-left corner.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
namespace SoG
{
    public class Trophies
    {
		/// <summary>
		/// Values fall in two separate numeric ranges, 0 to 11 and 200 to 230, stored as ushort.
		/// Init below only registers some of them: NormalEnding, UseShiidu and the five essence
		/// values get no dictionary entry there.
		/// </summary>
		public enum TrophyTypes : ushort
		{
			CardNovice = 0,
			Crafting01 = 1,
			Fishing_Evergrind = 2,
			Fishing_Pillars = 3,
			Fishing_Hallow = 4,
			Gold = 5,
			Items25 = 6,
			Fishing_Winter = 7,
			Fishing_MtBloom = 8,
			Fishing_Desert = 9,
			NormalEnding = 10,
			UseShiidu = 11,

			/// <summary>
			/// The second block is numbered from 200. Every trophy Init builds from this block uses
			/// a TransferrableItemReward and an icon from the Roguelike folder.
			/// </summary>
			SPillarMountains = 200,
			SEvergrindFields= 201,
			SHalloweenForest= 202,
			SFlyingFortress= 203,
			HerdChickens5= 204,
			HerdChickens10= 205,
			EveryChallengePillar= 206,
			EveryChallengeEvergrind= 207,
			EveryChallengeHalloween= 208,
			EveryChallengeFlying= 209,
			ReachEvergrind= 210,
			ReachPumpkin= 211,
			ReachFlyingFortress= 212,
			ReachSnowland= 213,
			ReachTempleOfSeasons= 214,
			EveryChallengeSnowland= 215,
			EveryChallengeTempleOfSeasons= 216,
			SSnowland = 217,
			STempleOfSeasons = 218,
			RedTerror = 219,
			ReachMtBloom = 220,
			ReachTaiMing = 221,
			SMtBloom = 222,
			STaiMing = 223,
			EveryChallengeMtBloom = 224,
			EveryChallengeTaiMing = 225,
			SlimeEssence = 226,
			VineEssence = 227,
			SnowEssence = 228,
			UnderwaterEssence = 229,
			SandEssence = 230,
		}

		/// <summary>
		/// Keyed lookup for every trophy Init has built. Init writes through the indexer, so
		/// calling it again replaces entries for the same keys instead of throwing on duplicates.
		/// </summary>
		public static Dictionary<TrophyTypes, Trophy> denxTrophyCodex = new Dictionary<TrophyTypes, Trophy>();
		/// <summary>
		/// Holds the same Trophy instances as the dictionary, not copies. The list order is the
		/// order of the Add calls in Init and does not follow enum value order.
		/// </summary>
		public static List<Trophy> lxSortedTrophies = new List<Trophy>();
		/// <summary>
		/// Holds the 26 trophies Init builds from the 200-range block, in Add order, sharing
		/// instances with the dictionary.
		/// </summary>
		public static List<Trophy> lxSortedTrophies_ArcadeMode = new List<Trophy>();
		/// <summary>
		/// Must run before anything reads the dictionary or the lists, because the fields start
		/// empty. Trophy text is looked up once per call, so the text stored in each Trophy is
		/// whatever the library returned at the time Init ran.
		/// </summary>
		static public void Init(ContentManager Content)
		{
			// The lists are cleared but the dictionary is not. Without these two calls, a second
			// Init would append a second copy of every trophy reference, while the dictionary
			// would just be overwritten key by key.
			lxSortedTrophies.Clear();
			lxSortedTrophies_ArcadeMode.Clear();

			// Each entry passes the type twice, once as the key and once into the Trophy. The two
			// values must match so that a trophy found by key reports the same enType.
			denxTrophyCodex[TrophyTypes.CardNovice] =
				new Trophies.Trophy(
					Trophies.TrophyTypes.CardNovice,
					"CardNovice_Name",
					"CardNovice_Description",
					Content.Load<Texture2D>("GUI/InGameMenu/Journal/Achievements/Icons/card_novice"),
					new Trophies.CoinReward(5000));
			denxTrophyCodex[TrophyTypes.Crafting01] =
				new Trophies.Trophy(
					Trophies.TrophyTypes.Crafting01,
					"CraftingApprentice_Name",
					"CraftingApprentice_Description",
					Content.Load<Texture2D>("GUI/InGameMenu/Journal/Achievements/Icons/crafting"),
					new Trophies.EXPReward(7));
			denxTrophyCodex[TrophyTypes.Fishing_Evergrind] =
				new Trophies.Trophy(
					Trophies.TrophyTypes.Fishing_Evergrind,
					"UrbanFishing_Name",
					"UrbanFishing_Description",
					Content.Load<Texture2D>("GUI/InGameMenu/Journal/Achievements/Icons/fishing_evergrind"),
					new Trophies.ItemReward(ItemCodex.ItemTypes._Hat_Can));
			denxTrophyCodex[TrophyTypes.Fishing_Hallow] =
				new Trophies.Trophy(
					Trophies.TrophyTypes.Fishing_Hallow,
					"HallowFishing_Name",
					"HallowFishing_Description",
					Content.Load<Texture2D>("GUI/InGameMenu/Journal/Achievements/Icons/fishing_hallow"),
					new Trophies.ItemReward(ItemCodex.ItemTypes._Facegear_ScreamMask));
			denxTrophyCodex[TrophyTypes.Fishing_Pillars] =
				new Trophies.Trophy(
					Trophies.TrophyTypes.Fishing_Pillars,
					"MountainFishing_Name",
					"MountainFishing_Description",
					Content.Load<Texture2D>("GUI/InGameMenu/Journal/Achievements/Icons/fishing_pillars"),
					new Trophies.ItemReward(ItemCodex.ItemTypes._Hat_Fish));
			denxTrophyCodex[TrophyTypes.Fishing_Winter] =
				new Trophies.Trophy(
					Trophies.TrophyTypes.Fishing_Winter,
					"IceFishing_Name",
					"IceFishing_Description",
					Content.Load<Texture2D>("GUI/InGameMenu/Journal/Achievements/Icons/fishing_winter"),
					new Trophies.ItemReward(ItemCodex.ItemTypes._Facegear_SantaBeard));
			denxTrophyCodex[TrophyTypes.Fishing_MtBloom] =
				new Trophies.Trophy(
					Trophies.TrophyTypes.Fishing_MtBloom,
					"CaveFishing_Name",
					"CaveFishing_Description",
					Content.Load<Texture2D>("GUI/InGameMenu/Journal/Achievements/Icons/fishing_mtbloom"),
					new Trophies.ItemReward(ItemCodex.ItemTypes._Hat_AnglerFish));
			denxTrophyCodex[TrophyTypes.Fishing_Desert] =
				new Trophies.Trophy(
					Trophies.TrophyTypes.Fishing_Desert,
					"DuneFishing_Name",
					"DuneFishing_Description",
					Content.Load<Texture2D>("GUI/InGameMenu/Journal/Achievements/Icons/fishing_desert"),
					new Trophies.ItemReward(ItemCodex.ItemTypes._Hat_Pyramid));
			denxTrophyCodex[TrophyTypes.Gold] =
				new Trophies.Trophy(
					Trophies.TrophyTypes.Gold,
					"CoinCollector_Name",
					"CoinCollector_Description",
					Content.Load<Texture2D>("GUI/InGameMenu/Journal/Achievements/Icons/gold"),
					new Trophies.EXPReward(10));
			denxTrophyCodex[TrophyTypes.Items25] =
				new Trophies.Trophy(
					Trophies.TrophyTypes.Items25,
					"InitiateItemHunter_Name",
					"InitiateItemHunter_Description",
					Content.Load<Texture2D>("GUI/InGameMenu/Journal/Achievements/Icons/items_25"),
					new Trophies.CoinReward(700));

			// These Add calls read the dictionary by indexer, so they must come after the
			// assignments above. Moving one before its assignment would throw KeyNotFoundException
			// on the first Init. Items25 is deliberately placed first even though its enum value
			// is 6.
			lxSortedTrophies.Add(denxTrophyCodex[TrophyTypes.Items25]);
			lxSortedTrophies.Add(denxTrophyCodex[TrophyTypes.CardNovice]);
			lxSortedTrophies.Add(denxTrophyCodex[TrophyTypes.Crafting01]);
			lxSortedTrophies.Add(denxTrophyCodex[TrophyTypes.Fishing_Pillars]);
			lxSortedTrophies.Add(denxTrophyCodex[TrophyTypes.Fishing_Evergrind]);
			lxSortedTrophies.Add(denxTrophyCodex[TrophyTypes.Fishing_Hallow]);
			lxSortedTrophies.Add(denxTrophyCodex[TrophyTypes.Fishing_Winter]);
			lxSortedTrophies.Add(denxTrophyCodex[TrophyTypes.Fishing_MtBloom]);
			lxSortedTrophies.Add(denxTrophyCodex[TrophyTypes.Fishing_Desert]);
			lxSortedTrophies.Add(denxTrophyCodex[TrophyTypes.Gold]);


			// From here on, each reward is an item type and a count, both passed to
			// TransferrableItemReward. The int literals such as 1 or 25 are constants, so they
			// convert implicitly to its ushort parameter.
			denxTrophyCodex[TrophyTypes.SPillarMountains] =
				new Trophies.Trophy(
					Trophies.TrophyTypes.SPillarMountains,
					"MountainKid_Name",
					"MountainKid_Description",
					Content.Load<Texture2D>("GUI/InGameMenu/Journal/Achievements/Icons/Roguelike/pillarmountains_s"),
					new Trophies.TransferrableItemReward(ItemCodex.ItemTypes._KeyItem_BeeTamingFlower,1));
			denxTrophyCodex[TrophyTypes.EveryChallengePillar] =
				new Trophies.Trophy(
					Trophies.TrophyTypes.EveryChallengePillar,
					"EasyClimb_Name",
					"EasyClimb_Description",
					Content.Load<Texture2D>("GUI/InGameMenu/Journal/Achievements/Icons/Roguelike/pillarmountains_challenge"),
					new Trophies.TransferrableItemReward(ItemCodex.ItemTypes._KeyItem_RoguelikeEssence,1));
			denxTrophyCodex[TrophyTypes.HerdChickens5] =
				new Trophies.Trophy(
					Trophies.TrophyTypes.HerdChickens5,
					"ChickenBuddy_Name",
					"ChickenBuddy_Description",
					Content.Load<Texture2D>("GUI/InGameMenu/Journal/Achievements/Icons/Roguelike/chickenherder5"),
					new Trophies.TransferrableItemReward(ItemCodex.ItemTypes._KeyItem_RoguelikeEssence,1));
			// The Reach trophies give a larger essence count as the areas progress: Evergrind 5,
			// Pumpkin 10, Flying Fortress 15, Snowland 20, Temple of Seasons 25, Mt Bloom 30 and
			// Tai Ming 35. The other essence rewards here give 1.
			denxTrophyCodex[TrophyTypes.ReachEvergrind] =
				new Trophies.Trophy(
					Trophies.TrophyTypes.ReachEvergrind,
					"HelloEvergrind_Name",
					"HelloEvergrind_Description",
					Content.Load<Texture2D>("GUI/InGameMenu/Journal/Achievements/Icons/Roguelike/evergrind"),
					new Trophies.TransferrableItemReward(ItemCodex.ItemTypes._KeyItem_RoguelikeEssence,5));

			denxTrophyCodex[TrophyTypes.EveryChallengeEvergrind] =
				new Trophies.Trophy(
					Trophies.TrophyTypes.EveryChallengeEvergrind,
					"PicnicAce_Name",
					"PicnicAce_Description",
					Content.Load<Texture2D>("GUI/InGameMenu/Journal/Achievements/Icons/Roguelike/evergrind_challenge"),
					new Trophies.TransferrableItemReward(ItemCodex.ItemTypes._KeyItem_RoguelikeEssence,1));
			denxTrophyCodex[TrophyTypes.SEvergrindFields] =
				new Trophies.Trophy(
					Trophies.TrophyTypes.SEvergrindFields,
					"Camper_Name",
					"Camper_Description",
					Content.Load<Texture2D>("GUI/InGameMenu/Journal/Achievements/Icons/Roguelike/evergrind_s"),
					new Trophies.TransferrableItemReward(ItemCodex.ItemTypes._Hat_BoarHat,1));
			denxTrophyCodex[TrophyTypes.ReachPumpkin] =
				new Trophies.Trophy(
					Trophies.TrophyTypes.ReachPumpkin,
					"HelloPumpkins_Name",
					"HelloPumpkins_Description",
					Content.Load<Texture2D>("GUI/InGameMenu/Journal/Achievements/Icons/Roguelike/pumpkinwoods"),
					new Trophies.TransferrableItemReward(ItemCodex.ItemTypes._KeyItem_RoguelikeEssence,10));
			denxTrophyCodex[TrophyTypes.EveryChallengeHalloween] =
				new Trophies.Trophy(
					Trophies.TrophyTypes.EveryChallengeHalloween,
					"ScaryGood_Name",
					"ScaryGood_Description",
					Content.Load<Texture2D>("GUI/InGameMenu/Journal/Achievements/Icons/Roguelike/pumpkinwoods_challenge"),
					new Trophies.TransferrableItemReward(ItemCodex.ItemTypes._KeyItem_RoguelikeEssence,1));
			denxTrophyCodex[TrophyTypes.SHalloweenForest] =
				new Trophies.Trophy(
					Trophies.TrophyTypes.SHalloweenForest,
					"PumpkinKing_Name",
					"PumpkinKing_Description",
					Content.Load<Texture2D>("GUI/InGameMenu/Journal/Achievements/Icons/Roguelike/pumpkinwoods_s"),
					new Trophies.TransferrableItemReward(ItemCodex.ItemTypes._Usable_GhostCharm,1));
			denxTrophyCodex[TrophyTypes.HerdChickens10] =
				new Trophies.Trophy(
					Trophies.TrophyTypes.HerdChickens10,
					"ChickenBFF_Name",
					"ChickenBFF_Description",
					Content.Load<Texture2D>("GUI/InGameMenu/Journal/Achievements/Icons/Roguelike/chickenherder10"),
					new Trophies.TransferrableItemReward(ItemCodex.ItemTypes._KeyItem_RoguelikeEssence,1));
			denxTrophyCodex[TrophyTypes.ReachFlyingFortress] =
				new Trophies.Trophy(
					Trophies.TrophyTypes.ReachFlyingFortress,
					"HelloRobots_Name",
					"HelloRobots_Description",
					Content.Load<Texture2D>("GUI/InGameMenu/Journal/Achievements/Icons/Roguelike/flyingtemple"),
					new Trophies.TransferrableItemReward(ItemCodex.ItemTypes._KeyItem_RoguelikeEssence,15));
			denxTrophyCodex[TrophyTypes.EveryChallengeFlying] =
				new Trophies.Trophy(
					Trophies.TrophyTypes.EveryChallengeFlying,
					"ComputerWhiz_Name",
					"ComputerWhiz_Description",
					Content.Load<Texture2D>("GUI/InGameMenu/Journal/Achievements/Icons/Roguelike/flyingtemple_challenge"),
					new Trophies.TransferrableItemReward(ItemCodex.ItemTypes._KeyItem_RoguelikeEssence,1));
			denxTrophyCodex[TrophyTypes.SFlyingFortress] =
				new Trophies.Trophy(
					Trophies.TrophyTypes.SFlyingFortress,
					"TheMachine_Name",
					"TheMachine_Description",
					Content.Load<Texture2D>("GUI/InGameMenu/Journal/Achievements/Icons/Roguelike/flyingtemple_s"),
					new Trophies.TransferrableItemReward(ItemCodex.ItemTypes._Hat_PeckoHat,1));

			denxTrophyCodex[TrophyTypes.ReachSnowland] =
				new Trophies.Trophy(
					Trophies.TrophyTypes.ReachSnowland,
					"HelloYetis_Name",
					"HelloYetis_Description",
					Content.Load<Texture2D>("GUI/InGameMenu/Journal/Achievements/Icons/Roguelike/snowland"),
					new Trophies.TransferrableItemReward(ItemCodex.ItemTypes._KeyItem_RoguelikeEssence,20));
			denxTrophyCodex[TrophyTypes.EveryChallengeSnowland] =
				new Trophies.Trophy(
					Trophies.TrophyTypes.EveryChallengeSnowland,
					"IceColdEyes_Name",
					"IceColdEyes_Description",
					Content.Load<Texture2D>("GUI/InGameMenu/Journal/Achievements/Icons/Roguelike/snowland_challenge"),
					new Trophies.TransferrableItemReward(ItemCodex.ItemTypes._KeyItem_RoguelikeEssence,1));
			denxTrophyCodex[TrophyTypes.SSnowland] =
				new Trophies.Trophy(
					Trophies.TrophyTypes.SSnowland,
					"VanillaIce_Name",
					"VanillaIce_Description",
					Content.Load<Texture2D>("GUI/InGameMenu/Journal/Achievements/Icons/Roguelike/snowland_s"),
					new Trophies.TransferrableItemReward(ItemCodex.ItemTypes._Hat_SnowbaccaHat,1));
			denxTrophyCodex[TrophyTypes.ReachTempleOfSeasons] =
				new Trophies.Trophy(
					Trophies.TrophyTypes.ReachTempleOfSeasons,
					"HelloSeasons_Name",
					"HelloSeasons_Description",
					Content.Load<Texture2D>("GUI/InGameMenu/Journal/Achievements/Icons/Roguelike/templeofseasons"),
					new Trophies.TransferrableItemReward(ItemCodex.ItemTypes._KeyItem_RoguelikeEssence,25));
			denxTrophyCodex[TrophyTypes.EveryChallengeTempleOfSeasons] =
				new Trophies.Trophy(
					Trophies.TrophyTypes.EveryChallengeTempleOfSeasons,
					"AllYearRound_Name",
					"AllYearRound_Description",
					Content.Load<Texture2D>("GUI/InGameMenu/Journal/Achievements/Icons/Roguelike/templeofseasons_challenge"),
					new Trophies.TransferrableItemReward(ItemCodex.ItemTypes._KeyItem_RoguelikeEssence,1));
			denxTrophyCodex[TrophyTypes.STempleOfSeasons] =
				new Trophies.Trophy(
					Trophies.TrophyTypes.STempleOfSeasons,
					"WellSeasoned_Name",
					"WellSeasoned_Description",
					Content.Load<Texture2D>("GUI/InGameMenu/Journal/Achievements/Icons/Roguelike/templeofseasons_s"),
					new Trophies.TransferrableItemReward(ItemCodex.ItemTypes._Usable_FaeCharm,1));
			denxTrophyCodex[TrophyTypes.RedTerror] =
				new Trophies.Trophy(
					Trophies.TrophyTypes.RedTerror,
					"KnightOfTheRed_Name",
					"KnightOfTheRed_Description",
					Content.Load<Texture2D>("GUI/InGameMenu/Journal/Achievements/Icons/Roguelike/redslime"),
					new Trophies.TransferrableItemReward(ItemCodex.ItemTypes._Hat_RedSlimeKingHat,1));

			
			denxTrophyCodex[TrophyTypes.ReachMtBloom] =
				new Trophies.Trophy(
					Trophies.TrophyTypes.ReachMtBloom,
					"HelloMushrooms_Name",
					"HelloMushrooms_Description",
					Content.Load<Texture2D>("GUI/InGameMenu/Journal/Achievements/Icons/Roguelike/mtbloom"),
					new Trophies.TransferrableItemReward(ItemCodex.ItemTypes._KeyItem_RoguelikeEssence,30));
			denxTrophyCodex[TrophyTypes.EveryChallengeMtBloom] =
				new Trophies.Trophy(
					Trophies.TrophyTypes.EveryChallengeMtBloom,
					"CaveDweller_Name",
					"CaveDweller_Description",
					Content.Load<Texture2D>("GUI/InGameMenu/Journal/Achievements/Icons/Roguelike/mtbloom_challenge"),
					new Trophies.TransferrableItemReward(ItemCodex.ItemTypes._KeyItem_RoguelikeEssence,1));
			denxTrophyCodex[TrophyTypes.SMtBloom] =
				new Trophies.Trophy(
					Trophies.TrophyTypes.SMtBloom,
					"AcidKid_Name",
					"AcidKid_Description",
					Content.Load<Texture2D>("GUI/InGameMenu/Journal/Achievements/Icons/Roguelike/mtbloom_s"),
					new Trophies.TransferrableItemReward(ItemCodex.ItemTypes._Hat_PowerFlower,1));
			denxTrophyCodex[TrophyTypes.ReachTaiMing] =
				new Trophies.Trophy(
					Trophies.TrophyTypes.ReachTaiMing,
					"HelloAncients_Name",
					"HelloAncients_Description",
					Content.Load<Texture2D>("GUI/InGameMenu/Journal/Achievements/Icons/Roguelike/taiming"),
					new Trophies.TransferrableItemReward(ItemCodex.ItemTypes._KeyItem_RoguelikeEssence,35));
			denxTrophyCodex[TrophyTypes.EveryChallengeTaiMing] =
				new Trophies.Trophy(
					Trophies.TrophyTypes.EveryChallengeTaiMing,
					"AllTheTime_Name",
					"AllTheTime_Description",
					Content.Load<Texture2D>("GUI/InGameMenu/Journal/Achievements/Icons/Roguelike/taiming_challgene"),
					new Trophies.TransferrableItemReward(ItemCodex.ItemTypes._KeyItem_RoguelikeEssence,1));
			denxTrophyCodex[TrophyTypes.STaiMing] =
				new Trophies.Trophy(
					Trophies.TrophyTypes.STaiMing,
					"ChronoMancer_Name",
					"ChronoMancer_Description",
					Content.Load<Texture2D>("GUI/InGameMenu/Journal/Achievements/Icons/Roguelike/taiming_s"),
					new Trophies.TransferrableItemReward(ItemCodex.ItemTypes._Hat_Wormy,1));

			// The arcade list is filled only after all 26 of its trophies exist in the dictionary.
			// It places RedTerror between the Flying Fortress and Snowland groups, although its
			// enum value is 219.
			lxSortedTrophies_ArcadeMode.Add(denxTrophyCodex[TrophyTypes.EveryChallengePillar]);
			lxSortedTrophies_ArcadeMode.Add(denxTrophyCodex[TrophyTypes.SPillarMountains]);
			lxSortedTrophies_ArcadeMode.Add(denxTrophyCodex[TrophyTypes.HerdChickens5]);
			lxSortedTrophies_ArcadeMode.Add(denxTrophyCodex[TrophyTypes.ReachEvergrind]);
			lxSortedTrophies_ArcadeMode.Add(denxTrophyCodex[TrophyTypes.EveryChallengeEvergrind]);
			lxSortedTrophies_ArcadeMode.Add(denxTrophyCodex[TrophyTypes.SEvergrindFields]);
			lxSortedTrophies_ArcadeMode.Add(denxTrophyCodex[TrophyTypes.ReachPumpkin]);
			lxSortedTrophies_ArcadeMode.Add(denxTrophyCodex[TrophyTypes.EveryChallengeHalloween]);
			lxSortedTrophies_ArcadeMode.Add(denxTrophyCodex[TrophyTypes.SHalloweenForest]);
			lxSortedTrophies_ArcadeMode.Add(denxTrophyCodex[TrophyTypes.HerdChickens10]);
			lxSortedTrophies_ArcadeMode.Add(denxTrophyCodex[TrophyTypes.ReachFlyingFortress]);
			lxSortedTrophies_ArcadeMode.Add(denxTrophyCodex[TrophyTypes.EveryChallengeFlying]);
			lxSortedTrophies_ArcadeMode.Add(denxTrophyCodex[TrophyTypes.SFlyingFortress]);
			lxSortedTrophies_ArcadeMode.Add(denxTrophyCodex[TrophyTypes.RedTerror]);
			lxSortedTrophies_ArcadeMode.Add(denxTrophyCodex[TrophyTypes.ReachSnowland]);
			lxSortedTrophies_ArcadeMode.Add(denxTrophyCodex[TrophyTypes.EveryChallengeSnowland]);
			lxSortedTrophies_ArcadeMode.Add(denxTrophyCodex[TrophyTypes.SSnowland]);
			lxSortedTrophies_ArcadeMode.Add(denxTrophyCodex[TrophyTypes.ReachTempleOfSeasons]);
			lxSortedTrophies_ArcadeMode.Add(denxTrophyCodex[TrophyTypes.EveryChallengeTempleOfSeasons]);
			lxSortedTrophies_ArcadeMode.Add(denxTrophyCodex[TrophyTypes.STempleOfSeasons]);
			lxSortedTrophies_ArcadeMode.Add(denxTrophyCodex[TrophyTypes.ReachMtBloom]);
			lxSortedTrophies_ArcadeMode.Add(denxTrophyCodex[TrophyTypes.EveryChallengeMtBloom]);
			lxSortedTrophies_ArcadeMode.Add(denxTrophyCodex[TrophyTypes.SMtBloom]);
			lxSortedTrophies_ArcadeMode.Add(denxTrophyCodex[TrophyTypes.ReachTaiMing]);
			lxSortedTrophies_ArcadeMode.Add(denxTrophyCodex[TrophyTypes.EveryChallengeTaiMing]);
			lxSortedTrophies_ArcadeMode.Add(denxTrophyCodex[TrophyTypes.STaiMing]);

		}

		#region classes
		/// <summary>
		/// Immutable in practice after construction, since nothing shown here updates it. It keeps
		/// both the lookup handles and the text resolved from them.
		/// </summary>
		public class Trophy
		{
			public TrophyTypes enType;
			public string sFullName;
			public string sDescription;
			/// <summary>
			/// The handles are kept alongside the resolved text, so the text can be looked up again
			/// under the same keys without rebuilding the trophy.
			/// </summary>
			public string sNameLibraryHandle = "";
			public string sDescriptionLibraryHandle = "";
			public Texture2D txIcon;
			public TrophyReward xReward;
			public Trophy(TrophyTypes enType, string sNameHandle, string sDescriptionHandle, Texture2D txIcon, TrophyReward xReward)
			{
				sNameLibraryHandle = sNameHandle;
				sDescriptionLibraryHandle = sDescriptionHandle;
				this.enType = enType;
				// Both strings come from the "Achievements" section using the handles given by
				// Init, for example "CardNovice_Name". The constructor therefore needs that text
				// library to be ready before Init runs.
				sFullName = CAS.GetLibraryText("Achievements", sNameHandle);
				sDescription = CAS.GetLibraryText("Achievements", sDescriptionHandle);
				this.txIcon = txIcon;
				this.xReward = xReward;
			}

		}
		#region rewards
		/// <summary>
		/// Base for the five reward kinds. Each subclass constructor sets enRewardType itself, so
		/// it is only correct after a subclass constructor has run.
		/// </summary>
		public abstract class TrophyReward
		{
			/// <summary>
			/// Not a one-to-one match with the subclasses. ItemReward and FakeItemReward both
			/// report Item, and TransferrableItemReward reports Other.
			/// </summary>
			public RewardType enRewardType;
			public enum RewardType
			{
				Coin,
				Exp,
				Item,
				Other,
			}
			/// <summary>
			/// Draws into a batch that the caller has already begun. bySpecial is a set of bit
			/// flags: bit 0 selects the highlighted item frame and bit 1 draws the item as not yet
			/// acquired. Bit 2, read only by FakeItemReward, shows the real item. The coin and EXP
			/// rewards ignore bySpecial.
			/// </summary>
			public abstract void Render(SpriteBatch spriteBatch, Vector2 v2TopLeft, Color cThisCol, float fAlpha, float fScale, byte bySpecial);
		}
		/// <summary>
		/// Stores a coin count, for example 5000 for CardNovice and 700 for Items25, and draws a
		/// coin icon with the number beside it.
		/// </summary>
		public class CoinReward : TrophyReward
		{
			public int iAmount;
			public CoinReward(int iAmount)
			{
				this.iAmount = iAmount;
				enRewardType = RewardType.Coin;
			}
			public override void Render(SpriteBatch spriteBatch, Vector2 v2TopLeft, Color cThisCol, float fAlpha, float fScale, byte bySpecial)
			{
				Texture2D txCoin = InGameMenu.txJournal_Trophies_GoldCoin;
				const int iMinSepFromLeft = 15;
				const int iMinSepFromRight = 237;
				const int iSepFromTop = 13;
				// The anchor starts 237 px right and 13 px down from the row corner. These offsets
				// are not multiplied by fScale; only the drawn sprite and text are scaled.
				Vector2 v2Pos = v2TopLeft + new Vector2(iMinSepFromRight, iSepFromTop);
				string sQuantity = "" + iAmount;
				// Half the unscaled text width, truncated to int, is subtracted so that wider
				// numbers push the coin further left. For example, if "5000" measured 41 px, the
				// result is 20, and the coin would sit at x 217 from the row corner.
				int iTextLength = (int)(InGameMenu.fontItemDescription.MeasureString(sQuantity).X / 2.0f);
				v2Pos.X -= iTextLength;
				// The coin is tinted by the row colour and faded by fAlpha, so a fully transparent
				// row hides both icon and number.
				spriteBatch.Draw(txCoin, v2Pos, null, cThisCol*fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0.0f);
				// The number goes 15 px right and 1 px below the coin position. Its outline is
				// black at 60 percent opacity, scaled again by fAlpha.
				Program.GetTheGame()._RenderMaster_RenderTextWithOutline(
					InGameMenu.fontItemDescription,
					sQuantity,
					v2Pos + new Vector2(iMinSepFromLeft, 1), 
					Vector2.Zero, fScale, 
					cThisCol * fAlpha,
					Color.Black * 0.6f * fAlpha,
					false);
			}
		}
		/// <summary>
		/// Stores an experience amount, 7 for Crafting01 and 10 for Gold, but Render draws only the
		/// EXP icon. The amount itself is not drawn.
		/// </summary>
		public class EXPReward : TrophyReward
		{
			public int iAmount;
			public EXPReward(int iAmount)
			{
				this.iAmount = iAmount;
				enRewardType = RewardType.Exp;
			}
			/// <summary>
			/// Unlike CoinReward, the position does not depend on any text width, so the icon is
			/// always at a fixed 223, 12 offset.
			/// </summary>
			public override void Render(SpriteBatch spriteBatch, Vector2 v2TopLeft, Color cThisCol, float fAlpha, float fScale, byte bySpecial)
			{
				Texture2D txExp = InGameMenu.txJournal_Quests_Content_RewardEXP;
				const int iMinSepFromLeft = 223;
				const int iSepFromTop = 12;
				Vector2 v2Pos = v2TopLeft + new Vector2(iMinSepFromLeft, iSepFromTop);
				spriteBatch.Draw(txExp, v2Pos, null, cThisCol*fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0.0f);
			}
		}
		/// <summary>
		/// Draws an item frame with the item's display image over it. bySpecial controls the frame
		/// highlight and whether the item is shown as not yet acquired.
		/// </summary>
		public class ItemReward : TrophyReward
		{
			public ItemCodex.ItemTypes enType;
			public bool bSel;
			public ItemReward(ItemCodex.ItemTypes enType)
			{
				this.enType = enType;
				enRewardType = RewardType.Item;
			}
			/// <summary>
			/// Frame and item are both drawn at the same v2Pos. Each uses its own texture passed
			/// through Utility.PointToVector2 as the origin, so the two line up on that shared
			/// anchor.
			/// </summary>
			public override void Render(SpriteBatch spriteBatch, Vector2 v2TopLeft, Color cThisCol, float fAlpha, float fScale, byte bySpecial)
			{
				const int iMinSepFromLeft = 245;
				const int iSepFromTop = 20;
				Vector2 v2Pos = v2TopLeft + new Vector2(iMinSepFromLeft, iSepFromTop);
				Texture2D txBack = InGameMenu.txItemFrame_NotSelected;
				// Bit 0 of bySpecial swaps the plain frame for the selected one. Any other bits
				// have no effect on the frame.
				if (Utility.GetBitFromByte(bySpecial, 0)) txBack = InGameMenu.txItemFrame_Selected;
				spriteBatch.Draw(txBack, v2Pos, null, cThisCol*fAlpha, 0.0f, Utility.PointToVector2(txBack), fScale, SpriteEffects.None, 0.0f);

				Texture2D txItem = ItemCodex.GetItemDescription(enType).txDisplayImage;
				// When bit 1 is set, only the item image goes through the "RenderAsBlack" effect
				// from the game's effect table. The frame was already queued in the caller's
				// batch, and End flushes it before the effect starts.
				bool bRenderNotAcquired = Utility.GetBitFromByte(bySpecial, 1);
				if (bRenderNotAcquired)
				{
					// End then Begin is needed because an effect can only be attached when a batch
					// begins. The caller must therefore have an active batch, or End will throw.
					spriteBatch.End();
					spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, Program.GetTheGame().dsxEffects["RenderAsBlack"].xEffect);
				}
				spriteBatch.Draw(txItem, v2Pos, null, cThisCol*fAlpha, 0.0f, Utility.PointToVector2(txItem), fScale, SpriteEffects.None, 0.0f);
				if (bRenderNotAcquired)
				{
					spriteBatch.End();
					// The batch is reopened with these fixed states and no effect, not with
					// whatever settings the caller began with. Anything the caller draws afterward
					// in this batch uses Deferred, AlphaBlend and PointClamp.
					spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone);
				}
			}
		}
		/// <summary>
		/// Like ItemReward, but it holds two item types. Bit 2 of bySpecial decides which one is
		/// drawn: enReal when set, enFake otherwise.
		/// </summary>
		public class FakeItemReward : TrophyReward
		{
			public ItemCodex.ItemTypes enFake;
			public ItemCodex.ItemTypes enReal;
			public bool bSel;
			/// <summary>
			/// Set only through the constructor. When true, it overrides bit 1, so the item never
			/// goes through the not-acquired effect.
			/// </summary>
			bool bShowRewardEvenIfUndiscovered;
			public FakeItemReward(ItemCodex.ItemTypes enFake, ItemCodex.ItemTypes enReal, bool bShowRewardEvenIfUndiscovered = false)
			{
				this.enFake = enFake;
				this.enReal = enReal;
				this.bShowRewardEvenIfUndiscovered = bShowRewardEvenIfUndiscovered;
				enRewardType = RewardType.Item;
			}
			public override void Render(SpriteBatch spriteBatch, Vector2 v2TopLeft, Color cThisCol, float fAlpha, float fScale, byte bySpecial)
			{
				const int iMinSepFromLeft = 245;
				const int iSepFromTop = 20;
				Vector2 v2Pos = v2TopLeft + new Vector2(iMinSepFromLeft, iSepFromTop);
				Texture2D txBack = InGameMenu.txItemFrame_NotSelected;
				// The item image is picked before the frame is drawn, but it is still drawn after
				// the frame, so it stays on top.
				Texture2D txItem = ItemCodex.GetItemDescription(Utility.GetBitFromByte(bySpecial,2) ? enReal : enFake).txDisplayImage;
				bool bRenderNotAcquired = Utility.GetBitFromByte(bySpecial, 1);
				// This flag is checked after bit 1 has been read, so it can only clear the
				// not-acquired state, never set it.
				if(bShowRewardEvenIfUndiscovered)
				{
					bRenderNotAcquired = false;
				}
				if (Utility.GetBitFromByte(bySpecial, 0)) txBack = InGameMenu.txItemFrame_Selected;
				spriteBatch.Draw(txBack, v2Pos, null, cThisCol*fAlpha, 0.0f, Utility.PointToVector2(txBack), fScale, SpriteEffects.None, 0.0f);

				if (bRenderNotAcquired)
				{
					spriteBatch.End();
					spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, Program.GetTheGame().dsxEffects["RenderAsBlack"].xEffect);
				}
				spriteBatch.Draw(txItem, v2Pos, null, cThisCol*fAlpha, 0.0f, Utility.PointToVector2(txItem), fScale, SpriteEffects.None, 0.0f);
				if (bRenderNotAcquired)
				{
					spriteBatch.End();
					spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone);
				}
			}
		}
		/// <summary>
		/// Rewards a count of one item type. Every 200-range trophy in Init uses this type, with
		/// the count drawn beside the frame. It reports RewardType.Other, not Item.
		/// </summary>
		public class TransferrableItemReward : TrophyReward
		{
			public ItemCodex.ItemTypes enItemType;
			/// <summary>
			/// Kept as ushort, so values range from 0 to 65535. Values of 0 or 1 show no count
			/// text.
			/// </summary>
			public ushort iAmount;
			public Dictionary<ItemDescription, ushort> deniRewardItems = new Dictionary<ItemDescription, ushort>();
			public TransferrableItemReward(ItemCodex.ItemTypes p_enType, ushort p_iAmount)
			{
				enItemType = p_enType;
				iAmount = p_iAmount;
				// Unlike ItemReward, this Render reads only bit 0 of bySpecial. It has no
				// not-acquired or real/fake handling.
				enRewardType = RewardType.Other;
			}
			public override void Render(SpriteBatch spriteBatch, Vector2 v2TopLeft, Color cThisCol, float fAlpha, float fScale, byte bySpecial)
			{
				const int iMinSepFromLeft = 245;
				const int iSepFromTop = 20;
				Vector2 v2Pos = v2TopLeft + new Vector2(iMinSepFromLeft, iSepFromTop);
				Texture2D txBack = InGameMenu.txItemFrame_NotSelected;
				Texture2D txItem = ItemCodex.GetItemDescription(enItemType).txDisplayImage;
				if (Utility.GetBitFromByte(bySpecial, 0)) txBack = InGameMenu.txItemFrame_Selected;
				spriteBatch.Draw(txBack, v2Pos, null, cThisCol*fAlpha, 0.0f, Utility.PointToVector2(txBack), fScale, SpriteEffects.None, 0.0f);
				spriteBatch.Draw(txItem, v2Pos, null, cThisCol*fAlpha, 0.0f, Utility.PointToVector2(txItem), fScale, SpriteEffects.None, 0.0f);
				// A single item shows no multiplier. For example, HelloEvergrind with 5 essence
				// shows "x5", while EasyClimb with 1 shows nothing.
				if(iAmount > 1)
				{
					// The text is drawn twice: a black shadow at 60 percent opacity one pixel
					// lower (y 26), then the tinted text at y 25. Each origin is half the measured
					// size, rounded by Utility.Vector2_ToInts, which centres the text on x 270
					// from the row corner.
					spriteBatch.DrawString(InGameMenu.fontItemDescription, "x"+iAmount, v2TopLeft + new Vector2(270, 26), Color.Black * fAlpha * 0.6f, 0, Utility.Vector2_ToInts(InGameMenu.fontItemDescription.MeasureString("x"+iAmount)/2.0f), fScale, SpriteEffects.None, 0.0f);
					spriteBatch.DrawString(InGameMenu.fontItemDescription, "x"+iAmount, v2TopLeft + new Vector2(270, 25), cThisCol*fAlpha, 0.0f, Utility.Vector2_ToInts(InGameMenu.fontItemDescription.MeasureString("x"+iAmount)/2.0f), fScale, SpriteEffects.None, 0.0f);
				}
			}
		}
		#endregion rewards
		#endregion

	}
}
