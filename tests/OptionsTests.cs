using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary> The main menu's options pages, by keys from the top menu. </summary>
    [Collection("game")]
    public class OptionsTests
    {
        private readonly GameHost host;

        public OptionsTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        private GlobalData.MainMenu Menu => host.Game.xGlobalData.xMainMenuData;

        /// <summary> Top menu -> Options -> page (0 video, 1 audio, 2 game), then the line iRow of it. </summary>
        private void OpenOptions(int iPage, int iRow)
        {
            host.OpenTopMenu();
            host.PressDownUntil(() => Menu.iTopMenuSelection, 2);
            host.Press(Keys.Z);
            host.WaitForMenu(GlobalData.MainMenu.MenuLevel.OptionsTop);
            host.PressDownUntil(() => Menu.iMultiplayerRootSelection, iPage);
            host.Press(Keys.Z);
            host.WaitForMenu(GlobalData.MainMenu.MenuLevel.Options);
            host.PressDownUntil(() => Menu.iCharCreateTop, iRow);
        }

        /// <summary> Back out of the options pages to the top menu. </summary>
        private void LeaveOptions()
        {
            for (int i = 0; i < 6 && host.Run(g => Menu.enMenuLevel != GlobalData.MainMenu.MenuLevel.TopMenu || Menu.enTargetMenuLevel != GlobalData.MainMenu.MenuLevel.Null); i++)
            {
                host.Press(host.Run(g => Menu.enMenuLevel) == GlobalData.MainMenu.MenuLevel.BrowseTranslations ? Keys.Escape : Keys.X);
                host.Frames(20);
            }
            host.WaitForMenu(GlobalData.MainMenu.MenuLevel.TopMenu);
        }

        private Point WindowSize => host.Run(g => new Point(g.GraphicsDevice.PresentationParameters.BackBufferWidth, g.Window.ClientBounds.Width));

        /// <summary> Video page, zoom line: left gives zoom 1, and leaving the page sets the window to 640 wide; right gives 2 again. </summary>
        [Fact]
        public void ZoomChangedInOptionsResizesTheWindow()
        {
            try
            {
                OpenOptions(0, 1);
                host.Press(Keys.Left);
                host.Press(Keys.X);
                host.WaitForMenu(GlobalData.MainMenu.MenuLevel.OptionsTop);
                Assert.Equal(new Point(640, 640), WindowSize);

                host.PressDownUntil(() => Menu.iMultiplayerRootSelection, 0);
                host.Press(Keys.Z);
                host.WaitForMenu(GlobalData.MainMenu.MenuLevel.Options);
                host.PressDownUntil(() => Menu.iCharCreateTop, 1);
                host.Press(Keys.Right);
                host.Press(Keys.X);
                host.WaitForMenu(GlobalData.MainMenu.MenuLevel.OptionsTop);
                Assert.Equal(new Point(1280, 1280), WindowSize);
            }
            finally
            {
                LeaveOptions();
            }
        }

        /// <summary>
        /// Game page, key config, Up line: the z that picks it, held, binds nothing; w, held, is
        /// bound to the game's and the menu's Up without also moving the cursor; w then moves the
        /// menu up; Up is bound back the same way.
        /// </summary>
        [Fact]
        public void KeyReboundInOptionsWaitsForANewKeyAndMovesTheMenu()
        {
            try
            {
                OpenOptions(2, 5);
                host.Press(Keys.Z);
                Assert.Equal(GlobalData.MainMenu.OptionsLevel.KeyboardRebind, host.Run(g => Menu.enOptionsLevel));
                Assert.Equal(0, host.Run(g => Menu.iCreateNewChar));

                host.Hold(Keys.Z, 3);
                Assert.Same(host.Run(g => g.xInput_Game.Up), host.Run(g => Menu.xButtonToRebind));
                Assert.Equal(Keys.Up, host.Run(g => g.xInput_Game.Up.Key));

                host.Hold(Keys.W, 3);
                Assert.Null(host.Run(g => Menu.xButtonToRebind));
                Assert.Equal(Keys.W, host.Run(g => g.xInput_Game.Up.Key));
                Assert.Equal(Keys.W, host.Run(g => g.xInput_Menu.Up.Key));
                Assert.Equal(0, host.Run(g => Menu.iCreateNewChar));

                host.Press(Keys.Down);
                Assert.Equal(1, host.Run(g => Menu.iCreateNewChar));
                host.Press(Keys.W);
                Assert.Equal(0, host.Run(g => Menu.iCreateNewChar));

                host.Press(Keys.Z);
                host.Hold(Keys.Up, 3);
                Assert.Equal(Keys.Up, host.Run(g => g.xInput_Menu.Up.Key));
                Assert.Equal(0, host.Run(g => Menu.iCreateNewChar));
            }
            finally
            {
                host.Run(() =>
                {
                    host.Game.xInput_Game.Up.Key = Keys.Up;
                    host.Game.xInput_Menu.Up.Key = Keys.Up;
                    Menu.xButtonToRebind = null;
                });
                LeaveOptions();
            }
        }

        /// <summary>
        /// Game page, health bars setting line (enemy bars picked): the enemy bars count from 1 (1 off,
        /// 2 on hit, 3 always); right from on hit gives always, then off; left from off gives always.
        /// </summary>
        [Fact]
        public void EnemyBarsSettingCyclesOffOnHitAlways()
        {
            try
            {
                host.Run(g => g.xOptions.byEnemyBars = 2);
                OpenOptions(2, 1);
                Assert.Equal(0, host.Run(g => Menu.iOptionsHPBarSelection));
                host.Press(Keys.Right);
                Assert.Equal(3, host.Run(g => (int)g.xOptions.byEnemyBars));
                host.Press(Keys.Right);
                Assert.Equal(1, host.Run(g => (int)g.xOptions.byEnemyBars));
                host.Press(Keys.Left);
                Assert.Equal(3, host.Run(g => (int)g.xOptions.byEnemyBars));
            }
            finally
            {
                host.Run(g => g.xOptions.byEnemyBars = 2);
                LeaveOptions();
            }
        }

        /// <summary>
        /// Game page, language line (with no translations it is the browse entry): the browser opens
        /// with its search field taking the typed text, Return searches (with no Steam the search
        /// waits for an answer that never comes), Escape goes back to the field and out to the
        /// options. (A browser that throws on its empty result list takes none of these.)
        /// </summary>
        [Fact]
        public void TranslationBrowserOpensSearchesAndCloses()
        {
            try
            {
                OpenOptions(2, 7);
                host.Press(Keys.Z);
                host.WaitForMenu(GlobalData.MainMenu.MenuLevel.BrowseTranslations);
                host.Frames(20);

                host.Type("fr\r");
                host.Frames(2);
                Assert.Equal("fr", host.Run(g => g.xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].sInput));
                Assert.Equal(GlobalData.MainMenu.TranslationsMenu.CurrentGroup.Waiting, host.Run(g => Menu.xTranslationMenu.enCurrentGroup));

                host.Press(Keys.Escape);
                Assert.Equal(GlobalData.MainMenu.TranslationsMenu.CurrentGroup.OnSearchBar, host.Run(g => Menu.xTranslationMenu.enCurrentGroup));
                host.Press(Keys.Escape);
                host.WaitForMenu(GlobalData.MainMenu.MenuLevel.Options);
            }
            finally
            {
                LeaveOptions();
            }
        }
    }
}
