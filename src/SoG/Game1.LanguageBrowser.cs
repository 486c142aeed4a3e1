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
        public void _Menu_LanguageBrowser_Interface()
        {
            // Compare with last frame's search text, so suggestions are rebuilt (see 304) only on
            // frames where the text actually changed.
            bool flag = xGlobalData.xMainMenuData.xTranslationMenu.sSearchInputLastFrame != xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].sInput;
            xGlobalData.xMainMenuData.xTranslationMenu.sSearchInputLastFrame = xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].sInput;
            // This counter doubles as a popup timer. While it is below 15 or above 60 it climbs by
            // one each frame and no menu input is handled. From 15 to 60 it holds still and the
            // interface below runs. Setting it to 1 (see 494) opens the popup. Setting it to 61
            // (see 515, 549, 593) runs it out to 75, where it wraps to 0 and focus goes back to
            // the result list.
            bool flag2 = xGlobalData.xMainMenuData.iVoteForTranslationPopup < 15 || xGlobalData.xMainMenuData.iVoteForTranslationPopup > 60;
            if (flag2)
            {
                xGlobalData.xMainMenuData.iVoteForTranslationPopup++;
                bool flag3 = xGlobalData.xMainMenuData.iVoteForTranslationPopup >= 75;
                if (flag3)
                {
                    xGlobalData.xMainMenuData.iVoteForTranslationPopup = 0;
                    xGlobalData.xMainMenuData.xTranslationMenu.enCurrentGroup = GlobalData.MainMenu.TranslationsMenu.CurrentGroup.InTranslations;
                }
            }
            else
            {
                bool flag4 = xGlobalData.xMainMenuData.xTranslationMenu.enCurrentGroup == GlobalData.MainMenu.TranslationsMenu.CurrentGroup.OnSearchBar;
                if (flag4)
                {
                    bool flag5 = xInput_Menu.enControlMode == LocalInputHelper.ControlMode.Keyboard;
                    if (flag5)
                    {
                        // With keyboard control, MenuButton is shown as back and there is no Write
                        // entry, since typing goes straight into the bar. Controllers show Action
                        // as Write, which opens the gamepad keyboard.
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
                    bool bPressed = xInput_Menu.Up.bPressed;
                    if (bPressed)
                    {
                        bool flag6 = xGlobalData.xMainMenuData.xTranslationMenu.lxDisplayTranslations.Count > 0;
                        if (flag6)
                        {
                            // Results sit two per row, with even indices in the left column. Up
                            // from the search bar lands on the left slot of the last row. With 5
                            // results the last index is 4, which is even, so it stays 4. With 6
                            // results it is 5, which is odd, so it becomes 4.
                            xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation = xGlobalData.xMainMenuData.xTranslationMenu.lxDisplayTranslations.Count - 1;
                            bool flag61 = (xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation) % 2 == 1;
                            if(flag61)
                            {
                                xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation -= 1;
                            }
                            xGlobalData.xMainMenuData.xTranslationMenu.enCurrentGroup = GlobalData.MainMenu.TranslationsMenu.CurrentGroup.InTranslations;
                            // Deactivate typing and drop the suggestions when focus moves to the
                            // results. The suggestions are not restored when coming back.
                            xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].bIsActive = false;
                            xGlobalData.xMainMenuData.xTranslationMenu.lsCurrentSearchSuggestions.Clear();
                            xSoundSystem.PlayInterfaceCue("Menu_Move");
                        }
                    }
                    else
                    {
                        bool bPressed2 = xInput_Menu.Down.bPressed;
                        if (bPressed2)
                        {
                            // Suggestions take priority over results when moving down from the
                            // bar.
                            bool flag7 = xGlobalData.xMainMenuData.xTranslationMenu.lsCurrentSearchSuggestions.Count > 0;
                            if (flag7)
                            {
                                xGlobalData.xMainMenuData.xTranslationMenu.iSelectedSuggestion = 0;
                                xGlobalData.xMainMenuData.xTranslationMenu.enCurrentGroup = GlobalData.MainMenu.TranslationsMenu.CurrentGroup.InSearchSuggestions;
                                xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].bIsActive = false;
                                xSoundSystem.PlayInterfaceCue("Menu_Move");
                            }
                            else
                            {
                                bool flag8 = xGlobalData.xMainMenuData.xTranslationMenu.lxDisplayTranslations.Count > 0;
                                if (flag8)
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
                    bool flag9 = xGlobalData.xMainMenuData.xTranslationMenu.enCurrentGroup == GlobalData.MainMenu.TranslationsMenu.CurrentGroup.InSearchSuggestions;
                    if (flag9)
                    {
                        this.xInGameMenu.ChangeBotHelpBar(new InGameMenu.HelpBarBotEntry[]
                        {
                            new InGameMenu.HelpBarBotEntry(this.xInput_Menu.Action, MiscTextLibrary_GetText("Menus", "InGameMenu_HelpBar_Select"), CAS.TranslationExists("Menus", "InGameMenu_HelpBar_Select")),
                            new InGameMenu.HelpBarBotEntry(this.xInput_Menu.MenuBack, MiscTextLibrary_GetText("Menus", "InGameMenu_HelpBar_Back"), CAS.TranslationExists("Menus", "InGameMenu_HelpBar_Back"))
                        });
                        bool bPressed3 = xInput_Menu.Up.bPressed;
                        if (bPressed3)
                        {
                            xGlobalData.xMainMenuData.xTranslationMenu.iSelectedSuggestion--;
                            bool flag10 = xGlobalData.xMainMenuData.xTranslationMenu.iSelectedSuggestion < 0;
                            if (flag10)
                            {
                                // Up from the first suggestion returns focus to the search bar. It
                                // returns at once, so this frame plays no sound and runs no other
                                // handling.
                                xGlobalData.xMainMenuData.xTranslationMenu.iSelectedSuggestion = 0;
                                xGlobalData.xMainMenuData.xTranslationMenu.enCurrentGroup = GlobalData.MainMenu.TranslationsMenu.CurrentGroup.OnSearchBar;
                                xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].Activate();
                                return;
                            }
                            xSoundSystem.PlayInterfaceCue("Menu_Move");
                        }
                        else
                        {
                            bool bPressed4 = xInput_Menu.Down.bPressed;
                            if (bPressed4)
                            {
                                bool flag11 = xGlobalData.xMainMenuData.xTranslationMenu.lsCurrentSearchSuggestions.Count > xGlobalData.xMainMenuData.xTranslationMenu.iSelectedSuggestion + 1;
                                if (flag11)
                                {
                                    xGlobalData.xMainMenuData.xTranslationMenu.iSelectedSuggestion++;
                                    xSoundSystem.PlayInterfaceCue("Menu_Move");
                                }
                                else
                                {
                                    // Down past the last suggestion moves into the results if
                                    // there are any. Otherwise it falls back to the search bar.
                                    // Either way the rest of the frame is skipped.
                                    bool flag12 = xGlobalData.xMainMenuData.xTranslationMenu.lxDisplayTranslations.Count > 0;
                                    if (flag12)
                                    {
                                        xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation = 0;
                                        xGlobalData.xMainMenuData.xTranslationMenu.enCurrentGroup = GlobalData.MainMenu.TranslationsMenu.CurrentGroup.InTranslations;
                                        xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].bIsActive = false;
                                        xGlobalData.xMainMenuData.xTranslationMenu.lsCurrentSearchSuggestions.Clear();
                                        xSoundSystem.PlayInterfaceCue("Menu_Move");
                                        return;
                                    }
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
                        bool flag13 = xGlobalData.xMainMenuData.xTranslationMenu.enCurrentGroup == GlobalData.MainMenu.TranslationsMenu.CurrentGroup.InTranslations;
                        if (flag13)
                        {
                            this.xInGameMenu.ChangeBotHelpBar(new InGameMenu.HelpBarBotEntry[]
                            {
                                new InGameMenu.HelpBarBotEntry(this.xInput_Menu.Action, MiscTextLibrary_GetText("Menus", "InGameMenu_HelpBar_Select"), CAS.TranslationExists("Menus", "InGameMenu_HelpBar_Select")),
                                new InGameMenu.HelpBarBotEntry(this.xInput_Menu.MenuBack, MiscTextLibrary_GetText("Menus", "InGameMenu_HelpBar_Back"), CAS.TranslationExists("Menus", "InGameMenu_HelpBar_Back"))
                            });
                            bool bPressed5 = xInput_Menu.Up.bPressed;
                            if (bPressed5)
                            {
                                bool flag14 = xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation < 2;
                                if (flag14)
                                {
                                    // Up from the top row wraps to the last row in the same
                                    // column. With Count 5 and selection 1: num = 4, num2 = 4,
                                    // giving 4 + 1 = 5. That is out of range, so it clamps to 4,
                                    // since the last row has no right slot.
                                    int num = xGlobalData.xMainMenuData.xTranslationMenu.lxDisplayTranslations.Count - 1;
                                    int num2 = num - num % 2;
                                    xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation = num2 + xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation % 2;
                                    bool flag15 = xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation >= xGlobalData.xMainMenuData.xTranslationMenu.lxDisplayTranslations.Count;
                                    if (flag15)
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
                                bool bPressed6 = xInput_Menu.Down.bPressed;
                                if (bPressed6)
                                {
                                    // Compare the left-slot index of the current row with that of
                                    // the last row. If they match, Down wraps to the top row and
                                    // keeps the column.
                                    int num3 = xGlobalData.xMainMenuData.xTranslationMenu.lxDisplayTranslations.Count - 1;
                                    int num4 = xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation - xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation % 2;
                                    int num5 = num3 - num3 % 2;
                                    bool flag16 = num4 == num5;
                                    if (flag16)
                                    {
                                        xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation = xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation % 2;
                                        xSoundSystem.PlayInterfaceCue("Menu_Move");
                                    }
                                    else
                                    {
                                        // Stepping down into a short last row from the right
                                        // column clamps to its left slot. With Count 5 and
                                        // selection 3: 3 + 2 = 5, which is out of range, so it
                                        // becomes 4.
                                        xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation += 2;
                                        bool flag17 = xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation >= xGlobalData.xMainMenuData.xTranslationMenu.lxDisplayTranslations.Count;
                                        if (flag17)
                                        {
                                            xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation -= 1;
                                        }
                                        xSoundSystem.PlayInterfaceCue("Menu_Move");
                                    }
                                }
                                else
                                {
                                    bool flag18 = xInput_Menu.Left.bPressed || xInput_Menu.Right.bPressed;
                                    if (flag18)
                                    {
                                        // Left and Right both just toggle the column. Moving right
                                        // is refused when the item has no partner, for example the
                                        // lone last item of an odd count.
                                        int num6 = xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation % 2;
                                        bool flag19 = xGlobalData.xMainMenuData.xTranslationMenu.lxDisplayTranslations.Count >= 2;
                                        if (flag19)
                                        {
                                            bool flag20 = num6 == 1;
                                            if (flag20)
                                            {
                                                xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation--;
                                                xSoundSystem.PlayInterfaceCue("Menu_Move");
                                            }
                                            else
                                            {
                                                bool flag21 = xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation + 1 < xGlobalData.xMainMenuData.xTranslationMenu.lxDisplayTranslations.Count;
                                                if (flag21)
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
                            // Up and Down cycle the three popup choices (0, 1, 2) with wraparound.
                            // This happens only while no download state is set, which locks the
                            // choice once an action starts.
                            bool flag22 = xGlobalData.xMainMenuData.xTranslationMenu.enCurrentGroup == GlobalData.MainMenu.TranslationsMenu.CurrentGroup.Subscribe && xGlobalData.xMainMenuData.xTranslationMenu.iTranslationDownloadState == 0;
                            if (flag22)
                            {
                                bool bPressed7 = this.xInput_Menu.Up.bPressed;
                                if (bPressed7)
                                {
                                    xSoundSystem.PlayInterfaceCue("Menu_Move");
                                    xGlobalData.xMainMenuData.xTranslationMenu.iSubscribeSelection--;
                                    bool flag23 = xGlobalData.xMainMenuData.xTranslationMenu.iSubscribeSelection < 0;
                                    if (flag23)
                                    {
                                        xGlobalData.xMainMenuData.xTranslationMenu.iSubscribeSelection = 2;
                                    }
                                }
                                bool bPressed8 = this.xInput_Menu.Down.bPressed;
                                if (bPressed8)
                                {
                                    xSoundSystem.PlayInterfaceCue("Menu_Move");
                                    xGlobalData.xMainMenuData.xTranslationMenu.iSubscribeSelection++;
                                    bool flag24 = xGlobalData.xMainMenuData.xTranslationMenu.iSubscribeSelection > 2;
                                    if (flag24)
                                    {
                                        xGlobalData.xMainMenuData.xTranslationMenu.iSubscribeSelection = 0;
                                    }
                                }
                            }
                        }
                    }
                }
                // An index of -1 means no result is selected (set at 600). Any index at or above 0
                // must be below the list count for the read at 287.
                bool flag25 = xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation >= 0;
                if (flag25)
                {
                    // Keep the selected row (index / 2) within the two visible rows: offset ≤ row
                    // ≤ offset + 1. With selection 7 the row is 3, so the offset is clamped into
                    // 2..3. Integer division drops the column.
                    bool flag26 = xGlobalData.xMainMenuData.xTranslationMenu.fScrollOffset_Current < xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation / 2 - 1;
                    if (flag26)
                    {
                        xGlobalData.xMainMenuData.xTranslationMenu.fScrollOffset_Current = xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation / 2 - 1;
                    }
                    bool flag27 = xGlobalData.xMainMenuData.xTranslationMenu.fScrollOffset_Current > xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation / 2;
                    if (flag27)
                    {
                        xGlobalData.xMainMenuData.xTranslationMenu.fScrollOffset_Current = xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation / 2;
                    }
                    // This item is the one the Subscribe group and the download check act on.
                    xGlobalData.xMainMenuData.xTranslationMenu.xQueryToSubscribeTo = xGlobalData.xMainMenuData.xTranslationMenu.lxDisplayTranslations[xGlobalData.xMainMenuData.xTranslationMenu.iSelectedTranslation];
                }
                bool flag28 = xGlobalData.xMainMenuData.xTranslationMenu.lxDisplayTranslations.Count > 0;
                if (flag28)
                {
                    int num7 = 0;
                    while (num7 < xGlobalData.xMainMenuData.xTranslationMenu.lxDisplayTranslations.Count)
                    {
                        // A preview state of 0 means it has not been requested yet. The state is
                        // set to 1 on this thread right after queueing, so each item is handed to
                        // the worker only once, even though this loop runs every frame.
                        bool flag29 = xGlobalData.xMainMenuData.xTranslationMenu.lxDisplayTranslations[num7].iPreviewDownloadState == 0;
                        if (flag29)
                        {
                            ThreadPool.QueueUserWorkItem(new WaitCallback(__Network_FetchTranslationPreviewImageThread), xGlobalData.xMainMenuData.xTranslationMenu.lxDisplayTranslations[num7]);
                            xGlobalData.xMainMenuData.xTranslationMenu.lxDisplayTranslations[num7].iPreviewDownloadState = 1;
                        }
                        num7++;
                    }
                }
                // Rebuild only when the text changed, the bar has focus and its input is active.
                // The list is cleared first, so empty text leaves no suggestions.
                bool flag30 = flag && xGlobalData.xMainMenuData.xTranslationMenu.enCurrentGroup == GlobalData.MainMenu.TranslationsMenu.CurrentGroup.OnSearchBar && xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].bIsActive;
                if (flag30)
                {
                    xGlobalData.xMainMenuData.xTranslationMenu.lsCurrentSearchSuggestions.Clear();
                    bool flag31 = xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].sInput.Length > 0;
                    if (flag31)
                    {
                        // Fill at most 4 suggestions, in priority order: English prefix matches,
                        // native prefix matches, then English and native substring matches. Later
                        // passes skip entries already added, so a name that matches in several
                        // passes appears once. Matching is case-insensitive via invariant
                        // lowercasing.
                        foreach (string text3 in xGlobalData.xMainMenuData.xTranslationMenu.lsSearchSuggestionsEnglish)
                        {
                            bool flag32 = xGlobalData.xMainMenuData.xTranslationMenu.lsCurrentSearchSuggestions.Count >= 4;
                            if (flag32)
                            {
                                break;
                            }
                            string text4 = text3.ToLowerInvariant();
                            string text5 = xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].sInput.ToLowerInvariant();
                            bool flag33 = text4.Length >= text5.Length && text4.Substring(0, text5.Length) == text5;
                            if (flag33)
                            {
                                xGlobalData.xMainMenuData.xTranslationMenu.lsCurrentSearchSuggestions.Add(text3);
                            }
                        }
                        foreach (string text6 in xGlobalData.xMainMenuData.xTranslationMenu.lsSearchSuggestionsNative)
                        {
                            bool flag34 = xGlobalData.xMainMenuData.xTranslationMenu.lsCurrentSearchSuggestions.Count >= 4;
                            if (flag34)
                            {
                                break;
                            }
                            bool flag35 = !xGlobalData.xMainMenuData.xTranslationMenu.lsCurrentSearchSuggestions.Contains(text6);
                            if (flag35)
                            {
                                string text7 = text6.ToLowerInvariant();
                                string text8 = xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].sInput.ToLowerInvariant();
                                bool flag36 = text7.Length >= text8.Length && text7.Substring(0, text8.Length) == text8;
                                if (flag36)
                                {
                                    xGlobalData.xMainMenuData.xTranslationMenu.lsCurrentSearchSuggestions.Add(text6);
                                }
                            }
                        }
                        foreach (string text9 in xGlobalData.xMainMenuData.xTranslationMenu.lsSearchSuggestionsEnglish)
                        {
                            bool flag37 = xGlobalData.xMainMenuData.xTranslationMenu.lsCurrentSearchSuggestions.Count >= 4;
                            if (flag37)
                            {
                                break;
                            }
                            bool flag38 = !xGlobalData.xMainMenuData.xTranslationMenu.lsCurrentSearchSuggestions.Contains(text9);
                            if (flag38)
                            {
                                string text10 = text9.ToLowerInvariant();
                                bool flag39 = text10.Contains(xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].sInput.ToLowerInvariant());
                                if (flag39)
                                {
                                    xGlobalData.xMainMenuData.xTranslationMenu.lsCurrentSearchSuggestions.Add(text9);
                                }
                            }
                        }
                        foreach (string text11 in xGlobalData.xMainMenuData.xTranslationMenu.lsSearchSuggestionsNative)
                        {
                            bool flag40 = xGlobalData.xMainMenuData.xTranslationMenu.lsCurrentSearchSuggestions.Count >= 4;
                            if (flag40)
                            {
                                break;
                            }
                            bool flag41 = !xGlobalData.xMainMenuData.xTranslationMenu.lsCurrentSearchSuggestions.Contains(text11);
                            if (flag41)
                            {
                                string text12 = text11.ToLowerInvariant();
                                bool flag42 = text12.Contains(xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].sInput.ToLowerInvariant());
                                if (flag42)
                                {
                                    xGlobalData.xMainMenuData.xTranslationMenu.lsCurrentSearchSuggestions.Add(text11);
                                }
                            }
                        }
                    }
                }
                // Any positive download state counts frames in iTimeInDownload. It is reset to 0
                // when a subscribe (527) or unsubscribe (560) starts.
                bool flag43 = xGlobalData.xMainMenuData.xTranslationMenu.iTranslationDownloadState > 0;
                if (flag43)
                {
                    xGlobalData.xMainMenuData.xTranslationMenu.iTimeInDownload++;
                    ulong num8 = 0UL;
                    ulong num9 = 0UL;
                    // The downloaded and total byte counts come from Steam. A non-zero downloaded
                    // count marks the state as 3 and sets a percentage. For example, 250 of 1000
                    // bytes gives 25.
                    bool itemDownloadInfo = SteamUGC.GetItemDownloadInfo(new PublishedFileId_t(xGlobalData.xMainMenuData.xTranslationMenu.xQueryToSubscribeTo.iFileID), out num8, out num9);
                    bool flag44 = num8 > 0UL;
                    if (flag44)
                    {
                        xGlobalData.xMainMenuData.xTranslationMenu.iTranslationDownloadState = 3;
                        xGlobalData.xMainMenuData.xTranslationMenu.iTranslationDownloadProgress = (int)(num8 / (float)num9 * 100f);
                    }
                    else
                    {
                        // In state 2, once Steam reports the item installed and it is not yet in
                        // the local subscribed list, set state 4. The file is then recorded, so
                        // IsSubscribed returns true from now on.
                        bool flag45 = xGlobalData.xMainMenuData.xTranslationMenu.iTranslationDownloadState == 2;
                        if (flag45)
                        {
                            bool flag46 = itemDownloadInfo;
                            if (flag46)
                            {
                                EItemState eitemState = (EItemState)SteamUGC.GetItemState(new PublishedFileId_t(xGlobalData.xMainMenuData.xTranslationMenu.xQueryToSubscribeTo.iFileID));
                                bool flag47 = eitemState.HasFlag(EItemState.k_EItemStateInstalled) && !SteamworksMan.xSteamData.IsSubscribed(xGlobalData.xMainMenuData.xTranslationMenu.xQueryToSubscribeTo.iFileID);
                                if (flag47)
                                {
                                    xGlobalData.xMainMenuData.xTranslationMenu.iTranslationDownloadState = 4;
                                    SteamworksMan.xSteamData.lxSubscribedList.Add(new PublishedFileId_t(xGlobalData.xMainMenuData.xTranslationMenu.xQueryToSubscribeTo.iFileID));
                                }
                            }
                        }
                    }
                }
                bool flag48 = xGlobalData.xMainMenuData.xTranslationMenu.enCurrentGroup == GlobalData.MainMenu.TranslationsMenu.CurrentGroup.OnSearchBar;
                if (flag48)
                {
                    // Only controllers use these buttons on the search bar. MenuButton submits the
                    // search, MenuBack leaves to Options and Action opens the gamepad keyboard.
                    bool flag49 = xInput_Menu.enControlMode != LocalInputHelper.ControlMode.Keyboard;
                    if (flag49)
                    {
                        bool bPressed9 = xInput_Menu.MenuButton.bPressed;
                        if (bPressed9)
                        {
                            xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].bInputWaiting = true;
                        }
                        else
                        {
                            bool bPressed10 = xInput_Menu.MenuBack.bPressed;
                            if (bPressed10)
                            {
                                xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].bIsActive = false;
                                xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.Options);
                            }
                            else
                            {
                                // Trigger on release, and only while the delay guard is off. The
                                // Action press that picked a suggestion (guard set at 481) must
                                // not open the gamepad keyboard right away.
                                bool flag50 = xInput_Menu.Action.bReleased && !xGlobalData.xMainMenuData.bSteamOverlayUp && !xGlobalData.xMainMenuData.bActionButtonDelayGuard;
                                if (flag50)
                                {
                                    string inputIfAny = xTextInputMaster.GetInputIfAny("TranslationMenuSearchBar");
                                    // The on-screen keyboard is prefilled with the current text
                                    // and capped at 30 characters. The result comes back through
                                    // the text input, not from this call.
                                    SteamUtils.ShowGamepadTextInput(EGamepadTextInputMode.k_EGamepadTextInputModeNormal, EGamepadTextInputLineMode.k_EGamepadTextInputLineModeSingleLine, "Enter a language!", 30U, inputIfAny);
                                }
                            }
                        }
                    }
                    // A pending submit runs the search with the current text. The flag is then
                    // cleared, so the search runs once per submit.
                    bool bInputWaiting = xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].bInputWaiting;
                    if (bInputWaiting)
                    {
                        _Menu_LanguageBrowser_Interface_Search(xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].sInput);
                        xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].bInputWaiting = false;
                    }
                    else
                    {
                        // Ctrl+V appends the clipboard text to the bar. A null clipboard result is
                        // ignored, and Trim runs after the append.
                        bool flag51 = xInput_Menu.KeyDown(Keys.LeftControl) && xInput_Menu.KeyPressed(Keys.V);
                        if (flag51)
                        {
                            string str = "";
                            bool flag52 = (str = Utility.GetFromClipboard()) != null;
                            if (flag52)
                            {
                                xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].sInput += str;
                                xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].Trim();
                            }
                        }
                    }
                }
                else
                {
                    bool flag53 = xGlobalData.xMainMenuData.xTranslationMenu.enCurrentGroup == GlobalData.MainMenu.TranslationsMenu.CurrentGroup.InSearchSuggestions;
                    if (flag53)
                    {
                        bool flag54 = xInput_Menu.KeyDown(Keys.Enter) || xInput_Menu.Action.bPressed;
                        if (flag54)
                        {
                            // The suggestion index is valid here. Entering this group needs a
                            // non-empty list, Down only moves within its count, and the list is
                            // cleared whenever focus leaves.
                            xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].sInput = xGlobalData.xMainMenuData.xTranslationMenu.lsCurrentSearchSuggestions[xGlobalData.xMainMenuData.xTranslationMenu.iSelectedSuggestion];
                            xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].Activate();
                            xGlobalData.xMainMenuData.xTranslationMenu.enCurrentGroup = GlobalData.MainMenu.TranslationsMenu.CurrentGroup.OnSearchBar;
                            // Sync the last-frame text to the chosen suggestion, so the next frame
                            // does not see a change and rebuild the list the user just picked
                            // from.
                            xGlobalData.xMainMenuData.xTranslationMenu.sSearchInputLastFrame = xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].sInput;
                            xGlobalData.xMainMenuData.xTranslationMenu.lsCurrentSearchSuggestions.Clear();
                            bool flag55 = xInput_Menu.enControlMode != LocalInputHelper.ControlMode.Keyboard;
                            if (flag55)
                            {
                                // Only controller input needs the guard. On keyboard, Action does
                                // not open the gamepad text input.
                                xGlobalData.xMainMenuData.bActionButtonDelayGuard = true;
                            }
                            return;
                        }
                    }
                    else
                    {
                        bool flag56 = xGlobalData.xMainMenuData.xTranslationMenu.enCurrentGroup == GlobalData.MainMenu.TranslationsMenu.CurrentGroup.InTranslations;
                        if (flag56)
                        {
                            // Open the popup only when a result is selected. The Subscribe group
                            // reads xQueryToSubscribeTo without a null check.
                            bool flag57 = xGlobalData.xMainMenuData.xTranslationMenu.xQueryToSubscribeTo != null && xInput_Menu.Action.bPressed;
                            if (flag57)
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
                            bool flag58 = xGlobalData.xMainMenuData.xTranslationMenu.enCurrentGroup == GlobalData.MainMenu.TranslationsMenu.CurrentGroup.Subscribe && xInput_Menu.Action.bPressed;
                            if (flag58)
                            {
                                // The same three choices serve both cases. Choice 0 subscribes or
                                // unsubscribes, depending on the current subscription. Choice 1
                                // closes the popup. Choice 2 opens the item's comments in the
                                // Steam overlay. Nothing happens once a download state is set.
                                bool flag59 = !SteamworksMan.xSteamData.IsSubscribed(xGlobalData.xMainMenuData.xTranslationMenu.xQueryToSubscribeTo.iFileID);
                                if (flag59)
                                {
                                    bool flag60 = xGlobalData.xMainMenuData.xTranslationMenu.iTranslationDownloadState == 0;
                                    if (flag60)
                                    {
                                        bool flag61 = xGlobalData.xMainMenuData.xTranslationMenu.iSubscribeSelection == 1;
                                        if (flag61)
                                        {
                                            // Choice 1 closes the popup by running the timer to
                                            // its wrap point.
                                            xGlobalData.xMainMenuData.iVoteForTranslationPopup = 61;
                                            xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                                            return;
                                        }
                                        else
                                        {
                                            bool flag62 = xGlobalData.xMainMenuData.xTranslationMenu.iSubscribeSelection == 0;
                                            if (flag62)
                                            {
                                                // Set the state before the request is sent. Further
                                                // Action presses and selection moves are then
                                                // ignored until the state returns to 0.
                                                xGlobalData.xMainMenuData.xTranslationMenu.iTranslationDownloadState = 1;
                                                xGlobalData.xMainMenuData.xTranslationMenu.bCurrentlySubscribing = true;
                                                // The call result is bound with no extra state. Its
                                                // handler, outside this method, is what moves the
                                                // download state on.
                                                SteamworksMan.xSteamData.callSubscribeUGCResult.Set(SteamUGC.SubscribeItem(new PublishedFileId_t(xGlobalData.xMainMenuData.xTranslationMenu.xQueryToSubscribeTo.iFileID)), null);
                                                xGlobalData.xMainMenuData.xTranslationMenu.iTimeInDownload = 0;
                                                xSoundSystem.PlayInterfaceCue("Menu_Changed");
                                            }
                                            else
                                            {
                                                bool flag63 = xGlobalData.xMainMenuData.xTranslationMenu.iSubscribeSelection == 2;
                                                if (flag63)
                                                {
                                                    SteamFriends.ActivateGameOverlayToWebPage("http://steamcommunity.com/sharedfiles/filedetails/?id=" + xGlobalData.xMainMenuData.xTranslationMenu.xQueryToSubscribeTo.iFileID + "#commentsTabFade");
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    bool flag64 = xGlobalData.xMainMenuData.xTranslationMenu.iTranslationDownloadState == 0;
                                    if (flag64)
                                    {
                                        bool flag65 = xGlobalData.xMainMenuData.xTranslationMenu.iSubscribeSelection == 1;
                                        if (flag65)
                                        {
                                            xGlobalData.xMainMenuData.iVoteForTranslationPopup = 61;
                                            xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                                            return;
                                        }
                                        else
                                        {
                                            bool flag66 = xGlobalData.xMainMenuData.xTranslationMenu.iSubscribeSelection == 0;
                                            if (flag66)
                                            {
                                                // State 10 marks an unsubscribe in flight. It still
                                                // counts as a download above 0, so the progress
                                                // check also runs for it.
                                                xGlobalData.xMainMenuData.xTranslationMenu.iTranslationDownloadState = 10;
                                                SteamworksMan.xSteamData.callUnsubscribeUGCResult.Set(SteamUGC.UnsubscribeItem(new PublishedFileId_t(xGlobalData.xMainMenuData.xTranslationMenu.xQueryToSubscribeTo.iFileID)), null);
                                                xGlobalData.xMainMenuData.xTranslationMenu.iTimeInDownload = 0;
                                                xSoundSystem.PlayInterfaceCue("Menu_Changed");
                                            }
                                            else
                                            {
                                                bool flag67 = xGlobalData.xMainMenuData.xTranslationMenu.iSubscribeSelection == 2;
                                                if (flag67)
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
                // Back and Escape step out one level. Suggestions and results return to the search
                // bar. The popup closes only while no download is running (state ≤ 0). Waiting
                // returns to the bar.
                bool flag68 = xInput_Menu.MenuBack.bPressed || xInput_Menu.KeyPressed(Keys.Escape);
                if (flag68)
                {
                    GlobalData.MainMenu.TranslationsMenu.CurrentGroup currentGroup = xGlobalData.xMainMenuData.xTranslationMenu.enCurrentGroup;
                    if (currentGroup != GlobalData.MainMenu.TranslationsMenu.CurrentGroup.OnSearchBar)
                    {
                        bool flag69 = currentGroup != GlobalData.MainMenu.TranslationsMenu.CurrentGroup.InSearchSuggestions && currentGroup != GlobalData.MainMenu.TranslationsMenu.CurrentGroup.InTranslations;
                        if (flag69)
                        {
                            bool flag70 = currentGroup != GlobalData.MainMenu.TranslationsMenu.CurrentGroup.Waiting;
                            if (flag70)
                            {
                                bool flag71 = currentGroup == GlobalData.MainMenu.TranslationsMenu.CurrentGroup.Subscribe && xGlobalData.xMainMenuData.xTranslationMenu.iTranslationDownloadState <= 0;
                                if (flag71)
                                {
                                    xGlobalData.xMainMenuData.iVoteForTranslationPopup = 61;
                                    // Force the state to exactly 0, so a negative value left from
                                    // earlier does not block the next subscribe.
                                    xGlobalData.xMainMenuData.xTranslationMenu.iTranslationDownloadState = 0;
                                }
                            }
                            else
                            {
                                xGlobalData.xMainMenuData.xTranslationMenu.enCurrentGroup = GlobalData.MainMenu.TranslationsMenu.CurrentGroup.OnSearchBar;
                                // Clear the selection, so the scroll and read block at 274 stops
                                // touching the result list.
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
                        // On the search bar only Escape is handled here. Controller back was
                        // already handled at 431. The first Escape clears open suggestions, and a
                        // second one leaves to Options.
                        bool flag72 = xInput_Menu.KeyPressed(Keys.Escape);
                        if (flag72)
                        {
                            bool flag73 = xGlobalData.xMainMenuData.xTranslationMenu.lsCurrentSearchSuggestions.Count > 0;
                            if (flag73)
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
                    // The cancel sound plays for every back step that did not return early above.
                    xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                }
            }
        }
    }
}
