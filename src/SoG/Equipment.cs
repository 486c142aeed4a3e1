/*
 * Holds a character's gear state and two smaller companions for stats and input. Equipment keeps
 * the worn items, cosmetic style overrides, four pin entries and ten quickslots. Its Display
 * properties decide which of a real item or its style override is drawn, while the lookups answer
 * whether an item or spell is worn or slotted. QuickSlot is a base class tagged by its Type field,
 * and that tag decides which subclass cast its accessors make. PlayerViewStats tracks level,
 * experience and skill levels, and its skill-point check and deduction share one tier calculation.
 * InputComponent records which movement directions are held.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SoG
{
    /// <summary>
    /// Every quickslot method names the ten slot fields one by one rather than looping, so adding
    /// or removing a slot means editing each of those methods and the EquipSlot numbering.
    /// </summary>
    public class Equipment
    {
        //
        // Non-combat
        //
        public HairdoInfo xHairdo = HairdoCodex.GetHairdoInfo(ItemCodex.ItemTypes._Hairdo_Gay);

        public bool bHideHat;
        public bool bHideFacegear;
        
        // for switching between one hand/two hand/bows
        public ItemCodex.ItemTypes enLastOneHand = ItemCodex.ItemTypes.Null;
        public ItemCodex.ItemTypes enLastTwoHand = ItemCodex.ItemTypes.Null;
        public ItemCodex.ItemTypes enLastBow = ItemCodex.ItemTypes.Null;
        public ItemCodex.ItemTypes enSwitchBackTo = ItemCodex.ItemTypes.Null;

        public List<EquipmentInfo.SpecialEffect> lenActiveEquipmentEffects = new List<EquipmentInfo.SpecialEffect>();


        /// <summary>
        /// Always starts with four entries, each PinCodex.PinType.Null, so an empty position is a
        /// Null entry rather than a shorter list.
        /// </summary>
        public List<PinCodex.PinType> lenEquippedPins = new List<PinCodex.PinType>()
        {
            PinCodex.PinType.Null, PinCodex.PinType.Null, PinCodex.PinType.Null, PinCodex.PinType.Null
        };


        public PlayerPalette.ClothingSet xClothingSet = PlayerPalette.GetSet(PlayerPalette.ClothingSet.SetNames.TypeA);
        public char chBodyType = 'B';



        //
        // COMBAT
        //

        public WeaponInfo xBufferWeapon;
        /// <summary>
        /// xBufferWeapon drives display, equip checks, slot descriptions and stat estimation, while
        /// xWeapon is read by GetTotalStatChange, by the asset check and by DisplayWeapon as a
        /// fallback.
        /// </summary>
        public WeaponInfo xWeapon;
        public WeaponInfo xWeaponStyle;
        public HatInfo xHat;
        public HatInfo xHatStyle;
        public EquipmentInfo xShield;
        public EquipmentInfo xShieldStyle;
        public EquipmentInfo xArmor;
        public EquipmentInfo xShoes;
        public EquipmentInfo xAccessoryA;
        public EquipmentInfo xAccessoryB;
        public FacegearInfo xFacegear;
        public FacegearInfo xFacegearStyle;
        public PetInfo xActivePet;
        public bool bHidePet;


        /// <summary>
        /// A weapon style override is shown only when it is of the same weapon category as
        /// xBufferWeapon. For example, a style sword over a buffered bow gives the bow itself, and
        /// with no buffered weapon xWeapon is returned whatever the style is.
        /// </summary>
        public WeaponInfo DisplayWeapon
        {
            get
            {
                if (xBufferWeapon != null && xWeaponStyle != null && xBufferWeapon.enWeaponCategory == xWeaponStyle.enWeaponCategory)
                {
                    return xWeaponStyle;
                }
                else if (xBufferWeapon != null)
                {
                    return xBufferWeapon;
                }
                else
                {
                    return xWeapon;
                }
            }
        }

        /// <summary>
        /// A non-null style override always wins over the real shield; no hide flag applies here.
        /// </summary>
        public EquipmentInfo DisplayShield
        {
            get
            {
                if (xShieldStyle != null)
                {
                    return xShieldStyle;
                }
                else
                {
                    return xShield;
                }
            }
        }

        /// <summary>
        /// The hide flag takes precedence over everything, so null is returned even when a hat
        /// style is set; otherwise the style override wins over the real hat.
        /// </summary>
        public HatInfo DisplayHat
        {
            get
            {
                if (bHideHat)
                {
                    return null;
                }

                if (xHatStyle != null)
                {
                    return xHatStyle;
                }
                else
                {
                    return xHat;
                }
            }
        }

        /// <summary>
        /// Same resolution as DisplayHat: hidden gives null, then the style override, then the real
        /// facegear.
        /// </summary>
        public FacegearInfo DisplayFacegear
        {
            get
            {
                if (bHideFacegear)
                {
                    return null;
                }

                if (xFacegearStyle != null)
                {
                    return xFacegearStyle;
                }
                else
                {
                    return xFacegear;
                }
            }
        }

        /// <summary>
        /// Because empty positions hold PinType.Null, asking for Null returns true whenever at
        /// least one of the four positions is unfilled.
        /// </summary>
        public bool HasBadge(PinCodex.PinType enBadge)
        {
            if (lenEquippedPins.Contains(enBadge))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gathers the spell type of all ten quickslots and leaves the verdict to the spell asset
        /// library; item and empty slots contribute SpellTypes.NULL.
        /// </summary>
        public bool HaveSpellAssetsLoaded()
        {
            if (Program.GetTheGame().xSpellAssetLibrary.IsNullOrLoaded(xQuickSlot1.GetSpellTypeIfAny(),
                xQuickSlot2.GetSpellTypeIfAny(),
                xQuickSlot3.GetSpellTypeIfAny(),
                xQuickSlot4.GetSpellTypeIfAny(),
                xQuickSlot5.GetSpellTypeIfAny(),
                xQuickSlot6.GetSpellTypeIfAny(),
                xQuickSlot7.GetSpellTypeIfAny(),
                xQuickSlot8.GetSpellTypeIfAny(),
                xQuickSlot9.GetSpellTypeIfAny(),
                xQuickSlot10.GetSpellTypeIfAny()
                ))
            {
                return true;
            }

            return false;
        }


        public bool HaveWeaponAssetsLoaded()
        {
            // Passes the buffered weapon, the real weapon, the style weapon (or ItemTypes.Null
            // when no style is set) and the item type of each quickslot, with non-item slots
            // giving ItemTypes.Null.
            if (Program.GetTheGame().xWeaponAssetLibrary.IsNullOrLoaded(
                xBufferWeapon.enItemType, xWeapon.enItemType,
                xWeaponStyle != null ? xWeaponStyle.enItemType : ItemCodex.ItemTypes.Null,
                xQuickSlot1.GetItemTypeIfAny(),
                xQuickSlot2.GetItemTypeIfAny(),
                xQuickSlot3.GetItemTypeIfAny(),
                xQuickSlot4.GetItemTypeIfAny(),
                xQuickSlot5.GetItemTypeIfAny(),
                xQuickSlot6.GetItemTypeIfAny(),
                xQuickSlot7.GetItemTypeIfAny(),
                xQuickSlot8.GetItemTypeIfAny(),
                xQuickSlot9.GetItemTypeIfAny(),
                xQuickSlot10.GetItemTypeIfAny()
                ))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Non-spell slots report SpellTypes.NULL, so a query for NULL is true as soon as any slot
        /// holds an item or nothing.
        /// </summary>
        public bool IsSpellInQuickslot(SpellCodex.SpellTypes enType)
        {
            if (xQuickSlot1.GetSpellTypeIfAny() == enType ||
                xQuickSlot2.GetSpellTypeIfAny() == enType ||
                xQuickSlot3.GetSpellTypeIfAny() == enType ||
                xQuickSlot4.GetSpellTypeIfAny() == enType ||
                xQuickSlot5.GetSpellTypeIfAny() == enType ||
                xQuickSlot6.GetSpellTypeIfAny() == enType ||
                xQuickSlot7.GetSpellTypeIfAny() == enType ||
                xQuickSlot8.GetSpellTypeIfAny() == enType ||
                xQuickSlot9.GetSpellTypeIfAny() == enType ||
                xQuickSlot10.GetSpellTypeIfAny() == enType)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Non-item slots report ItemTypes.Null, so a query for Null is true whenever any slot is
        /// empty or holds a spell.
        /// </summary>
        public bool IsItemInQuickslot(ItemCodex.ItemTypes enType)
        {
            if (xQuickSlot1.GetItemTypeIfAny() == enType ||
                xQuickSlot2.GetItemTypeIfAny() == enType ||
                xQuickSlot3.GetItemTypeIfAny() == enType ||
                xQuickSlot4.GetItemTypeIfAny() == enType ||
                xQuickSlot5.GetItemTypeIfAny() == enType ||
                xQuickSlot6.GetItemTypeIfAny() == enType ||
                xQuickSlot7.GetItemTypeIfAny() == enType ||
                xQuickSlot8.GetItemTypeIfAny() == enType ||
                xQuickSlot9.GetItemTypeIfAny() == enType ||
                xQuickSlot10.GetItemTypeIfAny() == enType)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Answers only for the eight real gear slots, using xBufferWeapon for Weapon. Hairdo,
        /// style, set and quickslot values, and any empty gear slot, give null.
        /// </summary>
        public ItemDescription GetItemDescriptionBySlot(EquipSlot enSlot)
        {
            if (enSlot == EquipSlot.Weapon) { if (xBufferWeapon == null) { return null; } else { return xBufferWeapon.xItemDescription; } }
            if (enSlot == EquipSlot.Shield) { if (xShield == null) { return null; } else { return xShield.xItemDescription; } }
            if (enSlot == EquipSlot.Shoes) { if (xShoes == null) { return null; } else { return xShoes.xItemDescription; } }
            if (enSlot == EquipSlot.AccessoryA) { if (xAccessoryA == null) { return null; } else { return xAccessoryA.xItemDescription; } }
            if (enSlot == EquipSlot.AccessoryB) { if (xAccessoryB == null) { return null; } else { return xAccessoryB.xItemDescription; } }
            if (enSlot == EquipSlot.Armor) { if (xArmor == null) { return null; } else { return xArmor.xItemDescription; } }
            if (enSlot == EquipSlot.Hat) { if (xHat == null) { return null; } else { return xHat.xItemDescription; } }
            if (enSlot == EquipSlot.Facegear) { if (xFacegear == null) { return null; } else { return xFacegear.xItemDescription; } }

            return null;
        }

        /// <summary>
        /// Checks the eight real slots and the four style slots, then treats the wooden bow as
        /// equipped when it merely sits in a quickslot.
        /// </summary>
        public bool IsItemEquipped(ItemCodex.ItemTypes enType)
        {
            if (_IsItemEquipped(xBufferWeapon, enType) ||
                _IsItemEquipped(xHat, enType) ||
                _IsItemEquipped(xFacegear, enType) ||
                _IsItemEquipped(xAccessoryA, enType) ||
                _IsItemEquipped(xAccessoryB, enType) ||
                _IsItemEquipped(xArmor, enType) ||
                _IsItemEquipped(xShield, enType) ||
                _IsItemEquipped(xShoes, enType) ||
                _IsItemEquipped(xFacegearStyle, enType) ||
                _IsItemEquipped(xHatStyle, enType) ||
                _IsItemEquipped(xWeaponStyle, enType) ||
                _IsItemEquipped(xShieldStyle, enType))
            {
                return true;
            }

            // this is an exception for bow charges
            if (enType == ItemCodex.ItemTypes._Bow_WoodenBow)
            {
                if (IsItemInQuickslot(enType))
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Looks at the four style overrides only, with no quickslot exception for the bow.
        /// </summary>
        public bool IsItemEquipped_StyleOnly(ItemCodex.ItemTypes enType)
        {
            if (_IsItemEquipped(xFacegearStyle, enType) ||
                _IsItemEquipped(xHatStyle, enType) ||
                _IsItemEquipped(xWeaponStyle, enType) ||
                _IsItemEquipped(xShieldStyle, enType))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Checks the eight real slots plus the wooden bow quickslot exception, ignoring every
        /// style override.
        /// </summary>
        public bool IsItemEquipped_NoStyle(ItemCodex.ItemTypes enType)
        {
            if (_IsItemEquipped(xBufferWeapon, enType) ||
                _IsItemEquipped(xHat, enType) ||
                _IsItemEquipped(xFacegear, enType) ||
                _IsItemEquipped(xAccessoryA, enType) ||
                _IsItemEquipped(xAccessoryB, enType) ||
                _IsItemEquipped(xArmor, enType) ||
                _IsItemEquipped(xShield, enType) ||
                _IsItemEquipped(xShoes, enType))
            {
                return true;
            }

            // this is an exception for bow charges
            if (enType == ItemCodex.ItemTypes._Bow_WoodenBow)
            {
                if (IsItemInQuickslot(enType))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The Weapon, Hat and Facegear info types are passed in here as EquipmentInfo, which the
        /// compiler accepts only because they derive from it. A null slot counts as not equipped.
        /// </summary>
        private bool _IsItemEquipped(EquipmentInfo xEq, ItemCodex.ItemTypes enType)
        {
            if (xEq != null && enType == xEq.enItemType)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Maps a one-based quickslot number onto the contiguous EquipSlot range: 1 gives 22
        /// (QuickSlot1) and 10 gives 31 (QuickSlot10). There is no range check, so 0 gives 21,
        /// which is SpellSetC02, and the byte cast wraps larger offsets.
        /// </summary>
        public static EquipSlot GetEquipSlotByNumber(int iNum)
        {
            return (EquipSlot)(byte)((byte)EquipSlot.QuickSlot1 + (iNum - 1));
        }

        /// <summary>
        /// Numbers 1 to 9 pick their own slot, and every other value, including 0 and negatives,
        /// falls through to slot 10.
        /// </summary>
        public QuickSlot GetQuickSlotByNumber(int iNum)
        {
            switch (iNum)
            {
                case 1: return xQuickSlot1;
                case 2: return xQuickSlot2;
                case 3: return xQuickSlot3;
                case 4: return xQuickSlot4;
                case 5: return xQuickSlot5;
                case 6: return xQuickSlot6;
                case 7: return xQuickSlot7;
                case 8: return xQuickSlot8;
                case 9: return xQuickSlot9;
            }

            return xQuickSlot10;
        }

        /// <summary>
        /// Mirrors GetQuickSlotByNumber: any number outside 1 to 9 overwrites slot 10. The slot
        /// object is stored as given, not copied.
        /// </summary>
        public void SetQuickSlotByNumber(QuickSlot xSlot, int iNum)
        {
            switch (iNum)
            {
                case 1: { xQuickSlot1 = xSlot; return; }
                case 2: { xQuickSlot2 = xSlot; return; }
                case 3: { xQuickSlot3 = xSlot; return; }
                case 4: { xQuickSlot4 = xSlot; return; }
                case 5: { xQuickSlot5 = xSlot; return; }
                case 6: { xQuickSlot6 = xSlot; return; }
                case 7: { xQuickSlot7 = xSlot; return; }
                case 8: { xQuickSlot8 = xSlot; return; }
                case 9: { xQuickSlot9 = xSlot; return; }
            }

            xQuickSlot10 = xSlot;
        }

        /// <summary>
        /// Matching slots are replaced with a fresh empty QuickSlot rather than having their type
        /// cleared. Passing SpellTypes.NULL clears every slot that is not a spell, item slots
        /// included, since those report NULL too.
        /// </summary>
        public void EmptyQuickslotsWithSpell(SpellCodex.SpellTypes enSpell)
        {
            if (xQuickSlot1.GetSpellTypeIfAny() == enSpell)
            {
                xQuickSlot1 = new QuickSlot();
            }
            if (xQuickSlot2.GetSpellTypeIfAny() == enSpell)
            {
                xQuickSlot2 = new QuickSlot();
            }
            if (xQuickSlot3.GetSpellTypeIfAny() == enSpell)
            {
                xQuickSlot3 = new QuickSlot();
            }
            if (xQuickSlot4.GetSpellTypeIfAny() == enSpell)
            {
                xQuickSlot4 = new QuickSlot();
            }
            if (xQuickSlot5.GetSpellTypeIfAny() == enSpell)
            {
                xQuickSlot5 = new QuickSlot();
            }
            if (xQuickSlot6.GetSpellTypeIfAny() == enSpell)
            {
                xQuickSlot6 = new QuickSlot();
            }
            if (xQuickSlot7.GetSpellTypeIfAny() == enSpell)
            {
                xQuickSlot7 = new QuickSlot();
            }
            if (xQuickSlot8.GetSpellTypeIfAny() == enSpell)
            {
                xQuickSlot8 = new QuickSlot();
            }
            if (xQuickSlot9.GetSpellTypeIfAny() == enSpell)
            {
                xQuickSlot9 = new QuickSlot();
            }
            if (xQuickSlot10.GetSpellTypeIfAny() == enSpell)
            {
                xQuickSlot10 = new QuickSlot();
            }
        }

        /// <summary>
        /// Guesses whether this gear leans on ATK or MATK by summing both over everything worn.
        /// </summary>
        public EquipmentInfo.StatEnum EstimatePreferredStat()
        {
            // Sums over xBufferWeapon and the seven other real slots, skipping nulls; hairdo and
            // style overrides do not count. A tie, such as 5 ATK against 5 MATK, resolves to ATK
            // because MATK must be strictly larger.
            int iATK = 0;
            int iMATK = 0;
            foreach (EquipmentInfo xInfo in new EquipmentInfo[] { xBufferWeapon, xHat, xShield, xArmor, xShoes, xAccessoryA, xAccessoryB, xFacegear })
            {
                if (xInfo != null)
                {
                    iATK += xInfo.GetStatChange(EquipmentInfo.StatEnum.ATK);
                    iMATK += xInfo.GetStatChange(EquipmentInfo.StatEnum.MATK);
                }
            }
            return iMATK > iATK ? EquipmentInfo.StatEnum.MATK : EquipmentInfo.StatEnum.ATK;
        }

        /// <summary>
        /// Scans the slots in order 1 to 10 and returns the first whose type is Null.
        /// EquipSlot.Auto doubles as the "all ten are full" answer, so callers must test for Auto
        /// before treating the result as a slot.
        /// </summary>
        public EquipSlot FindFirstFreeQuickSlot()
        {
            if (xQuickSlot1.enType == QuickSlot.Type.Null)
            {
                return EquipSlot.QuickSlot1;
            }
            else
            {
                if (xQuickSlot2.enType == QuickSlot.Type.Null)
                {
                    return EquipSlot.QuickSlot2;
                }
                else
                {
                    if (xQuickSlot3.enType == QuickSlot.Type.Null)
                    {
                        return EquipSlot.QuickSlot3;
                    }
                    else
                    {
                        if (xQuickSlot4.enType == QuickSlot.Type.Null)
                        {
                            return EquipSlot.QuickSlot4;
                        }
                        else
                        {
                            if (xQuickSlot5.enType == QuickSlot.Type.Null)
                            {
                                return EquipSlot.QuickSlot5;
                            }
                            else
                            {
                                if (xQuickSlot6.enType == QuickSlot.Type.Null)
                                {
                                    return EquipSlot.QuickSlot6;
                                }
                                else
                                {
                                    if (xQuickSlot7.enType == QuickSlot.Type.Null)
                                    {
                                        return EquipSlot.QuickSlot7;
                                    }
                                    else
                                    {
                                        if (xQuickSlot8.enType == QuickSlot.Type.Null)
                                        {
                                            return EquipSlot.QuickSlot8;
                                        }
                                        else
                                        {
                                            if (xQuickSlot9.enType == QuickSlot.Type.Null)
                                            {
                                                return EquipSlot.QuickSlot9;
                                            }
                                            else
                                            {
                                                if (xQuickSlot10.enType == QuickSlot.Type.Null)
                                                {
                                                    return EquipSlot.QuickSlot10;
                                                }
                                                else
                                                {
                                                    return EquipSlot.Auto;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            
        }

        /// <summary>
        /// Adds the given stat across xWeapon, hat, hairdo, shield, armor and facegear, skipping
        /// nulls. Shoes, accessories and style overrides are not part of this sum, unlike in
        /// EstimatePreferredStat.
        /// </summary>
        public int GetTotalStatChange(EquipmentInfo.StatEnum enStat)
        {
            int iTotal = 0;

            if (xWeapon != null)
            {
                iTotal += xWeapon.GetStatChange(enStat);
            }
            if (xHat != null)
            {
                iTotal += xHat.GetStatChange(enStat);
            }
            if (xHairdo != null)
            {
                iTotal += xHairdo.GetStatChange(enStat);
            }
            if (xShield != null)
            {
                iTotal += xShield.GetStatChange(enStat);
            }
            if (xArmor != null)
            {
                iTotal += xArmor.GetStatChange(enStat);
            }
            if (xFacegear != null)
            {
                iTotal += xFacegear.GetStatChange(enStat);
            }

            return iTotal;
        }

        /// <summary>
        /// All ten slots start as empty QuickSlot objects, which lets the methods above call
        /// GetSpellTypeIfAny and GetItemTypeIfAny on them without null checks.
        /// </summary>
        public QuickSlot xQuickSlot1 = new QuickSlot();
        public QuickSlot xQuickSlot2 = new QuickSlot();
        public QuickSlot xQuickSlot3= new QuickSlot();
        public QuickSlot xQuickSlot4= new QuickSlot();
        public QuickSlot xQuickSlot5= new QuickSlot();
        public QuickSlot xQuickSlot6= new QuickSlot();
        public QuickSlot xQuickSlot7= new QuickSlot();
        public QuickSlot xQuickSlot8= new QuickSlot();
        public QuickSlot xQuickSlot9= new QuickSlot();
        public QuickSlot xQuickSlot10 = new QuickSlot();

        #region QuickSlot and Spell Slot
        

        /// <summary>
        /// A slot's Type field, not its runtime class alone, decides how it is read. Item is
        /// expected only on ItemSlot and Spell only on SpellSlot, as their constructors set it.
        /// </summary>
        public class QuickSlot
        {
            /// <summary>
            /// Counted down by one on each Update call; nothing in this class resets it.
            /// </summary>
            public int iFlashCycle;
            /// <summary>
            /// Item is the first member and so has value 0. The constructor explicitly sets Null so
            /// a new base slot reads as empty. ItemSlot is an alias equal to Item.
            /// </summary>
            public enum Type
            {
                Item,
                Spell,
                Null,
                ItemSlot = Item,
            }
            public Type enType;
            public QuickSlot()
            {
                enType = Type.Null;
            }

            /// <summary>
            /// Builds a new slot of the same kind from the stored item or spell type alone. The
            /// subclass constructor looks the description up again, and the flash cycle, ready
            /// counter and prerequisite state start fresh. The cast relies on the Type tag matching
            /// the subclass; a base QuickSlot tagged Item or Spell would make it null.
            /// </summary>
            public QuickSlot Copy()
            {
                if (enType == Type.Item)
                {
                    return new ItemSlot((this as Equipment.ItemSlot).enItemType);
                }
                else if (enType == Type.Spell)
                {
                    return new SpellSlot((this as SpellSlot).enSpellType);
                }

                return new QuickSlot();
            }

            /// <summary>
            /// Checks the tag before casting, so calling this on spell or empty slots is fine and
            /// returns false.
            /// </summary>
            public bool IsSpecificItem(ItemCodex.ItemTypes enItemType)
            {
                if (enType == Type.Item && (this as ItemSlot).enItemType == enItemType)
                {
                    return true;
                }

                return false;
            }

            public ItemCodex.ItemTypes GetItemTypeIfAny()
            {
                if (enType != Type.Item)
                {
                    return ItemCodex.ItemTypes.Null;
                }

                return (this as ItemSlot).enItemType;
            }

            public SpellCodex.SpellTypes GetSpellTypeIfAny()
            {
                if (enType != Type.Spell)
                {
                    return SpellCodex.SpellTypes.NULL;
                }

                return (this as SpellSlot).enSpellType;
            }

            public void Update()
            {
                iFlashCycle--;
            }


        }

        public class SpellSlot : QuickSlot
        {
            public SpellCodex.SpellTypes enSpellType;
            /// <summary>
            /// Records the prerequisite result from the previous frame, presumably so a change can
            /// be noticed; it is left at its default by the constructor.
            /// </summary>
            public ISpellActivation.PrereqConditionsMet enPrereqMetLastFrame;
            public int iSpellReadyCounter;

            public SpellDescription xSpellDescription;

            public SpellSlot(SpellCodex.SpellTypes enSpellType)
            {
                this.enType = QuickSlot.Type.Spell;
                this.enSpellType = enSpellType;
                // The description is fetched once at construction, so changing enSpellType
                // afterwards leaves xSpellDescription describing the old spell.
                this.xSpellDescription = SpellCodex.GetSpellDescription(enSpellType);
            }
        }

        public class ItemSlot : QuickSlot
        {
            public ItemCodex.ItemTypes enItemType;
            public ItemDescription xDescription;

            public ItemSlot(ItemCodex.ItemTypes enItemType)
            {
                this.enType = QuickSlot.Type.Item;
                this.enItemType = enItemType;
                // As with SpellSlot, the description is resolved once here and does not follow
                // later changes to enItemType.
                this.xDescription = ItemCodex.GetItemDescription(enItemType);
            }
        }

        /// <summary>
        /// Holds two spells with their own prerequisite state and ready counters. The constructor
        /// sets only the two spell types, leaving the set index, counters and prerequisite fields
        /// at their defaults.
        /// </summary>
        public class CurrentSpellSet
        {
            public byte byCurrentSpellset;
            public SpellCodex.SpellTypes enSpell01;
            public ISpellActivation.PrereqConditionsMet enPrereqMetLastFrameSpell01;
            public int iSpellReadyCounter01;
            public SpellCodex.SpellTypes enSpell02;
            public ISpellActivation.PrereqConditionsMet enPrereqMetLastFrameSpell02;
            public int iSpellReadyCounter02;

            public CurrentSpellSet(SpellCodex.SpellTypes p_enSpell01, SpellCodex.SpellTypes p_enSpell02)
            {
                enSpell01 = p_enSpell01;
                enSpell02 = p_enSpell02;
            }
        }

        #endregion

        #region Equipslots

        /// <summary>
        /// Stored as a byte. QuickSlot1 to QuickSlot10 must stay consecutive for
        /// GetEquipSlotByNumber's arithmetic. Auto (0) also signals "no slot" from
        /// FindFirstFreeQuickSlot.
        /// </summary>
        public enum EquipSlot : byte
        {
            Auto = 0,
            Weapon = 1,
            Hairdo = 2,
            Hat = 3,
            Facegear = 4,
            HatStyle = 5,
            FacegearStyle = 6,
            Shield = 7,
            Armor = 8,
            Shoes = 9,
            AccessoryA = 10,
            AccessoryB = 11,

            ItemSetX = 12,
            ItemSetY = 13,
            ItemSetA = 14,
            ItemSetB = 15,

            SpellSetA01 = 16,
            SpellSetA02 = 17,
            SpellSetB01 = 18,
            SpellSetB02 = 19,
            SpellSetC01 = 20,
            SpellSetC02 = 21,

            QuickSlot1 = 22,
            QuickSlot2 = 23,
            QuickSlot3 = 24,
            QuickSlot4 = 25,
            QuickSlot5 = 26,
            QuickSlot6 = 27,
            QuickSlot7 = 28,
            QuickSlot8 = 29,
            QuickSlot9 = 30,
            QuickSlot10 = 31,

            WeaponStyle = 32,
            ShieldStyle = 33,

            GlovedLeft = 34,
            GlovedRight = 35,
            LeftShoulderSlot = 36,
            RightShoulderSlot = 37,
            Shoulderguards = 38,
            Soulstones = 39,

            /// <summary>
            /// Each alias below shares the numeric value of an earlier member, so, for example,
            /// EquipSlot.Ring1 == EquipSlot.AccessoryA is true. Two aliases of one value cannot
            /// both appear as separate case labels in one switch.
            /// </summary>
            None = Auto,
            Null = Auto,
            WeaponHanded = Weapon,
            OffHanded = Shield,
            Head = Hat,
            AlphaHat = Hat,
            Face = Facegear,
            FaceStyle = FacegearStyle,
            Body = Armor,
            ChestGear = Armor,
            Outfit = Armor,
            Accessory1 = AccessoryA,
            Accessory2 = AccessoryB,
            Ring1 = AccessoryA,
            Ring2 = AccessoryB,
            Bracelet1 = AccessoryA,
            Bracelet2 = AccessoryB,
            SubA = AccessoryA,
            SubB = AccessoryB,
            XBox5 = AccessoryA,
            XBox6 = AccessoryB,
            Accessories = AccessoryA,
            DestAccessory = AccessoryB,
            Quickslot01 = QuickSlot1,
            Quickslot02 = QuickSlot2,
        }

        #endregion
    }


    /// <summary>
    /// Experience, skill-point pools and per-skill levels for a player. Skill levels live in a
    /// dictionary where a missing key means level 0.
    /// </summary>
    public class PlayerViewStats
    {
        public bool bIsMale = true;
        public bool bIsDead;

        public ushort iLevel = 1;
        public uint iEXP;
        /// <summary>
        /// Starts at 10000 while the level starts at 1 and the previous threshold at 0.
        /// </summary>
        public uint iEXPForNext = 10000;
        public uint iEXPForPrevious;

        public ushort iTalentPoints;
        public ushort iSkillPointsSilver;
        public ushort iSkillPointsGold;

        public bool bRandomizeInRoguelike;
        public RogueLikeMode.Perks enPerk01;
        public RogueLikeMode.Perks enPerk02;
        public RogueLikeMode.Perks enPerk03;
        public List<RogueLikeMode.Perks> lenActivatedPerks = new List<RogueLikeMode.Perks>();

        public Dictionary<SpellCodex.SpellTypes, byte> _denbySkills = new Dictionary<SpellCodex.SpellTypes, byte>();

        /// <summary>
        /// Adds every stored level, each a byte, into an int, so skills never levelled contribute
        /// nothing.
        /// </summary>
        public int iGetTotalSkillLevel()
        {
            int iResult = 0;
            foreach (byte by in _denbySkills.Values)
            {
                iResult += by;
            }
            return iResult;
        }


        /// <summary>
        /// Non-equippable skills cost a talent point whatever their level. Otherwise the tier is
        /// the number of leading abyTierSpans entries the current level meets. With spans {3, 6}:
        /// level 2 gives tier 0 and needs silver, level 4 gives tier 1 and needs gold, and level 7
        /// gives tier 2, which returns false.
        /// </summary>
        public bool CanLevelSkill(SpellDescription xDesc)
        {
            byte byCurrentLevel = GetSkillLevel(xDesc.enSpellType);

            if (!xDesc.bEquippable)
            {
                return iTalentPoints > 0;
            }

            int iSpanIndex = 0;

            for (int i = 0; i < xDesc.abyTierSpans.Length; i++)
            {
                if (byCurrentLevel >= xDesc.abyTierSpans[i])
                {
                    iSpanIndex++;
                }
                else
                {
                    break;
                }
            }

            if (iSpanIndex == 0)
            {
                return iSkillPointsSilver > 0;
            }
            else if (iSpanIndex == 1)
            {
                return iSkillPointsGold > 0;
            }

            return false;
        }

        /// <summary>
        /// Charges the same pool CanLevelSkill checked, using the level as it is now. It must
        /// therefore run before AddSkillLevel, or a level crossing a span edge would be charged at
        /// the next tier. Tier 2 and above charge nothing.
        /// </summary>
        public void DeductSkillLevelCost(SpellDescription xDesc)
        {
            byte byCurrentLevel = GetSkillLevel(xDesc.enSpellType);


            int iSpanIndex = 0;

            for (int i = 0; i < xDesc.abyTierSpans.Length; i++)
            {
                if (byCurrentLevel >= xDesc.abyTierSpans[i])
                {
                    iSpanIndex++;
                }
                else
                {
                    break;
                }
            }

            // Nothing here checks the balance: decrementing a ushort at 0 wraps to 65535 under
            // C#'s default unchecked arithmetic, which is why CanLevelSkill is the check to pass
            // first.
            if (!xDesc.bEquippable)
            {
                iTalentPoints--;
                return;
            }

            if (iSpanIndex == 0)
            {
                iSkillPointsSilver--;
            }
            else if (iSpanIndex == 1)
            {
                iSkillPointsGold--;
            }
        }

        /// <summary>
        /// Unknown skills read as 0 rather than throwing.
        /// </summary>
        public byte GetSkillLevel(SpellCodex.SpellTypes enType)
        {
            if (!_denbySkills.ContainsKey(enType))
            {
                return 0;
            }

            return _denbySkills[enType];
        }

        /// <summary>
        /// Overwrites the entry or creates it, with no range check.
        /// </summary>
        public void SetSkillLevel(SpellCodex.SpellTypes enType, byte byLevel)
        {
            _denbySkills[enType] = byLevel;
        }

        /// <summary>
        /// A first call stores 1. Later calls increment the byte, which wraps from 255 to 0 in an
        /// unchecked context.
        /// </summary>
        public void AddSkillLevel(SpellCodex.SpellTypes enType)
        {
            if (_denbySkills.ContainsKey(enType))
            {
                _denbySkills[enType]++;
                return;
            }

            _denbySkills[enType] = 1;
        }


        public Dictionary<SpellCodex.SpellTypes, float> denfHPOfSummons = new Dictionary<SpellCodex.SpellTypes, float>();
    }

    public class InputComponent
    {
        //
        //Movement
        //
        public bool bMoveUp;
        public bool bMoveLeft;
        public bool bMoveDown;
        public bool bMoveRight;
        public bool bLockStrafe;
        /// <summary>
        /// The same 0 to 3 encoding is what IsDirectionPressed expects for its argument.
        /// </summary>
        public byte byLastDirectionPressed; // 0 = up, 1 = right, 2 = down, 3 = left

        public bool bL2BeforeShield;

        /// <summary>
        /// Any code above 3 returns false.
        /// </summary>
        public bool IsDirectionPressed(byte by)
        {
            if ((bMoveDown && by == 2) ||
                (bMoveUp && by == 0) ||
                (bMoveRight && by == 1) ||
                (bMoveLeft && by == 3))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Resets the direction flags, strafe lock and last direction (back to 0, up);
        /// bL2BeforeShield is left as it was.
        /// </summary>
        public void Reset()
        {
            bMoveDown = bMoveLeft = bMoveRight = bMoveUp = false;
            bLockStrafe = false;
            byLastDirectionPressed = 0;
        }
    }
}
