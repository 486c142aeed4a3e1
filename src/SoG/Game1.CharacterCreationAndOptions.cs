using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>The translations found (workshop folders), offered in the language options.</summary>
        public List<TranslationInfo> lxOverridableDialogues_List = new List<TranslationInfo>();

        /// <summary>
        /// Turns the local player into a new level 1 character with no items, gear, journal or stored
        /// character values; in story mode it takes the name and looks stored for its save slot. In
        /// arcade mode the journal keeps the quest the arcade file's load put in the quest log, the
        /// stored character values keep what that load gave the player (the lumber count), and the
        /// money is the saved gold, as the return from a run sets it.
        /// </summary>
        public void _Menu_StartNewGame()
        {
            PlayerView xView = xLocalPlayer;
            xView.xInventory = new Inventory();
            xView.xEquipment = new Equipment();
            xView.xViewStats = new PlayerViewStats();
            xView.xJournalInfo = new Journal();
            if (CAS.GameMode == StateMaster.GameModes.RogueLike && CAS.LocalRogueLikeData.xSavedQuestInstance != null)
                xView.xJournalInfo.xQuestLog.lxActiveQuests.Add(CAS.LocalRogueLikeData.xSavedQuestInstance);
            if (CAS.GameMode != StateMaster.GameModes.RogueLike)
                xView.dsfArbitraryPersistentCharacterValues.Clear();
            else
                xView.xInventory.SetMoney(CAS.LocalRogueLikeData.iSavedGold);
            xView.xJournalInfo.iBirthdayDay = CAS.RandomInVisual.Next(30) + 1;
            xView.xJournalInfo.iBirthdayMonth = CAS.RandomInVisual.Next(12) + 1;
            xView.xJournalInfo.iCollectorID = CAS.RandomInVisual.Next(999999);
            xView.iTimePlayed = 0;
            xView.bSpawnedInWorld = false;
            xView.xEntity.SetBaseStats();
            if (CAS.GameMode == StateMaster.GameModes.Story && xGameSessionData.iSaveSlot < xGlobalData.lxCharacterSaves.Count)
            {
                SaveFileCharacterInfo xInfo = xGlobalData.lxCharacterSaves[xGameSessionData.iSaveSlot];
                xView.sNetworkNickname = xInfo.sCharacterName;
                xView.xViewStats.bIsMale = xInfo.bIsMale;
                xView.xEquipment.chBodyType = xInfo.chBodyType;
                xView.xEquipment.xClothingSet = xInfo.xClothingSet;
                xView.xEquipment.xHairdo = HairdoCodex.GetHairdoInfo(xInfo.enHair);
            }
        }

        /// <summary>Opens the name entry page with a fresh name field holding sName.</summary>
        void _Menu_OpenEnterName(string sName)
        {
            TextInput xInput = new TextInput(15);
            xInput.sInput = sName;
            xTextInputMaster.lxActiveInputs["EnterName"] = xInput;
            xInput.Activate();
            xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 0;
            xGlobalData.xMainMenuData.iMultiplayerRootSelection = 0;
            xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.EnterName);
        }

        /// <summary>Arcade mode: design the hero (0), play a random one (1) or go back (2).</summary>
        public void _Menu_SelectCreateOrRandom_Interface()
        {
            GlobalData.MainMenu xMenu = xGlobalData.xMainMenuData;
            if (xMenu.pWaitForPlayerLoad != null || xMenu.bInPreGameThread || xMenu.bLockInput)
                return;
            xMenu.iCreateOrRandomizeRogueSelection = _Menu_MoveSelection(xMenu.iCreateOrRandomizeRogueSelection, 3);
            if (xInput_Menu.MenuBack.bPressed || (xInput_Menu.Action.bPressed && xMenu.iCreateOrRandomizeRogueSelection == 2))
            {
                xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                xMenu.Transition(xMenu.enCharSelectReason == GlobalData.MainMenu.CharSelectReason.SinglePlayer ? GlobalData.MainMenu.MenuLevel.SelectMultiOrSingle : GlobalData.MainMenu.MenuLevel.Multiplayer);
                return;
            }
            if (!xInput_Menu.Action.bPressed)
                return;
            xSoundSystem.PlayInterfaceCue("Menu_Changed");
            if (xMenu.xCreationDisplay == null)
                xMenu.xCreationDisplay = xGlobalData.xLocalRoguelikeData.xSavedDisplay ?? GlobalData.MainMenu.CharacterDisplay.CreateEmpty();
            xMenu.xCreationDisplay.RefreshShaderValues();
            if (xMenu.iCreateOrRandomizeRogueSelection == 0)
            {
                xGameSessionData.xRogueLikeSession.bRandomizeCharacter = false;
                xMenu.enCharCreationLevel = GlobalData.MainMenu.CharCreationLevel.FigureIt;
                xMenu.iCharCreateTop = 0;
                xMenu.Transition(GlobalData.MainMenu.MenuLevel.CharacterCreation);
            }
            else
            {
                xGameSessionData.xRogueLikeSession.bRandomizeCharacter = true;
                _Menu_CharacterCreation_Randomize(xMenu.xCreationDisplay);
                _Menu_OpenEnterName(xGlobalData.xLocalRoguelikeData.sSavedName);
            }
        }

        /// <summary>The hairstyle of grid cell iCell (4 x 6 grid): the styles of the gender's block in order, Null past its end.</summary>
        static ItemCodex.ItemTypes _Menu_CharacterCreation_HairOfCell(int iCell, bool bIsMale)
        {
            ItemCodex.ItemTypes enHair = (ItemCodex.ItemTypes)((bIsMale ? (int)ItemCodex.ItemTypes._Hairdo_Gay : (int)ItemCodex.ItemTypes._Hairdo_Sephina) + iCell);
            return Enum.IsDefined(typeof(ItemCodex.ItemTypes), enHair) ? enHair : ItemCodex.ItemTypes.Null;
        }

        /// <summary>A random look: gender, a hairstyle of that gender, hair, skin and clothing colours.</summary>
        void _Menu_CharacterCreation_Randomize(GlobalData.MainMenu.CharacterDisplay xDisplay)
        {
            Random xRandom = CAS.RandomInVisual;
            int iColors = Enum.GetValues(typeof(PlayerPalette.PonchoColors)).Length;
            xDisplay.bIsMale = xRandom.Next(2) == 0;
            ItemCodex.ItemTypes enHair;
            do
                enHair = _Menu_CharacterCreation_HairOfCell(xRandom.Next(24), xDisplay.bIsMale);
            while (enHair == ItemCodex.ItemTypes.Null);
            xDisplay.ChangeHair(enHair);
            xDisplay.xClothingSet.enHairColor = (PlayerPalette.PonchoColors)xRandom.Next(iColors);
            xDisplay.xClothingSet.enSkinColor = (PlayerPalette.SkinColors)xRandom.Next(6);
            xDisplay.xClothingSet.enPonchoColor = (PlayerPalette.PonchoColors)xRandom.Next(iColors);
            xDisplay.xClothingSet.enShirtColor = (PlayerPalette.PonchoColors)xRandom.Next(iColors);
            xDisplay.xClothingSet.enPantColor = (PlayerPalette.PonchoColors)xRandom.Next(iColors);
            xDisplay.RefreshShaderValues();
        }

        /// <summary>
        /// Hero creation. On the top list (iCharCreateTop): 0 randomize, 1 switch gender, 2 hair
        /// style, 3 hair colour, 4 skin, 5 scarf, 6 sweater, 7 pants, 8 start, 9 back. The pickers
        /// move iCharCreatePick over their grid (hair 4 wide, 24 cells; skin 6 in a column;
        /// colours 6 wide, 30 cells); the cell after the grid is back.
        /// </summary>
        public void _Menu_CharacterCreation_Interface()
        {
            GlobalData.MainMenu xMenu = xGlobalData.xMainMenuData;
            GlobalData.MainMenu.CharacterDisplay xDisplay = xMenu.xCreationDisplay;
            if (xMenu.bLockInput)
                return;
            if (xMenu.enCharCreationLevel == GlobalData.MainMenu.CharCreationLevel.FigureIt)
            {
                xMenu.iCharCreateTop = _Menu_MoveSelection(xMenu.iCharCreateTop, 10);
                bool bBack = xInput_Menu.MenuBack.bPressed || (xInput_Menu.Action.bPressed && xMenu.iCharCreateTop == 9);
                if (bBack)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                    xMenu.Transition(CAS.GameMode == StateMaster.GameModes.Story ? GlobalData.MainMenu.MenuLevel.CharacterSelect : GlobalData.MainMenu.MenuLevel.SelectCreateOrRandom);
                    return;
                }
                if (!xInput_Menu.Action.bPressed)
                    return;
                xSoundSystem.PlayInterfaceCue("Menu_Changed");
                switch (xMenu.iCharCreateTop)
                {
                    case 0:
                        _Menu_CharacterCreation_Randomize(xDisplay);
                        break;
                    case 1:
                        xDisplay.ChangeGender();
                        xDisplay.ChangeHair(xDisplay.bIsMale ? ItemCodex.ItemTypes._Hair_Male_Intro_Starter : ItemCodex.ItemTypes._Hair_Female_Intro_Starter);
                        break;
                    case 8:
                        _Menu_OpenEnterName(CAS.GameMode == StateMaster.GameModes.RogueLike ? xGlobalData.xLocalRoguelikeData.sSavedName : "");
                        break;
                    default:
                        GlobalData.MainMenu.CharCreationLevel[] aenPickers = { GlobalData.MainMenu.CharCreationLevel.HairStyle, GlobalData.MainMenu.CharCreationLevel.HairColor,
                            GlobalData.MainMenu.CharCreationLevel.Skin, GlobalData.MainMenu.CharCreationLevel.Poncho, GlobalData.MainMenu.CharCreationLevel.Sweater, GlobalData.MainMenu.CharCreationLevel.Pants };
                        xMenu.enCharCreationLevel = aenPickers[xMenu.iCharCreateTop - 2];
                        xMenu.iCharCreatePick = 0;
                        break;
                }
                return;
            }

            int iWidth = 6, iCells = 30;
            if (xMenu.enCharCreationLevel == GlobalData.MainMenu.CharCreationLevel.HairStyle)
            {
                iWidth = 4;
                iCells = 24;
            }
            else if (xMenu.enCharCreationLevel == GlobalData.MainMenu.CharCreationLevel.Skin)
            {
                iWidth = 1;
                iCells = 6;
            }
            int iPick = xMenu.iCharCreatePick;
            if (xInput_Menu.Right.bPressed && iPick < iCells && iPick % iWidth < iWidth - 1)
                iPick++;
            else if (xInput_Menu.Left.bPressed && iPick < iCells && iPick % iWidth > 0)
                iPick--;
            else if (xInput_Menu.Down.bPressed)
                iPick = iPick >= iCells ? 0 : Math.Min(iPick + iWidth, iCells);
            else if (xInput_Menu.Up.bPressed)
                iPick = iPick >= iCells ? iCells - iWidth : (iPick - iWidth < 0 ? iCells : iPick - iWidth);
            if (iPick != xMenu.iCharCreatePick)
            {
                xMenu.iCharCreatePick = iPick;
                xSoundSystem.PlayInterfaceCue("Menu_Move");
            }
            if (xInput_Menu.MenuBack.bPressed || (xInput_Menu.Action.bPressed && iPick == iCells))
            {
                xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                xMenu.enCharCreationLevel = GlobalData.MainMenu.CharCreationLevel.FigureIt;
                return;
            }
            if (!xInput_Menu.Action.bPressed)
                return;
            switch (xMenu.enCharCreationLevel)
            {
                case GlobalData.MainMenu.CharCreationLevel.HairStyle:
                    ItemCodex.ItemTypes enHair = _Menu_CharacterCreation_HairOfCell(iPick, xDisplay.bIsMale);
                    if (enHair == ItemCodex.ItemTypes.Null)
                        return;
                    xDisplay.ChangeHair(enHair);
                    break;
                case GlobalData.MainMenu.CharCreationLevel.HairColor:
                    xDisplay.xClothingSet.enHairColor = (PlayerPalette.PonchoColors)iPick;
                    break;
                case GlobalData.MainMenu.CharCreationLevel.Skin:
                    xDisplay.xClothingSet.enSkinColor = (PlayerPalette.SkinColors)iPick;
                    break;
                case GlobalData.MainMenu.CharCreationLevel.Poncho:
                    xDisplay.xClothingSet.enPonchoColor = (PlayerPalette.PonchoColors)iPick;
                    break;
                case GlobalData.MainMenu.CharCreationLevel.Sweater:
                    xDisplay.xClothingSet.enShirtColor = (PlayerPalette.PonchoColors)iPick;
                    break;
                case GlobalData.MainMenu.CharCreationLevel.Pants:
                    xDisplay.xClothingSet.enPantColor = (PlayerPalette.PonchoColors)iPick;
                    break;
            }
            xDisplay.RefreshShaderValues();
            xSoundSystem.PlayInterfaceCue("Menu_Changed");
            xMenu.enCharCreationLevel = GlobalData.MainMenu.CharCreationLevel.FigureIt;
        }

        /// <summary>
        /// The high score page: the local top three, or the downloaded leaderboard pages side by
        /// side (240 pixels apart), scrolled by fHighScoreViewOffset.
        /// </summary>
        public void _Menu_Render_HighScoreRender(SpriteBatch spriteBatch)
        {
            GlobalData.MainMenu xMenu = xGlobalData.xMainMenuData;
            float fAlpha = xMenu.fCurrentMenuAlpha;
            if (xMenu.iHighScoreSelection == 0)
            {
                List<GlobalData.RogueLikePersistentData.HighScoreEntry> lxEntries = xGlobalData.xLocalRoguelikeData.lxHighScoreEntries;
                GlobalData.MainMenu.HighScorePage xLocal = new GlobalData.MainMenu.HighScorePage(lxEntries.GetRange(0, Math.Min(3, lxEntries.Count)));
                xLocal.iFirstRank = 1;
                _Menu_RenderHighScorePage(spriteBatch, fAlpha, xLocal, new Vector2(205, 40));
                return;
            }
            for (int i = 0; i < xMenu.lxCurrentHighScorePages.Count; i++)
                _Menu_RenderHighScorePage(spriteBatch, fAlpha * xMenu.fNewScoresFadeInAwYeah, xMenu.lxCurrentHighScorePages[i], new Vector2(205 + (i - xMenu.fHighScoreViewOffset) * 240, 40));
        }

        /// <summary>The translation browser: the search field, then the found translations; the selected line is white.</summary>
        public void _Menu_LanguageBrowser_Render(SpriteBatch spriteBatch)
        {
            GlobalData.MainMenu.TranslationsMenu xTrans = xGlobalData.xMainMenuData.xTranslationMenu;
            float fAlpha = xGlobalData.xMainMenuData.fCurrentMenuAlpha;
            SpriteFont font = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
            Color colOutline = GlobalData.MainMenu.MainMenuOutlineBlue * fAlpha;
            _Menu_RenderContentBox(spriteBatch, fAlpha, new Rectangle(170, 30, 300, 290));

            string sSearch = xTextInputMaster.lxActiveInputs.ContainsKey("TranslationMenuSearchBar") ? xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].sInput : "";
            Color colSearch = xTrans.enCurrentGroup == GlobalData.MainMenu.TranslationsMenu.CurrentGroup.OnSearchBar ? Color.White : Color.Gray;
            _RenderMaster_RenderTextWithOutline(font, "> " + sSearch, new Vector2(185, 42), Vector2.Zero, 1f, colSearch * fAlpha, colOutline);

            float fY = 64;
            if (xTrans.enCurrentGroup == GlobalData.MainMenu.TranslationsMenu.CurrentGroup.InSearchSuggestions)
            {
                for (int i = 0; i < xTrans.lsCurrentSearchSuggestions.Count && fY < 300; i++, fY += 14)
                    _RenderMaster_RenderTextWithOutline(font, xTrans.lsCurrentSearchSuggestions[i], new Vector2(195, fY), Vector2.Zero, 1f, (i == xTrans.iSelectedSuggestion ? Color.White : Color.Gray) * fAlpha, colOutline);
                return;
            }
            for (int i = 0; i < xTrans.lxDisplayTranslations.Count && fY < 300; i++, fY += 16)
            {
                bool bSelected = xTrans.enCurrentGroup != GlobalData.MainMenu.TranslationsMenu.CurrentGroup.OnSearchBar && i == xTrans.iSelectedTranslation;
                _RenderMaster_RenderTextWithOutline(font, xTrans.lxDisplayTranslations[i].sMediumDisplayName, new Vector2(185, fY), Vector2.Zero, 1f, (bSelected ? Color.White : Color.Gray) * fAlpha, colOutline);
            }
        }

        /// <summary>Adds a translation folder to the language list once (named from its .tlp file, else from the folder).</summary>
        public void _Menu_Options_Localization_AddEntry(string sFolder)
        {
            if (lxOverridableDialogues_List.Exists(xInfo => xInfo.sFolderPath == sFolder))
                return;
            TranslationInfo xNew = new TranslationInfo();
            if (!xNew.PopulateFromTranslationProjectFolder(sFolder))
                xNew = new TranslationInfo(Path.GetFileName(sFolder.TrimEnd('/', '\\')), sFolder);
            lxOverridableDialogues_List.Add(xNew);
        }

        /// <summary>
        /// Switches to the translation in sFolder: its dialogue file "Dialogues" and text file
        /// "MiscTexts" override the English ones, fonts are looked for in its "Fonts" folder, and
        /// every localized texture is made again.
        /// </summary>
        public void _Menu_Options_Localization_ChangeLanguage(string sFolder)
        {
            xDialogueGod_Override = DialogueGod.ReadFile(Path.Combine(sFolder, "Dialogues"));
            xMiscTextGod_Override = MiscTextGod.ReadFile(Path.Combine(sFolder, "MiscTexts"));
            FontManager.PrepareForOverride(Content, Path.Combine(sFolder, "Fonts"));
            xOptions.sLanguagePath = sFolder;
            foreach (DerivedTexture dxTex in xRenderMaster.lxRemakeOnAdapterReset)
                dxTex.Remake();
            LanguageSwitch();
        }

        /// <summary>Drops the translation: English texts and fonts again, localized textures made again.</summary>
        public void _Menu_Options_Localization_RevertToEnglish()
        {
            FontManager.henOverriden.Clear();
            FontManager.dsxCategoryFonts.Clear();
            FontManager.LoadNewFonts("english", Content);
            xDialogueGod_Override = null;
            xMiscTextGod_Override = null;
            foreach (DerivedTexture dxTex in xRenderMaster.lxRemakeOnAdapterReset)
                dxTex.Remake();
            LanguageSwitch();
        }

        /// <summary>
        /// The options pages. Video: 0 full screen, 1 zoom, 2 preload. Audio: 0 sounds, 1 music.
        /// Game: 0 which health bars (enemies, allies, players), 1 their setting, 2 damage
        /// numbers, 3 message delay, 4 network type, 5 key config, 6 (key config, gamepad), 7
        /// language (one past the list: browse translations). Left and right change the value;
        /// back applies and saves them and returns to the options list.
        /// </summary>
        public void _Menu_Options_Interface()
        {
            GlobalData.MainMenu xMenu = xGlobalData.xMainMenuData;
            if (xMenu.enOptionsLevel == GlobalData.MainMenu.OptionsLevel.KeyboardRebind)
            {
                _Menu_Options_KeyboardRebind();
                return;
            }
            int iRows = xMenu.enOptionsLevel == GlobalData.MainMenu.OptionsLevel.Video ? 3 : (xMenu.enOptionsLevel == GlobalData.MainMenu.OptionsLevel.Audio ? 2 : 8);
            xMenu.iCharCreateTop = _Menu_MoveSelection(Math.Min(xMenu.iCharCreateTop, iRows - 1), iRows);
            if (xInput_Menu.MenuBack.bPressed || xInput_Menu.KeyPressed(Keys.Escape))
            {
                xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                if (xMenu.enOptionsLevel == GlobalData.MainMenu.OptionsLevel.Video)
                    _Options_ApplyVideo(xMenu.enFullScreenOption, xMenu.iZoomOption);
                xOptions.SaveText();
                xMenu.iCharCreateTop = 0;
                xMenu.Transition(GlobalData.MainMenu.MenuLevel.OptionsTop);
                return;
            }
            int iDelta = xInput_Menu.Right.bPressed ? 1 : (xInput_Menu.Left.bPressed ? -1 : 0);
            int iRow = xMenu.iCharCreateTop;
            if (iDelta != 0)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Move");
                if (xMenu.enOptionsLevel == GlobalData.MainMenu.OptionsLevel.Game && iRow == 7)
                    xMenu.iLanguageIndex = (xMenu.iLanguageIndex + iDelta + lxOverridableDialogues_List.Count + 1) % (lxOverridableDialogues_List.Count + 1);
                else
                    _Options_ChangeValue(xMenu.enOptionsLevel, iRow, iDelta, ref xMenu.enFullScreenOption, ref xMenu.iZoomOption);
            }
            if (!xInput_Menu.Action.bPressed || xMenu.enOptionsLevel != GlobalData.MainMenu.OptionsLevel.Game)
                return;
            if (iRow == 5)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Changed");
                // The keys that the list names (those of the in-game menu's key page), each a
                // button of lxAllButtons, so that it has a menu sister and is saved.
                xMenu.lxKeyboardButtonsToRebind.Clear();
                foreach (string sName in xMenu.lsKeyboardButtonsNames)
                    xMenu.lxKeyboardButtonsToRebind.Add((GameButton)typeof(LocalInputHelper).GetField(sName).GetValue(xInput_Game));
                xMenu.iCreateNewChar = 0;
                xMenu.xButtonToRebind = null;
                xMenu.enOptionsLevel = GlobalData.MainMenu.OptionsLevel.KeyboardRebind;
            }
            else if (iRow == 7)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Changed");
                if (xMenu.iLanguageIndex == lxOverridableDialogues_List.Count)
                {
                    // The search field is made once, and on each entry emptied and activated
                    // (typing goes into it only while the browser shows: leaving deactivates it).
                    if (!xTextInputMaster.lxActiveInputs.ContainsKey("TranslationMenuSearchBar"))
                        xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"] = new TextInput(30);
                    xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].sInput = "";
                    xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].Activate();
                    xMenu.xTranslationMenu.enCurrentGroup = GlobalData.MainMenu.TranslationsMenu.CurrentGroup.OnSearchBar;
                    xMenu.xTranslationMenu.iSelectedTranslation = -1;
                    xMenu.Transition(GlobalData.MainMenu.MenuLevel.BrowseTranslations);
                }
                else
                {
                    _Menu_Options_Localization_ChangeLanguage(lxOverridableDialogues_List[xMenu.iLanguageIndex].sFolderPath);
                    xOptions.sAutoLoadLanguage = xOptions.sLanguagePath;
                }
            }
        }

        /// <summary>
        /// Key config: up and down pick a button (the line after the list is back); action waits
        /// for the next key pressed (the confirm key still held is not one) and binds it to the
        /// game's and the menu's input, unless it is Escape.
        /// </summary>
        void _Menu_Options_KeyboardRebind()
        {
            GlobalData.MainMenu xMenu = xGlobalData.xMainMenuData;
            if (xMenu.xButtonToRebind != null)
            {
                _Options_RebindToPressedKey();
                return;
            }
            int iCount = xMenu.lxKeyboardButtonsToRebind.Count;
            xMenu.iCreateNewChar = _Menu_MoveSelection(xMenu.iCreateNewChar, iCount + 1);
            if (xInput_Menu.MenuBack.bPressed || (xInput_Menu.Action.bPressed && xMenu.iCreateNewChar == iCount))
            {
                xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                xMenu.enOptionsLevel = GlobalData.MainMenu.OptionsLevel.Game;
                return;
            }
            if (xInput_Menu.Action.bPressed)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Changed");
                xMenu.xButtonToRebind = xMenu.lxKeyboardButtonsToRebind[xMenu.iCreateNewChar];
            }
        }

        /// <summary>
        /// Binds the button waiting to be rebound (xButtonToRebind) to the next key pressed, in
        /// the game's and the menu's input, unless it is Escape, which binds nothing; the main
        /// menu's key config and the in-game menu's controls page wait for it the same way.
        /// </summary>
        public void _Options_RebindToPressedKey()
        {
            GlobalData.MainMenu xMenu = xGlobalData.xMainMenuData;
            Keys[] aenKeys = Array.FindAll(Keyboard.GetState().GetPressedKeys(), xInput_Menu.KeyPressed);
            if (aenKeys.Length == 0)
                return;
            if (aenKeys[0] != Keys.Escape)
            {
                xMenu.xButtonToRebind.Key = aenKeys[0];
                _Options_GetButtonMenuSister(xMenu.xButtonToRebind).Key = aenKeys[0];
                // The new key, still held, must not also act as a press of the button it now is:
                // the lock ends only once it is let go (a button seen up drops its lock at once).
                _Input_AddDelayToButtons(xInput_Game, xInput_Menu, int.MaxValue);
            }
            xMenu.xButtonToRebind = null;
            xSoundSystem.PlayInterfaceCue("Menu_Changed");
        }

        /// <summary>
        /// Left or right (iDelta -1 or 1) on a line of the options pages that the main menu and the
        /// in-game menu share. Video: 0 full screen, 1 zoom (both into the page's own copies,
        /// applied on leaving), 2 preload. Audio: 0 sounds, 1 music. Game: 0 which health bars,
        /// 1 their setting (enemy bars count 1 to 3, the others 0 to 2), 2 damage numbers, 3 message
        /// delay.
        /// </summary>
        public void _Options_ChangeValue(GlobalData.MainMenu.OptionsLevel enLevel, int iRow, int iDelta, ref Options.FullScreenOption enFullScreen, ref int iZoom)
        {
            GlobalData.MainMenu xMenu = xGlobalData.xMainMenuData;
            if (enLevel == GlobalData.MainMenu.OptionsLevel.Video)
            {
                if (iRow == 0)
                    enFullScreen = (Options.FullScreenOption)(((int)enFullScreen + iDelta + 3) % 3);
                else if (iRow == 1)
                    iZoom = (iZoom + iDelta + 2) % 3 + 1;
                else
                    xOptions.bUsePreload = !xOptions.bUsePreload;
            }
            else if (enLevel == GlobalData.MainMenu.OptionsLevel.Audio)
            {
                if (iRow == 0)
                    xOptions.fSoundVolume = MathHelper.Clamp(xOptions.fSoundVolume + iDelta * 0.1f, 0f, 1f);
                else
                    xOptions.fMusicVolume = MathHelper.Clamp(xOptions.fMusicVolume + iDelta * 0.1f, 0f, 1f);
            }
            else if (iRow == 0)
                xMenu.iOptionsHPBarSelection = (xMenu.iOptionsHPBarSelection + iDelta + 3) % 3;
            else if (iRow == 1)
            {
                if (xMenu.iOptionsHPBarSelection == 0)
                    xOptions.byEnemyBars = (byte)((xOptions.byEnemyBars + iDelta + 2) % 3 + 1);
                else if (xMenu.iOptionsHPBarSelection == 1)
                    xOptions.byAllyBars = (byte)((xOptions.byAllyBars + iDelta + 3) % 3);
                else
                    xOptions.byPlayerBars = (byte)((xOptions.byPlayerBars + iDelta + 3) % 3);
            }
            else if (iRow == 2)
                xOptions.byDamageNumbers = (byte)((xOptions.byDamageNumbers + iDelta + 3) % 3);
            else if (iRow == 3)
                xOptions.iMessageDelay = (short)((xOptions.iMessageDelay + iDelta + 3) % 3);
        }

        /// <summary>
        /// Sets the full screen and zoom picked on a video options page, where they differ from
        /// the options: the back buffer follows the zoom as LoadText sets it, 640x360 per step.
        /// </summary>
        public void _Options_ApplyVideo(Options.FullScreenOption enFullScreen, int iZoom)
        {
            if (xOptions.enFullScreen == enFullScreen && xOptions.iZoom == iZoom)
                return;
            xOptions.enFullScreen = enFullScreen;
            xOptions.iZoom = iZoom;
            xOptions.iBackBufferWidth = 640 * xOptions.iZoom;
            xOptions.iBackBufferHeight = 360 * xOptions.iZoom;
            graphics.PreferredBackBufferWidth = xOptions.iBackBufferWidth;
            graphics.PreferredBackBufferHeight = xOptions.iBackBufferHeight;
            Window.IsBorderless = false;
            graphics.IsFullScreen = xOptions.enFullScreen == Options.FullScreenOption.Yes;
            if (xOptions.enFullScreen == Options.FullScreenOption.WindowedFullScreen)
                _Options_EnterWindowFullscreen(false);
            graphics.ApplyChanges();
        }
    }
}
