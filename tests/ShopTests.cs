/*
 * Opens the shop menu directly with a single item and buys it through Z presses, as a player
 * would. The price expected is the shop's own buy value for that item, so the money must fall by
 * exactly that amount, and the item count must rise by one.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class ShopTests
    {
        private readonly GameHost host;

        public ShopTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        [Fact]
        public void InStoryPlayThePlayerBuysAnItemInAShop()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Frames(30);
                ItemDescription xItem = host.Run(g => ItemCodex.GetItemDescription(ItemCodex.ItemTypes._KeyItem_BirdFeedSack));
                host.Run(g =>
                {
                    // Adds 1000 so the money is there for the buy.
                    g.xLocalPlayer.xInventory.AddMoney(1000);
                    g.xShopMenu.OpenShop(new List<ItemDescription> { xItem }, new List<Crafting.CraftSystem.DisplayRecipe>(), true, NPCCodex.NPCTypes.Evergrind_Alchemist, "Remedi", "Neutral", "Welcome!", "", "shoptitle_alchemist");
                    return 0;
                });
                int iMoney = host.Run(g => g.xLocalPlayer.xInventory.GetMoney());
                int iOwned = host.Run(g => g.xLocalPlayer.xInventory.GetAmount(xItem.enType));
                // Uses the shop's computed buy value, not the item's raw value, so the expected
                // price matches what the shop charges.
                int iPrice = host.Run(g => g.xShopMenu.GetTrueBuyValue(xItem.iValue));
                // Gives the menu twelve frames to open before the first key press.
                host.Frames(12);

                host.Press(Keys.Z);
                // The buy list only takes input once it is selected and its open/close counter has
                // reached zero.
                Assert.True(host.FramesUntil(g => g.xShopMenu.enCurrentMenu == ShopMenu.ShopType.Buy && g.xShopMenu.iOpenCloseCounter == 0, 60));
                host.Press(Keys.Z);
                Assert.True(host.Run(g => g.xShopMenu.bInContentWindow));
                // With one row in the list, these two presses pick it and complete the buy, as the
                // asserts that follow check.
                host.Press(Keys.Z);
                host.Press(Keys.Z);

                Assert.Equal(iMoney - iPrice, host.Run(g => g.xLocalPlayer.xInventory.GetMoney()));
                Assert.Equal(iOwned + 1, host.Run(g => g.xLocalPlayer.xInventory.GetAmount(xItem.enType)));

                host.Press(Keys.Escape);
                // Closing is waited for, so the quit in the finally block does not start inside
                // the shop.
                Assert.True(host.FramesUntil(g => !g.xShopMenu.bInMenu, 60));
            }
            finally
            {
                host.QuitToMainMenu();
            }
        }
    }
}
