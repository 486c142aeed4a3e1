using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SoG;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The in-game menu's Crafting, Journal and Map pages, by keys: Escape opens the menu, arrows
    /// move, Z (Action) picks, X (MenuBack) steps back.
    /// </summary>
    [Collection("game")]
    public class InGameMenuCraftJournalMapTests
    {
        private readonly GameHost host;

        public InGameMenuCraftJournalMapTests(GameFixture fixture)
        {
            host = fixture.Host;
        }

        private void Press(params Keys[] aenKeys)
        {
            foreach (Keys enKey in aenKeys)
                host.Press(enKey);
        }

        private InGameMenu.BaseView enTab;
        private InGameMenu.CraftingView.CategorySorting enCraftCategory;
        private InGameMenu.JournalView.Categories enJournalCategory;
        private InGameMenu.MapView.Locations enLocation;

        /// <summary>
        /// A story game with the menu's remembered tab on Character and the crafting and journal
        /// pages on their first category (these stay from one opening to the next; QuitToMainMenu
        /// puts them back).
        /// </summary>
        private bool StartStoryGame()
        {
            host.Run(() =>
            {
                InGameMenu xMenu = host.Game.xInGameMenu;
                enTab = xMenu.xTopView.enSelectedMainView;
                enCraftCategory = xMenu.xCraftingView.enSelectedCategory;
                enJournalCategory = xMenu.xJournalView.enSelectedCategory;
                enLocation = xMenu.xMapView.enSelectedLocation;
                xMenu.xTopView.enSelectedMainView = InGameMenu.BaseView.Character;
                xMenu.xCraftingView.enSelectedCategory = InGameMenu.CraftingView.CategorySorting.All;
                xMenu.xJournalView.enSelectedCategory = InGameMenu.JournalView.Categories.ActiveQuests;
            });
            return host.StartStoryGame();
        }

        private void QuitToMainMenu()
        {
            host.Run(() =>
            {
                InGameMenu xMenu = host.Game.xInGameMenu;
                xMenu.xTopView.enSelectedMainView = enTab;
                xMenu.xCraftingView.enSelectedCategory = enCraftCategory;
                xMenu.xJournalView.enSelectedCategory = enJournalCategory;
                xMenu.xMapView.enSelectedLocation = enLocation;
                xMenu.xInventoryView.iInRecipePosition = 0;
                xMenu.xInventoryView.iRecipeScrollOffset = 0;
                xMenu.xInventoryView.iInRecipeHorizontalPosition = 0;
                host.Game.xHUD.xTrackedRecipe = null;
                host.Game.xHUD.bRecipeTracked = false;
            });
            host.QuitToMainMenu();
        }

        /// <summary>
        /// Crafting tab, Hats: the blue petal garland, whose 20 blue petals and 10 roots are owned,
        /// is listed first (most complete); its popup offers Craft, which uses them up and gives
        /// the garland.
        /// </summary>
        [Fact]
        public void TheCraftingPageListsHatsAndCraftsAnOwnedRecipe()
        {
            try
            {
                Assert.True(StartStoryGame());
                host.Run(g => g._Item_PickUp(ItemCodex.ItemTypes._Misc_PetalBlue, g.xLocalPlayer, 20, false) && g._Item_PickUp(ItemCodex.ItemTypes._Misc_Root, g.xLocalPlayer, 10, false));

                Press(Keys.Escape, Keys.Right, Keys.Right, Keys.Right, Keys.Z, Keys.Down, Keys.Down, Keys.Z);
                Assert.Equal(InGameMenu.CraftingView.CategorySorting.Hats, host.Run(g => g.xInGameMenu.xCraftingView.enSelectedCategory));
                Assert.Equal(InGameMenu.CraftingView.MenuLevel.Inventory, host.Run(g => g.xInGameMenu.xCraftingView.enMenuLevel));
                Assert.True(host.Run(g => g.xInGameMenu.xCraftingView.lxSortedCraftingView.All(x => x.xRecipe.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Hat))));
                Assert.Equal(ItemCodex.ItemTypes._Hat_Garland_BluePetals, host.Run(g => g.xInGameMenu.xCraftingView.lxSortedCraftingView[0].xRecipe.xItemDescription.enType));

                // Right shows the ingredients; the popup is opened on the result.
                Press(Keys.Right, Keys.Right);
                Assert.Equal(2, host.Run(g => g.xInGameMenu.xInventoryView.iInRecipeHorizontalPosition));
                Press(Keys.Left, Keys.Left, Keys.Z);
                Assert.Equal(InGameMenu.PopupA.Options.Craft, host.Run(g => g.xInGameMenu.xCraftingView.xPopup.lxOptionsToShow[0]));
                Press(Keys.Z);
                Assert.Equal(1, host.Run(g => g.xLocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._Hat_Garland_BluePetals)));
                Assert.Equal(0, host.Run(g => g.xLocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._Misc_PetalBlue)));
                Assert.Equal(0, host.Run(g => g.xLocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._Misc_Root)));
                Assert.Equal(InGameMenu.CraftingView.MenuLevel.Inventory, host.Run(g => g.xInGameMenu.xCraftingView.enMenuLevel));
                host.Frames(10);
                Press(Keys.X, Keys.X);
                Assert.Equal(InGameMenu.BaseView.Main, host.Run(g => g.xInGameMenu.enCurrentView));
            }
            finally
            {
                QuitToMainMenu();
            }
        }

        /// <summary>
        /// A recipe with an ingredient missing (the purple garland, with 10 of its 20 petals and no
        /// roots) offers no Craft: Z on its popup only tracks it, and nothing is used up.
        /// </summary>
        [Fact]
        public void TheCraftingPageCraftsNothingWhoseIngredientsAreMissing()
        {
            try
            {
                Assert.True(StartStoryGame());
                host.Run(g => g._Item_PickUp(ItemCodex.ItemTypes._Misc_PetalPurple, g.xLocalPlayer, 10, false));

                Press(Keys.Escape, Keys.Right, Keys.Right, Keys.Right, Keys.Z, Keys.Down, Keys.Down, Keys.Z);
                Assert.Equal(ItemCodex.ItemTypes._Hat_Garland_PurplePetals, host.Run(g => g.xInGameMenu.xCraftingView.lxSortedCraftingView[g.xInGameMenu.xInventoryView.iInRecipePosition].xRecipe.xItemDescription.enType));
                Press(Keys.Z);
                Assert.DoesNotContain(InGameMenu.PopupA.Options.Craft, host.Run(g => g.xInGameMenu.xCraftingView.xPopup.lxOptionsToShow.ToList()));
                Press(Keys.Z);
                Assert.Equal(0, host.Run(g => g.xLocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._Hat_Garland_PurplePetals)));
                Assert.Equal(10, host.Run(g => g.xLocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._Misc_PetalPurple)));
                Assert.Equal(ItemCodex.ItemTypes._Hat_Garland_PurplePetals, host.Run(g => g.xHUD.xTrackedRecipe?.xRecipe.xItemDescription.enType));
            }
            finally
            {
                QuitToMainMenu();
            }
        }

        /// <summary>
        /// Journal tab: the active quest opens to its details, which Up/Down scroll; the card
        /// album's second card (in the album) and the codex's second enemy (seen) open theirs; an
        /// unseen enemy does not.
        /// </summary>
        [Fact]
        public void TheJournalMovesThroughQuestsEnemiesAndCards()
        {
            try
            {
                Assert.True(StartStoryGame());
                host.Run(g =>
                {
                    g.xLocalPlayer.xJournalInfo.henCardAlbum.Add(EnemyCodex.lxSortedCardEntries[1].enType);
                    g.xLocalPlayer.xJournalInfo.henKnownEnemies.Add(EnemyCodex.lxSortedDescriptions[1].enType);
                    return g.xLocalPlayer.xJournalInfo.xQuestLog.AddQuest(Quests.QuestCodex.GetQuestInstance(Quests.QuestCodex.QuestID._MainQuest_FirstVillage_FindApples));
                });
                InGameMenu.JournalView xView = host.Run(g => g.xInGameMenu.xJournalView);

                Press(Keys.Escape, Keys.Left, Keys.Left, Keys.Left, Keys.Z, Keys.Z, Keys.Z);
                Assert.Equal(InGameMenu.JournalView.Categories.ActiveQuests, host.Run(g => xView.enSelectedCategory));
                Assert.Equal(InGameMenu.JournalView.MenuLevel.Details, host.Run(g => xView.enMenuLevel));
                // Its five objectives (120 + 5 * 44 - 8 = 332 px) scroll by Up/Down held, 77 px
                // past the 255 px view at most.
                host.Hold(Keys.Down, 40);
                Assert.Equal(77, host.Run(g => xView.iScrollOffsetDetailContent));
                host.Hold(Keys.Up, 40);
                Assert.Equal(0, host.Run(g => xView.iScrollOffsetDetailContent));

                Press(Keys.X, Keys.X, Keys.Up, Keys.Z, Keys.Right);
                Assert.Equal(InGameMenu.JournalView.Categories.CardAlbum, host.Run(g => xView.enSelectedCategory));
                Assert.Equal(1, host.Run(g => xView.iInContentPosition));
                Press(Keys.Z);
                Assert.Equal(InGameMenu.JournalView.MenuLevel.Details, host.Run(g => xView.enMenuLevel));

                Press(Keys.X, Keys.X, Keys.Up, Keys.Z, Keys.Z);
                Assert.Equal(InGameMenu.JournalView.Categories.CodexEnemies, host.Run(g => xView.enSelectedCategory));
                Assert.Equal(InGameMenu.JournalView.MenuLevel.Content, host.Run(g => xView.enMenuLevel));
                Press(Keys.Down, Keys.Z);
                Assert.Equal(InGameMenu.JournalView.MenuLevel.Details, host.Run(g => xView.enMenuLevel));
                host.Frames(2);

                Press(Keys.X, Keys.X, Keys.X);
                Assert.Equal(InGameMenu.BaseView.Main, host.Run(g => g.xInGameMenu.enCurrentView));
            }
            finally
            {
                QuitToMainMenu();
            }
        }

        /// <summary>
        /// Journal tab, Maps: a treasure map walked over (the first village's, dropped by the
        /// player) is listed, its spot marked; Z on its details, on that spot, closes the menu and
        /// the reading pose (69) digs it up: its reward is given and the map found.
        /// </summary>
        [Fact]
        public void AFoundMapIsReadFromTheJournalAtItsSpot()
        {
            try
            {
                Assert.True(StartStoryGame());
                host.Run(g => g._EntityMaster_AddItem(ItemCodex.ItemTypes._TreasureMap_001, g.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(40, 0), 0f, 1, Vector2.Zero));
                Assert.True(host.FramesUntil(g => g.dixItemList.Values.Single().bTakeAble, 60));
                Assert.True(host.HoldUntil(Keys.Right, g => g.xLocalPlayer.xJournalInfo.lxTreasureMaps.Count > 0, 60));
                Assert.Equal(new Vector2(508, 561), host.Run(g => g.xLevelMaster.xCurrentLevel.dxxTreasureMapRCs.Values.Single().xTransform.v2Pos));
                host.Run(g => g.xLocalPlayer.xEntity.xTransform.v2Pos = new Vector2(508, 561));

                Press(Keys.Escape, Keys.Left, Keys.Left, Keys.Left, Keys.Z, Keys.Down, Keys.Down, Keys.Z, Keys.Z, Keys.Z);
                Assert.Equal(69, host.Run(g => g.xLocalPlayer.xEntity.xRenderComponent.iActiveAnimation));
                Assert.True(host.FramesUntil(g => g.xLocalPlayer.xEntity.xRenderComponent.iActiveAnimation != 69, 60));
                Assert.Equal(1, host.Run(g => g.xLocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._Furniture_Decoration_PlantGreen)));
                Assert.Contains(TreasureMapEntry.TreasureMapID.TreasureMap01, host.Run(g => g.xLocalPlayer.xJournalInfo.lenFoundTreasures.ToList()));
            }
            finally
            {
                QuitToMainMenu();
            }
        }

        /// <summary>
        /// Map tab (two left of Character): the arrows move between its locations; the menu closed
        /// by a held Escape stays closed.
        /// </summary>
        [Fact]
        public void TheMapPageMovesBetweenLocations()
        {
            try
            {
                Assert.True(StartStoryGame());
                Press(Keys.Escape, Keys.Left, Keys.Left, Keys.Z);
                Assert.Equal(InGameMenu.MapView.MenuLevel.Content, host.Run(g => g.xInGameMenu.xMapView.enMenuLevel));
                InGameMenu.MapView.Locations enStart = host.Run(g => g.xInGameMenu.xMapView.enSelectedLocation);
                Press(Keys.Right, Keys.Right);
                Assert.Equal(((int)enStart + 2) % 18, host.Run(g => (int)g.xInGameMenu.xMapView.enSelectedLocation));
                Press(Keys.Left);
                Assert.Equal(((int)enStart + 1) % 18, host.Run(g => (int)g.xInGameMenu.xMapView.enSelectedLocation));
                Press(Keys.X);
                Assert.Equal(InGameMenu.BaseView.Main, host.Run(g => g.xInGameMenu.enCurrentView));

                // Escape held past the menu's fade-out closes it and does not open it again.
                host.Hold(Keys.Escape, 40);
                Assert.False(host.Run(g => g.xInGameMenu.bInGameMenu));
            }
            finally
            {
                QuitToMainMenu();
            }
        }
    }
}
