/*
 * Runs one call's worth of the translation browser in the main menu. The browser has a search bar,
 * a list of up to four search suggestions, a two-column grid of results and a subscribe popup, and
 * enCurrentGroup records which of these has focus. A shared counter, iVoteForTranslationPopup,
 * animates the popup opening and closing and blocks all input while it advances. When the counter
 * is idle, each call does these steps in order: moves focus for direction presses in the current
 * group, keeps the scroll offset and the subscribe target on the selected result, queues preview
 * fetches, rebuilds suggestions if the search text changed, and polls a running Steam UGC
 * download. It then handles confirm presses and finally back presses. Several branches return
 * early, which skips every later step for that call.
 */
using System;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Steamworks;


namespace SoG
{
    public partial class Game1 : Game
    {
        /// <summary>
        /// Reads menu input and updates the translation menu state in xGlobalData.xMainMenuData,
        /// the TranslationMenuSearchBar text input and the subscribed list in SteamworksMan. The
        /// help bar is rebuilt on every call while the search bar, suggestions or results have
        /// focus. Grid indices are laid out two per row: even indices are the left column, odd
        /// indices are the right column, and the row is index / 2.
        /// </summary>
        public void _Menu_LanguageBrowser_Interface()
        {
            // Because the next line stores the text on every call, this is true only on the call
            // where the text first differs. The suggestion rebuild below uses it so that
            // suggestions are recomputed once per edit rather than on every call. Choosing a
            // suggestion also writes this stored copy, so that choice does not count as an edit.
            bool bSearchTextChanged = xGlobalData.xMainMenuData.xTranslationMenu.sSearchInputLastFrame != xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].sInput;
            xGlobalData.xMainMenuData.xTranslationMenu.sSearchInputLastFrame = xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].sInput;
            // The counter has three ranges. Below 15 means the popup is opening, 15 to 60 means
            // idle, and above 60 means it is closing. Opening sets it to 1, so 14 calls pass
            // before it reaches 15 and input is handled. Closing sets it to 61. Values from 15 to
            // 60 are never incremented, so 15 stays put until a new transition starts.
            bool bPopupTimerRunning = xGlobalData.xMainMenuData.iVoteForTranslationPopup < 15 || xGlobalData.xMainMenuData.iVoteForTranslationPopup > 60;
            if (bPopupTimerRunning)
            {
                xGlobalData.xMainMenuData.iVoteForTranslationPopup++;
                // Trace of a close: 61 climbs to 75, and focus then returns to the grid with the
                // counter at 0. Since 0 is below 15, the counter climbs again, and input stays
                // blocked for 15 more calls until it reaches 15.
                bool bPopupTimerDone = xGlobalData.xMainMenuData.iVoteForTranslationPopup >= 75;
                if (bPopupTimerDone)
                {
                    xGlobalData.xMainMenuData.iVoteForTranslationPopup = 0;
                    xGlobalData.xMainMenuData.xTranslationMenu.enCurrentGroup = GlobalData.MainMenu.TranslationsMenu.CurrentGroup.InTranslations;
                }
            }
            else
            {
                // All input handling below runs only when the popup counter is idle.
                bool bOnSearchBar = xGlobalData.xMainMenuData.xTranslationMenu.enCurrentGroup == GlobalData.MainMenu.TranslationsMenu.CurrentGroup.OnSearchBar;
                if (bOnSearchBar)
                {
                    // The keyboard help bar lists MenuButton as Back. The controller bar adds
                    // Write for Action, which opens the gamepad text entry further down.
                    bool bKeyboard = xInput_Menu.enControlMode == LocalInputHelper.ControlMode.Keyboard;
                    if (bKeyboard)
                    {
                        this.xInGameMenu.ChangeBotHelpBar(new InGameMenu.HelpBarBotEntry[]
                        {
                            new InGameMenu.HelpBarBotEntry(this.xInput_Menu.SpecialAcceptButton, MiscTextLibrary_GetText("Menus", "InGameMenu_HelpBar_Search"), CAS.TranslationExists("Menus", "InGameMenu_HelpBar_Search")),
                            new InGameMenu.HelpBarBotEntry(this.xInput_Menu.MenuButton, MiscTextLibrary_GetText("Menus", "InGameMenu_HelpBar_Back"), CAS.TranslationExists("Menus", "InGameMenu_HelpBar_Back"))
                        });
                    }
                    else
                    {
                        this.xInGameMenu.ChangeBotHelpBar(new InGameMenu.HelpBarBotEntry[]
                        {
                            new InGameMenu.HelpBarBotEntry(this.xInput_Menu.Action, MiscTextLibrary_GetText("Menus", "InGameMenu_HelpBar_Write"), CAS.TranslationExists("Menus", "InGameMenu_HelpBar_Write")),
                            new InGameMenu.HelpBarBotEntry(this.xInput_Menu.SpecialAcceptButton, MiscTextLibrary_GetText("Menus", "InGameMenu_HelpBar_Search"), CAS.TranslationExists("Menus", "InGameMenu_HelpBar_Search")),
                            new InGameMenu.HelpBarBotEntry(this.xInput_Menu.MenuBack, MiscTextLibrary_GetText("Menus", "InGameMenu_HelpBar_Back"), CAS.TranslationExists("Menus", "InGameMenu_HelpBar_Back"))
                        });
                    }
                    // Up from the search bar jumps to the bottom of the grid. It lands on the left
                    // cell of the last row, clears the suggestions and stops text entry.
                    bool bUpPressed = xInput_Menu.Up.bPressed;
                    if (bUpPressed)
                    {
                        bool bHasResults = xGlobalData.xMainMenuData.xTranslationMenu.lxDisplayTranslations.Count > 0;
                        if (bHasResults)
                        {
                            xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation = xGlobalData.xMainMenuData.xTranslationMenu.lxDisplayTranslations.Count - 1;
                            // Trace: with Count 6, the last index is 5, which is odd and in the
                            // right column, so the selection becomes 4. With Count 5 the last
                            // index is 4, which is even, so it stays 4.
                            bool bInRightColumn = (xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation) % 2 == 1;
                            if(bInRightColumn)
                            {
                                xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation -= 1;
                            }
                            xGlobalData.xMainMenuData.xTranslationMenu.enCurrentGroup = GlobalData.MainMenu.TranslationsMenu.CurrentGroup.InTranslations;
                            xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].bIsActive = false;
                            xGlobalData.xMainMenuData.xTranslationMenu.lsCurrentSearchSuggestions.Clear();
                            xSoundSystem.PlayInterfaceCue("Menu_Move");
                        }
                    }
                    else
                    {
                        // Down from the search bar prefers the suggestion list and falls back to
                        // the first result. If both are empty, nothing happens and no cue plays.
                        bool bDownPressed = xInput_Menu.Down.bPressed;
                        if (bDownPressed)
                        {
                            bool bHasSuggestions = xGlobalData.xMainMenuData.xTranslationMenu.lsCurrentSearchSuggestions.Count > 0;
                            if (bHasSuggestions)
                            {
                                xGlobalData.xMainMenuData.xTranslationMenu.iSelectedSuggestion = 0;
                                xGlobalData.xMainMenuData.xTranslationMenu.enCurrentGroup = GlobalData.MainMenu.TranslationsMenu.CurrentGroup.InSearchSuggestions;
                                xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].bIsActive = false;
                                xSoundSystem.PlayInterfaceCue("Menu_Move");
                            }
                            else
                            {
                                bool bHasResults = xGlobalData.xMainMenuData.xTranslationMenu.lxDisplayTranslations.Count > 0;
                                if (bHasResults)
                                {
                                    xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation = 0;
                                    xGlobalData.xMainMenuData.xTranslationMenu.enCurrentGroup = GlobalData.MainMenu.TranslationsMenu.CurrentGroup.InTranslations;
                                    xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].bIsActive = false;
                                    xSoundSystem.PlayInterfaceCue("Menu_Move");
                                }
                            }
                        }
                    }
                }
                else
                {
                    // While the suggestion list has focus, Up and Down walk through it, and its
                    // ends lead back to the search bar or on into the grid.
                    bool bInSuggestions = xGlobalData.xMainMenuData.xTranslationMenu.enCurrentGroup == GlobalData.MainMenu.TranslationsMenu.CurrentGroup.InSearchSuggestions;
                    if (bInSuggestions)
                    {
                        this.xInGameMenu.ChangeBotHelpBar(new InGameMenu.HelpBarBotEntry[]
                        {
                            new InGameMenu.HelpBarBotEntry(this.xInput_Menu.Action, MiscTextLibrary_GetText("Menus", "InGameMenu_HelpBar_Select"), CAS.TranslationExists("Menus", "InGameMenu_HelpBar_Select")),
                            new InGameMenu.HelpBarBotEntry(this.xInput_Menu.MenuBack, MiscTextLibrary_GetText("Menus", "InGameMenu_HelpBar_Back"), CAS.TranslationExists("Menus", "InGameMenu_HelpBar_Back"))
                        });
                        bool bUpPressed = xInput_Menu.Up.bPressed;
                        if (bUpPressed)
                        {
                            // Moving above the first suggestion returns focus to the search bar
                            // and reactivates typing. The return skips the rest of this call, so
                            // no cue plays and the back handling is not reached.
                            xGlobalData.xMainMenuData.xTranslationMenu.iSelectedSuggestion--;
                            bool bAboveFirstSuggestion = xGlobalData.xMainMenuData.xTranslationMenu.iSelectedSuggestion < 0;
                            if (bAboveFirstSuggestion)
                            {
                                xGlobalData.xMainMenuData.xTranslationMenu.iSelectedSuggestion = 0;
                                xGlobalData.xMainMenuData.xTranslationMenu.enCurrentGroup = GlobalData.MainMenu.TranslationsMenu.CurrentGroup.OnSearchBar;
                                xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].Activate();
                                return;
                            }
                            xSoundSystem.PlayInterfaceCue("Menu_Move");
                        }
                        else
                        {
                            bool bDownPressed = xInput_Menu.Down.bPressed;
                            if (bDownPressed)
                            {
                                // Trace: with 3 suggestions and selection 1, the check is 3 > 2,
                                // so the selection moves to 2. At selection 2 the check is 3 > 3,
                                // which is false, so focus leaves the list.
                                bool bHasNextSuggestion = xGlobalData.xMainMenuData.xTranslationMenu.lsCurrentSearchSuggestions.Count > xGlobalData.xMainMenuData.xTranslationMenu.iSelectedSuggestion + 1;
                                if (bHasNextSuggestion)
                                {
                                    xGlobalData.xMainMenuData.xTranslationMenu.iSelectedSuggestion++;
                                    xSoundSystem.PlayInterfaceCue("Menu_Move");
                                }
                                else
                                {
                                    // At the last suggestion, Down enters the grid at index 0 when
                                    // there are results. The suggestions are cleared, so they do
                                    // not reappear when the user comes back up.
                                    bool bHasResults = xGlobalData.xMainMenuData.xTranslationMenu.lxDisplayTranslations.Count > 0;
                                    if (bHasResults)
                                    {
                                        xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation = 0;
                                        xGlobalData.xMainMenuData.xTranslationMenu.enCurrentGroup = GlobalData.MainMenu.TranslationsMenu.CurrentGroup.InTranslations;
                                        xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].bIsActive = false;
                                        xGlobalData.xMainMenuData.xTranslationMenu.lsCurrentSearchSuggestions.Clear();
                                        xSoundSystem.PlayInterfaceCue("Menu_Move");
                                        return;
                                    }
                                    // With no results to enter, Down from the last suggestion
                                    // wraps focus back to the search bar. Suggestion selection
                                    // resets to 0 for the next visit.
                                    xGlobalData.xMainMenuData.xTranslationMenu.iSelectedSuggestion = 0;
                                    xGlobalData.xMainMenuData.xTranslationMenu.enCurrentGroup = GlobalData.MainMenu.TranslationsMenu.CurrentGroup.OnSearchBar;
                                    xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].Activate();
                                    return;
                                }
                            }
                        }
                    }
                    else
                    {
                        bool bInTranslations = xGlobalData.xMainMenuData.xTranslationMenu.enCurrentGroup == GlobalData.MainMenu.TranslationsMenu.CurrentGroup.InTranslations;
                        if (bInTranslations)
                        {
                            this.xInGameMenu.ChangeBotHelpBar(new InGameMenu.HelpBarBotEntry[]
                            {
                                new InGameMenu.HelpBarBotEntry(this.xInput_Menu.Action, MiscTextLibrary_GetText("Menus", "InGameMenu_HelpBar_Select"), CAS.TranslationExists("Menus", "InGameMenu_HelpBar_Select")),
                                new InGameMenu.HelpBarBotEntry(this.xInput_Menu.MenuBack, MiscTextLibrary_GetText("Menus", "InGameMenu_HelpBar_Back"), CAS.TranslationExists("Menus", "InGameMenu_HelpBar_Back"))
                            });
                            // Up moves one row up, and from the top row it wraps to the last row.
                            bool bUpPressed = xInput_Menu.Up.bPressed;
                            if (bUpPressed)
                            {
                                bool bInTopRow = xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation < 2;
                                if (bInTopRow)
                                {
                                    // Up from the top row wraps to the last row in the same
                                    // column. With Count 5 and selection 1: iLastIndex = 4, iLastRowStart = 4,
                                    // giving 4 + 1 = 5. That is out of range, so it clamps to 4,
                                    // since the last row has no right slot.
                                    int iLastIndex = xGlobalData.xMainMenuData.xTranslationMenu.lxDisplayTranslations.Count - 1;
                                    int iLastRowStart = iLastIndex - iLastIndex % 2;
                                    // Trace with Count 6 and selection 0: the last index is 5 and
                                    // the last row starts at 4, so the selection becomes 4 + 0 =
                                    // 4.
                                    xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation = iLastRowStart + xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation % 2;
                                    bool bPastEnd = xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation >= xGlobalData.xMainMenuData.xTranslationMenu.lxDisplayTranslations.Count;
                                    if (bPastEnd)
                                    {
                                        xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation = xGlobalData.xMainMenuData.xTranslationMenu.lxDisplayTranslations.Count - 1;
                                    }
                                    xSoundSystem.PlayInterfaceCue("Menu_Move");
                                }
                                else
                                {
                                    xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation -= 2;
                                    xSoundSystem.PlayInterfaceCue("Menu_Move");
                                }
                            }
                            else
                            {
                                bool bDownPressed = xInput_Menu.Down.bPressed;
                                if (bDownPressed)
                                {
                                    // Down from the last row wraps to the top row and keeps the
                                    // column, which works because index % 2 is already 0 or 1.
                                    // Trace with Count 5 and selection 4: the last row starts at
                                    // 4, this row starts at 4, so the selection becomes 0.
                                    int iLastIndex = xGlobalData.xMainMenuData.xTranslationMenu.lxDisplayTranslations.Count - 1;
                                    int iRowStart = xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation - xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation % 2;
                                    int iLastRowStart = iLastIndex - iLastIndex % 2;
                                    bool bInLastRow = iRowStart == iLastRowStart;
                                    if (bInLastRow)
                                    {
                                        xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation = xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation % 2;
                                        xSoundSystem.PlayInterfaceCue("Menu_Move");
                                    }
                                    else
                                    {
                                        // The step of 2 can pass the end when the row below is a
                                        // short last row. Trace with Count 5 and selection 3: 3 +
                                        // 2 = 5, which is at least 5, so the selection drops to 4,
                                        // the lone left cell.
                                        xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation += 2;
                                        bool bPastEnd = xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation >= xGlobalData.xMainMenuData.xTranslationMenu.lxDisplayTranslations.Count;
                                        if (bPastEnd)
                                        {
                                            xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation -= 1;
                                        }
                                        xSoundSystem.PlayInterfaceCue("Menu_Move");
                                    }
                                }
                                else
                                {
                                    // Left and Right act the same: each toggles between the two
                                    // cells of the current row. A left cell with no right partner
                                    // on a short last row stays put and plays no cue.
                                    bool bSidePressed = xInput_Menu.Left.bPressed || xInput_Menu.Right.bPressed;
                                    if (bSidePressed)
                                    {
                                        int iColumn = xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation % 2;
                                        bool bHasTwoColumns = xGlobalData.xMainMenuData.xTranslationMenu.lxDisplayTranslations.Count >= 2;
                                        if (bHasTwoColumns)
                                        {
                                            bool bInRightColumn = iColumn == 1;
                                            if (bInRightColumn)
                                            {
                                                xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation--;
                                                xSoundSystem.PlayInterfaceCue("Menu_Move");
                                            }
                                            else
                                            {
                                                bool bHasRightPartner = xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation + 1 < xGlobalData.xMainMenuData.xTranslationMenu.lxDisplayTranslations.Count;
                                                if (bHasRightPartner)
                                                {
                                                    xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation++;
                                                    xSoundSystem.PlayInterfaceCue("Menu_Move");
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Popup choices are 0, 1 and 2, and Up and Down wrap around these
                            // three. The choices are handled in the confirm section below: 0
                            // subscribes or unsubscribes, 1 closes, and 2 opens the comments page.
                            // Choices can only change while iTranslationDownloadState is 0, so
                            // they are frozen during a request.
                            bool bChoosingInPopup = xGlobalData.xMainMenuData.xTranslationMenu.enCurrentGroup == GlobalData.MainMenu.TranslationsMenu.CurrentGroup.Subscribe && xGlobalData.xMainMenuData.xTranslationMenu.iTranslationDownloadState == 0;
                            if (bChoosingInPopup)
                            {
                                // Up and Down are checked independently here, not as
                                // else-branches. If both are pressed on the same call, the
                                // selection changes twice and returns to where it was.
                                bool bUpPressed = this.xInput_Menu.Up.bPressed;
                                if (bUpPressed)
                                {
                                    xSoundSystem.PlayInterfaceCue("Menu_Move");
                                    xGlobalData.xMainMenuData.xTranslationMenu.iSubscribeSelection--;
                                    bool bBeforeFirstChoice = xGlobalData.xMainMenuData.xTranslationMenu.iSubscribeSelection < 0;
                                    if (bBeforeFirstChoice)
                                    {
                                        xGlobalData.xMainMenuData.xTranslationMenu.iSubscribeSelection = 2;
                                    }
                                }
                                bool bDownPressed = this.xInput_Menu.Down.bPressed;
                                if (bDownPressed)
                                {
                                    xSoundSystem.PlayInterfaceCue("Menu_Move");
                                    xGlobalData.xMainMenuData.xTranslationMenu.iSubscribeSelection++;
                                    bool bPastLastChoice = xGlobalData.xMainMenuData.xTranslationMenu.iSubscribeSelection > 2;
                                    if (bPastLastChoice)
                                    {
                                        xGlobalData.xMainMenuData.xTranslationMenu.iSubscribeSelection = 0;
                                    }
                                }
                            }
                        }
                    }
                }
                // A selection of -1 means nothing in the grid is chosen. Leaving the grid through
                // back sets it to -1.
                bool bHasSelection = xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation >= 0;
                if (bHasSelection)
                {
                    // Keeps fScrollOffset_Current between row - 1 and row for the selected row.
                    // Trace: selection 7 is row 3. An offset of 1 is raised to 2, an offset of 5
                    // is lowered to 3, and an offset of 2.5 is left alone.
                    bool bRowAboveView = xGlobalData.xMainMenuData.xTranslationMenu.fScrollOffset_Current < xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation / 2 - 1;
                    if (bRowAboveView)
                    {
                        xGlobalData.xMainMenuData.xTranslationMenu.fScrollOffset_Current = xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation / 2 - 1;
                    }
                    bool bRowBelowView = xGlobalData.xMainMenuData.xTranslationMenu.fScrollOffset_Current > xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation / 2;
                    if (bRowBelowView)
                    {
                        xGlobalData.xMainMenuData.xTranslationMenu.fScrollOffset_Current = xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation / 2;
                    }
                    // Refreshed on every call while a result is selected. The subscribe popup and
                    // the download poll use this entry and its iFileID, so they always act on the
                    // cell that was last highlighted.
                    xGlobalData.xMainMenuData.xTranslationMenu.xQueryToSubscribeTo = xGlobalData.xMainMenuData.xTranslationMenu.lxDisplayTranslations[xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation];
                }
                bool bAnyResults = xGlobalData.xMainMenuData.xTranslationMenu.lxDisplayTranslations.Count > 0;
                if (bAnyResults)
                {
                    int iResult = 0;
                    while (iResult < xGlobalData.xMainMenuData.xTranslationMenu.lxDisplayTranslations.Count)
                    {
                        // A preview state of 0 means no fetch has been queued. The entry is handed
                        // to __Network_FetchTranslationPreviewImageThread on the thread pool.
                        // Setting the state to 1 keeps later calls from queueing the same entry
                        // again.
                        bool bPreviewNotRequested = xGlobalData.xMainMenuData.xTranslationMenu.lxDisplayTranslations[iResult].iPreviewDownloadState == 0;
                        if (bPreviewNotRequested)
                        {
                            ThreadPool.QueueUserWorkItem(new WaitCallback(__Network_FetchTranslationPreviewImageThread), xGlobalData.xMainMenuData.xTranslationMenu.lxDisplayTranslations[iResult]);
                            xGlobalData.xMainMenuData.xTranslationMenu.lxDisplayTranslations[iResult].iPreviewDownloadState = 1;
                        }
                        iResult++;
                    }
                }
                // Suggestions are rebuilt only on the call where the text changed, while the
                // search bar has focus and its input is active. The list is cleared first, so an
                // empty search leaves no suggestions.
                bool bRebuildSuggestions = bSearchTextChanged && xGlobalData.xMainMenuData.xTranslationMenu.enCurrentGroup == GlobalData.MainMenu.TranslationsMenu.CurrentGroup.OnSearchBar && xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].bIsActive;
                if (bRebuildSuggestions)
                {
                    xGlobalData.xMainMenuData.xTranslationMenu.lsCurrentSearchSuggestions.Clear();
                    bool bHasSearchText = xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].sInput.Length > 0;
                    if (bHasSearchText)
                    {
                        // The list fills in four priority passes, stopping at 4 entries: English
                        // names by prefix, native names by prefix, English names containing the
                        // text anywhere, then native names containing it anywhere. Matching is
                        // case-insensitive through invariant lowercasing. Trace for the input
                        // "fr": a name starting with "Fr" arrives in the first pass, while a name
                        // with "fr" only in the middle arrives in the third.
                        foreach (string sEnglishName in xGlobalData.xMainMenuData.xTranslationMenu.lsSearchSuggestionsEnglish)
                        {
                            bool bSuggestionsFull = xGlobalData.xMainMenuData.xTranslationMenu.lsCurrentSearchSuggestions.Count >= 4;
                            if (bSuggestionsFull)
                            {
                                break;
                            }
                            string sLowerName = sEnglishName.ToLowerInvariant();
                            string sLowerInput = xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].sInput.ToLowerInvariant();
                            // The length check comes first so that Substring is never asked for
                            // more characters than the name has.
                            bool bPrefixMatch = sLowerName.Length >= sLowerInput.Length && sLowerName.Substring(0, sLowerInput.Length) == sLowerInput;
                            if (bPrefixMatch)
                            {
                                xGlobalData.xMainMenuData.xTranslationMenu.lsCurrentSearchSuggestions.Add(sEnglishName);
                            }
                        }
                        foreach (string sNativeName in xGlobalData.xMainMenuData.xTranslationMenu.lsSearchSuggestionsNative)
                        {
                            bool bSuggestionsFull = xGlobalData.xMainMenuData.xTranslationMenu.lsCurrentSearchSuggestions.Count >= 4;
                            if (bSuggestionsFull)
                            {
                                break;
                            }
                            // The later passes skip names already listed. This means a name that
                            // matched by prefix is not added a second time when it also matches as
                            // a substring.
                            bool bNotListed = !xGlobalData.xMainMenuData.xTranslationMenu.lsCurrentSearchSuggestions.Contains(sNativeName);
                            if (bNotListed)
                            {
                                string sLowerName = sNativeName.ToLowerInvariant();
                                string sLowerInput = xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].sInput.ToLowerInvariant();
                                bool bPrefixMatch = sLowerName.Length >= sLowerInput.Length && sLowerName.Substring(0, sLowerInput.Length) == sLowerInput;
                                if (bPrefixMatch)
                                {
                                    xGlobalData.xMainMenuData.xTranslationMenu.lsCurrentSearchSuggestions.Add(sNativeName);
                                }
                            }
                        }
                        foreach (string sEnglishName in xGlobalData.xMainMenuData.xTranslationMenu.lsSearchSuggestionsEnglish)
                        {
                            bool bSuggestionsFull = xGlobalData.xMainMenuData.xTranslationMenu.lsCurrentSearchSuggestions.Count >= 4;
                            if (bSuggestionsFull)
                            {
                                break;
                            }
                            bool bNotListed = !xGlobalData.xMainMenuData.xTranslationMenu.lsCurrentSearchSuggestions.Contains(sEnglishName);
                            if (bNotListed)
                            {
                                string sLowerName = sEnglishName.ToLowerInvariant();
                                bool bContainsInput = sLowerName.Contains(xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].sInput.ToLowerInvariant());
                                if (bContainsInput)
                                {
                                    xGlobalData.xMainMenuData.xTranslationMenu.lsCurrentSearchSuggestions.Add(sEnglishName);
                                }
                            }
                        }
                        foreach (string sNativeName in xGlobalData.xMainMenuData.xTranslationMenu.lsSearchSuggestionsNative)
                        {
                            bool bSuggestionsFull = xGlobalData.xMainMenuData.xTranslationMenu.lsCurrentSearchSuggestions.Count >= 4;
                            if (bSuggestionsFull)
                            {
                                break;
                            }
                            bool bNotListed = !xGlobalData.xMainMenuData.xTranslationMenu.lsCurrentSearchSuggestions.Contains(sNativeName);
                            if (bNotListed)
                            {
                                string sLowerName = sNativeName.ToLowerInvariant();
                                bool bContainsInput = sLowerName.Contains(xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].sInput.ToLowerInvariant());
                                if (bContainsInput)
                                {
                                    xGlobalData.xMainMenuData.xTranslationMenu.lsCurrentSearchSuggestions.Add(sNativeName);
                                }
                            }
                        }
                    }
                }
                // Any positive download state is polled here, including the 10 set when
                // unsubscribing. iTimeInDownload counts the calls spent polling and is reset to 0
                // whenever a request starts.
                bool bDownloadActive = xGlobalData.xMainMenuData.xTranslationMenu.iTranslationDownloadState > 0;
                if (bDownloadActive)
                {
                    xGlobalData.xMainMenuData.xTranslationMenu.iTimeInDownload++;
                    ulong iBytesDownloaded = 0UL;
                    ulong iBytesTotal = 0UL;
                    bool bGotDownloadInfo = SteamUGC.GetItemDownloadInfo(new PublishedFileId_t(xGlobalData.xMainMenuData.xTranslationMenu.xQueryToSubscribeTo.iFileID), out iBytesDownloaded, out iBytesTotal);
                    // Once bytes arrive, the state becomes 3 and the progress becomes a whole
                    // percentage. Trace: 512 of 2048 bytes gives 0.25 * 100, which is 25.
                    bool bBytesReceived = iBytesDownloaded > 0UL;
                    if (bBytesReceived)
                    {
                        xGlobalData.xMainMenuData.xTranslationMenu.iTranslationDownloadState = 3;
                        xGlobalData.xMainMenuData.xTranslationMenu.iTranslationDownloadProgress = (int)(iBytesDownloaded / (float)iBytesTotal * 100f);
                    }
                    else
                    {
                        // With no bytes reported yet, state 2 is checked for installation instead.
                        // The item counts as finished when Steam reports it installed and it is
                        // not yet in the local subscribed list. It is then added to that list and
                        // the state becomes 4, so this check does not fire again.
                        bool bAwaitingInstall = xGlobalData.xMainMenuData.xTranslationMenu.iTranslationDownloadState == 2;
                        if (bAwaitingInstall)
                        {
                            bool bDownloadInfoKnown = bGotDownloadInfo;
                            if (bDownloadInfoKnown)
                            {
                                EItemState enItemState = (EItemState)SteamUGC.GetItemState(new PublishedFileId_t(xGlobalData.xMainMenuData.xTranslationMenu.xQueryToSubscribeTo.iFileID));
                                bool bNewlyInstalled = enItemState.HasFlag(EItemState.k_EItemStateInstalled) && !SteamworksMan.xSteamData.IsSubscribed(xGlobalData.xMainMenuData.xTranslationMenu.xQueryToSubscribeTo.iFileID);
                                if (bNewlyInstalled)
                                {
                                    xGlobalData.xMainMenuData.xTranslationMenu.iTranslationDownloadState = 4;
                                    SteamworksMan.xSteamData.lxSubscribedList.Add(new PublishedFileId_t(xGlobalData.xMainMenuData.xTranslationMenu.xQueryToSubscribeTo.iFileID));
                                }
                            }
                        }
                    }
                }
                bool bSearchBarFocused = xGlobalData.xMainMenuData.xTranslationMenu.enCurrentGroup == GlobalData.MainMenu.TranslationsMenu.CurrentGroup.OnSearchBar;
                if (bSearchBarFocused)
                {
                    // Only controller mode has these bindings. MenuButton submits the search on
                    // this same call by raising the waiting flag that is read just below.
                    bool bController = xInput_Menu.enControlMode != LocalInputHelper.ControlMode.Keyboard;
                    if (bController)
                    {
                        bool bSubmitPressed = xInput_Menu.MenuButton.bPressed;
                        if (bSubmitPressed)
                        {
                            xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].bInputWaiting = true;
                        }
                        else
                        {
                            // MenuBack on a controller leaves the browser for the Options menu at
                            // once, so the general back handling further down never sees this
                            // press.
                            bool bBackPressed = xInput_Menu.MenuBack.bPressed;
                            if (bBackPressed)
                            {
                                xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].bIsActive = false;
                                xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.Options);
                            }
                            else
                            {
                                // Action on release opens Steam's gamepad text entry, prefilled
                                // with the current text and limited to 30 characters. It does not
                                // open while the Steam overlay is up, or while the guard that is
                                // set after choosing a suggestion on a controller is set.
                                bool bOpenGamepadKeyboard = xInput_Menu.Action.bReleased && !xGlobalData.xMainMenuData.bSteamOverlayUp && !xGlobalData.xMainMenuData.bActionButtonDelayGuard;
                                if (bOpenGamepadKeyboard)
                                {
                                    string sCurrentInput = xTextInputMaster.GetInputIfAny("TranslationMenuSearchBar");
                                    SteamUtils.ShowGamepadTextInput(EGamepadTextInputMode.k_EGamepadTextInputModeNormal, EGamepadTextInputLineMode.k_EGamepadTextInputLineModeSingleLine, "Enter a language!", 30U, sCurrentInput);
                                }
                            }
                        }
                    }
                    // However the waiting flag was raised, the search runs once with the current
                    // text and the flag is cleared. That keeps it from running again on the next
                    // call.
                    bool bInputWaiting = xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].bInputWaiting;
                    if (bInputWaiting)
                    {
                        _Menu_LanguageBrowser_Interface_Search(xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].sInput);
                        xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].bInputWaiting = false;
                    }
                    else
                    {
                        // Ctrl+V is checked only on calls where no search is waiting. Clipboard
                        // text is appended to the search text, and Trim is then applied to the
                        // input.
                        bool bPastePressed = xInput_Menu.KeyDown(Keys.LeftControl) && xInput_Menu.KeyPressed(Keys.V);
                        if (bPastePressed)
                        {
                            string sClipboard = "";
                            bool bClipboardHasText = (sClipboard = Utility.GetFromClipboard()) != null;
                            if (bClipboardHasText)
                            {
                                xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].sInput += sClipboard;
                                xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].Trim();
                            }
                        }
                    }
                }
                else
                {
                    bool bInSuggestions = xGlobalData.xMainMenuData.xTranslationMenu.enCurrentGroup == GlobalData.MainMenu.TranslationsMenu.CurrentGroup.InSearchSuggestions;
                    if (bInSuggestions)
                    {
                        // Enter or Action copies the chosen suggestion into the search bar and
                        // returns focus there. Storing the new text as the previous text keeps the
                        // next call from seeing an edit and refilling the list just cleared.
                        bool bChoosePressed = xInput_Menu.KeyDown(Keys.Enter) || xInput_Menu.Action.bPressed;
                        if (bChoosePressed)
                        {
                            xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].sInput = xGlobalData.xMainMenuData.xTranslationMenu.lsCurrentSearchSuggestions[xGlobalData.xMainMenuData.xTranslationMenu.iSelectedSuggestion];
                            xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].Activate();
                            xGlobalData.xMainMenuData.xTranslationMenu.enCurrentGroup = GlobalData.MainMenu.TranslationsMenu.CurrentGroup.OnSearchBar;
                            xGlobalData.xMainMenuData.xTranslationMenu.sSearchInputLastFrame = xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].sInput;
                            xGlobalData.xMainMenuData.xTranslationMenu.lsCurrentSearchSuggestions.Clear();
                            bool bController = xInput_Menu.enControlMode != LocalInputHelper.ControlMode.Keyboard;
                            if (bController)
                            {
                                // On a controller, the same Action press would otherwise open the
                                // gamepad text entry when it is released. The guard blocks that
                                // check on the search bar.
                                xGlobalData.xMainMenuData.bActionButtonDelayGuard = true;
                            }
                            // Returning here skips the back handling below for this call.
                            return;
                        }
                    }
                    else
                    {
                        bool bInTranslations = xGlobalData.xMainMenuData.xTranslationMenu.enCurrentGroup == GlobalData.MainMenu.TranslationsMenu.CurrentGroup.InTranslations;
                        if (bInTranslations)
                        {
                            // Action on a result opens the popup. Setting the counter to 1 starts
                            // the opening animation, the selection resets to the first choice, and
                            // bCurrentlySubscribing is cleared for this new popup.
                            bool bOpenPopup = xGlobalData.xMainMenuData.xTranslationMenu.xQueryToSubscribeTo != null && xInput_Menu.Action.bPressed;
                            if (bOpenPopup)
                            {
                                xGlobalData.xMainMenuData.iVoteForTranslationPopup = 1;
                                xGlobalData.xMainMenuData.xTranslationMenu.bCurrentlySubscribing = false;
                                xGlobalData.xMainMenuData.xTranslationMenu.enCurrentGroup = GlobalData.MainMenu.TranslationsMenu.CurrentGroup.Subscribe;
                                xGlobalData.xMainMenuData.xTranslationMenu.iSubscribeSelection = 0;
                                xSoundSystem.PlayInterfaceCue("Menu_Changed");
                            }
                        }
                        else
                        {
                            bool bPopupActionPressed = xGlobalData.xMainMenuData.xTranslationMenu.enCurrentGroup == GlobalData.MainMenu.TranslationsMenu.CurrentGroup.Subscribe && xInput_Menu.Action.bPressed;
                            if (bPopupActionPressed)
                            {
                                // The popup acts differently depending on whether this file is
                                // already in the local subscribed list: choice 0 subscribes if it
                                // is not and unsubscribes if it is. Every choice needs the
                                // download state to be 0, so presses during a running request are
                                // ignored.
                                bool bNotSubscribed = !SteamworksMan.xSteamData.IsSubscribed(xGlobalData.xMainMenuData.xTranslationMenu.xQueryToSubscribeTo.iFileID);
                                if (bNotSubscribed)
                                {
                                    bool bIdle = xGlobalData.xMainMenuData.xTranslationMenu.iTranslationDownloadState == 0;
                                    if (bIdle)
                                    {
                                        bool bCloseChosen = xGlobalData.xMainMenuData.xTranslationMenu.iSubscribeSelection == 1;
                                        if (bCloseChosen)
                                        {
                                            // Setting 61 starts the closing animation. When it
                                            // ends, the timer returns focus to the grid. The
                                            // return skips the back handling, so no second cancel
                                            // cue plays.
                                            xGlobalData.xMainMenuData.iVoteForTranslationPopup = 61;
                                            xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                                            return;
                                        }
                                        else
                                        {
                                            bool bSubscribeChosen = xGlobalData.xMainMenuData.xTranslationMenu.iSubscribeSelection == 0;
                                            if (bSubscribeChosen)
                                            {
                                                // State 1 marks the subscribe request as sent. The
                                                // Steam call result is stored in SteamworksMan so
                                                // its completion can be handled there, and the poll
                                                // above tracks download bytes from then on.
                                                xGlobalData.xMainMenuData.xTranslationMenu.iTranslationDownloadState = 1;
                                                xGlobalData.xMainMenuData.xTranslationMenu.bCurrentlySubscribing = true;
                                                SteamworksMan.xSteamData.callSubscribeUGCResult.Set(SteamUGC.SubscribeItem(new PublishedFileId_t(xGlobalData.xMainMenuData.xTranslationMenu.xQueryToSubscribeTo.iFileID)), null);
                                                xGlobalData.xMainMenuData.xTranslationMenu.iTimeInDownload = 0;
                                                xSoundSystem.PlayInterfaceCue("Menu_Changed");
                                            }
                                            else
                                            {
                                                bool bCommentsChosen = xGlobalData.xMainMenuData.xTranslationMenu.iSubscribeSelection == 2;
                                                if (bCommentsChosen)
                                                {
                                                    // Opens the item's page in the Steam overlay,
                                                    // anchored at its comments tab, with the file id
                                                    // built into the address.
                                                    SteamFriends.ActivateGameOverlayToWebPage("http://steamcommunity.com/sharedfiles/filedetails/?id=" + xGlobalData.xMainMenuData.xTranslationMenu.xQueryToSubscribeTo.iFileID + "#commentsTabFade");
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    bool bIdle = xGlobalData.xMainMenuData.xTranslationMenu.iTranslationDownloadState == 0;
                                    if (bIdle)
                                    {
                                        bool bCloseChosen = xGlobalData.xMainMenuData.xTranslationMenu.iSubscribeSelection == 1;
                                        if (bCloseChosen)
                                        {
                                            xGlobalData.xMainMenuData.iVoteForTranslationPopup = 61;
                                            xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                                            return;
                                        }
                                        else
                                        {
                                            bool bUnsubscribeChosen = xGlobalData.xMainMenuData.xTranslationMenu.iSubscribeSelection == 0;
                                            if (bUnsubscribeChosen)
                                            {
                                                // State 10 marks an unsubscribe in progress. Because
                                                // 10 is positive, the popup's choices and the close
                                                // option stay locked until something resets the
                                                // state.
                                                xGlobalData.xMainMenuData.xTranslationMenu.iTranslationDownloadState = 10;
                                                SteamworksMan.xSteamData.callUnsubscribeUGCResult.Set(SteamUGC.UnsubscribeItem(new PublishedFileId_t(xGlobalData.xMainMenuData.xTranslationMenu.xQueryToSubscribeTo.iFileID)), null);
                                                xGlobalData.xMainMenuData.xTranslationMenu.iTimeInDownload = 0;
                                                xSoundSystem.PlayInterfaceCue("Menu_Changed");
                                            }
                                            else
                                            {
                                                bool bCommentsChosen = xGlobalData.xMainMenuData.xTranslationMenu.iSubscribeSelection == 2;
                                                if (bCommentsChosen)
                                                {
                                                    SteamFriends.ActivateGameOverlayToWebPage("http://steamcommunity.com/sharedfiles/filedetails/?id=" + xGlobalData.xMainMenuData.xTranslationMenu.xQueryToSubscribeTo.iFileID + "#commentsTabFade");
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Back or Escape steps focus outward by one level. Every branch that does not
                // return reaches the cancel cue at the end.
                bool bStepBack = xInput_Menu.MenuBack.bPressed || xInput_Menu.KeyPressed(Keys.Escape);
                if (bStepBack)
                {
                    GlobalData.MainMenu.TranslationsMenu.CurrentGroup enGroup = xGlobalData.xMainMenuData.xTranslationMenu.enCurrentGroup;
                    if (enGroup != GlobalData.MainMenu.TranslationsMenu.CurrentGroup.OnSearchBar)
                    {
                        // From the suggestions or the grid, back returns to the search bar, clears
                        // the selection to -1 and the suggestions, and reactivates typing.
                        bool bInPopupOrWaiting = enGroup != GlobalData.MainMenu.TranslationsMenu.CurrentGroup.InSearchSuggestions && enGroup != GlobalData.MainMenu.TranslationsMenu.CurrentGroup.InTranslations;
                        if (bInPopupOrWaiting)
                        {
                            bool bNotWaiting = enGroup != GlobalData.MainMenu.TranslationsMenu.CurrentGroup.Waiting;
                            if (bNotWaiting)
                            {
                                // The popup closes only when no request is running. A state of 0
                                // or below starts the closing animation and resets the state to 0.
                                // Otherwise focus stays in the popup, but the cancel cue still
                                // plays.
                                bool bCanClosePopup = enGroup == GlobalData.MainMenu.TranslationsMenu.CurrentGroup.Subscribe && xGlobalData.xMainMenuData.xTranslationMenu.iTranslationDownloadState <= 0;
                                if (bCanClosePopup)
                                {
                                    xGlobalData.xMainMenuData.iVoteForTranslationPopup = 61;
                                    xGlobalData.xMainMenuData.xTranslationMenu.iTranslationDownloadState = 0;
                                }
                            }
                            else
                            {
                                // The Waiting group returns to the search bar the same way as the
                                // grid does, except that the suggestion list is left as it is.
                                xGlobalData.xMainMenuData.xTranslationMenu.enCurrentGroup = GlobalData.MainMenu.TranslationsMenu.CurrentGroup.OnSearchBar;
                                xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation = -1;
                                xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].Activate();
                            }
                        }
                        else
                        {
                            xGlobalData.xMainMenuData.xTranslationMenu.enCurrentGroup = GlobalData.MainMenu.TranslationsMenu.CurrentGroup.OnSearchBar;
                            xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation = -1;
                            xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].Activate();
                            xGlobalData.xMainMenuData.xTranslationMenu.lsCurrentSearchSuggestions.Clear();
                        }
                    }
                    else
                    {
                        // On the search bar only Escape counts here, because a controller MenuBack
                        // was already handled above and any other back press returns silently. The
                        // first Escape clears any suggestions and returns without a cue. A later
                        // Escape leaves for the Options menu.
                        bool bEscapePressed = xInput_Menu.KeyPressed(Keys.Escape);
                        if (bEscapePressed)
                        {
                            bool bHasSuggestions = xGlobalData.xMainMenuData.xTranslationMenu.lsCurrentSearchSuggestions.Count > 0;
                            if (bHasSuggestions)
                            {
                                xGlobalData.xMainMenuData.xTranslationMenu.lsCurrentSearchSuggestions.Clear();
                                return;
                            }
                            xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].bIsActive = false;
                            xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.Options);
                        }
                        else
                        {
                            return;
                        }
                    }
                    xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                }
            }
        }
    }
}
