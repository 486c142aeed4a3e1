using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The in-game menu's System tab (its options pages change values, leaving writes them, the
    /// controls page rebinds), the rebind lock, and the translation browser's search field.
    /// </summary>
    [Collection("game")]
    public class InGameSystemTabTests
    {
        private readonly GameHost host;

        public InGameSystemTabTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        private InGameMenu.SystemView View => host.Game.xInGameMenu.xSystemView;

        /// <summary> Puts the menu's tab and System category cursors back where the test found them. </summary>
        private void RestoreCursors(InGameMenu.BaseView enTab, InGameMenu.SystemView.Categories enCategory)
        {
            host.Run(() =>
            {
                host.Game.xInGameMenu.xTopView.enSelectedMainView = enTab;
                View.enSelectedCategory = enCategory;
            });
        }

        /// <summary> In a story game, Escape opens the menu; the System tab (seventh) and its category iCategory (0 video, 1 audio, 2 game, 3 controls) are opened by keys. </summary>
        private void OpenSystemPage(int iCategory)
        {
            host.Frames(30);
            host.Press(Keys.Escape);
            Assert.True(host.Run(g => g.xInGameMenu.bInGameMenu));
            for (int i = 0; i < 8 && host.Run(g => g.xInGameMenu.xTopView.enSelectedMainView) != InGameMenu.BaseView.System; i++)
                host.Press(Keys.Right);
            host.Press(Keys.Z);
            Assert.Equal(InGameMenu.BaseView.System, host.Run(g => g.xInGameMenu.enCurrentView));
            host.PressDownUntil(() => (int)View.enSelectedCategory, iCategory);
            host.Press(Keys.Z);
            Assert.Equal(InGameMenu.SystemView.MenuLevel.Content, host.Run(g => View.enMenuLevel));
        }

        /// <summary>
        /// Audio page: Left lowers the sound volume by a tenth; Game page: Right on the health bars'
        /// line (enemies) changes their setting; back writes both, and the settings file read as
        /// at start-up has them.
        /// </summary>
        [Fact]
        public void SystemTabOptionsChangeValuesAndLeavingWritesThem()
        {
            InGameMenu.BaseView enTab = host.Run(g => g.xInGameMenu.xTopView.enSelectedMainView);
            InGameMenu.SystemView.Categories enCategory = host.Run(g => View.enSelectedCategory);
            Assert.True(host.StartStoryGame());
            float fOldVolume = host.Run(g => g.xOptions.fSoundVolume);
            byte byOldBars = host.Run(g => g.xOptions.byEnemyBars);
            try
            {
                host.Run(g => g.xOptions.fSoundVolume = 0.5f);
                OpenSystemPage(1);
                host.Press(Keys.Left);
                Assert.Equal(0.4f, host.Run(g => g.xOptions.fSoundVolume), 3);
                host.Press(Keys.X);
                Assert.Equal(InGameMenu.SystemView.MenuLevel.Category, host.Run(g => View.enMenuLevel));

                host.Press(Keys.Down);
                host.Press(Keys.Z);
                host.Press(Keys.Down);
                byte byBars = host.Run(g => g.xOptions.byEnemyBars);
                host.Press(Keys.Right);
                Assert.Equal(byBars % 3 + 1, host.Run(g => (int)g.xOptions.byEnemyBars));
                host.Press(Keys.X);

                Options xSaved = host.Run(g => { Options x = new Options(); Assert.True(x.LoadText()); return x; });
                Assert.Equal(0.4f, xSaved.fSoundVolume, 3);
                Assert.Equal(byBars % 3 + 1, (int)xSaved.byEnemyBars);
            }
            finally
            {
                host.QuitToMainMenu();
                RestoreCursors(enTab, enCategory);
                host.Run(() =>
                {
                    host.Game.xOptions.fSoundVolume = fOldVolume;
                    host.Game.xOptions.byEnemyBars = byOldBars;
                    host.Game.xOptions.SaveText();
                });
            }
        }

        /// <summary>
        /// Controls page, Up line: z waits for a key; w, held past the old 30-frame lock, is bound
        /// to the game's and the menu's Up without moving the cursor; w then moves it up.
        /// </summary>
        [Fact]
        public void SystemTabRebindsAKeyAndTheHeldNewKeyDoesNotAct()
        {
            InGameMenu.BaseView enTab = host.Run(g => g.xInGameMenu.xTopView.enSelectedMainView);
            InGameMenu.SystemView.Categories enCategory = host.Run(g => View.enSelectedCategory);
            Assert.True(host.StartStoryGame());
            try
            {
                OpenSystemPage(3);
                host.Press(Keys.Z);
                Assert.Same(host.Run(g => g.xInput_Game.Up), host.Run(g => g.xGlobalData.xMainMenuData.xButtonToRebind));

                host.Hold(Keys.W, 45);
                Assert.Null(host.Run(g => g.xGlobalData.xMainMenuData.xButtonToRebind));
                Assert.Equal(Keys.W, host.Run(g => g.xInput_Game.Up.Key));
                Assert.Equal(Keys.W, host.Run(g => g.xInput_Menu.Up.Key));
                Assert.Equal(0, host.Run(g => View.iInContentPosition));

                host.Press(Keys.Down);
                host.Press(Keys.W);
                Assert.Equal(0, host.Run(g => View.iInContentPosition));
            }
            finally
            {
                host.Run(() =>
                {
                    host.Game.xInput_Game.Up.Key = Keys.Up;
                    host.Game.xInput_Menu.Up.Key = Keys.Up;
                    host.Game.xGlobalData.xMainMenuData.xButtonToRebind = null;
                });
                host.QuitToMainMenu();
                RestoreCursors(enTab, enCategory);
                host.Run(() => host.Game.xOptions.SaveText());
            }
        }

        /// <summary>
        /// Main menu options, game page, language line: the translation browser's field takes
        /// typed text; once Escape has left the browser, typed text goes nowhere, and on re-entry
        /// the field is empty and takes text again.
        /// </summary>
        [Fact]
        public void TranslationSearchFieldTakesNoKeysAfterTheBrowserIsLeft()
        {
            GlobalData.MainMenu xMenu = host.Game.xGlobalData.xMainMenuData;
            string Field() => host.Run(g => g.xTextInputMaster.lxActiveInputs["TranslationMenuSearchBar"].sInput);
            try
            {
                host.OpenTopMenu();
                host.PressDownUntil(() => xMenu.iTopMenuSelection, 2);
                host.Press(Keys.Z);
                host.WaitForMenu(GlobalData.MainMenu.MenuLevel.OptionsTop);
                host.PressDownUntil(() => xMenu.iMultiplayerRootSelection, 2);
                host.Press(Keys.Z);
                host.WaitForMenu(GlobalData.MainMenu.MenuLevel.Options);
                host.PressDownUntil(() => xMenu.iCharCreateTop, 7);
                host.Press(Keys.Z);
                host.WaitForMenu(GlobalData.MainMenu.MenuLevel.BrowseTranslations);
                host.Type("fr");
                Assert.Equal("fr", Field());

                // The first Escape clears the search suggestions where there are any.
                for (int i = 0; i < 2 && host.Run(g => xMenu.enTargetMenuLevel == GlobalData.MainMenu.MenuLevel.Null && xMenu.enMenuLevel == GlobalData.MainMenu.MenuLevel.BrowseTranslations); i++)
                    host.Press(Keys.Escape);
                host.WaitForMenu(GlobalData.MainMenu.MenuLevel.Options);
                host.Type("de\r");
                Assert.Equal("fr", Field());

                host.Press(Keys.Z);
                host.WaitForMenu(GlobalData.MainMenu.MenuLevel.BrowseTranslations);
                Assert.Equal("", Field());
                Assert.Equal(GlobalData.MainMenu.TranslationsMenu.CurrentGroup.OnSearchBar, host.Run(g => xMenu.xTranslationMenu.enCurrentGroup));
                host.Type("it");
                Assert.Equal("it", Field());
            }
            finally
            {
                for (int i = 0; i < 6 && host.Run(g => xMenu.enMenuLevel != GlobalData.MainMenu.MenuLevel.TopMenu || xMenu.enTargetMenuLevel != GlobalData.MainMenu.MenuLevel.Null); i++)
                {
                    host.Press(host.Run(g => xMenu.enMenuLevel) == GlobalData.MainMenu.MenuLevel.BrowseTranslations ? Keys.Escape : Keys.X);
                    host.Frames(20);
                }
                host.WaitForMenu(GlobalData.MainMenu.MenuLevel.TopMenu);
            }
        }
    }
}
