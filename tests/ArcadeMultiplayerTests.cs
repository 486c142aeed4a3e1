using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// An arcade run with a second player: this game hosts by keys, a second game (tests/SecondGame.cs) joins
    /// through the arcade's join page by keys in its window (xdotool), both start a run from Arcadia's gate, go on to floor 2
    /// and End Run on the host ends it for both.
    /// </summary>
    [Collection("game")]
    public class ArcadeMultiplayerTests
    {
        private readonly GameHost host;

        public ArcadeMultiplayerTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        private GlobalData.MainMenu Menu => host.Game.xGlobalData.xMainMenuData;

        /// <summary> Keys in the focused window (the second game's), each followed by a second of this game's frames. </summary>
        private void SecondGameKeys(params string[] asKeys)
        {
            foreach (string sKey in asKeys)
            {
                // Held a moment: the game reads the keyboard's state once a frame.
                MultiplayerMenuTests.Xdotool("keydown", sKey);
                host.RunUntil(g => false, 0.3);
                MultiplayerMenuTests.Xdotool("keyup", sKey);
                host.RunUntil(g => false, 1);
            }
        }

        /// <summary>
        /// From the main menu by keys: Arcade, multiplayer, host (no password), a random hero; true once this game
        /// is the server, in its lobby.
        /// </summary>
        private bool HostArcadeGame()
        {
            host.OpenTopMenu();
            host.PressDownUntil(() => Menu.iTopMenuSelection, 1);
            host.Press(Keys.Z);
            host.WaitForMenu(GlobalData.MainMenu.MenuLevel.SelectMultiOrSingle);
            host.PressDownUntil(() => Menu.iMultiOrSingleplayerSelection, 1);
            host.Press(Keys.Z);
            host.WaitForMenu(GlobalData.MainMenu.MenuLevel.Multiplayer);
            host.PressDownUntil(() => Menu.iMultiplayerRootSelection, 0);
            host.Press(Keys.Z);
            host.Press(Keys.Enter);
            host.WaitForMenu(GlobalData.MainMenu.MenuLevel.SelectCreateOrRandom);
            host.PressDownUntil(() => Menu.iCreateOrRandomizeRogueSelection, 1);
            host.Press(Keys.Z);
            host.WaitForMenu(GlobalData.MainMenu.MenuLevel.EnterName);
            host.Run(g => g.xTextInputMaster.lxActiveInputs["EnterName"].sInput = "Hosty");
            host.Press(Keys.Enter);
            host.WaitForMenu(GlobalData.MainMenu.MenuLevel.Lobby);
            return host.Run(g => g.xNetworkInfo.enCurrentRole) == NetworkHelperInterface.NetworkRole.Server;
        }

        /// <summary>
        /// The second game joins this hosted arcade game by keys, both start from the lobby and go through Arcadia's gate
        /// to floor 1; returns the client's player.
        /// </summary>
        private PlayerView JoinAndGoToFloorOne(SecondGame xSecond)
        {
            // Its -connect tries a story game first, which this arcade host refuses ("Wrong mode");
            // then, by keys, back to the top menu, Arcade, multiplayer, join 127.0.0.1, a random hero.
            // The host's count of received messages only grows (nothing resets it each second).
            int iReceivedBefore = host.Run(g => g.xNetworkInfo.iReceivedMessagesSoFarThisSecond);
            xSecond.Start();
            Assert.True(host.RunUntil(g => xSecond.Process.HasExited || g.xNetworkInfo.iReceivedMessagesSoFarThisSecond > iReceivedBefore, 300));
            Assert.False(xSecond.Process.HasExited);
            host.RunUntil(g => false, 5);
            MultiplayerMenuTests.Xdotool("search", "--sync", "--all", "--pid", xSecond.Process.Id.ToString(), "--name", ".", "windowfocus");
            SecondGameKeys("Escape", "Escape", "x", "Down", "z", "Down", "z", "Up", "z");
            MultiplayerMenuTests.Xdotool("type", "--delay", "150", "127.0.0.1");
            SecondGameKeys("Return", "Down", "z");
            MultiplayerMenuTests.Xdotool("type", "--delay", "150", "Clio");
            SecondGameKeys("Return");
            Assert.True(host.RunUntil(g => g.dixPlayers.Count > 1, 60));
            PlayerView xClient = host.Run(g => g.dixPlayers.Values.First(x => x != g.xLocalPlayer));

            // The host starts from its lobby; both arrive in Arcadia.
            host.Press(Keys.Z);
            Assert.True(host.RunUntil(g => g.xStateMaster.enGameState == StateMaster.GameStates.InGame && g.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_NewArcadia
                && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0 && xClient.bInitializedToServer, 120));

            // The gate fires once both stand in it: the client's player is set in it here (its walk is
            // played by hand), then the host walks down into it.
            host.Run(() => xClient.xEntity.xTransform.SetBoth(new Vector2(940, 562)));
            Assert.True(host.WalkIntoArcadiasGate());
            Assert.Equal(1, host.Run(g => g.xGameSessionData.xRogueLikeSession.iCurrentFloor));
            Assert.True(host.RunUntil(g => xClient.bInitializedToServer && g.dixPlayers.Count == 2, 60));
            return xClient;
        }

        /// <summary>
        /// The host and a client start a run together from Arcadia's gate (the client's answer to the run's start
        /// is an advanced message, type 86, which the host must read) and both reach floor 1; after its boss both
        /// go on to floor 2; End Run on the host then ends it for both: game over, and both back in Arcadia with the
        /// run over.
        /// </summary>
        [Fact]
        public void AHostAndAClientRunFromTheGateOnToFloorTwoAndEndRunEndsItForBoth()
        {
            Assert.True(HostArcadeGame());
            try
            {
                using (SecondGame xSecond = new SecondGame(host))
                {
                    try
                    {
                        PlayerView xClient = JoinAndGoToFloorOne(xSecond);

                        // On to floor 2 together. Set-up: the host steps to floor 1's boss room (the client follows),
                        // whose enemies die, and the client's player is set in the room's north field; the host
                        // walks into it and the floor's results show.
                        Assert.True(ArcadeFloorTests.IntoTheBossRoom(host));
                        host.Run(g => { g.xLocalPlayer.xEntity.xBaseStats.iBaseMaxHP = 50000; g.xLocalPlayer.xEntity.xBaseStats.iHP = g.xLocalPlayer.xEntity.xBaseStats.iMaxHP; return 0; });
                        Assert.True(ArcadeFloorTests.KillTheRoom(host));
                        Level.ZoningField xTransfer = host.Run(g => g.xLevelMaster.xCurrentLevel.lxZoningFields.First(f => f.enZoneToLoad == Level.ZoneEnum.RogueLike_Transfer));
                        host.Run(() => xClient.xEntity.xTransform.SetBoth(new Vector2(xTransfer.recAreaTeamBounds.Center.X, xTransfer.recAreaTeamBounds.Center.Y)));
                        Assert.True(ArcadeFloorTests.WalkInto(host, xTransfer, 1200));
                        Assert.True(host.FramesUntil(g => g.xStolenInput is Bagmen.FloorScoreBagman, 3000));
                        // Each player leaves its own results (held Z); the host's scene ends once both have.
                        MultiplayerMenuTests.Xdotool("keydown", "z");
                        try
                        {
                            Assert.True(host.HoldUntil(Keys.Z, g => g.xLevelMaster.xZoningHelper.iZoningStateProgress != 0, 3000));
                        }
                        finally
                        {
                            MultiplayerMenuTests.Xdotool("keyup", "z");
                        }
                        Assert.True(host.RunUntil(g => g.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_TestMoset && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0, 120));
                        Assert.Equal(2, host.Run(g => g.xGameSessionData.xRogueLikeSession.iCurrentFloor));

                        // End Run (the System tab's entry above the first).
                        host.PressSaveAndQuit();
                        Assert.True(host.FramesUntil(g => g.xStateMaster.enPlayingState == StateMaster.GameplayStates.GameOverScreen && g.xGameSessionData.xRogueLikeSession.bDiedThroughMenu, 100));

                        // The game over goes on once both press Z.
                        Assert.True(host.FramesUntil(g => g.xStateMaster.xGameOverControl.iGameOverCounter >= 1000, 3000));
                        host.Press(Keys.Z);
                        for (int i = 0; i < 20 && !host.RunUntil(g => g.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_NewArcadia, 3); i++)
                            SecondGameKeys("z");
                        Assert.True(host.RunUntil(g => g.xStateMaster.enPlayingState == StateMaster.GameplayStates.Playing && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0
                            && g.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_NewArcadia, 60));
                        Assert.False(host.Run(g => g.xGameSessionData.xRogueLikeSession.bInRun));
                        Assert.True(host.Run(g => g._EntityMaster_GetBagmanOfType<Bagmen.ArcadiaBagman>().bReturnedViaEndRun));
                        Assert.True(host.RunUntil(g => g.dixPlayers.Count == 2 && xClient.bInitializedToServer, 60));
                        Assert.False(xSecond.Process.HasExited);
                    }
                    finally
                    {
                        MultiplayerMenuTests.Xdotool("search", "--all", "--pid", Environment.ProcessId.ToString(), "--name", ".", "windowfocus");
                    }
                }
            }
            finally
            {
                host.QuitToMainMenu();
                host.Frames(55);
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
            Assert.True(host.RunUntil(g => g.IsActive, 10));
        }

        /// <summary>
        /// The host's run start waits for every player's reply and retries every 60 frames; once the players still there
        /// have all replied (the one that had not left meanwhile), the retry starts the run itself: the run is on and counted.
        /// Set-up: hosted with no one joined, the wait as InitiateRun leaves it, by direct calls (a client leaving in that
        /// second is out of a test's reach).
        /// </summary>
        [Fact]
        public void WhenTheLastMissingPlayerLeftTheHostsRetryStartsTheRun()
        {
            Assert.True(HostArcadeGame());
            try
            {
                host.Press(Keys.Z);
                Assert.True(host.ArrivedIn(Level.ZoneEnum.RogueLike_NewArcadia, 3000));
                int iRounds = host.Run(g => g.xGlobalData.xLocalRoguelikeData.xStats.iRoundsPlayed);
                host.Run(g =>
                {
                    Bagmen.ArcadiaBagman xBag = g._EntityMaster_GetBagmanOfType<Bagmen.ArcadiaBagman>();
                    xBag.liPlayerViewsReplies.Clear();
                    xBag.liPlayerViewsReplies.Add(g.xLocalPlayer.iConnectionIdentifier);
                    xBag.iStartRunState = 1;
                    return 0;
                });
                Assert.True(host.ArrivedIn(Level.ZoneEnum.RogueLike_TestMoset, 3000));
                Assert.True(host.Run(g => g.xGameSessionData.xRogueLikeSession.bInRun));
                Assert.Equal(iRounds + 1, host.Run(g => g.xGlobalData.xLocalRoguelikeData.xStats.iRoundsPlayed));
            }
            finally
            {
                host.QuitToMainMenu();
                host.Frames(55);
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }

        /// <summary> The live enemies' kinds, sorted and comma-separated (as the second game's probe writes its own). </summary>
        private static string EnemyKinds(Game1 g) => string.Join(",", g.dixEnemyList.Values.Where(x => !x.bDefeated).Select(x => x.enType.ToString()).OrderBy(s => s, StringComparer.Ordinal));

        /// <summary>
        /// Host and client go through Arcadia's gate to floor 1, then into three uncleared rooms in a row by the exits' fields
        /// (the client's player set in each field, the host walking into it by keys). In each, once the host's first wave is
        /// out, the client (read by its probe, tests/SecondGameProbe.cs) has as many enemies as the host, of the same kinds; the
        /// room's enemies then die (set-up) and its gates open.
        /// </summary>
        [Fact]
        public void AfterARoomChangeTheClientHasTheHostsEnemies()
        {
            Assert.True(HostArcadeGame());
            try
            {
                using (SecondGame xSecond = new SecondGame(host) { WithProbe = true })
                {
                    try
                    {
                        PlayerView xClient = JoinAndGoToFloorOne(xSecond);
                        host.Run(g => { foreach (PlayerView xView in g.dixPlayers.Values) { xView.xEntity.xBaseStats.iBaseMaxHP = 50000; xView.xEntity.xBaseStats.iHP = xView.xEntity.xBaseStats.iMaxHP; } return 0; });
                        for (int iRoom = 0; iRoom < 3; iRoom++)
                        {
                            // The way starts once the room is open and no zone runs: the fight may have left both players in an
                            // exit's field, and the room's opening then zones them through it.
                            Assert.True(host.FramesUntil(g => !g.xLevelMaster.xZoningHelper.bDisallowZoning && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0, 3000));
                            List<RogueLikeMode.Room> lxWay = host.Run(g => ArcadeFloorTests.WayTo(g, r => r.enRoomType == RogueLikeMode.Room.RoomTypes.Normal && !r.bCompleted, r => r.bCompleted));
                            Assert.NotNull(lxWay);
                            foreach (RogueLikeMode.Room xNext in lxWay)
                            {
                                Level.ZoningField xField = host.Run(g => ArcadeFloorTests.ExitTo(g, xNext));
                                host.Run(() => xClient.xEntity.xTransform.SetBoth(new Vector2(xField.recAreaTeamBounds.Center.X, xField.recAreaTeamBounds.Center.Y)));
                                Assert.True(ArcadeFloorTests.WalkInto(host, xField, 1200));
                                Assert.True(host.FramesUntil(g => GameHost.Fatal(g) != null || g.xGameSessionData.xRogueLikeSession.xCurrentRoom == xNext && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0, 3000));
                                Assert.Null(host.Run(g => GameHost.Fatal(g)));
                            }

                            // The host's first wave is out once its spawn watchers are done; the client then has the same live
                            // enemies as the host (read each time: an attack in the room may fell some of them in the wait).
                            Assert.True(host.FramesUntil(g => g.dixEnemyList.Values.Any(x => !x.bDefeated) && !g.xEntityMaster.lxWatchers.Any(w => w is Watchers.ArcadeModeGauntletSpawnWatcher), 600));
                            string sHosts = host.Run(g => EnemyKinds(g));
                            Assert.True(host.RunUntil(g => xSecond.Probe() == "0:" + EnemyKinds(g), 10), "host " + sHosts + " (now " + host.Run(g => EnemyKinds(g)) + "), client " + xSecond.Probe());
                            Assert.True(ArcadeFloorTests.KillTheRoom(host));
                        }
                        Assert.False(xSecond.Process.HasExited);
                    }
                    finally
                    {
                        MultiplayerMenuTests.Xdotool("search", "--all", "--pid", Environment.ProcessId.ToString(), "--name", ".", "windowfocus");
                    }
                }
            }
            finally
            {
                host.QuitToMainMenu();
                host.Frames(55);
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
            Assert.True(host.RunUntil(g => g.IsActive, 10));
        }
    }
}
