using System.Collections.Generic;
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

        private void QuitToMenu()
        {
            host.Run(() => host.Game._State_QuitSession());
            host.Frames(2);
        }

        [Fact]
        public void InPlayThePlayerWalksAndAnEnemyDiesOfItsWounds()
        {
            // MonoGame's list of keys held down, which Keyboard.GetState reports and the window's key events fill.
            List<Keys> lenKeysDown = GameHost.lenKeysDown;
            Assert.True(host.StartStoryGame());
            try
            {
                host.Frames(30);
                float fStartX = host.Run(g => g.xLocalPlayer.xEntity.xTransform.v2Pos.X);
                host.Run(() => lenKeysDown.Add(Keys.Right));
                host.Frames(30);
                host.Run(() => lenKeysDown.Remove(Keys.Right));
                Assert.True(host.Run(g => g.xLocalPlayer.xEntity.xTransform.v2Pos.X) > fStartX);

                Enemy xSlime = host.Run(g => g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GreenSlime, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(0, 80)));
                int iHP = host.Run(g => xSlime.xBaseStats.iHP);
                host.Run(g => { g._Enemy_TakeDamage(xSlime, 1, 0, null); return 0; });
                Assert.True(host.Run(g => xSlime.xBaseStats.iHP) < iHP);
                host.Run(g => { g._Enemy_TakeDamage(xSlime, iHP, 0, null); return 0; });
                Assert.True(host.FramesUntil(g => !g.xEntityMaster.lxActiveEnemies.Contains(xSlime), 300));
            }
            finally
            {
                QuitToMenu();
            }
        }

        [Fact]
        public void NewStoryGameReachesTheGameWithThePlayerInALevel()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                Assert.Equal("Hero", host.Run(g => g.xLocalPlayer.sNetworkNickname));
                Assert.True(host.Run(g => g.dixPlayers.ContainsKey(g.xLocalPlayer.iConnectionIdentifier)));
            }
            finally
            {
                QuitToMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }
    }
}
