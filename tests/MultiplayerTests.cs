using System;
using System.Diagnostics;
using System.IO;
using SoG;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class MultiplayerTests
    {
        private readonly GameHost host;

        public MultiplayerTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        [Fact]
        public void ASecondGameConnectsToTheHostWithConnect()
        {
            host.Run(() =>
            {
                Game1 g = host.Game;
                g.xStateMaster.enGameMode = StateMaster.GameModes.Story;
                g.xGlobalData.xMainMenuData.enCharSelectReason = GlobalData.MainMenu.CharSelectReason.MultiPlayerHost;
                g.xGlobalData.xMainMenuData.sMultiplayerServerPassword = "";
                g.xGameSessionData.iSaveSlot = 0;
                g._Menu_CreateCurrentCharacter("Host");
                g._Menu_CharacterSelect_Selected();
            });
            Assert.Equal(NetworkHelperInterface.NetworkRole.Server, host.Run(g => g.xNetworkInfo.enCurrentRole));

            string sConfig = Path.Combine(Path.GetTempPath(), "game-client-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sConfig);
            ProcessStartInfo xStart = new ProcessStartInfo("dotnet");
            xStart.ArgumentList.Add(Path.Combine(Path.GetDirectoryName(typeof(Game1).Assembly.Location), "Game.dll"));
            xStart.ArgumentList.Add("-connect");
            xStart.ArgumentList.Add("127.0.0.1");
            xStart.ArgumentList.Add("-autostart");
            xStart.Environment["XDG_CONFIG_HOME"] = sConfig;
            xStart.UseShellExecute = false;
            Process xClient = Process.Start(xStart);
            try
            {
                Stopwatch xWatch = Stopwatch.StartNew();
                bool bJoining = false;
                while (!bJoining && xWatch.Elapsed < TimeSpan.FromMinutes(5) && !xClient.HasExited)
                    bJoining = host.FramesUntil(g => g.xNetworkInfo.xServerHelper.lxConnectingPlayers.Count > 0, 30);
                Assert.True(bJoining);
            }
            finally
            {
                if (!xClient.HasExited)
                    xClient.Kill(true);
                xClient.WaitForExit();
                Directory.Delete(sConfig, true);
                host.Run(() =>
                {
                    Game1 g = host.Game;
                    g._Network_ShutDown();
                    g._UnloadSession();
                    g.xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.TopMenu);
                });
                host.Frames(60);
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }
    }
}
