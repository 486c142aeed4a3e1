/*
 * Runs the per-frame input logic for several shop sub-menus and the bulk sale of misc items.
 * CalculateMiscSell filters the local player's inventory and prices what can be sold. SellMisc
 * records the sale for a replay, pays the total and removes those stacks. The interface methods
 * take a LocalInputHelper and move a cursor held in fields shared across menus: iShopPosition with
 * iScrollOffset, or the quick-level selection and scroll fields. On Action or MenuBack they commit
 * the change, play a sound cue and then either call TransitionTo(ShopType.PreMenu) or set
 * iOpenCloseCounter to -1. The pet screen also uses bInContentWindow to switch between grid
 * navigation and editing one pet count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Steamworks;

namespace SoG
{
    public partial class ShopMenu
    {
        #region Misc

        // Returns the sellable items; outputs their total amount and total sell value
        public List<Inventory.DisplayItem> CalculateMiscSell(PlayerView xPlayer, out int iItemAmount, out int iSellValue)
        {
            // Get all items of the misc type
            var entries = Program.GetTheGame().xLocalPlayer.xInventory.denxInventory
                .Select(entry => entry)
                .Where(entry => entry.Value.iAmount > 0);
            // Keeps only entries whose category list includes Misc. An item can carry several
            // categories, so the KeyItem and NoDropNoTrade exclusions below still have to be
            // checked separately. Together with the previous filter, only stacks with a positive
            // amount reach the price sum.
            entries = entries.Where(entry => entry.Value.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Misc));
            // Materialises the filtered pairs into a List of DisplayItem values, which the removal
            // loop below needs because it edits the collection in place.
            var entriesToSell = entries.ToDictionary(pair => pair.Key, pair => pair.Value).Values.ToList();

            // Remove any item that is Key or NoDrop, NoTrade
            for (int i = 0; i < entriesToSell.Count; i++)
            {
                // Misc items also tagged KeyItem or NoDropNoTrade are never sold or counted, even
                // though they passed the Misc filter.
                if (entriesToSell[i].xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.KeyItem) || entriesToSell[i].xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.NoDropNoTrade))
                {
                    // Decrementing i after RemoveAt makes the next iteration re-examine index i,
                    // which now holds the element that shifted down. Without it, every item that
                    // follows a removed one would be skipped.
                    entriesToSell.RemoveAt(i--);
                    continue;
                }
            }

            // Compute sum of all misc items
            int iMiscValue = 0;
            int iMiscAmount = 0;
            // Each unit is priced at its base iValue scaled by fSellPenalty. The int cast
            // truncates toward zero, and the result is raised to at least 1, so no sellable item
            // is worth nothing. If fSellPenalty were 0.25, a stack of 3 items with iValue 7 gives
            // (int)1.75 = 1 each, adding 3 to the value and 3 to the amount; an item with iValue 2
            // gives (int)0.5 = 0, which is lifted to 1.
            for (int i = 0; i < entriesToSell.Count; i++)
            {
                int iSingleItemValue = (int)(entriesToSell[i].xItemDescription.iValue * fSellPenalty);
                if (iSingleItemValue <= 0)
                    iSingleItemValue = 1;
                iMiscAmount += entriesToSell[i].iAmount;
                iMiscValue += iSingleItemValue * entriesToSell[i].iAmount;
            }
            // Both outputs are totals across all remaining stacks; iItemAmount sums unit counts,
            // not the number of distinct item types. An inventory with nothing sellable yields an
            // empty list and two zeros.
            iItemAmount = iMiscAmount;
            iSellValue = iMiscValue;
            return entriesToSell;

        }
        /// <summary>
        /// Sells every stack that CalculateMiscSell returns in one action: it credits the summed
        /// value once, then removes each stack entirely.
        /// </summary>
        public void SellMisc()
        {
            // The sale is recorded into an active replay before anything else, even when nothing
            // turns out to be sellable.
            if (CAS.RecordingReplay != null)
            {
                CAS.RecordingReplay.RecordSellMisc();
            }

            int iAmount, iValue;
            var entriesToSell = CalculateMiscSell(CAS.LocalPlayer, out iAmount, out iValue);
            if (entriesToSell.Count > 0)
            {
                PlayerView xPlayer = CAS.LocalPlayer;
                // Money is credited with the precomputed total before any items are removed, so
                // the payout uses the prices from the calculation. Each RemoveItem takes the full
                // stack amount that the calculation counted.
                xPlayer.xInventory.AddMoney(iValue);
                foreach (Inventory.DisplayItem entry in entriesToSell)
                {
                    xPlayer.xInventory.RemoveItem(entry.xItemDescription.enType, entry.iAmount);
                }
                Program.GetTheGame().xSoundSystem.PlayInterfaceCue("Buy_item");

                // The random tip only shows while bInMenu is set. Next(5) returns 0 to 4, so
                // iTipNum runs 1 to 5 and the ID ends in 01 through 05. The second argument tells
                // ChangeWelcomeMessage whether a translation exists for that ID.
                if (bInMenu)
                {
                    int iTipNum = CAS.RandomInVisual.Next(5) + 1;
                    string sTipID = "Shop_ArcadeMode_BuyMisc0" + iTipNum;

                    ChangeWelcomeMessage(CAS.GetLibraryText("NoticesAndTips", sTipID), CAS.TranslationExists("NoticesAndTips", sTipID));
                }
            }
        }
        #endregion

        #region QuickLevel

        /// <summary>
        /// Handles one frame of the quick level-up menu. iQuickLevelSelection 0 to 4 is a cursor in
        /// the skill row, and 5 to 9 a cursor in the talent row. Each row shows a five-entry window
        /// into lenRecentSkills or lenRecentTalents, shifted by its own scroll field. The list
        /// index is therefore selection + iQuickLevelScroll_Skills, or (selection - 5) +
        /// iQuickLevelScroll_Talents.
        /// </summary>
        private void QuickLevelInterface(LocalInputHelper xInputMenu)
        {
            SoundSystem xSoundSystem = Program.GetTheGame().xSoundSystem;
            // The row is decided from the cursor before it moves. The horizontal moves below
            // always put the cursor back inside that row, so the flag stays valid until Up or Down
            // recomputes it.
            bool bSkillChanged = iQuickLevelSelection < 5;

            if (xInputMenu.Left.bPressed)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Move");
                iQuickLevelSelection--;
                if (bSkillChanged)
                {
                    // Stepping left past the first visible slot keeps the cursor at slot 0 and
                    // scrolls instead. If that makes the list index -1, the cursor wraps to the
                    // last skill: with 8 recent skills the scroll becomes 3 and the cursor 4,
                    // which is index 7.
                    if (iQuickLevelSelection == -1)
                    {
                        iQuickLevelSelection++;
                        iQuickLevelScroll_Skills--;
                    }
                    if (iQuickLevelSelection + iQuickLevelScroll_Skills == -1)
                    {
                        iQuickLevelSelection = 4;
                        iQuickLevelScroll_Skills = Math.Max(0, Program.game.xGlobalData.xLocalRoguelikeData.lenRecentSkills.Count - 5);
                    }
                }
                else if (!bSkillChanged)
                {
                    // Same scrolling for the talent row, offset by 5. A cursor that falls to 4 is
                    // pushed back to 5 and the scroll is reduced. An index of -1 (selection +
                    // scroll == 4) wraps to slot 9 with scroll max(0, count - 5).
                    if (iQuickLevelSelection == 4)
                    {
                        iQuickLevelSelection++;
                        iQuickLevelScroll_Talents--;
                    }
                    if (iQuickLevelSelection + iQuickLevelScroll_Talents == 4)
                    {
                        iQuickLevelSelection = 9;
                        iQuickLevelScroll_Talents = Math.Max(0, Program.game.xGlobalData.xLocalRoguelikeData.lenRecentTalents.Count - 5);
                    }
                }
            }
            else if (xInputMenu.Right.bPressed)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Move");
                iQuickLevelSelection++;
                if (bSkillChanged)
                {
                    // Stepping right past slot 4 scrolls instead of moving. Once the index reaches
                    // the end of lenRecentSkills, both cursor and scroll reset to the first skill.
                    if (iQuickLevelSelection == 5)
                    {
                        iQuickLevelSelection--;
                        iQuickLevelScroll_Skills++;
                    }
                    if (iQuickLevelSelection + iQuickLevelScroll_Skills >= Program.game.xGlobalData.xLocalRoguelikeData.lenRecentSkills.Count)
                    {
                        iQuickLevelSelection = 0; iQuickLevelScroll_Skills = 0;
                    }
                }
                else if (!bSkillChanged)
                {
                    // Talent equivalent: slot 10 is pulled back to 9 with the scroll raised by 1.
                    // An index at or past the end (selection + scroll >= count + 5) wraps to slot
                    // 5 with scroll 0.
                    if (iQuickLevelSelection == 10)
                    {
                        iQuickLevelSelection--;
                        iQuickLevelScroll_Talents++;
                    }
                    if (iQuickLevelSelection + iQuickLevelScroll_Talents >= Program.game.xGlobalData.xLocalRoguelikeData.lenRecentTalents.Count + 5)
                    {
                        iQuickLevelScroll_Talents = 0;
                        iQuickLevelSelection = 5;
                    }
                }
            }
            // Up and Down both switch rows by moving the cursor five slots and wrapping modulo 10,
            // so 3 becomes 8 and 8 becomes 3. The row's scroll field is kept.
            if (xInputMenu.Up.bPressed || xInputMenu.Down.bPressed)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Move");
                iQuickLevelSelection += 5;
                if (iQuickLevelSelection >= 10)
                    iQuickLevelSelection -= 10;
                bSkillChanged = iQuickLevelSelection < 5;
            }
            // Clamps the cursor so it never points past the last entry of a row shorter than five;
            // with 3 recent talents, slot 9 becomes 7. This also corrects the left wrap to slot 4
            // or 9 when a list holds fewer than five entries.
            if (bSkillChanged)
            {
                if (iQuickLevelSelection >= Program.game.xGlobalData.xLocalRoguelikeData.lenRecentSkills.Count)
                {
                    iQuickLevelSelection = Program.game.xGlobalData.xLocalRoguelikeData.lenRecentSkills.Count - 1;
                }
            }
            else
            {
                if (iQuickLevelSelection - 5 >= Program.game.xGlobalData.xLocalRoguelikeData.lenRecentTalents.Count)
                {
                    iQuickLevelSelection = (Program.game.xGlobalData.xLocalRoguelikeData.lenRecentTalents.Count - 1) + 5;
                }
            }
            // Action levels the highlighted spell only when the player can level it and it is not
            // at its cap; otherwise the press does nothing.
            if (xInputMenu.Action.bPressed)
            {
                SpellCodex.SpellTypes enSelectedSpell;
                if (bSkillChanged)
                    enSelectedSpell = Program.game.xGlobalData.xLocalRoguelikeData.lenRecentSkills[iQuickLevelSelection + iQuickLevelScroll_Skills];
                else
                    enSelectedSpell = Program.game.xGlobalData.xLocalRoguelikeData.lenRecentTalents[(iQuickLevelSelection - 5) + iQuickLevelScroll_Talents];
                SpellDescription xSpellDescription = SpellCodex.GetSpellDescription(enSelectedSpell);
                PlayerView xPlayer = CAS.LocalPlayer;
                if (xPlayer.xViewStats.CanLevelSkill(xSpellDescription) && !xSpellDescription.IsMaxed(xPlayer))
                {
                    // A spell that can be equipped and is being learned for the first time (level
                    // 0) is also put into a quick slot before the level-up.
                    if (xSpellDescription.bEquippable && xPlayer.xViewStats.GetSkillLevel(xSpellDescription.enSpellType) == 0)
                    {
                        int iSpellSlotNumber = -1;
                        // In RogueLike mode, the slot number stored for this spell in
                        // deniSpellSlotLocations, if any, becomes the preferred slot.
                        if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
                        {
                            for (int i = 0; i < 10; i++)
                            {
                                if (Program.game.xGlobalData.xLocalRoguelikeData.deniSpellSlotLocations.ContainsKey(xSpellDescription.enSpellType))
                                {
                                    iSpellSlotNumber = Program.game.xGlobalData.xLocalRoguelikeData.deniSpellSlotLocations[xSpellDescription.enSpellType];
                                }
                            }
                        }
                        // The stored slot is used only when its number is positive and that quick
                        // slot is empty. Otherwise the first empty quick slot found is used. If
                        // none is free, the spell is learned without being equipped.
                        if (iSpellSlotNumber > 0 && xPlayer.xEquipment.GetQuickSlotByNumber(iSpellSlotNumber).enType == Equipment.QuickSlot.Type.Null)
                        {
                            Program.game._Spell_Equipped(xSpellDescription.enSpellType, Equipment.GetEquipSlotByNumber(iSpellSlotNumber), xPlayer);
                        }
                        else
                        {
                            Equipment.EquipSlot enEquipSlot = Program.game._Skill_LevelUp_TryFindEmptyQuickSlot();
                            if (enEquipSlot != Equipment.EquipSlot.Null)
                            {
                                Program.game._Spell_Equipped(xSpellDescription.enSpellType, enEquipSlot, xPlayer);
                            }
                        }
                    }
                    // The level-up happens whether or not a quick slot was found.
                    Program.game._Skill_LevelUp(xPlayer, xSpellDescription.enSpellType, 0);
                    xSoundSystem.PlayInterfaceCue("Menu_Changed");
                    xSoundSystem.PlayInterfaceCue("Puzzle_solved");
                    // After a level-up, the cursor and scroll of the current row return to its
                    // first entry.
                    if (bSkillChanged)
                    {
                        iQuickLevelSelection = 0;
                        iQuickLevelScroll_Skills = 0;
                    }
                    else
                    {
                        iQuickLevelSelection = 5;
                        iQuickLevelScroll_Talents = 0;
                    }
                    // When no silver skill points, talent points or gold skill points remain, the
                    // level-up notice is cleared and the menu closes. Returning here skips the
                    // MenuBack check for this frame.
                    if (xPlayer.xViewStats.iSkillPointsSilver == 0 &&
                       xPlayer.xViewStats.iTalentPoints == 0 &&
                       xPlayer.xViewStats.iSkillPointsGold == 0)
                    {
                        Program.game.xInGameMenu.bHasLeveled = false;
                        iOpenCloseCounter = -1;
                        return;
                    }
                }
            }
            if (xInputMenu.MenuBack.bPressed)
            {
                iOpenCloseCounter = -1;
                xSoundSystem.PlayInterfaceCue("Menu_Cancel");
            }
        }
        #endregion

        #region Lumber

        /// <summary>
        /// Handles one frame of the lumber purchase screen, where Left and Right pick an amount
        /// from 0 to 99999 and Action buys it.
        /// </summary>
        private void LumberInterface(LocalInputHelper xInputMenu)
        {
            SoundSystem xSoundSystem = Program.GetTheGame().xSoundSystem;
            {
                // Each click counter, once started, advances every frame and returns to 0 when it
                // reaches 4 (left) or 14 (right). The Left branch below restarts iLeftClickCounter
                // at 1.
                if (xLumberMenu.iLeftClickCounter > 0)
                {
                    xLumberMenu.iLeftClickCounter++;
                    if (xLumberMenu.iLeftClickCounter >= 4)
                        xLumberMenu.iLeftClickCounter = 0;
                }
                if (xLumberMenu.iRightClickCounter > 0)
                {
                    xLumberMenu.iRightClickCounter++;
                    if (xLumberMenu.iRightClickCounter >= 14)
                        xLumberMenu.iRightClickCounter = 0;
                }
                // Left only acts while more than 1 is selected, and holding the button speeds up
                // the change. The step is 1, plus 1 for each threshold passed at 60, 100, 150 and
                // 200 held frames, plus 3 more past 300. A press after 120 frames therefore takes
                // 3, and one after 300 frames takes 8. The result is clamped to 0.
                if (xInputMenu.Left.bPressed)
                {
                    if (xLumberMenu.iSelectedLumber > 1)
                    {
                        xSoundSystem.PlayInterfaceCue("Menu_Move");
                        xLumberMenu.iSelectedLumber--;
                        if (xInputMenu.Left.iFramesDown > 60)
                            xLumberMenu.iSelectedLumber -= 1;
                        if (xInputMenu.Left.iFramesDown > 100)
                            xLumberMenu.iSelectedLumber -= 1;
                        if (xInputMenu.Left.iFramesDown > 150)
                            xLumberMenu.iSelectedLumber -= 1;
                        if (xInputMenu.Left.iFramesDown > 200)
                            xLumberMenu.iSelectedLumber -= 1;
                        if (xInputMenu.Left.iFramesDown > 300)
                            xLumberMenu.iSelectedLumber -= 3;

                        xLumberMenu.iLeftClickCounter = 1;
                        if (xLumberMenu.iSelectedLumber < 0)
                            xLumberMenu.iSelectedLumber = 0;
                    }
                }
                else if (xInputMenu.Right.bPressed)
                {
                    // Right mirrors the same accelerated steps and only acts below 99999. The cap
                    // is applied after the branch because a large step can overshoot it; for
                    // example, 99995 + 8 becomes 99999.
                    if (xLumberMenu.iSelectedLumber < 99999)
                    {
                        xSoundSystem.PlayInterfaceCue("Menu_Move");
                        xLumberMenu.iSelectedLumber++;
                        if (xInputMenu.Right.iFramesDown > 60)
                            xLumberMenu.iSelectedLumber += 1;
                        if (xInputMenu.Right.iFramesDown > 100)
                            xLumberMenu.iSelectedLumber += 1;
                        if (xInputMenu.Right.iFramesDown > 150)
                            xLumberMenu.iSelectedLumber += 1;
                        if (xInputMenu.Right.iFramesDown > 200)
                            xLumberMenu.iSelectedLumber += 1;
                        if (xInputMenu.Right.iFramesDown > 300)
                            xLumberMenu.iSelectedLumber += 3;
                    }
                }
                if (xLumberMenu.iSelectedLumber > 99999)
                    xLumberMenu.iSelectedLumber = 99999;
                if (xInputMenu.Action.bPressed)
                {
                    int iLumberBeingHeld = 0;
                    // The cost depends on both the chosen amount and the persistent "lmb" value
                    // read as an int, which this method increases by every purchased amount.
                    int iCost = LumberMenu.GetCost(xLumberMenu.iSelectedLumber, (int)CAS.LocalPlayer.GetPersistentValue("lmb"), out iLumberBeingHeld);
                    // A purchase that costs exactly the player's money is allowed. Anything more
                    // plays the NoMana cue and leaves the screen open.
                    if (iCost <= CAS.LocalPlayer.xInventory.GetMoney())
                    {
                        CAS.LocalPlayer.xInventory.SubtractMoney(iCost);
                        // The key is created first, so the read-modify-write on the next line
                        // never reads a missing entry.
                        if (!CAS.LocalPlayer.dsfArbitraryPersistentCharacterValues.ContainsKey("lmb"))
                            CAS.LocalPlayer.dsfArbitraryPersistentCharacterValues["lmb"] = 0;
                        CAS.LocalPlayer.dsfArbitraryPersistentCharacterValues["lmb"] = CAS.LocalPlayer.dsfArbitraryPersistentCharacterValues["lmb"] + xLumberMenu.iSelectedLumber;
                        CAS.LocalPlayer.xInventory.AddItem(ItemCodex.ItemTypes._KeyItem_Lumber, xLumberMenu.iSelectedLumber);

                        xSoundSystem.PlayInterfaceCue("Buy_item");
                        // A completed purchase returns to the PreMenu; MenuBack does the same
                        // without buying.
                        TransitionTo(ShopType.PreMenu);
                    }
                    else
                        Program.game.xSoundSystem.PlayInterfaceCue("NoMana");
                }
                if (xInputMenu.MenuBack.bPressed)
                {
                    TransitionTo(ShopType.PreMenu);
                    xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                }
            }
        }
        #endregion LumberMenu

        #region ArcadiaPetShow

        /// <summary>
        /// Handles one frame of the Arcadia pet screen, which has two modes. While bInContentWindow
        /// is false, the cursor moves over a three-column grid of lenAllPetsAsList and Action opens
        /// the highlighted owned pet. While it is true, Left and Right edit that pet type's count
        /// in deniNumberOfPetsOnEnter, Action commits the count and MenuBack discards it.
        /// </summary>
        private void ArcadiaPetSwap(LocalInputHelper xInputMenu)
        {
            SoundSystem xSoundSystem = Program.GetTheGame().xSoundSystem;
            bool bSelectionChanged = false;

            if (!bInContentWindow)
            {
                int iPrevPosition = iShopPosition;
                if (xInputMenu.Up.bPressed)
                {
                    iShopPosition -= 3;
                    if (iShopPosition < 0)
                    {
                        // Moving up from the top row wraps to the same column of the last row,
                        // clamped to the last pet when that row is shorter. With 8 pets (rows
                        // start at 0, 3 and 6), position 1 goes to -2; its column is (-2 + 3) % 3
                        // = 1, giving 7. Position 2 gives 8, which is clamped to 7.
                        iShopPosition = ((xArcadiaPetIncreaseDecreaseMenu.lenAllPetsAsList.Count - 1) / 3) * 3 + ((iShopPosition + 3) % 3);
                        if (iShopPosition >= xArcadiaPetIncreaseDecreaseMenu.lenAllPetsAsList.Count)
                            iShopPosition = xArcadiaPetIncreaseDecreaseMenu.lenAllPetsAsList.Count - 1;
                    }
                }
                if (xInputMenu.Down.bPressed)
                {
                    iShopPosition += 3;
                    if (iShopPosition >= xArcadiaPetIncreaseDecreaseMenu.lenAllPetsAsList.Count)
                    {
                        // Moving down past the end wraps to the same column of the top row when
                        // the target row lies beyond the last one; otherwise it lands on the last
                        // pet. With 8 pets, position 7 becomes 10, and row 3 > 8 / 3 = 2, so it
                        // wraps to 1. Position 5 becomes 8, which is row 2, so it is clamped to 7.
                        if (iShopPosition / 3 > xArcadiaPetIncreaseDecreaseMenu.lenAllPetsAsList.Count / 3)
                        {
                            iShopPosition = ((iShopPosition + 3) % 3);
                        }
                        else
                        {
                            iShopPosition = xArcadiaPetIncreaseDecreaseMenu.lenAllPetsAsList.Count - 1;
                        }
                    }
                }
                if (xInputMenu.Right.bPressed)
                {
                    // Right wraps within the row. Stepping from column 2 into the next row's start
                    // subtracts 3. Stepping past the end of a short last row goes to that row's
                    // start, so 7 goes to 6 with 8 pets.
                    iShopPosition++;
                    if ((iShopPosition) % 3 == 0)
                        iShopPosition -= 3;
                    else if (iShopPosition >= xArcadiaPetIncreaseDecreaseMenu.lenAllPetsAsList.Count)
                        iShopPosition = (iShopPosition / 3) * 3;
                }
                if (xInputMenu.Left.bPressed)
                {
                    // Left from column 0 jumps to column 2 of the same row; the clamp below pulls
                    // it back when that slot is past the last pet.
                    if (iShopPosition % 3 > 0)
                        iShopPosition--;
                    else
                        iShopPosition += 2;
                }
                if (iShopPosition >= xArcadiaPetIncreaseDecreaseMenu.lenAllPetsAsList.Count)
                    iShopPosition = xArcadiaPetIncreaseDecreaseMenu.lenAllPetsAsList.Count - 1;

                bSelectionChanged = (iPrevPosition != iShopPosition);
                if (bSelectionChanged)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Move");
                    // Three rows are visible, and the scroll row is moved so the cursor's row
                    // stays within rows scroll to scroll + 2. For example, cursor row 5 with
                    // scroll 2 sets scroll to 3.
                    if (iScrollOffset <= (iShopPosition / 3) - 3)
                        iScrollOffset = (iShopPosition / 3) - 2;
                    else if (iScrollOffset > (iShopPosition / 3))
                        iScrollOffset = (iShopPosition / 3);
                }
            }

            // Button mode
            if (!bInContentWindow)
            {
                if (xInputMenu.Action.bPressed)
                {
                    // Only an index inside lenOwnedPetsAsList whose pet type is present in
                    // deniPetsOwned can be opened; otherwise the NoMana cue plays. Returning stops
                    // MenuBack from being handled in the same frame.
                    if (xArcadiaPetIncreaseDecreaseMenu.lenOwnedPetsAsList.Count > iShopPosition &&
                        CAS.LocalRogueLikeData.deniPetsOwned.ContainsKey(xArcadiaPetIncreaseDecreaseMenu.lenOwnedPetsAsList[iShopPosition]))
                    {
                        xArcadiaPetIncreaseDecreaseMenu.iSelectFlash = 1;
                        bInContentWindow = true;
                        xSoundSystem.PlayInterfaceCue("Menu_Changed");
                    }
                    else
                    {
                        Program.game.xSoundSystem.PlayInterfaceCue("NoMana");
                    }
                    return;
                }
                if (xInputMenu.MenuBack.bPressed)
                {
                    TransitionTo(ShopType.PreMenu);
                    xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                }
            }
            // Button mode: Pet selection
            else
            {
                // deniNumberOfPetsOnEnter holds the working count for each pet type and is edited
                // in place, so the sum below includes pending changes. The limit is byPetSizeLevel
                // times the per-level allowance read from SpellVariable.
                NPCCodex.NPCTypes enPetType = xArcadiaPetIncreaseDecreaseMenu.lenOwnedPetsAsList[iShopPosition];
                int iOriginalAmount = xArcadiaPetIncreaseDecreaseMenu.deniNumberOfPetsOnEnter[enPetType];
                int iTotalOwnedAmount = CAS.LocalRogueLikeData.deniPetsOwned[enPetType];
                int iTotalPetsInArcadiaRightNow = 0;
                foreach (ushort u in xArcadiaPetIncreaseDecreaseMenu.deniNumberOfPetsOnEnter.Values)
                    iTotalPetsInArcadiaRightNow += u; // Summing it all!
                int iPetAmountPermitted = CAS.LocalRogueLikeData.byPetSizeLevel * SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadiaPetMaxIncrease_AllowedPetsPerLevel);
                // With the sum at or above the limit, Right cannot add more of any type, though
                // Left can still remove.
                bool bLimitReached = iTotalPetsInArcadiaRightNow >= iPetAmountPermitted;
                if (xInputMenu.Right.bPressed)
                {
                    if (!bLimitReached)
                    {
                        // A type can only be raised up to the number of that pet the player owns;
                        // the count is stored as a ushort.
                        if (iTotalOwnedAmount > iOriginalAmount)
                        {
                            xArcadiaPetIncreaseDecreaseMenu.deniNumberOfPetsOnEnter[enPetType] =
                                (ushort)(xArcadiaPetIncreaseDecreaseMenu.deniNumberOfPetsOnEnter[enPetType] + 1);
                            xSoundSystem.PlayInterfaceCue("Menu_Move");
                            xArcadiaPetIncreaseDecreaseMenu.iIncreaseFlash = 1;
                        }
                    }
                }
                else if (xInputMenu.Left.bPressed)
                {
                    // Left lowers the working count and never takes it below 0.
                    if (iOriginalAmount > 0)
                    {
                        xArcadiaPetIncreaseDecreaseMenu.deniNumberOfPetsOnEnter[enPetType] =
                                (ushort)(xArcadiaPetIncreaseDecreaseMenu.deniNumberOfPetsOnEnter[enPetType] - 1);
                        xSoundSystem.PlayInterfaceCue("Menu_Move");
                        xArcadiaPetIncreaseDecreaseMenu.iDecreaseFlash = 1;
                    }
                }
                if (xInputMenu.Action.bPressed)
                {
                    // Saving credentials
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        Program.game._RogueLike_SetNewPetAmountInTown(enPetType, xArcadiaPetIncreaseDecreaseMenu.deniNumberOfPetsOnEnter[enPetType], CAS.LocalPlayer);
                        CAS.LocalRogueLikeData.deniPetsInTown[enPetType] = xArcadiaPetIncreaseDecreaseMenu.deniNumberOfPetsOnEnter[enPetType];
                    }
                    else
                    {
                        var xNewMessage = Program.game._Network_CreateMessage(NetworkMessageType.Unreliable, true);
                        xNewMessage.Write((byte)InGameMenu.NetworkMenuCommands.RogueLikeMenuCommand);
                        xNewMessage.Write((byte)InGameMenu.RogueLikeMenuCommands.Arcadia_AddingPetsCredentialsFromViewOnly);
                        xNewMessage.Write((int)enPetType);
                        xNewMessage.Write((byte)xArcadiaPetIncreaseDecreaseMenu.deniNumberOfPetsOnEnter[enPetType]);
                        Program.game._Network_SendMessage(xNewMessage, SequenceChannel.NPC_6, NetDeliveryMethod.ReliableOrdered);
                    }
                    xSoundSystem.PlayInterfaceCue("EquipGear");
                    bInContentWindow = false;
                    return;
                }
                if (xInputMenu.MenuBack.bPressed)
                {
                    bInContentWindow = false;
                    // Cancelling discards the edit by reloading this type's count from the current
                    // RogueLike session.
                    xArcadiaPetIncreaseDecreaseMenu.deniNumberOfPetsOnEnter[enPetType] = CAS.RogueLikeSession.GetPetAmountOfType(CAS.LocalPlayer, enPetType);
                    xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                }
            }
        }
        #endregion

        #region ArcadiaPetLureBuyAndSwitch

        /// <summary>
        /// Handles one frame of the pet lure list. Up and Down move through lenAllTamingItems with
        /// wrap-around at both ends, and Action on an available lure swaps it in.
        /// </summary>
        private void BuySwapPetLureInterface(LocalInputHelper xInputMenu)
        {
            SoundSystem xSoundSystem = Program.GetTheGame().xSoundSystem;
            bool bSelectionChanged = false;
            {
                if (xInputMenu.Up.bPressed)
                {
                    bSelectionChanged = true;
                    iShopPosition--;
                    if (iShopPosition < 0)
                        iShopPosition = xArcadiaPetLureBuyAndSwitchMenu.lenAllTamingItems.Count - 1;
                }
                if (xInputMenu.Down.bPressed)
                {
                    iShopPosition++;
                    if (iShopPosition >= xArcadiaPetLureBuyAndSwitchMenu.lenAllTamingItems.Count)
                        iShopPosition = 0;
                    bSelectionChanged = true;
                }
                if (bSelectionChanged)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Move");
                    // Five rows are visible, so the scroll follows the cursor to keep it within
                    // scroll to scroll + 4. After a wrap from the last item to 0, the second rule
                    // snaps the scroll to 0.
                    if (iScrollOffset <= iShopPosition - 5)
                        iScrollOffset = iShopPosition - 4;
                    else if (iScrollOffset > iShopPosition)
                        iScrollOffset = iShopPosition;
                }

                if (xInputMenu.Action.bPressed)
                {
                    // Lures not in lenTamingItemsAvailable ignore Action without a sound. For an
                    // available one, all taming items are reset first, then the chosen lure is set
                    // to an amount of exactly 1 in the local inventory. The menu then closes and
                    // an item-get watcher is created for it.
                    if (xArcadiaPetLureBuyAndSwitchMenu.lenTamingItemsAvailable.Contains(xArcadiaPetLureBuyAndSwitchMenu.lenAllTamingItems[iShopPosition]))
                    {
                        Program.game._RogueLike_ResetTamingItems();

                        Program.game.xLocalPlayer.xInventory.SetItemAmount(xArcadiaPetLureBuyAndSwitchMenu.lenAllTamingItems[iShopPosition], 1);

                        xSoundSystem.PlayInterfaceCue("EquipGear");

                        iOpenCloseCounter = -1;
                        Program.game._Item_CreateItemGetWatcher(CAS.LocalPlayer, xArcadiaPetLureBuyAndSwitchMenu.lenAllTamingItems[iShopPosition], 60, 0, true);
                    }
                }
                // MenuBack is ignored while bWillBuy is set.
                if (xInputMenu.MenuBack.bPressed && !xArcadiaPetLureBuyAndSwitchMenu.bWillBuy)
                {
                    TransitionTo(ShopType.PreMenu);
                    xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                }
            }
        }
        #endregion ArcadiaPetLureBuyAndSwitch

        #region Cinema

        /// <summary>
        /// Handles one frame of the replay cinema lists (general, friends, public and favorites).
        /// It moves through the list, plays the selected replay on Action and toggles it as a
        /// favorite on R1.
        /// </summary>
        private void CinemaInterface(LocalInputHelper xInputMenu)
        {
            SoundSystem xSoundSystem = Program.GetTheGame().xSoundSystem;
            {
                // While online replays are being fetched or an entry download is pending, all
                // other input is blocked. MenuBack only clears both flags and stays on this
                // screen.
                if (xCinemaMenu.bFetchingOnlineReplays || xCinemaMenu.bWaitingForEntryDownload)
                {
                    if (xInputMenu.MenuBack.bPressed)
                    {
                        xCinemaMenu.bFetchingOnlineReplays = false;
                        xCinemaMenu.bWaitingForEntryDownload = false;
                        xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                    }
                    return;
                }
                // lxGeneral is used for any menu that is not one of the three named lists. Friends
                // and Public count as online menus, which can page in more entries.
                var lxEntriesToShow = xCinemaMenu.lxGeneral;
                CinemaMenu.CinemaMenuEntry xShowEntry = null;
                bool bOnlineMenu = (enCurrentMenu == ShopType.Cinema_Friends || enCurrentMenu == ShopType.Cinema_Public);

                // Normal menu
                if (enCurrentMenu == ShopType.Cinema_Friends)
                    lxEntriesToShow = xCinemaMenu.lxFriends;
                else if (enCurrentMenu == ShopType.Cinema_Public)
                    lxEntriesToShow = xCinemaMenu.lxPublic;
                else if (enCurrentMenu == ShopType.Cinema_Favorites)
                    lxEntriesToShow = xCinemaMenu.lxFavorites;
                if (lxEntriesToShow.Count > 0)
                {
                    // The entry is read before Up or Down move the cursor, so an Action or R1
                    // pressed in the same frame acts on the entry highlighted when the frame
                    // began.
                    xShowEntry = lxEntriesToShow[iShopPosition];
                    bool bSelectionChanged = false;
                    if (xInputMenu.Up.bPressed)
                    {
                        bSelectionChanged = true;
                        iShopPosition--;
                        if (iShopPosition < 0)
                        {
                            iShopPosition = lxEntriesToShow.Count - 1;
                        }
                    }
                    if (xInputMenu.Down.bPressed)
                    {
                        iShopPosition++;
                        if (iShopPosition >= lxEntriesToShow.Count)
                        {
                            // Moving down past the last entry wraps to 0 in offline lists, or once
                            // the leaderboard end is reached. Otherwise more entries are requested
                            // and the cursor stays on the last one.
                            if (!bOnlineMenu || xCinemaMenu.bEndOfLeaderboardReached)
                                iShopPosition = 0;
                            else
                            {
                                Cinema_DownloadMoreEntries(enCurrentMenu);
                                iShopPosition -= 1;
                            }
                        }
                        bSelectionChanged = true;
                    }
                    if (bSelectionChanged)
                    {
                        xSoundSystem.PlayInterfaceCue("Menu_Move");
                        // Three rows are visible, and the scroll keeps the cursor within scroll to
                        // scroll + 2; a wrap to 0 resets it to 0.
                        if (iScrollOffset <= iShopPosition - 3)
                            iScrollOffset = iShopPosition - 2;
                        else if (iScrollOffset > iShopPosition)
                            iScrollOffset = iShopPosition;
                    }
                }

                // Selecting an entry
                if (xInputMenu.Action.bPressed && xShowEntry != null)
                {
                    xCinemaMenu.iSelectedEntryOnStart = iShopPosition;
                    // Async steam loading
                    if (xShowEntry.xAssociatedReplay == null)
                    {
                        // An entry without a loaded replay is an online one. A copy already stored
                        // as a favorite is played from its file. Otherwise, a Steam UGC download
                        // with priority 100 is started, its call handle is registered on
                        // callRemoteFileDownloaded and the menu enters the waiting state. A handle
                        // of 0 starts nothing.
                        var xFavorite = xCinemaMenu.GetFavorite_Online(xShowEntry.iSteamReplayUGCHandle);
                        if (xFavorite != null)
                        {
                            Program.game._RogueLike_Replays_TryLoadAndPlayInCinema(xFavorite.sFullPathToReplay);
                        }
                        else if (xShowEntry.iSteamReplayUGCHandle != 0)
                        {
                            SteamworksMan.xSteamData.callRemoteFileDownloaded.Set(SteamRemoteStorage.UGCDownload(new UGCHandle_t(xShowEntry.iSteamReplayUGCHandle), 100));
                            xCinemaMenu.bWaitingForEntryDownload = true;
                            // The same download call is also made by the R1 branch, which sets
                            // this flag to true instead.
                            xCinemaMenu.bDownloadingEntryForFavorite = false;
                        }
                    }
                    else if (xShowEntry.xAssociatedReplay.bShellVersion)
                    {
                        // A replay with bShellVersion set is played by loading it from
                        // sFullPathToReplay; any other loaded replay is played from memory.
                        Program.game._RogueLike_Replays_TryLoadAndPlayInCinema(xShowEntry.sFullPathToReplay);
                    }
                    else
                    {
                        Program.game._RogueLike_Replays_TryPlayInCinema(xShowEntry.xAssociatedReplay);
                    }
                    xSoundSystem.PlayInterfaceCue("Menu_Changed");
                }
                // Favoriting an entry
                if (xInputMenu.R1.bPressed && xShowEntry != null)
                {
                    CinemaMenu.CinemaMenuEntry xFavorite;
                    // The favorite counterpart is found by UGC handle in online lists, is the
                    // entry itself in the favorites list, and is looked up by file name in the
                    // general list. A null result means the replay is not yet a favorite.
                    if (enCurrentMenu == ShopType.Cinema_Public || enCurrentMenu == ShopType.Cinema_Friends)
                    {
                        xFavorite = xCinemaMenu.GetFavorite_Online(xShowEntry.iSteamReplayUGCHandle);
                    }
                    else if (enCurrentMenu == ShopType.Cinema_Favorites)
                    {
                        xFavorite = xShowEntry;
                    }
                    else
                    {
                        xFavorite = xCinemaMenu.GetFavorite_Offline(xShowEntry.xAssociatedReplay.sFileNameIfAny);
                    }
                    bool bInFavorites = xFavorite != null;
                    if (!bInFavorites)
                    {
                        // Use async loading for replays which are entries!
                        if (xShowEntry.xAssociatedReplay == null)
                        {
                            // An online entry is added by downloading it first with the favorite
                            // flag set; no add call is made in this frame.
                            if (xShowEntry.iSteamReplayUGCHandle != 0)
                            {
                                SteamworksMan.xSteamData.callRemoteFileDownloaded.Set(SteamRemoteStorage.UGCDownload(new UGCHandle_t(xShowEntry.iSteamReplayUGCHandle), 100));
                                xCinemaMenu.bWaitingForEntryDownload = true;
                                xCinemaMenu.bDownloadingEntryForFavorite = true;
                            }
                        }
                        else if (xShowEntry.xAssociatedReplay.bShellVersion)
                        {
                            // A bShellVersion replay is loaded in full from its file before being
                            // added to favorites.
                            var xLoadedReplay = Program.game._RogueLike_Replays_LoadReplayFromFile(xShowEntry.sFullPathToReplay);
                            Program.game._RogueLike_Replays_AddToFavorites(xLoadedReplay);
                        }
                        else
                        {
                            Program.game._RogueLike_Replays_AddToFavorites(xShowEntry.xAssociatedReplay);
                        }
                    }
                    else
                    {
                        Program.game._RogueLike_Replays_RemoveFromFavorites(xFavorite.xAssociatedReplay);
                        // After a removal in the favorites list, the scroll is limited to count -
                        // 3 (not below 0) and the cursor to the last entry. If 4 entries remain
                        // with scroll 2 and cursor 4, the scroll becomes 1 and the cursor 3.
                        if (enCurrentMenu == ShopType.Cinema_Favorites && iScrollOffset > lxEntriesToShow.Count - 3)
                        {
                            iScrollOffset = lxEntriesToShow.Count - 3;
                            if (iScrollOffset < 0)
                                iScrollOffset = 0;
                        }
                        if (enCurrentMenu == ShopType.Cinema_Favorites && iShopPosition >= xCinemaMenu.lxFavorites.Count)
                            iShopPosition = Math.Max(0, xCinemaMenu.lxFavorites.Count - 1);
                    }
                    xSoundSystem.PlayInterfaceCue("EquipGear");
                }
                if (xInputMenu.MenuBack.bPressed)
                {
                    // MenuBack returns to the PreMenu from any cinema list.
                    TransitionTo(ShopType.PreMenu);
                    xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                }
            }
        }
        #endregion

    }
}
