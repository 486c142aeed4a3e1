/*
 * Holds an equipment item's flat bonus for each stat and its list of special effects, and turns
 * stats and effects into display text. GetItemComparison builds a per-stat difference between an
 * item being replaced and its candidate, adding an ATK bonus based on card count for items
 * carrying the ExtraDamagePerCard effect. AddFacegearToComparison then subtracts a further item's
 * stats from that same dictionary. Both enums end with a block of alias names that reuse numbers
 * already assigned.
 */
namespace SoG
{
	public class EquipmentInfo
	{
		public ItemCodex.ItemTypes enItemType;
		public ItemDescription xItemDescription;
		public string sResourceName = "";
		/// <summary>
		/// Flat change for each stat. A stat absent from the map reads as 0 in GetStatChange and is
		/// left out of comparisons.
		/// </summary>
		public System.Collections.Generic.Dictionary<EquipmentInfo.StatEnum, int> deniStatChanges = new System.Collections.Generic.Dictionary<EquipmentInfo.StatEnum, int>();
		/// <summary>
		/// Effects are tested with Contains, so an alias name stored here is the same value as its
		/// _Unique_ original.
		/// </summary>
		public System.Collections.Generic.List<EquipmentInfo.SpecialEffect> lenSpecialEffects = new System.Collections.Generic.List<EquipmentInfo.SpecialEffect>();
		/// <summary>
		/// Leaves every field at its default: enItemType at the enum's default, the description
		/// null and the resource name empty.
		/// </summary>
		public EquipmentInfo()
		{
		}
		public EquipmentInfo(string p_sResourceName, ItemCodex.ItemTypes p_enItemType)
		{
			this.sResourceName = p_sResourceName;
			this.enItemType = p_enItemType;
			this.xItemDescription = ItemCodex.GetItemDescription(p_enItemType);
		}
		/// <summary>
		/// Only these two effects have text; any other value gives an empty string.
		/// </summary>
		public static string GetSpecialEffectString(EquipmentInfo.SpecialEffect enEffect)
		{
			string sEffectText = "";
			if (enEffect == EquipmentInfo.SpecialEffect._Unique_StingerBonuses)
			{
				sEffectText = "Piercing Dash Charge Speed";
			}
			else if (enEffect == EquipmentInfo.SpecialEffect._Unique_ArcherApple)
			{
				sEffectText = "Mosmossa";
			}
			return sEffectText;
		}
		/// <summary>
		/// Each check compares against a distinct number, so at most one branch fires. Alias names
		/// such as Attack or CritDamage reach the same branch as ATK or CritDMG. EP and HP get the
		/// max-value labels, and any stat with no branch, such as MaxHP or the resistances, returns
		/// the literal "Stat".
		/// </summary>
		public static string StatEnumAsString(EquipmentInfo.StatEnum en)
		{
			string sStatName = "Stat";
			if (en == EquipmentInfo.StatEnum.ASPD)
			{
				sStatName = CAS.GetLibraryText("Menus", "InGameMenu_Stats_ASPD");
			}
			if (en == EquipmentInfo.StatEnum.ATK)
			{
				sStatName = CAS.GetLibraryText("Menus", "InGameMenu_Stats_ATK");
			}
			if (en == EquipmentInfo.StatEnum.Crit)
			{
				sStatName = CAS.GetLibraryText("Menus", "InGameMenu_Stats_Crit");
			}
			if (en == EquipmentInfo.StatEnum.CON)
			{
				sStatName = CAS.GetLibraryText("Menus", "InGameMenu_Stats_CON");
			}
			if (en == EquipmentInfo.StatEnum.CSPD)
			{
				sStatName = CAS.GetLibraryText("Menus", "InGameMenu_Stats_CSPD");
			}
			if (en == EquipmentInfo.StatEnum.DEF)
			{
				sStatName = CAS.GetLibraryText("Menus", "InGameMenu_Stats_DEF");
			}
			if (en == EquipmentInfo.StatEnum.EP)
			{
				sStatName = CAS.GetLibraryText("Menus", "InGameMenu_Stats_MaxEP");
			}
			if (en == EquipmentInfo.StatEnum.HP)
			{
				sStatName = CAS.GetLibraryText("Menus", "InGameMenu_Stats_MaxHP");
			}
			if (en == EquipmentInfo.StatEnum.MATK)
			{
				sStatName = CAS.GetLibraryText("Menus", "InGameMenu_Stats_MATK");
			}
			if (en == EquipmentInfo.StatEnum.ShldHP)
			{
				sStatName = CAS.GetLibraryText("Menus", "InGameMenu_Stats_ShldHP");
			}
			if (en == EquipmentInfo.StatEnum.EPRegen)
			{
				sStatName = CAS.GetLibraryText("Menus", "InGameMenu_Stats_EPRegenCooldownReduction");
			}
			if (en == EquipmentInfo.StatEnum.CritDMG)
			{
				// Joins the Crit and DMG labels with nothing in between, so any spacing has to
				// come from the library texts.
				sStatName = CAS.GetLibraryText("Menus", "InGameMenu_Stats_Crit") + CAS.GetLibraryText("Menus", "InGameMenu_Stats_DMG");
			}
			return sStatName;
		}
		/// <summary>
		/// A missing stat gives 0, so callers can ask for any stat without checking the map first.
		/// </summary>
		public int GetStatChange(EquipmentInfo.StatEnum p_enStatToGet)
		{
			int iChange;
			if (this.deniStatChanges.ContainsKey(p_enStatToGet))
			{
				iChange = this.deniStatChanges[p_enStatToGet];
			}
			else
			{
				iChange = 0;
			}
			return iChange;
		}
		/// <summary>
		/// Returns, per stat, what switching from xFrom to xTo changes: xFrom's bonuses are
		/// negated, then xTo's are added. For example, xFrom with ATK 5 and DEF 2 against xTo with
		/// ATK 8 gives ATK +3 and DEF -2. Either side may be null: a null xFrom shows xTo's full
		/// bonuses, a null xTo shows xFrom's as losses, and two nulls give an empty dictionary.
		/// </summary>
		public static System.Collections.Generic.Dictionary<EquipmentInfo.StatEnum, int> GetItemComparison(EquipmentInfo xFrom, EquipmentInfo xTo)
		{
			System.Collections.Generic.Dictionary<EquipmentInfo.StatEnum, int> dictionary = new System.Collections.Generic.Dictionary<EquipmentInfo.StatEnum, int>();
			if (xFrom != null)
			{
				foreach (System.Collections.Generic.KeyValuePair<EquipmentInfo.StatEnum, int> current in xFrom.deniStatChanges)
				{
					dictionary[current.Key] = -current.Value;
				}
			}
			if (xTo != null)
			{
				// xTo's stats and its card bonus are added only when there is no xFrom or the two
				// items differ in type.
				if (xFrom == null || xTo.enItemType != xFrom.enItemType)
				{
					foreach (System.Collections.Generic.KeyValuePair<EquipmentInfo.StatEnum, int> current2 in xTo.deniStatChanges)
					{
						// A stat both items change ends as -from plus to. A stat only xTo changes
						// is inserted at its full value.
						if (dictionary.ContainsKey(current2.Key))
						{
							System.Collections.Generic.Dictionary<EquipmentInfo.StatEnum, int> dictionary2;
							EquipmentInfo.StatEnum key;
							(dictionary2 = dictionary)[key = current2.Key] = dictionary2[key] + current2.Value;
						}
						else
						{
							dictionary[current2.Key] = current2.Value;
						}
					}
					if (xTo != null && xTo.lenSpecialEffects.Contains(EquipmentInfo.SpecialEffect._Unique_ExtraDamagePerCard))
					{
						// The bonus grows with the number of entries in the local player's card
						// album. The product goes through an int cast, so a fractional result such
						// as 7.5 becomes 7.
						int iCardBonus = (int)(CAS.LocalPlayer.xJournalInfo.henCardAlbum.Count * SpellVariable.Get(SpellVariable.Handle.Equipment_AngelsThirst_ATKPerCard));
						System.Collections.Generic.Dictionary<EquipmentInfo.StatEnum, int> dictionary2;
						EquipmentInfo.StatEnum key;
						(dictionary2 = dictionary)[key = EquipmentInfo.StatEnum.ATK] = dictionary2[key] + iCardBonus;
					}
				}
			}
			// This runs whether or not the types match. When both items carry the effect and
			// differ in type, the card bonus added above and the one subtracted here cancel out.
			if (xFrom != null && xFrom.lenSpecialEffects.Contains(EquipmentInfo.SpecialEffect._Unique_ExtraDamagePerCard))
			{
				int iCardBonus = (int)(CAS.LocalPlayer.xJournalInfo.henCardAlbum.Count * SpellVariable.Get(SpellVariable.Handle.Equipment_AngelsThirst_ATKPerCard));
				dictionary[EquipmentInfo.StatEnum.ATK] = dictionary[EquipmentInfo.StatEnum.ATK] - iCardBonus;
			}
			return dictionary;
		}
		/// <summary>
		/// Folds another item's bonuses into an existing comparison in place, as losses. Each stat
		/// of xFrom is subtracted from xPangya, and a missing key is first set to 0 so the
		/// subtraction has an entry to read. A null xFrom leaves the dictionary untouched. For
		/// example, xPangya holding ATK +3 with xFrom at ATK 2 and DEF 1 ends at ATK +1 and DEF -1.
		/// </summary>
		public static void AddFacegearToComparison(System.Collections.Generic.Dictionary<EquipmentInfo.StatEnum, int> xPangya, EquipmentInfo xFrom)
		{
			if (xFrom != null)
			{
				foreach (System.Collections.Generic.KeyValuePair<EquipmentInfo.StatEnum, int> current in xFrom.deniStatChanges)
				{
					if (!xPangya.ContainsKey(current.Key))
					{
						xPangya[current.Key] = 0;
					}
					System.Collections.Generic.Dictionary<EquipmentInfo.StatEnum, int> dictionary2;
					EquipmentInfo.StatEnum key;
					(dictionary2 = xPangya)[key = current.Key] = dictionary2[key] + -current.Value;
				}
			}
		}
		/// <summary>
		/// Stored as ushort. WispShield, _Shield_Wisp and
		/// _Unique_WispShield_BetterProjectileReflect are all 2, compare equal and match each other
		/// in lenSpecialEffects, while B_WispShield is a separate 51. ToString on a shared value
		/// returns one of its names, with no fixed choice.
		/// </summary>
		public enum SpecialEffect : ushort
		{
			_Unique_StingerBonuses = 0,
			_Unique_ArcherApple = 1,
			_Unique_WispShield_BetterProjectileReflect = 2,
			_Unique_CrystalShield_PGDamageReduce01 = 3,
			_Unique_CrystalShield_PGDamageReduce02 = 4,
			_Unique_MissileControlUnit = 5,
			_Unique_GoblinShoes_LessSlippery = 6,
			_Unique_WinterShield_ColdGuard = 7,
			_Unique_RedFlowerWhip_LongerPlantDurations = 8,
			_Unique_RollerBlades_FasterChargeMovement = 9,
			_Unique_IcePendant_StrongerIceSpells = 10,
			_Unique_MushroomShield_SpawnShrooms = 11,
			_Unique_GiantIcicle_ChillingTouch = 12,
			_Unique_Pickaxe_InstantBreakEnvironment = 13,
			_Unique_LightningGlove_StaticTouch = 14,
			_Unique_CrystalPumps_MoveSlowWhileChargingMagic = 15,
			_Unique_GasMask_PoisonResistance = 16,
			_Unique_ExtraDamagePerCard = 17,
			_Unique_Shiidu = 18,
			_Unique_BladeOfEchoes_Cursed = 19,
			_Unique_ThornWorm_ReturnDamage = 20,
			_Unique_SailorHat_FasterChargeMovement = 21,
			_Unique_AncientPendant_IncreasedChargeSpeed = 22,
			_Unique_BarrelHat_BarrelShieldSynergy = 23,
			_Unique_MagicBattery_EPRegOnCrit = 24,
			_Unique_CameraShield_StunOnPG = 25,
			_Unique_CameraLens_CritIncreaseOnPG = 26,
			_Unique_SolemShield_LaserBlast = 27,
			_Unique_LuckySeven_GuaranteedCrits = 28,
			_Unique_CactusClub_SpawnThorns = 29,
			_Unique_RecipeBook_LoosePages = 30,
			_Unique_Pan_PotionRechargeIncrease = 31,
			_Unique_GoldenEarrings_IncreasedGoldDrops = 32,
			_Unique_SpectralBlindfold_TradeHPForEP = 33,
			_Unique_CaptainBonesHead_Summon = 34,
			_Unique_EmptyBottle_QuickerPotionRecharge = 35,
			_Unique_RestlessSpirit_RandomMovementWhenIdle = 36,
			_Unique_BugNet_BugCatcher = 37,
			_Unique_SmashLight_BurningTouch = 38,
			_Unique_BootsOfBloodthirst_HPDrainASPDBuff = 39,
			_Unique_KobesTag_SummonCollar = 40,
			_Unique_MysteryCube_RandomEffectOnBasicAttackHit = 41,
			_Unique_MushroomSlippers_EPRegWhileBlinded = 42,
			_Unique_SlimeFriend = 43,
			_Unique_EvilEye_EyeLaser = 44,
			_Unique_ThornMane_ThornWormTrail = 45,
			_Unique_CogShield_EPRegenOnGuard = 46,
			_Unique_SunShield_SpinningSun = 47,
			_Unique_PlantBlade_IncreasedSeedDrops = 48,
			/// <summary>
			/// Distinct from _Unique_ExtraDamagePerCard (17), which is the effect GetItemComparison
			/// checks for the card ATK bonus.
			/// </summary>
			AngelsThirstATKAddition = 49,
			Archery_10percent_damage = 50,
			B_WispShield = 51,
			Bloodlust_OnHit_TemporaryHPDrain = 52,
			Bomb_10percent_damage = 53,
			BreakingPower = 54,
			Bug = 55,
			BugCatch = 56,
			BurnChancePyre = 57,
			Burning = 58,
			CactusWeakness = 59,
			CatchFlies = 60,
			ChargesTwiceAsLong = 61,
			Charm = 62,
			ChillChance = 63,
			ClonesOrSummonsCostLessEP = 64,
			Clubs_10percent_damage = 65,
			CriticalHitPowerUpEachLevel = 66,
			DamageReduction = 67,
			Equipment_Bow_B = 68,
			Equpment_IceAttunement = 69,
			FlameImmunity = 70,
			GenericBlock = 71,
			GhostBody = 72,
			HealOnKill = 73,
			IceImmunity = 74,
			IcePassiveEnhanceIceSpell = 75,
			IncreasedARC = 76,
			LordOfTerra = 77,
			MagicProjectilesCatchCubes = 78,
			MagicReflect = 79,
			MedicineBoost = 80,
			Mining = 81,
			Plantbane = 82,
			Poison = 83,
			PoisonProof = 84,
			RandomRingTriggerOnWand = 85,
			RangerBoots = 86,
			ReflectBoost = 87,
			RegenAfterHit = 88,
			RiskOfRage = 89,
			Shield1 = 90,
			ShieldMovesFaster = 91,
			SkaterGloves = 92,
			SlimeResistance = 93,
			Thrust_poison_chance = 94,
			UtilityAndSpecialsChargeSPEED15PctSlower = 95,
			WispsSparedDamageBonus = 96,
			YoYo_10percent_damage = 97,
			_DC13_MushroomSnipper = 98,
			_DC20_SpikedShield = 99,
			_DC7_WardenBlock = 100,
			_Gloves_ChanceToFindCubes = 101,
			_MeleeWeapon_RareDropForRecipe = 102,
			_MeleeWeapon_TliquanTech = 103,

			/// <summary>
			/// Aliases start here and add no new numbers. Some pairs, such as
			/// _Accessory_GoldenEarrings and Equipment_GoldenEarrings, name the same value (32).
			/// </summary>
			BugCatcher = _Unique_BugNet_BugCatcher,
			Equipment_GoldenEarrings = _Unique_GoldenEarrings_IncreasedGoldDrops,
			Equipment_PlantBlade = _Unique_PlantBlade_IncreasedSeedDrops,
			Equipment_ProcLightningOnMeleeHit = _Unique_LightningGlove_StaticTouch,
			Equipment_RefreshMagicOnCrit = _Unique_MagicBattery_EPRegOnCrit,
			IcePendantBoost = _Unique_IcePendant_StrongerIceSpells,
			MushroomSlippers = _Unique_MushroomSlippers_EPRegWhileBlinded,
			SailorHat = _Unique_SailorHat_FasterChargeMovement,
			Shiidu = _Unique_Shiidu,
			WispShield = _Unique_WispShield_BetterProjectileReflect,
			_Accessory_AncientPendant = _Unique_AncientPendant_IncreasedChargeSpeed,
			_Accessory_CameraLens = _Unique_CameraLens_CritIncreaseOnPG,
			_Accessory_CaptainBonesHead = _Unique_CaptainBonesHead_Summon,
			_Accessory_EndasilsMysteryCube = _Unique_MysteryCube_RandomEffectOnBasicAttackHit,
			_Accessory_GoldenEarrings = _Unique_GoldenEarrings_IncreasedGoldDrops,
			_Accessory_IceCrystalPendant = _Unique_IcePendant_StrongerIceSpells,
			_Accessory_KobesTag = _Unique_KobesTag_SummonCollar,
			_Accessory_LightningGlove = _Unique_LightningGlove_StaticTouch,
			_Accessory_LuckyNumberSeven = _Unique_LuckySeven_GuaranteedCrits,
			_Accessory_MagicBattery = _Unique_MagicBattery_EPRegOnCrit,
			_Accessory_MissileControlUnit = _Unique_MissileControlUnit,
			_Accessory_RestlessSpirit = _Unique_RestlessSpirit_RandomMovementWhenIdle,
			_CN17_SunShield = _Unique_SunShield_SpinningSun,
			_DC17_CameraLens = _Unique_CameraLens_CritIncreaseOnPG,
			_DC18_CameraShield = _Unique_CameraShield_StunOnPG,
			_DC19_SolemShield = _Unique_SolemShield_LaserBlast,
			_GearShield = _Unique_CogShield_EPRegenOnGuard,
			_Shield_CameraShield = _Unique_CameraShield_StunOnPG,
			_Shield_CogShield = _Unique_CogShield_EPRegenOnGuard,
			_Shield_Crystal = _Unique_CrystalShield_PGDamageReduce01,
			_Shield_MushroomShield = _Unique_MushroomShield_SpawnShrooms,
			_Shield_Shiidu = _Unique_Shiidu,
			_Shield_SolemShield = _Unique_SolemShield_LaserBlast,
			_Shield_SunShield = _Unique_SunShield_SpinningSun,
			_Shield_SuperCrystal = _Unique_CrystalShield_PGDamageReduce02,
			_Shield_ThornWormShield = _Unique_ThornWorm_ReturnDamage,
			_Shield_WintersGuard = _Unique_WinterShield_ColdGuard,
			_Shield_Wisp = _Unique_WispShield_BetterProjectileReflect,
			_Shoes_BootsOfBloodthirst = _Unique_BootsOfBloodthirst_HPDrainASPDBuff,
			_Shoes_CrystalPumps = _Unique_CrystalPumps_MoveSlowWhileChargingMagic,
			_Shoes_GoblinShoes = _Unique_GoblinShoes_LessSlippery,
			_Shoes_MushroomSlippers = _Unique_MushroomSlippers_EPRegWhileBlinded,
			_Shoes_Rollerblades = _Unique_RollerBlades_FasterChargeMovement,
			_Unique_ThornMane = _Unique_ThornMane_ThornWormTrail
		}
		/// <summary>
		/// Stored as a byte. Names after Willpower are aliases: Attack equals ATK (4) and
		/// CritDamage equals CritDMG (11), so they hit the same dictionary keys.
		/// </summary>
		public enum StatEnum : byte
		{
			HP = 0,
			MaxHP = 1,
			EP = 2,
			MaxEP = 3,
			ATK = 4,
			MATK = 5,
			DEF = 6,
			SDEF = 7,
			ASPD = 8,
			CSPD = 9,
			Crit = 10,
			CritDMG = 11,
			CON = 12,
			FireResist = 13,
			IceResist = 14,
			ElectricResist = 15,
			DarkResist = 16,
			EPRegen = 17,
			ShldHP = 18,
			CritVulnerabilityFlat = 19,
			CritVulnerabilityMultiplier = 20,
			DamageResistance = 21,
			ATKMultiplier = 22,
			DEFMultiplier = 23,
			MATKMultiplier = 24,
			ShldRegen = 25,
			PLACEBO = 26,
			FlatMoveSpeed = 27,
			KnockbackResistance = 28,
			Accuracy = 29,
			DamagePercent = 30,
			DefenseBoost = 31,
			Endurance = 32,
			Evasion = 33,
			Luck = 34,
			MAGDEF = 35,
			MagicBoost = 36,
			MagicDamagePercent = 37,
			MaxHPGain = 38,
			Quickness = 39,
			Vitality = 40,
			Willpower = 41,

			Attack = ATK,
			Magic = MATK,
			Def = DEF,
			Defense = DEF,
			MAXHP = MaxHP,
			CRIT = Crit,
			CritChance = Crit,
			CriticalChance = Crit,
			CritDamage = CritDMG,
			Speed = ASPD,
			SwingSpeed = ASPD,
			MoveSpeed = FlatMoveSpeed,
			Constitution = CON,
			ShieldDurability = ShldHP
		}
	}
}
