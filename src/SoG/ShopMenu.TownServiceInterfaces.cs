/*
 * Per-frame input handlers for several town service menus of ShopMenu, plus a starter for paged
 * Steam leaderboard downloads used by the cinema menu. Each handler reads pressed flags from a
 * LocalInputHelper and moves a cursor (the shared iShopPosition and iScrollOffset, or fields of
 * its own sub-menu object), wrapping or clamping it. It plays interface cues and, on Action or
 * MenuBack, applies a purchase or transfer to the local player's data. It then leaves through
 * TransitionTo, ExitShop or by setting iOpenCloseCounter to -1. Where a change must happen on the
 * host, a network client sends a request message instead of changing the world itself.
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
        /// <summary>
        /// Picks the public or the friends leaderboard from the menu type and starts two Steam
        /// downloads: the next page of 18 entries and the local user's own entry. The results
        /// arrive later through the call results stored on xSteamData; this method only starts the
        /// requests and raises the fetching flags. If the leaderboard handle is not in
        /// dsxLeaderboards, nothing happens: no flag is set and the page counter does not advance.
        /// </summary>
        private void Cinema_DownloadMoreEntries(ShopType enMenu)
        {
            String sLeaderboardName = "replays_public06";
            // Any menu type other than Cinema_Friends reads the public board.
            if (enMenu == ShopType.Cinema_Friends)
            {
                sLeaderboardName = "replays_friends06";
            }
            if (SteamworksMan.xSteamData.dsxLeaderboards.ContainsKey(sLeaderboardName))
            {
                this.xCinemaMenu.bFetchingOnlineReplays = true;

                // Cleared before the new requests are issued, so the flag reads false while these
                // downloads are pending.
                SteamworksMan.xSteamData.bLeaderBoardsDownloaded = false;
                // The request scope must match the board chosen above: global for the public
                // board, friends for the friends board.
                Steamworks.ELeaderboardDataRequest enRequest = Steamworks.ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal;
                if (enMenu == ShopType.Cinema_Friends)
                {
                    enRequest = Steamworks.ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends;
                }
                Steamworks.SteamLeaderboard_t xTopScoresLeaderboard = SteamworksMan.xSteamData.dsxLeaderboards[sLeaderboardName];

                // The total entry count of the board is stored on the main menu data alongside the
                // page that is being fetched.
                Program.game.xGlobalData.xMainMenuData.iTotalEntriesInCurrentLeaderboard = Steamworks.SteamUserStats.GetLeaderboardEntryCount(xTopScoresLeaderboard);


                // The Steam range is inclusive, so start to start + 17 is exactly 18 rows. If
                // iLowestSteamSearchResult holds 1, rows 1 to 18 are requested, and after the
                // increment at the end of this method the next call asks for 19 to 36.
                SteamworksMan.xSteamData.callLeaderboardScoresDownloaded.Set(
                            Steamworks.SteamUserStats.DownloadLeaderboardEntries(xTopScoresLeaderboard, enRequest, this.xCinemaMenu.iLowestSteamSearchResult, this.xCinemaMenu.iLowestSteamSearchResult + 18 - 1), null);

                // DownloadLeaderboardEntriesForUsers takes an array of IDs, so the local user's ID
                // is wrapped in a one-element array and the count passed is 1.
                Steamworks.CSteamID[] axSelfAsAnArray = new Steamworks.CSteamID[]
                {
                    SteamworksMan.xSteamData.xSteamID,
                };
                SteamworksMan.xSteamData.callCurrentUserLeaderboardScoreDownloaded.Set(Steamworks.SteamUserStats.DownloadLeaderboardEntriesForUsers(xTopScoresLeaderboard, axSelfAsAnArray, 1), null);

                Program.game.xGlobalData.xMainMenuData.bFetchingSteamHighScores = true;

                // Advances by the same page size used in the range above. Changing one of the two
                // 18s without the other would make pages overlap or skip rows.
                this.xCinemaMenu.iLowestSteamSearchResult += 18;
            }
        }

        /// <summary>
        /// Lets the player pick one of the eggs listed in lenOwnedEggs for the hatchery slot
        /// byEggSlot. Up and Down wrap around both ends of the list, and the scroll offset keeps
        /// the cursor inside a five-row window. Action places the chosen egg and closes the menu;
        /// MenuBack closes it without placing anything.
        /// </summary>
        private void ArcadiaEggPlacement(LocalInputHelper xInputMenu)
        {
            SoundSystem xTheSS = Program.GetTheGame().xSoundSystem;
            bool bChange = false;
            if (xInputMenu.Up.bPressed)
            {
                bChange = true;
                this.iShopPosition--;
                if (this.iShopPosition < 0)
                {
                    // Moving up from the first egg wraps to the last one.
                    this.iShopPosition = this.xArcadiaHatcheryMenu.lenOwnedEggs.Count - 1;
                }
            }
            if (xInputMenu.Down.bPressed)
            {
                this.iShopPosition++;
                if (this.iShopPosition >= this.xArcadiaHatcheryMenu.lenOwnedEggs.Count)
                {
                    // Moving down from the last egg wraps to the first one.
                    this.iShopPosition = 0;
                }
                bChange = true;
            }
            if (bChange)
            {
                xTheSS.PlayInterfaceCue("Menu_Move");
                // Keeps the cursor inside rows iScrollOffset to iScrollOffset + 4. Example: cursor
                // moves to 7 while the offset is 2; since 2 <= 7 - 5, the offset becomes 3 and
                // rows 3 to 7 are shown. Moving above the window sets the offset to the cursor. A
                // wrap from 0 to the last egg jumps the offset to Count - 5 in the same way.
                if (this.iScrollOffset <= this.iShopPosition - 5)
                {
                    this.iScrollOffset = this.iShopPosition - 4;
                }
                else if (this.iScrollOffset > this.iShopPosition)
                {
                    this.iScrollOffset = this.iShopPosition;
                }
            }
            if (xInputMenu.Action.bPressed)
            {
                // Any role other than network client places the egg locally, but only if an
                // ArcadiaBagman entity exists; without one nothing is placed, yet the cue plays
                // and the menu still closes below.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    Bagmen.ArcadiaBagman xBagman = Program.game._EntityMaster_GetBagmanOfType<Bagmen.ArcadiaBagman>();
                    if (xBagman != null)
                    {
                        // The inventory item type is converted to the pet NPC type for the new
                        // egg. The egg is added to the local hatching list, and one egg item is
                        // then taken from the inventory.
                        PetEgg xNewPet = Program.game._RogueLike_CreatePetEgg(CAS.LocalPlayer, xArcadiaHatcheryMenu.byEggSlot, PetCodex.ItemTypeToNPC(xArcadiaHatcheryMenu.lenOwnedEggs[this.iShopPosition]));
                        CAS.LocalRogueLikeData.lxPersonallyHatchingEggs.Add(xNewPet);
                        CAS.LocalPlayer.xInventory.RemoveItem(xArcadiaHatcheryMenu.lenOwnedEggs[this.iShopPosition], 1);
                    }
                }
                else
                {
                    // A client sends a request instead of placing the egg. The fields are written
                    // in a fixed order: the code, the sub-instruction, the NPC type as an int and
                    // the slot byte. The receiver has to read them in that same order. The
                    // client's inventory is not changed here.
                    OutMessage xMessage = Program.game._Network_CreateMessage(NetworkMessageType.NotCommandOwner, true);
                    xMessage.Write(NetworkMessage.AltCoopCode.GetPetRequest);
                    xMessage.Write((byte)Bagmen.ArcadiaBagman.SubInstruction.PlacePetEgg);
                    xMessage.Write((int)PetCodex.ItemTypeToNPC(xArcadiaHatcheryMenu.lenOwnedEggs[this.iShopPosition]));
                    xMessage.Write(xArcadiaHatcheryMenu.byEggSlot);
                    Program.game._Network_SendMessage(xMessage, SequenceChannel.StateStuff_4, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                }
                // Both the local and the client path end the same way, with the same close signal
                // used by MenuBack.
                xTheSS.PlayInterfaceCue("EquipGear");
                this.iOpenCloseCounter = -1;
            }

            if (xInputMenu.MenuBack.bPressed)
            {
                this.iOpenCloseCounter = -1;
                xTheSS.PlayInterfaceCue("Menu_Cancel");
            }
        }

        /// <summary>
        /// Moves a cursor over lxBadgeRenders laid out as a grid of 7 columns, indexed row * 7 +
        /// column. Up and Down move one row, wrapping to the same column at the other end and
        /// clamping to the last badge when the last row is short. Left and Right wrap within the
        /// current row. The scroll offset is counted in rows and keeps five rows visible. Only
        /// MenuBack leaves; there is no Action handling.
        /// </summary>
        private void PinInterface(LocalInputHelper xInputMenu)
        {
            SoundSystem xTheSS = Program.GetTheGame().xSoundSystem;
            int iWas = this.iShopPosition;
            if (xInputMenu.Up.bPressed)
            {
                this.iShopPosition -= 7;
                if (this.iShopPosition < 0)
                {
                    // Wrapping up to the last row. (pos + 7) % 7 recovers the column from the
                    // negative value, and (Count / 7) * 7 is the first index of the last row.
                    // Example with 17 badges (last row 14 to 16): from 2, -5 becomes column 2 + 14
                    // = 16. From 5, -2 becomes 5 + 14 = 19, which is past the end and is clamped
                    // to 16.
                    this.iShopPosition = (this.iShopPosition + 7) % 7 + (this.xPinMenu.lxBadgeRenders.Count / 7) * 7;
                    if (this.iShopPosition >= this.xPinMenu.lxBadgeRenders.Count)
                    {
                        this.iShopPosition = this.xPinMenu.lxBadgeRenders.Count - 1;
                    }
                }
            }
            else if (xInputMenu.Down.bPressed)
            {
                this.iShopPosition += 7;
                if (this.iShopPosition >= this.xPinMenu.lxBadgeRenders.Count)
                {
                    // (Count / 7 + 1) * 7 is one full row past the last row's start. Example with
                    // 17 badges, so the limit is 21: from 12, 19 is below 21 and lands past the
                    // short last row, so it clamps to 16. From 16, 23 is at least 21, so it wraps
                    // to 23 % 7 = 2, the same column in the top row.
                    if (this.iShopPosition >= (this.xPinMenu.lxBadgeRenders.Count / 7 + 1) * 7)
                    {
                        this.iShopPosition = this.iShopPosition % 7;
                    }
                    else
                    {
                        this.iShopPosition = this.xPinMenu.lxBadgeRenders.Count - 1;
                    }
                }
            }
            if (xInputMenu.Right.bPressed)
            {
                // Column 6 wraps to column 0 of the same row by subtracting 6. In a short last row
                // the result may point past the end, so it is clamped to the last badge. Example
                // with 17 badges: from 16, 17 becomes 16 again.
                if (this.iShopPosition % 7 < 6)
                {
                    this.iShopPosition++;
                }
                else
                {
                    this.iShopPosition -= 6;
                }
                if (this.iShopPosition >= this.xPinMenu.lxBadgeRenders.Count)
                {
                    this.iShopPosition = this.xPinMenu.lxBadgeRenders.Count - 1;
                }
            }
            else if (xInputMenu.Left.bPressed)
            {
                if (this.iShopPosition % 7 > 0)
                {
                    this.iShopPosition--;
                }
                else
                {
                    // Column 0 wraps to column 6 of the same row. Example with 17 badges: from 14,
                    // 20 is past the end and clamps to 16.
                    this.iShopPosition += 6;
                }
                if (this.iShopPosition >= this.xPinMenu.lxBadgeRenders.Count)
                {
                    this.iShopPosition = this.xPinMenu.lxBadgeRenders.Count - 1;
                }
            }
            if (this.iShopPosition != iWas)
            {
                Program.game.xSoundSystem.PlayInterfaceCue("Menu_Move");
                // iMod is the cursor's row. Rows iScrollOffset to iScrollOffset + 4 stay visible,
                // so a row below that window pulls the offset down and a row above it pulls the
                // offset up to that row.
                int iMod = this.iShopPosition / 7;
                if (iMod > this.iScrollOffset + 4)
                {
                    this.iScrollOffset = iMod - 4;
                }
                else if (iMod < this.iScrollOffset)
                {
                    this.iScrollOffset = iMod;
                }
            }
            if (xInputMenu.MenuBack.bPressed)
            {
                this.TransitionTo(ShopType.PreMenu);
                xTheSS.PlayInterfaceCue("Menu_Cancel");
            }
        }

        /// <summary>
        /// Uses iShopPosition as the catalyst level, from 0 up to a cap set by world flags: 3 with
        /// the Level3 flag, otherwise 2 with Level2, otherwise 1. Right or Up raises it and Left or
        /// Down lowers it; it clamps instead of wrapping. Each change is applied at once through
        /// NewCatalystLevel. Action and MenuBack both leave and tell the ArcadiaBagman, if one
        /// exists, that the menu was exited.
        /// </summary>
        private void CatalystInterface(LocalInputHelper xInputMenu)
        {
            SoundSystem xTheSS = Program.GetTheGame().xSoundSystem;
            int iWas = this.iShopPosition;
            int iMax = 1;
            
            // Level3 is checked first, so a world holding both flags gets a cap of 3.
            if (CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID.Arcadia_CatalystLevel3))
            {
                iMax = 3;
            }
            else if (CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID.Arcadia_CatalystLevel2))
            {
                iMax = 2;
            }

            if (xInputMenu.Right.bPressed || xInputMenu.Up.bPressed)
            {
                // At the cap, or at 0 below, the press does nothing, so no cue plays and no level
                // is sent.
                if (this.iShopPosition < iMax)
                {
                    this.iShopPosition++;
                }
            }
            else if (xInputMenu.Left.bPressed || xInputMenu.Down.bPressed)
            {
                if (this.iShopPosition > 0)
                {
                    this.iShopPosition--;
                }
            }
         
            if (this.iShopPosition != iWas)
            {
                // A rise and a fall share Menu_Changed but get different second cues.
                if (this.iShopPosition > iWas)
                {
                    xTheSS.PlayInterfaceCue("Menu_Changed");
                    xTheSS.PlayInterfaceCue("Puzzle_solved");
                }
                else
                {
                    xTheSS.PlayInterfaceCue("Menu_Changed");
                    xTheSS.PlayInterfaceCue("Character_Deleted");
                }
                // The level is applied on every step, not on confirm, and the value from before
                // the menu opened is not restored, so leaving keeps the last level chosen. The
                // byte cast holds values 0 to 3.
                Program.game.NewCatalystLevel((byte)this.iShopPosition);
            }

            if (xInputMenu.Action.bPressed || xInputMenu.MenuBack.bPressed)
            {
                this.TransitionTo(ShopType.PreMenu);
                xTheSS.PlayInterfaceCue("Menu_Cancel");
                Bagmen.ArcadiaBagman xBagman = Program.game._EntityMaster_GetBagmanOfType<Bagmen.ArcadiaBagman>();
                if (xBagman != null)
                {
                    xBagman.ExitCatalystMenu();
                }
            }
        }

        /// <summary>
        /// Runs the pot-seed shop: a list of seeds with wrap-around navigation, a five-row scroll
        /// window, and buying on Action. The queue content is updated on every call, even while
        /// input is blocked. While a shake counter is above zero, all input is ignored and only one
        /// counter counts down per call, the can't-afford counter first.
        /// </summary>
        private void SeedMenuInterface(LocalInputHelper xInputMenu)
        {
            SoundSystem xTheSS = Program.GetTheGame().xSoundSystem;
            InGameMenu.xQueueContent.Update();
            // Both shake counters are set to 20 below, so a failed purchase blocks input for 20
            // calls.
            if (this.xSeedMenu.iCantAffordShake > 0)
            {
                this.xSeedMenu.iCantAffordShake--;
            }
            else if (this.xSeedMenu.iNoSeedsShake > 0)
            {
                this.xSeedMenu.iNoSeedsShake--;
            }
            else
            {
                int iOldPlaceInList = this.xSeedMenu.iPlaceInList;
                if (xInputMenu.Down.bPressed)
                {
                    if (this.xSeedMenu.iPlaceInList < this.xSeedMenu.lxDisplayList.Count - 1)
                    {
                        this.xSeedMenu.iPlaceInList++;
                        xTheSS.PlayInterfaceCue("Menu_Move");
                    }
                    else
                    {
                        // Pressing Down on the last seed wraps to the first.
                        this.xSeedMenu.iPlaceInList = 0;
                    }
                }
                if (xInputMenu.Up.bPressed)
                {
                    if (this.xSeedMenu.iPlaceInList > 0)
                    {
                        this.xSeedMenu.iPlaceInList--;
                    }
                    else
                    {
                        // Pressing Up on the first seed wraps to the last.
                        this.xSeedMenu.iPlaceInList = this.xSeedMenu.lxDisplayList.Count - 1;
                    }
                }
                if (iOldPlaceInList != this.xSeedMenu.iPlaceInList)
                {
                    xTheSS.PlayInterfaceCue("Menu_Move");
                    // The window covers rows iScrollOffset to iScrollOffset + 4. A wrap to the end
                    // moves the offset to Count - 5 through the second check.
                    if (this.xSeedMenu.iPlaceInList < this.iScrollOffset)
                    {
                        this.iScrollOffset = this.xSeedMenu.iPlaceInList;
                    }
                    if (this.xSeedMenu.iPlaceInList > this.iScrollOffset + 4)
                    {
                        this.iScrollOffset = this.xSeedMenu.iPlaceInList - 4;
                    }
                }
                // Read on every call, with or without input, so lxDisplayList has to be non-empty
                // and iPlaceInList within its range whenever this branch runs.
                SeedMenu.Seed xSelectedSeed = this.xSeedMenu.lxDisplayList[this.xSeedMenu.iPlaceInList];
                if (xInputMenu.Action.bPressed)
                {
                    // A purchase needs at least one of the seed item and enough money. The seed
                    // check comes first, so a player with neither sees the no-seeds shake. On
                    // success the seed is consumed, the pot item enPot is picked up, and iCost is
                    // paid.
                    int iSeedCost = xSelectedSeed.iCost;

                    if (CAS.LocalPlayer.xInventory.GetAmount(xSelectedSeed.enSeed) == 0)
                    {
                        xTheSS.PlayInterfaceCue("NoMana");
                        this.xSeedMenu.iNoSeedsShake = 20;
                    }
                    else if (CAS.LocalPlayer.xInventory.GetMoney() >= iSeedCost)
                    {
                        xTheSS.PlayInterfaceCue("Buy_item");
                        CAS.LocalPlayer.xInventory.RemoveItem(xSelectedSeed.enSeed, 1);
                        // now give them the pot
                        Program.game._Item_PickUp(xSelectedSeed.enPot, CAS.LocalPlayer, true);
                        CAS.LocalPlayer.xInventory.SubtractMoney(iSeedCost);

                        // Only the first purchase, tracked by the flag, sets bTalkOnExit and a
                        // dialogue key. Later purchases leave both unchanged.
                        if (!CAS.Flags.Contains(FlagCodex.FlagID.S_ASK_AliPotShop))
                        {
                            CAS.Flags.Add(FlagCodex.FlagID.S_ASK_AliPotShop);
                            this.bTalkOnExit = true;
                            this.sTalkDialogue = "Bark_BoughtPot01";   
                        }
                    }
                    else
                    {
                        xTheSS.PlayInterfaceCue("NoMana");
                        this.xSeedMenu.iCantAffordShake = 20;
                    }
                }
                else if (xInputMenu.MenuBack.bPressed)
                {
                    this.TransitionTo(ShopType.PreMenu);
                    xTheSS.PlayInterfaceCue("Menu_Cancel");
                }
            }
        }

        /// <summary>
        /// Moves points between the displayed skill points and the displayed talent orbs, one per
        /// press. Right turns a skill point into an orb and Left does the reverse, each refusing to
        /// go below zero. The effect counters start at 4 and count down each call. On Action the
        /// number of points moved is priced and, if affordable, the new split is written into the
        /// player's view stats.
        /// </summary>
        private void TransmuteInterface(LocalInputHelper xInputMenu)
        {
            SoundSystem xTheSS = Program.GetTheGame().xSoundSystem;
            if (xInputMenu.Right.bPressed)
            {
                if (this.xTransmuteMenu.iDisplaySkillPoints > 0)
                {
                    this.xTransmuteMenu.iDisplaySkillPoints--;
                    this.xTransmuteMenu.iDisplayTalentOrbs++;
                    // A value of 4 starts a short highlight; it counts down to 0 over the next
                    // calls below.
                    this.xTransmuteMenu.iTalentIncreaseEffect = 4;
                    xTheSS.PlayInterfaceCue("Menu_Move");
                }
            }
            else if (xInputMenu.Left.bPressed)
            {
                if (this.xTransmuteMenu.iDisplayTalentOrbs > 0)
                {
                    this.xTransmuteMenu.iDisplayTalentOrbs--;
                    this.xTransmuteMenu.iDisplaySkillPoints++;
                    this.xTransmuteMenu.iSkillIncreaseEffect = 4;
                    xTheSS.PlayInterfaceCue("Menu_Move");
                }
            }
            if (this.xTransmuteMenu.iCantAffordShake > 0)
            {
                this.xTransmuteMenu.iCantAffordShake--;
            }
            if (this.xTransmuteMenu.iSkillIncreaseEffect > 0)
            {
                this.xTransmuteMenu.iSkillIncreaseEffect--;
            }
            if (this.xTransmuteMenu.iTalentIncreaseEffect > 0)
            {
                this.xTransmuteMenu.iTalentIncreaseEffect--;
            }
            if (xInputMenu.Action.bPressed)
            {
                // The number of points moved is the distance between the displayed orbs and the
                // player's real talent points, so moving points in either direction costs.
                // Example: 2 talent points shown as 5 orbs gives 3 moves, and at 100 per point the
                // expense is 300.
                int iTalentPointTransmutions = Math.Abs(this.xTransmuteMenu.iDisplayTalentOrbs - CAS.LocalPlayer.xViewStats.iTalentPoints);
                int iExpense = iTalentPointTransmutions * SpellVariable.GetInt(SpellVariable.Handle.Misc_TransmuteCostPerPoint);

                // With nothing moved, Action just exits and nothing is charged.
                if (iTalentPointTransmutions == 0)
                {
                    this.ExitShop();
                    xTheSS.PlayInterfaceCue("Menu_Cancel");
                }
                else if (CAS.LocalPlayer.xInventory.GetMoney() >= iExpense)
                {
                    xTheSS.PlayInterfaceCue("Buy_item");
                    // The bagman is told of the transmute with instruction 0 and the player's
                    // server number. The cost is then stored in iLockedCost before the money is
                    // taken and the shop exits.
                    Bagmen.MaracasSkillTalentTransmuteBagman xBagman = Program.game._EntityMaster_GetBagmanOfType<Bagmen.MaracasSkillTalentTransmuteBagman>();
                    xBagman.OnInstruction(0, new float[] { CAS.LocalPlayer.xEntity.byPlayerNumberOnServer });
                    this.xTransmuteMenu.iLockedCost = iExpense;
                    CAS.LocalPlayer.xInventory.SubtractMoney(iExpense);
                    this.ExitShop();

                    // The displayed values become the real ones through a ushort cast. This
                    // happens after ExitShop returns.
                    CAS.LocalPlayer.xViewStats.iTalentPoints = (ushort)this.xTransmuteMenu.iDisplayTalentOrbs;
                    CAS.LocalPlayer.xViewStats.iSkillPointsSilver = (ushort)this.xTransmuteMenu.iDisplaySkillPoints;
                }
                else
                {
                    xTheSS.PlayInterfaceCue("NoMana");
                    this.xTransmuteMenu.iCantAffordShake = 20;
                }
            }
            else if (xInputMenu.MenuBack.bPressed)
            {
                this.TransitionTo(ShopType.PreMenu);
                xTheSS.PlayInterfaceCue("Menu_Cancel");
            }
        }

        /// <summary>
        /// Converts between essence and gold. iSelectedEssence is the amount and bIsSelling picks
        /// the direction. Left and Right change the amount faster the longer the key is held. After
        /// each change the amount is clamped to what the player can sell, or can afford and hold.
        /// Action performs the trade and MenuBack leaves; both return to the pre-menu.
        /// </summary>
        private void BankInterface(LocalInputHelper xInputMenu)
        {
            SoundSystem xTheSS = Program.GetTheGame().xSoundSystem;
            if (this.xBankMenu.iLeftClickCounter > 0)
            {
                this.xBankMenu.iLeftClickCounter++;
                if (this.xBankMenu.iLeftClickCounter >= 4)
                {
                    this.xBankMenu.iLeftClickCounter = 0;
                }
            }
            if (this.xBankMenu.iRightClickCounter > 0)
            {
                this.xBankMenu.iRightClickCounter++;
                if (this.xBankMenu.iRightClickCounter >= 14)
                {
                    this.xBankMenu.iRightClickCounter = 0;
                }
            }
            bool DidChange = false;
            if (xInputMenu.Left.bPressed)
            {
                DidChange = true;
                if (this.xBankMenu.iSelectedEssence > 0)
                {
                    this.xBankMenu.iSelectedEssence--;
                    // The step grows with iFramesDown: 1 at first, +1 past 60, 100, 150 and 200
                    // frames, and +3 past 300, for at most 8. Example: held 160 frames gives 1 + 1
                    // + 1 + 1 = 4.
                    if (xInputMenu.Left.iFramesDown > 60)
                    {
                        this.xBankMenu.iSelectedEssence -= 1;
                    }
                    if (xInputMenu.Left.iFramesDown > 100)
                    {
                        this.xBankMenu.iSelectedEssence -= 1;
                    }
                    if (xInputMenu.Left.iFramesDown > 150)
                    {
                        this.xBankMenu.iSelectedEssence -= 1;
                    }
                    if (xInputMenu.Left.iFramesDown > 200)
                    {
                        this.xBankMenu.iSelectedEssence -= 1;
                    }
                    if (xInputMenu.Left.iFramesDown > 300)
                    {
                        this.xBankMenu.iSelectedEssence -= 3;
                    }
                    this.xBankMenu.iLeftClickCounter = 1;
                    // Large steps can overshoot below zero, so the amount is clamped to 0. Left
                    // does nothing when the amount is already 0.
                    if (this.xBankMenu.iSelectedEssence < 0)
                    {
                        this.xBankMenu.iSelectedEssence = 0;
                    }
                }
            }
            else if (xInputMenu.Right.bPressed && this.xBankMenu.iSelectedEssence < 99999)
            {
                DidChange = true;
                this.xBankMenu.iSelectedEssence++;
                if (xInputMenu.Right.iFramesDown > 60)
                {
                    this.xBankMenu.iSelectedEssence += 1;
                }
                if (xInputMenu.Right.iFramesDown > 100)
                {
                    this.xBankMenu.iSelectedEssence += 1;
                }
                if (xInputMenu.Right.iFramesDown > 150)
                {
                    this.xBankMenu.iSelectedEssence += 1;
                }
                if (xInputMenu.Right.iFramesDown > 200)
                {
                    this.xBankMenu.iSelectedEssence += 1;
                }
                if (xInputMenu.Right.iFramesDown > 300)
                {
                    this.xBankMenu.iSelectedEssence += 3;
                }
            }
            if (DidChange)
            {
                // Only one clamp applies per change, checked in order. Selling is capped at owned
                // essence. Buying is capped first by iSavedGold / BuyPrice and the 999 essence
                // limit, then by the 999 limit alone. Example: buying with 990 essence held,
                // enough gold and 15 selected gives 999 - 990 = 9. The move cue plays only when no
                // clamp was needed.
                if (this.xBankMenu.bIsSelling && this.xBankMenu.iSelectedEssence > CAS.LocalRogueLikeData.iEssence)
                {
                    this.xBankMenu.iSelectedEssence = CAS.LocalRogueLikeData.iEssence;
                }
                else if (!this.xBankMenu.bIsSelling && this.xBankMenu.iSelectedEssence * ShopMenu.BankMenu.BuyPrice > CAS.LocalRogueLikeData.iSavedGold)
                {
                    this.xBankMenu.iSelectedEssence = Math.Min(CAS.LocalRogueLikeData.iSavedGold / ShopMenu.BankMenu.BuyPrice, 999 - CAS.LocalRogueLikeData.iEssence);
                }
                else if (!this.xBankMenu.bIsSelling && this.xBankMenu.iSelectedEssence + CAS.LocalRogueLikeData.iEssence > 999)
                {
                    this.xBankMenu.iSelectedEssence = 999 - CAS.LocalRogueLikeData.iEssence;
                }
                else
                {
                    xTheSS.PlayInterfaceCue("Menu_Move");
                }
            }
            if (xInputMenu.Action.bPressed)
            {
                if (this.xBankMenu.bIsSelling)
                {
                    // Selling adds GetPrice() in money and removes the essence. Buying subtracts
                    // GetPrice() and adds the essence. An amount of 0 only plays the cancel cue.
                    if (this.xBankMenu.iSelectedEssence > 0)
                    {
                        CAS.LocalPlayer.xInventory.AddMoney(this.xBankMenu.GetPrice());
                        CAS.LocalRogueLikeData.iEssence -= this.xBankMenu.iSelectedEssence;
                        xTheSS.PlayInterfaceCue("Buy_item");
                    }
                    else
                    {
                        xTheSS.PlayInterfaceCue("Menu_Cancel");
                    }
                    this.TransitionTo(ShopType.PreMenu);
                }
                else
                {
                    if (this.xBankMenu.iSelectedEssence > 0)
                    {
                        CAS.LocalPlayer.xInventory.SubtractMoney(this.xBankMenu.GetPrice());
                        CAS.LocalRogueLikeData.iEssence += this.xBankMenu.iSelectedEssence;
                        xTheSS.PlayInterfaceCue("Buy_item");
                    }
                    else
                    {
                        xTheSS.PlayInterfaceCue("Menu_Cancel");
                    }
                    this.TransitionTo(ShopType.PreMenu);
                }
                // The amount is cleared after every confirm, so the menu opens at 0 next time.
                this.xBankMenu.iSelectedEssence = 0;
            }
            if (xInputMenu.MenuBack.bPressed)
            {
                this.TransitionTo(ShopType.PreMenu);
                xTheSS.PlayInterfaceCue("Menu_Cancel");
            }
        }

        /// <summary>
        /// Lets the player buy healing. iSelectedHP is the target HP, kept between the current HP
        /// and the smaller of max HP and the GetMaxHeal result. Steps speed up from 1 to 3 per
        /// press the longer the key is held. Action charges GetCost for the difference and heals:
        /// directly for a host, or through a HealMeMessage for a client. Only MenuBack closes the
        /// menu.
        /// </summary>
        private void NurseInterface(LocalInputHelper xInputMenu)
        {
            SoundSystem xTheSS = Program.GetTheGame().xSoundSystem;
            if (this.xNurseMenu.iLeftClickCounter > 0)
            {
                this.xNurseMenu.iLeftClickCounter++;
                if (this.xNurseMenu.iLeftClickCounter >= 4)
                {
                    this.xNurseMenu.iLeftClickCounter = 0;
                }
            }
            if (this.xNurseMenu.iRightClickCounter > 0)
            {
                this.xNurseMenu.iRightClickCounter++;
                if (this.xNurseMenu.iRightClickCounter >= 14)
                {
                    this.xNurseMenu.iRightClickCounter = 0;
                }
            }
            if (xInputMenu.Left.bPressed)
            {
                // Left works only while the target is above the current HP, and a large step is
                // clamped back to it.
                if (this.xNurseMenu.iSelectedHP > CAS.LocalPlayer.xEntity.xBaseStats.iHP)
                {
                    xTheSS.PlayInterfaceCue("Menu_Move");
                    this.xNurseMenu.iSelectedHP--;
                    if (xInputMenu.Left.iFramesDown > 60)
                    {
                        this.xNurseMenu.iSelectedHP -= 1;
                    }
                    if (xInputMenu.Left.iFramesDown > 100)
                    {
                        this.xNurseMenu.iSelectedHP -= 1;
                    }
                    this.xNurseMenu.iLeftClickCounter = 1;
                    if (this.xNurseMenu.iSelectedHP < CAS.LocalPlayer.xEntity.xBaseStats.iHP)
                    {
                        this.xNurseMenu.iSelectedHP = CAS.LocalPlayer.xEntity.xBaseStats.iHP;
                    }
                }
            }
            else if (xInputMenu.Right.bPressed)
            {
                if (this.xNurseMenu.iSelectedHP < CAS.LocalPlayer.xEntity.xBaseStats.iMaxHP)
                {
                    // GetMaxHeal takes the money, the HP already healed by the nurse this session,
                    // and the current and max HP. It is recomputed on each press because all of
                    // these can change.
                    int iMaxHPAffordable = ShopMenu.NurseMenu.GetMaxHeal(CAS.LocalPlayer.xInventory.GetMoney(), Program.game.xGameSessionData.xRogueLikeSession.iHealedFromNurse, CAS.LocalPlayer.xEntity.xBaseStats.iHP, CAS.LocalPlayer.xEntity.xBaseStats.iMaxHP);
                    if (this.xNurseMenu.iSelectedHP < iMaxHPAffordable)
                    {
                        xTheSS.PlayInterfaceCue("Menu_Move");
                        this.xNurseMenu.iSelectedHP++;
                        if (xInputMenu.Right.iFramesDown > 60)
                        {
                            this.xNurseMenu.iSelectedHP += 1;
                        }
                        if (xInputMenu.Right.iFramesDown > 100)
                        {
                            this.xNurseMenu.iSelectedHP += 1;
                        }
                        if (this.xNurseMenu.iSelectedHP > iMaxHPAffordable)
                        {
                            this.xNurseMenu.iSelectedHP = iMaxHPAffordable;
                        }
                    }
                    else
                    {
                        // At the affordable cap the HP does not move; the right counter is started
                        // instead.
                        this.xNurseMenu.iRightClickCounter = 1;
                    }
                }
            }
            if (xInputMenu.Action.bPressed)
            {
                if (this.xNurseMenu.iSelectedHP > CAS.LocalPlayer.xEntity.xBaseStats.iHP)
                {
                    // The cost depends on iHealedFromNurse, which grows after this purchase, so
                    // the same heal can cost a different amount later in the session. The money is
                    // taken locally in both network roles.
                    int iCost = ShopMenu.NurseMenu.GetCost(this.xNurseMenu.iSelectedHP - CAS.LocalPlayer.xEntity.xBaseStats.iHP, Program.game.xGameSessionData.xRogueLikeSession.iHealedFromNurse);
                    CAS.LocalPlayer.xInventory.SubtractMoney(iCost);
                    // The heal amount is the target minus the current HP, which the check above
                    // keeps positive.
                    ushort iHealAmount = (ushort)(this.xNurseMenu.iSelectedHP - CAS.LocalPlayer.xEntity.xBaseStats.iHP);
                    Program.game.xGameSessionData.xRogueLikeSession.iHealedFromNurse += iHealAmount;
                    Program.game.xGlobalData.xLocalRoguelikeData.xStats.iNurseHealed += iHealAmount;
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        Program.game._Player_Heal(CAS.LocalPlayer, iHealAmount);
                        // When a replay is being recorded, the heal and the gold spent, as a
                        // negative change, are recorded with it.
                        if (CAS.RecordingReplay != null)
                        {
                            CAS.RecordingReplay.RecordArbitraryHeal(iHealAmount);
                            CAS.RecordingReplay.RecordArbitraryGoldChange(-iCost);
                        }
                        Program.game._Network_SendMoney();
                    }
                    else
                    {
                        // A client asks the host to heal it by sending the amount on channel 17,
                        // reliably and in order.
                        OutMessage xMessage = Program.game._Network_CreateMessage();
                        xMessage.Write(NetworkMessage.MessageTypes.HealMeMessage);
                        xMessage.Write(iHealAmount);
                        Program.game._Network_SendMessage(xMessage, 17, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                    }

                    xTheSS.PlayInterfaceCue("Spells_Heal");
                }
            }
            if (xInputMenu.MenuBack.bPressed)
            {
                this.iOpenCloseCounter = -1;
                xTheSS.PlayInterfaceCue("Menu_Cancel");
            }
        }

        /// <summary>
        /// Read-only highscore view: Action and MenuBack both return to the pre-menu.
        /// </summary>
        private void HighscoreInterface(LocalInputHelper xInputMenu)
        {
            SoundSystem xTheSS = Program.GetTheGame().xSoundSystem;
            if (xInputMenu.Action.bPressed)
            {
                this.TransitionTo(ShopType.PreMenu);
                xTheSS.PlayInterfaceCue("Menu_Cancel");
            }
            if (xInputMenu.MenuBack.bPressed)
            {
                this.TransitionTo(ShopType.PreMenu);
                xTheSS.PlayInterfaceCue("Menu_Cancel");
            }
        }

        /// <summary>
        /// Scrolls the text of all stats by 32 pixels per press. The text is measured on every
        /// call, and the scroll limit is its height minus 170 plus 6, so 400 pixels of text allows
        /// an offset of up to 236. Up clamps at 0 and Down at that limit; Action and MenuBack both
        /// return to the pre-menu.
        /// </summary>
        private void ArcadeModeStatsInterface(LocalInputHelper xInputMenu)
        {
            SoundSystem xTheSS = Program.GetTheGame().xSoundSystem;
            string sAllStats = this.xBulletinBoard.GetAllStatsAsString();
            Vector2 xSize = FontManager.Bold8Spacing1.MeasureString(sAllStats);
            int iMaxScroll = (int)xSize.Y - 170 + 6;
            if (xInputMenu.Up.bPressed)
            {
                this.xBulletinBoard.iScrollOffset -= 32;
                if (this.xBulletinBoard.iScrollOffset < 0)
                {
                    this.xBulletinBoard.iScrollOffset = 0;
                }
            }
            if (xInputMenu.Down.bPressed)
            {
                this.xBulletinBoard.iScrollOffset += 32;
                if (this.xBulletinBoard.iScrollOffset > iMaxScroll)
                {
                    this.xBulletinBoard.iScrollOffset = iMaxScroll;
                }
            }
            if (xInputMenu.Action.bPressed)
            {
                this.TransitionTo(ShopType.PreMenu);
                xTheSS.PlayInterfaceCue("Menu_Cancel");
            }
            if (xInputMenu.MenuBack.bPressed)
            {
                this.TransitionTo(ShopType.PreMenu);
                xTheSS.PlayInterfaceCue("Menu_Cancel");
            }
        }
        /// <summary>
        /// Moves a selection through the trophy list, using the arcade-mode list in RogueLike mode.
        /// Up and Down wrap and reset the sub-selection. Left and Right toggle the sub-selection
        /// between 0 and 1, but only for trophies whose reward is an item or a transferrable item
        /// reward.
        /// </summary>
        private void ArcadeModeTrophiesInterface(LocalInputHelper xInputMenu)
        {
            SoundSystem xTheSS = Program.GetTheGame().xSoundSystem;
            List<Trophies.Trophy> xTrophyList = Trophies.lxSortedTrophies;
            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
            {
                xTrophyList = Trophies.lxSortedTrophies_ArcadeMode;
            }
            if (xInputMenu.Down.bPressed)
            {
                xTheSS.PlayInterfaceCue("Menu_Move");
                this.xBulletinBoard.iSelection++;
                if (this.xBulletinBoard.iSelection >= xTrophyList.Count)
                {
                    this.xBulletinBoard.iSelection = 0;
                }
                this.xBulletinBoard.iSubSelection = 0;
            }
            if (xInputMenu.Up.bPressed)
            {
                xTheSS.PlayInterfaceCue("Menu_Move");
                this.xBulletinBoard.iSelection--;
                if (this.xBulletinBoard.iSelection < 0)
                {
                    this.xBulletinBoard.iSelection = xTrophyList.Count - 1;
                }
                this.xBulletinBoard.iSubSelection = 0;
            }
            if (xInputMenu.Right.bPressed || xInputMenu.Left.bPressed)
            {
                if (xTrophyList[this.xBulletinBoard.iSelection].xReward.enRewardType == Trophies.TrophyReward.RewardType.Item ||
                    xTrophyList[this.xBulletinBoard.iSelection].xReward is Trophies.TransferrableItemReward)
                {
                    if (this.xBulletinBoard.iSubSelection == 0)
                    {
                        this.xBulletinBoard.iSubSelection = 1;
                    }
                    else
                    {
                        this.xBulletinBoard.iSubSelection = 0;
                    }
                }
            }
            
            // The window covers iScrollOffset to iScrollOffset + 3, four rows. Example: selection
            // 7 with offset 2 gives 7 - 3 = 4 > 2, so the offset becomes 4 and rows 4 to 7 show.
            // This runs on every call, so the offset is corrected even without input.
            if (this.xBulletinBoard.iSelection - 3 > this.xBulletinBoard.iScrollOffset)
            {
                this.xBulletinBoard.iScrollOffset = this.xBulletinBoard.iSelection - 3;
            }
            else if (this.xBulletinBoard.iSelection < this.xBulletinBoard.iScrollOffset)
            {
                this.xBulletinBoard.iScrollOffset = this.xBulletinBoard.iSelection;
            }

            if (xInputMenu.MenuBack.bPressed)
            {
                this.TransitionTo(ShopType.PreMenu);
                xTheSS.PlayInterfaceCue("Menu_Cancel");
            }
        }
    }
}
