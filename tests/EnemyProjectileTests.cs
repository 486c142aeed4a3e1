using Microsoft.Xna.Framework;
using SoG;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class EnemyProjectileTests
    {
        private readonly GameHost host;

        public EnemyProjectileTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        [Fact]
        public void AJackLanternsFlameHurtsThePlayer()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                // A PyroPumpkin (JackLanternAI) in line with the player has no bite: only its flame can hurt.
                host.Run(g => g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.PyroPumpkin, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(70, 0)));
                int iHP = host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iHP);
                Assert.True(host.FramesUntil(g => g.xLocalPlayer.xEntity.xBaseStats.iHP < iHP, 1500));
            }
            finally
            {
                host.Run(() => host.Game._State_QuitSession());
                host.Frames(5);
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }
    }
}
