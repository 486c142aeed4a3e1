using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class CoopReviveTests
    {
        private readonly GameHost host;

        public CoopReviveTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary>
        /// A story game hosted here, joined in progress by a second game (tests/SecondGame.cs). The joined player,
        /// struck down on the host (set-up), lies dead while the game goes on; the host's player, standing still
        /// beside it, fills its revive meter, and it stands again with half its HP.
        /// </summary>
        [Fact]
        public void ADeadCoopPlayerIsRevivedByTheOtherStandingStillBesideIt()
        {
            Assert.True(host.HostStoryGame("Host"));
            try
            {
                host.WaitForMenu(GlobalData.MainMenu.MenuLevel.Lobby);
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => g.xStateMaster.enGameState == StateMaster.GameStates.InGame && g.xLevelMaster.bLevelLoaded && g.xLevelMaster.xZoningHelper.iZoningStateProgress == 0, 3000));
                using (SecondGame xSecond = new SecondGame(host))
                {
                    xSecond.TakeCharacterOf(host);
                    xSecond.Start();
                    Assert.True(host.RunUntil(g => xSecond.Process.HasExited || g.dixPlayers.Count > 1 && g.dixPlayers.Values.All(x => x.bInitializedToServer), 300));
                    Assert.False(xSecond.Process.HasExited);
                    PlayerView xJoined = host.Run(g => g.dixPlayers.Values.First(x => x != g.xLocalPlayer));
                    host.Run(() =>
                    {
                        Game1 g = host.Game;
                        xJoined.xEntity.xBaseStats.iHP = 0;
                        g._Player_KillPlayer(xJoined);
                        g.xLocalPlayer.xEntity.xTransform.SetBoth(xJoined.xEntity.xTransform.v2Pos + new Vector2(10, 0));
                    });
                    host.Frames(100);
                    Assert.True(host.Run(g => xJoined.xViewStats.bIsDead && g.xStateMaster.enPlayingState == StateMaster.GameplayStates.Playing));
                    Assert.True(host.FramesUntil(g => !xJoined.xViewStats.bIsDead, 150));
                    Assert.Equal(host.Run(g => xJoined.xEntity.xBaseStats.iMaxHP / 2), host.Run(g => xJoined.xEntity.xBaseStats.iHP));
                }
            }
            finally
            {
                host.QuitToMainMenu();
                host.Frames(55);
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }
    }
}
