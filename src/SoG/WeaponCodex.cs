/*
 * Maps an item type to a newly built weapon description. GetWeaponInfo walks one long else-if
 * chain, and the branch whose type matches constructs the result. Most branches build a WeaponInfo
 * from a name string, the item type, a category and a fourth string; the wooden bow branch builds
 * a BowInfo instead. The branch then fills in stat changes, a damage multiplier, and in some
 * branches one special effect and an auto-attack spell. The class keeps no state between calls, so
 * each call builds its result anew. Types without a branch, and ItemTypes.Null, yield null.
 */
#region Using Statements
using System.Resources;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Input;
using System.Windows.Forms;
#endregion

namespace SoG
{
    /// <summary>
    /// Has no fields, and its one static method is the whole table, so adding a weapon means adding
    /// a branch to the chain below.
    /// </summary>
    public class WeaponCodex
    {
        /// <summary>
        /// Compares enType against each case in order and runs only the first match, so a type
        /// listed twice would only reach its earlier branch. The result can be null, so callers
        /// must check it before reading members.
        /// </summary>
        public static WeaponInfo GetWeaponInfo(ItemCodex.ItemTypes enType)
        {
            // Starts as null, so any type that matches no branch falls through to the final return
            // and yields null.
            WeaponInfo xReturnValue = null;
            #region 1H Swords

            // The wooden sword is the one one-handed entry with multiplier 85; every other
            // one-handed branch below uses 90.
            if (enType == ItemCodex.ItemTypes._OneHanded_WoodenSword)
            {
                xReturnValue = new WeaponInfo("WoodenSword", ItemCodex.ItemTypes._OneHanded_WoodenSword, WeaponInfo.WeaponCategory.OneHanded, "blueish");
                // deniStatChanges is written through its indexer with the stat as key. Each branch
                // sets only the stats it lists, so this method writes no entry for any other stat.
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 25;
                xReturnValue.iDamageMultiplier = 85;
            }
            else if (enType == ItemCodex.ItemTypes._OneHanded_CarrotSword)
            {
                // Carrot sword: Attack 50 and multiplier 90, with "carrot" as the fourth argument
                // where most entries pass "blueish".
                xReturnValue = new WeaponInfo("CarrotSword", ItemCodex.ItemTypes._OneHanded_CarrotSword, WeaponInfo.WeaponCategory.OneHanded, "carrot");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 50;
                xReturnValue.iDamageMultiplier = 90;
            }
            else if (enType == ItemCodex.ItemTypes._OneHanded_IronSword)
            {
                // Iron sword has Attack 35, below the carrot sword's 50 just above it; the chain
                // is not ordered by Attack.
                xReturnValue = new WeaponInfo("IronSword", ItemCodex.ItemTypes._OneHanded_IronSword, WeaponInfo.WeaponCategory.OneHanded, "blueish");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 35;
                xReturnValue.iDamageMultiplier = 90;
            }
            else if (enType == ItemCodex.ItemTypes._OneHanded_Morningstar)
            {
                // The morning star stores Defense -3. Negative values are written as-is, so an
                // entry can carry a reduction as well as an increase.
                xReturnValue = new WeaponInfo("MorningStar", ItemCodex.ItemTypes._OneHanded_Morningstar, WeaponInfo.WeaponCategory.OneHanded, "blueish");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 50;
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Defense] = -3;
                xReturnValue.iDamageMultiplier = 90;
            }
            else if (enType == ItemCodex.ItemTypes._OneHanded_Stinger)
            {
                // Stinger adds one special effect, Poison, to lenSpecialEffects. No branch adds
                // more than one effect.
                xReturnValue = new WeaponInfo("Stinger", ItemCodex.ItemTypes._OneHanded_Stinger, WeaponInfo.WeaponCategory.OneHanded, "teal");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 60;
                xReturnValue.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect.Poison);
                xReturnValue.iDamageMultiplier = 90;
            }
            else if (enType == ItemCodex.ItemTypes._OneHanded_ToyWand)
            {
                // The wand is the first entry with Magic and sets enAutoAttackSpell to Generic1H.
                // The later one-handed entries that write Magic do the same, except the empty
                // bottle.
                xReturnValue = new WeaponInfo("Wand", ItemCodex.ItemTypes._OneHanded_ToyWand, WeaponInfo.WeaponCategory.OneHanded, "mossgreen");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 12;
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 17;
                xReturnValue.iDamageMultiplier = 90;
                xReturnValue.enAutoAttackSpell = WeaponInfo.AutoAttackSpell.Generic1H;
            }
            else if (enType == ItemCodex.ItemTypes._OneHanded_Rod)
            {
                // Rod and ruby rod follow the wand's shape with larger numbers: Attack 25 and
                // Magic 40, then Attack 32 and Magic 60, each with Generic1H.
                xReturnValue = new WeaponInfo("Rod", ItemCodex.ItemTypes._OneHanded_Rod, WeaponInfo.WeaponCategory.OneHanded, "mossgreen");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 25;
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 40;
                xReturnValue.iDamageMultiplier = 90;
                xReturnValue.enAutoAttackSpell = WeaponInfo.AutoAttackSpell.Generic1H;
            }
            else if (enType == ItemCodex.ItemTypes._OneHanded_RubyRod)
            {
                xReturnValue = new WeaponInfo("RubyRod", ItemCodex.ItemTypes._OneHanded_RubyRod, WeaponInfo.WeaponCategory.OneHanded, "purple");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 32;
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 60;
                xReturnValue.iDamageMultiplier = 90;
                xReturnValue.enAutoAttackSpell = WeaponInfo.AutoAttackSpell.Generic1H;
            }
            else if (enType == ItemCodex.ItemTypes._OneHanded_SteelSword)
            {
                xReturnValue = new WeaponInfo("SteelSword", ItemCodex.ItemTypes._OneHanded_SteelSword, WeaponInfo.WeaponCategory.OneHanded, "blueish");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 60;
                xReturnValue.iDamageMultiplier = 90;
            }
            else if (enType == ItemCodex.ItemTypes._OneHanded_LaserSword)
            {
                // The laser sword and the red laser sword differ only in name, type and Attack (75
                // versus 85). Both pass "blueish" and use multiplier 90.
                xReturnValue = new WeaponInfo("LaserSword", ItemCodex.ItemTypes._OneHanded_LaserSword, WeaponInfo.WeaponCategory.OneHanded, "blueish");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 75;
                xReturnValue.iDamageMultiplier = 90;
            }
            else if (enType == ItemCodex.ItemTypes._OneHanded_RedFlowerWhip)
            {
                // The red flower whip is one of two one-handed entries that pair a special effect
                // (here Charm) with an auto-attack spell; the cookbook is the other.
                xReturnValue = new WeaponInfo("RedFlower", ItemCodex.ItemTypes._OneHanded_RedFlowerWhip, WeaponInfo.WeaponCategory.OneHanded, "pink");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 20;
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 50;
                xReturnValue.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect.Charm);
                // The order of these assignments has no effect, since each writes a different
                // member of the object just built.
                xReturnValue.enAutoAttackSpell = WeaponInfo.AutoAttackSpell.Generic1H;
                xReturnValue.iDamageMultiplier = 90;
            }
            else if (enType == ItemCodex.ItemTypes._OneHanded_AutumnSword)
            {
                // Autumn sword: Attack 70 with a positive Defense of 8. The scimitar and bamboo
                // sword below use the same Attack-plus-Defense shape with 75/4 and 70/12.
                xReturnValue = new WeaponInfo("AutumnSword", ItemCodex.ItemTypes._OneHanded_AutumnSword, WeaponInfo.WeaponCategory.OneHanded, "blueish");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 70;
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Defense] = 8;
                xReturnValue.iDamageMultiplier = 90;
            }
            else if (enType == ItemCodex.ItemTypes._OneHanded_Scimitar)
            {
                // Shares the "Scimitar" name string with the two-handed giant scimitar further
                // down; the two are told apart by enType and category, not by that string.
                xReturnValue = new WeaponInfo("Scimitar", ItemCodex.ItemTypes._OneHanded_Scimitar, WeaponInfo.WeaponCategory.OneHanded, "blueish");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 75;
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Defense] = 4;
                xReturnValue.iDamageMultiplier = 90;
            }
            else if (enType == ItemCodex.ItemTypes._OneHanded_RedLaserSword)
            {
                xReturnValue = new WeaponInfo("LaserSwordRed", ItemCodex.ItemTypes._OneHanded_RedLaserSword, WeaponInfo.WeaponCategory.OneHanded, "blueish");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 85;
                xReturnValue.iDamageMultiplier = 90;
            }
            else if (enType == ItemCodex.ItemTypes._OneHanded_Pickaxe)
            {
                // The pickaxe adds the Mining effect, and no other branch adds it.
                xReturnValue = new WeaponInfo("Pickaxe", ItemCodex.ItemTypes._OneHanded_Pickaxe, WeaponInfo.WeaponCategory.OneHanded, "blueish");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 50;
                xReturnValue.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect.Mining);
                xReturnValue.iDamageMultiplier = 90;
            }
            else if (enType == ItemCodex.ItemTypes._OneHanded_AncientFan)
            {
                // The fan writes three stats: Attack 10, Magic 50 and Speed 12. The red cookbook
                // is the only other one-handed entry with a Speed key.
                xReturnValue = new WeaponInfo("Fan", ItemCodex.ItemTypes._OneHanded_AncientFan, WeaponInfo.WeaponCategory.OneHanded, "blueish");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 10;
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 50;
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Speed] = 12;
                xReturnValue.iDamageMultiplier = 90;
                xReturnValue.enAutoAttackSpell = WeaponInfo.AutoAttackSpell.Generic1H;
            }
            else if (enType == ItemCodex.ItemTypes._OneHanded_BambooSword)
            {
                xReturnValue = new WeaponInfo("Bamboo", ItemCodex.ItemTypes._OneHanded_BambooSword, WeaponInfo.WeaponCategory.OneHanded, "blueish");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 70;
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Defense] = 12;
                xReturnValue.iDamageMultiplier = 90;
            }
            else if (enType == ItemCodex.ItemTypes._OneHanded_MarinoRapier)
            {
                // Rapier: Attack 80, Defense 20 and MoveSpeed -50. It is the only MoveSpeed entry
                // in the table, and MoveSpeed is a separate key from Speed.
                xReturnValue = new WeaponInfo("Rapier", ItemCodex.ItemTypes._OneHanded_MarinoRapier, WeaponInfo.WeaponCategory.OneHanded, "blueish");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 80;
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Defense] = 20;
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.MoveSpeed] = -50;
                xReturnValue.iDamageMultiplier = 90;
            }
            else if (enType == ItemCodex.ItemTypes._OneHanded_EggstraDeliciousRecipes)
            {
                // The cookbook writes no Attack key at all, only Magic 75, and adds
                // DamageReduction and Generic1H.
                xReturnValue = new WeaponInfo("CookBook", ItemCodex.ItemTypes._OneHanded_EggstraDeliciousRecipes, WeaponInfo.WeaponCategory.OneHanded, "mossgreen");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 75;
                xReturnValue.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect.DamageReduction);
                xReturnValue.enAutoAttackSpell = WeaponInfo.AutoAttackSpell.Generic1H;
                xReturnValue.iDamageMultiplier = 90;
            }
            else if (enType == ItemCodex.ItemTypes._OneHanded_WarlockRod)
            {
                // The warlock rod, the red cookbook and the skeleton hand likewise write Magic
                // without Attack (76, 82 plus Speed 10, and 85).
                xReturnValue = new WeaponInfo("ScepterBlue", ItemCodex.ItemTypes._OneHanded_WarlockRod, WeaponInfo.WeaponCategory.OneHanded, "magicblue");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 76;
                xReturnValue.enAutoAttackSpell = WeaponInfo.AutoAttackSpell.Generic1H;
                xReturnValue.iDamageMultiplier = 90;
            }
            else if (enType == ItemCodex.ItemTypes._OneHanded_BestOfEggstraDeliciousRecipes)
            {
                xReturnValue = new WeaponInfo("CookBookRed", ItemCodex.ItemTypes._OneHanded_BestOfEggstraDeliciousRecipes, WeaponInfo.WeaponCategory.OneHanded, "pink");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 82;
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Speed] = 10;
                xReturnValue.enAutoAttackSpell = WeaponInfo.AutoAttackSpell.Generic1H;
                xReturnValue.iDamageMultiplier = 90;
            }
            else if (enType == ItemCodex.ItemTypes._OneHanded_Mace)
            {
                // The mace makes the morning star's trade with larger numbers, Attack 95 against
                // Defense -8. The summer hammer later uses the same -8.
                xReturnValue = new WeaponInfo("Mace", ItemCodex.ItemTypes._OneHanded_Mace, WeaponInfo.WeaponCategory.OneHanded, "blueish");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 95;
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Defense] = -8;
                xReturnValue.iDamageMultiplier = 90;
            }
            else if (enType == ItemCodex.ItemTypes._OneHanded_TheQuill)
            {
                // The quill splits evenly, Magic 65 and Attack 65, with Generic1H.
                xReturnValue = new WeaponInfo("Quill", ItemCodex.ItemTypes._OneHanded_TheQuill, WeaponInfo.WeaponCategory.OneHanded, "purple");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 65;
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 65;
                xReturnValue.enAutoAttackSpell = WeaponInfo.AutoAttackSpell.Generic1H;
                xReturnValue.iDamageMultiplier = 90;
            }
            else if (enType == ItemCodex.ItemTypes._OneHanded_SkeletonHand)
            {
                xReturnValue = new WeaponInfo("SkeletonHand", ItemCodex.ItemTypes._OneHanded_SkeletonHand, WeaponInfo.WeaponCategory.OneHanded, "purple");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 85;
                xReturnValue.enAutoAttackSpell = WeaponInfo.AutoAttackSpell.Generic1H;
                xReturnValue.iDamageMultiplier = 90;
            }
            else if (enType == ItemCodex.ItemTypes._OneHanded_WoodenLeg)
            {
                // The wooden leg has the highest combined one-handed Magic and Attack here, 75 and
                // 90.
                xReturnValue = new WeaponInfo("WoodenLeg", ItemCodex.ItemTypes._OneHanded_WoodenLeg, WeaponInfo.WeaponCategory.OneHanded, "blueish");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 75;
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 90;
                xReturnValue.enAutoAttackSpell = WeaponInfo.AutoAttackSpell.Generic1H;
                xReturnValue.iDamageMultiplier = 90;
            }
            else if (enType == ItemCodex.ItemTypes._OneHanded_CrabClaw)
            {
                // The crab claw has the highest one-handed Attack in the chain, 100, and writes
                // nothing else apart from the multiplier.
                xReturnValue = new WeaponInfo("CrabClaw", ItemCodex.ItemTypes._OneHanded_CrabClaw, WeaponInfo.WeaponCategory.OneHanded, "blueish");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 100;
                xReturnValue.iDamageMultiplier = 90;
            }
            else if (enType == ItemCodex.ItemTypes._OneHanded_EmptyBottle)
            {
                // The empty bottle writes Magic 30 but sets no enAutoAttackSpell, so that member
                // keeps whatever the WeaponInfo constructor gives it. Its effect is MedicineBoost.
                xReturnValue = new WeaponInfo("Bottle", ItemCodex.ItemTypes._OneHanded_EmptyBottle, WeaponInfo.WeaponCategory.OneHanded, "blueish");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 30;
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 30;
                xReturnValue.iDamageMultiplier = 90;
                xReturnValue.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect.MedicineBoost);
            }
            else if (enType == ItemCodex.ItemTypes._OneHanded_Promo || enType == ItemCodex.ItemTypes._OneHanded_PromoLocked)
            {
                // One branch serves both promo types. Because enType is passed instead of a fixed
                // constant, the result reports the type the caller asked for:
                // _OneHanded_PromoLocked in, _OneHanded_PromoLocked out.
                xReturnValue = new WeaponInfo("Fancy", enType, WeaponInfo.WeaponCategory.OneHanded, "teal");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 20;
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 20;
                xReturnValue.iDamageMultiplier = 90;
                xReturnValue.enAutoAttackSpell = WeaponInfo.AutoAttackSpell.Generic1H;
            }
            else if (enType == ItemCodex.ItemTypes._OneHanded_UgrasScroll)
            {
                // Scroll: Magic 50, Attack 55 and Generic1H, the same caster shape as the quill
                // with smaller numbers.
                xReturnValue = new WeaponInfo("Scroll", ItemCodex.ItemTypes._OneHanded_UgrasScroll, WeaponInfo.WeaponCategory.OneHanded, "blueish");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 50;
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 55;
                xReturnValue.enAutoAttackSpell = WeaponInfo.AutoAttackSpell.Generic1H;
                xReturnValue.iDamageMultiplier = 90;
            }
            else if (enType == ItemCodex.ItemTypes._OneHanded_PlantBlade)
            {
                // The plant blade writes only Accuracy 50 and adds Plantbane. It is the one
                // one-handed entry with neither an Attack nor a Magic key.
                xReturnValue = new WeaponInfo("PlantBlade", ItemCodex.ItemTypes._OneHanded_PlantBlade, WeaponInfo.WeaponCategory.OneHanded, "blueish");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Accuracy] = 50;
                xReturnValue.iDamageMultiplier = 90;
                xReturnValue.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect.Plantbane);
            }


            #endregion

            #region 2H Swords/Axes/<Clubs/Other Weapons

            else if (enType == ItemCodex.ItemTypes._TwoHanded_Stick)
            {
                // Two-handed entries pass the TwoHanded category, and every one uses multiplier
                // 125 instead of the one-handed 90.
                xReturnValue = new WeaponInfo("Stick", ItemCodex.ItemTypes._TwoHanded_Stick, WeaponInfo.WeaponCategory.TwoHanded, "blueish");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 35;
                xReturnValue.iDamageMultiplier = 125;
            }
            else if (enType == ItemCodex.ItemTypes._TwoHanded_Claymore)
            {
                xReturnValue = new WeaponInfo("Claymore", ItemCodex.ItemTypes._TwoHanded_Claymore, WeaponInfo.WeaponCategory.TwoHanded, "blueish");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 45;
                xReturnValue.iDamageMultiplier = 125;
            }
            else if (enType == ItemCodex.ItemTypes._TwoHanded_Club)
            {
                // Club: Attack 60, above the slime hammer's 55 that follows.
                xReturnValue = new WeaponInfo("Club", ItemCodex.ItemTypes._TwoHanded_Club, WeaponInfo.WeaponCategory.TwoHanded, "blueish");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 60;
                xReturnValue.iDamageMultiplier = 125;
            }
            else if (enType == ItemCodex.ItemTypes._TwoHanded_SlimeHammer)
            {
                // The slime hammer passes "Slime" with a capital letter, and the laser claymore
                // passes "Red". These fourth arguments are passed exactly as written.
                xReturnValue = new WeaponInfo("SlimeHammer", ItemCodex.ItemTypes._TwoHanded_SlimeHammer, WeaponInfo.WeaponCategory.TwoHanded, "Slime");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 55;
                xReturnValue.iDamageMultiplier = 125;
            }
            else if (enType == ItemCodex.ItemTypes._TwoHanded_Lantern)
            {
                // Lantern: Magic and Attack of 45 each, FlameImmunity, and the Generic2H spell.
                // Every two-handed entry that writes Magic sets Generic2H instead of Generic1H.
                xReturnValue = new WeaponInfo("Lantern", ItemCodex.ItemTypes._TwoHanded_Lantern, WeaponInfo.WeaponCategory.TwoHanded, "fire");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 45;
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 45;
                xReturnValue.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect.FlameImmunity);
                xReturnValue.iDamageMultiplier = 125;
                xReturnValue.enAutoAttackSpell = WeaponInfo.AutoAttackSpell.Generic2H;
            }
            else if (enType == ItemCodex.ItemTypes._TwoHanded_RedSlimeHammer)
            {
                // The red slime hammer raises Attack from 55 to 80 but passes "blueish" instead of
                // "Slime".
                xReturnValue = new WeaponInfo("SlimeHammerRed", ItemCodex.ItemTypes._TwoHanded_RedSlimeHammer, WeaponInfo.WeaponCategory.TwoHanded, "blueish");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 80;
                xReturnValue.iDamageMultiplier = 125;
            }
            else if (enType == ItemCodex.ItemTypes._TwoHanded_Icicle)
            {
                // The icicle pairs IceImmunity with the caster shape: Magic 50, Attack 20,
                // Generic2H.
                xReturnValue = new WeaponInfo("Icicle", ItemCodex.ItemTypes._TwoHanded_Icicle, WeaponInfo.WeaponCategory.TwoHanded, "blueish");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 50;
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 20;
                xReturnValue.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect.IceImmunity);
                xReturnValue.iDamageMultiplier = 125;
                xReturnValue.enAutoAttackSpell = WeaponInfo.AutoAttackSpell.Generic2H;
            }
            else if (enType == ItemCodex.ItemTypes._TwoHanded_SummerHammer)
            {
                // Summer hammer: Attack 100 with Defense -8, the same reduction as the mace.
                xReturnValue = new WeaponInfo("SummerHammer", ItemCodex.ItemTypes._TwoHanded_SummerHammer, WeaponInfo.WeaponCategory.TwoHanded, "blueish");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 100;
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Defense] = -8;
                xReturnValue.iDamageMultiplier = 125;
            }
            else if (enType == ItemCodex.ItemTypes._TwoHanded_LumberAxe)
            {
                // Lumber axe: Attack 95 with a small Defense increase of 5.
                xReturnValue = new WeaponInfo("LumberAxe", ItemCodex.ItemTypes._TwoHanded_LumberAxe, WeaponInfo.WeaponCategory.TwoHanded, "blueish");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 95;
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Defense] = 5;
                xReturnValue.iDamageMultiplier = 125;
            }
            else if (enType == ItemCodex.ItemTypes._TwoHanded_WinterSpear)
            {
                // The winter spear passes "FrostSpear" as its name and writes Attack 60 and Magic
                // 40 with Generic2H.
                xReturnValue = new WeaponInfo("FrostSpear", ItemCodex.ItemTypes._TwoHanded_WinterSpear, WeaponInfo.WeaponCategory.TwoHanded, "blueish");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 60;
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 40;
                xReturnValue.iDamageMultiplier = 125;
                xReturnValue.enAutoAttackSpell = WeaponInfo.AutoAttackSpell.Generic2H;
            }
            else if (enType == ItemCodex.ItemTypes._TwoHanded_BirchBranch)
            {
                // Birch branch: Magic 50, Attack 30, Generic2H.
                xReturnValue = new WeaponInfo("BirchBranch", ItemCodex.ItemTypes._TwoHanded_BirchBranch, WeaponInfo.WeaponCategory.TwoHanded, "blueish");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 50;
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 30;
                xReturnValue.iDamageMultiplier = 125;
                xReturnValue.enAutoAttackSpell = WeaponInfo.AutoAttackSpell.Generic2H;
            }
            else if (enType == ItemCodex.ItemTypes._TwoHanded_Staff)
            {
                // The staff writes Attack 20, Magic 27 and Defense 10, and sets Generic2H.
                xReturnValue = new WeaponInfo("Staff", ItemCodex.ItemTypes._TwoHanded_Staff, WeaponInfo.WeaponCategory.TwoHanded, "blueish");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 20;
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 27;
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Defense] = 10;
                xReturnValue.iDamageMultiplier = 125;
                xReturnValue.enAutoAttackSpell = WeaponInfo.AutoAttackSpell.Generic2H;
            }
            else if (enType == ItemCodex.ItemTypes._TwoHanded_SpikedClub)
            {
                xReturnValue = new WeaponInfo("SpikedClub", ItemCodex.ItemTypes._TwoHanded_SpikedClub, WeaponInfo.WeaponCategory.TwoHanded, "blueish");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 120;
                xReturnValue.iDamageMultiplier = 125;
            }
            else if (enType == ItemCodex.ItemTypes._TwoHanded_GreatAxe)
            {
                // The great axe has the largest Attack in the whole table, 250, well above the
                // next highest, 145 for the blade of echoes.
                xReturnValue = new WeaponInfo("GreatAxe", ItemCodex.ItemTypes._TwoHanded_GreatAxe, WeaponInfo.WeaponCategory.TwoHanded, "blueish");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 250;
                xReturnValue.iDamageMultiplier = 125;
            }
            else if (enType == ItemCodex.ItemTypes._TwoHanded_Mushroom)
            {
                // The mushroom is nearly all Magic: Magic 68 against Attack 5, with Generic2H.
                xReturnValue = new WeaponInfo("Mushroom", ItemCodex.ItemTypes._TwoHanded_Mushroom, WeaponInfo.WeaponCategory.TwoHanded, "blueish");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 68;
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 5;
                xReturnValue.iDamageMultiplier = 125;
                xReturnValue.enAutoAttackSpell = WeaponInfo.AutoAttackSpell.Generic2H;
            }
            else if (enType == ItemCodex.ItemTypes._TwoHanded_Broadsword)
            {
                xReturnValue = new WeaponInfo("Broadsword", ItemCodex.ItemTypes._TwoHanded_Broadsword, WeaponInfo.WeaponCategory.TwoHanded, "blueish");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 85;
                xReturnValue.iDamageMultiplier = 125;
            }
            else if (enType == ItemCodex.ItemTypes._TwoHanded_AngelsThirst)
            {
                // Angel's Thirst writes only Attack 5 and adds SlimeResistance. Its name string
                // contains a space and an apostrophe, and is passed as written.
                xReturnValue = new WeaponInfo("Angel's Thirst", ItemCodex.ItemTypes._TwoHanded_AngelsThirst, WeaponInfo.WeaponCategory.TwoHanded, "blueish");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 5;
                xReturnValue.iDamageMultiplier = 125;
                xReturnValue.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect.SlimeResistance);
            }
            else if (enType == ItemCodex.ItemTypes._TwoHanded_BladeOfEchoes)
            {
                // The blade of echoes passes "Katana" as its name and adds GenericBlock.
                xReturnValue = new WeaponInfo("Katana", ItemCodex.ItemTypes._TwoHanded_BladeOfEchoes, WeaponInfo.WeaponCategory.TwoHanded, "blueish");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 145;
                xReturnValue.iDamageMultiplier = 125;
                xReturnValue.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect.GenericBlock);
            }
            else if (enType == ItemCodex.ItemTypes._TwoHanded_CactusClub)
            {
                // The cactus club passes "teal" and adds CactusWeakness.
                xReturnValue = new WeaponInfo("Cactus", ItemCodex.ItemTypes._TwoHanded_CactusClub, WeaponInfo.WeaponCategory.TwoHanded, "teal");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 115;
                xReturnValue.iDamageMultiplier = 125;
                xReturnValue.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect.CactusWeakness);
            }
            else if (enType == ItemCodex.ItemTypes._TwoHanded_CurvedSpear)
            {
                xReturnValue = new WeaponInfo("Curved Spear", ItemCodex.ItemTypes._TwoHanded_CurvedSpear, WeaponInfo.WeaponCategory.TwoHanded, "blueish");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 100;
                xReturnValue.iDamageMultiplier = 125;
            }
            else if (enType == ItemCodex.ItemTypes._TwoHanded_GiantScimitar)
            {
                xReturnValue = new WeaponInfo("Scimitar", ItemCodex.ItemTypes._TwoHanded_GiantScimitar, WeaponInfo.WeaponCategory.TwoHanded, "blueish");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 120;
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Defense] = 5;
                xReturnValue.iDamageMultiplier = 125;
            }
            else if (enType == ItemCodex.ItemTypes._TwoHanded_LaserClaymore)
            {
                // The laser claymore writes Attack 135, Defense 5 and Accuracy 10. It is the only
                // two-handed entry with an Accuracy key.
                xReturnValue = new WeaponInfo("LaserRed", ItemCodex.ItemTypes._TwoHanded_LaserClaymore, WeaponInfo.WeaponCategory.TwoHanded, "Red");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 135;
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Defense] = 5;
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Accuracy] = 10;
                xReturnValue.iDamageMultiplier = 125;
            }
            else if (enType == ItemCodex.ItemTypes._TwoHanded_BugNet)
            {
                xReturnValue = new WeaponInfo("BugNet", ItemCodex.ItemTypes._TwoHanded_BugNet, WeaponInfo.WeaponCategory.TwoHanded, "blueish");
                // The bug net stores an explicit Attack of 0, so an Attack key is written with
                // value zero, unlike entries that never write Attack.
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 0;
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Defense] = 30;
                // Constitution 50 is the only Constitution entry in the table.
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Constitution] = 50;
                xReturnValue.iDamageMultiplier = 125;
                xReturnValue.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect.Bug);
            }
            else if (enType == ItemCodex.ItemTypes._TwoHanded_Promo || enType == ItemCodex.ItemTypes._TwoHanded_PromoLocked)
            {
                // The two-handed promo pair works like the one-handed one: one branch with enType
                // passed through, "teal", Attack 30 and Magic 20, plus Generic2H.
                xReturnValue = new WeaponInfo("RazR", enType, WeaponInfo.WeaponCategory.TwoHanded, "teal");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 30;
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 20;
                xReturnValue.iDamageMultiplier = 125;
                xReturnValue.enAutoAttackSpell = WeaponInfo.AutoAttackSpell.Generic2H;
            }
            else if (enType == ItemCodex.ItemTypes._TwoHanded_SlimeStaff)
            {
                // The slime staff has the largest two-handed Magic, 75, alongside Attack 90,
                // RegenAfterHit and Generic2H.
                xReturnValue = new WeaponInfo("AppleStaff", ItemCodex.ItemTypes._TwoHanded_SlimeStaff, WeaponInfo.WeaponCategory.TwoHanded, "blueish");
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 90;
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Magic] = 75;
                xReturnValue.iDamageMultiplier = 125;
                xReturnValue.lenSpecialEffects.Add(EquipmentInfo.SpecialEffect.RegenAfterHit);
                xReturnValue.enAutoAttackSpell = WeaponInfo.AutoAttackSpell.Generic2H;
            }
            #endregion

            #region Bows
            else if (enType == ItemCodex.ItemTypes._Bow_WoodenBow)
            {
                // The wooden bow is built as a BowInfo, which must derive from WeaponInfo since it
                // is stored in xReturnValue, and its constructor takes no fourth string. Callers
                // who need bow-only members must cast the result.
                xReturnValue = new BowInfo("WoodenBow", ItemCodex.ItemTypes._Bow_WoodenBow, WeaponInfo.WeaponCategory.Bow);
                xReturnValue.deniStatChanges[EquipmentInfo.StatEnum.Attack] = 30;
                // The bow multiplier is 70, below the one-handed 90 and the two-handed 125.
                xReturnValue.iDamageMultiplier = 70;
            }
            #endregion

            #region Null

            else if (enType == ItemCodex.ItemTypes.Null)
                return null;


            #endregion
            // Returns the object built by a matching branch, or the initial null for any type
            // without a branch. ItemTypes.Null returns the same null earlier.
            return xReturnValue;
        }
    }
}
