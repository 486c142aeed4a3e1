using System;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The multiplayer page by keys, and a second game (tests/SecondGame.cs) that chats in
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

        [Fact]
        public void MultiplayerPageReachesHostAndJoinByKeys()
        {
            host.OpenTopMenu();
            host.PressDownUntil(() => Menu.iTopMenuSelection, 0);
            host.Press(Keys.Z);
            host.WaitForMenu(GlobalData.MainMenu.MenuLevel.SelectMultiOrSingle);
            host.PressDownUntil(() => Menu.iMultiOrSingleplayerSelection, 1);
            host.Press(Keys.Z);
            host.WaitForMenu(GlobalData.MainMenu.MenuLevel.Multiplayer);

            // Host: the password page, then Enter leads to the character page for hosting; back twice.
            host.PressDownUntil(() => Menu.iMultiplayerRootSelection, 0);
            host.Press(Keys.Z);
            Assert.Equal(GlobalData.MainMenu.MultiplayerLevel.HostEnterPass, host.Run(g => Menu.enMultiplayerLevel));
            host.Press(Keys.Enter);
            host.WaitForMenu(GlobalData.MainMenu.MenuLevel.CharacterSelect);
            Assert.Equal(GlobalData.MainMenu.CharSelectReason.MultiPlayerHost, host.Run(g => Menu.enCharSelectReason));
            host.Press(Keys.X);
            host.WaitForMenu(GlobalData.MainMenu.MenuLevel.Multiplayer);
            host.Press(Keys.X);
            Assert.Equal(GlobalData.MainMenu.MultiplayerLevel.Top, host.Run(g => Menu.enMultiplayerLevel));

            // Join: the address page; a wrong address fails on the page as a host that never answers does, and Escape back.
            host.PressDownUntil(() => Menu.iMultiplayerRootSelection, 1);
            host.Press(Keys.Z);
            host.WaitForMenu(GlobalData.MainMenu.MenuLevel.ClientEnterIP);
            Assert.True(host.Run(g => g.xTextInputMaster.lxActiveInputs["ClientInput"].bIsActive));
            host.Type("bad..ip");
            host.Frames(1);
            host.Press(Keys.Enter);
            Assert.True(host.RunUntil(g => GameHost.Fatal(g) != null || Menu.sClientConnectMessage == "Could not connect to server!", 30));
            Assert.Null(host.Run(g => GameHost.Fatal(g)));
            host.Press(Keys.Escape);
            host.WaitForMenu(GlobalData.MainMenu.MenuLevel.Multiplayer);

            host.Press(Keys.X);
            host.WaitForMenu(GlobalData.MainMenu.MenuLevel.SelectMultiOrSingle);
            host.Press(Keys.X);
            host.WaitForMenu(GlobalData.MainMenu.MenuLevel.TopMenu);
            Assert.Equal(NetworkHelperInterface.NetworkRole.LocalOnly, host.Run(g => g.xNetworkInfo.enCurrentRole));
        }

        /// <summary>
        /// Join page: a connect to 127.0.0.1 (nothing listens there) cancelled by Escape leaves the cursor parked at 10;
        /// Enter then is no saved address (there are none) and gives no fatal error.
        /// </summary>
        [Fact]
        public void EnterAfterACancelledConnectDoesNotIndexPastTheSavedAddresses()
        {
            try
            {
                host.OpenTopMenu();
                host.PressDownUntil(() => Menu.iTopMenuSelection, 0);
                host.Press(Keys.Z);
                host.WaitForMenu(GlobalData.MainMenu.MenuLevel.SelectMultiOrSingle);
                host.PressDownUntil(() => Menu.iMultiOrSingleplayerSelection, 1);
                host.Press(Keys.Z);
                host.WaitForMenu(GlobalData.MainMenu.MenuLevel.Multiplayer);
                host.PressDownUntil(() => Menu.iMultiplayerRootSelection, 1);
                host.Press(Keys.Z);
                host.WaitForMenu(GlobalData.MainMenu.MenuLevel.ClientEnterIP);
                host.Type("127.0.0.1");
                host.Frames(1);
                host.Press(Keys.Enter);
                Assert.True(host.Run(g => Menu.bLockInput));
                host.Press(Keys.Escape);
                Assert.Equal(10, host.Run(g => Menu.iMultiplayerSetPasswordSelection));
                host.Press(Keys.Enter);
                host.Frames(5);
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
            }
            finally
            {
                for (int i = 0; i < 6 && host.Run(g => Menu.enMenuLevel != GlobalData.MainMenu.MenuLevel.TopMenu || Menu.enTargetMenuLevel != GlobalData.MainMenu.MenuLevel.Null); i++)
                {
                    host.Press(host.Run(g => Menu.enMenuLevel) == GlobalData.MainMenu.MenuLevel.ClientEnterIP ? Keys.Escape : Keys.X);
                    host.Frames(20);
                }
                host.WaitForMenu(GlobalData.MainMenu.MenuLevel.TopMenu);
            }
        }

        /// <summary>
        /// Join page: an address with a port, connected from the connect button (Down, z), is tried at that address on
        /// that port, as Enter tries it.
        /// </summary>
        [Fact]
        public void TheConnectButtonTriesTheAddressOnItsPort()
        {
            try
            {
                host.OpenTopMenu();
                host.PressDownUntil(() => Menu.iTopMenuSelection, 0);
                host.Press(Keys.Z);
                host.WaitForMenu(GlobalData.MainMenu.MenuLevel.SelectMultiOrSingle);
                host.PressDownUntil(() => Menu.iMultiOrSingleplayerSelection, 1);
                host.Press(Keys.Z);
                host.WaitForMenu(GlobalData.MainMenu.MenuLevel.Multiplayer);
                host.PressDownUntil(() => Menu.iMultiplayerRootSelection, 1);
                host.Press(Keys.Z);
                host.WaitForMenu(GlobalData.MainMenu.MenuLevel.ClientEnterIP);
                host.Type("127.0.0.1:6001");
                host.Frames(1);
                host.Press(Keys.Down);
                host.Press(Keys.Z);
                Assert.Equal("Connecting to 127.0.0.1:6001", host.Run(g => g.xNetworkInfo.sMessage));
            }
            finally
            {
                host.Run(g => g.xOptions.iOverridePort = -1);
                for (int i = 0; i < 6 && host.Run(g => Menu.enMenuLevel != GlobalData.MainMenu.MenuLevel.TopMenu || Menu.enTargetMenuLevel != GlobalData.MainMenu.MenuLevel.Null); i++)
                {
                    host.Press(host.Run(g => Menu.enMenuLevel) == GlobalData.MainMenu.MenuLevel.ClientEnterIP ? Keys.Escape : Keys.X);
                    host.Frames(20);
                }
                host.WaitForMenu(GlobalData.MainMenu.MenuLevel.TopMenu);
            }
        }

        /// <summary> Runs xdotool (key presses in a game's window, on the display the tests run in). </summary>
        internal static void Xdotool(params string[] asArgs)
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

        /// <summary>
        /// Starts a second game with this game's character, waits
        /// until this host has it as a player (joined), then runs the scene with the second game's
        /// window focused for key presses. Afterwards the second game is ended, this game's window has
        /// the focus again and the session is quit.
        /// </summary>
        private void WithSecondGame(Func<Game1, bool> joined, Action scene)
        {
            try
            {
                using (SecondGame xSecond = new SecondGame(host))
                {
                    try
                    {
                        xSecond.TakeCharacterOf(host);
                        xSecond.Start();
                        Assert.True(host.RunUntil(g => xSecond.Process.HasExited || joined(g), 300));
                        Assert.False(xSecond.Process.HasExited);
                        Xdotool("search", "--sync", "--all", "--pid", xSecond.Process.Id.ToString(), "--name", ".", "windowfocus");
                        scene();
                    }
                    finally
                    {
                        Xdotool("keyup", "Right");
                    }
                }
            }
            finally
            {
                Xdotool("search", "--all", "--pid", Environment.ProcessId.ToString(), "--name", ".", "windowfocus");
                host.QuitToMainMenu();
                host.Frames(55);
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
            Assert.True(host.RunUntil(g => g.IsActive, 10));
        }

        [Fact]
        public void AClientsLobbyMessageIsShownOnTheHost()
        {
            Assert.True(host.HostStoryGame("Host"));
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
                    host.RunUntil(g => false, 0.2);
                    Xdotool("keyup", "Return");
                    bShown = host.RunUntil(shown, 10);
                }
                Assert.True(bShown);
            });
        }

        [Fact]
        public void AClientJoiningAGameInProgressMoves()
        {
            Assert.True(host.HostStoryGame("Host"));
            host.WaitForMenu(GlobalData.MainMenu.MenuLevel.Lobby);
            host.Press(Keys.Z);
            Assert.True(host.FramesUntil(g => g.xStateMaster.enGameState == StateMaster.GameStates.InGame && g.xLevelMaster.bLevelLoaded && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0, 3000));
            WithSecondGame(g => g.dixPlayers.Count > 1 && g.dixPlayers.Values.All(x => x.bInitializedToServer), () =>
            {
                Func<Game1, float> fClientX = g => g.dixPlayers.Values.First(x => x != g.xLocalPlayer).xEntity.xTransform.v2Pos.X;
                float fStart = host.Run(fClientX);
                Xdotool("keydown", "Right");
                Assert.True(host.RunUntil(g => fClientX(g) > fStart + 20, 30));
            });
        }
    }
}
