using System;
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
            host.OpenTopMenu();
            host.PressDownUntil(() => Menu.iTopMenuSelection, 2);
            host.Press(Keys.Z);
            host.WaitForMenu(GlobalData.MainMenu.MenuLevel.OptionsTop);
            host.PressDownUntil(() => Menu.iMultiplayerRootSelection, 1);
            host.Press(Keys.Z);
            host.WaitForMenu(GlobalData.MainMenu.MenuLevel.Options);
            Assert.Equal(GlobalData.MainMenu.OptionsLevel.Audio, host.Run(g => Menu.enOptionsLevel));

            host.PressDownUntil(() => Menu.iCharCreateTop, 1);
            float fBefore = host.Run(g => g.xOptions.fMusicVolume);
            host.Press(Keys.Left);
            Assert.NotEqual(fBefore, host.Run(g => g.xOptions.fMusicVolume));

            int iPort = host.Run(g => g.xOptions.iDefaultPort);
            try
            {
                host.Run(g => g.xOptions.iDefaultPort = 6001);
                host.Press(Keys.X);
                host.WaitForMenu(GlobalData.MainMenu.MenuLevel.OptionsTop);
                host.Press(Keys.X);
                host.WaitForMenu(GlobalData.MainMenu.MenuLevel.TopMenu);

                using (SecondGame xSecond = new SecondGame(host))
                using (UdpClient xListener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 6001)))
                {
                    File.Copy(Path.Combine(host.Run(g => g.sAppData), "Config.txt"), Path.Combine(xSecond.AppData, "Config.txt"));
                    xSecond.Start();
                    Assert.True(xListener.ReceiveAsync().Wait(TimeSpan.FromMinutes(5)));
                }
            }
            finally
            {
                host.Run(g => g.xOptions.iDefaultPort = iPort);
            }
        }
    }
}
