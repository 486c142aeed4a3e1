using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Queen Bee's honey spew, and a health potion put on a quick slot on the equip page and
    /// drunk by the quick slot's key.
    /// </summary>
    [Collection("game")]
    public class HoneyAndQuickSlotTests
    {
        private readonly GameHost host;

        public HoneyAndQuickSlotTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary>
        /// A Queen Bee beside the player spews honey at it (object 377, a GenericSlowingThing) with
        /// no fault, and the player standing in it moves slower.
        /// </summary>
        [Fact]
        public void QueenBeesHoneySlowsThePlayer()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Frames(30);
                float fSpeed = host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.fMovementSpeed);
                host.Run(g => g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.QueenBee, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(60, 0)));
                Assert.True(host.FramesUntil(g => g.xEntityMaster.dixDynamicEnvironment.Values.Any(x => x is GenericSlowingThing) || GameHost.Fatal(g) != null, 3000));
                Assert.Null(host.Run(g => GameHost.Fatal(g)));
                // Set-up: the player is put on the honey, as where it lands varies with the queen's moves.
                host.Run(g => { g.xLocalPlayer.xEntity.xTransform.SetBoth(g.xEntityMaster.dixDynamicEnvironment.Values.First(x => x is GenericSlowingThing).xTransform.v2Pos); return 0; });
                Assert.True(host.FramesUntil(g => g.xLocalPlayer.xEntity.xRunningInShit.iRunningInHoney > 0 && g.xLocalPlayer.xEntity.xBaseStats.fMovementSpeed < fSpeed, 600));
            }
            finally
            {
                host.QuitToMainMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }

        /// <summary>
        /// On the equip page a quick slot's EquipItem opens the usable items; the health potion
        /// picked there goes on quick slot 1. Its key (C) drinks it: HP rises and the potion is
        /// used up; a second press with none left does nothing.
        /// </summary>
        [Fact]
        public void APotionPutOnAQuickSlotByKeysHealsWhenItsKeyIsPressed()
        {
            Assert.True(host.StartStoryGame());
            InGameMenu.InventoryView.CategorySorting enCategory = host.Run(g => g.xInGameMenu.xInventoryView.enSelectedCategory);
            try
            {
                host.Frames(30);
                host.Run(g =>
                {
                    g._Item_PickUp(ItemCodex.ItemTypes._Consumable_HealthPotion, g.xLocalPlayer, 1, false);
                    g.xLocalPlayer.xEntity.xBaseStats.iHP = 20;
                    // The menu keeps its cursors between games, so the tab cursor is put on the first tab.
                    g.xInGameMenu.xTopView.enSelectedMainView = InGameMenu.BaseView.Character;
                    return 0;
                });
                host.Press(Keys.Escape);
                host.Press(Keys.Right);
                host.Press(Keys.Z);
                host.Press(Keys.Down);
                host.Press(Keys.Z);
                host.Press(Keys.Z);
                host.Press(Keys.Down);
                host.Press(Keys.Z);
                Assert.Equal(InGameMenu.InventoryView.EquipOverride.QuickSlot, host.Run(g => g.xInGameMenu.xInventoryView.enEquipOverride));
                host.Press(Keys.Z);
                host.Press(Keys.Z);
                Assert.Equal(ItemCodex.ItemTypes._Consumable_HealthPotion, host.Run(g => (g.xLocalPlayer.xEquipment.xQuickSlot1 as Equipment.ItemSlot)?.enItemType ?? ItemCodex.ItemTypes.Null));
                Assert.Equal(InGameMenu.BaseView.Equip, host.Run(g => g.xInGameMenu.enCurrentView));
                for (int i = 0; i < 3 && host.Run(g => g.xInGameMenu.bInGameMenu && !g.xInGameMenu.xTopView.bIsExiting); i++)
                    host.Press(Keys.Escape);
                Assert.True(host.FramesUntil(g => !g.xInGameMenu.bInGameMenu, 60));
                host.Frames(20);

                host.Press(Keys.C);
                Assert.True(host.FramesUntil(g => g.xLocalPlayer.xEntity.xBaseStats.iHP > 20, 120));
                Assert.Equal(0, host.Run(g => g.xLocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._Consumable_HealthPotion)));
                Assert.True(host.FramesUntil(g => g.xLocalPlayer.xEntity.xRenderComponent.iActiveAnimation < 4, 120));
                int iHP = host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iHP);

                host.Press(Keys.C);
                host.Frames(60);
                Assert.Equal(iHP, host.Run(g => g.xLocalPlayer.xEntity.xBaseStats.iHP));
                Assert.True(host.Run(g => g.xLocalPlayer.xEntity.xRenderComponent.iActiveAnimation < 4));
            }
            finally
            {
                host.Run(() =>
                {
                    if (host.Game.xInGameMenu.bInGameMenu)
                        host.Game.xInGameMenu.TrueExit();
                    host.Game.xInGameMenu.xTopView.enSelectedMainView = InGameMenu.BaseView.Character;
                    host.Game.xInGameMenu.xInventoryView.enSelectedCategory = enCategory;
                    host.Game.xInGameMenu.xInventoryView.iInventoryPosition = 0;
                });
                host.QuitToMainMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }

        /// <summary>
        /// A bow put on quick slot 1 from the equip page by keys (its picker's weapons category):
        /// holding C readies it, letting go shoots an arrow that hurts a slime, and the player
        /// stands again with the bow kept and one arrow spent; readied again, X puts it away
        /// (spending none) and the player walks.
        /// </summary>
        [Fact]
        public void ABowOnAQuickSlotShootsWhenItsKeyIsLetGo()
        {
            Assert.True(host.StartStoryGame());
            InGameMenu.InventoryView.CategorySorting enCategory = host.Run(g => g.xInGameMenu.xInventoryView.enSelectedCategory);
            try
            {
                host.Frames(30);
                host.Run(g =>
                {
                    g._Item_PickUp(ItemCodex.ItemTypes._Bow_WoodenBow, g.xLocalPlayer, 1, false);
                    g._Item_PickUp(ItemCodex.ItemTypes._Bow_Arrows, g.xLocalPlayer, 10, false);
                    g.xInGameMenu.xTopView.enSelectedMainView = InGameMenu.BaseView.Character;
                    return 0;
                });
                foreach (Keys enKey in new[] { Keys.Escape, Keys.Right, Keys.Z, Keys.Down, Keys.Z, Keys.Z, Keys.Down, Keys.Z })
                    host.Press(enKey);
                Assert.Equal(InGameMenu.InventoryView.EquipOverride.QuickSlot, host.Run(g => g.xInGameMenu.xInventoryView.enEquipOverride));
                // From the usable items down to all weapons, where the bow is picked.
                for (int i = 0; i < 5; i++)
                    host.Press(Keys.Down);
                host.Press(Keys.Z);
                for (int i = 0; i < 4 && host.Run(g => g.xInGameMenu.xInventoryView.lxSortedInventoryView[g.xInGameMenu.xInventoryView.iInventoryPosition].xItemDescription.enType != ItemCodex.ItemTypes._Bow_WoodenBow); i++)
                    host.Press(Keys.Right);
                host.Press(Keys.Z);
                Assert.Equal(ItemCodex.ItemTypes._Bow_WoodenBow, host.Run(g => (g.xLocalPlayer.xEquipment.xQuickSlot1 as Equipment.ItemSlot)?.enItemType ?? ItemCodex.ItemTypes.Null));
                for (int i = 0; i < 3 && host.Run(g => g.xInGameMenu.bInGameMenu && !g.xInGameMenu.xTopView.bIsExiting); i++)
                    host.Press(Keys.Escape);
                Assert.True(host.FramesUntil(g => !g.xInGameMenu.bInGameMenu, 60));
                host.Press(Keys.Right);
                Enemy xSlime = host.Run(g => g._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GreenSlime, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(90, 0)));
                host.Run(g => { xSlime.xBaseStats.iBaseMaxHP = 3000; xSlime.xBaseStats.iHP = 3000; return 0; });
                host.Frames(20);

                Assert.True(host.HoldUntil(Keys.C, g => g.xLocalPlayer.xEntity.bBowReady && g.xLocalPlayer.xEntity.xRenderComponent.iActiveAnimation == 321, 60));
                Assert.True(host.FramesUntil(g => xSlime.xBaseStats.iHP < 3000, 60));
                Assert.True(host.FramesUntil(g => g.xLocalPlayer.xEntity.xRenderComponent.iActiveAnimation < 4, 60));
                Assert.Equal(1, host.Run(g => g.xLocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._Bow_WoodenBow)));
                Assert.Equal(9, host.Run(g => g.xLocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._Bow_Arrows)));

                host.Run(() => GameHost.lenKeysDown.Add(Keys.C));
                Assert.True(host.FramesUntil(g => g.xLocalPlayer.xEntity.xRenderComponent.iActiveAnimation == 321, 60));
                host.Press(Keys.X);
                host.Run(() => GameHost.lenKeysDown.Remove(Keys.C));
                Assert.True(host.FramesUntil(g => !g.xLocalPlayer.xEntity.bBowReady && g.xLocalPlayer.xEntity.xRenderComponent.iActiveAnimation < 4, 30));
                Assert.Equal(9, host.Run(g => g.xLocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._Bow_Arrows)));
                Assert.True(host.HoldUntil(Keys.Down, g => Utility.IsWithinRange(g.xLocalPlayer.xEntity.xRenderComponent.iActiveAnimation, 4, 7), 30));
            }
            finally
            {
                host.Run(() =>
                {
                    if (host.Game.xInGameMenu.bInGameMenu)
                        host.Game.xInGameMenu.TrueExit();
                    host.Game.xInGameMenu.xTopView.enSelectedMainView = InGameMenu.BaseView.Character;
                    host.Game.xInGameMenu.xInventoryView.enSelectedCategory = enCategory;
                    host.Game.xInGameMenu.xInventoryView.iInventoryPosition = 0;
                });
                host.QuitToMainMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }

        /// <summary>
        /// A potion flask (which _Player_GetPotionFlask puts on quick slot 1) holding a health
        /// potion: C opens the potion menu and Up drinks it; HP rises and the potion recharges.
        /// </summary>
        [Fact]
        public void AFlasksPotionDrunkFromThePotionMenuHeals()
        {
            Assert.True(host.StartStoryGame());
            try
            {
                host.Frames(30);
                host.Run(g =>
                {
                    g._Player_GetPotionFlask(g.xLocalPlayer);
                    g.xLocalPlayer.xInventory.lxEquippedPotions[0].ChangePotionType(ItemCodex.ItemTypes._PotionType_Health);
                    g.xLocalPlayer.xEntity.xBaseStats.iHP = 20;
                    return 0;
                });
                Assert.Equal(ItemCodex.ItemTypes._Usable_PotionSingle, host.Run(g => (g.xLocalPlayer.xEquipment.xQuickSlot1 as Equipment.ItemSlot)?.enItemType ?? ItemCodex.ItemTypes.Null));
                host.Press(Keys.C);
                Assert.True(host.Run(g => g.xLocalPlayer.xGUIStuff.iPotionMenu > 0));
                host.Press(Keys.Up);
                Assert.True(host.FramesUntil(g => g.xLocalPlayer.xEntity.xBaseStats.iHP > 20, 120));
                Assert.False(host.Run(g => g.xLocalPlayer.xInventory.lxEquippedPotions[0].CanUse));
            }
            finally
            {
                host.QuitToMainMenu();
            }
            Assert.Equal(StateMaster.GameStates.MainMenu, host.Run(g => g.xStateMaster.enGameState));
        }
    }
}
