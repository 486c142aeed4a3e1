/*
 * Tracks a player's item counts, sold-item tallies, money and equipped potions, and builds the
 * stat comparison shown when previewing equipment. Item counts live in denxInventory as
 * DisplayItem entries keyed by item type, and every add or set stamps the entry with the next
 * number from the shared static PickupNumberPool. Money changes go through AddMoney and
 * SubtractMoney, which also update roguelike stats or saved gold depending on game mode and zone,
 * while SetMoney writes the value alone. PreviewPair finds the item equipped in the matching slot
 * and gets both items' stats from the item codices. It then turns the stat difference and the
 * special-effect lists into colored text lines for menus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class Inventory
    {
        #region Variables
        /// <summary>
        /// The methods here never remove an entry: RemoveItem and EmptyItem leave a zero-amount
        /// entry behind, so a present key does not mean the player holds any of that item.
        /// </summary>
        public Dictionary<ItemCodex.ItemTypes, DisplayItem> denxInventory = new Dictionary<ItemCodex.ItemTypes, DisplayItem>();
        /// <summary>
        /// Running count of units sold per item type, kept apart from the held counts; read it with
        /// GetAmountSold so that types with no entry read as 0.
        /// </summary>
        public Dictionary<ItemCodex.ItemTypes, int> deniSoldItems = new Dictionary<ItemCodex.ItemTypes, int>();
        /// <summary>
        /// AddMoney and SubtractMoney change this and also update roguelike stats or saved gold;
        /// SetMoney overwrites it without touching either.
        /// </summary>
        private int iMoney;
        /// <summary>
        /// Three potion slots, each starting as the Null type, so CanUse is false for every slot
        /// until ChangePotionType assigns a real potion.
        /// </summary>
        public List<EquippedPotion> lxEquippedPotions = new List<EquippedPotion>() { new EquippedPotion(ItemCodex.ItemTypes.Null), new EquippedPotion(ItemCodex.ItemTypes.Null), new EquippedPotion(ItemCodex.ItemTypes.Null) };
        public List<EquippedPotion> lxPotionsRecharging = new List<EquippedPotion>();

        public bool bRefillPots = false;
        public int iHealthPotsAtZoneIn = 0;

        public int iMaxPotions;
        #endregion

        #region Bookeeping
        /// <summary>
        /// A type with no entry reads as 0 and gets no entry, unlike in RemoveFromAmountSold, which
        /// creates one.
        /// </summary>
        public int GetAmountSold(ItemCodex.ItemTypes enType)
        {
            if (!deniSoldItems.ContainsKey(enType))
            {
                return 0; //Don't return an error, just say 0 which is what it does if you go sell 0.
            }

            return deniSoldItems[enType];
        }

        /// <summary>
        /// Creates the entry on the first sale and adds on later ones; selling 3 and then 2 of a
        /// type leaves 5.
        /// </summary>
        public void AddToAmountSold(ItemCodex.ItemTypes enType, int iAmount)
        {
            if (!deniSoldItems.ContainsKey(enType))
            {
                deniSoldItems[enType] = iAmount;
            }
            else
            {
                deniSoldItems[enType] = deniSoldItems[enType] + iAmount;
            }
        }

        /// <summary>
        /// A type with no entry is created at 0 and the amount is not subtracted. Otherwise the
        /// amount is taken off with no lower bound, so 5 minus 7 stores -2.
        /// </summary>
        public void RemoveFromAmountSold(ItemCodex.ItemTypes enType, int iAmount)
        {
            if (!deniSoldItems.ContainsKey(enType))
            {
                deniSoldItems[enType] = 0;
            }
            else
            {
                deniSoldItems[enType] = deniSoldItems[enType] - iAmount;
            }
        }

        /// <summary>
        /// Sums units over every entry, zero-amount entries included, so the result is units held
        /// rather than the number of distinct item types.
        /// </summary>
        public int GetTotal()
        {
            int iAmount = 0;
            foreach (DisplayItem dxItem in denxInventory.Values)
            {
                iAmount += dxItem.iAmount;
            }

            return iAmount;
        }


        /// <summary>
        /// Returns 0 both for types never added and for entries that were emptied to 0.
        /// </summary>
        public int GetAmount(ItemCodex.ItemTypes enType)
        {
            if (denxInventory.ContainsKey(enType))
            {
                return denxInventory[enType].iAmount;
            }
            return 0;
        }

        /// <summary>
        /// Increments an existing entry or creates one with the item's description from ItemCodex.
        /// Either way the entry gets the current PickupNumberPool value and the pool advances, so
        /// the type added most recently carries the highest pickup number until the uint pool
        /// wraps. Unlike SetItemAmount, this does not reject the Null type.
        /// </summary>
        public void AddItem(ItemCodex.ItemTypes enType, int iAmount)
        {
            if (denxInventory.ContainsKey(enType))
            {
                denxInventory[enType].iAmount += iAmount;
                //On add, we always dirty the soft pickup number.
                denxInventory[enType].iPickupNumber = DisplayItem.PickupNumberPool++;
            }
            else
            {
                // A new entry takes iAmount as given, so a zero or negative amount still creates
                // an entry.
                denxInventory[enType] = new DisplayItem(iAmount, DisplayItem.PickupNumberPool++, ItemCodex.GetItemDescription(enType));
            }
        }

        /// <summary>
        /// Overwrites the count instead of adding to it. Like AddItem, it refreshes the pickup
        /// number even when the amount is unchanged or lowered.
        /// </summary>
        public void SetItemAmount(ItemCodex.ItemTypes enType, int iAmount)
        {
            // The Null type is ignored here and never gets an entry through this method.
            if (enType == ItemCodex.ItemTypes.Null)
            {
                return;
            }
            if (denxInventory.ContainsKey(enType))
            {
                denxInventory[enType].iAmount = iAmount;
                denxInventory[enType].iPickupNumber = DisplayItem.PickupNumberPool++;
            }
            else
            {
                denxInventory[enType] = new DisplayItem(iAmount, DisplayItem.PickupNumberPool++, ItemCodex.GetItemDescription(enType));
            }
        }

        /// <summary>
        /// Zeroes the count but keeps the entry and its pickup number; unknown types are ignored.
        /// </summary>
        public void EmptyItem(ItemCodex.ItemTypes enType)
        {
            if (!denxInventory.ContainsKey(enType))
                return;

            denxInventory[enType].iAmount = 0;
        }

        /// <summary>
        /// Subtracts from an existing entry and clamps the result at 0; unknown types are ignored
        /// and get no entry.
        /// </summary>
        public void RemoveItem(ItemCodex.ItemTypes enType, int iAmount)
        {
            if (!denxInventory.ContainsKey(enType))
                return;

            denxInventory[enType].iAmount -= iAmount;
            if (denxInventory[enType].iAmount <= 0)
            {
                // Reaching exactly 0 is normal and only going below 0 is logged: holding 2 and
                // removing 5 logs once and leaves 0.
                if (denxInventory[enType].iAmount < 0)
                    Program.GetTheGame().Log("Less than 0 items!");

                denxInventory[enType].iAmount = 0;
            }
        }

        /// <summary>
        /// The Gold trophy check runs after the wallet has been updated.
        /// </summary>
        public void AddMoney(int p_iMoney)
        {
            this.iMoney += p_iMoney;
            Program.GetTheGame()._Trophies_CheckTrophy(Trophies.TrophyTypes.Gold);

            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
            {
                // During a live run that is not a replay, the gain counts toward the run's
                // money-found stat. Otherwise (no run, or a replay) it is mirrored into saved gold
                // only while the current level is the New Arcadia roguelike zone, and in any other
                // case only the wallet changes.
                if (CAS.RogueLikeSession.bInRun == true && CAS.RogueLikeSession.bInReplay == false)
                {
                    Program.game.xGlobalData.xLocalRoguelikeData.xStats.iMoneyFound += p_iMoney;
                }
                else if (Program.game.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_NewArcadia)
                {
                    //Money gained outside a run isn't recorded in the stats, but the saved gold still has to follow it.
                    CAS.LocalRogueLikeData.iSavedGold += p_iMoney;
                }
            }
        }

        /// <summary>
        /// Unlike AddMoney, this does not check the game mode. Whenever the current level is the
        /// New Arcadia roguelike zone, saved gold drops by the full amount before the wallet is
        /// clamped.
        /// </summary>
        public void SubtractMoney(int p_iMoney)
        {
            this.iMoney -= p_iMoney;
            if (Program.game.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_NewArcadia)
            {
                CAS.LocalRogueLikeData.iSavedGold -= p_iMoney;
            }

            // Only the wallet is clamped: 30 gold minus 50 leaves 0.
            if (iMoney < 0)
            {
                iMoney = 0;
            }
        }

        /// <summary>
        /// Sets the wallet directly, with no trophy check, no roguelike stat or saved-gold update
        /// and no clamp.
        /// </summary>
        public void SetMoney(int p_iMoney)
        {
            this.iMoney = p_iMoney;
        }

        public int GetMoney()
        {
            return iMoney;
        }
        #endregion

        #region Potions
        /// <summary>
        /// One potion slot: its type, a cached description and the recharge left. The type is read
        /// through enType and changed with ChangePotionType, which also refreshes the description.
        /// </summary>
        public class EquippedPotion
        {

            #region Variables
            /// <summary>
            /// Recharge left; the slot becomes usable once this is at or below 0.
            /// </summary>
            public float fLeftOnRecharge = 0.0f;
            public ItemDescription xDescription;
            public int iRechargeVisualCounter;

            private ItemCodex.ItemTypes _enType;
            public ItemCodex.ItemTypes enType { get { return _enType; } }
            #endregion

            #region Functions
            /// <summary>
            /// Both conditions are needed: an empty (Null) slot with no recharge left still reports
            /// false.
            /// </summary>
            public bool CanUse { get { return fLeftOnRecharge <= 0.0f && enType != ItemCodex.ItemTypes.Null; } }

            /// <summary>
            /// Swapping the type clears any recharge left, so a newly assigned potion can be used
            /// at once.
            /// </summary>
            public void ChangePotionType(ItemCodex.ItemTypes enType)
            {
                _enType = enType;
                xDescription = ItemCodex.GetItemDescription(enType);
                fLeftOnRecharge = 0.0f;
            }


            /// <summary>
            /// Recharge starts at its default of 0, so the slot is usable straight away unless the
            /// type is Null.
            /// </summary>
            public EquippedPotion(ItemCodex.ItemTypes enType)
            {
                this._enType = enType;
                xDescription = ItemCodex.GetItemDescription(enType);
            }

            /// <summary>
            /// Returns the cooldown in ticks: the type's recharge time from SpellVariable times 60,
            /// truncated by the int cast. A value of 12.5 gives (int)750.0 = 750. Types not listed
            /// keep the 600 default.
            /// </summary>
            public static int GetPotionCooldownByType(PlayerView xView, ItemCodex.ItemTypes enType)
            {
                int iTime = 600; //10 seconds

                if (enType == ItemCodex.ItemTypes._PotionType_Health)
                {
                    iTime = (int)(60.0f * SpellVariable.Get(SpellVariable.Handle.Misc_PotionHealth_RechargeTime));
                }
                else if (enType == ItemCodex.ItemTypes._PotionType_Damage)
                {
                    iTime = (int)(60.0f * SpellVariable.Get(SpellVariable.Handle.Misc_PotionDamage_RechargeTime));
                }
                else if (enType == ItemCodex.ItemTypes._PotionType_Speed)
                {
                    iTime = (int)(60.0f * SpellVariable.Get(SpellVariable.Handle.Misc_PotionSpeed_RechargeTime));
                }
                else if (enType == ItemCodex.ItemTypes._PotionType_Spirit)
                {
                    // Spirit is the only type whose time depends on game mode: Story uses its own
                    // variable and every other mode uses the arcade-mode variable.
                    if (CAS.GameMode == StateMaster.GameModes.Story)
                        iTime = (int)(60.0f * SpellVariable.Get(SpellVariable.Handle.Misc_PotionEnergy_RechargeTime));
                    else
                        iTime = (int)(60.0f * SpellVariable.Get(SpellVariable.Handle.Misc_PotionEnergy_RechargeTime_ArcadeMode));
                }
                else if (enType == ItemCodex.ItemTypes._PotionType_Crit)
                {
                    iTime = (int)(60.0f * SpellVariable.Get(SpellVariable.Handle.Misc_PotionCrit_RechargeTime));
                }
                else if (enType == ItemCodex.ItemTypes._PotionType_Arrow)
                {
                    iTime = (int)(60.0f * SpellVariable.Get(SpellVariable.Handle.Misc_PotionArrow_RechargeTime));
                }
                else if (enType == ItemCodex.ItemTypes._PotionType_Wealth)
                {
                    iTime = (int)(60.0f * SpellVariable.Get(SpellVariable.Handle.Misc_PotionWealth_RechargeTime));
                }
                else if (enType == ItemCodex.ItemTypes._PotionType_Loot)
                {
                    iTime = (int)(60.0f * SpellVariable.Get(SpellVariable.Handle.Misc_PotionLoot_RechargeTime));
                }
                else if (enType == ItemCodex.ItemTypes._PotionType_Chicken)
                {
                    iTime = (int)(60.0f * SpellVariable.Get(SpellVariable.Handle.Misc_PotionChicken_RechargeTime));
                }
                else if (enType == ItemCodex.ItemTypes._PotionType_Lightning)
                {
                    iTime = (int)(60.0f * SpellVariable.Get(SpellVariable.Handle.Misc_PotionLightning_RechargeTime));
                }

                return iTime;
            }

            /// <summary>
            /// Maps each potion type to its small shop icon; Null or any unlisted type gets
            /// RenderMaster.txNullTex.
            /// </summary>
            public static Microsoft.Xna.Framework.Graphics.Texture2D GetPotionSmallIconByType(ItemCodex.ItemTypes enType)
            {
                Texture2D txTex = RenderMaster.txNullTex;

                if (ItemCodex.ItemTypes._PotionType_Arrow == enType)
                {
                    txTex = ShopMenu.txPotionIcon_Arrow;
                }
                else if (ItemCodex.ItemTypes._PotionType_Wealth == enType)
                {
                    txTex = ShopMenu.txPotionIcon_Gold;
                }
                else if (ItemCodex.ItemTypes._PotionType_Chicken == enType)
                {
                    txTex = ShopMenu.txPotionIcon_Chicken;
                }
                else if (ItemCodex.ItemTypes._PotionType_Crit == enType)
                {
                    txTex = ShopMenu.txPotionIcon_Crit;
                }
                else if (ItemCodex.ItemTypes._PotionType_Damage == enType)
                {
                    txTex = ShopMenu.txPotionIcon_Damage;
                }
                else if (ItemCodex.ItemTypes._PotionType_Health == enType)
                {
                    txTex = ShopMenu.txPotionIcon_Health;
                }
                else if (ItemCodex.ItemTypes._PotionType_Loot == enType)
                {
                    txTex = ShopMenu.txPotionIcon_Loot;
                }
                else if (ItemCodex.ItemTypes._PotionType_Speed == enType)
                {
                    txTex = ShopMenu.txPotionIcon_Speed;
                }
                else if (ItemCodex.ItemTypes._PotionType_Spirit == enType)
                {
                    txTex = ShopMenu.txPotionIcon_Spirit;
                }
                else if (ItemCodex.ItemTypes._PotionType_Lightning == enType)
                {
                    txTex = ShopMenu.txPotionIcon_Lightning;
                }
                return txTex;
            }
            #endregion

        }
        #endregion
        /// <summary>
        /// One inventory entry: the count, its pickup stamp and the item's description.
        /// </summary>
        public class DisplayItem
        {
            #region Variables
            /// <summary>
            /// Counter shared by all entries; callers read it and post-increment it to stamp
            /// entries in the order they were added or set.
            /// </summary>
            public static uint PickupNumberPool;
            public uint iPickupNumber;
            public int iAmount;
            public ItemDescription xItemDescription;

            /// <summary>
            /// Computed in the constructor from the description's type.
            /// </summary>
            public bool bHasRecipes;
            #endregion


            /// <summary>
            /// The description must not be null, because its type is passed to the crafting check.
            /// </summary>
            public DisplayItem(int p_iAmount, uint p_iPickupNumber, ItemDescription p_xItemDescription)
            {
                this.iPickupNumber = p_iPickupNumber;
                this.iAmount = p_iAmount;
                this.xItemDescription = p_xItemDescription;
                this.bHasRecipes = Crafting.CraftSystem.ItemIsCraftingIngredient(xItemDescription.enType);
            }



        }
        /// <summary>
        /// Compares a selected item with the item equipped in the matching slot and stores colored
        /// text lines for the stat and special-effect changes. All the work happens in the
        /// constructors through SetInfo.
        /// </summary>
        public class PreviewPair
        {
            #region Variables
            /// <summary>
            /// This can be null if there's no item equipped.
            /// </summary>
            public ItemDescription xEquippedItem;
            /// <summary>
            /// The item being previewed; SetInfo reads its categories, so it must not be null.
            /// </summary>
            public ItemDescription xSelectedItem;

            /// <summary>
            /// A line of text paired with the color it is drawn in.
            /// </summary>
            public class ColoredString
            {
                public string sString;
                public Microsoft.Xna.Framework.Color cColor;

                public ColoredString(String sString, Microsoft.Xna.Framework.Color cColor)
                {
                    this.sString = sString;
                    this.cColor = cColor;
                }
            }

            /// <summary>
            /// One line per displayed stat, then one line per incoming special effect and one per
            /// special effect lost.
            /// </summary>
            public List<ColoredString> lxStatChanges = new List<ColoredString>();
            /// <summary>
            /// One white line per displayed stat, showing the old value and the negated difference.
            /// </summary>
            public List<ColoredString> lxEquipStats = new List<ColoredString>();
            /// <summary>
            /// Set when any special effect of the selected item is also on the equipped item.
            /// </summary>
            public bool bKeepEffect = false;

            //Add these on top of an equipment difference to get the actual stat changes.
            //They DON'T have special effects on them, because otherwise you can just spam equip accessories to build up your special effect list.
            //I am not gonna bother with special effects on those stats. I also don't use these difference lists for the player, only the demi UI.
            public Dictionary<EquipmentInfo.StatEnum, int> deniDifference;
            /// <summary>
            /// If this list holds any effect, IsObjectivelyWorse returns false.
            /// </summary>
            public List<EquipmentInfo.SpecialEffect> lenGainedEffects = new List<EquipmentInfo.SpecialEffect>();
            public List<EquipmentInfo.SpecialEffect> lenLostEffects = new List<EquipmentInfo.SpecialEffect>();
            #endregion



            /// <param name="bAlreadEquipped">If you pass this as true, the computation is based on removing the stats of the equipped item,
            /// rather than adding the selected item.</param>
            public PreviewPair(PlayerView xOwner, ItemDescription xSelected, Equipment.EquipSlot enSlot = Equipment.EquipSlot.Auto, bool bAlreadEquipped = false)
            {
                // Auto resolves the slot from the selected item's categories in this order, and
                // the first match wins: weapon, shield, hat, facegear, accessory, armor, shoes. An
                // item in none of these categories leaves the slot as Auto.
                if (enSlot == Equipment.EquipSlot.Auto)
                {
                    if (xSelected.lenCategory.Contains(ItemCodex.ItemCategories.Weapon))
                    {
                        enSlot = Equipment.EquipSlot.Weapon;
                    }
                    else if (xSelected.lenCategory.Contains(ItemCodex.ItemCategories.Shield))
                    {
                        enSlot = Equipment.EquipSlot.Shield;
                    }
                    else if (xSelected.lenCategory.Contains(ItemCodex.ItemCategories.Hat))
                    {
                        enSlot = Equipment.EquipSlot.Hat;
                    }
                    else if (xSelected.lenCategory.Contains(ItemCodex.ItemCategories.Facegear))
                    {
                        enSlot = Equipment.EquipSlot.Facegear;
                    }
                    else if (xSelected.lenCategory.Contains(ItemCodex.ItemCategories.Accessory))
                    {
                        enSlot = Equipment.EquipSlot.AccessoryA; //This can't be null. You'll want to always compare with A.
                    }
                    else if (xSelected.lenCategory.Contains(ItemCodex.ItemCategories.Armor))
                    {
                        enSlot = Equipment.EquipSlot.Armor;
                    }
                    else if (xSelected.lenCategory.Contains(ItemCodex.ItemCategories.Shoes))
                    {
                        enSlot = Equipment.EquipSlot.Shoes;
                    }
                }

                // When new equipment was just auto-equipped, the comparison is made against
                // nothing (null) instead of the slot's current item.
                this.SetInfo(xOwner.xGUIStuff.bNewEquipmentWasAutoEquipped ? null : xOwner.xEquipment.GetItemDescriptionBySlot(enSlot), xSelected, bAlreadEquipped);
            }

            /// <summary>
            /// Compares two given descriptions directly, without looking up a player's slots.
            /// </summary>
            public PreviewPair(ItemDescription xEquipped, ItemDescription xSelected, bool bAlreadEquipped = false)
            {
                this.SetInfo(xEquipped, xSelected, bAlreadEquipped);
            }


            /// <summary>
            /// Picks the stat codex by the selected item's category, builds the stat difference,
            /// then writes the stat lines and the special-effect lines. xInfo holds the equipped
            /// item's stats and stays null when nothing is equipped. xInfoToCompare holds the
            /// selected item's stats and stays null when no category branch matches, which skips
            /// both text sections.
            /// </summary>
            private void SetInfo(ItemDescription xEquipped, ItemDescription xSelected, bool bAlreadyEquipped = false)
            {
                xEquippedItem = xEquipped;
                xSelectedItem = xSelected;

                // This local is stored on the field only if a category branch produced one.
                Dictionary<EquipmentInfo.StatEnum, int> deniDifference = null;

                EquipmentInfo xInfo = null, xInfoToCompare = null;

                #region Set Equipment Differences
                // For an item in several categories, the first matching branch decides which codex
                // supplies its stats.
                if (xSelected.lenCategory.Contains(ItemCodex.ItemCategories.Weapon))
                {
                    if (xEquipped != null)
                    {
                        xInfo = WeaponCodex.GetWeaponInfo(xEquipped.enType);
                    }
                    xInfoToCompare = WeaponCodex.GetWeaponInfo(xSelected.enType);
                    deniDifference = EquipmentInfo.GetItemComparison(xInfo, xInfoToCompare);
                }
                else if (xSelected.lenCategory.Contains(ItemCodex.ItemCategories.Hat))
                {
                    if (xEquipped != null)
                    {
                        xInfo = HatCodex.GetHatInfo(xEquipped.enType);
                    }
                    xInfoToCompare = HatCodex.GetHatInfo(xSelected.enType);
                    deniDifference = EquipmentInfo.GetItemComparison(xInfo, xInfoToCompare);
                    HatInfo xSelectedHat = (HatInfo)xInfoToCompare;

                    // For a hat flagged bDoubleSlot, the local player's current facegear (not
                    // xOwner's) is folded into the difference through AddFacegearToComparison;
                    // xHatOnPortrait stays null when no facegear is worn.
                    if (xSelectedHat.bDoubleSlot)
                    {
                        EquipmentInfo xHatOnPortrait = null;
                        if (Program.GetTheGame().xLocalPlayer.xEquipment.xFacegear != null)
                            xHatOnPortrait = FacegearCodex.GetHatInfo(Program.GetTheGame().xLocalPlayer.xEquipment.xFacegear.xItemDescription.enType);

                        EquipmentInfo.AddFacegearToComparison(deniDifference, xHatOnPortrait);
                    }
                }
                else if (xSelected.lenCategory.Contains(ItemCodex.ItemCategories.Facegear))
                {
                    if (xEquipped != null)
                    {
                        // The equipped item compared here can be a hat, and its stats then come
                        // from HatCodex instead of FacegearCodex.
                        if (xEquipped.lenCategory.Contains(ItemCodex.ItemCategories.Hat))
                            xInfo = HatCodex.GetHatInfo(xEquipped.enType);
                        else
                            xInfo = FacegearCodex.GetHatInfo(xEquipped.enType);
                    }

                    //xSelected must be in the facegear category at this point.
                    xInfoToCompare = FacegearCodex.GetHatInfo(xSelected.enType);
                    deniDifference = EquipmentInfo.GetItemComparison(xInfo, xInfoToCompare);
                }
                else if (xSelected.lenCategory.Contains(ItemCodex.ItemCategories.Shield))
                {
                    if (xEquipped != null)
                    {
                        xInfo = EquipmentCodex.GetShieldInfo(xEquipped.enType);
                    }
                    xInfoToCompare = EquipmentCodex.GetShieldInfo(xSelected.enType);
                    deniDifference = EquipmentInfo.GetItemComparison(xInfo, xInfoToCompare);
                }
                else if (xSelected.lenCategory.Contains(ItemCodex.ItemCategories.Armor))
                {
                    if (xEquipped != null)
                    {
                        xInfo = EquipmentCodex.GetArmorInfo(xEquipped.enType);
                    }
                    xInfoToCompare = EquipmentCodex.GetArmorInfo(xSelected.enType);
                    deniDifference = EquipmentInfo.GetItemComparison(xInfo, xInfoToCompare);

                }
                else if (xSelected.lenCategory.Contains(ItemCodex.ItemCategories.Shoes))
                {
                    if (xEquipped != null)
                    {
                        xInfo = EquipmentCodex.GetShoesInfo(xEquipped.enType);
                    }
                    xInfoToCompare = EquipmentCodex.GetShoesInfo(xSelected.enType);
                    deniDifference = EquipmentInfo.GetItemComparison(xInfo, xInfoToCompare);
                }
                else if (xSelected.lenCategory.Contains(ItemCodex.ItemCategories.Accessory))
                {
                    if (xEquipped != null)
                    {
                        xInfo = EquipmentCodex.GetAccessoryInfo(xEquipped.enType);
                    }
                    xInfoToCompare = EquipmentCodex.GetAccessoryInfo(xSelected.enType);
                    deniDifference = EquipmentInfo.GetItemComparison(xInfo, xInfoToCompare);
                }
                #endregion

                #region Set Strings
                // Each difference value is added onto the local player's base stat to get the
                // value shown after the change.
                if (deniDifference != null)
                {
                    String sStr = "";
                    foreach (KeyValuePair<EquipmentInfo.StatEnum, int> kvPair in deniDifference)
                    {

                        // Base 20 with a difference of +5 gives old 20 and new 25, a green line
                        // "<stat>:25 (+5)" and an equip line "<stat>: 20 (-5)".
                        int iOldVal = Program.GetTheGame().xLocalPlayer.xEntity.xBaseStats.GetStatByEnum(kvPair.Key);
                        int iNewVal = iOldVal + kvPair.Value;
                        // With bAlreadyEquipped, both values are lowered by the difference, so
                        // base 20 and +5 give old 15 and new 20.
                        if (bAlreadyEquipped)
                        {
                            iOldVal -= kvPair.Value;
                            iNewVal -= kvPair.Value;
                        }
                        Program.GetTheGame();
                        // Comparing an item with the same item type shows no change: the new value
                        // is forced to the old one, giving "+0" in white.
                        if (xInfo != null && xInfo.enItemType == xInfoToCompare.enItemType)
                            iNewVal = iOldVal;

                        sStr = "";
                        // Zero counts as non-negative and gets a "+" sign.
                        if (iNewVal - iOldVal >= 0)
                        {
                            sStr = "+";
                        }


                        String sKeyAsString = EquipmentInfo.StatEnumAsString(kvPair.Key);

                        // Stats whose name is "NoDisplay" produce no line in either list.
                        if (sKeyAsString == "NoDisplay")
                            continue;

                        sStr = sKeyAsString + ":" + iNewVal + " (" + sStr + (iNewVal - iOldVal) + ")";

                        // Green for a gain, red for a loss, white for no change.
                        Microsoft.Xna.Framework.Color cColor = new Microsoft.Xna.Framework.Color(141, 255, 110);
                        if (iNewVal - iOldVal < 0)
                        {
                            cColor = new Microsoft.Xna.Framework.Color(255, 119, 119);
                        }
                        else if (iNewVal - iOldVal == 0)
                        {
                            cColor = Microsoft.Xna.Framework.Color.White;
                        }
                        lxStatChanges.Add(new ColoredString(sStr, cColor));
                        lxEquipStats.Add(new ColoredString(EquipmentInfo.StatEnumAsString(kvPair.Key) + ": " + iOldVal + " (" + (-kvPair.Value) + ")", Microsoft.Xna.Framework.Color.White));
                    }

                    this.deniDifference = deniDifference;
                }
                #endregion

                #region Set Special Effect Strings
                //Only set the special effect strings if the item is actually comparable.
                if (xInfoToCompare != null)
                {
                    // Each incoming effect adds one line with the same library label, and only the
                    // color differs; an effect repeated in the list adds a repeated line.
                    List<EquipmentInfo.SpecialEffect> lenIncomingEffects = xInfoToCompare.lenSpecialEffects;
                    List<EquipmentInfo.SpecialEffect> lenCurrentEffects;
                    if (xInfo != null)
                        lenCurrentEffects = xInfo.lenSpecialEffects;
                    else
                        lenCurrentEffects = new List<EquipmentInfo.SpecialEffect>();

                    for (int i = 0; i < lenIncomingEffects.Count; ++i)
                    {
                        Microsoft.Xna.Framework.Color clCol = new Microsoft.Xna.Framework.Color(141, 255, 110);
                        // Effects already on the equipped item are drawn white and set
                        // bKeepEffect; new ones stay green.
                        if (lenCurrentEffects.Contains(lenIncomingEffects[i]))
                        {
                            clCol = Microsoft.Xna.Framework.Color.White;
                            bool bMoreSpace = FontManager.dsxCategoryFonts.ContainsKey("InMenuDescription");
                            bMoreSpace = false;

                            lxStatChanges.Add(new ColoredString(bMoreSpace ? Program.game.MiscTextLibrary_GetText_English("Menus", "InGameMenu_LeftInfo_SpecialEffect") : CAS.GetLibraryText("Menus", "InGameMenu_LeftInfo_SpecialEffect"), clCol));
                            this.bKeepEffect = true;
                        }
                        else
                        {
                            bool bMoreSpace = FontManager.dsxCategoryFonts.ContainsKey("InMenuDescription");
                            bMoreSpace = false;
                            lxStatChanges.Add(new ColoredString(bMoreSpace ? Program.game.MiscTextLibrary_GetText_English("Menus", "InGameMenu_LeftInfo_SpecialEffect") : CAS.GetLibraryText("Menus", "InGameMenu_LeftInfo_SpecialEffect"), clCol));

                        }
                    }

                    // Effects on the equipped item that the selected item lacks are added in red,
                    // after all the incoming lines.
                    for (int i = 0; i < lenCurrentEffects.Count; ++i)
                    {
                        Microsoft.Xna.Framework.Color cleCol = new Microsoft.Xna.Framework.Color(255, 119, 119);
                        if (!lenIncomingEffects.Contains(lenCurrentEffects[i]))
                        {
                            lxStatChanges.Add(new ColoredString(CAS.GetLibraryText("Menus", "InGameMenu_LeftInfo_SpecialEffect"), cleCol));
                        }
                    }

                }
                #endregion
            }


            /// <summary>
            /// True only when something is equipped, a difference exists, no effects are listed as
            /// gained and no stat difference is positive. {-3, 0} gives true, {-3, +1} gives false,
            /// and an empty difference gives true.
            /// </summary>
            public bool IsObjectivelyWorse()
            {
                // With no equipped item or no computed difference there is nothing to compare, so
                // the result is false.
                if (xEquippedItem == null || deniDifference == null)
                    return false;

                //Special effects are (positive) value judgements.
                //Worse shape must not defy this.
                if (lenGainedEffects.Count > 0)
                {
                    return false;
                }

                //Stat comparisons are all negative or zero.
                //Better shape makes it so that you can't find a single negative stat change.
                //Insta-fail if anything is positive.
                //If something is negative, then that's grounds for optimizing, sure, but it doesn't necessarily disqualify the accessory.
                //Something like status chance negative is not defendable.
                bool bBetter = false;
                // A single positive value is enough to make the result false, whatever the
                // negatives are.
                foreach (KeyValuePair<EquipmentInfo.StatEnum, int> kvPair in deniDifference)
                {
                    if (kvPair.Value > 0)
                    {
                        bBetter = true;
                    }
                }

                return !bBetter;
            }
        }

    }
}
