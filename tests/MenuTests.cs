using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class MenuTests
    {
        private readonly GameHost host;

        public MenuTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        private GlobalData.MainMenu Menu => host.Game.xGlobalData.xMainMenuData;

        private void Press(Keys enKey)
        {
            host.Press(enKey);
        }

        private void PressDownUntil(Func<int> selection, int iWanted)
        {
            for (int i = 0; i < 8 && host.Run(g => selection()) != iWanted; i++)
                Press(Keys.Down);
            Assert.Equal(iWanted, host.Run(g => selection()));
        }

        private void WaitFor(GlobalData.MainMenu.MenuLevel enLevel)
        {
            Assert.True(host.FramesUntil(g => Menu.enMenuLevel == enLevel && Menu.enTargetMenuLevel == GlobalData.MainMenu.MenuLevel.Null, 100));
            host.Frames(10);
        }

        private void OpenOptionsTop()
        {
            if (host.Run(g => Menu.enMenuLevel) == GlobalData.MainMenu.MenuLevel.PreMenu)
                Press(Keys.Z);
            WaitFor(GlobalData.MainMenu.MenuLevel.TopMenu);
            PressDownUntil(() => Menu.iTopMenuSelection, 2);
            Press(Keys.Z);
            WaitFor(GlobalData.MainMenu.MenuLevel.OptionsTop);
        }

        [Fact]
        public void TopMenuOpensOptionsAndGoesBack()
        {
            OpenOptionsTop();
            Press(Keys.X);
            WaitFor(GlobalData.MainMenu.MenuLevel.TopMenu);
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }

        [Fact]
        public void MusicVolumeChangedInOptionsPersists()
        {
            OpenOptionsTop();
            PressDownUntil(() => Menu.iMultiplayerRootSelection, 1);
            Press(Keys.Z);
            WaitFor(GlobalData.MainMenu.MenuLevel.Options);
            Assert.Equal(GlobalData.MainMenu.OptionsLevel.Audio, host.Run(g => Menu.enOptionsLevel));

            PressDownUntil(() => Menu.iCharCreateTop, 1);
            float fBefore = host.Run(g => g.xOptions.fMusicVolume);
            Press(Keys.Left);
            float fChanged = host.Run(g => g.xOptions.fMusicVolume);
            Assert.NotEqual(fBefore, fChanged);

            Press(Keys.X);
            WaitFor(GlobalData.MainMenu.MenuLevel.OptionsTop);
            Press(Keys.X);
            WaitFor(GlobalData.MainMenu.MenuLevel.TopMenu);

            Options xLoaded = host.Run(g => new Options());
            Assert.True(host.Run(g => xLoaded.LoadText()));
            Assert.Equal(fChanged, xLoaded.fMusicVolume, 3);
        }
    }
}
