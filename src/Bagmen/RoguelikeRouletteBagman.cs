/*
 * Runs a roguelike roulette. A pool of prize items is shown as fixed icons around a display
 * object, while one extra render component cycles through the pool. Update is a small state
 * machine: idle rotation, a spin that gradually slows, then a delay that awards the item showing
 * when the spin stopped. Instruction 0 starts a spin and raises a static per-floor spin count;
 * that count both raises the gold cost and makes Update run extra passes. InitDisplay and the
 * roulette position must be set before AddItemToPool, and the pool must be non-empty before Update
 * runs, because the index is taken modulo its count. The GetGood helpers turn the casino display
 * prizes into real equipment taken from the treasures of deeper floors.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Bagmen
{
    public class RoguelikeRouletteBagman : Bagman
    {
        // Properties.
        public List<ItemCodex.ItemTypes> lenItemsToWin = new List<ItemCodex.ItemTypes>();
        public StaticEnvironment xDisplay;
        public StaticRenderComponent rcCurrentRouletteItem;
        public Vector2 v2RouletteItemPosition;

        public int iCounter;
        /// <summary>
        /// After a win the state becomes -1, which no branch of Update handles, so the roulette
        /// stays still until instruction 0 sets state 1 again.
        /// </summary>
        public int iState = 0; // 0 -> idle; 1 -> spin; 2 -> winning delay;
        public int iDisplayIndex;
        /// <summary>
        /// Updates since the spinning item last changed.
        /// </summary>
        private int iHelpCounter;
        /// <summary>
        /// Static, so it is shared by every roulette; nothing in this class resets it.
        /// </summary>
        public static int SpunThisFloor;
        /// <summary>
        /// Set while Update calls itself, so the extra passes do not start further passes.
        /// </summary>
        private bool bUpdateGuard;

        // Logical methods.
        public static int GetGoldCost()
        {
            // The base part rounds down to a multiple of 50, and each spin already made this floor
            // adds a surcharge that grows every third floor. On floor 4 with one earlier spin: 50
            // + 5.66*50 = 332.8 gives 300, plus (50 + 50*1)*1 = 100, for 400.
            return ((int)((50.0 + Math.Pow(CAS.RogueLikeSession.iCurrentFloor, 1.25)*50.0)))/50*50 + (50+(50*(CAS.RogueLikeSession.iCurrentFloor/3)))*RoguelikeRouletteBagman.SpunThisFloor;
        }

        public static int GetEssenceCost()
        {
            // Integer division: floors below 4 cost 1, and floors 4 to 7 cost 2.
            return 1+CAS.RogueLikeSession.iCurrentFloor/4;
        }

        public void InitDisplay(StaticEnvironment xDisplay)
        {
            this.xDisplay = xDisplay;
        }

        public void AddItemToPool(ItemCodex.ItemTypes enItem)
        {
            this.lenItemsToWin.Add(enItem);

            // The first item added also creates the spinning item render at
            // v2RouletteItemPosition, which must already be set.
            if (this.rcCurrentRouletteItem == null)
            {
                Texture2D txTexture = ItemCodex.GetItemDescription(enItem).txDisplayImage;
                this.rcCurrentRouletteItem = new StaticRenderComponent(txTexture, new TransformComponent(this.v2RouletteItemPosition));
                Program.game.xRenderMaster.RegisterSortedRenderComponent(this.rcCurrentRouletteItem);
                this.rcCurrentRouletteItem.fVirtualHeight = 1f;
                Program.game.xRenderMaster.RegisterSortedRenderComponent(this.rcCurrentRouletteItem);
            }

            // Fixed icon slots relative to the display. The first item, and any item past the
            // fifth, uses the default offset; items two to five take the four corners of one
            // rectangle.
            Vector2 v2Offset = new Vector2(-5f, -30f);
            if (this.lenItemsToWin.Count == 2)
            {
                v2Offset = new Vector2(11f, -17f);
            }
            else if (this.lenItemsToWin.Count == 3)
            {
                v2Offset = new Vector2(-16f, -17f);
            }
            else if (this.lenItemsToWin.Count == 4)
            {
                v2Offset = new Vector2(-16f, -46f);
            }
            else if (this.lenItemsToWin.Count == 5)
            {
                v2Offset = new Vector2(11f, -46f);
            }

            Texture2D txDisplayItem = ItemCodex.GetItemDescription(enItem).txDisplayImage;

            // Each icon is placed at the display's position, so InitDisplay must run first.
            StaticRenderComponent rcDisplayIcon = new StaticRenderComponent(txDisplayItem, new TransformComponent(this.xDisplay.xTransform.v2Pos));
            Program.game.xRenderMaster.RegisterSortedRenderComponent(rcDisplayIcon);
            rcDisplayIcon.fVirtualHeight = 1f;
            rcDisplayIcon.v2OffsetRenderPos = v2Offset;
            Program.game.xRenderMaster.RegisterSortedRenderComponent(rcDisplayIcon);
        }

        public override void OnAdd()
        {
        }

        public void SetNewItemOnDisplay(ItemCodex.ItemTypes enItem, bool bWithSound = false)
        {
            // Setting the offset to the texture centre centres items of any size on the roulette
            // position.
            this.rcCurrentRouletteItem.txTexture = ItemCodex.GetItemDescription(enItem).txDisplayImage;
            this.rcCurrentRouletteItem.v2Offset = Utility.PointToVector2(this.rcCurrentRouletteItem.txTexture.Bounds.Center);
        }

        public override void Update()
        {
            this.iCounter++;
            if (this.iState == 0)
            {
                // While idle, the shown item steps forward every 40 updates, and the current item
                // is reapplied on every update.
                int iChangeIntervals = 40;
                if (this.iCounter % iChangeIntervals == 0)
                {
                    this.iDisplayIndex = (this.iDisplayIndex + 1) % this.lenItemsToWin.Count;
                }
                this.SetNewItemOnDisplay(this.lenItemsToWin[this.iDisplayIndex], false);
            }
            else if (this.iState == 1)
            {
                this.iHelpCounter++;

                int iChangeIntervals;
                // The spin steps once every 6 updates until iCounter reaches 180. After that the
                // gap grows by one update for every 6 counted; at 240 the gap is 6 + 10 = 16.
                if (this.iCounter < 180)
                {
                    iChangeIntervals = 6;
                }
                else
                {
                    iChangeIntervals = 6 + ((this.iCounter - 180) / 6);
                }


                if (this.iHelpCounter >= iChangeIntervals)
                {
                    this.iHelpCounter = 0;
                    this.iDisplayIndex = (this.iDisplayIndex + 1) % this.lenItemsToWin.Count;
                    this.SetNewItemOnDisplay(this.lenItemsToWin[this.iDisplayIndex], true);
                    CAS.SoundSystem.PlayInterfaceCue("Menu_Move");
                }

                // The spin ends once the gap reaches 60, which happens from iCounter 504 on.
                // iCounter then restarts from the updates already waited since the last step, so
                // the award comes 61 minus that many updates later.
                if (iChangeIntervals >= 60)
                {
                    this.iState = 2;
                    this.iCounter = this.iHelpCounter;

                }

            }
            else if (this.iState == 2)
            {
                // The prize is whichever pool item the spin stopped on.
                if (this.iCounter == 61)
                {
                    // AWARD ITEM!
                    ItemCodex.ItemTypes enObject = this.lenItemsToWin[this.iDisplayIndex];

                    ItemCodex.ItemTypes enItem = this.lenItemsToWin[this.iDisplayIndex];
                    switch (enItem)
                    {
                        // These four prizes go through the shop's special-purchase handling
                        // instead of a normal pickup.
                        case ItemCodex.ItemTypes._Special_GoldSkillPointPickup:
                        case ItemCodex.ItemTypes._ArcadiaBlessings_ThreeTalents:
                        case ItemCodex.ItemTypes._Special_TalentOrbPickup:
                        case ItemCodex.ItemTypes._KeyItem_TimeshiftCrystal:
                            {
                                ShadierMerchantInRoguelikeBagman.HandleUnusualItemBuy(enItem);
                            }
                            break;

                        // A casino display prize stands for a category. A real item is chosen and
                        // picked up, and enObject is replaced so the item-get display shows that
                        // item.
                        case ItemCodex.ItemTypes._Special_GoodWeaponCasinoDisplay:
                            {
                                ItemCodex.ItemTypes enNewWeapon = RoguelikeRouletteBagman.GetGoodWeapon();
                                enObject = enNewWeapon;
                                Program.game._Item_PickUp(enNewWeapon, CAS.LocalPlayer, true);
                            }
                            break;

                        case ItemCodex.ItemTypes._Special_GoodArmorCasinoDisplay:
                            {
                                ItemCodex.ItemTypes enNewArmor = RoguelikeRouletteBagman.GetGoodArmor();
                                enObject = enNewArmor;
                                Program.game._Item_PickUp(enNewArmor, CAS.LocalPlayer, true);
                            }
                            break;

                        case ItemCodex.ItemTypes._Special_GoodAccessoryCasinoDisplay:
                            {
                                ItemCodex.ItemTypes enNewAccessory = RoguelikeRouletteBagman.GetGoodAccessory();
                                enObject = enNewAccessory;
                                Program.game._Item_PickUp(enNewAccessory, CAS.LocalPlayer, true);
                            }
                            break;

                        default:
                            {
                                Program.game._Item_PickUp(enItem, CAS.LocalPlayer, true);
                            }
                            break;
                    }



                    // For the four special prizes and the default case, enObject still holds the
                    // pool item itself.
                    Program.game._Item_CreateItemGetWatcher(CAS.LocalPlayer, enObject);
                }

                // Reaching 200 ends the win delay and leaves the roulette in state -1.
                if (this.iCounter == 200)
                {
                    this.iState = -1;
                    this.iCounter = 0;
                }
            }

            // Extra passes speed everything up after repeated spins. From 3 spins, one more pass
            // runs whenever iCounter is even at this check; from 5 spins, a second extra pass runs
            // every update, so up to three passes run per update.
            if (!this.bUpdateGuard)
            {
                if (SpunThisFloor >= 3 && this.iCounter%2 == 0)
                {
                    this.bUpdateGuard = true;
                    this.Update();
                    this.bUpdateGuard = false;
                }
                if (SpunThisFloor >= 5)
                {
                    this.bUpdateGuard = true;
                    this.Update();
                    this.bUpdateGuard = false;
                }
            }
        }

        /// <summary>
        /// Picks a weapon from treasures two to four floors deeper, favouring the player's
        /// estimated preferred stat and avoiding the category of the weapon currently held.
        /// </summary>
        public static ItemCodex.ItemTypes GetGoodWeapon()
        {
            ItemCodex.ItemTypes enItem = ItemCodex.ItemTypes.Null;
            EquipmentInfo.StatEnum enStat = CAS.LocalPlayer.xEquipment.EstimatePreferredStat();
            List<ItemCodex.ItemTypes> lenAllItems = CAS.RogueLikeSession.GetAllTreasuresFromFloors(CAS.RogueLikeSession.iCurrentFloor + 2, CAS.RogueLikeSession.iCurrentFloor + 4, enStat);
            WeaponInfo.WeaponCategory enCurrentCategory = CAS.LocalPlayer.xEquipment.xBufferWeapon == null ? WeaponInfo.WeaponCategory.Undefined : CAS.LocalPlayer.xEquipment.xBufferWeapon.enWeaponCategory;
            // Shuffled with randNonSynched, so ties in the first pass and the pick in the second
            // pass depend on that shuffle.
            lenAllItems = Utility.RandomizeList(lenAllItems, RogueLikeMode.randNonSynched);
            foreach (ItemCodex.ItemTypes enCandidate in lenAllItems)
            {
                // First find a good one that's not the same weapon type to change it up a bit.
                WeaponInfo xInfo = WeaponCodex.GetWeaponInfo(enCandidate);
                // A candidate replaces the current pick only if it gives more of the preferred
                // stat.
                if (xInfo != null && 
                    enStat != EquipmentInfo.StatEnum.MATK && 
                    xInfo.enWeaponCategory != enCurrentCategory && 
                    xInfo.GetStatChange(enStat) > (enItem == ItemCodex.ItemTypes.Null ? 0 : WeaponCodex.GetWeaponInfo(enItem).GetStatChange(enStat)))
                {
                    enItem = enCandidate;
                }
            }

            // Second pass: keeps the last weapon of a different category in shuffled order,
            // whatever its stat. When the preferred stat is MATK neither pass accepts any
            // candidate, and the fixed fallback is returned.
            if (enItem == ItemCodex.ItemTypes.Null)
            {
                // Then find a good an acceptable one weapon if nothing was found.
                foreach (ItemCodex.ItemTypes enCandidate in lenAllItems)
                {
                    WeaponInfo xInfo = WeaponCodex.GetWeaponInfo(enCandidate);
                    if (xInfo != null && 
                        enStat != EquipmentInfo.StatEnum.MATK && 
                        xInfo.enWeaponCategory != enCurrentCategory)
                    {
                        enItem = enCandidate;
                    }
                }
            }

            if (enItem == ItemCodex.ItemTypes.Null)
            {
                // The outcome is the normal weapon.
                enItem = ItemCodex.ItemTypes._OneHanded_WoodenLeg;
            }

            return enItem;
        }

        /// <summary>
        /// Same approach for armor over floors two to five deeper, with no category rule.
        /// </summary>
        public static ItemCodex.ItemTypes GetGoodArmor()
        {
            ItemCodex.ItemTypes enItem = ItemCodex.ItemTypes.Null;
            EquipmentInfo.StatEnum enStat = CAS.LocalPlayer.xEquipment.EstimatePreferredStat();
            List<ItemCodex.ItemTypes> lenAllItems = CAS.RogueLikeSession.GetAllTreasuresFromFloors(CAS.RogueLikeSession.iCurrentFloor + 2, CAS.RogueLikeSession.iCurrentFloor + 5, enStat);
            lenAllItems = Utility.RandomizeList(lenAllItems, RogueLikeMode.randNonSynched);
            foreach (ItemCodex.ItemTypes enCandidate in lenAllItems)
            {
                EquipmentInfo xInfo = EquipmentCodex.GetArmorInfo(enCandidate);
                if (xInfo != null && xInfo.GetStatChange(enStat) > (enItem == ItemCodex.ItemTypes.Null ? 0 : EquipmentCodex.GetArmorInfo(enItem).GetStatChange(enStat)))
                {
                    enItem = enCandidate;
                }
            }

            // The fallback pass uses a fresh list, not shuffled here, filtered for DarkResist from
            // three to five floors deeper, and keeps the last armor in it.
            lenAllItems = CAS.RogueLikeSession.GetAllTreasuresFromFloors(CAS.RogueLikeSession.iCurrentFloor + 3, CAS.RogueLikeSession.iCurrentFloor + 5, EquipmentInfo.StatEnum.DarkResist);
            if (enItem == ItemCodex.ItemTypes.Null)
            {
                foreach (ItemCodex.ItemTypes enCandidate in lenAllItems)
                {
                    EquipmentInfo xInfo = EquipmentCodex.GetArmorInfo(enCandidate);
                    if (xInfo != null)
                    {
                        enItem = enCandidate;
                    }
                }
            }

            if (enItem == ItemCodex.ItemTypes.Null)
            {
                // The outcome is the normal armor.
                enItem = ItemCodex.ItemTypes._Armor_WarriorArmor;
            }

            return enItem;
        }

        /// <summary>
        /// Same as the armor pick but for accessories; here the fallback pass reuses the shuffled
        /// list and keeps its last accessory.
        /// </summary>
        public static ItemCodex.ItemTypes GetGoodAccessory()
        {
            ItemCodex.ItemTypes enItem = ItemCodex.ItemTypes.Null;
            EquipmentInfo.StatEnum enStat = CAS.LocalPlayer.xEquipment.EstimatePreferredStat();
            List<ItemCodex.ItemTypes> lenAllItems = CAS.RogueLikeSession.GetAllTreasuresFromFloors(CAS.RogueLikeSession.iCurrentFloor + 2, CAS.RogueLikeSession.iCurrentFloor + 5, enStat);
            lenAllItems = Utility.RandomizeList(lenAllItems, RogueLikeMode.randNonSynched);
            foreach (ItemCodex.ItemTypes enCandidate in lenAllItems)
            {
                EquipmentInfo xInfo = EquipmentCodex.GetAccessoryInfo(enCandidate);
                if (xInfo != null && xInfo.GetStatChange(enStat) > (enItem == ItemCodex.ItemTypes.Null ? 0 : EquipmentCodex.GetAccessoryInfo(enItem).GetStatChange(enStat)))
                {
                    enItem = enCandidate;
                }
            }

            if (enItem == ItemCodex.ItemTypes.Null)
            {
                foreach (ItemCodex.ItemTypes enCandidate in lenAllItems)
                {
                    EquipmentInfo xInfo = EquipmentCodex.GetAccessoryInfo(enCandidate);
                    if (xInfo != null)
                    {
                        enItem = enCandidate;
                    }
                }
            }

            if (enItem == ItemCodex.ItemTypes.Null)
            {
                // The outcome is the normal accessory.
                enItem = ItemCodex.ItemTypes._Accessory_SkullRing;
            }

            return enItem;
        }

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                // A random negative start of 0 to 29 updates lengthens the fast phase, so the item
                // the spin stops on varies.
                this.iCounter = -RogueLikeMode.randNonSynched.Next(30);
                this.iState = 1;
                // Raises the next spin's gold cost and the number of extra Update passes.
                RoguelikeRouletteBagman.SpunThisFloor++;

                if (CAS.RecordingReplay != null)
                {
                    // The replay stores instruction 1 with the index shown when the spin began, so
                    // playback starts from the same item.
                    CAS.RecordingReplay.RecordRunInstructionOnBagman(byID, 1, (byte)this.iDisplayIndex);
                }
            }
            else if (byInstructionID == 1)
            {
                // Playback path: restore the starting index, then start the spin the same way
                // instruction 0 does.
                this.iDisplayIndex = (int)afParams[0];
                this.OnInstruction(0);
            }
        }
    }
}
