/*
 * Drives two main menu screens for starting a new character: name entry and difficulty choice.
 * Each frame the name handler returns early while a menu transition is pending or while loading or
 * input is locked, updates the "EnterName" text input, then routes a confirmed name either into
 * story creation or into a new roguelike run. iMultiplayerSetPasswordSelection acts as the cursor:
 * 0 is the text field, 1 the confirm button and 2 the back button. In story mode the difficulty
 * screen is reached only when iMultiplayerRootSelection is 0, and it sets the static base
 * difficulty before the save slot is written.
 */
using System;
using System.Security.Cryptography;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Steamworks;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Writes the name and the creation display's hairdo, clothing set and sex into the save at
        /// iSaveSlot, sets its level to 1, then saves global data to file. It acts only in Story
        /// mode. An empty name writes nothing and re-activates the name field instead. Any other
        /// mode with a non-empty name does nothing here.
        /// </summary>
        public void _Menu_CreateCurrentCharacter(string sName)
        {
            if (sName != "")
            {
                if (this.xStateMaster.enGameMode == StateMaster.GameModes.Story)
                {
                    // iSaveSlot must be a valid index into lxCharacterSaves, because every
                    // assignment below indexes with it.
                    this.xGlobalData.lxCharacterSaves[this.xGameSessionData.iSaveSlot].sCharacterName = sName;
                    this.xGlobalData.lxCharacterSaves[this.xGameSessionData.iSaveSlot].enHair = this.xGlobalData.xMainMenuData.xCreationDisplay.xHairdo.enItemType;
                    this.xGlobalData.lxCharacterSaves[this.xGameSessionData.iSaveSlot].xClothingSet = this.xGlobalData.xMainMenuData.xCreationDisplay.xClothingSet;
                    this.xGlobalData.lxCharacterSaves[this.xGameSessionData.iSaveSlot].iLevel = 1;
                    this.xGlobalData.lxCharacterSaves[this.xGameSessionData.iSaveSlot].bIsMale = this.xGlobalData.xMainMenuData.xCreationDisplay.bIsMale;
                    // Persisting here puts the new character record on disk before
                    // _Menu_CharacterSelect_Selected runs in each caller.
                    this._Saving_SaveGlobalToFile();
                }
            }
            else
            {
                // Gives focus back to the name field so the player can type a name before
                // confirming again.
                this.xTextInputMaster.lxActiveInputs["EnterName"].Activate();
            }
        }

        public void _Menu_EnterName_Interface()
        {
            // Input is ignored until any pending transition finishes, so one press cannot start a
            // second transition mid-animation.
            if (this.xGlobalData.xMainMenuData.enTargetMenuLevel != GlobalData.MainMenu.MenuLevel.Null)
            {
                return;
            }
            if (this.xGlobalData.xMainMenuData.pWaitForPlayerLoad != null || this.xGlobalData.xMainMenuData.bInPreGameThread || this.xGlobalData.xMainMenuData.bLockInput)
            {
                return;
            }
            // Updating first lets the Enter and Action checks below read this frame's typed text.
            this.xTextInputMaster.lxActiveInputs["EnterName"].Update();
            string input;
            // With a 360 gamepad and the field focused, releasing Action opens Steam's on-screen
            // keyboard, prefilled with the current text and limited to 15 characters. The delay
            // guard and the overlay flag stop it from reopening while it is already up.
            if (this.xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection == 0 && !this.xGlobalData.xMainMenuData.bActionButtonDelayGuard && this.xInput_Menu.enControlMode == LocalInputHelper.ControlMode.Gamepad360 && this.xInput_Menu.Action.bReleased && !this.xGlobalData.xMainMenuData.bSteamOverlayUp)
            {
                input = this.xTextInputMaster.GetInputIfAny("EnterName");
                SteamUtils.ShowGamepadTextInput(EGamepadTextInputMode.k_EGamepadTextInputModeNormal, EGamepadTextInputLineMode.k_EGamepadTextInputLineModeSingleLine, "Enter Name!", 15u, input);
            }
            // Enter confirms only while the text field itself has focus.
            if (this.xInput_Menu.KeyPressed(Keys.Enter) && this.xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection == 0)
            {
                if (this.xTextInputMaster.lxActiveInputs["EnterName"].sInput != "")
                {
                    if (this.xStateMaster.enGameMode == StateMaster.GameModes.Story)
                    {
                        // A root selection of 0 sends story creation through the difficulty
                        // screen, which then creates the character. Any other value creates the
                        // character at once, skipping difficulty, so iBaseDifficulty keeps
                        // whatever value it already had.
                        if (this.xGlobalData.xMainMenuData.iMultiplayerRootSelection == 0)
                        {
                            this.xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.SelectDifficulty);
                            this.xGlobalData.xMainMenuData.iMultiplayerRootSelection = 0;
                            this.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                            return;
                        }
                        // The save is written before the character-select handler runs and the
                        // menu moves to CharacterSelect.
                        this._Menu_CreateCurrentCharacter(this.xTextInputMaster.lxActiveInputs["EnterName"].sInput);
                        this._Menu_CharacterSelect_Selected();
                        this.xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.CharacterSelect);
                        this.xSoundSystem.PlayInterfaceCue("Menu_PressAnyKey");
                        return;
                    }
                    else if (this.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
                    {
                        // Roguelike mode writes nothing to a save slot. It only stores the name
                        // for the new run.
                        this.xGlobalData.xMainMenuData.sRogueName = this.xTextInputMaster.lxActiveInputs["EnterName"].sInput;
                        this._Menu_NewRogueLike();
                        return;
                    }
                }
                else
                {
                    // Enter on an empty field just re-activates it, so no screen change happens.
                    this.xTextInputMaster.lxActiveInputs["EnterName"].Activate();
                }
            }
            else if (this.xInput_Menu.Down.bPressed || this.xInput_Menu.Up.bPressed)
            {
                // Up and Down toggle between the field and the button row. Leaving the field
                // deactivates it so keystrokes stop going into the name. Returning from either
                // button always lands on the field, which is reactivated.
                if (this.xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection == 0)
                {
                    if (!this.xInput_Menu.IgnoreMovementDuringTextInput)
                    {
                        this.xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 1;
                        this.xTextInputMaster.lxActiveInputs["EnterName"].bIsActive = false;
                        this.xSoundSystem.PlayInterfaceCue("Menu_Move");
                    }
                }
                else
                {
                    this.xSoundSystem.PlayInterfaceCue("Menu_Move");
                    this.xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 0;
                    this.xTextInputMaster.lxActiveInputs["EnterName"].bIsActive = true;
                }
            }
            else if (this.xInput_Menu.Left.bPressed || this.xInput_Menu.Right.bPressed)
            {
                // Left and Right swap between confirm (1) and back (2). They do nothing while the
                // field has focus.
                if (this.xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection == 1)
                {
                    this.xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 2;
                    this.xSoundSystem.PlayInterfaceCue("Menu_Move");
                }
                else if (this.xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection == 2)
                {
                    this.xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 1;
                    this.xSoundSystem.PlayInterfaceCue("Menu_Move");
                }
            }
            // MenuBack counts only when a button has focus, so that button cannot leave the screen
            // while typing. Escape, checked below, works from any focus.
            bool MenuBackPress = false;
            if (this.xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection != 0)
            {
                if (this.xInput_Menu.Action.bPressed)
                {
                    // Confirm with an empty name does nothing. The story branch here does not
                    // return, so the remaining checks still run this frame.
                    if (this.xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection == 1 && this.xTextInputMaster.lxActiveInputs["EnterName"].sInput != "")
                    {
                        if (this.xStateMaster.enGameMode == StateMaster.GameModes.Story)
                        {
                            if (this.xGlobalData.xMainMenuData.iMultiplayerRootSelection == 0)
                            {
                                this.xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.SelectDifficulty);
                                this.xGlobalData.xMainMenuData.iMultiplayerRootSelection = 0;
                                this.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                            }
                            else
                            {
                                this._Menu_CreateCurrentCharacter(this.xTextInputMaster.lxActiveInputs["EnterName"].sInput);
                                this._Menu_CharacterSelect_Selected();
                                this.xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.CharacterSelect);
                                this.xSoundSystem.PlayInterfaceCue("Menu_PressAnyKey");
                            }
                        }
                        else if (this.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
                        {
                            this.xGlobalData.xMainMenuData.sRogueName = this.xTextInputMaster.lxActiveInputs["EnterName"].sInput;
                            this._Menu_NewRogueLike();
                            return;
                        }
                    }
                    // The back button uses the same destinations as the Escape path below.
                    if (this.xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection == 2)
                    {
                        if (this.xStateMaster.enGameMode == StateMaster.GameModes.Story)
                        {
                            this.xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.CharacterCreation);
                            this.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                        }
                        else if (this.xGameSessionData.xRogueLikeSession.bRandomizeCharacter)
                        {
                            this.xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.SelectCreateOrRandom);
                            this.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                        }
                        else
                        {
                            this.xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.CharacterCreation);
                            this.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                        }
                    }
                }
                else if (this.xInput_Menu.MenuBack.bPressed)
                {
                    MenuBackPress = true;
                }
            }
            // Escape or back leads to character creation in Story mode. A roguelike with a
            // randomized character leads to the create-or-random choice, and any other roguelike
            // leads to character creation.
            if (this.xInput_Menu.KeyPressed(Keys.Escape) || MenuBackPress)
            {
                if (this.xStateMaster.enGameMode == StateMaster.GameModes.Story)
                {
                    this.xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.CharacterCreation);
                    this.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                    return;
                }
                if (this.xGameSessionData.xRogueLikeSession.bRandomizeCharacter)
                {
                    this.xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.SelectCreateOrRandom);
                    this.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                    return;
                }
                this.xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.CharacterCreation);
                this.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
            }
        }

        /// <summary>
        /// Handles the two-option difficulty screen that story name entry reaches when
        /// iMultiplayerRootSelection is 0. Confirming sets GameSessionData.iBaseDifficulty and
        /// creates the character from the name still held in the "EnterName" input. Backing out
        /// returns to name entry.
        /// </summary>
        public void _Menu_SelectDifficulty()
        {
            if (this.xGlobalData.xMainMenuData.enTargetMenuLevel != GlobalData.MainMenu.MenuLevel.Null)
            {
                return;
            }
            if (this.xGlobalData.xMainMenuData.pWaitForPlayerLoad != null || this.xGlobalData.xMainMenuData.bInPreGameThread || this.xGlobalData.xMainMenuData.bLockInput)
            {
                return;
            }
            // With only options 0 and 1, both directions toggle. For example, 1 plus 1 gives 2,
            // which wraps to 0, and 0 minus 1 gives -1, which wraps to 1.
            if (this.xInput_Menu.Left.bPressed)
            {
                this.xSoundSystem.PlayInterfaceCue("Menu_Move");
                this.xGlobalData.xMainMenuData.iDifficultySelection++;
                if (this.xGlobalData.xMainMenuData.iDifficultySelection > 1)
                {
                    this.xGlobalData.xMainMenuData.iDifficultySelection = 0;
                }
            }
            else if (this.xInput_Menu.Right.bPressed)
            {
                this.xSoundSystem.PlayInterfaceCue("Menu_Move");
                this.xGlobalData.xMainMenuData.iDifficultySelection--;
                if (this.xGlobalData.xMainMenuData.iDifficultySelection < 0)
                {
                    this.xGlobalData.xMainMenuData.iDifficultySelection = 1;
                }
            }
            // Action is read after movement, so a move and a confirm in the same frame use the
            // updated choice.
            if (this.xInput_Menu.Action.bPressed)
            {
                if (this.xGlobalData.xMainMenuData.iDifficultySelection == 0)
                {
                    this.xSoundSystem.PlayInterfaceCue("Menu_PressAnyKey");
                    // Option 0 sets base difficulty 0 and option 1 sets 3. The field is static, so
                    // the value is shared by everything that reads
                    // GameSessionData.iBaseDifficulty.
                    GameSessionData.iBaseDifficulty = 0;
                    // The name field keeps its text across screens, so the name typed earlier is
                    // still available here.
                    string sName = this.xTextInputMaster.lxActiveInputs["EnterName"].sInput;
                    this._Menu_CreateCurrentCharacter(sName);
                    // No Transition call follows, unlike the direct path from name entry.
                    this._Menu_CharacterSelect_Selected();
                    return;
                }
                if (this.xGlobalData.xMainMenuData.iDifficultySelection == 1)
                {
                    this.xSoundSystem.PlayInterfaceCue("Menu_PressAnyKey");
                    GameSessionData.iBaseDifficulty = 3;
                    string sName2 = this.xTextInputMaster.lxActiveInputs["EnterName"].sInput;
                    this._Menu_CreateCurrentCharacter(sName2);
                    this._Menu_CharacterSelect_Selected();
                    return;
                }
            }
            else if (this.xInput_Menu.MenuBack.bPressed || this.xInput_Menu.KeyPressed(Keys.Escape))
            {
                this.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                // Assigns enMenuLevel directly rather than calling Transition as the other exits
                // do. It then reactivates the name field so typing resumes.
                this.xGlobalData.xMainMenuData.enMenuLevel = GlobalData.MainMenu.MenuLevel.EnterName;
                this.xTextInputMaster.lxActiveInputs["EnterName"].Activate();
            }
        }
    }
}
