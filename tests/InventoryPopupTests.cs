using System.Linq;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The in-game menu's Inventory page by keys: Z on a usable item opens its popup (Use,
    /// Quickslot), X closes it; gear is still put on by Z.
    /// </summary>
    [Collection("game")]
    public class InventoryPopupTests
    {
        private readonly GameHost host;

        public InventoryPopupTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        private void Press(params Keys[] aenKeys)
        {
            foreach (Keys enKey in aenKeys)
                host.Press(enKey);
        }

        private InGameMenu.BaseView enTab;
        private InGameMenu.InventoryView.CategorySorting enCategory;

        /// <summary>
        /// A story game holding the items, with HP at 20 and the menu's remembered tab on Character
        /// and the inventory's category on All (QuitToMainMenu puts them back).
        /// </summary>
        private bool StartStoryGame(params ItemCodex.ItemTypes[] aenItems)
        {
            host.Run(() =>
            {
                enTab = host.Game.xInGameMenu.xTopView.enSelectedMainView;
                enCategory = host.Game.xInGameMenu.xInventoryView.enSelectedCategory;
            });
            if (!host.StartStoryGame())
                return false;
            host.Frames(30);
            host.Run(() =>
            {
                Game1 g = host.Game;
                foreach (ItemCodex.ItemTypes enItem in aenItems)
                    g._Item_PickUp(enItem, g.xLocalPlayer, 1, false);
                g.xLocalPlayer.xEntity.xBaseStats.iHP = 20;
                g.xInGameMenu.xTopView.enSelectedMainView = InGameMenu.BaseView.Character;
                g.xInGameMenu.xInventoryView.enSelectedCategory = InGameMenu.InventoryView.CategorySorting.All;
            });
            return true;
        }

        private void QuitToMainMenu()
        {
            host.Run(() =>
            {
                host.Game.xInGameMenu.xTopView.enSelectedMainView = enTab;
                host.Game.xInGameMenu.xInventoryView.enSelectedCategory = enCategory;
            });
            host.QuitToMainMenu();
        }

        /// <summary> On the inventory page's item list, Right to the item and Z: its popup opens. </summary>
        private void OpenPopupOn(ItemCodex.ItemTypes enItem)
        {
            int iPos = host.Run(g => g.xInGameMenu.xInventoryView.lxSortedInventoryView.FindIndex(x => x.xItemDescription.enType == enItem));
            for (int i = 0; i < iPos; i++)
                host.Press(Keys.Right);
            host.Press(Keys.Z);
            Assert.Equal(InGameMenu.InventoryView.MenuLevel.ItemContext, host.Run(g => g.xInGameMenu.xInventoryView.enMenuLevel));
        }

        private void CloseMenu()
        {
            for (int i = 0; i < 3 && host.Run(g => g.xInGameMenu.bInGameMenu && !g.xInGameMenu.xTopView.bIsExiting); i++)
                host.Press(Keys.Escape);
            Assert.True(host.FramesUntil(g => !g.xInGameMenu.bInGameMenu, 60));
            host.Frames(20);
        }

        /// <summary>
        /// Inventory tab, usable items: the health potion's Use drinks it (HP rises once the menu
        /// is closed, the potion is gone); the snowflake charm's Quickslot puts it on quick slot 2,
        /// picked on the equip page, and back on the inventory page; its key (A) in play uses it.
        /// </summary>
        [Fact]
        public void APotionIsUsedAndACharmPutOnAQuickSlotFromTheInventoryPage()
        {
            try
            {
                Assert.True(StartStoryGame(ItemCodex.ItemTypes._Consumable_HealthPotion, ItemCodex.ItemTypes._Usable_SnowflakeCharm));
                Press(Keys.Escape, Keys.Right, Keys.Right, Keys.Z, Keys.Down, Keys.Z);
                OpenPopupOn(ItemCodex.ItemTypes._Consumable_HealthPotion);
                Assert.Equal(new[] { InGameMenu.PopupA.Options.Use, InGameMenu.PopupA.Options.Quickslot }, host.Run(g => g.xInGameMenu.xInventoryView.xPopup.lxOptionsToShow.ToArray()));
                Press(Keys.Z);
                CloseMenu();
                Assert.True(host.FramesUntil(g => g.xLocalPlayer.xEntity.xBaseStats.iHP > 20, 120));
                Assert.Equal(0, host.Run(g => g.xLocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._Consumable_HealthPotion)));

                Press(Keys.Escape, Keys.Z, Keys.Z);
                OpenPopupOn(ItemCodex.ItemTypes._Usable_SnowflakeCharm);
                Press(Keys.Down, Keys.Z);
                Assert.Equal(InGameMenu.BaseView.Equip, host.Run(g => g.xInGameMenu.enCurrentView));
                Press(Keys.Right, Keys.Z);
                Assert.Equal(ItemCodex.ItemTypes._Usable_SnowflakeCharm, host.Run(g => (g.xLocalPlayer.xEquipment.xQuickSlot2 as Equipment.ItemSlot)?.enItemType ?? ItemCodex.ItemTypes.Null));
                Assert.Equal(InGameMenu.BaseView.Inventory, host.Run(g => g.xInGameMenu.enCurrentView));
                CloseMenu();

                Press(Keys.A);
                Assert.True(host.FramesUntil(g => g.xEntityMaster.dixActiveSpellInstances.Values.Any(x => x.enType == SpellCodex.SpellTypes._Ridiculon_SnowCharm), 60));
                Assert.Equal(0, host.Run(g => g.xLocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._Usable_SnowflakeCharm)));
            }
            finally
            {
                QuitToMainMenu();
            }
        }

        /// <summary>
        /// Inventory tab: X closes the card album's popup; its Use opens the Journal's card album.
        /// A hat (gear) is still put on by Z, with no popup.
        /// </summary>
        [Fact]
        public void TheCardAlbumsUseOpensTheAlbumAndGearIsStillPutOn()
        {
            try
            {
                Assert.True(StartStoryGame(ItemCodex.ItemTypes._Usable_CardAlbum, ItemCodex.ItemTypes._Hat_AppleHat));
                host.Run(g => { g._Item_Equipped(ItemCodex.ItemTypes.Null, Equipment.EquipSlot.Hat, g.xLocalPlayer, false); return 0; });
                Press(Keys.Escape, Keys.Right, Keys.Right, Keys.Z, Keys.Down, Keys.Z);
                OpenPopupOn(ItemCodex.ItemTypes._Usable_CardAlbum);
                Press(Keys.X);
                Assert.Equal(InGameMenu.InventoryView.MenuLevel.Inventory, host.Run(g => g.xInGameMenu.xInventoryView.enMenuLevel));
                OpenPopupOn(ItemCodex.ItemTypes._Usable_CardAlbum);
                Press(Keys.Z);
                Assert.Equal(InGameMenu.BaseView.Journal, host.Run(g => g.xInGameMenu.enCurrentView));
                Assert.Equal(InGameMenu.JournalView.Categories.CardAlbum, host.Run(g => g.xInGameMenu.xJournalView.enSelectedCategory));

                Press(Keys.X, Keys.X, Keys.Left, Keys.Left, Keys.Left, Keys.Z, Keys.Down, Keys.Z);
                int iHat = host.Run(g => g.xInGameMenu.xInventoryView.lxSortedInventoryView.FindIndex(x => x.xItemDescription.enType == ItemCodex.ItemTypes._Hat_AppleHat));
                for (int i = 0; i < iHat; i++)
                    host.Press(Keys.Right);
                Press(Keys.Z);
                Assert.Equal(ItemCodex.ItemTypes._Hat_AppleHat, host.Run(g => g.xLocalPlayer.xEquipment.xHat?.enItemType));
                Assert.Equal(InGameMenu.InventoryView.MenuLevel.Inventory, host.Run(g => g.xInGameMenu.xInventoryView.enMenuLevel));
            }
            finally
            {
                QuitToMainMenu();
            }
        }
    }
}
