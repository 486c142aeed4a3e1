using System;
using Microsoft.Xna.Framework;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>Called once when the startup loading is done: the game opens on the main menu.</summary>
        public void _State_OnStartup()
        {
            xStateMaster.enGameState = StateMaster.GameStates.MainMenu;
            xGlobalData.xMainMenuData.enMenuLevel = GlobalData.MainMenu.MenuLevel.PreMenu;
            xGlobalData.xMainMenuData.iPreMenuCounter = 0;
            xStateMaster.bInitPlayerLoadComplete = true;
        }

        /// <summary>
        /// Game logic is held while a hit-stop pause counts down, while the level load thread runs
        /// (zoning state 3), and while a menu that pauses the game is open in a game without other players.
        /// </summary>
        public bool _State_ShouldUpdateLogic()
        {
            if (xStateMaster.iPauseFor > 0)
                return false;
            if (xLevelMaster.xZoningHelper.iZoningStateProgress == 3)
                return false;
            if (dixPlayers.Count <= 1)
            {
                if (xGenericMenu != null && xGenericMenu.bInMenu && xGenericMenu.bPauseIfPossible)
                    return false;
                if (xInGameMenu.bInGameMenu)
                    return false;
            }
            return true;
        }

        /// <summary>Per-frame upkeep of the in-game state.</summary>
        public void _State_Update()
        {
            if (xStateMaster.iPauseFor > 0)
                xStateMaster.iPauseFor--;
            if (xStateMaster.xEndSessionFade != null && xStateMaster.xEndSessionFade.enState == ScreenFade.FadeState.BlackPause)
                _State_QuitSession();
        }

        /// <summary>
        /// Reads this frame's input and hands it to whatever holds it: something that has taken
        /// the input (xStolenInput), an open generic menu, an open shop, an open dialogue (which
        /// reads the menu input itself), the in-game menu (Escape opens it outside a cutscene, where
        /// holding it skips the scene), or else the local player's controls.
        /// </summary>
        public void _IngameInput_Handling()
        {
            xInput_Game.Update();
            xInput_Menu.Update();
            if (xStolenInput != null)
            {
                xStolenInput.ProcessInput(xInput_Game, xInput_Menu);
                return;
            }
            if (xGenericMenu != null && xGenericMenu.bInMenu)
            {
                xGenericMenu.Interface(xInput_Menu);
                return;
            }
            if (xShopMenu.bInMenu)
            {
                xShopMenu.Interface(xInput_Menu);
                return;
            }
            if (xDialogueSystem.bInDialogue)
                return;
            if (xInGameMenu.bInGameMenu)
            {
                _InGameMenu_Interface();
                return;
            }
            if (xInput_Game.MenuButton.bPressed && !xCutsceneMaster.bInCutscene)
            {
                xInGameMenu.Enter();
                return;
            }
            if (xLocalPlayer != null && dixPlayers.ContainsKey(xLocalPlayer.iConnectionIdentifier))
            {
                // A client tells the host of each press and release of its game buttons (codes 0-13).
                GameButton[] axButtons = { xInput_Game.Up, xInput_Game.Right, xInput_Game.Down, xInput_Game.Left, xInput_Game.Attack, xInput_Game.Shield, xInput_Game.Action };
                for (int i = 0; i < axButtons.Length; i++)
                {
                    byte bySubMessage = (byte)(i * 2 + (axButtons[i].bPressed ? 0 : 1));
                    if (!axButtons[i].bPressed && !axButtons[i].bReleased)
                        continue;
                    if (bySubMessage != 8)
                        _Input_SendInput(bySubMessage);
                    else if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client && xLocalPlayer.xEquipment.xWeapon != null)
                    {
                        // An attack's press also carries the weapon, and a wand's the shot's client ID, as
                        // the host's parser reads them. Unarmed, it is not sent: the press does nothing
                        // (_Input_AttackButtonPressed), and the host's parser would equip no weapon.
                        OutMessage xMessage = __Input_CreateSpellInputMessage(xLocalPlayer.xEntity, 8);
                        xMessage.Write((int)__Input_BufferWeaponType(xLocalPlayer));
                        if (xLocalPlayer.xEquipment.xBufferWeapon != null && xLocalPlayer.xEquipment.xBufferWeapon.enAutoAttackSpell != WeaponInfo.AutoAttackSpell.NONE)
                            xMessage.Write(xLocalPlayer.xEntity.byBufferedClientSpellIDForWand = xLocalPlayer.xEntity.GetNextClientSpellID());
                        _Network_SendMessage(xMessage, SequenceChannel.Input_2, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                    }
                }
                _IngameInput_HandleInput(xLocalPlayer.iConnectionIdentifier, xInput_Game);
            }
        }

        /// <summary>Leaves the open generic menu, if any, and opens xMenu.</summary>
        public void _State_EnterNewGenericMenu(GenericMenu xMenu)
        {
            if (xGenericMenu != null && xGenericMenu != xMenu)
                xGenericMenu.OnTrueExit();
            xGenericMenu = xMenu;
            xMenu.bInMenu = true;
            xMenu.EnterMenu();
        }

        /// <summary>
        /// The main menu's frame: reads the menu input, fades between pages (see
        /// GlobalData.MainMenu.Transition) and lets the current page handle the input.
        /// </summary>
        public void _Menu_Update()
        {
            GlobalData.MainMenu xMenu = xGlobalData.xMainMenuData;
            xInput_Menu.Update();

            if (xMenu.pWaitForPlayerLoad != null)
                xMenu.pWaitForPlayerLoad();
            // A level load started from the menu (single player start, lobby start, joining) runs
            // here until the level is in place; then the game takes over. The arcade start's thread
            // clears bInPreGameThread before its session, starter kit and kept items: the load
            // waits for the thread's end, as the level's first spawn gives kept items the player lacks.
            if (xLevelMaster.xZoningHelper.iZoningStateProgress != 0 && !xMenu.bInPreGameThread && xThreadManager.IsThreadFinished("RogueLikeStart"))
            {
                _Level_UpdateZoning();
                if (xLevelMaster.xZoningHelper.iZoningStateProgress != 1 && xLevelMaster.xZoningHelper.iZoningStateProgress != 3)
                {
                    xStateMaster.enGameState = StateMaster.GameStates.InGame;
                    xMenu.bLockInput = false;
                }
                return;
            }

            if (xMenu.enTargetMenuLevel != GlobalData.MainMenu.MenuLevel.Null)
            {
                xMenu.fCurrentMenuAlpha -= 0.1f;
                if (xMenu.fCurrentMenuAlpha <= 0f)
                {
                    xMenu.fCurrentMenuAlpha = 0f;
                    xMenu.enMenuLevel = xMenu.enTargetMenuLevel;
                    xMenu.enTargetMenuLevel = GlobalData.MainMenu.MenuLevel.Null;
                }
                return;
            }
            if (xMenu.fCurrentMenuAlpha < 1f)
                xMenu.fCurrentMenuAlpha = Math.Min(1f, xMenu.fCurrentMenuAlpha + 0.1f);

            switch (xMenu.enMenuLevel)
            {
                case GlobalData.MainMenu.MenuLevel.PreMenu:
                    xMenu.iPreMenuCounter++;
                    if (xInput_Menu.Action.bPressed || xInput_Menu.SpecialAcceptButton.bPressed || xMenu.bAutoStart)
                        xMenu.Transition(GlobalData.MainMenu.MenuLevel.TopMenu);
                    break;
                case GlobalData.MainMenu.MenuLevel.TopMenu:
                    _Menu_TopMenu_Interface();
                    break;
                case GlobalData.MainMenu.MenuLevel.SelectMultiOrSingle:
                    _Menu_SelectMultiOrSingle_Interface();
                    break;
                case GlobalData.MainMenu.MenuLevel.SelectCreateOrRandom:
                    _Menu_SelectCreateOrRandom_Interface();
                    break;
                case GlobalData.MainMenu.MenuLevel.CharacterCreation:
                    _Menu_CharacterCreation_Interface();
                    break;
                case GlobalData.MainMenu.MenuLevel.CharacterSelect:
                    _Menu_CharacterSelect_Interface();
                    break;
                case GlobalData.MainMenu.MenuLevel.EnterName:
                    _Menu_EnterName_Interface();
                    break;
                case GlobalData.MainMenu.MenuLevel.SelectDifficulty:
                    _Menu_SelectDifficulty();
                    break;
                case GlobalData.MainMenu.MenuLevel.Highscore:
                    _Menu_Highscore_Interface();
                    break;
                case GlobalData.MainMenu.MenuLevel.Multiplayer:
                    _Menu_Multiplayer_Interface();
                    break;
                case GlobalData.MainMenu.MenuLevel.FindSteamGameToJoin:
                    _Menu_Multiplayer_JoinSteamGameInterface();
                    break;
                case GlobalData.MainMenu.MenuLevel.ClientEnterIP:
                    _Menu_Multiplayer_ClientEnterIP();
                    break;
                case GlobalData.MainMenu.MenuLevel.Lobby:
                    _Menu_Lobby_Interface();
                    break;
                case GlobalData.MainMenu.MenuLevel.OptionsTop:
                    xMenu.enFullScreenOption = xOptions.enFullScreen;
                    xMenu.iZoomOption = xOptions.iZoom;
                    _Menu_Options_Top();
                    break;
                case GlobalData.MainMenu.MenuLevel.Options:
                    _Menu_Options_Interface();
                    break;
                case GlobalData.MainMenu.MenuLevel.BrowseTranslations:
                    _Menu_LanguageBrowser_Interface();
                    break;
            }
        }

        /// <summary>
        /// Fills the patch note list. Index 0 is the running version, named after the assembly
        /// version ("1.0" for 1.0.0.0).
        /// </summary>
        public void _Menu_FillPatchNotes()
        {
            GlobalData.MainMenu.PatchNoteMenu.lxNotes.Clear();
            Version xVersion = typeof(Game1).Assembly.GetName().Version;
            GlobalData.MainMenu.PatchNoteMenu.PatchNotes xCurrent = new GlobalData.MainMenu.PatchNoteMenu.PatchNotes();
            xCurrent.sPatchName = xVersion.Major + "." + xVersion.Minor;
            GlobalData.MainMenu.PatchNoteMenu.lxNotes.Add(xCurrent);
        }
    }
}
