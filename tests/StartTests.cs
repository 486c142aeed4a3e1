/*
 * Checks that the fixture's game host finishes its startup load and rests on the main menu.
 */
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Tests in the "game" collection run one at a time, never in parallel.
    /// </summary>
    [Collection("game")]
    public class StartTests
    {
        private readonly GameHost host;

        public StartTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        [Fact]
        public void StartupReachesTheMainMenu()
        {
            Assert.True(host.Run(g => g.InitLoadComplete));
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }
    }
}
