/*
 * Two tests drive a story game through the fixture's shared host: one checks that holding Right
 * moves the player and that damage kills a spawned slime, the other checks the new game's local
 * player. Each quits to the main menu in its finally block, so the next test in the "game"
 * collection starts from the menu.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class NewGameTests
    {
        private readonly GameHost host;

        public NewGameTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        [Fact]
        public void InPlayThePlayerWalksAndAnEnemyDiesOfItsWounds()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Frames(30);
                // Only X is compared, so thirty frames of Right must raise it.
                float fStartX = host.Run(g => g.xLocalPlayer.xEntity.xTransform.v2Pos.X);
                host.Hold(Keys.Right, 30);
                Assert.True(host.Run(g => g.xLocalPlayer.xEntity.xTransform.v2Pos.X) > fStartX);

                // The slime is placed 80 px below the player.
                Enemy xSlime = host.Run(g => g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GreenSlime, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(0, 80)));
                // The starting HP is kept as damage for the second hit, more than what is left
                // after the first.
                int iHP = host.Run(g => xSlime.xBaseStats.iHP);
                host.Run(g => { g._Enemy_TakeDamage(xSlime, 1, 0, null); return 0; });
                Assert.True(host.Run(g => xSlime.xBaseStats.iHP) < iHP);
                host.Run(g => { g._Enemy_TakeDamage(xSlime, iHP, 0, null); return 0; });
                // Removal is awaited for up to 300 frames rather than checked at once.
                Assert.True(host.FramesUntil(g => !g.xEntityMaster.lxActiveEnemies.Contains(xSlime), 300));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }

        [Fact]
        public void NewStoryGameReachesTheGameWithThePlayerInALevel()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                Assert.Equal("Hero", host.Run(g => g.xLocalPlayer.sNetworkNickname));
                // The local player must be registered under its own connection identifier.
                Assert.True(host.Run(g => g.dixPlayers.ContainsKey(g.xLocalPlayer.iConnectionIdentifier)));
            }
            finally
            {
                host.QuitToMainMenu();
            }
            // This runs only if no assertion in the try block failed.
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }
    }
}
