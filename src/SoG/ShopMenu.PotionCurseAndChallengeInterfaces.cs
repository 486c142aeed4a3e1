/*
 * Handles the per-call menu input for five shop screens: flask assignment, rogue-like treat and
 * curse slots, dojo challenges, bishop challenge runs and clothing colours. Each handler first
 * moves a cursor from the directional presses, playing a move cue, and then handles Action and
 * MenuBack. Those presses either toggle an inner mode (bInContentWindow or
 * xTreatCurseMenu.bInSlotSelect), commit a change to player, world or session data, or leave
 * through TransitionTo(ShopType.PreMenu) or ExitShop. iShopPosition is the cursor shared by every
 * screen, iScrollOffset is shared by the two list screens, and bInContentWindow is shared by the
 * flask and colour screens. Navigation runs before the mode switch in the same call, so a press
 * that enters or leaves an inner mode only changes which cursor moves from the next call on.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;

namespace SoG
{
    public partial class ShopMenu
    {
        /// <summary>
        /// Works on two levels: outside the content window the player picks one of three flask
        /// selector positions (xPotionAssignMenu.iSelectedPotionSlot, 0 to 2), and inside it the
        /// player picks a potion from a two-row grid of five cells addressed by iShopPosition (0 to
        /// 9). Selector positions map to inventory indices as 0 to 1, 1 to 0 and 2 to 2; the
        /// mapping is written out three times below and must stay the same in all three places.
        /// </summary>
        private void PotionAssignInterface(LocalInputHelper xInputMenu)
        {
            SoundSystem xSoundSystem = Program.GetTheGame().xSoundSystem;
            if (!bInContentWindow)
            {
                bool bChanged = false;

                // Left and Right wrap the selector around its three positions, for example Right
                // from 2 gives 3, which is reset to 0.
                if (xInputMenu.Right.bPressed)
                {
                    xPotionAssignMenu.iSelectedPotionSlot++;
                    if (xPotionAssignMenu.iSelectedPotionSlot > 2)
                    {
                        xPotionAssignMenu.iSelectedPotionSlot = 0;
                    }
                    bChanged = true;
                }
                if (xInputMenu.Left.bPressed)
                {
                    xPotionAssignMenu.iSelectedPotionSlot--;
                    if (xPotionAssignMenu.iSelectedPotionSlot < 0)
                    {
                        xPotionAssignMenu.iSelectedPotionSlot = 2;
                    }
                    bChanged = true;
                }
                // When the selector moves, the grid cursor is pre-placed on the potion type the
                // chosen flask already holds, so opening the window starts on it.
                if (bChanged)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Move");
                    // Selector-to-inventory mapping: position 0 reads flask 1, position 2 reads
                    // flask 2, and position 1 keeps the default and reads flask 0.
                    int iPotionIndex = 0;
                    if (xPotionAssignMenu.iSelectedPotionSlot == 0)
                    {
                        iPotionIndex = 1;
                    }
                    else if (xPotionAssignMenu.iSelectedPotionSlot == 2)
                    {
                        iPotionIndex = 2;
                    }

                    // An empty flask leaves iShopPosition where it was; a type missing from
                    // lenPotionsAvailable (IndexOf returns -1) puts the cursor on cell 0.
                    if (CAS.LocalPlayer.xInventory.lxEquippedPotions[iPotionIndex].enType != ItemCodex.ItemTypes.Null)
                    {
                        iShopPosition = xPotionAssignMenu.lenPotionsAvailable.IndexOf(CAS.LocalPlayer.xInventory.lxEquippedPotions[iPotionIndex].enType);
                        if (iShopPosition == -1)
                        {
                            iShopPosition = 0;
                        }
                    }
                }
            }
            else
            {
                // Grid navigation treats the ten cells as two rows of five. Right and Left wrap
                // within a row: Right from 4 reaches 5 and becomes 0, Right from 9 reaches 10 and
                // becomes 5, Left from 0 becomes 4, and Left from 5 reaches 4 and becomes 9.
                bool bChanged = false;
                if (xInputMenu.Right.bPressed)
                {
                    iShopPosition++;
                    if (iShopPosition == 5)
                    {
                        iShopPosition = 0;
                    }
                    else if (iShopPosition == 10)
                    {
                        iShopPosition = 5;
                    }
                    bChanged = true;
                }
                if (xInputMenu.Left.bPressed)
                {
                    iShopPosition--;
                    if (iShopPosition == -1)
                    {
                        iShopPosition = 4;
                    }
                    else if (iShopPosition == 4)
                    {
                        iShopPosition = 9;
                    }
                    bChanged = true;
                }
                // Down and Up switch rows and wrap over the ten cells, for example Down from 7
                // gives 12, minus 10 is 2, and Up from 2 gives -3, plus 10 is 7.
                if (xInputMenu.Down.bPressed)
                {
                    iShopPosition += 5;
                    if (iShopPosition > 9)
                    {
                        iShopPosition -= 10;
                    }
                    bChanged = true;
                }
                if (xInputMenu.Up.bPressed)
                {
                    iShopPosition -= 5;
                    if (iShopPosition < 0)
                    {
                        iShopPosition += 10;
                    }
                    bChanged = true;
                }
                if (bChanged)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Move");
                }

            }

            //handle the switch from outside to inside the window
            if (!bInContentWindow)
            {
                // Action computes the inventory index with the same mapping and opens the grid
                // only if that index is below iMaxPotions. For example, with iMaxPotions 2,
                // selector 0 (flask 1) opens but selector 2 (flask 2) does nothing.
                if (xInputMenu.Action.bPressed)
                {
                    int iSlotToChange = 0;
                    if (xPotionAssignMenu.iSelectedPotionSlot == 0)
                    {
                        iSlotToChange = 1;
                    }
                    else if (xPotionAssignMenu.iSelectedPotionSlot == 2)
                    {
                        iSlotToChange = 2;
                    }

                    //ensures that we can't select locked flask slots
                    if (iSlotToChange < CAS.LocalPlayer.xInventory.iMaxPotions)
                    {
                        bInContentWindow = true;

                        xSoundSystem.PlayInterfaceCue("Menu_Changed");
                    }
                }
                if (xInputMenu.MenuBack.bPressed)
                {
                    // Backing out is blocked only when all three conditions hold: flask 0 is
                    // empty, there is exactly one flask slot, and the game is not in rogue-like
                    // mode.
                    if (CAS.LocalPlayer.xInventory.lxEquippedPotions[0].enType != ItemCodex.ItemTypes.Null
                        || CAS.LocalPlayer.xInventory.iMaxPotions != 1
                        || CAS.GameMode == StateMaster.GameModes.RogueLike)
                    {
                        TransitionTo(ShopType.PreMenu); //backout back to main shop menu
                        xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                    }
                }

            }
            else
            {
                // Action inside the grid assigns the highlighted potion type to the flask chosen
                // by the selector.
                if (xInputMenu.Action.bPressed)
                {
                    int iSlotToChange = 0;
                    if (xPotionAssignMenu.iSelectedPotionSlot == 0)
                    {
                        iSlotToChange = 1;
                    }
                    else if (xPotionAssignMenu.iSelectedPotionSlot == 2)
                    {
                        iSlotToChange = 2;
                    }

                    // xEquipped is the flask entry itself, so calling ChangePotionType on it
                    // changes the inventory's list entry.
                    Inventory.EquippedPotion xEquipped = CAS.LocalPlayer.xInventory.lxEquippedPotions[iSlotToChange];
                    // The grid has ten cells but the list may be shorter, so cells past Count are
                    // ignored. The two excluded marker types are also ignored, and on any of these
                    // the player stays in the window with no cue.
                    if (iShopPosition < xPotionAssignMenu.lenPotionsAvailable.Count
                        && xPotionAssignMenu.lenPotionsAvailable[iShopPosition] != ItemCodex.ItemTypes._PotionType_UNKNOWN
                        && xPotionAssignMenu.lenPotionsAvailable[iShopPosition] != ItemCodex.ItemTypes._PotionType_HealthDISABLED)
                    {
                        ItemCodex.ItemTypes enNewType = xPotionAssignMenu.lenPotionsAvailable[iShopPosition];
                        // Another flask that already holds the new type is given the target
                        // flask's old type, so choosing a type that is already equipped swaps the
                        // two. For example, if flask 0 holds A and flask 1 holds B, picking B for
                        // flask 0 sets flask 1 to A and then flask 0 to B.
                        foreach (Inventory.EquippedPotion xPot in CAS.LocalPlayer.xInventory.lxEquippedPotions)
                        {
                            if (xPot.enType == enNewType) xPot.ChangePotionType(xEquipped.enType);
                        }

                        xEquipped.ChangePotionType(enNewType);
                        xSoundSystem.PlayInterfaceCue("Menu_Changed");

                        // A successful assignment returns to the flask selector.
                        bInContentWindow = false;

                        //incase the flask in the hud changed, rerender it
                        ItemDescription.ReRenderPotionIcon = true;

                        // In story mode, while the S2_LW_MyFirstPotion flag is still missing, the
                        // first assignment closes the shop and queues a delayed dialogue watcher
                        // in place of staying in the menu.
                        if (CAS.GameMode == StateMaster.GameModes.Story &&
                            !CAS.Flags.Contains(FlagCodex.FlagID.S2_LW_MyFirstPotion))
                        {
                            ExitShop();
                            Program.game._EntityMaster_AddWatcher(new Watchers.StartDialogueAfterDelayWatcher(20, "RemediGiveFlask03"), true);
                        }
                    }

                }
                // Back inside the grid behaves differently by slot count: with a single slot it
                // goes straight to the pre-menu, but in story mode only once S2_LW_MyFirstPotion
                // is set.
                if (xInputMenu.MenuBack.bPressed)
                {
                    //if you only have one flask slot, you shouldnt have been in this menu, so exit shop
                    if (CAS.LocalPlayer.xInventory.iMaxPotions == 1)
                    {
                        if (CAS.Flags.Contains(FlagCodex.FlagID.S2_LW_MyFirstPotion) ||
                            CAS.GameMode != StateMaster.GameModes.Story)
                        {
                            TransitionTo(ShopType.PreMenu); //backout back to main shop menu
                            xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                        }
                    }
                    else
                    {
                        // With more than one slot, Back only returns to the flask selector and
                        // changes no flask.
                        bInContentWindow = false; //undo the attempted selection revert back to selector one
                        xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                    }
                }
            }
        }

        /// <summary>
        /// Browsing mode (bInSlotSelect false) moves iShopPosition over lenTreatCursesAvailable,
        /// laid out as two rows of five, and clamps to the list length. Slot mode picks which of
        /// the three world slots (enCurseTreatSlot01 to 03) receives the highlighted entry. The
        /// cursor is used as a list index right after any move, so the list must hold at least one
        /// entry.
        /// </summary>
        private void TreatCurseAssignInterface(LocalInputHelper xInputMenu)
        {
            SoundSystem xSoundSystem = Program.GetTheGame().xSoundSystem;
            if (!xTreatCurseMenu.bInSlotSelect)
            {
                // A moved cursor is detected by comparing against this value, so a press that
                // lands on the same cell plays no cue and keeps enConflict as it was.
                int iLastPosition = iShopPosition;
                // Right wraps within a row and stops at the list end. With 7 entries, Right from 4
                // gives 5 and wraps to 0, and Right from 6 gives 7, which is past the end and
                // above 5, so it becomes 5. With 3 entries, Right from 2 gives 3, which becomes 0.
                if (xInputMenu.Right.bPressed)
                {
                    iShopPosition++;
                    if (iShopPosition == 5)
                    {
                        iShopPosition = 0;
                    }
                    else if (iShopPosition >= xTreatCurseMenu.lenTreatCursesAvailable.Count)
                    {
                        if (iShopPosition > 5)
                        {
                            iShopPosition = 5;
                        }
                        else
                        {
                            iShopPosition = 0;
                        }
                    }
                }
                // Left from 0 goes to the end of the first row, which is 4, or to Count - 1 if the
                // list is shorter. Left from 5 goes to the last entry, for example 6 when there
                // are 7 entries.
                if (xInputMenu.Left.bPressed)
                {
                    iShopPosition--;
                    if (iShopPosition == -1)
                    {
                        if (xTreatCurseMenu.lenTreatCursesAvailable.Count >= 5)
                        {
                            iShopPosition = 4;
                        }
                        else
                        {
                            iShopPosition = xTreatCurseMenu.lenTreatCursesAvailable.Count - 1;
                        }
                    }
                    else if (iShopPosition == 4)
                    {
                        iShopPosition = xTreatCurseMenu.lenTreatCursesAvailable.Count - 1;
                    }
                }
                // Down adds a row. If that cell does not exist, the cursor stays in its column of
                // the first row: with 7 entries, Down from 1 gives 6, but Down from 3 gives 8, and
                // 8 % 5 is 3.
                if (xInputMenu.Down.bPressed)
                {
                    iShopPosition += 5;
                    if (iShopPosition >= xTreatCurseMenu.lenTreatCursesAvailable.Count)
                    {
                        iShopPosition %= 5;
                    }
                    else if (iShopPosition >= xTreatCurseMenu.lenTreatCursesAvailable.Count)
                    {
                        iShopPosition = xTreatCurseMenu.lenTreatCursesAvailable.Count - 1;
                    }
                }
                // Up subtracts a row, wraps negatives into the second row and clamps to the last
                // entry. With 7 entries, Up from 3 gives -2, then 8, then 6, while Up from 6 gives
                // 1.
                if (xInputMenu.Up.bPressed)
                {
                    iShopPosition -= 5;
                    if (iShopPosition < 0)
                    {
                        iShopPosition += 10;
                    }
                    if (iShopPosition >= xTreatCurseMenu.lenTreatCursesAvailable.Count)
                    {
                        iShopPosition = xTreatCurseMenu.lenTreatCursesAvailable.Count - 1;
                    }
                }
                if (iShopPosition != iLastPosition)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Move");

                    // Mutually exclusive pairs are NoHealthOrbs with BetterHealing, NoElites with
                    // MoreElites, Hard with Easy, and RandomMushroomPatches with StartRoomBlind.
                    // If the highlighted entry's partner is equipped, enConflict records the
                    // partner, otherwise None.
                    RogueLikeMode.TreatsCurses enTCToCheck = xTreatCurseMenu.lenTreatCursesAvailable[iShopPosition];

                    if (enTCToCheck == RogueLikeMode.TreatsCurses.Curse_NoHealthOrbs &&
                        CAS.WorldRogueLikeData.IsTreatCurseEquipped(RogueLikeMode.TreatsCurses.Treat_BetterHealing))
                    {
                        xTreatCurseMenu.enConflict = RogueLikeMode.TreatsCurses.Treat_BetterHealing;
                    }
                    else
                        if (enTCToCheck == RogueLikeMode.TreatsCurses.Treat_BetterHealing &&
                        CAS.WorldRogueLikeData.IsTreatCurseEquipped(RogueLikeMode.TreatsCurses.Curse_NoHealthOrbs))
                    {
                        xTreatCurseMenu.enConflict = RogueLikeMode.TreatsCurses.Curse_NoHealthOrbs;
                    }
                    else
                        if (enTCToCheck == RogueLikeMode.TreatsCurses.Treat_NoElites &&
                        CAS.WorldRogueLikeData.IsTreatCurseEquipped(RogueLikeMode.TreatsCurses.Curse_MoreElites))
                    {
                        xTreatCurseMenu.enConflict = RogueLikeMode.TreatsCurses.Curse_MoreElites;
                    }
                    else
                        if (enTCToCheck == RogueLikeMode.TreatsCurses.Curse_MoreElites &&
                        CAS.WorldRogueLikeData.IsTreatCurseEquipped(RogueLikeMode.TreatsCurses.Treat_NoElites))
                    {
                        xTreatCurseMenu.enConflict = RogueLikeMode.TreatsCurses.Treat_NoElites;
                    }
                    else
                        if (enTCToCheck == RogueLikeMode.TreatsCurses.Curse_Hard &&
                        CAS.WorldRogueLikeData.IsTreatCurseEquipped(RogueLikeMode.TreatsCurses.Treat_Easy))
                    {
                        xTreatCurseMenu.enConflict = RogueLikeMode.TreatsCurses.Treat_Easy;
                    }
                    else
                        if (enTCToCheck == RogueLikeMode.TreatsCurses.Treat_Easy &&
                        CAS.WorldRogueLikeData.IsTreatCurseEquipped(RogueLikeMode.TreatsCurses.Curse_Hard))
                    {
                        xTreatCurseMenu.enConflict = RogueLikeMode.TreatsCurses.Curse_Hard;
                    }
                    else
                        if (enTCToCheck == RogueLikeMode.TreatsCurses.Curse_RandomMushroomPatches &&
                        CAS.WorldRogueLikeData.IsTreatCurseEquipped(RogueLikeMode.TreatsCurses.Curse_StartRoomBlind))
                    {
                        xTreatCurseMenu.enConflict = RogueLikeMode.TreatsCurses.Curse_StartRoomBlind;
                    }
                    else
                        if (enTCToCheck == RogueLikeMode.TreatsCurses.Curse_StartRoomBlind &&
                        CAS.WorldRogueLikeData.IsTreatCurseEquipped(RogueLikeMode.TreatsCurses.Curse_RandomMushroomPatches))
                    {
                        xTreatCurseMenu.enConflict = RogueLikeMode.TreatsCurses.Curse_RandomMushroomPatches;
                    }
                    else
                    {
                        xTreatCurseMenu.enConflict = RogueLikeMode.TreatsCurses.None;
                    }
                }
            }
            else
            {
                // In slot mode, Left and Right cycle iSlotSelection through 0, 1 and 2, wrapping
                // at both ends.
                if (xInputMenu.Left.bPressed)
                {
                    xTreatCurseMenu.iSlotSelection = --xTreatCurseMenu.iSlotSelection < 0 ? 2 : xTreatCurseMenu.iSlotSelection;
                    xSoundSystem.PlayInterfaceCue("Menu_Move");
                }
                if (xInputMenu.Right.bPressed)
                {
                    xTreatCurseMenu.iSlotSelection = ++xTreatCurseMenu.iSlotSelection > 2 ? 0 : xTreatCurseMenu.iSlotSelection;
                    xSoundSystem.PlayInterfaceCue("Menu_Move");
                }
            }

            //handle the switch from outside to inside the window
            if (!xTreatCurseMenu.bInSlotSelect)
            {
                if (xInputMenu.Action.bPressed)
                {
                    // Only non-clients reach the equip logic; a client's Action toggles the client
                    // notice instead.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        //client cannot equip or unequip treats or curses
                        List<RogueLikeMode.TreatsCurses> lenEquipped = CAS.WorldRogueLikeData.GetTreatsAndCursesAsList();
                        // An entry that is already equipped is removed on Action, without entering
                        // slot mode. Only the first slot holding it, checked in order 01, 02, 03,
                        // is cleared.
                        if (lenEquipped.Contains(xTreatCurseMenu.lenTreatCursesAvailable[iShopPosition]))
                        {
                            RogueLikeMode.TreatsCurses enModifierToUnequip = xTreatCurseMenu.lenTreatCursesAvailable[iShopPosition];
                            if (CAS.WorldRogueLikeData.enCurseTreatSlot01 == enModifierToUnequip)
                            {
                                CAS.WorldRogueLikeData.enCurseTreatSlot01 = RogueLikeMode.TreatsCurses.None;
                            }
                            else if (CAS.WorldRogueLikeData.enCurseTreatSlot02 == enModifierToUnequip)
                            {
                                CAS.WorldRogueLikeData.enCurseTreatSlot02 = RogueLikeMode.TreatsCurses.None;
                            }
                            else if (CAS.WorldRogueLikeData.enCurseTreatSlot03 == enModifierToUnequip)
                            {
                                CAS.WorldRogueLikeData.enCurseTreatSlot03 = RogueLikeMode.TreatsCurses.None;
                            }

                            xSoundSystem.PlayInterfaceCue("EquipGear");

                            // Every slot change is followed by recomputing the score multiplier
                            // and raising bTreatsChanged on the session.
                            Program.game._RogueLike_ChangeScoreMultiplier();

                            CAS.RogueLikeSession.bTreatsChanged = true;
                        }
                        else
                        {
                            // An unequipped entry opens slot mode with slot 1 as the default
                            // choice.
                            xTreatCurseMenu.bInSlotSelect = true;
                            xSoundSystem.PlayInterfaceCue("Menu_Changed");
                            xTreatCurseMenu.iSlotSelection = 1;
                            // A conflicting partner is unequipped when slot mode opens, before any
                            // slot is confirmed. Backing out of slot mode later does not restore
                            // it.
                            if (xTreatCurseMenu.enConflict != RogueLikeMode.TreatsCurses.None)
                            {
                                if (CAS.WorldRogueLikeData.enCurseTreatSlot01 == xTreatCurseMenu.enConflict)
                                {
                                    CAS.WorldRogueLikeData.enCurseTreatSlot01 = RogueLikeMode.TreatsCurses.None;
                                }
                                else if (CAS.WorldRogueLikeData.enCurseTreatSlot02 == xTreatCurseMenu.enConflict)
                                {
                                    CAS.WorldRogueLikeData.enCurseTreatSlot02 = RogueLikeMode.TreatsCurses.None;
                                }
                                else if (CAS.WorldRogueLikeData.enCurseTreatSlot03 == xTreatCurseMenu.enConflict)
                                {
                                    CAS.WorldRogueLikeData.enCurseTreatSlot03 = RogueLikeMode.TreatsCurses.None;
                                }
                                xTreatCurseMenu.enConflict = RogueLikeMode.TreatsCurses.None;
                                Program.game._RogueLike_ChangeScoreMultiplier();
                                CAS.RogueLikeSession.bTreatsChanged = true;

                                xSoundSystem.PlayInterfaceCue("EquipGear");
                            }

                            // When slot 02 is occupied the default moves to a free slot, trying 01
                            // before 03. For example, with slot 01 empty the default becomes 0;
                            // with 01 filled and 03 empty it becomes 2. If all three slots are
                            // filled, or slot 02 is empty, the default stays 1.
                            if (CAS.WorldRogueLikeData.enCurseTreatSlot02 != RogueLikeMode.TreatsCurses.None)
                            {
                                if (CAS.WorldRogueLikeData.enCurseTreatSlot01 == RogueLikeMode.TreatsCurses.None)
                                {
                                    xTreatCurseMenu.iSlotSelection = 0;
                                }
                                else if (CAS.WorldRogueLikeData.enCurseTreatSlot03 == RogueLikeMode.TreatsCurses.None)
                                {
                                    xTreatCurseMenu.iSlotSelection = 2;
                                }
                            }
                        }
                    }
                    else
                    {
                        // For clients, Action toggles the notice open and closed.
                        if (xTreatCurseMenu.bInClientNotice)
                        {
                            xTreatCurseMenu.bInClientNotice = false;
                            xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                        }
                        else
                        {
                            xTreatCurseMenu.bInClientNotice = true;
                            xSoundSystem.PlayInterfaceCue("Menu_Changed");
                        }
                    }

                }
                if (xInputMenu.MenuBack.bPressed)
                {
                    // Back first closes an open client notice; only when no notice is showing does
                    // it leave for the pre-menu.
                    if (xTreatCurseMenu.bInClientNotice)
                    {
                        xTreatCurseMenu.bInClientNotice = false;
                        xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                    }
                    else
                    {
                        TransitionTo(ShopType.PreMenu); //backout back to main shop menu
                        xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                    }
                }

            }
            else
            {
                // Confirming writes the highlighted entry into the chosen slot, replacing whatever
                // was there without further checks, and returns to browsing.
                if (xInputMenu.Action.bPressed)
                {
                    xSoundSystem.PlayInterfaceCue("EquipGear");

                    xTreatCurseMenu.bInSlotSelect = false;
                    if (xTreatCurseMenu.iSlotSelection == 0)
                    {
                        CAS.WorldRogueLikeData.enCurseTreatSlot01 = xTreatCurseMenu.lenTreatCursesAvailable[iShopPosition];
                    }
                    else if (xTreatCurseMenu.iSlotSelection == 1)
                    {
                        CAS.WorldRogueLikeData.enCurseTreatSlot02 = xTreatCurseMenu.lenTreatCursesAvailable[iShopPosition];
                    }
                    else if (xTreatCurseMenu.iSlotSelection == 2)
                    {
                        CAS.WorldRogueLikeData.enCurseTreatSlot03 = xTreatCurseMenu.lenTreatCursesAvailable[iShopPosition];
                    }

                    Program.game._RogueLike_ChangeScoreMultiplier();

                    CAS.RogueLikeSession.bTreatsChanged = true;
                }
                // Back leaves slot mode with the slots unchanged, apart from any conflict already
                // removed on entry.
                if (xInputMenu.MenuBack.bPressed)
                {
                    xTreatCurseMenu.bInSlotSelect = false;
                    xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                }
            }
        }

        /// <summary>
        /// Moves a cursor over xDojoMenu.lenAllChallenges and starts a challenge only if it is also
        /// in lenAvailableChallenges.
        /// </summary>
        private void DojoTrainingSelectionInterface(LocalInputHelper xInputMenu)
        {
            SoundSystem xSoundSystem = Program.GetTheGame().xSoundSystem;
            // Once iStarCounter is nonzero it counts up on every call, and the cue plays only on
            // the call where it equals 20.
            if (xDojoMenu.iStarCounter > 0)
            {
                xDojoMenu.iStarCounter++;
                if (xDojoMenu.iStarCounter == 20)
                {
                    Program.game.xSoundSystem.PlayInterfaceCue("DojoStarAppear");
                }
            }
            bool bChanged = false;
            // Up and Down wrap around the list ends, for example Up from 0 goes to Count - 1.
            if (xInputMenu.Up.bPressed)
            {
                bChanged = true;
                iShopPosition--;
                if (iShopPosition < 0)
                {
                    iShopPosition = xDojoMenu.lenAllChallenges.Count - 1;
                }
            }
            if (xInputMenu.Down.bPressed)
            {
                iShopPosition++;
                if (iShopPosition >= xDojoMenu.lenAllChallenges.Count)
                {
                    iShopPosition = 0;
                }
                bChanged = true;
            }

            if (bChanged)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Move");

                // The scroll offset keeps the cursor inside a four-row window. Moving from 3 to 4
                // with offset 0 gives offset 1, placing the cursor on the fourth visible row.
                // Wrapping from 0 to 9 gives offset 6, and wrapping back to 0 gives offset 0.
                if (iScrollOffset <= (iShopPosition - 4))
                {
                    iScrollOffset = iShopPosition - 3;
                }
                else if (iScrollOffset > iShopPosition)
                {
                    iScrollOffset = iShopPosition;
                }
            }

            xInputMenu.KeyPressed(Keys.W);

            if (xInputMenu.Action.bPressed)
            {
                if (xDojoMenu.lenAvailableChallenges.Contains(xDojoMenu.lenAllChallenges[iShopPosition]))
                {
                    Bagmen.ArcadiaDojoBagman xBagman = Program.game._EntityMaster_GetBagmanOfType<Bagmen.ArcadiaDojoBagman>();
                    if (xBagman != null)
                    {
                        // The dojo instance is picked by the local player's server number. If the
                        // bagman is missing, nothing happens and the shop stays open.
                        xBagman.lxDojoInstances[CAS.LocalPlayer.xEntity.byPlayerNumberOnServer].EnterChallenge(xDojoMenu.lenAllChallenges[iShopPosition]);
                        //play confirm sound
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Confirmed");

                        ExitShop();
                    }
                }
            }

            if (xInputMenu.MenuBack.bPressed)
            {
                TransitionTo(ShopType.PreMenu); //backout back to main shop menu
                xSoundSystem.PlayInterfaceCue("Menu_Cancel");
            }
        }

        /// <summary>
        /// Uses the same wrapping list cursor and four-row scroll window as the dojo screen, here
        /// over xBishopChallengeMenu.lenAllChallenges.
        /// </summary>
        private void BishopChallengerunInterface(LocalInputHelper xInputMenu)
        {
            SoundSystem xSoundSystem = Program.GetTheGame().xSoundSystem;
            bool bChanged = false;
            if (xInputMenu.Up.bPressed)
            {
                bChanged = true;
                iShopPosition--;
                if (iShopPosition < 0)
                {
                    iShopPosition = xBishopChallengeMenu.lenAllChallenges.Count - 1;
                }
            }
            if (xInputMenu.Down.bPressed)
            {
                iShopPosition++;
                if (iShopPosition >= xBishopChallengeMenu.lenAllChallenges.Count)
                {
                    iShopPosition = 0;
                }
                bChanged = true;
            }

            if (bChanged)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Move");

                if (iScrollOffset <= (iShopPosition - 4))
                {
                    iScrollOffset = iShopPosition - 3;
                }
                else if (iScrollOffset > iShopPosition)
                {
                    iScrollOffset = iShopPosition;
                }
            }

            if (xInputMenu.Action.bPressed)
            {
                // A client's Action never starts a run: it closes the shop and opens a world
                // dialogue instead.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    //inform clients that they cannot start an arena challenge
                    ExitShop();
                    Program.game._Dialogue_EnterWorldDialogue("PerksAndPrayers_ClientsCanStart01", false, "");
                    Program.game.xDialogueSystem.iFadeCount = 0;

                    Program.GetTheGame().xSoundSystem.PlayInterfaceCue("Menu_Changed");

                }
                else if (xBishopChallengeMenu.lenAvailableChallenges.Contains(xBishopChallengeMenu.lenAllChallenges[iShopPosition]))
                {
                    // The host must have every player near the bishop, passing the bishop's
                    // position and 200f to the check, before a challenge from the available list
                    // can start.
                    if (!Program.game._Interaction_CheckIfEveryoneIsHere(CAS.GetNamedEntity(NPCCodex.NPCTypes.Halloween_Bishop).xTransform.v2Pos, 200f, 0))
                    {
                        //inform player that he cannot start an arena challenge unless everyone is there.
                        ExitShop();
                        Program.game._Dialogue_EnterWorldDialogue("PerksAndPrayers_GatherForNightmare01", false, "");
                        Program.game.xDialogueSystem.iFadeCount = 0;

                        Program.GetTheGame().xSoundSystem.PlayInterfaceCue("Menu_Changed");
                        // Returning here skips the MenuBack check for this call, since the shop
                        // has already been closed.
                        return;
                    }
                    else
                    {
                        // The run is started through the Arcadia bagman. If none is found, the
                        // shop stays open and nothing is started.
                        Bagmen.ArcadiaBagman xBagman = Program.game._EntityMaster_GetBagmanOfType<Bagmen.ArcadiaBagman>();
                        if (xBagman != null)
                        {
                            xBagman.InitiateRunWithBishopChallenge(xBishopChallengeMenu.lenAllChallenges[iShopPosition]);
                            ExitShop();
                        }
                    }
                }
            }
            if (xInputMenu.MenuBack.bPressed)
            {
                TransitionTo(ShopType.PreMenu); //backout back to main shop menu
                xSoundSystem.PlayInterfaceCue("Menu_Cancel");
            }
        }

        /// <summary>
        /// Outside the content window, Up and Down pick one of four colour categories (0 hair, 1
        /// poncho, 2 shirt, 3 pants), wrapping at both ends. Inside it, the cursor moves over a
        /// grid of six columns by five rows (0 to 29), and each move passes the colour to
        /// ChangeSelectedItem. Action applies the colour to the player; Back discards it and resets
        /// the preview.
        /// </summary>
        private void ColorSwapInterface(LocalInputHelper xInputMenu)
        {
            SoundSystem xSoundSystem = Program.GetTheGame().xSoundSystem;
            if (!bInContentWindow)
            {
                bool bChanged = false;

                if (xInputMenu.Down.bPressed)
                {
                    xHairStylistView.iSelectedColorCategory++;
                    if (xHairStylistView.iSelectedColorCategory > 3)
                    {
                        xHairStylistView.iSelectedColorCategory = 0;
                    }
                    bChanged = true;
                }
                if (xInputMenu.Up.bPressed)
                {
                    xHairStylistView.iSelectedColorCategory--;
                    if (xHairStylistView.iSelectedColorCategory < 0)
                    {
                        xHairStylistView.iSelectedColorCategory = 3;
                    }
                    bChanged = true;
                }
                if (bChanged)
                {
                    // When the category changes, the grid cursor is placed on the preview's
                    // current colour for that category, cast to its byte value.
                    if (xHairStylistView.iSelectedColorCategory == 0) iShopPosition = (byte)xHairStylistView.xPreviewDisplay.xClothingSet.enHairColor;
                    else if (xHairStylistView.iSelectedColorCategory == 1) iShopPosition = (byte)xHairStylistView.xPreviewDisplay.xClothingSet.enPonchoColor;
                    else if (xHairStylistView.iSelectedColorCategory == 2) iShopPosition = (byte)xHairStylistView.xPreviewDisplay.xClothingSet.enShirtColor;
                    else if (xHairStylistView.iSelectedColorCategory == 3) iShopPosition = (byte)xHairStylistView.xPreviewDisplay.xClothingSet.enPantColor;
                }
            }
            else
            {
                if (xInputMenu.Down.bPressed)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Move");
                    // Down adds a row and wraps past the last row into the same column of the
                    // first, for example 27 + 6 = 33, and 33 % 6 = 3.
                    iShopPosition += 6;
                    if (iShopPosition >= 30)
                    {
                        iShopPosition = iShopPosition % 6;
                    }
                    ChangeSelectedItem((PlayerPalette.PonchoColors)(byte)iShopPosition);
                }
                if (xInputMenu.Up.bPressed)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Move");
                    // Up wraps above the first row into the same column of the last, for example 2
                    // - 6 = -4, plus 30 is 26.
                    iShopPosition -= 6;
                    if (iShopPosition < 0)
                    {
                        iShopPosition += 30;
                    }
                    ChangeSelectedItem((PlayerPalette.PonchoColors)(byte)iShopPosition);
                }
                if (xInputMenu.Right.bPressed)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Move");
                    // Right and Left wrap inside the current row of six. Right from 11 (column 5)
                    // goes to 6, and Left from 6 (column 0) goes to 11.
                    if (iShopPosition % 6 < 5)
                    {
                        iShopPosition++;
                    }
                    else
                    {
                        iShopPosition -= 5;
                    }
                    ChangeSelectedItem((PlayerPalette.PonchoColors)(byte)iShopPosition);
                }
                if (xInputMenu.Left.bPressed)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Move");
                    if (iShopPosition % 6 > 0)
                    {
                        iShopPosition--;
                    }
                    else
                    {
                        iShopPosition += 5;
                    }
                    ChangeSelectedItem((PlayerPalette.PonchoColors)(byte)iShopPosition);
                }
            }

            //handle the switch from outside to inside the window
            if (!bInContentWindow)
            {
                if (xInputMenu.Action.bPressed)
                {
                    // Action opens the grid but sends nothing; colours are applied only by Action
                    // inside the grid.
                    bInContentWindow = true;
                    xSoundSystem.PlayInterfaceCue("Menu_Changed");
                }
                if (xInputMenu.MenuBack.bPressed)
                {
                    TransitionTo(ShopType.PreMenu); //backout back to main shop menu
                    xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                }

            }
            else
            {
                if (xInputMenu.MenuBack.bPressed)
                {
                    bInContentWindow = false;
                    xSoundSystem.PlayInterfaceCue("Menu_Cancel");

                    // Cancelling rebuilds the preview from a new ClothingSet made from the
                    // player's own set and refreshes its shader, dropping any previewed colours.
                    // The cursor is then re-placed on the player's colour for the current
                    // category.
                    PlayerPalette.ClothingSet xClothingSet = Program.GetTheGame().xLocalPlayer.xEquipment.xClothingSet;
                    xHairStylistView.xPreviewDisplay.xClothingSet = new PlayerPalette.ClothingSet(xClothingSet);
                    xHairStylistView.xPreviewDisplay.RefreshShaderValues();

                    if (xHairStylistView.iSelectedColorCategory == 0) iShopPosition = (byte)xHairStylistView.xPreviewDisplay.xClothingSet.enHairColor;
                    else if (xHairStylistView.iSelectedColorCategory == 1) iShopPosition = (byte)xHairStylistView.xPreviewDisplay.xClothingSet.enPonchoColor;
                    else if (xHairStylistView.iSelectedColorCategory == 2) iShopPosition = (byte)xHairStylistView.xPreviewDisplay.xClothingSet.enShirtColor;
                    else if (xHairStylistView.iSelectedColorCategory == 3) iShopPosition = (byte)xHairStylistView.xPreviewDisplay.xClothingSet.enPantColor;
                }
                // Action writes the highlighted colour into the player's real clothing set for the
                // selected category and stays in the grid, so several colours can be applied in
                // turn.
                if (xInputMenu.Action.bPressed)
                {
                    Game1 xGame = Program.GetTheGame();
                    if (xHairStylistView.iSelectedColorCategory == 0) xGame.xLocalPlayer.xEquipment.xClothingSet.enHairColor = (PlayerPalette.PonchoColors)(byte)iShopPosition;
                    else if (xHairStylistView.iSelectedColorCategory == 1) xGame.xLocalPlayer.xEquipment.xClothingSet.enPonchoColor = (PlayerPalette.PonchoColors)(byte)iShopPosition;
                    else if (xHairStylistView.iSelectedColorCategory == 2) xGame.xLocalPlayer.xEquipment.xClothingSet.enShirtColor = (PlayerPalette.PonchoColors)(byte)iShopPosition;
                    else if (xHairStylistView.iSelectedColorCategory == 3) xGame.xLocalPlayer.xEquipment.xClothingSet.enPantColor = (PlayerPalette.PonchoColors)(byte)iShopPosition;
                    xSoundSystem.PlayInterfaceCue("Buy_item");

                    // The player's entity shader is refreshed from the updated set so the change
                    // shows at once.
                    xGame.xLocalPlayer.xEntity.xRenderComponent.RefreshColorShader(xGame.xLocalPlayer.xEquipment.xClothingSet);

                    // Every change is sent over the network. The client message carries the type,
                    // a packet id and five colour bytes (hair, skin, poncho, shirt, pants), and
                    // the skin colour is included even though this screen never edits it.
                    if (xGame.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                    {
                        OutMessage xOutMessage = xGame._Network_CreateMessage();
                        xOutMessage.Write(NetworkMessage.MessageTypes.PlayerChangesHair);
                        xOutMessage.Write((byte)1); //packetID
                        xOutMessage.Write((byte)xGame.xLocalPlayer.xEquipment.xClothingSet.enHairColor);
                        xOutMessage.Write((byte)xGame.xLocalPlayer.xEquipment.xClothingSet.enSkinColor);
                        xOutMessage.Write((byte)xGame.xLocalPlayer.xEquipment.xClothingSet.enPonchoColor);
                        xOutMessage.Write((byte)xGame.xLocalPlayer.xEquipment.xClothingSet.enShirtColor);
                        xOutMessage.Write((byte)xGame.xLocalPlayer.xEquipment.xClothingSet.enPantColor);
                        xGame._Network_SendMessage(xOutMessage, 3, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                    }
                    else if (xGame.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        // The server message has the same fields in the same order plus the local
                        // player's connection identifier at the end, so readers on the other side
                        // must read the fields in exactly this order.
                        OutMessage xOutMessage = xGame._Network_CreateMessage();
                        xOutMessage.Write(NetworkMessage.MessageTypes.PlayerChangesHair);
                        xOutMessage.Write((byte)1); //packetID
                        xOutMessage.Write((byte)xGame.xLocalPlayer.xEquipment.xClothingSet.enHairColor);
                        xOutMessage.Write((byte)xGame.xLocalPlayer.xEquipment.xClothingSet.enSkinColor);
                        xOutMessage.Write((byte)xGame.xLocalPlayer.xEquipment.xClothingSet.enPonchoColor);
                        xOutMessage.Write((byte)xGame.xLocalPlayer.xEquipment.xClothingSet.enShirtColor);
                        xOutMessage.Write((byte)xGame.xLocalPlayer.xEquipment.xClothingSet.enPantColor);
                        xOutMessage.Write(xGame.xLocalPlayer.iConnectionIdentifier);
                        xGame._Network_SendMessage(xOutMessage, 3, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                    }
                }
            }
        }
    }
}
