using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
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

        /// <summary>
        /// The options page writes the settings file when it is left; a second game started on that
        /// file reads it at its start. No other game can read its music volume, so the second game
        /// shows what it read by the port of the same file (read after the volumes, in one pass):
        /// started with -connect, it connects to that port, which the first game has set to one of
        /// its own (6001, picked), so a second game that read no settings would knock on 6000.
        /// </summary>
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
            Assert.NotEqual(fBefore, host.Run(g => g.xOptions.fMusicVolume));

            int iPort = host.Run(g => g.xOptions.iDefaultPort);
            string sConfig = Path.Combine(Path.GetTempPath(), "game-restart-" + Guid.NewGuid().ToString("N"));
            Process xSecond = null;
            try
            {
                host.Run(g => g.xOptions.iDefaultPort = 6001);
                Press(Keys.X);
                WaitFor(GlobalData.MainMenu.MenuLevel.OptionsTop);
                Press(Keys.X);
                WaitFor(GlobalData.MainMenu.MenuLevel.TopMenu);

                Directory.CreateDirectory(Path.Combine(sConfig, "Secrets of Elmevo"));
                File.Copy(Path.Combine(host.Run(g => g.sAppData), "Config.txt"), Path.Combine(sConfig, "Secrets of Elmevo", "Config.txt"));
                using (UdpClient xListener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 6001)))
                {
                    ProcessStartInfo xStart = new ProcessStartInfo("dotnet");
                    xStart.ArgumentList.Add(Path.Combine(Path.GetDirectoryName(typeof(Game1).Assembly.Location), "Game.dll"));
                    xStart.ArgumentList.Add("-connect");
                    xStart.ArgumentList.Add("127.0.0.1");
                    xStart.ArgumentList.Add("-autostart");
                    xStart.Environment["XDG_CONFIG_HOME"] = sConfig;
                    xStart.UseShellExecute = false;
                    xSecond = Process.Start(xStart);
                    Assert.True(xListener.ReceiveAsync().Wait(TimeSpan.FromMinutes(5)));
                }
            }
            finally
            {
                if (xSecond != null)
                {
                    if (!xSecond.HasExited)
                        xSecond.Kill(true);
                    xSecond.WaitForExit();
                }
                if (Directory.Exists(sConfig))
                    Directory.Delete(sConfig, true);
                host.Run(g => g.xOptions.iDefaultPort = iPort);
            }
        }
    }
}
