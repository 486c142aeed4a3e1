using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The multiplayer page by keys, and a second game (started as MultiplayerTests does) that chats in
    /// the host's lobby or joins its game in progress. The second game's keys are real key presses in
    /// its window (xdotool), as a player gives them.
    /// </summary>
    [Collection("game")]
    public class MultiplayerMenuTests
    {
        private readonly GameHost host;

        public MultiplayerMenuTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        private GlobalData.MainMenu Menu => host.Game.xGlobalData.xMainMenuData;

        private void WaitFor(GlobalData.MainMenu.MenuLevel enLevel)
        {
            Assert.True(host.FramesUntil(g => Menu.enMenuLevel == enLevel && Menu.enTargetMenuLevel == GlobalData.MainMenu.MenuLevel.Null, 100));
            host.Frames(10);
        }

        private void PressDownUntil(Func<int> selection, int iWanted)
        {
            for (int i = 0; i < 8 && host.Run(g => selection()) != iWanted; i++)
                host.Press(Keys.Down);
            Assert.Equal(iWanted, host.Run(g => selection()));
        }

        [Fact]
        public void MultiplayerPageReachesHostAndJoinByKeys()
        {
            if (host.Run(g => Menu.enMenuLevel) == GlobalData.MainMenu.MenuLevel.PreMenu)
                host.Press(Keys.Z);
            WaitFor(GlobalData.MainMenu.MenuLevel.TopMenu);
            PressDownUntil(() => Menu.iTopMenuSelection, 0);
            host.Press(Keys.Z);
            WaitFor(GlobalData.MainMenu.MenuLevel.SelectMultiOrSingle);
            PressDownUntil(() => Menu.iMultiOrSingleplayerSelection, 1);
            host.Press(Keys.Z);
            WaitFor(GlobalData.MainMenu.MenuLevel.Multiplayer);

            // Host: the password page, then Enter leads to the character page for hosting; back twice.
            PressDownUntil(() => Menu.iMultiplayerRootSelection, 0);
            host.Press(Keys.Z);
            Assert.Equal(GlobalData.MainMenu.MultiplayerLevel.HostEnterPass, host.Run(g => Menu.enMultiplayerLevel));
            host.Press(Keys.Enter);
            WaitFor(GlobalData.MainMenu.MenuLevel.CharacterSelect);
            Assert.Equal(GlobalData.MainMenu.CharSelectReason.MultiPlayerHost, host.Run(g => Menu.enCharSelectReason));
            host.Press(Keys.X);
            WaitFor(GlobalData.MainMenu.MenuLevel.Multiplayer);
            host.Press(Keys.X);
            Assert.Equal(GlobalData.MainMenu.MultiplayerLevel.Top, host.Run(g => Menu.enMultiplayerLevel));

            // Join: the address page, and Escape back.
            PressDownUntil(() => Menu.iMultiplayerRootSelection, 1);
            host.Press(Keys.Z);
            WaitFor(GlobalData.MainMenu.MenuLevel.ClientEnterIP);
            Assert.True(host.Run(g => g.xTextInputMaster.lxActiveInputs["ClientInput"].bIsActive));
            host.Press(Keys.Escape);
            WaitFor(GlobalData.MainMenu.MenuLevel.Multiplayer);

            host.Press(Keys.X);
            WaitFor(GlobalData.MainMenu.MenuLevel.SelectMultiOrSingle);
            host.Press(Keys.X);
            WaitFor(GlobalData.MainMenu.MenuLevel.TopMenu);
            Assert.Equal(NetworkHelperInterface.NetworkRole.LocalOnly, host.Run(g => g.xNetworkInfo.enCurrentRole));
        }

        /// <summary> This game hosts a story game from its lobby, with a new character. </summary>
        private void HostInLobby()
        {
            host.Run(() =>
            {
                Game1 g = host.Game;
                g.xStateMaster.enGameMode = StateMaster.GameModes.Story;
                Menu.enCharSelectReason = GlobalData.MainMenu.CharSelectReason.MultiPlayerHost;
                Menu.sMultiplayerServerPassword = "";
                g.xGameSessionData.iSaveSlot = 0;
                g._Menu_CreateCurrentCharacter("Host");
                g._Menu_CharacterSelect_Selected();
            });
            Assert.Equal(NetworkHelperInterface.NetworkRole.Server, host.Run(g => g.xNetworkInfo.enCurrentRole));
        }

        /// <summary> Runs xdotool (key presses in a game's window, on the display the tests run in). </summary>
        private static void Xdotool(params string[] asArgs)
        {
            ProcessStartInfo xStart = new ProcessStartInfo("xdotool") { UseShellExecute = false, RedirectStandardOutput = true };
            foreach (string s in asArgs)
                xStart.ArgumentList.Add(s);
            using (Process x = Process.Start(xStart))
            {
                x.StandardOutput.ReadToEnd();
                x.WaitForExit();
            }
        }

        /// <summary> Steps this game until the condition holds, for at most the given seconds of real time. </summary>
        private bool RunUntil(Func<Game1, bool> condition, double dSeconds)
        {
            Stopwatch xWatch = Stopwatch.StartNew();
            while (xWatch.Elapsed.TotalSeconds < dSeconds)
                if (host.FramesUntil(condition, 30))
                    return true;
            return false;
        }

        /// <summary>
        /// Starts a second game with "-connect 127.0.0.1 -autostart" and this game's character, waits
        /// until this host has it as a player (joined), then runs the scene with the second game's
        /// window focused for key presses. Afterwards the second game is ended, this game's window has
        /// the focus again and the session is quit.
        /// </summary>
        private void WithSecondGame(Func<Game1, bool> joined, Action scene)
        {
            string sConfig = Path.Combine(Path.GetTempPath(), "game-client-" + Guid.NewGuid().ToString("N"));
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
                Assert.True(RunUntil(g => xClient.HasExited || joined(g), 300));
                Assert.False(xClient.HasExited);
                Xdotool("search", "--sync", "--all", "--pid", xClient.Id.ToString(), "--name", ".", "windowfocus");
                scene();
            }
            finally
            {
                Xdotool("keyup", "Right");
                if (!xClient.HasExited)
                    xClient.Kill(true);
                xClient.WaitForExit();
                Directory.Delete(sConfig, true);
                Xdotool("search", "--all", "--pid", Environment.ProcessId.ToString(), "--name", ".", "windowfocus");
                host.Run(() => host.Game._State_QuitSession());
                host.Frames(60);
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
            Assert.True(RunUntil(g => g.IsActive, 10));
        }

        [Fact]
        public void AClientsLobbyMessageIsShownOnTheHost()
        {
            HostInLobby();
            WithSecondGame(g => g.dixPlayers.Count > 1, () =>
            {
                // The second game's chat line takes typing once its lobby shows; typed again until
                // the message arrives, in case the first went in before that.
                Func<Game1, bool> shown = g => Menu.xLobbyChat.lsMessages.Any(s => s.Contains("hello"));
                bool bShown = false;
                for (int i = 0; i < 6 && !bShown; i++)
                {
                    Xdotool("type", "--delay", "100", "hello");
                    Xdotool("keydown", "Return");
                    RunUntil(g => false, 0.2);
                    Xdotool("keyup", "Return");
                    bShown = RunUntil(shown, 10);
                }
                Assert.True(bShown);
            });
        }

        [Fact]
        public void AClientJoiningAGameInProgressMoves()
        {
            HostInLobby();
            WaitFor(GlobalData.MainMenu.MenuLevel.Lobby);
            host.Press(Keys.Z);
            Assert.True(host.FramesUntil(g => g.xStateMaster.enGameState == StateMaster.GameStates.InGame && g.xLevelMaster.bLevelLoaded && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0, 3000));
            WithSecondGame(g => g.dixPlayers.Count > 1 && g.dixPlayers.Values.All(x => x.bInitializedToServer), () =>
            {
                Func<Game1, float> fClientX = g => g.dixPlayers.Values.First(x => x != g.xLocalPlayer).xEntity.xTransform.v2Pos.X;
                float fStart = host.Run(fClientX);
                Xdotool("keydown", "Right");
                Assert.True(RunUntil(g => fClientX(g) > fStart + 20, 30));
            });
        }
    }
}
