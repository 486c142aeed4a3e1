/*
 * Holds the shop menu's screen names and the small state objects behind each screen: cursor
 * indexes, scroll offsets, click counters and the lists those screens show. Several classes have a
 * Fill method that clears a list and rebuilds it from save data reached through CAS, such as the
 * highest floor reached, active flags, completed quests, owned pets or the inventory. Calling Fill
 * again after progress changes therefore picks up new entries without duplicates. LumberMenu and
 * NurseMenu price a purchase by replaying all earlier purchases to find the current unit price.
 * BankMenu reads its rates from spell variables, and HousingShop creates and retires a preview
 * watcher around the menu's lifetime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
	public partial class ShopMenu
	{
		#region ENUMERATIONS
		/// <summary>
		/// Each member's numeric value is its position counted from 0, so inserting or reordering
		/// members shifts the value of every member after it.
		/// </summary>
		public enum ShopType
		{
			PreMenu,
			Buy,
			Sell,
			Craft,
			Exit,
			HairStyle,
			Color,
			Feed,
			ChangeName,
			Bring,
			Stay,
			PetStyle,
			PetSwap,
			Perks,
			MoldEssence,
			RogueLike_HighScore,
			RogueLike_Unlockables,
			RogueLike_Stats,
			RogueLike_Trophies,
			NurseHeal,
			SellMisc,
			QuickLevel,
			FurnitureStore,
			FurnitureDuplicator,
			LumberShop,
			PotionAssignMenu,
			TreatMenu,
			CurseMenu,
			DojoMenu,
			BishopChallengeMenu,
			BankMenu,
			BuyPetLure,
			SwapPetLure,
			ArcadiaPetSwap,
			EggPlacement,
			Cinema_Recent,
			Cinema_HighScore,
			Cinema_Favorites,
			Cinema_Public,
			Cinema_Friends,
			Cinema_Settings,
			PinMenu,
			CatalystMenu,
			SkillTransmuteMenu,
			SeedPlantMenu,
		}

		/// <summary>
		/// State for assigning potions: a selected slot index plus the fixed list of potion types
		/// that can be chosen.
		/// </summary>
		public class PotionAssignMenu
		{
			public int iSelectedPotionSlot = 0;

			/// <summary>
			/// Ten potion types ending with the UNKNOWN entry; nothing in this class changes the
			/// list after construction.
			/// </summary>
			public List<ItemCodex.ItemTypes> lenPotionsAvailable = new List<ItemCodex.ItemTypes>()
			{
			ItemCodex.ItemTypes._PotionType_Health,
			ItemCodex.ItemTypes._PotionType_Spirit,
			ItemCodex.ItemTypes._PotionType_Damage,
			ItemCodex.ItemTypes._PotionType_Crit,
			ItemCodex.ItemTypes._PotionType_Speed,
			ItemCodex.ItemTypes._PotionType_Arrow,
			ItemCodex.ItemTypes._PotionType_Chicken,
			ItemCodex.ItemTypes._PotionType_Wealth,
			ItemCodex.ItemTypes._PotionType_Loot,
			ItemCodex.ItemTypes._PotionType_UNKNOWN,
			};
		}

		/// <summary>
		/// Treats and curses share one list: FillTreatList and FillCurseList each clear
		/// lenTreatCursesAvailable and refill it, so whichever ran last decides what the list
		/// holds.
		/// </summary>
		public class TreatCurseMenu
		{
			public List<RogueLikeMode.TreatsCurses> lenTreatCursesAvailable = new List<RogueLikeMode.TreatsCurses>();
			/// <summary>
			/// Has no initializer, so it stays null until something assigns it.
			/// </summary>
			public List<RogueLikeMode.TreatsCurses> lenSetupOnMenuEnter;

			public bool bInClientNotice = false;

			/// <summary>
			/// Starts as UNDEFINED.
			/// </summary>
			public RogueLikeMode.TreatsCurses enConflict = RogueLikeMode.TreatsCurses.UNDEFINED;

			public int iSlotSelection = 0;
			public bool bInSlotSelect = false;

			#region Filling

			public void FillTreatList()
			{
				// Clearing first means repeated calls rebuild the list instead of appending
				// duplicates.
				lenTreatCursesAvailable.Clear();

				//100s, Standard items that you won't lose
				// The treats of the enum, the score info, the icons (treat01-07, in this order) and the
				// slot conflicts; the grid's navigation is written for these 7.
				lenTreatCursesAvailable.Add(RogueLikeMode.TreatsCurses.Treat_MoreTreasureRooms);
				lenTreatCursesAvailable.Add(RogueLikeMode.TreatsCurses.Treat_NoElites);
				lenTreatCursesAvailable.Add(RogueLikeMode.TreatsCurses.Treat_BetterHealing);
				lenTreatCursesAvailable.Add(RogueLikeMode.TreatsCurses.Treat_FreeTimeCrystal);
				lenTreatCursesAvailable.Add(RogueLikeMode.TreatsCurses.Treat_Easy);
				lenTreatCursesAvailable.Add(RogueLikeMode.TreatsCurses.Treat_MoreLoods);
				lenTreatCursesAvailable.Add(RogueLikeMode.TreatsCurses.Treat_CheaperStores);

				// Support Essence Treat
				if (CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID.Statue_2Room_MarketOfferingsUnlocked))
				{
					// Added last, so when present it sits at index 7 after the seven fixed treats,
					// and the list has 8 entries instead of 7.
					lenTreatCursesAvailable.Add(RogueLikeMode.TreatsCurses.SupportEssence);
				}
			}

			/// <summary>
			/// Always yields the same ten curses, replacing whatever treats the shared list held
			/// before.
			/// </summary>
			public void FillCurseList()
			{
				lenTreatCursesAvailable.Clear();

				// The curses of the enum, in the order of their icons (curse01-10).
				lenTreatCursesAvailable.Add(RogueLikeMode.TreatsCurses.Curse_MoreElites);
				lenTreatCursesAvailable.Add(RogueLikeMode.TreatsCurses.Curse_NoHealthOrbs);
				lenTreatCursesAvailable.Add(RogueLikeMode.TreatsCurses.Curse_DefeatedEnemiesLeaveShit);
				lenTreatCursesAvailable.Add(RogueLikeMode.TreatsCurses.Curse_TakeDoubleDamage);
				lenTreatCursesAvailable.Add(RogueLikeMode.TreatsCurses.Curse_StartRoomBlind);
				lenTreatCursesAvailable.Add(RogueLikeMode.TreatsCurses.Curse_EnemiesFromHigherFloors);
				lenTreatCursesAvailable.Add(RogueLikeMode.TreatsCurses.Curse_FireAtEdges);
				lenTreatCursesAvailable.Add(RogueLikeMode.TreatsCurses.Curse_IceyFloors);
				lenTreatCursesAvailable.Add(RogueLikeMode.TreatsCurses.Curse_Hard);
				lenTreatCursesAvailable.Add(RogueLikeMode.TreatsCurses.Curse_RandomMushroomPatches);
			}

			#endregion
		}

		/// <summary>
		/// Crafting screen state: which of three nested levels is open, cursor positions at each
		/// level, the sorted recipes and display items, the categories, and three floats for the
		/// popup's look.
		/// </summary>
		public class CraftingView
		{
			public List<Crafting.CraftSystem.DisplayRecipe> lxSortedCraftingView = new List<Crafting.CraftSystem.DisplayRecipe>();
			public enum MenuLevel
			{
				Category,
				Inventory,
				CraftPopup
			}

			/// <summary>
			/// Opens at the Category level.
			/// </summary>
			public MenuLevel enMenuLevel = MenuLevel.Category;

			public int iCraftPosition = 0;
			public int iCraftPopupPosition = 0;
			public int iCraftPopupHorizontal = 0;
			public List<Inventory.DisplayItem> lxSortedCraftingViewDisplayItems = new List<Inventory.DisplayItem>();
			public List<InGameMenu.InventoryView.CategorySorting> lenCraftCategories = new List<InGameMenu.InventoryView.CategorySorting>();

			/// <summary>
			/// The popup starts at full scale with appear and alpha at 0.
			/// </summary>
			public float fPopupScale = 1.0f;
			public float fPopupAppear = 0;
			public float fPopupAlpha = 0;
		}

		public class HairStylistView
		{
			public int iSelectedColorCategory = 0;
			public List<HairdoDisplay> lxHaircutList = new List<HairdoDisplay>();
			public GlobalData.MainMenu.CharacterDisplay xPreviewDisplay;

			/// <summary>
			/// Replaces the list with 12 haircuts; entry i uses item type
			/// _Hair_Female_Intro_Starter + i and texture "female_" + i. For example, i = 3 pairs
			/// the fourth consecutive enum value with female_3. This relies on twelve consecutive
			/// item types starting at that member. Every entry passes 100 as the third argument,
			/// and the textures are requested through the content manager on each call.
			/// </summary>
			public void SetFemaleStandardHaircuts()
			{
				lxHaircutList.Clear();
				for (int i = 0; i < 12; ++i)
				{
					lxHaircutList.Add(new HairdoDisplay(ItemCodex.ItemTypes._Hair_Female_Intro_Starter + i, Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Shop/Stylist Specials/Haircuts/female_" + i), 100));
				}
			}
			/// <summary>
			/// Same as the female version, using the twelve item types from
			/// _Hair_Male_Intro_Starter and the textures male_0 to male_11.
			/// </summary>
			public void SetMaleStandardHaircuts()
			{
				lxHaircutList.Clear();
				for (int i = 0; i < 12; ++i)
				{
					lxHaircutList.Add(new HairdoDisplay(ItemCodex.ItemTypes._Hair_Male_Intro_Starter + i, Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Shop/Stylist Specials/Haircuts/male_" + i), 100));
				}
			}
		}

		/// <summary>
		/// Pet screen state: the pet's NPC type and info, cursor and scroll values, the food shown
		/// and the pets as a list.
		/// </summary>
		public class PetMenu
		{
			public NPCCodex.NPCTypes enNPCType;
			public PetInfo xPetInfo;

			public int iScrollOffset = 0;
			public int iMenuSelection = 0;
			public int iItemSelection = 0;
			public int iActionDownCounter = 0;

			public List<Inventory.DisplayItem> lxCurrentFoodDisplay = new List<Inventory.DisplayItem>();
			public List<NPCCodex.NPCTypes> lenPetsAsList = new List<NPCCodex.NPCTypes>();
		}
		#endregion

		public class PerkMenu
		{
			/// <summary>
			/// Pairs a perk with its price in essence.
			/// </summary>
			public class PerkAndCost
			{
				public RogueLikeMode.Perks enPerk;
				public int iEssenceCost;

				public PerkAndCost(RogueLikeMode.Perks enPerk, int iEssenceCost)
				{
					this.enPerk = enPerk;
					this.iEssenceCost = iEssenceCost;
				}
			}

			/// <summary>
			/// Pairs an item with its price in essence.
			/// </summary>
			public class ItemAndCost
			{
				public ItemCodex.ItemTypes enItem;
				public int iEssenceCost;

				public ItemAndCost(ItemCodex.ItemTypes enItem, int iEssenceCost)
				{
					this.enItem = enItem;
					this.iEssenceCost = iEssenceCost;
				}
			}

			public int iMenuSelection = 0;
			public int iScrollOffset = 0;
			public bool bInMoldMenu = false;

			public InGameMenu.PopupA xPopup = new InGameMenu.PopupA();

			public List<RogueLikeMode.PerkInfo> lxActiveViewSet = new List<RogueLikeMode.PerkInfo>();
			public List<RogueLikeMode.PerkInfo> lxAvailablePerks = new List<RogueLikeMode.PerkInfo>();
			public List<ItemAndCost> lxAvailableMoldings = new List<ItemAndCost>();

			public PerkMenu()
			{
				// Holds the same list object as RogueLikeMode.PerkInfo.lxAllPerks rather than a
				// copy, so adding to or removing from lxActiveViewSet changes that shared list.
				lxActiveViewSet = RogueLikeMode.PerkInfo.lxAllPerks;
				// Replaces the empty initializer list with five hats priced from 50 to 999
				// essence, in rising order of price.
				lxAvailableMoldings = new List<ItemAndCost>()
				{
				new ItemAndCost(ItemCodex.ItemTypes._Hat_Earmuffs,50),
				new ItemAndCost(ItemCodex.ItemTypes._Hat_Beret,100),
				new ItemAndCost(ItemCodex.ItemTypes._Hat_BunnyEars,250),
				new ItemAndCost(ItemCodex.ItemTypes._Hat_HornedCap,500),
				new ItemAndCost(ItemCodex.ItemTypes._Hat_HoodOfDarkness,999)
				};
			}
		}

		/// <summary>
		/// Dojo screen state: the full challenge list, the list unlocked so far, and the challenge
		/// being starred with a counter.
		/// </summary>
		public class DojoMenu
		{
			#region Setup

			public Bagmen.ArcadiaDojoBagman.DojoChallenge enChallengeToStar = Bagmen.ArcadiaDojoBagman.DojoChallenge.UNDEFINED;
			public int iStarCounter = 0;

			/// <summary>
			/// All twelve challenges, in the same order in which FillList unlocks them by floor.
			/// </summary>
			public List<Bagmen.ArcadiaDojoBagman.DojoChallenge> lenAllChallenges = new List<Bagmen.ArcadiaDojoBagman.DojoChallenge>()
			{
				Bagmen.ArcadiaDojoBagman.DojoChallenge.PillarMountains,
				Bagmen.ArcadiaDojoBagman.DojoChallenge.DoubleBee,
				Bagmen.ArcadiaDojoBagman.DojoChallenge.Evergrind,
				Bagmen.ArcadiaDojoBagman.DojoChallenge.Halloween,
				Bagmen.ArcadiaDojoBagman.DojoChallenge.Jacks,
				Bagmen.ArcadiaDojoBagman.DojoChallenge.FlyingFortress,
				Bagmen.ArcadiaDojoBagman.DojoChallenge.Seasonne,
				Bagmen.ArcadiaDojoBagman.DojoChallenge.Marino,
				Bagmen.ArcadiaDojoBagman.DojoChallenge.SmashieBashie,
				Bagmen.ArcadiaDojoBagman.DojoChallenge.SeasonChange,
				Bagmen.ArcadiaDojoBagman.DojoChallenge.MtBloom,
				Bagmen.ArcadiaDojoBagman.DojoChallenge.TaiMing,

			};

			public List<Bagmen.ArcadiaDojoBagman.DojoChallenge> lenAvailableChallenges = new List<Bagmen.ArcadiaDojoBagman.DojoChallenge>();

			/// <summary>
			/// Rebuilds the unlocked list from the local player's highest floor, appending in floor
			/// order. Two entries are always present. Each threshold from 2 to 8 adds its
			/// challenges cumulatively, so a highest floor of 4 gives six entries (PillarMountains,
			/// DoubleBee, Evergrind, Halloween, Jacks, FlyingFortress), and floor 8 or above gives
			/// all twelve.
			/// </summary>
			public void FillList()
			{
				lenAvailableChallenges.Clear();

				lenAvailableChallenges.Add(Bagmen.ArcadiaDojoBagman.DojoChallenge.PillarMountains);
				lenAvailableChallenges.Add(Bagmen.ArcadiaDojoBagman.DojoChallenge.DoubleBee);

				if (CAS.LocalRogueLikeData.iHighestFloor >= 2)
				{
					lenAvailableChallenges.Add(Bagmen.ArcadiaDojoBagman.DojoChallenge.Evergrind);
				}

				if (CAS.LocalRogueLikeData.iHighestFloor >= 3)
				{
					lenAvailableChallenges.Add(Bagmen.ArcadiaDojoBagman.DojoChallenge.Halloween);
					lenAvailableChallenges.Add(Bagmen.ArcadiaDojoBagman.DojoChallenge.Jacks);
				}

				if (CAS.LocalRogueLikeData.iHighestFloor >= 4)
				{
					lenAvailableChallenges.Add(Bagmen.ArcadiaDojoBagman.DojoChallenge.FlyingFortress);
				}

				if (CAS.LocalRogueLikeData.iHighestFloor >= 5)
				{
					lenAvailableChallenges.Add(Bagmen.ArcadiaDojoBagman.DojoChallenge.Seasonne);
					lenAvailableChallenges.Add(Bagmen.ArcadiaDojoBagman.DojoChallenge.Marino);
					lenAvailableChallenges.Add(Bagmen.ArcadiaDojoBagman.DojoChallenge.SmashieBashie);
				}

				if (CAS.LocalRogueLikeData.iHighestFloor >= 6)
				{
					lenAvailableChallenges.Add(Bagmen.ArcadiaDojoBagman.DojoChallenge.SeasonChange);
				}

				if (CAS.LocalRogueLikeData.iHighestFloor >= 7)
				{
					lenAvailableChallenges.Add(Bagmen.ArcadiaDojoBagman.DojoChallenge.MtBloom);
				}

				if (CAS.LocalRogueLikeData.iHighestFloor >= 8)
				{
					lenAvailableChallenges.Add(Bagmen.ArcadiaDojoBagman.DojoChallenge.TaiMing);
				}
			}

			#endregion
		}

		public class BishopChallengeMenu
		{
			#region Setup

			public List<GameSessionData.RogueLikeSession.BishopRunChallenges> lenAllChallenges = new List<GameSessionData.RogueLikeSession.BishopRunChallenges>()
			{
				GameSessionData.RogueLikeSession.BishopRunChallenges.Eyes,
				GameSessionData.RogueLikeSession.BishopRunChallenges.Blackout,
				GameSessionData.RogueLikeSession.BishopRunChallenges.EnemyHP,
				GameSessionData.RogueLikeSession.BishopRunChallenges.GoodCurses,
				GameSessionData.RogueLikeSession.BishopRunChallenges.GoodPerks,
			};

			public List<GameSessionData.RogueLikeSession.BishopRunChallenges> lenAvailableChallenges = new List<GameSessionData.RogueLikeSession.BishopRunChallenges>();

			/// <summary>
			/// Three challenges are always available. GoodCurses and GoodPerks are each added only
			/// if their own quest is in the world data's completed quests. The result has 3 to 5
			/// entries, always in the order of lenAllChallenges.
			/// </summary>
			public void FillList()
			{
				lenAvailableChallenges.Clear();

				lenAvailableChallenges.Add(GameSessionData.RogueLikeSession.BishopRunChallenges.Eyes);
				lenAvailableChallenges.Add(GameSessionData.RogueLikeSession.BishopRunChallenges.Blackout);
				lenAvailableChallenges.Add(GameSessionData.RogueLikeSession.BishopRunChallenges.EnemyHP);

				if (CAS.WorldRogueLikeData.lenCompletedQuests.Contains(Quests.QuestCodex.QuestID.ChessGames_TestByMusic))
				{
					lenAvailableChallenges.Add(GameSessionData.RogueLikeSession.BishopRunChallenges.GoodCurses);
				}

				if (CAS.WorldRogueLikeData.lenCompletedQuests.Contains(Quests.QuestCodex.QuestID.ChessGames_TestByChrono))
				{
					lenAvailableChallenges.Add(GameSessionData.RogueLikeSession.BishopRunChallenges.GoodPerks);
				}
			}

			#endregion
		}

		public class LumberMenu
		{
			#region Pricing
			public int iSelectedLumber = 0;
			public int iRightClickCounter = 0;
			public int iLeftClickCounter = 0;

			/// <summary>
			/// Units cost 20 each until the first step; each step moves to the next CostIncreases
			/// entry. Index 0 is never selected, because the count is raised before each lookup.
			/// </summary>
			static int BaseCost = 20;
			static int[] CostIncreases = new int[] { 20, 35, 55, 80, 115, 150, 200 };
			/// <summary>
			/// A step happens after every 150th unit, counted from the first unit ever bought.
			/// </summary>
			static int CostIncreaseInterval = 150;

			/// <summary>
			/// Loops through the current bought lumber and costs
			/// Then does the same loop for the new wants
			/// </summary>
			public static int GetCost(int iToBuy, int iTotalBought, out int iNextCost)
			{
				// Same result as the four-out overload; the step count is computed and discarded.
				int iNumberOfCostIncreases = 0;
				return GetCost(iToBuy, iTotalBought, out iNextCost, out iNumberOfCostIncreases);
			}

			/// <summary>
			/// Loops through the current bought lumber and costs
			/// Then does the same loop for the new wants
			/// </summary>
			public static int GetCost(int iToBuy, int iTotalBought, out int iNextCost, out int iNumberOfCostIncreases)
			{
				// The first loop only replays the units already bought, to find the unit price
				// that applies now. The second loop charges each new unit at the current price
				// before checking for a step, so the 150th unit still costs the old price. Prices
				// run 20, 35, 55, 80, 115, 150 and then stay at 200 from the 901st unit on,
				// because the index is clamped at 6. Example: 140 bought and 20 wanted gives 10×20
				// + 10×35 = 550, with iNextCost 35. Zero or negative iToBuy costs 0.
				int iPrice = 0;
				iNextCost = BaseCost;
				iNumberOfCostIncreases = 0;
				for (int i = 0; i < iTotalBought; i++)
				{
					if (i % CostIncreaseInterval == CostIncreaseInterval - 1)
					{
						iNumberOfCostIncreases++;
						if (iNumberOfCostIncreases >= CostIncreases.Length) iNumberOfCostIncreases = CostIncreases.Length - 1;
						iNextCost = CostIncreases[iNumberOfCostIncreases];
					}
				}

				for (int i = iTotalBought; i < iTotalBought + iToBuy; i++)
				{
					iPrice += iNextCost;
					if (i % CostIncreaseInterval == CostIncreaseInterval - 1)
					{
						iNumberOfCostIncreases++;
						if(iNumberOfCostIncreases >= CostIncreases.Length) iNumberOfCostIncreases = CostIncreases.Length - 1;
						iNextCost = CostIncreases[iNumberOfCostIncreases];
					}
				}

				return iPrice;
			}

			/// <summary>
			/// Reads the persistent "lmb" value as the lumber already bought and prices the
			/// selected amount on top of it. The dialogue key is then picked by how many price
			/// steps that purchase reaches, giving a suffix from 0 to 6. Example: 140 owned and 20
			/// selected reaches one step, giving "Shop_Carpenter_LumberCostLv1". The initial
			/// "Shop_Carpenter" value is always replaced.
			/// </summary>
			public string GetDialogueBasedOnPrice()
			{
				string sReturn = "Shop_Carpenter";

				int iNextCost = 0;
				int iNumberOfCostIncreases = 0;
				int iCurrentLumber = (int)CAS.LocalPlayer.GetPersistentValue("lmb");
				GetCost(iSelectedLumber, iCurrentLumber, out iNextCost, out iNumberOfCostIncreases);

				if (iNumberOfCostIncreases > 6) iNumberOfCostIncreases = 6;
				sReturn = "Shop_Carpenter_LumberCostLv" + iNumberOfCostIncreases;

				return sReturn;
			}
			#endregion

			public string sDialogue = "Hehehe, I am crazy!";
		}

		public class NurseMenu
		{
			#region Pricing
			public int iSelectedHP = 0;
			public int iRightClickCounter = 0;
			public int iLeftClickCounter = 0;

			/// <summary>
			/// Healing costs 12 per HP, and the price rises by 1 after every 10 HP, with no upper
			/// limit.
			/// </summary>
			static int BaseCost = 12;
			static int CostIncreaseInterval = 10;

			/// <summary>
			/// Uses the same replay scheme as the lumber price, with a linear rise. Example: 5
			/// previously healed and 10 to heal costs 5×12 for indexes 5–9, then 5×13 for indexes
			/// 10–14, for a total of 125.
			/// </summary>
			public static int GetCost(int iToHeal, int iPreviouslyHealed)
			{
				int iPrice = 0;
				int iCost = BaseCost;
				for (int i = 0; i < iPreviouslyHealed; i++)
				{
					if (i % CostIncreaseInterval == CostIncreaseInterval - 1)
						iCost++;
				}

				for (int i = iPreviouslyHealed; i < iPreviouslyHealed + iToHeal; i++)
				{
					iPrice += iCost;
					if (i % CostIncreaseInterval == CostIncreaseInterval - 1)
						iCost++;
				}

				return iPrice;
			}

			/// <summary>
			/// Returns the HP value reached, not the amount healed, by buying one HP at a time
			/// while money covers the next unit and HP is below iMaxHP. If HP is already at or
			/// above max, or the money cannot cover one unit, iHP comes back unchanged. Example: 30
			/// money, nothing healed before, HP 50 of 100: two units cost 24, a third would make
			/// 36, so the result is 52.
			/// </summary>
			public static int GetMaxHeal(int iMoneys, int iPreviouslyHealed, int iHP, int iMaxHP)
			{
				int iPrice = 0;
				int iCost = BaseCost;
				int i = 0;
				for (; i < iPreviouslyHealed; i++)
				{
					if (i % CostIncreaseInterval == CostIncreaseInterval - 1)
						iCost++;
				}

				while (iHP < iMaxHP && iPrice + iCost <= iMoneys)
				{
					i++;
					iHP++;
					iPrice += iCost;
					if (i % CostIncreaseInterval == CostIncreaseInterval - 1)
						iCost++;
				}

				return iHP;
			}

			public string sDialogue = "Hehehe, I am crazy!";
			#endregion
		}

		public class BankMenu
		{
			#region Pricing
			/// <summary>
			/// Both rates are read from spell variables on every access rather than stored.
			/// </summary>
			public static int BuyPrice
			{
				get { return SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadiaEssenceValueBuy); }
			}

			public static int SellPrice
			{
				get { return SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadiaEssenceValueSell); }
			}
			#endregion
			public int iSelectedEssence = 0;
			public int iRightClickCounter = 0;
			public int iLeftClickCounter = 0;

			public bool bIsSelling = true;

			/// <summary>
			/// Multiplies the rate for the current direction by the selected amount; for instance,
			/// a sell rate of 10 and 3 selected give 30. Selling is the default direction.
			/// </summary>
			public int GetPrice()
			{
				if (bIsSelling)
				{
					return SellPrice * iSelectedEssence;
				}
				else
				{
					return BuyPrice * iSelectedEssence;
				}
			}
		}

		public class HousingShop
		{
			public Watchers.PreviewHouseItemWatcher xPreviewDisplay;
			/// <summary>
			/// Any earlier preview is flagged for destruction before the new one is built. The new
			/// watcher loads the default wallpaper, runs Init, and only then applies its own house
			/// floor and wall values. Finally it is registered with the entity master.
			/// </summary>
			public void OnMenuOpen()
			{
				if (xPreviewDisplay != null)
				{
					xPreviewDisplay.bToBeDestroyed = true;
				}
				xPreviewDisplay = new Watchers.PreviewHouseItemWatcher();
				xPreviewDisplay.GetDefaultWallpaper();
				xPreviewDisplay.Init();
				xPreviewDisplay.SetNewFloor(xPreviewDisplay.enOwnHouseFloor);
				xPreviewDisplay.SetNewWallpaper(xPreviewDisplay.enOwnHouseWall);
				Program.game._EntityMaster_AddWatcher(xPreviewDisplay, true);
			}

			/// <summary>
			/// Expects OnMenuOpen to have run since the last exit; otherwise xPreviewDisplay is
			/// null here and the first line throws.
			/// </summary>
			public void OnMenuExit()
			{
				xPreviewDisplay.bToBeDestroyed = true;
				xPreviewDisplay = null;
			}
		}

		public partial class ArcadiaPetItemBuyAndSwitchMenu
		{
			public List<ItemCodex.ItemTypes> lenTamingItemsAvailable = new List<ItemCodex.ItemTypes>();

			/// <summary>
			/// All seven taming items, in the order FillListWithTamingItems can add them.
			/// </summary>
			public List<ItemCodex.ItemTypes> lenAllTamingItems = new List<ItemCodex.ItemTypes>()
			{
				ItemCodex.ItemTypes._KeyItem_GoldenCarrot,
				ItemCodex.ItemTypes._KeyItem_JuicyApple,
				ItemCodex.ItemTypes._KeyItem_BeeTamingFlower,
				ItemCodex.ItemTypes._KeyItem_CursedRedApple,
				ItemCodex.ItemTypes._KeyItem_WhiteCarrot,
				ItemCodex.ItemTypes._KeyItem_CandyCane,
				ItemCodex.ItemTypes._KeyItem_GiftBand,
			};

			/// <summary>
			/// The golden carrot and juicy apple are always listed. The flower needs an inventory
			/// entry, the cursed apple needs an owned red slime, and the white carrot needs an
			/// owned white rabby. The candy cane and gift band depend on the world data's highest
			/// floor reaching 4 and 6, unlike the pet checks, which use local data. The resulting
			/// order always follows lenAllTamingItems.
			/// </summary>
			public void FillListWithTamingItems()
			{
				lenTamingItemsAvailable.Clear();

				//Free to buy ones
				lenTamingItemsAvailable.Add(ItemCodex.ItemTypes._KeyItem_GoldenCarrot);
				lenTamingItemsAvailable.Add(ItemCodex.ItemTypes._KeyItem_JuicyApple);

				//Check if items found to buy
				if (CAS.LocalPlayer.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._KeyItem_BeeTamingFlower))
				{
					lenTamingItemsAvailable.Add(ItemCodex.ItemTypes._KeyItem_BeeTamingFlower);
				}

				if (CAS.LocalRogueLikeData.deniPetsOwned.ContainsKey(NPCCodex.NPCTypes.Pet_Arcadia_RedSlime))
				{
					lenTamingItemsAvailable.Add(ItemCodex.ItemTypes._KeyItem_CursedRedApple);
				}
				if (CAS.LocalRogueLikeData.deniPetsOwned.ContainsKey(NPCCodex.NPCTypes.Pet_Arcadia_WhiteRabby))
				{
					lenTamingItemsAvailable.Add(ItemCodex.ItemTypes._KeyItem_WhiteCarrot);
				}

				//Floor 4
				if (CAS.WorldRogueLikeData.iHighestFloor >= 4)
				{
					lenTamingItemsAvailable.Add(ItemCodex.ItemTypes._KeyItem_CandyCane);
				}

				//Floor 6
				if (CAS.WorldRogueLikeData.iHighestFloor >= 6)
				{
					lenTamingItemsAvailable.Add(ItemCodex.ItemTypes._KeyItem_GiftBand);
				}
			}
		}

		public class ArcadeModeBulletinboardMenu
		{
			public int iSelection = 0;
			public int iScrollOffset = 0;
			public int iSubSelection = 0;

			/// <summary>
			/// Builds a multi-line text from the local roguelike stats, with literal English
			/// labels. Blank lines separate the groups, and the text ends with a trailing newline.
			/// Play time is stored in frames and converted to hours, minutes and seconds for
			/// display.
			/// </summary>
			public string GetAllStatsAsString()
			{
				GlobalData.RogueLikePersistentData.Stats xStats = Program.game.xGlobalData.xLocalRoguelikeData.xStats;

				string sTemp = "";
				sTemp += "Time Played: " + Utility.GetHoursMinutesSecondsFromFrames(xStats.iTimePlayed);
				sTemp += "\nRounds Played: " + xStats.iRoundsPlayed;
				sTemp += "\n";
				sTemp += "\nRooms Cleared: " + xStats.iRoomsCleared;
				sTemp += "\nS Rank Rooms: " + xStats.iSRoomClears;
				sTemp += "\nA Rank Rooms: " + xStats.iARoomClears;
				sTemp += "\nB Rank Rooms: " + xStats.iBRoomClears;
				sTemp += "\nC Rank Rooms: " + xStats.iCRoomClears;
				sTemp += "\n";
				sTemp += "\nFloors Cleared: " + xStats.iFloorsCleared;
				sTemp += "\nS Rank Floors: " + xStats.iSFloorClears;
				sTemp += "\nA Rank Floors: " + xStats.iAFloorClears;
				sTemp += "\nB Rank Floors: " + xStats.iBFloorClears;
				sTemp += "\nC Rank Floors: " + xStats.iCFloorClears;
				sTemp += "\n";
				sTemp += "\nEnemies Slain: " + xStats.iMonstersSlain;
				sTemp += "\nCards Found: " + xStats.iCardsFound;
				sTemp += "\nItems Found: " + xStats.iItemsFound;
				sTemp += "\nGold Earned: " + xStats.iMoneyFound;
				sTemp += "\n";
				sTemp += "\nChallenges Won: " + xStats.iChallengesCleared;
				sTemp += "\nTotal Nurse Heal: " + xStats.iNurseHealed;
				sTemp += "\n";

				return sTemp;
			}
		}
	}
}
