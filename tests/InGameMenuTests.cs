using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class InGameMenuTests
    {
        private readonly GameHost host;

        public InGameMenuTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        private void Press(Keys enKey, int iTimes = 1)
        {
            for (int i = 0; i < iTimes; i++)
                host.Press(enKey);
        }

        /// <summary>
        /// Story game; Escape (MenuButton) opens the menu, arrows move, Z (Action) selects, X
        /// (MenuBack) steps back: Inventory tab, all items, the hat is put on; then System tab,
        /// Save and Quit.
        /// </summary>
        [Fact]
        public void TheInGameMenuEquipsAHatFromTheInventoryAndQuitsToTheMainMenu()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Frames(30);
                host.Run(g => g._Item_PickUp(ItemCodex.ItemTypes._Hat_SlimeHat, g.xLocalPlayer) && g._Item_PickUp(ItemCodex.ItemTypes._Hat_AppleHat, g.xLocalPlayer));
                Assert.NotEqual(ItemCodex.ItemTypes._Hat_AppleHat, host.Run(g => g.xLocalPlayer.xEquipment.xHat?.enItemType ?? ItemCodex.ItemTypes.Null));

                // The menu's cursors stay where an earlier test left them: from the Character tab and the System page's
                // first entry, the keys below reach the Inventory tab and Save and Quit.
                host.Run(g => { g.xInGameMenu.xTopView.enSelectedMainView = InGameMenu.BaseView.Character; g.xInGameMenu.xSystemView.enSelectedCategory = InGameMenu.SystemView.Categories.OptionsVideo; return 0; });
                Press(Keys.Escape);
                Assert.True(host.Run(g => g.xInGameMenu.bInGameMenu));
                Press(Keys.Right, 2);
                Assert.Equal("InGameMenu_LeftInfo_InventoryTitle", host.Run(g => g.xInGameMenu.sLeftInfoTitleID));
                Press(Keys.Z, 2);
                int iPos = host.Run(g => g.xInGameMenu.xInventoryView.lxSortedInventoryView.FindIndex(x => x.xItemDescription.enType == ItemCodex.ItemTypes._Hat_AppleHat));
                Press(Keys.Right, iPos);
                Press(Keys.Z);
                Assert.Equal(ItemCodex.ItemTypes._Hat_AppleHat, host.Run(g => g.xLocalPlayer.xEquipment.xHat.enItemType));

                Press(Keys.X, 2);
                Press(Keys.Right, 5);
                Press(Keys.Z);
                Press(Keys.Down, 4);
                Press(Keys.Z);
                Assert.True(host.FramesUntil(g => g.xStateMaster.enGameState == StateMaster.GameStates.MainMenu, 100));
                Assert.False(host.Run(g => g.xInGameMenu.bInGameMenu));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }
    }
}
