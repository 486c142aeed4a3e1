using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Input;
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
        public void ASecondGameJoinsTheHostWithConnectAndPlaysInItsLevel()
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
            // The second game gets the host's character file, so that once the host accepts it, its
            // character page has a character for -autostart to pick.
            string sCharacters = Path.Combine(sConfig, "Secrets of Elmevo", "Characters");
            Directory.CreateDirectory(sCharacters);
            host.Run(g => { g._Saving_SaveCharacterToFile(0); return 0; });
            File.Copy(Path.Combine(host.Run(g => g.sAppData), "Characters", "0.cha"), Path.Combine(sCharacters, "0.cha"));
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
                bool bJoined = false;
                while (!bJoined && xWatch.Elapsed < TimeSpan.FromMinutes(5) && !xClient.HasExited)
                    bJoined = host.FramesUntil(g => g.dixPlayers.Count > 1, 30);
                Assert.True(bJoined);

                // The host starts from its lobby (its selection is on start); the second game loads
                // the same level and tells the host once it has.
                host.Press(Keys.Z);
                bool bInGameTogether = false;
                while (!bInGameTogether && xWatch.Elapsed < TimeSpan.FromMinutes(8) && !xClient.HasExited)
                    bInGameTogether = host.FramesUntil(g => g.xStateMaster.enGameState == StateMaster.GameStates.InGame
                        && g.dixPlayers.Values.All(x => x.bInitializedToServer), 30);
                Assert.True(bInGameTogether);
            }
            finally
            {
                if (!xClient.HasExited)
                    xClient.Kill(true);
                xClient.WaitForExit();
                Directory.Delete(sConfig, true);
                host.Run(() => host.Game._State_QuitSession());
                host.Frames(60);
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }
    }
}
