using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class GameOverTests
    {
        private readonly GameHost host;

        public GameOverTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary> A deadly hit brings the game-over screen; its Continue/Quit window opens at tick 180. </summary>
        private void Die()
        {
            host.Run(g => { g._Player_TakeDamage(g.xLocalPlayer, g.xLocalPlayer.xEntity.xBaseStats.iHP + g.xLocalPlayer.xEntity.xBaseStats.iBarrierHP); return 0; });
            Assert.True(host.FramesUntil(g => g.xStateMaster.enPlayingState == StateMaster.GameplayStates.GameOverScreen, 10));
            Assert.True(host.FramesUntil(g => g.xStateMaster.xGameOverControl.iGameOverCounter >= 180, 200));
        }

        /// <summary> Story game; on the game-over screen Z (Action) takes Continue, and an enemy's hit takes HP again; then Down and Z take Quit to the start screen. </summary>
        [Fact]
        public void OnTheGameOverScreenThePlayerContinuesAliveThenQuitsToTheStartScreen()
        {
            try
            {
                Assert.True(host.StartStoryGame());
                host.Frames(30);
                Die();
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => g.xStateMaster.enPlayingState == StateMaster.GameplayStates.Playing && g.xLevelMaster.bLevelLoaded && !g.xLevelMaster.xZoningHelper.IsZoning, 600));
                Assert.False(host.Run(g => g.xLocalPlayer.xViewStats.bIsDead));
                int iHP = host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iHP);
                Assert.True(iHP > 0);
                // Back from death, the player is hit again.
                Enemy xSlime = host.Run(g => g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GreenSlime, g.xLocalPlayer.xEntity.xTransform.v2Pos));
                for (int i = 0; i < 5 && host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iHP) == iHP; i++)
                {
                    host.EnemyStrikes(xSlime);
                    host.Frames(30);
                }
                Assert.True(host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iHP) < iHP);

                host.Frames(30);
                Die();
                host.Press(Keys.Down);
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => g.xStateMaster.enGameState == StateMaster.GameStates.MainMenu, 200));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }

        /// <summary> A game over that shows a tip to read (a Wisp's spark sets one) takes Z once the tip has shown. </summary>
        [Fact]
        public void AGameOverWithATipToReadTakesContinueOnceItHasShown()
        {
            try
            {
                Assert.True(host.StartStoryGame());
                host.Run(() => host.Game.xStateMaster.xGameOverControl.SetPreferredTips("GameOverHintBWisp01"));
                Die();
                host.Frames(120);
                host.Press(Keys.Z);
                Assert.True(host.FramesUntil(g => g.xStateMaster.enPlayingState == StateMaster.GameplayStates.Playing && g.xLevelMaster.bLevelLoaded, 600));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }
    }
}
