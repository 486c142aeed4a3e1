/*
 * Runs the main menu's character-select screen: each call advances the flash and page-scroll
 * animations, then reads menu input to move the cursor, page through save slots, delete a
 * character, start character creation, or load a character. The selection state lives in
 * xGlobalData.xMainMenuData and is shared with the other menu screens. Loading a character goes
 * through _Menu_CharacterSelect_Selected, and a new arcade run goes through _Menu_NewRogueLike. In
 * single-player and join mode, the real start is deferred: a callback is stored in
 * pWaitForPlayerLoad and input is locked. In host mode, the server and lobby are set up right
 * away.
 */
#define TRACE
using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Lidgren.Network;
using SoG.Enemies.Wild;
using Quests;
using SoG.Minigames;

namespace SoG
{
    public partial class Game1 : Game
    {
        #region Menumode

        /// <summary>
        /// Called once per menu update while the character-select screen is shown. Animations
        /// advance before the input guards, so they keep running during transitions and while input
        /// is locked.
        /// </summary>
        public void _Menu_CharacterSelect_Interface()
        {
            // iCharSelectFlash is 0 when idle. The selection methods set it to 1, and from there
            // it counts up by one per call until it hits 30 and drops back to 0, so one flash
            // lasts 29 calls.
            if (xGlobalData.xMainMenuData.iCharSelectFlash > 0)
            {
                xGlobalData.xMainMenuData.iCharSelectFlash = xGlobalData.xMainMenuData.iCharSelectFlash + 1;
                if (xGlobalData.xMainMenuData.iCharSelectFlash == 30)
                {
                    xGlobalData.xMainMenuData.iCharSelectFlash = 0;
                }
            }
            // fFloatingPageSelect trails the integer page index for a smooth slide. Each call it
            // moves 20% of the remaining gap, so a change from page 0 to 1 gives 0.2, 0.36, 0.488,
            // and so on.
            if (xGlobalData.xMainMenuData.fFloatingPageSelect != xGlobalData.xMainMenuData.iCurrentCharSelectPage)
            {
                xGlobalData.xMainMenuData.fFloatingPageSelect = MathHelper.Lerp(xGlobalData.xMainMenuData.fFloatingPageSelect, xGlobalData.xMainMenuData.iCurrentCharSelectPage, 0.2f);
                // Without this snap the lerp would only approach the target and the inequality
                // above would stay true forever; within 0.005 the value is set exactly to the
                // page.
                if (MathHelper.Distance(xGlobalData.xMainMenuData.fFloatingPageSelect, xGlobalData.xMainMenuData.iCurrentCharSelectPage) < 0.005f)
                {
                    xGlobalData.xMainMenuData.fFloatingPageSelect = xGlobalData.xMainMenuData.iCurrentCharSelectPage;
                }
            }

            // Ignores input while a transition to another menu level is still pending.
            if (xGlobalData.xMainMenuData.enTargetMenuLevel != GlobalData.MainMenu.MenuLevel.Null)
            {
                return;
            }
            // Ignores input while a deferred load callback is waiting, the pre-game thread is
            // running, or input is locked, so a second press cannot start a second load.
            if (xGlobalData.xMainMenuData.pWaitForPlayerLoad != null || xGlobalData.xMainMenuData.bInPreGameThread || xGlobalData.xMainMenuData.bLockInput)
            {
                return;
            }

            // iInCharDeleteConfirm is 0 when no confirm prompt is open, 1 when the confirm choice
            // is highlighted and 2 when cancel is highlighted. While the prompt is open, only
            // Left/Right are read here, and they flip between the two choices.
            if (xGlobalData.xMainMenuData.iInCharDeleteConfirm > 0)
            {
                if (this.xInput_Menu.Left.bPressed || this.xInput_Menu.Right.bPressed)
                {
                    if (xGlobalData.xMainMenuData.iInCharDeleteConfirm == 1)
                    {
                        xGlobalData.xMainMenuData.iInCharDeleteConfirm = 2;
                    }
                    else
                    {
                        xGlobalData.xMainMenuData.iInCharDeleteConfirm = 1;
                    }
                }
            }
            else if (this.xInput_Menu.Down.bPressed)
            {
                // Moving the cursor clears a pending wrong-version error message.
                xGlobalData.xMainMenuData.bDisplayInvalidVersionError = false;
                xSoundSystem.PlayInterfaceCue("Menu_Move");
                // iSelectedChar is 0 to 2 for the three visible save slots, 3 and 4 for the two
                // buttons below them. Moving down from 3 or 4 wraps back to slot 0.
                xGlobalData.xMainMenuData.iSelectedChar = xGlobalData.xMainMenuData.iSelectedChar + 1;
                if (xGlobalData.xMainMenuData.iSelectedChar > 3)
                {
                    xGlobalData.xMainMenuData.iSelectedChar = 0;
                }
            }
            else if (this.xInput_Menu.Up.bPressed)
            {
                xGlobalData.xMainMenuData.bDisplayInvalidVersionError = false;
                xGlobalData.xMainMenuData.iSelectedChar = xGlobalData.xMainMenuData.iSelectedChar - 1;
                xSoundSystem.PlayInterfaceCue("Menu_Move");
                // Moving up from 4 gives 3, which is then changed to 2, so both bottom buttons
                // lead up to the last slot. Moving up from 0 gives -1, which wraps to 3.
                if (xGlobalData.xMainMenuData.iSelectedChar == 3)
                {
                    xGlobalData.xMainMenuData.iSelectedChar = 2;
                }
                if (xGlobalData.xMainMenuData.iSelectedChar < 0)
                {
                    xGlobalData.xMainMenuData.iSelectedChar = 3;
                }
            }
            else if (this.xInput_Menu.Left.bPressed || this.xInput_Menu.Right.bPressed)
            {
                // On the bottom row, Left/Right switch between buttons 3 and 4. On a save slot
                // they either drive the debug spawn selector or change pages.
                if (xGlobalData.xMainMenuData.iSelectedChar == 3)
                {
                    xGlobalData.xMainMenuData.iSelectedChar = 4;
                    xSoundSystem.PlayInterfaceCue("Menu_Move");
                }
                else 
                if (xGlobalData.xMainMenuData.iSelectedChar == 4)
                {
                    xGlobalData.xMainMenuData.iSelectedChar = 3;
                    xSoundSystem.PlayInterfaceCue("Menu_Move");
                }
                else
                if (xInput_Menu.KeyDown(Keys.LeftControl) && bUseDebugInRelease)
                {
                    bShowSpawnInMenu = true;
                    if (this.xInput_Menu.Right.bPressed)
                    {
                        xGlobalData.xMainMenuData.iSelectedSpawnPoint++;
                        if (xGlobalData.xMainMenuData.iSelectedSpawnPoint >= xGlobalData.xMainMenuData.lenZonesToSpawnIn.Count)
                        {
                            xGlobalData.xMainMenuData.iSelectedSpawnPoint = 0;
                        }
                    }
                    else if (this.xInput_Menu.Left.bPressed)
                    {
                        xGlobalData.xMainMenuData.iSelectedSpawnPoint--;
                        if (xGlobalData.xMainMenuData.iSelectedSpawnPoint < 0)
                        {
                            xGlobalData.xMainMenuData.iSelectedSpawnPoint = xGlobalData.xMainMenuData.lenZonesToSpawnIn.Count-1;
                        }
                    }
                }
                else
                {
                    if (this.xInput_Menu.Right.bPressed)
                    {
                        // Pages run from 0 to 2 without wrapping, and the swing cue plays only
                        // when the page actually changes.
                        if (xGlobalData.xMainMenuData.iCurrentCharSelectPage < 2)
                        {
                            xGlobalData.xMainMenuData.iCurrentCharSelectPage++;
                            xSoundSystem.PlayInterfaceCue("1HSwing02");
                        }
                    }
                    else if (this.xInput_Menu.Left.bPressed)
                    {
                        if (xGlobalData.xMainMenuData.iCurrentCharSelectPage > 0)
                        {
                            xGlobalData.xMainMenuData.iCurrentCharSelectPage--;
                            xSoundSystem.PlayInterfaceCue("1HSwing02");
                        }
                    }
                }
            }

            // bAutoStart acts like one press of Action and is cleared right away, so it fires
            // once.
            if ((this.xInput_Menu.Action.bPressed || xGlobalData.xMainMenuData.bAutoStart))
            {
                // An auto-start turns on the "nosave" debug flag if it is not already set. It is
                // toggled rather than set, hence the check first.
                if ((xGlobalData.xMainMenuData.bAutoStart) && (!CAS.IsDebugFlagSet("nosave")))
                { CAS.ToggleDebugFlag("nosave"); }
                xGlobalData.xMainMenuData.bAutoStart = false;
                if (xGlobalData.xMainMenuData.iInCharDeleteConfirm > 0)
                {
                    if (xGlobalData.xMainMenuData.iInCharDeleteConfirm == 1)
                    {
                        // Absolute slot index is the row plus three per page. For example, row 1
                        // on page 2 gives 1 + 6 = 7, so the nine slots are indexed 0 to 8.
                        int iSelected = xGlobalData.xMainMenuData.iSelectedChar + (xGlobalData.xMainMenuData.iCurrentCharSelectPage * 3);
                        xSoundSystem.PlayInterfaceCue("Menu_Changed");
                        // World data is reset in memory only when the world file deletion reports
                        // success. The character file is deleted whatever that result is.
                        if (_Saving_DeleteWorldFile(iSelected))
                        {
                            xNetworkInfo.sMessage = "Local World Deleted!";
                            xGlobalData.lxWorldSaves[iSelected].iPercentageCleared = 0;
                            xGlobalData.lxWorldSaves[iSelected].enSavePointID = SavePoint.SavePointID.FirstHouse;
                            xSoundSystem.PlayInterfaceCue("Character_Deleted");
                        }
                        _Saving_DeleteCharacterFile(iSelected);
                        // Replaces the slot's save info with a blank entry (empty name) and the
                        // slot's display with a default one. An empty name is what the select code
                        // treats as a free slot for character creation.
                        xGlobalData.lxCharacterSaves[iSelected] = new SaveFileCharacterInfo("", 0, 0);
                        xGlobalData.xMainMenuData.lxCharacterDisplay[iSelected] = new GlobalData.MainMenu.CharacterDisplay('B', ItemCodex.ItemTypes.Null, ItemCodex.ItemTypes.Null, ItemCodex.ItemTypes._Hairdo_Gay);
                        xGlobalData.lxCharacterSaves[iSelected].enHair = ItemCodex.ItemTypes._Hairdo_Gay;
                        xGlobalData.lxCharacterSaves[iSelected].xClothingSet = PlayerPalette.GetSet(0);
                        // Copies the blank save's clothing set and gender into the new display and
                        // rebuilds its recolor and hair-color shader arrays from that set, so the
                        // slot is drawn with default colours.
                        GlobalData.MainMenu.CharacterDisplay charDisplay = xGlobalData.xMainMenuData.lxCharacterDisplay[iSelected];
                        charDisplay.xClothingSet = xGlobalData.lxCharacterSaves[iSelected].xClothingSet;
                        charDisplay.bIsMale = xGlobalData.lxCharacterSaves[iSelected].bIsMale;
                        charDisplay.av4ShaderFeed = RenderMaster.CreateRecolorArray(charDisplay.xClothingSet);
                        charDisplay.av4ShaderHairColorFeed = PlayerPalette.denHairPalettes[charDisplay.xClothingSet.enHairColor].av4Palette;
                        // Writes the cleared slot to the global save file before leaving, so the
                        // deletion is kept on disk.
                        _Saving_SaveGlobalToFile();
                        xGlobalData.xMainMenuData.iInCharDeleteConfirm = 0;
                        // The confirm prompt is only opened from delete mode, so this toggle takes
                        // the screen out of delete mode once the character is gone.
                        xGlobalData.xMainMenuData.bInCharDelete = !xGlobalData.xMainMenuData.bInCharDelete;
                        return;
                    }
                    else if (xGlobalData.xMainMenuData.iInCharDeleteConfirm == 2)
                    {
                        xGlobalData.xMainMenuData.iInCharDeleteConfirm = 0;
                        xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                        return;
                    }
                }
                else if (xGlobalData.xMainMenuData.bInCharDelete)
                {
                    // In delete mode, Action on a slot that holds a named character opens the
                    // confirm prompt with cancel (2) highlighted. Action on an empty slot only
                    // plays the cue and does nothing else.
                    if (xGlobalData.xMainMenuData.iSelectedChar < 3)
                    {
                        int iSelected = xGlobalData.xMainMenuData.iSelectedChar + (xGlobalData.xMainMenuData.iCurrentCharSelectPage * 3);
                        xSoundSystem.PlayInterfaceCue("Menu_Changed");
                        if (xGlobalData.lxCharacterSaves[iSelected].sCharacterName != "")
                        {
                            xGlobalData.xMainMenuData.iInCharDeleteConfirm = 2;
                            return;
                        }
                    }
                    else
                    {
                        // In delete mode, both bottom buttons (3 and 4) just leave delete mode.
                        xGlobalData.xMainMenuData.bInCharDelete = !xGlobalData.xMainMenuData.bInCharDelete;
                        xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                        return;
                    }
                }
                else
                {
                    // Button 3 is back. Where it leads depends on why character select was opened,
                    // and host or join also switch off the text input used on that earlier screen.
                    if (xGlobalData.xMainMenuData.iSelectedChar == 3)
                    {
                        xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                        if (xGlobalData.xMainMenuData.enCharSelectReason == GlobalData.MainMenu.CharSelectReason.SinglePlayer)
                        {
                            xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.SelectMultiOrSingle);
                        }
                        else if (xGlobalData.xMainMenuData.enCharSelectReason == GlobalData.MainMenu.CharSelectReason.MultiPlayerHost)
                        {
                            xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.Multiplayer);
                            xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 2;
                            xTextInputMaster.lxActiveInputs["HostPassword"].bIsActive = false;
                        }
                        else if (xGlobalData.xMainMenuData.enCharSelectReason == GlobalData.MainMenu.CharSelectReason.MultiPlayerJoin)
                        {
                            xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.ClientEnterIP);
                            xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 2;
                            xTextInputMaster.lxActiveInputs["ClientInput"].bIsActive = false;
                            xGlobalData.xMainMenuData.iClientConnectLevel = 0;
                            // Going back from join mode also resets the client connect step and
                            // shuts down networking.
                            this._Network_ShutDown();
                        }
                        xGlobalData.xMainMenuData.bInCharDelete = false;
                        return;
                    }
                    else if (xGlobalData.xMainMenuData.iSelectedChar == 4)
                    {
                        // Button 4 enters delete mode and moves the cursor to slot 0, so the next
                        // Action acts on a slot rather than on the button.
                        xSoundSystem.PlayInterfaceCue("Menu_Change");
                        xGlobalData.xMainMenuData.bInCharDelete = !xGlobalData.xMainMenuData.bInCharDelete;
                        xGlobalData.xMainMenuData.iSelectedChar = 0;
                        return;
                    }
                    else if (xGlobalData.xMainMenuData.iSelectedChar < 3)
                    {
                        // iSaveSlot is set before branching so that both character creation and
                        // loading use the chosen slot.
                        xGameSessionData.iSaveSlot = xGlobalData.xMainMenuData.iSelectedChar + (xGlobalData.xMainMenuData.iCurrentCharSelectPage * 3);
                        if (xGlobalData.lxCharacterSaves[xGameSessionData.iSaveSlot].sCharacterName == "")
                        {
                            //exec character creation mode
                            xSoundSystem.PlayInterfaceCue("Menu_PressAnyKey");
                            // Character creation starts from the slot's existing display object,
                            // which is shared with the slot's entry in lxCharacterDisplay, and
                            // begins at the top creation row.
                            xGlobalData.xMainMenuData.xCreationDisplay = xGlobalData.xMainMenuData.lxCharacterDisplay[xGameSessionData.iSaveSlot];
                            xGlobalData.xMainMenuData.iCharCreateTop = 0;
                            xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.CharacterCreation);
                        }
                        else
                        {
                            this._Menu_CharacterSelect_Selected();
                        }
                    }
                }


            }
            else if (this.xInput_Menu.MenuBack.bPressed || this.xInput_Menu.KeyPressed(Keys.Escape))
            {
                // Back cancels the open prompt first, then delete mode, and only then leaves the
                // screen. Each press undoes one level.
                xGlobalData.xMainMenuData.bDisplayInvalidVersionError = false;
                xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                if (xGlobalData.xMainMenuData.iInCharDeleteConfirm > 0)
                {
                    xGlobalData.xMainMenuData.iInCharDeleteConfirm = 0;
                    return;
                }
                else if (xGlobalData.xMainMenuData.bInCharDelete)
                {
                    // No return here, but nothing else follows in this method, so leaving delete
                    // mode is the only effect.
                    xGlobalData.xMainMenuData.bInCharDelete = !xGlobalData.xMainMenuData.bInCharDelete;
                }
                else if (xGlobalData.xMainMenuData.enCharSelectReason == GlobalData.MainMenu.CharSelectReason.SinglePlayer)
                {
                    xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.SelectMultiOrSingle);
                    return;
                }
                else
                {
                    if (xGlobalData.xMainMenuData.enCharSelectReason == GlobalData.MainMenu.CharSelectReason.MultiPlayerHost)
                    {
                        xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.Multiplayer);
                        xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 2;
                        xTextInputMaster.lxActiveInputs["HostPassword"].bIsActive = false;
                        return;
                    }
                    else if (xGlobalData.xMainMenuData.enCharSelectReason == GlobalData.MainMenu.CharSelectReason.MultiPlayerJoin)
                    {
                        // How a join backs out depends on the network type. Lidgren returns to IP
                        // entry and clears the connect message, while Steam returns to the
                        // multiplayer root with both selections reset to 0.
                        if (CAS.NetworkType == NetworkType.Lidgren)
                        {
                            xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.ClientEnterIP);
                            xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 2;
                            xTextInputMaster.lxActiveInputs["ClientInput"].bIsActive = false;
                            xGlobalData.xMainMenuData.iClientConnectLevel = 0;
                            xGlobalData.xMainMenuData.sClientConnectMessage = "";
                        }
                        else if (CAS.NetworkType == NetworkType.Steam)
                        {
                            xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.Multiplayer);
                            xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 0;
                            xGlobalData.xMainMenuData.iMultiplayerRootSelection = 0;
                        }
                        // Networking is shut down on back from join whichever network type is in
                        // use.
                        this._Network_ShutDown();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Sets up an arcade (roguelike) run using save slot 101 and the look built on the creation
        /// screen. It reloads the persistent arcade data from "arcademode.sav" each time.
        /// Single-player and join defer the actual start through pWaitForPlayerLoad, while hosting
        /// builds the whole session here.
        /// </summary>
        public void _Menu_NewRogueLike()
        {
            xGameSessionData.iSaveSlot = 101;
            // A fresh persistent-data object is made before loading, so whatever the loader leaves
            // unset keeps its defaults instead of values from an earlier run.
            xGlobalData.xLocalRoguelikeData = new GlobalData.RogueLikePersistentData();
            _Loading_LoadRogueFile("arcademode.sav");
            // Styles at most the first three high-score entries, fewer if the list is shorter.
            // Only entries with a score above 0 get a display built.
            for (int i = 0; i < 3 && i < xGlobalData.xLocalRoguelikeData.lxHighScoreEntries.Count; i++)
            {
                if (xGlobalData.xLocalRoguelikeData.lxHighScoreEntries[i].iScore > 0)
                    xGlobalData.xLocalRoguelikeData.lxHighScoreEntries[i].CreateDisplay();
                xGlobalData.xLocalRoguelikeData.lxHighScoreEntries[i].StylizeTexts(i);
            }
            // The saved display is a new empty display that copies the clothing set, hairdo type
            // and gender from the creation display.
            xGlobalData.xLocalRoguelikeData.xSavedDisplay = GlobalData.MainMenu.CharacterDisplay.CreateEmpty();
            xGlobalData.xLocalRoguelikeData.xSavedDisplay.xClothingSet = xGlobalData.xMainMenuData.xCreationDisplay.xClothingSet;
            xGlobalData.xLocalRoguelikeData.xSavedDisplay.ChangeHair(xGlobalData.xMainMenuData.xCreationDisplay.xHairdo.enItemType);
            xGlobalData.xLocalRoguelikeData.xSavedDisplay.bIsMale = xGlobalData.xMainMenuData.xCreationDisplay.bIsMale;
            if (xGlobalData.xMainMenuData.enCharSelectReason == GlobalData.MainMenu.CharSelectReason.SinglePlayer)
            {
                this.xSoundSystem.PlayInterfaceCue("Menu_PressAnyKey");
                // Single-player start is deferred to the __Menu_PWRogueLikeSingleStart callback.
                // Locking input keeps the character-select guard from taking more presses until it
                // runs.
                this.xGlobalData.xMainMenuData.pWaitForPlayerLoad = new GlobalData.MainMenu.Bananen(this.__Menu_PWRogueLikeSingleStart);
                this.xGlobalData.xMainMenuData.iCharSelectFlash = 1;
                this.xGlobalData.xMainMenuData.bLockInput = true;
                this.xStateMaster.enGameMode = StateMaster.GameModes.RogueLike;
            }
            else if (this.xGlobalData.xMainMenuData.enCharSelectReason == GlobalData.MainMenu.CharSelectReason.MultiPlayerHost)
            {
                // Hosting uses the arcade name as the network nickname and gives the local player
                // the in-game input helper before the server starts.
                this.xLocalPlayer.sNetworkNickname = this.xGlobalData.xMainMenuData.sRogueName;
                this.xLocalPlayer.xInputHelper = this.xInput_Game;
                this.xRenderMaster.Unload();
                this._Network_StartServer();
                // The server password is copied after _Network_StartServer, which is what creates
                // or fills xServerHelper in this sequence.
                this.xNetworkInfo.xServerHelper.sServerPassword = this.xGlobalData.xMainMenuData.sMultiplayerServerPassword;

                RogueLikeUniqueResources.Load(); 
                // The randomize choice is copied from the arcade session onto the player's view
                // stats before the new game is started.
                this.xLocalPlayer.xViewStats.bRandomizeInRoguelike = this.xGameSessionData.xRogueLikeSession.bRandomizeCharacter;
                this._Menu_StartNewGame();
                // The creation look is put on the player after _Menu_StartNewGame and before
                // _Player_InitPlayerView, which receives that player.
                this.xLocalPlayer.xViewStats.bIsMale = this.xGlobalData.xMainMenuData.xCreationDisplay.bIsMale;
                this.xLocalPlayer.xEquipment.xClothingSet = this.xGlobalData.xMainMenuData.xCreationDisplay.xClothingSet;
                this.xLocalPlayer.xEquipment.xHairdo = this.xGlobalData.xMainMenuData.xCreationDisplay.xHairdo;
                this._Player_InitPlayerView(this.xLocalPlayer);
                this.xGameSessionData.xRogueLikeSession.NewSession();
                this._Player_LoadAllRequiredAssets(this.xLocalPlayer);
                this.xGameSessionData.xMainCharacter = this.xLocalPlayer;
                this.xGlobalData.xMainMenuData.iMultiplayerLobbySelection = 2;
                // The host goes straight to the lobby with selection 2, chat input active, a fresh
                // lobby chat, and the character flash started.
                this.xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.Lobby);
                xTextInputMaster.lxActiveInputs["LobbyChat"].FetchInput();
                this.xGlobalData.xMainMenuData.iCharSelectFlash = 1;
                xGlobalData.xMainMenuData.xLobbyChat = new GlobalData.MainMenu.LobbyChat();
                _State_OnNewSession();

                this._RogueLike_InitializeRoguelike();


                // Starting kit for an arcade run. The shield and wooden sword are equipped. The
                // stick and toy wand stay in the inventory, and the pre-order hat is added only
                // when that DLC is owned.
                this.xLocalPlayer.xInventory.AddItem(ItemCodex.ItemTypes._Shield_WoodenShield, 1);
                this.xLocalPlayer.xInventory.AddItem(ItemCodex.ItemTypes._OneHanded_WoodenSword, 1);
                this.xLocalPlayer.xInventory.AddItem(ItemCodex.ItemTypes._TwoHanded_Stick, 1);
                this.xLocalPlayer.xInventory.AddItem(ItemCodex.ItemTypes._OneHanded_ToyWand, 1);
                if (GlobalData.bOwnsPreOrderHatDLC)
                {
                    this.xLocalPlayer.xInventory.AddItem(ItemCodex.ItemTypes._Hat_ValkyrieHat_Neutral, 1);
                }
                this._Item_Equipped(ItemCodex.ItemTypes._Shield_WoodenShield, this.xLocalPlayer, false);
                this._Item_Equipped(ItemCodex.ItemTypes._OneHanded_WoodenSword, this.xLocalPlayer, false);

                // The persistent essence count is turned into a key-item stack of that size.
                this.xLocalPlayer.xInventory.AddItem(ItemCodex.ItemTypes._KeyItem_RoguelikeEssence, this.xGlobalData.xLocalRoguelikeData.iEssence);
                // The quest log is replaced with a fresh instance of the stored quest only when a
                // quest is recorded and the first active quest is flagged bResetInArcadia.
                if (this.xGlobalData.xLocalRoguelikeData.enActiveQuest != QuestCodex.QuestID.None
                    && this.xLocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests[0].bResetInArcadia)
                {
                    this.xLocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Clear();
                    this.xLocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Add(QuestCodex.GetQuestInstance(this.xGlobalData.xLocalRoguelikeData.enActiveQuest));
                    // The HUD keeps tracking a quest only if it was already tracking one; it is
                    // pointed at the new instance.
                    if (this.xHUD.xTrackedQuest != null && this.xLocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Count > 0)
                    {
                        this.xHUD.xTrackedQuest = this.xLocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests[0];
                    }
                }
                // Items earned earlier that carry over into arcade runs are added one of each.
                foreach (ItemCodex.ItemTypes item in this.xGlobalData.xLocalRoguelikeData.lenAquiredTransferrableItems)
                {
                    this.xLocalPlayer.xInventory.AddItem(item, 1);
                }
                // Base difficulty is a static value and is reset to 1 for the new run.
                GameSessionData.iBaseDifficulty = 1;
                // Restyles the first three high-score entries. This index assumes at least three
                // entries exist, unlike the bounded loop above.
                for (int i = 0; i < 3; i++)
                {
                    this.xGlobalData.xLocalRoguelikeData.lxHighScoreEntries[i].StylizeTexts(i);
                }
            }
            else if (this.xGlobalData.xMainMenuData.enCharSelectReason == GlobalData.MainMenu.CharSelectReason.MultiPlayerJoin)
            {
                this.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                // A joining client defers to the __Menu_Multiplayer_SendInfoToServer_ArcadeMode
                // callback and locks input until it runs.
                this.xGlobalData.xMainMenuData.pWaitForPlayerLoad = new GlobalData.MainMenu.Bananen(this.__Menu_Multiplayer_SendInfoToServer_ArcadeMode);
                this.xGlobalData.xMainMenuData.iCharSelectFlash = 1;
                this.xGlobalData.xMainMenuData.bLockInput = true;
            }
        }

        /// <summary>
        /// Loads the character in the highlighted slot and starts play in the way the current
        /// select reason asks for. It is called from the select screen once a named slot is chosen.
        /// </summary>
        public void _Menu_CharacterSelect_Selected()
        {
            xGameSessionData.iSaveSlot = xGlobalData.xMainMenuData.iSelectedChar + (xGlobalData.xMainMenuData.iCurrentCharSelectPage * 3);
            // The load is refused when the save's version check fails, unless Left Control is held
            // to force it. A refusal shows the wrong-version error and returns before the tip and
            // delete-mode reset at the end.
            bool cancelLoad = (!_Loading_CompareCharacterVersion(xGameSessionData.iSaveSlot, 0) && !xInput_Menu.KeyDown(Keys.LeftControl));
            if(cancelLoad)
            {
                xGlobalData.xMainMenuData.bDisplayInvalidVersionError = true;
                return;
            }
            if (xGlobalData.xMainMenuData.enCharSelectReason == GlobalData.MainMenu.CharSelectReason.SinglePlayer)
            {
                this.xSoundSystem.PlayInterfaceCue("Menu_PressAnyKey");
                // Single-player start is deferred to __Menu_PWSinglePlayerStart with input locked,
                // like the arcade path.
                xGlobalData.xMainMenuData.pWaitForPlayerLoad = new GlobalData.MainMenu.Bananen(this.__Menu_PWSinglePlayerStart);
                xGlobalData.xMainMenuData.iCharSelectFlash = 1;
                xGlobalData.xMainMenuData.bLockInput = true;
            }
            else if (xGlobalData.xMainMenuData.enCharSelectReason == GlobalData.MainMenu.CharSelectReason.MultiPlayerHost)
            {
                // _Menu_StartNewGame runs only when the load call returns false.
                bool isNewCharacter = this._GameLoading_LoadLocalCharacter(xGameSessionData.iSaveSlot);
                if (!isNewCharacter)
                {
                    this._Menu_StartNewGame();
                }
                this.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                // The host's network nickname is the slot's saved character name.
                xLocalPlayer.sNetworkNickname = xGlobalData.lxCharacterSaves[xGameSessionData.iSaveSlot].sCharacterName;
                xLocalPlayer.xInputHelper = this.xInput_Game;
                this._Network_StartServer();
                this.xNetworkInfo.xServerHelper.sServerPassword = this.xGlobalData.xMainMenuData.sMultiplayerServerPassword;
                // The host loads the slot's world before building the player view and assets, then
                // syncs the player's progress with that world. The camera is updated in between.
                this._Loading_LoadWorldFromFile(xGameSessionData.iSaveSlot);
                this._Player_InitPlayerView(xLocalPlayer);
                this._Player_LoadAllRequiredAssets(xLocalPlayer);
                this.xCamera.Update();
                this._Progress_SynchProgressWithWorld(xLocalPlayer);
                xGameSessionData.xMainCharacter = xLocalPlayer;
                xGlobalData.xMainMenuData.iMultiplayerLobbySelection = 2;
                xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.Lobby);
                xTextInputMaster.lxActiveInputs["LobbyChat"].FetchInput();
                xGlobalData.xMainMenuData.iCharSelectFlash = 1;
                xGlobalData.xMainMenuData.xLobbyChat = new GlobalData.MainMenu.LobbyChat();
                _State_OnNewSession();
            }
            else if (xGlobalData.xMainMenuData.enCharSelectReason == GlobalData.MainMenu.CharSelectReason.MultiPlayerJoin)
            {
                this.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                // A joining client defers to __Menu_Multiplayer_SendInfoToServer and waits with
                // input locked.
                xGlobalData.xMainMenuData.pWaitForPlayerLoad = new GlobalData.MainMenu.Bananen(this.__Menu_Multiplayer_SendInfoToServer);
                xGlobalData.xMainMenuData.iCharSelectFlash = 1;
                xGlobalData.xMainMenuData.bLockInput = true;
            }
            // Every path that gets past the version check ends here: it picks a random loading tip
            // and leaves delete mode.
            this.__LevelLoading_GetRandomStringTip();
            this.xGlobalData.xMainMenuData.bInCharDelete = false;
        }
        #endregion
    }

    
}
