using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class ReviveAndKillCountTests
    {
        private readonly GameHost host;

        public ReviveAndKillCountTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary>
        /// Story game with a wooden sword (set-up): a slime below the player is struck down by Z; the Journal's enemy
        /// codex (in-game menu by keys) then opens the slime's details, as it does for known enemies only, with one
        /// kill; after a second slime, two.
        /// </summary>
        [Fact]
        public void ASlimeKilledByZIsListedInTheJournalWithItsKillCount()
        {
            InGameMenu.JournalView.Categories enCategory = host.Run(g => g.xInGameMenu.xJournalView.enSelectedCategory);
            InGameMenu.BaseView enTab = host.Run(g => g.xInGameMenu.xTopView.enSelectedMainView);
            try
            {
                host.Run(() =>
                {
                    host.Game.xInGameMenu.xTopView.enSelectedMainView = InGameMenu.BaseView.Character;
                    host.Game.xInGameMenu.xJournalView.enSelectedCategory = InGameMenu.JournalView.Categories.ActiveQuests;
                });
                Assert.True(host.StartStoryGame());
                host.Run(g => { g._Item_Equipped(ItemCodex.ItemTypes._OneHanded_WoodenSword, Equipment.EquipSlot.Weapon, g.xLocalPlayer, false); return 0; });
                InGameMenu.JournalView xView = host.Run(g => g.xInGameMenu.xJournalView);
                Assert.Equal(1, host.Run(g => EnemyCodex.lxSortedDescriptions.FindIndex(x => x.enType == EnemyCodex.EnemyTypes.GreenSlime)));
                // The first time: the Journal tab three left of Character, its fifth category (the enemy codex); the
                // second time the menu opens on both again. Then the codex's second row, the slime's, and its details.
                Keys[][] aaenToTheSlime = {
                    new[] { Keys.Escape, Keys.Left, Keys.Left, Keys.Left, Keys.Z, Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Z, Keys.Down, Keys.Z },
                    new[] { Keys.Escape, Keys.Z, Keys.Z, Keys.Down, Keys.Z } };
                for (int iKill = 1; iKill <= 2; iKill++)
                {
                    host.Press(Keys.Down);
                    Enemy xSlime = host.Run(g => g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GreenSlime, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(0, 20)));
                    for (int i = 0; i < 20 && !host.Run(g => xSlime.bDefeated); i++)
                        host.Press(Keys.Z);
                    host.Frames(30);

                    foreach (Keys enKey in aaenToTheSlime[iKill - 1])
                        host.Press(enKey);
                    Assert.Equal(InGameMenu.JournalView.Categories.CodexEnemies, host.Run(g => xView.enSelectedCategory));
                    Assert.Equal(1, host.Run(g => xView.iInContentPosition));
                    Assert.Equal(InGameMenu.JournalView.MenuLevel.Details, host.Run(g => xView.enMenuLevel));
                    Assert.Equal(iKill, host.Run(g => g.xLocalPlayer.xJournalInfo.GetKillCount(EnemyCodex.EnemyTypes.GreenSlime)));
                    host.Frames(2);
                    foreach (Keys enKey in new[] { Keys.X, Keys.X, Keys.X, Keys.Escape })
                        host.Press(enKey);
                    Assert.True(host.FramesUntil(g => !g.xInGameMenu.bInGameMenu, 60));
                }
            }
            finally
            {
                host.Run(() =>
                {
                    host.Game.xInGameMenu.xTopView.enSelectedMainView = enTab;
                    host.Game.xInGameMenu.xJournalView.enSelectedCategory = enCategory;
                });
                host.QuitToMainMenu();
            }
        }
    }
}
