/*
 * Runs the top of the main menu: drawing columns of entry textures in a content box and reading
 * up, down, action and back input to move selections and switch menu levels. Render and interface
 * methods share the selection indexes in xGlobalData.xMainMenuData, so an index an interface
 * method changes is what the matching render method highlights next frame. The top menu sets the
 * game mode before opening the single/multiplayer page, and that page's entry count depends on the
 * mode. Character badges are rebuilt as one render target per save.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>Draws a column of menu entries in the main menu content box; the selected one is white.</summary>
        void _Menu_RenderEntryColumn(SpriteBatch spriteBatch, float fAlpha, int iSelection, params Texture2D[] atxEntries)
        {
            _Menu_RenderContentBox(spriteBatch, fAlpha, new Rectangle(235, 189, 173, 138));
            for (int i = 0; i < atxEntries.Length; i++)
            {
                // Both colours are scaled by fAlpha, so unselected entries fade along with the
                // selected one. For example, entry 2 is placed at y 217 + 56 + 7 = 280.
                Color c = i == iSelection ? Color.White : Color.Gray * 0.8f;
                spriteBatch.Draw(atxEntries[i], new Vector2(274, 217 + 28 * i) + new Vector2(48, 7), null, c * fAlpha, 0, Utility.PointToVector2(atxEntries[i]), 1, SpriteEffects.None, 0);
            }
        }

        /// <summary>Moves a menu selection up or down within iCount entries, wrapping around.</summary>
        int _Menu_MoveSelection(int iSelection, int iCount)
        {
            if (xInput_Menu.Up.bPressed)
            {
                // Adding iCount - 1 before the modulo keeps the result non-negative: selection 0
                // of 4 becomes 3. iCount must be above zero, or the modulo divides by zero.
                iSelection = (iSelection + iCount - 1) % iCount;
                xSoundSystem.PlayInterfaceCue("Menu_Move");
            }
            else if (xInput_Menu.Down.bPressed)
            {
                // The last entry wraps to the first: selection 3 of 4 becomes 0.
                iSelection = (iSelection + 1) % iCount;
                xSoundSystem.PlayInterfaceCue("Menu_Move");
            }
            return iSelection;
        }

        /// <summary>
        /// Makes one badge target per save slot for the character select page (three badges per
        /// page, 90 pixels apart); _Menu_CharacterSelect_PreRenderCharacterBadge draws into them.
        /// </summary>
        public void _MainMenu_PopulateCharacterSelect()
        {
            // The old targets are disposed before the list is cleared, so their graphics memory is
            // released. The list then ends up with exactly as many 250x90 targets as there are
            // saves.
            foreach (RenderTarget2D rt in xGlobalData.xMainMenuData.lxCharacterBadges)
                rt.Dispose();
            xGlobalData.xMainMenuData.lxCharacterBadges.Clear();
            for (int i = 0; i < xGlobalData.lxCharacterSaves.Count; i++)
                xGlobalData.xMainMenuData.lxCharacterBadges.Add(new RenderTarget2D(GraphicsDevice, 250, 90));
        }

        public void _Menu_Render_TopMenu(SpriteBatch spriteBatch, float fAlpha)
        {
            RenderMaster.LocalizedTextures xTex = RenderMaster.xLocalizedTextures;
            _Menu_RenderEntryColumn(spriteBatch, fAlpha, xGlobalData.xMainMenuData.iTopMenuSelection,
                xTex.txMainMenu_StoryMode, xTex.txMainMenu_ArcadeMode, xTex.txMainMenu_Options, xTex.txMainMenu_Quit);
        }

        /// <summary>Top menu: story mode, arcade mode, options, quit.</summary>
        public void _Menu_TopMenu_Interface()
        {
            GlobalData.MainMenu xMenu = xGlobalData.xMainMenuData;
            // The selection moves before Action is checked, so an Up and an Action in the same
            // frame act on the newly moved entry.
            xMenu.iTopMenuSelection = _Menu_MoveSelection(xMenu.iTopMenuSelection, 4);
            if (!xInput_Menu.Action.bPressed)
                return;
            xSoundSystem.PlayInterfaceCue("Menu_Changed");
            // Cases 0 to 3 follow the texture order passed in _Menu_Render_TopMenu.
            switch (xMenu.iTopMenuSelection)
            {
                case 0:
                    xStateMaster.enGameMode = StateMaster.GameModes.Story;
                    // Resetting the sub-selection makes the next page open on single player.
                    xMenu.iMultiOrSingleplayerSelection = 0;
                    xMenu.Transition(GlobalData.MainMenu.MenuLevel.SelectMultiOrSingle);
                    break;
                case 1:
                    xStateMaster.enGameMode = StateMaster.GameModes.RogueLike;
                    xMenu.iMultiOrSingleplayerSelection = 0;
                    xMenu.Transition(GlobalData.MainMenu.MenuLevel.SelectMultiOrSingle);
                    break;
                case 2:
                    xMenu.Transition(GlobalData.MainMenu.MenuLevel.OptionsTop);
                    break;
                case 3:
                    Exit();
                    break;
            }
        }

        public void _Menu_Render_StoryModeRender(SpriteBatch spriteBatch)
        {
            _Menu_Render_SelectMultiOrSingle(spriteBatch);
        }

        /// <summary>Arcade mode has its own entry for the high score page, before back.</summary>
        public void _Menu_Render_ArcadeModeRender(SpriteBatch spriteBatch)
        {
            RenderMaster.LocalizedTextures xTex = RenderMaster.xLocalizedTextures;
            _Menu_RenderEntryColumn(spriteBatch, xGlobalData.xMainMenuData.fCurrentMenuAlpha, xGlobalData.xMainMenuData.iMultiOrSingleplayerSelection,
                xTex.txMainMenu_SinglePlayer, xTex.txMainMenu_Multiplayer, xTex.txMainMenu_HighScore, xTex.txMainMenu_Back);
        }

        void _Menu_Render_SelectMultiOrSingle(SpriteBatch spriteBatch)
        {
            RenderMaster.LocalizedTextures xTex = RenderMaster.xLocalizedTextures;
            _Menu_RenderEntryColumn(spriteBatch, xGlobalData.xMainMenuData.fCurrentMenuAlpha, xGlobalData.xMainMenuData.iMultiOrSingleplayerSelection,
                xTex.txMainMenu_SinglePlayer, xTex.txMainMenu_Multiplayer, xTex.txMainMenu_Back);
        }

        /// <summary>
        /// After picking a game mode: single player, multiplayer, (arcade mode only) the high
        /// score page, or back to the top menu.
        /// </summary>
        public void _Menu_SelectMultiOrSingle_Interface()
        {
            GlobalData.MainMenu xMenu = xGlobalData.xMainMenuData;
            // Back is always the last entry: index 3 in arcade mode, where the high score entry
            // sits at 2, and index 2 otherwise. The count passed on is iBack + 1, matching the
            // textures drawn by _Menu_Render_ArcadeModeRender and
            // _Menu_Render_SelectMultiOrSingle.
            int iBack = xStateMaster.enGameMode == StateMaster.GameModes.RogueLike ? 3 : 2;
            xMenu.iMultiOrSingleplayerSelection = _Menu_MoveSelection(xMenu.iMultiOrSingleplayerSelection, iBack + 1);
            // MenuBack works from any entry. This check runs before the Action branches below, so
            // the back entry never reaches them.
            if (xInput_Menu.MenuBack.bPressed || (xInput_Menu.Action.bPressed && xMenu.iMultiOrSingleplayerSelection == iBack))
            {
                xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                xMenu.Transition(GlobalData.MainMenu.MenuLevel.TopMenu);
                return;
            }
            if (!xInput_Menu.Action.bPressed)
                return;
            xSoundSystem.PlayInterfaceCue("Menu_Changed");
            // Index 2 reaches the high score branch only in arcade mode, since in story mode 2 is
            // back and was handled above. The final else therefore covers index 1, multiplayer.
            if (xMenu.iMultiOrSingleplayerSelection == 0)
            {
                xMenu.enCharSelectReason = GlobalData.MainMenu.CharSelectReason.SinglePlayer;
                if (xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
                    xMenu.Transition(GlobalData.MainMenu.MenuLevel.SelectCreateOrRandom);
                else
                    xMenu.Transition(GlobalData.MainMenu.MenuLevel.CharacterSelect);
            }
            else if (xMenu.iMultiOrSingleplayerSelection == 2)
            {
                // The local board shows the top three entries, with their texts and portraits.
                List<GlobalData.RogueLikePersistentData.HighScoreEntry> lxEntries = xGlobalData.xLocalRoguelikeData.lxHighScoreEntries;
                // Bounded by Count, so a board with fewer than three entries is fine. A display is
                // built only for a positive score that lacks one, so reopening the page does not
                // rebuild it. StylizeTexts gets the rank index.
                for (int i = 0; i < 3 && i < lxEntries.Count; i++)
                {
                    if (lxEntries[i].iScore > 0 && lxEntries[i].xDisplay == null)
                        lxEntries[i].CreateDisplay();
                    lxEntries[i].StylizeTexts(i);
                }
                xMenu.Transition(GlobalData.MainMenu.MenuLevel.Highscore);
            }
            else
            {
                // Multiplayer always opens at its root sub-level, whatever level was left before.
                xMenu.enMultiplayerLevel = GlobalData.MainMenu.MultiplayerLevel.Root;
                xMenu.Transition(GlobalData.MainMenu.MenuLevel.Multiplayer);
            }
        }
    }
}
