/*
 * Builds equipment stat records on demand. Each of four static lookups takes an item type and
 * walks an if/else chain over the types of one category: armor, accessory, shield or shoes. On a
 * match it creates a new EquipmentInfo, writes that item's stat changes into deniStatChanges keyed
 * by StatEnum and, for some items, appends one entry to lenSpecialEffects. Unmatched types yield
 * null, including ItemTypes.Null and types from another category. No state is kept between calls,
 * so the lookups can be called in any order and any number of times.
 */
using SoG;

namespace SoG
{
    /// <summary>
    /// Groups the per-category stat tables. The class has no fields, so each lookup's result
    /// depends only on the item type passed in.
    /// </summary>
    public class EquipmentCodex
    {

        /// <summary>
        /// Returns a new EquipmentInfo for an armor item type, or null when no branch below names
        /// that type. A fresh object is created on every call, so a caller that edits the returned
        /// stat table does not change what later calls return. Example: _Armor_Vest matches its
        /// branch, gets the empty-string first argument and yields Vitality 2, Endurance 7 and
        /// Quickness 7, with nothing added to lenSpecialEffects.
        /// </summary>
        public static EquipmentInfo GetArmorInfo(ItemCodex.ItemTypes enType)
        {
            // Stays null unless a branch assigns it. This is how any type without a branch, such
            // as a shield or shoes type, reaches the final return as null.
            EquipmentInfo info = null;

            // Each branch compares against a different enum value, so at most one can match.
            // Reordering the branches changes only how many comparisons run before a match, not
            // the result.
            if (enType == ItemCodex.ItemTypes._Armor_Shawl)
            {
                // Every armor, accessory and shoes entry passes an empty string as the first
                // constructor argument; only GetShieldInfo passes words.
                info = new EquipmentInfo("", enType);
                // This file sets only the stats written in each branch. Any StatEnum key a branch
                // does not assign keeps whatever the EquipmentInfo constructor gave it.
                info.deniStatChanges[EquipmentInfo.StatEnum.Vitality] = 2;
                info.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 15;
            }
            else if (enType == ItemCodex.ItemTypes._Armor_AdventureShirt)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Vitality] = 4;
            }
            else if (enType == ItemCodex.ItemTypes._Armor_Shirt)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Vitality] = 4;
                info.deniStatChanges[EquipmentInfo.StatEnum.Endurance] = 3;
            }
            else if (enType == ItemCodex.ItemTypes._Armor_RobeOfEnergy)
            {
                info = new EquipmentInfo("", enType);
                // Evasion 30 is the largest Evasion value among armors; the only other armor
                // writes in this method go to Vitality, Endurance, Quickness, Magic, Attack,
                // DefenseBoost, MagicBoost and Crit.
                info.deniStatChanges[EquipmentInfo.StatEnum.Evasion] = 30;
                info.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 3;
            }
            else if (enType == ItemCodex.ItemTypes._Armor_Vest)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Vitality] = 2;
                info.deniStatChanges[EquipmentInfo.StatEnum.Endurance] = 7;
                info.deniStatChanges[EquipmentInfo.StatEnum.Quickness] = 7;
            }
            else if (enType == ItemCodex.ItemTypes._Armor_KnittedShirt)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Vitality] = 4;
                // DefenseBoost is written by only three entries in this file: this shirt (60), the
                // SummerGreaves shoes (60) and the red amulet (75).
                info.deniStatChanges[EquipmentInfo.StatEnum.DefenseBoost] = 60;
            }
            else if (enType == ItemCodex.ItemTypes._Armor_BrawlerPlate)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Endurance] = 4;
                info.deniStatChanges[EquipmentInfo.StatEnum.Vitality] = 10;
            }
            else if (enType == ItemCodex.ItemTypes._Armor_SlimeArmor)
            {
                info = new EquipmentInfo("", enType);
                // Slime armor and goblin jacket both give Vitality 25; slime armor adds Endurance
                // 3 on top.
                info.deniStatChanges[EquipmentInfo.StatEnum.Vitality] = 25;
                info.deniStatChanges[EquipmentInfo.StatEnum.Endurance] = 3;
            }
            else if (enType == ItemCodex.ItemTypes._Armor_AdventureVest)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Vitality] = 2;
            }
            else if (enType == ItemCodex.ItemTypes._Armor_ChainMail)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Vitality] = 15;
            }
            else if (enType == ItemCodex.ItemTypes._Armor_RobeOfFocus)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Quickness] = 25;
                info.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 6;
            }
            else if (enType == ItemCodex.ItemTypes._Armor_ApprenticeRobe)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 25;
            }
            else if (enType == ItemCodex.ItemTypes._Armor_GoblinJacket)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Vitality] = 25;
            }
            else if (enType == ItemCodex.ItemTypes._Armor_ArmorOfAutumn)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Vitality] = 14;
                info.deniStatChanges[EquipmentInfo.StatEnum.Endurance] = 7;
            }
            else if (enType == ItemCodex.ItemTypes._Armor_SpinsectArmor)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Vitality] = 25;
                info.deniStatChanges[EquipmentInfo.StatEnum.Endurance] = 7;
            }
            else if (enType == ItemCodex.ItemTypes._Armor_LabCoat)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 35;
            }
            else if (enType == ItemCodex.ItemTypes._Armor_PurpleKimono)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 30;
                info.deniStatChanges[EquipmentInfo.StatEnum.Endurance] = 10;
            }
            else if (enType == ItemCodex.ItemTypes._Armor_Breastplate)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Vitality] = 35;
                // Stat changes can be negative. Breastplate gives Vitality 35 and Endurance -5, so
                // a sum over equipped items can fall as well as rise.
                info.deniStatChanges[EquipmentInfo.StatEnum.Endurance] = -5;
            }
            else if (enType == ItemCodex.ItemTypes._Armor_WornCropTop)
            {
                info = new EquipmentInfo("", enType);
                // Attack appears on armor only from this entry downward; this crop top gives
                // Attack 40 and writes no other key.
                info.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 40;
            }
            else if (enType == ItemCodex.ItemTypes._Armor_BarbarianStrap)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 25;
                info.deniStatChanges[EquipmentInfo.StatEnum.Endurance] = 5;
            }
            else if (enType == ItemCodex.ItemTypes._Armor_FightingVest)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Vitality] = 20;
                info.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 15;
            }
            else if (enType == ItemCodex.ItemTypes._Armor_CrabbyArmor)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Vitality] = 40;
            }
            else if (enType == ItemCodex.ItemTypes._Armor_WizardArmor)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Quickness] = 10;
                info.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 45;
                // MagicBoost is a separate key from Magic, and both are written here: Magic 45 and
                // MagicBoost 5, plus Quickness 10.
                info.deniStatChanges[EquipmentInfo.StatEnum.MagicBoost] = 5;
            }
            else if (enType == ItemCodex.ItemTypes._Armor_WarriorArmor)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Endurance] = 10;
                info.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 35;
                // Pairs Attack 35 and Endurance 10 with the same MagicBoost 5 that WizardArmor
                // writes.
                info.deniStatChanges[EquipmentInfo.StatEnum.MagicBoost] = 5;
            }
            else if (enType == ItemCodex.ItemTypes._Armor_DaisyArmor)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Endurance] = 10;
                info.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 65;
                info.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 65;
                // Writes four keys: Attack +65, Magic +65, Endurance +10 and Vitality -50. Summed,
                // that is 65 + 65 + 10 - 50 = 90 across all stats, the only armor here with a
                // negative Vitality.
                info.deniStatChanges[EquipmentInfo.StatEnum.Vitality] = -50;
            }
            else if (enType == ItemCodex.ItemTypes._Armor_NinjaSuit)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Endurance] = 15;
                info.deniStatChanges[EquipmentInfo.StatEnum.Quickness] = 15;
                // Crit is set by no other armor in this method. Among accessories, RibbonBroochRed
                // (25) and LuckyNumberSeven (7) also write it.
                info.deniStatChanges[EquipmentInfo.StatEnum.Crit] = 30;
            }

            else if (enType == ItemCodex.ItemTypes.Null)
                return null;

            // Reached for every type except ItemTypes.Null. It returns the assigned info, or null
            // when no branch matched, so the earlier Null check gives the same result as falling
            // through.
            return info;
        }

        /// <summary>
        /// Same pattern as GetArmorInfo, for accessory types. Here many entries also add a
        /// SpecialEffect whose name matches the item type's name; this class only records those
        /// effects and does not act on them. Example: _Accessory_LightningGlove yields Magic 20,
        /// Attack 10 and one effect.
        /// </summary>
        public static EquipmentInfo GetAccessoryInfo(ItemCodex.ItemTypes enType)
        {
            // As in the other lookups, null is the result for any type without a branch, including
            // armor, shield and shoes types.
            EquipmentInfo info = null;

            if (enType == ItemCodex.ItemTypes._Accessory_Scarf)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Vitality] = 4;
            }
            else if (enType == ItemCodex.ItemTypes._Accessory_RabbitsFoot)
            {
                info = new EquipmentInfo("", enType);
                // Luck is written only by accessories and one pair of shoes. The rabbit's foot
                // gives the largest single Luck value in the method after Triskele's 15 and
                // CameraLens's 12.
                info.deniStatChanges[EquipmentInfo.StatEnum.Luck] = 10;
            }
            else if (enType == ItemCodex.ItemTypes._Accessory_VoodooDoll)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Luck] = 7;
            }
            else if (enType == ItemCodex.ItemTypes._Accessory_Ring01Blue)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 12;
            }
            else if (enType == ItemCodex.ItemTypes._Accessory_Ring01Red)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 12;
            }
            else if (enType == ItemCodex.ItemTypes._Accessory_Ring01Yellow)
            {
                info = new EquipmentInfo("", enType);
                // The yellow rings pair Endurance with Quickness. The second ring doubles the
                // first's values (4 and 8 become 7 and 14, Endurance rounded down).
                info.deniStatChanges[EquipmentInfo.StatEnum.Endurance] = 4;
                info.deniStatChanges[EquipmentInfo.StatEnum.Quickness] = 8;
            }
            else if (enType == ItemCodex.ItemTypes._Accessory_Amulet01Blue)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.MagicBoost] = 10;
                info.deniStatChanges[EquipmentInfo.StatEnum.Evasion] = 10;
            }
            else if (enType == ItemCodex.ItemTypes._Accessory_Amulet01Red)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.DefenseBoost] = 75;
            }
            else if (enType == ItemCodex.ItemTypes._Accessory_SlimeRing)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Vitality] = 5;
            }
            else if (enType == ItemCodex.ItemTypes._Accessory_PlasmaBracelet)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 22;
            }
            else if (enType == ItemCodex.ItemTypes._Accessory_MissileControlUnit)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 15;
                info.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 15;
                // The special effect is appended after the stats are written. Each branch adds at
                // most one effect to the info it has just created.
                info.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect._Accessory_MissileControlUnit);
            }
            else if (enType == ItemCodex.ItemTypes._Accessory_Gloves)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Vitality] = 1;
            }
            else if (enType == ItemCodex.ItemTypes._Accessory_EarringsOfBalance)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 20;
                info.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 15;
            }
            else if (enType == ItemCodex.ItemTypes._Accessory_IceCrystalPendant)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 10;
                info.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect._Accessory_IceCrystalPendant);
            }
            else if (enType == ItemCodex.ItemTypes._Accessory_LarvaArmband)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 30;
                info.deniStatChanges[EquipmentInfo.StatEnum.Quickness] = 10;
            }
            else if (enType == ItemCodex.ItemTypes._Accessory_LightningGlove)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 20;
                info.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 10;
                info.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect._Accessory_LightningGlove);
            }
            else if (enType == ItemCodex.ItemTypes._Accessory_Ring02Blue)
            {
                info = new EquipmentInfo("", enType);
                // The second blue and red rings give exactly twice their first versions, 24
                // against 12.
                info.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 24;
            }
            else if (enType == ItemCodex.ItemTypes._Accessory_Ring02Red)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 24;
            }
            else if (enType == ItemCodex.ItemTypes._Accessory_Ring02Yellow)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Quickness] = 14;
                info.deniStatChanges[EquipmentInfo.StatEnum.Endurance] = 7;
            }
            else if (enType == ItemCodex.ItemTypes._Accessory_RibbonBroochRed)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Crit] = 25;
            }
            else if (enType == ItemCodex.ItemTypes._Accessory_RibbonBroochBlue)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Evasion] = 20;
            }
            else if (enType == ItemCodex.ItemTypes._Accessory_AncientPendant)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Evasion] = 10;
                info.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 12;
                info.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 12;
                // Combines three stat writes with an effect, a pattern also used by CameraLens and
                // the magic battery below.
                info.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect._Accessory_AncientPendant);
            }
            else if (enType == ItemCodex.ItemTypes._Accessory_CameraLens)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Luck] = 12;
                info.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 10;
                info.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 10;
                info.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect._Accessory_CameraLens);
            }
            else if (enType == ItemCodex.ItemTypes._Accessory_MagicBattery)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Evasion] = 15;
                info.deniStatChanges[EquipmentInfo.StatEnum.MagicBoost] = 10;
                info.deniStatChanges[EquipmentInfo.StatEnum.Luck] = 4;
                info.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect._Accessory_MagicBattery);
            }
            else if (enType == ItemCodex.ItemTypes._Accessory_LuckyNumberSeven)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Luck] = 7;
                info.deniStatChanges[EquipmentInfo.StatEnum.Crit] = 7;
                info.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect._Accessory_LuckyNumberSeven);
            }
            else if (enType == ItemCodex.ItemTypes._Accessory_GoldenEarrings)
            {
                info = new EquipmentInfo("", enType);
                // Writes no stat at all, only a special effect, so its deniStatChanges holds only
                // what the constructor put there.
                info.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect._Accessory_GoldenEarrings);
            }
            else if (enType == ItemCodex.ItemTypes._Accessory_CaptainBonesHead)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 15;
                info.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 15;
                info.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect._Accessory_CaptainBonesHead);
            }
            else if (enType == ItemCodex.ItemTypes._Accessory_SkullRing)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 100;
                info.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 100;
                // The largest values in this method: Attack +100 and Magic +100 against Vitality
                // -200. Summed, the three give a net of 0.
                info.deniStatChanges[EquipmentInfo.StatEnum.Vitality] = -200;
            }
            else if (enType == ItemCodex.ItemTypes._Accessory_RestlessSpirit)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Endurance] = 14;
                info.deniStatChanges[EquipmentInfo.StatEnum.Quickness] = 22;
                info.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect._Accessory_RestlessSpirit);
            }
            else if (enType == ItemCodex.ItemTypes._Accessory_KobesTag)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Evasion] = 30;
                info.deniStatChanges[EquipmentInfo.StatEnum.MagicBoost] = 25;
                // Gives MagicBoost 25, the largest MagicBoost in this file, together with Evasion
                // 30 and an effect.
                info.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect._Accessory_KobesTag);
            }
            else if (enType == ItemCodex.ItemTypes._Accessory_EndasilsMysteryCube)
            {
                info = new EquipmentInfo("", enType);
                // Like GoldenEarrings, this entry only attaches a special effect and sets no
                // stats.
                info.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect._Accessory_EndasilsMysteryCube);
            }
            else if (enType == ItemCodex.ItemTypes._Accessory_GoldenThree)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 3;
                info.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 3;
                // GoldenThree and Triskele write the same three keys (Attack, Magic, Luck), at 3
                // each against 15 each.
                info.deniStatChanges[EquipmentInfo.StatEnum.Luck] = 3;
            }
            else if (enType == ItemCodex.ItemTypes._Accessory_Triskele)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 15;
                info.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 15;
                info.deniStatChanges[EquipmentInfo.StatEnum.Luck] = 15;
            }
            else if (enType == ItemCodex.ItemTypes._Accessory_EazsunsRing)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Vitality] = 4;
                info.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 20;
                info.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 20;
                // Four keys with a net of 4 + 20 + 20 + 4 = 48, and no special effect.
                info.deniStatChanges[EquipmentInfo.StatEnum.Luck] = 4;
            }
            else if (enType == ItemCodex.ItemTypes.Null)
                return null;

            // Returns null for any type that no branch matched, the same as the explicit Null
            // check above.
            return info;
        }

        /// <summary>
        /// Every matched shield entry sets ShieldDurability, which no armor, accessory or shoes
        /// entry writes. Shields also pass a short word as the first constructor argument, and that
        /// word is not unique to one type. Example: _Shield_WoodenShield gives the word "Wooden"
        /// and durability 80.
        /// </summary>
        public static EquipmentInfo GetShieldInfo(ItemCodex.ItemTypes enType)
        {
            EquipmentInfo info = null;

            if (enType == ItemCodex.ItemTypes._Shield_WoodenShield)
            {
                info = new EquipmentInfo("Wooden", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.ShieldDurability] = 80;
            }
            else if (enType == ItemCodex.ItemTypes._Shield_TestShield)
            {
                // The test shield has durability 200, the same as the wisp shield but without its
                // effect.
                info = new EquipmentInfo("Test", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.ShieldDurability] = 200;
            }
            else if (enType == ItemCodex.ItemTypes._Shield_Iron)
            {
                info = new EquipmentInfo("Iron", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.ShieldDurability] = 190;
            }
            else if (enType == ItemCodex.ItemTypes._Shield_Wisp)
            {
                info = new EquipmentInfo("Wisp", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.ShieldDurability] = 200;
                info.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect._Shield_Wisp);
            }
            else if (enType == ItemCodex.ItemTypes._Shield_Crystal)
            {
                info = new EquipmentInfo("Crystal", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.ShieldDurability] = 125;
                info.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect._Shield_Crystal);
            }
            else if (enType == ItemCodex.ItemTypes._Shield_SuperCrystal)
            {
                // Shares the word "Crystal" with the previous entry, but has durability 15 against
                // 125 and its own special effect, so the word alone does not identify the item.
                info = new EquipmentInfo("Crystal", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.ShieldDurability] = 15;
                info.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect._Shield_SuperCrystal);
            }
            else if (enType == ItemCodex.ItemTypes._Shield_Barrel)
            {
                info = new EquipmentInfo("Barrel", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.ShieldDurability] = 250;
            }
            else if (enType == ItemCodex.ItemTypes._Shield_GiftBoxShield)
            {
                info = new EquipmentInfo("Gift", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.ShieldDurability] = 350;
            }
            else if (enType == ItemCodex.ItemTypes._Shield_Polished)
            {
                info = new EquipmentInfo("Polished", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.ShieldDurability] = 325;
            }
            else if (enType == ItemCodex.ItemTypes._Shield_WintersGuard)
            {
                // The word passed need not match the type name: WintersGuard passes "Frost", and
                // RobustShield and the gift box below pass "Round" and "Gift".
                info = new EquipmentInfo("Frost", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.ShieldDurability] = 300;
                info.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect._Shield_WintersGuard);
            }
            else if (enType == ItemCodex.ItemTypes._Shield_MushroomShield)
            {
                info = new EquipmentInfo("Mushroom", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.ShieldDurability] = 500;
                info.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect._Shield_MushroomShield);
            }
            else if (enType == ItemCodex.ItemTypes._Shield_Shiidu)
            {
                // Uses the same "Mushroom" word as MushroomShield, with durability 5000. That is
                // ten times the 500 above and the highest durability in this method.
                info = new EquipmentInfo("Mushroom", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.ShieldDurability] = 5000;
                info.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect._Shield_Shiidu);
            }
            else if (enType == ItemCodex.ItemTypes._Shield_ThornWormShield)
            {
                info = new EquipmentInfo("Worm", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.ShieldDurability] = 325;
                info.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect._Shield_ThornWormShield);
            }
            else if (enType == ItemCodex.ItemTypes._Shield_SolemShield)
            {
                info = new EquipmentInfo("Solem", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.ShieldDurability] = 250;
                info.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect._Shield_SolemShield);
            }
            else if (enType == ItemCodex.ItemTypes._Shield_CameraShield)
            {
                info = new EquipmentInfo("Camera", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.ShieldDurability] = 400;
                info.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect._Shield_CameraShield);
            }
            else if (enType == ItemCodex.ItemTypes._Shield_CalculatorShield)
            {
                info = new EquipmentInfo("Calculator", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.ShieldDurability] = 50;
                // One of three shields that also write a stat other than durability: Magic 8 here,
                // Vitality 15 for the crab shield and Evasion 15 for the book shield.
                info.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 8;
            }
            else if (enType == ItemCodex.ItemTypes._Shield_RobustShield)
            {
                info = new EquipmentInfo("Round", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.ShieldDurability] = 475;
            }
            else if (enType == ItemCodex.ItemTypes._Shield_CrabShield)
            {
                info = new EquipmentInfo("Crab", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.ShieldDurability] = 400;
                info.deniStatChanges[EquipmentInfo.StatEnum.Vitality] = 15;
            }
            else if (enType == ItemCodex.ItemTypes._Shield_Promo || enType == ItemCodex.ItemTypes._Shield_PromoLocked)
            {
                // Two item types share one branch, so _Shield_Promo and _Shield_PromoLocked get
                // the same word and durability 375. The returned info still records whichever type
                // was passed, because enType is forwarded to the constructor.
                info = new EquipmentInfo("RazR", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.ShieldDurability] = 375;
            }
            else if (enType == ItemCodex.ItemTypes._Shield_CogShield)
            {
                info = new EquipmentInfo("Cog", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.ShieldDurability] = 250;
                info.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect._Shield_CogShield);
            }
            else if (enType == ItemCodex.ItemTypes._Shield_BookShield)
            {
                info = new EquipmentInfo("Book", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.ShieldDurability] = 350;
                info.deniStatChanges[EquipmentInfo.StatEnum.Evasion] = 15;
            }
            else if (enType == ItemCodex.ItemTypes._Shield_SunShield)
            {
                info = new EquipmentInfo("Sun", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.ShieldDurability] = 200;
                // Like most shields with an effect, this one sets durability 200 and adds exactly
                // one SpecialEffect.
                info.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect._Shield_SunShield);
            }
            else if (enType == ItemCodex.ItemTypes.Null)
                return null;

            // Falls through to null for non-shield types, so calling this with an armor type never
            // returns armor data.
            return info;
        }

        /// <summary>
        /// Shoes lookup with the same shape as GetArmorInfo; every entry passes an empty string.
        /// Example: _Shoes_PhasemanBoots yields Vitality 5 and Evasion 15 with no special effect.
        /// </summary>
        public static EquipmentInfo GetShoesInfo(ItemCodex.ItemTypes enType)
        {
            EquipmentInfo info = null;

            if (enType == ItemCodex.ItemTypes._Shoes_Sandals)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Vitality] = 2;
            }
            else if (enType == ItemCodex.ItemTypes._Shoes_MountainBoots)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Vitality] = 5;
            }
            else if (enType == ItemCodex.ItemTypes._Shoes_BirdFeet)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Vitality] = 10;
            }
            else if (enType == ItemCodex.ItemTypes._Shoes_PhasemanBoots)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Vitality] = 5;
                info.deniStatChanges[EquipmentInfo.StatEnum.Evasion] = 15;
            }
            else if (enType == ItemCodex.ItemTypes._Shoes_Socks)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Vitality] = 1;
            }
            else if (enType == ItemCodex.ItemTypes._Shoes_Rollerblades)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Endurance] = 5;
                info.deniStatChanges[EquipmentInfo.StatEnum.Quickness] = 10;
                // Rollerblades combine Endurance 5 and Quickness 10 with one effect. It is the
                // first shoes entry here that adds to lenSpecialEffects.
                info.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect._Shoes_Rollerblades);
            }
            else if (enType == ItemCodex.ItemTypes._Shoes_GoblinShoes)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Vitality] = 10;
                info.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect._Shoes_GoblinShoes);
            }
            else if (enType == ItemCodex.ItemTypes._Shoes_SummerGreaves)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Vitality] = 16;
                // Pairs Vitality 16 with DefenseBoost 60, the same DefenseBoost as the knitted
                // shirt armor.
                info.deniStatChanges[EquipmentInfo.StatEnum.DefenseBoost] = 60;
            }
            else if (enType == ItemCodex.ItemTypes._Shoes_SturdyBoots)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Vitality] = 15;
            }
            else if (enType == ItemCodex.ItemTypes._Shoes_CrystalPumps)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 5;
                // Quickness 30 is the largest value on these pumps, which also write Magic 5 and
                // add an effect.
                info.deniStatChanges[EquipmentInfo.StatEnum.Quickness] = 30;
                info.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect._Shoes_CrystalPumps);
            }
            else if (enType == ItemCodex.ItemTypes._Shoes_FancySandals)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 15;
                info.deniStatChanges[EquipmentInfo.StatEnum.Endurance] = 5;
            }
            else if (enType == ItemCodex.ItemTypes._Shoes_VeryOrdinaryShoes)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Vitality] = 7;
                // The only shoes that write Luck: Luck 8 alongside Vitality 7.
                info.deniStatChanges[EquipmentInfo.StatEnum.Luck] = 8;
            }
            else if (enType == ItemCodex.ItemTypes._Shoes_BootsOfBloodthirst)
            {
                info = new EquipmentInfo("", enType);
                // The largest shoe values, Endurance and Quickness at 100 each, together with a
                // special effect and no negative stat.
                info.deniStatChanges[EquipmentInfo.StatEnum.Endurance] = 100;
                info.deniStatChanges[EquipmentInfo.StatEnum.Quickness] = 100;
                info.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect._Shoes_BootsOfBloodthirst);
            }
            else if (enType == ItemCodex.ItemTypes._Shoes_MushroomSlippers)
            {
                info = new EquipmentInfo("", enType);
                info.deniStatChanges[EquipmentInfo.StatEnum.Vitality] = 20;
                // Writes Vitality 20 and MagicBoost 15, then appends its effect as the last branch
                // of this chain.
                info.deniStatChanges[EquipmentInfo.StatEnum.MagicBoost] = 15;
                info.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect._Shoes_MushroomSlippers);
            }
            else if (enType == ItemCodex.ItemTypes.Null)
                return null;

            // Any type without a shoes branch, including ItemTypes.Null, ends here as null.
            return info;
        }

        /// <summary>
        /// Holds no state. The lookups above are static and called on the class, so no instance is
        /// needed to use them.
        /// </summary>
        public EquipmentCodex()
        {

        }
    }
}
