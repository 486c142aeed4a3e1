using SoG;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class ArcadeTests
    {
        private readonly GameHost host;

        public ArcadeTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        [Fact]
        public void ArcadeRunStartsWithThePlayerInArcadia()
        {
            Assert.True(host.EnterArcadia("Arcade"));
            host.Frames(60);
            Assert.Null(host.Run(g => GameHost.Fatal(g)));
            Assert.Equal(StateMaster.GameStates.InGame, host.Run(g => g.xStateMaster.enGameState));
            Assert.Equal(StateMaster.GameModes.RogueLike, host.Run(g => g.xStateMaster.enGameMode));
            Assert.Equal(Level.ZoneEnum.RogueLike_NewArcadia, host.Run(g => g.xLevelMaster.xCurrentLevel.enZone));
            Assert.True(host.Run(g => g.dixPlayers.ContainsValue(g.xLocalPlayer) && g.xLocalPlayer.sNetworkNickname == "Arcade"));

            host.Run(() => host.Game._State_QuitSession());
            host.Frames(5);
            Assert.Null(host.Run(g => GameHost.Fatal(g)));
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }
    }
}
